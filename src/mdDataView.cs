using System.Data;

namespace torvaBex
{
    /// <summary>
    /// Mono's System.Data.DataSetExtensions throws PlatformNotSupportedException from
    /// DataTableExtensions.AsDataView. Inside namespace torvaBex this extension is found first and
    /// gives the table's default view instead, which reads the same rows for ToTable.
    /// </summary>
    internal static class mdDataView
    {
        public static DataView AsDataView(this DataTable dt)
        {
            return dt.DefaultView;
        }
    }
}

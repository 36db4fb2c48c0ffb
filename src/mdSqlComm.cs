using System;
using System.Collections.Generic;
using System.Data;

namespace torvaBex
{
    /// <summary>Runs a batch on the database of App.config and fills its results.</summary>
    public static class mdSqlComm
    {
        public static void mdSQLFillData(string szSql, DataSet ds)
        {
            mdSQLFillData(szSql, ds, false, null);
        }

        /// <summary>Fills ds with every result set; with bLogErr an error is logged before it
        /// reaches the caller.</summary>
        public static void mdSQLFillData(string szSql, DataSet ds, bool bLogErr, Dictionary<string, object> dictParam)
        {
            try
            {
                using (clsSQLConn sqlConn = new clsSQLConn(mdConst.mdGetSQLConnectString(false)))
                {
                    sqlConn.IsConnOK(false);
                    sqlConn.FillData(szSql, ds, dictParam);
                }
            }
            catch (Exception ex)
            {
                if (bLogErr)
                {
                    clsCommon.LogException("mdSQLFillData", ex, szSql);
                }
                throw;
            }
        }

        public static void mdSQLFillData(string szSql, DataTable dt)
        {
            using (clsSQLConn sqlConn = new clsSQLConn(mdConst.mdGetSQLConnectString(false)))
            {
                sqlConn.IsConnOK(false);
                sqlConn.FillData(szSql, dt, null);
            }
        }
    }
}

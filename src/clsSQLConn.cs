/*
 * Wraps one database connection used only for reading. The constructor gets a provider factory and
 * an unopened connection, and IsConnOK opens it. Each FillData then builds a parameterised command
 * and an adapter from the same factory and loads the results. The connection stays open across
 * FillData calls until Dispose closes it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace torvaBex
{
    /// <summary>
    /// One database connection made through DbProviderFactories with the provider of the
    /// App.config entry torvaBex; SQL errors reach the caller.
    /// </summary>
    public class clsSQLConn : IDisposable
    {
        readonly DbProviderFactory _factory;
        readonly DbConnection _conn;

        public clsSQLConn(string szConnString)
        {
            // The provider always comes from the torvaBex entry, whatever szConnString holds, so
            // that entry must exist; if it is missing, the indexer gives null and reading
            // ProviderName throws.
            _factory = DbProviderFactories.GetFactory(ConfigurationManager.ConnectionStrings["torvaBex"].ProviderName);
            _conn = _factory.CreateConnection();
            _conn.ConnectionString = szConnString;
        }

        /// <summary>Opens the connection when it is closed; false, and logged, when it can't.</summary>
        public bool IsConnOK(bool bShowErr)
        {
            try
            {
                // A connection that is already open is left as it is, so a second call does not
                // reopen it.
                if (_conn.State != ConnectionState.Open)
                {
                    _conn.Open();
                }
                return true;
            }
            catch (Exception ex)
            {
                clsCommon.LogException("clsSQLConn.IsConnOK", ex, "");
                return false;
            }
        }

        DbDataAdapter MakeAdapter(string szSql, Dictionary<string, object> dictParam)
        {
            DbCommand cmd = _conn.CreateCommand();
            cmd.CommandText = szSql;
            if (dictParam != null)
            {
                foreach (KeyValuePair<string, object> kv in dictParam)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = kv.Key;
                    // A null in the dictionary becomes DBNull.Value, which is sent as SQL NULL;
                    // each key is used unchanged as the parameter name.
                    p.Value = kv.Value ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
            }
            // Only SelectCommand is set, so the adapter can fill tables but has no commands to
            // write changes back.
            DbDataAdapter da = _factory.CreateDataAdapter();
            da.SelectCommand = cmd;
            return da;
        }

        public void FillData(string szSql, DataSet ds, Dictionary<string, object> dictParam)
        {
            using (DbDataAdapter da = MakeAdapter(szSql, dictParam))
            {
                // Fill adds one table to ds for each result set; because the connection is already
                // open, Fill leaves it open afterwards.
                da.Fill(ds);
            }
        }

        public void FillData(string szSql, DataTable dt, Dictionary<string, object> dictParam)
        {
            using (DbDataAdapter da = MakeAdapter(szSql, dictParam))
            {
                // Only the first result set of the batch is loaded into dt.
                da.Fill(dt);
            }
        }

        public void Dispose()
        {
            _conn.Dispose();
        }
    }
}

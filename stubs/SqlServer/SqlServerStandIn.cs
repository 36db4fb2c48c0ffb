// Stand-in for Microsoft SQL Server, which can't be had here: an ADO.NET provider (factory,
// connection, command, data adapter) that runs this program's T-SQL batches on SQLite through
// Mono.Data.Sqlite, in a database file made from sample.sql (beside this assembly) when the file
// is missing. TSqlBatch carries the T-SQL these batches use; SQLite does the SQL work.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace SqlServer
{
    /// <summary>
    /// Only connections and adapters are made here; CreateCommand and CreateParameter keep
    /// DbProviderFactory's null result, unlike SqlClientFactory.
    /// </summary>
    public sealed class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection() { return new SqlServerConnection(); }
        public override DbDataAdapter CreateDataAdapter() { return new SqlServerDataAdapter(); }
    }

    public sealed class SqlServerDataAdapter : DbDataAdapter
    {
    }

    public sealed class SqlServerConnection : DbConnection
    {
        string _szConnString = "";
        internal SqliteConnection Sqlite;

        public override string ConnectionString { get { return _szConnString; } set { _szConnString = value ?? ""; } }
        /// <summary>
        /// Always empty here, unlike SqlConnection, which names the current database.
        /// </summary>
        public override string Database { get { return ""; } }
        public override string DataSource { get { return FilePath(); } }
        public override string ServerVersion { get { return "SQLite " + (Sqlite != null ? Sqlite.ServerVersion : ""); } }
        public override ConnectionState State { get { return Sqlite != null ? ConnectionState.Open : ConnectionState.Closed; } }

        string FilePath()
        {
            DbConnectionStringBuilder csb = new DbConnectionStringBuilder { ConnectionString = _szConnString };
            object szFile;
            return csb.TryGetValue("Data Source", out szFile) ? Convert.ToString(szFile) : "torvaBex.db";
        }

        public override void Open()
        {
            string szFile = Path.GetFullPath(FilePath());
            bool bNew = !File.Exists(szFile);
            SqliteConnection conn = new SqliteConnection("Data Source=" + szFile);
            conn.Open();
            if (bNew)
            {
                string szSample = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SqlServerConnection).Assembly.CodeBase).LocalPath), "sample.sql");
                try
                {
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = File.ReadAllText(szSample);
                        cmd.ExecuteNonQuery();
                    }
                }
                catch
                {
                    conn.Close();
                    File.Delete(szFile);
                    throw;
                }
            }
            Sqlite = conn;
        }

        public override void Close()
        {
            if (Sqlite != null)
            {
                Sqlite.Close();
                Sqlite = null;
            }
        }

        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        /// <summary>
        /// Throws here, unlike SqlConnection, which starts a transaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException("Use BEGIN TRANSACTION inside the batch."); }
        protected override DbCommand CreateDbCommand() { return new SqlServerCommand { Connection = this }; }
    }

    public sealed class SqlServerCommand : DbCommand
    {
        // Holds the parameters only; each statement of the batch runs in a SqliteCommand of its own.
        readonly SqliteCommand _cmdParams = new SqliteCommand();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return _cmdParams.Parameters; } }

        protected override DbParameter CreateDbParameter() { return new SqliteParameter(); }
        /// <summary>
        /// Does nothing here, unlike SqlCommand, which tries to stop a running command.
        /// </summary>
        public override void Cancel() { }
        public override void Prepare() { }

        DataTable[] Run()
        {
            SqlServerConnection conn = (SqlServerConnection)DbConnection;
            if (conn == null || conn.Sqlite == null)
            {
                throw new InvalidOperationException("The connection is not open.");
            }
            TSqlBatch batch = new TSqlBatch(conn.Sqlite);
            foreach (DbParameter p in _cmdParams.Parameters)
            {
                batch.SetVariable(p.ParameterName.StartsWith("@") ? p.ParameterName : "@" + p.ParameterName, p.Value);
            }
            return batch.Execute(CommandText);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            DataTable[] dts = Run();
            return new DataTableReader(dts.Length > 0 ? dts : new[] { new DataTable() });
        }

        public override int ExecuteNonQuery()
        {
            Run();
            // Always -1 here, unlike SqlCommand, which returns the number of rows changed by
            // INSERT, UPDATE or DELETE.
            return -1;
        }

        public override object ExecuteScalar()
        {
            DataTable[] dts = Run();
            return dts.Length > 0 && dts[0].Rows.Count > 0 ? dts[0].Rows[0][0] : null;
        }
    }
}

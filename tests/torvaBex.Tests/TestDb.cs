using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace torvaBex.Tests
{
    /// <summary>Each test starts on a fresh copy of the sample database.</summary>
    public abstract class TestDb
    {
        protected TestDb()
        {
            File.Delete("torvaBex.Tests.db");
            mdConst.gnBchid = 1;
        }

        protected static DataTable Query(string szSql)
        {
            DataTable dt = new DataTable();
            mdSqlComm.mdSQLFillData(szSql, dt);
            return dt;
        }

        protected static object Scalar(string szSql)
        {
            return Query(szSql).Rows[0][0];
        }

        /// <summary>Runs a job through the start and returns the HTML copy it wrote.</summary>
        protected static string RunPrintJob(params string[] args)
        {
            Assert.Equal(0, mdMain.Main(args));
            return File.ReadAllText(args[0] + "-" + args[1] + ".html");
        }

        protected static int Count(string szHtml, string szText)
        {
            return Regex.Matches(szHtml, Regex.Escape(szText)).Count;
        }
    }
}

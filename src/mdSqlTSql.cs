/*
 * Builds a T-SQL batch by string concatenation: each call appends one INSERT, UPDATE or DELETE
 * followed by an @@ERROR check. Because that check rolls back, the batch must already have begun a
 * transaction.
 */
using System.Text;

namespace torvaBex
{
    /// <summary>
    /// Appends one statement to a transactional batch, followed by a check that rolls the
    /// transaction back, selects a message and ends the batch when the statement failed.
    /// </summary>
    public static class mdSqlTSql
    {
        static string mdSQLErrCheck(string szWhat)
        {
            // E.g. with no registry text, a failed insert into TSales selects N'Fail to save :
            // INSERT TSales'; quotes in the message are doubled.
            return " IF @@ERROR<>0 BEGIN ROLLBACK TRANSACTION SELECT N'" + mdDBUtil.mdSQLMkStr(mdDBUtil.mdGetLangString("Global", "ErrorSaveFail", "Fail to save") + " : " + szWhat) + "' RETURN END \r\n";
        }

        public static void mdSQLTransInsert(ref string sqlTrans, ref string szTable, ref string szField, ref string szData)
        {
            sqlTrans += " INSERT INTO " + szTable + " (" + szField + ") VALUES (" + szData + ") \r\n" + mdSQLErrCheck("INSERT " + szTable);
        }

        public static void mdSQLTransInsert(ref StringBuilder sqlTrans, ref string szTable, ref StringBuilder szField, ref StringBuilder szData)
        {
            sqlTrans.Append(" INSERT INTO " + szTable + " (" + szField + ") VALUES (" + szData + ") \r\n" + mdSQLErrCheck("INSERT " + szTable));
        }

        public static void mdSQLTransSet(ref string sqlTrans, ref string szTable, string szSet, string szWhere)
        {
            // szSet and szWhere are inserted as raw SQL, so any value in them must already be
            // quoted, as mdDBInstString does for szSet.
            sqlTrans += " UPDATE " + szTable + " SET " + szSet + " WHERE " + szWhere + " \r\n" + mdSQLErrCheck("UPDATE " + szTable);
        }

        public static void mdSQLTransDelete(ref string sqlTrans, string szTable, string szWhere)
        {
            sqlTrans += " DELETE FROM " + szTable + " WHERE " + szWhere + " \r\n" + mdSQLErrCheck("DELETE " + szTable);
        }
    }
}

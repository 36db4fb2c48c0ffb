/*
 * Builds T-SQL script text and runs the removal of a stored transaction. The two SQLGetDocName
 * overloads append statements to a caller's open transaction. Those statements look up a
 * document-name id in TDocName by exact name within a branch, or insert a new row with a random id
 * when none exists. The caller must already have declared the variable named by szKey, because the
 * script assigns to it and may roll back and return. DeleteTrans reads a transaction's header and
 * detail rows, then builds and runs one script that undoes order effects, deletes the
 * transaction's rows and selects 1 on success.
 */
using System;
using System.Data;
using System.Text;

namespace torvaBex
{
    public partial class clsDBExec
    {
        static int constDeleteDay = 2;
        public static int constDeleteKtnHour = 10;


        /// <summary>
        /// Appends to sqlTrans and also returns the accumulated text. When bKey is true, szVal is a
        /// SQL expression inserted as written; otherwise it is a literal name escaped with
        /// mdSQLMkStr and wrapped as N'...'. szKey is the SQL variable that receives the id.
        /// </summary>
        public static string SQLGetDocName(ref string sqlTrans, string szKey, string szVal, bool bKey = false)
        {
            string szField = "";
            string szData = "";
            if( bKey )
            {
                // A NULL expression aborts the whole transaction and selects an error message
                // ending with the key name, so nothing after this runs.
                sqlTrans += " IF (" + szVal + " IS NULL) BEGIN ROLLBACK TRANSACTION SELECT N'" + mdDBUtil.mdGetLangString("Global", "ErrorInternalError", "") + mdDBUtil.mdSQLMkStr(szKey) + ")' RETURN END \r\n";
                // The varbinary comparison makes the match byte-exact, so names differing only in
                // case count as different. The plain equality still checks characters beyond the
                // 250 bytes compared in binary. ISNULL turns "no row" into 0.
                sqlTrans += " SET " + szKey + "=(ISNULL((Select top 1 docnameid From TDocName where CAST(docName AS varbinary(250))=CAST(" + szVal + " AS varbinary(250)) AND docName=" + szVal + " AND bchid=" + mdConst.gnBchid + "),0)) \r\n";
            }
            else
            {
                sqlTrans += " SET " + szKey + "=(ISNULL((Select top 1 docnameid From TDocName where CAST(docName AS varbinary(250))=CAST(N'" + mdDBUtil.mdSQLMkStr(szVal) + "' AS varbinary(250)) AND docName=N'" + mdDBUtil.mdSQLMkStr(szVal) + "' AND bchid=" + mdConst.gnBchid + "),0)) \r\n";
            }
            sqlTrans += " IF ("+szKey+"=0) BEGIN \r\n";
            // The new id is the absolute value of a checksum of a fresh GUID, so it is never
            // negative.
            sqlTrans += "  SET " + szKey + "=ABS(CHECKSUM(NewId())) \r\n";
            // Draws one replacement id if the first one is already used for this branch.
            sqlTrans += "  IF EXISTS(SELECT * FROM TDocName WHERE docnameid=" + szKey + " AND bchid="+ mdConst.gnBchid + ") BEGIN SET "+ szKey + "=ABS(CHECKSUM(NewId())) END \r\n";
            // ABS(CHECKSUM) can yield 0, which would clash with the not-found marker, so the
            // transaction is rolled back and -1 is selected.
            sqlTrans += " IF (" + szKey + "=0) BEGIN ROLLBACK TRANSACTION SELECT -1 RETURN END \r\n";

            // szSep is passed by ref, so it is reset before each column.
            string szSep = "|";
            // The last argument is true for szKey, so the variable is written unquoted. docName
            // passes bKey, so only a literal name gets quoted.
            mdDBUtil.mdDBInstString(ref szField, ref szData, "docnameid", szKey, ref szSep, true);
            szSep = "|";
            mdDBUtil.mdDBInstString(ref szField, ref szData, "docName", szVal, ref szSep, bKey);
            szSep = "|";
            mdDBUtil.mdDBInstString(ref szField, ref szData, "bchid", mdConst.gnBchid, ref szSep, false);
            string szTable = "TDocName";
            mdSqlTSql.mdSQLTransInsert(ref sqlTrans, ref szTable, ref szField, ref szData);

            sqlTrans += " END \r\n";

            return sqlTrans;
        }

        /// <summary>
        /// Same lookup and insert, but the branch comes from TCompany's bchid, or 0 when that table
        /// is empty. There is no existence check on the generated id before the insert.
        /// </summary>
        public static void SQLGetDocName(ref System.Text.StringBuilder sqlTrans, string szKey, string szVal, bool bKey = false)
        {
            System.Text.StringBuilder szField = new System.Text.StringBuilder();
            System.Text.StringBuilder szData = new System.Text.StringBuilder();
            System.Text.StringBuilder szSet = new System.Text.StringBuilder();                // the SET list mdDBUtil.mdDBInstString also builds; not used here

            if (bKey)
            {
                sqlTrans.AppendLine(" IF (" + szVal + " IS NULL) BEGIN ROLLBACK TRANSACTION SELECT '" + mdDBUtil.mdGetLangString("Global", "ErrorInternalError", "") + mdDBUtil.mdSQLMkStr(szKey) + ")' RETURN END ");
                sqlTrans.AppendLine(" SET " + szKey + "=(ISNULL((SELECT TOP 1 docnameid FROM TDocName WHERE CAST(docName AS varbinary(250))=CAST(" + szVal + " AS varbinary(250)) AND docName=" + szVal + " AND bchid=(ISNULL((SELECT bchid FROM TCompany),0))),0)) ");
            }
            else
            {
                sqlTrans.AppendLine(" SET " + szKey + "=(ISNULL((SELECT TOP 1 docnameid FROM TDocName WHERE CAST(docName AS varbinary(250))=CAST(N'" + mdDBUtil.mdSQLMkStr(szVal) + "' AS varbinary(250)) AND docName=N'" + mdDBUtil.mdSQLMkStr(szVal) + "' AND bchid=(ISNULL((SELECT bchid FROM TCompany),0))),0)) ");
            }
            sqlTrans.AppendLine(" IF (" + szKey + "=0) BEGIN ");
            sqlTrans.AppendLine("   SET " + szKey + "=ABS(CHECKSUM(NewId())) ");
            sqlTrans.AppendLine(" IF (" + szKey + "=0) BEGIN ROLLBACK TRANSACTION SELECT -1 RETURN END ");
            mdDBUtil.mdDBInstString(ref szField, ref szData, "docnameid", szKey, ref szSet, true);
            mdDBUtil.mdDBInstString(ref szField, ref szData, "docName", szVal, ref szSet, bKey);
            // The bchid subquery is passed with true, so it is written unquoted and evaluated when
            // the insert runs.
            mdDBUtil.mdDBInstString(ref szField, ref szData, "bchid", "(ISNULL((Select bchid FROM TCompany),0))", ref szSet, true);
            string szTable = "TDocName";
            mdSqlTSql.mdSQLTransInsert(ref sqlTrans, ref szTable, ref szField, ref szData);

            sqlTrans.AppendLine(" END ");
        }

        /// <summary>
        /// Returns false when the header or its details are absent, when the script does not select
        /// 1, or when running it throws.
        /// </summary>
        public static bool DeleteTrans(int trnhdrid)
        {
            bool retValue;
            string szField = "";
            string szData = "";
            string szSet = "";
            string szSql = "";
            System.Data.DataSet ds = new DataSet();

            // Two result sets in one batch: Tables[0] is the header and Tables[1] the details in
            // index order.
            szSql += " Select * from TTrnHdr where trnhdrid=" + trnhdrid + "\r\n";
            szSql += " Select * from TTrnDtl where trnhdrid=" + trnhdrid + " order by trndtlIndex\r\n";
            mdSqlComm.mdSQLFillData(szSql, ds);
            // At least one detail row is required, since the order id is read from the first
            // detail row further down.
            if ((ds.Tables[0].Rows.Count == 0) || (ds.Tables[1].Rows.Count == 0))
            {
                clsCommon.LogException("clsDBExec.DeleteTrans.Error : No Records");
                return false;
            }
            szSql = "";
            szSql += " DECLARE @tmpBit bit \r\n";
            szSql += " declare @Count int \r\n";
            szSql += " declare @id int \r\n";
            szSql += " begin transaction \r\n";
            // Finds another header whose trnhdrDpstRefid points at this transaction. That header's
            // void fields and deposit link are then cleared.
            szSql += " SET @id=(SELECT trnhdrid FROM TTrnHdr WHERE trnhdrDpstRefid=" + ds.Tables[0].Rows[0]["trnhdrid"] + ")" + "\r\n";
            szSql += " IF @id is not null BEGIN \r\n";
            mdDBUtil.mdDBInstString(ref szField, ref szData, "trnhdrVoidDate", "NULL", ref szSet, true);
            mdDBUtil.mdDBInstString(ref szField, ref szData, "trnhdrVoidUserDocid", 0, ref szSet, false);
            mdDBUtil.mdDBInstString(ref szField, ref szData, "trnhdrVoidReasonStr", "", ref szSet, false);
            mdDBUtil.mdDBInstString(ref szField, ref szData, "trnhdrDpstRefid", "NULL", ref szSet, true);
            string szTable = "TTrnHdr";
            mdSqlTSql.mdSQLTransSet(ref szSql, ref szTable, szSet, "trnhdrid=@id");
            szSql += " END \r\n";
            // Reverses each detail's paid quantity on its order line. For example, odrdtlQtyPaid 5
            // with trndtlQty 2 becomes 3.
            for (int i = 0; i <= ds.Tables[1].Rows.Count - 1; i++)
            {
                // An odrdtlid of 0 marks a detail with no order line, so there is nothing to
                // reverse.
                if (Convert.ToInt32(ds.Tables[1].Rows[i]["odrdtlid"]) == 0)
                {
                    continue;
                }
                szTable = "TOdrDtl";
                mdSqlTSql.mdSQLTransSet(ref szSql, ref szTable, "odrdtlQtyPaid=odrdtlQtyPaid-" + ds.Tables[1].Rows[i]["trndtlQty"], "odrdtlid=" + ds.Tables[1].Rows[i]["odrdtlid"]);
            }
            // The finish bit is 1 only when every line of the order is fully paid. With 3 lines
            // and 2 fully paid, the counts are 2 versus 3, giving 0. The order is taken from the
            // first detail row.
            szSql += " SELECT @tmpBit=(CASE WHEN((select COUNT(*) from TOdrDtl where odrdtlQty=odrdtlQtyPaid and odrhdrid=" + ds.Tables[1].Rows[0]["odrhdrid"] + ") = (select COUNT(*) from TOdrDtl where odrhdrid=" + ds.Tables[1].Rows[0]["odrhdrid"] + ")) THEN  1 ELSE 0 end) " + "\r\n";
            szSql += " UPDATE TOdrHdr SET odrhdrFinish=@tmpBit WHERE odrhdrid=" + ds.Tables[1].Rows[0]["odrhdrid"] + "\r\n";
            // The deletes come after the order updates, inside the same transaction.
            mdSqlTSql.mdSQLTransDelete(ref szSql, "TTrnHdr", "trnhdrid=" + trnhdrid);
            mdSqlTSql.mdSQLTransDelete(ref szSql, "TTrnDtl", "trnhdrid=" + trnhdrid);
            mdSqlTSql.mdSQLTransDelete(ref szSql, "TTrnPym", "trnhdrid=" + trnhdrid);
            mdSqlTSql.mdSQLTransDelete(ref szSql, "TStoTrans", "trnhdrid=" + trnhdrid);
            szSql += " COMMIT TRANSACTION \r\n";
            // This 1 is the success marker checked after the script runs.
            szSql += " Select 1\r\n";
            try
            {
                System.Data.DataTable dt = new DataTable();
                mdSqlComm.mdSQLFillData(szSql, dt);
                // Both the type and the value are checked, so a message string or other value
                // selected by the script counts as failure.
                if (dt.Rows[0][0] is int && Convert.ToInt32(dt.Rows[0][0]) == 1)
                {
                    retValue = true;
                }
                else
                {
                    clsCommon.LogException("clsDBExec.DeleteTrans.ReturnError : " + dt.Rows[0][0]);
                    retValue = false;
                }
            }
            catch (Exception ex)
            {
                clsCommon.LogException("clsDBExec.DeleteTrans.Error : ", ex);
                retValue = false;
            }
            return retValue;
        }
    }
}

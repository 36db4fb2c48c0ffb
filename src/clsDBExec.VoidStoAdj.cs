/*
 * Voids one stock adjustment by building a single T-SQL batch and running it through
 * mdSqlComm.mdSQLFillData. Inside one transaction, the batch first checks the row version. It then
 * resolves the user's document id, stamps the void date and user on the TStoAdj row, and writes a
 * reversing TStoTrans row for each stock movement of the adjustment. The first cell of the first
 * returned table decides the result.
 */
using System;
using Microsoft.VisualBasic.CompilerServices;
using System.Data;


namespace torvaBex
{
    public partial class clsDBExec
    {   
        public static bool VoidStoAdj(int stoadjid, long stoAdjRowVer, string szUserName, ref string szErr)

        {
            // 1. Void STAdj Header
            // 2. Void STAdj Items
            string strCmd;
            System.Data.DataSet ds;
            bool retValue = default;
            strCmd = "";
            strCmd += " declare @Count int \r\n";
            strCmd += " declare @docUserNameid int \r\n";

            //Add in Transaction
            strCmd += " begin transaction \r\n";

            //Check Rowver if same then donothing else exit
            strCmd = strCmd + " select @Count=(Select count(*) From TStoAdj Where stoAdjRowVer=" + Conversions.ToString(stoAdjRowVer) + ") \r\n";
            // If no TStoAdj row carries the given row version, the batch rolls back and returns
            // only the localized refresh message, which ends up in szErr.
            strCmd = strCmd + " if @Count=0 BEGIN ROLLBACK TRANSACTION  select N'" + mdDBUtil.mdSQLMkStr(mdDBUtil.mdGetLangString("resLang", "FailNeedRefresh", "Fail, Need to Refresh")) + "' RETURN END \r\n";

            // Appends the SQL that fills @docUserNameid; it must come before the update and insert
            // that read that variable.
            SQLGetDocName(ref strCmd, "@docUserNameid", szUserName, false);

            string tblName = "TStoAdj";
            mdSqlTSql.mdSQLTransSet(ref strCmd, ref tblName, "stoAdjVoidDate=GetDate(),stoadjVoidUserDocid=@docUserNameid ", "stoadjid=" + Conversions.ToString(stoadjid));


            strCmd += " INSERT INTO TStoTrans(StoTransid,StoTransQty,StoTransCost,stoitmid,mnitmid,stoadjid,trnhdrid,trndtlid,StoTransType,StoTransRemarkDocid,StoTransCreateDate,ktnid,StoTransUserDocid,bchid)  ";
            // Each copied movement gets its quantity negated, so a movement of 5 gets a -5 partner
            // and the pair nets to zero. The new rows use type 3 and the current gnBchid, and take
            // a random id from CHECKSUM(NewId()).
            strCmd = strCmd + " (SELECT ABS(CHECKSUM(NewId())), -(StoTransQty), StoTransCost ,stoitmid,mnitmid," + Conversions.ToString(stoadjid) + ", trnhdrid, trndtlid,3,0,StoTransCreateDate,ktnid,@docUserNameid," + Conversions.ToString(mdConst.gnBchid) + " FROM TStoTrans WHERE stoadjid=" + Conversions.ToString(stoadjid) + ") \r\n";

            strCmd += " COMMIT TRANSACTION \r\n";

            strCmd += " Select 1 \r\n";
            ds = new System.Data.DataSet();
            mdSqlComm.mdSQLFillData(strCmd, ds, false, null);
            // Only the success path selects 1; any other first value (a message text, or the -1 of
            // a rolled-back document name) goes to szErr.
            if (ds.Tables[0].Rows[0][0] is int && Conversions.ToInteger(ds.Tables[0].Rows[0][0]) == 1)
            {
                retValue = true;
            }
            else
            {
                szErr = Conversions.ToString(ds.Tables[0].Rows[0][0]);
                retValue = false;
            }

            return retValue;
        } // VoidStoAdj
    }
}

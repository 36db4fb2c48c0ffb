/*
 * Checks the printing rules and database jobs by calling clsPrintPOS and clsDBExec directly
 * instead of going through Main. Each test edits the sample rows with plain SQL before it prints,
 * so it relies on TestDb's fresh database. The sample document names appear throughout: docid 11
 * is alice and 12 is bob.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace torvaBex.Tests
{
    /// <summary>The rules, branches and error paths that the jobs rest on.</summary>
    public class RuleTests : TestDb
    {
        /// <summary>
        /// Prints into the object's szHtml and passes szOther on as extra arguments, such as the
        /// Str11 and Str12 pairs used below.
        /// </summary>
        static string Receipt(int trnhdrid, params string[] szOther)
        {
            clsPrintPOS pnt = new clsPrintPOS();
            pnt.PrintRcp(trnhdrid, true, "", szOther);
            return pnt.szHtml;
        }

        /// <summary>
        /// The new line's id is 100 + nIndex, so indexes must differ within a test. The amount goes
        /// into both the line amount and the GST line amount, and the name into both the receipt
        /// name and the first description.
        /// </summary>
        static void AddLine(int trnhdrid, int nIndex, string szName, decimal decQty, decimal decAmt, int nLineType)
        {
            Query("INSERT INTO TTrnDtl (trndtlid, trnhdrid, trndtlIndex, odrhdrid, odrdtlid, stoitmid, mnitmid, trndtlLineType, trndtlSpCat, trndtlQty, trndtlRcpName, trndtlDesp1, trndtlLineAmt, trndtlGSTLineAmt) VALUES ("
                + (100 + nIndex) + ", " + trnhdrid + ", " + nIndex + ", 0, 0, 0, 0, " + nLineType + ", 0, " + decQty + ", N'" + szName + "', N'" + szName + "', " + decAmt + ", " + decAmt + ")");
        }

        [Fact]
        public void ReceiptMergesSameItemsAndHidesZeroLines()
        {
            // Both settings rows are set to 1 first, and the merging and hiding below are checked
            // under that setting.
            Query("UPDATE TCommon SET comInt32=1 WHERE comid IN (135, 136)");
            AddLine(1, 3, "Nasi Lemak", 1, 5.00m, 1);
            AddLine(1, 4, "Free Sambal", 1, 0, 1);
            // A quantity of zero has no unit price to compare: the line prints unmerged.
            AddLine(1, 5, "Takeaway Box", 0, 0.50m, 1);
            // The sample receipt already holds Nasi Lemak, so with the added 1 at 5.00 it prints
            // once as 3 for 15.00. Lines at the same unit price merge by adding their quantities
            // and amounts.
            string szHtml = Receipt(1);
            Assert.Equal(1, Count(szHtml, ">Nasi Lemak<"));
            Assert.Contains(">3</div>\r\n<div class=\"fontS c2 nobreak\">Nasi Lemak</div>\r\n<div class=\"fontS c3\">15.00<", szHtml);
            Assert.DoesNotContain("Free Sambal", szHtml);
            Assert.Contains(">Takeaway Box<", szHtml);
        }

        [Fact]
        public void ComboChildHidesAQuantityEqualToItsParents()
        {
            AddLine(1, 3, "Set Lunch", 2, 20.00m, (int)mdConst.enumTrnDtlLineType.LineCmbParent);
            AddLine(1, 4, "Soup", 2, 0, (int)mdConst.enumTrnDtlLineType.LineCmbChild);
            AddLine(1, 5, "Extra Egg", 1, 1.00m, (int)mdConst.enumTrnDtlLineType.LineCmbChild);
            // Soup's quantity of 2 equals that of its Set Lunch parent, so its quantity cell is
            // dropped and the name takes the wider cs1 cell. Extra Egg's 1 differs from the
            // parent's, so it prints.
            string szHtml = Receipt(1);
            Assert.Contains("<div class=\"fontS cs1 c2 nobreak\">Soup<", szHtml);
            Assert.Contains("<div class=\"fontS c1\">1</div>\r\n<div class=\"fontS c2 nobreak\">Extra Egg<", szHtml);
        }

        [Fact]
        public void TaxInclusiveReceiptSignsEachCodeAndSummarisesIt()
        {
            Query("UPDATE TTrnDtl SET trndtlGSTInclusive=1 WHERE trnhdrid=2");
            // With every line of receipt 2 tax inclusive, each name carries its tax code mark. The
            // per-rate SST lines give way to a summary whose two figures per code add to 20.00 and
            // 10.00.
            string szHtml = Receipt(2);
            Assert.Contains(">* Chicken Rice<", szHtml);
            Assert.Contains(">* Iced Lemon Tea<", szHtml);
            Assert.Contains("># Cake Slice<", szHtml);
            Assert.Contains(">SSTSummary : <", szHtml);
            Assert.Contains(">* - 6%</div>\r\n<div class=\"fontS nobreak\">18.80</div>\r\n<div class=\"fontS nobreak\">1.20<", szHtml);
            Assert.Contains("># - 10%</div>\r\n<div class=\"fontS nobreak\">9.00</div>\r\n<div class=\"fontS nobreak\">1.00<", szHtml);
            Assert.DoesNotContain("SST (6%)", szHtml);
        }

        [Fact]
        public void CashAloneShowsTenderedAndChangeOtherwiseOneLinePerPayment()
        {
            // Receipt 1 is paid in cash alone: 20.00 tendered less 7.50 change means a 12.50 bill.
            string szCash = Receipt(1);
            Assert.Contains(">Tendered : 20.00<", szCash);
            Assert.Contains(">Change : 7.50<", szCash);
            // Receipt 2's three payments, 20.00 + 5.00 + 7.20, make up its 32.20 grand total. With
            // more than cash, one line prints per payment along with a signature line.
            string szMixed = Receipt(2);
            Assert.DoesNotContain("Tendered", szMixed);
            Assert.Contains(">Visa\\Maybank : **34444 : 20.00<", szMixed);
            Assert.Contains(">Redeem : 50 : 5.00<", szMixed);
            Assert.Contains(">Fiuu : FI778899 : 7.20<", szMixed);
            Assert.Contains(">Signature : <", szMixed);
        }

        [Fact]
        public void EInvoiceTextPrintsItsQRCodeAndCaption()
        {
            Assert.DoesNotContain("Scan for e-Invoice", Receipt(1));
            // Longer than version 7 holds, so the encoder's retry at a higher version is taken.
            string szHtml = Receipt(1, "Str12=https://einvoice.example/" + new string('x', 140), "Str11=See you soon");
            Assert.Contains(">See you soon<", szHtml);
            Assert.Contains(">Scan for e-Invoice<", szHtml);
        }

        [Fact]
        public void VoidedReceiptPrintsTheAuditLayout()
        {
            // Setting the void user, number and date is enough to switch to the audit layout;
            // docid 12 prints as bob, and the date prints as dd/MM/yyyy HH:mm.
            Query("UPDATE TTrnHdr SET trnhdrVoidUserDocid=12, trnhdrVoidRcpStr='VOID0001', trnhdrVoidRefDate='2026-12-02 10:00:00' WHERE trnhdrid=1");
            string szHtml = Receipt(1);
            Assert.Contains(">Audit Report<", szHtml);
            Assert.Contains(">Void Receipt No : VOID0001<", szHtml);
            Assert.Contains(">Void Receipt Date : 02/12/2026 10:00<", szHtml);
            Assert.Contains(">Void By : bob<", szHtml);
            Assert.Contains(">Authorized By<", szHtml);
            Assert.DoesNotContain("TAX INVOICE", szHtml);
        }

        [Fact]
        public void MemberPointLicenceStaysOffAndIsLogged()
        {
            string szLog = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            // The log is named by today's date in the base directory, and deleting it first keeps
            // lines from earlier runs out of the check.
            File.Delete(szLog);
            Receipt(2);
            Assert.False(clsCommon.IsMPointActive());
            Assert.Contains("IsMPointActive=False, HWKey not same", File.ReadAllText(szLog));
        }

        [Fact]
        public void PaymentDetailPrintsNothingForAShiftWithoutPayments()
        {
            clsPrintPOS pnt = new clsPrintPOS();
            pnt.PrintPaymentDetail(1, "POS9");
            Assert.DoesNotContain("<div", pnt.szHtml);
        }

        [Fact]
        public void ExpiringGroupsPrintOnceWhenEveryExpiryIsWithin30Days()
        {
            // Removing this row leaves every expiry inside 30 days, and each expiring group must
            // then print exactly once.
            Query("DELETE FROM TCstPoint WHERE cstpointid=7");
            clsPrintPOS pnt = new clsPrintPOS();
            pnt.PrintCustomerPointHistory(2, "");
            Assert.Equal(1, Count(pnt.szHtml, ">Point expiring on " + DateTime.Today.AddDays(10).ToString("dd/MM/yyyy") + "<"));
            Assert.Equal(1, Count(pnt.szHtml, ">Point expiring on " + DateTime.Today.AddDays(20).ToString("dd/MM/yyyy") + "<"));
        }

        [Fact]
        public void DeleteTransUndoesItsOrderAndDepositOrRefusesAMissingOne()
        {
            // Deleting transaction 4 undoes its changes: the order's paid quantities go back to 0,
            // the order is unfinished again, and deposit 3 loses its link and void date. Its stock
            // movements are removed, and a second delete returns false.
            Assert.True(clsDBExec.DeleteTrans(4));
            DataTable dt = Query("SELECT odrdtlQtyPaid FROM TOdrDtl ORDER BY odrdtlid");
            Assert.Equal(0m, dt.Rows[0][0]);
            Assert.Equal(0m, dt.Rows[1][0]);
            Assert.Equal(false, Scalar("SELECT odrhdrFinish FROM TOdrHdr WHERE odrhdrid=1"));
            DataRow dep = Query("SELECT trnhdrDpstRefid, trnhdrVoidDate FROM TTrnHdr WHERE trnhdrid=3").Rows[0];
            Assert.Equal(DBNull.Value, dep[0]);
            Assert.Equal(DBNull.Value, dep[1]);
            Assert.Equal(0, Query("SELECT * FROM TStoTrans WHERE trnhdrid=4").Rows.Count);
            Assert.False(clsDBExec.DeleteTrans(4));
        }

        [Fact]
        public void VoidStoAdjReversesEachMovementOrAsksForARefresh()
        {
            string szErr = "";
            // 999 does not match the row version, so the void is refused with this message and no
            // movement is added.
            Assert.False(clsDBExec.VoidStoAdj(1, 999, "alice", ref szErr));
            Assert.Equal("Fail, Need to Refresh", szErr);
            Assert.Equal(2, Query("SELECT * FROM TStoTrans WHERE stoadjid=1").Rows.Count);
            Assert.True(clsDBExec.VoidStoAdj(1, 1001, "alice", ref szErr));
            // The reversal rows are type 3 and made by alice; each is the opposite of an original
            // quantity, here -10 and 3.
            DataTable dt = Query("SELECT StoTransQty, StoTransCost, stoitmid FROM TStoTrans WHERE stoadjid=1 AND StoTransType=3 AND StoTransUserDocid=11 ORDER BY stoitmid");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(-10m, dt.Rows[0]["StoTransQty"]);
            Assert.Equal(3m, dt.Rows[1]["StoTransQty"]);
            // The row version moved on, so the same version is now stale.
            Assert.False(clsDBExec.VoidStoAdj(1, 1001, "alice", ref szErr));
        }

        [Fact]
        public void SQLGetDocNameFindsAnExistingNameInBothForms()
        {
            string szSql = " DECLARE @first int \r\n DECLARE @docid int \r\n BEGIN TRANSACTION \r\n";
            // The string and StringBuilder overloads append to one batch. alice and bob already
            // exist, so ids 11 and 12 come back and no row is added.
            clsDBExec.SQLGetDocName(ref szSql, "@first", "alice");
            StringBuilder sb = new StringBuilder(szSql);
            clsDBExec.SQLGetDocName(ref sb, "@docid", "bob");
            sb.AppendLine(" COMMIT TRANSACTION SELECT @first, @docid");
            DataRow row = Query(sb.ToString()).Rows[0];
            Assert.Equal(11, row[0]);
            Assert.Equal(12, row[1]);
            Assert.Equal(2, Query("SELECT * FROM TDocName").Rows.Count);
        }

        [Fact]
        public void ALongReceiptPrintsEachLineOnceOverSeveralPages()
        {
            // Eighty extra lines, with ids 111 to 190, push the receipt over several pages.
            for (int i = 1; i <= 80; i++)
            {
                AddLine(1, 10 + i, "Item " + i.ToString("00"), 1, i, 1);
            }
            string szHtml = Receipt(1);
            for (int i = 1; i <= 80; i++)
            {
                Assert.Equal(1, Count(szHtml, ">Item " + i.ToString("00") + "<"));
            }
            // The shop name and the closing line print once, not once per page.
            Assert.Equal(1, Count(szHtml, ">Demo Cafe<"));
            Assert.Equal(1, Count(szHtml, ">Thank you, please come again<"));
        }
    }
}

/*
 * Each job is run through mdMain.Main with the argument array a start would pass, and then the
 * test checks either the HTML copy that RunPrintJob reads back or the database itself. The
 * assertions match exact markup, so changing class names, the \r\n between divs or number formats
 * breaks them.
 */
using System.Text;
using Xunit;

namespace torvaBex.Tests
{
    /// <summary>One test for each job, run as the start runs it.</summary>
    public class JobTests : TestDb
    {
        [Fact]
        public void ReceiptPrintsItemsTaxAndPayments()
        {
            // The first two arguments name the job and its id, and also name the file read back,
            // here receipt-2.html.
            string szHtml = RunPrintJob("receipt", "2");
            Assert.Contains(">TAX INVOICE<", szHtml);
            Assert.Contains(">Chicken Rice<", szHtml);
            Assert.Contains(">SST (6%) :<", szHtml);
            Assert.Contains(">1.20<", szHtml);
            Assert.Contains(">SST (10%) :<", szHtml);
            // Matching the label and value together, joined by the \r\n written between divs, ties
            // 32.20 to Grand Total and not to any other figure.
            Assert.Contains(">Grand Total (RM):</div>\r\n<div class=\"fontHilight c3 nobreak\">32.20<", szHtml);
            Assert.Contains(">Point Earned : 32<", szHtml);
        }

        [Fact]
        public void BillShowsDepositAndBalance()
        {
            // Bill 4 is printed with a table label and a Str06 argument. The checks below expect
            // the grand total to be the total less the deposit: 26.00 - 10.00 = 16.00.
            string szHtml = RunPrintJob("bill", "4", "TA012", "Str06=10.00");
            Assert.Contains(">UNFINALIZED BILL<", szHtml);
            Assert.Contains(">TA012<", szHtml);
            Assert.Contains(">Total (RM):</div>\r\n<div class=\"fontHilight c3 nobreak\">26.00<", szHtml);
            Assert.Contains(">Deposit (RM):</div>\r\n<div class=\"fontHilight c3 nobreak\">10.00<", szHtml);
            Assert.Contains(">Grand Total (RM):</div>\r\n<div class=\"fontHilight c3 nobreak\">16.00<", szHtml);
            Assert.Contains(">This is not a receipt.<", szHtml);
            Assert.DoesNotContain("Tendered", szHtml);
        }

        [Fact]
        public void PointHistoryShowsBalanceExpiringGroupsAndPastRows()
        {
            // The sample point rows are dated relative to today, so every expected date is built
            // from DateTime.Today.
            string szHtml = RunPrintJob("points", "2", "Member");
            Assert.Contains(">Point Balance : 82<", szHtml);
            Assert.Contains(">Points will expire within 30 days<", szHtml);
            // Row 0 expires in 45 days, beyond the 30: both groups within them still print.
            Assert.Contains(">Point expiring on " + System.DateTime.Today.AddDays(10).ToString("dd/MM/yyyy") + "</div>\r\n<div class=\"fontS c3\">50<", szHtml);
            Assert.Contains(">Point expiring on " + System.DateTime.Today.AddDays(20).ToString("dd/MM/yyyy") + "</div>\r\n<div class=\"fontS c3\">15<", szHtml);
            Assert.DoesNotContain(System.DateTime.Today.AddDays(45).ToString("dd/MM/yyyy"), szHtml);
            // Only rows dated before today are listed.
            Assert.Contains(">" + System.DateTime.Today.AddDays(-40).ToString("dd/MM/yyyy") + "</div>\r\n<div class=\"fontS c2\">Earn</div>\r\n<div class=\"fontS c3\">100<", szHtml);
            Assert.Contains(">Redeem</div>\r\n<div class=\"fontS c3\">-50<", szHtml);
            Assert.DoesNotContain(">Expired<", szHtml);
        }

        [Fact]
        public void PaymentDetailGroupsEachKindByPaymentType()
        {
            string szHtml = RunPrintJob("paymentdetail", "1", "POS1");
            Assert.Contains(">Payment Detail<", szHtml);
            // Each payment type gets a total line whose bracket counts its payments: two Visa
            // payments add to 35.00 and one Fiuu payment to 7.20.
            Assert.Contains(">Total Visa (2) </div>\r\n<div class=\"fontS c1\">35.00<", szHtml);
            Assert.Contains(">Total Fiuu (1) </div>\r\n<div class=\"fontS c1\">7.20<", szHtml);
            // Deposit and coupon payments are listed under their own headings, each with its
            // payment type and document number.
            Assert.Contains(">---Deposit---</div>\r\n<div class=\"fontS\">Visa</div>\r\n<div class=\"fontS c31\">DEP0001<", szHtml);
            Assert.Contains(">Total TnG eWallet (1) </div>\r\n<div class=\"fontS c1\">30.00<", szHtml);
            Assert.Contains(">---Coupon---</div>\r\n<div class=\"fontS\">Visa</div>\r\n<div class=\"fontS c31\">CPN0001<", szHtml);
            // Cash payments are not listed.
            Assert.DoesNotContain("RCP0001", szHtml);
        }

        [Fact]
        public void DeleteTransRemovesTheTransaction()
        {
            Assert.Equal(0, mdMain.Main(new[] { "deletetrans", "4" }));
            Assert.Equal(0, Query("SELECT * FROM VTrnFull WHERE trnhdrid=4").Rows.Count);
            Assert.Equal(0, Query("SELECT * FROM VTrnPym WHERE trnhdrid=4").Rows.Count);
        }

        [Fact]
        public void VoidStoAdjStampsTheVoid()
        {
            // 1001 is the row version that the void must match; RuleTests shows that a stale
            // version is refused.
            Assert.Equal(0, mdMain.Main(new[] { "voidstoadj", "1", "1001", "carol" }));
            Assert.NotEqual(System.DBNull.Value, Scalar("SELECT stoAdjVoidDate FROM TStoAdj WHERE stoadjid=1"));
            // The void adds an opposite movement for each original one, so all quantities for the
            // adjustment sum to zero.
            Assert.Equal(0m, System.Convert.ToDecimal(Scalar("SELECT SUM(StoTransQty) FROM TStoTrans WHERE stoadjid=1")));
        }

        [Fact]
        public void SQLGetDocNameAddsANewNameInATransaction()
        {
            // SQLGetDocName only appends statements, so the test supplies the declare, the
            // transaction and the final SELECT that reads the id back.
            StringBuilder sb = new StringBuilder(" DECLARE @docid int \r\n BEGIN TRANSACTION \r\n");
            clsDBExec.SQLGetDocName(ref sb, "@docid", "carol");
            sb.AppendLine(" COMMIT TRANSACTION SELECT @docid");
            int nId = (int)Scalar(sb.ToString());
            Assert.True(nId > 0);
            // carol is not among the sample names, so a new row is added under bchid 1, the value
            // TestDb puts in gnBchid.
            Assert.Equal("carol", Scalar("SELECT docName FROM TDocName WHERE bchid=1 AND docnameid=" + nId));
        }
    }
}

/*
 * Parses the command line and loads the branch id from TCompany. It then either runs one of two
 * database jobs and reports the result in the exit code, or prints one document through
 * clsPrintPOS and saves the HTML that object holds to a file. The exit code is 0 on success, 1
 * when a database job reports failure, and 2 for an unknown command or too few arguments.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;

namespace torvaBex
{
    /// <summary>The start: runs one job from the command line.</summary>
    public static class mdMain
    {
        const string szUsage = @"usage: torvaBex.exe <command>
  receipt <trnhdrid> [StrNN=text ...]
  bill <trnhdrid> <order no> [StrNN=text ...]
  points <cstid> [title]
  paymentdetail <batch> <cashier machine>
  deletetrans <trnhdrid>
  voidstoadj <stoadjid> <rowver> <user>";

        [STAThread]
        public static int Main(string[] args)
        {
            string[] szCommands = { "receipt", "bill", "points", "paymentdetail", "deletetrans", "voidstoadj" };
            // Each count includes the command word itself and matches szCommands by position: bill
            // needs three arguments, e.g. bill 1001 7, while the title of points is optional.
            int[] nArgs = { 2, 3, 2, 3, 2, 4 };
            // Matching is exact and case-sensitive, so Receipt is unknown and shows the usage.
            int nCmd = args.Length > 0 ? Array.IndexOf(szCommands, args[0]) : -1;
            // nCmd < 0 is tested first, so nArgs is never indexed with -1.
            if (nCmd < 0 || args.Length < nArgs[nCmd])
            {
                Console.WriteLine(szUsage);
                return 2;
            }
            DataTable dt = new DataTable();
            // TCompany must have a row, since row 0 is read without a check.
            mdSqlComm.mdSQLFillData("SELECT bchid FROM TCompany", dt);
            mdConst.gnBchid = Conversions.ToInteger(dt.Rows[0]["bchid"]);
            int nId = Conversions.ToInteger(args[1]);
            clsPrintPOS pnt = new clsPrintPOS();
            string szPrinter;
            switch (args[0])
            {
                case "deletetrans":
                    bool bDeleted = clsDBExec.DeleteTrans(nId);
                    Console.WriteLine("DeleteTrans: " + bDeleted);
                    return bDeleted ? 0 : 1;
                case "voidstoadj":
                    string szErr = "";
                    bool bVoided = clsDBExec.VoidStoAdj(nId, Conversions.ToLong(args[2]), args[3], ref szErr);
                    Console.WriteLine("VoidStoAdj: " + bVoided + (bVoided ? "" : " : " + szErr));
                    return bVoided ? 0 : 1;
                case "receipt":
                    szPrinter = pnt.PrintRcp(nId, true, "", args.Skip(2).ToArray());
                    break;
                case "bill":
                    szPrinter = pnt.PrintRcp(nId, false, args[2], args.Skip(3).ToArray());
                    break;
                case "points":
                    szPrinter = pnt.PrintCustomerPointHistory(nId, args.Length > 2 ? args[2] : "");
                    break;
                // Only paymentdetail reaches this case, because the command was checked against
                // the list above and every other command has its own case.
                default:
                    szPrinter = pnt.PrintPaymentDetail(nId, args[2]);
                    break;
            }
            // Uses args[1] as typed and a relative path, so the file lands in the working
            // directory, e.g. receipt-1001.html.
            string szFile = args[0] + "-" + args[1] + ".html";
            File.WriteAllText(szFile, pnt.szHtml);
            Console.WriteLine("Printed on " + szPrinter + "; HTML copy: " + szFile);
            return 0;
        }
    }
}

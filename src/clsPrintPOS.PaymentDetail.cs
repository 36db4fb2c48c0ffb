/*
 * Prints the payment-detail part of a POS printout onto the page that a PrintPageEventArgs
 * supplies. The rows come from four tables in the shared data set _dsPnt, one for each section:
 * sales, deposit, top up and coupon. Within each section, rows are grouped into runs that share
 * the same payment type name. Each run gets a heading, one line per receipt with its amount, and a
 * ruled subtotal block. The vertical cursor nPntTop is passed by reference through every draw
 * helper and through DoPage. Whenever a helper or DoPage signals a stop, the method abandons the
 * layout at once and returns false.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using Microsoft.VisualBasic.CompilerServices;

namespace torvaBex
{
    public partial class clsPrintPOS
    {
        /// <summary>
        /// Lays out the whole payment-detail block starting at nPntTop and moves nPntTop down past
        /// every line it prints. It returns true when every row of all four tables has been laid
        /// out, or when all four tables are empty and nothing is drawn. It returns false as soon as
        /// DoPage, DrawOut or DrawRight returns true, which leaves nPntTop wherever drawing
        /// stopped. Only fontS and fontM are used; fontL is accepted but not read here.
        /// </summary>
        private bool PrintDtl_PaymentDetail(PrintPageEventArgs e, ref int nPntTop, Font fontS, Font fontM, Font fontL)
        {
            // strData is reused for every string that is measured and drawn, and size always holds
            // the measurement of the text just assigned.
            string strData = "";
            // Heights from this measurement drive every vertical step. After a left/right pair is
            // drawn on one row, size holds the right-hand amount's measurement, so that text sets
            // the row height.
            SizeF size;
            // The four tables hold the Sales, Deposit, Top Up and Coupon sections, which print in
            // that order.
            DataTable pvOther, pvCoupon, pvDeposit, pvTopUp;
            // strCode holds the payment type name of the group now being printed. Each row's
            // pymtypeName is compared with it to find where one group ends and the next begins.
            string strCode = "";
            // All four tables must exist in _dsPnt. The DataTableCollection string indexer yields
            // null for an unknown name, and the Rows.Count checks below would then throw.
            pvOther = this._dsPnt.Tables["VTrnPymOther"];
            pvDeposit = this._dsPnt.Tables["DepositVTrnPymOther"];
            pvTopUp = this._dsPnt.Tables["TopUpVTrnPymOther"];
            pvCoupon = this._dsPnt.Tables["CouponVTrnPymOther"];
            // If every table is empty, no title is printed and control falls straight through to
            // return true.
            if (pvOther.Rows.Count > 0 || pvDeposit.Rows.Count > 0 || pvTopUp.Rows.Count > 0 || pvCoupon.Rows.Count > 0)
            {
                // The block title is measured and centred in fontM. Its result is not checked, so
                // only the DoPage call that follows can stop the method here.
                strData = "Payment Detail";
                size = e.Graphics.MeasureString(strData, fontM);
                string strTag = "fontM";
                DrawCentre(strData, ref fontM, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag);
                // Moves the cursor down by the measured height plus one unit and rounds to an int.
                // For example, 100 + 14.3 + 1 = 115.3 becomes 115. Math.Round uses banker's
                // rounding, so 115.5 becomes 116 and 116.5 also becomes 116.
                nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                // Every DoPage call gets the cursor, the _bDraw flag and the event args by
                // reference. A true result ends the method with false, and the same rule applies
                // at every later DoPage check.
                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                {
                    return false;
                }
                // dTot is the running amount of the current group and nNo is its row count, kept
                // as a decimal. Both are cleared whenever a subtotal is printed and again before
                // each section.
                decimal dTot = 0; decimal nNo = 0; strCode="";
                if (pvOther.Rows.Count > 0)
                {
                    // The "---Sales---" heading only appears when at least one other section also
                    // has rows. A printout with sales alone shows just the groups under the block
                    // title.
                    if (pvDeposit.Rows.Count > 0 || pvTopUp.Rows.Count > 0 || pvCoupon.Rows.Count > 0)
                    {
                        strData = "---Sales---";
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS";
                        DrawCentre(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag);
                        nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                        if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                        {
                            return false;
                        }
                    }
                    // Rows are read in table order. Grouping works only on adjacent rows, so the
                    // same payment type appearing in two separate runs produces two groups, each
                    // with its own subtotal.
                    for (int i = 0; i <= pvOther.Rows.Count - 1; i++)
                    {
                        DataRow row = pvOther.Rows[i];
                        // Compares the row's pymtypeName with strCode using a binary
                        // (case-sensitive) object comparison. A change means the previous group is
                        // finished and a new group heading is due.
                        if (Operators.ConditionalCompareObjectNotEqual(row["pymtypeName"], strCode, false))
                        {
                            // When i is 0 there is no earlier group, so the subtotal is skipped
                            // and only the first heading is printed.
                            if (i > 0)
                            {
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                // The label is built from the group just finished, before strCode
                                // moves on. For example, two Cash rows give "Total Cash (2) ",
                                // where nNo converts to plain "2".
                                strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c2";
                                // The label goes to the left column (tag "fontS c2") and the
                                // amount to the right (tag "fontS c1"), both at the same nPntTop.
                                // The cursor moves down only once, after both are drawn, so they
                                // share one printed row.
                                if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                // The two-section format prints thousands separators and two
                                // decimals, with a leading minus for negatives. So 1234.5 becomes
                                // "1,234.50", -12 becomes "-12.00" and 0 becomes "0.00".
                                strData = dTot.ToString("#,##0.00;-#,##0.00");
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c1";
                                if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                // A second rule closes the subtotal block. DrawLine takes the
                                // cursor by reference, and a DoPage check follows it just as it
                                // follows each text row.
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                // Clears the totals so the group that starts with this row counts
                                // from zero.
                                dTot = 0;nNo = 0;
                            }
                            // Sales group headings are wrapped in dashes, for example "-- Card
                            // --". The Deposit, Top Up and Coupon sections print the bare name
                            // instead.
                            strData = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("-- ", row["pymtypeName"]), " --"));
                            // The heading is measured in fontM but drawn with the fontS tag, so
                            // the step below it uses the taller fontM height.
                            size = e.Graphics.MeasureString(strData, fontM);
                            strTag = "fontS";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            // strCode is updated only after the heading is drawn, so any subtotal
                            // printed above still names the previous group.
                            strCode = Conversions.ToString(row["pymtypeName"]);
                        }                        
                        // Every row counts toward its group, including the first row of a new
                        // group, because the subtotal reset happens before this line.
                        nNo = decimal.Add(nNo, decimal.One);
                        // Adds the row's amount through late-bound object addition and converts
                        // the result back to decimal. For example, rows of 10, 5.5 and then a
                        // different type with 20 give 15.5 for the first group, and the third row
                        // starts a fresh total of 20.
                        dTot = Conversions.ToDecimal(Operators.AddObject(dTot , pvOther.Rows[i]["trnpymAmt"]));

                        // The row's receipt text goes in the left column (tag "fontS c31"). Its
                        // amount is drawn right-aligned on the same row (tag "fontS c33").
                        strData = Conversions.ToString(row["trnhdrRcpStr"]);
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c31";
                        if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        }
                        // The amount is read from the row again and formatted the same way as the
                        // subtotals, so detail lines and totals line up in style.
                        strData = Conversions.ToDecimal(pvOther.Rows[i]["trnpymAmt"]).ToString("#,##0.00;-#,##0.00");
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c33";
                        if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        }
                        // One step per detail row, sized by the measured amount string.
                        nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                        if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                        {
                            return false;
                        }
                        // No later row can trigger a group change, so the last row closes its own
                        // group. Rows Cash 10, Cash 5.5, Card 20 print "-- Cash --", two lines,
                        // "Total Cash (2) " 15.50, "-- Card --", one line, and finally "Total Card
                        // (1) " 20.00.
                        if (i == pvOther.Rows.Count - 1)
                        {
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c2";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            strData = dTot.ToString("#,##0.00;-#,##0.00");
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c1";
                            if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            // The totals are cleared after the final subtotal. The section-level
                            // reset below repeats this so each section starts clean however its
                            // loop ended.
                            dTot = 0; nNo = 0;
                        }
                    }
                }
                // Clearing strCode as well as the totals means the first Deposit row is compared
                // against "" rather than the last sales type. A Deposit group sharing a name with
                // the last sales group still gets its own heading.
                dTot = 0; nNo = 0; strCode = "";
                if (pvDeposit.Rows.Count > 0)
                {
                    // Unlike the sales heading, "---Deposit---" is printed whenever this table has
                    // any rows, whatever the other tables hold.
                    strData = "---Deposit---";
                    size = e.Graphics.MeasureString(strData, fontS);
                    strTag = "fontS";
                    DrawCentre(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag);
                    nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                    if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                    {
                        return false;
                    }
                    for (int i = 0; i <= pvDeposit.Rows.Count - 1; i++)
                    {
                        DataRow row = pvDeposit.Rows[i];
                        // Same adjacent-run grouping as the sales loop. A change of pymtypeName
                        // from the previous deposit row closes the open group before starting the
                        // next.
                        if (Operators.ConditionalCompareObjectNotEqual(row["pymtypeName"], strCode, false))
                        {
                            if (i > 0) {
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                                    return false;
                                }
                                // Builds the deposit subtotal label from the group that has just
                                // ended, along with its row count.
                                strData = "Total "+strCode+" (" + Conversions.ToString(nNo) + ") ";
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c2";
                                if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                                    return false;
                                }
                                strData = dTot.ToString("#,##0.00;-#,##0.00");
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c1";
                                if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                                    return false;
                                }
                                nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                                    return false;
                                }
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                                    return false;
                                }
                                dTot = 0; nNo = 0;
                            }
                            // Deposit headings show the payment type name without surrounding
                            // dashes. The spacing still uses the fontM measurement.
                            strData = Conversions.ToString(row["pymtypeName"]);
                            size = e.Graphics.MeasureString(strData, fontM);
                            strTag = "fontS";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                                return false;
                            }
                            strCode = Conversions.ToString(row["pymtypeName"]);
                        }                        
                        nNo = decimal.Add(nNo , decimal.One);
                        // The deposit group total accumulates the same way as in sales and is
                        // printed at the next type change or after the last row.
                        dTot = Conversions.ToDecimal(Operators.AddObject(dTot , pvDeposit.Rows[i]["trnpymAmt"]));

                        strData = Conversions.ToString(row["trnhdrRcpStr"]);
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c31";
                        if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        }
                        strData = Conversions.ToDecimal(pvDeposit.Rows[i]["trnpymAmt"]).ToString("#,##0.00;-#,##0.00");
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c33";
                        if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                            return false;
                        }
                        nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                        if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                            return false;
                        }
                        // The final deposit row prints the closing subtotal, because the loop ends
                        // before any type change could trigger it.
                        if (i == pvDeposit.Rows.Count-1) {
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c2";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            strData = dTot.ToString("#,##0.00;-#,##0.00");
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c1";
                            if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            dTot = 0; nNo = 0;
                        }  
                    }
                }
                // Resets before the Top Up section, so counts and the group name never carry over
                // from deposits.
                dTot = 0; nNo = 0; strCode = "";
                if (pvTopUp.Rows.Count > 0)
                {
                    // "---Top Up---" is printed whenever this table has rows. The cursor step and
                    // DoPage check follow the same pattern as the other section headings.
                    strData = "---Top Up---";
                    size = e.Graphics.MeasureString(strData, fontS);
                    strTag = "fontS";
                    DrawCentre(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag);
                    nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                    if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                    {
                        return false;
                    }
                    for (int i = 0; i <= pvTopUp.Rows.Count - 1; i++)
                    {
                        DataRow row = pvTopUp.Rows[i];
                        // The top-up rows are grouped by consecutive pymtypeName. A single-row
                        // table prints a heading, one detail line and a subtotal of count 1.
                        if (Operators.ConditionalCompareObjectNotEqual(row["pymtypeName"], strCode, false))
                        {
                            if (i > 0)
                            {
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c2";
                                if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                strData = dTot.ToString("#,##0.00;-#,##0.00");
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c1";
                                if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                dTot = 0; nNo = 0;
                            }
                            // Top-up group headings are the bare payment type name, drawn with the
                            // fontS tag.
                            strData = Conversions.ToString(row["pymtypeName"]);
                            size = e.Graphics.MeasureString(strData, fontM);
                            strTag = "fontS";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strCode = Conversions.ToString(row["pymtypeName"]);
                        }                        
                        nNo = decimal.Add(nNo , decimal.One);
                        // The running top-up total for the current group. A group of amounts 50
                        // and 25 reports "(2)" and 75.00.
                        dTot = Conversions.ToDecimal(Operators.AddObject(dTot , pvTopUp.Rows[i]["trnpymAmt"]));

                        strData = Conversions.ToString(row["trnhdrRcpStr"]);
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c31";
                        if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        } 
                        strData = Conversions.ToDecimal(pvTopUp.Rows[i]["trnpymAmt"]).ToString("#,##0.00;-#,##0.00");
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c33";
                        if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                            return false;
                        }
                        nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                        if (this.DoPage(ref nPntTop, ref this._bDraw, ref e)) {
                            return false;
                        }
                        // The closing subtotal for the last top-up group. The subtotal sequence
                        // mirrors the sales and deposit sections step for step.
                        if (i == pvTopUp.Rows.Count-1) {
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c2";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            strData = dTot.ToString("#,##0.00;-#,##0.00");
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c1";
                            if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true)) {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            dTot = 0; nNo = 0;
                        }  
                    }
                }
                // The last reset, before the Coupon section, so the coupon groups start with a
                // zero count and no current name.
                dTot = 0; nNo = 0; strCode = "";
                if (pvCoupon.Rows.Count > 0)
                {
                    // The coupon section heading, shown whenever coupon rows exist.
                    strData = "---Coupon---";
                    size = e.Graphics.MeasureString(strData, fontS);
                    strTag = "fontS";
                    DrawCentre(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag);
                    nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                    if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                    {
                        return false;
                    }
                    for (int i = 0; i <= pvCoupon.Rows.Count - 1; i++)
                    {
                        DataRow row = pvCoupon.Rows[i];
                        // A type change among the coupon rows closes the previous coupon group
                        // first, except when i is 0.
                        if (Operators.ConditionalCompareObjectNotEqual(row["pymtypeName"], strCode, false))
                        {
                            if (i > 0)
                            {
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c2";
                                if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                strData = dTot.ToString("#,##0.00;-#,##0.00");
                                size = e.Graphics.MeasureString(strData, fontS);
                                strTag = "fontS c1";
                                if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                                {
                                    return false;
                                }
                                nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);                                
                                if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                                {
                                    return false;
                                }
                                dTot = 0; nNo = 0;
                            }
                            // Coupon group headings, like the deposit and top-up ones, are printed
                            // without dashes.
                            strData = Conversions.ToString(row["pymtypeName"]);
                            size = e.Graphics.MeasureString(strData, fontM);
                            strTag = "fontS";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strCode = Conversions.ToString(row["pymtypeName"]);
                        }
                       
                        nNo = decimal.Add(nNo , decimal.One);
                        // The coupon amount is added to the group total before the row itself is
                        // drawn, so a stop during drawing leaves the total already including this
                        // row.
                        dTot = Conversions.ToDecimal(Operators.AddObject(dTot , pvCoupon.Rows[i]["trnpymAmt"]));
                        strData = Conversions.ToString(row["trnhdrRcpStr"]);
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c31";
                        if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        }
                        strData = Conversions.ToDecimal(pvCoupon.Rows[i]["trnpymAmt"]).ToString("#,##0.00;-#,##0.00");
                        size = e.Graphics.MeasureString(strData, fontS);
                        strTag = "fontS c33";
                        if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                        {
                            return false;
                        }
                        nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                        if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                        {
                            return false;
                        }
                        // The last coupon row ends the whole block. After this subtotal and its
                        // closing rule, the method can only return true.
                        if (i == pvCoupon.Rows.Count-1) {
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            strData = "Total " + strCode + " (" + Conversions.ToString(nNo) + ") ";
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c2";
                            if (DrawOut(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            strData = dTot.ToString("#,##0.00;-#,##0.00");
                            size = e.Graphics.MeasureString(strData, fontS);
                            strTag = "fontS c1";
                            if (DrawRight(strData, ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, e, ref strTag, true))
                            {
                                return false;
                            }
                            nPntTop = (int)Math.Round(nPntTop + (size.Height + 1f));
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            DrawLine(ref fontS, e.MarginBounds.Left, ref nPntTop, e.MarginBounds.Right, e.Graphics, false);
                            if (this.DoPage(ref nPntTop, ref this._bDraw, ref e))
                            {
                                return false;
                            }
                            // The final reset has no later reader inside this method.
                            dTot = 0; nNo = 0;
                        }                        
                    }                    
                }
            }
            // Reached only when every section finished without any helper or DoPage signalling a
            // stop, or when all four tables were empty.
            return true;
        }
    }   
}

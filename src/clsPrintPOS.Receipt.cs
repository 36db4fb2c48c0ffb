/*
 * Renders one page of a point-of-sale receipt, or of an unfinalized bill when bRcp is false, onto
 * the graphics surface of a PrintPageEventArgs. PrintDoc_Rcp first reads branch settings from
 * TCommon and related tables in one batched query. It then walks the transaction held in _dsPnt
 * (the VTrnFull detail rows, the payment table at index 3 and the RptOther row) together with the
 * company row in _dtCompInfo. Sections are laid out top to bottom by advancing one running y
 * value, and after nearly every block DoPage is consulted; a true result ends the handler. Fields
 * such as _bDraw, the company font sizes and _nPrintHeight are shared with the rest of the class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using ThoughtWorks.QRCode.Codec;

namespace torvaBex
{
	public partial class clsPrintPOS
	{
		/// <summary>
		/// Draws the whole receipt in a single pass, with e.HasMorePages forced to false. With bRcp
		/// true it prints a finalized receipt with title, payments, member points, extra order
		/// details, a tax summary, the footer image and an optional QR code. With bRcp false it
		/// prints a bill that ends with a "not a receipt" notice. Any exception, including one
		/// raised while the configuration is read, is shown in a message box and logged rather than
		/// passed to the print system.
		/// </summary>
		private void PrintDoc_Rcp(PrintPageEventArgs e, bool bRcp)
		{
			// size and valueSize always hold the most recent measurements. Many vertical advances
			// reuse whichever size was measured last, so moving or removing a MeasureString call
			// changes the spacing of the lines that follow it.
			SizeF size = default(SizeF);
			SizeF valueSize = default(SizeF);
			DataTable paymentTable = null;
			decimal pointRate = 0m;
			string footerMessage = "";
			string serviceChargeLabel = "";
			string taxLabel = "";
			// Keyed by the detail line's GST code object, with a clsGSTCode value that accumulates
			// tax and line amounts. It is filled while item lines are drawn and read again by the
			// service charge row and the tax summary at the bottom, so it must be populated before
			// those sections run.
			Hashtable gstCodes = new Hashtable();
			bool showDesp3 = false;
			bool showPax = false;
			bool hideZeroLines = false;
			bool mergeSameItems = false;
			bool markTakeAway = false;
			// Defaults used only until the configuration tables are read. Each of them is
			// overwritten from a specific result set further down, or falls back to a global from
			// mdConst.
			int moduleType = 0;
			mdConst.enumQueueNoType queueNoType = mdConst.enumQueueNoType.Non;
			// showEarnOnRedeem starts true; the configuration read below sets it false only when
			// the stored value exists and is something other than 1.
			bool showEarnOnRedeem = true;
			string sstAccCode = "";
			int orderStartUpType = 0;
			string takeAwayName = "";
			string eInvoiceCaption = "";
			try
			{
				// A receipt is always treated as a single page. _bDraw starts false: the logo, the
				// footer image and the QR code are drawn only while it is true. DoPage receives
				// _bDraw by reference, so DoPage is where it can change.
				e.HasMorePages = false;
				_bDraw = false;
				// One batch of SELECT statements fills configSet, and each result set lands in
				// Tables[n] in the order it appears in the string. Inserting, removing or
				// reordering a statement therefore shifts every Tables[index] read below. The
				// branch id from mdConst.gnBchid is concatenated into each statement.
				DataSet configSet = new DataSet();
				string sql = " Select comInt32,ISNull(comFloat,0) as comFloat,comString  from TCommon where comid=62 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comString from TCommon where comid=48 and bchid=" + Conversions.ToString(mdConst.gnBchid) + " ";
				sql = sql + " Select comString from TCommon where comid=63 and bchid=" + Conversions.ToString(mdConst.gnBchid) + " ";
				sql = sql + " Select comString from TCommon where comid=64 and bchid=" + Conversions.ToString(mdConst.gnBchid) + " ";
				sql = sql + " Select comString from TCommon where comid=65 and bchid=" + Conversions.ToString(mdConst.gnBchid) + " ";
				sql = sql + " Select comInt32  from TCommon where comid=21 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comFloat,comString  from TCommon where comid=3 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32, comInt64 from TCommon where comid=19 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comFloat,comString from TCommon where comid=2 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=85 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=100 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=125 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=130 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=135 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=136 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=137 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=148 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=53 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=155 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TCommon where comid=158 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comInt32  from TSyncCommon where comid=11 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				// The TSSTAcc statement has no branch filter. Only the sstaccCode of its first row
				// is used later, and "S6" is substituted when it returns no rows.
				sql += " Select * from TSSTAcc WHERE sstaccPercent=6 ; ";
				sql = sql + " Select comInt32  from TCommon where comid=43 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comString  from TCommon where comid=203 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				sql = sql + " Select comString  from TCommon where comid=218 and bchid=" + Conversions.ToString(mdConst.gnBchid) + "; ";
				// The connection is disposed at the end of the using block. If IsConnOK fails
				// nothing is filled, configSet holds no tables, and the first Tables[0] access
				// throws into the outer catch, which shows and logs the message.
				using (clsSQLConn sqlConn = new clsSQLConn(mdConst.mdGetSQLConnectString(false)))
				{
					if (sqlConn.IsConnOK(false))
					{
						sqlConn.FillData(sql, configSet, null);
					}
				}
				// Bit 1 of the first result set's comInt32 turns the points feature on; for
				// example, a value of 3 has bit 1 set and 2 does not. The comFloat next to it
				// becomes pointRate, with ISNull in the query turning a missing value into 0.
				int printFlags = Conversions.ToInteger(configSet.Tables[0].Rows[0]["comInt32"]);
				bool mPointEnabled = (printFlags & 1) == 1;
				pointRate = Conversions.ToDecimal(configSet.Tables[0].Rows[0]["comFloat"]);
				// The footer message from the second result set is printed centred near the end of
				// a finalized receipt.
				footerMessage = Conversions.ToString(configSet.Tables[1].Rows[0][0]);
				// Even when the configuration enables points, they are switched off and a log
				// entry is written if clsCommon.IsMPointActive reports false.
				if (mPointEnabled && !clsCommon.IsMPointActive())
				{
					mPointEnabled = false;
					clsCommon.LogException("IsMPointActive=False, HWKey not same", null, "");
				}
				// printOptions is a bit set read from its own result set. Bit 1 drops the ATT
				// line. Bit 2 makes the highlight font the small font and tightens spacing under
				// the company header. Bit 4 enlarges the small and company-name fonts. Bit 8
				// forces every body font to 9 points.
				int printOptions = Conversions.ToInteger(configSet.Tables[5].Rows[0]["comInt32"]);
				// The label reads below take row 0 through ElementAtOrDefault and fall back to a
				// default text only when the value is DBNull or an empty string, so "Svc Chg" and
				// "Tax" appear whenever the setting is blank.
				object configValue = configSet.Tables[6].AsEnumerable().ElementAtOrDefault(0)["comString"];
				serviceChargeLabel = Conversions.ToString((configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, "", false)) ? configValue : "Svc Chg");
				configValue = configSet.Tables[8].AsEnumerable().ElementAtOrDefault(0)["comString"];
				taxLabel = Conversions.ToString((configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, "", false)) ? configValue : "Tax");
				configValue = configSet.Tables[9].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				// taxInvoice is true for any non-null, non-zero value. Together with showSstNo, it
				// switches the default title from RECEIPT to TAX INVOICE.
				bool taxInvoice = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[11].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				showDesp3 = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[12].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				showPax = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[13].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				hideZeroLines = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[14].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				mergeSameItems = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[16].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				markTakeAway = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				configValue = configSet.Tables[17].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				// A stored module type overrides mdConst.gModuleType for the member-points checks
				// later. When it is DBNull the global value is used instead.
				moduleType = Conversions.ToInteger((configValue != DBNull.Value) ? configValue : mdConst.gModuleType);
				configValue = configSet.Tables[18].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				bool showSstNo = configValue != DBNull.Value && !Operators.ConditionalCompareObjectEqual(configValue, 0, false);
				// The queue-number mode is parsed with mdDBUtil.mdVal, rounded and cast inside a
				// checked context, so an out-of-range number raises an overflow exception that the
				// outer catch handles.
				queueNoType = (mdConst.enumQueueNoType)checked((int)Math.Round(mdDBUtil.mdVal(configSet.Tables[19].AsEnumerable().ElementAtOrDefault(0)["comInt32"])));
				configValue = configSet.Tables[20].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				// Earned points stay visible on a redemption unless the setting exists and differs
				// from 1; DBNull and 1 both give true.
				showEarnOnRedeem = configValue == DBNull.Value || Operators.ConditionalCompareObjectEqual(configValue, 1, false);
				// sstAccCode becomes the key under which the service charge joins the GST summary
				// when tax codes are shown.
				sstAccCode = Conversions.ToString((configSet.Tables[21].Rows.Count > 0) ? configSet.Tables[21].Rows[0]["sstaccCode"] : "S6");
				configValue = configSet.Tables[22].AsEnumerable().ElementAtOrDefault(0)["comInt32"];
				orderStartUpType = Conversions.ToInteger((configValue != DBNull.Value) ? configValue : mdConst.gStartUpType);
				// The take-away marker text comes from the configuration first, then from the
				// TakeAwayName registry value, with "<T>" as the last fallback. Rows[0] is indexed
				// directly, so this result set must contain a row.
				takeAwayName = Conversions.ToString((configSet.Tables[23].Rows[0]["comString"] != DBNull.Value) ? configSet.Tables[23].Rows[0]["comString"] : mdRegistry.mdRegGetLocalMachineString("TakeAwayName", "<T>"));
				eInvoiceCaption = Conversions.ToString((configSet.Tables[24].Rows[0]["comString"] != DBNull.Value) ? configSet.Tables[24].Rows[0]["comString"] : "Scan for e-Invoice");
				// Sizes below 5 points count as unset. The address font then falls back to 9
				// points, and the company name falls back to 11 points with bit 4 of printOptions
				// or to 9 points without it.
				_nCompAddrFontSize = Conversions.ToInteger(configSet.Tables[7].Rows[0]["comInt32"]);
				if (_nCompAddrFontSize < 5)
				{
					_nCompAddrFontSize = 9;
				}
				_nCompNameFontSize = checked((int)Math.Round(mdDBUtil.mdVal(configSet.Tables[7].Rows[0]["comInt64"])));
				if (_nCompNameFontSize < 5)
				{
					if ((printOptions & 4) == 4)
					{
						_nCompNameFontSize = 11;
					}
					else
					{
						_nCompNameFontSize = 9;
					}
				}
				// Header fields such as totals, dates and customer details are always read from
				// row 0 of VTrnFull, while the item section walks every row of it.
				DataTable trnTable = _dsPnt.Tables["VTrnFull"];
				// gstInclusive decides how the subtotal, the tax lines and the tax summary amounts
				// are computed further down.
				bool gstInclusive = Conversions.ToBoolean(trnTable.Rows[0]["trndtlGSTInclusive"]);
				if (bRcp)
				{
					// Only finalized receipts use the payment table. On a bill paymentTable stays
					// null, and every later use of it sits inside a bRcp branch.
					paymentTable = _dsPnt.Tables[3];
				}
				// A negative printable height cancels the job and warns the user before any font
				// is created, so the finally block that disposes fonts is never reached on this
				// path.
				if (e.MarginBounds.Height < 0)
				{
					e.Cancel = true;
					Interaction.MsgBox("Paper size error!", MsgBoxStyle.Exclamation, null);
					return;
				}
				Font fontCompName = new Font(_szFontRptName, _nCompNameFontSize);
				Font fontCompAddr = new Font(_szFontRptName, _nCompAddrFontSize);
				Font fontTiny;
				Font fontSmall;
				Font fontMedium;
				Font fontLarge;
				Font fontHilight;
				// Bit 8 gives five separate 9 point fonts. Otherwise the tiny font is 8 points,
				// the small font 9 or 11, the medium 11 and the large 16. The highlight font used
				// for order numbers and totals is then the small or the large font, depending on
				// bit 2.
				if ((printOptions & 8) == 8)
				{
					fontTiny = new Font(_szFontRptName, 9f);
					fontSmall = new Font(_szFontRptName, 9f);
					fontMedium = new Font(_szFontRptName, 9f);
					fontLarge = new Font(_szFontRptName, 9f);
					fontHilight = new Font(_szFontRptName, 9f);
				}
				else
				{
					fontTiny = new Font(_szFontRptName, 8f);
					if ((printOptions & 4) == 4)
					{
						fontSmall = new Font(_szFontRptName, 11f);
					}
					else
					{
						fontSmall = new Font(_szFontRptName, 9f);
					}
					fontMedium = new Font(_szFontRptName, 11f);
					fontLarge = new Font(_szFontRptName, 16f);
					// Here fontHilight is the same object as fontSmall or fontLarge, which is why
					// the finally block disposes it separately only when bit 8 created its own
					// instance.
					if ((printOptions & 2) == 2)
					{
						fontHilight = fontSmall;
					}
					else
					{
						fontHilight = fontLarge;
					}
				}
				int i;
				int labelTop;
				// top is the running y coordinate in page units; each block draws at top and then
				// advances it by the measured height plus a small gap.
				int top = e.MarginBounds.Top;
				try
				{
					// Every DoPage call follows the same contract: top and _bDraw are passed by
					// reference, and a true result makes the method return at once without drawing
					// the remaining sections.
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					string env;
					string text;
					string value = "";
					string queueNo = "";
					// A queue number is printed only when a queue mode is configured. Order
					// start-up types 1 and 2 take the table reference, falling back to the plain
					// reference number. Any other type takes the order number.
					if (queueNoType != mdConst.enumQueueNoType.Non)
					{
						if (orderStartUpType == 1 || orderStartUpType == 2)
						{
							if (trnTable.Rows[0]["trnhdrTblRefNo"] != DBNull.Value)
							{
								queueNo = trnTable.Rows[0]["trnhdrTblRefNo"].ToString();
							}
							else if (trnTable.Rows[0]["trnhdrRefNo"] != DBNull.Value)
							{
								queueNo = trnTable.Rows[0]["trnhdrRefNo"].ToString();
							}
						}
						else
						{
							// Surrounding blanks and every "TA" inside the order number are
							// removed; for example "TA015 " prints as "015".
							queueNo = trnTable.Rows[0]["OrderNo"].ToString().Trim().Replace("TA", "");
						}
					}
					// The queue number is drawn in the large font enlarged by the point offset
					// stored in the registry under the merchant code. The caption above it comes
					// from the registry with an English default.
					if (Operators.CompareString(queueNo, "", false) != 0)
					{
						// The extra size is added to the large font's size; for example 16 plus a
						// registry value of 4 gives 20 points. This font is disposed right after
						// the number is drawn.
						Font fontQueueNo = new Font(fontLarge.FontFamily.Name, (float)(fontLarge.Size + mdDBUtil.mdVal(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "RcpQueueNumFontPoint", "0"))));
						top += 10;
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_YourOrderNumberIs", "Your order number is");
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						DrawCentre(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
						top = (int)Math.Round(top + (size.Height + 2f));
						text = queueNo;
						size = e.Graphics.MeasureString(text, fontQueueNo);
						env = "fontL nobreak";
						DrawCentre(text, ref fontQueueNo, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
						top = (int)Math.Round(top + (size.Height + 2f));
						fontQueueNo.Dispose();
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The logo bytes are copied into a memory stream and decoded. The picture is
					// drawn only while _bDraw is true, but top always advances by its height plus
					// 10, so the layout height stays the same either way.
					if (!Information.IsDBNull(_dtCompInfo.Rows[0]["cmpLogoPOS"]))
					{
						MemoryStream logoStream = new MemoryStream();
						logoStream.Write((byte[])_dtCompInfo.Rows[0]["cmpLogoPOS"], 0, ((byte[])_dtCompInfo.Rows[0]["cmpLogoPOS"]).Length);
						Image logo = Image.FromStream(logoStream, false, false);
						if (_bDraw)
						{
							// The x position is half of the right margin minus the image width;
							// for example a right margin of 280 and a 200 pixel logo give x = 40.
							e.Graphics.DrawImage(logo, new Point((int)Math.Round((e.MarginBounds.Right - logo.Width) / 2.0), top));
						}
						top += logo.Height + 10;
						logo.Dispose();
						logoStream.Dispose();
					}
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					// The company name and full address are always centred. The name is measured
					// with the company-name font, and that measurement also spaces the address and
					// SST lines that follow.
					text = Conversions.ToString(_dtCompInfo.Rows[0]["cmpName"]);
					size = e.Graphics.MeasureString(text, fontCompName);
					env = "fontS nobreak";
					DrawCentre(text, ref fontCompName, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
					top = (int)Math.Round(top + (size.Height + 1f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					text = Conversions.ToString(_dtCompInfo.Rows[0]["cmpFullAddr"]);
					env = "fontAddr nobreak";
					DrawCentre(text, ref fontCompAddr, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
					// The SST identification line is added only when its setting is non-zero. It
					// is formatted as "(label : number)" with the label taken from the registry.
					if (showSstNo)
					{
						top = (int)Math.Round(top + (size.Height + 1f));
						string sstIdLabel = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_SstIdNo", "SST ID No");
						text = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("(" + sstIdLabel + " : ", _dtCompInfo.Rows[0]["cmpSSTNo"]), ")"));
						env = "fontAddr nobreak";
						DrawCentre(text, ref fontCompAddr, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
					}
					// After the header, bit 2 of printOptions leaves a 2 unit gap instead of 10.
					if ((printOptions & 2) == 2)
					{
						top = (int)Math.Round(top + (size.Height + 2f));
					}
					else
					{
						top = (int)Math.Round(top + (size.Height + 10f));
					}
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					// RptOther row 0 supplies optional strings. Str09 overrides the title, Str10
					// adds a subtitle, Str06 holds a bill deposit, Str11 adds a trailer line and
					// Str12 is the QR code content.
					DataRow rptOther = _dsPnt.Tables["RptOther"].Rows[0];
					// A positive void user id turns the header into an audit report. It shows the
					// printed time, the voided receipt number and date, who voided it, and blank
					// ruled areas for an authorizing signature, in place of the normal title.
					if (trnTable.Rows[0]["trnhdrVoidUserDocid"] != DBNull.Value && decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrVoidUserDocid"]), 0m) > 0)
					{
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_AuditReport", "Audit Report");
						size = e.Graphics.MeasureString(text, fontLarge);
						env = "fontL nobreak";
						DrawCentre(text, ref fontLarge, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
						top = (int)Math.Round(top + (size.Height + 10f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						// The printed date uses the current clock, formatted as day/month/year
						// followed by the global time format.
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_PrintedDate", "Printed Date") + " : " + DateAndTime.Now.ToString("dd/MM/yyyy " + mdConst.gszTimeFormat);
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 10f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_VoidReceiptNo", "Void Receipt No") + " : ", trnTable.Rows[0]["trnhdrVoidRcpStr"]));
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 10f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_VoidReceiptDate", "Void Receipt Date") + " : " + Conversions.ToDate(trnTable.Rows[0]["trnhdrVoidRefDate"]).ToString("dd/MM/yyyy " + mdConst.gszTimeFormat);
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 10f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_VoidBy", "Void By") + " : ", trnTable.Rows[0]["trnhdrVoidUserName"]));
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						// DrawBreak calls and top advances come in pairs here: each pair of
						// DrawBreak calls is matched by extra height added to top, leaving blank
						// rows above the signature lines.
						env = "";
						DrawBreak(ref env);
						env = "";
						DrawBreak(ref env);
						top = (int)Math.Round(top + (size.Height + 10f));
						top = (int)Math.Round(top + (size.Height + 10f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						env = "";
						DrawBreak(ref env);
						env = "";
						DrawBreak(ref env);
						top = (int)Math.Round(top + (size.Height + 10f));
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						env = "";
						DrawBreak(ref env);
						env = "";
						DrawBreak(ref env);
						top = (int)Math.Round(top + (size.Height + 10f));
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						top = (int)Math.Round(top + (size.Height + 10f));
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_AuthorizedBy", "Authorized By");
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "";
						DrawBreak(ref env);
						env = "";
						DrawBreak(ref env);
						top = (int)Math.Round(top + (size.Height + 10f));
						top = (int)Math.Round(top + (size.Height + 10f));
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, true);
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						env = "";
						DrawBreak(ref env);
						env = "";
						DrawBreak(ref env);
					}
					else
					{
						// The title comes from Str09 when it is non-empty. Otherwise it is TAX
						// INVOICE when taxInvoice or showSstNo is set, or RECEIPT; unfinalized
						// bills always use UNFINALIZED BILL. Every caption can be overridden in
						// the registry per merchant code.
						if (bRcp)
						{
							if (rptOther["Str09"] == DBNull.Value || Operators.ConditionalCompareObjectEqual(rptOther["Str09"], "", false))
							{
								text = (taxInvoice || showSstNo) ? mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_TaxInvoice", "TAX INVOICE") : mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Receipt", "RECEIPT");
							}
							else
							{
								text = Conversions.ToString(rptOther["Str09"]);
							}
						}
						else
						{
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_UnfinalizedBill", "UNFINALIZED BILL");
						}
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM";
						// Because of the short-circuit, DoPage runs only when DrawOut did not
						// already ask for the method to stop.
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true) || DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The optional Str10 subtitle sits 5 units below the title, measured with the
					// title's size.
					if (rptOther["Str10"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(rptOther["Str10"], "", false))
					{
						top = (int)Math.Round(top + (size.Height + 5f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = Conversions.ToString(rptOther["Str10"]);
						size = e.Graphics.MeasureString(text, fontMedium);
						env = "fontM nobreak";
						if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
					}
					// When the transaction has a company customer name, a "To:" block prints the
					// name and the address built from up to seven address columns.
					if (trnTable.Rows[0]["compcstName"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["compcstName"], "", false))
					{
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = "To:";
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						text = Conversions.ToString(trnTable.Rows[0]["compcstName"]);
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						// The address parts are packed into at most eight lines. Addr1 starts the
						// first line, and each non-blank part from addr2 to addr7 is appended
						// after ", " while it still fits; seven parts can produce at most seven
						// lines, which fits the array.
						string addrLine = "";
						string addrPart = "";
						string[] addrLines = new string[8];
						int addrCount = 0;
						if (trnTable.Rows[0]["compcstAddr1"] == DBNull.Value)
						{
							addrLine = "";
						}
						else
						{
							addrLine = Conversions.ToString(trnTable.Rows[0]["compcstAddr1"]);
							for (i = 2; i <= 7; i++)
							{
								addrPart = Conversions.ToString(trnTable.Rows[0]["compcstAddr" + Conversions.ToString(i)]);
								if (Operators.CompareString(addrPart.Trim(), "", false) != 0)
								{
									size = e.Graphics.MeasureString(addrLine + ", " + addrPart, fontSmall);
									// A line is closed with a trailing comma when the joined text
									// would be wider than the right margin or longer than 100
									// characters. For example, "12 Main St, Block A" is pushed as
									// "12 Main St, Block A," and the overflowing part starts the
									// next line.
									if (size.Width > e.MarginBounds.Right || (addrLine + ", " + addrPart).Length > 100)
									{
										addrLines[addrCount] = addrLine + ",";
										addrCount++;
										addrLine = addrPart;
									}
									else
									{
										addrLine = addrLine + ", " + addrPart;
									}
								}
							}
						}
						// Whatever remains becomes the last line and ends with a period; a blank
						// addr1 produces no address lines at all.
						if (Operators.CompareString(addrLine, "", false) != 0)
						{
							addrLines[addrCount] = addrLine + ".";
							addrCount++;
						}
						for (i = 0; i < addrCount; i++)
						{
							size = e.Graphics.MeasureString(addrLines[i], fontSmall);
							env = "fontS";
							if (DrawOut(addrLines[i], ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
					}
					// The advance below uses the last measured size, so its gap depends on which
					// of the blocks above ran.
					top = (int)Math.Round(top + (size.Height + 1f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
					value = "";
					// The table line is printed only for the Non, POS_Barcode and POS_Rtl_PLU
					// start-up types. Under any other type, value stays empty, and the spacing
					// logic below adds no order-number height.
					if (mdConst.gStartUpType == mdConst.enumStartUpType.Non || mdConst.gStartUpType == mdConst.enumStartUpType.POS_Barcode || mdConst.gStartUpType == mdConst.enumStartUpType.POS_Rtl_PLU)
					{
						// The label is looked up in this order: the TableName registry value, then
						// PrintRcp_Table with " : " appended, then the fixed "TABLE : ".
						string tableLabel = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "TableName", "").Trim();
						if (Operators.CompareString(tableLabel, "", false) == 0)
						{
							tableLabel = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Table", "").Trim();
							if (Operators.CompareString(tableLabel, "", false) != 0)
							{
								tableLabel += " : ";
							}
						}
						if (Operators.CompareString(tableLabel, "", false) == 0)
						{
							tableLabel = "TABLE : ";
						}
						text = tableLabel;
						size = e.Graphics.MeasureString(text, fontSmall);
						if (bRcp)
						{
							// A receipt shows the stored order number, while a bill shows the
							// in-memory _szOrderNum field.
							value = Conversions.ToString(trnTable.Rows[0]["OrderNo"]);
						}
						else
						{
							value = _szOrderNum;
						}
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						// labelTop moves the small label down so that it lines up with the bottom
						// of the taller highlighted value. For example, top 100, value height 25,
						// label height 14, with 16 and 9 point fonts, gives 100 + 25 - 14 - 1.78,
						// which rounds to 109.
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS c51 nobreak";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c52 nobreak";
						// The value starts 3 units to the right of the measured label, on the
						// original top, so the two share one row.
						if (DrawOut(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Left + size.Width + 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
					}
					// With bit 1 set there is no ATT line: top moves past the order number only if
					// one was printed.
					if ((printOptions & 1) == 1)
					{
						if (Operators.CompareString(value, "", false) != 0)
						{
							top = (int)Math.Round(top + (valueSize.Height + 1f));
						}
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					else
					{
						// A page 200 units wide or narrower stacks the ATT line under the order
						// number and left-aligns it. A wider page advances only by the difference
						// that equals labelTop, so the right-aligned ATT text shares the row with
						// the table label.
						if (e.PageBounds.Width <= 200)
						{
							if (Operators.CompareString(value, "", false) != 0)
							{
								top = (int)Math.Round(top + (valueSize.Height + 1f));
							}
						}
						else if (Operators.CompareString(value, "", false) != 0)
						{
							top = (int)Math.Round(top + (valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size));
						}
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Att", "ATT") + " : ", trnTable.Rows[0]["CreatedUserName"]));
						size = e.Graphics.MeasureString(text, fontSmall);
						if (e.PageBounds.Width <= 200)
						{
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
						}
						else
						{
							env = "fontS c53 nobreak";
							if (DrawRight(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// PAX is formatted with up to four decimals and no trailing zeros; for example
					// 2.50 prints as "2.5" and 3 as "3".
					if (showPax)
					{
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Pax", "PAX") + " : " + Conversions.ToDecimal(trnTable.Rows[0]["trnhdrPax"]).ToString("##0.####");
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The biller line follows the same narrow-page rule as ATT: it is left-aligned
					// at 200 units or less and right-aligned otherwise.
					if (Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["BillUserName"], "", false))
					{
						text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Biller", "BILLER") + " : ", trnTable.Rows[0]["BillUserName"]));
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						if (e.PageBounds.Width <= 200)
						{
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
						}
						else if (DrawRight(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The bill number is hidden only when the licence key code equals one fixed
					// literal and the receipt string contains the global receipt prefix. In every
					// other case it is shown whenever trnhdrid is present.
					bool showBillNo = true;
					if (Operators.CompareString(clsKeyCode.GetKeyCode(), "C7yR", false) == 0 && trnTable.Rows[0]["trnhdrRcpStr"].ToString().Contains(mdConst.gszRcpPrefix))
					{
						showBillNo = false;
					}
					if (showBillNo && trnTable.Rows[0]["trnhdrid"] != DBNull.Value)
					{
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_BillNo", "BILL NO") + " : ";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = Conversions.ToString(trnTable.Rows[0]["trnhdrRcpStr"]);
						valueSize = e.Graphics.MeasureString(text, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS c41";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c42 nobreak";
						if (DrawOut(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Left + size.Width + 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (valueSize.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// A receipt prints the transaction's creation time, while a bill prints the
					// current time. Both use the same day/month/year plus time-format pattern.
					text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Date", "DATE") + " : ";
					size = e.Graphics.MeasureString(text, fontSmall);
					if (bRcp)
					{
						value = Conversions.ToDate(trnTable.Rows[0]["trnhdrCreateDate"]).ToString("dd/MM/yyyy " + mdConst.gszTimeFormat);
					}
					else
					{
						value = DateAndTime.Now.ToString("dd/MM/yyyy " + mdConst.gszTimeFormat);
					}
					valueSize = e.Graphics.MeasureString(text, fontSmall);
					env = "fontS c41";
					if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
					{
						return;
					}
					env = "fontS c42";
					if (DrawOut(value, ref fontSmall, (int)Math.Round(e.MarginBounds.Left + size.Width + 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
					{
						return;
					}
					top = (int)Math.Round(top + (size.Height + 1f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					// Only deposit modules print a collection date, formatted as date only, and
					// only when one is stored.
					if ((mdConst.gModuleType & mdConst.enumModuleType.DepositSelectItem) != 0 || (mdConst.gModuleType & mdConst.enumModuleType.DepositNoItem) != 0)
					{
						if (trnTable.Rows[0]["trnhdrCollectDate"] != DBNull.Value)
						{
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_CollectionDate", "Collection Date") + " : " + Conversions.ToDate(trnTable.Rows[0]["trnhdrCollectDate"]).ToString("dd/MM/yyyy");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
					}
					// The Ref# line appears only in automatic queue mode, and only for a non-blank
					// reference number.
					if (queueNoType == mdConst.enumQueueNoType.Auto && Operators.CompareString(trnTable.Rows[0]["trnhdrRefNo"].ToString().Trim(), "", false) != 0)
					{
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_RefNo", "Ref#") + " : " + trnTable.Rows[0]["trnhdrRefNo"].ToString().Trim();
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
					// The quantity column is as wide as the longest formatted quantity. For
					// example, quantities 1, 12.5 and 3 format to lengths 1, 4 and 1, so "0000" is
					// measured and its width becomes qtyWidth, the left offset of every item name.
					int qtyChars = 0;
					int lastIndex = trnTable.Rows.Count - 1;
					for (i = 0; i <= lastIndex; i++)
					{
						DataRow qtyRow = trnTable.Rows[i];
						if (qtyRow["trndtlQty"] != DBNull.Value)
						{
							text = Conversions.ToDecimal(qtyRow["trndtlQty"]).ToString("##0.####");
							qtyChars = (qtyChars <= text.Length) ? text.Length : qtyChars;
						}
					}
					text = new string('0', qtyChars);
					size = e.Graphics.MeasureString(text, fontSmall);
					int qtyWidth = (int)Math.Round(size.Width);
					// amtWidth reserves room for the amount column at the right. It starts at 30
					// and is recalculated from each line's amount text before the item name is
					// drawn.
					int amtWidth = 30;
					bool hasGSTCode = false;
					// Tax code signs and the tax summary are used only for tax-inclusive
					// transactions in which at least one detail line has a non-empty GST code.
					if (gstInclusive)
					{
						lastIndex = trnTable.Rows.Count - 1;
						for (i = 0; i <= lastIndex; i++)
						{
							if (Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[i]["trndtlGSTCode"], "", false))
							{
								hasGSTCode = true;
								break;
							}
						}
					}
					// The copy gets an extra delete column so that hiding and merging lines never
					// alter VTrnFull itself. Merge adds the source columns with their keys. New
					// rows carry DBNull in delete, and every check treats DBNull as not deleted.
					DataTable detailTable = new DataTable();
					detailTable.Columns.Add("delete", Type.GetType("System.Boolean"));
					detailTable.Merge(trnTable, false, MissingSchemaAction.AddWithKey);
					lastIndex = detailTable.Rows.Count - 1;
					// With hideZeroLines set, lines with a zero amount and a real quantity are
					// marked deleted. Rows without a quantity, such as text-only lines, stay
					// visible.
					for (i = 0; i <= lastIndex; i++)
					{
						DataRow zeroRow = detailTable.Rows[i];
						if (hideZeroLines && decimal.Compare(Conversions.ToDecimal(zeroRow["trndtlLineAmt"]), 0m) == 0 && !Information.IsDBNull(zeroRow["trndtlQty"]))
						{
							zeroRow["delete"] = true;
						}
					}
					// Each surviving line is compared with every later surviving line, and a match
					// is folded into the earlier row. For example, qty 2 at 10.00 and qty 1 at
					// 5.00 share a unit price of 5, so they become qty 3 at 15.00 and the later
					// row is marked deleted.
					if (mergeSameItems)
					{
						lastIndex = detailTable.Rows.Count - 1;
						for (i = 0; i <= lastIndex; i++)
						{
							DataRow baseRow = detailTable.Rows[i];
							if (Information.IsDBNull(baseRow["delete"]) || Operators.ConditionalCompareObjectEqual(baseRow["delete"], false, false))
							{
								for (int j = i + 1; j <= lastIndex; j++)
								{
									DataRow otherRow = detailTable.Rows[j];
									if (Information.IsDBNull(otherRow["delete"]) || Operators.ConditionalCompareObjectEqual(otherRow["delete"], false, false))
									{
										// Two lines merge only when both have positive
										// quantities, the same unit price (LineTotal / qty), the
										// same receipt name, no add-on or discount amounts, no
										// points redeemed, and the later line is not a refund.
										if (!Information.IsDBNull(otherRow["trndtlQty"]) && !Information.IsDBNull(baseRow["trndtlQty"]) && mdDBUtil.mdVal(otherRow["trndtlQty"]) > 0.0 && mdDBUtil.mdVal(baseRow["trndtlQty"]) > 0.0 && decimal.Compare(Conversions.ToDecimal(Operators.DivideObject(otherRow["LineTotal"], otherRow["trndtlQty"])), Conversions.ToDecimal(Operators.DivideObject(baseRow["LineTotal"], baseRow["trndtlQty"]))) == 0 && Operators.ConditionalCompareObjectEqual(otherRow["trndtlRcpName"], baseRow["trndtlRcpName"], false) && mdDBUtil.mdVal(baseRow["trndtlPropAddAmt"]) == 0.0 && mdDBUtil.mdVal(baseRow["trndtlPropMinusAmt"]) == 0.0 && mdDBUtil.mdVal(baseRow["trndtlPropMinusPercent"]) == 0.0 && mdDBUtil.mdVal(otherRow["trndtlPropAddAmt"]) == 0.0 && mdDBUtil.mdVal(otherRow["trndtlPropMinusAmt"]) == 0.0 && mdDBUtil.mdVal(otherRow["trndtlPropMinusPercent"]) == 0.0 && mdDBUtil.mdVal(baseRow["trndtlPointRedeem"]) == 0.0 && mdDBUtil.mdVal(otherRow["trndtlPointRedeem"]) == 0.0 && mdDBUtil.mdVal(otherRow["trndtlRfnHdrId"]) == 0.0)
										{
											// Only the quantity and amount columns are summed. The
											// base row keeps its other fields, and LineTotal over
											// qty stays constant, so further matches against the
											// same base row still compare correctly.
											baseRow["LineTotal"] = Operators.AddObject(baseRow["LineTotal"], otherRow["LineTotal"]);
											baseRow["trndtlQty"] = Operators.AddObject(baseRow["trndtlQty"], otherRow["trndtlQty"]);
											baseRow["trndtlGSTAmt"] = Operators.AddObject(baseRow["trndtlGSTAmt"], otherRow["trndtlGSTAmt"]);
											baseRow["trndtlGSTLineAmt"] = Operators.AddObject(baseRow["trndtlGSTLineAmt"], otherRow["trndtlGSTLineAmt"]);
											baseRow["trndtlSvcAmt"] = Operators.AddObject(baseRow["trndtlSvcAmt"], otherRow["trndtlSvcAmt"]);
											baseRow["trndtlLineAmt"] = Operators.AddObject(baseRow["trndtlLineAmt"], otherRow["trndtlLineAmt"]);
											otherRow["delete"] = true;
										}
									}
								}
							}
						}
					}
					// A combo parent records its quantity. Child lines keep that value, and any
					// other line type resets it to 0, so a child can be compared with its own
					// parent.
					int cmbParentQty = 0;
					lastIndex = detailTable.Rows.Count - 1;
					for (i = 0; i <= lastIndex; i++)
					{
						DataRow itemRow = detailTable.Rows[i];
						// Rows marked deleted by the zero-line or merge passes are skipped
						// entirely; their amounts also do not reach the GST code totals.
						if (Information.IsDBNull(itemRow["delete"]) || !Operators.ConditionalCompareObjectEqual(itemRow["delete"], true, false))
						{
							if (Operators.ConditionalCompareObjectEqual(itemRow["trndtlLineType"], mdConst.enumTrnDtlLineType.LineCmbParent, false))
							{
								cmbParentQty = checked((int)Math.Round(mdDBUtil.mdVal(itemRow["trndtlQty"])));
							}
							else if (!Operators.ConditionalCompareObjectEqual(itemRow["trndtlLineType"], mdConst.enumTrnDtlLineType.LineCmbChild, false))
							{
								cmbParentQty = 0;
							}
							// When take-away marking is enabled and the line is take-away, the
							// configured marker is appended after the item name with a leading
							// space.
							string takeAwayText = "";
							bool isTakeAway;
							if (markTakeAway)
							{
								isTakeAway = Conversions.ToBoolean(itemRow["trndtlTakeAway"]);
							}
							else
							{
								isTakeAway = false;
							}
							if (isTakeAway)
							{
								takeAwayText = " " + takeAwayName;
							}
							// A refund line is preceded by a note naming the source bill from
							// RfdHdrRcpStr.
							if (mdDBUtil.mdVal(itemRow["trndtlRfnHdrId"]) > 0.0)
							{
								text = Conversions.ToString(Operators.ConcatenateObject("Refund from biil no : ", itemRow["RfdHdrRcpStr"]));
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS c2 sub nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 2f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							// No quantity is shown for rows without one, or for combo children
							// whose quantity equals the parent's. For example, a parent of 2 with
							// a child of 2 hides the child's quantity, while a child of 4 shows
							// it.
							bool hideQty = false;
							if (itemRow["trndtlQty"] == DBNull.Value)
							{
								hideQty = true;
							}
							else if (Operators.ConditionalCompareObjectEqual(itemRow["trndtlLineType"], mdConst.enumTrnDtlLineType.LineCmbChild, false) && cmbParentQty == mdDBUtil.mdVal(itemRow["trndtlQty"]))
							{
								hideQty = true;
							}
							else
							{
								text = Conversions.ToDecimal(itemRow["trndtlQty"]).ToString("##0.####");
								env = "fontS c1";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
							}
							// A zero-total line with no Desp2 but a positive add-on amount prints
							// as one row: the receipt name, with the add-on amount in the amount
							// column. A sub-item is indented 5 units further.
							if (Operators.ConditionalCompareObjectEqual(itemRow["LineTotal"], 0, false) && Operators.ConditionalCompareObjectEqual(itemRow["trndtlDesp2"], "", false) && Operators.ConditionalCompareObjectGreater(itemRow["trndtlPropAddAmt"], 0, false))
							{
								text = Conversions.ToDecimal(itemRow["trndtlPropAddAmt"]).ToString("#,##0.00;-#,##0.00");
								size = e.Graphics.MeasureString(text, fontSmall);
								amtWidth = (int)Math.Round(size.Width + 3f);
								text = Conversions.ToString(itemRow["trndtlRcpName"]);
								if (Operators.ConditionalCompareObjectEqual(itemRow["trndtlSpCat"], mdConst.enumSpCat.SubItem, false))
								{
									env = "fontS c2 sub nobreak";
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth + 5, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref env, true))
									{
										return;
									}
								}
								else
								{
									env = "fontS c2 nobreak";
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref env, true))
									{
										return;
									}
								}
								text = Conversions.ToDecimal(itemRow["trndtlPropAddAmt"]).ToString("#,##0.00;-#,##0.00");
								env = "fontS c3";
								if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 2f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							else
							{
								// Nonzero totals size the amount column from their formatted text
								// plus 3 units. A zero total reserves a fixed 80 units, and no
								// amount is drawn for it.
								if (decimal.Compare(Conversions.ToDecimal(itemRow["LineTotal"]), 0m) != 0)
								{
									text = Conversions.ToDecimal(itemRow["LineTotal"]).ToString("#,##0.00;-#,##0.00");
									size = e.Graphics.MeasureString(text, fontSmall);
									amtWidth = (int)Math.Round(size.Width + 3f);
								}
								else
								{
									amtWidth = 80;
								}
								// If the AllowChangeItemName registry value is "0" the receipt
								// name is used; any other value uses Desp1. Both get the take-away
								// suffix.
								text = (Operators.CompareString(mdRegistry.mdRegGetLocalMachineString("AllowChangeItemName", "0"), "0", false) == 0) ? Conversions.ToString(Operators.ConcatenateObject(itemRow["trndtlRcpName"], takeAwayText)) : Conversions.ToString(Operators.ConcatenateObject(itemRow["trndtlDesp1"], takeAwayText));
								// While tax signs are active, a line gets a sign when it has a GST
								// code or when its line type is anything other than 13. Each new
								// code registers a clsGSTCode entry, and later lines with the same
								// code add to its totals.
								if (hasGSTCode && (Operators.ConditionalCompareObjectNotEqual(itemRow["trndtlGSTCode"], "", false) || mdDBUtil.mdVal(itemRow["trndtlLineType"]) != 13.0))
								{
									clsGSTCode gstCode = (clsGSTCode)gstCodes[itemRow["trndtlGSTCode"]];
									if (gstCode == null)
									{
										gstCode = new clsGSTCode();
										gstCode.szCode = Conversions.ToString(itemRow["trndtlGSTCode"]);
										gstCode.decPercent = Conversions.ToDecimal(itemRow["trndtlGSTPercent"]);
										// Signs are handed out in order of first appearance: the
										// first code gets _szSign[0], the second _szSign[1], and
										// so on, because the index is the number of codes
										// registered so far.
										gstCode.szSign = _szSign[gstCodes.Count];
										gstCode.decGSTAmt = Conversions.ToDecimal(itemRow["trndtlGSTAmt"]);
										// The taxable amount per code is the GST line amount plus
										// the line's service charge; for example 100.00 plus 10.00
										// gives 110.00.
										gstCode.decLineAmt = Conversions.ToDecimal(Operators.AddObject(itemRow["trndtlGSTLineAmt"], mdDBUtil.mdVal(itemRow["trndtlSvcAmt"])));
										gstCodes.Add(itemRow["trndtlGSTCode"], gstCode);
									}
									else
									{
										gstCode.decGSTAmt = Conversions.ToDecimal(Operators.AddObject(gstCode.decGSTAmt, itemRow["trndtlGSTAmt"]));
										gstCode.decLineAmt = Conversions.ToDecimal(Operators.AddObject(gstCode.decLineAmt, Operators.AddObject(itemRow["trndtlGSTLineAmt"], mdDBUtil.mdVal(itemRow["trndtlSvcAmt"]))));
									}
									text = gstCode.szSign + " " + text;
								}
								string itemEnv;
								// itemEnv adds the cs1 token only when the quantity is hidden;
								// otherwise the name follows a drawn quantity.
								if (hideQty)
								{
									itemEnv = "fontS cs1 c2 nobreak";
								}
								else
								{
									itemEnv = "fontS c2 nobreak";
								}
								// Combo children are indented 5 units past the quantity column;
								// every other line starts right at qtyWidth.
								if (Operators.ConditionalCompareObjectEqual(itemRow["trndtlLineType"], mdConst.enumTrnDtlLineType.LineCmbChild, false))
								{
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth + 5, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref itemEnv, true))
									{
										return;
									}
								}
								else if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref itemEnv, true))
								{
									return;
								}
								// The amount is right-aligned against the margin, and amtWidth is
								// updated so that any Desp2 or Desp3 lines below wrap before the
								// amount column.
								if (decimal.Compare(Conversions.ToDecimal(itemRow["LineTotal"]), 0m) != 0)
								{
									text = Conversions.ToDecimal(itemRow["LineTotal"]).ToString("#,##0.00;-#,##0.00");
									size = e.Graphics.MeasureString(text, fontSmall);
									env = "fontS c3";
									if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
									{
										return;
									}
									amtWidth = (int)Math.Round(size.Width + 3f);
								}
								// The advance uses size, which holds the amount text's
								// measurement, or an earlier measurement when the total was zero
								// and nothing was measured for this line.
								top = (int)Math.Round(top + (size.Height + 2f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
								// A non-empty Desp2 prints as an indented second line, and its
								// extended add-on amount appears at the right whenever that amount
								// is nonzero.
								text = Conversions.ToString(itemRow["trndtlDesp2"]);
								if (Operators.CompareString(text, "", false) != 0)
								{
									bool showDesp2Qty = false;
									// With quantity above 1 and a nonzero add-on, the quantity is
									// repeated before Desp2 and the amount is the add-on times the
									// quantity; for example 1.50 times 3 prints "4.50".
									if (decimal.Compare(Conversions.ToDecimal(Operators.MultiplyObject(itemRow["trndtlPropAddAmt"], itemRow["trndtlQty"])), 0m) != 0 && Operators.ConditionalCompareObjectGreater(itemRow["trndtlQty"], 1, false))
									{
										showDesp2Qty = true;
										text = Conversions.ToDecimal(itemRow["trndtlQty"]).ToString("##0.####");
										env = "fontS c1";
										if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
										{
											return;
										}
									}
									text = Conversions.ToString(itemRow["trndtlDesp2"]);
									if (showDesp2Qty)
									{
										env = "fontS c2 nobreak";
									}
									else
									{
										env = "fontS cs1 c2 nobreak";
									}
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref env, true))
									{
										return;
									}
									if (decimal.Compare(Conversions.ToDecimal(Operators.MultiplyObject(itemRow["trndtlPropAddAmt"], itemRow["trndtlQty"])), 0m) != 0)
									{
										text = Conversions.ToDecimal(Operators.MultiplyObject(itemRow["trndtlPropAddAmt"], itemRow["trndtlQty"])).ToString("#,##0.00;-#,##0.00");
										size = e.Graphics.MeasureString(text, fontSmall);
										env = "fontS c3";
										if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
										{
											return;
										}
									}
									top = (int)Math.Round(top + (size.Height + 2f));
									if (DoPage(ref top, ref _bDraw, ref e))
									{
										return;
									}
								}
								// Desp3 lines appear only when the showDesp3 setting is on and the
								// text is non-empty.
								if (showDesp3)
								{
									text = Conversions.ToString(itemRow["trndtlDesp3"]);
									if (Operators.CompareString(text, "", false) != 0)
									{
										env = "fontS cs1 c2";
										if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref env, true))
										{
											return;
										}
										top = (int)Math.Round(top + (size.Height + 2f));
										if (DoPage(ref top, ref _bDraw, ref e))
										{
											return;
										}
									}
								}
							}
							// Points redeemed on the line print negated; for example 200 prints as
							// "-200 points".
							if (mdDBUtil.mdVal(itemRow["trndtlPointRedeem"]) != 0.0)
							{
								text = Conversions.ToString(-1.0 * mdDBUtil.mdVal(itemRow["trndtlPointRedeem"])) + " points";
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS c2 nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left + qtyWidth, ref top, e.MarginBounds.Right - amtWidth, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 2f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
						}
					}
					// The dashes mark the amount column. Their measured width in dashSize also
					// places every summary label, so labels end just left of the column.
					text = "------------------";
					SizeF dashSize = e.Graphics.MeasureString(text, fontSmall);
					env = "";
					if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, false))
					{
						return;
					}
					env = "c3 ld lh";
					DrawDiv("", ref env, true);
					// top moves by the last line's height minus half the dash height, keeping the
					// summary close under the dashes.
					top = (int)Math.Round(top + (size.Height - dashSize.Height / 2f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					bool hasAdjustments = false;
					// The adjustment rows appear only when the rounded total differs from the
					// gross amount. Inside the block, each row is added only when its own amount
					// is nonzero.
					if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRoundAmt"]), Conversions.ToDecimal(trnTable.Rows[0]["trnhdrGrossAmt"])) != 0)
					{
						// The subtotal is shown for tax-exclusive sales, or when a service fee or
						// rounding exists. For inclusive sales it is the gross amount plus the tax
						// fee.
						if (!gstInclusive || mdDBUtil.mdVal(trnTable.Rows[0]["trnhdrServiceFee"]) != 0.0 || mdDBUtil.mdVal(trnTable.Rows[0]["trnhdrRounding"]) != 0.0)
						{
							hasAdjustments = true;
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_SubTotal", "Sub Total") + " : ";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS cs1 c2 rht nobreak";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							if (gstInclusive)
							{
								text = Conversions.ToDecimal(Operators.AddObject(trnTable.Rows[0]["trnhdrGrossAmt"], trnTable.Rows[0]["trnhdrTaxFee"])).ToString("#,##0.00;-#,##0.00");
							}
							else
							{
								text = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrGrossAmt"]).ToString("#,##0.00;-#,##0.00");
							}
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS c3";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// The discount label includes the percentage when one is stored; for
						// example 10 becomes "Discount  10% :". Without a percentage it reads
						// "Discount: ".
						if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrMinusAmtBeforeTax"]), 0m) != 0)
						{
							hasAdjustments = true;
							if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrDiscountAmtBeforeTax"]), 0m) != 0)
							{
								text = "Discount  " + Conversions.ToDecimal(trnTable.Rows[0]["trnhdrDiscountAmtBeforeTax"]).ToString("##0.####") + "% :";
							}
							else
							{
								text = "Discount: ";
							}
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS cs1 c2 rht";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							text = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrMinusAmtBeforeTax"]).ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS c3";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// With tax signs active, the service charge is labelled with the sign of
						// the sstAccCode entry, which is created at 6 percent if no item used that
						// code.
						if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrServiceFee"]), 0m) != 0)
						{
							hasAdjustments = true;
							decimal serviceFee = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrServiceFee"]);
							text = serviceChargeLabel + " :";
							if (hasGSTCode)
							{
								clsGSTCode serviceGstCode = (clsGSTCode)gstCodes[sstAccCode];
								if (serviceGstCode == null)
								{
									serviceGstCode = new clsGSTCode();
									serviceGstCode.szCode = sstAccCode;
									serviceGstCode.decPercent = new decimal(6L);
									serviceGstCode.szSign = _szSign[gstCodes.Count];
									gstCodes.Add(sstAccCode, serviceGstCode);
								}
								text = serviceGstCode.szSign + " " + text;
							}
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS cs1 c2 rht";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							text = serviceFee.ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS c3";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// Tax-exclusive sales itemise tax from the surviving detail rows with a
						// positive GST percentage, grouped by GST code. Each group takes its
						// percentage from its first row and sums its GST amounts.
						if (!gstInclusive && decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrTaxFee"]), 0m) != 0)
						{
							hasAdjustments = true;
							DataTable taxRows = detailTable.Select("([delete] is null or [delete]=0) and [trndtlGSTPercent]>0").CopyToDataTable().AsDataView().ToTable(false, "trndtlGSTCode", "trndtlGSTPercent", "trndtlGSTAmt");
							IEnumerable<IGrouping<object, DataRow>> taxGroups = taxRows.AsEnumerable().GroupBy((DataRow row) => row["trndtlGSTCode"]);
							DataTable taxSummary = taxRows.Clone();
							foreach (IGrouping<object, DataRow> taxGroup in taxGroups)
							{
								taxSummary.Rows.Add(taxGroup.Key, taxGroup.First()["trndtlGSTPercent"], taxGroup.Sum((DataRow row) => row.Field<decimal>("trndtlGSTAmt")));
							}
							// The PrintRcpDoNotSplitTaxCode registry value "0" prints one row per
							// tax code. Any other value prints a single tax row with the header
							// tax fee.
							if (Operators.CompareString(mdRegistry.mdRegGetLocalMachineString("PrintRcpDoNotSplitTaxCode", "0"), "0", false) == 0)
							{
								int lastTax = taxSummary.Rows.Count - 1;
								for (i = 0; i <= lastTax; i++)
								{
									DataRow taxRow = taxSummary.Rows[i];
									text = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(taxLabel + " (", taxRow["trndtlGSTPercent"]), "%) :"));
									size = e.Graphics.MeasureString(text, fontSmall);
									env = "fontS cs1 c2 rht";
									if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
									{
										return;
									}
									// Each per-code total is rounded to 2 decimals with
									// clsCommon.Round before formatting.
									text = clsCommon.Round(Conversions.ToDecimal(taxRow["trndtlGSTAmt"]), 2).ToString("#,##0.00;-#,##0.00");
									size = e.Graphics.MeasureString(text, fontSmall);
									env = "fontS c3";
									if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
									{
										return;
									}
									top = (int)Math.Round(top + (size.Height + 1f));
									if (DoPage(ref top, ref _bDraw, ref e))
									{
										return;
									}
								}
							}
							else
							{
								text = taxLabel + " :";
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS cs1 c2 rht";
								if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								text = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrTaxFee"]).ToString("#,##0.00;-#,##0.00");
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS c3";
								if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
						}
						// The after-tax discount uses the same label rule as the before-tax one,
						// built from its own percentage and amount columns.
						if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrMinusAmtAfterTax"]), 0m) != 0)
						{
							hasAdjustments = true;
							if (decimal.Compare(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrDiscountAmtAfterTax"]), 0m) != 0)
							{
								text = "Discount  " + Conversions.ToDecimal(trnTable.Rows[0]["trnhdrDiscountAmtAfterTax"]).ToString("##0.####") + "% :";
							}
							else
							{
								text = "Discount: ";
							}
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS cs1 c2 rht";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							text = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrMinusAmtAfterTax"]).ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS c3";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// Rounding prints with its sign; for example -0.02 shows as "-0.02".
						if (Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrRounding"], 0, false))
						{
							hasAdjustments = true;
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Rounding", "Rounding") + " : ";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS cs1 c2 rht";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							text = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRounding"]).ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS c3";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// A closing dash row follows the adjustments only if at least one of them
						// was printed.
						if (hasAdjustments)
						{
							text = "------------------";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, false))
							{
								return;
							}
							env = "c3 ld lh";
							DrawDiv("", ref env, true);
							top = (int)Math.Round(top + (size.Height + 2f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
					}
					// Deposit modules print Deposit as the rounded amount and Balance as the total
					// amount for deposit receive or deposit refund transactions. The balance
					// figure is in the highlight font, aligned with labelTop.
					if ((mdConst.gModuleType & mdConst.enumModuleType.DepositSelectItem) != 0 && (Operators.ConditionalCompareObjectEqual(trnTable.Rows[0]["trnhdrType"], mdConst.enumTrnHdrLineType.HdrLineDpstRecv, false) || Operators.ConditionalCompareObjectEqual(trnTable.Rows[0]["trnhdrType"], mdConst.enumTrnHdrLineType.HdrLineDpstRefund, false)))
					{
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Deposit", "Deposit") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRoundAmt"]).ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontSmall);
						env = "fontS cs1 c2 rht";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontS c3";
						if (DrawRight(value, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						// This advance subtracts 3 from the value height so that the Balance row
						// sits closer beneath.
						top = (int)Math.Round(top + (valueSize.Height - 3f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Balance", "Balance") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrTotalAmt"]).ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS cs1 c2 rht";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontS c3 nobreak";
						if (DrawRight(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Right - valueSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					else if (!bRcp && Operators.ConditionalCompareObjectNotEqual(rptOther["Str06"], "", false))
					{
						// An unfinalized bill with a deposit in Str06 prints Total, Deposit and
						// Grand Total rows, each with its value in the highlight font.
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Total", "Total") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRoundAmt"]).ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS cs1 c2 rht nobreak";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c3 nobreak";
						if (DrawRight(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Right - valueSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (valueSize.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Deposit", "Deposit") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = new decimal(mdDBUtil.mdVal(rptOther["Str06"])).ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS cs1 c2 rht nobreak";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c3 nobreak";
						if (DrawRight(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Right - valueSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						top = (int)Math.Round(top + (valueSize.Height + 1f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						// Grand Total is the rounded amount minus the deposit; for example 150.00
						// minus 50 prints "100.00".
						decimal balance = new decimal(Convert.ToDouble(Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRoundAmt"])) - mdDBUtil.mdVal(rptOther["Str06"]));
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_GrandTotal", "Grand Total") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = balance.ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS cs1 c2 rht nobreak";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c3 nobreak";
						if (DrawRight(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Right - valueSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					else
					{
						// In every other case one Grand Total row shows the rounded amount, with
						// the currency symbol in its label.
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_GrandTotal", "Grand Total") + " (" + mdConst.gszCurrencySymbol + "):";
						size = e.Graphics.MeasureString(text, fontSmall);
						value = Conversions.ToDecimal(trnTable.Rows[0]["trnhdrRoundAmt"]).ToString("#,##0.00;-#,##0.00");
						valueSize = e.Graphics.MeasureString(value, fontHilight);
						labelTop = (int)Math.Round(top + valueSize.Height - size.Height - fontHilight.Size / fontSmall.Size);
						env = "fontS cs1 c2 rht nobreak";
						if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - dashSize.Width), ref labelTop, e.MarginBounds.Right, e.Graphics, e, ref env, true))
						{
							return;
						}
						env = "fontHilight c3 nobreak";
						// DoPage is evaluated only when DrawRight did not already ask for the
						// method to stop.
						if (DrawRight(value, ref fontHilight, (int)Math.Round(e.MarginBounds.Right - valueSize.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true) || DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// Every total branch ends here. Only the last branch does not advance top
					// itself, and this shared advance covers its row.
					top = (int)Math.Round(top + (valueSize.Height - 3f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					// Two dash rows 3 units apart underline the total.
					text = "------------------";
					size = e.Graphics.MeasureString(text, fontSmall);
					env = "";
					if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, false))
					{
						return;
					}
					top += 3;
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					text = "------------------";
					size = e.Graphics.MeasureString(text, fontSmall);
					env = "";
					if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, false))
					{
						return;
					}
					// Several layout calls follow the double underline, each with env reset to a
					// fresh string first, since every helper receives env by reference.
					env = "";
					DrawBreak(ref env);
					env = "";
					DrawDoubleDashed(ref env);
					env = "cb";
					DrawDiv("", ref env, false);
					top = (int)Math.Round(top + (size.Height - 3f));
					if (DoPage(ref top, ref _bDraw, ref e))
					{
						return;
					}
					// Only finalized receipts print payments, member information, extra order
					// details, the tax summary and the footer message.
					if (bRcp)
					{
						// A single cash payment prints Tendered and Change from the header. Any
						// other mix prints one row per payment.
						if (paymentTable.Rows.Count == 1 && Operators.ConditionalCompareObjectEqual(paymentTable.Rows[0]["trnpymType"], mdConst.enumPymType.Cash, false))
						{
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Tendered", "Tendered") + " : " + Conversions.ToDecimal(trnTable.Rows[0]["trnhdrPymRecvAmt"]).ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS rht nobreak";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Change", "Change") + " : " + Conversions.ToDecimal(trnTable.Rows[0]["trnhdrPymChgAmt"]).ToString("#,##0.00;-#,##0.00");
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS rht nobreak";
							if (DrawRight(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						else
						{
							// The loop keeps the last non-empty extra payment text and remembers
							// whether any payment type needs a signature.
							bool signBill = false;
							string othersText = "";
							int lastPayment = paymentTable.Rows.Count - 1;
							for (i = 0; i <= lastPayment; i++)
							{
								string issuerText = "";
								// Each row's transaction id starts from a helper lookup on the
								// payment number and is replaced below when an issuer reference
								// exists.
								string transId = GetFiuuTransId(Conversions.ToString(paymentTable.Rows[i]["trnpymNo"]));
								if (paymentTable.Rows[i]["trnpymIssuerName"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(paymentTable.Rows[i]["trnpymIssuerName"], "", false))
								{
									issuerText = Conversions.ToString(Operators.ConcatenateObject("\\", paymentTable.Rows[i]["trnpymIssuerName"]));
									if (paymentTable.Rows[i]["trnpymRefNo"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(paymentTable.Rows[i]["trnpymRefNo"], "", false))
									{
										string refNo = paymentTable.Rows[i]["trnpymRefNo"].ToString();
										// Only the last five characters of the reference are
										// shown; for example "1234567890" prints as "**67890",
										// while a short "123" prints as "**123" because Math.Max
										// keeps the start index at 0.
										transId = "**" + refNo.Substring(Math.Max(0, refNo.Length - 5));
									}
								}
								// Each row reads as payment type, an optional backslash and
								// issuer, transaction id and amount, separated by " : ".
								text = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(Operators.ConcatenateObject(paymentTable.Rows[i]["pymTypeName"], issuerText), " : "), transId), " : "));
								text = Conversions.ToString(Operators.ConcatenateObject(text, Conversions.ToDecimal(paymentTable.Rows[i]["trnpymAmt"]).ToString("#,##0.00;-#,##0.00")));
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS rht nobreak";
								DrawRight(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true);
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
								// Later payments overwrite earlier extra text; a single signing
								// payment is enough to trigger the signature area.
								if (paymentTable.Rows[i]["pymtypeOthersText"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(paymentTable.Rows[i]["pymtypeOthersText"], "", false))
								{
									othersText = Conversions.ToString(paymentTable.Rows[i]["pymtypeOthersText"]);
								}
								if (Operators.ConditionalCompareObjectEqual(paymentTable.Rows[i]["pymtypeSignBill"], true, false))
								{
									signBill = true;
								}
							}
							if (signBill)
							{
								top = (int)Math.Round(top + (size.Height + 1f));
								text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Signature", "Signature") + " : ";
								size = e.Graphics.MeasureString(text, fontMedium);
								env = "fontM ";
								if (DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								// Five line heights of the medium font are left blank for the
								// signature.
								top = (int)Math.Round(top + size.Height * 5f);
								env = "";
								DrawBreak(ref env);
								env = "";
								DrawBreak(ref env);
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							// Extra payment text prints below a separator line in the small font.
							if (Operators.CompareString(othersText, "", false) != 0)
							{
								DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
								top = (int)Math.Round(top + (size.Height + 1f));
								text = othersText;
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
						}
						// Member details depend on the licence key code. One fixed key forces
						// points display without the customer block. Otherwise a named customer
						// with an id above 1 prints name, phone and card number.
						DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						bool hasInfo = false;
						bool showMemberPoints = false;
						if (Operators.CompareString(clsKeyCode.GetKeyCode(), "K3yHt6", false) == 0)
						{
							showMemberPoints = true;
						}
						else if (Operators.ConditionalCompareObjectGreater(trnTable.Rows[0]["cstid"], 1, false) && trnTable.Rows[0]["cstName"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstName"], "", false))
						{
							// hasInfo is set here, but it is reset to false later, before the
							// extra order details are checked.
							hasInfo = true;
							text = "";
							size = e.Graphics.MeasureString(text, fontSmall);
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = Conversions.ToString(trnTable.Rows[0]["cstName"]);
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							if (trnTable.Rows[0]["cstTel"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstTel"], "", false))
							{
								text = Conversions.ToString(trnTable.Rows[0]["cstTel"]);
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							// A card number enables the points lines that follow, as long as the
							// points module bit is set.
							if (trnTable.Rows[0]["cstCardNum"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstCardNum"], "", false))
							{
								showMemberPoints = true;
								text = Conversions.ToString(trnTable.Rows[0]["cstCardNum"]);
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
						}
						// For one fixed key code, only the remarks print in the member area, and
						// only when bit 4096 of moduleType is set and points display is on.
						if (Operators.CompareString(clsKeyCode.GetKeyCode(), "BkJ8", false) == 0)
						{
							if ((moduleType & 4096) != 0 && showMemberPoints)
							{
								hasInfo = true;
								if (trnTable.Rows[0]["trnhdrRemarks"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrRemarks"], "", false))
								{
									text = Conversions.ToString(trnTable.Rows[0]["trnhdrRemarks"]);
									size = e.Graphics.MeasureString(text, fontSmall);
									env = "fontS nobreak";
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
									{
										return;
									}
									top = (int)Math.Round(top + (size.Height + 1f));
									if (DoPage(ref top, ref _bDraw, ref e))
									{
										return;
									}
								}
							}
						}
						else
						{
							// For all other keys, the earned and redeemed points print under bit
							// 4096 of moduleType, and the remarks always print when present.
							if ((moduleType & 4096) != 0 && showMemberPoints)
							{
								hasInfo = true;
								bool showEarn = true;
								// Earned points are hidden when none were earned, and also when
								// the setting turns them off for sales that include a Redeem
								// payment.
								if (mdDBUtil.mdVal(trnTable.Rows[0]["trnhdrPointPrice"]) == 0.0)
								{
									showEarn = false;
								}
								else if (!showEarnOnRedeem && paymentTable.Select("pymTypeName='Redeem'").Length > 0)
								{
									showEarn = false;
								}
								if (showEarn)
								{
									// The earned points value is converted to an integer before
									// printing with the configured wording.
									text = mdConst.gszCustPointEarnWording + " : " + Conversions.ToString(Conversions.ToInteger(trnTable.Rows[0]["trnhdrPointPrice"]));
									size = e.Graphics.MeasureString(text, fontSmall);
									env = "fontS nobreak";
									if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
									{
										return;
									}
									top = (int)Math.Round(top + (size.Height + 1f));
									if (DoPage(ref top, ref _bDraw, ref e))
									{
										return;
									}
								}
								// Each Redeem payment prints its point count, which is taken from
								// the payment number. On a sales void the count is negated; for
								// example 200 prints as -200.
								int lastRedeem = paymentTable.Rows.Count - 1;
								for (i = 0; i <= lastRedeem; i++)
								{
									if (Operators.ConditionalCompareObjectEqual(paymentTable.Rows[i]["pymTypeName"], "Redeem", false))
									{
										int redeemPoints = checked((int)Math.Round(mdDBUtil.mdVal(paymentTable.Rows[i]["trnpymNo"])));
										if (Operators.ConditionalCompareObjectEqual(trnTable.Rows[0]["trnhdrType"], mdConst.enumTrnHdrLineType.HdrLineSalesVoid, false))
										{
											redeemPoints = -1 * redeemPoints;
										}
										text = mdConst.gszCustPointRedeemWording + " : " + Conversions.ToString(redeemPoints);
										size = e.Graphics.MeasureString(text, fontSmall);
										env = "fontS nobreak";
										if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
										{
											return;
										}
										top = (int)Math.Round(top + (size.Height + 1f));
										if (DoPage(ref top, ref _bDraw, ref e))
										{
											return;
										}
									}
								}
							}
							if (trnTable.Rows[0]["trnhdrRemarks"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrRemarks"], "", false))
							{
								text = Conversions.ToString(trnTable.Rows[0]["trnhdrRemarks"]);
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
						}
						// Only the fields below decide whether the closing separator line is
						// drawn.
						hasInfo = false;
						// The table reference is suppressed when it already served as the queue
						// number. Otherwise the PrintRcp_ShowTblRefNo registry value decides: "1"
						// converts to true and "0" to false.
						bool showTblRefNo = true;
						if (queueNoType != mdConst.enumQueueNoType.Non && (orderStartUpType == 1 || orderStartUpType == 2))
						{
							showTblRefNo = false;
						}
						else
						{
							showTblRefNo = Conversions.ToBoolean(mdRegistry.mdRegGetLocalMachineString("PrintRcp_ShowTblRefNo", "1"));
						}
						if (showTblRefNo && trnTable.Rows[0]["trnhdrTblRefNo"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrTblRefNo"], "", false))
						{
							hasInfo = true;
							text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_TableRefNo", "Table Ref#") + " : ", trnTable.Rows[0]["trnhdrTblRefNo"]));
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// The e-order reference, name, email and phone each print on one line when
						// present, with registry-overridable labels.
						if (trnTable.Rows[0]["trnhdrEodrRefNo"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrEodrRefNo"], "", false))
						{
							hasInfo = true;
							text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_eOrderNumber", "eOrder#") + " : ", trnTable.Rows[0]["trnhdrEodrRefNo"]));
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						if (trnTable.Rows[0]["trnhdrEodrName"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrEodrName"], "", false))
						{
							hasInfo = true;
							text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Name", "Name") + " : ", trnTable.Rows[0]["trnhdrEodrName"]));
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						if (trnTable.Rows[0]["trnhdrEodrEmail"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrEodrEmail"], "", false))
						{
							hasInfo = true;
							text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Email", "Email") + " : ", trnTable.Rows[0]["trnhdrEodrEmail"]));
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						if (trnTable.Rows[0]["trnhdrEodrPhone"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrEodrPhone"], "", false))
						{
							hasInfo = true;
							text = Conversions.ToString(Operators.ConcatenateObject(mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Phone", "Phone") + " : ", trnTable.Rows[0]["trnhdrEodrPhone"]));
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// Delivery address and memo each print as a label line followed by a value
						// line.
						if (trnTable.Rows[0]["trnhdrDvAddr"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrDvAddr"], "", false))
						{
							hasInfo = true;
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_DeliveryAddress", "Delivery Address") + " : ";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = Conversions.ToString(trnTable.Rows[0]["trnhdrDvAddr"]);
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						if (trnTable.Rows[0]["trnhdrDvMemo"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["trnhdrDvMemo"], "", false))
						{
							hasInfo = true;
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Memo", "Memo") + " : ";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = Conversions.ToString(trnTable.Rows[0]["trnhdrDvMemo"]);
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// A separator follows the extra details only when at least one of them was
						// printed.
						if (hasInfo)
						{
							DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						}
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						// The tax summary lists each registered code with its sign, percentage,
						// taxable amount and tax. The tax column ends 3 units from the right
						// margin, and the amount column ends 3 units left of the tax header.
						if (hasGSTCode)
						{
							int amountRight = 0;
							text = taxLabel + mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Summary", "Summary") + " : ";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + size.Height);
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = taxLabel + "(" + mdConst.gszCurrencySymbol + ")";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							// amountRight is the right edge of the amount column, taken from the
							// left edge of the tax header.
							amountRight = (int)Math.Round(e.MarginBounds.Right - size.Width - 3f);
							text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_Amount", "Amount") + " : (" + mdConst.gszCurrencySymbol + ")";
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, (int)Math.Round(amountRight - size.Width - 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + size.Height);
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							// The rows follow the Hashtable's enumeration order, which is not tied
							// to the order in which signs were assigned.
							int lastGst = gstCodes.Count - 1;
							for (i = 0; i <= lastGst; i++)
							{
								clsGSTCode summaryCode = (clsGSTCode)gstCodes.Values.Cast<object>().ElementAtOrDefault(i);
								text = summaryCode.szSign + " - " + summaryCode.decPercent.ToString("##0.####") + "%";
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								// For inclusive pricing the amount excludes the tax; for example a
								// line amount of 106.00 with 6.00 tax prints 100.00.
								if (gstInclusive)
								{
									text = decimal.Subtract(summaryCode.decLineAmt, summaryCode.decGSTAmt).ToString("#,##0.00;-#,##0.00");
								}
								else
								{
									text = summaryCode.decLineAmt.ToString("#,##0.00;-#,##0.00");
								}
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, (int)Math.Round(amountRight - size.Width - 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								text = summaryCode.decGSTAmt.ToString("#,##0.00;-#,##0.00");
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, (int)Math.Round(e.MarginBounds.Right - size.Width - 3f), ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + size.Height);
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							top = (int)Math.Round(top + size.Height);
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
						// "TEST" is measured only to obtain a single-line height for spacing after
						// the footer message.
						text = footerMessage;
						size = e.Graphics.MeasureString("TEST", fontSmall);
						env = "fontS nobreak";
						DrawCentre(text, ref fontSmall, e.MarginBounds.Left + 1, ref top, e.MarginBounds.Right - 1, e.Graphics, e, ref env);
						top = (int)Math.Round(top + (size.Height + 5f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					else
					{
						// Unfinalized bills print a ruled block with the customer's name, phone
						// and card number, when the customer id is above 1 and a name exists.
						if (Operators.ConditionalCompareObjectGreater(trnTable.Rows[0]["cstid"], 1, false) && trnTable.Rows[0]["cstName"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstName"], "", false))
						{
							DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
							text = "";
							size = e.Graphics.MeasureString(text, fontSmall);
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = Conversions.ToString(trnTable.Rows[0]["cstName"]);
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
							{
								return;
							}
							top = (int)Math.Round(top + (size.Height + 1f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							if (trnTable.Rows[0]["cstTel"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstTel"], "", false))
							{
								text = Conversions.ToString(trnTable.Rows[0]["cstTel"]);
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							if (trnTable.Rows[0]["cstCardNum"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(trnTable.Rows[0]["cstCardNum"], "", false))
							{
								text = Conversions.ToString(trnTable.Rows[0]["cstCardNum"]);
								size = e.Graphics.MeasureString(text, fontSmall);
								env = "fontS nobreak";
								if (DrawOut(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
								{
									return;
								}
								top = (int)Math.Round(top + (size.Height + 1f));
								if (DoPage(ref top, ref _bDraw, ref e))
								{
									return;
								}
							}
							DrawLine(ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, false);
						}
						// Every bill ends with a registry-overridable notice that it is not a
						// receipt.
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_ThisIsNotAReceipt", "This is not a receipt.");
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						if (DrawCentre(text, ref fontSmall, e.MarginBounds.Left + 1, ref top, e.MarginBounds.Right - 1, e.Graphics, e, ref env))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 2f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The optional Str11 line prints centred on receipts and bills alike.
					if (rptOther["Str11"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(rptOther["Str11"], "", false))
					{
						text = Conversions.ToString(rptOther["Str11"]);
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						if (DrawCentre(text, ref fontSmall, e.MarginBounds.Left + 1, ref top, e.MarginBounds.Right - 1, e.Graphics, e, ref env))
						{
							return;
						}
						top = (int)Math.Round(top + (size.Height + 2f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					// The footer image follows the same decode and draw rules as the logo, but
					// only on receipts.
					if (bRcp && !Information.IsDBNull(_dtCompInfo.Rows[0]["cmpFooterImg"]))
					{
						MemoryStream footerStream = new MemoryStream();
						footerStream.Write((byte[])_dtCompInfo.Rows[0]["cmpFooterImg"], 0, ((byte[])_dtCompInfo.Rows[0]["cmpFooterImg"]).Length);
						Image footerImage = Image.FromStream(footerStream);
						if (_bDraw)
						{
							e.Graphics.DrawImage(footerImage, new Point((int)Math.Round((e.MarginBounds.Right - footerImage.Width) / 2.0), top));
						}
						top += footerImage.Height + 10;
						footerImage.Dispose();
						footerStream.Dispose();
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
					}
					if (bRcp)
					{
						// The credit line text comes from the registry under the merchant code,
						// with a built-in default.
						text = mdRegistry.mdRegGetLocalMachineString(_szMachantCode + "PrintRcp_PowerByMposUs", "Power by vendor.example");
						size = e.Graphics.MeasureString(text, fontSmall);
						env = "fontS nobreak";
						DrawCentre(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
						top = (int)Math.Round(top + (size.Height + 2f));
						if (DoPage(ref top, ref _bDraw, ref e))
						{
							return;
						}
						// A non-empty Str12 is encoded as a QR code in byte mode with error
						// correction level M. Scale, version and drawn size come from the
						// registry, with defaults 4, 7 and 80.
						if (rptOther["Str12"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(rptOther["Str12"], "", false))
						{
							string qrText = Conversions.ToString(rptOther["Str12"]);
							int qrScale = Conversions.ToInteger(mdRegistry.mdRegGetLocalMachineString("eInvoiceQRCodeScale", "4"));
							int qrVersion = Conversions.ToInteger(mdRegistry.mdRegGetLocalMachineString("eInvoiceQRCodeVersion", "7"));
							int qrSize = Conversions.ToInteger(mdRegistry.mdRegGetLocalMachineString("eInvoiceQRCodeSize", "80"));
							int retryCount = 0;
							Bitmap qrImage;
							// A failed encode is retried with the version raised by one each time.
							// Starting at 7, the attempts use versions 7, 8, 9 and 10, and a
							// fourth failure is rethrown with the original exception attached.
							while (true)
							{
								try
								{
									QRCodeEncoder qrEncoder = new QRCodeEncoder();
									qrEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
									qrEncoder.QRCodeScale = qrScale;
									qrEncoder.QRCodeVersion = qrVersion;
									qrEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
									qrImage = qrEncoder.Encode(qrText);
									break;
								}
								catch (Exception ex)
								{
									if (retryCount >= 3)
									{
										throw new Exception("PrintDoc_Rcp.EncodeQRCode.Error : " + ex.Message, ex);
									}
									retryCount++;
									qrVersion++;
								}
							}
							top += 10;
							if (_bDraw)
							{
								// The bitmap is scaled into a qrSize square centred on the right
								// margin, so the encoder's scale does not change the printed size.
								e.Graphics.DrawImage(qrImage, new Rectangle((int)Math.Round((e.MarginBounds.Right - qrSize) / 2.0), top, qrSize, qrSize), new Rectangle(0, 0, qrImage.Width, qrImage.Height), GraphicsUnit.Pixel);
							}
							top += qrSize + 2;
							qrImage.Dispose();
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
							text = eInvoiceCaption;
							size = e.Graphics.MeasureString(text, fontSmall);
							env = "fontS nobreak";
							DrawCentre(text, ref fontSmall, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env);
							top = (int)Math.Round(top + (size.Height + 2f));
							if (DoPage(ref top, ref _bDraw, ref e))
							{
								return;
							}
						}
					}
					// The last line is a blank followed by a period on a new line. If DrawOut
					// completes it normally, the page dimensions are recorded.
					text = " \r\n.";
					size = e.Graphics.MeasureString(text, fontMedium);
					env = "fontM";
					if (!DrawOut(text, ref fontMedium, e.MarginBounds.Left, ref top, e.MarginBounds.Right, e.Graphics, e, ref env, true))
					{
						// The page size is stored, _nPrevTop is reset, and _nPrintHeight becomes
						// the final top plus 30; for example a top of 870 stores 900.
						_nPrintPageWidth = e.PageBounds.Width;
						_nPrintPageHeight = e.PageBounds.Height;
						_nPrevTop = 0;
						_nPrintHeight = top + 30;
					}
				}
				finally
				{
					// fontHilight is disposed on its own only under bit 8; otherwise it is an alias of
					// another font.
					if ((printOptions & 8) == 8)
					{
						fontHilight.Dispose();
					}
					// These fonts were created above in every branch, so each is disposed exactly
					// once here.
					fontSmall.Dispose();
					fontTiny.Dispose();
					fontMedium.Dispose();
					fontLarge.Dispose();
					fontCompName.Dispose();
					fontCompAddr.Dispose();
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a missing configuration row or an unreadable image, ends
				// the page with a message box and a log entry tagged PrintDoc_Rcp.
				Interaction.MsgBox(ex.Message, MsgBoxStyle.Exclamation, null);
				clsCommon.LogException("PrintDoc_Rcp", ex, "");
			}
		}
	}
}

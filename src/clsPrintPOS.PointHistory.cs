/*
 * Draws one page of a customer's point-history slip in response to a print-page event. The page
 * holds a company header, the card number and point balance, an optional block of points due to
 * expire within 30 days, and then past transactions in date, type and points columns. Company
 * details come from _dtCompInfo, and customer data comes from the TCst, TCstBalance and TCstPoint
 * tables of _dsPnt. Each drawn line moves the vertical cursor nPos, then asks DoPage or the
 * drawing helper whether to stop. Finally it records the page size and used height in class
 * fields.
 */
using Microsoft.VisualBasic;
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
		/// Builds the page top to bottom with one running y position, nPos. The nested blocks
		/// continue only while DoPage returns false; wherever DoPage, DrawOut or DrawRight returns
		/// true, the method returns at once. The finally block still disposes the fonts on those
		/// early returns.
		/// </summary>
		private void PrintDoc_CustomerPointHistory(PrintPageEventArgs e)
		{
			decimal dPTotalExpired = default;
			// No further page is requested here, so this handler lays out a single page.
			e.HasMorePages = false;
			_bDraw = false;
			// A negative printable height means the paper and margins cannot hold anything, so the
			// job is cancelled before any font is created.
			if (e.MarginBounds.Height < 0) {
				e.Cancel = true;
				Interaction.MsgBox("Paper size error!", MsgBoxStyle.Exclamation);
				return;
			}
			int nPos;
			Font fontS = DoFont("fontS", _szFontRptName, 8f, FontStyle.Regular);
			Font fontM = DoFont("fontM", _szFontRptName, 10f, FontStyle.Bold);
			Font fontL = DoFont("fontL", _szFontRptName, 13f, FontStyle.Bold);
			Font fontAddr = DoFont("fontAddr", _szFontRptName, 9f, FontStyle.Regular);
			SizeF size;
			string s;
			string szFont;
			DataTable dt;
			int nPDate, nPPoint;
			try
			{
				s = DateAndTime.Now.ToString("dd/MM/yyyy");
				size = e.Graphics.MeasureString(s, fontS);
				// The date column is as wide as today's date in the small font plus a 5 unit gap.
				// Every later date uses the same dd/MM/yyyy pattern, so this width fits them too.
				nPDate = System.Convert.ToInt32(Math.Round(size.Width + 5));
				s = "100000";
				size = e.Graphics.MeasureString(s, fontS);
				// The points column is reserved by the width of a six-digit sample. The middle
				// column, drawn as "fontS c2", lies between Left + nPDate and Right - nPPoint.
				nPPoint = System.Convert.ToInt32(Math.Round(size.Width));
				nPos = e.MarginBounds.Top;
				if (!DoPage(ref nPos, ref _bDraw, ref e))
				{
					s = Conversions.ToString(_dtCompInfo.Rows[0]["cmpActComName"]);
					szFont = "fontM";
					DrawCentre(s, ref fontM, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont);
					// This advance uses size from the "100000" measurement in fontS, not the height
					// of the header just drawn.
					nPos = System.Convert.ToInt32(Math.Round(nPos + 5 + size.Height));
					if (!DoPage(ref nPos, ref _bDraw, ref e))
					{
						s = Conversions.ToString(_dtCompInfo.Rows[0]["cmpFullAddr"]);
						szFont = "fontAddr";
						DrawCentre(s, ref fontAddr, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont);
						// As with the company name, the address advance uses the stored fontS
						// sample height, not the address font.
						nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
						if (!DoPage(ref nPos, ref _bDraw, ref e))
						{
							// The SST line is printed only when the column is neither DBNull nor
							// an empty string; otherwise the layout goes straight to the title.
							if (_dtCompInfo.Rows[0]["cmpSSTNo"] != DBNull.Value && Operators.ConditionalCompareObjectNotEqual(_dtCompInfo.Rows[0]["cmpSSTNo"], "", false))
							{
								s = Conversions.ToString(Operators.ConcatenateObject(Operators.ConcatenateObject("(SST ID No : ", _dtCompInfo.Rows[0]["cmpSSTNo"]), ")"));
								szFont = "fontAddr";
								DrawCentre(s, ref fontAddr, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont);
								nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
								if (DoPage(ref nPos, ref _bDraw, ref e)) {
									return;
								}
							}
							s = "Point History";
							// From here each advance uses the height of the text just drawn, so
							// the gap follows the font of that line.
							size = e.Graphics.MeasureString(s, fontM);
							szFont = "fontM";
							DrawCentre(s, ref fontM, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont);
							nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
							if (!DoPage(ref nPos, ref _bDraw, ref e))
							{
								s = _szPrintTitle;
								size = e.Graphics.MeasureString(s, fontM);
								szFont = "fontM";
								DrawCentre(s, ref fontM, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont);
								nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
								if (!DoPage(ref nPos, ref _bDraw, ref e))
								{
									DrawLine(ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, false);
									s = Conversions.ToString(Operators.ConcatenateObject("Card No. : ", _dsPnt.Tables["TCst"].Rows[0]["cstCardNum"]));
									size = e.Graphics.MeasureString(s, fontM);
									szFont = "fontM";
									DrawOut(s, ref fontM, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true);
									nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
									if (!DoPage(ref nPos, ref _bDraw, ref e))
									{
										// The balance comes from the first row of TCstBalance,
										// converted to an integer for display.
										s = "Point Balance : " + Conversions.ToInteger(_dsPnt.Tables["TCstBalance"].Rows[0]["cstpointBalance"]);
										size = e.Graphics.MeasureString(s, fontM);
										szFont = "fontM";
										DrawOut(s, ref fontM, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true);
										nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
										if (!DoPage(ref nPos, ref _bDraw, ref e))
										{
											// The expiry block appears only when the point type
											// setting is WithExpired; with any other setting the
											// slip goes straight to the history list.
											if (mdConst.gnCustPointType == mdConst.enumCustPointType.WithExpired)
											{
												bool bExpired = false;
												dt = _dsPnt.Tables["TCstPoint"];
												// This first pass only checks whether an upcoming
												// expiry exists, and it stops at the first match.
												// The notice line is drawn only when there is at
												// least one group to list below it.
												for (int i = dt.Rows.Count - 1; i >= 0; i--)
												{
													var r = dt.Rows[i];
													if (Operators.ConditionalCompareObjectEqual(r["cstpointType"], mdConst.enumCustPointTransType.Expired, false))
													{
														// The window is inclusive at both ends. With dateNow
														// at 10/06, create dates from 10/06 through 10/07
														// qualify.
														if (System.DateTime.Compare(Conversions.ToDate(r["cstpointCreateDate"]).Date, Conversions.ToDate(r["dateNow"]).Date.AddDays(30d)) <= 0 && System.DateTime.Compare(Conversions.ToDate(r["cstpointCreateDate"]).Date, Conversions.ToDate(r["dateNow"]).Date) >= 0)
														{
															bExpired = true;
															break;
														}
													}
												}
												if (bExpired)
												{
													DrawLine(ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, false);
													s = "Points will expire within 30 days";
													size = e.Graphics.MeasureString(s, fontS);
													szFont = "fontS";
													DrawOut(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true);
													nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
													if (DoPage(ref nPos, ref _bDraw, ref e))
													{
														return;
													}
													// The 1 Jan 2000 value marks that no group is open
													// yet, so no total is printed before the first
													// matching row.
													var dtPointExpiredDate = new System.DateTime(2000, 1, 1);
													// Rows are read from last to first, and rows with
													// the same date are added into one group. A group is
													// printed when the date changes, and the last one
													// after the loop.
													for (int i = dt.Rows.Count - 1; i >= 0; i--)
													{
														var r = dt.Rows[i];
														if (Operators.ConditionalCompareObjectEqual(r["cstpointType"], mdConst.enumCustPointTransType.Expired, false))
														{
															if (System.DateTime.Compare(Conversions.ToDate(r["cstpointCreateDate"]).Date, Conversions.ToDate(r["dateNow"]).Date.AddDays(30d)) <= 0 && System.DateTime.Compare(Conversions.ToDate(r["cstpointCreateDate"]).Date, Conversions.ToDate(r["dateNow"]).Date) >= 0)
															{
																// A new date closes the open group. For example,
																// reading rows dated 05/07 (-10), 05/07 (-20) and
																// then 08/07 (-15) prints "05/07/… 30" when 08/07
																// arrives. The 15 for 08/07 is left to the print
																// after the loop.
																if (System.DateTime.Compare(dtPointExpiredDate, Conversions.ToDate(r["cstpointCreateDate"]).Date) != 0)
																{
																	if (System.DateTime.Compare(dtPointExpiredDate, new System.DateTime(2000, 1, 1)) != 0)
																	{
																		s = "Point expiring on " + dtPointExpiredDate.ToString("dd/MM/yyyy");
																		size = e.Graphics.MeasureString(s, fontS);
																		szFont = "fontS c1";
																		if (DrawOut(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
																		{
																			return;
																		}
																		s = System.Convert.ToInt32(dPTotalExpired).ToString();
																		size = e.Graphics.MeasureString(s, fontS);
																		szFont = "fontS c3";
																		if (DrawRight(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
																		{
																			return;
																		}
																		nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
																		if (DoPage(ref nPos, ref _bDraw, ref e))
																		{
																			return;
																		}
																	}
																	// The new group starts from this row's date with a
																	// zero total, and this row's points are then added
																	// by the line below.
																	dtPointExpiredDate = Conversions.ToDate(r["cstpointCreateDate"]).Date;
																	dPTotalExpired = default;
																}
																// Expired rows are added with their sign flipped, so
																// a stored -10 adds 10 to the printed total.
																dPTotalExpired = Decimal.Add(dPTotalExpired, Conversions.ToInteger(Operators.MultiplyObject(-1, r["cstpointPoint"])));
															}
														}
													}
													// The last open group is printed once every row has been read, whatever row 0 is.
													if (System.DateTime.Compare(dtPointExpiredDate, new System.DateTime(2000, 1, 1)) != 0)
													{
														s = "Point expiring on " + dtPointExpiredDate.ToString("dd/MM/yyyy");
														size = e.Graphics.MeasureString(s, fontS);
														szFont = "fontS c1";
														if (DrawOut(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
														{
															return;
														}
														s = System.Convert.ToInt32(dPTotalExpired).ToString();
														size = e.Graphics.MeasureString(s, fontS);
														szFont = "fontS c3";
														if (DrawRight(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
														{
															return;
														}
														nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
														if (DoPage(ref nPos, ref _bDraw, ref e))
														{
															return;
														}
													}
												}
											}
											// The history lists every row of TCstPoint in table
											// order, whatever its type, as long as its create date
											// is strictly before dateNow. Rows dated today or
											// later are left out, so upcoming expiries shown above
											// are not repeated.
											DrawLine(ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, false);
											dt = _dsPnt.Tables["TCstPoint"];
											int nLastRow = dt.Rows.Count - 1;
											for (int i = 0; i <= nLastRow; i++)
											{
												var r = dt.Rows[i];
												if (System.DateTime.Compare(Conversions.ToDate(r["cstpointCreateDate"]).Date, Conversions.ToDate(r["dateNow"]).Date) < 0)
												{
													s = Conversions.ToDate(r["cstpointCreateDate"]).ToString("dd/MM/yyyy");
													size = e.Graphics.MeasureString(s, fontS);
													szFont = "fontS c1";
													if (DrawOut(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
													{
														return;
													}
													// The numeric cstpointType is cast to the enum and
													// turned into display text by
													// mdGetCstPointTransType.
													s = mdConst.mdGetCstPointTransType((mdConst.enumCustPointTransType)Conversions.ToInteger(r["cstpointType"]));
													size = e.Graphics.MeasureString(s, fontS);
													szFont = "fontS c2";
													if (DrawOut(s, ref fontS, e.MarginBounds.Left + nPDate, ref nPos, e.MarginBounds.Right - nPPoint, e.Graphics, e, ref szFont, true))
													{
														return;
													}
													s = Conversions.ToInteger(r["cstpointPoint"]).ToString();
													size = e.Graphics.MeasureString(s, fontS);
													szFont = "fontS c3";
													if (DrawRight(s, ref fontS, e.MarginBounds.Left, ref nPos, e.MarginBounds.Right, e.Graphics, e, ref szFont, true))
													{
														return;
													}
													// The row advance uses the height of the points
													// text, which is drawn in the same font as the other
													// two columns.
													nPos = System.Convert.ToInt32(Math.Round(nPos + 2 + size.Height));
													if (DoPage(ref nPos, ref _bDraw, ref e))
													{
														return;
													}
												}

											}
											// These values are kept only after the whole slip has
											// been laid out without an early return. _nPrintHeight
											// is the final cursor plus 30 units of trailing space.
											_nPrintPageWidth = e.PageBounds.Width;
											_nPrintPageHeight = e.PageBounds.Height;
											_nPrevTop = 0;
											_nPrintHeight = nPos + 30;
										}
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				// fontL is disposed along with the others, although no text is drawn in it.
				fontS.Dispose();
				fontM.Dispose();
				fontL.Dispose();
				fontAddr.Dispose();
			}
		}
	}
}

using System;

namespace SELVELOR
{
	internal partial class CDraw
	{
		/// <summary>
		/// Output a string of text for the current segment.  This paints the background, break markers,
		/// underlines, strike-outs, character boxes and comment markers of the segment.
		/// </summary>
		/// <param name="gr">This is the current Display Device Context To use.</param>
		/// <param name="x">The logical x position to use.</param>
		/// <param name="y">The logical y position to use.</param>
		/// <param name="rect">The screen rectangle to use.</param>
		/// <param name="ptr">This is a pointer to the text to write.</param>
		/// <param name="count">This argument specifies the number of characters to write.</param>
		/// <param name="pWidth">Optional character widths, or null.</param>
		/// <param name="BaseHeight">Base height of a font with added space before it, or 0.</param>
		/// <returns>Always returns true.</returns>
		internal bool TerTextOut(System.Drawing.Graphics gr, int x, int y, COp.RECT rect, char[] ptr, int count, ushort[] pWidth, int BaseHeight)
		{
			// exOpts and toaMode are OR-ed into the ExtTextOut options for every text write below;
			// exOpts 2 paints the background cell and toaMode 4 adds clipping, while 0 drops
			// either one.
			int exOpts = 0;                              // extended options for ExtTextOut
			int toaMode = 4;                             // clipping option for ExtTextOut
			bool ForceClear = false;                     // by default, we don't clear beyond end-of-line pos
			int TextLen = count;                         // The length of text that we are printing.
			int ti = 0;                                  // loop counters
			int TrailingSpaces = 0;                      // The number of trailing spaces.
			int output_y;                                // The position in logical units where the text will start to print at

			RECT trect = rect;                           // temporary local rect for calcs, etc.
			int r;                                       // Used for multiple uses.
			System.Drawing.Pen pen;                      // pen for underline, etc.
			char SaveChar;                               // Save char that is at end of string.

			// A zero count may arrive with a null pointer; an empty array lets CopyArray and the
			// later ptr reads run without a null check.
			if (count == 0)
				ptr = new char[0];

			// if this is a transparent font, then DON'T paint the background
			if (!e.transparent)
				exOpts = 2;

			// Clipping is dropped for transparent, rotated-frame or right-to-left output only when
			// this flag is set; the later flag below turns clipping off in every case.
			if (True(e.TerFlags2 & 32))
			{
				if (e.transparent || e.ScrFrameAngle > 0 || e.ScrRtl)
					toaMode = 0;
			}

			if (True(e.TerOpFlags2 & 8388608))
				toaMode = 0;

			// The wiggly underline needs both a global enable and the per-font flag 1024; either
			// global flag alone draws nothing.
			bool doWiggle = (True(e.TerFlags4 & 256) || True(e.TerOpFlags & 268435456)) && True(e.TerFont[e.CurFmtId].flags & 1024);

			// output_y starts at the scrolled position; when space before or after is set, it is
			// moved later to the top of the text band, so the box and comment markers use that
			// band.
			output_y = y + e.ScrYOffset;

			// if printing a paragraph break, then extend that to the end of the line
			// instead of using the default extent
			if (count == 1)
			{
				char BreakChar = ptr[0];
				// Single-character segments holding a break or header/footer mark are widened to
				// the full line so the marker spans the line; NextX is moved with it so the next
				// segment starts past the widened area.
				if (BreakChar == 12 || BreakChar == 20 || BreakChar == 22 || BreakChar == 18 || IsHdrFtrChar(BreakChar))
				{
					if (e.TerArg.PageMode)
					{
						// In page mode the line ends 10 units short of the right edge of the
						// current frame; otherwise it takes the whole window width from rect.left.
						e.NextX = rect.right =
						          e.frame[e.CurFrame].x + e.frame[e.CurFrame].width - 10;
					}
					else
						e.NextX = rect.right = rect.left + e.TerWinWidth;
					ForceClear = true;
				}
			}

			// See if we're out of the original window bounds to the left.
			if ((rect.right >= e.TerWinOrgX) || (e.ScrFrameAngle != 0) || e.ScrRtl)
			{
				int style = e.TerFont[e.CurFmtId].style;        // the (style) of the current font
				int tempstyle = e.TerFont[e.CurFmtId].TempStyle;

				// Overhanging (flag 1) fonts extend the rectangle by one 'W' width so a slanted
				// last glyph is not clipped.
				if (True(e.TerFont[e.CurFmtId].flags & 1) && !e.ScrRtl)
					rect.right += LwrCharWidth(e.CurFmtId, true, 'W'); // can overhang

				if (!HiddenText(e.CurFmtId) || count == 0)
				{
					// OverhangFont holds the previous segment's overhanging font id, or -1; it is
					// saved first so the left edge can be pushed past that segment's overhang
					// below.
					int saveOverhang = e.OverhangFont;

					// check for this segment being overhanging
					if (True(e.TerFont[e.CurFmtId].flags & 1) && count > 0)
						e.OverhangFont = e.CurFmtId;
					else
						e.OverhangFont = -1;

					// This call blanks the background when needed and grows DirtyRect before
					// anything is drawn into the rectangle.
					TextSegmentExists(x, y, rect);

					// if using a picture background, do not write the text cell background
					if (True(e.TerOpFlags & 32) && True(e.BkPictId))
						exOpts = 0;

					if (True(e.TerFont[e.CurFmtId].flags & 1) && !e.ScrRtl)
					{
						// if previous segment was also overhanging, start after that
						// one ended
						if (saveOverhang >= 0)
						{
							// If the previous overhang is wider than this segment, left is clamped
							// to right so the rectangle never has negative width.
							rect.left += LwrCharWidth(saveOverhang, true, 'W');
							if (rect.left > rect.right) // not normal after overhang
								rect.left = rect.right;
						}
						else                            // blank out the extra space preceding the text
						{
							// When no overhang came before, only a one-space-wide strip at the
							// start is cleared, and then the full right edge is put back.
							r = rect.right;
							rect.right = rect.left + LwrCharWidth(e.CurFmtId, true, ' ');
							OurExtTextOut(gr, x, y, 2, rect, null, 0, null);
							rect.right = r;
						}
					}
				}

				// if this is a paragraph end marker, clear the rest of the line
				if (ForceClear)
				{
					OurExtTextOut(gr, x, y, exOpts, rect, null, 0, null);

					// From here y is the vertical center of the rectangle, which WriteBreakLine
					// expects as its center line.
					y = rect.top + ((rect.bottom - rect.top) / 2);  // center up in y[]

					int brkWidth = rect.right - rect.left;

					// Page, column and section break labels show only when editable or forced by
					// flag 33554432, and in page mode only with paragraph marks shown or page
					// breaks requested; the labels after this block show regardless.
					if (!e.TerArg.ReadOnly || True(e.TerFlags & 33554432))
						if (e.TerArg.PageMode == false || e.ShowParaMark ||
						    ((e.ShowPageBreak || True(e.TerFlags5 & 262144)) && ptr[0] == 12))
						{
							if (ptr[0] == 12 && False(e.TerFlags2 & 8192))
							{
								WriteBreakLine(gr, e.MsgString[147], rect.left, y, brkWidth, System.Drawing.Pens.Black);
								e.PageBreakShowing = true;
							}

							if (ptr[0] == 22)
								WriteBreakLine(gr, e.MsgString[148], rect.left, y, brkWidth - TwipsToScrX(360), System.Drawing.Pens.Black);

							if (ptr[0] == 20)
								WriteBreakLine(gr, e.MsgString[146], rect.left, y, brkWidth, System.Drawing.Pens.Black);
						}

					if (ptr[0] == 17)
						WriteBreakLine(gr, e.MsgString[149], rect.left, y, brkWidth, null);
					if (ptr[0] == 16)
						WriteBreakLine(gr, e.MsgString[150], rect.left, y, brkWidth, null);

					if (ptr[0] == 7)
						WriteBreakLine(gr, e.MsgString[230], rect.left, y, brkWidth, null);
					if (ptr[0] == 8)
						WriteBreakLine(gr, e.MsgString[231], rect.left, y, brkWidth, null);
					if (ptr[0] == 2)
						WriteBreakLine(gr, e.MsgString[232], rect.left, y, brkWidth, null);
					if (ptr[0] == 3)
						WriteBreakLine(gr, e.MsgString[233], rect.left, y, brkWidth, null);

					if (ptr[0] == 25)
						WriteBreakLine(gr, e.MsgString[156], rect.left, y, brkWidth, null);
					if (ptr[0] == 26)
						WriteBreakLine(gr, e.MsgString[157], rect.left, y, brkWidth, null);
					if (ptr[0] == 18 && !e.TerArg.PageMode)
						WriteBreakLine(gr, e.MsgString[151], rect.left, y, brkWidth - TwipsToScrX(360), System.Drawing.Pens.Black);

					if (True(e.TextBorder & PARA_BOX))
						DrawParaBorder(gr, rect, true);
				}

				// default segment print
				else if (count == 0 || !HiddenText(e.CurFmtId))
				{
					SaveChar = (char)0;
					// Work on a copy so upper-casing and paragraph-mark substitution never change
					// the caller's buffer.
					char[] PtrCopy = CopyArray(ptr, 0);     // copy into temporary char buffer

					// If we are using automatic word wrap and the user does not want to 
					// see the paragraph mark, then strip out the trailing white space by simply chopping off
					// the string at this point.
					if (e.TerArg.WordWrap && !e.ShowParaMark)
						while (count > 0 && (PtrCopy[count - 1] == e.ParaChar ||
						                     PtrCopy[count - 1] == e.CellChar ||
						                     PtrCopy[count - 1] == 15 ||
						                     PtrCopy[count - 1] == 20))
						{
							count--;
							TrailingSpaces++;                     // keep track so we can fix up widths
						}

					// no character box walls for an empty segment
					if (count == 0)
						e.CharBoxLeft = e.CharBoxRight = false;

					// caps and small caps: make all chars in segment upper case
					if (True(e.TerFont[e.CurFmtId].style & 196608))
					{
						// Caps and small caps (bits in 196608) both print as upper case here.
						for (int i = 0; i < count; i++)
							if (char.IsLower(PtrCopy[i]))
								PtrCopy[i] = char.ToUpper(PtrCopy[i]);
					}

					// get accurate text width
					int[] pWidthLocal = GetTextCharWidth(e.CurFmtId, PtrCopy, count, pWidth);

					// adjust char box walls for special cases
					if (e.CharBoxLeft)
						pWidthLocal[0] -= e.ExtraSpaceScrX;          // keep our left wall close to char
					if (e.CharBoxRight && count > 0)
						pWidthLocal[(count) - 1] -= e.ExtraSpaceScrX;  // keep our right wall close to char

					if (e.ShowParaMark && count > 0)
					{
						// temporarily replace this character with our para mark character
						if (PtrCopy[count - 1] == e.ParaChar || PtrCopy[count - 1] == e.CellChar ||
						    PtrCopy[count - 1] == 15)
						{
							// The real character is saved so it can be put back after output;
							// SaveChar stays 0 when nothing was substituted.
							SaveChar = PtrCopy[count - 1];
							if (PtrCopy[count - 1] == e.ParaChar)
								PtrCopy[count - 1] = (char)(True(e.TerFlags2 & 4194304) ? 0xBF : 0xB6);
							if (PtrCopy[count - 1] == 15)
								PtrCopy[count - 1] = (char)(True(e.TerFlags2 & 8388608) ? 0xAF : 0xAB);
							if (PtrCopy[count - 1] == e.CellChar)
								PtrCopy[count - 1] = (char)0xA4;
						}
					}

					if (e.SpaceBef > 0 || e.SpaceAft > 0)
					{
						RECT temp = rect;
						RECT uRect;      // user rect for drawing
						uRect = temp;
						uRect.top += e.SpaceBef;        // make space before
						uRect.bottom -= e.SpaceAft;     // make space below
						// Text is drawn in a rectangle trimmed by SpaceBef above and SpaceAft
						// below; the two bands are then filled separately in text color mode.
						OurExtTextOut(gr, x, output_y, exOpts | toaMode, uRect, PtrCopy, count, pWidthLocal);

						// clear the areas before and after the text
						if (False(e.TerFlags9 & 1048576) && e.BkPictId == 0)
						{
							// Background mode and the current colors are saved because SetColor
							// below changes them, and later segments rely on the cached
							// CurForeColor and CurBackColor.
							int saveBkMode = GetBkMode(gr);

							System.Drawing.Color tempForeColor = e.CurForeColor;
							System.Drawing.Color tempBackColor = e.CurBackColor;

							temp = rect;

							// Calculate an initial before and after height in screen units.
							if (e.ParaBoxSpaceTop > 0)
								temp.top = rect.top + e.SpaceBef - TwipsToScrY(e.ParaBoxSpaceTop);
							else
								temp.top = rect.top + e.ParaSpcBef;

							temp.bottom = rect.top + e.SpaceBef;

							// remember where the base text is to be printed at.
							output_y = temp.bottom;

							SetColor(gr, 'T', 0); // always COLOR
							SetBkMode(gr, 2);

							OurExtTextOut(gr, x, y + e.ScrYOffset, exOpts | toaMode, temp, null, 0, null);     // never write text here

							temp = rect;
							temp.top = rect.bottom - e.SpaceAft;
							if (e.ParaBoxSpaceBot > 0)
								temp.bottom = (rect.bottom - e.SpaceAft) + TwipsToScrY(e.ParaBoxSpaceBot);
							else
								temp.bottom = rect.bottom - e.ParaSpcAft;

							SetColor(gr, 'T', 0); // always COLOR
							SetBkMode(gr, 2);

							OurExtTextOut(gr, x, y + e.ScrYOffset, exOpts | toaMode, temp, null, 0, null);

							if (tempForeColor != e.CurForeColor)
							{
								SetTextColor(gr, tempForeColor);
								e.CurForeColor = tempForeColor;
							}
							if (tempBackColor != e.CurBackColor)
							{
								SetBkColor(gr, tempBackColor);
								e.CurBackColor = tempBackColor;
							}

							SetBkMode(gr, saveBkMode);
						}
					}
					else
					{
						// Write it out.  Note that we write the text even if it off the right side
						// of the window.
						RECT tempRect = rect;
						OurExtTextOut(gr, x, output_y, exOpts | toaMode, tempRect, PtrCopy, count, pWidthLocal);
						// With no extra spacing, the box and markers start at the top of the
						// rectangle.
						output_y = tempRect.top;
					}
					if (SaveChar != 0)
						PtrCopy[count - 1] = SaveChar;     // restore

					// if we are in 'character border' mode, draw the top and bottom lines
					// be sure to account for space before and after text
					if (True(e.TextBorder & 1))
						DrawShadowLine(gr, rect.left, (y + 1) + e.SpaceBef, rect.right, (y + 1) + e.SpaceBef, e.PagePen, null);
					if (True(e.TextBorder & 2))
						DrawShadowLine(gr, rect.left, (rect.bottom - 1) - e.SpaceAft, rect.right, (rect.bottom - 1) - e.SpaceAft, e.PagePen, null);

					// for each segment, draw our baseline, if one exists for this font
					if (count > 0)
					{
						// Style 64, or style 2048 unless TerOpFlags bit 1024 is set, draws a
						// dotted baseline 2 units under the font baseline.
						if (True(style & 64) || (True(style & 2048) && False(e.TerOpFlags & 1024)))
							if ((pen = new System.Drawing.Pen(GetTextColor(gr))) != null)
							{
								// A nonzero BaseHeight is given from rect.top plus SpaceBef
								// instead of from y; WriteSpace passes BaseHeight minus SpaceBef.
								if (BaseHeight == 0)        // normal font, not speller text with added space before
									r = y + e.TerFont[e.CurFmtId].BaseHeight + e.ScrYOffset;
								else                        // font with added space before it
									r = BaseHeight + trect.top + e.SpaceBef + e.ScrYOffset;
								pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
								DrawShadowLine(gr, trect.left, r + 2, trect.right, r + 2, pen, null);
								pen.Dispose();
							}
					}

					// add the revision styles unless changes are hidden
					if (!e.HideChanges)
					{
						// Revision styles are OR-ed into the local style only, so the font table
						// is not changed.
						if (True(e.TerFont[e.CurFmtId].InsRev))
							style |= e.reviewer[e.TerFont[e.CurFmtId].InsRev].InsStyle;
						if (True(e.TerFont[e.CurFmtId].DelRev))
							style |= e.reviewer[e.TerFont[e.CurFmtId].DelRev].DelStyle;
						if (True(e.TerFont[e.CurFmtId].FmtRev))
							style |= e.reviewer[e.TerFont[e.CurFmtId].FmtRev].FmtStyle;
					}

					// underline, strikeout and character border
					if ((True(style & 1573121) && False(style & 48)) ||
					    True(tempstyle & 1) || doWiggle)
					{
						if (count > 0)
						{
							System.Drawing.Drawing2D.DashStyle tStyle = System.Drawing.Drawing2D.DashStyle.Solid;
							int size = 0;

							// Pass 0 is underline, 1 strikeout, 2 character border; size carries
							// on from earlier passes, so pass 0 uses width 0.
							for (int n = 0; n < 3; n++)
							{
								int temp2;
								System.Drawing.Color lineColor;
								if (n == 0)                 // underline
								{
									temp2 = style & WM_KEYUP;        // set if we are to underline
									tStyle = (True(tempstyle & 1) && True(temp2 & WM_KEYUP)) ? System.Drawing.Drawing2D.DashStyle.Dot : System.Drawing.Drawing2D.DashStyle.Solid;
									lineColor = GetTextColor(gr);

									// if this font has a specific underline color, use it.
									if (e.TerFont[e.CurFmtId].UlineColor != tc.CLR_AUTO)
										lineColor = e.TerFont[e.CurFmtId].UlineColor;

									if (doWiggle)       // see if this is a spell error
									{
										System.Drawing.Color wigcolor = IsSameColor(e.TerFont[e.CurFmtId].WlineColor, tc.CLR_AUTO) ? System.Drawing.Color.Red : e.TerFont[e.CurFmtId].WlineColor;
										if (!IsSameColor(e.CurBackColor, wigcolor))
											lineColor = wigcolor;            // override other color
									}

									if (False(temp2) && False(tempstyle & 1) && !doWiggle)
										continue;
								}
								else if (n == 1)        // strikeout
								{
									temp2 = style & 524288;
									if (temp2 == 0)
										continue;
									tStyle = System.Drawing.Drawing2D.DashStyle.Solid;
									lineColor = GetTextColor(gr);
									// Pen width grows with font size; 240 twips (12 pt) gives 1,
									// anything under it gives 0.
									size = e.TerFont[e.CurFmtId].TwipsSize / 240;
								}
								else            // char border
								{
									temp2 = style & 1048576;
									if (temp2 == 0)
										continue;           // only run once anyway
									tStyle = System.Drawing.Drawing2D.DashStyle.Solid;
									if (True(e.TerFont[e.CurFmtId].FmtRev))
									{
										int rev = e.TerFont[e.CurFmtId].FmtRev;
										lineColor = e.reviewer[rev].FmtColor;
									}
									else
										lineColor = e.TerFont[e.CurFmtId].UlineColor;

									size = (e.TerFont[e.CurFmtId].TwipsSize / 240);
								}

								pen = new System.Drawing.Pen(lineColor, size);
								if (pen != null)
								{
									int dy;
									if (True(temp2 & 1) || doWiggle)
										dy = 1;     // for change bar overlap
									else
										dy = 0;

									int slen = 0;
									int rnw;

									pen.DashStyle = tStyle;

									// Line length adds up per-character widths, leaving out the
									// trimmed trailing characters; an empty segment uses the whole
									// rectangle width.
									if (TextLen == 0)
										slen = (trect.right - trect.left);
									else
										for (ti = 0; ti < TextLen - TrailingSpaces; ti++)
										{
											rnw = (pWidth != null) ? ((int)pWidth[ti]) : LwrCharWidth(e.CurFmtId, true, PtrCopy[ti]);
											slen += rnw;
										}

									// do the underline now add 'rect.top'
									if (BaseHeight == 0)        // normal font, not speller text with added space before
										r = y + e.TerFont[e.CurFmtId].BaseHeight + e.ScrYOffset;
									else                        // font with added space before it
										r = BaseHeight + trect.top + e.SpaceBef + e.ScrYOffset;
									if ((doWiggle) && n == 0)
										DrawWigglyLine(gr, trect.left, (r + 1), (trect.left + slen), (r + 1), lineColor);
									else if (True(temp2 & 256))
									{
										DrawShadowLine(gr, trect.left, r, trect.left + slen, r, pen, null);
										DrawShadowLine(gr, trect.left, (r + 2), trect.left + slen, (r + 2), pen, null);
									}
									else if (True(temp2 & 524288))
									{
										// Strikeout sits two thirds of half the baseline above it,
										// at least 1; e.g. BaseHeight 12 gives 12/2*2/3 = 4, and a
										// second line sits 2 + size/240 higher.
										int temp3 = e.TerFont[e.CurFmtId].BaseHeight / 2 * 2 / 3;
										if (temp3 < 1)
											temp3 = 1;
										r -= temp3;
										temp3 = 2 + e.TerFont[e.CurFmtId].TwipsSize / 240;
										DrawShadowLine(gr, trect.left, r, (trect.left + slen), r, pen, null);
										DrawShadowLine(gr, trect.left, r - temp3, (trect.left + slen), r - temp3, pen, null);
									}
									else if (True(temp2 & 1048576) || True(tempstyle & 1))
									{
										// Formatting revisions draw the dotted line 2 below the
										// baseline instead of 1, so it does not overlap the change
										// bar.
										if (True(e.TerFont[e.CurFmtId].FmtRev))
											dy = 2;      // move 2 down for formatting revision
										if (True(e.TerFont[e.CurFmtId].FmtRev))
											DrawDottedLine(gr, trect.left, r + dy, trect.left + slen, r + dy, lineColor);
										else
											DrawDottedLine(gr, trect.left, (r + 1), trect.left + slen, (r + 1), lineColor);
									}
									else if (True(temp2 & 1))
										DrawShadowLine(gr, trect.left, (r + 1), trect.left + slen, (r + 1), pen, null);
									pen.Dispose();
								}
							}
						}
					}

					if (True(e.TextBorder & PARA_BOX))
						DrawParaBorder(gr, trect, true);

					// Compute the text height and draw the character box
					if (True(e.TerFont[e.CurFmtId].style & 8192) && count > 0)
					{
						if ((pen = new System.Drawing.Pen(GetTextColor(gr))) != null)
						{
							int xl = trect.left;	// left
							int slen = 0;
							int yt = output_y;   // top
							// The box bottom is clamped 2 above the rectangle bottom, so tall text
							// does not spill into the next line.
							int yb = yt + e.DispTextHt - 2;
							if (TextLen == 0)
								slen = (trect.right - trect.left);
							else
								for (ti = 0; ti < count; ti++)
								{
									slen += (pWidth != null) ? ((int)pWidth[ti]) : LwrCharWidth(e.CurFmtId, true, PtrCopy[ti]);
								}
							int xr = xl + slen;

							// shorten the box for char boxes
							if (e.CharBoxLeft)
								xl++;
							if (e.CharBoxRight)
								xr--;

							// some text is too tall, so keep the bottom inside the rectangle
							if (yb > (rect.bottom - 2))
								yb = rect.bottom - 2;

							DrawShadowLine(gr, xl, yt, xr, yt, pen, null);
							// The bottom line runs one unit further so it meets the right wall.
							DrawShadowLine(gr, xl, yb, xr + 1, yb, pen, null);

							if (e.CharBoxLeft)
								DrawShadowLine(gr, xl, yt, xl, yb, pen, null);
							if (e.CharBoxRight)
								DrawShadowLine(gr, xr, yt, xr, yb, pen, null);

							pen.Dispose();
						}
					}

					// draw the marks for comment start and ends
					if (e.CommentBegin && False(e.TerFlags9 & 32))
					{
						if ((pen = new System.Drawing.Pen(e.CommentBorderColor)) != null)
						{
							int size = 3;

							int xl = trect.left;  // left
							int yt = output_y;   // top
							int yb = yt + e.DispTextHt - 2;

							// The comment start mark is a bracket with 3-unit diagonal corners;
							// the flag is cleared so only the first segment after a comment start
							// gets it.
							DrawShadowLine(gr, xl + size, yt, xl, yt + size, pen, null);
							DrawShadowLine(gr, xl, yt + size, xl, yb - size, pen, null);
							DrawShadowLine(gr, xl, yb - size, xl + size, yb, pen, null);

							pen.Dispose();
						}
						e.CommentBegin = false;
					}

					if (e.CommentEnd && False(e.TerFlags9 & 32))
					{
						if ((pen = new System.Drawing.Pen(e.CommentBorderColor)) != null)
						{
							int size = 3;

							int xl = trect.right - 1; // left
							int yt = output_y;   // top
							int yb = yt + e.DispTextHt - 2;

							DrawShadowLine(gr, xl - size, yt, xl, yt + size, pen, null);
							DrawShadowLine(gr, xl, yt + size, xl, yb - size, pen, null);
							DrawShadowLine(gr, xl, yb - size, xl - size, yb, pen, null);

							pen.Dispose();
						}
						e.CommentEnd = false;
						// CommentsFound is set only when an end mark is handled, and it is set
						// even if flag 32 of TerFlags9 hid the mark.
						e.CommentsFound = true;
					}
				}
			}
			return (true);
		}

		internal bool TextSegmentExists(int x, int y, COp.RECT rect)
		{
			// While a scroll bitmap exists, nothing is blanked and the dirty rectangle does not
			// grow.
			if (!True(e.ScrollBM))
			{
				// if transparent, we need to blank the background before print
				// this is done since it is possible that some other text may
				// have overlaps that this text will need to print over again.

				if (True(e.TerFlags2 & 32) && True(e.TerOpFlags & 32)
				    && e.transparent)
				{
					// if we are printing a background picture, then need here to blank here
					if (True(e.BkPictBM))
						DrawBkPictRect(rect, e.BufGr);
					else           // std blank new drawmode
					{
						PageColor(); // set current BCLR to page color for this forced clear
						System.Drawing.Color oldClrBack = SetBkColor(e.BufGr, PageColor());
						ExtTextOut(e.BufGr, 0, 0, 2, rect, null, 0, null);
						SetBkColor(e.BufGr, oldClrBack);
					}
				}
				else if (True(e.BkPictBM))
					DrawBkPictRect(rect, e.BufGr);

				// extend the dirty rectangle
				if (e.DirtyRect.left == -1)
					e.DirtyRect = rect;
				else
				{
					if (rect.left < e.DirtyRect.left)
						e.DirtyRect.left = rect.left;
					if (rect.top < e.DirtyRect.top)
						e.DirtyRect.top = rect.top;
					if (rect.right > e.DirtyRect.right)
						e.DirtyRect.right = rect.right;
					if (rect.bottom > e.DirtyRect.bottom)
						e.DirtyRect.bottom = rect.bottom;
				}
			}

			return (false);
		}

		internal bool VerThumbPos(int wParam)
		{
			if (e.InPrintPreview)
				PreviewPageVert(COp.HIWORD(wParam));

			else
				// see if this is a new position
				if (e.VerScrollPos != COp.HIWORD(wParam))
				{
					if (e.TerArg.PageMode)
						PgmPageVert(COp.HIWORD(wParam));
					else
					{
						// The thumb range is 1000 minus the thumb size; e.g. thumb 100 at position
						// 450 with 2000 scroll lines gives line 1 + 2000*450/900 = 1001.
						int vSliderPos = 1000 - e.VerThumbSize;
						TerPosLine2(1 + MulDiv(LastScrollBeginLine(), COp.HIWORD(wParam), vSliderPos), false);
						e.BeginLine = e.CurLine;
						e.CurRow = 0;
						PaintTer();
					}
				}
			return true;
		}

		internal int WrapComment(System.Drawing.Graphics gr, int id, int width)
		{
			int wlen, numrows = 0, inc = 0;
			int wordWidth = 0;
			int Height = 0;

			int fontid = e.story[id].FontId;

			if (e.InPrinting)				// get height for this font
				Height = e.PrtFont[fontid].height;
			else
				Height = e.TerFont[fontid].height;

			// Row height starts at one row, so an empty comment still reports one line.
			numrows = Height;
			int len = e.story[id].NumPixLen;

			// now increment active comment text
			int offset = 0;     //to indicate where we are in the text string

			char[] charArray = e.story[id].text.ToCharArray();

			while ((wlen = GetCommentWordLen(gr, e.story[id].text, offset, fontid, width, out inc, out wordWidth)) > 0)
			{
				e.story[id].text.Substring(offset, wlen);

				// A word wraps only when the line already holds text, so a word wider than the
				// width still fits on its own row.
				if (len + inc > width && len > 0)       // word wrap next
				{
					numrows += Height;
					len = 0;
				}

				len += wordWidth;      // add the width
				offset += wlen;  // move to next char (if not at end)

				// Line-break and paragraph characters end a row even when the width is not full.
				if (wlen>0)
					if (charArray[offset - 1] == '\r' || charArray[offset - 1] == '\n' || charArray[offset - 1] == e.ParaChar)
					{
						numrows += Height;
						len = 0;
					}
			}
			return (numrows);
		}

		/// <summary>
		/// print a line with a string in the (center) of a dotted line
		/// </summary>
		/// <param name="gr">graphics device</param>
		/// <param name="BreakString">the break string to print within a horizontal line</param>
		/// <param name="x">starting x position</param>
		/// <param name="y">vertical center position</param>
		/// <param name="width">length of line</param>
		/// <param name="pen">pen label, if not NULL a fancier line is drawn</param>
		/// <returns></returns>
		internal bool WriteBreakLine(System.Drawing.Graphics gr, string BreakString, int x, int y, int width, System.Drawing.Pen pen)
		{
			SIZE text_if;
			bool oldRtl = e.ScrRtl;

			// At 50% zoom or less the first document font is used for the label instead of the
			// ruler font.
			if (e.ZoomPercent <= 50)
				e.TerCurFont = e.TerFont[0].font;
			else
				e.TerCurFont = e.RulerFont;
			
			OurSetFont(gr, e.hRulerFont);

			GetTextExtentPoint(gr, e.RulerFont, BreakString, BreakString.Length, out text_if); // text width

			// not enough room - don't draw anything with message in center
			if (text_if.cx >= width * 3 / 4)
				text_if.cx = 0;

			// compute horizontal start position
			if (e.ScrRtl)
				x = RtlX(x, width, e.CurFrame, default(tc.StrLineSeg));

			int leftCenter = (width - text_if.cx) / 2;  // .left width
			if (leftCenter < 0)
				leftCenter = 0;

			// lastly, write the text in the center of the line
			// save and restore the current text color
			System.Drawing.Color oldCLR = SetTextColor(gr, System.Drawing.Color.Black);
			if (text_if.cx > 0)
				TextOut(gr, x + (leftCenter), y - text_if.cy / 2, BreakString, BreakString.Length);

			SetTextColor(gr, oldCLR);

			// now draw the line on both sides of the text
			e.ScrRtl = false;

			if (True(pen))          // use a fancier line
			{
				DrawShadowLine(gr, x, y, x + leftCenter, y, pen, null);
				DrawShadowLine(gr, x + leftCenter + text_if.cx, y, x + width, y, pen, null);
			}
			else
			{
				DrawDottedLine(gr, x, y, x + leftCenter, y, System.Drawing.Color.Black);
				DrawDottedLine(gr, x + leftCenter + text_if.cx, y, x + width, y, System.Drawing.Color.Black);
			}

			e.ScrRtl = oldRtl;       // restore

			return true;
		}

		/// <summary>
		/// write blank filler space of color
		/// </summary>
		/// <param name="gr"></param>
		/// <param name="line"></param>
		/// <param name="y"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		internal bool WriteFrameSpace(System.Drawing.Graphics gr, int line, int y, int height)
		{
			// must print frame space here, it should be up to frame border
			// may have frame left & width
			RECT rect = new RECT();
			bool invisible = True(e.text[line].flags2 & 32);

			dm("WriteFrameSpace");

			int xpos = e.text[line].tabw.FrameX + e.text[line].x;

			// screen/logical conversion
			int nFrameScreenWidth = UnitToScrX(xpos) - e.NextX;

			if (nFrameScreenWidth < 0)
				nFrameScreenWidth = 0;

			int nFrameWidth = UnitToScrX(e.text[line].tabw.FrameWidth);

			// store total framewidth
			e.text[line].tabw.FrameScrWidth = nFrameScreenWidth + nFrameWidth;

			// write the space that is left of frame
			// make sure that .left is to the left of .right or
			// writes don't take place.
			if (nFrameScreenWidth > 0)
			{
				rect.left = e.NextX;
				e.NextX = rect.right = rect.left + nFrameScreenWidth;

				rect.top = y;
				rect.bottom = y + height;

				SetColor(e.TerGr, 'T', 0);

				if (!invisible)
				  TerTextOut(gr, e.NextX, y, rect, null, 0, null, 0);
			}

			// write the actual frame space here, alone
			if (nFrameWidth > 0)
			{
				rect.left = e.NextX;     // not accounting for any other left frame width
				e.NextX = rect.right = rect.left + nFrameWidth;

				rect.top = y;
				rect.bottom = y + height;

				SetColor(e.TerGr, 'T', 0);

				// ParaFrameSpace is set only during the fill call so TerTextOut treats it as frame
				// area.
				e.ParaFrameSpace = true;
				if (!invisible)
				  TerTextOut(gr, e.NextX, y, rect, null, 0, null, 0);

				e.ParaFrameSpace = false;
			}

			return true;
		}
		
		internal bool WriteSpace(System.Drawing.Graphics gr, int line, int y, int RectY, int height, int BaseHeight, int width)
		{
			RECT rect = new RECT();
			char[] wsptr = new char [2];

			// Setup the rectangle at this center position.
			rect.left = e.NextX;
			e.NextX = rect.right = rect.left + width;

			rect.top = RectY;
			rect.bottom = RectY + height;

			// Only the first of the two characters is written; the dot is drawn after the space
			// cell is painted.
			wsptr[0] = ' ';
			// we'll center the dot in the rectangle so adjust here.
			// Note that the TextOut routine writes the text *below* these positions.
			TerTextOut(gr, e.NextX, y, rect, wsptr, 1, null, BaseHeight - e.SpaceBef); // write dot space here

			//if the font is too small, just use the framed rectangle
			int tsize = e.TerFont[e.CurFmtId].BaseHeight / 4;
			if (tsize >= width)
				tsize = width - 1;
			if (tsize < 1)
				tsize = 1;

			rect.left = rect.left + width / 2 - tsize / 2;
			rect.right = rect.left + tsize;
			rect.top = rect.top + BaseHeight - (e.TerFont[e.CurFmtId].BaseHeight / 2);
			rect.bottom = rect.top + tsize;

			// account for Hebrew or Arabic alignment
			if (e.ScrRtl  && e.pScrSeg != null)
			{
				rect.left = rect.left - 1;
				rect.right = rect.right - 1;
				RtlRect(ref rect, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
			}

			if (tsize <= 4)		// use point fill
				OurFillRectangle(gr, e.CurForeColor, rect);
			else				// draw a circle
				OurEllipse(gr, true, e.CurForeColor, null, rect);

			return true;
		}

		internal bool WriteSpaceRect(System.Drawing.Graphics gr, RECT rect)
		{
			// special case for page mode positioned objects on page view

			if (!e.TerArg.PageMode || !e.ContainsParaFrames ||
			    e.frame[e.CurFrame].ParaFrameId > 0 || True(e.frame[e.CurFrame].flags & FRAME_BORDER) ||
			    e.BkPictId > 0)           // no paraframes in any
			{
				TerTextOut(gr, rect.left, rect.top, rect, null, 0, null, 0);
				return true;
			}

			int frameX, frameW, shadeWidth;
			GetFrameSpace(-1, rect, out frameX, out frameW, out shadeWidth);

			// if no special frame space, just write and return.
			if (frameX == 0 && frameW == 0)
			{
				TerTextOut(gr, rect.left, rect.top, rect, null, 0, null, 0);
				return true;
			}
			// calculate and write frame space at frame left
			frameX = rect.left + UnitToScrX(frameX);       // left edge of frame
			frameW = UnitToScrX(frameW);        // framewidth in screen logical

			COp.RECT frect;
			frect.top = rect.top;           // top and bottom of current line to write
			frect.bottom = rect.bottom;

			// need to write space area from start
			if (frameX > rect.left)      // area before frame
			{
				frect.left = rect.left;
				frect.right = frameX;
				// Each piece is clipped to rect.right so a frame past the line end is never filled
				// outside it.
				if (frect.right > rect.right)
					frect.right = rect.right;

				TerTextOut(gr, frect.left, frect.top, frect, null, 0, null, 0);
			}

			// now write frame space			
			if (frameW > 0 && frameX < rect.right)
			{
				frect.left = frameX;     // not accounting for any other left frame width
				frect.right = frameX + frameW;
				if (frect.right > rect.right)
					frect.right = rect.right;

				e.ParaFrameSpace = true;
				// With a background picture the frame part is left unfilled so the picture shows
				// through.
				if (e.BkPictId == 0)
					TerTextOut(gr, frect.left, frect.top, frect, null, 0, null, 0);

				e.ParaFrameSpace = false;
			}
			// write the space that is right of frame
			if (frameX + frameW < rect.right)
			{
				frect.left = frameX + frameW;
				frect.right = rect.right;

				TerTextOut(gr, frect.left, frect.top, frect, null, 0, null, 0);
			}

			return true;
		}
	}
}

/*
 * Draws the border lines, rules, separators and small message boxes that frame document content,
 * both on screen and on the printer. Nearly every method first checks InPrinting to pick
 * twips-to-printer-unit or twips-to-screen conversions, and then sends its lines through
 * DrawShadowLine. Pens built inside a method are disposed before it returns; stock Pens objects
 * are not. Some methods set a bit in TerOpFlags or TerOpFlags2 only for the duration of a drawing
 * call and clear it afterwards. Across calls, the scroll page box keeps PageBoxRect and BoxPage,
 * and the hover message sets MouseStopMsgOn.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic.CompilerServices;
namespace SELVELOR
{
	internal partial class CDraw : COp
	{
		/// <summary>
		/// Moves x left by 45 twips and draws a black vertical line of the given height. The shift
		/// is skipped on screen when borders are hidden. Always returns true.
		/// </summary>
		internal bool DrawLeftLine(Graphics gr, int x, int y, int height)
		{
			int num = 45;
			dm("DrawLeftLine");
			if (!this.e.InPrinting && !this.e.BorderShowing)
			{
				num = 0;
			}
			// On screen the offset becomes pixels and on the printer it becomes printer units. For
			// example, num 45 with borders shown moves x left by TwipsToScrX(45).
			x -= ((!this.e.InPrinting) ? this.TwipsToScrX(num) : this.TwipsToUnitX(num));
			this.DrawShadowLine(gr, x, y, x, y + height, Pens.Black, null);
			return true;
		}

		/// <summary>
		/// Marks every fourth pixel from the first point up to and including the end coordinate.
		/// For example, x1=0 and x2=10 sets pixels 0, 4 and 8. If the end is below the start,
		/// nothing is drawn.
		/// </summary>
		internal bool DrawLightDottedLine(Graphics gr, int x1, int y1, int x2, int y2)
		{
			if (y1 == y2)
			{
				for (int i = x1; i <= x2; i += 4)
				{
					this.SetPixel(gr, i, y1, Color.Black);
				}
			}
			else
			{
				// Any line that is not horizontal is drawn down column x1, and x2 is ignored.
				for (int j = y1; j <= y2; j += 4)
				{
					this.SetPixel(gr, x1, j, Color.Black);
				}
			}
			return true;
		}

		/// <summary>
		/// Draws a vertical separator in the middle of the gap after this frame's column. It only
		/// draws when both the frame flag and the section flag are set, and returns true either
		/// way.
		/// </summary>
		internal bool DrawLineBetCol(Graphics gr, int FrameNo, int BeginX, int BeginY)
		{
			bool result;
			if (!this.False(this.e.frame[FrameNo].flags & 4194304))
			{
				int num = this.e.frame[FrameNo].sect;
				if (this.False(this.e.TerSect[num].flags & 2048))
				{
					result = true;
					return result;
				}
				int num2;
				if (this.e.InPrinting)
				{
					// The column gap is multiplied by 1440 when printing and by ScrResX on screen.
					// For example, ColumnSpace 0.5 while printing gives 720, so the line sits 360
					// units right of the frame's right edge.
					num2 = (int)(1440f * this.e.TerSect[num].ColumnSpace);
				}
				else
				{
					num2 = (int)((float)this.e.ScrResX * this.e.TerSect[num].ColumnSpace);
				}
				int num3 = BeginX + this.e.frame[FrameNo].x + this.e.frame[FrameNo].width + num2 / 2;
				int num4 = BeginY + this.e.frame[FrameNo].y;
				Pen p = Pens.Black;
				this.DrawShadowLine(gr, num3, num4, num3, num4 + this.e.frame[FrameNo].height, p, null);
			}
			result = true;
			return result;
		}

		/// <summary>
		/// Draws a line object together with any arrowheads. With FrameNo &gt;= 0 the para-frame
		/// and endpoints come from the frame. Empty frames, and frames whose flag tests fail, are
		/// skipped and still return true. With a negative FrameNo, the endpoints start as the
		/// corners of the given x/y/width/height rectangle.
		/// </summary>
		internal bool DrawLineObject(Graphics gr, int FrameNo, int ParaFID, int x, int y, int width, int height)
		{
			DashStyle dashStyle = DashStyle.Solid;
			int num8;
			int num9;
			int num10;
			int num11;
			int num13;
			if (FrameNo >= 0)
			{
				ParaFID = this.e.frame[FrameNo].ParaFrameId;
				if (this.e.frame[FrameNo].empty || this.False(this.e.ParaFrame[ParaFID].flags & 256))
				{
					bool result = true;
					return result;
				}
				if (this.True(this.e.ParaFrame[ParaFID].flags & 262144))
				{
					bool result = true;
					return result;
				}
				int num = this.e.ParaFrame[ParaFID].pict;
				// For a picture of type 11, stores the frame position relative to
				// TerWinOrgX/TerWinOrgY and the frame number, so the picture's display position
				// follows this frame.
				if (num > 0 && num < this.e.TotalFonts && this.e.TerFont[num].PictType == 11)
				{
					this.e.TerFont[num].PictX = this.e.frame[FrameNo].x - this.e.TerWinOrgX;
					this.e.TerFont[num].PictY = this.e.frame[FrameNo].y - this.e.TerWinOrgY;
					this.e.TerFont[num].DispFrame = FrameNo;
				}
				// The endpoints are zeroed because GetLinePoints receives them by ref and fills
				// them from the frame.
				num11 = (num10 = (num9 = (num8 = 0)));
				this.GetLinePoints(FrameNo, ref num8, ref num9, ref num10, ref num11);
				num13 = num;
			}
			else
			{
				num13 = this.e.ParaFrame[ParaFID].pict;
				num8 = x;
				num9 = y;
				num10 = x + width;
				num11 = y + height;
				// The para-frame id is passed negated in place of a frame number, and the
				// endpoints are preset to the rectangle's corners.
				this.GetLinePoints(-ParaFID, ref num8, ref num9, ref num10, ref num11);
			}
			int num12;
			if (this.e.InPrinting)
			{
				num12 = this.TwipsToUnitX(this.e.ParaFrame[ParaFID].LineWdth);
			}
			else
			{
				num12 = this.TwipsToScrX(this.e.ParaFrame[ParaFID].LineWdth);
			}
			// The dotted style forces a one-unit pen whatever LineWdth holds.
			if (this.True(this.e.ParaFrame[ParaFID].flags & 2048))
			{
				dashStyle = DashStyle.Dot;
				num12 = 1;
			}
			Pen pen = new Pen(this.e.ParaFrame[ParaFID].LineColor, (float)num12);
			if (pen != null)
			{
				pen.DashStyle = dashStyle;
				if (this.True(this.e.ParaFrame[ParaFID].flags2 & 256))
				{
					pen.StartCap = LineCap.Flat;
					pen.EndCap = LineCap.Flat;
				}
				this.DrawShadowLine(gr, num8, num9, num10, num11, pen, null);
				// flags2 bit 2 adds an arrowhead via GetArrowHeadPoints(..., true, ...) and bit 1
				// via the false variant. Both are filled with the line color. The three-point
				// array is refilled before each polygon.
				if (this.True(this.e.ParaFrame[ParaFID].flags2 & 3))
				{
					Point[] array = new Point[3];
					Color color = tc.CLR_BLACK;
					Brush brush = null;
					color = this.e.ParaFrame[ParaFID].LineColor;
					brush = new SolidBrush(color);
					if (this.True(this.e.ParaFrame[ParaFID].flags2 & 2))
					{
						this.GetArrowHeadPoints(num8, num9, num10, num11, true, this.e.ParaFrame[ParaFID].LineWdth, array);
						this.OurFillPolygon(gr, brush, color, array);
					}
					if (this.True(this.e.ParaFrame[ParaFID].flags2 & 1))
					{
						this.GetArrowHeadPoints(num8, num9, num10, num11, false, this.e.ParaFrame[ParaFID].LineWdth, array);
						this.OurFillPolygon(gr, brush, color, array);
					}
					brush.Dispose();
				}
				pen.Dispose();
			}
			bool result2 = true;
			return result2;
		}

		/// <summary>
		/// When paragraph marks are shown and the line meets all four conditions, draws two small
		/// black rectangles, each 4 wide and 5 tall, at half BaseHeight. One sits 10 units left of
		/// x and one 10 units past the frame width. For example, x=100 and width 500 give left
		/// spans 90..94 and 610..614.
		/// </summary>
		internal bool DrawLineSymbols(Graphics gr, int FrameNo, int line, int x, int y, int BaseHeight)
		{
			int num = this.e.text[line].pfmt;
			if (this.e.ShowParaMark)
			{
				if (this.True(this.e.text[line].flags & 4) && this.True(this.e.PfmtId[num].flags & 32768) && this.e.text[line].cid == 0 && this.e.text[line].fid == 0)
				{
					COp.RECT rect;
					rect.left = x - 10;
					rect.top = y + BaseHeight / 2;
					rect.right = rect.left + 4;
					rect.bottom = rect.top + 5;
					this.OurFillRectangle(gr, tc.CLR_BLACK, rect);
					rect.left = x + this.e.frame[FrameNo].width + 10;
					if (this.e.BorderShowing)
					{
						int num2 = this.e.frame[FrameNo].sect;
						// With borders shown, the right marker is pulled left by the section's
						// left plus right margin, scaled by ScrResX.
						rect.left -= (int)((this.e.TerSect[num2].LeftMargin + this.e.TerSect[num2].RightMargin) * (float)this.e.ScrResX);
					}
					rect.right = rect.left + 4;
					this.OurFillRectangle(gr, tc.CLR_BLACK, rect);
				}
			}
			bool result = true;
			return result;
		}

		/// <summary>
		/// Draws a pale box near the stopped mouse position holding up to ten '\n'-separated lines
		/// of text. It draws nothing in print preview. Outside print preview it sets MouseStopMsgOn
		/// even when the box did not fit.
		/// </summary>
		internal bool DrawMouseStopMsg(Graphics gr, string text)
		{
			Pen pe = Pens.White;
			Pen p = Pens.Black;
			bool flag = false;
			bool flag2 = false;
			int num = 5;
			int num2 = 0;
			string[] array = new string[10];
			if (!this.e.InPrintPreview)
			{
				int length = text.Length;
				int num3 = 0;
				// Running i up to length lets the last segment end without a trailing newline.
				// Text ending in '\n' therefore produces an empty final line. Splitting stops
				// after ten lines.
				for (int i = 0; i <= length; i++)
				{
					if (i == length || text[i] == '\n')
					{
						array[num2++] = text.Substring(num3, i - num3);
						num3 = i + 1;
						if (num2 >= 10)
						{
							break;
						}
					}
				}
				// The box height is one ruler-font line per text line plus half a line. For
				// example, 3 lines at height 16 give 56. If the height is not below TerWinHeight,
				// no box is drawn.
				int num4 = this.e.RulerFontHeight * num2 + this.e.RulerFontHeight / 2;
				if (num4 < this.e.TerWinHeight)
				{
					int num5 = 0;
					for (int i = 0; i < num2; i++)
					{
						COp.SIZE size;
						GetTextExtentPoint(gr, this.e.RulerFontBold, array[i], array[i].Length, out size);
						if (size.cx > num5)
						{
							num5 = size.cx;
						}
					}
					// The width is the widest line measured in the bold ruler font plus 5 units of
					// padding on each side. It must also be narrower than the window.
					num5 += num * 2;
					if (num5 < this.e.TerWinWidth)
					{
						COp.RECT boxR;
						// Converts MouseStopY from window-rect coordinates to drawing coordinates,
						// then places the box bottom 10 units above the pointer.
						boxR.top = this.e.TerWinOrgY + (this.e.MouseStopY - this.e.TerWinRect.top - num4 - 10);
						if (boxR.top <= this.e.TerWinOrgY)
						{
							boxR.top = this.e.TerWinOrgY + 1;
							flag2 = true;
						}
						boxR.bottom = boxR.top + num4;
						if (boxR.bottom >= this.e.TerWinOrgY + this.e.TerWinHeight)
						{
							boxR.bottom = this.e.TerWinOrgY + this.e.TerWinHeight - 1;
							boxR.top = boxR.bottom - num4;
							flag2 = true;
						}
						boxR.left = this.e.TerWinOrgX + (this.e.MouseStopX - this.e.TerWinRect.left - num5 / 2);
						// If the box had to be clamped vertically, it is moved sideways by half
						// its width plus 10, toward the wider half of the window. This keeps it
						// beside the pointer instead of over it.
						if (flag2)
						{
							if (this.e.MouseStopX - this.e.TerWinRect.left < this.e.TerWinWidth / 2)
							{
								boxR.left += num5 / 2 + 2 * num;
							}
							else
							{
								boxR.left -= num5 / 2 + 2 * num;
							}
						}
						if (boxR.left < this.e.TerWinOrgX)
						{
							boxR.left = this.e.TerWinOrgX;
						}
						boxR.right = boxR.left + num5;
						if (boxR.right >= this.e.TerWinOrgX + this.e.TerWinWidth)
						{
							boxR.right = this.e.TerWinOrgX + this.e.TerWinWidth - 1;
							boxR.left = boxR.right - num5;
						}
						// On a white page the highlight pen is a grey pen created here, and flag
						// records that it must be disposed.
						if (this.PageColor() == Color.White)
						{
							pe = new Pen(this.ToColor(175, 175, 175));
							flag = true;
						}
						Brush brush = new SolidBrush(this.ToColor(255, 255, 225));
						gr.FillRectangle(brush, this.ToRectangle(boxR));
						brush.Dispose();
						this.DrawShadowBox(gr, boxR.left, boxR.top, boxR.right, boxR.bottom, pe, p);
						int num6 = boxR.top + this.e.RulerFontHeight / 4;
						for (int i = 0; i < num2; i++)
						{
							Font font;
							// Odd-index lines use the regular ruler font and even-index lines the
							// bold one.
							if (this.True(i % 2))
							{
								font = this.e.RulerFont;
							}
							else
							{
								font = this.e.RulerFontBold;
							}
							gr.DrawString(array[i], font, Brushes.Black, new PointF((float)(boxR.left + num), (float)num6));
							num6 += this.e.RulerFontHeight;
						}
					}
				}
				if (flag)
				{
					pe.Dispose();
				}
				this.e.MouseStopMsgOn = true;
			}
			bool result = true;
			return result;
		}

		/// <summary>
		/// Wraps the footnote characters in wrap/WrapCharWidth/WrapCfmt into lines no wider than
		/// WrapWidth and returns their total height. The height is in screen pixels when screen is
		/// true, otherwise in units. It also draws each line when DrawIt is true. TerOpFlags2 bit 8
		/// stays set for the whole call.
		/// </summary>
		internal int DrawOneFootnote(Graphics gr, int x, int y, int line, int BufLen, int WrapWidth, bool screen, bool DrawIt)
		{
			int num = 0;
			int num2 = 0;
			int num3 = 0;
			int num4 = 0;
			int num5 = 0;
			bool flag = false;
			// Holds the character widths of the current line. The 1000-character limit in the
			// break test keeps indexing inside these 1001 slots.
			ushort[] array = new ushort[1001];
			this.e.TerOpFlags2 |= 8;
			while (num2 < BufLen)
			{
				int num6 = num2;
				int num7 = -1;
				int num8 = 0;
				// Lines after the first start at num5, which is the raw width of the first line up
				// to and including its first space. This produces a hanging indent.
				if (num4 > 0)
				{
					num8 = num5;
				}
				while (true)
				{
					int num9 = (int)this.e.WrapCharWidth[num6];
					num3 = (screen ? this.ScrToUnitX(num9) : num9);
					array[num6 - num2] = (ushort)num9;
					if (num4 == 0 && !flag)
					{
						num5 += num9;
					}
					if (this.e.wrap[num6] == ' ')
					{
						flag = true;
					}
					if (this.e.wrap[num6] == this.e.ParaChar || this.e.wrap[num6] == '\u000f' || num8 + num3 >= WrapWidth || num6 - num2 >= 1000 || num6 + 1 >= BufLen)
					{
						break;
					}
					if (this.e.wrap[num6] == ' ')
					{
						num7 = num6;
					}
					num8 += num3;
					num6++;
				}
				num4++;
				// If the line overflowed and contains a space, it is cut back to end at the last
				// space. A width of exactly WrapWidth is not cut back.
				if (num7 >= 0 && num8 + num3 > WrapWidth)
				{
					num6 = num7;
				}
				int num11 = num6 - num2 + 1;
				int num12;
				int num13;
				int textHeight = GetTextHeight(CopyArray(this.e.wrap, num2, num11), CopyArray(this.e.WrapCfmt, num2, num11), num11, false, out num12, out num13);
				if (screen)
				{
					num += this.UnitToScrY(textHeight);
				}
				else
				{
					num += textHeight;
				}
				if (DrawIt)
				{
					this.e.TerOpFlags |= 1024;
					this.e.TempCfmt = this.CopyArray(this.e.WrapCfmt, num2);
					this.e.NextX = x;
					// For a right-to-left line, screen segments are built for this one line and
					// cleared again after drawing.
					if (this.True(this.e.text[line].flags2 & 32))
					{
						this.e.ScrRtl = true;
						int totalSeg;
						this.e.pScrSeg = this.GetLineSeg2(-1, array, out totalSeg, num11, this.e.frame[this.e.CurFrame].SpaceLeft, this.CopyArray(this.e.wrap, num2, num11), this.CopyArray(this.e.WrapCfmt, num2, num11), -1);
						this.e.TotalScrSeg = totalSeg;
						this.e.CurScrSeg = 0;
					}
					if (screen)
					{
						// The screen path lends the line widths through pLineCharWidth for
						// DisplayText and then sets it back to null.
						this.e.pLineCharWidth = new ushort[num11 + 1];
						if (this.True(this.e.pLineCharWidth))
						{
							for (int i = 0; i < num11; i++)
							{
								this.e.pLineCharWidth[i] = array[i];
							}
						}
						// GetTextHeight is called again with true to obtain the out values
						// DisplayText needs.
						this.GetTextHeight(this.CopyArray(this.e.wrap, num2, num11), this.CopyArray(this.e.WrapCfmt, num2, num11), num11, true, out num12, out num13);
						if (num4 > 1)
						{
							this.e.NextX += this.UnitToScrX(num5);
						}
						this.DisplayText(gr, 0, y, this.UnitToScrY(textHeight), num12, this.CopyArray(this.e.wrap, num2, num11), num11, line, false, 'T');
						y += this.UnitToScrY(textHeight);
						this.e.pLineCharWidth = null;
					}
					else
					{
						int lastChar = 0;
						if (num4 > 1)
						{
							this.e.NextX += num5;
						}
						this.PrintOneLine(line, gr, this.e.NextX, y, this.CopyArray(this.e.wrap, num2, num11), this.CopyArray(this.e.WrapCfmt, num2, num11), num11, textHeight, num12, null, this.e.text[line].pfmt, 0, 0, num13, this.e.CurFrame, this.e.PrtLeftMarg, this.e.PageX, array, false, 0, 0, y, ref lastChar);
						y += textHeight;
					}
					if (this.True(this.e.text[line].flags2 & 32))
					{
						this.e.ScrRtl = false;
						this.e.pScrSeg = null;
						this.e.TotalScrSeg = (this.e.CurScrSeg = 0);
					}
					this.ResetTerOpFlag(1024);
				}
				// Moves past the last char of this line, which also consumes any paragraph char
				// that ended it.
				num2 = num6 + 1;
			}
			this.ResetTerOpFlag2(8);
			return num;
		}

		/// <summary>
		/// Draws the page border sides selected by the frame flags: 128 bottom, 256 top, 32 right
		/// and 64 left. A color other than black gets a new 3-wide pen, which is disposed at the
		/// end.
		/// </summary>
		internal bool DrawPageBorder(Graphics gr, int FrameNo)
		{
			Pen pen = Pens.Black;
			Pen pen2 = null;
			int num = this.e.frame[FrameNo].flags & FRAME_BORDER;
			// The second pen is built only when this bit is set. It is passed only for the top and
			// left sides.
			if (this.True(num & MAX_FONTS))
			{
				pen2 = new Pen(this.e.PageBorderLineColor, 3f);
			}
			if (!this.IsSameColor(this.e.PageBorderLineColor, tc.CLR_BLACK))
			{
				pen = new Pen(this.e.PageBorderLineColor, 3f);
			}
			int x = this.e.frame[FrameNo].x;
			int num2 = this.e.frame[FrameNo].y;
			int num3 = this.e.frame[FrameNo].width;
			int num4 = this.e.frame[FrameNo].height;
			int num5 = this.UnitToScrX(this.e.frame[FrameNo].LeftBorderWdth);
			if (this.True(num & 128))
			{
				// Horizontal sides are inset at both ends by the left border width in screen
				// units. Bottom and right sit one unit inside the frame.
				this.DrawShadowLine(gr, x + num5, num2 + num4 - 1, x + num3 - num5, num2 + num4 - 1, pen, null);
			}
			if (this.True(num & 256))
			{
				this.DrawShadowLine(gr, x + num5, num2, x + num3 - num5, num2, pen, pen2);
			}
			if (this.True(num & 32))
			{
				this.DrawShadowLine(gr, x + num3 - 1, num2, x + num3 - 1, num2 + num4, pen, null);
			}
			if (this.True(num & 64))
			{
				this.DrawShadowLine(gr, x, num2, x, num2 + num4, pen, pen2);
			}
			if (this.True(pen2))
			{
				pen2.Dispose();
			}
			if (!this.IsSameColor(this.e.PageBorderLineColor, tc.CLR_BLACK))
			{
				pen.Dispose();
			}
			bool result = true;
			return result;
		}

		/// <summary>
		/// Draws one to three concentric section border boxes around the frame. BorderType 8 draws
		/// nothing.
		/// </summary>
		internal bool DrawPageBorderBox(Graphics gr, int FrameNo)
		{
			int num = 20;
			bool[] array = new bool[5];
			int[] array2 = new int[5];
			int x = this.e.frame[FrameNo].x;
			int num2 = this.e.frame[FrameNo].y;
			int num3 = this.e.frame[FrameNo].width;
			int num4 = this.e.frame[FrameNo].height;
			int num5 = this.e.frame[FrameNo].sect;
			if (this.e.TerSect[num5].BorderType != 8)
			{
				int borderSides = this.e.TerSect[num5].border;
				int lineCount = 1;
				array[0] = (array[1] = (array[2] = false));
				bool flag3 = false;
				// Maps BorderType to a line count and to array flags that mark half-width lines.
				// Type 1 gives 2 lines and type 2 gives 3. Type 3 gives 1 line with a shadow pen.
				// Type 4 gives 2 lines with the second halved, and type 6 the same with the first
				// halved. Type 5 gives 3 lines with the middle halved, and type 7 gives 3 lines
				// with the first and last halved. Any other type gives 1 line.
				if (this.e.TerSect[num5].BorderType == 1)
				{
					lineCount = 2;
				}
				else
				{
					if (this.e.TerSect[num5].BorderType == 2)
					{
						lineCount = 3;
					}
					else
					{
						if (this.e.TerSect[num5].BorderType == 3)
						{
							flag3 = true;
						}
						else
						{
							if (this.e.TerSect[num5].BorderType == 4)
							{
								lineCount = 2;
								array[1] = true;
							}
							else
							{
								if (this.e.TerSect[num5].BorderType == 6)
								{
									lineCount = 2;
									array[0] = true;
								}
								else
								{
									if (this.e.TerSect[num5].BorderType == 5)
									{
										lineCount = 3;
										array[1] = true;
									}
									else
									{
										if (this.e.TerSect[num5].BorderType == 7)
										{
											lineCount = 3;
											array[0] = (array[2] = true);
										}
									}
								}
							}
						}
					}
				}
				float num6 = this.e.TerSect[num5].BorderWidth[0] / 2f;
				int num7 = 0;
				while (num7 < lineCount)
				{
					// Flagged lines get half of BorderWidth[0] and the others get the full width.
					// For example, 30 gives 15 or 30.
					array2[num7] = (int)(num6 * (array[num7] ? 1f : 2f));
					num7++;
				}
				bool flag4 = this.e.TerSect[num5].BorderOpts == 32;
				// On a non-white page on screen with BorderOpts 32, four white strips are painted
				// around the frame. They cover the top (index 0), bottom (1), left (2) and right
				// (3) BorderSpace.
				if (this.e.PageBkColor != tc.CLR_WHITE && !this.e.InPrinting)
				{
					COp.RECT rect;
					if (flag4)
					{
						int num8 = this.e.TerSect[num5].BorderSpace[0];
						num8 = ((!this.e.InPrinting) ? this.TwipsToScrY(num8) : this.TwipsToUnitY(num8));
						if (this.e.InPrintPreview && this.False(this.e.TerOpFlags2 & 16384))
						{
							num8 -= this.ScrToUnitY(2);
						}
						int num9 = this.e.TerSect[num5].BorderSpace[1];
						num9 = ((!this.e.InPrinting) ? this.TwipsToScrY(num9) : this.TwipsToUnitY(num9));
						int num10 = this.e.TerSect[num5].BorderSpace[2];
						num10 = ((!this.e.InPrinting) ? this.TwipsToScrX(num10) : this.TwipsToUnitX(num10));
						if (this.e.InPrintPreview && this.False(this.e.TerOpFlags2 & 16384))
						{
							num10 -= this.ScrToUnitY(2);
						}
						int num11 = this.e.TerSect[num5].BorderSpace[3];
						num11 = ((!this.e.InPrinting) ? this.TwipsToScrX(num11) : this.TwipsToUnitX(num11));
						this.SetRect(out rect, x - num10, num2 - num8, x + num3 + num11, num2);
						this.OurFillRectangle(gr, tc.CLR_WHITE, rect);
						this.SetRect(out rect, x - num10, num2 + num4, x + num3 + num11, num2 + num4 + num9);
						this.OurFillRectangle(gr, tc.CLR_WHITE, rect);
						this.SetRect(out rect, x - num10, num2 - num8, x, num2 + num4 + num9);
						this.OurFillRectangle(gr, tc.CLR_WHITE, rect);
						this.SetRect(out rect, x + num3, num2 - num8, x + num3 + num11, num2 + num4 + num9);
						this.OurFillRectangle(gr, tc.CLR_WHITE, rect);
					}
				}
				Pen pen = null;
				num7 = 0;
				while (num7 < lineCount)
				{
					int num12;
					Pen pen2 = this.OurCreatePen(array2[num7], this.e.TerSect[num5].BorderColor, out num12);
					if (flag3)
					{
						// The shadow pen uses the border color with a fixed mask ORed in.
						pen = this.OurCreatePen(this.e.TerSect[num5].BorderWidth[0] * (array[num7] ? 2 : 1), this.ToColor(this.ToColorRef(this.e.TerSect[num5].BorderColor) | 8421504), out num12);
					}
					// Border bits 1, 2, 4 and 8 select the top, bottom, left and right sides.
					if (this.True(borderSides & 1))
					{
						this.DrawShadowLine(gr, x, num2, x + num3, num2, pen2, pen);
					}
					if (this.True(borderSides & 2))
					{
						this.DrawShadowLine(gr, x, num2 + num4, x + num3, num2 + num4, pen2, pen);
					}
					if (this.True(borderSides & 4))
					{
						this.DrawShadowLine(gr, x, num2, x, num2 + num4, pen2, pen);
					}
					if (this.True(borderSides & 8))
					{
						this.DrawShadowLine(gr, x + num3, num2, x + num3, num2 + num4, pen2, pen);
					}
					if (num7 + 1 < lineCount)
					{
						// Before the next line, the box shrinks inward on every side by 20 twips
						// plus the mean of the two line widths. For example, widths 30 and 15 step
						// in by 42 twips.
						int num13 = num + (array2[num7] + array2[num7 + 1]) / 2;
						num13 = ((!this.e.InPrinting) ? this.TwipsToScrX(num13) : this.TwipsToUnitX(num13));
						x += num13;
						num2 += num13;
						num3 -= 2 * num13;
						num4 -= 2 * num13;
					}
					pen2.Dispose();
					if (this.True(pen))
					{
						pen.Dispose();
					}
					pen = null;
					num7++;
				}
			}
			bool result = true;
			return result;
		}

		/// <summary>
		/// Shows a box near the window's right edge naming the page that the scroll position pos
		/// corresponds to. It returns false when nothing can be shown, or when the box is not up
		/// and pos equals the current scroll position.
		/// </summary>
		internal bool DrawPageBox(Graphics gr, int pos)
		{
			Pen pe = Pens.White;
			Pen p = Pens.Black;
			bool flag = false;
			int num = 1000 - this.e.VerThumbSize;
			if (!this.e.PagesShowing)
			{
				bool result = false;
				return result;
			}
			if (this.e.TotalPages < 1)
			{
				bool result = false;
				return result;
			}
			if (!this.e.PageBoxShowing && pos == this.e.VerScrollPos)
			{
				bool result = false;
				return result;
			}
			int num2 = this.SumPageScrHeight(0, this.e.TotalPages) - this.e.TerWinHeight;
			// Maps pos onto the scrollable height, which is all page heights minus the window
			// height. For example, a 5000-pixel document in a 1000-pixel window with thumb size
			// 100 and pos 450 gives 4000*450/900 = 2000.
			int num3 = MulDiv(num2, pos, num);
			int num4 = 0;
			int i;
			// Finds the first page whose cumulative height passes that offset. If none does, the
			// last page is used.
			for (i = 0; i < this.e.TotalPages - 1; i++)
			{
				num4 += this.GetScrPageHt(i);
				if (num4 > num3)
				{
					break;
				}
			}
			int num5 = this.e.RulerFontHeight * 3 / 2;
			int num6 = this.TwipsToOrigScrX(1100);
			// The rectangle is computed only when the box first appears. It sits at fraction
			// pos/1000 down the window, 1100 twips wide, inset from the right by an eighth of its
			// width. BoxPage is reset to -1 so the label is drawn.
			if (!this.e.PageBoxShowing)
			{
				this.e.PageBoxRect.top = this.e.TerWinOrgY + pos * this.e.TerWinHeight / 1000;
				if (this.e.PageBoxRect.top <= this.e.TerWinOrgY)
				{
					this.e.PageBoxRect.top = this.e.TerWinOrgY + 1;
				}
				if (this.e.TerWinHeight <= num5)
				{
					bool result = false;
					return result;
				}
				this.e.PageBoxRect.bottom = this.e.PageBoxRect.top + num5;
				if (this.e.PageBoxRect.bottom >= this.e.TerWinOrgY + this.e.TerWinHeight)
				{
					this.e.PageBoxRect.bottom = this.e.TerWinOrgY + this.e.TerWinHeight - 1;
					this.e.PageBoxRect.top = this.e.PageBoxRect.bottom - num5;
				}
				this.e.PageBoxRect.right = this.e.TerWinOrgX + this.e.TerWinWidth - num6 / 8;
				this.e.PageBoxRect.left = this.e.PageBoxRect.right - num6;
				if (this.e.PageBoxRect.left < this.e.TerWinOrgX)
				{
					bool result = false;
					return result;
				}
				this.e.BoxPage = -1;
				this.e.PageBoxShowing = true;
			}
			// The box is repainted only when the page differs from the one it already shows.
			if (i != this.e.BoxPage)
			{
				if (this.PageColor() == Color.White)
				{
					pe = new Pen(this.ToColor(175, 175, 175));
					flag = true;
				}
				Brush brush = new SolidBrush(this.ToColor(255, 255, 225));
				gr.FillRectangle(brush, this.ToRectangle(this.e.PageBoxRect));
				brush.Dispose();
				this.DrawShadowBox(gr, this.e.PageBoxRect.left, this.e.PageBoxRect.top, this.e.PageBoxRect.right, this.e.PageBoxRect.bottom, pe, p);
				string s;
				// TerFlags2 bit 128 selects the page's display number instead of its 1-based
				// index.
				if (this.True(this.e.TerFlags2 & 128))
				{
					s = this.e.MsgString[203] + this.e.PageInfo[i].DispNbr.ToString();
				}
				else
				{
					s = this.e.MsgString[203] + (i + 1).ToString();
				}
				gr.DrawString(s, this.e.RulerFont, Brushes.Black, new PointF((float)(this.e.PageBoxRect.left + num6 / 8), (float)(this.e.PageBoxRect.top + this.e.RulerFontHeight / 4)));
				this.e.BoxPage = i;
			}
			if (flag)
			{
				pe.Dispose();
			}
			bool result2 = true;
			return result2;
		}

		/// <summary>
		/// Draws a paragraph's border sides around TextRect, which is widened vertically by
		/// ParaBoxSpace. With TextBorder bit 256 set and outer true, it draws the outer line and
		/// then calls itself with outer false for the inner line.
		/// </summary>
		internal bool DrawParaBorder(Graphics gr, COp.RECT TextRect, bool outer)
		{
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			bool flag4 = false;
			COp.RECT rect = TextRect;
			int num;
			if (this.e.InPrinting)
			{
				num = this.TwipsToUnitY(this.e.ParaBoxSpace);
			}
			else
			{
				num = this.TwipsToScrY(this.e.ParaBoxSpace);
			}
			rect.top -= num;
			rect.bottom += num;
			int num2;
			if (this.e.InPrinting)
			{
				num2 = this.PointsToUnitX(1);
			}
			else
			{
				num2 = this.PointsToScrX(1);
			}
			// One point converted to units is the base width, never less than 1. Bit 512 makes the
			// pen 4/3 of that. For example, a base of 3 gives a 4-wide pen.
			if (num2 < 1)
			{
				num2 = 1;
			}
			int num3;
			if (this.True(this.e.TextBorder & 512))
			{
				num3 = MulDiv(num2, 4, 3);
			}
			else
			{
				num3 = num2;
			}
			int num4 = this.e.frame[this.e.CurFrame].ParaFrameId;
			bool flag5 = num4 > 0 && this.True(this.e.ParaFrame[num4].flags & 128);
			int num5 = 0;
			int num6;
			if (this.True(this.e.TextBorder & 256))
			{
				// The outer pass of a double border sits 2*pen+base further out horizontally and
				// raises the top by base+pen. For example, base 3 and pen 4 give num6=11 and
				// num5=-7.
				if (outer)
				{
					num6 = 2 * num3 + num2;
					num5 = -(num2 + num3);
				}
				else
				{
					num6 = num3;
				}
			}
			else
			{
				num6 = num3;
			}
			int num7;
			// With this TerFlags3 bit the bottom offset is one more than the top offset. Otherwise
			// the paragraph's SpaceBef and SpaceAft are added to the top and bottom offsets.
			if (this.True(this.e.TerFlags3 & 524288))
			{
				num7 = num5 + 1;
			}
			else
			{
				num7 = num5;
				num5 += (int)this.e.SpaceBef;
				num7 += (int)this.e.SpaceAft;
			}
			int num8 = this.e.BoxLeft - (num6 - num3) - num;
			int num9 = this.e.BoxRight + (num6 - num3) + num;
			if (this.True(this.e.TextBorder & 16))
			{
				flag3 = true;
			}
			// 65568 combines bits 32 and 65536. Either one requests a bottom side.
			if (this.True(this.e.TextBorder & 65568))
			{
				flag4 = true;
			}
			if (flag5)
			{
				if (this.True(this.e.TextBorder & 64))
				{
					flag = true;
				}
				if (this.True(this.e.TextBorder & 128))
				{
					flag2 = true;
				}
			}
			else
			{
				// Outside a para frame with flag 128, a left or right side is drawn only if its x
				// falls within the rectangle.
				if (this.True(this.e.TextBorder & 64) && num8 >= rect.left && num8 < rect.right)
				{
					flag = true;
				}
				if (this.True(this.e.TextBorder & 128) && num9 >= rect.left && num9 < rect.right)
				{
					flag2 = true;
				}
			}
			if (!this.False(flag3 | flag4 | flag | flag2))
			{
				Pen pen = new Pen(this.IsSameColor(this.e.ParaBoxColor, tc.CLR_AUTO) ? Color.Black : this.e.ParaBoxColor, (float)num3);
				if (pen == null)
				{
					bool result = true;
					return result;
				}
				int num10;
				int num11;
				int num12;
				int num13;
				if (flag3)
				{
					if (num8 < rect.left)
					{
						num10 = rect.left;
					}
					else
					{
						num10 = num8;
					}
					if (num9 > rect.right)
					{
						num12 = rect.right;
					}
					else
					{
						num12 = num9;
					}
					num13 = (num11 = rect.top + num5);
					this.DrawShadowLine(gr, num10, num11, num12, num13, pen, null);
					// In HTML mode, a top line without a bottom line is overdrawn in white.
					if (this.e.HtmlMode && !flag4)
					{
						this.DrawShadowLine(gr, num10, num11, num12, num13, Pens.White, null);
					}
				}
				if (flag4)
				{
					if (num8 < rect.left)
					{
						num10 = rect.left;
					}
					else
					{
						num10 = num8;
					}
					if (num9 > rect.right)
					{
						num12 = rect.right;
					}
					else
					{
						num12 = num9;
					}
					num13 = (num11 = rect.bottom - num7);
					// Bit 65536 raises the bottom line by two base widths. A line of zero or
					// negative length is skipped.
					if (this.True(this.e.TextBorder & 65536))
					{
						num13 = (num11 -= num2 * 2);
					}
					if (num12 > num10)
					{
						this.DrawShadowLine(gr, num10, num11, num12, num13, pen, null);
					}
				}
				if (flag)
				{
					num10 = (num12 = num8);
					num11 = rect.top;
					if (flag3)
					{
						num11 += num5;
					}
					num13 = rect.bottom;
					if (flag4)
					{
						num13 -= num7;
					}
					this.DrawShadowLine(gr, num10, num11, num12, num13, pen, null);
				}
				if (flag2)
				{
					num10 = (num12 = num9);
					num11 = rect.top;
					if (flag3)
					{
						num11 += num5;
					}
					num13 = rect.bottom;
					if (flag4)
					{
						num13 -= num7;
					}
					this.DrawShadowLine(gr, num10, num11, num12, num13, pen, null);
				}
				pen.Dispose();
				if (this.True(this.e.TextBorder & 256) && outer)
				{
					this.DrawParaBorder(gr, TextRect, false);
				}
			}
			bool result2 = true;
			return result2;
		}

		/// <summary>
		/// Calls TerTextOut with no text over the frame, including its top spacing. If the frame's
		/// picture slot is in use and has style bit 128, it then draws the picture inside the side
		/// and bottom spacing and records the frame as the picture's display frame.
		/// </summary>
		internal bool DrawPictFrame(Graphics gr, int FrameNo)
		{
			this.dm("DrawPictFrame");
			int x = this.e.frame[FrameNo].x;
			int num = this.e.frame[FrameNo].y;
			int num2 = this.e.frame[FrameNo].width;
			int num3 = this.e.frame[FrameNo].height;
			COp.RECT rect;
			this.SetRect(out rect, x, num - (int)this.e.frame[FrameNo].SpaceTop, x + num2, num + num3);
			this.SetColor(gr, 'T', 0);
			this.TerTextOut(gr, rect.left, rect.top, rect, null, 0, null, 0);
			int num4 = this.e.frame[FrameNo].ParaFrameId;
			int num5 = this.e.ParaFrame[num4].pict;
			if (this.False(this.e.TerFont[num5].InUse) || this.False(this.e.TerFont[num5].style & 128))
			{
				bool result = true;
				return result;
			}
			rect.top = num;
			rect.left = x + (int)this.e.frame[FrameNo].SpaceLeft;
			rect.right = x + num2 - (int)this.e.frame[FrameNo].SpaceRight;
			rect.bottom = num + num3 - (int)this.e.frame[FrameNo].SpaceBot;
			// The picture is sized to its twip dimensions in screen pixels only for this draw.
			// SetPictSize(..., 0, 0, true) afterwards resets it.
			this.SetPictSize(num5, this.TwipsToScrY(this.e.TerFont[num5].PictHeight), this.TwipsToScrX(this.e.TerFont[num5].PictWidth), false);
			// Bit 512 is set only around TerPictOut and cleared before the outline is drawn.
			this.e.TerOpFlags |= 512;
			this.TerPictOut(gr, rect.left, rect.top, rect, num5, 1, (int)this.e.frame[FrameNo].PageFirstLine);
			this.ResetTerOpFlag(512);
			this.DrawPictRect(gr, FrameNo);
			this.SetPictSize(num5, 0, 0, true);
			this.e.TerFont[num5].DispFrame = FrameNo;
			bool result2 = true;
			return result2;
		}

		/// <summary>
		/// Outlines the frame's picture area with the para-frame's line width and color. Returns
		/// false without drawing when flag 1024 is clear.
		/// </summary>
		internal bool DrawPictRect(Graphics gr, int FrameNo)
		{
			int num = this.e.frame[FrameNo].ParaFrameId;
			if (this.False(this.e.ParaFrame[num].flags & 1024))
			{
				bool result = false;
				return result;
			}
			int x = this.e.frame[FrameNo].x;
			int num2 = this.e.frame[FrameNo].y;
			int num3 = this.e.frame[FrameNo].width;
			int num4 = this.e.frame[FrameNo].height;
			COp.RECT rect;
			rect.top = num2;
			rect.left = x + (int)this.e.frame[FrameNo].SpaceLeft;
			rect.right = x + num3 - (int)this.e.frame[FrameNo].SpaceRight;
			rect.bottom = num2 + num4 - (int)this.e.frame[FrameNo].SpaceBot;
			int num5;
			Pen p = this.OurCreatePen(this.e.ParaFrame[num].LineWdth, this.e.ParaFrame[num].LineColor, out num5);
			this.DrawShadowLine(gr, rect.left, rect.top, rect.right, rect.top, p, null);
			this.DrawShadowLine(gr, rect.left, rect.bottom, rect.right, rect.bottom, p, null);
			this.DrawShadowLine(gr, rect.left, rect.top, rect.left, rect.bottom, p, null);
			this.DrawShadowLine(gr, rect.right, rect.top, rect.right, rect.bottom, p, null);
			p.Dispose();
			bool result2 = true;
			return result2;
		}
	}
}

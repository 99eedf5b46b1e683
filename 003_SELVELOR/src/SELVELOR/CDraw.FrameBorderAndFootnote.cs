/*
 * Draws three parts of a page for the CDraw class: the footnote area of a frame, one side of a
 * frame or table-cell border, and a comment story as wrapped text. All three read and write shared
 * editor state through e, such as the frame, cell, table-row and story arrays. DrawFootnote sets
 * e.CurFrame, and DrawFrameBorder reads that value, so the current frame must be set before a
 * border is drawn. Sizes given in twips are converted to screen pixels or to printer units,
 * depending on whether the output goes to the screen or the printer.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Timers;
using System.Management;
using Microsoft.Win32;



namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// Paints the footnote area of frame FrameNo and sets e.CurFrame, which the separator code
        /// below reads. On screen it first clears the area with the page colour. It then stacks the
        /// footnotes of the page's flagged lines, draws a short silver separator near the top, and
        /// on screen without borders draws a dotted bottom line. Always returns true.
        /// </summary>
        internal bool DrawFootnote(System.Drawing.Graphics gr, int FrameNo, bool screen)
        {
            dm("DrawFootnote");
            int x, y, thic;
            System.Drawing.Pen pen;
            int PageNo;

            RECT rec = default(RECT);
            Color color;
            e.CurFrame = FrameNo;
            // Makes the right space equal to the left one, so the text width is symmetric; this
            // writes into the frame record itself.
            e.frame[FrameNo].SpaceRight = e.frame[FrameNo].SpaceLeft;
            x = e.frame[FrameNo].x + e.frame[FrameNo].SpaceLeft;
            int wid = e.frame[FrameNo].width - e.frame[FrameNo].SpaceLeft - e.frame[FrameNo].SpaceRight;
            // Only printed output is shifted by the printer's left margin.
            if (!screen)
                x += e.PrtLeftMarg;
            y = e.frame[FrameNo].y;
            if (screen)
            {
                rec.left = x;
                if (e.BorderShowing)
                    rec.right = rec.left + wid;
                else
                    rec.right = e.TerWinOrgX + e.TerWinWidth;
                rec.top = e.frame[FrameNo].y;
                rec.bottom = rec.top + e.frame[FrameNo].height;
                color = e.CurBackColor;
                e.CurBackColor = PageColor();
                SetBkColor(gr, e.CurBackColor);
                // With null text and zero length, this call only paints rec in the page colour set
                // just before; the previous background colour is restored after it.
                TerTextOut(gr, rec.left, rec.top, rec, null, 0, null, 0);
                e.CurBackColor = color;
                SetBkColor(gr, e.CurBackColor);
                // A 50-twip gap sits above the first footnote, and the separator line is centred
                // inside this gap.
                thic = TwipsToScrY(50);
            }
            else
                thic = TwipsToUnitY(50);
            y += thic;
            // Only lines on the same page as the frame's first line add footnotes.
            PageNo = e.text[e.frame[FrameNo].PageFirstLine].page;
            for (int i = e.frame[FrameNo].PageFirstLine; i <= e.frame[FrameNo].PageLastLine; i++)
            {
                // Stops if the frame's last line index runs past the end of the text.
                if (i >= e.TotalLines)
                    break;
                if (e.text[i].page == PageNo && True(e.text[i].flags & 65536))
                    y += ExtractFootnote(gr, x, y, i, GetSection(i), screen, true);
            }
            pen = new System.Drawing.Pen(ToColor(12632256)); // silver
            if (pen != null)
            {
                // The separator covers one third of the width, starting from the left edge, or
                // from the right edge in right-to-left languages; with x=100 and wid=300 it runs
                // 100..200, or 400..300.
                y = e.frame[e.CurFrame].y + thic / 2;
                if (IsDefLangRtl())
                    DrawShadowLine(gr, x + wid, y, x + wid * 2 / 3, y, pen, null);
                else
                    DrawShadowLine(gr, x, y, x + wid / 3, y, pen, null);
                pen.Dispose();
                y = e.frame[e.CurFrame].y + e.frame[e.CurFrame].height - thic / 2;
                if (screen && !e.BorderShowing)
                    DrawDottedLine(gr, x, y, e.frame[e.CurFrame].x + e.frame[e.CurFrame].width, y, Color.Black);
            }

            return true;
        }
        /// <summary>
        /// Draws one side of the current frame's border from (x1,y1) to (x2,y2), with thickness in
        /// twips. The fill rectangle below grows downward for side 1, upward for 2, rightward for 4
        /// and leftward for 8, and BorderColor is indexed 0 to 3 in that same order. A thickness of
        /// zero draws a dotted guide line instead of a solid border.
        /// </summary>
        internal bool DrawFrameBorder(System.Drawing.Graphics gr, int x1, int y1, int x2, int y2, int thickness, int border)
        {
            int i, row, prv;
            Color color;
            int l, thic2;
            bool b;
            color = System.Drawing.Color.Black;
            int cid = e.frame[e.CurFrame].CellId;
            // This page number is compared with table-row page ranges; frames from FirstPage2Frame
            // onward use one past FirstFramePage.
            int LastFrameCell = (e.CurFrame >= e.FirstPage2Frame ? e.FirstFramePage + 1 : e.FirstFramePage);
            bool ori = e.ScrRtl;
            //** We can't draw borders for cells within selected rows
            bool CellSelectedCheck = false;
            // Nothing is drawn when flag 16 is set on this cell and on every other cell of its
            // row, found by walking NextCell until a non-positive id; a single unflagged cell lets
            // drawing continue.
            if (cid > 0 && True(e.CellAux[cid].flags & 16))
            {
                CellSelectedCheck = true;
                row = e.cell[cid].row;
                i = e.TableRow[row].FirstCell;
                while (i > 0)
                {
                    if (False(e.CellAux[i].flags & 16))
                        CellSelectedCheck = false;
                    i = e.cell[i].NextCell;
                }
                if (CellSelectedCheck)
                    return true;
            }
            if (thickness > 0)
            {
                l = thickness;
                // For a frame outside a table, horizontal lines use the Y scale and vertical lines
                // the X scale; a width that rounds down to 0 pixels becomes 1.
                if (cid == 0)
                {
                    if (y1 == y2)
                        thickness = TwipsToScrY(thickness);
                    else
                        thickness = TwipsToScrX(thickness);
                    if (thickness == 0 && l > 0) // round-up
                        thickness = (int)1;
                }
                else
                if (border == 1 || border == 4)
                {
                    b = true;
                    if (border == 1 || b)
                    {
                        if (y1 == y2)
                            thickness = TwipsToScrY(thickness);
                        else
                            thickness = TwipsToScrX(thickness);
                        if (thickness <= 0)
                            thickness = 1;
                    }
                    else // subtract right & bottom borders
                    {
                        l = TwipsToScrX(thickness);
                        if (l <= 0)
                            l = 1;
                        thickness = TwipsToScrX(thickness) - l;
                    }
                }
                else
                {
                    if (border == 8)
                    {
                        // Side 8 gets full width only for the last cell of its row; in
                        // right-to-left it always gets full width, but the last cell uses half the
                        // twips.
                        b = e.cell[cid].NextCell <= 0;
                        if (e.ScrRtl)
                        {
                            b = true;
                            if (e.cell[cid].NextCell <= 0)
                                thickness /= 2;
                        }
                    }
                    else
                        b = GetBorderCell(cid, LastFrameCell, true) <= 0;
                    if (b)
                    {
                        if (y1 == y2)
                            thickness = TwipsToScrY(thickness);
                        else
                            thickness = TwipsToScrX(thickness);
                        if (thickness <= 0)
                            thickness = 1;
                    }
                    else
                    {
                        // A side that is not full width gets conv(2t) minus conv(t), where conv(t)
                        // is at least 1; if 20 twips converts to 1 pixel and 40 twips to 3, this
                        // side gets 2.
                        if (y1 == y2)
                            thic2 = TwipsToScrY(thickness);
                        else
                            thic2 = TwipsToScrX(thickness);
                        if (thic2 <= 0)
                            thic2 = 1;
                        if (y1 == y2)
                            thickness = TwipsToScrY(thickness * 2) - thic2;
                        else
                            thickness = TwipsToScrX(thickness * 2) - thic2;
                        // A bottom side that rounds to zero while PaintFlag is below 4 is forced
                        // to 1 pixel and moved down one pixel.
                        if (thickness == 0 && border == 2 && e.PaintFlag < 4)
                        {
                            thickness = 1;
                            y1++;
                            y2++;
                        }
                    }
                }
                // A width that ends up non-positive draws nothing, so the zero branch below only
                // runs for a thickness that was zero on entry.
                if (thickness <= 0)
                    return true;
            }
            if (thickness == (int)0)
            {
                // A dotted guide is drawn only for sides present in the frame's border mask and
                // missing from the cell's own border mask.
                if (False(e.frame[e.CurFrame].border & border))
                    return true;
                if (cid > 0 && True(e.cell[cid].border & border))
                    return true;
                if (cid > 0 && border == 1)
                {
                    row = e.cell[cid].row;
                    prv = e.TableRow[row].PrevRow;
                    if (prv >= 0)
                    {
                        // CellSelectedCheck is false at this point, since a true value returned
                        // earlier. Here it is set when the rows lie on different pages, or when
                        // this row spans pages and ends on LastFrameCell; either case skips the
                        // trimming below.
                        if (e.TableAux[prv].LastPage != e.TableAux[row].FirstPage)
                            CellSelectedCheck = true;
                        if (!CellSelectedCheck && e.TableAux[row].LastPage == LastFrameCell && e.TableAux[row].LastPage != e.TableAux[row].FirstPage)
                            CellSelectedCheck = true;
                        if (!CellSelectedCheck)
                        {
                            // The previous row's extent is trimmed against this line in pixels.
                            // Fully inside it, nothing is drawn. With partial overlap only the
                            // uncovered part is drawn: x1=10, x2=50, prevleft=30 and prevright=80
                            // leave 10..30.
                            int prevleft = UnitToScrX(e.TableAux[prv].FrmBegX);
                            int prevright = UnitToScrX(e.TableAux[prv].FrmEndX);
                            if (x1 >= prevleft && x2 <= prevright)
                                return true; //don't draw top if there's a top line-above
                            // A line that spans the whole previous row, or lies wholly to one side
                            // of it, is drawn unchanged.
                            bool SpecialFinish = (x1 < prevleft && x2 > prevright);
                            if (!SpecialFinish && x1 < prevleft && x2 <= prevleft) //left x2
                                SpecialFinish = true;
                            if (!SpecialFinish && x2 > prevright && x1 >= prevright) //right x1
                                SpecialFinish = true;
                            if (!SpecialFinish)
                            {
                                if (x1 < prevleft)
                                    x2 = prevleft;
                                if (x2 > prevright)
                                    x1 = prevright;
                            }
                        }
                    }
                }
                if (True(e.frame[e.CurFrame].flags & 131072) && border == 8 && x1 == -1 && x2 == -1)
                {//specially for "Wikipedia" pdf conversion
                    x1 = x2 = 0;
                }
                // Under a full-cell highlight the guide is drawn in white instead of black.
                if (e.FullCellHilight)
                    return DrawDottedLine(gr, x1, y1, x2, y2, Color.White);

                return DrawDottedLine(gr, x1, y1, x2, y2, Color.Black);
            }
            if (border == 1)
                color = e.frame[e.CurFrame].BorderColor[0];
            if (border == 2)
                color = e.frame[e.CurFrame].BorderColor[1];
            if (border == 4)
                color = e.frame[e.CurFrame].BorderColor[2];
            if (border == 8)
                color = e.frame[e.CurFrame].BorderColor[3];
            prv = e.frame[e.CurFrame].ParaFrameId;
            // When either bit of 131200 is set on the paragraph frame, its line colour replaces
            // the per-side colour. With flag 2048 and a non-zero id, a dotted line is drawn in
            // that colour instead of a solid one.
            if (True(e.ParaFrame[prv].flags & 131200))
                color = e.ParaFrame[prv].LineColor;
            if (True(prv) && True(e.ParaFrame[prv].flags & 2048))
                return DrawDottedLine(gr, x1, y1, x2, y2, color);
            // ScrRtl is cleared while drawing and restored from ori before returning; all earlier
            // returns happen before it changes.
            e.ScrRtl = false;
            Pen LPen;
            RECT rc = default(RECT);
            if (thickness == 1)
            {
                if (e.FullCellHilight)
                    DrawShadowLine(gr, x1, y1, x2, y2, Pens.White, null);
                else
                {
                    // Pens.Black is a shared pen and is not disposed; only a pen made here is
                    // disposed.
                    if (color == System.Drawing.Color.Black)
                        LPen = Pens.Black;
                    else
                    {
                        LPen = new Pen(color, 1.0f);
                    }
                    DrawShadowLine(gr, x1, y1, x2, y2, LPen, null);
                    if (color != System.Drawing.Color.Black)
                        LPen.Dispose();
                }
            }
            else
            if (thickness > 1)
            {
                // Side 2 ends on y1, so y1=100 with thickness 3 gives top 98 and bottom 101; sides
                // 4 and 8 work the same way along x.
                if (border == 1 || border == 2)
                {
                    if (border == 1)
                        rc.top = y1;
                    else
                        rc.top = y1 - thickness + 1;
                    rc.bottom = rc.top + thickness;
                    rc.left = x1;
                    rc.right = x2;
                }
                else
                {
                    if (border == 4)
                        rc.left = x1;
                    else
                        rc.left = x1 - thickness + 1;
                    rc.right = rc.left + thickness;
                    rc.top = y1;
                    rc.bottom = y2;
                }
                ReleaseOpDC(gr, true);
                if (e.FullCellHilight)
                    OurFillRectangle(gr, tc.CLR_WHITE, rc);
                else
                    OurFillRectangle(gr, color, rc);
            }
            e.ScrRtl = ori;
            return true;
        }
        /// <summary>
        /// Draws comment story id as wrapped lines on the comment background. A label with the
        /// author initials and the comment number comes first, in the comment font. The text
        /// follows word by word in the story font. The old background colour and font are restored
        /// at the end, and the method always returns true.
        /// </summary>
        internal bool DrawHorzComment(System.Drawing.Graphics gr, int id)
        {
            int WordLen, RealWordLen, NumWidth;
            int NewFont;
            int y = 0;
            int AddHeight = 0;
            int AddWidth = 0;
            int Font = e.story[id].FontId;
            String str = "";
            IntPtr OldHFont = System.IntPtr.Zero;
            int ptrOfs = 0;
            int LeftPad = (e.InPrinting ? TwipsToUnitX(60) : TwipsToScrX(60));
            if (e.InPrinting)
                AddHeight = e.PrtFont[Font].height;
            else
                AddHeight = e.TerFont[Font].height;
            y = e.story[id].y;
            int WordWrapSpace = e.story[id].TextWidth;
            Color OldColor = SetBkColor(gr, e.CommentBkColor);
            NewFont = CreateCommentFont(gr, id, true);
            if (e.InPrinting)
                OldHFont = OurSetFont(gr, e.PrtFont[NewFont].hFont);
            else
                OldHFont = OurSetFont(gr, e.TerFont[NewFont].hFont);
            str = string.Format("[{0}{1}]:  ", e.story[id].AuthorInit, e.story[id].num);
            char[] marshalTestLine = str.ToCharArray();
            ExtTextOut(gr, e.story[id].x + LeftPad, y, 0, marshalTestLine, (int)str.Length, null);
            // NumWidth is the x offset within the current line; it starts at the label's stored
            // width, so the first word follows the label on the same line.
            NumWidth = e.story[id].NumPixLen;
            ptrOfs = 0;
            Font = e.story[id].FontId;
            if (e.InPrinting)
                OurSetFont(gr, e.PrtFont[Font].hFont);
            else
                OurSetFont(gr, e.TerFont[Font].hFont);

            // GetCommentWordLen gives the character count of the next word, RealWordLen for the
            // fit test and AddWidth for the advance; the loop ends when the count is 0.
            while ((WordLen = GetCommentWordLen(gr, e.story[id].text, ptrOfs, Font, WordWrapSpace, out RealWordLen, out AddWidth)) > 0)
            {
                string T;
                T = e.story[id].text.Substring(ptrOfs, (int)WordLen);
                // A word wraps only when the line already has content, so a word wider than
                // WordWrapSpace at the start of a line stays there. With WordWrapSpace=200,
                // NumWidth=180 and RealWordLen=30, the total 210 is over 200, so y moves down and
                // the word starts at x+LeftPad.
                if (NumWidth + RealWordLen > WordWrapSpace && (NumWidth > 0))
                {
                    y += AddHeight;
                    NumWidth = 0;
                }
                int DpStart = e.story[id].x + LeftPad + NumWidth;
                char[] marshalTestLine2 = T.ToCharArray();
                ExtTextOut(gr, DpStart, y, 0, marshalTestLine2, (int)WordLen, null);
                NumWidth += AddWidth;
                ptrOfs += (int)WordLen;
                if (WordLen > 0)
                {
                    // A word ending in CR, LF or ParaChar ends its line once drawn.
                    if ((e.story[id].text[(int)(ptrOfs - 1)] == '\r') || (e.story[id].text[ptrOfs - 1] == '\n') || (e.story[id].text[ptrOfs - 1] == e.ParaChar))
                    {
                        y += AddHeight;
                        NumWidth = 0;
                    }
                }
            }
            SetBkColor(gr, OldColor);
            OurSetFont(gr, OldHFont);
            return true;
        }
    }
}

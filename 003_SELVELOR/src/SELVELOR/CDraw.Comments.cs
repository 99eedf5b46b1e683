/*
 * Draws the editor's screen decorations and lays out margin comments: a numbered vertical ruler,
 * the autoscroll wheel, wiggly underlines, arrowheads, and the placement of comment boxes beside
 * each page. FormatAndDrawComments drives the comment path. It collects the stories whose anchor
 * line lies on a visible page, sorts them top-down and left-right, and passes the sorted ids to
 * FormatComments. FormatComments sizes each box through FormatHorzComment or FormatVertComment and
 * then stacks the boxes per page. The sorted ids then go to DrawComments. Coordinates for
 * right-to-left or rotated frames are remapped through RtlX and the FrameRotate helpers before
 * pixels are drawn or images placed.
 */
using System.Drawing;

namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// Draws three rulers of marks between BegY and EndY at column BegX. Rotated numbers appear
        /// at each full step, long ticks at half steps, and short ticks at finer steps. The step is
        /// MarkSize pixels; when bit 2 of TerFlags is set, it is instead scaled by 10 /
        /// InchesToMm(1). A reversed range (EndY &lt; BegY) is drawn mirrored around BegY, so the
        /// ruler counts upward on screen.
        /// </summary>
        internal void DrawVRulerMarkers(System.Drawing.Graphics MemGr, int BegX, int BegY, int EndY, System.Drawing.Font font, System.Drawing.Pen SolidPen, System.Drawing.Pen ShadowPen)
        {
            int ScrY, LogY, temp;
            int MarkSize = e.ScrResY;
            bool bFlipY = false;
            float MatrixM11 = 0;
            float MatrixM12 = -1;
            float MatrixM21 = 1;
            float MatrixM22 = 0;
            System.Drawing.Drawing2D.Matrix SaveMatrix = MemGr.Transform;
            System.Drawing.StringFormat format = new System.Drawing.StringFormat();
            // Turns a reversed range into a forward one of the same length, then reflects each
            // point back later. Example: BegY=100 and EndY=40 become EndY=160 with bFlipY set, so
            // a logical Y of 130 is drawn at ScrY=70.
            if (EndY < BegY)
            {
                temp = BegY - EndY;
                bFlipY = true;
                EndY = BegY + temp;
            }

            float fOrgY = (float)BegY;
            float fStrLength = (float)MarkSize;
            // With bit 2 of TerFlags set, the number step becomes MarkSize*10/InchesToMm(1)
            // instead of MarkSize. The half-step and fine-step loops below apply the same flag to
            // their own step sizes.
            if (True(e.TerFlags & 2))
                fStrLength = fStrLength * 10 / InchesToMm(1);

            int MarkNum = 0;
            format.Alignment = System.Drawing.StringAlignment.Center;
            while (fOrgY <= EndY)
            {
                // fOrgY is scaled by ten before RoundInt and divided back, so the fractional step
                // accumulates in float while the drawing position is an integer pixel.
                LogY = RoundInt((int)(fOrgY * 10), 10) / 10;
                System.String Str = MarkNum.ToString();

                if (bFlipY)
                {
                    temp = LogY - BegY;
                    ScrY = BegY - temp;
                }
                else
                {
                    ScrY = LogY;
                }

                if (fOrgY > BegY)
                {   // skip marker at top edge
                    System.Drawing.Drawing2D.GraphicsState SaveState = MemGr.Save();
                    // Only the translation of the saved transform is carried over, offset to
                    // (BegX, ScrY), so each number is drawn at its own origin in the current view.
                    float MatrixX = SaveMatrix.OffsetX + BegX;
                    float MatrixY = SaveMatrix.OffsetY + ScrY;
                    // The matrix (0,-1,1,0) maps text x onto screen -y, so each number reads
                    // bottom-to-top. MemGr.Restore below puts back the caller's transform after
                    // every label.
                    MemGr.Transform = new System.Drawing.Drawing2D.Matrix(MatrixM11, MatrixM12, MatrixM21, MatrixM22, MatrixX, MatrixY);
                    MemGr.DrawString(Str, font, System.Drawing.Brushes.Black, new System.Drawing.Point(0, 0), format);
                    MemGr.Restore(SaveState);
                }
                fOrgY += fStrLength;
                MarkNum++;
            }

            // Half-step ticks start one half step past BegY and stop before EndY, so neither edge
            // gets a tick.
            fStrLength = (float)MarkSize / 2;
            if (True(e.TerFlags & 2))
                fStrLength = fStrLength * 10 / InchesToMm(1);
            fOrgY = BegY + fStrLength;
            MarkNum = 0;
            while (fOrgY < EndY)
            {       // skip markers at far edges
                MarkNum++;
                // Only odd half steps are drawn, which are the midpoints between numbers; even
                // half steps fall on number positions. Example: MarkSize 96 gives ticks at 48,
                // 144, 240 and so on.
                if ((MarkNum % 2) != 0)
                {
                    LogY = RoundInt((int)(fOrgY * 10), 10) / 10;
                    if (bFlipY)
                    {
                        temp = LogY - BegY;
                        ScrY = BegY - temp;
                    }
                    else
                    {
                        ScrY = LogY;
                    }
                    DrawShadowLine(MemGr, BegX + 5, ScrY, BegX + 9, ScrY, SolidPen, ShadowPen);
                }
                fOrgY += fStrLength;
            }

            // The fine step is an eighth of MarkSize, or MarkSize*20/8/InchesToMm(1) when bit 2 of
            // TerFlags is set.
            fStrLength = (float)MarkSize / 8;
            if (True(e.TerFlags & 2))
                fStrLength = fStrLength * 20 / InchesToMm(1);
            fOrgY = BegY + fStrLength;
            MarkNum = 0;
            while (fOrgY < EndY)
            {       // skip markers at far edges
                MarkNum++;
                // Every fourth fine step is skipped. In the unscaled case those positions coincide
                // with half-step or number positions. Example: MarkSize 96 gives 4-pixel-wide
                // ticks every 12 pixels except at multiples of 48.
                if ((MarkNum % 4) != 0)
                {
                    LogY = RoundInt((int)(fOrgY * 10), 10) / 10;
                    if (bFlipY)
                    {
                        temp = LogY - BegY;
                        ScrY = BegY - temp;
                    }
                    else
                    {
                        ScrY = LogY;
                    }
                    DrawShadowLine(MemGr, BegX + 6, ScrY, BegX + 7, ScrY, SolidPen, ShadowPen);
                }
                fOrgY += fStrLength;
            }
        }

        /// <summary>
        /// Draws the autoscroll wheel as a 14-pixel-radius disc filled with the page color, with a
        /// dark outline, a 5x5 center dot and up and down triangles. The wheel position is shifted
        /// by the window rectangle and scroll origin before drawing. Always returns true.
        /// </summary>
        internal bool DrawWheel(System.Drawing.Graphics gr)
        {
            int RADIUS = 14;

            System.Drawing.Point[] pt = new System.Drawing.Point[3];

            // wheel coordinates are ScreenX & ScreenY
            // translate these to ClientX & ClientY
            int x = e.WheelX - e.TerWinRect.left + e.TerWinOrgX;
            int y = e.WheelY - e.TerWinRect.top + e.TerWinOrgY;

            System.Drawing.Color DarkColor = ToColor(0x7F7F7F);
            // Mid-gray is the drawing color unless the page itself is that gray, in which case
            // white is used so the outline and arrows stay visible.
            if (DarkColor == PageColor())
                DarkColor = System.Drawing.Color.White;
            System.Drawing.Color LightColor = PageColor();

            System.Drawing.Pen Pen = new System.Drawing.Pen(DarkColor);

            // The disc is filled before the outline is drawn, so the outline stays on top of the
            // fill.
            gr.FillEllipse(new System.Drawing.SolidBrush(LightColor), x - RADIUS, y - RADIUS, 2 * RADIUS, 2 * RADIUS);
            gr.DrawEllipse(Pen, x - RADIUS, y - RADIUS, 2 * RADIUS, 2 * RADIUS);
            Pen.Dispose();
            gr.FillEllipse(new System.Drawing.SolidBrush(DarkColor), x - 2, y - 2, 5, 5);

            // top arrow
            pt[0].X = x;
            // The top triangle has its apex 12 pixels above center and its base 4 pixels above
            // center, spanning x-8 to x+8.
            pt[0].Y = y - (RADIUS - 2);
            pt[1].X = x - (RADIUS - 6);
            pt[1].Y = y - 4;
            pt[2].X = x + (RADIUS - 6);
            pt[2].Y = y - 4;
            gr.FillPolygon(new System.Drawing.SolidBrush(DarkColor), pt);

            // bottom arrow
            pt[0].X = x;
            // The bottom triangle is slightly smaller: apex 11 pixels below center, base 4 pixels
            // below, spanning x-7 to x+7.
            pt[0].Y = y + (RADIUS - 3);
            pt[1].X = x - (RADIUS - 7);
            pt[1].Y = y + 4;
            pt[2].X = x + (RADIUS - 7);
            pt[2].Y = y + 4;
            gr.FillPolygon(new System.Drawing.SolidBrush(DarkColor), pt);

            return true;
        }

        /// <summary>
        /// Plots a one-pixel wiggly line in color between two points. The endpoints are first
        /// mirrored for right-to-left frames and rotated for angled frames. A horizontal line
        /// wiggles in y; any other line is drawn vertically at x1 and wiggles in x.
        /// </summary>
        internal bool DrawWigglyLine(System.Drawing.Graphics gr, int x1, int y1, int x2, int y2, System.Drawing.Color color)
        {
            int i, offset, pixel;
            int x, y;
            offset = pixel = 0;

            bool bSimple = true;

            // RtlX gets the current screen segment when the segment array exists, otherwise a
            // default segment.
            if (e.ScrFrameAngle != 0 || e.ScrRtl)
            {
                if (e.ScrRtl)
                {
                    x1 = RtlX(x1, 0, e.CurFrame, (True(e.pScrSeg)) ? e.pScrSeg[e.CurScrSeg] : default(tc.StrLineSeg));
                    x2 = RtlX(x2, 0, e.CurFrame, (True(e.pScrSeg)) ? e.pScrSeg[e.CurScrSeg] : default(tc.StrLineSeg));
                }

                if (e.ScrFrameAngle != 0)
                {
                    x = FrameRotateX(x1, y1, e.CurFrame);
                    y = FrameRotateY(x1, y1, e.CurFrame);
                    x1 = x;
                    y1 = y;
                    x = FrameRotateX(x2, y2, e.CurFrame);
                    y = FrameRotateY(x2, y2, e.CurFrame);
                    x2 = x;
                    y2 = y;
                }
            }

            // After remapping, only equal y values count as horizontal. A rotated horizontal line
            // therefore takes the vertical branch.
            if (y1 != y2) bSimple = false;
            if (bSimple)
            {
                if (x1 > x2)
                    SwapInts(ref x1, ref x2);
                offset = 0;
                for (i = x1; i <= x2; i++, pixel++)
                {
                    SetPixel(gr, i, y1 + offset, color);
                    // offset is computed from the pixel just drawn, so the pattern runs 0, 0, 1,
                    // 0, -1, 0, 1, 0, -1 and so on: a four-pixel period of up, middle, down,
                    // middle after the first pixel.
                    offset = pixel % 4;
                    if (offset == 2) offset = 0;
                    else if (offset == 3) offset = -1;
                }
            }
            else
            {
                if (y1 > y2)
                    SwapInts(ref y1, ref y2);
                offset = 0;
                for (i = y1; i <= y2; i++, pixel++)
                {
                    SetPixel(gr, x1 + offset, i, color);
                    offset = pixel % 4;
                    if (offset == 2) offset = 0;
                    else if (offset == 3) offset = -1;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns ForeColor unchanged unless each RGB channel is within 32 of BackColor. In that
        /// case it returns a darker color built from half of each background channel. Example: back
        /// (200,200,200) and fore (190,210,180) give (100,100,100).
        /// </summary>
        internal System.Drawing.Color EmbossColor(System.Drawing.Color ForeColor, System.Drawing.Color BackColor)
        {
            int DiffR = System.Math.Abs(BackColor.R - ForeColor.R);
            int DiffG = System.Math.Abs(BackColor.G - ForeColor.G);
            int DiffB = System.Math.Abs(BackColor.B - ForeColor.B);

            if (DiffR <= 32 && DiffG <= 32 && DiffB <= 32)
            {
                int NewR = BackColor.R / 2;
                // Halving leaves a channel unchanged only when it is 0. Then half of the
                // foreground channel is used instead. Example: back R=0 and fore R=10 give R=5.
                if (NewR == BackColor.R)
                    NewR = ForeColor.R / 2;

                int NewG = BackColor.G / 2;
                if (NewG == BackColor.G)
                    NewG = ForeColor.G / 2;

                int NewB = BackColor.B / 2;
                if (NewB == BackColor.B)
                    NewB = ForeColor.B / 2;

                ForeColor = ToColor(NewR, NewG, NewB);
            }
            return ForeColor;
        }

        /// <summary>
        /// Adjusts only the top-left corner of an image destination for right-to-left and rotated
        /// frames; width and height are left unchanged. Always returns true.
        /// </summary>
        internal bool FixImageDest(ref int DestX, ref int DestY, int DestWidth, int DestHeight)
        {
            if (True(e.ScrRtl) && True(e.pScrSeg) && e.CurScrSeg < e.TotalScrSeg)
            {
                int x1 = RtlX(DestX, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                int x2 = RtlX(DestX + DestWidth, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                // Mirroring reverses left and right, so the smaller mirrored x becomes the new
                // left edge.
                if (x2 < x1)
                    SwapInts(ref x1, ref x2);
                DestX = x1;
            }
            if (e.ScrFrameAngle != 0)
            {
                RECT tempRect;
                tempRect.left = DestX;
                tempRect.right = DestX + DestWidth;
                tempRect.top = DestY;
                tempRect.bottom = DestY + DestHeight;

                FrameRotateRect(ref tempRect, e.CurFrame);
                // After rotation, the rectangle's corners may be in any order, so the minimum x
                // and y give the new origin.
                DestX = (tempRect.left < tempRect.right ? tempRect.left : tempRect.right);
                DestY = (tempRect.top < tempRect.bottom ? tempRect.top : tempRect.bottom);
            }
            return true;
        }

        /// <summary>
        /// Lays out and draws margin comments, but only in page mode outside fitted view, and only
        /// when borders show or output is printing. Always returns true, including when nothing is
        /// drawn.
        /// </summary>
        internal bool FormatAndDrawComments(System.Drawing.Graphics gr)
        {
            if (e.TerArg.PageMode && !e.TerArg.FittedView)
            {
                // FirstComment and LastComment must both be non-negative for any comment work to
                // happen.
                if (!e.BorderShowing && !e.InPrinting)
                    return true;
                if (e.FirstComment < 0 || e.LastComment < 0)
                    return true;

                int count = 0;
                int[] BegYArray = null;
                int[] BegXArray = null;
                int[] CmtIdArray = null;
                int j = 0;

                // format comments in reading order
                for (int pass = 0; pass < 2; pass++)
                {
                    for (int cid = 0; cid < e.TotalStories; cid++)
                    {
                        // Flag 128 is cleared on every story in both passes, whether or not it has
                        // text or is visible.
                        tc.ResetUintFlag(ref e.story[cid].flags, 128);
                        if (e.story[cid].text != null)
                        {
                            int line = e.story[cid].line;
                            // A story qualifies when it has text and its anchor line is valid and
                            // on a page between FirstFramePage and LastFramePage. Both passes use
                            // this test on unchanged data, so pass 1 fills exactly count slots.
                            if (line >= 0 && line < e.TotalLines && e.text[line].page >= e.FirstFramePage && e.text[line].page <= e.LastFramePage)
                            {
                                if (pass == 0)
                                    count++;
                                else
                                {
                                    BegYArray[j] = e.story[cid].y1;
                                    BegXArray[j] = e.story[cid].x1;
                                    CmtIdArray[j] = cid;
                                    j++;
                                    tc.ResetUintFlag(ref e.story[cid].flags, 16);        // cleared before drawing
                                }
                            }
                        }
                    }
                    if (pass == 0)
                    {
                        if (count == 0)
                            break;
                        // The arrays get one spare slot beyond count. Only indices 0 to count-1
                        // are filled and sorted.
                        BegYArray = new int[count + 1];
                        BegXArray = new int[count + 1];
                        CmtIdArray = new int[count + 1];
                        j = 0;
                    }
                    else
                    {   // sort in top-down, left-right order
                        // Exchange sort keyed on y1, then x1. Example: (y=100,x=50), (y=100,x=20),
                        // (y=80,x=300) end up ordered as the third, second, then first entry.
                        for (int i = 0; i < count; i++)
                        {
                            for (j = i + 1; j < count; j++)
                            {
                                bool swap = false;
                                if (BegYArray[j] < BegYArray[i])
                                    swap = true;
                                else if (BegYArray[j] == BegYArray[i] && BegXArray[j] < BegXArray[i])
                                    swap = true;
                                if (swap)
                                {
                                    int tempX = BegXArray[i];
                                    int tempY = BegYArray[i];
                                    int tempCID = CmtIdArray[i];
                                    BegXArray[i] = BegXArray[j];
                                    BegYArray[i] = BegYArray[j];
                                    CmtIdArray[i] = CmtIdArray[j];
                                    BegXArray[j] = tempX;
                                    BegYArray[j] = tempY;
                                    CmtIdArray[j] = tempCID;
                                }
                            }
                        }
                    }
                }
                if (count != 0)
                {
                    // FormatComments must run first: it sets the sizes, positions, numbers and
                    // flags that drawing relies on.
                    FormatComments(gr, CmtIdArray, count);
                    DrawComments(gr, CmtIdArray, count);
                }
            }
            return true;
        }

        /// <summary>
        /// Sizes, numbers and positions the count comments in CmtId, which must be sorted top-down
        /// and left-right. The first loop chooses each comment's layout and label. The second loop
        /// stacks each page's comments in the margin so that each box ends at or near its anchor
        /// y1. Always returns true.
        /// </summary>
        internal bool FormatComments(System.Drawing.Graphics gr, int[] CmtId, int count)
        {
            int cid, page, sect;
            int MarginWidth = 1800;
            string str = "";
            for (int i = 0; i < count; i++)
            {
                cid = CmtId[i];
                // Flag 8 is reset here and set again by FormatHorzComment or FormatVertComment
                // when the comment has no room.
                tc.ResetUintFlag(ref e.story[cid].flags, 8);

                // used to determine font size and header width
                SIZE size;
                int line = e.story[cid].line;
                page = e.story[cid].page = e.text[line].page;
                sect = e.story[cid].sect = e.PageInfo[page].TopSect;
                // The right margin is scaled by 1440 into the same units as MarginWidth. A margin
                // narrower than 1800 selects the vertical layout through flag 4.
                int RightMargin = (int)(e.TerSect[sect].RightMargin * 1440);
                tc.ResetUintFlag(ref e.story[cid].flags, 4);
                if (RightMargin < MarginWidth)
                    e.story[cid].flags |= 4;

                e.story[cid].FontId = CreateCommentFont(gr, cid, false);    // font is chosen by story[cid].length
                if (e.story[cid].FontId < 0)
                    e.story[cid].FontId = 0;

                int num = 1;
                for (int j = 1; j < e.TotalStories; j++)
                {
                    if (e.story[j].line < e.story[cid].line)
                        num++;
                    else if (e.story[j].line == e.story[cid].line && e.story[j].col < e.story[cid].col)
                        num++;
                    else if (e.story[j].line == e.story[cid].line && e.story[j].col == e.story[cid].col && True(e.story[j].flags & 16))
                        num++;
                }
                e.story[cid].num = num;
                // The label is the author initials, the number and "]:  ". Its width in the bold
                // comment font is stored in NumPixLen.
                str = string.Format("{0}{1}]:  ", e.story[cid].AuthorInit, num);
                int FontId = CreateCommentFont(gr, cid, true);              // bold number appears at beginning
                System.IntPtr CurrFont = e.InPrinting ? e.PrtFont[FontId].hFont : e.TerFont[FontId].hFont;
                OurSetFont(gr, CurrFont);
                GetTextExtentPoint(gr, CurrFont, str, str.Length, out size);
                e.story[cid].NumPixLen = size.cx;


                if (True(e.story[cid].flags & 4))
                    FormatVertComment(gr, cid);
                else     // format horizontal
                    FormatHorzComment(gr, cid);
                // Marking the comment as formatted makes it count for the numbering of later
                // comments at the same position.
                e.story[cid].flags |= 16;
            }

            // step through each comment and position it from last to first
            for (page = e.FirstFramePage; page <= e.LastFramePage; page++)
            {
                int CmtLeftMargin, tBotScrY, headX, headY;

                // calculate frame center
                int pos_y = 0;
                int Space = 0;
                sect = e.PageInfo[page].TopSect;
                // Space is 60 units of the twip measure (1800/30), converted to printer or screen
                // units. It pads between the text area, the margin and the boxes.
                Space = e.InPrinting ? TwipsToUnitX(MarginWidth / 30) : TwipsToScrX(MarginWidth / 30);
                // When printing, the column starts just right of the text area (left margin plus
                // page width minus both margins, plus Space). Stacking is bounded above by the top
                // margin plus Space and the head position is derived from the page height less
                // 900.
                if (e.InPrinting)
                {
                    CmtLeftMargin = e.PrtLeftMargin;
                    int PgWidth = (int)((e.TerSect1[sect].PgWidth - e.TerSect[sect].LeftMargin - e.TerSect[sect].RightMargin) * 1440);
                    PgWidth = TwipsToUnitX(PgWidth);
                    CmtLeftMargin += PgWidth + Space;
                    tBotScrY = e.PrtTopMargin + Space;
                    int RightMarg = TwipsToUnitX((int)(e.TerSect[sect].RightMargin * 1440));
                    headX = CmtLeftMargin + RightMarg - TwipsToUnitX(MarginWidth / 5);
                    int PrtPgHt = TwipsToUnitY((int)(e.TerSect1[sect].PgHeight * 1440) - MarginWidth / 2);
                    headY = tBotScrY + PrtPgHt - Space;
                }
                else
                {
                    tBotScrY = headY = headX = CmtLeftMargin = -1;
                    // On the first visible page, only frames before FirstPage2Frame are scanned;
                    // later pages scan from FirstPage2Frame to the end. A later matching frame
                    // overwrites an earlier value.
                    for (int FrameNo = (page == e.FirstFramePage) ? 0 : e.FirstPage2Frame; FrameNo < e.TotalFrames; FrameNo++)
                    {
                        if (page == e.FirstFramePage && FrameNo >= e.FirstPage2Frame)
                            break;
                        if (True(e.frame[FrameNo].flags & 128))
                            tBotScrY = e.frame[FrameNo].y + e.frame[FrameNo].height + Space;
                        else if (True(e.frame[FrameNo].flags & 256))
                            headY = e.frame[FrameNo].y - Space;
                        else if (True(e.frame[FrameNo].flags & 64))
                        {
                            headX = e.frame[FrameNo].x - Space - TwipsToScrX(MarginWidth / 5);
                            int RightMarg = TwipsToScrX((int)(e.TerSect[sect].RightMargin * 1440));
                            CmtLeftMargin = e.frame[FrameNo].x - RightMarg + Space;
                        }
                    }
                    // If any bound stays -1 because no frame carried its flag, all four bounds are
                    // recomputed from the section's page size and right margin.
                    if (CmtLeftMargin < 0 || headX < 0 || tBotScrY < 0 || headY < 0)
                    {
                        tBotScrY = 0;
                        headY = (int)(e.TerSect1[sect].PgHeight * 1440) - MarginWidth / 2;
                        headY = TwipsToScrY(headY);
                        headX = (int)(e.TerSect1[sect].PgWidth * 1440) - MarginWidth / 5;
                        headX = TwipsToScrX(headX);
                        int RightMarg = TwipsToScrX((int)(e.TerSect[sect].RightMargin * 1440));
                        CmtLeftMargin = TwipsToScrX((int)(e.TerSect1[sect].PgWidth * 1440)) - RightMarg;
                        CmtLeftMargin += Space;
                    }
                }

                int FirstCmt = -1;
                for (int i = 0; i < count; i++)
                {
                    cid = CmtId[i];
                    if (e.story[cid].page == page)
                    {
                        if (FirstCmt < 0)
                            FirstCmt = i;
                        // Flag 32 is cleared here and set below only when a comment has to be
                        // pushed past headY.
                        tc.ResetUintFlag(ref e.story[cid].flags, 32);
                        if (True(e.story[cid].flags & 4))
                            e.story[cid].x = CmtLeftMargin;
                        else
                            e.story[cid].x = CmtLeftMargin;

                        e.story[cid].RightMargX = CmtLeftMargin - Space;

                        // CmtBotY holds the box height (height2), not a coordinate, until it is
                        // reused as the overflow amount.
                        int CmtTopY = e.story[cid].y1;
                        int CmtBotY = e.story[cid].height2;
                        // The first comment ends at its anchor y1 unless that would start above
                        // tBotScrY, in which case it is clamped there. AvailSpace records the gap
                        // above it that later comments can claim.
                        if (i == FirstCmt)
                        {     // first one goes at the bottom of screen, left justified
                            if (tBotScrY + CmtBotY > CmtTopY)
                                e.story[cid].y = tBotScrY;
                            else
                                e.story[cid].y = CmtTopY - e.story[cid].height2;

                            pos_y = e.story[cid].y + e.story[cid].height2;
                            e.story[cid].AvailSpace = e.story[cid].y - tBotScrY;
                        }
                        else if (CmtTopY - pos_y > CmtBotY)
                        {   // this one fits
                            // The box ends exactly at its anchor, and its spare room above pos_y
                            // is kept in AvailSpace.
                            e.story[cid].y = CmtTopY - CmtBotY;
                            e.story[cid].AvailSpace = CmtTopY - pos_y - CmtBotY;
                            pos_y = e.story[cid].y + e.story[cid].height2;
                        }
                        else
                        {     // see if we can slide other comments up
                            // Overflow is the height minus the gap. Example: pos_y=500, y1=520 and
                            // height 100 give overflow 80. A previous box with AvailSpace 50 moves
                            // up 50; an earlier one with 40 moves up the remaining 30, and the
                            // boxes after it follow. The new box then lands at 420.
                            CmtBotY = CmtBotY - (CmtTopY - pos_y);
                            for (int j = i - 1; j >= FirstCmt; j--)
                            {
                                int NewFreeSpace, TempCID = CmtId[j];
                                if (e.story[TempCID].AvailSpace >= CmtBotY)
                                {
                                    NewFreeSpace = CmtBotY;
                                    e.story[TempCID].y -= CmtBotY;
                                    e.story[TempCID].AvailSpace -= CmtBotY;
                                    CmtBotY = 0;
                                }
                                else
                                {
                                    NewFreeSpace = e.story[TempCID].AvailSpace;
                                    CmtBotY -= e.story[TempCID].AvailSpace;
                                    e.story[TempCID].y -= e.story[TempCID].AvailSpace;
                                    e.story[TempCID].AvailSpace = 0;
                                }

                                // Every box between the moved one and the current one shifts by
                                // the same amount, so the stack keeps its spacing.
                                for (int k = j + 1; k < i; k++)
                                {
                                    int k_cid = CmtId[k];
                                    e.story[k_cid].y -= NewFreeSpace;
                                }
                                if (CmtBotY == 0)
                                    break;
                            }
                            // When the overflow is fully absorbed, the new box ends exactly at its
                            // anchor.
                            if (CmtBotY <= 0)
                            {
                                e.story[cid].y = CmtTopY - e.story[cid].height2;
                                e.story[cid].AvailSpace = 0;
                                pos_y = CmtTopY;
                            }
                            else
                            {
                                // Any overflow that is left pushes the box below its anchor. A box
                                // that starts below headY is marked with flag 32.
                                e.story[cid].y = CmtTopY - e.story[cid].height2 + CmtBotY;
                                e.story[cid].AvailSpace = 0;
                                pos_y = e.story[cid].y + e.story[cid].height2;
                                if (e.story[cid].y > headY)
                                    e.story[cid].flags |= 32;
                            }
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Sizes a horizontally laid-out comment. The text is wrapped to the right margin less 180
        /// on each side, and its height is capped at the page height less 900 (a 60-point strip).
        /// Always returns true.
        /// </summary>
        internal bool FormatHorzComment(System.Drawing.Graphics gr, int id)
        {
            int font_height;
            int FontId = e.story[id].FontId;
            int sect = e.story[id].sect;
            int PageHeight = (int)(e.TerSect1[sect].PgHeight * 1440);
            PageHeight -= 60 * 15;                  // space for section number - 60 point tall
            if (e.InPrinting)
            {
                PageHeight = TwipsToUnitY(PageHeight);
                font_height = e.PrtFont[FontId].height;
            }
            else
            {
                PageHeight = TwipsToScrY(PageHeight);
                font_height = e.TerFont[FontId].height;
            }

            // When even one line of the font does not fit, flag 8 is set and the size fields are
            // left unchanged.
            if (PageHeight < font_height)
            {       // no room to show horz comment
                e.story[id].flags |= 8;
                return true;
            }

            // The wrap width is the right margin less 360 in the same units, converted for printer
            // or screen.
            int MarginWidth = (int)(e.TerSect[sect].RightMargin * 1440) - 180 - 180;
            if (e.InPrinting)
                MarginWidth = TwipsToUnitX(MarginWidth);
            else
                MarginWidth = TwipsToScrX(MarginWidth);
            int TextHeight = WrapComment(gr, id, MarginWidth);
            // Text taller than the usable page height is clamped, so the box never exceeds it.
            if (TextHeight > PageHeight)
                TextHeight = PageHeight;
            e.story[id].TextWidth = MarginWidth;
            e.story[id].TextHeight = TextHeight;

            int Space = e.InPrinting ? TwipsToUnitX(60) : TwipsToScrX(60);
            // width and height2 each add Space (60 units) on both sides. height is the bare text
            // height.
            e.story[id].width = MarginWidth + 2 * Space;
            e.story[id].height = TextHeight;
            e.story[id].height2 = e.story[id].height + 2 * Space;
            return true;
        }
        /// <summary>
        /// Sizes a comment for a narrow margin by wrapping the text to a growing width until the
        /// wrapped extent fits across the margin. The wrap width becomes the box height and the
        /// extent becomes its width. Always returns true.
        /// </summary>
        internal bool FormatVertComment(System.Drawing.Graphics gr, int id)
        {
            int MinMarginWidth = 1800;
            int WrapIndent = 720;
            int font_height, MinMargin;
            int FontId = e.story[id].FontId;
            int sect = e.story[id].sect;
            int MarginWidth = (int)(e.TerSect[sect].RightMargin * 1440);
            MarginWidth -= 360;   // use most, except small strips on left and right
            if (e.InPrinting)
            {
                MarginWidth = TwipsToUnitX(MarginWidth);
                font_height = e.PrtFont[FontId].height;
            }
            else
            {
                MarginWidth = TwipsToScrX(MarginWidth);
                font_height = e.TerFont[FontId].height;
            }

            // If the usable margin (right margin less 360) is narrower than one line of the font,
            // flag 8 is set and nothing is sized.
            if (MarginWidth < font_height)
            {
                e.story[id].flags |= 8;
                return true;
            }

            // The trial wrap width starts at 1800 units, converted with the vertical conversion.
            if (e.InPrinting)
            {
                MinMargin = TwipsToUnitY(MinMarginWidth);
            }
            else
            {
                MinMargin = TwipsToScrY(MinMarginWidth);
            }

            // try one line, then two, etc till we get a fit
            for (; ; )
            {
                int TextWidth = WrapComment(gr, id, MinMargin);
                if (TextWidth <= MarginWidth)
                {
                    // Width and height are swapped relative to the horizontal layout: the wrap
                    // width is the box height and the wrapped extent is its width.
                    e.story[id].TextWidth = MinMargin;
                    e.story[id].TextHeight = TextWidth;

                    int Space = e.InPrinting ? TwipsToUnitX(60) : TwipsToScrX(60);
                    e.story[id].width = TextWidth;
                    e.story[id].height = MinMargin + 2 * Space;
                    e.story[id].height2 = e.story[id].height + 2 * Space;
                    break;
                }
                // Each failed trial widens the wrap by 720 units. Example: 1800, 2520, 3240 before
                // conversion.
                if (e.InPrinting)
                    MinMargin += TwipsToUnitX(WrapIndent);
                else
                    MinMargin += TwipsToScrX(WrapIndent);
            }       // end of for loop
            return true;
        }
        /// <summary>
        /// Decides from PaintFlag whether frame FrameNo needs painting. With 2, PaintLine alone is
        /// tested; with 3, each line from PaintBegLine to PaintEndLine is tried. A line matches
        /// when the frame is non-empty, shares the line's table level and contains the line in its
        /// screen line range.
        /// </summary>
        internal bool FrameToDraw(int FrameNo, int PaintLine)
        {
            dm("FrameToDraw");
            if (e.PaintFlag == 2)
            {
                if (!e.frame[FrameNo].empty &&
                     TableLevel(PaintLine) == e.frame[FrameNo].level &&
                     PaintLine >= e.frame[FrameNo].ScrFirstLine &&
                     PaintLine <= e.frame[FrameNo].ScrLastLine)
                {
                    return true;
                }
            }
            else if (e.PaintFlag == 3)
            {
                // The PaintLine argument is overwritten here; the first matching line in the range
                // returns true.
                for (PaintLine = e.PaintBegLine; PaintLine <= e.PaintEndLine; PaintLine++)
                {
                    if (!e.frame[FrameNo].empty &&
                         TableLevel(PaintLine) == e.frame[FrameNo].level &&
                         PaintLine >= e.frame[FrameNo].ScrFirstLine &&
                         PaintLine <= e.frame[FrameNo].ScrLastLine)
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Any other PaintFlag value paints every frame.
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the angle in degrees, in [0,360), from (CtrX,CtrY) to (x,y), measured clockwise
        /// on screen from the positive x direction.
        /// </summary>
        internal double GetAngleD(int CtrX, int CtrY, int x, int y)
        {
            double angle;
            int DeltaX = x - CtrX;
            int DeltaY = CtrY - y;
            if (DeltaX == 0)
            {   // or your screen will blow-up!
                if (DeltaY >= 0)
                    angle = 90;
                else
                    angle = -90;
            }
            else
            {
                angle = System.Math.Atan2(DeltaY, DeltaX) * 180 / PI;
            }
            if (angle < 0)
                angle += 360;
            // Atan2 works with y pointing up, so subtracting from 360 turns it clockwise on
            // screen. Example: a point straight below the center gives -90, then 270, then 90;
            // straight above gives 270; straight right gives 0 after the 360 check.
            angle = 360 - angle;
            if (angle == 360)
                angle = 0;
            return angle;
        }
        /// <summary>
        /// Fills pt with an arrowhead triangle at the start or end of the line (x1,y1)-(x2,y2).
        /// pt[0] is the tip and pt[1], pt[2] are the base corners. Size is 100 by 100, scaled by
        /// the line thickness and converted to device units.
        /// </summary>
        internal bool GetArrowHeadPoints(int x1, int y1, int x2, int y2, bool StartArrow, int thick, System.Drawing.Point[] pt)
        {
            int ax, ys;
            const int DsArrowHLen = 100;   // length of arrowhead (100 twips)
            const int DsArrowWid = 100;    // width of arrowhead (100 twips)
            int LineLen = DsArrowHLen;
            int Width = DsArrowWid;
            // The size grows in whole steps of 25 units of thickness. Example: thick=60 gives
            // Adjustment 3, so the arrowhead is 300 long and 300 wide before conversion.
            int Adjustment = thick / 25 + 1;
            LineLen *= Adjustment;
            Width *= Adjustment;

            LineLen = e.InPrinting ? TwipsToUnitX(LineLen) : TwipsToScrX(LineLen);
            Width = e.InPrinting ? TwipsToUnitX(Width) : TwipsToScrX(Width);
            thick = e.InPrinting ? TwipsToUnitX(thick) : TwipsToScrX(thick);

            // For a vertical line, the tip sits on the chosen endpoint and the base lies LineLen
            // back toward the other end.
            if (x1 == x2)
            {
                pt[0].X = x2;
                pt[1].X = x2 - Width / 2;
                pt[2].X = x2 + Width / 2;
                if (StartArrow)
                {
                    pt[0].Y = y1;
                    if (y2 > y1)
                        pt[1].Y = pt[2].Y = y1 + LineLen;
                    else
                        pt[1].Y = pt[2].Y = y1 - LineLen;
                }
                else
                {
                    pt[0].Y = y2;
                    if (y2 > y1)
                        pt[1].Y = pt[2].Y = y2 - LineLen;
                    else
                        pt[1].Y = pt[2].Y = y2 + LineLen;
                }
                return true;
            }
            if (y1 == y2)
            {
                if (StartArrow)
                {
                    x1 = x1 - thick;
                    pt[0].X = x1;
                    pt[0].Y = y1;
                    pt[1].X = x1 + LineLen;
                    pt[1].Y = y1 + Width / 2;
                    pt[2].X = x1 + LineLen;
                    pt[2].Y = y1 - Width / 2;
                }
                else
                {
                    x2 = x2 + thick;
                    pt[0].X = x2;
                    pt[0].Y = y2;
                    pt[1].X = x2 - LineLen;
                    pt[1].Y = y2 + Width / 2;
                    pt[2].X = x2 - LineLen;
                    pt[2].Y = y2 - Width / 2;
                }
            }
            // Swapping endpoints makes x positive for the trigonometry. Flipping StartArrow keeps
            // the arrow on the same physical end.
            if (x2 < x1)
            {
                SwapInts(ref x1, ref x2);
                SwapInts(ref y1, ref y2);
                StartArrow = !StartArrow;
            }

            // y is negated so the angle is measured with y up. rad1 lies in (-90°,90°), and ax is
            // the line's length.
            int x = x2 - x1;
            int y = -(y2 - y1);
            double rad1 = System.Math.Atan((float)y / (float)x);
            if (System.Math.Sin(rad1) == 0)
                ax = x;
            else
                ax = System.Math.Abs((int)(y / System.Math.Sin(rad1)));
            // The arrowhead is first built along the positive x axis from the line's start: the
            // tip at 0 or at ax, and the base LineLen back with half-width Width/2.
            if (StartArrow)
            {
                pt[0].X = 0;
                pt[0].Y = 0;
                pt[1].X = LineLen;
                pt[1].Y = Width / 2;
                pt[2].X = LineLen;
                pt[2].Y = -Width / 2;
            }
            else
            {
                pt[0].X = ax;
                pt[0].Y = 0;
                pt[1].X = ax - LineLen;
                pt[1].Y = Width / 2;
                pt[2].X = ax - LineLen;
                pt[2].Y = -Width / 2;
            }
            // rad2 is the angle of a base corner seen from the line's start, and ys is its
            // distance from there. Rotating by rad1±rad2 at radius ys places both corners along
            // the real line.
            double rad2 = System.Math.Atan((float)pt[1].Y / (float)pt[1].X);
            if (System.Math.Sin(rad2) == 0)
                ys = pt[1].X;
            else
                ys = (int)(pt[1].Y / System.Math.Sin(rad2));
            double rad3 = rad1 + rad2;
            if (StartArrow)
            {
                pt[0].X = 0;
                pt[0].Y = 0;
                pt[1].X = (int)(ys * System.Math.Cos(rad3));
                pt[1].Y = (int)(ys * System.Math.Sin(rad3));
                rad3 = rad1 - rad2;
                pt[2].X = (int)(ys * System.Math.Cos(rad3));
                pt[2].Y = (int)(ys * System.Math.Sin(rad3));
            }
            else
            {
                pt[0].X = x;
                pt[0].Y = y;
                pt[1].X = (int)(ys * System.Math.Cos(rad3));
                pt[1].Y = (int)(ys * System.Math.Sin(rad3));
                rad3 = rad1 - rad2;
                pt[2].X = (int)(ys * System.Math.Cos(rad3));
                pt[2].Y = (int)(ys * System.Math.Sin(rad3));
            }
            // Corners are moved to x1 and their y flipped back to screen orientation. Example:
            // line (0,100)-(100,0) with LineLen 10 and Width 10 gives tip (100,0) and corners near
            // (89,4) and (96,11).
            if (StartArrow)
            {
                pt[0].X = x1;
                pt[0].Y = y1;
                pt[1].X += x1;
                pt[1].Y = y1 - pt[1].Y;
                pt[2].X += x1;
                pt[2].Y = y1 - pt[2].Y;
            }
            else
            {
                pt[0].X = x2;
                pt[0].Y = y2;
                pt[1].X += x1;
                pt[1].Y = y1 - pt[1].Y;
                pt[2].X += x1;
                pt[2].Y = y1 - pt[2].Y;
            }
            return true;
        }

        /// <summary>
        /// Measures the next word from idx for wrapping in a comment. It returns how many
        /// characters to consume: the word, its trailing spaces, and a closing CR or ParaChar with
        /// an optional following LF. pTextWidth is the word's extent without spaces and pWordWidth
        /// the extent of everything consumed. At most 100 characters are scanned.
        /// </summary>
        internal int GetCommentWordLen(System.Drawing.Graphics gr, string text, int idx, int FontId, int MaxWidth, out int pTextWidth, out int pWordWidth)
        {
            int i;
            int textLen = 0;
            int textNum = text.Length;
            int width;
            int TextWidth = width = 0;
            int WordWidth = 0;
            bool found = false;
            string Text = "";
            pTextWidth = pWordWidth = 0;
            char[] cText = text.ToCharArray();

            for (int pass = 0; pass < 2; pass++)
            {
                textLen = width = 0;
                found = false;
                // width counts only the word's non-space characters, while textLen counts every
                // character consumed.
                for (i = idx; i < textNum && textLen < 100; i++, textLen++)
                {
                    char c = cText[i];
                    // A CR or ParaChar ends the word and is counted, along with a directly
                    // following LF.
                    if (c == '\r' || c == e.ParaChar)
                    {
                        textLen++;
                        if (i + 1 >= textNum || text[i + 1] != '\n')
                            break;
                        textLen++;
                        break;
                    }
                    // Once a space is seen, further spaces are consumed and the scan stops at the
                    // next non-space. Example: "ab  cd" gives textLen 4 and width 2.
                    if (found)
                    {
                        if (c == ' ')
                            continue;
                        else
                            break;
                    }
                    if (c == ' ')
                        found = true;
                    if (!found)
                    {
                        width++;

                        // In the second pass, prefixes are measured one character at a time. The
                        // scan stops at the longest prefix that fits MaxWidth, keeping at least
                        // one character. textLen then equals width.
                        if (pass == 1)
                        {
                            Text = text.Substring(idx, width);
                            SIZE TempSize;
                            GetTextExtentPoint(gr, e.InPrinting ? e.PrtFont[FontId].hFont : e.TerFont[FontId].hFont, Text, width, out TempSize);
                            if (TempSize.cx > MaxWidth && width > 1)
                            {
                                width--;
                                break;
                            }
                        }
                    }
                }

                // idx at the end of the text yields zero for all three results.
                if (textLen == 0)
                {
                    TextWidth = WordWidth = 0;
                    break;
                }

                Text = text.Substring(idx, width);
                SIZE size1;
                GetTextExtentPoint(gr, e.InPrinting ? e.PrtFont[FontId].hFont : e.TerFont[FontId].hFont, Text, width, out size1);
                TextWidth = (int)size1.cx;

                Text = text.Substring(idx, textLen);
                SIZE size2;
                GetTextExtentPoint(gr, e.InPrinting ? e.PrtFont[FontId].hFont : e.TerFont[FontId].hFont, Text, textLen, out size2);
                WordWidth = (int)size2.cx;

                // If word width > Max width, the user put in a huge string without spaces.
                // We will reformat allowing the hyphenation for 2nd pass.
                if (pass == 0 && TextWidth > MaxWidth)
                {
                    // The first pass measures the whole word. Only a word wider than MaxWidth on
                    // its own is rescanned so it can be split. Example: 10-pixel characters,
                    // "abcdefgh" and MaxWidth 50 give 5 characters with both widths 50.
                    continue;
                }
                break;
            }       // end of pass "for" loop
            pTextWidth = TextWidth;
            pWordWidth = WordWidth;
            return textLen;
        }

        /// <summary>
        /// Returns the position of the frame's first line among the page's counted body lines, or
        /// -1. A frame gets -1 when it is empty, a header or footer frame, a drop-cap, a cell, or
        /// in a section without flag 512. Counted lines exclude stories, drop-caps and header or
        /// footer paragraphs.
        /// </summary>
        internal int GetSectDisplayLine(int FrameNo)
        {   // this function determines display line for section number
            int DispLine = -1;
            if (e.frame[FrameNo].empty)
                return -1;
            if (True(e.frame[FrameNo].flags & 4096))
                return -1;                                          // headers/footers don't count
            if (e.frame[FrameNo].ParaFrameId > 0)
                return -1;                                          // drop-caps don't count
            if (e.frame[FrameNo].CellId > 0)
                return -1;                                         // shouldn't happen

            // The first line's paragraph format decides whether the frame holds header or footer
            // text.
            int FirstLine = e.frame[FrameNo].PageFirstLine;
            int PfmtId = e.text[FirstLine].pfmt;
            if (True(e.PfmtId[PfmtId].flags & PAGE_HDR_FTR))
                return -1;                                           // headers/footers don't count
            int sect = e.frame[FrameNo].sect;
            if (False(e.TerSect[sect].flags & 512))
                return -1;

            int page = e.text[FirstLine].page;
            int FirstPgLine = e.PageInfo[page].FirstLine;
            int SectFirstPgFrame = GetSection(FirstPgLine);

            for (int i = FirstPgLine; i <= e.PageInfo[page].LastLine; i++)
            {
                if (e.text[i].page != page)
                    continue;       // must be on same page
                if (e.text[i].cid > 0 || e.text[i].fid > 0)
                    continue;       // skip drop-caps and stories
                if (True(e.PfmtId[e.text[i].pfmt].flags & PAGE_HDR_FTR))
                    continue;

                // The first counted line past FirstLine ends the scan with the current count.
                if (i > FirstLine)  // return first line of this section on page
                    return DispLine;

                // When the page starts in another section, lines in a section without flag 512
                // reset the count to -1 and are not counted.
                if (SectFirstPgFrame != sect)
                {
                    int ti = GetSection(i);
                    if (False(e.TerSect[ti].flags & 512))
                    {
                        DispLine = -1;
                        continue;
                    }
                }
                DispLine++;
            }
            return DispLine;
        }
    }
}

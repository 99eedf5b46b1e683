/*
 * Renders a word-processing view's drawn objects and marginal decorations: framed shapes, lines,
 * brackets, block arrows and bordered boxes; pending pictures copied into the screen buffer;
 * section line numbers; change-tracking bars; vertical comment text; and the vertical ruler. Every
 * routine reads and updates the shared editor state held in e, and checks e.InPrinting so that
 * twip sizes are converted to printer units or to screen pixels. DrawShadowLine is the common line
 * primitive, and it switches to raw GDI pen calls when an operation DC is open. DrawRectObject
 * first runs DrawUserDrawing in a validating pass, then again to paint, and falls back to polygons
 * or segments if that fails.
 */
using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Drawing.Drawing2D;
    using System.Drawing.Text;
    using Microsoft.Win32;
    using System.Resources;

namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// Passed as the ExtTextOut option flag by DrawSectLineNbr when the default language is
        /// right-to-left; otherwise zero is passed.
        /// </summary>
        private const int SECT_NBR_RTL_FLAG = 128;

        //+++++++++++++
        internal bool DrawRectObject(Graphics gr, int FrameNo, int ParaFID,
                                     int x, int y, int width, int height)
        {
                int PictId;
                RECT object_rect;

                if (FrameNo >= 0)
                {
                    // ParaFID passed in by the caller is discarded here; the frame's own
                    // paragraph-frame id wins.
                    ParaFID = e.frame[FrameNo].ParaFrameId;
                    // Empty frames and frames flagged invisible draw nothing but still count as
                    // handled.
                    if (e.frame[FrameNo].empty || True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_INVISIBLE))
                    {
                        return true;
                    }
                    
                    PictId = e.ParaFrame[ParaFID].pict;
                    // An inline picture anchored to this frame has its screen position updated
                    // relative to the window origin and is tied back to this frame, so later
                    // picture drawing knows where the frame was placed.
                    if (PictId > 0 && PictId < e.TotalFonts && e.TerFont[PictId].PictType == (int)PICT.INLINE)
                    {
                        e.TerFont[PictId].PictX = e.frame[FrameNo].x - e.TerWinOrgX;
                        e.TerFont[PictId].PictY = e.frame[FrameNo].y - e.TerWinOrgY;
                        e.TerFont[PictId].DispFrame = FrameNo;
                    }
                    object_rect.left = e.frame[FrameNo].x;                                object_rect.right = object_rect.left + e.frame[FrameNo].width;
                    object_rect.top = e.frame[FrameNo].y;                                 object_rect.bottom = object_rect.top + e.frame[FrameNo].height;
                }
                else
                {
                    PictId = e.ParaFrame[ParaFID].pict;
                    object_rect.left = x;                                                object_rect.right = object_rect.left + width;
                    object_rect.top = y;                                                 object_rect.bottom = object_rect.top + height;
                }

                // A zero-width or zero-height frame is widened to one unit, so the fill and the
                // shape helpers never get an empty rectangle.
                if (object_rect.right == object_rect.left)  object_rect.right = object_rect.right + 1;
                if (object_rect.bottom == object_rect.top)  object_rect.bottom = object_rect.bottom + 1;

                // The current fore and back colours are swapped temporarily for TextSegmentExists,
                // which runs only on screen, and are restored right after, so the frame's colours
                // do not leak into following text.
                e.CurFmtId = 0;
                Color clrTmp = e.CurForeColor;
                Color clrTmp1 = e.CurBackColor;
                e.CurForeColor = tc.CLR_WHITE; e.CurBackColor = e.ParaFrame[ParaFID].BackColor;
                if (!e.InPrinting && !e.InPrintPreview) TextSegmentExists(object_rect.left, object_rect.top, object_rect);

                e.CurForeColor = clrTmp;  e.CurBackColor = clrTmp1;

                Color clrBackColor = e.ParaFrame[ParaFID].BackColor;
                // Fill patterns 2 to 13 shade the back colour: the pattern picks a percentage from
                // the table (index FillPattern - 2), and each RGB channel is scaled by (100 -
                // pct)/100. Example: FillPattern 8 gives index 6, which is 50, so a back colour of
                // (200, 100, 40) becomes (100, 50, 20). Patterns outside that range leave the
                // colour unchanged.
                if (e.ParaFrame[ParaFID].FillPattern >= 2 && e.ParaFrame[ParaFID].FillPattern <= 13)
                    {
                    int pctTbl;
                       int[] JavaPctTbl = { 5, 10, 20, 25, 30, 40, 50, 60, 70, 75, 80, 90 };
                       pctTbl = JavaPctTbl[e.ParaFrame[ParaFID].FillPattern - 2];
                       int yellowPart, magentaPart, cyanPart;
                       yellowPart = clrBackColor.R * (100 - pctTbl) / 100;
                       magentaPart = clrBackColor.G * (100 - pctTbl) / 100;
                       cyanPart = clrBackColor.B * (100 - pctTbl) / 100;
                       clrBackColor = ToColor(yellowPart, magentaPart, cyanPart);

                    }

                // A line shape only takes this branch when it really has points. A line with no
                // points or no point array falls through to the plain rectangle drawing below.
                if (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_ELLIPSE
                    || e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_RNDRECT
                    || e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_RIGHT_ARROW
                    || e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_LEFT_BRACKET
                    || e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_RIGHT_BRACKET
                    || (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_LINE && e.ParaFrame[ParaFID].PointCount > 0 && e.ParaFrame[ParaFID].pPoint != null))
                {
                    // UsePen is true only when a fill pattern is set and the (possibly shaded)
                    // colour differs from the page colour. For point lines it is forwarded as
                    // DrawUserDrawing's fill argument, and it forces the closed-polygon path.
                    bool UsePen = (e.ParaFrame[ParaFID].FillPattern > 0 && clrBackColor != PageColor());

                    bool IsAnyLine = (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_LINE && e.ParaFrame[ParaFID].PointCount > 0 && e.ParaFrame[ParaFID].pPoint != null);
                    // The line width is stored in twips. It is converted to printer units or to
                    // screen pixels, and in print preview it is kept at least one screen pixel
                    // wide so thin outlines stay visible.
                    if (e.InPrinting) width = TwipsToUnitX(e.ParaFrame[ParaFID].LineWdth);
                    else width = TwipsToScrX(e.ParaFrame[ParaFID].LineWdth);
                    if (e.InPrintPreview && width < ScrToUnitX(1)) width = ScrToUnitX(1);

                    
                    DashStyle shapeLineStyle = DashStyle.Solid;                   //DashedLine variable added
                    // Dashed outlines are always drawn one unit wide with a dotted style, whatever
                    // LineWdth says.
                    if (True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_DASHEDLINE))        //DashedLine flag is true
                    {
                        shapeLineStyle = DashStyle.Dot;
                        width = 1;
                    }

                   Pen pen = new Pen(e.ParaFrame[ParaFID].LineColor, width);            //create shape border with user color
                  pen.DashStyle = shapeLineStyle;			    //set dashed/solid line

                    if (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_ELLIPSE)
                    {
                        OurEllipse(gr, UsePen, clrBackColor, pen, object_rect);
                    }
                    else
                        if (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_RNDRECT)
                        {
                            // Corner size defaults to a quarter of the smaller side. Example: a
                            // 200 by 100 frame gives 100 / 4 = 25. A positive AdjVal1 overrides
                            // this, and is taken as twips and converted.
                            int AdjVal = object_rect.right - object_rect.left;
                            if (object_rect.bottom - object_rect.top < AdjVal)
                                AdjVal = object_rect.bottom - object_rect.top;
                            AdjVal /= 4;
                            if (e.ParaFrame[ParaFID].AdjVal1 > 0) {
                                AdjVal = e.ParaFrame[ParaFID].AdjVal1;
                                if (e.InPrinting) AdjVal = TwipsToUnitX(AdjVal);
                                else AdjVal = TwipsToScrX(AdjVal);
                                }
                            OurRoundRect(gr, UsePen, clrBackColor, pen, object_rect, AdjVal, AdjVal);
                        }
                        else
                        if (e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_LEFT_BRACKET
                          || e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_RIGHT_BRACKET)
                        {
                            // A left bracket opens its arcs to the right. The bracket depth
                            // defaults to 180 twips when AdjVal1 is zero, and it is clamped to
                            // half the frame height so the top and bottom arcs cannot overlap.
                            // Example: depth 30 units in a 40-unit-tall frame becomes 20.
                            bool opened_arc = e.ParaFrame[ParaFID].ShapeType == (int)SWShapeType.SW_TYPE_LEFT_BRACKET;
                            RECT rect_half = object_rect;
                            int wide;
                            wide = object_rect.right - object_rect.left;
                            int ArrowPointDepth = e.ParaFrame[ParaFID].AdjVal1;
                            if (ArrowPointDepth == 0) ArrowPointDepth = 180;
                                if (e.InPrinting) ArrowPointDepth = TwipsToUnitX(ArrowPointDepth);
                                else ArrowPointDepth = TwipsToScrX(ArrowPointDepth);

                                if (2 * ArrowPointDepth > object_rect.bottom - object_rect.top)
                                    ArrowPointDepth = (object_rect.bottom - object_rect.top) / 2;

                                    int half_tip = ArrowPointDepth * 2;

                            // A rotated bracket has its orientation flipped here, since the
                            // rotation applied elsewhere turns it around again.
                            if (e.ParaFrame[ParaFID].rotation != 0)
                            opened_arc = !opened_arc;   /* invert as it will be rotated */

                            // Each bracket is made of a top arc, a straight side and a bottom arc.
                            // Each arc uses a bounding box twice the frame width and 2 * depth
                            // tall, offset to the right (opened) or to the left, so only a quarter
                            // ellipse falls inside the frame. The straight side runs between the
                            // two arc ends.
                            if (opened_arc)
                            {
                                rect_half.right = object_rect.right + wide;
                                rect_half.bottom = rect_half.top + half_tip;
                                OurArc(gr, pen, rect_half, object_rect.right, object_rect.top,
                                       object_rect.left, object_rect.top + ArrowPointDepth);
                                DrawShadowLine(gr, object_rect.left, object_rect.top + ArrowPointDepth,
                                               object_rect.left, object_rect.bottom - ArrowPointDepth,
                                               pen, null);
                                rect_half.top = object_rect.bottom - half_tip;
                                rect_half.bottom = object_rect.bottom;
                                OurArc(gr, pen, rect_half, object_rect.left, object_rect.bottom - ArrowPointDepth,
                                       object_rect.right, object_rect.bottom);
                            }
                            else
                            {
                                rect_half.left = object_rect.left - wide;
                                rect_half.bottom = rect_half.top + half_tip;
                                OurArc(gr, pen, rect_half, object_rect.right, object_rect.top + ArrowPointDepth,
                                       object_rect.left, object_rect.top);
                                DrawShadowLine(gr, object_rect.right, object_rect.top + ArrowPointDepth,
                                               object_rect.right, object_rect.bottom - ArrowPointDepth,
                                               pen, null);
                                rect_half.top = object_rect.bottom - half_tip;
                                rect_half.bottom = object_rect.bottom;
                                OurArc(gr, pen, rect_half, object_rect.left, object_rect.bottom,
                                       object_rect.right, object_rect.bottom - ArrowPointDepth);
                            }
                        }
                    else
                            if (IsAnyLine)
                              {
                            // Stored points are twip offsets from the frame's top-left corner.
                            // They are converted to device units here and shifted by
                            // object_rect.left/top.
                            Point[] Points = null;
                            int PointCount = e.ParaFrame[ParaFID].PointCount;
                            Points = new Point[PointCount];

                            for (int p = 0; p < PointCount; p++)
                                {
                                if (e.InPrinting)
                                {
                                    Points[p].X = object_rect.left + TwipsToUnitX(e.ParaFrame[ParaFID].pPoint[p].X);
                                    Points[p].Y = object_rect.top + TwipsToUnitY(e.ParaFrame[ParaFID].pPoint[p].Y);
                                }
                                else
                                {
                                    Points[p].X = object_rect.left + TwipsToScrX(e.ParaFrame[ParaFID].pPoint[p].X);
                                    Points[p].Y = object_rect.top + TwipsToScrY(e.ParaFrame[ParaFID].pPoint[p].Y);
                                }
                                }

                            // The first DrawUserDrawing call (draw = false) only walks the segment
                            // codes to check that they fit the points. Only if it succeeds is the
                            // path drawn for real. Note that UsePen is passed into
                            // DrawUserDrawing's fill parameter, and the OPF_USER_BORDER flag into
                            // its UsePen parameter, so the outline is stroked only for
                            // user-bordered frames.
                            bool UserDrawing = (True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_USER_BORDER));
                            if (DrawUserDrawing(gr, Points, PointCount, ParaFID, UsePen, clrBackColor, UserDrawing, pen, false))
                                DrawUserDrawing(gr, Points, PointCount, ParaFID, UsePen, clrBackColor, UserDrawing, pen, true);
                            else
                                if ((UsePen) || (Points[0].X == Points[PointCount - 1].X && Points[0].Y == Points[PointCount - 1].Y))
                                {
                                    OurPolygon(gr, UsePen, clrBackColor, UserDrawing ? pen : null, Points);
                                }
                                else
                                    for (int p = 0; p < PointCount - 1; p++)
                                    {
                                        DrawShadowLine(gr, Points[p].X, Points[p].Y, Points[p + 1].X, Points[p + 1].Y, pen, null);
                                    }
                        }
                        else
                            {

                                /* draw a block arrow */
                                Point[] Points;
                                    Points = new Point[8];
                                int arrow_wide_100;
                                int arrow_head_100;

                                int arrow_tail_100;
                                int tail_x = 0;
                                int arrow_head_y = 0;

                                // The arrow proportions are ratios against 22000. AdjVal1 sets the
                                // head start along the width and AdjVal2 sets the shaft inset from
                                // top and bottom; zeros take the defaults 16500 and 5500. Example:
                                // a 220 by 100 frame gives tail_x = 220*16500/22000 = 165 and
                                // arrow_head_y = 100*5500/22000 = 25.
                                arrow_wide_100 = 22000;

                                arrow_head_100 = e.ParaFrame[ParaFID].AdjVal1 == 0 ? 16500 : e.ParaFrame[ParaFID].AdjVal1;

                                arrow_tail_100 = e.ParaFrame[ParaFID].AdjVal2 == 0 ? 5500 : e.ParaFrame[ParaFID].AdjVal2;

                                tail_x = MulDiv(object_rect.right - object_rect.left, arrow_head_100, arrow_wide_100);
                                arrow_head_y = MulDiv(object_rect.bottom - object_rect.top, arrow_tail_100, arrow_wide_100);

                                // The eight points trace the arrow clockwise from the shaft's
                                // top-left. With the numbers above they are (L,T+25),
                                // (L+165,T+25), (L+165,T), (R,T+50), (L+165,B), (L+165,B-25),
                                // (L,B-25). Point 7 repeats point 0 to close the outline.
                                Points[0].X = Points[7].X = object_rect.left;
                                Points[0].Y = Points[7].Y = object_rect.top + arrow_head_y;

                                Points[1].X = Points[0].X + tail_x;
                                Points[1].Y = Points[0].Y;

                                Points[2].X = Points[1].X;
                                Points[2].Y = object_rect.top;

                                Points[3].X = object_rect.right;
                                Points[3].Y = object_rect.top + (object_rect.bottom - object_rect.top) / 2;

                                Points[4].X = Points[1].X;
                                Points[4].Y = object_rect.bottom;

                                Points[5].X = Points[0].X + tail_x;
                                Points[5].Y = object_rect.bottom - arrow_head_y;

                                Points[6].X = object_rect.left;
                                Points[6].Y = object_rect.bottom - arrow_head_y;

            OurPolygon(gr, UsePen, clrBackColor, pen, Points);

                        }


                    // The pen was created for this branch only, so it is disposed here. The
                    // rectangle branch creates and disposes its own pens.
                    pen.Dispose();
                }
                else
                {
                        // The plain fill uses the same rule as UsePen above. It starts one unit
                        // right of and below the frame's top-left, so it does not cover the top
                        // and left border lines drawn afterwards.
                        if (e.ParaFrame[ParaFID].FillPattern > 0 && clrBackColor != PageColor())
                        {
                            RECT FillRect = object_rect;
                            FillRect.top++; FillRect.left++;
                            OurFillRectangle(gr, clrBackColor, FillRect);
                        }

                            // A picture fill is stretched over the whole frame rectangle and drawn
                            // on top of any colour fill.
                            if (True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_HAS_PICT_FILL)
                                 && e.ParaFrame[ParaFID].FillPict > 0)
                            {
                                PictOut(gr, object_rect.left, object_rect.top, object_rect.right - object_rect.left,
                                        object_rect.bottom - object_rect.top, e.ParaFrame[ParaFID].FillPict, 1, -1, true);
                            }

                        // The border is drawn only when the frame has a line width and the
                        // user-border flag. Vertical sides use the X conversion of the width and
                        // horizontal sides use the Y conversion, so each side's thickness matches
                        // its own axis resolution. A width that converts to zero is raised to 1.
                        if (e.ParaFrame[ParaFID].LineWdth > 0 && True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_USER_BORDER))
                        {
                            if (e.InPrinting) width = TwipsToUnitX(e.ParaFrame[ParaFID].LineWdth);
                            else width = TwipsToScrX(e.ParaFrame[ParaFID].LineWdth);
                            if (e.InPrintPreview && width < ScrToUnitX(1)) width = ScrToUnitX(1);
                            if (width <= 0) width = 1; //force a border line of Zero width to be minimum 1

                            if (width > 0)
                            {

                                DashStyle objectLineStyle = DashStyle.Solid;                   //DashedLine variable
                                if (True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_DASHEDLINE))        //DashedLine flag is true
                                {
                                    objectLineStyle = DashStyle.Dot;
                                    width = 1;
                                }

                                Pen pen = new Pen(e.ParaFrame[ParaFID].LineColor, width);
                            pen.DashStyle = objectLineStyle;
                            DrawShadowLine(gr, object_rect.left, object_rect.top, object_rect.left, object_rect.bottom, pen, null);
                            DrawShadowLine(gr, object_rect.right, object_rect.top, object_rect.right, object_rect.bottom, pen, null);
                            pen.Dispose();
                            }

                            if (e.InPrinting) width = TwipsToUnitY(e.ParaFrame[ParaFID].LineWdth);
                            else width = TwipsToScrY(e.ParaFrame[ParaFID].LineWdth);
                            if (e.InPrintPreview && width < ScrToUnitY(1)) width = ScrToUnitY(1);
                            if (width <= 0) width = 1; //force a border line of Zero width to be minimum 1

                            if (width > 0)
                            {

                                DashStyle objectLineStyle = DashStyle.Solid;                   //DashedLine variable
                                if (True(e.ParaFrame[ParaFID].flags & (int)ParaFrame.FlagsEnum.OPF_DASHEDLINE))        //DashedLine flag is true
                                {
                                    objectLineStyle = DashStyle.Dot;
                                    width = 1;
                                }

                            Pen pen = new Pen(e.ParaFrame[ParaFID].LineColor, width);
                            pen.DashStyle = objectLineStyle;            //set dashed/solid line
                            DrawShadowLine(gr, object_rect.left, object_rect.top, object_rect.right, object_rect.top, pen, null);
                            DrawShadowLine(gr, object_rect.left, object_rect.bottom, object_rect.right, object_rect.bottom, pen, null);
                            pen.Dispose();
                            }

                        }
                    return true;
                }
                return true;
             }

        //+++++
        internal void DrawRuler(bool CanPostpone)
        {
            DrawHRuler(CanPostpone);
            DrawVRuler(CanPostpone);
        }
        //++++++

        //   * Draw/Blt the content of Pend Picts to e.hBufDC. "Pend Picts" are the pict fonts that need to
        //   * be displayed before the buffer is BLT-ed. For each item in the "Pend Picts", the function
        //   * will copy the picture to hMemDC and blt from there to the buffer.

        internal void DrawScrPicts(Graphics gr)
        {
            // Each pending picture is rendered into its own bitmap. The bitmap is as wide as one
            // copy times the repeat count and as tall as the pending entry. Metafile images get a
            // page-colour background first, so transparent areas do not show whatever the new
            // bitmap held.
            for (int pf = 0; pf < e.TotalPendPicts; pf++)
            {
                int x, y;
                int PictId = e.PendPict[pf].pict;
                int wide = e.PendPict[pf].width * e.PendPict[pf].count;
                Bitmap bmp = new Bitmap(wide, e.PendPict[pf].height, e.TerGr);
                Graphics doubleGr = Graphics.FromImage(bmp);

                x = y = 0;
                // Control pictures are drawn at their pending x/y inside the bitmap and are not
                // blitted. Other pictures are drawn at 0,0 in the bitmap, then copied to the
                // buffer DC at their pending position.
                if (IsControl(PictId))
                {
                    x = e.PendPict[pf].x;
                    y = e.PendPict[pf].y;
                }

                if (e.TerFont[PictId].ImageType == ImageFormat.Wmf.Guid
                    || e.TerFont[PictId].ImageType == ImageFormat.Emf.Guid)
                        doubleGr.FillRectangle(new SolidBrush(PageColor()),
                                               new Rectangle(0, 0, wide, e.PendPict[pf].height));
                PictOut(doubleGr, x, y, e.PendPict[pf].width,
                        e.PendPict[pf].height, PictId, e.PendPict[pf].count, e.PendPict[pf].LineNo, true);
                if (!IsControl(PictId))
                {
                    // The GDI bitmap handle is selected into the memory DC only for the BitBlt.
                    // The previous object is reselected before the handle is deleted, since
                    // deleting a bitmap that is still selected into a DC fails.
                    IntPtr hBmp = bmp.GetHbitmap();
                    IntPtr hTempBmp = Win32.SelectObject(e.hMemDC, hBmp);
                    Win32.BitBlt(e.hBufDC, e.PendPict[pf].x, e.PendPict[pf].y, wide, e.PendPict[pf].height,
                        e.hMemDC, 0, 0, SRCCOPY);
                    Win32.SelectObject(e.hMemDC, hTempBmp);
                    Win32.DeleteObject(hBmp);
                    doubleGr.Dispose();
                    bmp.Dispose();
                }
            }
            return;
        }

        //+++++++++++
        // draw Section Line Numbers
        internal bool DrawSectLineNbr(Graphics gr, int row, int x, int y,
                                     int BaseHeight, bool OnLeftMargin)
        {
            int num = 0;
            int width = 0;
            int oldBkColor = 0;

            dm("DrawSectLineNbr");
            // Flow falls back from the section's setting to the document's, then to page flow.
            // Page flow draws only on the left-margin call. Left flow draws only on the call that
            // is not on the left margin.
            int sect = e.frame[e.CurFrame].sect;
            int flow = e.TerSect[sect].flow;
            if (flow == 0) flow = e.DocTextFlow;
            if (flow == 0) flow = (int)TerWord5.TEXT_FLOW_PAGE;

            if (flow != (int)TerWord5.TEXT_FLOW_LEFT
                || !OnLeftMargin)
            {
                if (flow == (int)TerWord5.TEXT_FLOW_PAGE && !OnLeftMargin)
                    return true;
                int TextFlowFlag;
                
                // The row number counts rows from the section start (SectLine) plus this row, made
                // 1-based.
                int TotalRows = e.SectLine + row + 1;	// true row count
                int LineStep = e.TerSect[sect].LineStep;

                if (TotalRows % LineStep > 0) return true;
                string Secnbr = TotalRows.ToString();

            if (IsDefLangRtl()) TextFlowFlag = SECT_NBR_RTL_FLAG; else TextFlowFlag = 0;

                SetFont(gr, (ushort)num, 'T');

                int nlen = Secnbr.Length;
                // The number's pixel width is summed per character with font 0, the font set just
                // above, so page-flow numbers can be right-aligned against x.
                for (int i = 0; i < nlen; i++)
                    width += LwrCharWidth(num, !e.InPrinting, Secnbr[i]);

                // In page flow the number ends 360 twips left of x. In other flows it starts 360
                // twips right of x, pulled back on screen by the right margin when borders show in
                // left flow.
                if (flow == (int)TerWord5.TEXT_FLOW_PAGE)
                {
                    x -= (e.InPrinting ? TwipsToUnitX(360) : TwipsToScrX(360));
                    x -= width;
                }
                else
                {
                    x += (e.InPrinting ? TwipsToUnitX(360) : TwipsToScrX(360));
                    if (!e.InPrinting && flow == (int)TerWord5.TEXT_FLOW_LEFT
                        && e.BorderShowing)
                        x -= (int)(e.TerSect[sect].RightMargin * e.ScrResX);
                }

                // y is moved from the row's top-based position down to the baseline of font 0,
                // using the printer or the screen font metrics to match the output device.
                if (e.InPrinting)
                {
                    y = y + BaseHeight - e.PrtFont[num].BaseHeight + e.PrtFont[num].BaseHeightAdj;
                }
                else
                {
                    y = y + BaseHeight - e.TerFont[num].BaseHeight + e.TerFont[num].BaseHeightAdj;
                }
                y += e.ScrYOffset;

                // When printing, the background mode is made transparent just for this call and
                // then restored to the value returned.
                if (e.InPrinting) oldBkColor = SetBkMode(gr, TRANSPARENT);

                ExtTextOut(gr, x, y, TextFlowFlag, Secnbr.ToCharArray(), nlen, null);
                if (e.InPrinting) SetBkMode(gr, oldBkColor);
            }
            return true;
        }
        //   ^^^^^^^^^^^
        internal bool DrawShadowBox(Graphics gr, int x1, int y1, int x2, int y2,
                                    Pen hSolidPen, Pen hShadowPen)
        {
            // Top and left edges use the solid pen and bottom and right edges use the shadow pen,
            // giving a raised-box look. No second shadow is drawn for any edge.
            DrawShadowLine(gr, x1, y1, x2, y1, hSolidPen, null);
            DrawShadowLine(gr, x1, y2, x2, y2, hShadowPen, null);
            DrawShadowLine(gr, x1, y1, x1, y2, hSolidPen, null);
            DrawShadowLine(gr, x2, y1, x2, y2, hShadowPen, null);
            return true;
        }

        //++++++++++
        internal bool DrawShadowLine(Graphics gr, int x1, int y1, int x2, int y2, Pen SolidPen, Pen ShadowPen)
        {
            // When an operation DC is open, the line is drawn through GDI pen handles instead of
            // the Graphics object.
            if (OpDCIsOpen(gr)) return DrawShadowLine32(gr, x1, y1, x2, y2, SolidPen, ShadowPen);

            OurDrawLine(gr, SolidPen, x1, y1, x2, y2);
            if (True(ShadowPen))
            {
                // When the shadow pen equals the solid pen, only the constant coordinate of a
                // horizontal or vertical line moves by one, which doubles its thickness. A
                // different shadow pen instead offsets the whole line one unit right and down.
                if (SolidPen == ShadowPen)
                {
                    if (x1 == x2) x1 = x2 = x1 + 1;
                    if (y1 == y2) y1 = y2 = y1 + 1;
                }
                else
                {
                    x1++; x2++; y1++; y2++;
                }
                OurDrawLine(gr, ShadowPen, x1, y1, x2, y2);
            }
            return true;
        }

        //+++++++++
        internal bool DrawShadowLine32(Graphics gr, int x1, int y1, int x2, int y2,
                                     Pen SolidPen, Pen ShadowPen)
        {
            // Converts the managed pens into GDI pens, draws the solid line, then optionally the
            // shadow line offset one unit right and down. It restores the original pen before
            // deleting the created pens. The operation DC is released only when the _OPF_OPEN flag
            // is set.
            IntPtr hpen = IntPtr.Zero;
            IntPtr hdc = GetOpDC(gr);
            IntPtr hSolidPen = ExtCreatePen(SolidPen);
            IntPtr hOldPen = SelectObject(hdc, hSolidPen);
            OurMoveToEx(hdc, x1, y1, IntPtr.Zero);
            OurLineTo(hdc, x2, y2);

            if (True(ShadowPen))
            {
                hpen = CreatePen(ShadowPen);
                SelectObject(hdc, hpen);
                x1++; x2++; y1++; y2++;
                OurMoveToEx(hdc, x1, y1, IntPtr.Zero);
                OurLineTo(hdc, x2, y2);
            }
            SelectObject(hdc, hOldPen);
            DeleteObject(hSolidPen);
            if (True(hpen)) DeleteObject(hpen);
            if (True(e.TerOpFlags2 & (int)OPFLAGS2._OPF_OPEN))
                ReleaseOpDC(gr);
            return true;
        }
        //   ^^^^^^^^^^^^

        //++++++++++
        internal bool DrawTrackingLine(Graphics gr, int x, int y, int height)
        {
            // Indent is in twips: the tracking bar sits 45 twips left of x, or exactly at x on
            // screen when page borders are hidden.
            int Indent = 45;

            dm("DrawTrackingLine");
            // The bar is drawn only while the TF7_SHOW_TRACKING_LINE bit is clear and changes are
            // not hidden.
            if (!True(e.TerFlags7 & tf7.TF7_SHOW_TRACKING_LINE))
            {
                if (e.HideChanges) return true;

                if (!e.InPrinting && !e.BorderShowing)
                    Indent = 0;

                x -= (e.InPrinting ? TwipsToUnitX(Indent) : TwipsToScrX(Indent));

                DrawShadowLine(gr, x, y, x, y + height, Pens.Black, null);
            }
            return true;
        }

        //++++++++++++++++++++++++++++++++++++++++++++++++
        internal bool DrawUserDrawing(Graphics gr, Point[] pt, int PointCount, int ParaFID,
                                   bool fill, Color BackColor, bool UsePen, Pen pen, bool draw)
        {
            int p = 0;
            bool r = false;
            bool IsOpenDC = false;
            bool failed = false;
            IntPtr hdc = IntPtr.Zero;
            GraphicsPath ThePath = null;
            int[] segment = e.ParaFrame[ParaFID].pSegment;
            int SegmentCount = e.ParaFrame[ParaFID].SegmentCount;

            if (segment == null || segment.Length < SegmentCount) return false;
            if (PointCount == 0) return true;

            // Only the drawing pass uses a GDI path on an open operation DC. The validating pass
            // always builds a throw-away GraphicsPath, so it never touches the DC.
            if (draw && OpDCIsOpen(gr))
            {
                hdc = GetOpDC(gr);
                IsOpenDC = true;
            }

            if (IsOpenDC)
                Win32.BeginPath(hdc);
            else
                ThePath = new GraphicsPath();

            Point curPt = pt[0];

            for (int seg = 0; seg < SegmentCount && !failed; seg++)
            {
                // The high byte of each segment entry holds the command code. Each command
                // consumes points in order: move and line take one, a curve takes three.
                int code = segment[seg] & 0xFF00;
                if (code == (int)POINT.POINT_CODE_END) break;

                switch (code)
                {
                    // With a GraphicsPath, a move adds nothing. It only advances p, so the next
                    // line or curve starts from the moved-to point through curPt.
                    case (int)POINT.POINT_CODE_MOVE_TO:
                        if (p >= PointCount) { failed = true; break; }
                        if (IsOpenDC)
                            Win32.MoveToEx(hdc, pt[p].X, pt[p].Y, IntPtr.Zero);
                        p++;
                        break;

                    case (int)POINT.POINT_CODE_LINE:
                        if (p >= PointCount) { failed = true; break; }
                        if (IsOpenDC)
                            Win32.LineTo(hdc, pt[p].X, pt[p].Y);
                        else
                           ThePath.AddLine(curPt, pt[p]);
                        p++;
                        break;

                    case (int)POINT.POINT_CODE_CURVE:
                        // A curve needs three points starting at p. Example: with PointCount 5 and
                        // p 2, 2 + 2 = 4 is still in range; with p 3 it fails.
                        if (p + 2 >= PointCount) { failed = true; break; }
                        if (IsOpenDC)
                        {
                            OP_POINT[] oppt = new OP_POINT[3];
                            for (int i = 0; i < 3; i++)
                            {
                                oppt[i].x = pt[p + i].X;
                                oppt[i].y = pt[p + i].Y;
                            }
                            Win32.PolyBezierTo(hdc, oppt, 3);
                        }
                        else
                            ThePath.AddBezier(curPt, pt[p], pt[p+1], pt[p+2]);
                        p += 3;
                        break;

                    case (int)POINT.POINT_CODE_CLOSE:
                        if (IsOpenDC)
                            Win32.CloseFigure(hdc);
                        else
                        ThePath.CloseFigure();
                        break;

                    default:
                        // Entries that are not a recognised command are skipped. Any entry whose
                        // value is at or below the end code, yet matched no case above, marks the
                        // path as failed.
                        if (segment[seg] > (int)POINT.POINT_CODE_BIT_MASK
                         || segment[seg] > (int)POINT.POINT_CODE_BIT_MASK1)
                            continue;
                        if (segment[seg] <= (int)POINT.POINT_CODE_END)
                            failed = true;
                        continue;
                }
                if (failed) break;
                // curPt tracks the last consumed point, so the next managed line or Bezier
                // continues from it.
                if (p > 0)
                {
                    curPt = pt[p - 1];
                }
            }

            if (!failed)
            {
                if (draw)
                {
                    if (IsOpenDC)
                    {
                        Win32.EndPath(hdc);
                        // The GDI path is stroked and filled in one call. The pen is passed only
                        // when UsePen is set.
                        StrokeAndFillPath(hdc, fill, BackColor, UsePen ? pen : null);
                    }
                    else
                    {
                        if (fill)
                        {
                            SolidBrush brush = new SolidBrush(BackColor);
                            gr.FillPath(brush, ThePath);
                            brush.Dispose();
                        }
                        if (UsePen && pen != null)
                        {
                            gr.DrawPath(pen, ThePath);
                        }
                    }
                }
                r = true;
            }

            // The open DC is released, or the GraphicsPath disposed, on both success and failure.
            if (IsOpenDC)
                ReleaseOpDC(gr);
            else
                ThePath.Dispose();
            return r;
        }
        //   ^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^^
        internal bool DrawVertComment(Graphics gr, int id)
        {
            int line_width = 0;
            int fnt_height;
            int WordWidth;
            int width;
            int fnt = e.story[id].FontId;
            string nm_color = "";
            IntPtr hOldFont = IntPtr.Zero;
            // Sixty twips of top offset put the label and text a little below the story box's top
            // edge.
            int yOffset = e.InPrinting ? TwipsToUnitX(60) : TwipsToScrX(60);
            if (e.InPrinting) fnt_height = e.PrtFont[fnt].height;
            else fnt_height = e.TerFont[fnt].height;

            int x = e.story[id].x + e.story[id].width;

            int MaxWidth = e.story[id].TextWidth;
            Color dc_old_bgcolor = SetBkColor(gr, e.CommentBkColor);
            // The comment font is used only for the label. The story's own FontId is reselected
            // before the body text is measured and drawn.
            fnt = CreateCommentFont(gr, id, true);
            hOldFont = OurSetFont(gr, e.InPrinting ? e.PrtFont[fnt].hFont : e.TerFont[fnt].hFont);
            nm_color = string.Format("[{0}{1}]:  ", e.story[id].AuthorInit, e.story[id].num);

            char[] nmtmp = nm_color.ToCharArray();

            ExtTextOut(gr, x, e.story[id].y + yOffset, 0, nmtmp, nm_color.Length, null);

            int CursorOffset = e.story[id].NumPixLen;

            int charid = 0;
            fnt = e.story[id].FontId;
            OurSetFont(gr, e.InPrinting ? e.PrtFont[fnt].hFont : e.TerFont[fnt].hFont);
            while (true)
            {
                // GetCommentWordLen returns how many characters the next word spans, or zero or
                // less when the text is exhausted. It also returns the word's width and the
                // advance it takes in the column.
                width = GetCommentWordLen(gr, e.story[id].text, charid, fnt, MaxWidth, out WordWidth, out line_width);
                if (width <= 0)
                    break;
                string TempText = "";
                TempText = e.story[id].text.Substring(charid, width);

                // A word that would run past MaxWidth starts a new column one font height to the
                // left, unless it is already the first word in its column. Example: offset 90,
                // word 20, MaxWidth 100 wraps, so x drops by fnt_height and the offset resets to
                // 0.
                if (CursorOffset + WordWidth > MaxWidth && CursorOffset > 0)
                {
                    x -= fnt_height;
                    CursorOffset = 0;
                }

                int y = e.story[id].y + yOffset + CursorOffset;

                char[] nmtm = TempText.ToCharArray();
                ExtTextOut(gr, x, y, 0, nmtm, width, null);
                CursorOffset += line_width;
                charid += width;

                if (width > 0)
                {
                    // A word ending in a carriage return, a line feed or the paragraph character
                    // forces a new column after it is drawn.
                    if (e.story[id].text[charid - 1] == '\r'
                     || e.story[id].text[charid - 1] == '\n'
                     || e.story[id].text[charid - 1] == e.ParaChar)
                    {
                        x -= fnt_height;
                        CursorOffset = 0;       //newline
                    }
                }
            }
            // The previous background colour and font are restored, so later text output on gr is
            // not affected.
            SetBkColor(gr, dc_old_bgcolor);
            OurSetFont(gr, hOldFont);
            return true;
        }

        //++++
        internal void DrawVRuler(bool CanPostpone)
        {
            int vc, y, height, DrawHeight, DrawWidth;
            int res;
            RECT DestRect;

            // The ruler is drawn only when it is shown and no operation DC is open. The whole
            // ruler is painted into an off-screen bitmap and copied to the screen in one
            // DrawImage, which avoids flicker.
            if (e.ShowVRuler && !OpDCIsOpen(e.TerGr))
            {
                res = e.ScrResY;
                height = e.VRulerRect.bottom - e.VRulerRect.top;
                if (height > 0)
                {
                    TerResetClipRgn();

                    DestRect.left = 0;
                    DestRect.right = DestRect.left + (e.VRulerRect.right - e.VRulerRect.left);

                    // DestRect is in the window's scrolled coordinates. Its top is the window
                    // origin shifted by the gap between the ruler's and the text window's tops,
                    // and the translate transform below maps that top to bitmap row 0.
                    DestRect.top = e.TerWinOrgY - (e.TerWinRect.top - e.VRulerRect.top);
                    DestRect.bottom = DestRect.top + height; 
                    
                    RECT CanvasRect;
                    Brush brBkgd;

                    Bitmap offScreenBitmap = new Bitmap(DestRect.right - DestRect.left + 1, DestRect.bottom - DestRect.top + 1, e.TerGr);
                    Graphics workingGraphics = Graphics.FromImage(offScreenBitmap);
                    workingGraphics.ResetTransform();                                                       //clear all transformation
                    workingGraphics.TranslateTransform(-DestRect.left, -DestRect.top);                  //move to the region the dirty rectangle needs to be copied back
                    SetTextColor(workingGraphics, Color.Black);
                    SetBkMode(workingGraphics, TRANSPARENT);

                    Pen pen = Pens.Black;
                    Pen bgpen = Pens.White;

                    if (IsSameColor(e.TextDefBkColor, tc.CLR_WHITE)) brBkgd = Brushes.White;
                    else brBkgd = new SolidBrush(e.TextDefBkColor);

                    workingGraphics.FillRectangle(brBkgd, new Rectangle(DestRect.left, DestRect.top,
                                          DestRect.right + 2 - DestRect.left, DestRect.bottom + 1 - DestRect.top));

                    if (!IsSameColor(e.TextDefBkColor, tc.CLR_WHITE)) brBkgd.Dispose();

                    int canva_top;
                    int canvas_height;

                    // In wrapped page mode (not fitted), y is the page top, vc is where the text
                    // area begins and DrawWidth is the text-area height. Example: res 96, PgHeight
                    // 11, margins 1 and 1 give DrawHeight 1056, vc = y + 96 and DrawWidth 864 when
                    // headers or borders show. Otherwise the margins are removed from DrawHeight
                    // and vc = y. Outside page mode the whole window height is used.
                    if (e.TerArg.WordWrap && e.TerArg.PageMode && !e.TerArg.FittedView)
                    {
                        y = (e.CurPage == e.FirstFramePage) ? 0 : e.frame[e.FirstPage2Frame].y;
                        if (e.BorderShowing)
                            y += UnitToScrY(e.TopBorderHeight);
                        int ts = e.PageInfo[e.CurPage].TopSect;
                        DrawHeight = (int)(e.TerSect1[ts].PgHeight * res);
                        if (e.ViewPageHdrFtr || e.BorderShowing)
                        {
                            vc = y + (int)(e.TerSect[ts].TopMargin * res);
                            DrawWidth = DrawHeight - (int)(res * (e.TerSect[ts].TopMargin + e.TerSect[ts].BotMargin));
                        }
                        else
                        {
                            DrawHeight -= (int)(res * (e.TerSect[ts].TopMargin + e.TerSect[ts].BotMargin));
                            vc = y;
                            DrawWidth = DrawHeight;
                        }
                        canva_top = y;
                        canvas_height = DrawHeight;
                    }
                    else
                    {
                        canva_top = y = vc = e.TerWinOrgY;
                        DrawWidth = canvas_height = DrawHeight = e.TerWinHeight;
                    }
                    int fsize = e.RulerFontHeight / 2;
                    Brush brCanvas = (e.ToolbarBrush != null) ? e.ToolbarBrush : Brushes.LightGray;

                    // Strips above and below the page's extent are painted in the toolbar colour,
                    // or light gray when there is none. Each strip is clipped to DestRect, so only
                    // the part inside the ruler is filled.
                    if (canva_top > DestRect.top)
                    {
                        CanvasRect = DestRect;
                        if (canva_top < CanvasRect.bottom) CanvasRect.bottom = canva_top;
                        workingGraphics.FillRectangle(brCanvas, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));
                    }

                    if (canva_top + canvas_height < DestRect.bottom)
                    {
                        CanvasRect = DestRect;
                        if (canva_top + canvas_height > CanvasRect.top) CanvasRect.top = canva_top + canvas_height;
                        workingGraphics.FillRectangle(brCanvas, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));
                    }

                    // Both margin bands are grey. The first runs from the page top to the text
                    // top, and the second from the text bottom (vc + DrawWidth) to the page
                    // bottom. They are painted only when the top margin is part of the drawn
                    // height.
                    if (vc > y)
                    {
                        CanvasRect = DestRect;
                        CanvasRect.top = y;
                        CanvasRect.bottom = vc;
                        workingGraphics.FillRectangle(Brushes.Gray, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));
                    }

                    if (vc > y)
                    {
                        CanvasRect = DestRect;
                        CanvasRect.top = vc + DrawWidth;
                        CanvasRect.bottom = y + DrawHeight;
                        workingGraphics.FillRectangle(Brushes.Gray, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));
                    }

                    // Narrow strips of half the ruler font height, in the canvas colour, edge the
                    // page area on the left and right. The markers are drawn between them.
                    CanvasRect = DestRect;
                    CanvasRect.top = y;
                    CanvasRect.bottom = CanvasRect.top + DrawHeight;
                    CanvasRect.right = fsize;
                    workingGraphics.FillRectangle(brCanvas, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));

                    CanvasRect.right = DestRect.right;                  
                    CanvasRect.left = CanvasRect.right - fsize - 1;  
                    workingGraphics.FillRectangle(brCanvas, new Rectangle(CanvasRect.left, CanvasRect.top, CanvasRect.right - CanvasRect.left + 2, CanvasRect.bottom - CanvasRect.top + 1));

                    // The markers are drawn twice from the text top vc: once toward the page
                    // bottom in the regular ruler font, and once toward the page top in the bold
                    // ruler font.
                    DrawVRulerMarkers(workingGraphics, DestRect.left + fsize, vc, y + DrawHeight,
                                      e.RulerFont, pen, bgpen);
                    DrawVRulerMarkers(workingGraphics, DestRect.left + fsize, vc, y, e.RulerFontBold,
                                      pen, bgpen);
                    SetBkMode(workingGraphics, OPAQUE);

                    // The bitmap is copied back at the ruler's position in window coordinates,
                    // computed the same way as DestRect.top. The 1-pixel extra width and height
                    // match the bitmap's size.
                    int oforgx = e.TerWinOrgX - (e.TerWinRect.left - e.VRulerRect.left);
                    int oforgy = e.TerWinOrgY - (e.TerWinRect.top - e.VRulerRect.top);
                    int widthh = DestRect.right - DestRect.left + 1;
                    int heightt = DestRect.bottom - DestRect.top + 1;

                    e.TerGr.DrawImage(offScreenBitmap,
                                    new Rectangle(oforgx, oforgy, widthh, heightt),   //destination rectangle
                                    new Rectangle(0, 0, widthh, heightt),   //source rectangle
                                    GraphicsUnit.Pixel);                            //units of measure

                    workingGraphics.Dispose();
                    offScreenBitmap.Dispose();

                    TerResetClipRgn();

                    // Clearing the pending flag and recording the page tells other code that the
                    // ruler now matches the current page.
                    e.VRulerPending = false;
                    e.VRulerPage = e.CurPage;
                    return;
                }
            }
        }

    }
}

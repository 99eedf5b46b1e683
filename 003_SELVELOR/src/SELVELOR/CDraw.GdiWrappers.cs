/*
 * Wraps drawing calls for a rendering class, adjusting coordinates before anything reaches GDI+ or
 * a native device context. Most shape and text methods first ask OpDCIsOpen whether gr has an open
 * native context. If so they route to native-style helpers; if not they draw through Graphics with
 * a temporary SolidBrush that is disposed right after use. Line, point and text methods map x
 * through RtlX for right-to-left screen segments and rotate points with FrameRotateX/FrameRotateY
 * unless tc.OSCanRotate, all reading shared state in e (current frame, segment, angle, printing
 * flag). PaintBkPict paints the background picture, sending WMF pictures through an offscreen
 * bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// Converts a twips thickness into device units: printer units through TwipsToUnitX when
        /// printing, screen pixels through TwipsToScrX otherwise. The final width is also returned
        /// in pDeviceThick so the caller knows the thickness actually used, and Color.Empty is
        /// drawn as black.
        /// </summary>
        internal Pen OurCreatePen(int TwipsThick, Color color, out int pDeviceThick)
        {
            int Tmp;

            if (e.InPrinting)
            {
                Tmp = TwipsToUnitX(TwipsThick);
            }
            else
            {
                Tmp = TwipsToScrX(TwipsThick);
            }

            // A thin line whose width converts to 0 device units would give a zero-width pen, so
            // the width is raised to 1 to keep it visible.
            if (Tmp < 1)
            {
                Tmp = 1;  /* Must have a poen */
            }

            pDeviceThick = Tmp;

            if (color == Color.Empty)
            {
                color = Color.Black;
            }

            return new Pen(color, Tmp);
        }

        internal void OurDrawImage(Graphics gr, Image image, int DestX, int DestY, int DestWidth, int DestHeight)
        {
            int x1, x2;

            // Mirrors only when the current segment index is inside pScrSeg. Both edges are
            // mirrored and then reordered, because mirroring reverses left and right. Example: if
            // 100 maps to 400 and 150 maps to 350, the swap gives DestX 350 and width 50.
            if (True(e.ScrRtl) && True(e.pScrSeg) && e.CurScrSeg < e.TotalScrSeg)
            {
                x1 = RtlX(DestX, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                x2 = RtlX(DestX + DestWidth, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                if (x2 < x1)
                    SwapInts(ref x1, ref x2);
                DestX = x1;
                DestWidth = x2 - x1;
            }

            if (e.ScrFrameAngle == 0)
            {
                gr.DrawImage(image, new Rectangle(DestX, DestY, DestWidth, DestHeight));
                return;
            }

            RECT rect;
            RECT temp;

            rect.left = DestX;
            rect.right = DestX + DestWidth;
            rect.top = DestY;
            rect.bottom = DestY + DestHeight;
            // In a rotated frame the rectangle corners are rotated, and the smaller coordinate of
            // each pair becomes the new top-left. Width and height stay as given, so the image is
            // moved to its new place but not turned.
            FrameRotateRect(ref rect, e.CurFrame);
            temp.left = rect.left < rect.right ? rect.left : rect.right;
            temp.top = rect.top < rect.bottom ? rect.top : rect.bottom;
            gr.DrawImage(image, new Rectangle(temp.left, temp.top, DestWidth, DestHeight));
        }

        internal void OurDrawLine(Graphics gr, Pen pen, int x1, int y1, int x2, int y2)
        {
            int nx1, nx2, ny1, ny2;

            // Draws directly when no coordinate change is needed: either the OS rotates or the
            // frame is unrotated, and the screen is not right-to-left.
            if ((tc.OSCanRotate || e.ScrFrameAngle == 0) && !e.ScrRtl)
            {
                gr.DrawLine(pen, x1, y1, x2, y2);
                return;
            }

            if (e.ScrRtl)
            {
                // Without a segment array, a default tc.StrLineSeg is passed to RtlX.
                x1 = RtlX(x1, 0, e.CurFrame, True(e.pScrSeg) ? e.pScrSeg[e.CurScrSeg] : new tc.StrLineSeg());
                x2 = RtlX(x2, 0, e.CurFrame, True(e.pScrSeg) ? e.pScrSeg[e.CurScrSeg] : new tc.StrLineSeg());
            }

            // When the OS can rotate, only the RTL mapping is applied here. Otherwise each
            // endpoint is rotated by hand, and both x and y feed each rotated coordinate.
            if (tc.OSCanRotate)
            {
                nx1 = x1;
                ny1 = y1;
                nx2 = x2;
                ny2 = y2;
            }

            else
            {
                nx1 = FrameRotateX(x1, y1, e.CurFrame);
                ny1 = FrameRotateY(x1, y1, e.CurFrame);
                nx2 = FrameRotateX(x2, y2, e.CurFrame);
                ny2 = FrameRotateY(x2, y2, e.CurFrame);
            }

            gr.DrawLine(pen, nx1, ny1, nx2, ny2);
        }

        internal void OurDrawRectangle(Graphics gr, Pen pen, int x, int y, int width, int height)
        {
            // Uses the native-style Rectangle helper while a device context is open on gr, and
            // GDI+ otherwise.
            if (OpDCIsOpen(gr))
            {
                Rectangle(gr, pen, x, y, width, height);
            }

            else
            {
                gr.DrawRectangle(pen, x, y, width, height);
            }
        }

        /// <summary>
        /// Returns the DrawText result on the native path; the GDI+ path always returns 1.
        /// </summary>
        internal int OurDrawString(Graphics gr, string str, Font font, Color color, Rectangle rect)
        {
            if (OpDCIsOpen(gr))
            {
                return DrawText(gr, str, font, color, ToRect(rect), 16);
            }

            Brush temp = new SolidBrush(color);
            gr.DrawString(str, font, temp, rect);
            temp.Dispose();
            return 1;
        }

        internal void OurEllipse(Graphics gr, bool fill, Color BrushColor, Pen pen, RECT rect)
        {
            if (OpDCIsOpen(gr))
            {
                Ellipse(gr, fill, BrushColor, pen, rect);
                return;
            }

            // The fill is done before the outline so the pen is drawn on top. A null pen gives a
            // fill only; fill false together with a null pen draws nothing.
            if (fill)
            {
                Brush temp = new SolidBrush(BrushColor);
                gr.FillEllipse(temp, ToRectangle(rect));
                temp.Dispose();
            }

            if (pen != null)
            {
                gr.DrawEllipse(pen, ToRectangle(rect));
            }
        }

        internal int OurExtTextOut(Graphics gr, int x, int y, int options, RECT rect, char[] txt, int count,
            int[] pDX)
        {
            int i;
            // RTL handling applies only when the screen is RTL and the current segment index lies
            // inside pScrSeg; later lines read e.pScrSeg[e.CurScrSeg] only when this is true.
            bool rtl = (e.ScrRtl && True(e.pScrSeg) && e.CurScrSeg < e.TotalScrSeg);
            char[] chr = new char[2];
            
            // Returns 1 without drawing when neither e.UseWin nor printing is set.
            if (!e.UseWin && !e.InPrinting)
            {
                return 1;
            }

            // With an empty or inverted clip rectangle, text is still drawn if it contains an
            // accent character; otherwise the method returns 0. Example: count 3 with no accent
            // characters gives 0.
            if (rect.right <= rect.left || rect.bottom <= rect.top)
            {
                if (count == 0)
                {
                    return 0;
                }

                for (i = 0; i < count; i++)
                {
                    if (IsAccentChar(txt[i]))
                    {
                        break;
                    }
                }

                if (i == count)
                {
                    return 0;
                }
            }

            // RECT is a struct, so RtlRect and FrameRotateRect change this copy and not the
            // caller's rect.
            RECT temp = rect;
            chr[0] = '\x00';

            // Date segments are not mirrored. For other RTL segments the start x, the clip
            // rectangle and a mirror character are taken from the current segment.
            if (rtl && !e.pScrSeg[e.CurScrSeg].IsDate)
            {
                x = RtlX(x, temp.right - temp.left, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                RtlRect(ref temp, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                chr[0] = e.pScrSeg[e.CurScrSeg].MirrorChar;
            }

            if (tc.OSCanRotate || e.ScrFrameAngle == 0)
            {
                bool seg_rtl = rtl ? e.pScrSeg[e.CurScrSeg].rtl : false;

                // A single character in a mirrored segment that is not RTL-reading is replaced by
                // the segment's mirror character.
                if (count == 1 && chr[0] != '\x00' && !seg_rtl)
                {
                    chr[1] = '\x00';
                    txt = chr;
                }

                // For RTL-reading segments the advance widths are reversed to match the characters
                // laid out from the right, and their total is kept in sum. Example: pDX {5,7,9}
                // gives pNDX {9,7,5} and sum 21.
                if (seg_rtl)
                {
                    int sum;
                    int[] pNDX = new int[count + 1];
                    COp.SIZE size;

                    sum = 0;

                    // With no characters there are no advances to reverse, so null is passed.
                    if (count <= 0)
                    {
                        return ExtTextOut(gr, x, y, options | ETO_RTLREADING, temp, txt, count, null);
                    }

                    for (i = 0; i < count; i++)
                    {
                        pNDX[i] = pDX[count - i - 1];
                        sum += pNDX[i];
                    }
                    
                    // The tolerance is 2 screen pixels, converted to printer units when printing,
                    // and the measured width is compared with sum within it.
                    int diff = 2;
                    GetTextExtentPoint(gr, e.TerFont[e.CurFmtId].hFont, txt.ToString(), count, out size);

                    if (e.InPrinting)
                    {
                        diff = ScrToUnitX(diff);
                    }

                    if (size.cx > sum + diff)
                    {
                        int ext_diff = (size.cx - sum) / count;
                    }

                    else if (size.cx < sum - diff)
                    {
                        int ext_diff = (sum - size.cx) / count;
                    }

                    return ExtTextOut(gr, x, y, options | ETO_RTLREADING, temp, txt, count, pNDX);
                }

                if (rtl && e.pScrSeg[e.CurScrSeg].rtl)
                {
                    options |= ETO_RTLREADING;
                }

                return ExtTextOut(gr, x, y, options, temp, txt, count, pDX);
            }
            else
            {
                // Without OS rotation, the start point and the clip rectangle are rotated by hand
                // before output.
                int x1 = FrameRotateX(x, y, e.CurFrame);
                int y1 = FrameRotateY(x, y, e.CurFrame);
                FrameRotateRect(ref temp, e.CurFrame);

                if (rtl && e.pScrSeg[e.CurScrSeg].rtl)
                {
                    options |= ETO_RTLREADING;
                }

                return ExtTextOut(gr, x1, y1, options, temp, txt, count, pDX);
            }
        }

        /// <summary>
        /// The native path uses BrushColor and the GDI+ path uses brush, so callers should pass a
        /// brush of the same color.
        /// </summary>
        internal void OurFillPolygon(Graphics gr, Brush brush, Color BrushColor, Point[] pt)
        {
            if (OpDCIsOpen(gr))
            {
                Polygon(gr, BrushColor, pt);
                return;
            }

            gr.FillPolygon(brush, pt);
        }

        internal void OurFillRectangle(Graphics gr, Color BrushColor, RECT rect)
        {
            if (OpDCIsOpen(gr))
            {
                // FillRect takes rect by ref, but rect is a copy of the argument, so the caller's
                // value is unchanged.
                FillRect(gr, BrushColor, ref rect);
                return;
            }
            
            Brush temp = new SolidBrush(BrushColor);
            gr.FillRectangle(temp, FromRect(rect));
            temp.Dispose();
        }

        internal bool OurLineTo(IntPtr hDC, int x, int y)
        {
            int nx;
            int ny;

            // Applies the same mapping as OurDrawLine to one point on a native handle. OurMoveToEx
            // uses identical rules, so both ends of a segment get the same transform.
            if ((tc.OSCanRotate || e.ScrFrameAngle == 0) && !e.ScrRtl)
            {
                return LineTo(hDC, x, y);
            }

            if (e.ScrRtl)
            {
                x = RtlX(x, 0, e.CurFrame, True(e.pScrSeg) ? e.pScrSeg[e.CurScrSeg] : new tc.StrLineSeg());
            }

            if (tc.OSCanRotate)
            {
                nx = x;
                ny = y;
            }
            else
            {
                nx = FrameRotateX(x, y, e.CurFrame);
                ny = FrameRotateY(x, y, e.CurFrame);
            }

            return LineTo(hDC, nx, ny);
        }

        /// <summary>
        /// Mirror of OurLineTo for setting the current position; pPt is passed through unchanged.
        /// </summary>
        internal bool OurMoveToEx(IntPtr hDC, int x, int y, IntPtr pPt)
        {
            int nx, ny;

            if ((tc.OSCanRotate || e.ScrFrameAngle == 0) && !e.ScrRtl)
            {
                return MoveToEx(hDC, x, y, pPt);
            }

            if (e.ScrRtl)
            {
                x = RtlX(x, 0, e.CurFrame, True(e.pScrSeg) ? e.pScrSeg[e.CurScrSeg] : new tc.StrLineSeg());
            }

            if (tc.OSCanRotate)
            {
                nx = x;
                ny = y;
            }
            else
            {
                nx = FrameRotateX(x, y, e.CurFrame);
                ny = FrameRotateY(x, y, e.CurFrame);
            }

            return MoveToEx(hDC, nx, ny, pPt);
        }

        internal void OurPolygon(Graphics gr, bool fill, Color BrushColor, Pen pen, Point[] pt)
        {
            if (OpDCIsOpen(gr))
            {
                Polygon(gr, fill, BrushColor, pen, pt);
                return;
            }

            // As in OurEllipse: fill first, then outline if a pen is given.
            if (fill)
            {
                Brush temp = new SolidBrush(BrushColor);
                gr.FillPolygon(temp, pt);
                temp.Dispose();
            }

            if (pen != null)
            {
                gr.DrawPolygon(pen, pt);
            }
        }

        internal void OurRestoreDC(Graphics gr, int RestoreId)
        {
            // Restores only when not printing, matching OurSaveDC, which saves nothing and gives
            // id 0 while printing.
            if (!e.InPrinting)
            {
                RestoreDC(gr, RestoreId);
            }
        }

        internal void OurRoundRect(Graphics gr, bool fill, Color BrushColor, Pen pen, RECT rect, int ArcWidth, int ArcHeight)
        {
            if (OpDCIsOpen(gr))
            {
                RoundRect(gr, fill, BrushColor, pen, rect, ArcWidth, ArcHeight);
                return;
            }

            Brush temp;
            bool rr_done = false;

            // The path runs clockwise from the top edge with four edges and four quarter arcs.
            // ArcWidth and ArcHeight are full arc diameters, so each straight edge is inset by
            // half of one. Example: left 0, right 100, ArcWidth 20 gives a top edge from 10 to 90
            // and a top-right arc box spanning x 80 to 100.
            try
            {
                GraphicsPath gp = new GraphicsPath();
                gp.AddLine(rect.left + ArcWidth / 2, rect.top, rect.right - ArcWidth / 2, rect.top);
                gp.AddArc(new Rectangle(rect.right - ArcWidth, rect.top, ArcWidth, ArcHeight), 270, 90);
                gp.AddLine(rect.right, rect.top + ArcHeight / 2, rect.right, rect.bottom - ArcHeight / 2);
                gp.AddArc(new Rectangle(rect.right - ArcWidth, rect.bottom - ArcHeight, ArcWidth, ArcHeight), 0, 90);
                gp.AddLine(rect.left + ArcWidth / 2, rect.bottom, rect.right - ArcWidth / 2, rect.bottom);
                gp.AddArc(new Rectangle(rect.left, rect.bottom - ArcHeight, ArcWidth, ArcHeight), 90, 90);
                gp.AddLine(rect.left, rect.bottom - ArcHeight / 2, rect.left, rect.top + ArcHeight / 2);
                gp.AddArc(new Rectangle(rect.left, rect.top, ArcWidth, ArcHeight), 180, 90);

                if (fill)
                {
                    temp = new SolidBrush(BrushColor);
                    gr.FillPath(temp, gp);
                    temp.Dispose();
                }

                if (pen != null)
                {
                    gr.DrawPath(pen, gp);
                }
                
                gp.Dispose();
                rr_done = true;
            }
            catch (Exception)
            {
            }

            // If any exception was thrown while building or drawing the path, rr_done stays false
            // and a plain rectangle is drawn instead.
            if (!rr_done)
            {
                if (fill)
                {
                    temp = new SolidBrush(BrushColor);
                    gr.FillRectangle(temp, ToRectangle(rect));
                    temp.Dispose();
                }
                
                if (pen != null)
                {
                    gr.DrawRectangle(pen, ToRectangle(rect));
                }
            }
        }

        internal void OurSaveDC(Graphics gr, out int id)
        {
            // id stays 0 when printing, and OurRestoreDC skips the restore in that case.
            id = 0;

            if (!e.InPrinting)
            {
                id = SaveDC(gr);
            }
        }

        /// <summary>
        /// Returns true when there is no background picture or painting finishes, and false when
        /// the WMF buffer or its Graphics cannot be created.
        /// </summary>
        internal bool PaintBkPict(Graphics gr)
        {
            RECT temp;
            temp = new RECT();
            Graphics buf_gr = null;
            Graphics out_gr = gr;

            /* For WMF pictures the background picture and image rectangle are
            * painted on a blank bitmap first, which is then copied to the
            * screen, so that the WMF comes out with a transparent background.
            */
            Bitmap buf = null;

            dm("PaintBkPict");

            if (e.BkPictId == 0)
            {
                return true;
            }

            /* Clear buffer if Wmf */
            if (e.TerFont[e.BkPictId].ImageType == ImageFormat.Wmf.Guid)
            {
                // The buffer is used only when the target is the window or back-buffer Graphics;
                // any other target is cleared and painted directly.
                if (gr == e.TerGr || gr == e.BufGr)
                {
                    if ((buf = new Bitmap(e.TerWinWidth, e.TerWinHeight, e.TerGr)) == null)
                    {
                        return false;
                    }

                    if ((buf_gr = Graphics.FromImage(buf)) == null)
                    {
                        return false;
                    }

                    out_gr = buf_gr;
                }

                // Clears the whole window area to the page color with an opaque ExtTextOut that
                // has no text, giving the picture a blank background.
                temp.left = temp.top = 0;
                temp.right = temp.left + e.TerWinWidth;
                temp.bottom = temp.top + e.TerWinHeight;
                SetBkColor(out_gr, PageColor());
                ExtTextOut(out_gr, 0, 0, ETO_OPAQUE, temp, null, 0, null);
            }

            if (out_gr == e.TerGr || out_gr == e.BufGr)
            {
                // The caret is hidden while the picture is painted onto window graphics and shown
                // again afterwards.
                if (e.CaretEnabled && !e.CaretHidden)
                {
                    HideCaret(e.hTerWnd);
                }

                BkPictOut(out_gr, e.TerWinOrgX, e.TerWinOrgY);

                if (e.CaretEnabled && !e.CaretHidden)
                {
                    ShowCaret(e.hTerWnd);
                }
            }

            else
            {
                // For any other target the window rectangle and origin are swapped for a
                // zero-origin rectangle of window size, so BkPictOut draws at 0,0. The saved
                // values are restored right after.
                RECT temp_rect;
                int org_x, org_y;
                temp_rect = e.TerWinRect;
                org_x = e.TerWinOrgX;
                org_y = e.TerWinOrgY;
                e.TerWinRect = temp;
                e.TerWinOrgX = e.TerWinOrgY = 0;
                BkPictOut(out_gr, 0, 0);
                e.TerWinRect = temp_rect;
                e.TerWinOrgX = org_x;
                e.TerWinOrgY = org_y;

                if (True(buf_gr) && True(buf))
                {
                    if (gr == e.TerGr || gr == e.BufGr)
                    {
                        if (e.CaretEnabled && !e.CaretHidden)
                        {
                            HideCaret(e.hTerWnd);
                        }

                        // Copies the buffer pixel for pixel to the window at its origin, with the
                        // caret hidden the same way as a direct paint.
                        gr.DrawImage(buf,
                            new Rectangle(e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight),
                            new Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight), GraphicsUnit.Pixel);

                        if (e.CaretEnabled && !e.CaretHidden)
                        {
                            ShowCaret(e.hTerWnd);
                        }
                    }
                }
            }

            // The buffer and its Graphics are disposed only after the copy, on every path that
            // reaches this point.
            if (True(buf_gr))
            {
                buf_gr.Dispose();
            }

            if (True(buf))
            {
                buf.Dispose();
            }

            return true;
        }
    }
}

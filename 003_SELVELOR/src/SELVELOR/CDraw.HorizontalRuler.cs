/*
 * Paints the horizontal ruler for the line returned by GetRulerLine, and draws table cell borders.
 * DrawHRuler first decides whether to draw now or only set e.RulerPending. If it draws, it builds
 * the whole ruler in an off-screen bitmap: background bands, number labels, tick marks, the
 * paragraph's tab stops, default-tab marks, indent markers and, when shown, the vertical-ruler
 * box. A single DrawImage then copies the bitmap into e.TerGr. While drawing, it registers drag
 * objects in e.DragObj whose hot rectangles use the same window coordinates as that copy. e.ScrRtl
 * is set from the ruler line, steers every RtlX mirroring step, and is cleared before DrawHRuler
 * returns. DrawHtmlCellBorder draws one cell's outer spacing borders and its standard edge lines
 * onto a Graphics supplied by the caller.
 */
using System.Drawing;

namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// CanPostpone lets the call be skipped while keystroke messages wait, but only if the
        /// ruler line's x still matches the last drawn one. Every early return except the
        /// OldDrawRuler hand-off and the ruler-off case leaves e.RulerPending true.
        /// </summary>
        internal void DrawHRuler(bool CanPostpone)
        {
            // Slot for the vertical-ruler drop zone. It stays -1 unless it is claimed below, and
            // its fields are filled in only in the ShowVRuler block near the end.
            int vRulerSlot = -1;
            int dropSlot;
            // Drag objects are registered only when this flag bit is clear; otherwise the ruler is
            // drawn with no hot zones.
            var showDrag = False(e.TerFlags7 & 32768);

            // With this flag bit set the whole job goes to OldDrawRuler and nothing below runs.
            if (True(e.TerFlags5 & 67108864))
            {
                OldDrawRuler(CanPostpone);
                return;
            }

            // With the ruler turned off nothing is drawn and the pending flag is left as it was.
            if (!e.TerArg.ruler) return;

            // Deferral case: with no engaged caret, no explicit repaint request, no
            // horizontal-scroll message and no active highlight, only the pending flag is set.
            if (!e.CaretEngaged && !e.RepaintRuler && e.MessageId != WM_HSCROLL && e.HilightType == 0)
            {
                e.RulerPending = true;
                return;
            }

            // postpone while keystrokes are waiting
            MSG msg;
            // Postponing is considered only when the ruler line's x equals e.RulerLineX from the
            // last draw, so a ruler whose line has moved is drawn at once.
            int rulerLine = GetRulerLine();
            if (CanPostpone && e.RulerLineX == e.text[rulerLine].x)
            {
                // A pending message with either id in the window's queue defers the draw and marks
                // it pending.
                if (PeekMessage(out msg, e.hTerWnd, 258, 258, 2) || PeekMessage(out msg, e.hTerWnd, 256, 256, 2))
                {
                    e.RulerPending = true;
                    return;
                }
            }

            // From here the ruler is drawn now, so both request flags are cleared. The section,
            // line x and paragraph format of the ruler line are recorded for the next call's
            // comparison and for the drawing below.
            e.RulerPending = e.RepaintRuler = false;
            e.RulerSection = GetSection(rulerLine);
            e.RulerLineX = e.text[rulerLine].x;
            e.CurPfmt = e.text[rulerLine].pfmt;

            // Runs before any slot is claimed below. Its arguments 5 and 9 bracket the type codes,
            // 5 to 9, that this method gives the drag objects it registers.
            DeleteDragObjects(5, 9);

            var scalex = e.ScrResX;
            int sect = GetSection(rulerLine);
            int rulerWidth;
            // rulerWidth is the right limit for labels and marks. With the border showing it
            // covers the full page width plus two border widths; otherwise only the width between
            // the margins. Example: scalex 96, PgWidth 8.5 and margins of 1 give (int)(96 * 6.5) =
            // 624.
            if (e.BorderShowing)
            {
                rulerWidth = (int)(scalex * e.TerSect1[sect].PgWidth) + 2 * UnitToScrX(e.LeftBorderWidth);
            }
            else
            {
                rulerWidth = (int)(scalex * (e.TerSect1[sect].PgWidth - e.TerSect[sect].LeftMargin - e.TerSect[sect].RightMargin));
            }
            // After this, rulerWidth is at least the visible window's right edge, so marks reach
            // the end of the ruler even when the page is narrower than the window.
            if (rulerWidth < e.TerWinOrgX + e.TerWinWidth)
            {
                rulerWidth = e.TerWinOrgX + e.TerWinWidth;
            }

            // A negative frame number falls back to frame 0. frme, the frame's x plus its left
            // spacing, is the screen x used as position zero for every label, tab and indent
            // below.
            int frameNo = GetFrame(rulerLine);
            if (frameNo < 0) frameNo = 0;
            e.CurFrame = frameNo;
            var frme = e.frame[frameNo].x + e.frame[frameNo].SpaceLeft;

            TerResetClipRgn();

            // rult is the ruler area in the scrolled text window's horizontal coordinates:
            // TerWinOrgX plus the ruler's offset from the text window's left and right edges. Its
            // top is 0 and its bottom is the ruler height.
            RECT rult = new RECT();
            rult.left = e.TerWinOrgX + ((e.RulerRect.left - e.TerWinRect.left));
            rult.right = e.TerWinOrgX + e.TerWinWidth + ((e.RulerRect.right - e.TerWinRect.right));
            var resWinWidth = rult.right - rult.left;
            rult.top = 0;
            rult.bottom = e.RulerRect.bottom - e.RulerRect.top;
            // rulerTop converts bitmap-local y values to window coordinates. It equals the y the
            // bitmap is copied to at the end, so hot rectangles built as rulerTop plus a local y
            // line up with the drawn symbols.
            var rulerTop = (e.TerWinOrgY + e.RulerRect.top) - e.TerWinRect.top;
            // The ruler is composed in this bitmap, one pixel larger than rult each way, and
            // reaches the screen only through the DrawImage at the end.
            var bitmap = new Bitmap(rult.right - rult.left + 1, rult.bottom - rult.top + 1, e.TerGr);
            var g = Graphics.FromImage(bitmap);
            {
                g.ResetTransform();
                // Shifting by -rult.left lets all drawing use window x values, with rult.left
                // landing on bitmap column 0.
                g.TranslateTransform(-rult.left, 0);
                SetTextColor(g, Color.Black);
                SetBkMode(g, 1);
                var penTxt = Pens.Black;
                var penRuler = Pens.White;

                OurSetFont(g, e.hRulerFont);
                Brush brush;
                // A white background uses the stock brush, which must not be disposed. Only a
                // SolidBrush created for another colour is disposed, which is why the same colour
                // test is repeated after the fill.
                if (IsSameColor(e.TextDefBkColor, tc.CLR_WHITE))
                {
                    brush = Brushes.White;
                }
                else
                {
                    brush = new SolidBrush(e.TextDefBkColor);
                }
                g.FillRectangle(brush, new Rectangle(rult.left, 0, rult.right + 2 - rult.left, rult.bottom + 1 - rult.top));
                if (!IsSameColor(e.TextDefBkColor, tc.CLR_WHITE))
                {
                    brush.Dispose();
                }

                // ToolbarBrush when set, otherwise stock light gray, paints the top and bottom
                // bands. frth, half the ruler font height, is the height of each band.
                brush = e.ToolbarBrush != null ? e.ToolbarBrush : Brushes.LightGray;
                var frth = e.RulerFontHeight / 2;

                // draw ruler
                var l = rult;
                // The top band is frth tall from rult.top, and the next fill is a band of the same
                // height ending at rult.bottom.
                l.bottom = l.top + frth;
                g.FillRectangle(brush, new Rectangle(l.left, l.top, l.right + 2 - l.left, l.bottom + 1 - l.top));
                l = rult;
                l.top = l.bottom - frth;
                g.FillRectangle(brush, new Rectangle(l.left, l.top, l.right + 2 - l.left, l.bottom + 1 - l.top));
                brush = Brushes.Gray;
                l = rult;
                l.top = l.top + frth;
                l.bottom = l.bottom - frth;
                // The gray block on the left ends at frme. The one on the right starts at frme
                // plus TerWrapWidth of the ruler line, so the unshaded strip spans the line's wrap
                // width.
                l.right = frme;
                g.FillRectangle(brush, new Rectangle(l.left, l.top, l.right + 2 - l.left, l.bottom + 1 - l.top));
                l.right = rult.right;
                l.left = frme + TerWrapWidth(rulerLine, -1);
                g.FillRectangle(brush, new Rectangle(l.left, l.top, l.right + 2 - l.left, l.bottom + 1 - l.top));
                DrawShadowLine(g, rult.left, rult.top, rult.right, rult.top, penTxt, null);

                var cell = 0;
                // e.ScrRtl comes from the ruler line's flags and stays set for the rest of this
                // method; it is cleared just before returning.
                e.ScrRtl = True(e.text[rulerLine].flags2 & 256);
                e.pScrSeg = null;
                // _left holds a y value: ruler top plus one font height. Tab stems start just
                // below it, first-line indent markers sit above it and the other indent markers
                // sit below it.
                var _left = rult.top + e.RulerFontHeight;

                int dx;
                int ix;
                float tw;
                float k;
                string s1;

                // The vertical-ruler slot is claimed before any tab or indent slot. Its contents
                // are set at the end, once the box position is known.
                if (showDrag && e.ShowVRuler)
                {
                    if ((dropSlot = GetDragObjectSlot()) >= 0)
                    {
                        vRulerSlot = dropSlot;
                        e.DragObj[dropSlot].InUse = true;
                    }
                }

                // draw scroll ruler
                k = (float)(frme - 5);
                // Labels start 5 pixels left of frme and advance by tw, but a label is drawn only
                // when k > frme, so "0" is never drawn. Example: frme 20 and tw 96 give k = 15
                // (skipped), 111 labelled "1" and 207 labelled "2".
                tw = (float)scalex;
                // With flag value 2 in TerFlags, the step is scaled by 10 / InchesToMm(1). For
                // example, with scalex 96 and a result of 25.4, a label falls about every 37.8
                // pixels.
                if (True(e.TerFlags & 2)) tw = tw * 10 / InchesToMm(1);
                var _top2 = (int)rult.top + frth;
                var l3 = 0;
                while (k <= rulerWidth)
                {
                    // Multiplying by 10 before RoundInt and dividing by 10 afterwards turns the
                    // fractional position into a whole-pixel x.
                    var l4 = RoundInt((int)(k * 10), 10) / 10;
                    s1 = l3.ToString();
                    var t = l4;
                    // In right-to-left lines the label x, shifted 5 pixels left, is mirrored
                    // through RtlX for the current frame.
                    if (e.ScrRtl)
                    {
                        var sx = default(tc.StrLineSeg);
                        t = RtlX(t - 5, 0, e.CurFrame, sx);
                    }
                    if (k > frme)
                    {
                        g.DrawString(s1, e.RulerFont, Brushes.Black, t, _top2);
                    }
                    k += tw;
                    l3++;
                }

                // draw small marks
                tw = (float)scalex / 2;
                // The metric half step uses the same 10 / InchesToMm(1) factor as the labels.
                if (True(e.TerFlags & 2)) tw = tw * 10 / InchesToMm(1);
                k = frme + tw;
                var _top = _left - e.RulerFontHeight / 3;
                var l5 = 0;
                // Only odd counts draw, so marks fall midway between whole units. Example: frme 20
                // and tw 48 draw at 68 and 164 but skip 116, the position of unit 1.
                while (k < rulerWidth)
                {
                    l5++;

                    if (l5 % 2 != 0)
                    {
                        int gg = RoundInt((int)(k * 10), 10) / 10;
                        DrawShadowLine(g, gg, _top + 2, gg, _top + 6, penTxt, penRuler);
                    }

                    k += tw;
                }

                // draw smaller marks
                tw = (float)scalex / 8;
                // Eighth-step marks. In the metric case the factor 20 / InchesToMm(1) makes this
                // step half of the metric half step.
                if (True(e.TerFlags & 2)) tw = tw * 20 / InchesToMm(1);
                k = frme + tw;
                _top = _left - e.RulerFontHeight / 3;
                var l6 = 0;
                while (k < rulerWidth)
                {
                    l6++;

                    // In the non-metric case every fourth eighth lands on a half-unit position and
                    // is skipped. Counts 1 to 3 draw, 4 is skipped, 5 to 7 draw, 8 is skipped.
                    if (l6 % 4 != 0)
                    {
                        int gg = RoundInt((int)(k * 10), 10) / 10;
                        DrawShadowLine(g, gg, _top + 3, gg, _top + 5, penTxt, penRuler);
                    }

                    k += tw;
                }

                // draw tab symbols
                int l7;
                // The tab table comes from the style being edited, or else from the ruler line's
                // paragraph format. l7 is then reused as the loop index.
                if (e.EditingParaStyle)
                {
                    l7 = e.StyleId[e.CurSID].TabId;
                }
                else
                {
                    l7 = e.PfmtId[e.CurPfmt].TabId;
                }

                tc.StrTab st = e.TerTab[l7];
                int j;

                // Each stop's twip position goes through TwipsToScrX and is offset by frme. Its
                // stem runs from just below _left down to the top of the bottom band.
                for (l7 = 0; l7 < st.count; l7++)
                {
                    // dx, two pixels less than frth, is the length of a tab's foot; frth 6 gives
                    // 4.
                    dx = frth - 2;
                    j = st.pos[l7];
                    j = TwipsToScrX(j) + frme;
                    _top = (int)rult.bottom - frth;

                    DrawShadowLine(g, j, _left + 1, j, _top, penTxt, penTxt);

                    // draw drag object
                    if (showDrag)
                    {
                        // Tab and indent drag objects are registered only when e.CurSID is
                        // negative or a paragraph style is being edited.
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                int gg;
                                if (e.ScrRtl)
                                {
                                    var _StrLineSeg = default(tc.StrLineSeg);
                                    gg = RtlX(j, 0, e.CurFrame, _StrLineSeg);
                                }
                                else
                                {
                                    gg = j;
                                }

                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 8;
                                // set id1 to "index" of tab
                                e.DragObj[dropSlot].id1 = l7;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                // The hot rectangle reaches TwipsToScrX(60) either side of the
                                // stop and one font height below _left, in window y through
                                // rulerTop. The two ObjPoints describe the stem.
                                e.DragObj[dropSlot].HotRect[0].left = gg - TwipsToScrX(60);
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + _left;
                                e.DragObj[dropSlot].HotRect[0].right = gg + TwipsToScrX(60);
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + _left + e.RulerFontHeight + 1;
                                e.DragObj[dropSlot].ObjPointCount = 2;
                                e.DragObj[dropSlot].ObjPoint[0].X = gg;
                                e.DragObj[dropSlot].ObjPoint[0].Y = rulerTop + _left;
                                e.DragObj[dropSlot].ObjPoint[1].X = gg;
                                e.DragObj[dropSlot].ObjPoint[1].Y = rulerTop + _left + e.RulerFontHeight;
                            }
                        }
                    }

                    // Feet are drawn from j + 1: left tabs extend right of the stem, right tabs
                    // extend left, and all other types extend dx both ways. Example with dx 4: a
                    // left tab at 100 draws from 100 to 106.
                    j += 1;

                    if (st.type[l7] == tc.TAB_LEFT)
                    {
                        DrawShadowLine(g, j - 1, _top, j + dx + 1, _top, penTxt, penTxt);
                    }
                    else if (st.type[l7] == tc.TAB_RIGHT)
                    {
                        DrawShadowLine(g, j, _top, j - dx - 1, _top, penTxt, penTxt);
                    }
                    else
                    {
                        DrawShadowLine(g, j - dx, _top, j + dx, _top, penTxt, penTxt);
                    }

                    // Decimal tabs add a short mark at about half height, right of the stem. _top
                    // is reset at the start of each pass, so changing it here affects only this
                    // mark.
                    if (st.type[l7] == tc.TAB_DECIMAL)
                    {
                        _top = (_left + _top) / 2 + 1;
                        DrawShadowLine(g, j + dx / 2, _top, j + dx / 2 + 2, _top, penTxt, penTxt);
                    }
                }

                // j becomes the twip position of the table's last stop, or 0 with no stops, and is
                // the starting point for the default-tab marks.
                if (st.count == 0)
                {
                    j = 0;
                }
                else
                {
                    j = st.pos[st.count - 1];
                }

                // tab marks at fixed tab interval
                int x;
                if (e.DefTabWidth > 0)
                {
                    // Moves to the first default stop more than 60 twips past j. Example:
                    // DefTabWidth 720 and a last stop at 1400 give (1460 / 720 + 1) * 720 = 2160,
                    // so 1440, only 40 twips away, gets no mark. With no stops the first mark is
                    // at 720.
                    j = ((j + 60) / e.DefTabWidth + 1) * e.DefTabWidth;

                    while (true)
                    {
                        x = TwipsToScrX(j) + frme;
                        // The loop ends once a mark would reach rulerWidth, or when adding
                        // DefTabWidth overflows j to a negative value.
                        if (x >= rulerWidth) break;
                        _top = (int)rult.bottom - frth;
                        DrawShadowLine(g, x, _top + 2, x, _top + 5, penRuler, null);
                        j += e.DefTabWidth;
                        if (j < 0)
                            break;
                    }
                }

                // Triangle markers are used when there is no border margin and the page border is
                // hidden or the view is fitted. Otherwise the five-point markers in the else
                // branch are used.
                if (!e.TerArg.BorderMargin && (!e.ShowPageBorder || e.TerArg.FittedView))
                {
                    var _StrLineSeg = default(tc.StrLineSeg);

                    // draw indent symbols - no border
                    // 1st left indent triangle
                    var cdObj = new Point[3];
                    // Style indents are in twips and go through TwipsToScrX; the paragraph
                    // format's LeftIndent is added to frme as it stands.
                    if (e.EditingParaStyle)
                    {
                        cdObj[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = e.PfmtId[e.CurPfmt].LeftIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    // Lower-left marker: a triangle one font height tall below _left, pointing
                    // right, with its tip half a font height out.
                    cdObj[0].Y = _left;
                    cdObj[1].X = cdObj[0].X;
                    cdObj[1].Y = _left + e.RulerFontHeight;
                    cdObj[2].X = cdObj[0].X + e.RulerFontHeight / 2;
                    cdObj[2].Y = _left + e.RulerFontHeight / 2;

                    // In right-to-left lines each point is mirrored through RtlX, so the whole
                    // triangle is placed by the mirrored x values.
                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 2; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                // Type 5 is registered for this left-indent marker, with id1 set
                                // to the current paragraph format id. Its hot rectangle spans
                                // point 0 to point 2 and the triangle's height.
                                e.DragObj[dropSlot].type = 5;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[0].X;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[2].X;
                                // For right-to-left lines the two x values are swapped, because
                                // they come from points that RtlX has mirrored.
                                if (e.ScrRtl)
                                {
                                    SwapInts(ref e.DragObj[dropSlot].HotRect[0].left, ref e.DragObj[dropSlot].HotRect[0].right);
                                }
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[1].Y;
                                e.DragObj[dropSlot].ObjPointCount = 3;
                                for (cell = 0; cell <= 2; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }

                    // 2nd left indent triangle
                    if (e.EditingParaStyle)
                    {
                        // First-line marker at left indent plus first indent: the same triangle
                        // placed above _left, registered with drag type 7.
                        cdObj[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips + e.StyleId[e.CurSID].FirstIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = e.PfmtId[e.CurPfmt].LeftIndent + e.PfmtId[e.CurPfmt].FirstIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    cdObj[0].Y = _left - e.RulerFontHeight;
                    cdObj[1].X = cdObj[0].X;
                    cdObj[1].Y = _left;
                    cdObj[2].X = cdObj[0].X + e.RulerFontHeight / 2;
                    cdObj[2].Y = _left - e.RulerFontHeight / 2;

                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 2; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 7;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[0].X;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[2].X;
                                if (e.ScrRtl)
                                {
                                    SwapInts(ref e.DragObj[dropSlot].HotRect[0].left, ref e.DragObj[dropSlot].HotRect[0].right);
                                }
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[1].Y;
                                e.DragObj[dropSlot].ObjPointCount = 3;
                                for (cell = 0; cell <= 2; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }

                    // right indent triangle
                    if (e.EditingParaStyle)
                    {
                        // Right-indent marker: the wrap width less the right indent, measured from
                        // frme. The triangle points left and is registered as type 6, with point 2
                        // as its left edge.
                        cdObj[0].X = TerWrapWidth(rulerLine, -1) - TwipsToScrX(e.StyleId[e.CurSID].RightIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = TerWrapWidth(rulerLine, -1) - e.PfmtId[e.CurPfmt].RightIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    cdObj[0].Y = _left;
                    cdObj[1].X = cdObj[0].X;
                    cdObj[1].Y = _left + e.RulerFontHeight;
                    cdObj[2].X = cdObj[0].X - e.RulerFontHeight / 2;
                    cdObj[2].Y = _left + e.RulerFontHeight / 2;

                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 2; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 6;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[2].X;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[0].X;
                                if (e.ScrRtl)
                                {
                                    SwapInts(ref e.DragObj[dropSlot].HotRect[0].left, ref e.DragObj[dropSlot].HotRect[0].right);
                                }
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[1].Y;
                                e.DragObj[dropSlot].ObjPointCount = 3;
                                for (cell = 0; cell <= 2; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }
                }
                else
                {
                    var _StrLineSeg = default(tc.StrLineSeg);

                    // draw indent symbols - with border
                    // 1st left indent rect/triangle
                    Point[] cdObj = new Point[5];
                    // ix, half the band height plus one, is the half-width of each five-point
                    // marker; frth 6 gives 4.
                    ix = frth / 2 + 1;
                    if (e.EditingParaStyle)
                    {
                        cdObj[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = e.PfmtId[e.CurPfmt].LeftIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    // Lower marker: point 0 is the tip at _left, and points 1 to 4 form a box ix
                    // wide on each side reaching down to the bottom band.
                    cdObj[0].Y = _left;
                    cdObj[1].X = cdObj[0].X - ix;
                    cdObj[1].Y = cdObj[0].Y + ix;
                    cdObj[2].X = cdObj[1].X;
                    cdObj[2].Y = rult.bottom - frth;
                    cdObj[3].X = cdObj[0].X + ix;
                    cdObj[3].Y = cdObj[2].Y;
                    cdObj[4].X = cdObj[3].X;
                    cdObj[4].Y = cdObj[1].Y;

                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 4; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 5;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                // The hot rectangle is built around point 0 alone, ix on either
                                // side, so no right-to-left swap is done here.
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[0].X - ix;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[0].X + ix;
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[2].Y;
                                e.DragObj[dropSlot].ObjPointCount = 5;
                                for (cell = 0; cell <= 4; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }

                    // 2nd left indent rect/triangle
                    if (e.EditingParaStyle)
                    {
                        cdObj[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips + e.StyleId[e.CurSID].FirstIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = e.PfmtId[e.CurPfmt].LeftIndent + e.PfmtId[e.CurPfmt].FirstIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    // The first-line marker points down: the tip is at _left and the box rises to
                    // the top band. Its hot rectangle therefore runs from point 2's y down to
                    // point 0's y.
                    cdObj[0].Y = _left;
                    cdObj[1].X = cdObj[0].X - ix;
                    cdObj[1].Y = cdObj[0].Y - ix;
                    cdObj[2].X = cdObj[1].X;
                    cdObj[2].Y = rult.top + frth;
                    cdObj[3].X = cdObj[0].X + ix;
                    cdObj[3].Y = cdObj[2].Y;
                    cdObj[4].X = cdObj[3].X;
                    cdObj[4].Y = cdObj[1].Y;

                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 4; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 7;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[0].X - ix;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[2].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[0].X + ix;
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].ObjPointCount = 5;
                                for (cell = 0; cell <= 4; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }

                    // right indent rect/triangle
                    if (e.EditingParaStyle)
                    {
                        // The right-indent marker uses the same upward shape as the left indent
                        // and is registered as type 6.
                        cdObj[0].X = TerWrapWidth(rulerLine, -1) - TwipsToScrX(e.StyleId[e.CurSID].RightIndentTwips);
                    }
                    else
                    {
                        cdObj[0].X = TerWrapWidth(rulerLine, -1) - e.PfmtId[e.CurPfmt].RightIndent;
                    }

                    cdObj[0].X = cdObj[0].X + frme;
                    cdObj[0].Y = _left;
                    cdObj[1].X = cdObj[0].X - ix;
                    cdObj[1].Y = cdObj[0].Y + ix;
                    cdObj[2].X = cdObj[1].X;
                    cdObj[2].Y = rult.bottom - frth;
                    cdObj[3].X = cdObj[0].X + ix;
                    cdObj[3].Y = cdObj[2].Y;
                    cdObj[4].X = cdObj[3].X;
                    cdObj[4].Y = cdObj[1].Y;

                    if (e.ScrRtl)
                    {
                        for (cell = 0; cell <= 4; cell++)
                        {
                            _StrLineSeg = default(tc.StrLineSeg);
                            cdObj[cell].X = RtlX(cdObj[cell].X, 0, e.CurFrame, _StrLineSeg);
                        }
                    }

                    g.FillPolygon(Brushes.LightGray, cdObj);
                    g.DrawPolygon(Pens.Black, cdObj);

                    if (showDrag)
                    {
                        if (e.CurSID < 0 || e.EditingParaStyle)
                        {
                            if ((dropSlot = GetDragObjectSlot()) >= 0)
                            {
                                e.DragObj[dropSlot].InUse = true;
                                e.DragObj[dropSlot].type = 6;
                                e.DragObj[dropSlot].id1 = e.CurPfmt;
                                e.DragObj[dropSlot].HotRectCount = 1;
                                e.DragObj[dropSlot].HotRect[0].left = cdObj[0].X - ix;
                                e.DragObj[dropSlot].HotRect[0].top = rulerTop + cdObj[0].Y;
                                e.DragObj[dropSlot].HotRect[0].right = cdObj[0].X + ix;
                                e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + cdObj[2].Y;
                                e.DragObj[dropSlot].ObjPointCount = 5;
                                for (cell = 0; cell <= 4; cell++)
                                {
                                    e.DragObj[dropSlot].ObjPoint[cell] = cdObj[cell];
                                }
                            }
                        }
                    }
                }

                // The vertical-ruler box is drawn in the same bitmap, at the vertical ruler
                // rectangle's x offset from the text window. It is filled in the toolbar colour
                // and outlined frth inside its edges.
                if (e.ShowVRuler)
                {
                    Pen penI = null;
                    brush = e.ToolbarBrush ?? Brushes.LightGray;

                    // vertical ruler
                    var f = rult;
                    f.top = f.top + 1;
                    f.left = e.TerWinOrgX - (e.TerWinRect.left - e.VRulerRect.left);
                    f.right = f.left + (e.VRulerRect.right - e.VRulerRect.left);
                    g.FillRectangle(brush, new Rectangle(f.left, f.top, f.right - f.left, f.bottom + 1 - f.top));
                    f.left = f.left + frth;
                    f.right = f.right - frth;
                    f.top = f.top + frth;
                    f.bottom = f.bottom - frth;
                    DrawShadowLine(g, f.left, f.top, f.right, f.top, penTxt, penRuler);
                    DrawShadowLine(g, f.left, f.bottom, f.right, f.bottom, penTxt, penRuler);
                    DrawShadowLine(g, f.left, f.top, f.left, f.bottom, penTxt, penRuler);
                    DrawShadowLine(g, f.right, f.top, f.right, f.bottom, penTxt, penRuler);

                    // A 2-pixel black pen draws the symbol for e.DefTabType inside the box; a type
                    // matching none of the four tests leaves the box empty.
                    penI = new Pen(Color.Black, 2);
                    // symbol of the default tab type
                    if (e.DefTabType == tc.TAB_LEFT)
                    {
                        k = f.left + 5;
                        dx = f.top + 10;
                        DrawShadowLine(g, (int)k, dx, (int)k + 5, dx, penI, null);
                        DrawShadowLine(g, (int)k, dx, (int)k, dx - 5, penI, null);
                    }
                    else if (e.DefTabType == tc.TAB_RIGHT)
                    {
                        k = f.left + 10;
                        dx = f.top + 10;
                        DrawShadowLine(g, (int)k, dx, (int)k - 5, dx, penI, null);
                        DrawShadowLine(g, (int)k, dx, (int)k, dx - 5, penI, null);
                    }
                    else if (e.DefTabType == tc.TAB_CENTER)
                    {
                        k = f.left + 7;
                        dx = f.top + 10;
                        DrawShadowLine(g, (int)k - 3, dx, (int)k + 4, dx, penI, null);
                        DrawShadowLine(g, (int)k, dx, (int)k, dx - 5, penI, null);
                    }
                    else if (e.DefTabType == tc.TAB_DECIMAL)
                    {
                        k = f.left + 7;
                        dx = f.top + 10;
                        DrawShadowLine(g, (int)k - 3, dx, (int)k + 4, dx, penI, null);
                        DrawShadowLine(g, (int)k, dx, (int)k, dx - 5, penI, null);
                        DrawShadowLine(g, (int)k + 2, dx - 3, (int)k + 4, dx - 4, penI, null);
                    }

                    if (penI != null)
                    {
                        penI.Dispose();
                    }

                    // set dragging zone for inserting a tab symbol
                    dropSlot = vRulerSlot;
                    if (dropSlot >= 0)
                    {
                        e.DragObj[dropSlot].InUse = true;
                        e.DragObj[dropSlot].type = 9;
                        e.DragObj[dropSlot].HotRectCount = 1;
                        e.DragObj[dropSlot].HotRect[0].left = f.left;
                        e.DragObj[dropSlot].HotRect[0].top = rulerTop + f.top;
                        e.DragObj[dropSlot].HotRect[0].right = f.right;
                        e.DragObj[dropSlot].HotRect[0].bottom = rulerTop + f.bottom;
                    }
                }

                SetBkMode(g, 2);
                {
                    // Copies bitmap x 0 onward to window x rult.left, at the y that rulerTop also
                    // uses, resWinWidth wide and the full ruler height.
                    e.TerGr.DrawImage(bitmap,
                        new Rectangle(rult.left, e.TerWinOrgY + rult.top - (e.TerWinRect.top - e.RulerRect.top), resWinWidth, rult.bottom - rult.top),
                        new Rectangle(0, rult.top, resWinWidth, rult.bottom - rult.top), GraphicsUnit.Pixel);
                }
            }
            // Releases the Graphics and bitmap, resets clipping again and clears e.ScrRtl, so the
            // flag does not stay set after the ruler is drawn.
            g.Dispose();
            bitmap.Dispose();

            TerResetClipRgn();
            e.ScrRtl = false;
        }

        // draw cell borders using System.Drawing.Graphics
        internal bool DrawHtmlCellBorder(Graphics gr, int CellId, int x1, int y1, int x2, int y2, int[] BorderWidth, bool screen)
        {
            // Draws the cell spanning x1,y1 to x2,y2 into gr, in screen units when screen is true
            // and device units otherwise. It returns true on every path and draws nothing for
            // cells with flag value 16.
            int drawOut, pen, _sx, _sy;
            Pen _pen;

            // cr2 draws the top and left edges and cr3 the bottom and right. Both start as stock
            // pens; killPen and killWhitePen record when a pen has been replaced by one this
            // method created and must dispose.
            Pen cr2 = Pens.Black;
            Pen cr3 = Pens.White;

            var killPen = false;
            var killWhitePen = false;

            var DrawingCellBorder = true;

            var TopBorder = false;
            var BottomBorder = false;
            var LeftBorder = false;
            var RightBorder = false;

            // Frames from e.FirstPage2Frame onward count as the page after e.FirstFramePage.
            var PageNo = e.CurFrame >= e.FirstPage2Frame ? e.FirstFramePage + 1 : e.FirstFramePage;
            var CellSpacing = 0;
            if (!True(e.cell[CellId].flags & 16))
            {
                var r = e.cell[CellId].row;
                // On screen drawOut is 1 and the stock pens stay. Otherwise both pens are created,
                // and the lighter one is drawOut wide, 15 twips in device units.
                if (screen)
                {
                    drawOut = 1;
                }
                else
                {
                    drawOut = TwipsToUnitX(15);
                    cr2 = new Pen(Color.Black);
                    cr3 = new Pen(ToColor(0x3F3F3F), drawOut);
                    killPen = killWhitePen = true;
                }

                // NextTopCell and NextBottomCell come from IsPartRow for this row and page. When
                // true, they suppress the standard top or bottom edge line below.
                var NextTopCell = IsPartRow(true, e.cell[CellId].row, PageNo);
                var NextBottomCell = IsPartRow(false, e.cell[CellId].row, PageNo);

                int ppi;

                // In read-only mode the standard lines are also dropped when the page frame's
                // first line has a tabw with flag value 16, is one character long, and NextTopCell
                // is false.
                if (e.TerArg.ReadOnly)
                {
                    ppi = e.frame[e.CurFrame].PageFirstLine;

                    if (True(e.text[ppi].tabw) && True(e.text[ppi].tabw.type & 16) && e.text[ppi].len == 1 && !NextTopCell)
                    {
                        DrawingCellBorder = false;
                    }
                }

                // Cells with this flag value keep their outer spacing borders but lose the
                // standard edge lines.
                if (True(e.cell[CellId].flags & 4194304))
                {
                    DrawingCellBorder = false;
                }

                // Cell spacing in twips becomes _t2 for x offsets and _l2 for y offsets. Outer
                // borders are drawn only when the matching offset is positive.
                CellSpacing = GetCellSpacing(CellId);
                int _t2 = screen ? TwipsToScrX(CellSpacing) : TwipsToUnitX(CellSpacing);
                int _l2 = screen ? TwipsToScrY(CellSpacing) : TwipsToUnitY(CellSpacing);

                // Row border widths and colours by index: the top edge below uses index 0, the
                // bottom 1, the left 2 and the right 3.
                int _maxTw = e.TableRow[r].BorderWidth[2];
                int _maxRw = e.TableRow[r].BorderWidth[3];
                int _maxLw = e.TableRow[r].BorderWidth[0];
                int _maxBw = e.TableRow[r].BorderWidth[1];
                Color _maxTc = e.TableRow[r].BorderColor[2];
                Color _maxRc = e.TableRow[r].BorderColor[3];
                Color _maxLc = e.TableRow[r].BorderColor[0];
                Color _maxBc = e.TableRow[r].BorderColor[1];

                r = e.cell[CellId].row;

                if (IsFirstTableRow(r))
                {
                    TopBorder = true;
                }

                int rs;
                // Follows RowSpan - 1 NextRow links to reach the last row the cell covers,
                // stopping once r is no longer positive. RowSpan 3 steps twice; RowSpan 1 not at
                // all.
                for (rs = e.cell[CellId].RowSpan; rs >= 1 + 1; rs--)
                {
                    if (r > 0)
                    {
                        r = e.TableRow[r].NextRow;
                    }
                }

                // A row chain that runs out (r <= 0) is treated like the table's last row and gets
                // a bottom border.
                if (r <= 0 || IsLastTableRow(r))
                {
                    BottomBorder = true;
                }

                // Outer left and right borders are drawn only for cells with no previous or next
                // cell.
                if (e.cell[CellId].PrevCell <= 0)
                {
                    LeftBorder = true;
                }

                if (e.cell[CellId].NextCell <= 0)
                {
                    RightBorder = true;
                }

                // An explicit cell colour replaces both pens with new 1-pixel pens of that colour,
                // after disposing any pens this method already owned.
                if (e.cell[CellId].BorderColor[0] != tc.CLR_AUTO)
                {
                    if (killWhitePen) cr3.Dispose();
                    if (killPen) cr2.Dispose();
                    {
                        killPen = killWhitePen = false;
                        cr3 = new Pen(e.cell[CellId].BorderColor[0]);
                        cr2 = new Pen(e.cell[CellId].BorderColor[0]);
                        killPen = killWhitePen = true;
                    }
                }
                else
                {
                    // With an automatic colour on a white screen page only cr3 is replaced, by a
                    // gray pen; cr2 stays the stock black pen.
                    if (screen && PageColor() == Color.White)
                    {
                        if (killWhitePen) cr3.Dispose();
                        if (killPen) cr2.Dispose();
                        killPen = killWhitePen = false;
                        cr3 = new Pen(ToColor(0xAFAFAF));

                        killWhitePen = true;
                    }
                }

                if (TopBorder && _l2 > 0)
                {
                    pen = screen ? TwipsToScrY(_maxLw) : TwipsToUnitY(_maxLw);
                    _sy = pen / 2;
                    _pen = new Pen(ShadeColor(_maxLc, true), pen);
                    _pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    _pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    DrawShadowLine(gr, x1 - _t2 - _sy, y1 - _l2 - _sy, x2 + _t2 + _sy, y1 - _l2 - _sy, _pen, null);  // top
                    _pen.Dispose();
                }

                if (BottomBorder && _l2 > 0)
                {
                    pen = screen ? TwipsToScrY(_maxBw) : TwipsToUnitY(_maxBw);
                    _sy = pen / 2;
                    _pen = new Pen(ShadeColor(_maxBc, false), pen);
                    _pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    _pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    DrawShadowLine(gr, x1 - _t2 - _sy, y2 + _l2 + _sy, x2 + _t2 + _sy, y2 + _l2 + _sy, _pen, null);  // bottom
                    _pen.Dispose();
                }

                if (LeftBorder && _t2 > 0)
                {
                    pen = screen ? TwipsToScrX(_maxTw) : TwipsToUnitX(_maxTw);
                    _sx = pen / 2;
                    _pen = new Pen(ShadeColor(_maxTc, true), pen);
                    _pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    _pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;

                    DrawShadowLine(gr, x1 - _t2 - _sx, y1 - _l2 - _sx, x1 - _t2 - _sx, y2 + _l2 + _sx, _pen, null); // left
                    _pen.Dispose();
                }

                if (RightBorder && _t2 > 0)
                {
                    pen = screen ? TwipsToScrX(_maxRw) : TwipsToUnitX(_maxRw);
                    _sx = pen / 2;
                    _pen = new Pen(ShadeColor(_maxRc, false), pen);
                    _pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                    _pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    DrawShadowLine(gr, x2 + _t2 + _sx, y1 - _l2 - _sx, x2 + _t2 + _sx, y2 + _l2 + _sx, _pen, null); // right
                    _pen.Dispose();
                }

                // Standard lines: top and left in cr2, bottom and right in cr3. The top is skipped
                // when NextTopCell is true and the bottom when NextBottomCell is true.
                if (DrawingCellBorder)
                {
                    // standard outside cell border

                    if (!NextTopCell)
                    {
                        DrawShadowLine(gr, x1, y1, x2, y1, cr2, null);
                    }
                    DrawShadowLine(gr, x1, y1, x1, y2, cr2, null);

                    if (!NextBottomCell)
                    {
                        DrawShadowLine(gr, x1, y2, x2, y2, cr3, null);
                    }
                    DrawShadowLine(gr, x2, y1, x2, y2, cr3, null);
                }

                // Releases pens this method created; the flags keep the stock pens from being
                // disposed.
                if (killWhitePen) cr3.Dispose();
                if (killPen) cr2.Dispose();
                if (!screen)
                {
                    cr2.Dispose();
                    cr3.Dispose();
                }
            }

            return true;
        }
    }
}

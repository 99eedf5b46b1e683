/*
 * Paints every visible frame of the editing window, first adjusting the scroll origin and
 * sometimes the cursor so that the current line shows. Unless only one line or one line range is
 * being repainted (PaintFlag 2 or 3), it first clears drag handles and refreshes the frame layout.
 * It then finds the frame that holds the current line and may move the vertical origin to it. Next
 * it walks the frames in one sorted pass or five filtered passes, culls those outside the window,
 * works out each frame's on-screen rectangle and visible lines, and hands each to the object,
 * picture, footnote or row painter. Frames record their rows in the row arrays at a running
 * offset, and BeginLine and WinHeight collect the first visible line and the visible line count.
 * CurFrame, each frame's border bits, the clipping and EnableTransparent are put back at the end.
 */
using System.Drawing;

namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        internal void PaintFrames(Graphics gr, int PaintLine)
        {
            // b is the running offset into the RowX/RowY/RowHeight arrays that each painted frame
            // takes as its RowOffset. sc is set when the current line lies below the window, and
            // so when it lies above it.
            int cx, ly;
            int b = 0;
            bool sc = false;
            bool so = false;
            // The entry value of PaintFlag, kept because calls made before painting starts may
            // change it (see the check before ClearScrForXparentWrite).
            int PaintFlag0 = e.PaintFlag;
            bool sectClip = false;
            dm("PaintFrames");
            // Full repaints drop drag objects of kinds 10 to 13 and rebuild the frames; the frame
            // loop below creates kinds 10, 11 and 12 again for visible table cells. Line and range
            // repaints (2 and 3) reuse the existing layout.
            if (e.PaintFlag != 2 && e.PaintFlag != 3)
            {
                DeleteDragObjects(10, 10);
                DeleteDragObjects(12, 12);
                DeleteDragObjects(11, 11);
                DeleteDragObjects(13, 13);
                if (e.WrapFlag != 1)
                {
                    // The listed commands and scroll/key messages pass false to RefreshFrames;
                    // every other trigger passes true.
                    if (e.CommandId == 600 || e.CommandId == ID_PGDN || e.CommandId == ID_UP || e.CommandId == ID_DOWN || e.MessageId == WM_HSCROLL || e.MessageId == WM_VSCROLL || e.MessageId == 258)
                    {
                        RefreshFrames(false);
                    }
                    else
                    {
                        RefreshFrames(true);
                    }
                }
            }
            // On WM_PAINT, the horizontal origin is clamped so the window does not run past the
            // page's right edge. Example: page width 800, window width 600, TerWinOrgX 300 gives
            // 900 > 800, so TerWinOrgX becomes 200. With a 1000-wide window the result would be
            // -200, which is raised to 0.
            if (e.OnWmPaint)
            {
                int PageWidth = PageTextWidth();
                // A current line with flags2 bit 32 widens the allowed page by 2 pixels.
                if (e.CurLine >= 0 && e.CurLine < e.TotalLines && True(e.text[e.CurLine].flags2 & 32))
                {
                    PageWidth += 2;
                }
                if (e.TerWinOrgX + e.TerWinWidth > PageWidth)
                {
                    e.TerWinOrgX = PageWidth - e.TerWinWidth;
                    if (e.TerWinOrgX < 0)
                    {
                        e.TerWinOrgX = 0;
                    }
                    // After the origin changes, both drawing surfaces get new transforms. The
                    // window surface is also offset by the window rectangle's top-left, while the
                    // buffer surface is not. The cached clip region is dropped so it is rebuilt
                    // for the new origin.
                    if (e.UseWin)
                    {
                        ReleaseOpDC(e.TerGr, true);
                        e.TerGr.ResetTransform();
                        e.TerGr.TranslateTransform(-e.TerWinOrgX + e.TerWinRect.left, -e.TerWinOrgY + e.TerWinRect.top);
                    }
                    if (True(e.BufGr))
                    {
                        ReleaseOpDC(e.BufGr, true);
                        e.BufGr.ResetTransform();
                        e.BufGr.TranslateTransform(-e.TerWinOrgX, -e.TerWinOrgY);
                    }
                    if (True(e.CurClipRgn))
                    {
                        e.CurClipRgn.Dispose();
                    }
                    e.CurClipRgn = null;
                }
            }
            // A line with flags bit 2048 that opens a page after FirstFramePage is looked up
            // through the line before it, so it resolves to the frame on the previous page.
            int k = e.CurLine;
            if (k > 0 && True(e.text[k].flags & 2048) && e.CurPage > e.FirstFramePage && k == e.PageInfo[e.CurPage].FirstLine)
            {
                k--;
            }
            e.CurFrame = GetFrame(k);
            // When no frame holds the line, a frame found at an earlier line (id above 0) is
            // stretched with PageLastLine so that it now reaches the current line.
            if (e.CurFrame < 0)
            {
                bool rFlag = false;
                for (int i = k - 1; i >= 0; i--)
                {
                    e.CurFrame = GetFrame(i);
                    if (e.CurFrame > 0)
                    {
                        e.frame[e.CurFrame].PageLastLine = e.CurLine;
                        rFlag = true;
                        break;
                    }
                }
                // With no earlier frame found, the scan goes forward to the page's last line. If
                // there is still no frame, nothing is painted. Otherwise the cursor moves to the
                // first line that has one.
                if (!rFlag)
                {
                    for (; k <= e.PageInfo[e.CurPage].LastLine; k++)
                    {
                        e.CurFrame = GetFrame(k);
                        if (e.CurFrame >= 0)
                        {
                            break;
                        }
                    }
                    if (k > e.PageInfo[e.CurPage].LastLine)
                    {
                        return;
                    }
                    e.CurLine = k;
                }
            }
            // ifflag marks a cursor inside a paragraph frame with flags bit 8, or on a line with
            // bit 16384 whose character format points to a paragraph frame. When set, it blocks
            // the automatic vertical scrolling further on.
            int fid = e.text[e.CurLine].fid;
            bool ifflag = fid > 0 && True(e.ParaFrame[fid].flags & 8);
            if (!ifflag && True(e.text[e.CurLine].flags & 16384))
            {
                int cfmt0 = GetCurCfmt(e.CurLine, e.CurCol);
                if (e.TerFont[cfmt0].ParaFID > 0)
                {
                    ifflag = true;
                }
            }
            // y starts at the frame's text top and y2 is its bottom less SpaceTop. The loop adds
            // up the heights of same-level lines before the current line, so y ends at the current
            // line's top.
            int y = e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop;
            int y2 = e.frame[e.CurFrame].y + e.frame[e.CurFrame].height - e.frame[e.CurFrame].SpaceTop;
            int WinYOffsetLine = -1;
            for (k = e.frame[e.CurFrame].PageFirstLine; k <= e.CurLine; k++)
            {
                if (TableLevel(k) != e.frame[e.CurFrame].level)
                {
                    continue;
                }
                cx = ScrLineHeight(k, true);
                if (y + cx / 4 >= y2 && WinYOffsetLine < 0 && k > e.frame[e.CurFrame].PageFirstLine)
                {
                    WinYOffsetLine = k - 1;
                }
                if (k >= e.CurLine)
                {
                    break;
                }
                y += cx;
            }
            // sc: the current line starts lower than a full line height above the window bottom,
            // so it is not fully visible.
            if (y > e.TerWinOrgY + e.TerWinHeight - ScrLineHeight(e.CurLine, true))
            {
                sc = true;
            }
            // ly is the difference between the two ScrLineHeight variants of the line. so is set
            // when the line's top plus ly is above the window origin. After this, y holds the
            // line's bottom.
            cx = ScrLineHeight(k, true);
            ly = cx - ScrLineHeight(k, false);
            if (y + ly < e.TerWinOrgY)
            {
                so = true;
            }
            y += cx;
            // With TerFlags3 bit 32, a cursor past the last line that fits in the frame is pulled
            // back to that line's last character, or to column 0 if the line is empty.
            if (True(e.TerFlags3 & 32) && e.CurLine > WinYOffsetLine && WinYOffsetLine >= 0)
            {
                e.CurLine = WinYOffsetLine;
                e.CurCol = e.text[e.CurLine].len - 1;
                if (e.CurCol < 0)
                {
                    e.CurCol = 0;
                }
            }
            else if (e.CaretEngaged && !ifflag && False(e.ScrollBM) && !e.InDragDrop && (y <= e.TerWinOrgY || y > e.TerWinOrgY + e.TerWinHeight))
            {
                // With the caret engaged, the cursor not in a flagged frame, no scroll bitmap and
                // no drag-drop in progress, a line bottom at or above the window top or below the
                // window bottom scrolls the window to the line. Otherwise CurLineY records the
                // bottom relative to the window.
                SetYOrigin(e.CurLine);
            }
            else
            {
                e.CurLineY = y - e.TerWinOrgY;
            }
            // TerFlags3 bit 128 pins the vertical origin to 0, and the horizontal origin too
            // unless a horizontal scroll bar is shown. SetTerWindowOrg runs only if one of them
            // actually changed.
            if (True(e.TerFlags3 & 128) && e.TerWinOrgY != 0 || True(e.TerFlags3 & 128) && e.TerWinOrgX != 0 && !e.TerArg.ShowHorBar)
            {
                bool newScroll = false;
                if (e.TerWinOrgY != 0)
                {
                    e.TerWinOrgY = 0;
                    newScroll = true;
                }
                if (e.TerWinOrgX != 0 && !e.TerArg.ShowHorBar)
                {
                    e.TerWinOrgX = 0;
                    newScroll = true;
                }
                if (newScroll)
                {
                    SetTerWindowOrg();
                }
            }
            // The frame is looked up again because the cursor may have moved. With no frame, the
            // whole painting block is skipped.
            e.CurFrame = GetFrame(e.CurLine);
            if (e.CurFrame >= 0)
            {
                // When the current line sits above the window and its frame straddles the window
                // top, the origin snaps to a line boundary. Without sc, it snaps to the first line
                // whose top or middle is below the origin. With sc, it snaps to the first line
                // whose top is below the origin.
                if (e.WinYOffsetLine < 0 && so && e.CaretEngaged && !ifflag && False(e.ScrollBM) && (!e.InDragDrop && False(e.TerFlags3 & 128) && e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop < e.TerWinOrgY && e.frame[e.CurFrame].y + e.frame[e.CurFrame].height > e.TerWinOrgY))
                {
                    y = e.frame[e.CurFrame].y + e.frame[e.CurFrame].SpaceTop;
                    for (k = e.frame[e.CurFrame].PageFirstLine; k < e.CurLine; k++)
                    {
                        if (TableLevel(k) != e.frame[e.CurFrame].level)
                        {
                            continue;
                        }
                        cx = ScrLineHeight(k, true);
                        if ((!sc && y + cx / 2 > e.TerWinOrgY) || y > e.TerWinOrgY)
                        {
                            break;
                        }
                        y += cx;
                    }
                    // CurLineY is shifted by the same amount the origin moves, so it stays
                    // relative to the window. A background picture's text map is discarded after
                    // the scroll.
                    if (y != e.TerWinOrgY)
                    {
                        e.CurLineY -= y - e.TerWinOrgY;
                        e.TerWinOrgY = y;
                        SetTerWindowOrg();
                        if (e.BkPictId > 0)
                        {
                            DeleteTextMap(true);
                        }
                    }
                }
                // Clears the screen for transparent output only when PaintFlag has become 4 since
                // entry.
                if (e.PaintFlag == 4 && e.PaintFlag != PaintFlag0)
                {
                    ClearScrForXparentWrite(gr);
                }
                // f0 saves the cursor frame, because the pass loop overwrites CurFrame; it is
                // restored after painting.
                int f0 = e.CurFrame;
                if (e.CaretEnabled && !e.CaretHidden)
                {
                    HideCaret(e.hTerWnd);
                }
                TerSetClipRgn();
                // BeginLine and WinHeight are rebuilt during the passes from the frames actually
                // painted.
                e.BeginLine = -1;
                e.WinHeight = 0;
                int fx;
                // Frames with bit 2097152 are skipped by the main loop. On repaints with PaintFlag
                // 4 or above, the picture of any such frame that overlaps the window is drawn
                // first, so it lies under everything else.
                if (e.WmParaFID > 0 && e.PaintFlag >= 4)
                {
                    for (fx = 0; fx < e.TotalFrames; fx++)
                    {
                        if (!False(e.frame[fx].flags & 2097152) && e.frame[fx].ScrX < e.TerWinOrgX + e.TerWinWidth && e.frame[fx].ScrX + e.frame[fx].ScrWidth > e.TerWinOrgX && e.frame[fx].y < e.TerWinOrgY + e.TerWinHeight && e.frame[fx].ScrY + e.frame[fx].ScrHeight > e.TerWinOrgY)
                        {
                            int fi = e.frame[fx].ParaFrameId;
                            int font = e.ParaFrame[fi].pict;
                            if (font > 0)
                            {
                                PictOut(gr, e.frame[fx].ScrX, e.frame[fx].ScrY, e.frame[fx].width, e.frame[fx].height, font, 1, 0, true);
                            }
                        }
                    }
                }
                // Sorted frames are painted in one pass in DispFrame order. Otherwise five passes
                // decide the stacking. Pass 0 takes frames without a paragraph frame. Non-empty
                // paragraph frames that do not hold the current line go in pass 1, and those that
                // hold it in pass 2. Pass 3 takes frames flagged by the ID_INSERT_CHECKBOX bit,
                // and pass 4 takes frames with any bit of 66016 set. A frame that fits no pass's
                // filter is not painted.
                int PassCount = e.FramesSorted ? 1 : 5;
                int RowCount = 0;
                e.CommentsFound = false;
                e.FirstComment = e.LastComment = e.PrevComment = -1;
                for (int Pass = 0; Pass < PassCount; Pass++)
                {
                    int f;
                    int fn;
                    bool isPartial;
                    int left, top, bottom;
                    for (fn = 0; fn < e.TotalFrames; fn++)
                    {
                        // frame[fn].DispFrame maps loop position to the frame to paint, so the
                        // order comes from that mapping rather than from the frame indices.
                        f = e.frame[fn].DispFrame;
                        if (True(e.frame[f].flags & 2097152))
                        {
                            continue;
                        }
                        fx = e.frame[f].ParaFrameId;
                        if (fx > 0 && e.ParaFrame[fx].width < 0)
                        {
                            continue;
                        }
                        if (fx > 0 && True(e.ParaFrame[fx].flags2 & 2048))
                        {
                            continue;
                        }
                        if (!e.FramesSorted)
                        {
                            // Any one of these clauses drops the frame from the current pass.
                            // Empty paragraph frames that are their own BoxFrame are dropped from
                            // passes 2 to 4.
                            if (Pass == 0 && fx != 0 || Pass > 0 && fx == 0 && False(e.frame[f].flags & 66016) || Pass == 1 && !e.frame[f].empty && e.CurLine >= e.frame[f].PageFirstLine && e.CurLine <= e.frame[f].PageLastLine || Pass > 1 && e.frame[f].empty && e.frame[f].BoxFrame == f && fx > 0 || Pass == 2 && !e.frame[f].empty && (e.CurLine < e.frame[f].PageFirstLine || e.CurLine > e.frame[f].PageLastLine))
                            {
                                continue;
                            }
                            // A partial frame with bit 512 and a fill pattern counts as
                            // non-partial, so it is painted in the regular passes rather than in
                            // pass 3.
                            isPartial = True(e.ParaFrame[fx].flags & ID_INSERT_CHECKBOX);
                            if (isPartial && True(e.ParaFrame[fx].flags & 512) && e.ParaFrame[fx].FillPattern > 0)
                            {
                                isPartial = false;
                            }
                            if (Pass != 3 && isPartial != false || Pass == 3 && !isPartial || Pass != 4 && True(e.frame[f].flags & 66016) || Pass == 4 && False(e.frame[f].flags & 66016))
                            {
                                continue;
                            }
                        }
                        e.CurFrame = f;
                        // The transparency setting is per frame: frame bit 16 or the global
                        // TerFlags2 bit 32.
                        e.EnableTransparent = True(e.frame[e.CurFrame].flags & 16) || True(e.TerFlags2 & 32);
                        RowCount++;
                        // DispOrder numbers frames in the order they are reached, counting across
                        // all passes.
                        e.frame[f].DispOrder = RowCount;
                        // With TerOpFlags bit 4 outside repagination, a plain frame whose first
                        // line belongs to a paragraph frame starts one line later. This change
                        // stays in the frame's PageFirstLine.
                        if (True(e.TerOpFlags & 4) && !e.repaginating && e.frame[f].ParaFrameId == 0 && e.frame[f].PageFirstLine < e.frame[f].PageLastLine)
                        {
                            int line = e.frame[f].PageFirstLine;
                            if (line >= 0 && line < e.TotalLines && e.text[line].fid > 0)
                            {
                                e.frame[f].PageFirstLine++;
                            }
                        }
                        // The screen rectangle starts as the frame rectangle without SpaceTop.
                        e.frame[f].ScrX = e.frame[f].x;
                        e.frame[f].ScrY = e.frame[f].y + e.frame[f].SpaceTop;
                        e.frame[f].ScrWidth = e.frame[f].width;
                        e.frame[f].ScrHeight = e.frame[f].height - e.frame[f].SpaceTop;
                        // LimitY caps the visible height. Example: y 100, SpaceTop 10, height 300,
                        // LimitY 250 give ScrY 110 and ScrHeight 250 - 110 = 140.
                        if (e.frame[f].LimitY != -1 && e.frame[f].height > e.frame[f].LimitY - e.frame[f].y)
                        {
                            e.frame[f].ScrHeight = e.frame[f].LimitY - e.frame[f].ScrY;
                        }
                        // ScrLastLine is kept on line and range repaints, because their row
                        // indexes below are measured against the earlier screen line range.
                        e.frame[f].ScrFirstLine = -1;
                        if (e.PaintFlag != 2 && e.PaintFlag != 3)
                        {
                            e.frame[f].ScrLastLine = -1;
                        }
                        // Bit 4 is cleared here and set again only for frames that pass every
                        // visibility test, so it marks the frames painted this time.
                        e.frame[f].flags = tc.ResetUintFlag(ref e.frame[f].flags, 4);
                        // The border bits are saved because clipping below clears the top and
                        // bottom edges; they are restored after the frame is drawn.
                        int framebc0 = e.frame[f].border;
                        // Frames whose paragraph frame or cell has a text angle are exempt from
                        // the horizontal culling and from the top-edge test.
                        bool txtAngle = false;
                        if (e.frame[f].ParaFrameId > 0)
                        {
                            txtAngle = e.ParaFrame[e.frame[f].ParaFrameId].TextAngle > 0;
                        }
                        else if (e.frame[f].CellId > 0)
                        {
                            txtAngle = e.cell[e.frame[f].CellId].TextAngle > 0;
                        }
                        if (e.frame[f].ScrX >= e.TerWinOrgX + e.TerWinWidth && !txtAngle)
                        {
                            continue;
                        }
                        if (e.frame[f].ScrX + e.frame[f].ScrWidth <= e.TerWinOrgX && !txtAngle)
                        {
                            continue;
                        }
                        if (e.frame[f].y >= e.TerWinOrgY + e.TerWinHeight)
                        {
                            continue;
                        }
                        if (e.frame[f].LimitY != -1 && e.frame[f].y > e.frame[f].LimitY)
                        {
                            continue;
                        }
                        if (e.frame[f].ScrY + e.frame[f].ScrHeight <= e.TerWinOrgY && !txtAngle)
                        {
                            continue;
                        }
                        // A cell with flags bit 16 is skipped unless its frame carries bit 32768.
                        if (e.frame[f].CellId > 0 && True(e.cell[e.frame[f].CellId].flags & 16) && False(e.frame[f].flags & 32768))
                        {
                            continue;
                        }
                        // SetFrameBoxClipping returns the updated sectClip state, and OurRestoreDC
                        // undoes it once all passes are done.
                        sectClip = SetFrameBoxClipping(gr, f, sectClip, 0, 0);
                        e.frame[f].flags |= 4;
                        // The frame's picture entry records which frame shows it.
                        if (e.ParaFrame[fx].pict > 0)
                        {
                            int font = e.ParaFrame[fx].pict;
                            if (font >= 0 && font < e.TotalFonts)
                            {
                                e.TerFont[font].DispFrame = f;
                            }
                        }
                        // A non-empty frame with bit 8 holds a single object line. On full paints
                        // it takes two row slots whose first slot starts at ScrY with zero height,
                        // and the arrays grow when the offset reaches MaxLinesPerWin.
                        if (!e.frame[f].empty && True(e.frame[f].flags & 8))
                        {
                            e.frame[f].ScrFirstLine = e.frame[f].ScrLastLine = e.frame[f].PageFirstLine;
                            if (e.PaintFlag != 2 && e.PaintFlag != 3)
                            {
                                e.frame[f].ScrFirstLine = e.frame[f].ScrLastLine = e.frame[f].PageFirstLine;
                                e.frame[f].RowOffset = b;
                                e.RowX[b] = 0;
                                e.RowY[b] = e.frame[f].ScrY;
                                e.RowHeight[b] = 0;
                                b += 2;
                                if (b >= e.MaxLinesPerWin)
                                {
                                    ExpandRowArrays(b);
                                }
                            }
                            // Paragraph-frame bit 0x100 draws a line object and bit 0x200 a
                            // rectangle object. A picture whose style has bit 0x80 gets its
                            // position set to the frame's top-left.
                            if (e.PaintFlag != 2)
                            {
                                if (True(e.ParaFrame[fx].flags & 0x100))
                                {
                                    DrawLineObject(gr, f, 0, 0, 0, 0, 0);
                                }
                                else if (True(e.ParaFrame[fx].flags & 0x200))
                                {
                                    DrawRectObject(gr, f, 0, 0, 0, 0, 0);
                                }
                                int font = e.ParaFrame[fx].pict;
                                if (font > 0 && font < e.TotalFonts && True(e.TerFont[font].style & 0x80))
                                {
                                    e.TerFont[font].PictX = e.frame[f].x;
                                    e.TerFont[font].PictY = e.frame[f].y;
                                }
                            }
                        }
                        else if (!e.frame[f].empty && True(e.frame[f].flags & 2048))
                        {
                            // Picture frames and footnote frames have their own painters; every
                            // other frame is painted as text rows.
                            DrawPictFrame(gr, f);
                        }
                        else if (True(e.frame[f].flags & 8192))
                        {
                            DrawFootnote(gr, f, true);
                        }
                        else
                        {
                            // Shading, background colour and flags are copied to shared fields
                            // that the row painting reads for this frame.
                            e.FrameShading = e.frame[f].shading;
                            e.FrameBkColor = e.frame[f].BackColor;
                            e.PaintFrameFlags = e.frame[f].flags;
                            // For paragraph frames with any bit of 0x20080, a white or non-cell
                            // background takes the paragraph frame's colour when it has a fill
                            // pattern, and shading is turned off with -1.
                            if (True(e.ParaFrame[fx].flags & 0x20080))
                            {
                                if (IsSameColor(e.FrameBkColor, tc.CLR_WHITE) || e.frame[f].CellId == 0)
                                {
                                    if (e.ParaFrame[fx].FillPattern > 0)
                                    {
                                        e.FrameBkColor = e.ParaFrame[fx].BackColor;
                                    }
                                    e.FrameShading = -1;
                                }
                            }
                            // The border widths are converted from twips. Index 0 is used when bit
                            // 1 is set, index 2 with bit 4 and index 3 with bit 8, and an unset
                            // edge counts as 0.
                            int bl, br, bt;
                            bl = br = bt = 0;
                            if (True(e.frame[f].border & 1))
                            {
                                bt = TwipsToScrY(e.frame[f].BorderWidth[0]);
                            }
                            if (True(e.frame[f].border & 4))
                            {
                                br = TwipsToScrY(e.frame[f].BorderWidth[2]);
                            }
                            if (True(e.frame[f].border & 8))
                            {
                                bl = TwipsToScrY(e.frame[f].BorderWidth[3]);
                            }
                            // On paints with PaintFlag 4 or above, the SpaceTop gap above the text
                            // is filled when it is wider than the top border, visible and not
                            // rotated. The rectangle runs from below the top border down to ScrY,
                            // inset by the side widths; bit 131072 removes the inset.
                            if (e.PaintFlag >= 4 && FrameToDraw(f, PaintLine) && e.frame[f].SpaceTop - bt > 0 && e.frame[f].ScrY > e.TerWinOrgY && e.frame[f].y < e.TerWinOrgY + e.TerWinHeight && LineTextAngle(-f) == 0)
                            {
                                if (True(e.frame[f].flags & 131072))
                                {
                                    br = bl = 0;
                                }
                                SetRect(out RECT rp0, e.frame[f].ScrX + br, e.frame[f].y + bt, e.frame[f].ScrX + e.frame[f].ScrWidth - bl + 1, e.frame[f].ScrY);
                                if (HilightCellFrame(f))
                                {
                                    SetColor(gr, 'H', 0);
                                }
                                else
                                {
                                    SetColor(gr, 'T', 0);
                                }
                                // With a background picture the fill is drawn transparently.
                                // TerTextOut is called with no text, so only the rectangle is
                                // painted.
                                if (True(e.BkPictId))
                                {
                                    e.transparent = true;
                                }
                                TerTextOut(gr, rp0.left, rp0.top, rp0, null, 0, null, 0);
                            }
                            // The frame's left, right, top and bottom taken here are the edges
                            // used for the cell and row drag objects below.
                            e.frame[f].ScrFirstLine = e.frame[f].PageFirstLine;
                            if (e.PaintFlag != 2 && e.PaintFlag != 3)
                            {
                                e.frame[f].ScrLastLine = e.frame[f].PageLastLine;
                            }
                            left = e.frame[f].ScrX;
                            int right0 = e.frame[f].ScrX + e.frame[f].ScrWidth;
                            top = e.frame[f].y;
                            bottom = top + e.frame[f].height;
                            // For an empty frame in the row's last cell with bit 1048576, the edge
                            // moves one pixel inward: the left edge with bit 131072, the right
                            // edge otherwise.
                            if (e.frame[f].empty && e.frame[f].CellId > 0 && e.cell[e.frame[f].CellId].NextCell == -1 && True(e.frame[f].flags & 1048576))
                            {
                                if (True(e.frame[f].flags & 131072))
                                {
                                    left++;
                                }
                                else
                                {
                                    right0--;
                                }
                            }
                            if (!e.frame[f].empty && e.frame[f].ScrY < e.TerWinOrgY && !txtAngle)
                            {
                                y = e.frame[f].ScrY;
                                int ScrLine = e.frame[f].ScrFirstLine;
                                while (true)
                                {
                                    if (TableLevel(ScrLine) != e.frame[f].level)
                                    {
                                        cx = 0;
                                    }
                                    else
                                    {
                                        cx = ScrLineHeight(ScrLine, true);
                                    }
                                    // The walk breaks at the first line whose bottom passes the
                                    // origin or at the last line, so ScrLine always stays inside
                                    // the frame's range.
                                    if (y + cx > e.TerWinOrgY || ScrLine == e.frame[f].ScrLastLine)
                                    {
                                        break;
                                    }
                                    y += cx;
                                    ScrLine++;
                                }
                                // The height shrinks by the skipped amount. The first frame
                                // clipped this way sets BeginLine, and the top border bit is
                                // cleared so that no border is drawn at the cut edge.
                                e.frame[f].ScrHeight = e.frame[f].ScrHeight - (y - e.frame[f].ScrY);
                                e.frame[f].ScrY = y;
                                e.frame[f].ScrFirstLine = ScrLine;
                                if (e.BeginLine < 0)
                                {
                                    e.BeginLine = ScrLine;
                                }
                                e.frame[f].border &= ~1;
                            }
                            // A frame running past the window bottom is cut there, and bit 2 of
                            // its border is cleared.
                            if (e.frame[f].ScrY + e.frame[f].ScrHeight > e.TerWinOrgY + e.TerWinHeight && !txtAngle)
                            {
                                e.frame[f].ScrHeight = e.TerWinOrgY + e.TerWinHeight - e.frame[f].ScrY;
                                e.frame[f].border &= ~2;
                            }
                            // Non-paragraph frames with bit 1, other than the last frame, are
                            // widened to the window's right edge.
                            if (f < e.TotalFrames - 1 && True(e.frame[f].flags & 1) && !txtAngle && e.frame[f].ParaFrameId == 0)
                            {
                                e.frame[f].ScrWidth = e.TerWinOrgX + e.TerWinWidth - e.frame[f].ScrX;
                            }
                            // The last frame, or a bit-256 frame on the last page, fills the
                            // window to the right and to the bottom. Its stored height is
                            // overwritten as well.
                            if (f == e.TotalFrames - 1 || True(e.frame[f].flags & 256) && e.frame[f].PageNo == e.TotalPages - 1)
                            {
                                if (!txtAngle)
                                {
                                    e.frame[f].ScrWidth = e.TerWinOrgX + e.TerWinWidth - e.frame[f].ScrX;
                                    e.frame[f].ScrHeight = e.frame[f].height = e.TerWinOrgY + e.TerWinHeight - e.frame[f].ScrY;
                                }
                            }
                            e.SectLine = GetSectDisplayLine(e.CurFrame);
                            // On a line repaint, only the frame containing PaintLine at its own
                            // level paints that one row, indexed from ScrFirstLine. The break ends
                            // this pass's frame loop, but later passes still run when there are
                            // five.
                            if (e.PaintFlag == 2)
                            {
                                if (!e.frame[f].empty && TableLevel(PaintLine) == e.frame[f].level && PaintLine >= e.frame[f].ScrFirstLine && PaintLine <= e.frame[f].ScrLastLine)
                                {
                                    PaintRows(gr, PaintLine - e.frame[f].ScrFirstLine, PaintLine - e.frame[f].ScrFirstLine);
                                    break;
                                }
                            }
                            else if (e.PaintFlag == 3)
                            {
                                // On a range repaint, every line from PaintBegLine to PaintEndLine
                                // that this frame shows is painted. The pass's frame loop ends
                                // once the frame holding PaintEndLine has been handled.
                                PaintLine = e.PaintBegLine;
                                for (; PaintLine <= e.PaintEndLine; PaintLine++)
                                {
                                    if (!e.frame[f].empty && TableLevel(PaintLine) == e.frame[f].level && PaintLine >= e.frame[f].ScrFirstLine && PaintLine <= e.frame[f].ScrLastLine)
                                    {
                                        PaintRows(gr, PaintLine - e.frame[f].ScrFirstLine, PaintLine - e.frame[f].ScrFirstLine);
                                    }
                                }
                                if (!e.frame[f].empty && e.PaintEndLine >= e.frame[f].ScrFirstLine && e.PaintEndLine <= e.frame[f].ScrLastLine)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // On full paints, the frame's rows start at offset b. Frames with
                                // bit 65536 paint no rows here; DrawPageBorderBox handles them
                                // below.
                                e.frame[e.CurFrame].RowOffset = b;
                                if (False(e.frame[f].flags & 65536))
                                {
                                    PaintRows(gr, 0, 9999);
                                }
                                // Cells get drag handles unless highlighting is active with
                                // stretching, a frame bit of 528384 is set, or TerFlags3 bit 2 is
                                // set. The sides are swapped when bit 131072 is set.
                                if (e.frame[e.CurFrame].CellId > 0 && (e.HilightType == 0 || e.StretchHilight == false))
                                {
                                    if (False(e.frame[e.CurFrame].flags & 528384) && False(e.TerFlags3 & 2))
                                    {
                                        int rowId = e.frame[e.CurFrame].RowId;
                                        bool isRView = True(e.frame[e.CurFrame].flags & 131072);
                                        if (False(e.TerFlags5 & 1048576))
                                        {
                                            // Kind 11 is created once per row, at the row's first
                                            // cell. Kind 10 is created at the cell's trailing
                                            // edge, and only TerFlags5 bit 1048576 suppresses
                                            // both.
                                            if (e.TableRow[rowId].FirstCell == e.frame[e.CurFrame].CellId)
                                            {
                                                CreateCellDragObj(11, e.frame[f].RowId, isRView ? right0 : left, top, bottom);
                                            }
                                            if (!e.frame[f].empty)
                                            {
                                                CreateCellDragObj(10, e.frame[f].CellId, isRView ? left : right0, top, bottom);
                                            }
                                        }
                                        // Kind 12 spans the cell's bottom edge and is suppressed
                                        // by TerFlags5 bit 131072.
                                        if (False(e.TerFlags5 & 131072) && !e.frame[f].empty)
                                        {
                                            CreateRowDragObj(12, e.frame[f].CellId, isRView ? right0 : left, isRView ? left : right0, bottom);
                                        }
                                    }
                                }
                                // The offset advances by the line count plus one spare slot.
                                // Example: ScrFirstLine 5 and ScrLastLine 9 give 5 lines, so b
                                // grows by 6.
                                if (!e.frame[f].empty)
                                {
                                    int lineCount = e.frame[f].ScrLastLine - e.frame[f].ScrFirstLine + 1;
                                    b = b + lineCount + 1;
                                    if (b >= e.MaxLinesPerWin)
                                    {
                                        ExpandRowArrays(b);
                                    }
                                }
                                // Frames with bit 2 get a separator 2 pixels above their bottom,
                                // but only if it falls inside the window and neither fitted view
                                // nor TerFlags2 bit 8192 is on.
                                if (True(e.frame[f].flags & 2) && !e.TerArg.FittedView && False(e.TerFlags2 & 8192))
                                {
                                    y = e.frame[f].y + e.frame[f].height - 2;
                                    if (y >= e.TerWinOrgY && y < e.TerWinOrgY + e.TerWinHeight)
                                    {
                                        // The last frame, when pages remain after LastFramePage,
                                        // gets a break line with message 145. The frame before
                                        // FirstPage2Frame gets a black dotted line, and with
                                        // EditPageHdrFtr any other frame gets a light dotted line.
                                        if (f == e.TotalFrames - 1 && e.LastFramePage + 1 < e.TotalPages)
                                        {
                                            if (!e.BorderShowing)
                                            {
                                                WriteBreakLine(gr, e.MsgString[145], e.TerWinOrgX, y, e.TerWinWidth, null);
                                            }
                                        }
                                        else if (f == e.FirstPage2Frame - 1)
                                        {
                                            if (e.frame[f].height > 0 && !e.BorderShowing)
                                            {
                                                DrawDottedLine(gr, e.frame[f].x, y, e.frame[f].x + e.frame[f].width, y, Color.Black);
                                            }
                                        }
                                        else if (e.EditPageHdrFtr)
                                        {
                                            DrawLightDottedLine(gr, e.frame[f].x, y, e.frame[f].x + e.frame[f].width, y);
                                        }
                                    }
                                }
                                if (True(e.frame[f].flags & FRAME_BORDER))
                                {
                                    DrawPageBorder(gr, f);
                                }
                            }
                            // The border box is drawn on full and partial paints alike.
                            if (True(e.frame[f].flags & 65536))
                            {
                                DrawPageBorderBox(gr, f);
                            }
                            // Puts back the border bits that clipping cleared.
                            e.frame[f].border = framebc0;
                            if (!e.frame[f].empty)
                            {
                                // WinHeight adds up the visible lines of every non-empty text
                                // frame painted.
                                e.WinHeight += e.frame[f].ScrLastLine - e.frame[f].ScrFirstLine + 1;
                            }
                        }
                    }
                }
                // CommentsFound is reset before the passes. Comments are formatted and drawn once
                // after all frames, on full paints only.
                if (e.PaintFlag != 2 && e.PaintFlag != 3 && e.CommentsFound)
                {
                    FormatAndDrawComments(gr);
                }
                // The clipping saved by SetFrameBoxClipping is undone once for the whole paint.
                if (sectClip)
                {
                    OurRestoreDC(gr, -1);
                }
                e.CurFrame = f0;
                // If no frame was clipped at the top, the current line serves as BeginLine.
                if (e.BeginLine < 0)
                {
                    e.BeginLine = e.CurLine;
                }
                // EnableTransparent is reset because each frame set it for itself only.
                e.EnableTransparent = false;
            }
        }

    }
}

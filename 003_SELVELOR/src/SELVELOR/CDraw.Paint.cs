/*
 * Paints the editor window and the objects inside it, with all state held in e. PaintTer works out
 * from PaintFlag and WrapFlag how much text to rewrap and redraw. It draws into the buffer
 * Graphics when one exists and then copies it to the screen. It then redraws the ruler, scroll
 * bars, caret and border spill, and resets the flags to their full-repaint values for the next
 * call. PictOut draws one picture or embedded control entry of TerFont and records controls in the
 * ScrCtl slot table. RedrawNonText repaints the areas outside the text named by a spill mask, and
 * RepaintTer answers a paint event by renewing TerGr and calling TerRepaint.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Design;
using Microsoft.VisualBasic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
namespace SELVELOR
{
    internal partial class CDraw : COp
    {
        /// <summary>
        /// Returns true on every path. After the setup steps it loops: each pass rewraps, draws and
        /// finishes one screen. In non-page mode the loop runs again with BeginLine one line lower
        /// while the cursor line is still past frame 0's last screen line, so the cursor ends up
        /// visible.
        /// </summary>
        internal bool PaintTer()
        {
            // Each step stores a timestamp here. One loop pass writes at most 7 entries, and the
            // index restarts at 0 on every pass, so the 100 slots never run out.
            long[] Ticks = new long[100];
            // Reset to 0 at the start of each loop pass.
            int t = 0;
            dm("PaintTer");
            if (!e.UseWin)
            {
                return true;
            }
            // Painting is skipped while PaintEnabled is false or TerFlags4 bit 16 is set.
            // ReposPageHdrFtr below relies on this to block painting while it runs.
            if (!e.PaintEnabled || True(e.TerFlags4 & 16))
            {
                return true;
            }
            // With a buffer Graphics, all drawing goes off screen and BlastToScreen copies it
            // later. Without one, drawing goes straight to TerGr.
            System.Drawing.Graphics Gr = (True(e.BufGr)) ? e.BufGr : e.TerGr;
            if (True(e.BufGr))
            {
                GetOpDC(e.BufGr);
            }
            // InPainting stays true until the end of the method. RepaintTer returns at once while
            // it is set, so a paint event that arrives mid-paint does not start a nested repaint.
            // The print-preview branch clears it itself before returning.
            e.InPainting = true;
            if (e.InPrintPreview)
            {
                PaintPrintPreview();
                e.InPainting = false;
                return true;
            }
            // A highlight whose start or end row lies at or past TotalLines is dropped. Setting
            // HilightType to 0 keeps the highlight code below from indexing e.text with those
            // rows.
            if (e.HilightBegRow >= e.TotalLines || e.HilightEndRow >= e.TotalLines)
            {
                e.HilightType = 0;
            }
            // Fonts are rebuilt before any text is measured or drawn in this call.
            if (e.FontsReleased)
            {
                RecreateFonts(e.TerGr);
            }
            int m;
            // A pending initial background bitmap is pasted as a picture once. A non-zero picture
            // id becomes the background picture. InitBkBM is cleared so this does not repeat, and
            // the text map is deleted because the background has changed.
            if (True(e.InitBkBM))
            {
                m = e.TerPastePicture("", e.InitBkBM, 0, 0, false);
                e.InitBkBM = null;
                if (True(m))
                {
                    e.TerSetBkPictId(m, 1, false);
                }
                DeleteTextMap(true);
            }
            // When PaintFlag has bit 1 set, a mismatch between PageBreakShowing and what LineInfo
            // reports for the current line with argument 4 forces a full repaint (PaintFlag 4).
            if (True(e.PaintFlag & 1))
            {
                if (e.PageBreakShowing && !LineInfo(e.CurLine, 4))
                {
                    e.PaintFlag = 4;
                }
                if (!e.PageBreakShowing && LineInfo(e.CurLine, 4))
                {
                    e.PaintFlag = 4;
                }
            }
            // PaintFlag 6 deletes the text map with argument true. Otherwise, a full repaint over
            // a background picture deletes it with argument false when UseTextMap is off.
            if (e.PaintFlag == 6)
            {
                DeleteTextMap(true);
            }
            else
            {
                if (True(e.BkPictId) && e.PaintFlag == 4 && False(e.UseTextMap))
                {
                    DeleteTextMap(false);
                }
            }
            // Value 6 is folded into 4 once the map is gone, because the drawing code below tests
            // only 2, 3, 4 and 5.
            if (e.PaintFlag == 6)
            {
                e.PaintFlag = 4;
            }
            if (e.PosPageHdrFtr)
            {
                e.PaintEnabled = false;
                ReposPageHdrFtr(false);
                e.PaintEnabled = true;
            }
            AdjustHiddenPos();
            while (true)
            {
                // Holds the flag as it was when the pass began. The ruler test near the end uses
                // it because PaintFlag is changed several times during the pass.
                int SavePaintFlag = e.PaintFlag;
                t = 0;
                // Default wrap span is the window height plus 10 lines. Page mode with a frame
                // uses plus 20, and WrapFlag 4 uses exactly one page.
                int NumLinesForWrap = e.WinHeight + 10;
                if (e.TerArg.PageMode)
                {
                    // In page mode, wrapping starts at the line UnitsToLine finds for the current
                    // frame's x and the window's Y origin. If that line is after the cursor, the
                    // page's first line is used instead, and then the cursor line itself, so
                    // BeginLine never lies after CurLine.
                    if ((e.CurFrame = GetFrame(e.CurLine)) >= 0)
                    {
                        NumLinesForWrap = e.WinHeight + 20;
                        e.BeginLine = UnitsToLine(e.frame[e.CurFrame].x, e.TerWinOrgY);
                        if (e.CurLine < e.BeginLine)
                        {
                            e.BeginLine = e.PageInfo[e.CurPage].FirstLine;
                            if (e.CurLine < e.BeginLine)
                            {
                                e.BeginLine = e.CurLine;
                            }
                        }
                        // A frame with flag bit 4 whose valid ScrFirstLine lies earlier than
                        // BeginLine starts wrapping from that earlier line.
                        if (True(e.frame[e.CurFrame].flags & 4) && e.frame[e.CurFrame].ScrFirstLine < e.BeginLine &&
                            e.frame[e.CurFrame].ScrFirstLine >= 0)
                        {
                            e.BeginLine = e.frame[e.CurFrame].ScrFirstLine;
                        }
                        // When BeginLine and CurLine differ in the PAGE_HDR_FTR paragraph flag,
                        // wrapping starts at the cursor line so body text and header or footer
                        // text are not wrapped as one run.
                        if (True(e.PfmtId[e.text[e.BeginLine].pfmt].flags & PAGE_HDR_FTR) != True(e.PfmtId[e.text[e.CurLine].pfmt].flags & PAGE_HDR_FTR))
                        {
                            e.BeginLine = e.CurLine;
                            if ((False(e.PfmtId[e.text[e.CurLine].pfmt].flags & PAGE_HDR_FTR) && e.BeginLine >= e.PageInfo[e.CurPage].FirstLine) &&
                                (e.BeginLine <= e.PageInfo[e.CurPage].FirstLine))
                            {
                                e.BeginLine = e.PageInfo[e.CurPage].FirstLine;
                            }
                        }
                        if (e.WrapFlag == 4)
                        {
                            e.BeginLine = e.PageInfo[e.CurPage].FirstLine;
                            if (e.CurPage == (e.TotalPages - 1))
                            {
                                NumLinesForWrap = e.TotalLines - e.BeginLine;
                            }
                            else
                            {
                                NumLinesForWrap = e.PageInfo[e.CurPage + 1].FirstLine - e.BeginLine;
                            }
                        }
                    }
                }
                Ticks[t++] = DateTime.Now.Ticks;
                // Wrapping needs WordWrap on, a non-zero WrapFlag and TerOpFlags2 bit 1 clear.
                // When no command is running (CommandId <= 0) and a message with id 258 is queued
                // for the window, the wrap is deferred through WrapPending instead of being done
                // now.
                if (e.TerArg.WordWrap && e.WrapFlag != 0 && False(e.TerOpFlags2 & 1))
                {
                    if (e.CommandId > 0 || !PeekMessage(out MSG leftover, e.hTerWnd, 258, 258, 2))
                    {
                        WordWrap(e.BeginLine, NumLinesForWrap);
                    }
                    else
                    {
                        e.WrapPending = true;
                    }
                }
                Ticks[t++] = DateTime.Now.Ticks;
                // A leftover scroll bitmap forces a full repaint. It is then disposed, and the
                // field is always nulled.
                if (True(e.ScrollBM))
                {
                    e.PaintFlag = 4;
                }
                if (True(e.ScrollBM))
                {
                    e.ScrollBM.Dispose();
                }
                e.ScrollBM = null;
                // Keeps the cursor inside the text. With word wrap, a line of length 5 and CurCol
                // 7, CurCol becomes 4. A line of length 0 gives -1, which the next test raises to
                // 0.
                if (e.CurLine >= e.TotalLines)
                {
                    e.CurLine = e.TotalLines - 1;
                }
                if (e.TerArg.WordWrap && e.CurCol >= e.text[e.CurLine].len)
                {
                    e.CurCol = e.text[e.CurLine].len - 1;
                }
                if (e.CurCol < 0)
                {
                    e.CurCol = 0;
                }
                HorScrollCheck();
                // Moving to another page makes the rest of the pass rewrap (WrapFlag 3) and
                // repaint fully.
                int SaveCurPage = e.CurPage;
                e.CurPage = GetCurPage(e.CurLine);
                if (e.CurPage != SaveCurPage)
                {
                    e.WrapFlag = 3;
                    e.PaintFlag = 4;
                }
                if (e.CurCol < 0)
                {
                    e.CurCol = 0;
                }
                if (!e.TerArg.PageMode)
                {
                    // Example of the shift: with WinHeight 30, CurLine 50 and CurRow 30, BeginLine
                    // becomes 50 - 29 = 21. The line below then sets CurRow to 29, the bottom row.
                    // No shift happens when the whole document fits in the window.
                    if (e.CurRow >= e.WinHeight && !DocFitsInWindow())
                    {
                        // shift window
                        e.BeginLine = (e.CurLine - (e.WinHeight - 1));
                        if (e.BeginLine < 0)
                        {
                            e.BeginLine = 0;
                        }
                        e.PaintFlag = 4;
                    }
                    if (e.BeginLine < 0)
                    {
                        e.BeginLine = 0;
                    }
                    // CurRow is always recomputed from BeginLine. A negative value means the
                    // cursor is above the first shown line, so the view scrolls up to make it row
                    // 0.
                    e.CurRow = (e.CurLine - e.BeginLine);
                    if (e.CurRow < 0)
                    {
                        e.BeginLine = e.CurLine;
                        e.CurRow = 0;
                        e.PaintFlag = 4;
                    }
                }
                // WinYOffset applies only while BeginLine equals WinYOffsetLine. Otherwise the
                // line marker becomes -1 and the offset drops to 0.
                if (e.BeginLine != e.WinYOffsetLine)
                {
                    e.WinYOffsetLine = -1;
                }
                if (e.WinYOffsetLine == -1)
                {
                    e.WinYOffset = 0;
                }
                // A highlight being stretched always forces a full repaint. SyncHilight runs
                // unless a table selection is showing and both highlight ends lie in the same
                // table.
                if (e.HilightType != 0 && e.StretchHilight)
                {
                    if ((!e.TblSelCursShowing || !InSameTable(e.text[e.HilightBegRow].cid, e.text[e.HilightEndRow].cid)))
                    {
                        SyncHilight();
                    }
                    if (e.PaintFlag != 4)
                    {
                        e.PaintFlag = 4;
                    }
                }
                // A highlight that has stopped stretching and has zero extent (same row and column
                // at both ends) is cleared.
                if ((e.HilightType != 0) && !e.StretchHilight && (e.HilightBegRow == e.HilightEndRow) && (e.HilightBegCol == e.HilightEndCol))
                {
                    e.HilightType = 0;
                }
                // Outside page mode, frame 0 stands for the whole document, starting at BeginLine
                // on screen.
                if (!e.TerArg.PageMode)
                {
                    e.CurFrame = 0;
                    e.frame[e.CurFrame].ScrFirstLine = e.BeginLine;
                    e.frame[e.CurFrame].PageFirstLine = 0;
                    e.frame[e.CurFrame].PageLastLine = e.TotalLines - 1;
                    e.frame[e.CurFrame].level = 0;
                }
                // A highlighted picture or frame tabs force a full repaint, and their drag
                // outlines are drawn before DeleteDragObjects runs.
                if (e.PictureHilighted)
                {
                    e.PaintFlag = 4;
                    DrawDragPictRect();
                }
                if (e.FrameTabsHilighted)
                {
                    e.PaintFlag = 4;
                    DrawDragFrameTabs();
                }
                DeleteDragObjects(1, 3);
                // A pending spell check is turned into a full repaint only when the word at the
                // cursor is not being edited. Any full repaint then clears SpellPending.
                if ((e.PaintFlag < 4) && e.SpellPending && !WordBeingEdited())
                {
                    e.PaintFlag = 4;
                }
                if (e.PaintFlag >= 4)
                {
                    e.SpellPending = false;
                }
                if (e.PaintFlag >= 4)
                {
                    // Before a full repaint, flag bits 88 (8, 16 and 64) are cleared on every
                    // in-use font entry with style bit 128. PictOut clears bit 16 and may set bit
                    // 8 as it draws an entry, so the control check after drawing sees only this
                    // pass's state.
                    for (int i = 0; i < e.TotalFonts; i++)
                    {
                        if (e.TerFont[i].InUse && True(e.TerFont[i].style & 128))
                        {
                            tc.ResetUintFlag(ref e.TerFont[i].flags, 88);
                        }
                    }
                }
                // RepaintNo counts passes. DirtyRect.left of -1 marks the dirty rectangle as
                // empty.
                e.RepaintNo++;
                e.DirtyRect.left = -1;
                if (e.PaintFlag >= 4)
                {
                    e.PageBreakShowing = false;
                }
                e.DrawBknd = true;
                // For a full repaint into the buffer with no background picture, the whole window
                // rectangle is filled with the page color through an opaque ExtTextOut. DrawBknd
                // stays false for the row drawing that follows and is set back to true after the
                // DCs are released. Every other case uses ClearScrForXparentWrite.
                if ((e.PaintFlag == 4) && e.BkPictId == 0 && (Gr == e.BufGr))
                {
                    RECT r;
                    SetRect(out r, e.TerWinOrgX, e.TerWinOrgY, (e.TerWinOrgX + e.TerWinWidth), (e.TerWinOrgY + e.TerWinHeight));
                    Color OldClr = SetBkColor(Gr, PageColor());
                    OurExtTextOut(Gr, (int)0, (int)0, ETO_OPAQUE, r, null, 0, null);
                    SetBkColor(Gr, OldClr);
                    e.DrawBknd = false;
                }
                else
                {
                    ClearScrForXparentWrite(Gr);
                }
                // The highlight segment and pending picture counts restart at zero. Segments
                // gathered while drawing are drawn after the DCs are released.
                e.TotalHlSegs = 0;
                e.TotalPendPicts = 0;
                e.CloseDC = false;
                Ticks[t++] = DateTime.Now.Ticks;
                if (e.TerArg.PageMode)
                {
                    // In page mode, PaintFlag 2 or 3 repaints only the current line unless its
                    // height has changed. A change is signalled by TerFlags2 bit 1048576, or by
                    // the row height plus spacing above and below differing from ScrLineHeight. A
                    // height change turns this into a full repaint and rewrap, with PaintFrames
                    // given -1 for all lines.
                    if (e.PaintFlag == 2 || e.PaintFlag == 3)
                    {
                        bool CurLineHeightChanged = (True(e.TerFlags2 & 1048576));
                        if (!CurLineHeightChanged)
                        {
                            int Height = GetRowHeight(e.CurLine);
                            GetLineSpacing(e.CurLine, Height, out int above, out int below, true);
                            Height += above + below;
                            if (ScrLineHeight(e.CurLine, false) != Height)
                            {
                                CurLineHeightChanged = true;
                            }
                        }
                        if (CurLineHeightChanged)
                        {
                            e.PaintFlag = 4;
                            e.WrapFlag = 3;
                            ClearScrForXparentWrite(Gr);
                            PaintFrames(Gr, -1);
                        }
                        else
                        {
                            PaintFrames(Gr, e.CurLine);
                        }
                    }
                    else
                    {
                        if (e.PaintFlag == 5 || e.PaintFlag == 4)
                        {
                            PaintFrames(Gr, -1);
                        }
                    }
                }
                else
                {
                    // Outside page mode the caret is hidden while rows are drawn and shown again
                    // after the screen is updated. PaintFlag 2 redraws only CurRow. If the line's
                    // height no longer matches its row height, it becomes 5, which redraws from
                    // the row above the cursor to the end (9999 is the upper row limit). PaintFlag
                    // 4 redraws from row 0.
                    if (e.CaretEnabled && !e.CaretHidden)
                    {
                        HideCaret(e.hTerWnd);
                    }
                    TerSetClipRgn();
                    if (e.PaintFlag == 2)
                    {
                        if (GetLineHeight(e.CurLine, out int above, out int below) != GetRowHeight(e.CurLine))
                        {
                            e.PaintFlag = 5;
                        }
                        else
                        {
                            PaintRows(Gr, e.CurRow, e.CurRow);
                        }
                    }
                    if (e.PaintFlag == 5)
                    {
                        PaintRows(Gr, e.CurRow - 1, 9999);
                    }
                    else
                    {
                        if (e.PaintFlag == 4)
                        {
                            PaintRows(Gr, (int)0, 9999);
                        }
                    }
                }
                Ticks[t++] = DateTime.Now.Ticks;
                // Both DCs are released before highlight segments, controls and the buffer copy
                // are handled.
                e.CloseDC = true;
                ReleaseOpDC(e.TerGr);
                ReleaseOpDC(e.BufGr);
                Ticks[t++] = DateTime.Now.Ticks;
                HideCtls();
                e.DrawBknd = true;
                if (e.TotalHlSegs > 0)
                {
                    DrawHlSegs(e.BufGr);
                }
                // After a full repaint, an in-use entry with style bit 128, flags bit 4 set and
                // bits 8 and 16 both clear is passed to HideControl. If any call returns true, the
                // window is validated and the clip region is set again.
                if (e.PaintFlag >= 4)
                {
                    bool MoveMade = false;
                    for (int i = 0; i < e.TotalFonts; i++)
                    {
                        if (e.TerFont[i].InUse && !False(e.TerFont[i].style & 128)
                            && !True(e.TerFont[i].flags & 24) && !False(e.TerFont[i].flags & 4) && HideControl(i))
                        {
                            MoveMade = true;
                        }
                    }
                    if (MoveMade)
                    {
                        e.Validate();
                        TerSetClipRgn();
                    }
                }
                if (e.WheelShowing)
                {
                    DrawWheel(Gr);
                }
                Ticks[t++] = DateTime.Now.Ticks;
                // Buffered output reaches the screen only here, through BlastToScreen and
                // CopyControls. When tc.disable is set outside design mode, the window area is
                // filled with white instead.
                if (True(e.BufGr) && e.UseWin)
                {
                    if (!tc.disable || e.InDesignMode())
                    {
                        BlastToScreen();
                        CopyControls();
                    }
                    else
                    {
                        if (tc.disable)
                        {
                            e.TerGr.FillRectangle(Brushes.White, new Rectangle(e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight));
                            e.TerGr.DrawString("", e.TerFont[0].font, System.Drawing.Brushes.Black, new PointF(e.TerWinOrgX, e.TerWinOrgY + e.TerWinHeight / 2));
                        }
                    }
                }
                Ticks[t++] = DateTime.Now.Ticks;
                DisplayStatusInfo();
                TerResetClipRgn();
                if (e.CaretEnabled && !e.CaretHidden && e.UseWin)
                {
                    ShowCaret(e.hTerWnd);
                }
                // The ruler is redrawn when a redraw is pending, when the page, section or current
                // line x differs from what the ruler last showed, or when the pass began as a full
                // repaint.
                if (e.RulerPending || e.VRulerPending || (e.CurPage != e.VRulerPage) || (e.RulerSection != GetSection(e.CurLine))
                    || (e.RulerLineX != e.text[e.CurLine].x) || (SavePaintFlag == 4))
                {
                    DrawRuler(true);
                }
                if (e.TerArg.ShowHorBar || e.TerArg.ShowVerBar)
                {
                    SetScrollBars();
                }
                OurSetCaretPos();
                if (True(e.BorderSpill))
                {
                    RedrawNonText(e.BorderSpill);
                }
                // After each pass the flags return to full repaint and rewrap, so the next call
                // repaints everything unless the caller lowers them first. The cursor position is
                // saved as the previous position.
                e.PaintFlag = 4;
                e.WrapFlag = 3;
                e.UseTextMap = true;
                e.PrevCursLine = e.CurLine;
                e.PrevCursCol = e.CurCol;
                e.PrevCursLineY = e.CurLineY + e.TerWinOrgY;
                e.PrevCursPage = e.CurPage;
                e.CursDirection = 0;
                if (True(e.CurClipRgn))
                {
                    e.CurClipRgn.Dispose();
                }
                e.CurClipRgn = null;
                e.BorderSpill = 0;
                // UndoRef advances after each pass unless TerFlags5 bit 4096 is set.
                if (False(e.TerFlags5 & 4096))
                {
                    e.UndoRef++;
                }
                e.FirstPalette = true;
                e.PageBoxShowing = false;
                e.OnWmPaint = false;
                ++e.PaintId;
                if (e.HilightType != 2 || !e.StretchHilight)
                {
                    e.HilightAtCurPos = false;
                }
                // The loop ends in page mode, or once CurLine is within frame 0's last screen
                // line, or when BeginLine has reached CurLine. For example, with ScrLastLine 40,
                // CurLine 42 and BeginLine 10, BeginLine becomes 11 and the pass runs again.
                if (e.TerArg.PageMode || (e.CurLine <= e.frame[0].ScrLastLine) || (e.BeginLine >= e.CurLine))
                {
                    break;
                }
                else
                {
                    e.BeginLine += 1;
                }
            }
            // With TerFlags bit 32768, the vertical bar is enabled outside page mode when the view
            // is scrolled or the last screen line is not the document's last line. In page mode it
            // is enabled when the origin is scrolled, there are several pages, or the summed page
            // height exceeds the window. In fitted view, the text height replaces the page sum. If
            // the bar has just become shown, SetScrollBars lays it out.
            if (True(e.TerFlags & 32768))
            {
                bool EnableVer = false;
                bool ShowVerBar = e.TerArg.ShowVerBar;
                if (!e.TerArg.WordWrap || !e.TerArg.PageMode)
                {
                    EnableVer = e.BeginLine != 0 || !(e.frame[0].ScrLastLine + 1 == e.TotalLines);
                    EnableVScrollBar(EnableVer);
                }
                if (e.TerArg.PageMode)
                {
                    EnableVer = (e.TerWinOrgY > 0) || e.TotalPages > 1 || SumPageScrHeight(0, e.TotalPages) > e.TerWinHeight;
                    EnableVScrollBar(EnableVer);
                }
                else
                {
                    if (e.TerArg.FittedView)
                    {
                        EnableVer = (e.TerWinOrgY > 0) || e.TotalPages > 1 || e.CurTextHeight > e.TerWinHeight;
                        EnableVScrollBar(EnableVer);
                    }
                }
                if (EnableVer && !ShowVerBar && e.TerArg.ShowVerBar)
                {
                    SetScrollBars();
                }
            }
            // InPainting is cleared before the post-paint event fires, so a handler may start a
            // new repaint.
            e.InPainting = false;
            e.FirePostPaint(e, e.TerGr);
            return true;
        }
        /// <summary>
        /// Draws TerFont entry pict at CurX, CurY and returns true on every path. A negative width
        /// or height means the entry's own size. LineNo selects the paragraph whose background sits
        /// behind transparent images. ToBufDC draws through a temporary bitmap that is then copied
        /// into hBufDC.
        /// </summary>
        internal bool PictOut(System.Drawing.Graphics gr, int CurX, int CurY, int width, int height, int pict, int count, int LineNo, bool ToBufDC)
        {
            int drw, drh;
            int CropX = 0;
            int CropY = 0;
            int xorg = CurX;
            int yorg = CurY;
            int ParaFid = e.TerFont[pict].ParaFID;
            // a page drawn for printing (or the PDF) has no window
            if (!e.UseWin && !e.InPrinting)
            {
                return true;
            }
            // The caller's count has no effect; the picture is drawn once.
            count = 1;
            if (width < 0)
            {
                width = e.TerFont[pict].CharWidth[24];
            }
            if (height < 0)
            {
                height = e.TerFont[pict].height;
            }
            // A percentage height moves the picture to the current frame's top and sizes it from
            // the frame's height. For example, a frame height of 600 with PctHeight 50 gives a
            // height of 300.
            if (e.TerFont[pict].PctHeight > 0)
            {
                yorg = CurY = e.frame[e.CurFrame].y;
                height = MulDiv(e.frame[e.CurFrame].height, e.TerFont[pict].PctHeight, 100);
            }
            // Sizes are kept at least 1, because new Bitmap throws on a zero or negative size.
            if (width <= 0)
            {
                width = 1;
            }
            if (height <= 0)
            {
                height = 1;
            }
            // drw and drh keep the visible size before crop and rotation change width and height.
            // The BitBlt below copies only this area.
            drw = width;
            drh = height;
            // For object type 5 with flags bit 2 clear and no scroll bitmap, an entry with flags
            // bit 4 is validated, gets flag bit 8 set, and returns without drawing.
            if (e.TerFont[pict].ObjectType == 5 && False(e.TerFont[pict].flags & 2) && False(e.ScrollBM))
            {
                if (True(e.TerFont[pict].flags & 4))
                {
                    e.MovingControl = true;
                    e.MovingControl = false;
                    e.Validate();
                    TerSetClipRgn();
                }
                if (True(e.TerFont[pict].flags & 4))
                {
                    e.TerFont[pict].flags |= 8;
                    return true;
                }
            }
            // A paragraph frame with flags2 bit 128 and ID_INSERT_CHECKBOX draws its rectangle
            // (flags 512) and/or line (flags 256) object at the picture position.
            if (True(e.ParaFrame[ParaFid].flags2 & 128))
            {
                if (True(e.ParaFrame[ParaFid].flags & ID_INSERT_CHECKBOX))
                {
                    if (True(e.ParaFrame[ParaFid].flags & 512))
                    {
                        DrawRectObject(gr, -1, ParaFid, CurX, CurY, drw, drh);
                    }
                    if (True(e.ParaFrame[ParaFid].flags & 256))
                    {
                        DrawLineObject(gr, -1, ParaFid, CurX, CurY, drw, drh);
                    }
                }
            }
            // Cropping draws the whole uncropped image scaled, with its origin moved left and up
            // by the cropped amount, so the kept part lands at CurX, CurY. For example, with
            // OrigPictWidth 2000, CropLeft 200, CropRight 300 and PictWidth 3000, ScaleFactor is
            // 2. CropX is then TwipsToScrX(400) and width is TwipsToScrX(4000).
            bool CropPicture = (True(e.TerFont[pict].CropLeft) || True(e.TerFont[pict].CropRight) || True(e.TerFont[pict].CropTop) ||
                True(e.TerFont[pict].CropBot));
            if (CropPicture && e.TerFont[pict].PictWidth != 0)
            {
                // Crop the picture
                float ScaleFactor = ((float)e.TerFont[pict].PictWidth / (float)(e.TerFont[pict].OrigPictWidth - e.TerFont[pict].CropLeft - e.TerFont[pict].CropRight));
                CropX = TwipsToScrX((int)(e.TerFont[pict].CropLeft * ScaleFactor));
                xorg -= CropX;
                width = TwipsToScrX((int)(e.TerFont[pict].OrigPictWidth * ScaleFactor));
            }
            if (CropPicture && e.TerFont[pict].PictHeight != 0)
            {
                float ScaleFactor = ((float)e.TerFont[pict].PictHeight / (float)(e.TerFont[pict].OrigPictHeight - e.TerFont[pict].CropTop - e.TerFont[pict].CropBot));
                CropY = TwipsToScrY((int)(e.TerFont[pict].CropTop * ScaleFactor));
                yorg -= CropY;
                height = TwipsToScrY((int)(e.TerFont[pict].OrigPictHeight * ScaleFactor));
            }
            // Pre-rotation sizes are kept for FixImageDest. In a rotated frame, width and height
            // swap, and the DC's rotation is removed while drawing and restored at the end.
            int OrgPctWidth = width;
            int OrgPctHeight = height;
            if (e.ScrFrameAngle > 0)
            {
                SwapInts(ref width, ref height);
            }
            if (e.ScrFrameAngle > 0 && tc.OSCanRotate)
            {
                FrameNoRotateDC(gr);
            }
            // For PictType 0, buffered drawing renders into a new bitmap at 0,0. Direct drawing
            // renders straight into gr at CurX, CurY.
            if (e.TerFont[pict].PictType == 0)
            {
                int XOffset, YOffset;
                Bitmap bm = null;
                System.Drawing.Graphics DestGr = null;

                if (ToBufDC)
                {
                    bm = new Bitmap(width, height);
                    DestGr = System.Drawing.Graphics.FromImage(bm);
                    XOffset = 0;
                    YOffset = 0;
                }
                else
                {
                    DestGr = gr;
                    XOffset = CurX;
                    YOffset = CurY;
                }
                // Metafiles are drawn over a filled background. The fill is the page color, or the
                // paragraph frame's back color when it has a fill pattern and is not white. When
                // buffering, the same fill is also painted on gr at the image's position.
                if (e.TerFont[pict].ImageType == System.Drawing.Imaging.ImageFormat.Wmf.Guid || e.TerFont[pict].ImageType == System.Drawing.Imaging.ImageFormat.Emf.Guid)
                {
                    Color FillColor = PageColor();
                    ParaFid = e.TerFont[pict].ParaFID;
                    if (ParaFid > 0 && e.ParaFrame[ParaFid].FillPattern != 0 &&
                        !IsSameColor(e.ParaFrame[ParaFid].BackColor, tc.CLR_WHITE))
                    {
                        FillColor = e.ParaFrame[ParaFid].BackColor;
                    }
                    DestGr.FillRectangle(new SolidBrush(FillColor), new Rectangle(XOffset, YOffset, width, height));
                    if (ToBufDC)
                    {
                        OurFillRectangle(gr, FillColor, ToRect(new Rectangle(xorg, yorg, width, height)));
                    }
                }
                // Entries belonging to the watermark paragraph frame are drawn with WmImageAttr,
                // scaling the whole source image into the target rectangle.
                if (e.WmParaFID > 0 && e.TerFont[pict].ParaFID == e.WmParaFID && e.WmImageAttr != null)
                {
                    var img = e.TerFont[pict].image;
                    DestGr.DrawImage(img, new Rectangle(XOffset, YOffset, width, height), 0, 0, img.Size.Width, img.Size.Height, GraphicsUnit.Pixel, e.WmImageAttr);
                }
                else
                {
                    // GIF and PNG may be transparent, so the background is drawn first. It is the
                    // matching part of the background picture, offset by the window origin, or
                    // else the paragraph's back color when it is not white, or else the page
                    // color. A LineNo outside 0 to TotalLines-1 uses paragraph format 0.
                    if ((e.TerFont[pict].ImageType == System.Drawing.Imaging.ImageFormat.Gif.Guid) || (e.TerFont[pict].ImageType == System.Drawing.Imaging.ImageFormat.Png.Guid))
                    {
                        if (True(e.BkPictBM))
                        {
                            RECT r;
                            SetRect(out r, XOffset, YOffset, XOffset + width, YOffset + height);
                            DestGr.DrawImage(e.BkPictBM, ToRectangle(r), new Rectangle(xorg - e.TerWinOrgX, yorg - e.TerWinOrgY,
                                r.right - r.left, r.bottom - r.top), GraphicsUnit.Pixel);
                        }
                        else
                        {
                            Color FillColor = PageColor();
                            int ParaId = 0;
                            if (LineNo >= 0 && LineNo < e.TotalLines)
                            {
                                ParaId = e.text[LineNo].pfmt;
                            }
                            if (!IsSameColor(e.PfmtId[ParaId].BkColor, tc.CLR_WHITE))
                            {
                                FillColor = e.PfmtId[ParaId].BkColor;
                            }
                            DestGr.FillRectangle(new SolidBrush(FillColor), new Rectangle(XOffset, YOffset, width, height));
                        }
                    }
                    if (e.TerFont[pict].ImageAttr == null)
                    {
                        DestGr.DrawImage(e.TerFont[pict].image, new Rectangle(XOffset, YOffset, width, height));
                    }
                    else
                    {
                        var img = e.TerFont[pict].image;
                        DestGr.DrawImage(img, new Rectangle(XOffset, YOffset, width, height), 0, 0, img.Size.Width, img.Size.Height, GraphicsUnit.Pixel, e.TerFont[pict].ImageAttr);
                    }
                }
                // The bitmap is turned into a GDI bitmap and selected into hMemDC. The earlier
                // object is put back and the GDI bitmap deleted afterwards, and the bitmap and its
                // Graphics are disposed.
                if (ToBufDC)
                {
                    IntPtr Map = bm.GetHbitmap();
                    IntPtr Prev = Win32.SelectObject(e.hMemDC, Map);
                    FixImageDest(ref xorg, ref yorg, OrgPctWidth, OrgPctHeight);

                    // A WMF with a metafile handle is played straight into hBufDC under
                    // anisotropic mapping. Its logical size maps onto width by height at the
                    // position shifted by the window origin. For MetaType 6 the extent is
                    // converted with resolution/1440; for example, bmWidth 2880 at OrigScrResX 96
                    // gives 192. SaveDC and RestoreDC undo the mapping changes.
                    if (e.TerFont[pict].ImageType == System.Drawing.Imaging.ImageFormat.Wmf.Guid && e.TerFont[pict].hMeta != IntPtr.Zero)
                    {
                        int NPrev = Win32.SaveDC(e.hBufDC);
                        Win32.SetMapMode(e.hBufDC, MM_ANISOTROPIC);
                        if (e.TerFont[pict].MetaType == 6)
                        {
                            Win32.SetWindowExtEx(e.hBufDC, MulDiv(e.TerFont[pict].bmWidth, e.OrigScrResX, 1440), MulDiv(e.TerFont[pict].bmHeight, e.OrigScrResY, 1440), IntPtr.Zero);
                        }
                        else
                        {
                            Win32.SetWindowExtEx(e.hBufDC, e.TerFont[pict].bmWidth, e.TerFont[pict].bmHeight, IntPtr.Zero);
                        }
                        Win32.SetViewportExtEx(e.hBufDC, width, height, IntPtr.Zero);
                        int dx = -e.TerWinOrgX;
                        int dy = -e.TerWinOrgY;
                        Win32.SetViewportOrgEx(e.hBufDC, xorg + dx, yorg + dy, IntPtr.Zero);
                        Win32.SetWindowOrgEx(e.hBufDC, 0, 0, IntPtr.Zero);
                        Win32.PlayMetaFile(e.hBufDC, e.TerFont[pict].hMeta);
                        Win32.RestoreDC(e.hBufDC, NPrev);
                    }
                    else
                    {
                        // Only the visible drw by drh area is copied, taken from the crop offset
                        // inside the full-size bitmap.
                        Win32.BitBlt(e.hBufDC, xorg + CropX, yorg + CropY, drw, drh, e.hMemDC, CropX, CropY, SRCCOPY);
                    }
                    Win32.SelectObject(e.hMemDC, Prev);
                    Win32.DeleteObject(Map);
                    DestGr.Dispose();
                    bm.Dispose();
                }
            }
            else
            {
                // A non-image entry with a control moves, resizes and shows that control to match
                // the drawing position and size. A visible change triggers a refresh, or a hide,
                // show and Update when the test marks it as outside the text window.
                if (e.TerFont[pict].ctl != null)
                {
                    Control ctl = e.TerFont[pict].ctl;
                    Point ParentPt = new Point(xorg, yorg);
                    ParentPt = OurPointToClient(ParentPt);
                    CalcBorderSpill(xorg, yorg, xorg + width, yorg + height);
                    bool Changed = false;
                    bool OutsideTerWindow = false;
                    OutsideTerWindow = ((ctl.Location.Y < e.TerWinRect.top && (e.TerArg.ruler || e.TerArg.ToolBar || e.TerArg.BorderMargin))
                        || (ctl.Location.Y + ctl.Height > e.TerWinRect.bottom && e.TerArg.ShowStatus || e.TerArg.BorderMargin));
                    if (ctl.Location.X != ParentPt.X || ctl.Location.Y != ParentPt.Y)
                    {
                        ctl.Location = ParentPt;
                        Changed = true;
                    }
                    if (width != ctl.Width)
                    {
                        ctl.Width = width;
                        Changed = true;
                    }
                    if (height != ctl.Height)
                    {
                        ctl.Height = height;
                        Changed = true;
                    }
                    if (!ctl.Visible)
                    {
                        ctl.Visible = true;
                        Changed = true;
                    }
                    if (Changed)
                    {
                        if (OutsideTerWindow)
                        {
                            if (Changed)
                            {
                                ctl.Visible = false;
                            }
                            if (Changed)
                            {
                                ctl.Visible = true;
                            }
                            if (Changed)
                            {
                                ctl.Update();
                            }
                        }
                        else
                        {
                            ctl.Refresh();
                        }
                    }
                    // The slot search takes an in-use slot holding this same pict and control.
                    // Failing that it takes the first free slot, and failing that it appends a
                    // slot, growing the array by 10 when full. The slot is always rewritten with a
                    // fresh record stamped with the current PaintId.
                    int SlotAt = 0;
                    for (SlotAt = 0; SlotAt < e.TotalScrCtls; ++SlotAt)
                    {
                        if (e.ScrCtl[SlotAt].InUse && e.ScrCtl[SlotAt].pict == pict && e.ScrCtl[SlotAt].ctl == e.TerFont[pict].ctl)
                        {
                            break;
                        }
                    }
                    if (SlotAt == e.TotalScrCtls)
                    {
                        //  we didn't find our control, create a slot for it
                        for (SlotAt = 0; SlotAt < e.TotalScrCtls; ++SlotAt)
                            if (!e.ScrCtl[SlotAt].InUse)
                            {
                                break;
                            }
                    }
                    if (SlotAt == e.TotalScrCtls)
                    {
                        if (e.TotalScrCtls >= e.MaxScrCtls)
                        {
                            e.MaxScrCtls += 10;
                            e.ScrCtl = ReAlloc(e.ScrCtl, e.MaxScrCtls);
                        }
                        SlotAt = e.TotalScrCtls;
                        ++e.TotalScrCtls;
                    }
                    e.ScrCtl[SlotAt] = new tc.StrScrCtl();
                    e.ScrCtl[SlotAt].InUse = true;
                    e.ScrCtl[SlotAt].x = ParentPt.X;
                    e.ScrCtl[SlotAt].y = ParentPt.Y;
                    e.ScrCtl[SlotAt].width = width;
                    e.ScrCtl[SlotAt].height = height;
                    e.ScrCtl[SlotAt].pict = pict;
                    e.ScrCtl[SlotAt].ctl = ctl;
                    e.ScrCtl[SlotAt].LineNo = LineNo;
                    e.ScrCtl[SlotAt].PaintId = e.PaintId;
                    // The editor rectangle, starting below the toolbar when one exists, is removed
                    // from the window's pending update region.
                    RECT rect = e.TerRect;
                    if (e.TerTlb != null)
                    {
                        rect.top = e.ToolBarHeight;
                    }
                    Win32.ValidateRect(e.hTerWnd, ref rect);
                    TerSetClipRgn();
                    // Drag handles are shown for the control unless its FieldId is 3 or 4.
                    if (e.TerFont[pict].FieldId != 3 && e.TerFont[pict].FieldId != 4)
                    {
                        ShowControlDragObjects(pict);
                    }
                }
            }
            // Clears flag bit 16 on the drawn entry.
            e.TerFont[pict].flags = tc.ResetUintFlag(ref e.TerFont[pict].flags, 16);
            if (e.ScrFrameAngle > 0 && tc.OSCanRotate)
            {
                FrameRotateDC(gr, e.CurFrame);
            }
            return true;
        }

        /// <summary>
        /// Spill bits select what to repaint: 1 is the vertical ruler and left strip, 2 the right
        /// strip, 4 the ruler and top strip, and 8 the status line and bottom strip.
        /// WS_CLIPCHILDREN is removed from the window style for the duration so child windows do
        /// not clip the drawing, and the old style is restored only if it changed.
        /// </summary>
        internal bool RedrawNonText(int spill)
        {
            if (!e.UseWin)
            {
                return true;
            }
            int OldStyle;
            int Style = OldStyle = Win32.GetWindowLong(e.hTerWnd, GWL_STYLE);
            tc.ResetUintFlag(ref Style, WS_CLIPCHILDREN);
            Win32.SetWindowLong(e.hTerWnd, GWL_STYLE, Style);
            if (True(spill & 4) && e.TerArg.ruler)
            {
                e.RepaintRuler = true;
                DrawRuler(false);
            }
            if (True(spill & 1) && e.ShowVRuler)
            {
                DrawVRuler(false);
            }
            if (True(spill & 8) && e.TerArg.ShowStatus)
            {
                DisplayStatus();
            }
            // Each border strip is 75 twips deep or wide and is filled with TextDefBkColor by an
            // opaque ExtTextOut. The previous background color is restored afterwards.
            if (e.TerArg.BorderMargin)
            {
                Color OldClr = SetBkColor(e.TerGr, e.TextDefBkColor);
                RECT rect;
                if (True(spill & 1))
                {
                    rect.left = (int)(e.TerWinOrgX - TwipsToScrX((int)75));
                    rect.right = (int)(e.TerWinOrgX);
                    rect.top = (int)(e.TerWinOrgY - TwipsToScrX((int)75));
                    rect.bottom = rect.top + e.TerWinHeight;
                    ExtTextOut(e.TerGr, rect.left, rect.top, ETO_OPAQUE, rect, null, 0, null);
                }
                if (True(spill & 2))
                {
                    rect.left = (int)(e.TerWinOrgX + e.TerWinWidth);
                    rect.right = (int)(rect.left + TwipsToScrX((int)75) + 1);
                    rect.top = (int)(e.TerWinOrgY - TwipsToScrX((int)75));
                    rect.bottom = rect.top + e.TerWinHeight;
                    ExtTextOut(e.TerGr, rect.left, rect.top, ETO_OPAQUE, rect, null, 0, null);
                }
                if (True(spill & 4))
                {
                    rect.left = (int)(e.TerWinOrgX - TwipsToScrX((int)75));
                    rect.right = (int)(rect.left + e.TerRect.right);
                    rect.top = (int)(e.TerWinOrgY - TwipsToScrY((int)75));
                    rect.bottom = (int)(e.TerWinOrgY);
                    ExtTextOut(e.TerGr, rect.left, rect.top, ETO_OPAQUE, rect, null, 0, null);
                }
                if (True(spill & 8))
                {
                    rect.left = (int)(e.TerWinOrgX - TwipsToScrX((int)75));
                    rect.right = (int)(rect.left + e.TerRect.right);
                    rect.top = (int)(e.TerWinOrgY + e.TerWinHeight);
                    rect.bottom = rect.top + TwipsToScrY((int)75);
                    ExtTextOut(e.TerGr, rect.left, rect.top, ETO_OPAQUE, rect, null, 0, null);
                }
                SetBkColor(e.TerGr, OldClr);
            }
            if (OldStyle != Style)
            {
                Win32.SetWindowLong(e.hTerWnd, GWL_STYLE, OldStyle);
            }
            return true;
        }
        /// <summary>
        /// Skipped while PaintTer is running. The event's clip rectangle becomes ClipRect. A new
        /// Graphics for the window is applied through ApplyNewGr before the old TerGr is disposed,
        /// and then replaces it. OnWmPaint stays set until PaintTer clears it, and the ruler is
        /// marked for a full redraw.
        /// </summary>
        internal bool RepaintTer(System.Windows.Forms.PaintEventArgs ev)
        {
            dm("RepaintTer");
            if (e.InPainting)
            {
                return true;
            }
            if (ev != null)
            {
                e.ClipRect = ToRect(ev.ClipRectangle);
            }
            e.OnWmPaint = true;
            System.Drawing.Graphics OldGr = System.Drawing.Graphics.FromHwnd(e.hTerWnd);
            if (e.TerGr != null)
            {
                ApplyNewGr(OldGr);
                e.TerGr.Dispose();
            }
            e.TerGr = OldGr;
            e.RepaintRuler = true;
            return TerRepaint(false);
        }
    }
}

/*
 * Renders parts of a document view: runs of a text line, frame borders, animated picture frames,
 * background picture areas, list bullets and numbers, comment boxes and dotted lines. DisplayText
 * splits a line run into blocks wherever the font or a special character changes, draws each block
 * at the shared horizontal position e.NextX, and advances that position by the per-character
 * widths. DrawBullet derives the list text and its font, then either draws it or, when DoDraw is
 * false, leaves them in e.DlgText1 and e.DlgInt1. DrawComments draws each comment box with its
 * connector lines through DrawDottedLine and DrawShadowLine. DrawAnimPict advances one picture
 * animation step and re-arms its timer.
 */
using static SELVELOR.tc;
using Microsoft.VisualBasic;
using System;
using System.Windows.Forms;
using System.Drawing;
using static SELVELOR.COp;
namespace SELVELOR
{
    partial class CDraw : COp
    {
        /// <summary>
        /// Draws count characters of ptr, which are line's characters from column col, at e.NextX
        /// and advances e.NextX by their widths from e.pLineCharWidth. ToEOL also clears the rest
        /// of the row up to the right limit. It returns true on every path, including when nothing
        /// is drawn.
        /// </summary>
        internal bool DisplayText(Graphics gr, int col, int RowUnits, int height, int BaseHeight, char[] ptr, int count, int line, bool ToEOL, char area)
        {
            RECT rect = new RECT();
            int scrlimit, startseg;
            bool rtl;
            ushort basefont;
            ushort fontid = 0;
            bool CalledFromHtmlTable;

            // TerOpFlags bit 1024 marks a call made for an HTML table; all tabw frame-space and
            // character-box handling is skipped in that case.
            CalledFromHtmlTable = True(e.TerOpFlags & 1024);
            int nextx_left;
            // nextx_left keeps the starting x so that segments flagged IsDate can be placed at an
            // offset from it rather than after the preceding text.
            nextx_left = e.NextX;
            // Reset before drawing; a value of zero or more at the end of the method adds one more
            // 'W' width before the row is cleared.
            e.OverhangFont = -1;
            // scrlimit is the x beyond which nothing is drawn. In a rotated frame the text runs
            // along the frame height, so ScrX plus height is used. Otherwise the limit is clipped
            // to the window's right edge: ScrX 100, ScrWidth 500, TerWinOrgX 0 and TerWinWidth 400
            // give 400.
            if (e.ScrFrameAngle > 0)
            {
                scrlimit = e.frame[e.CurFrame].ScrX + e.frame[e.CurFrame].height;
            }
            else if (e.ScrRtl == true)
            {
                scrlimit = e.frame[e.CurFrame].x + e.frame[e.CurFrame].width;
            }
            else
            {
                scrlimit = e.frame[e.CurFrame].ScrX + e.frame[e.CurFrame].ScrWidth;
                if (scrlimit > e.TerWinOrgX + e.TerWinWidth)
                {
                    scrlimit = e.TerWinOrgX + e.TerWinWidth;
                }
            }
            bool frameRotated;
            frameRotated = e.ScrFrameAngle > 0;
            // With right-to-left segments, the segment that holds col is found, and startseg
            // becomes the column where it ends so that a block is split there. Without segments
            // startseg is 9999, which only a line longer than that would reach.
            if (e.ScrRtl == true && True(e.pScrSeg))
            {
                e.CurScrSeg=tc.GetCharSeg(line, col, e.TotalScrSeg, e.pScrSeg) ;
                startseg=e.pScrSeg[e.CurScrSeg].col+e.pScrSeg[e.CurScrSeg].count ;
                rtl=e.pScrSeg[e.CurScrSeg].rtl ;
                // A date segment is positioned from the run's start plus the segment's own x
                // offset.
                if (e.pScrSeg[e.CurScrSeg].IsDate)
                {
                    e.NextX=nextx_left+e.pScrSeg[e.CurScrSeg].x;
                }
            }
            else
            {
                e.CurScrSeg=0;
                rtl=false;
                startseg=9999;
            }
            // rect covers the whole row, including space before and after, and hbottom is its
            // height. RowUnits then moves down past the space before so that baselines are
            // measured inside it.
            rect.top = RowUnits;
            rect.bottom = rect.top + height + e.SpaceBef + e.SpaceAft;
            int hbottom;
            hbottom = rect.bottom - rect.top;
            RowUnits += e.SpaceBef;
            int i, j;
            ushort[] tempfmt, lwidth;
            int fmtint;
            string fmtstr;
            int nextblockx;
            char c;
            int fNumOfTabs;
            int baseflags;
            // An empty run draws no text; only the frame space at column 0 may still be written.
            if (count <= 0)
            {
                if (CalledFromHtmlTable == false &&True(e.text[line].tabw) &&True(e.text[line].tabw.type & 1024) && e.text[line].tabw.FrameCharPos == col&& col == 0)
                {
                    WriteFrameSpace(gr, line, rect.top, hbottom);
                }
            }
            else if (e.NextX > scrlimit && frameRotated == false)
            {
                return true;
            }
            else if (CalledFromHtmlTable == false &&e.text[line].fmt == null && e.ExpandLineFmt == false)
            {
                basefont = e.text[line].UniFmt;
                baseflags = e.TerFont[(int) basefont].style;
                SetFont(gr, basefont, area);
                int basefontbaseadj;
                basefontbaseadj = e.TerFont[(int) basefont].BaseHeightAdj;
                if (e.NextX < scrlimit || frameRotated == true)
                {
                    rect.left = nextx_left = e.NextX;
                    for (i = 0; i < count; i++)
                    {
                        e.NextX += e.pLineCharWidth[col + i];
                    }
                    // Style bit 4 without font flag 1 widens the end of the line by one 'W', as
                    // the existing comment explains.
                    if (ToEOL == true && True(baseflags & 4) && False(e.TerFont[(int) basefont].flags & 1))
                    {
                        e.NextX += LwrCharWidth(basefont, true, 'W');
                        // character width is added, so cursor can be deleted properly..
                    }
                    // The drawing rect is clipped at scrlimit, while e.NextX keeps the unclipped
                    // sum so that later positions stay consistent.
                    rect.right = e.NextX <= scrlimit ? e.NextX : scrlimit;
                    // Style bit 128 marks a picture font, drawn with TerPictOut instead of as
                    // text.
                    if (True(baseflags & 128))
                    {
                        TerPictOut(gr, nextx_left, RowUnits, rect, basefont, count, line);
                    }
                    else
                    {
                        TerTextOut(gr, nextx_left, RowUnits + basefontbaseadj, rect, ptr, count, CopyArray(e.pLineCharWidth, col), BaseHeight);
                    }
                }
                fontid = basefont;
            }
            else
            {
                // fontid is the font of the character just before the run and is used only to
                // detect a change out of an overhanging font. At column 0 it stays 0.
                if (col > 0)
                {
                    fontid = e.TempCfmt[col - 1];
                }
                // Both arrays are copied from col, so index 0 is the run's first character and
                // indexes run up to count - 1.
                tempfmt = CopyArray(e.TempCfmt, col);
                lwidth = CopyArray(e.pLineCharWidth, col);
                basefont = tempfmt[0];
                baseflags = e.TerFont[(int) basefont].style;
                int lastoverhang, currentoverhang;
                // Font flag bit 1 counts as overhang. lastoverhang refers to the previous block's
                // font and currentoverhang to the current one.
                lastoverhang = True(e.TerFont[(int) fontid].flags & 1) ? 1 : 0;
                currentoverhang = True(e.TerFont[(int) basefont].flags & 1) ? 1 : 0;
                int t = 0;
                if (CalledFromHtmlTable == false && True(e.text[line].tabw) && True(e.text[line].tabw.type & 1024) && e.text[line].tabw.FrameCharPos == col && col == 0)
                {
                    WriteFrameSpace(gr, line, rect.top, hbottom);
                }
                
                // t is the first character of the current block and i the index one past its end.
                // i starts at 1 because a block holds at least one character.
                i = 1;
                // Leaving an overhanging font on a leading space: the space's width is added
                // without drawing it, and the first block starts at character 1 in that
                // character's font.
                if (lastoverhang != 0 && currentoverhang == 0 && i < count && ptr[t] == ' ')
                {
                    e.NextX += LwrCharWidth(basefont, true, ' ');
                    ++i;
                    t++;
                    basefont = tempfmt[t];
                    baseflags = e.TerFont[(int) basefont].style;
                }

                // i runs up to and including count; i == count flushes the last block, and the
                // break below stops the loop there.
                while (i <= count)
                {
                    // fmtint is the run-relative column where a frame space is written after a
                    // block, or -1 when there is none.
                    if (CalledFromHtmlTable == true)
                    {
                        fmtint = -1;
                    }
                    else if (True(e.text[line].tabw) && True(e.text[line].tabw.type & 1024))
                    {
                        fmtint = e.text[line].tabw.FrameCharPos;
                    }
                    else
                    {
                        fmtint = -1;
                    }
                    // "y" means the line carries CharFlags. Only then is bit 2 of a character's
                    // flags tested as a block boundary.
                    fmtstr = CalledFromHtmlTable == false && True(e.text[line].tabw) && e.text[line].tabw.CharFlagsLen > 0 ? "y" : "n";
                    // c is the character just after the tentative block, or '\0' at the end of the
                    // run.
                    c = i < count ? ptr[i] : '\0';
                    // A block ends at the end of the run, at a font change, before a tab, before
                    // characters 6, 28 or 4, before a space when paragraph marks are shown, before
                    // character 20 outside page mode, at the frame column, at a segment end, at
                    // spaces in right-to-left segments, or after a character whose flags have bit
                    // 2 set. Each of these needs separate handling below.
                    if (i == count || tempfmt[i] != basefont || c == '\t' ||
                        c == 6 || c == 28 ||
                        ptr[i] == 4 || (c == ' ' && e.ShowParaMark == true &&
                        False(e.TerFlags5 & 32768))|| (e.TerArg.PageMode == false && c == 20) ||
                        fmtint == col + i || i + col >= startseg ||
                        (e.ScrRtl == true && rtl != false && (ptr[i - 1] == ' ' || c == ' ')) ||
                        (fmtstr == "y" && col + i - 1 > 0 &&
                        True(e.text[line].tabw.CharFlags[col + i - 1] & 2)))
                    {
                        SetFont(gr, basefont, area);
                        // Puts the block's baseline on the row baseline. RowUnits 100, BaseHeight
                        // 20, font BaseHeight 15 and adjustment 0 give 105.
                        nextblockx = RowUnits + BaseHeight - e.TerFont[(int) basefont].BaseHeight +
                        e.TerFont[(int) basefont].BaseHeightAdj;
                        // A visible tab at the block start is drawn by WriteTab with its own
                        // width, and t steps past it so that the text output covers only the
                        // characters after it.
                        if (ptr[t] == '\t' && !HiddenText(tempfmt[t]))
                        {
                            WriteTab(gr, line, nextblockx, rect.top, hbottom,
                            BaseHeight + e.SpaceBef, lwidth[t]);
                            t++;
                        }
                        else if (e.ShowParaMark == true && ptr[t] == ' ' &&
                            !HiddenText(tempfmt[t]) && False(e.TerFlags5 & 32768))
                        {
                            fontid = tempfmt[t];
                            if (e.TerFont[fontid].StoryIds == null || e.TerFont[fontid].StoryIds.Length == 0)
                            {
                                WriteSpace(gr, line,
                                nextblockx, rect.top, hbottom,
                                BaseHeight + e.SpaceBef, lwidth[t]);
                                t++;
                            }
                        }
                        else
                        {
                            // Characters 6 and 28 are skipped when marks are hidden, and character
                            // 4 is always skipped. A skipped character adds no width, because the
                            // width loop starts at the new t.
                            if ((ptr[t] == 6 || ptr[t] == 28) && e.ShowParaMark == false)
                            {
                                t++;
                            }
                            else if (ptr[t] == 4)
                            {
                                t++;
                            }
                        }
                        // Set when the next character to draw is 12 on the line that e.CurLine
                        // points to.
                        e.ShowPageBreak = t < count&& ptr[t] == 12&& e.CurLine == line;
                        if (e.NextX < scrlimit || frameRotated == true)
                        {
                            // i > t means characters remain to draw after the skipped ones.
                            if (i > t)
                            {
                                // TerOpFlags2 is saved here and restored after output, because bit
                                // 8388608 is set below only for this block.
                                fNumOfTabs=e.TerOpFlags2;
                                rect.left = nextx_left = e.NextX;
                                for (j = 0; j < i - t; j++)
                                {
                                    e.NextX += lwidth[t + j];
                                }

                                // Character-box flags: bit 1 on the block's first character shifts
                                // the drawn x by ExtraSpaceScrX and sets CharBoxLeft, and bit 2 on
                                // its last character sets CharBoxRight. Both flags are cleared
                                // once the block is out. Each index is first checked against
                                // CharFlagsLen.
                                if (CalledFromHtmlTable == false && True(e.text[line].tabw) && col + t < e.text[line].tabw.CharFlagsLen&&True(e.text[line].tabw.CharFlags[col + t] & 1))
                                {
                                    nextx_left += e.ExtraSpaceScrX;
                                    e.CharBoxLeft = true;
                                }

                                if (CalledFromHtmlTable == false && True(e.text[line].tabw) && col + i - 1 < e.text[line].tabw.CharFlagsLen && True(e.text[line].tabw.CharFlags[col + i - 1] & 2))
                                {
                                    e.CharBoxRight = true;
                                }

                                // The comment-change checks use the block's first and last
                                // characters. tmpY is the font's bottom edge less 20 twips.
                                e.CommentBegin=CheckForCommentChange(true, line, t, false, 0, 0, false);
                                int tmpY;
                                tmpY=RowUnits + BaseHeight - e.TerFont[(int) basefont].BaseHeight +
                                    e.TerFont[(int) basefont].height +
                                    e.TerFont[(int) basefont].BaseHeightAdj - TwipsToScrY(20);

                                e.CommentEnd=CheckForCommentChange(false, line, i - 1, true, e.NextX,
                                    tmpY, false);
                                // When a comment does not end here and the block ends at a cell
                                // character followed by a line that passes LineInfo test 32, the
                                // end of the comment is checked at the start of that next line.
                                if (e.CommentEnd == false && ptr[i - 1] == e.CellChar &&
   line + 1 < e.TotalLines &&
                                    LineInfo(line + 1, 32) == true)
                                {
                                    e.CommentEnd = CheckForCommentChange(false, line + 1, 0, true,
										e.NextX, tmpY, false);
                                }
                                if (ToEOL == true && i == count &&
                                    True(baseflags & 4))
                                {
                                    if (currentoverhang == 0)
                                    {
                                        e.NextX += LwrCharWidth(basefont, true, 'W');
                                        // character width is added, so cursor can be deleted properly..
                                    }
                                }
                                // Unlike the fast path, rotated frames are not clipped at
                                // scrlimit.
                                rect.right = e.NextX <= scrlimit || frameRotated == true ? e.NextX : scrlimit;
                                // Style bit 4 on a background other than white sets bit 8388608 in
                                // TerOpFlags2 for the output call only.
                                if (True(e.TerFont[(int) basefont].style & 4) &&
                                !IsSameColor(e.TerFont[(int) basefont].TextBkColor ,CLR_WHITE))
                                {
                                    e.TerOpFlags2 |= 8388608;
                                }
                                nextblockx=RowUnits + BaseHeight -
                                    e.TerFont[(int) basefont].BaseHeight +
                                    e.TerFont[(int) basefont].BaseHeightAdj;
                                if (True(baseflags & 128))
                                {
                                    // Pictures get e.ScrYOffset added to their y; text blocks are
                                    // drawn at nextblockx unchanged.
                                    TerPictOut(gr, nextx_left,
                                    nextblockx + e.ScrYOffset,
                                    rect, basefont, i - t, line);
                                }
                                else
                                {
                                    TerTextOut(gr, nextx_left,
                                    nextblockx,
                                    rect, CopyArray(ptr, t), i - t, CopyArray(lwidth, t), BaseHeight);
                                }
                                e.TerOpFlags2=fNumOfTabs;

                                e.CharBoxLeft = e.CharBoxRight = false;

                                // Overhanging font followed by a space in a font without overhang:
                                // the space's width is added and i steps over it, so the next
                                // block starts after the space and the space is never drawn.
                                if (currentoverhang != 0 && i < count && ptr[i] == ' ' &&
                                    False(e.TerFont[(int) tempfmt[i]].flags & 1))
                                {
                                    e.NextX += LwrCharWidth(tempfmt[i], true, ' ');
                                    // character width is added, so cursor can be deleted properly..
                                    ++i;
                                }
                            }
                        }

                        // Frame space goes after the block that ends at the frame column.
                        if (fmtint == col + i)
                        {
                            WriteFrameSpace(gr, line, rect.top, hbottom);
                        }


                        if (i == count)
                        {
                            break;
                        }
                        // The next block starts at i. fontid keeps the old font so that the
                        // overhang test compares the old and new fonts.
                        t = i;
                        fontid = basefont;

                        if (t < count)
                        {
                            basefont = tempfmt[i];
                        }

                        baseflags = e.TerFont[(int) basefont].style;

                        lastoverhang = True(e.TerFont[(int) fontid].flags & 1) ? 1 : 0;
                        currentoverhang = True(e.TerFont[(int) basefont].flags & 1) ? 1 : 0;

                        // Crossing a segment end moves to the next segment and reloads its end
                        // column, direction and date offset.
                        if (e.ScrRtl == true && True(e.pScrSeg) && i + col >= startseg)
                        {
                            e.CurScrSeg++;
                            startseg = e.pScrSeg[e.CurScrSeg].col + e.pScrSeg[e.CurScrSeg].count;
                            if (e.pScrSeg[e.CurScrSeg].IsDate)
                            {
                                e.NextX = nextx_left + e.pScrSeg[e.CurScrSeg].x;
                            }
                            rtl = e.pScrSeg[e.CurScrSeg].rtl;
                        }
                    }
                    ++i;
                }
            }
            // Clears the rest of the row up to scrlimit when drawing to the end of the line in an
            // unrotated frame, then puts e.NextX at the limit.
            if (ToEOL == true && e.NextX <= scrlimit && e.ScrFrameAngle == 0)
            {
                bool pSeg;
                bool rtlset;
                // pSeg is true only when the right-to-left segment data is valid for the current
                // segment and the line has flags2 bit 256 set.
                pSeg=e.ScrRtl==true && True(e.pScrSeg) && e.CurScrSeg < e.TotalScrSeg && line >= 0 && True(e.text[line].flags2 & 256) ;
                rtlset=false;
                if (e.OverhangFont >= 0)
                {
                    e.NextX += LwrCharWidth(e.OverhangFont, true, 'W');
                }
                SetFont(gr, 0, area);
                rect.left = e.NextX;
                rect.right = scrlimit;
                // When the limit is the window's right edge, the fill is extended by one unit so
                // that it reaches that edge.
                if (rect.right == e.TerWinOrgX + e.TerWinWidth)
                {
                    rect.right += 1;
                }
                // The segment's rtl value is forced to true around the fill and restored
                // afterwards, together with ScrSegNonText.
                if (pSeg == true)
                {
                    rtlset = e.pScrSeg[e.CurScrSeg].rtl;
                    e.pScrSeg[e.CurScrSeg].rtl = true;
                    e.ScrSegNonText = true;
                }
                if (rect.right > rect.left && False(e.pScrSeg))
                {
                    // Filling is needed only when the fill would differ from plain page color: a
                    // different background, a text border, a background picture or a frame.
                    if (e.CurBackColor != PageColor() || True(e.TextBorder) ||
                        e.BkPictId > 0 || e.CurFrame > 0)
                    {
                        WriteSpaceRect(gr, rect);
                    }
                }
                if (pSeg == true)
                {
                    e.pScrSeg[e.CurScrSeg].rtl = rtlset;
                    e.ScrSegNonText = false;
                }
                e.NextX = scrlimit;
            }
            return true;
        }

        /// <summary>
        /// Draws a frame's four border sides when any of border bits 1, 2, 4 or 8 is set and frame
        /// flag 8 is clear. Width index and side mask pair up as 0 and 1 for top, 1 and 2 for
        /// bottom, 2 and 4 for left, and 3 and 8 for right. Always returns true.
        /// </summary>
        internal bool DrawAllFrameBorder(Graphics gr, int FrameNo)
        {
            int borderflags = e.frame[FrameNo].border;
            if (True(borderflags & 15) &&
            False(e.frame[FrameNo].flags & 8))
            {
                int left = e.frame[FrameNo].ScrX;
                int top = e.frame[FrameNo].y;
                int right = e.frame[FrameNo].ScrX + e.frame[FrameNo].width;
                int bottom = e.frame[FrameNo].y + e.frame[FrameNo].height;
                // A table cell with cell spacing is drawn entirely by DrawHtmlCellBorder.
                if (e.frame[FrameNo].CellId > 0 &&
                 GetCellSpacing(e.frame[FrameNo].CellId) > 0)
                {
                    DrawHtmlCellBorder(gr, e.frame[FrameNo].CellId, left, top, right, bottom, e.frame[FrameNo].BorderWidth,true);
                }
                else
                {
                    bool rtl;
                    // For a right-to-left cell, left and right are swapped, so the "left" side
                    // border is drawn on the right edge.
                    rtl = e.frame[FrameNo].CellId > 0 && True(e.frame[FrameNo].flags & 131072);
                    if (rtl == true)
                    {
                        SwapInts(ref left, ref right);
                    }
                    DrawFrameBorder(gr, left, top, right, top, e.frame[FrameNo].BorderWidth[0],
                    1);
                    int besow;
                    // For cells, the bottom line moves up one unit, and so does the right line
                    // unless the cell is right-to-left, which keeps both inside the cell.
                    besow=e.frame[FrameNo].CellId > 0 ? bottom - 1 : bottom;
                    DrawFrameBorder(gr, left, besow, right, besow, e.frame[FrameNo].BorderWidth[1],
                    2);
                    DrawFrameBorder(gr, left, top, left, bottom, e.frame[FrameNo].BorderWidth[2],
                    4);
                    int riright;
                    riright=rtl == true || e.frame[FrameNo].CellId == 0 ? right : right - 1;
                    DrawFrameBorder(gr, riright, top, riright,
                    bottom, e.frame[FrameNo].BorderWidth[3], 8);
                }
            }
            return true;
        }

        /// <summary>
        /// Timer handler for one picture animation. The font id is the timer id minus TIMER_ANIM.
        /// Returns false for an invalid font or animation, and true otherwise, including during
        /// dialogs or printing, when nothing is done.
        /// </summary>
        internal bool DrawAnimPict(int TimerId)
        {
            int FontId;
            FontId = TimerId - TIMER_ANIM;
            if (e.InDialogBox == false && e.InPrinting == false)
            {
                // The timer is killed first, so each tick fires once; SetAnimTimer at the end
                // re-arms it only when a frame was drawn.
                KillTimer(e.hTerWnd, TimerId);
                if (FontId < 0 || FontId >= e.TotalFonts)
                {
                    return false;
                }
                if (e.TerFont[FontId].InUse == false || False(e.TerFont[FontId].style & 128))
                {
                    return false;
                }
                if (False(e.TerFont[FontId].anim))
                {
                    return false;
                }
                // Clearing TimerId records that no timer is pending; it stays cleared on every
                // early return below.
                e.TerFont[FontId].anim.TimerId = 0;
                // Flag bit 64 clear stops the animation quietly: true is returned and no new timer
                // is set.
                if (False(e.TerFont[FontId].flags & 64))
                {
                    return true;
                }
                int NewFont;
                NewFont = e.TerFont[FontId].anim.NextAnim;
                if (e.TerFont[NewFont].InUse == false || False(e.TerFont[NewFont].style & 128))
                {
                    return false;
                }
                TerSetClipRgn();
                // The next frame takes the current frame's CharWidth entry 24 and height, so that
                // it occupies the same space in the layout.
                e.TerFont[NewFont].CharWidth[24] = e.TerFont[FontId].CharWidth[24];
                e.TerFont[NewFont].height = e.TerFont[FontId].height;
                // For a frame type other than 0, the next picture is sized to its own twips size
                // for drawing, then reset after PictOut.
                if (e.TerFont[FontId].FrameType != 0)
                {
                    SetPictSize(NewFont, TwipsToScrY(e.TerFont[NewFont].PictHeight),
                    TwipsToScrX(e.TerFont[NewFont].PictWidth), false);
                }
                // The frame is drawn directly at the stored picture position offset by the window
                // origin, inside the clip region set just before.
                PictOut(e.TerGr, e.TerFont[FontId].PictX + e.TerWinOrgX, e.TerFont[FontId].PictY +
                e.TerWinOrgY, -1, -1, NewFont, 1, -1, true);
                if (e.TerFont[FontId].FrameType != 0)
                {
                    SetPictSize(NewFont, 0, 0, true);
                }
                TerResetClipRgn();

                // FontId stays the owner of the animation; only CurAnim moves to the frame just
                // shown.
                e.TerFont[FontId].anim.CurAnim = NewFont;
                SetAnimTimer(FontId);
            }
            return true;
        }

        /// <summary>
        /// Copies the matching part of the background picture into rect, with the caret hidden
        /// during the copy when it is enabled and shown. The source offset is rect minus the window
        /// origin. Does nothing but the caret toggle when there is no background bitmap.
        /// </summary>
        internal bool DrawBkPictRect(RECT rect, Graphics gr)
        {
            if (e.CaretEnabled == true && e.CaretHidden == false)
            {
                HideCaret(e.hTerWnd);
            }
            if (True(e.BkPictBM))
            {
                // In right-to-left layout, rect is mirrored for the current segment before the
                // copy.
                if (e.ScrRtl == true && e.pScrSeg != null &&e.CurScrSeg < e.TotalScrSeg)
                {
                    RtlRect(ref rect, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                }
                BitBlt(gr, rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top,
                e.hBkPictDC, rect.left - e.TerWinOrgX, rect.top - e.TerWinOrgY, SRCCOPY);
            }
            if (e.CaretEnabled == true && e.CaretHidden == false)
            {
                ShowCaret(e.hTerWnd);
            }
            return true;
        }

        /// <summary>
        /// Builds the bullet or number text for the paragraph that holds LineNo, picks its font and
        /// draws it at x, y. With DoDraw false it only stores the text in e.DlgText1 and the font
        /// in e.DlgInt1. Always returns true.
        /// </summary>
        internal bool DrawBullet(Graphics gr, int LineNo, int CurPara, int x, int y, int BaseHeight, bool DoDraw)
        {
            int bltlen = 0, currenttab;
            int oldbkmode = 2;
            int seqnum = 0;

            int tempcfmt;
            int niflags;
            int bltpfmt;

            string style_heading = "HEADING";

            bool right_just = false;
            bool centered = false;
            bool IsRtl;
            int fListFontId = -1;
            dm("DrawBullet");
            string tempstr;

            // Cleared first, so callers that measure only still see an empty text after an early
            // return.
            e.DlgText1 = "";

            if (IsHiddenLine(LineNo))
            {
                return true;
            }

            if (LineInfo(LineNo, 32) == true)
            {
                return true;
            }
            niflags = 0;

            tempcfmt = 0;

            string styname;
            int x_pos;
            int temp;
            tc.StrListLevel slevel;
            int wkind;
            int wlevelih;

            styname = e.StyleId[e.PfmtId[CurPara].StyId].name;
            styname = styname.ToUpper();
            // bHeading is true when the style name starts with HEADING, ignoring case; it
            // suppresses the NUMERIC_PAREN text below.
            bool bHeading = (styname.IndexOf(style_heading) == 0);

            bltpfmt = e.PfmtId[CurPara].BltId;
            IsRtl= IsDefLangRtl();
            // 128 is passed to ExtTextOut as its option for right-to-left lines.
            if (IsRtl==true && True(e.text[LineNo].flags2 & 256))
            {
                 x_pos=128;
            }
            else
            {
                x_pos=0;
            }
            currenttab = LineNo;
            // Scans forward to the first line with flags bit 1, or to the last line, and uses the
            // font of its last character as the default list font.
            for (; currenttab < e.TotalLines -1; ++currenttab)
            {
                if (True(e.text[currenttab].flags & 1))
                {
                    break;
                }
            }

            if (e.text[currenttab].len == 0)
            {
                tempcfmt = 0;
            }
            else
            {
                fListFontId = tempcfmt = GetCurCfmt(currenttab, e.text[currenttab].len - 1);
                // A font with the WM_KEYUP style bit is replaced by a copy without that bit.
                if (True(e.TerFont[tempcfmt].style & WM_KEYUP))
                {
                    int ures;
                    ures=tc.ResetUintFlag(ref e.TerFont[tempcfmt].style, WM_KEYUP);
                    tempcfmt = GetNewFont(gr, tempcfmt,
                        e.TerFont[tempcfmt].TypeFace, e.TerFont[tempcfmt].TwipsSize,
                        ures,
                        e.TerFont[tempcfmt].TextColor,
                        tc.CLR_WHITE, e.TerFont[tempcfmt].UlineColor,
                        0, 0, 0, 1, e.PfmtId[CurPara].StyId, 0, 0, 0, null, 0, 1,0,e.TerFont[tempcfmt].TextAngle);
                }
            }
            // List override: only lines with flags bit 33554432 get a list text. The level's flag
            // bits 128 and 64 ask for right or centered alignment, which is dropped when the level
            // has a CharAft.
            if (e.TerBlt[bltpfmt].ls > 0)
            {
                if (!True((int) (e.text[LineNo].flags & 33554432)))
                {
                    return true;
                }
                if (GetListLevelPtr(e.TerBlt[bltpfmt].ls,
                    e.TerBlt[bltpfmt].lvl, out slevel) == true)
                {
                    niflags = slevel.flags;
                    right_just = True(niflags & 128);
                    centered = True(niflags & 64);
                    if (right_just == true || centered == true)
                    {
                        if (slevel.CharAft != 0)
                        {
                            right_just = false;
                            centered = false;
                        }
                    }
                }
            }
            // Bullets use the list level's font, taking the paragraph font's color when the level
            // color is automatic. Without a level, a Symbol, Wingdings or default face is used,
            // and character 168 is shrunk: 240 twips become 180 on screen and 192 when printing.
            if (e.TerBlt[bltpfmt].IsBullet)
            {
                if (GetListLevelPtr(e.TerBlt[bltpfmt].ls,
                    e.TerBlt[bltpfmt].lvl, out slevel) == true)
                {
                    tempcfmt = slevel.FontId;
                    if (IsSameColor(e.TerFont[tempcfmt].TextColor,tc.CLR_AUTO) && fListFontId >= 0 &&
                        !IsSameColor(e.TerFont[fListFontId].TextColor, CLR_AUTO) )
                    {
                        tempcfmt = GetNewColor(Convert.ToUInt16(tempcfmt),
                            ToColorRef(e.TerFont[fListFontId].TextColor), 0, "", LineNo, 0);
                    }
                }
                else
                {
                    if (e.TerBlt[bltpfmt].font == (uint) Bullet_Font.Ter_BULLET_FONT_SYMBOL)
                    {
                        tempstr = "Symbol";
                    }
                    else if (e.TerBlt[bltpfmt].font == (uint) Bullet_Font.Ter_BULLET_FONT_WING)
                    {
                        tempstr = "Wingdings";
                    }
                    else
                    {
                        tempstr = e.TerFont[0].TypeFace;
                    }
                    temp= e.TerFont[tempcfmt].TwipsSize ;
                    if (e.TerBlt[bltpfmt].BulletChar == 168)
                    {
                        if (e.InPrinting == true)
                        {
                            temp=temp * 4 / 5;
                        }
                        else
                        {
                            temp=temp * 3 / 4;
                        }
                    }
                    tempcfmt = GetNewFont(gr, tempcfmt,
                        tempstr, temp, 0,
                        e.TerFont[tempcfmt].TextColor,
                        tc.CLR_WHITE, e.TerFont[tempcfmt].UlineColor,
                        0, 0, 0, 1, e.PfmtId[CurPara].StyId, 0, 0, 0, null, 0, 1,0,e.TerFont[tempcfmt].TextAngle);
                }
            }
            else if (True(e.text[LineNo].flags & 33554432))
            {
                if (True(e.text[LineNo].tabw))
                {
                    tempcfmt = e.text[LineNo].tabw.ListFontId;
                }
            }
            else
            {
                // Plain numbering uses a copy of the paragraph font when in HTML mode with any
                // style, or in a field, and a right-to-left language font when needed.
                if ((e.HtmlMode == true && True(e.TerFont[tempcfmt].style))
                    || e.TerFont[tempcfmt].FieldId > 0)
                {
                    tempcfmt = GetNewFont(gr, tempcfmt,
                        e.TerFont[tempcfmt].TypeFace, e.TerFont[tempcfmt].TwipsSize,
                        0, e.TerFont[tempcfmt].TextColor, tc.CLR_WHITE,
                        e.TerFont[tempcfmt].UlineColor, 0, 0, 0, 1, e.PfmtId[CurPara].StyId, 0, 0, 0, null, 0, 1,0,e.TerFont[tempcfmt].TextAngle);
                }
                if (IsRtl==true && e.TerFont[tempcfmt].rtl == false)
                {
                    tempcfmt = SetCurLangFont2(tempcfmt, e.DefInpLang);
                }
            }
            SetFont(gr, Convert.ToUInt16(tempcfmt), 'T');

            // Moves y from the row top to the bullet font's baseline, using printer metrics while
            // printing.
            if (e.TerFont[tempcfmt].BaseHeight > 0)
            {
                if (e.InPrinting == true)
                {
                    y = y + BaseHeight - e.PrtFont[tempcfmt].BaseHeight +
                    e.PrtFont[tempcfmt].BaseHeightAdj;
                }
                else
                {
                    y = y + BaseHeight - e.TerFont[tempcfmt].BaseHeight +
                    e.TerFont[tempcfmt].BaseHeightAdj;
                }
            }

            string temstr;
            int ltlen;
            int pfmt_start;

            if (e.TerBlt[bltpfmt].IsBullet == true)
            {
                temstr = e.TerBlt[bltpfmt].BulletChar.ToString();
            }
            else if (True(e.text[LineNo].flags & 33554432))
            {
                temstr = "";
                if (True(e.text[LineNo].tabw) && True(e.text[LineNo].tabw.ListText))
                {
                    temstr = e.text[LineNo].tabw.ListText;
                }
            }
            else
            {
                // The number is counted by walking backwards: each earlier matching line with
                // flags bit 4 adds one, and the format's start value is added. Two earlier
                // paragraph starts with start 1 give 3.
                seqnum = 0;
                pfmt_start = LineNo;
                currenttab = LineNo - 1;
                for (; currenttab >= 0; --currenttab)
                {
                    wlevelih = e.PfmtId[e.text[currenttab].pfmt].BltId;
                    if (LineInfo(currenttab, 32) == true)
                    {
                        continue;
                    }
                    // HTML mode stops at a gap paragraph, at a lower level or at a numbered list
                    // with another start value. Lines at the same or a lower level count, and the
                    // walk stops on LineInfo test 16 or for bullets.
                    if (e.HtmlMode == true)
                    {
                        int tb, pidx;
                        tb = e.TerBlt[wlevelih].level;
                        pidx = e.text[currenttab + 1].pfmt;
                        if ((e.PfmtId[pidx].SpaceBefore > 0 &&
                         True(e.text[currenttab + 1].flags & 4)) ||
                                tb < e.TerBlt[bltpfmt].level ||
                                (!e.TerBlt[wlevelih].IsBullet &&
                                e.TerBlt[wlevelih].start != e.TerBlt[bltpfmt].start))
                        {
                            break;
                        }
                        if (wlevelih != 0 &&
                                        e.TerBlt[wlevelih].level <= e.TerBlt[bltpfmt].level)
                        {
                            if (LineInfo(currenttab, 16) ||
                                e.TerBlt[bltpfmt].IsBullet == true)
                            {
                                break;
                            }
                            else if (True(e.text[currenttab].flags & 4))
                            {
                                seqnum++;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise it stops at a line without a bullet, at a lower level or at a
                        // same-level format with a different AftChar, BefText or NumberType.
                        // pfmt_start keeps the earliest matching line, whose format supplies the
                        // start value and affixes.
                        if (!True(wlevelih))
                        {
                            break;
                        }

                        if (!True(e.TerBlt[wlevelih].flags & 1) &&
                            !e.TerBlt[wlevelih].IsBullet
                                && e.TerBlt[wlevelih].start ==
                                        e.TerBlt[bltpfmt].start &&
                                    !True(e.text[currenttab].flags & 2))
                        {
                            if (e.TerBlt[wlevelih].level < e.TerBlt[bltpfmt].level)
                                break;

                            if (e.TerBlt[wlevelih].level == e.TerBlt[bltpfmt].level)
                            {
                                if (e.TerBlt[wlevelih].AftChar !=
                                        e.TerBlt[bltpfmt].AftChar ||
                                        strcmpi(e.TerBlt[wlevelih].BefText,
                                        e.TerBlt[bltpfmt].BefText) != 0 ||
                                        e.TerBlt[wlevelih].NumberType
                                            != e.TerBlt[bltpfmt].NumberType)
                                    break;

                                if (True(e.text[currenttab].flags & 4))
                                {
                                    seqnum++;
                                }
                                pfmt_start = currenttab;
                            }
                        }

                    }
                }
                wkind = e.PfmtId[e.text[pfmt_start].pfmt].BltId;
                seqnum += e.TerBlt[wkind].start;
                temstr = "";
                if (e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_ALPHA)
                {
                    temstr = AlphaFormat(seqnum, true);
                }
                else if (e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_ALPHA_SMALL)
                {
                    temstr = AlphaFormat(seqnum, false);
                }
                else if (e.TerBlt[bltpfmt].NumberType ==
                    (int) Sequence_Type.Ter_SEQUENCE_TYPE_ROMAN)
                {
                    temstr = romanize(seqnum, true);
                }
                else if (e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_ROMAN_SMALL)
                {
                    temstr = romanize(seqnum, false);
                }
                else if (e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_NUMERIC)
                {
                    temstr = string.Format("{0}",seqnum);
                }
                else if (e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_NUMERIC_PAREN
                     && !bHeading)
                {
                    temstr =string.Format("{0}",(char) (((int) 'A') + seqnum - 1));
                }

                // Roman numbers are right-justified, so their end aligns at x.
                right_just = e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_ROMAN
                            || e.TerBlt[bltpfmt].NumberType == (int) Sequence_Type.Ter_SEQUENCE_TYPE_ROMAN_SMALL;
                // Outside HTML, BefText is put before the number and AftChar after it. A period is
                // added in HTML mode or when both are empty, so seqnum 4 in numeric style gives
                // "4.".
                if (!e.HtmlMode)
                {
                    if (e.TerBlt[wkind].BefText.Length > 0)
                    {
                        tempstr = temstr;
                        temstr = e.TerBlt[wkind].BefText + tempstr;
                    }
                    if (True((int) e.TerBlt[wkind].AftChar))
                    {
                        temstr += e.TerBlt[wkind].AftChar;
                    }
                }
                if (e.HtmlMode == true || (e.TerBlt[wkind].BefText.Length == 0 &&
                        e.TerBlt[wkind].AftChar == Convert.ToChar(0)))
                    temstr += '.';
            }
            // A line that passes LineInfo test 12 and has length 1 gets no list text.
            if(LineInfo(LineNo, 12) && e.text[LineNo].len == 1)
            {
                temstr = "";
            }
            ltlen = temstr.Length;
            currenttab = 0;
            // bltlen is the text width summed from the font's character widths.
            for (; currenttab < ltlen; ++currenttab)
            {
                bltlen += LwrCharWidth(tempcfmt, true, temstr[currenttab]);
            }
            // Format flag bit 1 suppresses both drawing and storing the text.
            if (False(e.TerBlt[bltpfmt].flags & 1))
            {
                if (DoDraw == false)
                {
                    e.DlgText1 = temstr;
                    e.DlgInt1 = tempcfmt;
                }
                else
                {
                    y += e.ScrYOffset;
                    if (e.InPrinting == true)
                    {
                        // Printing draws with a transparent background, and the old mode is
                        // restored after output.
                        oldbkmode = SetBkMode(gr, tc.TRANSPARENT);
                    }
                    SIZE sz;
                    // Right or centered alignment moves x left by the full or half text width,
                    // never below 0.
                    if (right_just == true || centered == true)
                    {
                        GetTextExtentPoint(gr,
                        e.TerCurFont, temstr, temstr.Length, out sz);
                        if (e.InPrinting == true)
                        {
                            UnitToTwipsX(sz.cx);
                        }
                        else
                        {
                            ScrToTwipsX(sz.cx);
                        }
                        if (right_just)
                        {
                            x -= sz.cx;
                        }
                        else if (centered)
                        {
                            x -= sz.cx / 2;
                        }
                        if (x < 0)
                        {
                            x = 0;
                        }
                    }
                    else if ( False(e.text[LineNo].flags & 33554432) && bltlen >
                            System.Math.Abs(e.PfmtId[CurPara].FirstIndent))
                    {
                        x -= bltlen - System.Math.Abs(e.PfmtId[CurPara].FirstIndent);
                        if (x < 0)
                            x = 0;
                    }
                    // On right-to-left segmented lines, x is mirrored using the text width and the
                    // right-to-left option is added.
                    if (e.ScrRtl == true && True(e.pScrSeg) && True(e.text[LineNo].flags2 & 256))
                    {
                        GetTextExtentPoint(gr,
                        e.TerCurFont, temstr, temstr.Length, out sz);
                        x=RtlX(x, sz.cx,e.CurFrame, default(tc.StrLineSeg));
                        x_pos |= 128;
                    }
                    ExtTextOut(gr, x, y, x_pos, temstr.ToCharArray(), ltlen, (int[]) null);
                    if (e.InPrinting == true)
                    {
                        SetBkMode(gr, oldbkmode);
                    }
                    if (True(e.TerFont[tempcfmt].style & WM_KEYUP))
                    {
                        Pen pHgrKeyup;
                        GetTextExtentPoint(gr, e.TerCurFont,
                        temstr, temstr.Length, out sz);
                        y += e.TerFont[tempcfmt].BaseHeight - e.TerFont[tempcfmt].BaseHeightAdj;
                        pHgrKeyup=new Pen(e.TerFont[tempcfmt].TextColor);
                        DrawShadowLine(gr, x, y, x + sz.cx, y,
                         pHgrKeyup, null);
                        if (True(e.TerFont[tempcfmt].style & 256))
                        {
                            if (e.InPrinting == true)
                            {
                                y += TwipsToUnitY(30);
                            }
                            else
                            {
                                y += TwipsToScrY(30);
                            }
                            DrawShadowLine(gr, x, y, x + sz.cx, y, pHgrKeyup, null);
                        }

                        pHgrKeyup.Dispose();
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Draws the first count comment boxes listed in CmtId, skipping stories with flag 8. Each
        /// box is filled, joined to its anchor in the text by a dotted line to the margin and a
        /// connector line, filled with its text, and outlined. Always returns true.
        /// </summary>
        internal bool DrawComments(Graphics gr, int[] CmtId, int count)
        {
            Pen hPen=null;
            int detsx;
            int i, MaskId, y1, y2;
            RECT rect;
            Color oldclr;
            // detsx is 60 twips in printer or screen units and spaces the connector's end inside
            // the box.
            detsx = e.InPrinting == true ? TwipsToUnitX(60) : TwipsToScrX(60);
            hPen = new Pen(e.CommentBorderColor);
            oldclr = SetTextColor(gr, tc.CLR_BLACK);
            for (i = 0; i < count; i++)
            {
                MaskId = CmtId[i];
                if (True(e.story[MaskId].flags & 8))
                {
                    continue;
                }
                SetRect(out rect, e.story[MaskId].x, e.story[MaskId].y,
                    e.story[MaskId].x + e.story[MaskId].width,
                    e.story[MaskId].y + e.story[MaskId].height);
                OurFillRectangle(gr, e.CommentBkColor,
                rect);
                int ty;

                // On screen, the anchor point is recomputed from the story's text position unless
                // story flag 64 is set, and is offset by the window origin.
                if (False(e.story[MaskId].flags & 64) && !e.InPrinting)
                {
                    e.TerTextPosToPix(2, e.story[MaskId].line,
                    e.story[MaskId].col, out e.story[MaskId].x1, out e.story[MaskId].y1);
                    e.story[MaskId].x1 += e.TerWinOrgX;
                    e.story[MaskId].y1 += e.TerWinOrgY;
                }

                int y;
                y = e.story[MaskId].y1;
                DrawDottedLine(gr, e.story[MaskId].x1, e.story[MaskId].y1,
                e.story[MaskId].RightMargX, e.story[MaskId].y1, e.CommentBorderColor);
                y1 = e.story[MaskId].y;
                y2 = e.story[MaskId].y + e.story[MaskId].height + detsx;
                // The connector end ty follows the anchor y. Inside the box band it is y minus
                // 2*detsx, below the band y2 minus 2*detsx, and above it y1 plus 2*detsx. With y1
                // 1000, height 400 and detsx 4, y2 is 1404, so an anchor at 1500 gives 1396.
                if (y >= y1 && y <= y2)
                {
                    if (y >= y1 - 2 * detsx)
                        ty = y - 2 * detsx;
                    else
                        ty = y;
                }
                else if (y > y2)
                {
                    ty = y2 - 2 * detsx;
                }
                else
                    ty = y1 + 2 * detsx;
                DrawShadowLine(gr, e.story[MaskId].RightMargX, y, e.story[MaskId].x, ty,
                hPen, null);
                if (True(e.story[MaskId].flags & 4))
                {
                    DrawVertComment(gr, MaskId);
                }
                else
                {
                    DrawHorzComment(gr, MaskId);
                }
                // The outline is drawn slightly wider and taller than the filled rect.
                OurDrawRectangle(gr, hPen, rect.left,
                rect.top, rect.right + 2 - rect.left, rect.bottom + 1 - rect.top);
                ClsStory pClsStory;
                pClsStory=e.story[MaskId];
                pClsStory.flags |= 128;
            }
            SetTextColor(gr, oldclr);
            hPen.Dispose();
            return true;
        }

        /// <summary>
        /// Sets every second pixel in black along a horizontal line when y1 equals y2, otherwise
        /// along a vertical line at x1. It expects x1 &lt;= x2 or y1 &lt;= y2; otherwise the loop
        /// draws nothing.
        /// </summary>
        internal bool DrawDarkDottedLine(Graphics gr, int x1, int y1, int x2, int y2)
        {
            int i;
            if (y1 == y2)
            {
                for (i = x1; i <= x2; i += 2)
                {
                    SetPixel(gr, i, y1, Color.Black);
                }
            }
            else
            {
                for (i = y1; i <= y2; i += 2)
                {
                    SetPixel(gr, x1, i, Color.Black);
                }
            }
            return true;
        }

        /// <summary>
        /// Draws a dotted horizontal line when y1 equals y2, otherwise a vertical one at x1.
        /// Printing draws short dashes; the screen gets every third pixel. A pen is created only
        /// for a non-black color and is disposed only in that case.
        /// </summary>
        internal bool DrawDottedLine(Graphics gr, int x1, int y1, int x2, int y2, Color color)
        {
            int i;
            int printdetsx = 3;
            int printdetlim = 40;
            bool bHorz = true;
            Pen pen = Pens.Black;
            int j;
            if (y1 != y2)
            {
                bHorz = false;
            }
            if (!IsSameColor(color, tc.CLR_BLACK) == true)
            {
                pen = new Pen(color);
            }
            // Printing step: device resolution divided by 40, at least 2, with dashes half a step
            // long, so 600 units per inch give a step of 15 and dashes of 7.
            if (e.InPrinting == true)
            {
                ReleaseOpDC(gr, true);
                if (bHorz == true)
                {
                    printdetsx = e.UnitResX / printdetlim;
                    if (printdetsx < 2)
                        printdetsx = 2;
                    for (i = x1; i <= x2; i += printdetsx)
                    {
                        gr.DrawLine(pen, i, y1, i + printdetsx / 2, y1);
                    }
                }
                else
                {
                    printdetsx = e.UnitResY / printdetlim;
                    if (printdetsx < 2)
                        printdetsx = 2;
                    for (j = y1; j <= y2; j += printdetsx)
                    {
                        gr.DrawLine(pen, x1, j, x1, j + printdetsx / 2);
                    }
                }
            }
            else
            {
                if (bHorz == true)
                {
                    // On screen, a right-to-left horizontal line is mirrored first, and the ends
                    // are swapped when needed so that the pixel loop runs upward.
                    if (e.ScrRtl == true)
                    {
                        x1 = RtlX(x1,  0 ,
                            e.CurFrame, default(tc.StrLineSeg));
                        x2 = RtlX(x2, 0,
                            e.CurFrame, default(tc.StrLineSeg));
                    }
                    if (x1 > x2)
                    {
                        SwapInts(ref x1, ref x2);
                    }
                    for (i = x1; i <= x2; i += printdetsx)
                    {
                        SetPixel(gr, i, y1, color);
                    }
                }
                else
                {
                    if (y1 > y2)
                    {
                        SwapInts(ref y1, ref y2);
                    }
                    for (j = y1; j <= y2; j += printdetsx)
                    {
                        SetPixel(gr, x1, j, color);
                    }
                }
            }
            if (!IsSameColor(color, tc.CLR_BLACK) == true)
            {
                pen.Dispose();
            }
            return true;
        }
    }
}

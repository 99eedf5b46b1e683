/*
 * Paints rows FirstRow through LastRow of the current frame onto a Graphics surface, working out
 * each row's screen Y, height and starting X as it goes. PaintRows first sets the frame's clip box
 * and a normalized highlight range, and may clear the whole frame area and skip the rows. It then
 * maps each row to a text line through ScrFirstLine, fills RowY, RowX and RowHeight, and loads
 * per-line state (shading, box edges, spacing, temporary text and format buffers) into fields on e
 * before calling DisplayText and the line decoration helpers. RowY[CurRow+line+1] is always
 * derived from RowY[CurRow+line], so the row arrays fill top-down and must be grown before the
 * next slot is written. After the rows, frame borders are drawn, the shared per-line fields on e
 * are reset to defaults and HilightType is restored.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SELVELOR
{
	partial class CDraw : COp
	{
		/// <summary>
		/// Rows are frame-relative: row `line` shows text line ScrFirstLine + line and is stored at
		/// index RowOffset + line in RowY, RowX and RowHeight. A negative FirstRow is clamped to 0,
		/// and the loop can stop before LastRow when it runs out of page lines or vertical room.
		/// </summary>
		internal void PaintRows(Graphics gr, int FirstRow, int LastRow)
        {
            dm("PaintRows");
            // The incoming WinHeight is kept so the tail-clearing branch can put it back when
            // fewer rows were painted than the window held.
            int WinHeight = e.WinHeight;
            // HilightType may be zeroed just below for this paint only; the saved value is written
            // back at the end of the method.
            int OldType = e.HilightType;
            // A block exactly one character long on one row (for example row 5, BegCol 7, EndCol
            // 8) is not shown as a block highlight when a picture was clicked.
            if (e.HilightType == 2 && e.PictureClicked && e.HilightBegRow == e.HilightEndRow && e.HilightBegCol == e.HilightEndCol - 1) 
                e.HilightType = 0;
            // The same one-character block is also not highlighted when that character's font
            // style has bit 128 set.
            if (e.HilightType == 2 && e.HilightBegRow == e.HilightEndRow && e.HilightBegCol == e.HilightEndCol - 1)
            {
                int cfmt = GetCurCfmt(e.HilightBegRow, e.HilightBegCol);
                if (True(e.TerFont[cfmt].style & 128))
                    e.HilightType = 0;
            }
            if (FirstRow < 0) FirstRow = 0;
            // Frame bounds in screen pixels: left and right come from ScrX and ScrWidth, top from
            // ScrY (also kept in TsFrameY) and bottom from ScrHeight, clipped to the frame's own y
            // + height.
            int left = e.frame[e.CurFrame].ScrX;
            int FTop = e.TsFrameY = e.frame[e.CurFrame].ScrY;
            int right = left + e.frame[e.CurFrame].ScrWidth;
            int bot = FTop + e.frame[e.CurFrame].ScrHeight;
            if (bot > e.frame[e.CurFrame].y + e.frame[e.CurFrame].height) bot = e.frame[e.CurFrame].y + e.frame[e.CurFrame].height;
            // A paragraph frame on the first page (index below FirstPage2Frame) that runs past
            // FirstPageHeight, unrotated and not in fitted view, is cut at the first page height
            // minus the bottom border when borders show. This writes LimitY and height back into
            // the frame, so the change persists beyond this paint.
            if (e.CurFrame < e.FirstPage2Frame && e.frame[e.CurFrame].ParaFrameId > 0 && bot > e.FirstPageHeight && e.ScrFrameAngle == 0 && !e.TerArg.FittedView)
            {
                e.frame[e.CurFrame].LimitY = bot = e.FirstPageHeight - (e.BorderShowing ? UnitToScrY(e.BotBorderHeight) : 0);
                e.frame[e.CurFrame].height = bot - e.frame[e.CurFrame].y;
            }
            // A last page line with LineInfo bit 32 is left out, but only if it is not also the
            // first line, so the page keeps at least one line.
            int PageLastLine = e.frame[e.CurFrame].PageLastLine;
            if (PageLastLine < e.TotalLines && LineInfo(PageLastLine, 32) && PageLastLine > e.frame[e.CurFrame].PageFirstLine)
                --PageLastLine;
            // The frame's cell id, row id and height are published on e for drawing helpers during
            // this paint and are reset to 0 at the end.
            e.FrameCellId = e.frame[e.CurFrame].CellId;
            e.FrameRowId = e.frame[e.CurFrame].RowId;
            e.FrameHeight = e.frame[e.CurFrame].height;
            // The angle is cleared here and set again from the cell or paragraph frame once rows
            // are known to be drawn; the first-page check above read the value left from before.
            e.ScrFrameAngle = 0;
            int BaseLevel = e.frame[e.CurFrame].level;
            int RowLeft = left;
            // Transparent clearing is on when frame flag 16 is set, a background picture exists,
            // or TerFlags2 bit 32 is set; ClearEOL receives the negation as its last argument.
            e.EnableTransparent = True(e.frame[e.CurFrame].flags & 16);
            if (True(e.BkPictId))
                e.EnableTransparent = true;
            if (True(e.TerFlags2 & 32))
                e.EnableTransparent = true;
            e.FullCellHilight = false;
            // CurRow is this frame's base index into the row arrays. Unless PaintFlag is 2, the
            // first row's Y is reset to the frame top, shifted up by WinYOffset outside page mode;
            // with PaintFlag 2 the existing RowY values are kept.
            int CurRow = e.frame[e.CurFrame].RowOffset;
            if (e.PaintFlag != 2)
            {
                e.RowY[CurRow] = FTop;
                if (!e.TerArg.PageMode)
                    e.RowY[CurRow] -= e.WinYOffset;
            }
            // -1 in these fields means no highlight range is active.
            int HlBegCol = -1, HlEndCol = -1, HlBegRow = -1, HlEndRow = -1;
            int TblLevel = -1;
            int HlBegCell = -1, HlEndCell = -1;
            bool CellSelected = false, InvalidCell = false;
            bool HilightedCellSingle = false;
            bool HilightedCellAll = false;
            bool ParaShaded = false;
            bool OverflowLineShown = false;
            bool SkipLines = false;
            // A frame with zero screen width or height skips its rows, except when it holds
            // exactly one line whose paragraph format carries PAGE_HDR_FTR.
            if (e.frame[e.CurFrame].ScrWidth == 0 || e.frame[e.CurFrame].ScrHeight == 0)
            {
                var not_bullet_line = true;
                if (e.frame[e.CurFrame].PageFirstLine == PageLastLine && PageLastLine >= 0 && PageLastLine < e.TotalLines && True(e.PfmtId[e.text[PageLastLine].pfmt].flags & PAGE_HDR_FTR))
                    not_bullet_line = false;
                if (not_bullet_line)
                    SkipLines = true;
            }
            if (!SkipLines && e.frame[e.CurFrame].CellId > 0)
            {
                // A cell with flag 4194304 also skips its rows, though borders are still drawn
                // after the row block.
                int CellIndex = e.frame[e.CurFrame].CellId;
                if (True(e.cell[CellIndex].flags & 4194304)) SkipLines = true;
            }
            if (!SkipLines)
            {
                // The highlight range is copied, adjusted to table bounds by AdjustBlockForTable,
                // then put in order so begin is above or before end.
                if (e.HilightType != 0)
                {
                    HlBegRow = e.HilightBegRow;
                    HlEndRow = e.HilightEndRow;
                    HlBegCol = e.HilightBegCol;
                    HlEndCol = e.HilightEndCol;
                    AdjustBlockForTable(ref HlBegRow, ref HlBegCol, ref HlEndRow, ref HlEndCol, false);
                    // Type 2 is a running selection, so a (row, col) pair moves as a unit: begin
                    // (8,3) and end (5,10) become begin (5,10), end (8,3); on one row only the
                    // columns are ordered.
                    if (e.HilightType == 2)
                    {
                        if (HlBegRow > HlEndRow)
                        {
                            int temp = HlEndRow; HlEndRow = HlBegRow; HlBegRow = temp;
                            int temp2 = HlEndCol; HlEndCol = HlBegCol; HlBegCol = temp2;
                        }
                        if (HlBegRow == HlEndRow && HlBegCol > HlEndCol)
                        {
                            int temp2 = HlEndCol; HlEndCol = HlBegCol; HlBegCol = temp2;
                        }
                    }
                    else
                    {
                        // Other types order rows and columns separately, giving a rectangle: begin
                        // (8,3), end (5,10) becomes rows 5..8, cols 3..10.
                        if (HlBegRow > HlEndRow) { int temp = HlEndRow; HlEndRow = HlBegRow; HlBegRow = temp; }
                        if (HlBegCol > HlEndCol) { int temp2 = HlEndCol; HlEndCol = HlBegCol; HlBegCol = temp2; }
                    }
                    // Cells are compared at the shallowest table level among the highlighted rows;
                    // HilightedCellSingle is true when both ends fall in the same cell (id above
                    // 0).
                    TblLevel = MinTableLevel(HlBegRow, HlEndRow);
                    HlBegCell = HlEndCell = LevelCell(TblLevel, HlBegRow);
                    HlEndCell = LevelCell(TblLevel, HlEndRow);
                    CellSelected = TableHilighted();
                    if (HlBegCell == HlEndCell && HlBegCell > 0) HilightedCellSingle = true;
                    InvalidCell = false;
                    // Looks from the page's last line toward HlEndRow for the first line with
                    // LineInfo bit 16; if that one line is selected, InvalidCell makes table-cell
                    // lines use full-cell highlighting. Only that first match is examined.
                    for (int LL = PageLastLine; LL < HlEndRow; ++LL)
                        if (LineInfo(LL, 16))
                        {
                            if (!LineSelected(LL))
                                break;
                            InvalidCell = true;
                            break;
                        }
                }
                // HilightedCellAll is set for an empty frame, or for a cell with rotated text when
                // PaintFlag is 4 or more; the whole frame area is then cleared in one step.
                if (e.frame[e.CurFrame].empty) HilightedCellAll = true;
                if (e.PaintFlag >= 4 && e.frame[e.CurFrame].CellId > 0 && LineTextAngle(- e.CurFrame) != 0) HilightedCellAll = true;
                if (HilightedCellAll)
                {
                    Color saved_bk = e.FrameBkColor;
                    bool rclr = false; 
                    int CellIndex = e.frame[e.CurFrame].CellId;
                    int firstLine = e.cell[CellIndex].FirstLine;
                    // For a bordered frame, rclr is set when there is no background picture or
                    // TerFlags2 bit 16 is clear, and the clear then uses PageBorderColor in place
                    // of the frame background.
                    if (True(e.frame[e.CurFrame].flags & FRAME_BORDER))
                    {
                        if (False(e.BkPictId) || False(e.TerFlags2 & 16)) rclr = true;
                    }
                    // The cell is cleared in highlight color when frame flags1 bit 1 is set, a
                    // multi-cell highlight is active, and the cell's first line lies inside the
                    // highlighted rows and is selected.
                    if (CellIndex > 0 && True(e.frame[e.CurFrame].flags1 & 1) && e.HilightType != 0 && !HilightedCellSingle &&
                        firstLine >= e.HilightBegRow && firstLine <= e.HilightEndRow && LineSelected(firstLine))
                        e.FullCellHilight = true;
                    if (rclr)
                        e.FrameBkColor = e.PageBorderColor;
                    else
                        SetColor(gr, 'T', 0);
                    // ClearEOL takes left, top, right and height. A cell with rotated text is
                    // cleared over its full frame rectangle; other frames from the first row's top
                    // down to bot.
                    if (CellIndex > 0 && e.cell[CellIndex].TextAngle > 0)
                        ClearEOL(gr, e.frame[e.CurFrame].x, e.frame[e.CurFrame].y, 
                            e.frame[e.CurFrame].x + e.frame[e.CurFrame].width, e.frame[e.CurFrame].height, 
                            !e.EnableTransparent);
                    else
                        ClearEOL(gr, left, e.RowY[CurRow], right, bot - e.RowY[CurRow], !e.EnableTransparent);
                    // The saved frame background and the highlight flag are put back so later
                    // clears in this paint are not affected.
                    if (rclr)
                        e.FrameBkColor = saved_bk;
                    e.FullCellHilight = false;
                    // An empty frame has no rows to draw, so control goes straight to the border
                    // drawing.
                    if (e.frame[e.CurFrame].empty)
                        SkipLines = true;
                }
            }
            if (!SkipLines)
            {
                // The rotation angle comes from the cell or, failing that, the paragraph frame.
                if (e.frame[e.CurFrame].CellId > 0)
                    e.ScrFrameAngle = e.cell[e.frame[e.CurFrame].CellId].TextAngle;
                else if (e.frame[e.CurFrame].ParaFrameId > 0)
                    e.ScrFrameAngle = e.ParaFrame[e.frame[e.CurFrame].ParaFrameId].TextAngle;
                // With rotation the device context is turned when the OS allows, and right and bot
                // are swapped because rows then run along the frame's other dimension; the
                // rotation is undone after the loop.
                if (e.ScrFrameAngle > 0)
                {
                    if (tc.OSCanRotate)
                        FrameRotateDC(gr, e.CurFrame);
                    SwapInts(ref right, ref bot);
                }
                for (int line = FirstRow; line <= LastRow; ++line)
                {
                    int IndentLeft = 0;
                    int LineIndex = e.frame[e.CurFrame].ScrFirstLine + line;
                    // In page mode, a line at a different table level than the frame's base level
                    // takes no space: its row height is 0 and the next row starts at the same Y.
                    if (e.TerArg.PageMode && LineIndex < e.TotalLines && TableLevel(LineIndex) != BaseLevel)
                    {
                        if (CurRow + line + 1 >= e.MaxLinesPerWin)
                            ExpandRowArrays(CurRow + line + 1);
                        e.RowY[CurRow + line + 1] = e.RowY[CurRow + line];
                        e.RowHeight[CurRow + line] = 0;
                        continue;
                    }
                    // Per-line state on e is reset before each row so nothing carries over from
                    // the previous line.
                    e.TextBorder = 0;
                    e.ParaBoxColor = tc.CLR_AUTO;
                    e.BoxLeft = e.BoxRight = 0;
                    int ScrShade = e.ParaShading = 0;
                    e.SpaceBef = e.SpaceAft = e.ScrYOffset = 0;
                    e.ParaSpcBef = e.ParaSpcAft = 0;
                    e.CharBoxLeft = e.CharBoxRight = e.bullet = e.ShadeBegin = e.ShadeEnd = false;
                    e.CommentBegin = e.CommentEnd = false;
                    e.ExpandLineFmt = false;
                    e.TempCfmt = null;
                    e.ScrRtl = (LineIndex >= 0 && LineIndex < e.TotalLines && True(e.text[LineIndex].flags2 & 32));
                    e.TotalScrSeg = e.CurScrSeg = 0;
                    // RTL or rotated lines always get the end-of-line fill below, even when NextX
                    // has passed right.
                    bool rtl_ppt = e.ScrRtl || e.ScrFrameAngle > 0;
                    if (LineIndex < e.TotalLines)
                        e.CurPfmt = e.text[LineIndex].pfmt;
                    else
                        e.CurPfmt = 0;
                    int bullet_left = 0;
                    char Brk = '\0'; e.TabFlags = 0;
                    Color ParaColor = e.ParaBackColor = tc.CLR_WHITE;
                    e.ParaBoxSpace = 20;
                    e.ParaBoxSpaceTop = e.ParaBoxSpaceBot = 0;
                    // Past the page's last line or the document end, the rest of the frame is
                    // cleared and the loop ends on every path. Outside page mode WinHeight becomes
                    // the number of rows painted; if that is below the saved value (say 12 against
                    // 40) the saved 40 is put back.
                    if (LineIndex > PageLastLine || LineIndex >= e.TotalLines)
                    {
                        if (!e.TerArg.PageMode) e.WinHeight = line;
                        if (e.RowY[CurRow + line] >= bot || e.ScrFrameAngle != 0) break;
                        int expbot = 0;
                        // When bot is exactly the window bottom, one extra pixel is cleared.
                        if (bot == e.TerWinOrgY + e.TerWinHeight) expbot = 1;
                        ClearEOL(gr, left, e.RowY[CurRow + line], right, bot - e.RowY[CurRow + line] + expbot, !e.EnableTransparent);
                        if (e.TerArg.PageMode || e.WinHeight >= WinHeight) break;
                        e.WinHeight = WinHeight;
                        break;
                    }
                    int PfmtId; 
                    if (LineIndex < e.TotalLines)
                        PfmtId = e.text[LineIndex].pfmt;
                    else
                        PfmtId = 0;
                    // Dynamic fields are refreshed on screen only outside print view and only for
                    // lines with LineInfo bit 16384.
                    if (!e.TerArg.PrintView && LineInfo(LineIndex, 16384))
                        UpdateDynField(LineIndex, 0);
                    if (LineIndex < e.TotalLines)
                        CompressCfmt(LineIndex);
                    // The slot at CurRow + line + 1 is written below for the next row's Y, so the
                    // arrays are grown first.
                    if (CurRow + line + 1 >= e.MaxLinesPerWin)
                        ExpandRowArrays(CurRow + line + 1);
                    e.RowHeight[CurRow + line] = GetLineHeight(LineIndex, out int SpaceSE, out int TopShift);
                    int ExtraSpace = 0;
                    // With frame flag 8388608, the last line of a run sharing one fid (next line
                    // has another fid, or it is the document end) that is boxed, shaded or on a
                    // non-white background is stretched down to bot. Example: row top 100, height
                    // 20, border space 4 px gives bot_bar 124; with bot 150, ExtraSpace is 26.
                    if (True(e.frame[e.CurFrame].flags & 8388608))
                    { 
                        if (LineIndex + 1 >= e.TotalLines || e.text[LineIndex].fid != e.text[LineIndex + 1].fid)
                        {
                            if (True(e.PfmtId[PfmtId].flags & PARA_BOX) || e.PfmtId[PfmtId].shading > 0 || !IsSameColor(e.PfmtId[PfmtId].BkColor, tc.CLR_WHITE))
                            {
                                int bot_bar = e.RowY[CurRow + line] + e.RowHeight[CurRow + line] + TwipsToScrY(e.PfmtId[PfmtId].BorderSpace);
                                if (bot_bar < bot)
                                    ExtraSpace = bot - bot_bar;
                            }
                        }
                    }
                    // In page mode a text line with stored height 0 also gets a zero row height.
                    if (e.TerArg.PageMode && e.text[LineIndex].height == 0) 
                        e.RowHeight[CurRow + line] = 0;
                    e.DispTextHt = e.RowHeight[CurRow + line];
                    if (e.TerArg.WordWrap)
                    {
                        // RowX is relative to the frame left: frame SpaceLeft plus the paragraph's
                        // left indent, plus the first-line indent for lines with text flag 4.
                        // RowLeft is the absolute left edge of the paragraph, moved left by a
                        // negative (hanging) first indent.
                        e.RowX[CurRow + line] = RowLeft = e.frame[e.CurFrame].SpaceLeft + e.PfmtId[PfmtId].LeftIndent;
                        if (True(e.text[LineIndex].flags & 4))
                        {
                            e.RowX[CurRow + line] += GetFirstIndent(LineIndex, out IndentLeft, out bool bullet, out bullet_left, true);
                            e.bullet = bullet;
                        }
                        if (e.PfmtId[PfmtId].FirstIndent < 0) 
                            RowLeft += e.PfmtId[PfmtId].FirstIndent;
                        RowLeft += left;
                        int flags = e.PfmtId[PfmtId].flags;
                        if (True(flags & PARA_BOX))
                            SetParaBorder(LineIndex);
                        // The paragraph box reaches 50 twips outside the left and right indents;
                        // the right edge uses the line's wrap width minus the right indent.
                        e.BoxLeft = left + e.frame[e.CurFrame].SpaceLeft + e.PfmtId[PfmtId].LeftIndent - TwipsToScrX(50);
                        if (e.PfmtId[PfmtId].FirstIndent < 0)
                            e.BoxLeft += e.PfmtId[PfmtId].FirstIndent;
                        e.BoxRight = left + e.frame[e.CurFrame].SpaceLeft + TerWrapWidth(LineIndex, -1) - e.PfmtId[PfmtId].RightIndent + TwipsToScrX(50);
                        // Text flags2 bits 8192 and 16384 mark the first and last lines of a
                        // shaded or boxed run; only those lines get the top or bottom border
                        // space.
                        if (True(e.text[LineIndex].flags2 & 8192))
                            e.ShadeBegin = true;
                        if (True(e.text[LineIndex].flags2 & 16384))
                            e.ShadeEnd = true;
                        e.ParaBoxSpace = e.PfmtId[PfmtId].BorderSpace;
                        if (True(e.text[LineIndex].flags2 & 8192))
                            e.ParaBoxSpaceTop = e.ParaBoxSpace;
                        if (True(e.text[LineIndex].flags2 & 16384))
                            e.ParaBoxSpaceBot = e.ParaBoxSpace;
                        e.ParaBoxColor = e.PfmtId[PfmtId].BorderColor;
                        // Outside page mode, a line whose tabw type has bit 16 sets TextBorder bit
                        // 2.
                        if (!e.TerArg.PageMode && True(e.text[LineIndex].tabw) && True(e.text[LineIndex].tabw.type & 16))
                            e.TextBorder |= 2;
                        ScrShade = e.PfmtId[PfmtId].shading;
                        ParaColor = e.PfmtId[PfmtId].BkColor;
                        // A paragraph counts as shaded when it has shading or a non-white
                        // background; this decides how the left margin and line end are filled.
                        ParaShaded = ScrShade > 0 || ParaColor != tc.CLR_WHITE;
                        bool RightAlign = false;
                        // An RTL line with flags2 bit 256 is right-aligned unless paragraph flags
                        // hit 2050 or TerFlags6 bit 1073741824 is set; other lines are
                        // right-aligned by paragraph flag 2.
                        if (e.ScrRtl && True(e.text[LineIndex].flags2 & 256))
                        {
                            RightAlign = true;
                            if (True(flags & 2050))
                                RightAlign = false;
                            if (True(e.TerFlags6 & 1073741824))
                                RightAlign = false;
                        }
                        else if (True(flags & 2))
                            RightAlign = true;
                        bool left_just = false;
                        // left_just means the line is shifted right by its spare width. It starts
                        // true unless LineInfo bit 1024 or text flag 536870912 is set; a frame at
                        // char position 0 turns it back on and holds that frame's width out of the
                        // spare space.
                        if (True(flags & 1) || RightAlign)
                        {
                            left_just = !LineInfo(LineIndex, 1024) && False(e.text[LineIndex].flags & 536870912);
                            int TabExtraWidth = 0;
                            if (False(left_just) && True(e.text[LineIndex].tabw) && e.text[LineIndex].tabw.FrameCharPos == 0)
                            {
                                left_just = true;
                                TabExtraWidth = e.text[LineIndex].tabw.FrameScrWidth;
                            }
                            // For a LineInfo 1024 line, the shift applies when the frame position
                            // is at or past the line end, or its X lies beyond wrap width minus
                            // right indent; a frame X left of that margin reserves the gap between
                            // the frame X and the margin.
                            if (False(left_just) && LineInfo(LineIndex, 1024))
                            {
                                int wrap_width = TerWrapWidth(LineIndex, -1);
                                int right_indent = e.PfmtId[PfmtId].RightIndent;
                                int scr_pos = UnitToScrX(e.text[LineIndex].tabw.FrameX);
                                if (e.text[LineIndex].tabw.FrameCharPos >= e.text[LineIndex].len || scr_pos > (wrap_width - right_indent))
                                {
                                    if (scr_pos < (wrap_width - right_indent))
                                        TabExtraWidth = (wrap_width - right_indent - scr_pos);
                                    left_just = true;
                                }
                            }
                            if (True(left_just))
                            {
                                bool RtlLine = True(e.text[LineIndex].flags2 & 32) && False(flags & 1);
                                // Spare width = wrap width minus indent-relative start minus right
                                // indent minus line width minus reserved width. Example: 600 - 40
                                // - 20 - 400 - 0 = 140; paragraph flag 1 adds 70 (centered),
                                // otherwise 140 is added.
                                int extraPixels = TerWrapWidth(LineIndex, -1) 
                                    - (e.RowX[CurRow + line] - e.frame[e.CurFrame].SpaceLeft)
                                    - e.PfmtId[PfmtId].RightIndent
                                    - GetLineWidth2(LineIndex, true, RtlLine, true)
                                    - TabExtraWidth;
                                if (extraPixels > 0)
                                {
                                    if (True(e.PfmtId[PfmtId].flags & 1))
                                        e.RowX[CurRow + line] += extraPixels / 2;
                                    else
                                        e.RowX[CurRow + line] += extraPixels;
                                }
                            }
                        }
                        // In page mode, a line with flag 536870912 and at least one tab entry
                        // starts further right by the first tab width, converted from twips.
                        if (e.TerArg.PageMode && True(e.text[LineIndex].flags & 536870912) && True(e.text[LineIndex].tabw) && e.text[LineIndex].tabw.count > 0)
                            e.RowX[CurRow + line] += TwipsToScrX(e.text[LineIndex].tabw.width[0]);
                    }
                    else
                        e.RowX[CurRow + line] = 0;
                    // Space reserved above an object is cleared with no text border, and unless
                    // PaintFlag is 2 the row moves down by that amount.
                    int obj_space = GetObjSpcBef(LineIndex, true);
                    if (obj_space > 0)
                    {
                        int old_border = e.TextBorder;
                        e.TextBorder = 0;
                        SetColor(gr, 'T', 0);
                        ClearEOL(gr, left, e.RowY[CurRow + line], right, obj_space, !e.EnableTransparent);
                        if (e.PaintFlag != 2)
                            e.RowY[CurRow + line] += obj_space;
                        e.TextBorder = old_border;
                    }
                    // The next row's Y is this row's top plus height plus SpaceBef and SpaceAft.
                    // In page mode it comes from ScrLineHeight instead, and height is recomputed
                    // so height plus spacing fills the step exactly. Example: top 100, step 30,
                    // SpaceBef 4, SpaceAft 2, height 22 gives ScrYOffset 2 and height 24.
                    GetLineSpacing2(LineIndex, e.RowHeight[CurRow + line], out int fs, out int hc, out int hs, out int ht, true);
                    e.SpaceBef = fs;
                    e.SpaceAft = hc;
                    e.ParaSpcBef = hs;
                    e.ParaSpcAft = ht;
                    e.RowY[CurRow + line + 1] = e.RowY[CurRow + line] + e.RowHeight[CurRow + line];
                    e.RowY[CurRow + line + 1] += e.SpaceBef + e.SpaceAft;
                    if (e.TerArg.PageMode)
                    {
                        e.RowY[CurRow + line + 1] = e.RowY[CurRow + line] + ScrLineHeight(LineIndex, false);
                        e.ScrYOffset = e.RowY[CurRow + line + 1] - e.RowHeight[CurRow + line] - e.SpaceBef - e.SpaceAft - e.RowY[CurRow + line];
                        // ScrYOffset is not allowed below -1.
                        if (e.ScrYOffset < -1) e.ScrYOffset = -1;
                        e.RowHeight[CurRow + line] = e.RowY[CurRow + line + 1] - e.RowY[CurRow + line] - e.SpaceBef - e.SpaceAft;
                    }
                    if (ExtraSpace > 0)
                        e.RowY[CurRow + line + 1] += ExtraSpace;
                    // In page mode with a frame limit, a row overshooting bot loses that much
                    // SpaceAft, down to 0: next row at 160, bot 155 and SpaceAft 8 leave SpaceAft
                    // 3.
                    if (e.TerArg.PageMode && e.frame[e.CurFrame].LimitY != - 1 && e.RowY[CurRow + line + 1] > bot && e.SpaceAft > 0 && e.ScrFrameAngle == 0)
                    {
                        int pixelExceeded = e.RowY[CurRow + line + 1] - bot;
                        e.SpaceAft = e.SpaceAft - pixelExceeded;
                        if (e.SpaceAft < 0)
                            e.SpaceAft = 0;
                    }
                    // A row past the window bottom (not the first row, no rotation) is still drawn
                    // once if more than a quarter of ScrResY lies between its top and bot;
                    // otherwise the rest is cleared and painting stops.
                    if (e.RowY[CurRow + line + 1] > e.TerWinOrgY + e.TerWinHeight && line != 0 && e.ScrFrameAngle == 0)
                    {
                        if (bot - e.RowY[CurRow + line] > e.ScrResY / 4 && !OverflowLineShown)
                            OverflowLineShown = true;
                        else
                        {
                            if (!e.TerArg.PageMode)
                                e.WinHeight = line + 1;
                            if (e.RowY[CurRow + line] >= bot) break;
                            e.TextBorder = 0;
                            e.SpaceBef = e.SpaceAft = 0;
                            ClearEOL(gr, left, e.RowY[CurRow + line], right, bot - e.RowY[CurRow + line] + ExtraSpace, !e.EnableTransparent);
                            break;
                        }
                    }
                    // In page mode with a frame limit, a row whose text part (without SpaceAft)
                    // goes past bot ends painting, unless it is the frame's first row.
                    if (e.TerArg.PageMode && e.frame[e.CurFrame].LimitY != -1 && e.RowY[CurRow + line + 1] - e.SpaceAft > bot && e.ScrFrameAngle == 0 && line > 0)
                    {
                        if (e.RowY[CurRow + line] >= bot) break;
                        e.TextBorder = e.SpaceBef = e.SpaceAft = 0;
                        ClearEOL(gr, left, e.RowY[CurRow + line], right, bot - e.RowY[CurRow + line] + ExtraSpace, !e.EnableTransparent);
                        break;
                    }
                    // With TerFlags2 bit 32, the whole row band is cleared before drawing, except
                    // when PaintFlag is 4.
                    if (True(e.TerFlags2 & 32) && e.PaintFlag != 4)
                        ClearEOL(gr, left, e.RowY[CurRow + line], right, e.RowY[CurRow + line + 1] - e.RowY[CurRow + line] + ExtraSpace, true);
                    int CurRowY = e.RowY[CurRow + line];
                    // ScrLastLine records the last line shown, except for PaintFlag 2 and 3;
                    // CurLineY is stored relative to the window origin.
                    if (e.PaintFlag != 2 && e.PaintFlag != 3)
                        e.frame[e.CurFrame].ScrLastLine = LineIndex;
                    if (e.CurLine == LineIndex)
                        e.CurLineY = CurRowY - e.TerWinOrgY;
                    // In print view outside page mode, the line just before a page's first line
                    // (page flag 1 clear) gets TextBorder 2, unless its tabw type has bit 2 or 4.
                    if (e.TerArg.WordWrap && e.TerArg.PrintView && !e.TerArg.PageMode)
                    {
                        int page_pos;
                        for (page_pos = 0; page_pos < e.TotalPages; ++page_pos)
                            if (e.PageInfo[page_pos].FirstLine - 1 == LineIndex && False(e.PageInfo[page_pos].flags & 1))
                                break;
                        if (page_pos < e.TotalPages) 
                            if (False(e.text[LineIndex].tabw) || False(e.text[LineIndex].tabw.type & 6))
                                e.TextBorder = 2;
                    }
                    // Fields marked by tabw type 16384 are updated with the frame's page number,
                    // one higher for frames from FirstPage2Frame on.
                    if (True(e.text[LineIndex].tabw) && True(e.text[LineIndex].tabw.type & 16384))
                        UpdateDynField(LineIndex, e.CurFrame >= e.FirstPage2Frame ? e.FirstFramePage + 1 : e.FirstFramePage);
                    // Spell checking runs only for lines without flags2 bit 1.
                    if (DoAutoSpellCheck() && False(e.text[LineIndex].flags2 & 1))
                        AutoSpellCheck(LineIndex);
                    char[] linePtr = e.text[LineIndex].txt;
                    int LineLen = e.text[LineIndex].len;
                    // With paragraph marks shown, a line with text flag 2048 has its last
                    // character removed from the drawn text and kept in Brk for the end-of-line
                    // handling.
                    if (e.TerArg.WordWrap && LineLen > 0 && e.ShowParaMark && True(e.text[LineIndex].flags & 2048))
                    {
                        --LineLen;
                        Brk = linePtr[LineLen];
                    }
                    // With marks hidden on a non-RTL line, trailing spaces are trimmed, stopping
                    // at a space whose format has FieldId 2 or story ids. A trailing paragraph,
                    // cell or char-15 mark is trimmed only when TerOpFlags2 bit 33554432 is set,
                    // TerFlags7 bit 16384 is clear and its format has no story ids.
                    while (LineLen > 0 && !e.ShowParaMark && !e.ScrRtl)
                    {
                        char LastChar = linePtr[LineLen - 1];
                        if (LastChar != ' ')
                        {
                            if (True(e.TerFlags7 & 16384) || False(e.TerOpFlags2 & 33554432) ||
                                (LastChar != e.ParaChar && LastChar != e.CellChar && LastChar != 15))
                                break;
                            int cfmt;
                            if (e.text[LineIndex].fmt == null)
                                cfmt = e.text[LineIndex].UniFmt;
                            else
                                cfmt = e.text[LineIndex].fmt[LineLen - 1];
                            if (e.TerFont[cfmt].StoryIds != null && e.TerFont[cfmt].StoryIds.Length > 0)
                                break;
                        }
                        else if (e.text[LineIndex].fmt != null)
                        {
                            int cfmt = e.text[LineIndex].fmt[LineLen - 1];
                            if (e.TerFont[cfmt].FieldId == 2)
                                break;
                            if (e.TerFont[cfmt].StoryIds != null && e.TerFont[cfmt].StoryIds.Length > 0)
                                break;
                        }
                        --LineLen;
                    }
                    // Without word wrap, a line stored with one uniform format but holding a tab
                    // is expanded to per-character formats first.
                    if (!e.TerArg.WordWrap && e.text[LineIndex].fmt == null)
                    {
                        int j;
                        for (j = 0; j < LineLen; ++j)
                            if (linePtr[j] == '\t') break;
                        if (j != LineLen)
                            ExpandCfmt(LineIndex);
                    }
                    // TempCfmt refers to the line's own format array here; the mbcs path below
                    // swaps in a separate copy before editing it.
                    if (e.text[LineIndex].fmt != null)
                        e.TempCfmt = e.text[LineIndex].fmt;
                    if (e.TerArg.WordWrap && LineLen > 0 && !e.ShowParaMark && True(e.text[LineIndex].flags & 536873089))
                        e.ExpandLineFmt = true;
                    // When the mbcs or TerFlags2 bits 12582912 apply and marks show on lines with
                    // flags 2177, formats are copied into a new LineCfmt so the mark's format can
                    // be replaced without changing the stored line.
                    bool mbcs_tab = True(e.TerFlags2 & 12582912) || e.mbcs;
                    if ((mbcs_tab) && e.TerArg.WordWrap && LineLen > 0 && e.ShowParaMark && True(e.text[LineIndex].flags & 2177))
                    {
                        if (e.text[LineIndex].fmt != null)
                        {
                            e.LineCfmt = new ushort[LineLen + 1];
                            for (int j = 0; j < LineLen; ++j)
                                e.LineCfmt[j] = e.text[LineIndex].fmt[j];
                            e.TempCfmt = e.LineCfmt;
                        }
                        e.ExpandLineFmt = true;
                    }
                    if (e.ScrRtl)
                        e.ExpandLineFmt = true;
                    if (!e.ExpandLineFmt && LineLen > 0 && e.ShowParaMark)
                    {
                        if (linePtr[LineLen - 1] == e.ParaChar || linePtr[LineLen - 1] == e.CellChar || linePtr[LineLen - 1] == 15)
                        {
                            int cfmt;
                            if (e.text[LineIndex].fmt == null)
                                cfmt = e.text[LineIndex].UniFmt;
                            else
                                cfmt = e.text[LineIndex].fmt[LineLen - 1];
                            if (e.TerFont[cfmt].CharSet > 2) 
                                e.ExpandLineFmt = true;
                        }
                    }
                    // A uniformly formatted line that needs expansion gets a LineCfmt filled with
                    // UniFmt for each character.
                    if (e.ExpandLineFmt && e.text[LineIndex].fmt == null)
                    {
                        e.LineCfmt = new ushort[LineLen + 1];
                        for (int j = 0; j < LineLen; ++j)
                            e.LineCfmt[j] = e.text[LineIndex].UniFmt;
                        e.TempCfmt = e.LineCfmt;
                    }
                    if (e.ExpandLineFmt || e.text[LineIndex].fmt != null)
                    {
                        e.LineText = new char[LineLen + 1];
                        for (int j = 0; j < LineLen; ++j)
                        {
                            if (linePtr[j] == 23)
                                e.LineText[j] = '-';
                            else if (linePtr[j] == 14)
                                e.LineText[j] = ' '; 
                            else if (linePtr[j] == 6)
                            {
                                if (e.ShowParaMark) e.LineText[j] = '¬';
                                else if (j == LineLen - 1) e.LineText[j] = '-';
                                else e.LineText[j] = linePtr[j];
                                e.HasOptionalHyph = true;
                            }
                            else if (linePtr[j] == 28)
                            {
                                if (e.ShowParaMark) e.LineText[j] = '\u0095';
                                else e.LineText[j] = linePtr[j];
                            }
                            else 
                                e.LineText[j] = linePtr[j];
                        }
                        linePtr = e.LineText;
                        // The final mark character gets a new font: Arial, or Symbol for the
                        // paragraph mark with TerFlags2 bit 4194304 or char 15 with bit 8388608 (3
                        // points smaller when above 3). The size goes through whole points: 250
                        // twips gives 12 points, then 240 twips.
                        if ((mbcs_tab) && e.ShowParaMark && LineLen > 0)
                        {
                            if (linePtr[LineLen - 1] == e.ParaChar || linePtr[LineLen - 1] == e.CellChar || linePtr[LineLen - 1] == 15)
                            {
                                int cfmt = e.TempCfmt[LineLen - 1];
                                string FontName = "Arial";
                                int FHeight = e.TerFont[cfmt].TwipsSize / 20;
                                bool ExpandFont = false;
                                if (mbcs_tab)
                                {
                                    if (linePtr[LineLen - 1] == e.ParaChar && True(e.TerFlags2 & 4194304)) FontName = "Symbol";
                                    if (linePtr[LineLen - 1] == 15 && True(e.TerFlags2 & 8388608)) { FontName = "Symbol"; if (FHeight > 3) FHeight -= 3; }
                                    ExpandFont = true;
                                }
                                else if (e.TerFont[cfmt].CharSet > 2) 
                                    ExpandFont = true;
                                if (ExpandFont)
                                    e.TempCfmt[LineLen - 1] = (ushort)GetNewFont(gr, cfmt, FontName, FHeight * 20, 0, e.TerFont[cfmt].TextColor, 
                                        e.TerFont[cfmt].TextBkColor, e.TerFont[cfmt].UlineColor, 0, 0, 0, 1, 0, 0, 0, 0, null, 0, 1, 0, e.TerFont[cfmt].TextAngle);
                            }
                        }
                    }
                    // Character widths are fetched for every line; RTL lines also get display
                    // segments computed from this row's start X.
                    e.pLineCharWidth = GetLineCharWidth(LineIndex);
                    e.pScrSeg = null;
                    int TotalScrSeg1 = 0;
                    if (e.ScrRtl)
                        e.pScrSeg = GetLineSeg(LineIndex, e.pLineCharWidth, out TotalScrSeg1, e.RowX[CurRow + line]);
                    e.TotalScrSeg = TotalScrSeg1;
                    int HlBeg = -1, HlEnd = -1;
                    e.FullCellHilight = false;
                    // Highlight columns for this line: type 1 spans the whole line (0..9999). Type
                    // 2 spans the whole line on middle rows, begin..end columns on a single row,
                    // begin column to line end on the first row, and 0 to end column on the last.
                    if (e.HilightType != 0 && LineIndex >= HlBegRow && LineIndex <= HlEndRow && LineSelected(LineIndex))
                    {
                        if (e.HilightType == 1)
                        {
                            HlBeg = 0;
                            HlEnd = 9999;
                        }
                        else if (e.HilightType == 2)
                        {
                            if (LineIndex > HlBegRow && LineIndex < HlEndRow)
                            {
                                HlBeg = 0;
                                HlEnd = LineLen;
                            }
                            else if (LineIndex == HlBegRow && LineIndex == HlEndRow)
                            {
                                HlBeg = HlBegCol;
                                HlEnd = HlEndCol;
                            }
                            else if (LineIndex == HlBegRow)
                            {
                                HlBeg = HlBegCol;
                                HlEnd = LineLen;
                            }
                            else
                            {
                                HlBeg = 0;
                                HlEnd = HlEndCol;
                            }
                            // Lines in a cell switch to full-cell highlighting when a table is
                            // selected, when the highlight spans more than one cell, or when
                            // InvalidCell was set.
                            if (e.text[LineIndex].cid > 0)
                            {
                                if (CellSelected)
                                    e.FullCellHilight = true;
                            }
                            if (LineIndex <= HlEndRow && e.text[LineIndex].cid > 0 && !HilightedCellSingle)
                                e.FullCellHilight = true;
                            if (InvalidCell && e.text[LineIndex].cid > 0)
                                e.FullCellHilight = true;
                        }
                        // HlEnd is raised to HlBeg so the range is never reversed.
                        if (HlEnd < HlBeg)
                            HlEnd = HlBeg;
                    }
                    // With marks hidden, an untrimmed line with flags 129 drops its last character
                    // when that character's background is not white, unless TerFlags7 bit 16384 is
                    // set.
                    if (LineLen > 0 && !e.ShowParaMark && LineLen == e.text[LineIndex].len && True(e.text[LineIndex].flags & 129) && False(e.TerFlags7 & 16384) && 
                        e.TempCfmt != null && !IsSameColor(e.TerFont[e.TempCfmt[LineLen - 1]].TextBkColor, tc.CLR_WHITE))
                        --LineLen;
                    // NextX is the absolute X where drawing continues. The gap from the frame left
                    // to the text start is filled; for a shaded paragraph the plain fill stops 50
                    // + ParaBoxSpace twips before RowLeft and the rest is painted with the
                    // paragraph shading.
                    e.NextX = left + e.RowX[CurRow + line];
                    if (e.RowX[CurRow + line] > 0)
                    {
                        RECT BoundsRect = default(RECT);
                        BoundsRect.left = left;
                        BoundsRect.top = e.RowY[CurRow + line];
                        if (ParaShaded)
                            BoundsRect.right = RowLeft - TwipsToScrX(50 + e.ParaBoxSpace);
                        else
                            BoundsRect.right = e.NextX;
                        BoundsRect.bottom = e.RowY[CurRow + line + 1];
                        char curr_color;
                        // Under a whole-line (type 1) highlight the left gap is filled in
                        // highlight color.
                        if (e.HilightType == 1 && HlBeg >= 0)
                            curr_color = 'H';
                        else
                            curr_color = 'T';
                        SetColor(gr, curr_color, 0); e.CurFmtId = 0; 
                        WriteSpaceRect(gr, BoundsRect);
                        if (ParaShaded && e.NextX > BoundsRect.right)
                        {
                            BoundsRect.left = BoundsRect.right;
                            BoundsRect.right = e.NextX;
                            e.ParaShading = ScrShade;
                            e.ParaBackColor = ParaColor;
                            SetColor(gr, curr_color, 0);
                            WriteSpaceRect(gr, BoundsRect);
                            e.ParaShading = 0;
                            e.ParaBackColor = tc.CLR_WHITE;
                        }
                    }
                    // TerOpFlags2 bit 256 is set only for the bullet drawing call and cleared
                    // right after.
                    e.TerOpFlags2 |= 256;
                    if (e.bullet) 
                        DrawBullet(gr, LineIndex, PfmtId, e.NextX - IndentLeft + bullet_left, CurRowY + e.SpaceBef, SpaceSE, true);
                    ResetTerOpFlag2(256);
                    e.NextTab = 0; 
                    e.NextSpace = 0;
                    // Shading is loaded for DisplayText, which draws the text at y CurRowY and
                    // height including ExtraSpace; its flag argument is true only without a break
                    // character and without shading.
                    e.ParaShading = ScrShade; 
                    e.ParaBackColor = ParaColor;
                    if (e.SectLine >= 0)
                        DrawSectLineNbr(gr, LineIndex - e.frame[e.CurFrame].PageFirstLine, left + e.frame[e.CurFrame].SpaceLeft, CurRowY + e.SpaceBef, SpaceSE, true);
                    DisplayText(gr, 0, CurRowY, e.RowHeight[CurRow + line] + ExtraSpace, SpaceSE, linePtr, LineLen, LineIndex, Brk == '\0' && !ParaShaded, 'T');
                    if (True(e.text[LineIndex].flags2 & 192) || IsTrackChangePara(e.text[LineIndex].pfmt))
                        DrawTrackingLine(gr, left + e.frame[e.CurFrame].SpaceLeft, CurRowY + e.SpaceBef, e.RowHeight[CurRow + line]);
                    if (True(e.text[LineIndex].flags2 & 2048))
                        DrawLeftLine(gr, left + e.frame[e.CurFrame].SpaceLeft, CurRowY + e.SpaceBef, e.RowHeight[CurRow + line]);
                    // Partial-line highlights are saved for later drawing; full-cell highlights
                    // are drawn by the cell clears instead.
                    if (HlBeg >= 0 && HlEnd > 0 && !e.FullCellHilight)
                        SaveHlLine(gr, LineIndex, HlBeg, HlEnd, CurRowY, e.RowHeight[CurRow + line] + e.SpaceBef + e.SpaceAft);
                    // The line end is filled to the right edge: shading is extended to BoxRight
                    // plus the box gap (capped at right in page mode), then the rest is cleared in
                    // white.
                    if (e.NextX < right || rtl_ppt)
                    {
                        if (ParaShaded)
                        {
                            int partial_gap = TwipsToScrX(e.ParaBoxSpace);
                            if (e.TerArg.PageMode && e.BoxRight > right)
                                e.BoxRight = right;
                            if (e.NextX < e.BoxRight + partial_gap)
                            {
                                SetColor(gr, 'T', 0);
                                ClearEOL(gr, e.NextX, CurRowY, e.BoxRight + partial_gap, e.RowHeight[CurRow + line] + e.SpaceBef + e.SpaceAft + ExtraSpace, false);
                                e.NextX = e.BoxRight + partial_gap;
                            }
                            e.ParaShading = 0;
                            e.ParaBackColor = tc.CLR_WHITE;
                            SetColor(gr, 'T', 0);
                            ClearEOL(gr, e.NextX, CurRowY, right, e.RowHeight[CurRow + line] + e.SpaceBef + e.SpaceAft, false);
                        }
                        else if (Brk > '\0')
                        {
                            int break_y = CurRowY + (e.RowHeight[CurRow + line] + e.SpaceBef + e.SpaceAft) / 2;
                            ClearEOL(gr, e.NextX, CurRowY, right, e.RowHeight[CurRow + line] + e.SpaceBef + e.SpaceAft + ExtraSpace, false);
                            if (Brk == 20)
                                WriteBreakLine(gr, e.MsgString[146], e.NextX, break_y, e.TerArg.PageMode ? right - e.NextX : e.TerWinWidth - e.NextX, null);
                            e.NextX = right;
                        }
                    }
                    // Section line numbers are drawn on the left before the text and on the right
                    // after it.
                    if (e.SectLine >= 0)
                        DrawSectLineNbr(gr, LineIndex - e.frame[e.CurFrame].PageFirstLine, left + e.frame[e.CurFrame].width, CurRowY + e.SpaceBef, SpaceSE, false);
                    DrawLineSymbols(gr, e.CurFrame, LineIndex, left + e.frame[e.CurFrame].SpaceLeft, CurRowY + e.SpaceBef, SpaceSE);
                }
                // The rotation set before the loop is undone, and the angle cleared, before the
                // borders are drawn.
                if (e.ScrFrameAngle > 0 && tc.OSCanRotate)
                    FrameNoRotateDC(gr);
                e.ScrFrameAngle = 0;
            }
            e.ScrRtl = false;
            // Frame borders are drawn when any of border bits 1-8 are set and frame flag 8 is
            // clear; a linked box frame and column lines follow.
            int TextBorder = e.frame[e.CurFrame].border;
            if (True(TextBorder & 15) && False(e.frame[e.CurFrame].flags & 8))
                DrawAllFrameBorder(gr, e.CurFrame);
            if (e.frame[e.CurFrame].BoxFrame != e.CurFrame && True(e.frame[e.CurFrame].flags & 8388608))
                DrawAllFrameBorder(gr, e.frame[e.CurFrame].BoxFrame);
            if (True(e.frame[e.CurFrame].flags & 4194304))
                DrawLineBetCol(gr, e.CurFrame, 0, 0);
            // Shared drawing state on e is put back to defaults, and the temporary line buffers
            // are released, so later paints start clean.
            e.TextBorder = 0;
            e.ParaBoxColor = tc.CLR_AUTO;
            e.BoxLeft = e.BoxRight = e.FrameCellId = e.FrameRowId = e.FrameHeight = e.FrameShading = 0;
            e.ParaShading = 0;
            e.SpaceBef = e.SpaceAft = e.TsFrameY = e.ScrYOffset = 0;
            e.CharBoxLeft = e.CharBoxRight = e.bullet = e.FullCellHilight = e.EnableTransparent = e.transparent = e.ShadeBegin = e.ShadeEnd = false;
            e.CommentBegin = e.CommentEnd = false;
            // The highlight type zeroed at the top for this paint is restored here.
            e.HilightType = OldType;
            e.CurPfmt = 0; e.TabFlags = 0; 
            e.FrameBkColor = e.ParaBackColor = tc.CLR_WHITE; e.ParaBoxSpace = 20;
            e.ParaBoxSpaceTop = e.ParaBoxSpaceBot = 0;
            e.PaintFrameFlags = 0;
            e.ExpandLineFmt = false;
            e.ScrRtl = false;
            e.pLineCharWidth = null;
            e.pScrSeg = null;
            e.TotalScrSeg = e.CurScrSeg = 0;
            e.LineText = null;
            e.LineCfmt = null;
            e.SectLine = -1;
        }
	}
}

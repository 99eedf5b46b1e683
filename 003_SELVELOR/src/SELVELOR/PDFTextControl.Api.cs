// The control's API for editing, positions, fonts, pictures and
// searching. Positions are line/column pairs; a negative column means the line argument is an
// absolute position (characters from the start of the document).
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    public partial class PDFTextControl
    {
        // TerCommand ids
        public const int TE_UNDO = 1, TE_REDO = 2, TE_CUT = 3, TE_COPY = 4, TE_PASTE = 5, TE_DEL = 6,
            TE_SELECT_ALL = 7, TE_PRINT_PREVIEW = 8, TE_PRINT_OPTIONS = 9, TE_REPAGINATE = 10;

        // TerSearchReplace flags
        public const int SRCH_CASE = 1, SRCH_REPLACE = 2, SRCH_ALL = 4, SRCH_RETURN_TEXT = 8, SRCH_BACKWARD = 16;

        /// <summary>Asked before a change made for the dictation side (type 1 delete, 2 insert); false vetoes it.</summary>
        public event Func<PDFTextControl, int, int, string, bool> DoDNS;
        /// <summary>Raised after the control painted itself.</summary>
        public event Action<PDFTextControl, object> PostPaint;

        [DllImport("user32.dll")] private static extern IntPtr SendMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll")] private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam);

        // the redo steps: the text before each undo, as an undo record of its own
        internal System.Collections.Generic.List<tc.ClsLinePtr[]> RedoText = new System.Collections.Generic.List<tc.ClsLinePtr[]>();

        // the window the control draws into
        internal void TerCreateControl()
        {
            if (!IsHandleCreated) CreateHandle();
            hTerWnd = Handle;
        }

        // the painter draws into the window once there is one (unless the control works without it)
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            hTerWnd = Handle;
            UseWin = UseWindow;
        }

        // WM_PAINT
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Draw.RepaintTer(e);
            base.OnPaint(e);
        }

        public bool DeselectTerText(bool repaint) { return Draw.DeselectTerText(repaint); }

        public bool SelectTerText(int FirstLine, int FirstCol, int LastLine, int LastCol, bool repaint) { return Draw.SelectTerText(FirstLine, FirstCol, LastLine, LastCol, repaint); }

        // sends (post false) or posts a message to the parent window
        internal int SendMessageToParent(object message, int wParam, int lParam, bool post)
        {
            if (Parent == null || !Parent.IsHandleCreated) return 0;
            int msg = COp.ArgInt(message);
            if (post) return PostMessage(Parent.Handle, msg, (IntPtr)wParam, (IntPtr)lParam) ? 1 : 0;
            return (int)SendMessage(Parent.Handle, msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        /// <summary>Moves the caret to line/col (col &lt; 0: line is an absolute position); false for a line that does not exist.</summary>
        public bool SetTerCursorPos(int line, int col, bool repaint)
        {
            if (col < 0) Draw.AbsToRowCol(line, out line, out col);
            if (line < 0 || line >= TotalLines) return false;
            CurLine = line;
            CurCol = Math.Max(0, Math.Min(col, text[line].len - (Draw.LineEndsInBreak(line) ? 1 : 0)));
            if (repaint) Draw.PaintTer();
            return true;
        }

        internal bool FireDoDNS(PDFTextControl ctl, int type, int reserved, string str)
        {
            Func<PDFTextControl, int, int, string, bool> handler = DoDNS;
            return handler == null || handler(ctl, type, reserved, str);
        }

        /// <summary>Types text at the caret: the selection, if any, is replaced.</summary>
        public bool InsertTerText(string str, bool repaint)
        {
            if (TerArg.ReadOnly || str == null) return false;
            int UndoRefNow = UndoRef;
            if (HilightType != 0) DeleteSelection();
            UndoRef = UndoRefNow;
            bool ok = InsertText(str, -1, -1);
            UndoRef++;
            if (repaint) Draw.PaintTer();
            return ok;
        }

        // HTML tables: the cells of a row wider than the text width of its section are narrowed in proportion
        internal void TerAdjustHtmlTable()
        {
            for (int row = 1; row < TotalTableRows; row++)
            {
                if (!TableRow[row].InUse) continue;
                int width = 0, line = -1;
                for (int c = TableRow[row].FirstCell; c > 0; c = cell[c].NextCell) width += cell[c].width;
                for (int i = 0; i < TotalLines && line < 0; i++)
                    if (text[i].cid > 0 && cell[Draw.LevelCell(0, i)].row == row) line = i;
                int sect = line >= 0 ? Draw.GetSection(line) : 0;
                int avail = (int)((TerSect1[sect].PgWidth - TerSect[sect].LeftMargin - TerSect[sect].RightMargin) * 1440) - TableRow[row].indent;
                if (width <= avail || width <= 0 || avail <= 0) continue;
                for (int c = TableRow[row].FirstCell; c > 0; c = cell[c].NextCell)
                    cell[c].width = (int)((long)cell[c].width * avail / width);
            }
            ReformatTable = true;
            Draw.RequestPagination(true);
        }

        /// <summary>Deletes the selected text; false when nothing is selected.</summary>
        public bool TerDeleteBlock(bool repaint)
        {
            if (TerArg.ReadOnly || HilightType == 0) return false;
            DeleteSelection();
            UndoRef++;
            if (repaint) Draw.PaintTer();
            return true;
        }

        private void DeleteSelection()
        {
            int r1 = HilightBegRow, c1 = HilightBegCol, r2 = HilightEndRow, c2 = HilightEndCol;
            if (HilightType == 1) { c1 = 0; c2 = text[Math.Min(r2, TotalLines - 1)].len; }
            int beg = Draw.RowColToAbs(r1, c1), end = Draw.RowColToAbs(r2, c2);
            if (beg > end) { int t = beg; beg = end; end = t; }
            HilightType = 0;
            if (end > beg)
            {
                Draw.AbsToRowCol(beg, out r1, out c1);
                Draw.AbsToRowCol(end - 1, out r2, out c2);
                Draw.SaveUndo(r1, c1, r2, c2, 'D');
                Draw.DeleteTextBlock(beg, end, false);
            }
            Draw.AbsToRowCol(beg, out CurLine, out CurCol);
        }

        // inserts text at the caret and moves the caret after it; font -1 takes the font at the caret
        private bool InsertText(string str, int font, int para)
        {
            if (str.Length == 0) return true;
            int line = CurLine, col = CurCol;
            if (line < 0 || line >= TotalLines) return false;
            col = Math.Max(0, Math.Min(col, text[line].len - (Draw.LineEndsInBreak(line) ? 1 : 0)));
            if (font < 0 || font >= TotalFonts) font = TerGetEffectiveFont();
            int beg = Draw.RowColToAbs(line, col);
            int end = Draw.InsertTextAt(line, col, str, font, para);
            int r1, c1, r2, c2;
            Draw.AbsToRowCol(beg, out r1, out c1);
            Draw.AbsToRowCol(end - 1, out r2, out c2);
            Draw.SaveUndo(r1, c1, r2, c2, 'I');
            Draw.AbsToRowCol(end, out CurLine, out CurCol);
            return true;
        }

        /// <summary>A picture from a picture file, inserted at the caret when insert is set; returns its picture id, 0 when the file is no image.</summary>
        public int TerInsertPictureFile(string PictFile, bool link, int align, bool insert)
        {
            System.Drawing.Image image;
            try
            {
                image = System.Drawing.Image.FromFile(PictFile);
            }
            catch (Exception)
            {
                return 0;
            }
            int pict = Draw.PictFromImage(image, align, !link, PictFile);
            if (link) TerFont[pict].LinkFile = PictFile;
            if (insert) InsertPicture(pict, false);
            return pict;
        }

        private void InsertPicture(int pict, bool repaint)
        {
            InsertText(tc.PICT_CHAR.ToString(), pict, -1);
            UndoRef++;
            if (repaint) Draw.PaintTer();
        }

        // Finds the next (forward) or previous character that has (present) or has not the field
        // FieldId (with the field code FieldCode unless null), from line/col; false when none.
        internal bool TerLocateFieldChar(int FieldId, object FieldCode, bool present, ref int line, ref int col, bool forward)
        {
            string code = FieldCode as string;
            return LocateChar(ref line, ref col, forward, font => (TerFont[font].FieldId == FieldId && (code == null || Draw.IsSameFieldCode(TerFont[font].FieldCode, code))) == present);
        }

        private bool LocateChar(ref int line, ref int col, bool forward, Func<int, bool> match)
        {
            if (line < 0) { line = CurLine; col = CurCol; }
            if (col < 0) Draw.AbsToRowCol(line, out line, out col);
            int pos = Draw.RowColToAbs(line, col), total = Draw.RowColToAbs(TotalLines - 1, text[TotalLines - 1].len);
            for (int p = forward ? pos : pos - 1; p >= 0 && p < total; p += forward ? 1 : -1)
            {
                int l, c;
                Draw.AbsToRowCol(p, out l, out c);
                if (c < text[l].len && match(Draw.GetCurCfmt(l, c)))
                {
                    line = l;
                    col = c;
                    return true;
                }
            }
            return false;
        }

        // sets (set) or gets the alternate text of a picture
        internal void TerPictAltInfo(object PictId, bool set, ref string AltText)
        {
            int pict = COp.ArgInt(PictId);
            if (!IsPicture(pict)) return;
            if (set) TerFont[pict].PictAlt = AltText;
            else AltText = TerFont[pict].PictAlt ?? "";
        }

        private bool IsPicture(int pict) { return pict > 0 && pict < TotalFonts && TerFont[pict].InUse && (TerFont[pict].style & 0x80) != 0; }

        // gets (get) or sets the file a picture is linked to; false when pict is no picture
        internal bool TerPictLinkName(object PictId, bool get, ref string PictFile)
        {
            int pict = COp.ArgInt(PictId);
            if (!IsPicture(pict)) return false;
            if (get) PictFile = TerFont[pict].LinkFile ?? "";
            else TerFont[pict].LinkFile = PictFile;
            return true;
        }

        // The text position at a point (RelativeTo 0: the document, 2: the window, whose scroll
        // origin is added): the first line that reaches down to y and the column whose characters reach x.
        internal void TerPixToTextPos(int RelativeTo, int PixX, int PixY, out int line, ref int col)
        {
            int x = PixX, y = PixY;
            if (RelativeTo != 0) { x += TerWinOrgX; y += TerWinOrgY; }
            for (line = 0; line < TotalLines - 1; line++)
                if (text[line].y + text[line].height > y || text[line].y >= y) break;
            ushort[] widths = Draw.GetLineCharWidth(line);
            int cx = text[line].x;
            for (col = 0; col < text[line].len - 1; col++)
            {
                int w = widths != null && col < widths.Length ? widths[col] : 0;
                if (cx + w / 2 > x) break;
                cx += w;
            }
        }

        // the point of a text position (the inverse of TerPixToTextPos); false for a line that does not exist
        internal bool TerTextPosToPix(int RelativeTo, int line, int col, out int x, out int y)
        {
            x = y = 0;
            if (col < 0) Draw.AbsToRowCol(line, out line, out col);
            if (line < 0 || line >= TotalLines) return false;
            ushort[] widths = Draw.GetLineCharWidth(line);
            x = text[line].x;
            for (int i = 0; i < col && i < text[line].len; i++) x += widths != null && i < widths.Length ? widths[i] : 0;
            y = text[line].y;
            if (RelativeTo != 0) { x -= TerWinOrgX; y -= TerWinOrgY; }
            return true;
        }

        // the window is drawn: no paint message is needed for it
        internal void Validate()
        {
            if (!IsHandleCreated) return;
            COp.RECT rect = new COp.RECT { left = 0, top = 0, right = ClientSize.Width, bottom = ClientSize.Height };
            COp.Win32.ValidateRect(Handle, ref rect);
        }

        internal void FirePostPaint(PDFTextControl ctl, object gr)
        {
            Action<PDFTextControl, object> handler = PostPaint;
            if (handler != null) handler(ctl, gr);
        }

        /// <summary>The document's text, one character per text position, paragraph and cell ends as '\n'.</summary>
        public string GetTerBuffer()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < TotalLines; i++)
                for (int j = 0; j < text[i].len; j++)
                {
                    char c = text[i].txt[j];
                    sb.Append(BreakChars.IndexOf(c) >= 0 ? '\n' : c);
                }
            return sb.ToString();
        }

        internal bool InDesignMode()
        {
            return DesignMode || System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime;
        }

        /// <summary>Inserts RTF text at line/col (line -1: the caret, -2: the end of the text).</summary>
        public bool InsertRtfBuf(string RtfText, int line, int col, bool repaint)
        {
            if (RtfText == null) return false;
            bool ok = Rtfr.InsertRtfBuf(RtfText, RtfText.Length, line, col, repaint);
            UndoRef++;
            return ok;
        }

        // Sets (set) or clears character style bits on the selected text, or on the font the next
        // typed text takes when nothing is selected.
        public void SetTerCharStyle(int style, bool set, bool repaint)
        {
            if (HilightType == 0)
            {
                InputFontId = StyledFont(TerGetEffectiveFont(), style, set);
            }
            else
            {
                int beg = Draw.RowColToAbs(HilightBegRow, HilightType == 1 ? 0 : HilightBegCol);
                int end = Draw.RowColToAbs(HilightEndRow, HilightType == 1 ? text[HilightEndRow].len : HilightEndCol);
                if (beg > end) { int t = beg; beg = end; end = t; }
                int r1, c1, r2, c2;
                Draw.AbsToRowCol(beg, out r1, out c1);
                Draw.AbsToRowCol(Math.Max(beg, end - 1), out r2, out c2);
                Draw.SaveUndo(r1, c1, r2, c2, 'F');
                for (int p = beg; p < end; p++)
                {
                    int l, c;
                    Draw.AbsToRowCol(p, out l, out c);
                    ushort[] fmt = Draw.OpenCfmt(l);
                    if (BreakChars.IndexOf(text[l].txt[c]) < 0 && (TerFont[fmt[c]].style & 0x80) == 0)
                        fmt[c] = (ushort)StyledFont(fmt[c], style, set);
                }
                for (int l = r1; l <= r2; l++) Draw.CompressCfmt(l);
                UndoRef++;
            }
            if (repaint) Draw.PaintTer();
        }

        // a font like font with the style bits set or cleared: an existing one, or a new slot
        private int StyledFont(int font, int style, bool set)
        {
            tc.StrFont f = TerFont[font];
            int NewStyle = set ? (f.style | style) : (f.style & ~style);
            for (int i = 0; i < TotalFonts; i++)
            {
                tc.StrFont o = TerFont[i];
                if (o.InUse && o.style == NewStyle && o.TypeFace == f.TypeFace && o.TwipsSize == f.TwipsSize
                    && o.TextColor == f.TextColor && o.TextBkColor == f.TextBkColor && o.FieldId == f.FieldId
                    && o.CharStyId == f.CharStyId && o.ParaStyId == f.ParaStyId && o.InsRev == f.InsRev && o.DelRev == f.DelRev)
                    return i;
            }
            int slot = Draw.FindOpenSlot();
            TerFont[slot] = f;
            TerFont[slot].CharWidth = null;
            TerFont[slot].hFont = IntPtr.Zero;
            TerFont[slot].font = null;
            TerFont[slot].style = NewStyle;
            return slot;
        }

        // the type face, point size, style bits and colour of the default font (font 0)
        internal void SetTerDefaultFont(object TypeFace, object PointSize, object style, object color, bool repaint)
        {
            string face = TypeFace as string;
            if (!string.IsNullOrEmpty(face)) TerArg.FontTypeFace = TerFont[0].TypeFace = face;
            int size = COp.ArgInt(PointSize);
            if (size > 0) { TerArg.PointSize = size; TerFont[0].TwipsSize = size * 20; }
            TerFont[0].style = COp.ArgInt(style);
            if (color is System.Drawing.Color) TerFont[0].TextColor = (System.Drawing.Color)color;
            StyleId[0].TypeFace = TerFont[0].TypeFace;
            StyleId[0].TwipsSize = TerFont[0].TwipsSize;
            if (repaint) Draw.PaintTer();
        }

        /// <summary>The line and column of an absolute position.</summary>
        public void TerAbsToRowCol(int abs, out int row, out int col) { Draw.AbsToRowCol(abs, out row, out col); }

        /// <summary>Runs an editing command (TE_UNDO, TE_REDO, TE_CUT, TE_COPY, TE_PASTE, TE_DEL, TE_SELECT_ALL ...).</summary>
        public void TerCommand(int CmdId)
        {
            switch (CmdId)
            {
                case TE_UNDO:
                    int count = TotalLines;
                    tc.ClsLinePtr[] before = new tc.ClsLinePtr[count];
                    for (int i = 0; i < count; i++) before[i] = COp.CopyLine(text[i]);
                    if (Draw.UndoLast()) RedoText.Add(before);
                    break;
                case TE_REDO:
                    if (RedoText.Count == 0) break;
                    tc.ClsLinePtr[] lines = RedoText[RedoText.Count - 1];
                    RedoText.RemoveAt(RedoText.Count - 1);
                    Draw.SaveUndo(0, 0, TotalLines - 1, text[TotalLines - 1].len - 1, 'R');
                    Draw.CheckLineLimit(lines.Length);
                    for (int i = 0; i < Math.Max(lines.Length, TotalLines); i++) text[i] = i < lines.Length ? lines[i] : null;
                    TotalLines = lines.Length;
                    Draw.RepairTable(false);
                    SetTerCursorPos(Math.Min(CurLine, TotalLines - 1), CurCol, false);
                    UndoRef++;
                    break;
                case TE_COPY:
                case TE_CUT:
                    if (HilightType == 0) break;
                    System.Windows.Forms.Clipboard.SetText(SelectedText());
                    if (CmdId == TE_CUT) TerDeleteBlock(false);
                    break;
                case TE_PASTE:
                    if (System.Windows.Forms.Clipboard.ContainsText()) InsertTerText(System.Windows.Forms.Clipboard.GetText(), false);
                    break;
                case TE_DEL:
                    if (HilightType != 0) TerDeleteBlock(false);
                    else if (CurCol < text[CurLine].len - 1 || CurLine < TotalLines - 1)
                    {
                        SelectTerText(CurLine, CurCol, CurLine, CurCol + 1, false);
                        if (CurCol + 1 > text[CurLine].len - 1 && Draw.LineEndsInBreak(CurLine)) HilightEndCol = text[CurLine].len;
                        TerDeleteBlock(false);
                    }
                    break;
                case TE_SELECT_ALL:
                    SelectTerText(0, 0, TotalLines - 1, text[TotalLines - 1].len - (Draw.LineEndsInBreak(TotalLines - 1) ? 1 : 0), false);
                    break;
                case TE_PRINT_PREVIEW:
                    InPrintPreview = true;
                    Draw.PaintPrintPreview();
                    break;
                case TE_PRINT_OPTIONS:
                    using (System.Windows.Forms.PageSetupDialog dlg = new System.Windows.Forms.PageSetupDialog())
                    {
                        dlg.PageSettings = new System.Drawing.Printing.PageSettings();
                        dlg.PageSettings.Landscape = !TerSect[0].IsPortrait;
                        if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                        {
                            TerSect[0].IsPortrait = !dlg.PageSettings.Landscape;
                            Draw.SetSectPageSize();
                            Draw.RequestPagination(true);
                        }
                    }
                    break;
                case TE_REPAGINATE:
                    TerRepaginate(false);
                    break;
            }
        }

        private string SelectedText()
        {
            int beg = Draw.RowColToAbs(HilightBegRow, HilightBegCol), end = Draw.RowColToAbs(HilightEndRow, HilightEndCol);
            if (HilightType == 1) { beg = Draw.RowColToAbs(HilightBegRow, 0); end = Draw.RowColToAbs(HilightEndRow, text[HilightEndRow].len); }
            string all = GetTerBuffer();
            if (beg > end) { int t = beg; beg = end; end = t; }
            return all.Substring(beg, Math.Min(end, all.Length) - beg).Replace("\n", "\r\n");
        }

        // Turns change tracking on or off for a reviewer (empty name: the anonymous one), with the
        // style and colour of insertions and deletions; show false hides the tracked changes.
        internal void TerEnableTracking(bool enable, string ReviewerName, bool show, int InsStyle, System.Drawing.Color InsColor, int DelStyle, System.Drawing.Color DelColor)
        {
            TrackChanges = enable;
            HideChanges = !show;
            int rev = 0;
            if (!string.IsNullOrEmpty(ReviewerName))
            {
                for (rev = 1; rev < TotalReviewers; rev++)
                    if (string.Equals(reviewer[rev].name, ReviewerName, StringComparison.OrdinalIgnoreCase)) break;
                if (rev == TotalReviewers)
                {
                    rev = Draw.GetReviewerSlot();
                    reviewer[rev].name = ReviewerName;
                }
            }
            reviewer[rev].InsStyle = InsStyle;
            reviewer[rev].InsColor = InsColor;
            reviewer[rev].DelStyle = DelStyle;
            reviewer[rev].DelColor = DelColor;
            TrackRev = rev;
            TrackTime = new tc.ClsDateTime { dt = DateTime.Now };
        }

        /// <summary>The caret's absolute position.</summary>
        public int TerGetCaretPos() { return Draw.RowColToAbs(CurLine, CurCol); }

        /// <summary>The font id at line/col (line &lt; 0: the caret).</summary>
        public int TerGetCurFont(int line, int col)
        {
            if (line < 0) { line = CurLine; col = CurCol; }
            return Draw.GetCurCfmt(line, col);
        }

        /// <summary>The font typed text takes at the caret: the chosen input font, else the character before the caret.</summary>
        public int TerGetEffectiveFont()
        {
            if (InputFontId > 0 && InputFontId < TotalFonts && TerFont[InputFontId].InUse) return InputFontId;
            int font = Draw.GetCurCfmt(CurLine, CurCol > 0 ? CurCol - 1 : CurCol);
            return (TerFont[font].style & 0x80) != 0 ? 0 : font;
        }

        /// <summary>A value of a line: 1 length, 2 paragraph id, 3 cell id, 4 frame id, 5 page, 6 flags, 7 table level.</summary>
        public int TerGetLineParam(int LineNo, int ParamType)
        {
            if (LineNo < 0 || LineNo >= TotalLines) return -1;
            switch (ParamType)
            {
                case 1: return text[LineNo].len;
                case 2: return text[LineNo].pfmt;
                case 3: return text[LineNo].cid;
                case 4: return text[LineNo].fid;
                case 5: return text[LineNo].page;
                case 6: return text[LineNo].flags;
                case 7: return Draw.TableLevel(LineNo);
                default: return -1;
            }
        }

        /// <summary>A value of the control: 1 lines, 2 caret line, 3 caret column, 4 current page, 5 pages, 6 change count, 7 undo steps, 8 selection type, 60 the default character set.</summary>
        public int TerGetParam(int ParamType)
        {
            switch (ParamType)
            {
                case 1: return TotalLines;
                case 2: return CurLine;
                case 3: return CurCol;
                case 4: return CurPage;
                case 5: return Math.Max(TotalPages, 1);
                case 6: return TerArg.modified;
                case 7: return UndoCount;
                case 8: return HilightType;
                case 60: return RtfDefCharSet;
                default: return -1;
            }
        }

        public bool TerGetReadOnly() { return TerArg.ReadOnly; }

        /// <summary>Inserts text at the caret in font FontId (-1: the font at the caret) with paragraph id ParaId (-1: unchanged).</summary>
        public bool TerInsertText(string str, int FontId, int ParaId, bool repaint)
        {
            if (TerArg.ReadOnly || str == null) return false;
            HilightType = 0;
            bool ok = InsertText(str, FontId, ParaId);
            UndoRef++;
            if (repaint) Draw.PaintTer();
            return ok;
        }

        /// <summary>Finds the next (forward) or previous character that has (present) or has not all the style bits; false when none.</summary>
        public bool TerLocateStyleChar(int style, bool present, ref int line, ref int col, bool forward)
        {
            return LocateChar(ref line, ref col, forward, font => ((TerFont[font].style & style) == style) == present);
        }

        // a picture from an image (picture) or an image file (PictFile); inserted at the caret when insert is not 0
        internal int TerPastePicture(string PictFile, object picture, int align, int insert, bool repaint)
        {
            System.Drawing.Image image = picture as System.Drawing.Image;
            if (image == null && !string.IsNullOrEmpty(PictFile))
            {
                try { image = System.Drawing.Image.FromFile(PictFile); }
                catch (Exception) { return 0; }
            }
            if (image == null) return 0;
            int pict = Draw.PictFromImage((System.Drawing.Image)image.Clone(), align, true, string.IsNullOrEmpty(PictFile) ? null : PictFile);
            if (insert != 0) InsertPicture(pict, repaint);
            return pict;
        }

        public void TerRepaginate(bool repaint)
        {
            Draw.Repaginate(false, false, 0, true);
            if (repaint) Draw.PaintTer();
        }

        public void TerRepaint(bool ClearBackground)
        {
            // a control without a window (UseWindow off, as HtmlPDFMain sets it, or no handle yet)
            // has nothing to paint: its pages are laid out again only
            if (!UseWindow || !IsHandleCreated) { TerRepaginate(false); return; }
            Draw.TerRepaint(ClearBackground);
        }

        /// <summary>The absolute position of line/col.</summary>
        public int TerRowColToAbs(int row, int col) { return Draw.RowColToAbs(row, col); }

        /// <summary>
        /// Searches text from StartPos to EndPos (-1: the end; with SRCH_BACKWARD the search goes
        /// from EndPos back to StartPos). SRCH_REPLACE replaces the match (SRCH_ALL: every match),
        /// otherwise the match is selected. EndPos returns the position after the (last) match;
        /// with SRCH_RETURN_TEXT SearchStr returns the text found and BufLen its length.
        /// </summary>
        public bool TerSearchReplace(ref string SearchStr, string ReplaceStr, int flags, int StartPos, ref int EndPos, out int BufLen)
        {
            BufLen = 0;
            if (string.IsNullOrEmpty(SearchStr)) return false;
            StringComparison cmp = (flags & SRCH_CASE) != 0 ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            bool replace = (flags & SRCH_REPLACE) != 0 && !TerArg.ReadOnly, back = (flags & SRCH_BACKWARD) != 0;
            string search = SearchStr, buf = GetTerBuffer();
            int start = Math.Max(0, StartPos), end = EndPos < 0 || EndPos > buf.Length ? buf.Length : EndPos, after = -1;
            int UndoRefNow = UndoRef;
            while (start <= end)
            {
                int at = back ? (end - start >= search.Length ? buf.LastIndexOf(search, end - 1, end - start, cmp) : -1)
                    : buf.IndexOf(search, start, end - start, cmp);
                if (at < 0) break;
                if ((flags & SRCH_RETURN_TEXT) != 0) { SearchStr = buf.Substring(at, search.Length); BufLen = SearchStr.Length; }
                int r1, c1, r2, c2;
                Draw.AbsToRowCol(at, out r1, out c1);
                Draw.AbsToRowCol(at + search.Length, out r2, out c2);
                SelectTerText(r1, c1, r2, c2, false);
                after = at + search.Length;
                if (!replace) { CurLine = r2; CurCol = c2; break; }
                int font = Draw.GetCurCfmt(r1, c1);
                DeleteSelection();
                UndoRef = UndoRefNow;
                if (!string.IsNullOrEmpty(ReplaceStr)) InsertText(ReplaceStr, font, -1);
                int NewLen = ReplaceStr == null ? 0 : ReplaceStr.Length;
                after = at + NewLen;
                if ((flags & SRCH_ALL) == 0 || back) break;
                buf = GetTerBuffer();
                end += NewLen - search.Length;
                start = after;
            }
            if (after < 0) return false;
            if (replace) UndoRef++;
            EndPos = after;
            return true;
        }

        // the picture drawn behind the text (0: none) and how (flag: 1 tiled, 2 stretched ...)
        internal void TerSetBkPictId(int PictId, int flag, bool repaint)
        {
            BkPictId = IsPicture(PictId) ? PictId : 0;
            BkPictFlag = flag;
            if (repaint) Draw.PaintTer();
        }

        // sets (set) or clears bits of TerFlags
        internal void TerSetFlags(bool set, object flags)
        {
            int bits = COp.ArgInt(flags);
            if (set) TerFlags |= bits;
            else TerFlags &= ~bits;
        }

        // the screen size of a picture in pixels (0 keeps the size), and its size in twips with it
        internal void TerSetPictSize(int pict, object iWidth, object iHeight)
        {
            if (!IsPicture(pict)) return;
            int width = COp.ArgInt(iWidth), height = COp.ArgInt(iHeight);
            if (width > 0) TerFont[pict].PictWidth = Draw.ScrToTwipsX(width);
            if (height > 0) TerFont[pict].PictHeight = Draw.ScrToTwipsY(height);
            Draw.SetPictSize(pict, height, width, true);
        }
    }
}

// The members of the text control that the HTML reader/editor (htmlpdf) and
// HtmlPDFMain call. The document lives in the control's own tables: lines
// (text, with a font id per character, a paragraph id and a cell id), fonts (TerFont; pictures and
// embedded controls are fonts too), paragraph ids (PfmtId), cells (cell) and rows (TableRow), lists
// (list, ListOr) and bullets (TerBlt). Text is appended at the end, the way the HTML reader builds a
// document; a line ends after a paragraph, cell, row, page or line-break character.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;

namespace SELVELOR
{
    public partial class PDFTextControl
    {
        // line-ending characters
        internal const char HTML_PARA_CHAR = (char)21, HTML_CELL_CHAR = (char)19, HTML_ROW_CHAR = (char)18,
            HTML_PAGE_CHAR = (char)12, HTML_LINE_CHAR = (char)15, HTML_PICT_CHAR = (char)24;
        // TerFont.ObjectType of a control's font, as the RTF reader's control objects (\objocx); rules and shapes keep 0
        private const int OBJ_CONTROL = 5;

        private bool HtmlDocReady;
        private readonly Dictionary<int, System.Windows.Forms.Control> HtmlCtl = new Dictionary<int, System.Windows.Forms.Control>();
        private readonly Dictionary<string, int> HtmlImageMap = new Dictionary<string, int>();
        private readonly List<List<string[]>> HtmlImageMapRect = new List<List<string[]>>();
        private object HtnObject;
        private System.Reflection.Assembly HtnAssembly;
        private bool HtmlModified, HtmlPrintPreview, HtmlAutoSpacing;
        private int HtmlOutputFormat;
        private int HtmlNextParaAux1Id, HtmlNextFontAux1Id;
        private readonly List<object[]> HtmlDivs = new List<object[]>();      // div boxes: parent, indents, border, colour, flags
        private int[] HtmlFlags = new int[9];
        // the page set-up of the first section (twips), which the layout reads
        private int HtmlPageW { get { return Draw.InchesToTwips(TerSect1[0].PgWidth); } }
        private int HtmlPageH { get { return Draw.InchesToTwips(TerSect1[0].PgHeight); } }
        private int HtmlMargL { get { return Draw.InchesToTwips(TerSect[0].LeftMargin); } }
        private int HtmlMargR { get { return Draw.InchesToTwips(TerSect[0].RightMargin); } }
        private int HtmlMargT { get { return Draw.InchesToTwips(TerSect[0].TopMargin); } }
        private int HtmlMargB { get { return Draw.InchesToTwips(TerSect[0].BotMargin); } }
        private int HtmlHdrY { get { return Draw.InchesToTwips(TerSect[0].HdrMargin); } }
        private int HtmlFtrY { get { return Draw.InchesToTwips(TerSect[0].FtrMargin); } }
        private readonly Dictionary<int, string> HtmlDocInfo = new Dictionary<int, string>();
        private Color HtmlDefTextColor = Color.Black;

        internal bool UseWindow = true;
        internal bool InServer;
        internal bool FittedView;
        internal bool BorderMargin;
        internal bool ReadOnlyMode;
        internal bool VertScrollBar;

        //================================ document tables ===========================
        /// <summary>The constructor (InitTer) sets the document up; the HTML calls add what they keep beside it.</summary>
        private void HtmlInit()
        {
            if (HtmlDocReady)
                return;
            HtmlDocReady = true;
            if (ListOr == null) { ListOr = new tc.StrListOr[10]; TotalListOr = 1; }
            if (TerBlt == null) { TerBlt = new tc.StrBlt[20]; TotalBlts = 1; }
            PfmtId[0].BkColor = tc.CLR_WHITE;
        }

        private static tc.ClsLinePtr NewHtmlLine(int pfmt, int cid)
        {
            tc.ClsLinePtr ln = new tc.ClsLinePtr();
            ln.txt = new char[0];
            ln.fmt = new ushort[0];
            ln.pfmt = pfmt;
            ln.cid = cid;
            return ln;
        }

        private static bool IsHtmlLineEnd(char ch)
        {
            return ch == HTML_PARA_CHAR || ch == HTML_CELL_CHAR || ch == HTML_ROW_CHAR || ch == HTML_PAGE_CHAR || ch == HTML_LINE_CHAR;
        }

        private bool ValidLine(int line) { HtmlInit(); return line >= 0 && line < TotalLines; }
        private bool ValidFont(int font) { HtmlInit(); return font >= 0 && font < TotalFonts && TerFont[font].InUse; }
        private bool ValidPara(int pfmt) { HtmlInit(); return pfmt >= 0 && pfmt < TotalPfmts; }
        private bool ValidCell(int c) { HtmlInit(); return c > 0 && c < TotalCells && cell[c].InUse; }

        /// <summary>The font f: an equal font in use is shared, else f is added.</summary>
        private int NewFontId(tc.StrFont f)
        {
            f.InUse = true;
            Draw.ExpandFontTable(TotalFonts + 1);
            return Draw.FindOrAdd(ref TerFont, ref TotalFonts, f, 0);
        }

        /// <summary>A font in a slot of its own (an object: a rule, shape or control).</summary>
        private int NewObjectFont(tc.StrFont f)
        {
            int id = Draw.FindOpenSlot();
            TerFont[id] = f;
            TerFont[id].InUse = true;
            return id;
        }

        private void SetModified()
        {
            HtmlModified = true;
        }

        //================================ text ===================================
        /// <summary>
        /// Appends text in font FontId at the end of the document. ParaId -1 keeps the paragraph
        /// of the last line; CellId puts the text in that table cell.
        /// </summary>
        internal void TerAppendTextEx2(string str, int FontId, int ParaId, int CellId, int ParaFID, int InsertBefCell, object InsertBefFrame, bool repaint)
        {
            HtmlInit();
            if (str == null) return;
            if (!ValidFont(FontId)) FontId = 0;
            Draw.ExpandCfmt(TotalLines - 1);
            tc.ClsLinePtr ln = text[TotalLines - 1];
            if (ln.len > 0 && IsHtmlLineEnd(ln.txt[ln.len - 1]))
                ln = StartLine(ln.pfmt, ln.cid);
            if (ParaId >= 0 && ValidPara(ParaId))
                ln.pfmt = ParaId;
            ln.cid = CellId > 0 ? CellId : 0;
            ln.fid = ParaFID;
            foreach (char ch in str)
            {
                if (ln.len > 0 && IsHtmlLineEnd(ln.txt[ln.len - 1]))
                    ln = StartLine(ln.pfmt, ln.cid);
                AppendChar(ln, ch, FontId);
            }
            if (CellId > 0 && ValidCell(CellId))
            {
                if (cell[CellId].LastLine == 0)
                    cell[CellId].FirstLine = FirstLineOfCell(CellId);
                cell[CellId].LastLine = TotalLines - 1;
            }
            SetModified();
        }

        private int FirstLineOfCell(int c)
        {
            for (int i = 0; i < TotalLines; i++)
                if (text[i].cid == c) return i;
            return TotalLines - 1;
        }

        private tc.ClsLinePtr StartLine(int pfmt, int cid)
        {
            if (TotalLines >= text.Length) Array.Resize(ref text, text.Length * 2);
            tc.ClsLinePtr ln = NewHtmlLine(pfmt, cid);
            text[TotalLines++] = ln;
            return ln;
        }

        private static void AppendChar(tc.ClsLinePtr ln, char ch, int font)
        {
            if (ln.len >= ln.txt.Length || ln.len >= ln.fmt.Length)
            {
                Array.Resize(ref ln.txt, Math.Max(16, ln.txt.Length * 2));
                Array.Resize(ref ln.fmt, ln.txt.Length);
            }
            ln.txt[ln.len] = ch;
            ln.fmt[ln.len] = (ushort)font;
            ln.len++;
            // the line-end marks the RTF reader gives, in the flags and, for cell and row ends, in the line's info
            ln.flags |= LineEndFlags(ln);
            if (ch == HTML_CELL_CHAR || ch == HTML_ROW_CHAR)
            {
                if (ln.tabw == null) ln.tabw = new tc.StrTabw();
                ln.tabw.type |= ch == HTML_CELL_CHAR ? COp.TabWidthType.TABW_HARD_EOC : COp.TabWidthType.TABW_HARD_EOP;
            }
        }

        /// <summary>Replaces the text of a line; with no font ids the line keeps its fonts (the last one for new characters).</summary>
        internal void TerSetLine(int line, string str, int[] font)
        {
            if (!ValidLine(line)) return;
            tc.ClsLinePtr ln = text[line];
            str = str ?? "";
            char[] txt = str.ToCharArray();
            ushort[] fmt = new ushort[txt.Length];
            for (int i = 0; i < txt.Length; i++)
                fmt[i] = (ushort)(font != null && i < font.Length ? font[i] : Draw.GetCurCfmt(line, i));
            ln.txt = txt;
            ln.fmt = fmt;
            ln.len = txt.Length;
            SetModified();
        }

        /// <summary>The document as plain text, one line per paragraph, cells separated by tabs.</summary>
        internal string GetHtmlDocText()
        {
            HtmlInit();
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < TotalLines; i++)
            {
                tc.ClsLinePtr ln = text[i];
                for (int j = 0; j < ln.len; j++)
                {
                    char ch = ln.txt[j];
                    if (ch == HTML_PARA_CHAR || ch == HTML_LINE_CHAR || ch == HTML_ROW_CHAR || ch == HTML_PAGE_CHAR) sb.Append("\r\n");
                    else if (ch == HTML_CELL_CHAR) sb.Append('\t');
                    else if (ch == (char)14) sb.Append(' ');
                    else if (ch >= ' ') sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        internal void TerInsertObjectId(int obj, bool repaint)
        {
            if (ValidFont(obj))
                InsertText(new string(HTML_PICT_CHAR, 1), obj, -1);
        }

        internal void TerPageBreak(bool repaint)
        {
            TerAppendTextEx2(new string(HTML_PAGE_CHAR, 1), 0, -1, 0, 0, 0, null, repaint);
        }

        /// <summary>The control's state: counts, the current line and its fonts, the selection, the modified flag.</summary>
        internal bool GetTerFields(out tc.StrTerField f)
        {
            HtmlInit();
            if (CurLine >= TotalLines) CurLine = TotalLines - 1;
            GetTerFieldsAlt(out f, CurLine);
            return true;
        }

        internal void GetTerFieldsAlt(out tc.StrTerField f, int line)
        {
            HtmlInit();
            f = new tc.StrTerField();
            f.TotalLines = TotalLines;
            f.TotalFonts = TotalFonts;
            f.CurLine = line;
            f.CurCol = CurCol;
            f.modified = HtmlModified;
            f.HilightType = HilightType;
            f.HilightBegRow = HilightBegRow;
            f.HilightBegCol = HilightBegCol;
            f.HilightEndRow = HilightEndRow;
            f.HilightEndCol = HilightEndCol;
            f.MouseX = MouseX;
            f.MouseY = MouseY;
            f.ShowParaMark = ShowParaMark;
            f.ShowHiddenText = (TerFlags & 0x10) != 0;
            f.TerWinRect = new Rectangle(0, 0, Width > 0 ? Width : 576, Height > 0 ? Height : 400);
            f.font = new int[1];
            if (ValidLine(line))
            {
                tc.ClsLinePtr ln = text[line];
                f.LineLen = ln.len;
                f.pfmt = ln.pfmt;
                f.ParaCellId = ln.cid;
                f.font = new int[ln.len + 1];
                for (int i = 0; i <= ln.len; i++) f.font[i] = Draw.GetCurCfmt(line, i);
                if (ValidPara(ln.pfmt))
                {
                    f.ParaSpaceBefore = PfmtId[ln.pfmt].SpaceBefore;
                    f.ParaSpaceAfter = PfmtId[ln.pfmt].SpaceAfter;
                    f.ParaSpaceBetween = PfmtId[ln.pfmt].SpaceBetween;
                }
            }
        }

        internal void SetTerFields(tc.StrTerField f)
        {
            HtmlInit();
            if (f.CurLine >= 0 && f.CurLine < TotalLines) CurLine = f.CurLine;
            CurCol = f.CurCol;
            HilightType = f.HilightType;
            HilightBegRow = f.HilightBegRow;
            HilightBegCol = f.HilightBegCol;
            HilightEndRow = f.HilightEndRow;
            HilightEndCol = f.HilightEndCol;
            ShowParaMark = f.ShowParaMark;
            HtmlModified = f.modified;
        }

        /// <summary>Line information: paragraph id, cell id, first font, length, page, column, line flags, row.</summary>
        internal bool TerGetLineInfo(int line, out int pfmt, out int cid, out int font, out int len, out int page, out int col, out int flags, out int row)
        {
            pfmt = cid = font = len = page = col = flags = row = 0;
            if (!ValidLine(line)) return false;
            tc.ClsLinePtr ln = text[line];
            pfmt = ln.pfmt;
            cid = ln.cid;
            font = Draw.GetCurCfmt(line, 0);
            len = ln.len;
            page = PageOfLine(line);
            col = 0;
            row = cid > 0 && ValidCell(cid) ? cell[cid].row : 0;
            flags = LineEndFlags(ln) | (line == 0 || LineEndFlags(text[line - 1]) != 0 ? 4 : 0);   // 4: a paragraph's first line
            return true;
        }

        // the line flags the RTF reader gives a line by the character that ends it: 1 a paragraph
        // or cell end, 2 a row or page end
        private static int LineEndFlags(tc.ClsLinePtr ln)
        {
            char end = ln.len > 0 ? ln.txt[ln.len - 1] : (char)0;
            return end == HTML_PARA_CHAR || end == HTML_CELL_CHAR ? 1 : end == HTML_ROW_CHAR || end == HTML_PAGE_CHAR ? 2 : 0;
        }

        /// <summary>True when the line is in the selection or, with nothing selected, is the caret's line.</summary>
        internal bool TerLineSelected(int line)
        {
            if (!ValidLine(line)) return false;
            if (HilightType == 0) return line == CurLine;
            int b = Math.Min(HilightBegRow, HilightEndRow), e = Math.Max(HilightBegRow, HilightEndRow);
            return line >= b && line <= e;
        }

        internal void TerPosLineAtTop(int line, bool repaint)
        {
            if (ValidLine(line)) BeginLine = CurLine = line;
        }

        /// <summary>Brings a selection within one line to whole lines (the block the commands work on).</summary>
        internal void TerNormalizeBlock()
        {
            if (HilightType == 0) return;
            if (HilightBegRow > HilightEndRow || HilightBegRow == HilightEndRow && HilightBegCol > HilightEndCol)
            {
                int r = HilightBegRow, c = HilightBegCol;
                HilightBegRow = HilightEndRow; HilightBegCol = HilightEndCol;
                HilightEndRow = r; HilightEndCol = c;
            }
        }

        internal bool TerSetModify(bool modified)
        {
            HtmlModified = modified;
            return true;
        }

        internal bool TerSetReadOnly(bool ReadOnly)
        {
            bool old = TerArg.ReadOnly;
            TerArg.ReadOnly = ReadOnly;
            return old;
        }

        //================================ fonts ==================================
        /// <summary>
        /// A font: FontId -1 makes a new one (shared: an equal existing one is reused), otherwise
        /// font FontId is changed. Sizes are in points.
        /// </summary>
        internal int TerCreateFont3(int FontId, bool shared, string typeface, int PointSize, int style, Color TextColor, Color TextBkColor,
            int FieldId, int AuxId, int a9, int offset, int expand, int CharSet)
        {
            HtmlInit();
            tc.StrFont f = new tc.StrFont();
            f.TypeFace = string.IsNullOrEmpty(typeface) ? TerFont[0].TypeFace : typeface;
            f.TwipsSize = (PointSize > 0 ? PointSize : TerFont[0].TwipsSize / 20) * 20;
            f.style = style;
            f.TextColor = TextColor;
            f.TextBkColor = TextBkColor;
            f.FieldId = FieldId;
            f.FieldCode = "";
            f.AuxId = AuxId != 0 ? AuxId : HtmlNextFontAux1Id;
            HtmlNextFontAux1Id = 0;
            f.offset = offset;
            f.expand = expand;
            f.PictType = CharSet;
            if (FontId >= 0)
            {
                Draw.ExpandFontTable(FontId + 1);
                f.InUse = true;
                TerFont[FontId] = f;
                if (FontId >= TotalFonts) TotalFonts = FontId + 1;
                return FontId;
            }
            return shared ? NewFontId(f) : NewObjectFont(f);
        }

        internal bool TerGetTextColor(int font, out Color TextColor, out Color TextBkColor)
        {
            TextColor = Color.Black; TextBkColor = Color.White;
            if (!ValidFont(font)) return false;
            TextColor = FontColor(font);
            TextBkColor = TerFont[font].TextBkColor.IsEmpty ? Color.White : TerFont[font].TextBkColor;
            return true;
        }

        /// <summary>The font like font but carrying a field (14 a hyperlink, 20 a picture link) and its code.</summary>
        internal int TerGetFieldFont(int font, int FieldId, string FieldCode)
        {
            if (!ValidFont(font)) return font;
            tc.StrFont f = TerFont[font];
            f.FieldId = FieldId;
            f.FieldCode = FieldCode ?? "";
            if (f.ObjectType != 0 || IsPicture(font)) { TerFont[font] = f; return font; }
            return NewFontId(f);
        }

        internal int TerGetFlowFont(int font, int flow)
        {
            if (!ValidFont(font)) return font;
            tc.StrFont f = TerFont[font];
            f.rtlch = flow != 0;
            return f.ObjectType != 0 ? font : NewFontId(f);
        }

        internal int TerGetFontFieldId(int font) { return ValidFont(font) ? TerFont[font].FieldId : 0; }

        internal void TerGetFontFieldCode(int font, out string code) { code = ValidFont(font) ? (TerFont[font].FieldCode ?? "") : ""; }

        internal void TerSetFontField(int font, int FieldId, string code)
        {
            if (!ValidFont(font)) return;
            TerFont[font].FieldId = FieldId;
            TerFont[font].FieldCode = code ?? "";
            SetModified();
        }

        internal int TerGetFontAux1Id(int font) { return ValidFont(font) ? TerFont[font].AuxId : 0; }

        internal void TerSetNextFontAux1Id(int id) { HtmlNextFontAux1Id = id; }

        /// <summary>Font parameters: 1 point size, 2 style, 3 field id, 4 picture height (twips), 5 object type.</summary>
        internal int TerGetFontParam(int font, int type)
        {
            if (!ValidFont(font)) return -1;
            switch (type)
            {
                case 1: return TerFont[font].TwipsSize / 20;
                case 2: return TerFont[font].style;
                case 3: return TerFont[font].FieldId;
                case 4: return TerFont[font].PictHeight;
                case 5: return TerFont[font].ObjectType;
                default: return -1;
            }
        }

        internal bool TerIsAvailableFont(string typeface)
        {
            if (string.IsNullOrEmpty(typeface)) return false;
            foreach (FontFamily ff in FontFamily.Families)
                if (string.Compare(ff.Name, typeface, true) == 0) return true;
            return false;
        }

        /// <summary>The colour of text whose font names none (an empty or the auto colour).</summary>
        internal void TerSetDefTextColor(Color color, bool repaint)
        {
            HtmlDefTextColor = color;
        }

        private Color FontColor(int font)
        {
            return TerFont[font].TextColor.A == 0 ? HtmlDefTextColor : TerFont[font].TextColor;
        }

        internal void TerSetEffectiveFont(int font) { TerSetFontId(font); }

        /// <summary>Sets the font of the selected text (or of the current character).</summary>
        internal bool TerSetFontId(int font)
        {
            if (!ValidFont(font)) return false;
            ApplyToSelection(delegate (int old) { return font; });
            return true;
        }

        /// <summary>Sets (on) or clears the style bits of font id font, as 64 keeps a picture together.</summary>
        internal void TerSetFontStyle(int font, int style, bool on)
        {
            if (!ValidFont(font)) return;
            TerFont[font].style = on ? TerFont[font].style | style : TerFont[font].style & ~style;
            SetModified();
        }

        private void ApplyToSelection(Func<int, int> change)
        {
            HtmlInit();
            int br, bc, er, ec;
            if (HilightType != 0)
            {
                br = HilightBegRow; bc = HilightBegCol; er = HilightEndRow; ec = HilightEndCol;
                if (br > er || br == er && bc > ec) { int t = br; br = er; er = t; t = bc; bc = ec; ec = t; }
            }
            else
            {
                br = er = CurLine; bc = CurCol; ec = CurCol + 1;
            }
            for (int l = Math.Max(0, br); l <= er && l < TotalLines; l++)
            {
                tc.ClsLinePtr ln = text[l];
                int from = l == br ? bc : 0, to = l == er ? ec : ln.len;
                Draw.ExpandCfmt(l);
                for (int c = Math.Max(0, from); c < to && c < ln.len; c++)
                    ln.fmt[c] = (ushort)change(ln.fmt[c]);
            }
            SetModified();
        }

        //================================ paragraphs =============================
        internal int TerCreateParaId(int ParaId, bool shared, int LeftIndent, int RightIndent, int FirstIndent, int TabId, int BltId,
            int AuxId, int shading, int pflags, int SpaceBefore, int SpaceAfter, int SpaceBetween, int flags)
        {
            return TerCreateParaIdEx(ParaId, shared, LeftIndent, RightIndent, FirstIndent, TabId, BltId, AuxId, shading, pflags,
                SpaceBefore, SpaceAfter, SpaceBetween, flags, 0, tc.CLR_WHITE);
        }

        /// <summary>
        /// A paragraph id: ParaId -1 gives one (an equal existing one is reused), otherwise ParaId is
        /// changed. Indents and spacing in twips; ListBulletId, when set, is the bullet.
        /// </summary>
        internal int TerCreateParaIdEx(int ParaId, bool shared, int LeftIndent, int RightIndent, int FirstIndent, int TabId, int BltId,
            int AuxId, int shading, int pflags, int SpaceBefore, int SpaceAfter, int SpaceBetween, int flags, int ListBulletId, Color BkColor)
        {
            HtmlInit();
            tc.StrPfmt p = new tc.StrPfmt();
            p.LeftIndent = Draw.TwipsToScrX(p.LeftIndentTwips = LeftIndent);
            p.RightIndent = Draw.TwipsToScrX(p.RightIndentTwips = RightIndent);
            p.FirstIndent = Draw.TwipsToScrX(p.FirstIndentTwips = FirstIndent);
            p.TabId = TabId;
            p.BltId = ListBulletId > 0 ? ListBulletId : BltId;
            p.AuxId = AuxId;
            p.shading = shading;
            p.pflags = pflags;
            p.SpaceBefore = SpaceBefore;
            p.SpaceAfter = SpaceAfter;
            p.SpaceBetween = SpaceBetween;
            p.flags = flags;
            p.BkColor = Draw.IsSameColor(BkColor, tc.CLR_WHITE) ? tc.CLR_WHITE : BkColor;     // the reader's white (Color.White) is the engine's no colour
            p.BorderColor = Color.Black;
            p.Aux1Id = HtmlNextParaAux1Id;
            HtmlNextParaAux1Id = 0;
            if (ParaId >= 0 && ValidPara(ParaId))
            {
                PfmtId[ParaId] = p;
                return ParaId;
            }
            return Draw.NewParaId2(0, p);
        }

        private int ChangePara(int ParaId, Func<tc.StrPfmt, tc.StrPfmt> change)
        {
            if (!ValidPara(ParaId)) return ParaId;
            return Draw.NewParaId2(0, change(PfmtId[ParaId]));
        }

        /// <summary>A paragraph like ParaId with a width and a line height (twips), kept as its least line spacing.</summary>
        internal int TerSetParaIdWidthHeight(int ParaId, int width, int height)
        {
            return ChangePara(ParaId, delegate (tc.StrPfmt p) { p.FmtOrigPara = width; if (height > 0) p.SpaceBetween = height; return p; });
        }

        internal int TerSetParaIdTextFlow(int ParaId, int flow)
        {
            return ChangePara(ParaId, delegate (tc.StrPfmt p) { p.flow = flow; return p; });
        }

        internal int TerSetParaIdBorderColor(int ParaId, Color color, int space)
        {
            return ChangePara(ParaId, delegate (tc.StrPfmt p) { p.BorderColor = color; p.BorderSpace = space; return p; });
        }

        internal int TerSetParaIdDiv(int ParaId, int DivId)
        {
            return ChangePara(ParaId, delegate (tc.StrPfmt p) { p.OutlineLevel = DivId; return p; });
        }

        /// <summary>A new div (block) id; its box (indents, border, colour) is kept on the paragraphs that name it.</summary>
        internal int TerNewDivId2(int ParentDiv, int LeftIndent, int RightIndent, int border, Color BkColor, int flags)
        {
            HtmlDivs.Add(new object[] { ParentDiv, LeftIndent, RightIndent, border, BkColor, flags });
            return HtmlDivs.Count;
        }

        internal void TerSetNextParaAux1Id(int id) { HtmlNextParaAux1Id = id; }

        /// <summary>
        /// Paragraph information of a line: left, right and first indent, tab id, bullet id, aux
        /// id, shading, pflags, space before/after/between, flags.
        /// </summary>
        internal bool TerGetParaInfo(int line, out int LeftIndent, out int RightIndent, out int FirstIndent, out int TabId, out int BltId,
            out int AuxId, out int shading, out int pflags, out int SpaceBefore, out int SpaceAfter, out int SpaceBetween, out int flags)
        {
            LeftIndent = RightIndent = FirstIndent = TabId = BltId = AuxId = shading = pflags = SpaceBefore = SpaceAfter = SpaceBetween = flags = 0;
            if (!ValidLine(line)) return false;
            tc.StrPfmt p = PfmtId[text[line].pfmt];
            LeftIndent = p.LeftIndentTwips; RightIndent = p.RightIndentTwips; FirstIndent = p.FirstIndentTwips;
            TabId = p.TabId; BltId = p.BltId; AuxId = p.AuxId; shading = p.shading; pflags = p.pflags;
            SpaceBefore = p.SpaceBefore; SpaceAfter = p.SpaceAfter; SpaceBetween = p.SpaceBetween; flags = p.flags;
            return true;
        }

        /// <summary>Sets the paragraph id of the lines from FirstLine to LastLine (-1: the current line).</summary>
        internal void TerSetParaId(int FirstLine, int LastLine, int ParaId)
        {
            if (!ValidPara(ParaId)) return;
            if (FirstLine < 0) FirstLine = LastLine = CurLine;
            for (int l = FirstLine; l <= LastLine && l < TotalLines; l++)
                text[l].pfmt = ParaId;
            SetModified();
        }

        internal void TerSetParaAuxId(int FirstLine, int LastLine, int AuxId)
        {
            if (FirstLine < 0) FirstLine = LastLine = CurLine;
            for (int l = FirstLine; l <= LastLine && ValidLine(l); l++)
            {
                int a = AuxId;
                text[l].pfmt = ChangePara(text[l].pfmt, delegate (tc.StrPfmt p) { p.AuxId = a; return p; });
            }
            SetModified();
        }

        internal void TerSetParaSpacing(int SpaceBefore, int SpaceAfter, int SpaceBetween, bool repaint)
        {
            ChangeCurParas(delegate (tc.StrPfmt p) { p.SpaceBefore = SpaceBefore; p.SpaceAfter = SpaceAfter; p.SpaceBetween = SpaceBetween; return p; });
        }

        /// <summary>Sets (or clears) paragraph flag bits (alignment TFPA_*) in the current paragraphs.</summary>
        internal void SetTerParaFmt(int flags, bool set, bool repaint)
        {
            ChangeCurParas(delegate (tc.StrPfmt p)
            {
                int f = p.flags;
                if ((flags & tc.TFPA_ALIGN_MASK) != 0 && set) f &= ~tc.TFPA_ALIGN_MASK;
                p.flags = set ? (f | flags) : (f & ~flags);
                return p;
            });
        }

        private void ChangeCurParas(Func<tc.StrPfmt, tc.StrPfmt> change)
        {
            HtmlInit();
            int b = HilightType != 0 ? Math.Min(HilightBegRow, HilightEndRow) : CurLine;
            int e = HilightType != 0 ? Math.Max(HilightBegRow, HilightEndRow) : CurLine;
            for (int l = Math.Max(0, b); l <= e && l < TotalLines; l++)
                text[l].pfmt = ChangePara(text[l].pfmt, change);
            SetModified();
        }

        internal void TerSetDefTabWidth(int width, bool repaint) { DefTabWidth = width; }

        //================================ lists and bullets ======================
        /// <summary>Creates (or, with create false, changes) a list named name; returns its id.</summary>
        internal int TerEditList(bool create, int ListId, bool del, string name, bool SingleLevel, int flags)
        {
            HtmlInit();
            if (!create)
            {
                if (ListId <= 0 || ListId >= TotalLists) return -1;
                if (del) { list[ListId].InUse = false; return ListId; }
                list[ListId].name = name;
                list[ListId].flags = flags;
                return ListId;
            }
            if (TotalLists >= list.Length) Array.Resize(ref list, list.Length * 2);
            tc.StrList l = new tc.StrList().init();
            l.id = TotalLists;
            l.InUse = true;
            l.name = name ?? "";
            l.flags = flags;
            l.LevelCount = SingleLevel ? 1 : 9;
            for (int i = 0; i < l.level.Length; i++) l.level[i] = new tc.StrListLevel().init();
            list[TotalLists] = l;
            return TotalLists++;
        }

        internal int TerGetListId(string name)
        {
            HtmlInit();
            for (int i = 1; i < TotalLists; i++)
                if (list[i].InUse && string.Compare(list[i].name, name, true) == 0) return i;
            return -1;
        }

        internal void TerGetListInfo(int ListId, out string name, out int flags, out int LevelCount)
        {
            HtmlInit();
            name = ""; flags = LevelCount = 0;
            if (ListId <= 0 || ListId >= TotalLists) return;
            name = list[ListId].name; flags = list[ListId].flags; LevelCount = list[ListId].LevelCount;
        }

        /// <summary>Creates (or changes) a list override of list ListId; returns its id.</summary>
        internal int TerEditListOr(bool create, int ListOrId, bool del, int ListId, bool a4, int LevelCount)
        {
            HtmlInit();
            if (!create)
            {
                if (ListOrId <= 0 || ListOrId >= TotalListOr) return -1;
                if (del) ListOr[ListOrId].InUse = false;
                else ListOr[ListOrId].ListIdx = ListId;
                return ListOrId;
            }
            if (TotalListOr >= ListOr.Length) Array.Resize(ref ListOr, ListOr.Length * 2);
            tc.StrListOr o = new tc.StrListOr().init();
            o.InUse = true;
            o.ListIdx = ListId;
            o.LevelCount = LevelCount;
            ListOr[TotalListOr] = o;
            return TotalListOr++;
        }

        internal void TerGetListOrInfo(int ListOrId, out int ListId, out int LevelCount, out int flags)
        {
            HtmlInit();
            ListId = LevelCount = flags = 0;
            if (ListOrId <= 0 || ListOrId >= TotalListOr) return;
            ListId = ListOr[ListOrId].ListIdx; LevelCount = ListOr[ListOrId].LevelCount;
        }

        /// <summary>Sets a level of a list (IsList) or list override: number type, start, text (~n~ the number), font, flags.</summary>
        internal void TerEditListLevel(bool IsList, int id, int level, int start, int NumType, int CharAft, string LevelText, int font, int flags)
        {
            HtmlInit();
            tc.StrListLevel[] levels = IsList ? (id > 0 && id < TotalLists ? list[id].level : null) : (id > 0 && id < TotalListOr ? ListOr[id].level : null);
            if (levels == null || level < 0 || level >= levels.Length) return;
            levels[level].start = start;
            levels[level].NumType = NumType;
            levels[level].CharAft = CharAft;
            levels[level].text = (LevelText ?? "").ToCharArray();
            levels[level].FontId = font;
            levels[level].flags = flags;
        }

        internal bool TerGetListLevelInfo(bool IsList, int id, int level, out int start, out int NumType, out int CharAft, out string LevelText, out int font, out int flags)
        {
            HtmlInit();
            start = NumType = CharAft = font = flags = 0;
            LevelText = "";
            tc.StrListLevel[] levels = IsList ? (id > 0 && id < TotalLists ? list[id].level : null) : (id > 0 && id < TotalListOr ? ListOr[id].level : null);
            if (levels == null || level < 0 || level >= levels.Length) return false;
            start = levels[level].start; NumType = levels[level].NumType; CharAft = levels[level].CharAft;
            LevelText = levels[level].text == null ? "" : new string(levels[level].text).TrimEnd('\0');
            font = levels[level].FontId; flags = levels[level].flags;
            return true;
        }

        /// <summary>The bullet id of level of list override ListOrId.</summary>
        internal int TerCreateListBulletId(int ListOrId, int level)
        {
            return TerCreateListBulletId2(ListOrId, level, -1);
        }

        /// <summary>
        /// The bullet id of level of list override ListOrId, marked as the RTF reader marks a paragraph's bullet
        /// (its character and font) or number (its type and start); the text alignment, align, is the list level's.
        /// </summary>
        internal int TerCreateListBulletId2(object ListOrId, object level, int align)
        {
            HtmlInit();
            int ls = Convert.ToInt32(ListOrId), lvl = Convert.ToInt32(level);
            tc.StrListLevel lv = ls > 0 && ls < TotalListOr ? list[ListOr[ls].ListIdx].level[lvl] : new tc.StrListLevel();
            char c = lv.text != null && lv.text.Length > 0 ? lv.text[0] : (char)0;
            tc.StrBlt b = new tc.StrBlt().init();
            b.IsBullet = lv.NumType == 23;
            // the reader's disc, circle and square (1, 2, 3) and the editor's characters for them, as Symbol and Wingdings glyphs
            b.BulletChar = c == 1 || c == 0xF0B7 ? (char)0xB7 : c == 2 ? 'o' : c == 3 || c == 0xF0A7 ? (char)0xA7 : c;
            b.font = b.BulletChar == 0xB7 ? 1 : b.BulletChar == 0xA7 ? 2 : 0;
            // the list's number formats (decimal, upper and lower roman, upper and lower letter) as the painter's sequence types
            b.NumberType = lv.NumType > 0 && lv.NumType <= 4 ? new[] { 3, 4, 1, 2 }[lv.NumType - 1] : 0;
            b.start = lv.start;
            b.BefText = "";
            b.level = b.lvl = lvl;
            return Draw.NewBltId(0, b);
        }

        internal void TerGetBulletInfo(int line, int a1, out bool IsBullet, out int level, out int ListLevel, out int ListOrId, out int flags)
        {
            int ListId;
            TerGetBulletInfo2(line, a1, out IsBullet, out level, out ListLevel, out ListId, out ListOrId, out flags);
        }

        /// <summary>The bullet of a paragraph id (line 0) or of a line: bullet or numbered, level, list and override. 0 when it has none.</summary>
        internal int TerGetBulletInfo2(int IsLine, int id, out bool IsBullet, out int level, out int ListLevel, out int ListId, out int ListOrId, out int flags)
        {
            HtmlInit();
            IsBullet = false; level = ListLevel = ListId = ListOrId = flags = 0;
            int pfmt = IsLine != 0 ? (ValidLine(id) ? text[id].pfmt : -1) : id;
            if (!ValidPara(pfmt)) return 0;
            int blt = PfmtId[pfmt].BltId;
            if (blt <= 0 || blt >= TotalBlts) return 0;
            IsBullet = TerBlt[blt].IsBullet;
            level = TerBlt[blt].level;
            ListLevel = TerBlt[blt].lvl;
            ListOrId = TerBlt[blt].ls;
            if (ListOrId > 0 && ListOrId < TotalListOr) ListId = ListOr[ListOrId].ListIdx;
            flags = TerBlt[blt].flags;
            return blt;
        }

        //================================ tables =================================
        /// <summary>
        /// A new cell after PrevCell; NewRow starts a new row (aligned RowAlign, indented RowIndent,
        /// at least RowHeight high). Widths and borders in twips.
        /// </summary>
        internal int TerCreateCellId(bool NewRow, int PrevCell, int RowAlign, object RowIndent, int RowHeight, int width, int a6,
            int LeftBorder, int RightBorder, int TopBorder, int BotBorder, int RowSpan, int ColSpan, int flags)
        {
            HtmlInit();
            int row;
            if (NewRow || !ValidCell(PrevCell))
            {
                row = Draw.GetTableRowSlot();
                tc.StrTableRow r = TableRow[row];
                r.id = row;
                r.flags = RowAlign;
                r.indent = Convert.ToInt32(RowIndent);
                r.MinHeight = RowHeight;
                r.PrevRow = r.NextRow = -1;
                if (ValidCell(PrevCell))
                {
                    r.PrevRow = cell[PrevCell].row;
                    TableRow[r.PrevRow].NextRow = row;
                }
                TableRow[row] = r;
                PrevCell = 0;
            }
            else
                row = cell[PrevCell].row;

            int id = NewCell(row, width, flags);
            // the sides in the order and with the bits the RTF reader gives them: top, bottom, left, right
            cell[id].BorderWidth = new int[] { TopBorder, BotBorder, LeftBorder, RightBorder };
            cell[id].border = (TopBorder > 0 ? 1 : 0) | (BotBorder > 0 ? 2 : 0) | (LeftBorder > 0 ? 4 : 0) | (RightBorder > 0 ? 8 : 0);
            cell[id].RowSpan = RowSpan;
            cell[id].ColSpan = ColSpan;
            cell[id].PrevCell = PrevCell;
            if (PrevCell > 0) cell[PrevCell].NextCell = id;
            else TableRow[row].FirstCell = id;
            TableRow[row].LastCell = id;
            return id;
        }

        /// <summary>A cell record of row (not yet linked to its neighbours).</summary>
        private int NewCell(int row, int width, int flags)
        {
            int id = Draw.GetCellSlot(false);
            tc.StrCell c = cell[id];
            c.row = row;
            c.width = c.FixWidth = width;
            c.BorderWidth = new int[4];
            c.BorderColor = new Color[] { Color.Black, Color.Black, Color.Black, Color.Black };
            c.RowSpan = c.ColSpan = 1;
            c.flags = flags;
            c.BackColor = Color.White;
            cell[id] = c;
            return id;
        }

        private void ChangeCell(int c, Action<int> change)
        {
            if (ValidCell(c)) { change(c); SetModified(); }
        }

        internal void TerSetCellInfo(int c, Color BackColor, int margin) { ChangeCell(c, delegate (int i) { cell[i].BackColor = BackColor; cell[i].margin = margin; }); }

        internal void TerSetCellInfo2(int c, Color BackColor, int margin, int ParentCell)
        {
            ChangeCell(c, delegate (int i)
            {
                cell[i].BackColor = BackColor; cell[i].margin = margin; cell[i].ParentCell = ParentCell;
                cell[i].level = ValidCell(ParentCell) ? cell[ParentCell].level + 1 : 0;
            });
        }

        internal void TerCellColor(int c, Color BackColor, bool repaint) { ChangeCell(c, delegate (int i) { cell[i].BackColor = BackColor; }); }

        internal void TerSetCellBorderColor(int c, Color top, Color bot, Color left, Color right)
        {
            ChangeCell(c, delegate (int i) { cell[i].BorderColor = new Color[] { top, bot, left, right }; });
        }

        /// <summary>Cell parameters: 1 text angle, 2 shading, 3 width, 4 row span, 5 column span, other: flags.</summary>
        internal void TerSetCellParam(int c, int type, int value, bool repaint)
        {
            ChangeCell(c, delegate (int i)
            {
                switch (type)
                {
                    case 1: cell[i].TextAngle = value; break;
                    case 2: cell[i].shading = value; break;
                    case 3: cell[i].width = value; break;
                    case 4: cell[i].RowSpan = value; break;
                    case 5: cell[i].ColSpan = value; break;
                    default: cell[i].flags = (int)cell[i].flags | value; break;
                }
            });
        }

        internal void TerSetHtmlCellPadding(int c, int top, int bot) { ChangeCell(c, delegate (int i) { cell[i].TopPad = top; cell[i].BotPad = bot; }); }

        internal void TerSetHtmlCellPaddingH(int c, int left, int right) { ChangeCell(c, delegate (int i) { cell[i].LeftPad = left; cell[i].RightPad = right; }); }

        internal void TerSetHtmlCellHeight(int c, object height)
        {
            ChangeCell(c, delegate (int i) { int r = cell[i].row; TableRow[r].MinHeight = Math.Max(TableRow[r].MinHeight, Convert.ToInt32(height)); });
        }

        internal void TerSetHtmlTblCellSpacing(int c, int spacing) { ChangeCell(c, delegate (int i) { TableRow[cell[i].row].CellSpacing = spacing; }); }

        internal bool TerSetHtmlTblWidth(int c, int width)
        {
            if (!ValidCell(c)) return false;
            TableRow[cell[c].row].PrefWidth = width;
            return true;
        }

        internal void TerHtmlCellWidthFlag(int c, int flag, bool set)
        {
            ChangeCell(c, delegate (int i) { cell[i].ClPadFlags = set ? (cell[i].ClPadFlags | flag) : (cell[i].ClPadFlags & ~flag); });
        }

        /// <summary>Row flags of the row of cell c (or of the rows of the table when all).</summary>
        internal void TerSetRowFlags(int c, int flags, int a2, bool set)
        {
            ChangeCell(c, delegate (int i) { int r = cell[i].row; TableRow[r].flags = set ? (TableRow[r].flags | flags) : (TableRow[r].flags & ~flags); });
        }

        internal void TerSetRowKeep(int c, bool keep, bool repaint)
        {
            ChangeCell(c, delegate (int i) { int r = cell[i].row; TableRow[r].flow = keep ? 1 : 0; });
        }

        internal void TerSetSpannedCellProp(int c, bool set)
        {
            ChangeCell(c, delegate (int i) { cell[i].ClPadFlags = set ? (cell[i].ClPadFlags | 0x100) : (cell[i].ClPadFlags & ~0x100); });
        }

        internal void TerTableOutlineBorder(int c, int width, Color color, bool repaint)
        {
            TerTableOutlineBorder2(c, width, color, width, color, width, color, width, color, repaint);
        }

        /// <summary>Outline borders of the table of cell c: the outer edges of its rows' first, last, top and bottom cells.</summary>
        internal void TerTableOutlineBorder2(int c, int top, Color TopColor, int bot, Color BotColor, int left, Color LeftColor, int right, Color RightColor, bool repaint)
        {
            if (!ValidCell(c)) return;
            int r = cell[c].row;
            while (TableRow[r].PrevRow > 0) r = TableRow[r].PrevRow;
            int first = r;
            for (; r > 0; r = TableRow[r].NextRow)
            {
                RowBorder(r, 2, tc.RBRDR_LEFT, left, LeftColor);
                RowBorder(r, 3, tc.RBRDR_RIGHT, right, RightColor);
                if (r == first) RowBorder(r, 0, tc.RBRDR_TOP, top, TopColor);
                if (TableRow[r].NextRow <= 0) RowBorder(r, 1, tc.RBRDR_BOTTOM, bot, BotColor);
            }
            SetModified();
        }

        // a side of a row's border, at the index and with the bit the RTF reader gives it; a width below 0 leaves it as it is
        private void RowBorder(int r, int side, int bit, int width, Color color)
        {
            if (width < 0) return;
            TableRow[r].BorderWidth[side] = width;
            TableRow[r].BorderColor[side] = color;
            TableRow[r].border = width > 0 ? TableRow[r].border | bit : TableRow[r].border & ~bit;
        }

        /// <summary>
        /// Gives the cells of the table of cell c their widths in twips: a cell without a width takes its share
        /// of cols columns of the table's width (its own, in twips or percent, else the width it stands in), a
        /// percentage is taken of the table's width.
        /// </summary>
        internal void TerEquateHtmlTable(int c, int cols)
        {
            if (!ValidCell(c)) return;
            int r = cell[c].row, parent = cell[c].ParentCell;
            int room = ValidCell(parent) && cell[parent].width > 0 ? cell[parent].width : HtmlPageW - HtmlMargL - HtmlMargR;
            while (TableRow[r].PrevRow > 0) r = TableRow[r].PrevRow;
            for (; r > 0; r = TableRow[r].NextRow)
            {
                int width = TableRow[r].PrefWidth > 0 ? TableRow[r].PrefWidth : room * (TableRow[r].PrefWidth < 0 ? -TableRow[r].PrefWidth : 100) / 100;
                for (int cc = TableRow[r].FirstCell; cc > 0; cc = cell[cc].NextCell)
                    if (cell[cc].width <= 0)
                        cell[cc].width = cell[cc].width < 0 ? width * -cell[cc].width / 100 : width * Math.Max(1, cell[cc].ColSpan) / Math.Max(1, cols);
            }
        }

        /// <summary>Appends a table of rows x cols empty cells, each row ended by its row-end line, and a paragraph after it.</summary>
        internal void TerCreateTable(int rows, int cols, bool repaint)
        {
            int width = (HtmlPageW - HtmlMargL - HtmlMargR) / Math.Max(1, cols);
            int prev = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    prev = TerCreateCellId(c == 0, prev, 0, 0, 0, width, 0, 0, 0, 0, 0, 1, 1, 0);
                    TerAppendTextEx2(new string(HTML_CELL_CHAR, 1), 0, 0, prev, 0, 0, null, false);
                }
                TerAppendTextEx2(new string(HTML_ROW_CHAR, 1), 0, 0, prev, 0, 0, null, false);
            }
            TerAppendTextEx2(new string(HTML_PARA_CHAR, 1), 0, 0, 0, 0, 0, null, repaint);
        }

        private int CurCellId() { HtmlInit(); return ValidLine(CurLine) ? text[CurLine].cid : 0; }

        /// <summary>Inserts a row after the current one (or before it), with as many cells.</summary>
        internal void TerInsertTableRow(bool after, bool repaint)
        {
            int c = CurCellId();
            if (!ValidCell(c)) return;
            int row = cell[c].row, prev = 0, last = -1;
            List<tc.ClsLinePtr> lines = new List<tc.ClsLinePtr>();
            for (int cc = TableRow[row].FirstCell; cc > 0; cc = cell[cc].NextCell)
            {
                prev = TerCreateCellId(prev == 0, prev, TableRow[row].flags, TableRow[row].indent, 0, cell[cc].width, 0, 0, 0, 0, 0, 1, 1, cell[cc].flags);
                tc.ClsLinePtr ln = NewHtmlLine(0, prev);
                AppendChar(ln, HTML_CELL_CHAR, 0);
                lines.Add(ln);
            }
            tc.ClsLinePtr end = NewHtmlLine(0, prev);
            AppendChar(end, HTML_ROW_CHAR, 0);
            lines.Add(end);
            // the new row goes into the chain of rows after (or before) the current one
            int NewRow = cell[prev].row, PrevRow = after ? row : TableRow[row].PrevRow, NextRow = after ? TableRow[row].NextRow : row;
            TableRow[NewRow].PrevRow = PrevRow;
            TableRow[NewRow].NextRow = NextRow;
            if (PrevRow > 0) TableRow[PrevRow].NextRow = NewRow;
            if (NextRow > 0) TableRow[NextRow].PrevRow = NewRow;
            for (int l = 0; l < TotalLines; l++)
                if (text[l].cid > 0 && ValidCell(text[l].cid) && cell[text[l].cid].row == row) { if (!after && last < 0) { last = l - 1; break; } last = l; }
            Draw.MoveLineArrays(last + 1, lines.Count, 'B');
            lines.CopyTo(text, last + 1);
            SetModified();
        }

        /// <summary>Inserts a column after (or before) the current cell in each row of its table.</summary>
        internal void TerInsertTableCol(bool after, bool AllRows, bool repaint)
        {
            int c = CurCellId();
            if (!ValidCell(c)) return;
            int col = 0;
            for (int cc = TableRow[cell[c].row].FirstCell; cc > 0 && cc != c; cc = cell[cc].NextCell) col++;
            if (after) col++;
            int r = cell[c].row;
            while (TableRow[r].PrevRow > 0) r = TableRow[r].PrevRow;
            for (; r > 0; r = TableRow[r].NextRow)
            {
                int prev = 0, cc = TableRow[r].FirstCell;
                for (int k = 0; k < col && cc > 0; k++) { prev = cc; cc = cell[cc].NextCell; }
                int id = NewCell(r, cell[c].width, 0);
                // link the new cell between prev and cc
                if (prev > 0) cell[prev].NextCell = id; else { cell[id].NextCell = TableRow[r].FirstCell; TableRow[r].FirstCell = id; }
                cell[id].PrevCell = prev;
                cell[id].NextCell = cc;
                cell[id].row = r;
                if (cc > 0) cell[cc].PrevCell = id; else TableRow[r].LastCell = id;
                int at = 0;
                for (int l = 0; l < TotalLines; l++)
                    if (text[l].cid == (prev > 0 ? prev : 0) && prev > 0) at = l + 1;
                    else if (prev == 0 && cc > 0 && text[l].cid == cc) { at = l; break; }
                tc.ClsLinePtr ln = NewHtmlLine(0, id);
                AppendChar(ln, HTML_CELL_CHAR, 0);
                Draw.MoveLineArrays(at, 1, 'B');
                text[at] = ln;
            }
            SetModified();
        }

        /// <summary>Deletes the current row (TCTL_DEL_ROW 1) or column (TCTL_DEL_COL 2) of the table.</summary>
        internal void TerDeleteCells(int what, bool repaint)
        {
            int c = CurCellId();
            if (!ValidCell(c)) return;
            HashSet<int> gone = new HashSet<int>();
            if (what == 1)
                for (int cc = TableRow[cell[c].row].FirstCell; cc > 0; cc = cell[cc].NextCell) gone.Add(cc);
            else
            {
                int col = 0;
                for (int cc = TableRow[cell[c].row].FirstCell; cc > 0 && cc != c; cc = cell[cc].NextCell) col++;
                int r = cell[c].row;
                while (TableRow[r].PrevRow > 0) r = TableRow[r].PrevRow;
                for (; r > 0; r = TableRow[r].NextRow)
                {
                    int cc = TableRow[r].FirstCell;
                    for (int k = 0; k < col && cc > 0; k++) cc = cell[cc].NextCell;
                    if (cc > 0) gone.Add(cc);
                }
            }
            foreach (int g in gone)
            {
                cell[g].InUse = false;
                int p = cell[g].PrevCell, n = cell[g].NextCell, r = cell[g].row;
                if (p > 0) cell[p].NextCell = n; else TableRow[r].FirstCell = n;
                if (n > 0) cell[n].PrevCell = p; else TableRow[r].LastCell = p;
                if (TableRow[r].FirstCell == 0) TableRow[r].InUse = false;
            }
            List<tc.ClsLinePtr> keep = new List<tc.ClsLinePtr>();
            for (int l = 0; l < TotalLines; l++)
                if (!gone.Contains(text[l].cid)) keep.Add(text[l]);
            if (keep.Count == 0) keep.Add(NewHtmlLine(0, 0));
            text = keep.ToArray();
            TotalLines = keep.Count;
            Array.Resize(ref text, Math.Max(TotalLines, 50));
            if (CurLine >= TotalLines) CurLine = TotalLines - 1;
            SetModified();
        }

        //================================ frames, rules, shapes ==================
        /// <summary>A horizontal rule: a line drawing object shown by its picture character, width twips wide (-width:
        /// that percent of the text width) and thickness twips thick, in its colour; flags are its frame's.</summary>
        internal int TerCreateHtmlRule(int unused, int width, int thickness, Color color, int flags)
        {
            int pict = Draw.FindOpenSlot(), fid = Draw.GetParaFrameSlot();
            if (width < 0) width = Draw.MulDiv(Draw.ScrToTwipsX(Draw.PageTextWidth()), -width, 100);
            TerFont[pict].style = 128;
            TerFont[pict].PictType = 11;
            TerFont[pict].PictWidth = width;
            TerFont[pict].PictHeight = Math.Max(thickness, 15);
            TerFont[pict].ParaFID = fid;
            ParaFrame[fid] = new tc.StrParaFrame { InUse = true, pict = pict, width = width, flags = flags | COp.ID_INSERT_CHECKBOX | 256, flags2 = 128, LineWdth = thickness, LineColor = color };
            Draw.SetPictSize(pict, 0, 0, true);
            return pict;
        }

        /// <summary>A drawing shape of a type (202: a text box) at x, y (twips) in a paragraph frame of its own, with its
        /// border's width and colour and the frame's flags; returns its object id, FrameId its frame.</summary>
        internal int TerCreateShape(int type, int x, int y, int width, int height, int OuterFID, int LineWidth, Color LineColor, int flags, int flags2, bool unused, out int FrameId, bool repaint)
        {
            int pict = Draw.FindOpenSlot();
            FrameId = Draw.GetParaFrameSlot();
            TerFont[pict].PictType = 11;
            TerFont[pict].ParaFID = FrameId;
            ParaFrame[FrameId] = new tc.StrParaFrame { InUse = true, pict = pict, ShapeType = type, x = x, ParaY = y, width = width, height = height, MinHeight = height, LineWdth = LineWidth, LineColor = LineColor, BackColor = tc.CLR_WHITE, flags = flags, flags2 = flags2 };
            return pict;
        }

        /// <summary>Parameters of paragraph frame id: 4 fill pattern, 22 side margin, 23 top margin, 24 bottom margin (twips).</summary>
        internal void TerSetFrameParam(int id, int type, int value)
        {
            if (id <= 0 || id >= TotalParaFrames || !ParaFrame[id].InUse) return;
            switch (type)
            {
                case 4: ParaFrame[id].FillPattern = value; break;
                case 22: ParaFrame[id].margin = value; break;
                case 23: ParaFrame[id].TopMarg = value; break;
                case 24: ParaFrame[id].BotMarg = value; break;
            }
        }

        //================================ pictures and controls ==================
        private static byte[] ReadAll(Stream s)
        {
            MemoryStream ms = new MemoryStream();
            s.CopyTo(ms);
            return ms.ToArray();
        }

        internal int TerPictFromImage(Image img, int align, bool insert, object a3)
        {
            HtmlInit();
            if (img == null) return 0;
            return Draw.PictFromImage(img, align, true, null);
        }

        /// <summary>An embedded control (form field) as an object; returns its id.</summary>
        internal int TerInsertControl(System.Windows.Forms.Control ctl, string name, int type, int id, bool insert)
        {
            HtmlInit();
            if (ctl == null) return 0;
            tc.StrFont f = new tc.StrFont();
            f.ObjectType = OBJ_CONTROL;
            f.TypeFace = name ?? "";
            f.FieldCode = "";
            f.FrameType = type;
            f.AuxId = id;
            f.PictWidth = ctl.Width;
            f.PictHeight = ctl.Height;
            f.TextColor = Color.Black;
            f.TextBkColor = Color.White;
            int pict = NewObjectFont(f);
            HtmlCtl[pict] = ctl;
            if (insert) TerInsertObjectId(pict, false);
            return pict;
        }

        internal void TerSetPictPctSize(int pict, int WidthPct, int HeightPct, bool a3, bool repaint)
        {
            if (!ValidFont(pict)) return;
            if (WidthPct > 0) TerFont[pict].ScaleX = WidthPct;
            if (HeightPct > 0) TerFont[pict].PctHeight = HeightPct;
        }

        /// <summary>Picture info: style flags, its rectangle (x, y, width, height), alignment, aux id.</summary>
        internal bool TerGetPictInfo(int pict, out int flags, out Rectangle rect, out int align, out int aux)
        {
            flags = align = aux = 0;
            rect = Rectangle.Empty;
            if (!ValidFont(pict)) return false;
            flags = TerFont[pict].style;
            rect = new Rectangle(TerFont[pict].PictX, TerFont[pict].offset, TerFont[pict].PictWidth, TerFont[pict].PictHeight);
            align = TerFont[pict].PictAlign;
            aux = TerFont[pict].AuxId;
            return true;
        }

        /// <summary>Picture info: style flags, alignment, aux id.</summary>
        internal void TerSetPictInfo(int pict, int flags, int align, int aux)
        {
            if (!ValidFont(pict)) return;
            TerFont[pict].style = flags;
            TerFont[pict].PictAlign = align;
            TerFont[pict].AuxId = aux;
        }

        internal void TerSetPictFrame(int pict, int frame, bool repaint)
        {
            if (ValidFont(pict)) TerFont[pict].FrameType = frame;
        }

        internal void TerSavePict(int pict, string file, ImageFormat format)
        {
            TerSavePict2(pict, file, format, false);
        }

        internal bool TerSavePict2(int pict, string file, ImageFormat format, bool a3)
        {
            if (!IsPicture(pict)) return false;
            try { TerFont[pict].image.Save(file, format); } catch (Exception) { return false; }
            return true;
        }

        internal void TerSetPageBkColor(Color color) { PageBkColor = color; }

        //================================ image maps =============================
        internal int TerCreateImageMap(string name)
        {
            HtmlImageMapRect.Add(new List<string[]>());
            int id = HtmlImageMapRect.Count;
            HtmlImageMap[name ?? ""] = id;
            return id;
        }

        internal int TerImageMapNameToId(string name)
        {
            int id;
            return name != null && HtmlImageMap.TryGetValue(name.TrimStart('#'), out id) ? id : 0;
        }

        internal void TerAddImageMapRect(int map, string shape, string href, string target, int x1, int y1, int x2, int y2)
        {
            if (map <= 0 || map > HtmlImageMapRect.Count) return;
            HtmlImageMapRect[map - 1].Add(new string[] { shape, href, target, x1.ToString(), y1.ToString(), x2.ToString(), y2.ToString() });
        }

        internal void TerGetImageMapRectInfo(int map, int idx, out string shape, out string href, out string target, out int x1, out int y1, out int x2, out int y2)
        {
            shape = href = target = "";
            x1 = y1 = x2 = y2 = 0;
            if (map <= 0 || map > HtmlImageMapRect.Count || idx < 0 || idx >= HtmlImageMapRect[map - 1].Count) return;
            string[] r = HtmlImageMapRect[map - 1][idx];
            shape = r[0]; href = r[1]; target = r[2];
            x1 = int.Parse(r[3]); y1 = int.Parse(r[4]); x2 = int.Parse(r[5]); y2 = int.Parse(r[6]);
        }

        internal void TerSetMapRectInfo(int map, int idx, string shape, string href, string target)
        {
            if (map <= 0 || map > HtmlImageMapRect.Count || idx < 0 || idx >= HtmlImageMapRect[map - 1].Count) return;
            string[] r = HtmlImageMapRect[map - 1][idx];
            r[0] = shape; r[1] = href; r[2] = target;
        }

        internal void TerSetPictMapId(int pict, int map) { if (ValidFont(pict)) TerFont[pict].StoryIds = map.ToString(); }

        internal int TerGetPictMapId(int pict)
        {
            int map;
            return ValidFont(pict) && int.TryParse(TerFont[pict].StoryIds, out map) ? map : 0;
        }

        //================================ hyperlinks =============================
        /// <summary>The text and code of the hyperlink at the current position.</summary>
        internal bool TerGetHypertextEx(out string text1, out string code, bool a2)
        {
            text1 = code = "";
            int font = TerGetEffectiveFont();
            if (!ValidFont(font) || TerFont[font].FieldId != 14 || !ValidLine(CurLine)) return false;
            code = TerFont[font].FieldCode ?? "";
            tc.ClsLinePtr ln = text[CurLine];
            int b = Math.Min(CurCol, Math.Max(0, ln.len - 1)), e = b;
            while (b > 0 && Draw.GetCurCfmt(CurLine, b - 1) == font) b--;
            while (e < ln.len && Draw.GetCurCfmt(CurLine, e) == font) e++;
            text1 = new string(ln.txt, b, e - b);
            return true;
        }

        /// <summary>Inserts hyperlink text (or picture PictNo) with the link code at the caret; the result is its font id, -1 on failure.</summary>
        internal int TerInsertHyperlink(string text1, string code, int PictNo, bool repaint)
        {
            HtmlInit();
            int font = PictNo > 0 && ValidFont(PictNo) ? PictNo : TerGetEffectiveFont();
            tc.StrFont f = TerFont[font];
            if (f.ObjectType == 0) f.style = (int)f.style | 16384;
            int link = TerGetFieldFont(f.ObjectType == 0 ? NewFontId(f) : font, 14, code);
            return InsertText(PictNo > 0 ? new string(HTML_PICT_CHAR, 1) : (text1 ?? ""), link, -1) ? link : -1;
        }

        /// <summary>Finds the hyperlink whose code holds spec, from (row, col) on.</summary>
        internal bool TerFindHlinkField(string spec, string a1, ref int row, ref int col)
        {
            HtmlInit();
            for (int l = Math.Max(0, row); l < TotalLines; l++)
                for (int c = l == row ? Math.Max(0, col) : 0; c < text[l].len; c++)
                {
                    int f = Draw.GetCurCfmt(l, c);
                    if (TerFont[f].FieldId == 14 && (TerFont[f].FieldCode ?? "").IndexOf(spec ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        row = l; col = c;
                        return true;
                    }
                }
            return false;
        }

        internal bool TerUpdateHyperlinkCode(string code)
        {
            int font = TerGetEffectiveFont();
            if (!ValidFont(font) || TerFont[font].FieldId != 14) return false;
            TerFont[font].FieldCode = code;
            SetModified();
            return true;
        }

        //================================ page, sections =========================
        /// <summary>The paper of a section (-1: the caret's): its kind, its portrait width and height in twips (0: the kind's).</summary>
        internal void TerSetSectPageSize(int sect, PaperKind kind, int width, int height, bool repaint)
        {
            // the paper kinds the RTF reader knows by their size
            int k = Array.IndexOf(new[] { PaperKind.Letter, PaperKind.Legal, PaperKind.A4, PaperKind.Tabloid, PaperKind.Number10Envelope }, kind);
            if (width <= 0 && k >= 0) width = new[] { 12240, 12240, 11909, 15840, 5940 }[k];
            if (height <= 0 && k >= 0) height = new[] { 15840, 20160, 16834, 24480, 13680 }[k];
            int s = sect < 0 ? Draw.GetSection(CurLine) : sect;
            TerSect[s].PprKind = kind;
            if (width > 0) TerSect[s].PprWidth = Draw.TwipsToInches(width);
            if (height > 0) TerSect[s].PprHeight = Draw.TwipsToInches(height);
            Draw.SetSectPageSize();
        }

        internal void TerSetSectOrient(bool portrait, bool repaint)
        {
            TerSect[Draw.GetSection(CurLine)].IsPortrait = portrait;
            Draw.SetSectPageSize();
        }

        internal void TerSetMargin(int left, int right, int top, int bottom, bool repaint)
        {
            int s = Draw.GetSection(CurLine);
            TerSetMarginEx(s, left, right, top, bottom, Draw.InchesToTwips(TerSect[s].HdrMargin), Draw.InchesToTwips(TerSect[s].FtrMargin), repaint);
        }

        internal void TerSetMarginEx(int sect, int left, int right, int top, int bottom, int HdrY, int FtrY, bool repaint)
        {
            int s = sect < 0 ? Draw.GetSection(CurLine) : sect;
            TerSect[s].LeftMargin = Draw.TwipsToInches(left); TerSect[s].RightMargin = Draw.TwipsToInches(right);
            TerSect[s].TopMargin = Draw.TwipsToInches(top); TerSect[s].BotMargin = Draw.TwipsToInches(bottom);
            TerSect[s].HdrMargin = Draw.TwipsToInches(HdrY); TerSect[s].FtrMargin = Draw.TwipsToInches(FtrY);
        }

        internal void TerGetMarginEx(int sect, out int left, out int right, out int top, out int bottom, out int HdrY, out int FtrY)
        {
            left = HtmlMargL; right = HtmlMargR; top = HtmlMargT; bottom = HtmlMargB; HdrY = HtmlHdrY; FtrY = HtmlFtrY;
        }

        /// <summary>The page width and height (twips) of page.</summary>
        internal void TerGetPageOrientEx(int page, out int width, out int height)
        {
            width = HtmlPageW;
            height = HtmlPageH;
        }

        /// <summary>Section parameters: 1 page width, 2 page height, 15 left margin, 16 right, 17 top, 18 bottom.</summary>
        internal int TerGetSectParam(int sect, int type)
        {
            switch (type)
            {
                case 1: return HtmlPageW;
                case 2: return HtmlPageH;
                case 15: return HtmlMargL;
                case 16: return HtmlMargR;
                case 17: return HtmlMargT;
                case 18: return HtmlMargB;
                default: return -1;
            }
        }

        /// <summary>Page parameters (after pagination, twips): 1 how far the body lies below the top of the page (the top
        /// margin, or below a header reaching past it), 3 how far it ends above the bottom (the bottom margin, or above a footer).</summary>
        internal int TerGetPageParam(int page, int type)
        {
            if (page < 0 || page >= TotalPages) return -1;
            int sect = PageInfo[page].TopSect;
            if (type == 1) return Draw.InchesToTwips(TerSect[sect].TopMargin) + Draw.ScrToTwipsY(Draw.HdrOverrun(page));
            return type == 3 ? Draw.InchesToTwips(TerSect[sect].BotMargin) + Draw.ScrToTwipsY(Draw.FtrOverrun(page)) : -1;
        }

        // the header and footer characters of HtmlPDFMain (first-page header 0x19 and footer 0x1A,
        // header 0x11, footer 0x10) as the layout engine marks its header and footer lines
        private static char EngineHdrFtrChar(char c)
        {
            switch ((int)c)
            {
                case 0x11: return tc.PHA_HEADER;
                case 0x10: return tc.PHA_FOOTER;
                case 0x19: return tc.PHA_FP_FIRST;
                case 0x1A: return tc.PHA_FP_FDR_FIRST;
                default: return c;
            }
        }

        private bool IsHdrFtrLine(int l)
        {
            return (text[l].flags & COp.LFLAG_HDRS_FTRS) != 0 || (PfmtId[text[l].pfmt].flags & COp.PAGE_HDR_FTR) != 0;
        }

        /// <summary>
        /// Puts the caret in the header or footer that HdrFtrChar names (made, at the start of the
        /// document, when there is none yet), so the text inserted next goes there.
        /// </summary>
        internal void TerPosHdrFtrEx(int sect, char HdrFtrChar, int a2, bool repaint)
        {
            HtmlInit();
            char c = EngineHdrFtrChar(HdrFtrChar);
            int line = -1;
            for (int l = 0; l < TotalLines; l++)
                if (text[l].len > 0 && text[l].txt[text[l].len - 1] == c) line = l;
            if (line < 0)
            {
                // as the RTF reader makes one: a line with the mark alone opens it, another closes it, on a
                // paragraph with the header (4096) or the footer (8192) flag
                tc.StrPfmt p = PfmtId[0];
                p.flags = (int)p.flags | (c == tc.PHA_FOOTER || c == tc.PHA_FP_FDR_FIRST ? tc.RTF_FOOTER : tc.RTF_HEADER);
                int para = Draw.NewParaId2(0, p);
                Draw.MoveLineArrays(0, 2, 'B');
                for (line = 0; line < 2; line++)
                {
                    text[line] = NewHtmlLine(para, 0);
                    AppendChar(text[line], c, 0);
                    Draw.SetHdrFtrLineFlags(line, c);
                }
                SetModified();
                line = 1;
            }
            HilightType = 0;
            CurLine = line;
            CurCol = 0;
        }

        /// <summary>Puts the caret at the start of the body text.</summary>
        internal void TerPosBodyText(int sect, int a1, bool repaint)
        {
            HtmlInit();
            int line = 0;
            while (line < TotalLines - 1 && IsHdrFtrLine(line)) line++;
            HilightType = 0;
            CurLine = line;
            CurCol = 0;
        }

        private int PageOfLine(int line)
        {
            return text[line].page;
        }

        /// <summary>True when the page has no visible text or object.</summary>
        internal bool TerIsBlankPage(int page)
        {
            if (page < 0 || page >= TotalPages) return true;
            for (int l = PageInfo[page].FirstLine; l <= PageInfo[page].LastLine; l++)
                for (int i = 0; i < text[l].len && !IsHdrFtrLine(l); i++)
                    if (text[l].txt[i] > ' ' || TerFont[Draw.GetCurCfmt(l, i)].ObjectType != 0 || IsPicture(Draw.GetCurCfmt(l, i)))
                        return false;
            return true;
        }

        internal void TerSetPrintPreview(bool on)
        {
            HtmlPrintPreview = on;
            if (on) TerRepaginate(false);
        }

        /// <summary>
        /// Draws page k into a metafile of plain EMF records, the way the page is printed. The
        /// metafile's unit is the screen pixel.
        /// </summary>
        internal Metafile TerPageMetafilePdf(int k)
        {
            HtmlInit();
            if (k >= TotalPages) TerRepaginate(false);
            Metafile mf;
            using (Bitmap bm = new Bitmap(1, 1))
            using (Graphics rg = Graphics.FromImage(bm))
            {
                IntPtr hdc = rg.GetHdc();
                mf = new Metafile(hdc, new Rectangle(0, 0, Draw.GetScrPageWd(k), Draw.GetScrPageHt(k)), MetafileFrameUnit.Pixel, EmfType.EmfOnly);
                rg.ReleaseHdc(hdc);
            }
            using (Graphics g = Graphics.FromImage(mf))
                Draw.PaintPage(g, k);
            return mf;
        }

        /// <summary>Prints the document (each page's metafile) on the default printer.</summary>
        internal void TerPrint(bool dialog)
        {
            TerRepaginate(false);
            using (System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument())
            {
                int page = 0;
                doc.PrintPage += delegate (object s, System.Drawing.Printing.PrintPageEventArgs ev)
                {
                    using (Metafile mf = TerPageMetafilePdf(page))
                        ev.Graphics.DrawImage(mf, 0, 0);
                    ev.HasMorePages = ++page < TotalPages;
                };
                doc.Print();
            }
        }

        //================================ commands, flags, misc ==================
        /// <summary>Menu command ids of the Command property: 625 selects all, 606 deletes the selection; others are TerCommand ids.</summary>
        internal int Command
        {
            get { return CommandId; }
            set
            {
                CommandId = value;
                TerCommand(value == 625 ? TE_SELECT_ALL : value == 606 ? TE_DEL : value);
            }
        }

        /// <summary>Menu state of a command: 1 available, 0 not.</summary>
        internal int TerMenuEnable(int cmd)
        {
            switch (cmd)
            {
                case TE_CUT: case TE_COPY: return HilightType != 0 ? 1 : 0;
                case TE_PASTE: try { return System.Windows.Forms.Clipboard.ContainsText() ? 1 : 0; } catch (Exception) { return 0; }
                default: return 1;
            }
        }

        /// <summary>Checked state of a menu command: 1 when print preview is on for TE_PRINT_PREVIEW.</summary>
        internal int TerMenuSelect(int cmd)
        {
            return cmd == TE_PRINT_PREVIEW && HtmlPrintPreview ? 1 : 0;
        }

        private int SetFlagWord(int idx, bool set, int flags)
        {
            HtmlFlags[idx] = set ? (HtmlFlags[idx] | flags) : (HtmlFlags[idx] & ~flags);
            return HtmlFlags[idx];
        }
        internal int TerSetFlags2(bool set, int flags) { TerFlags2 = SetFlagWord(2, set, flags); return TerFlags2; }
        internal int TerSetFlags3(bool set, int flags) { TerFlags3 = SetFlagWord(3, set, flags); return TerFlags3; }
        internal int TerSetFlags5(bool set, int flags) { TerFlags5 = SetFlagWord(5, set, flags); return TerFlags5; }
        internal int TerSetFlags6(bool set, int flags) { TerFlags6 = SetFlagWord(6, set, flags); return TerFlags6; }
        internal int TerSetFlags7(bool set, int flags) { TerFlags7 = SetFlagWord(7, set, flags); return TerFlags7; }
        internal int TerSetFlags8(bool set, int flags) { TerFlags8 = SetFlagWord(8, set, flags); return TerFlags8; }

        internal void TerSetHtmlAutoSpacing(bool on) { UseHtmlAutoSpacing = HtmlAutoSpacing = on; }

        internal void TerSetHtnAssembly(System.Reflection.Assembly assembly) { HtnAssembly = assembly; }

        internal void TerSetHtnObject(object htn) { HtnObject = htn; }

        /// <summary>Document information (1 title, 2 subject, 3 author, 4 keywords, ...).</summary>
        internal void TerSetRtfDocInfo(int type, string value) { HtmlDocInfo[type] = value; }

        /// <summary>
        /// The document's name: with get it is handed back; otherwise name (a local path made
        /// absolute from the current folder) becomes the document's name.
        /// </summary>
        internal void TerDocName(bool get, ref string name)
        {
            if (get)
            {
                name = DocName ?? "";
                return;
            }
            if (!string.IsNullOrEmpty(name) && name.IndexOf("://") < 0)
            {
                try { name = Path.GetFullPath(name); } catch (Exception) { }
            }
            DocName = name;
        }

        /// <summary>The folder part of a path.</summary>
        internal void TerGetDir(string path, out string dir)
        {
            dir = "";
            if (string.IsNullOrEmpty(path)) return;
            int i = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            if (i >= 0) dir = path.Substring(0, i + 1);
        }

        /// <summary>Downloads url to the file local.</summary>
        internal bool TerInternetGet(string url, string local)
        {
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                    wc.DownloadFile(url, local);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The format the Data property gives: 0 text, 2 RTF.</summary>
        internal void TerSetOutputFormat(int format) { HtmlOutputFormat = format; }

        /// <summary>The document as text or (output format 2) as RTF.</summary>
        internal string Data
        {
            get { return HtmlOutputFormat == 2 ? HtmlToRtf() : GetHtmlDocText(); }
        }

        private string HtmlToRtf()
        {
            HtmlInit();
            StringBuilder sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl");
            List<string> faces = new List<string>();
            List<int> colors = new List<int>();
            for (int i = 0; i < TotalFonts; i++)
            {
                if (!TerFont[i].InUse || TerFont[i].ObjectType != 0) continue;
                if (!faces.Contains(TerFont[i].TypeFace ?? "")) faces.Add(TerFont[i].TypeFace ?? "");
                if (!colors.Contains(TerFont[i].TextColor.ToArgb())) colors.Add(TerFont[i].TextColor.ToArgb());
            }
            for (int i = 0; i < faces.Count; i++) sb.Append("{\\f" + i + " " + faces[i] + ";}");
            sb.Append("}{\\colortbl;");
            foreach (int c in colors)
            {
                Color cl = Color.FromArgb(c);
                sb.Append("\\red" + cl.R + "\\green" + cl.G + "\\blue" + cl.B + ";");
            }
            sb.Append("}\n");
            int row = 0;
            for (int l = 0; l < TotalLines; l++)
            {
                tc.ClsLinePtr ln = text[l];
                string chars;
                int[] fonts;
                TerGetLine(l, out chars, out fonts);
                tc.StrPfmt p = PfmtId[ln.pfmt];
                int align = p.flags & tc.TFPA_ALIGN_MASK;
                int c = ValidCell(ln.cid) ? ln.cid : 0;
                if (c > 0 && cell[c].row != row)
                {
                    // a new row: its definition, each cell's borders (top, bottom, left, right) and right edge
                    sb.Append("\\trowd");
                    int x = 0;
                    for (int cc = TableRow[cell[c].row].FirstCell; cc > 0; cc = cell[cc].NextCell)
                    {
                        for (int side = 0; side < 4; side++)
                            if (cell[cc].BorderWidth[side] > 0) sb.Append("\\clbrdr" + "tblr"[side] + "\\brdrs\\brdrw" + cell[cc].BorderWidth[side]);
                        sb.Append("\\cellx" + (x += cell[cc].width));
                    }
                }
                row = c > 0 ? cell[c].row : 0;
                sb.Append("\\pard" + (c > 0 ? "\\intbl" : "") + ((align & tc.TFPA_ALIGNCENTER) != 0 ? "\\qc" : (align & tc.TFPA_ALIGNRIGHT) != 0 ? "\\qr" : (align & tc.TFPA_ALIGNJUSTIFY) != 0 ? "\\qj" : "")
                    + (p.LeftIndentTwips != 0 ? "\\li" + p.LeftIndentTwips : "") + (p.SpaceBefore > 0 ? "\\sb" + p.SpaceBefore : "") + (p.SpaceAfter > 0 ? "\\sa" + p.SpaceAfter : "") + " ");
                for (int i = 0; i < ln.len; i++)
                {
                    tc.StrFont f = TerFont[fonts[i]];
                    char ch = ln.txt[i];
                    if (ch == HTML_PICT_CHAR && f.image != null)
                    {
                        sb.Append(RtfPicture(f));
                        continue;
                    }
                    if (i == 0 || fonts[i] != fonts[i - 1])
                    {
                        int st = f.style;
                        sb.Append("{\\plain\\f" + Math.Max(0, faces.IndexOf(f.TypeFace ?? "")) + "\\fs" + (f.TwipsSize / 10) + "\\cf" + (colors.IndexOf(f.TextColor.ToArgb()) + 1)
                            + ((st & tc.TFCH_BOLD) != 0 ? "\\b" : "") + ((st & tc.TFCH_ITALIC) != 0 ? "\\i" : "") + ((st & tc.TFCH_ULINE) != 0 ? "\\ul" : "") + " ");
                    }
                    if (ch == HTML_PARA_CHAR || ch == HTML_LINE_CHAR) sb.Append(ch == HTML_PARA_CHAR ? "\\par " : "\\line ");
                    else if (ch == HTML_CELL_CHAR) sb.Append("\\cell ");
                    else if (ch == HTML_ROW_CHAR) sb.Append("\\row ");
                    else if (ch == HTML_PAGE_CHAR) sb.Append("\\page ");
                    else if (ch == '\\' || ch == '{' || ch == '}') sb.Append("\\" + ch);
                    else if (ch > 127) sb.Append("\\u" + (short)ch + "?");
                    else if (ch >= ' ') sb.Append(ch);
                    if (i == ln.len - 1 || fonts[i + 1] != fonts[i]) sb.Append('}');
                }
                sb.Append('\n');
            }
            sb.Append('}');
            return sb.ToString();
        }

        /// <summary>A picture as the RTF reader takes it: a device independent bitmap (the bitmap file less its 14-byte
        /// file header), its size in pixels and on the page (twips).</summary>
        private static string RtfPicture(tc.StrFont f)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                f.image.Save(ms, ImageFormat.Bmp);
                return "{\\pict\\dibitmap0\\picw" + f.image.Width + "\\pich" + f.image.Height + "\\picwgoal" + f.PictWidth + "\\pichgoal" + f.PictHeight
                    + " " + BitConverter.ToString(ms.ToArray(), 14).Replace("-", "") + "}";
            }
        }
    }
}

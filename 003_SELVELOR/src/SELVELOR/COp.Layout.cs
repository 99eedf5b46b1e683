// Layout. Fonts are measured through System.Drawing, lines are wrapped at the
// width of their page text area (or their cell) and put on pages of the section's text height.
// Screen units are pixels at ScrResX/ScrResY; "units" are the device units of the current output
// (UnitResX/UnitResY while printing, the screen otherwise).
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    public partial class PDFTextControl
    {
        // whether the vertical scroll bar takes part in scrolling (EnableVScrollBar)
        internal bool VScrollEnabled;
    }

    internal partial class COp
    {
        // bit of ParaFrame.flags2: a line object runs from bottom-left to top-right
        internal const int PARA_FRAME_LINE_RISING = 0x40000000;

        // ---- fonts

        // a Graphics to measure with when the control has none of its own; one per thread, as a
        // Graphics may not be used by two threads at once
        [ThreadStatic] private static Graphics MeasureGr;

        private Graphics MeasureGraphics()
        {
            if (e.TerGr != null) return e.TerGr;
            if (MeasureGr == null) MeasureGr = Graphics.FromImage(new Bitmap(1, 1));
            return MeasureGr;
        }

        private static FontStyle DrawingStyle(int style)
        {
            FontStyle fs = FontStyle.Regular;
            if ((style & 2) != 0) fs |= FontStyle.Bold;
            if ((style & 4) != 0) fs |= FontStyle.Italic;
            if ((style & 1) != 0) fs |= FontStyle.Underline;
            if ((style & 8) != 0) fs |= FontStyle.Strikeout;
            return fs;
        }

        private bool IsPictFont(int f) { return True(e.TerFont[f].style & 0x80); }

        // makes the System.Drawing font of a font id with its height and the widths of the first
        // 256 characters in screen pixels
        private void MakeScrFont(int f)
        {
            if (IsPictFont(f))
            {
                if (e.TerFont[f].height == 0) e.TerFont[f].height = e.TerFont[f].BaseHeight = TwipsToScrY(e.TerFont[f].PictHeight);
                return;
            }
            if (e.TerFont[f].font != null && e.TerFont[f].CharWidth != null && e.TerFont[f].CharWidth.Length >= 256) return;
            float pt = (e.TerFont[f].TwipsSize > 0 ? e.TerFont[f].TwipsSize : e.TerArg.PointSize * 20) / 20f;
            Font font;
            try { font = new Font(string.IsNullOrEmpty(e.TerFont[f].TypeFace) ? e.TerArg.FontTypeFace : e.TerFont[f].TypeFace, pt, DrawingStyle((int)(uint)e.TerFont[f].style), GraphicsUnit.Point); }
            catch (ArgumentException) { font = new Font(FontFamily.GenericSansSerif, pt, GraphicsUnit.Point); }
            e.TerFont[f].font = font;
            Graphics gr = MeasureGraphics();
            int[] width = new int[256];
            for (int c = 0; c < 256; c++) width[c] = MeasureChar(gr, font, (char)c);
            e.TerFont[f].CharWidth = width;
            e.TerFont[f].height = (int)Math.Ceiling(font.GetHeight(e.ScrResY));
            // the base height: how far below its top the text is drawn on its baseline (the foot of an H)
            using (System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath())
            {
                path.AddString("H", font.FontFamily, (int)font.Style, font.SizeInPoints * e.ScrResY / 72, PointF.Empty, MeasureFormat);
                e.TerFont[f].BaseHeight = (int)Math.Round(path.GetBounds().Bottom);
            }
            try { e.TerFont[f].hFont = font.ToHfont(); } catch (Exception) { e.TerFont[f].hFont = IntPtr.Zero; }
        }

        [ThreadStatic] private static StringFormat MeasureFormatOfThread;
        private static StringFormat MeasureFormat
        {
            get
            {
                if (MeasureFormatOfThread == null)
                {
                    MeasureFormatOfThread = (StringFormat)StringFormat.GenericTypographic.Clone();
                    MeasureFormatOfThread.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                }
                return MeasureFormatOfThread;
            }
        }

        // the width of one character in screen pixels; control characters take none
        private int MeasureChar(Graphics gr, Font font, char c)
        {
            if (c < 32) return 0;
            float w = gr.MeasureString(c.ToString(), font, PointF.Empty, MeasureFormat).Width;
            return (int)Math.Round(w * e.ScrResX / gr.DpiX);
        }

        // the screen width of a character in a font
        private int ScrCharWidth(int f, char c)
        {
            if (f < 0 || f >= e.TotalFonts) f = 0;
            if (IsPictFont(f)) return TwipsToScrX(e.TerFont[f].PictWidth);
            MakeScrFont(f);
            if (c == '\t') return e.TerFont[f].CharWidth[' '];
            if (c < 256) return e.TerFont[f].CharWidth[c];
            return MeasureChar(MeasureGraphics(), e.TerFont[f].font, c);
        }

        // remakes the screen fonts of all font ids in use
        internal void RecreateFonts(object gr)
        {
            for (int i = 0; i < e.TotalFonts; i++)
            {
                if (!e.TerFont[i].InUse) continue;
                e.TerFont[i].font = null;
                e.TerFont[i].CharWidth = IsPictFont(i) ? e.TerFont[i].CharWidth : null;
                MakeScrFont(i);
            }
            e.FontsReleased = false;
        }

        // selects a font into the output: the text that follows is drawn with it; returns the font
        // selected before
        internal IntPtr OurSetFont(System.Drawing.Graphics gr, System.IntPtr hFont)
        {
            IntPtr old = e.hTerCurFont;
            for (int i = 0; i < e.TotalFonts; i++)
                if (e.TerFont[i].InUse && e.TerFont[i].hFont == hFont) { e.TerCurFont = e.TerFont[i].font; break; }
            if (hFont == e.hRulerFont && e.RulerFont != null) e.TerCurFont = e.RulerFont;
            e.hTerCurFont = hFont;
            return old;
        }

        // a font id with the given properties: an equal font in use is shared, else a new one is made
        internal int GetNewFont(System.Drawing.Graphics gr, int cfmt, string TypeFace, int TwipsSize, int style, object TextColor, object TextBkColor, object UlineColor, int offset, int unused1, int expand, int CharStyId, int ParaStyId, int unused2, int FieldId, int unused3, object FieldCode, int unused4, int unused5, int unused6, object TextAngle)
        {
            tc.StrFont nf = e.TerFont[cfmt];
            nf.TypeFace = TypeFace;
            nf.TwipsSize = TwipsSize;
            nf.style = (uint)style;
            if (TextColor is Color) nf.TextColor = (Color)TextColor;
            if (TextBkColor is Color) nf.TextBkColor = (Color)TextBkColor;
            if (UlineColor is Color) nf.UlineColor = (Color)UlineColor;
            nf.offset = offset;
            nf.expand = expand;
            nf.CharStyId = CharStyId;
            nf.ParaStyId = ParaStyId;
            nf.FieldId = FieldId;
            nf.FieldCode = FieldCode as string;
            nf.TextAngle = Convert.ToInt32(TextAngle);
            for (int i = 0; i < e.TotalFonts; i++)
            {
                tc.StrFont f = e.TerFont[i];
                if (f.InUse && !IsPictFont(i) && strcmpi(f.TypeFace, nf.TypeFace) == 0 && f.TwipsSize == nf.TwipsSize && f.style == nf.style
                    && IsSameColor(f.TextColor, nf.TextColor) && IsSameColor(f.TextBkColor, nf.TextBkColor) && IsSameColor(f.UlineColor, nf.UlineColor)
                    && f.offset == nf.offset && f.expand == nf.expand && f.CharStyId == nf.CharStyId && f.ParaStyId == nf.ParaStyId
                    && f.FieldId == nf.FieldId && IsSameFieldCode(f.FieldCode, nf.FieldCode) && f.TextAngle == nf.TextAngle && f.StoryIds == nf.StoryIds)
                    return i;
            }
            int id = NewFontSlot();
            nf.font = null;
            nf.CharWidth = null;
            nf.hFont = IntPtr.Zero;
            nf.InUse = true;
            e.TerFont[id] = nf;
            CreateOneFont(e.TerGr, id, true);       // while printing, its printing font too
            return id;
        }

        private int NewFontSlot()
        {
            if (e.TotalFonts >= e.MaxFonts) ExpandFontTable(e.MaxFonts + e.MaxFonts / 3 + 1);
            return e.TotalFonts++;
        }

        // a copy of a font with other field id and field code
        internal int SetFontFieldId(int FontId, object FieldId, object FieldCode)
        {
            tc.StrFont f = e.TerFont[FontId];
            return GetNewFont(e.TerGr, FontId, f.TypeFace, f.TwipsSize, (int)(uint)f.style, f.TextColor, f.TextBkColor, f.UlineColor, f.offset, 0, f.expand,
                f.CharStyId, f.ParaStyId, 0, Convert.ToInt32(FieldId), 0, FieldCode, 0, 0, 0, f.TextAngle);
        }

        // a copy of a font that belongs to the given comment stories
        internal int GetStoryFont(int FontId, object StoryIds)
        {
            string ids = StoryIds as string ?? "";
            for (int i = 0; i < e.TotalFonts; i++)
                if (e.TerFont[i].InUse && IsSameStoryIds(e.TerFont[i].StoryIds, ids) && SameFontBut(i, FontId)) return i;
            int id = NewFontSlot();
            e.TerFont[id] = e.TerFont[FontId];
            e.TerFont[id].StoryIds = ids;
            e.TerFont[id].InUse = true;
            return id;
        }

        private bool SameFontBut(int a, int b)
        {
            tc.StrFont x = e.TerFont[a], y = e.TerFont[b];
            return strcmpi(x.TypeFace, y.TypeFace) == 0 && x.TwipsSize == y.TwipsSize && x.style == y.style && IsSameColor(x.TextColor, y.TextColor)
                && IsSameColor(x.TextBkColor, y.TextBkColor) && x.FieldId == y.FieldId && IsSameFieldCode(x.FieldCode, y.FieldCode)
                && x.CharStyId == y.CharStyId && x.ParaStyId == y.ParaStyId && x.offset == y.offset;
        }

        // a font whose story ids get one more story added
        internal int GetNewStoryFont(ushort FontId, object StoryId, int unused1, object unused2, int unused3, int unused4)
        {
            string ids = e.TerFont[FontId].StoryIds ?? "";
            string add = Convert.ToString(StoryId);
            if (!string.IsNullOrEmpty(add) && ("," + ids + ",").IndexOf("," + add + ",") < 0)
                ids = ids.Length > 0 ? ids + "," + add : add;
            return GetStoryFont(FontId, ids);
        }

        // the font of a comment: the default face at 8 points, bold for the author line
        internal int CreateCommentFont(System.Drawing.Graphics gr, int StoryId, bool bold)
        {
            tc.StrFont f = e.TerFont[0];
            int id = GetNewFont(gr, 0, f.TypeFace, 160, bold ? 2 : 0, Color.Black, e.CommentBkColor, tc.CLR_AUTO, 0, 0, 0, 1, 0, 0, 0, 0, null, 0, 0, 0, 0);
            if (e.PrtFont != null && id < e.PrtFont.Length)
            {
                e.PrtFont[id].font = e.TerFont[id].font;
                e.PrtFont[id].hFont = e.TerFont[id].hFont;
                e.PrtFont[id].height = TwipsToUnitY(160);
            }
            return id;
        }

        // the font for text typed in another input language: the current font with that language
        internal int SetCurLangFont2(int FontId, object InpLang)
        {
            int lang = Convert.ToInt32(InpLang);
            if (e.TerFont[FontId].lang == lang || lang == 0) return FontId;
            for (int i = 0; i < e.TotalFonts; i++)
                if (e.TerFont[i].InUse && e.TerFont[i].lang == lang && SameFontBut(i, FontId) && e.TerFont[i].StoryIds == e.TerFont[FontId].StoryIds) return i;
            int id = NewFontSlot();
            e.TerFont[id] = e.TerFont[FontId];
            e.TerFont[id].lang = lang;
            e.TerFont[id].rtl = IsRtlLang(lang);
            e.TerFont[id].InUse = true;
            return id;
        }

        // whether two fonts look the same in a document (face, size, style, colors, offset)
        internal bool IsRtfSameFont(tc.ClsRtfOut rtf, int FontId, int OrigFont)
        {
            if (OrigFont < 0 || OrigFont >= e.TotalFonts) return false;
            return SameFontBut(FontId, OrigFont) && IsSameColor(e.TerFont[FontId].UlineColor, e.TerFont[OrigFont].UlineColor) && e.TerFont[FontId].expand == e.TerFont[OrigFont].expand;
        }

        // writes the text waiting in the output's line buffer
        internal bool FlushRtfLine(tc.ClsRtfOut rtf)
        {
            if (rtf.TextLen <= 0) return true;
            return e.Xmo.WriteRtfBytes(rtf, rtf.ByteText, rtf.TextLen);
        }

        // a paragraph given another style: its characters take the style's font
        internal void ChangeLineTextStyle(int line, object StyId)
        {
            int sty = Convert.ToInt32(StyId);
            ushort[] fmt = OpenCfmt(line);
            for (int i = 0; i < e.text[line].len; i++)
            {
                int f = fmt[i];
                if (e.TerFont[f].ParaStyId == sty || IsPictFont(f)) continue;
                tc.StrFont ft = e.TerFont[f];
                fmt[i] = (ushort)GetNewFont(e.TerGr, f, ft.TypeFace, ft.TwipsSize, (int)(uint)ft.style, ft.TextColor, ft.TextBkColor, ft.UlineColor, ft.offset, 0, ft.expand,
                    ft.CharStyId, sty, 0, ft.FieldId, 0, ft.FieldCode, 0, 0, 0, ft.TextAngle);
            }
            CloseCfmt(line);
        }

        // ---- measuring

        internal void GetTextExtentPoint(System.Drawing.Graphics gr, System.Drawing.Font font, string str, int len, out SIZE size)
        {
            size = new SIZE();
            if (font == null || str == null) return;
            if (gr == null) gr = MeasureGraphics();
            SizeF s = gr.MeasureString(str.Substring(0, Math.Min(len, str.Length)), font, PointF.Empty, MeasureFormat);
            size.cx = (int)Math.Round(s.Width);
            size.cy = (int)Math.Ceiling(font.GetHeight(gr));
        }

        internal void GetTextExtentPoint(System.Drawing.Graphics gr, System.IntPtr hFont, string str, int len, out COp.SIZE size)
        {
            Font font = hFont == e.hRulerFont ? e.RulerFont : null;
            for (int i = 0; font == null && i < e.TotalFonts; i++)
                if (e.TerFont[i].InUse && e.TerFont[i].hFont == hFont) font = e.TerFont[i].font;
            if (font == null && hFont != IntPtr.Zero) font = Font.FromHfont(hFont);
            GetTextExtentPoint(gr, font ?? e.TerCurFont, str, len, out size);
        }

        internal int TerTextExtentX(object gr, string str, int len)
        {
            SIZE size;
            GetTextExtentPoint(gr as Graphics, e.TerCurFont ?? e.StatusFont, str, len, out size);
            return size.cx;
        }

        // the width of a character in the current output
        internal int LwrCharWidth(int FontId, bool screen, char ch)
        {
            int w = ScrCharWidth(FontId, ch);
            return e.InPrinting && !screen ? ScrToUnitX(w) : w;
        }

        // the widths of the characters of a text in one font; given widths are taken as they are
        internal int[] GetTextCharWidth(object FontId, char[] txt, int count, ushort[] pWidth)
        {
            int f = Convert.ToInt32(FontId);
            int[] w = new int[count];
            for (int i = 0; i < count; i++) w[i] = pWidth != null && i < pWidth.Length ? pWidth[i] : ScrCharWidth(f, txt[i]);
            return w;
        }

        // the font id of each character of a line, read without changing how the line keeps them
        private ushort[] LineFonts(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            ushort[] fmt = new ushort[l.len + 1];
            for (int i = 0; i < fmt.Length; i++) fmt[i] = l.fmt != null && i < l.fmt.Length ? l.fmt[i] : l.UniFmt;
            return fmt;
        }

        // the screen widths of the characters of a line
        internal ushort[] GetLineCharWidth(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            ushort[] fmt = LineFonts(line);
            ushort[] w = new ushort[l.len + 1];
            for (int i = 0; i < l.len; i++) w[i] = (ushort)ScrCharWidth(fmt[i], l.txt[i]);
            return w;
        }

        // the height of a run of text, its ascent (base height) and its descent
        internal int GetTextHeight(object txt, object cfmt, int count, bool screen, out int above, out int below)
        {
            ushort[] fmt = (ushort[])cfmt;
            int height = 0, bas = 0, descent = 0;
            for (int i = 0; i < count && fmt != null && i < fmt.Length; i++)
            {
                int f = fmt[i];
                MakeScrFont(f);
                int h = e.TerFont[f].height, b = e.TerFont[f].BaseHeight;
                if (e.InPrinting && !screen) { h = ScrToUnitY(h); b = ScrToUnitY(b); }
                bas = Math.Max(bas, b);
                descent = Math.Max(descent, h - b);     // a picture stands on the baseline, the text's descent goes below it
                height = bas + descent;
            }
            if (height == 0)
            {
                MakeScrFont(0);
                height = e.InPrinting && !screen ? ScrToUnitY(e.TerFont[0].height) : e.TerFont[0].height;
                bas = e.InPrinting && !screen ? ScrToUnitY(e.TerFont[0].BaseHeight) : e.TerFont[0].BaseHeight;
            }
            above = bas;
            below = height - bas;
            return height;
        }

        // the height of a line's text (the tallest font) with its ascent and descent
        internal int GetLineHeight(int line, out int above, out int below)
        {
            tc.ClsLinePtr l = e.text[line];
            ushort[] fmt = LineFonts(line);
            int h = GetTextHeight(l.txt, fmt, l.len, true, out above, out below);
            return h;
        }

        // the height the row of a line was given when it was laid out
        internal int GetRowHeight(object LineNo)
        {
            int line = Convert.ToInt32(LineNo);
            if (e.text[line].height > 0) return e.text[line].height;
            int a, b;
            return GetLineHeight(line, out a, out b);
        }

        // the space before and after a line in screen pixels: the paragraph's space before goes to
        // its first line, the space after to its last; line spacing adds to each line
        internal void GetLineSpacing(object line, int height, out int above, out int below, bool screen)
        {
            int fs, hc, hs, ht;
            GetLineSpacing2(Convert.ToInt32(line), height, out fs, out hc, out hs, out ht, screen);
            above = fs;
            below = hc;
        }

        internal void GetLineSpacing2(int line, object RowHeight, out int fs, out int hc, out int hs, out int ht, bool screen)
        {
            int height = Convert.ToInt32(RowHeight);
            tc.StrPfmt pf = e.PfmtId[e.text[line].pfmt];
            bool first = line == 0 || LineEndsInBreak(line - 1), last = LineEndsInBreak(line);
            int bef = first ? pf.SpaceBefore : 0, aft = last ? pf.SpaceAfter : 0;
            // a box's top and bottom lines are drawn in the room of their space and their width: a point,
            // or three for a double line (line, gap, line)
            int room = pf.BorderSpace + (True(pf.flags & 256) ? 60 : 20), above = first && True(pf.flags & 16) ? room : 0, under = last && True(pf.flags & 65568) ? room : 0;
            int between = 0;
            if (pf.SpaceBetween > 0) between = Math.Max(0, TwipsToScrY(pf.SpaceBetween) - height);
            else if (pf.SpaceBetween < 0) between = TwipsToScrY(-pf.SpaceBetween) - height;
            else if (pf.LineSpacing != 0) between = MulDiv(height, pf.LineSpacing, 100);   // percent added to single spacing
            hs = screen ? TwipsToScrY(bef) : TwipsToUnitY(bef);
            ht = screen ? TwipsToScrY(aft) : TwipsToUnitY(aft);
            fs = hs + (between > 0 ? between : 0) + (screen ? TwipsToScrY(above) : TwipsToUnitY(above));
            hc = ht + (between < 0 ? between : 0) + (screen ? TwipsToScrY(under) : TwipsToUnitY(under));
        }

        // the full screen height of a line: its text with the spacing around it (paragraph space
        // before and after, line spacing), which the painter's rows in page mode take as well
        internal int ScrLineHeight(int line, bool unused)
        {
            int height = GetRowHeight(line);
            int above, below;
            GetLineSpacing(line, height, out above, out below, true);
            return height + above + below;
        }

        // the width of a line's text: the sum of its character widths, without the break character
        internal int GetLineWidth2(int line, bool screen, bool RtlLine, bool SkipBreak)
        {
            ushort[] w = GetLineCharWidth(line);
            tc.ClsLinePtr l = e.text[line];
            int len = l.len;
            if (SkipBreak && len > 0 && LineEndsInBreak(line)) len--;
            if (RtlLine) while (len > 0 && l.txt[len - 1] == ' ') len--;
            int width = 0;
            for (int i = 0; i < len; i++) width += w[i];
            return screen ? width : ScrToUnitX(width);
        }

        // the next tab stop after x (screen pixels) from the paragraph's tab table or the default
        // tab width: its position, the width up to it and its flags (leader)
        internal void GetTabPos(object pfmt, object TabStops, int CurX, out int TabPos, out int gap, out byte flags, bool screen)
        {
            tc.StrTab tab = (tc.StrTab)TabStops;
            int x = ScrToTwipsX(CurX);
            for (int i = 0; tab.pos != null && i < tab.count; i++)
            {
                if (tab.pos[i] > x)
                {
                    TabPos = screen ? TwipsToScrX(tab.pos[i]) : TwipsToUnitX(tab.pos[i]);
                    gap = TabPos - (screen ? CurX : ScrToUnitX(CurX));
                    flags = (byte)(tab.flags != null ? tab.flags[i] : 0);
                    return;
                }
            }
            int def = e.DefTabWidth > 0 ? e.DefTabWidth : 720;
            int pos = (x / def + 1) * def;
            TabPos = screen ? TwipsToScrX(pos) : TwipsToUnitX(pos);
            gap = TabPos - (screen ? CurX : ScrToUnitX(CurX));
            flags = 0;
        }

        // ---- unit conversions

        private int UnitResX { get { return e.InPrinting && e.UnitResX > 0 ? e.UnitResX : e.ScrResX; } }
        private int UnitResY { get { return e.InPrinting && e.UnitResY > 0 ? e.UnitResY : e.ScrResY; } }

        internal int TwipsToUnitX(int twips) { return MulDiv(twips, UnitResX, 1440); }
        internal int TwipsToUnitY(int twips) { return MulDiv(twips, UnitResY, 1440); }
        internal int UnitToScrX(int x) { return MulDiv(x, e.ScrResX, UnitResX); }
        internal int UnitToScrY(int y) { return MulDiv(y, e.ScrResY, UnitResY); }
        internal int ScrToUnitX(int x) { return MulDiv(x, UnitResX, e.ScrResX); }
        internal int ScrToUnitY(int y) { return MulDiv(y, UnitResY, e.ScrResY); }
        internal int PointsToScrX(int points) { return MulDiv(points, e.ScrResX, 72); }
        internal int PointsToUnitX(int points) { return MulDiv(points, UnitResX, 72); }
        // at the screen resolution the control started with, before any zoom
        internal int TwipsToOrigScrX(int twips) { return MulDiv(twips, e.OrigScrResX, 1440); }
        internal int TwipsToOrigScrY(int twips) { return MulDiv(twips, e.OrigScrResY, 1440); }

        internal int UnitToTwipsX(object x) { return MulDiv(Convert.ToInt32(x), 1440, UnitResX); }

        // ---- positions in the text

        // the position of a line and column counted in characters from the start of the document
        internal int RowColToAbs(int line, int col)
        {
            int abs = 0;
            for (int i = 0; i < line && i < e.TotalLines; i++) abs += e.text[i].len;
            return abs + col;
        }

        internal void AbsToRowCol(int pos, out int row, out int col)
        {
            int line = 0;
            while (line < e.TotalLines - 1 && pos >= e.text[line].len)
            {
                pos -= e.text[line].len;
                line++;
            }
            row = line;
            col = Math.Min(pos, Math.Max(0, e.text[line].len - (LineEndsInBreak(line) ? 1 : 0)));
        }

        // the next character position: the next column, or the first column of the next line
        internal void NextTextPos(ref int line, ref int col)
        {
            col++;
            if (col >= e.text[line].len && line < e.TotalLines - 1)
            {
                line++;
                col = 0;
            }
        }

        // the x of a column of a line in units from the line's left edge; Margin.RIGHT gives the
        // right edge of the column's character
        internal int ColToUnits(int col, int line, int margin)
        {
            ushort[] w = GetLineCharWidth(line);
            int x = LineIndent(line, line == 0 || LineEndsInBreak(line - 1));
            for (int i = 0; i < col && i < e.text[line].len; i++) x += w[i];
            if (margin != 0 && col < e.text[line].len) x += w[col];
            return ScrToUnitX(x);
        }

        // the y of a line in units from the top of its page
        internal int LineToUnits(int line)
        {
            if (line < 0) return ScrToUnitY(e.TerWinOrgY + e.TerWinHeight);   // the status bar top
            int first = e.TotalPages > 0 && e.PageInfo != null ? e.PageInfo[Math.Min(e.text[line].page, e.TotalPages - 1)].FirstLine : 0;
            int y = 0;
            for (int i = first; i < line; i++) y += ScrLineHeight(i, true);
            return ScrToUnitY(y);
        }

        // the line at a y (units) within a frame's page: the first line whose bottom is below y
        internal int UnitsToLine(object x, object UnitY)
        {
            int y = UnitToScrY(Convert.ToInt32(UnitY));
            int page = 0, top = 0;
            while (e.PageInfo != null && page < e.TotalPages - 1 && top + GetScrPageHt(page) <= y) top += GetScrPageHt(page++);
            int first = e.PageInfo != null && e.TotalPages > 0 ? e.PageInfo[page].FirstLine : 0;
            for (int i = first; i < e.TotalLines; i++)
            {
                top += ScrLineHeight(i, true);
                if (top > y) return i;
            }
            return e.TotalLines - 1;
        }

        // the line that is drawn on the ruler: the current line
        internal int GetRulerLine() { return Math.Min(e.CurLine, e.TotalLines - 1); }

        // ---- word wrap and pages

        // the text width a line wraps at (screen pixels): the width of its cell, else of its
        // section's page (or column) between the margins; section < 0 takes the line's own section
        internal int TerWrapWidth(int line, int section)
        {
            int cl = line >= 0 && line < e.TotalLines ? e.text[line].cid : 0;
            if (cl > 0 && e.cell[cl].width > 0)
                return Math.Max(1, TwipsToScrX(e.cell[cl].width - 2 * e.cell[cl].margin));
            int sect = section >= 0 ? section : GetSection(Math.Max(line, 0));
            return SectTextWidth(sect);
        }

        private int SectTextWidth(int sect)
        {
            tc.StrSect s = e.TerSect[sect];
            float pg = e.TerSect1[sect].PgWidth > 0 ? e.TerSect1[sect].PgWidth : s.PprWidth;
            int width = InchesToTwips(pg - s.LeftMargin - s.RightMargin);
            if (s.columns > 1) width = (width - InchesToTwips(s.ColumnSpace) * (s.columns - 1)) / s.columns;
            return Math.Max(1, TwipsToScrX(width));
        }

        private int SectTextHeight(int sect)
        {
            tc.StrSect s = e.TerSect[sect];
            float pg = e.TerSect1[sect].PgHeight > 0 ? e.TerSect1[sect].PgHeight : s.PprHeight;
            return Math.Max(1, TwipsToScrY(InchesToTwips(pg - s.TopMargin - s.BotMargin)));
        }

        // the text width of the current page
        internal int PageTextWidth()
        {
            int sect = e.TotalPages > 0 && e.PageInfo != null ? e.PageInfo[Math.Min(Math.Max(e.CurPage, 0), e.TotalPages - 1)].TopSect : GetSection(e.CurLine);
            return SectTextWidth(sect);
        }

        // the left indent of a line in screen pixels: a paragraph's first line adds the first indent
        private int LineIndent(int line, bool first)
        {
            tc.StrPfmt pf = e.PfmtId[e.text[line].pfmt];
            return TwipsToScrX(pf.LeftIndentTwips + (first ? pf.FirstIndentTwips : 0));
        }

        // The wrap point of a line: the column after the last space that still fits in the width,
        // or the last character that fits when no space does; len when the whole line fits.
        private int WrapCol(int line, int width)
        {
            tc.ClsLinePtr l = e.text[line];
            ushort[] w = GetLineCharWidth(line);
            int x = 0, space = -1;
            for (int i = 0; i < l.len; i++)
            {
                if (l.txt[i] == '\t')
                {
                    int pos, gap;
                    byte flags;
                    GetTabPos(l.pfmt, e.TerTab[e.PfmtId[l.pfmt].TabId], x, out pos, out gap, out flags, true);
                    x = pos;
                }
                else x += w[i];
                if (x > width && i > 0 && l.txt[i] != ' ' && !lstrchr(e.BreakChars, l.txt[i]))
                    return space > 0 ? space : i;
                if (l.txt[i] == ' ') space = i + 1;
            }
            return l.len;
        }

        // Splits the lines from FirstLine to LastLine at their wrap width, so that each line fits
        // between the margins (or in its cell); returns the number of lines added.
        internal int WrapLines(int FirstLine, int LastLine)
        {
            int added = 0;
            int sect = GetSection(Math.Max(FirstLine, 0));
            for (int i = Math.Max(FirstLine, 0); i <= LastLine + added && i < e.TotalLines; i++)
            {
                bool first = i == 0 || LineEndsInBreak(i - 1);
                int cl = e.text[i].cid;
                int width = (cl > 0 ? TerWrapWidth(i, sect) : SectTextWidth(sect)) - LineIndent(i, first) - TwipsToScrX(e.PfmtId[e.text[i].pfmt].RightIndentTwips);
                int col = WrapCol(i, Math.Max(width, 1));
                if (col < e.text[i].len && col > 0)
                {
                    SplitLineAt(i, col);
                    added++;
                }
                tc.ClsLinePtr l = e.text[i];
                l.flags = first ? l.flags | 4 : l.flags & ~4;      // 4: a paragraph's first line, which the painter indents and bullets
                l.flags2 = (l.flags2 & ~24576) | (first ? 8192 : 0) | (LineEndsInBreak(i) ? 16384 : 0);     // 8192/16384: its first/last line, where the painter puts the box and shading space
                if (l.len > 0 && l.txt[l.len - 1] == tc.SECT_CHAR && sect < e.TotalSects - 1) sect++;
            }
            SetListText();
            return added;
        }

        // The list text the painter draws on the first line of a paragraph in a list (ls > 0), marked with
        // line flag 33554432: the level's text (its length in text[0]) with each level index 0 to 8 in it
        // replaced by that level's number, counted through the list's paragraphs.
        private void SetListText()
        {
            System.Collections.Generic.Dictionary<int, int[]> numbers = new System.Collections.Generic.Dictionary<int, int[]>();
            for (int i = 0; i < e.TotalLines; i++)
            {
                tc.ClsLinePtr l = e.text[i];
                tc.StrBlt blt = e.TerBlt[e.PfmtId[l.pfmt].BltId];
                tc.StrListLevel level, named;
                l.flags &= ~33554432;
                if (blt.ls == 0 || False(l.flags & 4) || blt.lvl > 8 || !GetListLevelPtr(blt.ls, blt.lvl, out level) || level.text == null) continue;
                int[] nbr;
                if (!numbers.TryGetValue(blt.ls, out nbr)) numbers[blt.ls] = nbr = new int[9];
                nbr[blt.lvl] = nbr[blt.lvl] == 0 ? Math.Max(level.start, 1) : nbr[blt.lvl] + 1;
                for (int j = blt.lvl + 1; j < 9; j++) nbr[j] = 0;
                string text = "";
                for (int k = 1; k <= level.text[0] && k < level.text.Length; k++)
                {
                    int n = level.text[k];
                    if (n > 8) text += (char)(n >= 0xF000 && n <= 0xF0FF ? n - 0xF000 : n);     // a symbol font's character by its own code
                    else if (GetListLevelPtr(blt.ls, n, out named))
                    {
                        int type = named.NumType;
                        text += type == ListType.kNumTypeRomanCaps || type == ListType.kNumTypeRomanLower ? romanize(nbr[n], type == ListType.kNumTypeRomanCaps)
                            : type == ListType.kNumTypeLetterCaps || type == ListType.kNumTypeLetterLower ? AlphaFormat(nbr[n], type == ListType.kNumTypeLetterCaps) : nbr[n].ToString();
                    }
                }
                if (l.tabw == null) l.tabw = new tc.StrTabw();
                l.tabw.ListText = text;
                l.tabw.ListFontId = level.FontId;
                l.flags |= 33554432;
            }
        }

        // moves the characters of a line from col on to a new line after it; the new line ends
        // the paragraph (it keeps the line's paragraph id, cell, frame and tab info, and takes its
        // end marks: flag 1 paragraph or cell end, 2 break)
        private void SplitLineAt(int line, int col)
        {
            ushort[] fmt = OpenCfmt(line);
            tc.ClsLinePtr l = e.text[line];
            int NewLine = MoveLineArrays(line, 1, 'A');
            tc.ClsLinePtr n = e.text[NewLine];
            int rest = l.len - col;
            n.txt = new char[rest];
            n.fmt = new ushort[rest + 1];
            Array.Copy(l.txt, col, n.txt, 0, rest);
            Array.Copy(fmt, col, n.fmt, 0, rest);
            n.len = rest;
            n.pfmt = l.pfmt;
            n.cid = l.cid;
            n.fid = l.fid;
            n.flags = l.flags;
            n.flags2 = l.flags2;
            n.tabw = l.tabw;
            l.tabw = null;
            l.flags &= ~3;
            l.len = col;
            l.txt = CopyArray(l.txt, 0, col);
            l.fmt = CopyArray(fmt, 0, col + 1);
            if (l.tag != null)
            {
                int[] tag = ReAlloc(l.tag, Math.Max(l.tag.Length, col + rest));
                n.tag = CopyArray(tag, col, rest);
                l.tag = CopyArray(tag, 0, col);
            }
        }

        // splits the current line at the current column (the caret's line ends there and the text
        // after it goes to a new line); the caret moves to the start of the new line
        internal bool TerSplitLine(int unused, object TabAlign, bool repaginate)
        {
            int line = e.CurLine, col = Math.Min(e.CurCol, e.text[line].len);
            if (col <= 0) return true;
            if (col >= e.text[line].len)
            {
                int NewLine = MoveLineArrays(line, 1, 'A');
                e.text[NewLine].pfmt = e.text[line].pfmt;
                e.text[NewLine].cid = e.text[line].cid;
                e.text[NewLine].fid = e.text[line].fid;
                e.text[NewLine].UniFmt = (ushort)GetCurCfmt(line, col - 1);
            }
            else SplitLineAt(line, col);
            e.CurLine = line + 1;
            e.CurCol = 0;
            if (repaginate && e.TerArg.WordWrap) RequestPagination(true);
            return true;
        }

        // Puts the lines on pages: a page takes lines while they fit in its section's text height
        // (less what its header takes below the top margin and its footer above the bottom margin); a
        // page break, a section break or a line past the bottom starts the next page. Header and
        // footer lines take no room on the page.
        internal void PaginateLines()
        {
            if (e.PageInfo == null || e.PageInfo.Length < 2) e.PageInfo = new tc.StrPageInfo[10];
            ReposPageHdrFtr(false);
            // each line measured as it now stands, not as a reader or an earlier layout left it
            for (int i = 0; i < e.TotalLines; i++)
            {
                e.text[i].height = 0;
                e.text[i].height = GetRowHeight(i);
            }
            int page = 0, sect = 0, y = 0;
            int height = SectTextHeight(0) - HdrOverrun(0) - FtrOverrun(0);
            e.PageInfo[0] = new tc.StrPageInfo();
            e.PageInfo[0].DispNbr = 1;
            for (int i = 0; i < e.TotalLines; i++)
            {
                tc.ClsLinePtr l = e.text[i];
                if (IsHdrFtrLine(i))
                {
                    l.page = page;
                    continue;
                }
                int h = ScrLineHeight(i, true);
                if (y > 0 && y + h > height)
                {
                    height = NewPage(ref page, i, sect);
                    y = 0;
                }
                l.y = y;
                l.page = page;
                y += h;
                e.PageInfo[page].LastLine = i;
                char last = l.len > 0 ? l.txt[l.len - 1] : (char)0;
                if ((last == tc.PAGE_CHAR || last == tc.SECT_CHAR) && i < e.TotalLines - 1)
                {
                    if (last == tc.SECT_CHAR && sect < e.TotalSects - 1) sect++;
                    height = NewPage(ref page, i + 1, sect);
                    y = 0;
                }
            }
            e.TotalPages = page + 1;
            if (e.CurPage >= e.TotalPages) e.CurPage = e.TotalPages - 1;
        }

        // starts the next page at a line in a section; its text height
        private int NewPage(ref int page, int FirstLine, int sect)
        {
            page++;
            if (page >= e.PageInfo.Length) e.PageInfo = ReAlloc(e.PageInfo, e.PageInfo.Length * 2);
            e.PageInfo[page] = new tc.StrPageInfo();
            e.PageInfo[page].FirstLine = e.PageInfo[page].LastLine = FirstLine;
            e.PageInfo[page].TopSect = sect;
            e.PageInfo[page].DispNbr = page + 1;
            e.TotalPages = page + 1;
            return SectTextHeight(sect) - HdrOverrun(page) - FtrOverrun(page);
        }

        // how far the header of a page reaches below its section's top margin (screen pixels): the
        // body starts below the header
        internal int HdrOverrun(int page)
        {
            tc.StrHdrFtr hdr;
            int sect = PageHdrSect(page, out hdr);
            if (sect < 0) return 0;
            return Math.Max(0, TwipsToScrY(InchesToTwips(e.TerSect[sect].HdrMargin)) + HdrFtrHeight(page, hdr) - TwipsToScrY(InchesToTwips(e.TerSect[sect].TopMargin)));
        }

        // how far the footer of a page reaches above its section's bottom margin (screen pixels): the
        // body ends above the footer
        internal int FtrOverrun(int page)
        {
            int sect = e.PageInfo[page].TopSect;
            tc.StrHdrFtr ftr = page == 0 && e.TerSect1[sect].fftr.LastLine > 0 ? e.TerSect1[sect].fftr : e.TerSect1[sect].ftr;
            if (ftr.LastLine < ftr.FirstLine + 2) return 0;
            return Math.Max(0, TwipsToScrY(InchesToTwips(e.TerSect[sect].FtrMargin)) + HdrFtrHeight(page, ftr) - TwipsToScrY(InchesToTwips(e.TerSect[sect].BotMargin)));
        }

        // the height of the lines of a header or footer, laid out as its frames
        private int HdrFtrHeight(int page, tc.StrHdrFtr HdrFtr)
        {
            return AddTextFrames(new System.Collections.Generic.List<tc.StrFrame>(), page, 0, 0, SectTextWidth(e.PageInfo[page].TopSect), HdrFtr.FirstLine + 1, HdrFtr.LastLine - 1, true);
        }

        // the page that holds a line
        internal int GetCurPage(object LineNo)
        {
            int line = Convert.ToInt32(LineNo);
            for (int p = e.TotalPages - 1; p > 0; p--)
                if (e.PageInfo[p].FirstLine <= line) return p;
            return 0;
        }

        // the screen height of a page with the gap drawn between pages
        internal int GetScrPageHt(int page)
        {
            int sect = e.PageInfo != null && page < e.TotalPages ? e.PageInfo[page].TopSect : 0;
            float pg = e.TerSect1[sect].PgHeight > 0 ? e.TerSect1[sect].PgHeight : e.TerSect[sect].PprHeight;
            return TwipsToScrY(InchesToTwips(pg));
        }

        // the screen width of a page
        internal int GetScrPageWd(int page)
        {
            int sect = e.PageInfo != null && page < e.TotalPages ? e.PageInfo[page].TopSect : 0;
            return TwipsToScrX(InchesToTwips(e.TerSect1[sect].PgWidth > 0 ? e.TerSect1[sect].PgWidth : e.TerSect[sect].PprWidth));
        }

        // the screen height of count pages from a first page
        internal int SumPageScrHeight(int FirstPage, object PageCount)
        {
            int count = Convert.ToInt32(PageCount), height = 0;
            for (int p = FirstPage; p < FirstPage + count && p < Math.Max(e.TotalPages, 1); p++) height += GetScrPageHt(p);
            return height;
        }

        // the section whose header and footer the page shows, with the header's line range;
        // -1 when the section has no header
        internal int PageHdrSect(object PageNo, out tc.StrHdrFtr HdrFtr)
        {
            int page = Convert.ToInt32(PageNo);
            int sect = e.PageInfo != null && page < e.TotalPages ? e.PageInfo[page].TopSect : 0;
            HdrFtr = page == 0 && e.TerSect1[sect].fhdr.LastLine > 0 ? e.TerSect1[sect].fhdr : e.TerSect1[sect].hdr;
            if (HdrFtr.LastLine < HdrFtr.FirstLine + 2) return -1;
            return sect;
        }

        // the header and footer line ranges of each section: from the line that opens each (its mark alone)
        // to the line that closes it with the same mark, the text lying between them
        internal void ReposPageHdrFtr(bool unused)
        {
            for (int s = 0; s < e.TotalSects; s++)
            {
                e.TerSect1[s].hdr = e.TerSect1[s].ftr = e.TerSect1[s].fhdr = e.TerSect1[s].fftr = new tc.StrHdrFtr();
                e.TerSect1[s].hdr.FirstLine = e.TerSect1[s].ftr.FirstLine = -1;
                e.TerSect1[s].hdr.LastLine = e.TerSect1[s].ftr.LastLine = -2;
            }
            int sect = 0, first = -1;
            for (int i = 0; i < e.TotalLines; i++)
            {
                tc.ClsLinePtr l = e.text[i];
                bool hf = True(e.PfmtId[l.pfmt].flags & PAGE_HDR_FTR);
                if (hf && first < 0) first = i;
                char c = l.len > 0 ? l.txt[l.len - 1] : (char)0;
                if (hf && IsHdrFtrChar(c) && first < i)
                {
                    tc.StrHdrFtr r = new tc.StrHdrFtr { FirstLine = first, LastLine = i };
                    if (c == tc.PHA_HEADER) e.TerSect1[sect].hdr = r;
                    else if (c == tc.PHA_FOOTER) e.TerSect1[sect].ftr = r;
                    else if (c == tc.PHA_FP_FIRST) e.TerSect1[sect].fhdr = r;
                    else if (c == tc.PHA_FP_FDR_FIRST) e.TerSect1[sect].fftr = r;
                    first = -1;
                }
                if (!hf) first = -1;
                if (c == tc.SECT_CHAR && sect < e.TotalSects - 1) sect++;
            }
        }

        // the sections' page sizes again after their paper or margins changed
        internal void RecreateSections()
        {
            SetSectPageSize();
            for (int s = 0; s < e.TotalSects; s++)
                if (e.TerSect[s].columns < 1) e.TerSect[s].columns = 1;
            e.WrapPending = true;
        }

        // ---- frames

        // the screen frame that shows a line; 0 (the page's text frame) when none does
        internal int GetFrame(int line)
        {
            for (int f = e.TotalFrames - 1; f > 0; f--)
                if (e.frame != null && !e.frame[f].empty && e.frame[f].ScrFirstLine <= line && line <= e.frame[f].ScrLastLine) return f;
            return 0;
        }

        // makes the screen frames again, stacked as the pages are drawn: on each page the frames of
        // its header, its text and its footer (after them: the painter clears its last frame down to
        // the page's bottom); false keeps the frames of the pages already made
        internal void RefreshFrames(bool FullRebuild)
        {
            if (!FullRebuild && e.frame != null && e.TotalFrames > 0 && !e.WrapPending) return;
            if (e.TotalPages < 1) PaginateLines();
            ReposPageHdrFtr(false);
            System.Collections.Generic.List<tc.StrFrame> frames = new System.Collections.Generic.List<tc.StrFrame>();
            int PageY = 0;
            for (int p = 0; p < e.TotalPages; p++)
            {
                if (p == 1) e.FirstPage2Frame = frames.Count;
                int sect = e.PageInfo[p].TopSect, x = TwipsToScrX(InchesToTwips(e.TerSect[sect].LeftMargin)), width = SectTextWidth(sect);
                int y = PageY + TwipsToScrY(InchesToTwips(e.TerSect[sect].TopMargin)) + HdrOverrun(p);
                tc.StrHdrFtr hdr, ftr = p == 0 && e.TerSect1[sect].fftr.LastLine > 0 ? e.TerSect1[sect].fftr : e.TerSect1[sect].ftr;
                if (PageHdrSect(p, out hdr) >= 0)
                    AddTextFrames(frames, p, x, PageY + TwipsToScrY(InchesToTwips(e.TerSect[sect].HdrMargin)), width, hdr.FirstLine + 1, hdr.LastLine - 1, true);
                AddTextFrames(frames, p, x, y, width, e.PageInfo[p].FirstLine, e.PageInfo[p].LastLine, false);
                if (ftr.LastLine >= ftr.FirstLine + 2)
                    AddTextFrames(frames, p, x, PageY + GetScrPageHt(p) - TwipsToScrY(InchesToTwips(e.TerSect[sect].FtrMargin)) - HdrFtrHeight(p, ftr), width, ftr.FirstLine + 1, ftr.LastLine - 1, true);
                PageY += GetScrPageHt(p);
            }
            e.frame = frames.ToArray();
            e.TotalFrames = frames.Count;
            e.FirstFramePage = 0;
            e.LastFramePage = e.TotalPages - 1;
        }

        // the frames of the lines from first to last of a page, stacked from y: one for each run of lines outside
        // tables, one for each cell of a table row; the lines of headers and footers (HdrFtr) or the others; their height
        private int AddTextFrames(System.Collections.Generic.List<tc.StrFrame> frames, int page, int x, int y, int width, int first, int last, bool HdrFtr)
        {
            int top = y;
            for (int l = first; l <= last; l++)
            {
                int row = RowOfLine(l), end = l;
                if (IsHdrFtrLine(l) != HdrFtr) continue;
                while (end < last && IsHdrFtrLine(end + 1) == HdrFtr && RowOfLine(end + 1) == row) end++;
                y += row == 0 ? AddFrame(frames, page, x, y, width, l, end, 0).height : AddRowFrames(frames, page, x, y, width, row, l, end);
                l = end;
            }
            return y - top;
        }

        private bool IsHdrFtrLine(int line) { return True(e.PfmtId[e.text[line].pfmt].flags & PAGE_HDR_FTR) || True(e.text[line].flags & LFLAG_HDRS_FTRS); }

        // the table row of the outermost cell that holds a line; 0 outside tables
        private int RowOfLine(int line) { int cl = LevelCell(0, line); return cl > 0 ? e.cell[cl].row : 0; }

        // the height of the lines from first to last at a table level (-1: outside tables)
        private int LinesHeight(int first, int last, int level)
        {
            int height = 0;
            for (int i = first; i <= last; i++)
                if (TableLevel(i) == level) height += ScrLineHeight(i, true);
            return height;
        }

        // a frame for the lines from first to last (of cell cl, when not 0) at x,y; it is as high as
        // the lines, or as height when that is more; outside cells it opens at the page's left edge,
        // the margin before x its left space, where the painter draws paragraph boxes and line marks
        private tc.StrFrame AddFrame(System.Collections.Generic.List<tc.StrFrame> frames, int page, int x, int y, int width, int first, int last, int cl, int height = 0)
        {
            tc.StrFrame f = new tc.StrFrame();
            f.x = cl > 0 ? x : 0;
            f.SpaceLeft = x - f.x;
            f.y = y;
            f.width = width + f.SpaceLeft;
            f.level = cl > 0 ? e.cell[cl].level : TableLevel(first);
            f.height = Math.Max(height, LinesHeight(first, last, f.level));
            f.ScrFirstLine = f.PageFirstLine = first;
            f.ScrLastLine = f.PageLastLine = last;
            f.LimitY = f.y + f.height;
            f.PageNo = page;
            f.sect = e.PageInfo[page].TopSect;
            f.DispFrame = frames.Count;
            f.BorderWidth = new int[4];
            frames.Add(f);
            return f;
        }

        // The frames of the cells of a table row, side by side from the row's indent: a cell as wide
        // as it is set (cells without a width share what the others leave), all as high as the
        // tallest, bordered as the cell is and on the outer edges as the row is; the row's height.
        private int AddRowFrames(System.Collections.Generic.List<tc.StrFrame> frames, int page, int x, int y, int width, int row, int first, int last)
        {
            int FixedWidth = 0, FreeCells = 0, height = TwipsToScrY(e.TableRow[row].MinHeight);
            for (int c = e.TableRow[row].FirstCell; c > 0; c = e.cell[c].NextCell)
            {
                if (e.cell[c].width > 0) FixedWidth += TwipsToScrX(e.cell[c].width);
                else FreeCells++;
                for (int i = first; i <= last; i++)
                    if (LevelCell(0, i) == c) height = Math.Max(height, LinesHeight(i, LastCellLine(c, i, last), e.cell[c].level));
            }
            x += TwipsToScrX(e.TableRow[row].indent);
            for (int c = e.TableRow[row].FirstCell; c > 0; c = e.cell[c].NextCell)
            {
                int cw = e.cell[c].width > 0 ? TwipsToScrX(e.cell[c].width) : Math.Max(0, width - FixedWidth) / FreeCells, line = first;
                while (line < last && LevelCell(0, line) != c) line++;
                tc.StrFrame f = AddFrame(frames, page, x, y, cw, line, LastCellLine(c, line, last), c, height);
                f.CellId = c;
                f.RowId = row;
                f.SpaceLeft = TwipsToScrX(e.cell[c].margin);
                f.empty = LevelCell(0, line) != c;
                f.border = (int)e.cell[c].border;
                if (True(e.TableRow[row].border & tc.RBRDR_TOP)) f.border |= 1;
                if (True(e.TableRow[row].border & tc.RBRDR_BOTTOM)) f.border |= 2;
                if (True(e.TableRow[row].border & tc.RBRDR_LEFT) && c == e.TableRow[row].FirstCell) f.border |= 4;
                if (True(e.TableRow[row].border & tc.RBRDR_RIGHT) && e.cell[c].NextCell <= 0) f.border |= 8;
                f.BorderColor = new Color[4];
                for (int side = 0; side < 4; side++)
                {
                    bool own = True(e.cell[c].border & (1 << side));
                    f.BorderWidth[side] = own ? e.cell[c].BorderWidth[side] : True(f.border & (1 << side)) ? e.TableRow[row].BorderWidth[side] : 0;
                    Color color = own ? e.cell[c].BorderColor[side] : e.TableRow[row].BorderColor[side];
                    f.BorderColor[side] = color.A == 0 ? Color.Black : color;     // no colour or auto: black
                }
                frames[frames.Count - 1] = f;
                x += cw;
            }
            return height;
        }

        // the last line of cell c in the run of its lines that starts at line, up to last
        private int LastCellLine(int c, int line, int last)
        {
            while (line < last && LevelCell(0, line + 1) == c) line++;
            return line;
        }

        // the room a paragraph frame takes beside the text of the current line (units): its x and
        // width from the line's left edge and the shading width around it
        internal void GetFrameSpace(int LineNo, object rect, out int frameX, out int frameW, out int shadeWidth)
        {
            int line = LineNo < 0 ? e.CurLine : LineNo;
            frameX = frameW = shadeWidth = 0;
            tc.StrTabw tabw = e.text[line].tabw;
            if (tabw == null || tabw.FrameWidth == 0) return;
            frameX = tabw.FrameX;
            frameW = tabw.FrameWidth;
            int fid = e.text[line].fid;
            if (fid > 0 && e.ParaFrame[fid].LineWdth > 0) shadeWidth = TwipsToUnitX(e.ParaFrame[fid].LineWdth);
        }

        // the end points of a line object: from its frame's rectangle (FrameNo > 0, screen frame) or
        // from the given rectangle (FrameNo = -paragraph frame id); a rising line goes bottom-left to
        // top-right, a line whose frame has no height runs level
        internal void GetLinePoints(int FrameNo, ref int x1, ref int y1, ref int x2, ref int y2)
        {
            int pfid = FrameNo > 0 ? e.frame[FrameNo].ParaFrameId : -FrameNo;
            if (FrameNo > 0)
            {
                x1 = e.frame[FrameNo].x;
                y1 = e.frame[FrameNo].y;
                x2 = x1 + e.frame[FrameNo].width;
                y2 = y1 + e.frame[FrameNo].height;
            }
            if (pfid > 0 && True(e.ParaFrame[pfid].flags2 & PARA_FRAME_LINE_RISING))
                SwapInts(ref y1, ref y2);
            if (pfid > 0 && e.ParaFrame[pfid].height == 0) y1 = y2 = (y1 + y2) / 2;     // a level line, through the middle
        }

        // turns the end points of a line object into its frame's rectangle and direction
        internal void LinePointsToRect(object ParaFID, object BegX, object BegY, object EndX, object EndY)
        {
            int pfid = Convert.ToInt32(ParaFID);
            int x1 = Convert.ToInt32(BegX), y1 = Convert.ToInt32(BegY), x2 = Convert.ToInt32(EndX), y2 = Convert.ToInt32(EndY);
            bool rising = (x2 - x1) * (long)(y2 - y1) < 0;
            e.ParaFrame[pfid].x = Math.Min(x1, x2);
            e.ParaFrame[pfid].ParaY = e.ParaFrame[pfid].y = Math.Min(y1, y2);
            e.ParaFrame[pfid].width = Math.Abs(x2 - x1);
            e.ParaFrame[pfid].height = e.ParaFrame[pfid].MinHeight = Math.Abs(y2 - y1);
            if (rising) e.ParaFrame[pfid].flags2 |= PARA_FRAME_LINE_RISING;
            else tc.ResetUintFlag(ref e.ParaFrame[pfid].flags2, PARA_FRAME_LINE_RISING);
        }

        // the angle of the text of a line (or of screen frame -line): its cell's text angle
        internal int LineTextAngle(int line)
        {
            int cl = line < 0 ? e.frame[-line].CellId : (line < e.TotalLines ? e.text[line].cid : 0);
            return cl > 0 ? e.cell[cl].TextAngle : 0;
        }

        // rotated text frames turn their contents by the cell's text angle about the frame's corner
        private void FrameAngle(object frame, out int angle, out int ox, out int oy)
        {
            int f = Convert.ToInt32(frame);
            angle = f >= 0 && e.frame != null && f < e.TotalFrames ? LineTextAngle(-f) : 0;
            ox = angle != 0 ? e.frame[f].x : 0;
            oy = angle != 0 ? e.frame[f].y : 0;
        }

        internal int FrameRotateX(int x, int y, object frame)
        {
            int angle, ox, oy;
            FrameAngle(frame, out angle, out ox, out oy);
            if (angle == 90) return ox + (y - oy);
            if (angle == 270) return ox + e.frame[Convert.ToInt32(frame)].width - (y - oy);
            return x;
        }

        internal int FrameRotateY(int x, int y, object frame)
        {
            int angle, ox, oy;
            FrameAngle(frame, out angle, out ox, out oy);
            if (angle == 90) return oy + e.frame[Convert.ToInt32(frame)].height - (x - ox);
            if (angle == 270) return oy + (x - ox);
            return y;
        }

        internal void FrameRotateRect(ref COp.RECT rect, object frame)
        {
            int x1 = FrameRotateX(rect.left, rect.top, frame), y1 = FrameRotateY(rect.left, rect.top, frame);
            int x2 = FrameRotateX(rect.right, rect.bottom, frame), y2 = FrameRotateY(rect.right, rect.bottom, frame);
            rect.left = Math.Min(x1, x2);
            rect.right = Math.Max(x1, x2);
            rect.top = Math.Min(y1, y2);
            rect.bottom = Math.Max(y1, y2);
        }

        // turns the output for a rotated frame: what is drawn next is drawn turned
        internal void FrameRotateDC(System.Drawing.Graphics gr, object frame)
        {
            int angle, ox, oy;
            FrameAngle(frame, out angle, out ox, out oy);
            e.ScrFrameAngle = angle;
            if (gr == null || angle == 0) return;
            gr.ResetTransform();
            gr.TranslateTransform(ox, oy);
            gr.RotateTransform(-angle);
            gr.TranslateTransform(-ox, -oy);
        }

        internal void FrameNoRotateDC(System.Drawing.Graphics gr)
        {
            e.ScrFrameAngle = 0;
            if (gr != null) gr.ResetTransform();
        }

        // right-to-left: x mirrored within the frame (or the line segment), for an object of the given width
        internal int RtlX(int x, int width, int frame, object seg)
        {
            int left, right;
            RtlSpan(frame, seg, out left, out right);
            return left + right - x - width;
        }

        private void RtlSpan(object frame, object seg, out int left, out int right)
        {
            int f = Convert.ToInt32(frame);
            if (e.frame != null && f >= 0 && f < e.TotalFrames)
            {
                left = e.frame[f].x + e.frame[f].SpaceLeft;
                right = e.frame[f].x + e.frame[f].width - e.frame[f].SpaceRight;
            }
            else
            {
                left = e.TerWinRect.left;
                right = e.TerWinRect.right;
            }
        }

        internal void RtlRect(ref COp.RECT rect, object frame, object seg)
        {
            int left = RtlX(rect.right, 0, Convert.ToInt32(frame), seg), right = RtlX(rect.left, 0, Convert.ToInt32(frame), seg);
            rect.left = left;
            rect.right = right;
        }

        // ---- lines

        // the line-info bits of a line (LineInfo) hidden text: a line all of hidden characters
        internal bool IsHiddenLine(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            if (l.len == 0) return false;
            ushort[] fmt = LineFonts(line);
            bool hidden = true;
            for (int i = 0; i < l.len && hidden; i++)
                if (!lstrchr(e.BreakChars, l.txt[i]) && False(e.TerFont[fmt[i]].style & tc.CFM_HIDDEN)) hidden = false;
            return hidden && True(e.TerFont[GetCurCfmt(line, 0)].style & tc.CFM_HIDDEN);
        }

        // whether a line (of a table row) is shown: not hidden and inside the window
        internal bool IsLineVisible(int line)
        {
            if (line < 0 || line >= e.TotalLines || IsHiddenLine(line)) return false;
            if (e.TerWinHeight <= 0) return true;
            int y = e.text[line].y - e.TerWinOrgY;
            return y + ScrLineHeight(line, true) > 0 && y < e.TerWinHeight;
        }

        // whether a line lies in the selection
        internal bool LineSelected(int line)
        {
            if (e.HilightType == 0) return false;
            int beg = e.HilightBegRow, end = e.HilightEndRow;
            if (beg > end) SwapInts(ref beg, ref end);
            return line >= beg && line <= end && e.text[line].len > 0;
        }

        // the segments of a line with right-to-left text: runs of one direction with their x
        internal tc.StrLineSeg[] GetLineSeg(int line, object CharWidth, out int TotalSeg, object x)
        {
            tc.ClsLinePtr l = e.text[line];
            return GetLineSeg2(line, (ushort[])CharWidth, out TotalSeg, l.len, Convert.ToInt32(x), l.txt, LineFonts(line), 0);
        }

        internal tc.StrLineSeg[] GetLineSeg2(int line, ushort[] CharWidth, out int TotalSeg, int count, object StartX, object LineText, object LineFmt, int unused)
        {
            char[] txt = (char[])LineText;
            ushort[] fmt = (ushort[])LineFmt;
            System.Collections.Generic.List<tc.StrLineSeg> segs = new System.Collections.Generic.List<tc.StrLineSeg>();
            int x = Convert.ToInt32(StartX);
            for (int i = 0; i < count; )
            {
                bool rtl = IsRtlChar(txt[i], fmt != null && i < fmt.Length ? fmt[i] : 0);
                tc.StrLineSeg seg = new tc.StrLineSeg();
                seg.col = i;
                seg.rtl = rtl;
                seg.x = x;
                while (i < count && IsRtlChar(txt[i], fmt != null && i < fmt.Length ? fmt[i] : 0) == rtl)
                {
                    x += CharWidth != null && i < CharWidth.Length ? CharWidth[i] : 0;
                    i++;
                }
                seg.count = i - seg.col;
                segs.Add(seg);
            }
            TotalSeg = segs.Count;
            return segs.ToArray();
        }

        private bool IsRtlChar(char c, int font)
        {
            return (c >= 0x0590 && c <= 0x08FF) || (c == ' ' && e.TerFont[font].rtl) || (c >= 0xFB1D && c <= 0xFEFC);
        }

        // the column (0-based) of a cell in its row; CountSpans counts spanned columns
        internal int GetCellColumn(object CellId, bool CountSpans)
        {
            int cl = Convert.ToInt32(CellId), col = 0;
            for (int c = e.TableRow[e.cell[cl].row].FirstCell; c > 0 && c != cl; c = e.cell[c].NextCell)
                col += CountSpans && e.cell[c].ColSpan > 1 ? e.cell[c].ColSpan : 1;
            return col;
        }

        // the RTF page border types (\pgbrdrt ...) as against paragraph borders
        internal bool IsSectionBorder(int BorderType)
        {
            return BorderType == tc.BRDR_TYPE_PAGE_TOP || BorderType == tc.BRDR_TYPE_PAGE_BOT || BorderType == tc.BRDR_TYPE_PAGE_LEFT || BorderType == tc.BRDR_TYPE_PAGE_RIGHT;
        }

        // ---- screen, caret and scrolling

        internal System.Drawing.Color PageColor()
        {
            return e.PageBkColor.IsEmpty || IsSameColor(e.PageBkColor, tc.CLR_AUTO) ? e.TextDefBkColor : e.PageBkColor;
        }

        internal void SetPixel(System.Drawing.Graphics gr, int x, int y, System.Drawing.Color color)
        {
            using (Brush b = new SolidBrush(color)) gr.FillRectangle(b, x, y, 1, 1);
        }

        internal bool LineTo(IntPtr hdc, int x, int y) { return Win32.LineTo(hdc, x, y); }

        // the caret to the x and y of the current line and column in the window
        internal void OurSetCaretPos()
        {
            if (e.CurLine >= e.TotalLines) e.CurLine = e.TotalLines - 1;
            int x = UnitToScrX(ColToUnits(e.CurCol, e.CurLine, 0)) - e.TerWinOrgX + e.TerWinRect.left;
            int y = e.text[e.CurLine].y - e.TerWinOrgY + e.TerWinRect.top;
            e.CurLineY = y;
            e.PrevCursLine = e.CurLine;
            e.PrevCursCol = e.CurCol;
            e.PrevCursLineY = y;
            if (e.CaretEngaged) SetCaretPos(x, y);
        }

        [DllImport("user32.dll")] private static extern bool SetCaretPos(int x, int y);

        // the line and column under the mouse position (lParam: x low word, y high word)
        internal void TerMousePos(int lParam, bool MoveCaret)
        {
            int x = (short)(lParam & 0xFFFF) - e.TerWinRect.left + e.TerWinOrgX, y = (short)HIWORD(lParam) - e.TerWinRect.top + e.TerWinOrgY;
            e.MouseX = x;
            e.MouseY = y;
            int page = 0, top = 0;
            while (e.PageInfo != null && page < e.TotalPages - 1 && top + GetScrPageHt(page) <= y) top += GetScrPageHt(page++);
            int line = e.TotalPages > 0 && e.PageInfo != null ? e.PageInfo[page].FirstLine : 0;
            for (; line < e.TotalLines - 1; line++)
            {
                int h = ScrLineHeight(line, true);
                if (top + h > y) break;
                top += h;
            }
            ushort[] w = GetLineCharWidth(line);
            int col = 0, cx = LineIndent(line, line == 0 || LineEndsInBreak(line - 1));
            while (col < e.text[line].len - 1 && cx + w[col] / 2 < x) cx += w[col++];
            e.MouseLine = line;
            e.MouseCol = col;
            e.MouseOnTextLine = y >= top;
            if (MoveCaret)
            {
                e.CurLine = line;
                e.CurCol = col;
            }
        }

        // the caret moves out of hidden text to the next shown character
        internal void AdjustHiddenPos()
        {
            while (e.CurLine < e.TotalLines - 1 && IsHiddenLine(e.CurLine))
            {
                e.CurLine++;
                e.CurCol = 0;
            }
            while (e.CurCol < e.text[e.CurLine].len - 1 && True(e.TerFont[GetCurCfmt(e.CurLine, e.CurCol)].style & tc.CFM_HIDDEN)) e.CurCol++;
        }

        // the window origin follows the caret sideways
        internal void HorScrollCheck()
        {
            int x = UnitToScrX(ColToUnits(e.CurCol, e.CurLine, 0));
            if (x < e.TerWinOrgX) e.TerWinOrgX = Math.Max(0, x - e.TerWinWidth / 4);
            else if (e.TerWinWidth > 0 && x >= e.TerWinOrgX + e.TerWinWidth) e.TerWinOrgX = x - e.TerWinWidth * 3 / 4;
        }

        internal void EnableVScrollBar(bool enable) { e.VScrollEnabled = enable; }

        // the scroll position and thumb size from the window origin and the text height
        internal void SetScrollBars()
        {
            int total = e.TerArg.PageMode || e.TotalPages > 0 ? SumPageScrHeight(0, Math.Max(e.TotalPages, 1)) : e.CurTextHeight;
            if (total <= 0) total = 1;
            e.VerScrollPos = MulDiv(e.TerWinOrgY, 1000, total);
            e.VerThumbSize = Math.Max(e.MinThumbHt, MulDiv(e.TerWinHeight, 1000, total));
            EnableVScrollBar(total > e.TerWinHeight || e.TerWinOrgY > 0);
        }

        // scrolls the window to the scroll position and repaints
        internal void ScrollText()
        {
            int total = SumPageScrHeight(0, Math.Max(e.TotalPages, 1));
            e.TerWinOrgY = Math.Max(0, Math.Min(MulDiv(e.VerScrollPos, total, 1000), Math.Max(0, total - e.TerWinHeight)));
            e.BeginLine = UnitsToLine(0, ScrToUnitY(e.TerWinOrgY));
            e.PaintFlag = 0;
            PaintTer();
        }

        // the last line that can start the window: the line from which the rest fills one window
        internal int LastScrollBeginLine()
        {
            int y = 0, line = e.TotalLines - 1;
            for (; line > 0; line--)
            {
                y += ScrLineHeight(line, true);
                if (y >= e.TerWinHeight) break;
            }
            return line;
        }

        // scrolls so that a line starts the window
        internal void TerPosLine2(object LineNo, bool MoveCaret)
        {
            int line = Math.Max(0, Math.Min(Convert.ToInt32(LineNo) - 1, e.TotalLines - 1));
            e.BeginLine = line;
            e.CurPage = GetCurPage(line);
            int y = SumPageScrHeight(0, e.CurPage) + e.text[line].y;
            e.TerWinOrgY = y;
            if (MoveCaret)
            {
                e.CurLine = line;
                e.CurCol = 0;
            }
            PaintTer();
        }

        // page mode: the thumb position (0..1000) picks the page shown
        internal void PgmPageVert(object ThumbPos)
        {
            int pos = Convert.ToInt32(ThumbPos);
            int total = SumPageScrHeight(0, Math.Max(e.TotalPages, 1));
            e.TerWinOrgY = MulDiv(pos, Math.Max(0, total - e.TerWinHeight), 1000);
            e.CurPage = 0;
            for (int y = GetScrPageHt(0); e.CurPage < e.TotalPages - 1 && y <= e.TerWinOrgY; y += GetScrPageHt(++e.CurPage)) ;
            e.CurLine = e.PageInfo[e.CurPage].FirstLine;
            e.CurCol = 0;
            PaintTer();
        }

        // print preview: the thumb position picks the page previewed
        internal void PreviewPageVert(object ThumbPos)
        {
            int pos = Convert.ToInt32(ThumbPos);
            e.PrtCurPage = Math.Min(Math.Max(e.TotalPages, 1) - 1, MulDiv(pos, Math.Max(e.TotalPages, 1), 1001));
            PaintTer();
        }

        internal System.Drawing.Point OurPointToClient(System.Drawing.Point pt) { return e.PointToClient(pt); }

        // the drag tabs of the current frame: small squares at its corners and side middles, drawn
        // when they are shown and the frame's area marked for repainting when they go
        internal void DrawDragFrameTabs()
        {
            if (e.frame == null || e.CurFrame < 0 || e.CurFrame >= e.TotalFrames) return;
            int left = e.frame[e.CurFrame].x - e.TerWinOrgX, top = e.frame[e.CurFrame].y - e.TerWinOrgY;
            int right = left + e.frame[e.CurFrame].width, bottom = top + e.frame[e.CurFrame].height;
            e.FrameTabsHilighted = !e.FrameTabsHilighted;
            if (e.FrameTabsHilighted && e.TerGr != null)
            {
                int size = TwipsToScrX(60);
                int[] xs = { left, (left + right) / 2, right }, ys = { top, (top + bottom) / 2, bottom };
                foreach (int x in xs)
                    foreach (int y in ys)
                        if (x != xs[1] || y != ys[1]) e.TerGr.FillRectangle(Brushes.Black, x - size / 2, y - size / 2, size, size);
            }
            e.DirtyRect.left = left;
            e.DirtyRect.top = top;
            e.DirtyRect.right = right;
            e.DirtyRect.bottom = bottom;
        }

        // a click on a cell frame selects the cell: true when the frame is a cell's
        internal bool HilightCellFrame(int FrameNo)
        {
            int cl = e.frame[FrameNo].CellId;
            if (cl <= 0 || !e.cell[cl].InUse) return false;
            int first = -1, last = -1;
            for (int i = 0; i < e.TotalLines; i++)
                if (e.text[i].cid == cl) { if (first < 0) first = i; last = i; }
            if (first < 0) return false;
            e.HilightType = HILIGHT_CHAR;
            e.HilightBegRow = first;
            e.HilightBegCol = 0;
            e.HilightEndRow = last;
            e.HilightEndCol = e.text[last].len;
            return true;
        }

        // selects the table column of the cell that holds a line
        internal bool HilightTableCol(object LineNo, bool unused, bool WithColCursor)
        {
            int line = Convert.ToInt32(LineNo), cl = e.text[line].cid;
            if (cl <= 0) return false;
            int col = GetCellColumn(cl, false), first = -1, last = -1;
            for (int i = 0; i < e.TotalLines; i++)
            {
                int c = e.text[i].cid;
                if (c > 0 && e.cell[c].level == e.cell[cl].level && GetCellColumn(c, false) == col)
                {
                    if (first < 0) first = i;
                    last = i;
                }
            }
            e.HilightType = HILIGHT_CHAR;
            e.HilightBegRow = first;
            e.HilightBegCol = 0;
            e.HilightEndRow = last;
            e.HilightEndCol = e.text[last].len;
            e.HilightWithColCursor = WithColCursor;
            return true;
        }

        // ---- html layout: pictures and rules no wider than the page

        internal void AdjustHtmlPictWidth()
        {
            int width = ScrToTwipsX(PageTextWidth());
            for (int i = 0; i < e.TotalFonts; i++)
            {
                if (!e.TerFont[i].InUse || !IsPictFont(i) || e.TerFont[i].PictWidth <= width) continue;
                e.TerFont[i].PictHeight = MulDiv(e.TerFont[i].PictHeight, width, e.TerFont[i].PictWidth);
                e.TerFont[i].PictWidth = width;
                SetPictSize(i, 0, 0, true);
            }
        }

        internal void AdjustHtmlRulerWidth()
        {
            int width = ScrToTwipsX(PageTextWidth());
            for (int i = 1; i < e.TotalParaFrames; i++)
                if (e.ParaFrame[i].InUse && e.ParaFrame[i].ShapeType == 0 && e.ParaFrame[i].width > width) e.ParaFrame[i].width = width;
        }

        // ---- printing

        // prints one line of text: the characters are drawn run by run in their fonts from x, the
        // baseline at y plus the line's ascent; lastChar gets the count of characters printed
        internal void PrintOneLine(int line, System.Drawing.Graphics gr, object NextX, int LineY, object LineText, object LineFmt, int count, int TextHeight, int above, object unused1, object pfmt, int unused2, int unused3, int below, object CurFrame, object PrtLeftMarg, object PageX, ushort[] CharWidth, bool unused4, int unused5, int unused6, int unused7, ref int lastChar)
        {
            char[] txt = (char[])LineText;
            ushort[] fmt = (ushort[])LineFmt;
            int x = Convert.ToInt32(NextX), y = LineY;
            for (int i = 0; i < count; )
            {
                int f = fmt[i], j = i;
                while (j < count && fmt[j] == f) j++;
                int len = j - i;
                while (len > 0 && lstrchr(e.BreakChars, txt[i + len - 1])) len--;
                MakeScrFont(f);
                int width = 0;
                for (int k = i; k < j; k++) width += CharWidth != null && k < CharWidth.Length ? CharWidth[k] : LwrCharWidth(f, false, txt[k]);
                if (len > 0 && gr != null && !IsPictFont(f))
                {
                    Color clr = IsSameColor(e.TerFont[f].TextColor, tc.CLR_AUTO) ? e.TextDefColor : e.TerFont[f].TextColor;
                    using (Brush b = new SolidBrush(clr))
                        gr.DrawString(new string(txt, i, len), e.TerFont[f].font, b, x, y + above - ScrToUnitY(e.TerFont[f].BaseHeight), MeasureFormat);
                }
                else if (IsPictFont(f) && gr != null && e.TerFont[f].image != null)
                    gr.DrawImage(e.TerFont[f].image, x, y + above - TwipsToUnitY(e.TerFont[f].PictHeight), TwipsToUnitX(e.TerFont[f].PictWidth), TwipsToUnitY(e.TerFont[f].PictHeight));
                x += width;
                i = j;
            }
            e.NextX = x;
            lastChar = count;
        }
    }
}

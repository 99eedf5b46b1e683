// The engine helpers on the paths that read RTF and DOCX and write DOCX.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SELVELOR
{
    internal partial class COp
    {
        // debug trace of the function being entered
        internal void dm(string name) { System.Diagnostics.Debug.WriteLine(name); }

        internal bool PrintError(int code, string msg)
        {
            System.Diagnostics.Debug.WriteLine("SELVELOR error " + code + ": " + msg);
            return false;
        }

        internal int strcmpi(string s1, string s2) { return string.Compare(s1 ?? "", s2 ?? "", StringComparison.OrdinalIgnoreCase); }

        internal int ToInt(string s)
        {
            int v;
            if (s == null) return 0;
            s = s.Trim();
            int n = 0;
            while (n < s.Length && (char.IsDigit(s[n]) || (n == 0 && (s[n] == '-' || s[n] == '+')))) n++;
            return int.TryParse(s.Substring(0, n), out v) ? v : 0;
        }

        internal double ToDouble(object o)
        {
            double v;
            return o != null && double.TryParse(o.ToString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        internal double UsaStrToDouble(string s) { return ToDouble(s); }

        internal Color ToColor(int rgb) { return Color.FromArgb(rgb & 0xFF, (rgb >> 8) & 0xFF, (rgb >> 16) & 0xFF); }
        internal Color ToColor(int r, int g, int b) { return Color.FromArgb(r & 0xFF, g & 0xFF, b & 0xFF); }
        internal int ToColorRef(Color c) { return c.R | (c.G << 8) | (c.B << 16); }
        internal bool IsSameColor(Color c1, Color c2) { return c1.ToArgb() == c2.ToArgb(); }

        internal int MulDiv(int a, int b, int c) { return c == 0 ? -1 : (int)Math.Round((long)a * b / (double)c); }
        internal void SwapInts(ref int a, ref int b) { int t = a; a = b; b = t; }
        internal int RoundInt(int val, int unit) { return unit == 0 ? val : (val + unit / 2) / unit * unit; }

        internal int InchesToTwips(float inches) { return (int)Math.Round(inches * 1440); }
        internal float TwipsToInches(int twips) { return twips / 1440f; }
        internal int EmuToTwips(int emu) { return (int)((long)emu * 1440 / 914400); }
        internal int PointsToTwips(object pt) { return (int)Math.Round(ToDouble(pt) * 20); }
        internal int InchesToMm(float inches) { return (int)Math.Round(inches * 25.4); }
        internal int TwipsToScrX(int twips) { return MulDiv(twips, e.ScrResX, 1440); }
        internal int TwipsToScrY(int twips) { return MulDiv(twips, e.ScrResY, 1440); }
        internal int ScrToTwipsX(int x) { return MulDiv(x, 1440, e.ScrResX); }
        internal int ScrToTwipsY(int y) { return MulDiv(y, 1440, e.ScrResY); }

        internal bool IsHexChar(char c) { return Uri.IsHexDigit(c); }
        internal int HexCharToInt(char c) { return Uri.IsHexDigit(c) ? Uri.FromHex(c) : 0; }
        internal bool IsNull(object o) { return o == null; }

        // the text between the first pair of double quotes, or the text itself when it has none
        internal string ExtractQuotedText(string s)
        {
            if (s == null) return "";
            int i = s.IndexOf('"');
            if (i < 0) return s.Trim();
            int j = s.IndexOf('"', i + 1);
            return j < 0 ? s.Substring(i + 1) : s.Substring(i + 1, j - i - 1);
        }

        internal void StripSlashes(string s, out string result) { result = s == null ? "" : s.Replace("\\\\", "\u0001").Replace("\\", "").Replace("\u0001", "\\"); }

        internal bool IsDefLangRtl() { return IsRtlLang(e.DefLang); }
        internal bool IsRtlLang(object lang) { int l = Convert.ToInt32(lang) & 0x3FF; return l == 0x01 || l == 0x0D || l == 0x20 || l == 0x29; }
        internal bool IsAsianLang(object lang) { int l = Convert.ToInt32(lang) & 0x3FF; return l == 0x04 || l == 0x11 || l == 0x12; }
        internal bool IsArabicChar(char c) { return c >= 0x0600 && c <= 0x06FF; }
        internal bool IsThaiChar(char c) { return c >= 0x0E00 && c <= 0x0E7F; }
        internal bool IsAccentChar(char c) { return c >= 0x0300 && c <= 0x036F; }

        // the section holding a line: a section break line ends its section
        internal int GetSection(int line)
        {
            int sect = 0;
            for (int i = 0; i < line && i < e.TotalLines; i++)
                if (e.text[i] != null && e.text[i].len > 0 && e.text[i].txt[e.text[i].len - 1] == tc.SECT_CHAR)
                    sect++;
            return sect < e.TotalSects ? sect : e.TotalSects - 1;
        }

        // the state of Shift, Ctrl or Alt (virtual keys 16, 17, 18) as user32's GetKeyState gives it: 0x8000 while down
        internal int GetKeyState(int key)
        {
            Keys mod = key == VK_SHIFT ? Keys.Shift : key == 17 ? Keys.Control : key == 18 ? Keys.Alt : Keys.None;
            return mod != Keys.None && (Control.ModifierKeys & mod) == mod ? 0x8000 : 0;
        }
        internal void MessageBeep(int type) { System.Media.SystemSounds.Beep.Play(); }

        // ---- lines: each line holds its characters, and their font ids or one font id (UniFmt) for all

        internal void FreeLine(int line) { e.text[line] = null; }

        // grows the line array so that it can hold count lines
        internal bool CheckLineLimit(object count)
        {
            int n = Convert.ToInt32(count);
            if (e.text.Length < n + 1)
                e.text = ReAlloc(e.text, Math.Max(n + 1, e.text.Length * 2));
            return true;
        }

        internal void InitLine(int line)
        {
            CheckLineLimit(line + 1);
            e.text[line] = new tc.ClsLinePtr();
            e.text[line].txt = new char[0];
        }

        // makes room for NewLen characters in a line, keeping the first characters
        internal void LineAlloc(int line, int OldLen, int NewLen)
        {
            if (e.text[line] == null) InitLine(line);
            tc.ClsLinePtr l = e.text[line];
            l.txt = ReAlloc(l.txt, NewLen);
            if (l.fmt != null) l.fmt = ReAlloc(l.fmt, NewLen + 1);
            l.len = NewLen;
        }

        // inserts count empty lines before ('B') or after ('A') a line, or deletes count lines from it ('D')
        internal int MoveLineArrays(int line, int count, char dir)
        {
            if (dir == 'D')
            {
                count = Math.Min(count, e.TotalLines - line);
                Array.Copy(e.text, line + count, e.text, line, e.TotalLines - line - count);
                e.TotalLines -= count;
                for (int i = e.TotalLines; i < e.TotalLines + count; i++) e.text[i] = null;
                return line;
            }
            if (dir == 'A') line++;
            CheckLineLimit(e.TotalLines + count);
            Array.Copy(e.text, line, e.text, line + count, e.TotalLines - line);
            e.TotalLines += count;
            for (int i = line; i < line + count; i++) InitLine(i);
            return line;
        }

        // inserts count characters before ('B') or after ('A') a column, or deletes count characters at it ('D')
        internal void MoveLineData(int line, int col, int count, char dir)
        {
            tc.ClsLinePtr l = e.text[line];
            int len = l.len;
            if (dir == 'D')
            {
                count = Math.Min(count, len - col);
                Array.Copy(l.txt, col + count, l.txt, col, len - col - count);
                if (l.fmt != null) Array.Copy(l.fmt, col + count, l.fmt, col, len - col - count);
                l.len = len - count;
                return;
            }
            if (dir == 'A') col++;
            if (col > len) col = len;
            char[] txt = new char[len + count];
            Array.Copy(l.txt, txt, col);
            Array.Copy(l.txt, col, txt, col + count, len - col);
            l.txt = txt;
            if (l.fmt != null)
            {
                ushort[] fmt = new ushort[len + count];
                Array.Copy(l.fmt, fmt, col);
                Array.Copy(l.fmt, col, fmt, col + count, len - col);
                for (int i = col; i < col + count; i++) fmt[i] = col > 0 ? fmt[col - 1] : (col + count < fmt.Length ? fmt[col + count] : (ushort)0);
                l.fmt = fmt;
            }
            l.len = len + count;
        }

        // the font id of each character of a line (made from UniFmt when the line has one font)
        internal ushort[] OpenCfmt(int line)
        {
            ExpandCfmt(line);
            return e.text[line].fmt;
        }

        internal void CloseCfmt(int line) { CompressCfmt(line); }

        internal void ExpandCfmt(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            if (l.fmt == null || l.fmt.Length < l.len + 1)
            {
                // one spare entry: loops over a line may look at the entry just past its end
                ushort[] fmt = new ushort[l.len + 1];
                for (int i = 0; i < fmt.Length; i++) fmt[i] = l.fmt != null && i < l.fmt.Length ? l.fmt[i] : l.UniFmt;
                l.fmt = fmt;
            }
        }

        // a line whose characters all have one font keeps the font id in UniFmt
        internal void CompressCfmt(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            if (l.fmt == null || l.len == 0) return;
            for (int i = 1; i < l.len; i++)
                if (l.fmt[i] != l.fmt[0]) return;
            l.UniFmt = l.fmt[0];
            l.fmt = null;
        }

        internal int GetCurCfmt(int line, int col)
        {
            if (line < 0 || line >= e.TotalLines || e.text[line] == null) return 0;
            tc.ClsLinePtr l = e.text[line];
            if (l.fmt == null) return l.UniFmt;
            if (col >= l.len) col = l.len - 1;
            return col < 0 ? 0 : l.fmt[col];
        }

        internal char GetCurChar(object line, object col)
        {
            int ln = Convert.ToInt32(line), c = Convert.ToInt32(col);
            if (ln < 0 || ln >= e.TotalLines || e.text[ln] == null || c < 0 || c >= e.text[ln].len) return (char)0;
            return e.text[ln].txt[c];
        }

        // the line's tabw type holds its line-info bits
        internal bool LineInfo(int line, int mask) { return e.text[line] != null && e.text[line].tabw != null && True(e.text[line].tabw.type & mask); }

        internal bool AllocTabw(int line)
        {
            if (e.text[line].tabw == null) e.text[line].tabw = new tc.StrTabw();
            return true;
        }

        internal void FreeTabw(int line) { e.text[line].tabw = null; }

        // ---- fonts

        internal void ExpandFontTable(int count)
        {
            if (count <= e.MaxFonts) return;
            e.TerFont = ReAlloc(e.TerFont, count);
            e.MaxFonts = count;
        }

        internal void InitTerObject(int font) { e.TerFont[font] = new tc.StrFont(); }

        // makes the screen font of a font id and, for output in units (screen false, or while
        // printing), its font there: the same font, its heights in units; false when none is made
        internal bool CreateOneFont(object gr, int font, bool screen)
        {
            MakeScrFont(font);
            if (!screen || e.InPrinting)
            {
                if (e.PrtFont == null || e.PrtFont.Length <= font) e.PrtFont = ReAlloc(e.PrtFont, e.MaxFonts);
                e.PrtFont[font].font = e.TerFont[font].font;
                e.PrtFont[font].hFont = e.TerFont[font].hFont;
                e.PrtFont[font].height = ScrToUnitY(e.TerFont[font].height);
                e.PrtFont[font].BaseHeight = ScrToUnitY(e.TerFont[font].BaseHeight);
                e.PrtFont[font].gr = gr as System.Drawing.Graphics;
            }
            return e.TerFont[font].font != null || IsPictFont(font);
        }

        internal bool IsSameStoryIds(object a, object b) { return string.Equals((string)a ?? "", (string)b ?? ""); }
        internal bool IsSameFieldCode(object a, object b) { return string.Equals((string)a ?? "", (string)b ?? ""); }

        internal void ExpandSectArray(int count)
        {
            int n = count < 0 ? e.MaxSects + 1 : count;
            if (n <= e.MaxSects) return;
            e.TerSect = ReAlloc(e.TerSect, n);
            e.TerSect1 = ReAlloc(e.TerSect1, n);
            e.MaxSects = n;
        }

        // whether the face name stands as it is; a name is cleared of a trailing charset word
        // (Arial Cyr) only when this stays false, which without the installed font list it does
        internal void GetCharSet(object gr, object face, ref bool found) { found = false; }

        internal void FarMove(char[] src, char[] dst, int len) { Array.Copy(src, dst, len); }

        // ---- tables of formats: an entry equal to the wanted one is shared, else a new one is added

        // field-by-field equality of two format entries; arrays compare by their elements
        internal static bool SameEntry(object a, object b)
        {
            if (a == null || b == null) return a == b;
            if (a.GetType() != b.GetType()) return false;
            if (a is string || a.GetType().IsPrimitive || a is Color || a is tc.FlagWord) return a.Equals(b);
            if (a is tc.ClsDateTime) return tc.ClsDateTime.Same((tc.ClsDateTime)a, (tc.ClsDateTime)b);
            if (a is Array)
            {
                Array x = (Array)a, y = (Array)b;
                if (x.Length != y.Length) return false;
                for (int i = 0; i < x.Length; i++)
                    if (!SameEntry(x.GetValue(i), y.GetValue(i))) return false;
                return true;
            }
            if (!a.GetType().IsValueType) return ReferenceEquals(a, b);
            foreach (System.Reflection.FieldInfo f in a.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (!SameEntry(f.GetValue(a), f.GetValue(b))) return false;
            return true;
        }

        internal int FindOrAdd<T>(ref T[] table, ref int total, T item, int first)
        {
            for (int i = first; i < total; i++)
                if (SameEntry(table[i], item)) return i;
            if (total >= table.Length) table = ReAlloc(table, table.Length * 2 + 1);
            table[total] = item;
            return total++;
        }

        internal int NewTabId(int CurId, object tab)
        {
            int total = e.TotalTabs;
            int id = FindOrAdd(ref e.TerTab, ref total, ((tc.StrTab)tab).Copy(), 0);
            e.TotalTabs = total;
            return id;
        }

        internal int NewBltId(int CurId, object blt)
        {
            int total = e.TotalBlts;
            int id = FindOrAdd(ref e.TerBlt, ref total, (tc.StrBlt)blt, 0);
            e.TotalBlts = total;
            return id;
        }

        // the readers give the indents in twips; the painter draws with their screen pixels
        internal int NewParaId2(int CurId, object pfmt)
        {
            int total = e.TotalPfmts;
            tc.StrPfmt p = ((tc.StrPfmt)pfmt).Copy();
            p.LeftIndent = TwipsToScrX(p.LeftIndentTwips);
            p.RightIndent = TwipsToScrX(p.RightIndentTwips);
            p.FirstIndent = TwipsToScrX(p.FirstIndentTwips);
            int id = FindOrAdd(ref e.PfmtId, ref total, p, 0);
            e.TotalPfmts = total;
            return id;
        }

        // ---- slots: an unused entry is taken again, else the table grows by one

        private int Slot<T>(ref T[] table, ref int total, Func<T, bool> InUse)
        {
            for (int i = 1; i < total; i++)
                if (!InUse(table[i])) { table[i] = default(T); return i; }
            if (total < 1) total = 1;
            if (total >= table.Length) table = ReAlloc(table, table.Length * 2 + 1);
            table[total] = default(T);
            return total++;
        }

        internal int GetTableRowSlot()
        {
            int total = e.TotalTableRows;
            int i = Slot(ref e.TableRow, ref total, r => r.InUse);
            e.TotalTableRows = total;
            if (e.TableAux.Length < e.TableRow.Length) e.TableAux = ReAlloc(e.TableAux, e.TableRow.Length);
            e.TableAux[i] = new tc.StrTableAux();
            e.TableRow[i].init();
            e.TableRow[i].InUse = true;
            return i;
        }

        internal int GetCellSlot(bool init)
        {
            int total = e.TotalCells;
            int i = Slot(ref e.cell, ref total, c => c.InUse);
            e.TotalCells = total;
            if (e.CellAux.Length < e.cell.Length) e.CellAux = ReAlloc(e.CellAux, e.cell.Length);
            e.CellAux[i] = new tc.StrCellAux();
            e.cell[i].init();
            e.cell[i].InUse = true;
            return i;
        }

        internal int GetParaFrameSlot()
        {
            int total = e.TotalParaFrames;
            int i = Slot(ref e.ParaFrame, ref total, f => f.InUse);
            e.TotalParaFrames = total;
            e.ParaFrame[i].InUse = true;
            return i;
        }

        internal int GetStyleIdSlot()
        {
            int total = e.TotalSID;
            int i = Slot(ref e.StyleId, ref total, s => s.InUse);
            e.TotalSID = total;
            return i;
        }

        internal int GetListSlot()
        {
            int total = e.TotalLists;
            int i = Slot(ref e.list, ref total, l => l.InUse);
            e.TotalLists = total;
            e.list[i].InUse = true;
            return i;
        }

        internal int GetListOrSlot()
        {
            int total = e.TotalListOr;
            int i = Slot(ref e.ListOr, ref total, l => l.InUse);
            e.TotalListOr = total;
            e.ListOr[i].InUse = true;
            return i;
        }

        internal int GetTagSlot()
        {
            int total = e.TotalCharTags;
            int i = Slot(ref e.CharTag, ref total, t => t.InUse);
            e.TotalCharTags = total;
            e.CharTag[i].InUse = true;
            return i;
        }

        // the page size of each section, from its paper size and orientation
        internal void SetSectPageSize()
        {
            for (int i = 0; i < e.TotalSects; i++)
            {
                if (e.TerSect[i].PprWidth <= 0 || e.TerSect[i].PprHeight <= 0) continue;
                float w = e.TerSect[i].PprWidth, h = e.TerSect[i].PprHeight;
                if (!e.TerSect[i].IsPortrait) { float t = w; w = h; h = t; }
                e.TerSect1[i].PgWidth = w;
                e.TerSect1[i].PgHeight = h;
            }
        }

        // the toolbar shows the current font and paragraph: it is drawn again when the control has one
        internal void UpdateToolBar(bool force) { if (e.TerArg.ToolBar) { e.Invalidate(); if (force) e.Update(); } }

        // the lines are put on pages by the layout engine
        internal void RequestPagination(bool force) { PaginateLines(); }

        // the characters that mark the end of a header or footer line
        internal bool IsHdrFtrChar(char c)
        {
            return c == tc.PHA_HEADER || c == tc.PHA_FOOTER || c == tc.PHA_FP_FIRST || c == tc.PHA_FP_FDR_FIRST
                || c == tc.PHA_FP_LEFT || c == tc.PHA_FP_FDR_LEFT || c == tc.PHA_FP_PAGE || c == tc.PHA_FP_FDR_PAGE;
        }

        // a header or footer mark line takes the line flag of its kind (header, first page, right, left; footer the same)
        internal void SetHdrFtrLineFlags(int line, char c)
        {
            int kind = Array.IndexOf(new char[] { tc.PHA_HEADER, tc.PHA_FP_FIRST, tc.PHA_FP_PAGE, tc.PHA_FP_LEFT, tc.PHA_FOOTER, tc.PHA_FP_FDR_FIRST, tc.PHA_FP_FDR_PAGE, tc.PHA_FP_FDR_LEFT }, c);
            if (kind >= 0)
                e.text[line].flags |= new int[] { tc.tagLFlag.HDR, tc.tagLFlag.FHDR, tc.tagLFlag.RHDR, tc.tagLFlag.LHDR, tc.tagLFlag.FTR, tc.tagLFlag.FFTR, tc.tagLFlag.RFTR, tc.tagLFlag.LFTR }[kind];
        }

        internal bool lstrchr(object str, char c) { return str != null && c != 0 && ((string)str).IndexOf(c) >= 0; }

        // ---- tables: a row holds a chain of cells (FirstCell .. LastCell through NextCell/PrevCell)

        // links a cell into a row after ('A') or before ('B') another cell; 0 as the other cell means
        // the start ('A') or the end ('B') of the row
        internal void InsertCell(int NewCell, int CurCell, int row, char dir)
        {
            e.cell[NewCell].row = row;
            int prev, next;
            if (dir == 'B')
            {
                next = CurCell;
                prev = CurCell > 0 ? e.cell[CurCell].PrevCell : e.TableRow[row].LastCell;
            }
            else
            {
                prev = CurCell;
                next = CurCell > 0 ? e.cell[CurCell].NextCell : e.TableRow[row].FirstCell;
            }
            e.cell[NewCell].PrevCell = prev;
            e.cell[NewCell].NextCell = next;
            if (prev > 0) e.cell[prev].NextCell = NewCell; else e.TableRow[row].FirstCell = NewCell;
            if (next > 0) e.cell[next].PrevCell = NewCell; else e.TableRow[row].LastCell = NewCell;
        }

        internal void CopyCell(int src, int dst)
        {
            e.cell[dst] = e.cell[src].Copy();
            e.CellAux[dst] = e.CellAux[src];
        }

        // unlinks a cell from its row and frees it; the cell keeps its own NextCell so that a loop
        // over the row can go on from it
        internal void RemoveCell(int cl)
        {
            int row = e.cell[cl].row, prev = e.cell[cl].PrevCell, next = e.cell[cl].NextCell;
            if (prev > 0) e.cell[prev].NextCell = next; else if (row >= 0) e.TableRow[row].FirstCell = next;
            if (next > 0) e.cell[next].PrevCell = prev; else if (row >= 0) e.TableRow[row].LastCell = prev;
            e.cell[cl].InUse = false;
        }

        // a font slot for a picture or another object
        internal int FindOpenSlot()
        {
            int i;
            for (i = 1; i < e.TotalFonts; i++)
                if (!e.TerFont[i].InUse) break;
            if (i == e.TotalFonts)
            {
                if (e.TotalFonts >= e.MaxFonts) ExpandFontTable(e.MaxFonts + e.MaxFonts / 3 + 1);
                e.TotalFonts++;
            }
            InitTerObject(i);
            e.TerFont[i].InUse = true;
            return i;
        }

        // the screen size of a picture; 0 keeps the size the picture has in twips
        internal void SetPictSize(int pict, int height, int width, bool ScrSize)
        {
            if (height <= 0) height = TwipsToScrY(e.TerFont[pict].PictHeight);
            if (width <= 0) width = TwipsToScrX(e.TerFont[pict].PictWidth);
            e.TerFont[pict].height = e.TerFont[pict].BaseHeight = height;
            e.TerFont[pict].CharWidth = new int[25];
            e.TerFont[pict].CharWidth[24] = width;      // the painter reads it at the picture character's index
        }

        // printing works in twips: the picture's twips size follows the screen size it was given
        internal void XlateSizeForPrt(int pict)
        {
            e.TerFont[pict].PictHeight = ScrToTwipsY(e.TerFont[pict].height);
            if (e.TerFont[pict].CharWidth != null && e.TerFont[pict].CharWidth.Length > 24)
                e.TerFont[pict].PictWidth = ScrToTwipsX(e.TerFont[pict].CharWidth[24]);
        }

        // a style with the default font and no paragraph settings
        internal tc.StrStyleId NewStyleId()
        {
            tc.StrStyleId s = new tc.StrStyleId();
            s.TypeFace = e.TerArg.FontTypeFace;
            s.TwipsSize = e.TerArg.PointSize * 20;
            s.TextColor = tc.CLR_AUTO;
            s.TextBkColor = tc.CLR_WHITE;
            s.UlineColor = tc.CLR_AUTO;
            s.ParaBkColor = tc.CLR_WHITE;
            s.ParaBorderColor = tc.CLR_AUTO;
            s.BasedOn = -1;
            return s;
        }

        // a picture object made from an image: a font slot with the picture style bit (0x80);
        // width and height 0 take the image's own size
        internal int PictFromImage(Image image, int align, bool embed, string file)
        {
            int pict = FindOpenSlot();
            e.TerFont[pict].style = 0x80;
            e.TerFont[pict].image = image;
            e.TerFont[pict].ImageType = image.RawFormat.Guid;
            e.TerFont[pict].PictFile = file;
            e.TerFont[pict].bmWidth = image.Width;
            e.TerFont[pict].bmHeight = image.Height;
            float dpiX = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96;
            float dpiY = image.VerticalResolution > 0 ? image.VerticalResolution : 96;
            e.TerFont[pict].PictWidth = e.TerFont[pict].OrigPictWidth = (int)Math.Round(image.Width * 1440 / dpiX);
            e.TerFont[pict].PictHeight = e.TerFont[pict].OrigPictHeight = (int)Math.Round(image.Height * 1440 / dpiY);
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                e.TerFont[pict].PictData = ms.ToArray();
            }
            SetPictSize(pict, 0, 0, true);
            return pict;
        }

        // ---- DOCX writing: the current part's bytes are in rtf.ByteBuf up to rtf.BufIndex

        internal bool PutXmlByte(object output, byte b)
        {
            tc.ClsRtfOut rtf = (tc.ClsRtfOut)output;
            if (rtf.ByteBuf == null || rtf.BufIndex >= rtf.ByteBuf.Length)
            {
                rtf.BufLen = Math.Max(1024, rtf.BufIndex * 2);
                rtf.ByteBuf = ReAlloc(rtf.ByteBuf, rtf.BufLen);
            }
            rtf.ByteBuf[rtf.BufIndex++] = b;
            return true;
        }

        // the cell at a nesting level that holds a line (line >= 0) or a cell (-cell); 0 when none
        internal int LevelCell(int level, int LineOrCell)
        {
            int cl = LineOrCell < 0 ? -LineOrCell : e.text[LineOrCell].cid;
            while (cl > 0 && e.cell[cl].level > level)
                cl = e.cell[cl].ParentCell;
            return cl > 0 && e.cell[cl].level == level ? cl : 0;
        }

        // the nesting level of the cell holding a line; -1 outside tables
        internal int TableLevel(int line)
        {
            int cl = e.text[line].cid;
            return cl > 0 ? e.cell[cl].level : -1;
        }

        // whether a line ends in a paragraph, cell, row, section, page, column or line break
        internal bool LineEndsInBreak(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            return l.len > 0 && lstrchr(e.BreakChars, l.txt[l.len - 1]);
        }

        // Joins the pieces the readers put in separate lines, so that each line runs up to its
        // break character; lines of different cells or frames stay apart. The paragraphs are then
        // split again into lines that fit their page or cell width (WrapLines).
        internal void WordWrap(int FirstLine, int count)
        {
            int last = Math.Min(e.TotalLines, FirstLine + count) - 1;
            for (int i = Math.Max(FirstLine, 0); i <= last; i++)
            {
                int j = i;
                while (j < last && !LineEndsInBreak(j) && e.text[j + 1].cid == e.text[i].cid && e.text[j + 1].fid == e.text[i].fid)
                    j++;
                if (j == i) continue;
                int len = 0;
                for (int k = i; k <= j; k++) len += e.text[k].len;
                char[] txt = new char[len];
                ushort[] fmt = new ushort[len + 1];
                int pos = 0, flags = 0, flags2 = 0;
                int[] tag = null;   // the character tags (bookmarks) of the pieces
                for (int k = i; k <= j; k++)
                {
                    tc.ClsLinePtr l = e.text[k];
                    ushort[] cfmt = OpenCfmt(k);
                    Array.Copy(l.txt, 0, txt, pos, l.len);
                    Array.Copy(cfmt, 0, fmt, pos, l.len);
                    if (l.tag != null) { if (tag == null) tag = new int[len]; Array.Copy(l.tag, 0, tag, pos, Math.Min(l.len, l.tag.Length)); }
                    pos += l.len;
                    flags |= l.flags;
                    flags2 |= l.flags2;
                }
                tc.ClsLinePtr first = e.text[i], end = e.text[j];
                first.txt = txt;
                first.fmt = fmt;
                first.len = len;
                first.flags = flags;
                first.flags2 = flags2;
                first.tag = tag;
                first.tabw = end.tabw;
                first.pfmt = end.pfmt;
                CompressCfmt(i);
                MoveLineArrays(i + 1, j - i, 'D');
                last -= j - i;
            }
            WrapLines(FirstLine, last);
        }
    }
}

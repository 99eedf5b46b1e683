// Written for issue 7 (editing): undo, inserting and deleting text, table cells and rows, fields,
// lists, tracked changes, and the small text-output calls the drawing code makes.
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        // the text colour SetTextColor gives the next ExtTextOut/TextOut calls
        private System.Drawing.Color CurTextColor = System.Drawing.Color.Black;

        // the GDI path calls StrokeAndFillPath makes
        private static class PathGdi
        {
            [DllImport("gdi32.dll")] internal static extern bool StrokeAndFillPath(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern bool StrokePath(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern bool FillPath(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateSolidBrush(int color);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreatePen(int style, int width, int color);
            [DllImport("gdi32.dll")] internal static extern IntPtr GetStockObject(int obj);
            internal const int NULL_PEN = 8, NULL_BRUSH = 5;
        }

        // an int argument passed as object: an int, a flag word or any other number
        internal static int ArgInt(object o) { return o is tc.FlagWord ? (int)(tc.FlagWord)o : Convert.ToInt32(o); }

        // a free reviewer slot (slot 0 is the anonymous reviewer)
        internal int GetReviewerSlot()
        {
            int i;
            for (i = 1; i < e.TotalReviewers; i++)
                if (e.reviewer[i].name == null) break;
            if (i == e.TotalReviewers)
            {
                if (e.TotalReviewers >= e.reviewer.Length)
                    e.reviewer = ReAlloc(e.reviewer, e.reviewer.Length * 2 + 1);
                e.TotalReviewers++;
            }
            e.reviewer[i] = new tc.StrReviewer();
            e.reviewer[i].name = "";
            e.reviewer[i].InsColor = e.reviewer[i].DelColor = e.reviewer[i].FmtColor = tc.CLR_AUTO;
            return i;
        }

        // a date field's text in its \@ picture (Word's M/d/yyyy, dddd, MMMM, AM/PM ...); date < 0 is now,
        // otherwise the days since 1899-12-30 as an OLE date
        internal void GetDateString(string format, out string result, int date)
        {
            DateTime dt = date < 0 ? DateTime.Now : DateTime.FromOADate(date);
            string fmt = format ?? "";
            int at = fmt.IndexOf("\\@");
            if (at >= 0) fmt = fmt.Substring(at + 2);
            fmt = ExtractQuotedText(fmt.Trim());
            if (fmt.Length == 0) fmt = "M/d/yyyy";
            fmt = fmt.Replace("am/pm", "tt").Replace("AM/PM", "tt").Replace("am/PM", "tt");
            if (fmt.Length == 1) fmt = "%" + fmt;      // one letter is a picture, not a standard format
            try
            {
                result = dt.ToString(fmt, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (FormatException)
            {
                result = dt.ToShortDateString();
            }
        }

        // draws len characters at x,y in the current text colour and font; dx gives each character's advance
        internal void ExtTextOut(System.Drawing.Graphics p0, int p1, int p2, int p3, char[] p4, int p5, int[] p6)
        {
            if (p0 == null || p4 == null || p5 <= 0) return;
            System.Drawing.Font font = e.TerCurFont ?? System.Windows.Forms.Control.DefaultFont;
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(CurTextColor))
            {
                if (p6 == null)
                {
                    p0.DrawString(new string(p4, 0, Math.Min(p5, p4.Length)), font, brush, p1, p2, System.Drawing.StringFormat.GenericTypographic);
                    return;
                }
                int x = p1;
                for (int i = 0; i < p5 && i < p4.Length; i++)
                {
                    p0.DrawString(p4[i].ToString(), font, brush, x, p2, System.Drawing.StringFormat.GenericTypographic);
                    x += i < p6.Length ? p6[i] : 0;
                }
            }
        }

        // as above, first filling the rectangle (ETO_OPAQUE) with the background colour; non-zero when done
        internal int ExtTextOut(System.Drawing.Graphics p0, int p1, int p2, int p3, object p4, char[] p5, int p6, int[] p7)
        {
            if (p0 == null) return 0;
            if (True(p3 & tc.ETO_OPAQUE) && p4 is RECT)
            {
                RECT r = (RECT)p4;
                System.Drawing.Color bk = e.CurBackColor.IsEmpty ? e.TextDefBkColor : e.CurBackColor;
                if (bk.IsEmpty) bk = System.Drawing.Color.White;
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(bk))
                    p0.FillRectangle(brush, r.left, r.top, r.right - r.left, r.bottom - r.top);
            }
            ExtTextOut(p0, p1, p2, p3, p5, p6, p7);
            return 1;
        }

        // sets the text colour and returns the one before
        internal System.Drawing.Color SetTextColor(System.Drawing.Graphics p0, System.Drawing.Color p1)
        {
            System.Drawing.Color old = CurTextColor;
            CurTextColor = p1;
            return old;
        }

        internal void TextOut(System.Drawing.Graphics p0, int p1, int p2, string p3, int p4)
        {
            if (p3 == null) return;
            ExtTextOut(p0, p1, p2, 0, p3.ToCharArray(), Math.Min(p4, p3.Length), null);
        }

        // frees the drag objects whose type lies from FirstType to LastType
        internal void DeleteDragObjects(int p0, int p1)
        {
            if (e.DragObj == null) return;
            for (int i = 0; i < e.DragObj.Length; i++)
                if (e.DragObj[i].InUse && e.DragObj[i].type >= p0 && e.DragObj[i].type <= p1)
                    e.DragObj[i].InUse = false;
        }

        // whether a font id's text is hidden (style bit 64) and hidden text is not shown
        internal bool HiddenText(int p0)
        {
            if (p0 < 0 || p0 >= e.TotalFonts) return false;
            return True(e.TerFont[p0].style & 64) && !e.ShowParaMark;
        }

        internal void DeleteObject(IntPtr p0)
        {
            if (p0 != IntPtr.Zero) Win32.DeleteObject(p0);
        }

        // the screen row arrays hold at least count rows
        internal void ExpandRowArrays(int p0)
        {
            int n = Math.Max(p0 + 1, e.MaxLinesPerWin);
            if (e.RowX == null || e.RowX.Length < n) e.RowX = ReAlloc(e.RowX, n + n / 2);
            if (e.RowY == null || e.RowY.Length < n) e.RowY = ReAlloc(e.RowY, n + n / 2);
            if (e.RowHeight == null || e.RowHeight.Length < n) e.RowHeight = ReAlloc(e.RowHeight, n + n / 2);
            if (e.MaxLinesPerWin < n) e.MaxLinesPerWin = n;
        }

        internal System.Drawing.Color GetTextColor(System.Drawing.Graphics p0) { return CurTextColor; }

        // ---- undo: each record keeps its undo reference (records of one reference are undone together)

        internal static tc.ClsLinePtr CopyLine(tc.ClsLinePtr l)
        {
            tc.ClsLinePtr c = new tc.ClsLinePtr();
            c.len = l.len; c.cid = l.cid; c.flags = l.flags; c.pfmt = l.pfmt; c.tabw = l.tabw; c.fid = l.fid;
            c.flags2 = l.flags2; c.x = l.x; c.y = l.y; c.page = l.page; c.UniFmt = l.UniFmt; c.height = l.height;
            if (l.txt != null) c.txt = (char[])l.txt.Clone();
            if (l.fmt != null) c.fmt = (ushort[])l.fmt.Clone();
            if (l.tag != null) c.tag = (int[])l.tag.Clone();
            return c;
        }

        // Records an undo step for the block BegRow,BegCol .. EndRow,EndCol (EndCol included). Types
        // 'I' and 'S' are saved after the text was inserted: undo removes the block. Other types
        // ('D' before a deletion, 'T' before table rows are pasted over, 'F' before formatting)
        // keep the paragraphs holding the block as they are now: undo puts them back.
        internal void SaveUndo(int p0, int p1, int p2, int p3, char p4)
        {
            if (e.InUndo || p0 < 0 || p0 >= e.TotalLines) return;
            if (p2 >= e.TotalLines) p2 = e.TotalLines - 1;
            if (p2 < p0) p2 = p0;
            if (e.undo == null) e.undo = new tc.StrUndo[20];
            if (e.UndoCount >= e.undo.Length) e.undo = ReAlloc(e.undo, e.undo.Length * 2);
            tc.StrUndo u = new tc.StrUndo();
            u.type = p4;
            u.UndoRef = e.UndoRef;
            u.BegPos = RowColToAbs(p0, p1);
            u.EndPos = RowColToAbs(p2, p3);
            if (p4 != 'I' && p4 != 'S')
            {
                int first = p0, last = p2;
                while (first > 0 && !LineEndsInBreak(first - 1)) first--;
                while (last < e.TotalLines - 1 && !LineEndsInBreak(last)) last++;
                u.FirstLine = first;
                u.TotalLines = e.TotalLines;
                u.lines = new tc.ClsLinePtr[last - first + 1];
                for (int i = first; i <= last; i++) u.lines[i - first] = CopyLine(e.text[i]);
            }
            e.undo[e.UndoCount++] = u;
            if (p4 != 'R') e.RedoText.Clear();      // a new change ends what can be redone
            e.TerArg.modified++;
        }

        // undoes the last group of records that share an undo reference; false when there is none
        internal bool UndoLast()
        {
            if (e.UndoCount == 0) return false;
            int UndoRef = e.undo[e.UndoCount - 1].UndoRef;
            e.InUndo = true;
            while (e.UndoCount > 0 && e.undo[e.UndoCount - 1].UndoRef == UndoRef)
            {
                tc.StrUndo u = e.undo[--e.UndoCount];
                e.CurUndoType = u.type;
                if (u.lines == null)
                    DeleteTextBlock(u.BegPos, u.EndPos + 1, true);
                else
                {
                    int count = u.lines.Length + e.TotalLines - u.TotalLines;
                    MoveLineArrays(u.FirstLine, Math.Max(0, count), 'D');
                    MoveLineArrays(u.FirstLine, u.lines.Length, 'B');
                    for (int i = 0; i < u.lines.Length; i++) e.text[u.FirstLine + i] = CopyLine(u.lines[i]);
                    RepairTable(false);
                }
                AbsToRowCol(u.BegPos, out e.CurLine, out e.CurCol);
                e.undo[e.UndoCount] = new tc.StrUndo();
            }
            e.InUndo = false;
            e.CurUndoType = 0;
            e.HilightType = 0;
            e.TerArg.modified++;
            return true;
        }

        // whether the characters at BegPos..EndPos (excluded) cover whole table rows, or lie outside tables
        private bool CoversWholeRows(int r1, int c1, int r2, int c2)
        {
            if (c1 != 0) return false;
            bool StartsRow = r1 == 0 || e.text[r1 - 1].cid == 0 || LevelCell(0, r1 - 1) != LevelCell(0, r1) && e.text[r1 - 1].len > 0 && e.text[r1 - 1].txt[e.text[r1 - 1].len - 1] == tc.TABLE_CHAR;
            if (e.text[r1].cid == 0 && (r1 == 0 || e.text[r1 - 1].cid == 0)) StartsRow = true;
            int last = c2 == 0 ? r2 - 1 : r2;
            if (last < r1 || (c2 != 0 && c2 < e.text[r2].len)) return false;
            tc.ClsLinePtr l = e.text[last];
            bool EndsRow = l.cid == 0 || (l.len > 0 && l.txt[l.len - 1] == tc.TABLE_CHAR);
            return StartsRow && EndsRow;
        }

        // Deletes the characters from BegPos to EndPos (excluded). Cell and row ends, and the break
        // that ends the text next to a table, stay unless all is set or the block covers whole
        // rows, so that a block across cells empties them. The
        // lines left without a break are joined to the next line of the same cell.
        internal void DeleteTextBlock(int BegPos, int EndPos, bool all)
        {
            int r1, c1, r2, c2;
            int total = RowColToAbs(e.TotalLines - 1, e.text[e.TotalLines - 1].len - (LineEndsInBreak(e.TotalLines - 1) ? 1 : 0));
            if (EndPos > total) EndPos = total;     // the last paragraph mark stays
            if (EndPos <= BegPos) return;
            AbsToRowCol(BegPos, out r1, out c1);
            AbsToRowCol(EndPos, out r2, out c2);
            if (!all) all = CoversWholeRows(r1, c1, r2, c2);
            for (int r = r2; r >= r1; r--)
            {
                tc.ClsLinePtr l = e.text[r];
                int from = r == r1 ? c1 : 0, to = r == r2 ? c2 : l.len;
                if (to <= from) continue;
                ushort[] fmt = OpenCfmt(r);
                int n = 0;
                char[] txt = new char[l.len];
                ushort[] nf = new ushort[l.len + 1];
                for (int i = 0; i < l.len; i++)
                {
                    // the break before a table, or after one, stays too: the lines cannot be joined
                    bool keep = i < from || i >= to || (!all && (l.txt[i] == e.CellChar || l.txt[i] == tc.TABLE_CHAR
                        || (i == l.len - 1 && r + 1 < e.TotalLines && e.text[r + 1].cid != l.cid && lstrchr(e.BreakChars, l.txt[i]))));
                    if (!keep) continue;
                    txt[n] = l.txt[i];
                    nf[n++] = fmt[i];
                }
                if (n > 0) nf[n] = nf[n - 1];
                l.txt = txt;
                l.fmt = nf;
                l.len = n;
            }
            for (int r = Math.Min(r2, e.TotalLines - 1); r >= r1; r--)
            {
                if (e.text[r].len == 0 && e.TotalLines > 1)
                {
                    MoveLineArrays(r, 1, 'D');
                    continue;
                }
                if (LineEndsInBreak(r) || r + 1 >= e.TotalLines || e.text[r + 1].cid != e.text[r].cid || e.text[r + 1].fid != e.text[r].fid)
                {
                    CompressCfmt(r);
                    continue;
                }
                tc.ClsLinePtr a = e.text[r], b = e.text[r + 1];
                ushort[] fa = OpenCfmt(r), fb = OpenCfmt(r + 1);
                int len = a.len;
                LineAlloc(r, len, len + b.len);
                ushort[] fmt = new ushort[len + b.len + 1];
                Array.Copy(fa, fmt, len);
                Array.Copy(b.txt, 0, a.txt, len, b.len);
                Array.Copy(fb, 0, fmt, len, b.len + 1);
                a.fmt = fmt;
                a.pfmt = b.pfmt;
                a.tabw = b.tabw;
                CompressCfmt(r);
                MoveLineArrays(r + 1, 1, 'D');
            }
            if (all) RepairTable(false);
            if (e.TerArg.WordWrap) WordWrap(Math.Max(0, Math.Min(r1, e.TotalLines - 1) - 1), 3);
        }

        // Inserts text at line/col in font FontId; a CR, LF or CR LF starts a new paragraph whose
        // lines keep the cell, frame and paragraph ids of the line. Returns the position after the text.
        internal int InsertTextAt(int line, int col, string str, int FontId, int ParaId)
        {
            tc.ClsLinePtr l = e.text[line];
            ushort[] fmt = OpenCfmt(line);
            int BegPos = RowColToAbs(line, col);
            System.Text.StringBuilder ins = new System.Text.StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '\r' && i + 1 < str.Length && str[i + 1] == '\n') continue;
                ins.Append(str[i] == '\r' || str[i] == '\n' ? e.ParaChar : str[i]);
            }
            int n = ins.Length, len = l.len + n;
            char[] txt = new char[len];
            ushort[] nf = new ushort[len + 1];
            Array.Copy(l.txt, txt, col);
            Array.Copy(fmt, nf, col);
            for (int i = 0; i < n; i++) { txt[col + i] = ins[i]; nf[col + i] = (ushort)FontId; }
            Array.Copy(l.txt, col, txt, col + n, l.len - col);
            Array.Copy(fmt, col, nf, col + n, l.len - col + 1);
            // the pieces that end in a new paragraph mark become lines of their own
            int start = 0, cur = line;
            for (int i = col; i < col + n; i++)
            {
                if (txt[i] != e.ParaChar || i == len - 1) continue;
                tc.ClsLinePtr nl = cur == line ? l : e.text[cur];
                nl.txt = CopyArray(txt, start, i + 1 - start);
                nl.fmt = CopyArray(nf, start, i + 2 - start);
                nl.len = i + 1 - start;
                if (ParaId >= 0) nl.pfmt = ParaId;
                CompressCfmt(cur);
                MoveLineArrays(cur, 1, 'A');
                e.text[cur + 1].cid = l.cid;
                e.text[cur + 1].fid = l.fid;
                e.text[cur + 1].pfmt = l.pfmt;
                e.text[cur + 1].flags2 = l.flags2;
                cur++;
                start = i + 1;
            }
            tc.ClsLinePtr last = e.text[cur];
            last.txt = CopyArray(txt, start, len - start);
            last.fmt = CopyArray(nf, start, len - start + 1);
            last.len = len - start;
            if (ParaId >= 0) last.pfmt = ParaId;
            CompressCfmt(cur);
            if (e.TerArg.WordWrap) WordWrap(line, cur - line + 1);
            return BegPos + n;
        }

        // Widens a block that starts or ends inside a table so that it holds whole cells: a
        // selection across cells takes in the cells it touches. True when the block was changed.
        internal bool AdjustBlockForTable(bool p0)
        {
            int r1 = e.HilightBegRow, c1 = e.HilightBegCol, r2 = e.HilightEndRow, c2 = e.HilightEndCol;
            AdjustBlockForTable(ref r1, ref c1, ref r2, ref c2, p0);
            bool changed = r1 != e.HilightBegRow || c1 != e.HilightBegCol || r2 != e.HilightEndRow || c2 != e.HilightEndCol;
            e.HilightBegRow = r1; e.HilightBegCol = c1; e.HilightEndRow = r2; e.HilightEndCol = c2;
            return changed;
        }

        internal void AdjustBlockForTable(ref int p0, ref int p1, ref int p2, ref int p3, bool p4)
        {
            if (p0 < 0 || p2 < 0 || p0 >= e.TotalLines || p2 >= e.TotalLines) return;
            if (RowColToAbs(p0, p1) > RowColToAbs(p2, p3)) { SwapInts(ref p0, ref p2); SwapInts(ref p1, ref p3); }
            int cb = e.text[p0].cid, ce = e.text[p2].cid;
            if (cb == ce && !p4) return;       // both ends in one cell or outside tables
            if (cb > 0)
            {
                while (p0 > 0 && e.text[p0 - 1].cid == cb) p0--;
                p1 = 0;
            }
            if (ce > 0)
            {
                while (p2 < e.TotalLines - 1 && e.text[p2 + 1].cid == ce) p2++;
                p3 = e.text[p2].len;
            }
        }

        // a column (type 11, id a row) or cell (type 10, id a cell) drag handle: a vertical strip at x
        internal void CreateCellDragObj(int p0, object p1, int p2, int p3, int p4)
        {
            int slot = NewDragObj(p0, COp.ArgInt(p1));
            if (slot < 0) return;
            int w = Math.Max(1, TwipsToScrX(40));
            e.DragObj[slot].HotRect[0] = new RECT { left = p2 - w, top = p3, right = p2 + w, bottom = p4 };
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(p2, p3);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(p2, p4);
        }

        private int NewDragObj(int type, int id)
        {
            int slot = GetDragObjectSlot();
            if (slot < 0) return -1;
            e.DragObj[slot].InUse = true;
            e.DragObj[slot].type = type;
            e.DragObj[slot].id1 = id;
            e.DragObj[slot].HotRectCount = 1;
            if (e.DragObj[slot].HotRect == null || e.DragObj[slot].HotRect.Length < 1) e.DragObj[slot].HotRect = new RECT[4];
            if (e.DragObj[slot].ObjPoint == null || e.DragObj[slot].ObjPoint.Length < 2) e.DragObj[slot].ObjPoint = new System.Drawing.Point[4];
            return slot;
        }

        // frees a picture or control object (a font slot with the picture bit)
        internal void DeleteTerObject(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalFonts) return;
            if (e.TerFont[p0].ctl != null)
            {
                if (e.TerFont[p0].ctl.Parent != null) e.TerFont[p0].ctl.Parent.Controls.Remove(e.TerFont[p0].ctl);
                e.TerFont[p0].ctl.Dispose();
            }
            if (e.TerFont[p0].image != null) e.TerFont[p0].image.Dispose();
            if (e.TerFont[p0].hMeta != IntPtr.Zero) DeleteObject(e.TerFont[p0].hMeta);
            e.TerFont[p0] = new tc.StrFont();
            if (p0 == e.TotalFonts - 1) e.TotalFonts--;
        }

        internal void FreeListOr(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalListOr) return;
            e.ListOr[p0] = new tc.StrListOr();
            if (p0 == e.TotalListOr - 1) e.TotalListOr--;
        }

        // the space between the cells of the row a cell belongs to (twips; HTML tables have it)
        internal int GetCellSpacing(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalCells) return 0;
            int row = e.cell[p0].row;
            return row > 0 && row < e.TotalTableRows ? e.TableRow[row].CellSpacing : 0;
        }

        // the level of a list override (ls > 0: override; else a list by -ls); false when there is none
        internal bool GetListLevelPtr(object p0, object p1, out tc.StrListLevel p2)
        {
            p2 = new tc.StrListLevel();
            int ls = COp.ArgInt(p0), lvl = COp.ArgInt(p1);
            if (lvl < 0) return false;
            if (ls > 0 && ls < e.TotalListOr && e.ListOr[ls].InUse)
            {
                if (e.ListOr[ls].level != null && lvl < e.ListOr[ls].LevelCount && lvl < e.ListOr[ls].level.Length)
                {
                    p2 = e.ListOr[ls].level[lvl];
                    return true;
                }
                int list = e.ListOr[ls].ListIdx;
                if (list > 0 && list < e.TotalLists && e.list[list].level != null && lvl < e.list[list].LevelCount)
                {
                    p2 = e.list[list].level[lvl];
                    return true;
                }
            }
            else if (ls < 0 && -ls < e.TotalLists && e.list[-ls].level != null && lvl < e.list[-ls].LevelCount)
            {
                p2 = e.list[-ls].level[lvl];
                return true;
            }
            return false;
        }

        // whether two cells lie in one table (their outermost cells are in rows of one chain of rows)
        internal bool InSameTable(object p0, object p1)
        {
            int c1 = LevelCell(0, -COp.ArgInt(p0)), c2 = LevelCell(0, -COp.ArgInt(p1));
            if (c1 <= 0 || c2 <= 0) return false;
            int r1 = FirstTableRow(e.cell[c1].row), r2 = FirstTableRow(e.cell[c2].row);
            return r1 == r2;
        }

        private int FirstTableRow(int row)
        {
            for (int n = 0; row > 0 && !IsFirstTableRow(row) && n < e.TotalTableRows; n++) row = e.TableRow[row].PrevRow;
            return row;
        }

        // a character that ends a line: a paragraph, cell, row, section, page, column or line break
        internal bool IsBreakChar(char p0) { return lstrchr(e.BreakChars, p0); }

        internal bool IsFirstTableRow(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalTableRows) return true;
            int prev = e.TableRow[p0].PrevRow;
            return prev <= 0 || !e.TableRow[prev].InUse || e.TableRow[prev].NextRow != p0;
        }

        internal bool IsLastTableRow(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalTableRows) return true;
            int next = e.TableRow[p0].NextRow;
            return next <= 0 || !e.TableRow[next].InUse || e.TableRow[next].PrevRow != p0;
        }

        // whether a row is split across pages: begun on an earlier page (top) or going on to a later one
        internal bool IsPartRow(bool p0, object p1, object p2)
        {
            int row = COp.ArgInt(p1), page = COp.ArgInt(p2);
            if (row <= 0 || row >= e.TotalTableRows || e.TableAux == null || row >= e.TableAux.Length) return false;
            return p0 ? e.TableAux[row].FirstPage < page : e.TableAux[row].LastPage > page;
        }

        internal bool IsSameListOr(object p0, object p1)
        {
            tc.StrListOr a = (tc.StrListOr)p0, b = (tc.StrListOr)p1;
            if (a.ListIdx != b.ListIdx || a.LevelCount != b.LevelCount) return false;
            for (int i = 0; i < a.LevelCount; i++)
            {
                tc.StrListLevel x = a.level[i], y = b.level[i];
                if (x.NumType != y.NumType || x.start != y.start || x.FontId != y.FontId || x.CharAft != y.CharAft
                    || x.FirstIndent != y.FirstIndent || x.LeftIndent != y.LeftIndent || (uint)x.flags != (uint)y.flags
                    || new string(x.text ?? new char[0]).TrimEnd('\0') != new string(y.text ?? new char[0]).TrimEnd('\0'))
                    return false;
            }
            return true;
        }

        // Refreshes the text of the page fields (FieldId 1: PAGE, 5: NUMPAGES, 17: SECTIONPAGES, as
        // the RTF reader sets them) on a line; page 0 takes the page the line is on.
        internal void UpdateDynField(int p0, int p1)
        {
            if (p0 < 0 || p0 >= e.TotalLines) return;
            int page = p1 > 0 ? p1 : e.text[p0].page;
            ushort[] fmt = OpenCfmt(p0);
            for (int i = 0; i < e.text[p0].len; )
            {
                int font = fmt[i], FieldId = e.TerFont[font].FieldId;
                int j = i;
                while (j < e.text[p0].len && fmt[j] == font) j++;
                if (FieldId == 1 || FieldId == 5 || FieldId == 17)
                {
                    string val = (FieldId == 1 ? page + 1 : FieldId == 5 ? Math.Max(e.TotalPages, 1) : SectionPages(GetSection(p0))).ToString();
                    if (val.Length != j - i)
                    {
                        MoveLineData(p0, i, j - i, 'D');
                        MoveLineData(p0, i, val.Length, 'B');
                        fmt = OpenCfmt(p0);
                        for (int k = i; k < i + val.Length; k++) fmt[k] = (ushort)font;
                    }
                    val.CopyTo(0, e.text[p0].txt, i, val.Length);
                    j = i + val.Length;
                }
                i = j;
            }
            CompressCfmt(p0);
        }

        // the row drag handle (type 12) of a cell: a horizontal strip at the row's bottom from x1 to x2
        internal void CreateRowDragObj(int p0, object p1, int p2, int p3, int p4)
        {
            int slot = NewDragObj(p0, COp.ArgInt(p1));
            if (slot < 0) return;
            int h = Math.Max(1, TwipsToScrY(40));
            e.DragObj[slot].HotRect[0] = new RECT { left = Math.Min(p2, p3), top = p4 - h, right = Math.Max(p2, p3), bottom = p4 + h };
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(p2, p4);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(p3, p4);
        }

        // frees a cell: it leaves its row's chain of cells; a row left without cells is freed too
        internal void DelCell(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalCells || !e.cell[p0].InUse) return;
            int row = e.cell[p0].row, prev = e.cell[p0].PrevCell, next = e.cell[p0].NextCell;
            if (prev > 0 && e.cell[prev].NextCell == p0) e.cell[prev].NextCell = next;
            if (next > 0 && e.cell[next].PrevCell == p0) e.cell[next].PrevCell = prev;
            if (row > 0 && row < e.TotalTableRows)
            {
                if (e.TableRow[row].FirstCell == p0) e.TableRow[row].FirstCell = next;
                if (e.TableRow[row].LastCell == p0) e.TableRow[row].LastCell = prev;
                if (e.TableRow[row].FirstCell <= 0) DelTableRow(row);
            }
            e.cell[p0].InUse = false;
            if (p0 == e.TotalCells - 1) e.TotalCells--;
        }

        private void DelTableRow(int row)
        {
            int prev = e.TableRow[row].PrevRow, next = e.TableRow[row].NextRow;
            if (prev > 0 && e.TableRow[prev].NextRow == row) e.TableRow[prev].NextRow = next;
            if (next > 0 && e.TableRow[next].PrevRow == row) e.TableRow[next].PrevRow = prev;
            e.TableRow[row].InUse = false;
            e.TableRow[row].FirstCell = e.TableRow[row].LastCell = 0;
        }

        // draws text in a rectangle (flags 16: word wrap) and returns the height it takes
        internal int DrawText(System.Drawing.Graphics p0, string p1, System.Drawing.Font p2, System.Drawing.Color p3, object p4, int p5)
        {
            if (p0 == null || p1 == null) return 0;
            System.Drawing.Rectangle r = p4 is System.Drawing.Rectangle ? (System.Drawing.Rectangle)p4 : System.Drawing.Rectangle.Empty;
            if (p4 is RECT) { RECT rc = (RECT)p4; r = System.Drawing.Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom); }
            System.Windows.Forms.TextFormatFlags flags = True(p5 & 16) ? System.Windows.Forms.TextFormatFlags.WordBreak : System.Windows.Forms.TextFormatFlags.SingleLine;
            System.Windows.Forms.TextRenderer.DrawText(p0, p1, p2 ?? System.Windows.Forms.Control.DefaultFont, r, p3, flags);
            return System.Windows.Forms.TextRenderer.MeasureText(p0, p1, p2 ?? System.Windows.Forms.Control.DefaultFont, r.Size, flags).Height;
        }

        internal void FreeList(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalLists) return;
            e.list[p0] = new tc.StrList();
            if (p0 == e.TotalLists - 1) e.TotalLists--;
        }

        // the cell of the row below (below true) or above that shares the cell's left edge, whose
        // border meets the cell's; 0 when there is none (LastCell: the last cell drawn in the frame)
        internal int GetBorderCell(int p0, int p1, bool p2)
        {
            if (p0 <= 0 || p0 >= e.TotalCells) return 0;
            int row = e.cell[p0].row;
            int other = p2 ? e.TableRow[row].NextRow : e.TableRow[row].PrevRow;
            if (other <= 0 || (p2 ? IsLastTableRow(row) : IsFirstTableRow(row))) return 0;
            int x = CellX(p0);
            for (int c = e.TableRow[other].FirstCell; c > 0; c = e.cell[c].NextCell)
                if (CellX(c) == x && c != p1) return c;
            return 0;
        }

        private int CellX(int cl)
        {
            int x = 0, row = e.cell[cl].row;
            for (int c = e.TableRow[row].FirstCell; c > 0 && c != cl; c = e.cell[c].NextCell) x += e.cell[c].width;
            return x;
        }

        // Opens the hyperlink under line/col (a FieldId 14 font's code, "HYPERLINK url"); with
        // invoke false only reports whether there is one.
        internal bool InvokeTextLink(bool p0, object p1, object p2)
        {
            int line = COp.ArgInt(p1), col = COp.ArgInt(p2);
            if (line < 0 || line >= e.TotalLines || col < 0 || col >= e.text[line].len) return false;
            int font = GetCurCfmt(line, col);
            string code = e.TerFont[font].FieldCode ?? "";
            if (e.TerFont[font].FieldId != 14 && code.IndexOf("HYPERLINK", StringComparison.OrdinalIgnoreCase) < 0) return false;
            if (!p0) return true;
            string url = ExtractQuotedText(code.Replace("HYPERLINK", "").Trim());
            if (url.Length == 0) url = e.TerFont[font].LinkFile;
            if (string.IsNullOrEmpty(url)) return false;
            System.Diagnostics.Process.Start(url);
            return true;
        }

        // fields whose text the control computes when it shows them: PAGE, NUMPAGES, SECTIONPAGES,
        // DATE/TIME and PRINTDATE
        internal bool IsDynField(object p0)
        {
            int id = COp.ArgInt(p0);
            return id == 1 || id == 5 || id == 17 || id == 8 || id == 10;
        }

        // the number of pages the lines of a section are on
        private int SectionPages(int sect)
        {
            int first = int.MaxValue, last = -1, cur = 0;
            for (int i = 0; i < e.TotalLines; i++)
            {
                if (cur == sect) { first = Math.Min(first, e.text[i].page); last = Math.Max(last, e.text[i].page); }
                if (e.text[i].len > 0 && e.text[i].txt[e.text[i].len - 1] == tc.SECT_CHAR) cur++;
            }
            return last < 0 ? 1 : last - first + 1;
        }

        // the code page of a double byte character set; 0 for single byte sets
        internal void IsMbcsCharSet(int p0, out int p1)
        {
            switch (p0)
            {
                case 128: p1 = 932; break;   // Shift JIS
                case 129: p1 = 949; break;   // Hangul
                case 130: p1 = 1361; break;  // Johab
                case 134: p1 = 936; break;   // GB2312
                case 136: p1 = 950; break;   // Big5
                default: p1 = 0; break;
            }
        }

        // a row whose cells are merged with the row above (a cell with a vertical merge, flag 0x10)
        internal bool IsSpannedRow(int p0)
        {
            if (p0 <= 0 || p0 >= e.TotalTableRows) return false;
            for (int c = e.TableRow[p0].FirstCell; c > 0; c = e.cell[c].NextCell)
                if (True(e.cell[c].flags & 0x10)) return true;
            return false;
        }

        // a paragraph whose format change is tracked
        internal bool IsTrackChangePara(object p0)
        {
            int pfmt = COp.ArgInt(p0);
            return pfmt >= 0 && pfmt < e.TotalPfmts && e.PfmtId[pfmt].FmtRev > 0;
        }

        // the lowest table level of the lines FirstLine..LastLine; -1 when one is outside tables
        internal int MinTableLevel(int p0, int p1)
        {
            if (p0 > p1) SwapInts(ref p0, ref p1);
            int min = int.MaxValue;
            for (int i = Math.Max(p0, 0); i <= p1 && i < e.TotalLines; i++)
            {
                int level = TableLevel(i);
                if (level < 0) return -1;
                min = Math.Min(min, level);
            }
            return min == int.MaxValue ? -1 : min;
        }

        // copies count characters, with their fonts and tags, from one line to another
        internal void MoveCharInfo(int p0, int p1, int p2, int p3, int p4)
        {
            tc.ClsLinePtr src = e.text[p0], dst = e.text[p2];
            ushort[] sf = OpenCfmt(p0), df = OpenCfmt(p2);
            int n = Math.Min(p4, Math.Min(src.len - p1, dst.len - p3));
            if (n <= 0) return;
            Array.Copy(src.txt, p1, dst.txt, p3, n);
            Array.Copy(sf, p1, df, p3, n);
            if (src.tag != null)
            {
                if (dst.tag == null || dst.tag.Length < dst.len) dst.tag = ReAlloc(dst.tag, dst.len);
                Array.Copy(src.tag, p1, dst.tag, p3, Math.Min(n, src.tag.Length - p1));
            }
            CompressCfmt(p2);
        }

        internal int MultiByteToWideChar(int p0, byte[] p1, out string p2)
        {
            try
            {
                p2 = System.Text.Encoding.GetEncoding(p0 > 0 ? p0 : 1252).GetString(p1);
            }
            catch (Exception)
            {
                p2 = System.Text.Encoding.Default.GetString(p1);
            }
            return p2.Length;
        }

        // Rebuilds the table links from the lines: a cell is in use when lines refer to it, the
        // cells of a row are chained in the order their lines come, and rows that follow each
        // other without text between them are chained as one table.
        internal void RepairTable(bool p0)
        {
            if (e.TotalCells <= 1) return;
            bool[] used = new bool[e.TotalCells];
            int PrevCell = 0, PrevRow = 0;
            for (int i = 0; i < e.TotalLines; i++)
            {
                int cl = e.text[i].cid;
                if (cl <= 0 || cl >= e.TotalCells) { if (e.text[i].cid == 0) PrevRow = 0; PrevCell = 0; continue; }
                for (int c = cl; c > 0; c = e.cell[c].ParentCell)
                {
                    if (c >= e.TotalCells || used[c]) break;
                    used[c] = true;
                    if (e.cell[c].level > 0) continue;
                    int row = e.cell[c].row;
                    if (PrevCell > 0 && e.cell[PrevCell].row == row)
                    {
                        e.cell[PrevCell].NextCell = c;
                        e.cell[c].PrevCell = PrevCell;
                    }
                    else
                    {
                        e.TableRow[row].FirstCell = c;
                        e.cell[c].PrevCell = 0;
                        e.TableRow[row].PrevRow = PrevRow;
                        e.TableRow[row].NextRow = 0;
                        if (PrevRow > 0) e.TableRow[PrevRow].NextRow = row;
                        e.TableRow[row].InUse = true;
                    }
                    e.cell[c].NextCell = 0;
                    e.TableRow[row].LastCell = c;
                    PrevCell = c;
                    PrevRow = row;
                }
                if (e.text[i].len > 0 && e.text[i].txt[e.text[i].len - 1] == tc.TABLE_CHAR) PrevCell = 0;
            }
            for (int c = 1; c < e.TotalCells; c++)
                if (e.cell[c].InUse && !used[c]) e.cell[c].InUse = false;
            for (int r = 1; r < e.TotalTableRows; r++)
            {
                int c = e.TableRow[r].FirstCell;
                if (c <= 0 || c >= e.TotalCells || !e.cell[c].InUse || e.cell[c].row != r) e.TableRow[r].InUse = false;
            }
            if (p0) e.ReformatTable = true;
        }

        // the paragraph box of a line: the box edges (BoxLeft/BoxRight) and the colour, space and
        // whether the box continues from the line above or goes on below
        internal void SetParaBorder(int p0)
        {
            int pfmt = e.text[p0].pfmt;
            e.ParaBoxColor = e.PfmtId[pfmt].BorderColor;
            e.ParaBoxSpace = TwipsToScrX(e.PfmtId[pfmt].BorderSpace);
            bool first = p0 == 0 || e.text[p0 - 1].pfmt != pfmt || e.text[p0 - 1].cid != e.text[p0].cid;
            bool last = p0 == e.TotalLines - 1 || e.text[p0 + 1].pfmt != pfmt || e.text[p0 + 1].cid != e.text[p0].cid;
            e.ParaBoxSpaceTop = first ? e.ParaBoxSpace : 0;
            e.ParaBoxSpaceBot = last ? e.ParaBoxSpace : 0;
            e.BoxRight = e.TerWinWidth - TwipsToScrX(e.PfmtId[pfmt].RightIndentTwips) + TwipsToScrX(50);
        }

        // the paragraph id like pfmt with one value changed (1 left, 2 right, 3 first indent, 4 space
        // before, 5 after, 6 between, 7 tab id, 8 bullet id, 9 formatting flags, 10 style, 11 flags,
        // 12 shading, 13 flow), made or found by NewParaId2
        internal int SetParaParam(int p0, int p1, object p2)
        {
            tc.StrPfmt p = e.PfmtId[p0].Copy();
            int v = p2 is System.Drawing.Color ? ToColorRef((System.Drawing.Color)p2) : COp.ArgInt(p2);
            switch (p1)
            {
                case 1: p.LeftIndentTwips = v; p.LeftIndent = TwipsToScrX(v); break;
                case 2: p.RightIndentTwips = v; p.RightIndent = TwipsToScrX(v); break;
                case 3: p.FirstIndentTwips = v; p.FirstIndent = TwipsToScrX(v); break;
                case 4: p.SpaceBefore = v; break;
                case 5: p.SpaceAfter = v; break;
                case 6: p.SpaceBetween = v; break;
                case 7: p.TabId = v; break;
                case 8: p.BltId = v; break;
                case 9: p.pflags = (tc.FlagWord)v; break;
                case 10: p.StyId = v; break;
                case 11: p.flags = (tc.FlagWord)v; break;
                case 12: p.shading = v; break;
                case 13: p.flow = v; break;
                default: return p0;
            }
            return NewParaId2(p0, p);
        }

        // fills and/or outlines the path begun on the device context
        internal void StrokeAndFillPath(IntPtr p0, bool p1, System.Drawing.Color p2, System.Drawing.Pen p3)
        {
            IntPtr brush = p1 ? PathGdi.CreateSolidBrush(ToColorRef(p2)) : PathGdi.GetStockObject(PathGdi.NULL_BRUSH);
            IntPtr pen = p3 != null ? PathGdi.CreatePen(0, (int)Math.Max(1, p3.Width), ToColorRef(p3.Color)) : PathGdi.GetStockObject(PathGdi.NULL_PEN);
            IntPtr OldBrush = Win32.SelectObject(p0, brush), OldPen = Win32.SelectObject(p0, pen);
            if (p1 && p3 != null) PathGdi.StrokeAndFillPath(p0);
            else if (p1) PathGdi.FillPath(p0);
            else PathGdi.StrokePath(p0);
            Win32.SelectObject(p0, OldBrush);
            Win32.SelectObject(p0, OldPen);
            if (p1) Win32.DeleteObject(brush);
            if (p3 != null) Win32.DeleteObject(pen);
        }

        // whether the selection holds table cells (its ends lie in different cells)
        internal bool TableHilighted()
        {
            if (e.HilightType == 0) return false;
            int b = e.text[Math.Min(e.HilightBegRow, e.TotalLines - 1)].cid, en = e.text[Math.Min(e.HilightEndRow, e.TotalLines - 1)].cid;
            return (b > 0 || en > 0) && b != en;
        }

        // the tracked change at line/col: "Inserted/Deleted by reviewer" with its time; false when none
        internal bool TrackingComment(object p0, object p1, out string p2)
        {
            p2 = "";
            int line = COp.ArgInt(p0), col = COp.ArgInt(p1);
            if (line < 0 || line >= e.TotalLines || col < 0 || col >= e.text[line].len) return false;
            int font = GetCurCfmt(line, col);
            int rev = e.TerFont[font].InsRev > 0 ? e.TerFont[font].InsRev : e.TerFont[font].DelRev;
            if (rev <= 0) return false;
            string who = rev < e.TotalReviewers ? e.reviewer[rev].name : "";
            p2 = (e.TerFont[font].InsRev > 0 ? "Inserted" : "Deleted") + (string.IsNullOrEmpty(who) ? "" : " by " + who);
            tc.ClsDateTime t = e.TerFont[font].InsRev > 0 ? e.TerFont[font].InsTime : e.TerFont[font].DelTime;
            if (t != null) p2 += " " + t.dt.ToString("g");
            return true;
        }

        // whether the caret is inside a word (a letter or digit touches it on either side)
        internal bool WordBeingEdited()
        {
            if (e.CurLine < 0 || e.CurLine >= e.TotalLines) return false;
            tc.ClsLinePtr l = e.text[e.CurLine];
            return (e.CurCol > 0 && e.CurCol - 1 < l.len && char.IsLetterOrDigit(l.txt[e.CurCol - 1]))
                || (e.CurCol < l.len && char.IsLetterOrDigit(l.txt[e.CurCol]));
        }

        // turns the \'hh escapes of RTF text into their characters, in TempString
        internal void XlateRtfHex(string p0)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s = p0 ?? "";
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 3 < s.Length && s[i + 1] == '\'' && IsHexChar(s[i + 2]) && IsHexChar(s[i + 3]))
                {
                    sb.Append((char)(HexCharToInt(s[i + 2]) * 16 + HexCharToInt(s[i + 3])));
                    i += 3;
                }
                else sb.Append(s[i]);
            }
            e.TempString = sb.ToString();
        }
    }
}

// Editing: undo, inserting and deleting text, table cells and rows, fields,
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
        internal void ExtTextOut(System.Drawing.Graphics gr, int StartX, int y, int options, char[] txt, int len, int[] dx)
        {
            if (gr == null || txt == null || len <= 0) return;
            System.Drawing.Font font = e.TerCurFont ?? System.Windows.Forms.Control.DefaultFont;
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(CurTextColor))
            {
                if (dx == null)
                {
                    gr.DrawString(new string(txt, 0, Math.Min(len, txt.Length)), font, brush, StartX, y, System.Drawing.StringFormat.GenericTypographic);
                    return;
                }
                int x = StartX;
                for (int i = 0; i < len && i < txt.Length; i++)
                {
                    gr.DrawString(txt[i].ToString(), font, brush, x, y, System.Drawing.StringFormat.GenericTypographic);
                    x += i < dx.Length ? dx[i] : 0;
                }
            }
        }

        // as above, first filling the rectangle (ETO_OPAQUE) with the background colour; non-zero when done
        internal int ExtTextOut(System.Drawing.Graphics gr, int x, int y, int options, object rect, char[] txt, int len, int[] dx)
        {
            if (gr == null) return 0;
            if (True(options & tc.ETO_OPAQUE) && rect is RECT)
            {
                RECT r = (RECT)rect;
                System.Drawing.Color bk = e.CurBackColor.IsEmpty ? e.TextDefBkColor : e.CurBackColor;
                if (bk.IsEmpty) bk = System.Drawing.Color.White;
                using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(bk))
                    gr.FillRectangle(brush, r.left, r.top, r.right - r.left, r.bottom - r.top);
            }
            ExtTextOut(gr, x, y, options, txt, len, dx);
            return 1;
        }

        // sets the text colour and returns the one before
        internal System.Drawing.Color SetTextColor(System.Drawing.Graphics gr, System.Drawing.Color color)
        {
            System.Drawing.Color old = CurTextColor;
            CurTextColor = color;
            return old;
        }

        internal void TextOut(System.Drawing.Graphics gr, int x, int y, string str, int len)
        {
            if (str == null) return;
            ExtTextOut(gr, x, y, 0, str.ToCharArray(), Math.Min(len, str.Length), null);
        }

        // frees the drag objects whose type lies from FirstType to LastType
        internal void DeleteDragObjects(int FirstType, int LastType)
        {
            if (e.DragObj == null) return;
            for (int i = 0; i < e.DragObj.Length; i++)
                if (e.DragObj[i].InUse && e.DragObj[i].type >= FirstType && e.DragObj[i].type <= LastType)
                    e.DragObj[i].InUse = false;
        }

        // whether a font id's text is hidden (style bit 64) and hidden text is not shown
        internal bool HiddenText(int FontId)
        {
            if (FontId < 0 || FontId >= e.TotalFonts) return false;
            return True(e.TerFont[FontId].style & 64) && !e.ShowParaMark;
        }

        internal void DeleteObject(IntPtr obj)
        {
            if (obj != IntPtr.Zero) Win32.DeleteObject(obj);
        }

        // the screen row arrays hold at least count rows
        internal void ExpandRowArrays(int count)
        {
            int n = Math.Max(count + 1, e.MaxLinesPerWin);
            if (e.RowX == null || e.RowX.Length < n) e.RowX = ReAlloc(e.RowX, n + n / 2);
            if (e.RowY == null || e.RowY.Length < n) e.RowY = ReAlloc(e.RowY, n + n / 2);
            if (e.RowHeight == null || e.RowHeight.Length < n) e.RowHeight = ReAlloc(e.RowHeight, n + n / 2);
            if (e.MaxLinesPerWin < n) e.MaxLinesPerWin = n;
        }

        internal System.Drawing.Color GetTextColor(System.Drawing.Graphics gr) { return CurTextColor; }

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
        internal void SaveUndo(int BegRow, int BegCol, int EndRow, int EndCol, char type)
        {
            if (e.InUndo || BegRow < 0 || BegRow >= e.TotalLines) return;
            if (EndRow >= e.TotalLines) EndRow = e.TotalLines - 1;
            if (EndRow < BegRow) EndRow = BegRow;
            if (e.undo == null) e.undo = new tc.StrUndo[20];
            if (e.UndoCount >= e.undo.Length) e.undo = ReAlloc(e.undo, e.undo.Length * 2);
            tc.StrUndo u = new tc.StrUndo();
            u.type = type;
            u.UndoRef = e.UndoRef;
            u.BegPos = RowColToAbs(BegRow, BegCol);
            u.EndPos = RowColToAbs(EndRow, EndCol);
            if (type != 'I' && type != 'S')
            {
                int first = BegRow, last = EndRow;
                while (first > 0 && !LineEndsInBreak(first - 1)) first--;
                while (last < e.TotalLines - 1 && !LineEndsInBreak(last)) last++;
                u.FirstLine = first;
                u.TotalLines = e.TotalLines;
                u.lines = new tc.ClsLinePtr[last - first + 1];
                for (int i = first; i <= last; i++) u.lines[i - first] = CopyLine(e.text[i]);
            }
            e.undo[e.UndoCount++] = u;
            if (type != 'R') e.RedoText.Clear();      // a new change ends what can be redone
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
            if (last < r1) return false;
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
            // the row end that closes the text goes with a block up to it, so a block of whole rows takes the table
            if (r2 == e.TotalLines - 1 && c2 == 0 && e.text[r2].len == 1 && e.text[r2].txt[0] == tc.TABLE_CHAR) c2 = 1;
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
            if (e.TotalLines == 1 && e.text[0].len == 0) e.text[0].cid = 0;     // all the text went, its tables too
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
        internal bool AdjustBlockForTable(bool WholeCells)
        {
            int r1 = e.HilightBegRow, c1 = e.HilightBegCol, r2 = e.HilightEndRow, c2 = e.HilightEndCol;
            AdjustBlockForTable(ref r1, ref c1, ref r2, ref c2, WholeCells);
            bool changed = r1 != e.HilightBegRow || c1 != e.HilightBegCol || r2 != e.HilightEndRow || c2 != e.HilightEndCol;
            e.HilightBegRow = r1; e.HilightBegCol = c1; e.HilightEndRow = r2; e.HilightEndCol = c2;
            return changed;
        }

        internal void AdjustBlockForTable(ref int BegRow, ref int BegCol, ref int EndRow, ref int EndCol, bool WholeCells)
        {
            if (BegRow < 0 || EndRow < 0 || BegRow >= e.TotalLines || EndRow >= e.TotalLines) return;
            if (RowColToAbs(BegRow, BegCol) > RowColToAbs(EndRow, EndCol)) { SwapInts(ref BegRow, ref EndRow); SwapInts(ref BegCol, ref EndCol); }
            int cb = e.text[BegRow].cid, ce = e.text[EndRow].cid;
            if (cb == ce && !WholeCells) return;       // both ends in one cell or outside tables
            if (cb > 0)
            {
                while (BegRow > 0 && e.text[BegRow - 1].cid == cb) BegRow--;
                BegCol = 0;
            }
            if (ce > 0)
            {
                while (EndRow < e.TotalLines - 1 && e.text[EndRow + 1].cid == ce) EndRow++;
                EndCol = e.text[EndRow].len;
            }
        }

        // a column (type 11, id a row) or cell (type 10, id a cell) drag handle: a vertical strip at x
        internal void CreateCellDragObj(int type, object id, int x, int TopY, int BottomY)
        {
            int slot = NewDragObj(type, COp.ArgInt(id));
            if (slot < 0) return;
            int w = Math.Max(1, TwipsToScrX(40));
            e.DragObj[slot].HotRect[0] = new RECT { left = x - w, top = TopY, right = x + w, bottom = BottomY };
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(x, TopY);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(x, BottomY);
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
        internal void DeleteTerObject(int pict)
        {
            if (pict <= 0 || pict >= e.TotalFonts) return;
            if (e.TerFont[pict].ctl != null)
            {
                if (e.TerFont[pict].ctl.Parent != null) e.TerFont[pict].ctl.Parent.Controls.Remove(e.TerFont[pict].ctl);
                e.TerFont[pict].ctl.Dispose();
            }
            if (e.TerFont[pict].image != null) e.TerFont[pict].image.Dispose();
            if (e.TerFont[pict].hMeta != IntPtr.Zero) DeleteObject(e.TerFont[pict].hMeta);
            e.TerFont[pict] = new tc.StrFont();
            if (pict == e.TotalFonts - 1) e.TotalFonts--;
        }

        internal void FreeListOr(int ls)
        {
            if (ls <= 0 || ls >= e.TotalListOr) return;
            e.ListOr[ls] = new tc.StrListOr();
            if (ls == e.TotalListOr - 1) e.TotalListOr--;
        }

        // the space between the cells of the row a cell belongs to (twips; HTML tables have it)
        internal int GetCellSpacing(int CellId)
        {
            if (CellId <= 0 || CellId >= e.TotalCells) return 0;
            int row = e.cell[CellId].row;
            return row > 0 && row < e.TotalTableRows ? e.TableRow[row].CellSpacing : 0;
        }

        // the level of a list override (ls > 0: override; else a list by -ls); false when there is none
        internal bool GetListLevelPtr(object ListOrId, object LevelNo, out tc.StrListLevel slevel)
        {
            slevel = new tc.StrListLevel();
            int ls = COp.ArgInt(ListOrId), lvl = COp.ArgInt(LevelNo);
            if (lvl < 0) return false;
            if (ls > 0 && ls < e.TotalListOr && e.ListOr[ls].InUse)
            {
                if (e.ListOr[ls].level != null && lvl < e.ListOr[ls].LevelCount && lvl < e.ListOr[ls].level.Length)
                {
                    slevel = e.ListOr[ls].level[lvl];
                    return true;
                }
                int list = e.ListOr[ls].ListIdx;
                if (list > 0 && list < e.TotalLists && e.list[list].level != null && lvl < e.list[list].LevelCount)
                {
                    slevel = e.list[list].level[lvl];
                    return true;
                }
            }
            else if (ls < 0 && -ls < e.TotalLists && e.list[-ls].level != null && lvl < e.list[-ls].LevelCount)
            {
                slevel = e.list[-ls].level[lvl];
                return true;
            }
            return false;
        }

        // whether two cells lie in one table (their outermost cells are in rows of one chain of rows)
        internal bool InSameTable(object cid1, object cid2)
        {
            int c1 = LevelCell(0, -COp.ArgInt(cid1)), c2 = LevelCell(0, -COp.ArgInt(cid2));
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
        internal bool IsBreakChar(char ch) { return lstrchr(e.BreakChars, ch); }

        internal bool IsFirstTableRow(int row)
        {
            if (row <= 0 || row >= e.TotalTableRows) return true;
            int prev = e.TableRow[row].PrevRow;
            return prev <= 0 || !e.TableRow[prev].InUse || e.TableRow[prev].NextRow != row;
        }

        internal bool IsLastTableRow(int row)
        {
            if (row <= 0 || row >= e.TotalTableRows) return true;
            int next = e.TableRow[row].NextRow;
            return next <= 0 || !e.TableRow[next].InUse || e.TableRow[next].PrevRow != row;
        }

        // whether a row is split across pages: begun on an earlier page (top) or going on to a later one
        internal bool IsPartRow(bool top, object RowId, object PageNo)
        {
            int row = COp.ArgInt(RowId), page = COp.ArgInt(PageNo);
            if (row <= 0 || row >= e.TotalTableRows || e.TableAux == null || row >= e.TableAux.Length) return false;
            return top ? e.TableAux[row].FirstPage < page : e.TableAux[row].LastPage > page;
        }

        internal bool IsSameListOr(object ListOr1, object ListOr2)
        {
            tc.StrListOr a = (tc.StrListOr)ListOr1, b = (tc.StrListOr)ListOr2;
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
        internal void UpdateDynField(int line, int PageNo)
        {
            if (line < 0 || line >= e.TotalLines) return;
            int page = PageNo > 0 ? PageNo : e.text[line].page;
            ushort[] fmt = OpenCfmt(line);
            for (int i = 0; i < e.text[line].len; )
            {
                int font = fmt[i], FieldId = e.TerFont[font].FieldId;
                int j = i;
                while (j < e.text[line].len && fmt[j] == font) j++;
                if (FieldId == 1 || FieldId == 5 || FieldId == 17)
                {
                    string val = (FieldId == 1 ? page + 1 : FieldId == 5 ? Math.Max(e.TotalPages, 1) : SectionPages(GetSection(line))).ToString();
                    if (val.Length != j - i)
                    {
                        MoveLineData(line, i, j - i, 'D');
                        MoveLineData(line, i, val.Length, 'B');
                        fmt = OpenCfmt(line);
                        for (int k = i; k < i + val.Length; k++) fmt[k] = (ushort)font;
                    }
                    val.CopyTo(0, e.text[line].txt, i, val.Length);
                    j = i + val.Length;
                }
                i = j;
            }
            CompressCfmt(line);
        }

        // the row drag handle (type 12) of a cell: a horizontal strip at the row's bottom from x1 to x2
        internal void CreateRowDragObj(int type, object id, int x1, int x2, int y)
        {
            int slot = NewDragObj(type, COp.ArgInt(id));
            if (slot < 0) return;
            int h = Math.Max(1, TwipsToScrY(40));
            e.DragObj[slot].HotRect[0] = new RECT { left = Math.Min(x1, x2), top = y - h, right = Math.Max(x1, x2), bottom = y + h };
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(x1, y);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(x2, y);
        }

        // frees a cell: it leaves its row's chain of cells; a row left without cells is freed too
        internal void DelCell(int CellId)
        {
            if (CellId <= 0 || CellId >= e.TotalCells || !e.cell[CellId].InUse) return;
            int row = e.cell[CellId].row, prev = e.cell[CellId].PrevCell, next = e.cell[CellId].NextCell;
            if (prev > 0 && e.cell[prev].NextCell == CellId) e.cell[prev].NextCell = next;
            if (next > 0 && e.cell[next].PrevCell == CellId) e.cell[next].PrevCell = prev;
            if (row > 0 && row < e.TotalTableRows)
            {
                if (e.TableRow[row].FirstCell == CellId) e.TableRow[row].FirstCell = next;
                if (e.TableRow[row].LastCell == CellId) e.TableRow[row].LastCell = prev;
                if (e.TableRow[row].FirstCell <= 0) DelTableRow(row);
            }
            e.cell[CellId].InUse = false;
            if (CellId == e.TotalCells - 1) e.TotalCells--;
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
        internal int DrawText(System.Drawing.Graphics gr, string str, System.Drawing.Font font, System.Drawing.Color color, object rect, int format)
        {
            if (gr == null || str == null) return 0;
            System.Drawing.Rectangle r = rect is System.Drawing.Rectangle ? (System.Drawing.Rectangle)rect : System.Drawing.Rectangle.Empty;
            if (rect is RECT) { RECT rc = (RECT)rect; r = System.Drawing.Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom); }
            System.Windows.Forms.TextFormatFlags flags = True(format & 16) ? System.Windows.Forms.TextFormatFlags.WordBreak : System.Windows.Forms.TextFormatFlags.SingleLine;
            System.Windows.Forms.TextRenderer.DrawText(gr, str, font ?? System.Windows.Forms.Control.DefaultFont, r, color, flags);
            return System.Windows.Forms.TextRenderer.MeasureText(gr, str, font ?? System.Windows.Forms.Control.DefaultFont, r.Size, flags).Height;
        }

        internal void FreeList(int ListSlot)
        {
            if (ListSlot <= 0 || ListSlot >= e.TotalLists) return;
            e.list[ListSlot] = new tc.StrList();
            if (ListSlot == e.TotalLists - 1) e.TotalLists--;
        }

        // the cell of the row below (below true) or above that shares the cell's left edge, whose
        // border meets the cell's; 0 when there is none (LastCell: the last cell drawn in the frame)
        internal int GetBorderCell(int CellId, int LastCell, bool below)
        {
            if (CellId <= 0 || CellId >= e.TotalCells) return 0;
            int row = e.cell[CellId].row;
            int other = below ? e.TableRow[row].NextRow : e.TableRow[row].PrevRow;
            if (other <= 0 || (below ? IsLastTableRow(row) : IsFirstTableRow(row))) return 0;
            int x = CellX(CellId);
            for (int c = e.TableRow[other].FirstCell; c > 0; c = e.cell[c].NextCell)
                if (CellX(c) == x && c != LastCell) return c;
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
        internal bool InvokeTextLink(bool invoke, object LineNo, object ColNo)
        {
            int line = COp.ArgInt(LineNo), col = COp.ArgInt(ColNo);
            if (line < 0 || line >= e.TotalLines || col < 0 || col >= e.text[line].len) return false;
            int font = GetCurCfmt(line, col);
            string code = e.TerFont[font].FieldCode ?? "";
            if (e.TerFont[font].FieldId != 14 && code.IndexOf("HYPERLINK", StringComparison.OrdinalIgnoreCase) < 0) return false;
            if (!invoke) return true;
            string url = ExtractQuotedText(code.Replace("HYPERLINK", "").Trim());
            if (url.Length == 0) url = e.TerFont[font].LinkFile;
            if (string.IsNullOrEmpty(url)) return false;
            System.Diagnostics.Process.Start(url);
            return true;
        }

        // fields whose text the control computes when it shows them: PAGE, NUMPAGES, SECTIONPAGES,
        // DATE/TIME and PRINTDATE
        internal bool IsDynField(object FieldId)
        {
            int id = COp.ArgInt(FieldId);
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
        internal void IsMbcsCharSet(int CharSet, out int CodePage)
        {
            switch (CharSet)
            {
                case 128: CodePage = 932; break;   // Shift JIS
                case 129: CodePage = 949; break;   // Hangul
                case 130: CodePage = 1361; break;  // Johab
                case 134: CodePage = 936; break;   // GB2312
                case 136: CodePage = 950; break;   // Big5
                default: CodePage = 0; break;
            }
        }

        // a row whose cells are merged with the row above (a cell with a vertical merge, flag 0x10)
        internal bool IsSpannedRow(int row)
        {
            if (row <= 0 || row >= e.TotalTableRows) return false;
            for (int c = e.TableRow[row].FirstCell; c > 0; c = e.cell[c].NextCell)
                if (True(e.cell[c].flags & 0x10)) return true;
            return false;
        }

        // a paragraph whose format change is tracked
        internal bool IsTrackChangePara(object ParaId)
        {
            int pfmt = COp.ArgInt(ParaId);
            return pfmt >= 0 && pfmt < e.TotalPfmts && e.PfmtId[pfmt].FmtRev > 0;
        }

        // the lowest table level of the lines FirstLine..LastLine; -1 when one is outside tables
        internal int MinTableLevel(int FirstLine, int LastLine)
        {
            if (FirstLine > LastLine) SwapInts(ref FirstLine, ref LastLine);
            int min = int.MaxValue;
            for (int i = Math.Max(FirstLine, 0); i <= LastLine && i < e.TotalLines; i++)
            {
                int level = TableLevel(i);
                if (level < 0) return -1;
                min = Math.Min(min, level);
            }
            return min == int.MaxValue ? -1 : min;
        }

        // copies count characters, with their fonts and tags, from one line to another
        internal void MoveCharInfo(int FromLine, int FromCol, int ToLine, int ToCol, int count)
        {
            tc.ClsLinePtr src = e.text[FromLine], dst = e.text[ToLine];
            ushort[] sf = OpenCfmt(FromLine), df = OpenCfmt(ToLine);
            int n = Math.Min(count, Math.Min(src.len - FromCol, dst.len - ToCol));
            if (n <= 0) return;
            Array.Copy(src.txt, FromCol, dst.txt, ToCol, n);
            Array.Copy(sf, FromCol, df, ToCol, n);
            if (src.tag != null)
            {
                if (dst.tag == null || dst.tag.Length < dst.len) dst.tag = ReAlloc(dst.tag, dst.len);
                Array.Copy(src.tag, FromCol, dst.tag, ToCol, Math.Min(n, src.tag.Length - FromCol));
            }
            CompressCfmt(ToLine);
        }

        internal int MultiByteToWideChar(int CodePage, byte[] MbcsText, out string UniText)
        {
            try
            {
                UniText = System.Text.Encoding.GetEncoding(CodePage > 0 ? CodePage : 1252).GetString(MbcsText);
            }
            catch (Exception)
            {
                UniText = System.Text.Encoding.Default.GetString(MbcsText);
            }
            return UniText.Length;
        }

        // Rebuilds the table links from the lines: a cell is in use when lines refer to it, the
        // cells of a row are chained in the order their lines come, and rows that follow each
        // other without text between them are chained as one table.
        internal void RepairTable(bool reformat)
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
            if (reformat) e.ReformatTable = true;
        }

        // the paragraph box of a line: the box edges (BoxLeft/BoxRight) and the colour, space and
        // whether the box continues from the line above or goes on below; TextBorder takes the
        // paragraph's box sides, double (256), thick (512) and between (65536) bits, less the top
        // below the box's first line and the bottom above its last
        internal void SetParaBorder(int line)
        {
            int pfmt = e.text[line].pfmt;
            e.ParaBoxColor = e.PfmtId[pfmt].BorderColor;
            e.ParaBoxSpace = TwipsToScrX(e.PfmtId[pfmt].BorderSpace);
            bool first = line == 0 || e.text[line - 1].pfmt != pfmt || e.text[line - 1].cid != e.text[line].cid;
            bool last = line == e.TotalLines - 1 || e.text[line + 1].pfmt != pfmt || e.text[line + 1].cid != e.text[line].cid;
            e.ParaBoxSpaceTop = first ? e.ParaBoxSpace : 0;
            e.ParaBoxSpaceBot = last ? e.ParaBoxSpace : 0;
            e.TextBorder = e.PfmtId[pfmt].flags & (PARA_BOX | 256 | 512 | 65536) & ~(first ? 0 : 16) & ~(last ? 0 : 65568);
            e.BoxRight = e.TerWinWidth - TwipsToScrX(e.PfmtId[pfmt].RightIndentTwips) + TwipsToScrX(50);
        }

        // the paragraph id like pfmt with one value changed (1 left, 2 right, 3 first indent, 4 space
        // before, 5 after, 6 between, 7 tab id, 8 bullet id, 9 formatting flags, 10 style, 11 flags,
        // 12 shading, 13 flow), made or found by NewParaId2
        internal int SetParaParam(int pfmt, int ParamId, object val)
        {
            tc.StrPfmt p = e.PfmtId[pfmt].Copy();
            int v = val is System.Drawing.Color ? ToColorRef((System.Drawing.Color)val) : COp.ArgInt(val);
            switch (ParamId)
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
                default: return pfmt;
            }
            return NewParaId2(pfmt, p);
        }

        // fills and/or outlines the path begun on the device context
        internal void StrokeAndFillPath(IntPtr hdc, bool fill, System.Drawing.Color BackColor, System.Drawing.Pen OutlinePen)
        {
            IntPtr brush = fill ? PathGdi.CreateSolidBrush(ToColorRef(BackColor)) : PathGdi.GetStockObject(PathGdi.NULL_BRUSH);
            IntPtr pen = OutlinePen != null ? PathGdi.CreatePen(0, (int)Math.Max(1, OutlinePen.Width), ToColorRef(OutlinePen.Color)) : PathGdi.GetStockObject(PathGdi.NULL_PEN);
            IntPtr OldBrush = Win32.SelectObject(hdc, brush), OldPen = Win32.SelectObject(hdc, pen);
            if (fill && OutlinePen != null) PathGdi.StrokeAndFillPath(hdc);
            else if (fill) PathGdi.FillPath(hdc);
            else PathGdi.StrokePath(hdc);
            Win32.SelectObject(hdc, OldBrush);
            Win32.SelectObject(hdc, OldPen);
            if (fill) Win32.DeleteObject(brush);
            if (OutlinePen != null) Win32.DeleteObject(pen);
        }

        // whether the selection holds table cells (its ends lie in different cells)
        internal bool TableHilighted()
        {
            if (e.HilightType == 0) return false;
            int b = e.text[Math.Min(e.HilightBegRow, e.TotalLines - 1)].cid, en = e.text[Math.Min(e.HilightEndRow, e.TotalLines - 1)].cid;
            return (b > 0 || en > 0) && b != en;
        }

        // the tracked change at line/col: "Inserted/Deleted by reviewer" with its time; false when none
        internal bool TrackingComment(object LineNo, object ColNo, out string msg)
        {
            msg = "";
            int line = COp.ArgInt(LineNo), col = COp.ArgInt(ColNo);
            if (line < 0 || line >= e.TotalLines || col < 0 || col >= e.text[line].len) return false;
            int font = GetCurCfmt(line, col);
            int rev = e.TerFont[font].InsRev > 0 ? e.TerFont[font].InsRev : e.TerFont[font].DelRev;
            if (rev <= 0) return false;
            string who = rev < e.TotalReviewers ? e.reviewer[rev].name : "";
            msg = (e.TerFont[font].InsRev > 0 ? "Inserted" : "Deleted") + (string.IsNullOrEmpty(who) ? "" : " by " + who);
            tc.ClsDateTime t = e.TerFont[font].InsRev > 0 ? e.TerFont[font].InsTime : e.TerFont[font].DelTime;
            if (t != null) msg += " " + t.dt.ToString("g");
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
        internal void XlateRtfHex(string str)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string s = str ?? "";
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

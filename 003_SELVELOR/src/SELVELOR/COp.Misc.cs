// The operation DC of a graphics and the GDI calls
// made on it, timers, comment stories, character tags, form controls, list numbers and pagination.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        // the GDI and user32 calls of this part that COp.Win32 and COp.Win32Draw do not declare
        internal static class Win32Misc {
        [DllImport("gdi32.dll")] internal static extern int SetBkMode(IntPtr hdc, int mode);
        [DllImport("gdi32.dll")] internal static extern int SelectClipRgn(IntPtr hdc, IntPtr rgn);
        [DllImport("gdi32.dll")] internal static extern bool Polygon(IntPtr hdc, OP_POINT[] pt, int count);
        [DllImport("gdi32.dll")] internal static extern bool Ellipse(IntPtr hdc, int left, int top, int right, int bottom);
        [DllImport("gdi32.dll")] internal static extern bool Arc(IntPtr hdc, int left, int top, int right, int bottom, int x1, int y1, int x2, int y2);
        [DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
        [DllImport("user32.dll")] internal static extern IntPtr SetTimer(IntPtr hwnd, IntPtr id, int msec, IntPtr proc);
        [DllImport("user32.dll")] internal static extern bool KillTimer(IntPtr hwnd, IntPtr id);
        }

        // ---- the operation DC: the HDC of a graphics, open while drawing goes through GDI (e.OpGr)

        private int OpGrSlot(Graphics gr)
        {
            if (gr == null) return -1;
            for (int i = 0; i < e.TotalOpGrs; i++)
                if (e.OpGr[i].gr == gr) return i;
            return -1;
        }

        // the HDC of gr, opened on the first call and kept open until it is released
        internal IntPtr GetOpDC(Graphics gr)
        {
            int i = OpGrSlot(gr);
            if (i < 0)
            {
                for (i = 0; i < e.TotalOpGrs; i++)
                    if (e.OpGr[i].gr == null) break;
                if (i == e.TotalOpGrs)
                {
                    if (e.OpGr == null || i >= e.OpGr.Length) e.OpGr = ReAlloc(e.OpGr, i + 4);
                    e.TotalOpGrs++;
                }
                e.OpGr[i].gr = gr;
                e.OpGr[i].hDC = IntPtr.Zero;
            }
            if (e.OpGr[i].hDC == IntPtr.Zero) e.OpGr[i].hDC = gr.GetHdc();
            return e.OpGr[i].hDC;
        }

        internal bool OpDCIsOpen(Graphics gr)
        {
            int i = OpGrSlot(gr);
            return i >= 0 && e.OpGr[i].hDC != IntPtr.Zero;
        }

        // while a paint runs (CloseDC off) the DC stays open for the next GDI call
        internal void ReleaseOpDC(Graphics gr) { ReleaseOpDC(gr, e.CloseDC); }

        // force: released even inside a paint, before the graphics is used through GDI+ again
        internal void ReleaseOpDC(Graphics gr, bool force)
        {
            int i = OpGrSlot(gr);
            if (!force || i < 0 || e.OpGr[i].hDC == IntPtr.Zero) return;
            gr.ReleaseHdc(e.OpGr[i].hDC);
            e.OpGr[i].hDC = IntPtr.Zero;
        }

        internal IntPtr SelectObject(IntPtr hdc, IntPtr obj) { return Win32.SelectObject(hdc, obj); }
        internal bool MoveToEx(IntPtr hdc, int x, int y, IntPtr pt) { return Win32.MoveToEx(hdc, x, y, pt); }

        // the background mode of each graphics (GDI starts with OPAQUE); set on its DC as well when open
        private static readonly ConditionalWeakTable<Graphics, StrongBox<int>> BkModes = new ConditionalWeakTable<Graphics, StrongBox<int>>();

        internal int GetBkMode(Graphics gr)
        {
            StrongBox<int> mode;
            return gr != null && BkModes.TryGetValue(gr, out mode) ? mode.Value : OPAQUE;
        }

        // the previous mode is returned
        internal int SetBkMode(Graphics gr, int mode)
        {
            int old = GetBkMode(gr);
            if (gr == null) return old;
            BkModes.GetOrCreateValue(gr).Value = mode;
            if (OpDCIsOpen(gr)) Win32Misc.SetBkMode(GetOpDC(gr), mode);
            return old;
        }

        // the states saved on each graphics, their ids counting from 1
        private static readonly ConditionalWeakTable<Graphics, List<System.Drawing.Drawing2D.GraphicsState>> SavedStates =
            new ConditionalWeakTable<Graphics, List<System.Drawing.Drawing2D.GraphicsState>>();

        internal int SaveDC(Graphics gr)
        {
            if (OpDCIsOpen(gr)) return Win32.SaveDC(GetOpDC(gr));
            List<System.Drawing.Drawing2D.GraphicsState> states = SavedStates.GetOrCreateValue(gr);
            states.Add(gr.Save());
            return states.Count;
        }

        // back to the state saved under id; the states saved after it are dropped
        internal void RestoreDC(Graphics gr, int id)
        {
            if (OpDCIsOpen(gr)) { Win32.RestoreDC(GetOpDC(gr), id); return; }
            List<System.Drawing.Drawing2D.GraphicsState> states;
            if (id <= 0 || !SavedStates.TryGetValue(gr, out states) || id > states.Count) return;
            gr.Restore(states[id - 1]);
            states.RemoveRange(id - 1, states.Count - id + 1);
        }

        // the clip region given in device units; no region clears the clip
        internal void SelectClipRgn(Graphics gr, IntPtr hRgn)
        {
            if (OpDCIsOpen(gr)) { Win32Misc.SelectClipRgn(GetOpDC(gr), hRgn); return; }
            if (hRgn == IntPtr.Zero) { gr.ResetClip(); return; }
            Region rgn = Region.FromHrgn(hRgn);
            using (System.Drawing.Drawing2D.Matrix m = gr.Transform)
            {
                m.Invert();
                rgn.Transform(m);
            }
            gr.Clip = rgn;
        }

        // logical (world) points to device points
        internal void LPtoDP(Graphics gr, Point[] pt)
        {
            gr.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.Device, System.Drawing.Drawing2D.CoordinateSpace.World, pt);
        }

        // selects a solid brush (or none) and a pen (or none) into the DC, runs draw, puts the old ones back
        private void WithBrushAndPen(Graphics gr, bool fill, Color BrushColor, Pen pen, Action<IntPtr> draw)
        {
            IntPtr hdc = GetOpDC(gr);
            IntPtr hBrush = fill ? Win32Draw.CreateSolidBrush(ToColorRef(BrushColor)) : IntPtr.Zero;
            IntPtr hPen = pen != null ? CreatePen(pen) : IntPtr.Zero;
            IntPtr OldBrush = Win32.SelectObject(hdc, fill ? hBrush : Win32Draw.GetStockObject(Win32Draw.NULL_BRUSH));
            IntPtr OldPen = Win32.SelectObject(hdc, pen != null ? hPen : Win32Draw.GetStockObject(Win32Draw.NULL_PEN));
            draw(hdc);
            Win32.SelectObject(hdc, OldPen);
            Win32.SelectObject(hdc, OldBrush);
            if (hPen != IntPtr.Zero) Win32.DeleteObject(hPen);
            if (hBrush != IntPtr.Zero) Win32.DeleteObject(hBrush);
        }

        private static OP_POINT[] ToOpPoints(Point[] pt)
        {
            OP_POINT[] p = new OP_POINT[pt.Length];
            for (int i = 0; i < pt.Length; i++) { p[i].x = pt[i].X; p[i].y = pt[i].Y; }
            return p;
        }

        // a filled polygon without outline
        internal void Polygon(Graphics gr, Color BrushColor, Point[] pt) { Polygon(gr, true, BrushColor, null, pt); }

        internal void Polygon(Graphics gr, bool fill, Color BrushColor, Pen pen, Point[] pt)
        {
            OP_POINT[] p = ToOpPoints(pt);
            WithBrushAndPen(gr, fill, BrushColor, pen, hdc => Win32Misc.Polygon(hdc, p, p.Length));
        }

        internal void Ellipse(Graphics gr, bool fill, Color BrushColor, Pen pen, object r)
        {
            RECT rect = (RECT)r;
            WithBrushAndPen(gr, fill, BrushColor, pen, hdc => Win32Misc.Ellipse(hdc, rect.left, rect.top, rect.right, rect.bottom));
        }

        // the arc of the ellipse in rect, counter-clockwise from the ray through Beg to the ray through End
        internal void Arc(Graphics gr, Pen pen, object r, int BegX, int BegY, int EndX, int EndY)
        {
            RECT rect = (RECT)r;
            WithBrushAndPen(gr, false, Color.Empty, pen, hdc => Win32Misc.Arc(hdc, rect.left, rect.top, rect.right, rect.bottom, BegX, BegY, EndX, EndY));
        }

        // a block from a source DC to gr
        internal bool BitBlt(Graphics gr, object x, object y, object width, object height, object hSrcDC, object SrcX, object SrcY, object rop)
        {
            bool WasOpen = OpDCIsOpen(gr);
            IntPtr hdc = GetOpDC(gr);
            bool done = Win32.BitBlt(hdc, Convert.ToInt32(x), Convert.ToInt32(y), Convert.ToInt32(width), Convert.ToInt32(height),
                (IntPtr)hSrcDC, Convert.ToInt32(SrcX), Convert.ToInt32(SrcY), Convert.ToInt32(rop));
            if (!WasOpen) ReleaseOpDC(gr, true);
            return done;
        }

        // a block from a source graphics or bitmap to gr: a plain copy of a bitmap is drawn through GDI+,
        // any other raster operation goes through GDI
        internal bool BitBlt(Graphics gr, int x, int y, int width, int height, Graphics SrcGr, Bitmap SrcBM, int SrcX, int SrcY, int rop)
        {
            if (SrcBM != null && rop == SRCCOPY && !OpDCIsOpen(gr))
            {
                gr.DrawImage(SrcBM, new Rectangle(x, y, width, height), SrcX, SrcY, width, height, GraphicsUnit.Pixel);
                return true;
            }
            bool WasOpen = OpDCIsOpen(gr);
            IntPtr hdc = GetOpDC(gr), hSrc, hBmp = IntPtr.Zero, hOld = IntPtr.Zero;
            bool SrcWasOpen = SrcGr != null && OpDCIsOpen(SrcGr);
            if (SrcGr != null)
                hSrc = GetOpDC(SrcGr);
            else
            {
                hSrc = Win32Misc.CreateCompatibleDC(hdc);
                hBmp = SrcBM.GetHbitmap();
                hOld = Win32.SelectObject(hSrc, hBmp);
            }
            bool done = Win32.BitBlt(hdc, x, y, width, height, hSrc, SrcX, SrcY, rop);
            if (SrcGr != null)
            {
                if (!SrcWasOpen) ReleaseOpDC(SrcGr, true);
            }
            else
            {
                Win32.SelectObject(hSrc, hOld);
                Win32.DeleteObject(hBmp);
                Win32.DeleteDC(hSrc);
            }
            if (!WasOpen) ReleaseOpDC(gr, true);
            return done;
        }

        // ---- timers: WM_TIMER with the timer id goes to the control's window

        private static IntPtr ToHandle(object h) { return h is IntPtr ? (IntPtr)h : new IntPtr(Convert.ToInt64(h)); }

        // the timer id, or 0 when no timer could be set
        internal int SetTimer(object hwnd, object id, int msec)
        {
            return (int)Win32Misc.SetTimer(ToHandle(hwnd), new IntPtr(Convert.ToInt32(id)), msec, IntPtr.Zero);
        }

        internal void KillTimer(object hwnd, int id) { Win32Misc.KillTimer(ToHandle(hwnd), new IntPtr(id)); }

        // the timer that shows the next frame of an animated picture (id TIMER_ANIM + picture, one at a
        // time; none for a picture without frames), after the current frame's own delay (a GIF's frame
        // delay, in 1/100 s) or 100 ms
        internal void SetAnimTimer(int pict)
        {
            if (pict < 0 || pict >= e.TotalFonts || !e.TerFont[pict].InUse || e.TerFont[pict].anim.TimerId != 0 || e.TerFont[pict].anim.NextAnim == 0) return;
            int cur = e.TerFont[pict].anim.CurAnim > 0 ? e.TerFont[pict].anim.CurAnim : pict;
            int delay = 100;
            Image image = cur < e.TotalFonts ? e.TerFont[cur].image : null;
            if (image != null && Array.IndexOf(image.PropertyIdList, 0x5100) >= 0)
            {
                byte[] d = image.GetPropertyItem(0x5100).Value;
                if (d != null && d.Length >= 4 && BitConverter.ToInt32(d, 0) > 0) delay = BitConverter.ToInt32(d, 0) * 10;
            }
            if (SetTimer(e.hTerWnd, TIMER_ANIM + pict, delay) != 0)
                e.TerFont[pict].anim.TimerId = TIMER_ANIM + pict;
        }

        // ---- flags

        internal int ResetTerOpFlag(int mask) { return ResetUintFlag(ref e.TerOpFlags, mask); }
        internal void ResetTerOpFlag2(int mask) { ResetUintFlag(ref e.TerOpFlags2, mask); }
        internal void ResetTerFlag4(int mask) { ResetUintFlag(ref e.TerFlags4, mask); }

        // width bits of val that end at bit end (bit 0 the lowest)
        internal int GetBitVal(uint val, int end, int width)
        {
            return (int)((val >> (end - width + 1)) & ((1u << width) - 1));
        }

        // ---- list and note numbers

        // 1 A .. 26 Z, 27 AA, 28 BB ...
        internal string AlphaFormat(int num, bool upper)
        {
            if (num <= 0) return num.ToString();
            char c = (char)((upper ? 'A' : 'a') + (num - 1) % 26);
            return new string(c, (num - 1) / 26 + 1);
        }

        internal string romanize(int num, bool upper)
        {
            if (num <= 0) return num.ToString();
            int[] val = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] sym = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < val.Length; i++)
                for (; num >= val[i]; num -= val[i]) sb.Append(sym[i]);
            return upper ? sb.ToString() : sb.ToString().ToLower();
        }

        // ---- comment stories: a font's StoryIds lists the stories (comments) its text belongs to,
        // as story numbers in rising order separated by commas

        private static List<int> StoryIdList(string ids)
        {
            List<int> list = new List<int>();
            if (string.IsNullOrEmpty(ids)) return list;
            foreach (string s in ids.Split(','))
            {
                int id;
                if (int.TryParse(s, out id) && !list.Contains(id)) list.Add(id);
            }
            list.Sort();
            return list;
        }

        private static string StoryIdString(List<int> list) { return string.Join(",", list); }

        internal string AddStoryId(int id, string ids)
        {
            List<int> list = StoryIdList(ids);
            if (!list.Contains(id)) { list.Add(id); list.Sort(); }
            return StoryIdString(list);
        }

        internal string RemoveStoryId(int id, string ids)
        {
            List<int> list = StoryIdList(ids);
            list.Remove(id);
            return StoryIdString(list);
        }

        // a free story slot, cleared; slot 0 is never given out
        internal int GetStorySlot()
        {
            int i;
            for (i = 1; i < e.TotalStories; i++)
                if (e.story[i] == null || !e.story[i].InUse) break;
            if (i >= e.TotalStories)
            {
                i = Math.Max(e.TotalStories, 1);
                e.TotalStories = i + 1;
                e.story = ReAlloc(e.story, e.TotalStories);
                if (e.story[0] == null) e.story[0] = new tc.ClsStory();
            }
            e.story[i] = new tc.ClsStory();
            return i;
        }

        private bool IsComment(int id)
        {
            return id > 0 && id < e.TotalStories && e.story[id] != null && e.story[id].InUse && e.story[id].type == 1;
        }

        internal bool HasComments(int font)
        {
            if (font < 0 || font >= e.TotalFonts) return false;
            foreach (int id in StoryIdList(e.TerFont[font].StoryIds))
                if (IsComment(id)) return true;
            return false;
        }

        // Whether a comment begins (begin) at the character at line/col, or ends there: the character
        // carries a comment that the character before (after) it does not. The comments that do are
        // flagged 1 (begin) or 2 (end) for the DOCX writer; at an end, unless writing, the comment's
        // anchor is kept at this character, and a drawn end mark's point (x, y) with it.
        internal bool CheckForCommentChange(bool begin, int line, int col, bool draw, int x, int y, bool writing)
        {
            if (line < 0 || line >= e.TotalLines || e.text[line] == null || col < 0 || col >= e.text[line].len) return false;
            List<int> ids = StoryIdList(e.TerFont[GetCurCfmt(line, col)].StoryIds);
            int NearLine = line, NearCol = begin ? col - 1 : col + 1;
            if (NearCol < 0) { NearLine--; NearCol = NearLine >= 0 ? e.text[NearLine].len - 1 : -1; }
            else if (NearCol >= e.text[line].len) { NearLine++; NearCol = 0; }
            List<int> near = NearLine >= 0 && NearLine < e.TotalLines && NearCol >= 0 && NearCol < e.text[NearLine].len
                ? StoryIdList(e.TerFont[GetCurCfmt(NearLine, NearCol)].StoryIds) : new List<int>();
            int flag = begin ? 1 : 2;
            bool found = false;
            for (int id = 1; id < e.TotalStories; id++)
            {
                if (!IsComment(id)) continue;
                if (!ids.Contains(id) || near.Contains(id))
                {
                    ResetUintFlag(ref e.story[id].flags, flag);
                    continue;
                }
                found = true;
                e.story[id].flags |= flag;
                if (!begin && !writing)
                {
                    e.story[id].line = line;
                    e.story[id].col = col;
                    if (draw) { e.story[id].x1 = x; e.story[id].y1 = y; }
                }
            }
            return found;
        }

        // ---- character tags: text[line].tag holds, for each character, the first of its chain of tags

        private void TagToChain(int line, int col, int tag)
        {
            tc.ClsLinePtr l = e.text[line];
            if (l.tag == null || l.tag.Length < l.len) l.tag = ReAlloc(l.tag, Math.Max(l.len, 1));
            if (l.tag[col] <= 0) { l.tag[col] = tag; return; }
            int t = l.tag[col];
            while (e.CharTag[t].next > 0 && e.CharTag[t].next != tag) t = e.CharTag[t].next;
            if (t != tag) e.CharTag[t].next = tag;
        }

        // a new tag of the type, name, text and number at the character, after any tag it has
        internal void SetTag(int line, int col, int type, string name, object AuxText, object AuxInt)
        {
            int tag = GetTagSlot();
            if (tag <= 0) return;
            e.CharTag[tag].type = type;
            e.CharTag[tag].name = name;
            e.CharTag[tag].AuxText = AuxText as string;
            e.CharTag[tag].AuxInt = AuxInt == null ? 0 : Convert.ToInt32(AuxInt);
            e.CharTag[tag].next = 0;
            TagToChain(line, col, tag);
        }

        // the character tag ids of a line, one for each character, to be set and then given back by CloseCtid
        private ushort[] CtidBuf;
        private int CtidLine = -1;

        internal ushort[] OpenCtid(int line)
        {
            tc.ClsLinePtr l = e.text[line];
            CtidBuf = new ushort[Math.Max(l.len, 1)];
            CtidLine = line;
            if (l.tag != null)
                for (int i = 0; i < CtidBuf.Length && i < l.tag.Length; i++) CtidBuf[i] = (ushort)l.tag[i];
            return CtidBuf;
        }

        internal void CloseCtid(int line)
        {
            if (line != CtidLine || CtidBuf == null) return;
            tc.ClsLinePtr l = e.text[line];
            bool any = false;
            int[] tag = new int[Math.Max(l.len, 1)];
            for (int i = 0; i < tag.Length && i < CtidBuf.Length; i++) { tag[i] = CtidBuf[i]; any |= tag[i] != 0; }
            l.tag = any ? tag : null;
            CtidBuf = null;
            CtidLine = -1;
        }

        // the tags of a character about to be deleted go to the character after it (or before it at the
        // end of the text)
        internal void TransferTags(int line, int col)
        {
            tc.ClsLinePtr l = e.text[line];
            if (l.tag == null || col >= l.tag.Length || l.tag[col] <= 0) return;
            int tag = l.tag[col];
            l.tag[col] = 0;
            if (col + 1 < l.len) TagToChain(line, col + 1, tag);
            else if (line + 1 < e.TotalLines && e.text[line + 1].len > 0) TagToChain(line + 1, 0, tag);
            else if (col > 0) TagToChain(line, col - 1, tag);
        }

        // ---- form fields and other controls

        internal bool IsControl(int pict) { return pict >= 0 && pict < e.TotalFonts && e.TerFont[pict].ctl != null; }

        // Makes the window control of a form field picture (check box, drop-down list or text box) from its
        // form data and places it, hidden until painted, in the parent (the control itself when none).
        // A picture without a size takes the control's own size.
        internal void RealizeControl(int pict, object parent)
        {
            tc.ClsForm form = e.TerFont[pict].form;
            if (form == null || e.TerFont[pict].ctl != null) return;
            System.Windows.Forms.Control ctl;
            if (form.CtlClass == "CheckBox")
                ctl = new System.Windows.Forms.CheckBox { Checked = form.InitNum != 0 };
            else if (form.CtlClass == "ComboBox")
            {
                System.Windows.Forms.ComboBox combo = new System.Windows.Forms.ComboBox();
                combo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                if (!string.IsNullOrEmpty(form.ListItems)) combo.Items.AddRange(form.ListItems.Split('|'));
                if (form.InitNum >= 0 && form.InitNum < combo.Items.Count) combo.SelectedIndex = form.InitNum;
                ctl = combo;
            }
            else
            {
                System.Windows.Forms.TextBox box = new System.Windows.Forms.TextBox();
                if (form.MaxLen > 0) box.MaxLength = form.MaxLen;
                box.Text = form.InitText ?? "";
                ctl = box;
            }
            ctl.Name = form.name ?? "";
            if (form.FontId > 0 && form.FontId < e.TotalFonts && e.TerFont[form.FontId].font != null) ctl.Font = e.TerFont[form.FontId].font;
            ctl.Visible = false;
            if (e.TerFont[pict].PictWidth <= 0) e.TerFont[pict].PictWidth = ScrToTwipsX(ctl.Width);
            if (e.TerFont[pict].PictHeight <= 0) e.TerFont[pict].PictHeight = ScrToTwipsY(ctl.Height);
            ctl.Width = TwipsToScrX(e.TerFont[pict].PictWidth);
            ctl.Height = TwipsToScrY(e.TerFont[pict].PictHeight);
            ((parent as System.Windows.Forms.Control) ?? e).Controls.Add(ctl);
            e.TerFont[pict].ctl = ctl;
            SetPictSize(pict, ctl.Height, ctl.Width, true);
        }

        // ---- selection, paragraphs and notes

        // whether the selection runs from the start to the end of the document
        internal bool AllSelected()
        {
            if (e.HilightType == 0 || e.TotalLines == 0) return false;
            int BegRow = e.HilightBegRow, BegCol = e.HilightBegCol, EndRow = e.HilightEndRow, EndCol = e.HilightEndCol;
            if (EndRow < BegRow || (EndRow == BegRow && EndCol < BegCol))
            {
                BegRow = e.HilightEndRow; BegCol = e.HilightEndCol; EndRow = e.HilightBegRow; EndCol = e.HilightBegCol;
            }
            int last = e.TotalLines - 1;
            return BegRow == 0 && BegCol == 0 && (EndRow > last || (EndRow == last && EndCol >= e.text[last].len));
        }

        private int TwipsToX(int twips, bool screen) { return screen ? TwipsToScrX(twips) : TwipsToUnitX(twips); }
        private int TwipsToY(int twips, bool screen) { return screen ? TwipsToScrY(twips) : TwipsToUnitY(twips); }

        // The offset of the first line of a paragraph from its left indent. With a bullet or number, the
        // bullet goes at the first line indent (bullet_left from the text start less IndentLeft) and the
        // text after it: back at the left indent for a hanging indent, else one default tab further.
        internal int GetFirstIndent(int line, out int IndentLeft, out bool bullet, out int bullet_left, bool screen)
        {
            int pfmt = e.text[line].pfmt;
            int first = TwipsToX(e.PfmtId[pfmt].FirstIndentTwips, screen);
            int blt = e.PfmtId[pfmt].BltId;
            bullet = blt > 0 && blt < e.TotalBlts;
            bullet_left = 0;
            IndentLeft = 0;
            if (!bullet) return first;
            IndentLeft = first < 0 ? -first : TwipsToX(e.DefTabWidth, screen);
            return first + IndentLeft;
        }

        // The space kept above a line for the picture or drawing objects anchored at it that stand above
        // the text (a frame object at or above its paragraph's top): the tallest of them with its bottom margin.
        internal int GetObjSpcBef(int line, bool screen)
        {
            int space = 0;
            for (int i = 1; i < e.TotalParaFrames; i++)
            {
                tc.StrParaFrame f = e.ParaFrame[i];
                if (!f.InUse || f.FirstLine != line || False(f.flags & PARA_FRAME_OBJECT) || True(f.flags & ParaFrame.FlagsEnum.OPF_INVISIBLE) || f.ParaY > 0)
                    continue;
                space = Math.Max(space, f.height + f.BotMarg);
            }
            return space > 0 ? TwipsToY(space, screen) : 0;
        }

        // Draws (draw) the footnote text of a line at x, y in its fonts and returns the height it takes.
        internal int ExtractFootnote(Graphics gr, int x, int y, int line, int sect, bool screen, bool draw)
        {
            tc.ClsLinePtr l = e.text[line];
            int height = 0;
            for (int col = 0; col < l.len; )
            {
                int font = GetCurCfmt(line, col), end = col;
                while (end < l.len && GetCurCfmt(line, end) == font) end++;
                if (True(e.TerFont[font].style & 2048))
                {
                    bool prt = !screen && e.PrtFont != null && font < e.PrtFont.Length;
                    string run = new string(l.txt, col, end - col).TrimEnd(e.ParaChar, e.CellChar);
                    int h = prt ? e.PrtFont[font].height : e.TerFont[font].height;
                    if (h <= 0) h = TwipsToY(e.TerFont[font].TwipsSize, screen);
                    height = Math.Max(height, h);
                    if (draw && run.Length > 0)
                    {
                        SIZE size;
                        System.Drawing.Font f = prt ? e.PrtFont[font].font : e.TerFont[font].font;
                        OurSetFont(gr, prt ? e.PrtFont[font].hFont : e.TerFont[font].hFont);
                        SetTextColor(gr, e.TerFont[font].TextColor);
                        TextOut(gr, x, y, run, run.Length);
                        GetTextExtentPoint(gr, f, run, run.Length, out size);
                        x += size.cx;
                    }
                }
                col = end;
            }
            return height;
        }

        // shows or hides the page headers and footers in page mode; the pages are laid out again
        internal void ToggleViewHdrFtr()
        {
            e.ViewPageHdrFtr = !e.ViewPageHdrFtr;
            if (!e.ViewPageHdrFtr) e.EditPageHdrFtr = false;
            RequestPagination(true);
            PaintTer();
        }

        // ---- pagination

        // Lays the document out in pages: the lines are word-wrapped first (wrap), then paged by the
        // layout engine (RequestPagination) again until no line changes page or MaxIter passes (0: no
        // limit) have run. The caret's page is updated; ToCaret brings the first line of that page to
        // the top of the window; repaint repaints the control.
        internal void Repaginate(bool repaint, bool ToCaret, int MaxIter, bool wrap)
        {
            if (wrap && e.TerArg.WordWrap) WordWrap(0, e.TotalLines);
            for (int pass = 0; MaxIter <= 0 || pass < MaxIter; pass++)
            {
                int[] before = new int[e.TotalLines];
                for (int i = 0; i < e.TotalLines; i++) before[i] = e.text[i].page;
                int pages = e.TotalPages;
                RequestPagination(true);
                bool changed = pages != e.TotalPages || before.Length != e.TotalLines;
                for (int i = 0; !changed && i < e.TotalLines; i++) changed = before[i] != e.text[i].page;
                if (!changed) break;
            }
            if (e.CurLine >= 0 && e.CurLine < e.TotalLines) e.CurPage = e.text[e.CurLine].page;
            if (ToCaret && e.PageInfo != null && e.CurPage >= 0 && e.CurPage < e.TotalPages) e.BeginLine = e.PageInfo[e.CurPage].FirstLine;
            if (repaint) PaintTer();
        }
    }
}

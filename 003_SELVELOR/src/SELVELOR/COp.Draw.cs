// GDI drawing on an open operation DC, colours,
// caret, drag objects of pictures and controls, highlight segments, print preview, spell-check marks.
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        // drag object types: a picture's frame (1), its corner handles (2) and side handles (3),
        // the frame of an embedded control (4); the ruler uses 5..9 and tables 10..13
        private const int DOBJ_PICT = 1;
        private const int DOBJ_PICT_CORNER = 2;
        private const int DOBJ_PICT_SIDE = 3;
        private const int DOBJ_CONTROL = 4;
        private const int MAX_DOBJ_RECTS = 8;
        private const int MAX_DOBJ_POINTS = 8;

        // the GDI and user32 calls of this part that COp.Win32 does not declare
        internal static class Win32Draw {
        internal const int NULL_BRUSH = 5;
        internal const int NULL_PEN = 8;
        internal const int PS_SOLID = 0;
        internal const int PS_DASH = 1;
        internal const int PS_DOT = 2;
        internal const int PS_DASHDOT = 3;
        internal const int PS_DASHDOTDOT = 4;
        internal const int PS_GEOMETRIC = 0x10000;
        internal const int PS_ENDCAP_FLAT = 0x200;
        internal const int PS_JOIN_MITER = 0x2000;
        internal const int BS_SOLID = 0;
        internal const int DSTINVERT = 0x00550009;
        internal const int R2_NOT = 6;
        [StructLayout(LayoutKind.Sequential)] internal struct LOGBRUSH { internal int lbStyle; internal int lbColor; internal IntPtr lbHatch; }
        [StructLayout(LayoutKind.Sequential)] internal struct NATIVEMSG { internal IntPtr hwnd; internal int message; internal IntPtr wParam; internal IntPtr lParam; internal int time; internal int x; internal int y; }
        [DllImport("gdi32.dll", EntryPoint = "SetBkColor")] internal static extern int SetBkColor(IntPtr hdc, int color);
        [DllImport("gdi32.dll")] internal static extern IntPtr CreateSolidBrush(int color);
        [DllImport("gdi32.dll")] internal static extern IntPtr GetStockObject(int obj);
        [DllImport("gdi32.dll", EntryPoint = "CreatePen")] internal static extern IntPtr CreatePen(int style, int width, int color);
        [DllImport("gdi32.dll", EntryPoint = "ExtCreatePen")] internal static extern IntPtr ExtCreatePen(int style, int width, ref LOGBRUSH brush, int count, IntPtr styles);
        [DllImport("gdi32.dll", EntryPoint = "Rectangle")] internal static extern bool Rectangle(IntPtr hdc, int left, int top, int right, int bottom);
        [DllImport("gdi32.dll", EntryPoint = "RoundRect")] internal static extern bool RoundRect(IntPtr hdc, int left, int top, int right, int bottom, int width, int height);
        [DllImport("gdi32.dll")] internal static extern bool PatBlt(IntPtr hdc, int x, int y, int w, int h, int rop);
        [DllImport("gdi32.dll")] internal static extern int SetROP2(IntPtr hdc, int mode);
        [DllImport("user32.dll", EntryPoint = "FillRect")] internal static extern int FillRect(IntPtr hdc, ref RECT rect, IntPtr brush);
        [DllImport("user32.dll", EntryPoint = "PeekMessageW")] internal static extern bool PeekMessage(out NATIVEMSG msg, IntPtr hwnd, int first, int last, int remove);
        [DllImport("user32.dll")] internal static extern bool CreateCaret(IntPtr hwnd, IntPtr bitmap, int width, int height);
        [DllImport("user32.dll")] internal static extern bool DestroyCaret();
        [DllImport("user32.dll", EntryPoint = "ShowCaret")] internal static extern bool ShowCaret(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "HideCaret")] internal static extern bool HideCaret(IntPtr hwnd);
        }

        // ---- rectangles and colours

        internal void SetRect(out COp.RECT rect, int left, int top, int right, int bottom)
        {
            rect.left = left;
            rect.top = top;
            rect.right = right;
            rect.bottom = bottom;
        }

        internal COp.RECT ToRect(System.Drawing.Rectangle r)
        {
            COp.RECT rect;
            SetRect(out rect, r.Left, r.Top, r.Right, r.Bottom);
            return rect;
        }

        internal System.Drawing.Rectangle ToRectangle(object r)
        {
            COp.RECT rect = (COp.RECT)r;
            return new System.Drawing.Rectangle(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
        }

        internal System.Drawing.RectangleF FromRect(object r)
        {
            COp.RECT rect = (COp.RECT)r;
            return new System.Drawing.RectangleF(rect.left, rect.top, rect.right - rect.left, rect.bottom - rect.top);
        }

        // each channel of the first colour flipped where the second has its bits set
        internal System.Drawing.Color XOrColor(System.Drawing.Color color, System.Drawing.Color mask)
        {
            return System.Drawing.Color.FromArgb(color.R ^ mask.R, color.G ^ mask.G, color.B ^ mask.B);
        }

        // the negative of a colour: white for black, black for white
        internal System.Drawing.Color ReverseColor(System.Drawing.Color color)
        {
            return System.Drawing.Color.FromArgb(255 - color.R, 255 - color.G, 255 - color.B);
        }

        // colours too close to tell apart on screen: the three channels differ by 48 or less in all
        internal bool SameColorApprox(System.Drawing.Color c1, System.Drawing.Color c2)
        {
            return Math.Abs(c1.R - c2.R) + Math.Abs(c1.G - c2.G) + Math.Abs(c1.B - c2.B) <= 48;
        }

        // a pattern colour laid over a background at mix percent (RTF cell shading in percent)
        internal System.Drawing.Color GetShadedColor(System.Drawing.Color FColor, System.Drawing.Color BackColor, int mix)
        {
            if (mix < 0) mix = 0;
            if (mix > 100) mix = 100;
            return System.Drawing.Color.FromArgb(
                BackColor.R + (FColor.R - BackColor.R) * mix / 100,
                BackColor.G + (FColor.G - BackColor.G) * mix / 100,
                BackColor.B + (FColor.B - BackColor.B) * mix / 100);
        }

        // the font like 'font' but with the text colour 'color' (a COLORREF): an existing entry is
        // reused, otherwise a copy is made in a free slot (the bullet caller's other arguments, 0, "",
        // its line and 0, choose nothing more)
        internal int GetNewColor(ushort font, object color, int unused1, string unused2, int LineNo, int unused3)
        {
            System.Drawing.Color NewColor = ToColor(Convert.ToInt32(color));
            if (IsSameColor(e.TerFont[font].TextColor, NewColor)) return font;
            int fid;
            for (fid = 0; fid < e.TotalFonts; fid++)
            {
                if (e.TerFont[fid].InUse && fid != font && IsSameColor(e.TerFont[fid].TextColor, NewColor)
                    && IsFontLikeExceptColor(fid, font))
                    return fid;
            }
            fid = FindOpenSlot();
            e.TerFont[fid] = e.TerFont[font];
            if (e.TerFont[font].CharWidth != null) e.TerFont[fid].CharWidth = (int[])e.TerFont[font].CharWidth.Clone();
            e.TerFont[fid].TextColor = NewColor;
            e.TerFont[fid].InUse = true;
            if (!CreateOneFont(e.TerGr, fid, true))
            {
                e.TerFont[fid].InUse = false;
                return font;
            }
            return fid;
        }

        private bool IsFontLikeExceptColor(int f1, int f2)
        {
            tc.StrFont a = e.TerFont[f1], b = e.TerFont[f2];
            return strcmpi(a.TypeFace, b.TypeFace) == 0 && a.TwipsSize == b.TwipsSize && (uint)a.style == (uint)b.style
                && IsSameColor(a.TextBkColor, b.TextBkColor) && IsSameColor(a.UlineColor, b.UlineColor)
                && a.FieldId == b.FieldId && a.offset == b.offset && a.expand == b.expand && a.TextAngle == b.TextAngle
                && a.CharStyId == b.CharStyId && a.ParaStyId == b.ParaStyId && a.lang == b.lang && a.rtl == b.rtl
                && a.InsRev == b.InsRev && a.DelRev == b.DelRev && a.flags == b.flags && a.CharSet == b.CharSet
                && IsSameStoryIds(a.StoryIds, b.StoryIds) && IsSameFieldCode(a.FieldCode, b.FieldCode);
        }

        // ---- GDI output on the operation DC of a graphics (the callers use these only when it is open)

        // the background colour for opaque text output; the previous one is returned
        internal System.Drawing.Color SetBkColor(System.Drawing.Graphics gr, System.Drawing.Color color)
        {
            System.Drawing.Color old = e.CurBackColor;
            e.CurBackColor = color;
            if (gr != null && OpDCIsOpen(gr))
                Win32Draw.SetBkColor(GetOpDC(gr), ToColorRef(color));
            return old;
        }

        // outline of x,y,width,height like Graphics.DrawRectangle: GDI excludes the right and bottom edges
        internal void Rectangle(System.Drawing.Graphics gr, System.Drawing.Pen pen, int x, int y, int width, int height)
        {
            IntPtr hdc = GetOpDC(gr);
            IntPtr hpen = CreatePen(pen);
            IntPtr OldPen = Win32.SelectObject(hdc, hpen);
            IntPtr OldBrush = Win32.SelectObject(hdc, Win32Draw.GetStockObject(Win32Draw.NULL_BRUSH));
            Win32Draw.Rectangle(hdc, x, y, x + width + 1, y + height + 1);
            Win32.SelectObject(hdc, OldBrush);
            Win32.SelectObject(hdc, OldPen);
            Win32.DeleteObject(hpen);
        }

        internal void FillRect(System.Drawing.Graphics gr, System.Drawing.Color color, ref COp.RECT rect)
        {
            IntPtr hdc = GetOpDC(gr);
            IntPtr hBrush = Win32Draw.CreateSolidBrush(ToColorRef(color));
            Win32Draw.FillRect(hdc, ref rect, hBrush);
            Win32.DeleteObject(hBrush);
        }

        // a rounded rectangle, filled with BrushColor when fill is set, outlined with pen when given
        internal void RoundRect(System.Drawing.Graphics gr, bool fill, System.Drawing.Color BrushColor, System.Drawing.Pen pen, object r, int ArcWidth, int ArcHeight)
        {
            COp.RECT rect = (COp.RECT)r;
            IntPtr hdc = GetOpDC(gr);
            IntPtr hBrush = fill ? Win32Draw.CreateSolidBrush(ToColorRef(BrushColor)) : IntPtr.Zero;
            IntPtr hpen = pen != null ? CreatePen(pen) : IntPtr.Zero;
            IntPtr OldBrush = Win32.SelectObject(hdc, fill ? hBrush : Win32Draw.GetStockObject(Win32Draw.NULL_BRUSH));
            IntPtr OldPen = Win32.SelectObject(hdc, pen != null ? hpen : Win32Draw.GetStockObject(Win32Draw.NULL_PEN));
            Win32Draw.RoundRect(hdc, rect.left, rect.top, rect.right, rect.bottom, ArcWidth, ArcHeight);
            Win32.SelectObject(hdc, OldPen);
            Win32.SelectObject(hdc, OldBrush);
            if (hpen != IntPtr.Zero) Win32.DeleteObject(hpen);
            if (hBrush != IntPtr.Zero) Win32.DeleteObject(hBrush);
        }

        private static int PenStyle(System.Drawing.Pen pen)
        {
            switch (pen.DashStyle)
            {
                case System.Drawing.Drawing2D.DashStyle.Dash: return Win32Draw.PS_DASH;
                case System.Drawing.Drawing2D.DashStyle.Dot: return Win32Draw.PS_DOT;
                case System.Drawing.Drawing2D.DashStyle.DashDot: return Win32Draw.PS_DASHDOT;
                case System.Drawing.Drawing2D.DashStyle.DashDotDot: return Win32Draw.PS_DASHDOTDOT;
                default: return Win32Draw.PS_SOLID;
            }
        }

        // a cosmetic GDI pen like the managed one (the caller deletes it)
        internal IntPtr CreatePen(System.Drawing.Pen pen)
        {
            int width = (int)Math.Round(pen.Width);
            return Win32Draw.CreatePen(PenStyle(pen), width < 1 ? 1 : width, ToColorRef(pen.Color));
        }

        // a geometric GDI pen with flat ends, so a line stops exactly at its end points
        internal IntPtr ExtCreatePen(System.Drawing.Pen pen)
        {
            int width = (int)Math.Round(pen.Width);
            Win32Draw.LOGBRUSH lb = new Win32Draw.LOGBRUSH();
            lb.lbStyle = Win32Draw.BS_SOLID;
            lb.lbColor = ToColorRef(pen.Color);
            return Win32Draw.ExtCreatePen(Win32Draw.PS_GEOMETRIC | PenStyle(pen) | Win32Draw.PS_ENDCAP_FLAT | Win32Draw.PS_JOIN_MITER,
                width < 1 ? 1 : width, ref lb, 0, IntPtr.Zero);
        }

        // the highlighted stretches saved while painting are inverted on gr in one pass
        internal void DrawHlSegs(object g)
        {
            System.Drawing.Graphics gr = (System.Drawing.Graphics)g;
            IntPtr hdc = GetOpDC(gr);
            for (int i = 0; i < e.TotalHlSegs; i++)
                Win32Draw.PatBlt(hdc, e.HlSeg[i].x, e.HlSeg[i].y, e.HlSeg[i].width, e.HlSeg[i].height, Win32Draw.DSTINVERT);
            ReleaseOpDC(gr);
        }

        // the background picture cache made by PaintBkPict: its GDI bitmap, DC and managed bitmap
        internal void DisposeBkPictBM()
        {
            if (e.hBkPictDC != IntPtr.Zero)
            {
                if (e.hPrevBkPictBM != IntPtr.Zero) Win32.SelectObject(e.hBkPictDC, e.hPrevBkPictBM);
                e.BkPictGr.ReleaseHdc(e.hBkPictDC);
                e.hBkPictDC = IntPtr.Zero;
            }
            e.hPrevBkPictBM = IntPtr.Zero;
            if (e.hBkPictBM != IntPtr.Zero)
            {
                Win32.DeleteObject(e.hBkPictBM);
                e.hBkPictBM = IntPtr.Zero;
            }
            if (e.BkPictGr != null)
            {
                e.BkPictGr.Dispose();
                e.BkPictGr = null;
            }
            if (e.BkPictBM != null)
            {
                e.BkPictBM.Dispose();
                e.BkPictBM = null;
            }
        }

        // ---- messages, caret and cursor

        // true when a message in first..last waits for the window; 'remove' as Win32 PeekMessage
        internal bool PeekMessage(out COp.MSG msg, IntPtr hwnd, int first, int last, int remove)
        {
            Win32Draw.NATIVEMSG m;
            bool found = Win32Draw.PeekMessage(out m, hwnd, first, last, remove);
            msg = new COp.MSG();
            return found;
        }

        internal void ShowCaret(object hwnd) { Win32Draw.ShowCaret((IntPtr)hwnd); }

        internal void HideCaret(object hwnd) { Win32Draw.HideCaret((IntPtr)hwnd); }

        // a new caret as tall as the current text (the caret is one per thread, so it is made anew
        // whenever the window origin or the font changes), placed at the cursor position
        internal void InitCaret()
        {
            if (!e.UseWin || !e.Focused) return;
            int height = e.CurTextHeight > 0 ? e.CurTextHeight : e.TerFont[0].height;
            if (height <= 0) height = TwipsToScrY(e.TerArg.PointSize * 20);
            Win32Draw.CreateCaret(e.hTerWnd, IntPtr.Zero, 2, height);
            e.CaretEnabled = true;
            OurSetCaretPos();
            if (!e.CaretHidden) ShowCaret(e.hTerWnd);
        }

        internal void TerDestroyCaret()
        {
            if (!e.CaretEnabled) return;
            Win32Draw.DestroyCaret();
            e.CaretEnabled = false;
        }

        // the view stops following the caret (wheel scrolling moves it freely)
        internal void DisengageCaret()
        {
            e.CaretEngaged = false;
        }

        // the mouse pointer for the point in lParam (client x in the low word, y in the high word; 0:
        // where the mouse is): the wheel pointer while wheel scrolling, a beam over the text area, an arrow elsewhere;
        // 'now' also sets it at once instead of at the next mouse move
        internal void TerSetCursorShape(int lParam, bool now)
        {
            System.Windows.Forms.Cursor cur;
            int x = (short)LOWORD(lParam), y = (short)HIWORD(lParam);
            if (lParam == 0)
            {
                // no point given: where the mouse is now
                System.Drawing.Point pt = e.PointToClient(System.Windows.Forms.Cursor.Position);
                x = pt.X;
                y = pt.Y;
            }
            if (e.WheelShowing && e.WheelCur != null)
                cur = e.WheelCur;
            else if (x >= e.TerWinRect.left && x < e.TerWinRect.right && y >= e.TerWinRect.top && y < e.TerWinRect.bottom)
                cur = System.Windows.Forms.Cursors.IBeam;
            else
                cur = System.Windows.Forms.Cursors.Arrow;
            e.Cursor = cur;
            if (now) System.Windows.Forms.Cursor.Current = cur;
        }

        internal void OurPrintf(object[] msg) { htmlpdf.CMisc.StcPrintf(msg); }

        // a message box for the user; a server or batch run has none, the message goes to the debug output
        internal void ShowMessage(string text, object caption, System.Windows.Forms.MessageBoxButtons buttons)
        {
            string title = caption != null ? caption.ToString() : "";
            if (e.InWebServer || e.BatchMode || !System.Windows.Forms.SystemInformation.UserInteractive)
                PrintError(0, title + ": " + text);
            else
                System.Windows.Forms.MessageBox.Show(e, text, title, buttons);
        }

        // ---- drag objects

        // a free drag object slot, with room for its hot rectangles and points
        internal int GetDragObjectSlot()
        {
            int count = e.DragObj == null ? 0 : e.DragObj.Length;
            int i;
            for (i = 0; i < count; i++)
                if (!e.DragObj[i].InUse) break;
            if (i == count) e.DragObj = ReAlloc(e.DragObj, count + 10);
            e.DragObj[i] = new tc.StrDragObj();
            e.DragObj[i].HotRect = new COp.RECT[MAX_DOBJ_RECTS];
            e.DragObj[i].ObjPoint = new System.Drawing.Point[MAX_DOBJ_POINTS];
            return i;
        }

        private void SetHandleRect(ref COp.RECT r, int x, int y, int half)
        {
            SetRect(out r, x - half, y - half, x + half + 1, y + half + 1);
        }

        // the picture selected by a click gets its frame (type 1), four corner handles (type 2) and
        // four side handles (type 3) in window-origin coordinates; they are then drawn
        internal void ShowPictureDragObjects(int pict)
        {
            DeleteDragObjects(DOBJ_PICT, DOBJ_PICT_SIDE);
            int x = e.TerFont[pict].PictX + e.TerWinOrgX, y = e.TerFont[pict].PictY + e.TerWinOrgY;
            int width = e.TerFont[pict].CharWidth != null && e.TerFont[pict].CharWidth.Length > 24 ? e.TerFont[pict].CharWidth[24] : TwipsToScrX(e.TerFont[pict].PictWidth);
            int height = e.TerFont[pict].height;
            int half = TwipsToScrX(45);
            if (half < 2) half = 2;
            int x2 = x + width, y2 = y + height, xm = x + width / 2, ym = y + height / 2;

            int slot = GetDragObjectSlot();
            e.DragObj[slot].InUse = true;
            e.DragObj[slot].type = DOBJ_PICT;
            e.DragObj[slot].id1 = pict;
            e.DragObj[slot].HotRectCount = 1;
            SetRect(out e.DragObj[slot].HotRect[0], x, y, x2, y2);
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(x, y);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(x2, y2);

            slot = GetDragObjectSlot();
            e.DragObj[slot].InUse = true;
            e.DragObj[slot].type = DOBJ_PICT_CORNER;
            e.DragObj[slot].id1 = pict;
            e.DragObj[slot].HotRectCount = 4;
            SetHandleRect(ref e.DragObj[slot].HotRect[0], x, y, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[1], x2, y, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[2], x2, y2, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[3], x, y2, half);

            slot = GetDragObjectSlot();
            e.DragObj[slot].InUse = true;
            e.DragObj[slot].type = DOBJ_PICT_SIDE;
            e.DragObj[slot].id1 = pict;
            e.DragObj[slot].HotRectCount = 4;
            SetHandleRect(ref e.DragObj[slot].HotRect[0], xm, y, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[1], x2, ym, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[2], xm, y2, half);
            SetHandleRect(ref e.DragObj[slot].HotRect[3], x, ym, half);

            e.PictureHilighted = false;
            DrawDragPictRect();
        }

        // the picture frame and its handles are drawn inverted on the screen, so a second call
        // takes them away again; PictureHilighted tells which state is on the screen
        internal void DrawDragPictRect()
        {
            e.PictureHilighted = !e.PictureHilighted;
            if (!e.UseWin || e.DragObj == null) return;
            IntPtr hdc = GetOpDC(e.TerGr);
            int OldRop = Win32Draw.SetROP2(hdc, Win32Draw.R2_NOT);
            IntPtr OldBrush = Win32.SelectObject(hdc, Win32Draw.GetStockObject(Win32Draw.NULL_BRUSH));
            for (int i = 0; i < e.DragObj.Length; i++)
            {
                if (!e.DragObj[i].InUse || e.DragObj[i].type < DOBJ_PICT || e.DragObj[i].type > DOBJ_PICT_SIDE) continue;
                for (int k = 0; k < e.DragObj[i].HotRectCount; k++)
                {
                    COp.RECT r = e.DragObj[i].HotRect[k];
                    if (e.DragObj[i].type == DOBJ_PICT)
                        Win32Draw.Rectangle(hdc, r.left, r.top, r.right, r.bottom);
                    else
                        Win32Draw.PatBlt(hdc, r.left, r.top, r.right - r.left, r.bottom - r.top, Win32Draw.DSTINVERT);
                }
            }
            Win32.SelectObject(hdc, OldBrush);
            Win32Draw.SetROP2(hdc, OldRop);
            ReleaseOpDC(e.TerGr);
        }

        // an embedded control just placed gets a drag object over its frame (type 4, id1 the
        // control's font id), so it can be moved; the control draws itself
        internal void ShowControlDragObjects(int pict)
        {
            int n;
            for (n = 0; n < e.TotalScrCtls; n++)
                if (e.ScrCtl[n].InUse && e.ScrCtl[n].pict == pict) break;
            if (n == e.TotalScrCtls) return;
            int slot;
            int count = e.DragObj == null ? 0 : e.DragObj.Length;
            for (slot = 0; slot < count; slot++)
                if (e.DragObj[slot].InUse && e.DragObj[slot].type == DOBJ_CONTROL && e.DragObj[slot].id1 == pict) break;
            if (slot == count) slot = GetDragObjectSlot();
            int x = e.ScrCtl[n].x - e.TerWinRect.left + e.TerWinOrgX, y = e.ScrCtl[n].y - e.TerWinRect.top + e.TerWinOrgY;
            e.DragObj[slot].InUse = true;
            e.DragObj[slot].type = DOBJ_CONTROL;
            e.DragObj[slot].id1 = pict;
            e.DragObj[slot].HotRectCount = 1;
            SetRect(out e.DragObj[slot].HotRect[0], x - 2, y - 2, x + e.ScrCtl[n].width + 2, y + e.ScrCtl[n].height + 2);
            e.DragObj[slot].ObjPointCount = 2;
            e.DragObj[slot].ObjPoint[0] = new System.Drawing.Point(x, y);
            e.DragObj[slot].ObjPoint[1] = new System.Drawing.Point(x + e.ScrCtl[n].width, y + e.ScrCtl[n].height);
        }

        // hides the embedded control of font 'pict' (-1: every control) and frees its screen slot and
        // drag object; true when a visible control was hidden
        internal bool HideControl(int pict)
        {
            bool hidden = false;
            for (int n = 0; n < e.TotalScrCtls; n++)
            {
                if (!e.ScrCtl[n].InUse || (pict >= 0 && e.ScrCtl[n].pict != pict)) continue;
                if (e.ScrCtl[n].ctl != null && e.ScrCtl[n].ctl.Visible)
                {
                    e.ScrCtl[n].ctl.Visible = false;
                    hidden = true;
                }
                e.ScrCtl[n].InUse = false;
            }
            int count = e.DragObj == null ? 0 : e.DragObj.Length;
            for (int i = 0; i < count; i++)
                if (e.DragObj[i].InUse && e.DragObj[i].type == DOBJ_CONTROL && (pict < 0 || e.DragObj[i].id1 == pict))
                    e.DragObj[i].InUse = false;
            return hidden;
        }

        // ---- scrolling and preview

        // in row mode: every line from the first fits in the text window, so it never scrolls
        internal bool DocFitsInWindow()
        {
            int height = 0;
            for (int line = 0; line < e.TotalLines; line++)
            {
                height += ScrLineHeight(line, false);
                if (height > e.TerWinHeight) return false;
            }
            return true;
        }

        // print preview: the window below the toolbar in the border colour, the page PrtCurPage drawn
        // at screen resolution into a bitmap and shown scaled to fit, centred, with a shadow box
        internal void PaintPrintPreview()
        {
            if (e.TotalPages <= 0) return;
            int page = e.PrtCurPage < 0 ? 0 : (e.PrtCurPage >= e.TotalPages ? e.TotalPages - 1 : e.PrtCurPage);
            System.Drawing.Graphics gr = e.TerGr;
            System.Drawing.Drawing2D.GraphicsState state = gr.Save();
            gr.ResetTransform();
            HideControl(-1);

            COp.RECT area = e.TerRect;
            area.top += e.ToolBarHeight;
            using (System.Drawing.Brush back = new System.Drawing.SolidBrush(e.TextBorderColor))
                gr.FillRectangle(back, ToRectangle(area));

            int PageWidth = GetScrPageWd(page), PageHeight = GetScrPageHt(page);
            int margin = TwipsToScrX(360);
            int AvailWidth = area.right - area.left - 2 * margin, AvailHeight = area.bottom - area.top - 2 * margin;
            if (PageWidth <= 0 || PageHeight <= 0 || AvailWidth <= 0 || AvailHeight <= 0)
            {
                gr.Restore(state);
                return;
            }
            float scale = Math.Min((float)AvailWidth / PageWidth, (float)AvailHeight / PageHeight);
            int width = (int)(PageWidth * scale), height = (int)(PageHeight * scale);
            int x = area.left + (area.right - area.left - width) / 2, y = area.top + (area.bottom - area.top - height) / 2;

            using (System.Drawing.Bitmap bm = new System.Drawing.Bitmap(PageWidth, PageHeight))
            {
                using (System.Drawing.Graphics pg = System.Drawing.Graphics.FromImage(bm))
                {
                    pg.Clear(PageColor());
                    PaintPage(pg, page);
                }
                gr.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                gr.DrawImage(bm, new System.Drawing.Rectangle(x, y, width, height));
            }
            using (System.Drawing.Pen ShadowPen = new System.Drawing.Pen(ToColor(64, 64, 64), 2))
                e.Draw.DrawShadowBox(gr, x - 1, y - 1, x + width, y + height, System.Drawing.Pens.Black, ShadowPen);
            gr.Restore(state);
        }

        // Draws a page onto gr as it is printed: the painter in page mode and printing (with the
        // fonts for output) on frames of its own, gr standing for the window, which shows the page
        // from its top left; the window's state is kept.
        internal void PaintPage(System.Drawing.Graphics gr, int page)
        {
            int SaveOrgX = e.TerWinOrgX, SaveOrgY = e.TerWinOrgY, SaveWidth = e.TerWinWidth, SaveHeight = e.TerWinHeight, SavePaintFlag = e.PaintFlag;
            int SaveTotalFrames = e.TotalFrames, SaveBeginLine = e.BeginLine;
            tc.StrFrame[] SaveFrame = e.frame;
            bool SavePrinting = e.InPrinting, SavePreview = e.InPrintPreview, SavePageMode = e.TerArg.PageMode;
            COp.RECT SaveWinRect = e.TerWinRect;
            System.Drawing.Graphics SaveTerGr = e.TerGr, SaveBufGr = e.BufGr;
            e.TerWinOrgX = 0;
            e.TerWinOrgY = SumPageScrHeight(0, page);
            e.TerWinWidth = GetScrPageWd(page);
            e.TerWinHeight = GetScrPageHt(page);
            SetRect(out e.TerWinRect, 0, 0, e.TerWinWidth, e.TerWinHeight);
            gr.TranslateTransform(0, -e.TerWinOrgY);
            e.TerGr = e.BufGr = gr;
            e.InPrintPreview = false;
            e.InPrinting = e.TerArg.PageMode = true;
            e.PaintFlag = 4;
            try
            {
                for (int i = 0; i < e.TotalFonts; i++)
                    if (e.TerFont[i].InUse) CreateOneFont(gr, i, false);
                e.Draw.PaintFrames(gr, -1);
            }
            finally
            {
                e.InPrinting = SavePrinting;
                e.InPrintPreview = SavePreview;
                e.TerArg.PageMode = SavePageMode;
                e.TerGr = SaveTerGr;
                e.BufGr = SaveBufGr;
                e.PaintFlag = SavePaintFlag;
                e.TerWinRect = SaveWinRect;
                e.TerWinOrgX = SaveOrgX;
                e.TerWinOrgY = SaveOrgY;
                e.TerWinWidth = SaveWidth;
                e.TerWinHeight = SaveHeight;
                e.frame = SaveFrame;
                e.TotalFrames = SaveTotalFrames;
                e.BeginLine = SaveBeginLine;
            }
        }

        // ---- spell checking while painting

        // on when the control shows spelling errors (TerFlags4 256 or the operation flag 268435456, the
        // same test that draws the wiggly line under a font with flag 1024) and a word checker is set
        internal bool DoAutoSpellCheck()
        {
            return (True(e.TerFlags4 & 256) || True(e.TerOpFlags & 268435456)) && e.SpellWordChecker != null
                && !e.InPrinting && !e.InPrintPreview && !e.InRtfRead;
        }

        // each word of the line goes to the word checker; a wrong word gets the font flag 1024 (drawn
        // with the wiggly line), a right one loses it; the line is then marked checked (flags2 1)
        internal void AutoSpellCheck(int line)
        {
            char[] txt = e.text[line].txt;
            int len = e.text[line].len;
            ushort[] cfmt = OpenCfmt(line);
            int col = 0;
            while (col < len)
            {
                while (col < len && !char.IsLetter(txt[col])) col++;
                int beg = col;
                while (col < len && (char.IsLetter(txt[col]) || txt[col] == '\'')) col++;
                if (col == beg) continue;
                string word = new string(txt, beg, col - beg).TrimEnd('\'');
                bool wrong = !e.SpellWordChecker(word);
                for (int k = beg; k < col; k++)
                {
                    int font = cfmt[k];
                    if (True(e.TerFont[font].style & 128)) continue;    // a picture or object (BuildRtfPicture's style bit)
                    if (wrong != True(e.TerFont[font].flags & 1024))
                        cfmt[k] = (ushort)GetSpellFont(font, wrong);
                }
            }
            CloseCfmt(line);
            e.text[line].flags2 |= 1;
        }

        // the font like 'font' with the spelling error flag (1024) set or cleared
        private int GetSpellFont(int font, bool wrong)
        {
            int flags = wrong ? (e.TerFont[font].flags | 1024) : (e.TerFont[font].flags & ~1024);
            for (int fid = 0; fid < e.TotalFonts; fid++)
            {
                if (e.TerFont[fid].InUse && e.TerFont[fid].flags == flags && IsSameColor(e.TerFont[fid].TextColor, e.TerFont[font].TextColor))
                {
                    int SaveFlags = e.TerFont[fid].flags;
                    e.TerFont[fid].flags = e.TerFont[font].flags;
                    bool like = IsFontLikeExceptColor(fid, font);
                    e.TerFont[fid].flags = SaveFlags;
                    if (like) return fid;
                }
            }
            int NewFont = FindOpenSlot();
            e.TerFont[NewFont] = e.TerFont[font];
            if (e.TerFont[font].CharWidth != null) e.TerFont[NewFont].CharWidth = (int[])e.TerFont[font].CharWidth.Clone();
            e.TerFont[NewFont].flags = flags;
            e.TerFont[NewFont].InUse = true;
            return NewFont;
        }

        // ---- pictures

        // a picture that cannot be decoded is shown as a placeholder: a metafile of the picture's
        // size (its \picw/\pich size when no goal size is given) with a grey frame and a cross
        internal void CreateFakeMetafile(ref tc.StrRtfPict pict)
        {
            int TwipsWidth = pict.width > 0 ? pict.width : MulDiv(pict.OrigWidth, 1440, 2540);
            int TwipsHeight = pict.height > 0 ? pict.height : MulDiv(pict.OrigHeight, 1440, 2540);
            if (TwipsWidth <= 0) TwipsWidth = 1440;
            if (TwipsHeight <= 0) TwipsHeight = 1440;
            int width = Math.Max(2, TwipsToScrX(TwipsWidth)), height = Math.Max(2, TwipsToScrY(TwipsHeight));
            System.Drawing.Image image;
            using (System.Drawing.Bitmap RefBM = new System.Drawing.Bitmap(1, 1))
            using (System.Drawing.Graphics RefGr = System.Drawing.Graphics.FromImage(RefBM))
            {
                IntPtr hdc = RefGr.GetHdc();
                try
                {
                    image = new System.Drawing.Imaging.Metafile(hdc, new System.Drawing.Rectangle(0, 0, width, height),
                        System.Drawing.Imaging.MetafileFrameUnit.Pixel, System.Drawing.Imaging.EmfType.EmfPlusDual);
                }
                catch (Exception)
                {
                    // a GDI+ without metafile recording (libgdiplus) gets the same placeholder as a bitmap
                    image = new System.Drawing.Bitmap(width, height);
                }
                finally
                {
                    RefGr.ReleaseHdc(hdc);
                }
            }
            using (System.Drawing.Graphics mg = System.Drawing.Graphics.FromImage(image))
            using (System.Drawing.Pen pen = new System.Drawing.Pen(System.Drawing.Color.Gray))
            {
                mg.DrawRectangle(pen, 0, 0, width - 1, height - 1);
                mg.DrawLine(pen, 0, 0, width - 1, height - 1);
                mg.DrawLine(pen, 0, height - 1, width - 1, 0);
            }
            pict.image = image;
            pict.ImageType = image.RawFormat.Guid;
            if (pict.width <= 0) pict.width = TwipsWidth;
            if (pict.height <= 0) pict.height = TwipsHeight;
        }
    }
}

using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        internal void Rectangle(System.Drawing.Graphics gr, System.Drawing.Pen pen, int x, int y, int width, int height) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color SetBkColor(System.Drawing.Graphics p0, System.Drawing.Color p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetDragObjectSlot() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetRect(out COp.RECT p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void OurPrintf(object[] p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Rectangle ToRectangle(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color XOrColor(System.Drawing.Color p0, System.Drawing.Color p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool PeekMessage(out COp.MSG p0, IntPtr p1, int p2, int p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ShowCaret(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void HideCaret(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color ReverseColor(System.Drawing.Color p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal COp.RECT ToRect(System.Drawing.Rectangle p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void CreateFakeMetafile(ref tc.StrRtfPict p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DrawDragPictRect() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.RectangleF FromRect(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool HideControl(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool SameColorApprox(System.Drawing.Color p0, System.Drawing.Color p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerSetCursorShape(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AutoSpellCheck(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal IntPtr CreatePen(System.Drawing.Pen p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DisengageCaret() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DisposeBkPictBM() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool DoAutoSpellCheck() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool DocFitsInWindow() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DrawHlSegs(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal IntPtr ExtCreatePen(System.Drawing.Pen p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FillRect(System.Drawing.Graphics p0, System.Drawing.Color p1, ref COp.RECT p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetNewColor(ushort p0, object p1, int p2, string p3, int p4, int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color GetShadedColor(System.Drawing.Color p0, System.Drawing.Color p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void InitCaret() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void PaintPrintPreview() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RoundRect(System.Drawing.Graphics p0, bool p1, System.Drawing.Color p2, System.Drawing.Pen p3, object p4, int p5, int p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ShowControlDragObjects(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ShowMessage(string p0, object p1, System.Windows.Forms.MessageBoxButtons p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ShowPictureDragObjects(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerDestroyCaret() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
    }
}

using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        internal int SetBkMode(System.Drawing.Graphics p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool OpDCIsOpen(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetBitVal(uint p0, int p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ReleaseOpDC(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ReleaseOpDC(System.Drawing.Graphics p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool CheckForCommentChange(bool p0, int p1, int p2, bool p3, int p4, int p5, bool p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal IntPtr GetOpDC(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void KillTimer(object p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ResetTerOpFlag(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string AlphaFormat(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal IntPtr SelectObject(IntPtr p0, IntPtr p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SetTimer(object p0, object p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string romanize(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string AddStoryId(int p0, string p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool BitBlt(System.Drawing.Graphics p0, object p1, object p2, object p3, object p4, object p5, object p6, object p7, object p8) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool BitBlt(System.Drawing.Graphics p0, int p1, int p2, int p3, int p4, System.Drawing.Graphics p5, System.Drawing.Bitmap p6, int p7, int p8, int p9) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetStorySlot() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RealizeControl(int p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string RemoveStoryId(int p0, string p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsControl(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool MoveToEx(IntPtr p0, int p1, int p2, IntPtr p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Polygon(System.Drawing.Graphics p0, System.Drawing.Color p1, System.Drawing.Point[] p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Polygon(System.Drawing.Graphics p0, bool p1, System.Drawing.Color p2, System.Drawing.Pen p3, System.Drawing.Point[] p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Repaginate(bool p0, bool p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ResetTerFlag4(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ResetTerOpFlag2(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SelectClipRgn(System.Drawing.Graphics p0, IntPtr p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetAnimTimer(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetTag(int p0, int p1, int p2, string p3, object p4, object p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool AllSelected() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Arc(System.Drawing.Graphics p0, System.Drawing.Pen p1, object p2, int p3, int p4, int p5, int p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void CloseCtid(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Ellipse(System.Drawing.Graphics p0, bool p1, System.Drawing.Color p2, System.Drawing.Pen p3, object p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ExtractFootnote(System.Drawing.Graphics p0, int p1, int p2, int p3, object p4, bool p5, bool p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetBkMode(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetDatestring(string p0, out string p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetFirstIndent(int p0, out int p1, out bool p2, out int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetObjSpcBef(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool HasComments(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void LPtoDP(System.Drawing.Graphics p0, System.Drawing.Point[] p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal ushort[] OpenCtid(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RestoreDC(System.Drawing.Graphics p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SaveDC(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ToggleViewHdrFtr() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TransferTags(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
    }
}

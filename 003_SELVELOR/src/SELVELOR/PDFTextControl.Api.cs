using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    public partial class PDFTextControl
    {
        internal void TerCreateControl() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool SelectTerText(int p0, int p1, int p2, int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SendMessageToParent(object p0, int p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool FireDoDNS(PDFTextControl p0, int p1, int p2, string p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerDeleteBlock(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerLocateFieldChar(int p0, object p1, bool p2, ref int p3, ref int p4, bool p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerPixToTextPos(int p0, int p1, int p2, out int p3, ref int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerTextPosToPix(int p0, int p1, int p2, out int p3, out int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void Validate() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FirePostPaint(PDFTextControl p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal string GetTerBuffer() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InDesignMode() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InsertRtfBuf(string p0, int p1, int p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerAbsToRowCol(int p0, out int p1, out int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerEnableTracking(bool p0, string p1, bool p2, int p3, System.Drawing.Color p4, int p5, System.Drawing.Color p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetCaretPos() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerGetLineParam(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerLocateStyleChar(int p0, bool p1, ref int p2, ref int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerPastePicture(string p0, object p1, int p2, int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerRowColToAbs(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerSearchReplace(ref string p0, string p1, int p2, int p3, ref int p4, out int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
    }
}

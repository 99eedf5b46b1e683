using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        internal bool FlushRtfLine(tc.ClsRtfOut rtf) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsRtfSameFont(tc.ClsRtfOut rtf, int FontId, int OrigFont) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetTextExtentPoint(System.Drawing.Graphics gr, System.Drawing.Font font, string str, int len, out SIZE size) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int RtlX(int p0, int p1, int p2, object p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TwipsToUnitX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color PageColor() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal IntPtr OurSetFont(System.Drawing.Graphics p0, System.IntPtr p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TwipsToUnitY(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsSectionBorder(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int LwrCharWidth(int p0, bool p1, char p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetTextExtentPoint(System.Drawing.Graphics p0, System.IntPtr p1, string p2, int p3, out COp.SIZE p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ScrLineHeight(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerTextExtentX(object p0, string p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int UnitToScrX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TerWrapWidth(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetFrame(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetPixel(System.Drawing.Graphics p0, int p1, int p2, System.Drawing.Color p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int FrameRotateX(int p0, int p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int FrameRotateY(int p0, int p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int RowColToAbs(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AbsToRowCol(int p0, out int p1, out int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FrameRotateRect(ref COp.RECT p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ScrToUnitX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int UnitToScrY(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int CreateCommentFont(System.Drawing.Graphics p0, int p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetNewFont(System.Drawing.Graphics p0, int p1, string p2, int p3, int p4, object p5, object p6, object p7, int p8, int p9, int p10, int p11, int p12, int p13, int p14, int p15, object p16, int p17, int p18, int p19, object p20) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ScrToUnitY(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void EnableVScrollBar(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool LineSelected(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int LineTextAngle(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RecreateFonts(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RtlRect(ref COp.RECT p0, object p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TwipsToOrigScrX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ColToUnits(int p0, int p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DrawDragFrameTabs() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FrameNoRotateDC(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FrameRotateDC(System.Drawing.Graphics p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetLineHeight(int p0, out int p1, out int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetLinePoints(int p0, ref int p1, ref int p2, ref int p3, ref int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetRowHeight(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetStoryFont(int p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetTextHeight(object p0, object p1, int p2, bool p3, out int p4, out int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsHiddenLine(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void LinePointsToRect(object p0, object p1, object p2, object p3, object p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool LineTo(IntPtr p0, int p1, int p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int LineToUnits(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void OurSetCaretPos() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RefreshFrames(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SetFontFieldId(int p0, object p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetScrollBars() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SumPageScrHeight(int p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerMousePos(int p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int TwipsToOrigScrY(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AdjustHiddenPos() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AdjustHtmlPictWidth() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AdjustHtmlRulerWidth() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ChangeLineTextStyle(int p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetCellColumn(object p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetCurPage(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetFrameSpace(int p0, object p1, out int p2, out int p3, out int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal ushort[] GetLineCharWidth(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal tc.StrLineSeg[] GetLineSeg(int p0, object p1, out int p2, object p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal tc.StrLineSeg[] GetLineSeg2(int p0, ushort[] p1, out int p2, int p3, object p4, object p5, object p6, int p7) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetLineSpacing(object p0, int p1, out int p2, out int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetLineSpacing2(int p0, object p1, out int p2, out int p3, out int p4, out int p5, bool p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetLineWidth2(int p0, bool p1, bool p2, bool p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetNewStoryFont(ushort p0, object p1, int p2, object p3, int p4, int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetRulerLine() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetScrPageHt(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetTabPos(object p0, object p1, int p2, out int p3, out int p4, out byte p5, bool p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int[] GetTextCharWidth(object p0, char[] p1, int p2, ushort[] p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool HilightCellFrame(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool HilightTableCol(object p0, bool p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void HorScrollCheck() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsLineVisible(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int LastScrollBeginLine() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void NextTextPos(ref int p0, ref int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Point OurPointToClient(System.Drawing.Point p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int PageHdrSect(object p0, out tc.StrHdrFtr p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int PageTextWidth() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void PgmPageVert(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int PointsToScrX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int PointsToUnitX(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void PreviewPageVert(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void PrintOneLine(int p0, System.Drawing.Graphics p1, object p2, int p3, object p4, object p5, int p6, int p7, int p8, object p9, object p10, int p11, int p12, int p13, object p14, object p15, object p16, ushort[] p17, bool p18, int p19, int p20, int p21, ref int p22) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RecreateSections() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ReposPageHdrFtr(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ScrollText() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SetCurLangFont2(int p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TerPosLine2(object p0, bool p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TerSplitLine(int p0, object p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void UnitToTwipsX(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int UnitsToLine(object p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
    }
}

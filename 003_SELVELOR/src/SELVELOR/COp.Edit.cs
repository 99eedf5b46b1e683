using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        internal int GetReviewerSlot() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void GetDateString(string format, out string result, int date) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ExtTextOut(System.Drawing.Graphics p0, int p1, int p2, int p3, char[] p4, int p5, int[] p6) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int ExtTextOut(System.Drawing.Graphics p0, int p1, int p2, int p3, object p4, char[] p5, int p6, int[] p7) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color SetTextColor(System.Drawing.Graphics p0, System.Drawing.Color p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void TextOut(System.Drawing.Graphics p0, int p1, int p2, string p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DeleteDragObjects(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool HiddenText(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DeleteObject(IntPtr p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void ExpandRowArrays(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal System.Drawing.Color GetTextColor(System.Drawing.Graphics p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetstringField(string p0, int p1, char p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SaveUndo(int p0, int p1, int p2, int p3, char p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool AdjustBlockForTable(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void AdjustBlockForTable(ref int p0, ref int p1, ref int p2, ref int p3, bool p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void CreateCellDragObj(int p0, object p1, int p2, int p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DeleteTerObject(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FreeListOr(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetCellSpacing(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool GetListLevelPtr(object p0, object p1, out tc.StrListLevel p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InSameTable(object p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsBreakChar(char p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsFirstTableRow(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsLastTableRow(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsPartRow(bool p0, object p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsSameListOr(object p0, object p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void UpdateDynField(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void CreateRowDragObj(int p0, object p1, int p2, int p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void DelCell(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int DrawText(System.Drawing.Graphics p0, string p1, System.Drawing.Font p2, System.Drawing.Color p3, object p4, int p5) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void FreeList(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int GetBorderCell(int p0, int p1, bool p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool InvokeTextLink(bool p0, object p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsDynField(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void IsMbcsCharSet(int p0, out int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsSpannedRow(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool IsTrackChangePara(object p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int MinTableLevel(int p0, int p1) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void MoveCharInfo(int p0, int p1, int p2, int p3, int p4) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int MultiByteToWideChar(int p0, byte[] p1, out string p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void RepairTable(bool p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void SetParaBorder(int p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal int SetParaParam(int p0, int p1, object p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void StrokeAndFillPath(IntPtr p0, bool p1, System.Drawing.Color p2, System.Drawing.Pen p3) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TableHilighted() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool TrackingComment(object p0, object p1, out string p2) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal bool WordBeingEdited() { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
        internal void XlateRtfHex(string p0) { throw new NotImplementedException("issue 7: SELVELOR engine: layout, drawing, printing and editing"); }
    }
}

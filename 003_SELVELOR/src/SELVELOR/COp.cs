// The engine (COp) the control's modules call: its small helpers, the Win32 calls and the RTF reader's members.
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal partial class COp
    {
        /// <summary>
        /// Stores the one control in both e and parent. Every forwarding property and call below
        /// goes through e, so a COp works only on the control it was built with. The two fields are
        /// separate, so assigning one later does not change the other.
        /// </summary>
        internal COp(PDFTextControl Tern) { e = Tern; parent = Tern; }
        /// <summary>
        /// Returns this instance, like trk and rtfw further down, so code written as init.X, trk.X
        /// or rtfw.X reaches the same object and shares its state.
        /// </summary>
        internal COp init { get { return this; } }
        /// <summary>
        /// These overloads turn a value into a truth test: a number is true when it is not zero, a
        /// bool is itself, and any other argument is true when it is not null. Through the object
        /// overload a boxed value type counts as true even when it is zero. Overload resolution
        /// sends short, byte and char arguments to the int version, so they test their value.
        /// </summary>
        internal bool True(int v) { return v != 0; }
        internal bool True(uint v) { return v != 0; }
        internal bool True(long v) { return v != 0; }
        internal bool True(bool v) { return v; }
        internal bool True(object v) { return v != null; }
        /// <summary>
        /// Each False overload is the exact opposite of the True overload with the same parameter
        /// type, so False(x) == !True(x) for every argument.
        /// </summary>
        internal bool False(int v) { return v == 0; }
        internal bool False(uint v) { return v == 0; }
        internal bool False(long v) { return v == 0; }
        internal bool False(bool v) { return !v; }
        internal bool False(object v) { return v == null; }
        /// <summary>
        /// The four frame flags are 1&lt;&lt;20 through 1&lt;&lt;23. They are separate bits, so
        /// they can be combined with | in one flags value and tested with &amp; one by one.
        /// </summary>
        internal static class ParaFrame { internal static class FlagsEnum {
        internal const int OPF_DASHEDLINE = 1048576;
        internal const int OPF_HAS_PICT_FILL = 2097152;
        internal const int OPF_INVISIBLE = 4194304;
        internal const int OPF_USER_BORDER = 8388608;
        } }
        internal static class PICT { internal const int INLINE = 1; }
        internal static class Border { internal const int BOTTOM = 3; }
        /// <summary>
        /// Doc, mTER, TerDoc, Ter and docGlobal all return the same control, e. The names differ
        /// only so code written against any of them compiles.
        /// </summary>
        internal PDFTextControl Doc { get { return e; } }
        internal COp trk { get { return this; } }
        internal COp rtfw { get { return this; } }
        /// <summary>
        /// Always allocates a new array of length count and copies the overlapping prefix. For
        /// example, an old array of 3 and a count of 5 gives the 3 old items followed by 2 default
        /// values, and a count of 2 keeps only the first 2. A null old array gives all defaults. A
        /// negative count makes the array allocation throw. Callers must use the returned array,
        /// because the old one is left as it was.
        /// </summary>
        internal T[] ReAlloc<T>(T[] OldObj, int count) { T[] NewObj = new T[count]; if (OldObj != null) Array.Copy(OldObj, NewObj, Math.Min(count, OldObj.Length)); return NewObj; }
        /// <summary>
        /// With start &lt;= 0 the same array object is returned, not a copy, so writes through the
        /// result also change src. Otherwise it copies src[start..] into a new array: length 5 with
        /// start 2 gives the 3 items at indexes 2 to 4. When start equals src.Length the result is
        /// empty, and a larger start makes Array.Copy throw.
        /// </summary>
        internal T[] CopyArray<T>(T[] src, int start) { if (src == null) return null; if (start <= 0) return src; T[] dst = new T[Math.Max(0, src.Length - start)]; Array.Copy(src, start, dst, 0, dst.Length); return dst; }
        /// <summary>
        /// Splits a 32-bit value into its two 16-bit halves: 0x00120034 gives HIWORD 0x12 and
        /// LOWORD 0x34. The &amp; 0xFFFF after the arithmetic shift keeps the result between 0 and
        /// 65535 even for negative input, so -1 gives 0xFFFF for both.
        /// </summary>
        internal static int HIWORD(int v) { return (v >> 16) & 0xFFFF; }
        internal static int LOWORD(int v) { return v & 0xFFFF; }
        // the part number idx (from 0) of a string whose parts are separated by sep; "" when there is none
        internal string GetStringField(string str, int idx, char sep) { if (str == null) return ""; string[] parts = str.Split(sep); return idx >= 0 && idx < parts.Length ? parts[idx] : ""; }
        /// <summary>
        /// P/Invoke declarations for the Windows kernel32, gdi32 and user32 calls the engine makes
        /// directly. The marshaller converts each parameter by its declared type, so OP_POINT and
        /// RECT must keep their field order.
        /// </summary>
        internal static class Win32 {
        internal const int FILE_MAP_ALL_ACCESS = 0xF001F;
        /// <summary>
        /// CharSet.Unicode makes the name marshal as a UTF-16 string, which is what the W entry
        /// point takes. The call returns IntPtr.Zero when no mapping of that name can be opened, so
        /// the result must be checked before MapViewOfFile.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr OpenFileMappingW(int access, bool inherit, string name);
        [DllImport("kernel32.dll")] internal static extern IntPtr MapViewOfFile(IntPtr hMap, int access, int offHigh, int offLow, int size);
        /// <summary>
        /// A view from MapViewOfFile is released with UnmapViewOfFile, and a handle from
        /// OpenFileMappingW with CloseHandle. Unmapping the view before closing the mapping handle
        /// keeps the pointer valid for as long as it is read.
        /// </summary>
        [DllImport("kernel32.dll")] internal static extern bool UnmapViewOfFile(IntPtr p);
        [DllImport("kernel32.dll")] internal static extern bool CloseHandle(IntPtr h);
        /// <summary>
        /// Builds a metafile handle from the raw bytes in data, with size as their count.
        /// PlayMetaFile then draws that handle into a device context.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern IntPtr SetMetaFileBitsEx(int size, byte[] data);
        [DllImport("gdi32.dll")] internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
        /// <summary>
        /// SaveDC returns a number that RestoreDC takes back. Saving before SetMapMode and the
        /// extent and origin calls, and restoring afterwards, undoes those mapping changes, so the
        /// context is left as the caller had it.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern int SaveDC(IntPtr hdc);
        [DllImport("gdi32.dll")] internal static extern bool RestoreDC(IntPtr hdc, int saved);
        [DllImport("gdi32.dll")] internal static extern int SetMapMode(IntPtr hdc, int mode);
        /// <summary>
        /// The last IntPtr parameter of these extent and origin calls receives the previous value.
        /// IntPtr.Zero can be passed when that value is not needed.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern bool SetWindowExtEx(IntPtr hdc, int x, int y, IntPtr size);
        [DllImport("gdi32.dll")] internal static extern bool SetViewportExtEx(IntPtr hdc, int x, int y, IntPtr size);
        [DllImport("gdi32.dll")] internal static extern bool SetViewportOrgEx(IntPtr hdc, int x, int y, IntPtr pt);
        [DllImport("gdi32.dll")] internal static extern bool SetWindowOrgEx(IntPtr hdc, int x, int y, IntPtr pt);
        [DllImport("gdi32.dll")] internal static extern bool PlayMetaFile(IntPtr hdc, IntPtr hmf);
        /// <summary>
        /// Copies a cx by cy block of pixels from hdcSrc at (x1, y1) to hdc at (x, y). The rop
        /// argument selects how the pixels combine, and SRCCOPY below is the plain copy.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern bool BitBlt(IntPtr hdc, int x, int y, int cx, int cy, IntPtr hdcSrc, int x1, int y1, int rop);
        [DllImport("gdi32.dll")] internal static extern bool DeleteObject(IntPtr obj);
        [DllImport("gdi32.dll")] internal static extern bool DeleteDC(IntPtr hdc);
        [DllImport("gdi32.dll")] internal static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);
        /// <summary>
        /// BeginPath and EndPath bracket MoveToEx, LineTo, PolyBezierTo and CloseFigure, so those
        /// calls record a path instead of drawing at once. CloseFigure closes the current figure
        /// back to its start point.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern bool BeginPath(IntPtr hdc);
        [DllImport("gdi32.dll")] internal static extern bool EndPath(IntPtr hdc);
        [DllImport("gdi32.dll")] internal static extern bool CloseFigure(IntPtr hdc);
        [DllImport("gdi32.dll")] internal static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr pt);
        [DllImport("gdi32.dll")] internal static extern bool LineTo(IntPtr hdc, int x, int y);
        /// <summary>
        /// The OP_POINT array marshals as consecutive pairs of ints. Each Bezier segment takes
        /// three points (two control points and an end point) starting from the current position,
        /// so count is a multiple of 3.
        /// </summary>
        [DllImport("gdi32.dll")] internal static extern bool PolyBezierTo(IntPtr hdc, OP_POINT[] pt, int count);
        /// <summary>
        /// RECT is passed by ref, so the rectangle marshals as its four ints in the order left,
        /// top, right, bottom.
        /// </summary>
        [DllImport("user32.dll")] internal static extern bool ValidateRect(IntPtr hwnd, ref RECT rect);
        /// <summary>
        /// Used with GWL_STYLE to read and write the window style bits, such as WS_CLIPCHILDREN
        /// below. SetWindowLong returns the previous value.
        /// </summary>
        [DllImport("user32.dll")] internal static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll")] internal static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        }
        /// <summary>
        /// Unlike the two-argument form, this always returns a new array, even when start is 0. The
        /// result has exactly count items, and the copy is cut at the end of src: length 5, start 3
        /// and count 4 copy 2 items and leave 2 defaults. A negative count gives an empty array,
        /// but then Math.Min passes a negative length and Array.Copy throws, so count must be at
        /// least 0 and start at most src.Length.
        /// </summary>
        internal T[] CopyArray<T>(T[] src, int start, int count) { if (src == null) return null; T[] dst = new T[Math.Max(0, count)]; Array.Copy(src, start, dst, 0, Math.Min(count, src.Length - start)); return dst; }
        /// <summary>
        /// The uint cast tests the flag bits' numeric value. Without these overloads a FlagWord
        /// argument could bind to True(object) or False(object), which look only at null.
        /// </summary>
        internal bool True(tc.FlagWord v) { return (uint)v != 0; }
        internal bool False(tc.FlagWord v) { return (uint)v == 0; }
        /// <summary>
        /// Static pass-throughs to tc.ResetUintFlag, one for each flags type. The flags are passed
        /// by ref, so the change lands in the caller's own variable, and the caller also gets the
        /// value tc returns.
        /// </summary>
        internal static int ResetUintFlag(ref int flags, long mask) { return tc.ResetUintFlag(ref flags, mask); }
        internal static uint ResetUintFlag(ref uint flags, long mask) { return tc.ResetUintFlag(ref flags, mask); }
        internal static long ResetUintFlag(ref long flags, long mask) { return tc.ResetUintFlag(ref flags, mask); }
        internal static tc.FlagWord ResetUintFlag(ref tc.FlagWord flags, long mask) { return tc.ResetUintFlag(ref flags, mask); }
        /// <summary>
        /// From here to UpdateRtfStylesheet every method forwards to the RTF reader object e.Rtfr
        /// and returns its result unchanged, so the behavior lives in that object. Parameters
        /// marked ref pass straight through, so changes made to the group reach the caller.
        /// </summary>
        internal bool SendRtfText(tc.ClsRtf rtf) { return e.Rtfr.SendRtfText(rtf); }
        internal bool InitGroupFromStyle(tc.ClsRtf rtf, int id, int type, bool initialize) { return e.Rtfr.InitGroupFromStyle(rtf, id, type, initialize); }
        internal int GetRtfFontId(tc.ClsRtf rtf, ref tc.StrRtfGroup group) { return e.Rtfr.GetRtfFontId(rtf, ref group); }
        internal bool SetRtfParaDefault(tc.ClsRtf rtf, tc.StrRtfGroup[] group) { return e.Rtfr.SetRtfParaDefault(rtf, group); }
        internal bool ImportRtfData(int action, ref tc.StrRtfGroup CurGroup, object data, tc.StrRtfPict pic, tc.StrRtfObject obj) { return e.Rtfr.ImportRtfData(action, ref CurGroup, data, pic, obj); }
        internal int ReadRtfFormField2(tc.ClsRtf rtf, ref tc.StrRtfPict pPict) { return e.Rtfr.ReadRtfFormField2(rtf, ref pPict); }
        internal bool ApplyPictureBrightnessContrast(int pict, int bright, int contrast) { return e.Rtfr.ApplyPictureBrightnessContrast(pict, bright, contrast); }
        internal bool SetRtfFontDefault(tc.ClsRtf rtf, tc.StrRtfGroup[] group) { return e.Rtfr.SetRtfFontDefault(rtf, group); }
        /// <summary>
        /// This one forwards to e.Xml and not to the RTF reader. RTF list handling can therefore
        /// use the XML module's paragraph properties for a list and level.
        /// </summary>
        internal bool AddXmlListParaPropsToGroup(tc.ClsRtf rtf, int RtfLs, int lvl) { return e.Xml.AddXmlListParaPropsToGroup(rtf, RtfLs, lvl); }
        internal bool CreateRtfCell(tc.ClsRtf rtf, tc.StrRtfGroup[] group, int CurGroup) { return e.Rtfr.CreateRtfCell(rtf, group, CurGroup); }
        internal bool DeletePrevPict(tc.ClsRtf rtf) { return e.Rtfr.DeletePrevPict(rtf); }
        internal bool DeleteRtfRow(tc.ClsRtf rtf, int row) { return e.Rtfr.DeleteRtfRow(rtf, row); }
        internal tc.StrRtfGroup GetRtfGroup(tc.ClsRtf rtf) { return e.Rtfr.GetRtfGroup(rtf); }
        internal tc.StrRtfGroup GetRtfGroup(tc.ClsRtf rtf, out int RtfGroup) { return e.Rtfr.GetRtfGroup(rtf, out RtfGroup); }
        internal int GetRtfInsertionLine(tc.ClsRtf rtf) { return e.Rtfr.GetRtfInsertionLine(rtf); }
        internal bool InitRtfGroup(tc.ClsRtf rtf, int RtfGroup) { return e.Rtfr.InitRtfGroup(rtf, RtfGroup); }
        internal bool IsRtfPlainFont(tc.ClsRtf rtf, ref tc.StrRtfGroup group) { return e.Rtfr.IsRtfPlainFont(rtf, ref group); }
        internal int MakeRtfBookmark(tc.ClsRtf rtf, string name) { return e.Rtfr.MakeRtfBookmark(rtf, name); }
        internal int MergeRtfColCells(tc.ClsRtf rtf, int CurCell) { return e.Rtfr.MergeRtfColCells(rtf, CurCell); }
        /// <summary>
        /// Forwards painting to e.Draw. It needs nothing from the RTF state in this class.
        /// </summary>
        internal bool PaintTer() { return e.Draw.PaintTer(); }
        internal int ProcessRtfControl(tc.ClsRtf rtf) { return e.Rtfr.ProcessRtfControl(rtf); }
        internal int ReadRtfLinkedPicture(tc.ClsRtf rtf, string PictFile) { return e.Rtfr.ReadRtfLinkedPicture(rtf, PictFile); }
        internal int RtfLsToLsOr(tc.ClsRtf rtf, int RtfLs) { return e.Rtfr.RtfLsToLsOr(rtf, RtfLs); }
        internal bool SetRtfSectPaperSize(tc.ClsRtf rtf) { return e.Rtfr.SetRtfSectPaperSize(rtf); }
        internal bool SetXlateLs(tc.ClsRtf rtf, int RtfLs, int lsor) { return e.Rtfr.SetXlateLs(rtf, RtfLs, lsor); }
        internal bool UpdateRtfStylesheet(tc.ClsRtf rtf) { return e.Rtfr.UpdateRtfStylesheet(rtf); }
        /// <summary>
        /// The constants below are grouped by the flag word or API they belong to, not by value.
        /// Many share small values such as 1, 2 and 4, so a constant is meaningful only when tested
        /// against its own field. The powers of two in one family can be combined with |.
        /// </summary>
        internal const int MAX_RTF_GROUPS = 10000;
        internal const int PAGE_HDR_FTR = 12288;
        internal const int ETO_OPAQUE = 2;
        /// <summary>
        /// Alpha 0 and blue 1 give an ARGB value that no opaque color has, so CLR_AUTO never
        /// compares equal to CLR_BLACK or CLR_WHITE. A Color cannot be a const, which is why these
        /// colors are static readonly.
        /// </summary>
        internal static readonly System.Drawing.Color CLR_AUTO = System.Drawing.Color.FromArgb(0, 0, 0, 1);
        internal const int PARA_BOX = 240;
        internal const int CMASK_FONT = 1;
        internal const int ID_SEARCH_BACK = 1;
        internal const int RTF_FIRST_FHDRFTR = 1;
        internal const int RTF_HDRFTR = 64;
        internal const int RTF_IN_REVTBL = 128;
        internal const int RTF_RIGHT_PAGE = 1;
        internal const int SIDFLAG_MARK = 1;
        internal const int DSEG_CLOSE = 1;
        internal const int FRAME_BORDER = 2;
        internal const int LFLAG_HDRS_FTRS = 284983296;
        internal const int PARA_FRAME_OBJECT = 4;
        internal const int RTF_REVISED = 128;
        /// <summary>
        /// The raster operation passed to BitBlt for a straight copy of source pixels to the
        /// destination.
        /// </summary>
        internal const int SRCCOPY = 13369376;
        internal const int FNOTEALL = 1;
        internal const int HILIGHT_CHAR = 2;
        internal const int LFLAG_HDRS = 273940480;
        internal const int LFLAG_HDR_FTR = 786432;
        /// <summary>
        /// OPAQUE and TRANSPARENT are the two background modes of the GDI SetBkMode call.
        /// </summary>
        internal const int OPAQUE = 2;
        internal const int RTF_WMETAFILE = 256;
        /// <summary>
        /// The Windows message numbers WM_KEYDOWN, WM_KEYUP, WM_HSCROLL, WM_VSCROLL and
        /// WM_MOUSEFIRST, and the VK_SHIFT key code, use the same values as the Win32 headers. That
        /// lets them be compared directly with messages from the window procedure.
        /// </summary>
        internal const int WM_KEYUP = 257;
        internal const int CMASK_COLOR = 8;
        internal const int ETO_RTLREADING = 128;
        internal const int FNOTENONE = 2;
        internal const int MAX_PAGES = 1000;
        internal const int RTF2_DXTWIP = 1;
        internal const int RTF_DIBITMAP = 0;          // the picture type of every decoded picture, which the painter draws as an image
        internal const int RTF_FACING = 1024;
        internal const int TRANSPARENT = 1;
        internal static readonly System.Drawing.Color CLR_WHITE = System.Drawing.Color.FromArgb(255, 255, 255);
        internal const int CMASK_EXPAND = 4;
        internal const int CMASK_SHADE = 64;
        internal const int ELFX_BOLDSTYLE = 2;
        internal const int ELFX_DBLUNDERLINE = 256;
        internal const int ELFX_HIDDEN = 64;
        internal const int ELFX_ITALICSTYLE = 4;
        internal const int ELFX_LOWER = 131072;
        internal const int ELFX_STRIKETHROUGH = 8;
        internal const int ELFX_SUBSCRIPT = 32;
        internal const int ELFX_SUPERSCRIPT = 16;
        internal const int ELFX_UNDERLINE = 1;
        internal const int ELFX_UPPER = 65536;
        internal const int EXT_HTML_FLAGS = 1;
        internal const int FFLAG_MASK = 1536;
        internal const int FPFLAGS_PICT = 1;
        /// <summary>
        /// The GetWindowLong and SetWindowLong index for the window style word.
        /// </summary>
        internal const int GWL_STYLE = -16;
        internal const int MSG_STATUS_COLUMN = 1;
        internal const int MSG_STATUS_INSERT = 2;
        internal const int MSG_STATUS_LINE = 4;
        internal const int MSG_STATUS_TYPEOVER = 8;
        internal const int RTF_EMFBLIP = 2048;
        internal const int RTF_FIND_FLAGS = 1;
        internal const int RTF_FTNNXT1 = 4096;
        internal const int RTF_HAS_PICT = 2;
        internal const int RTF_IGNORE_FOOTER = 1;
        internal const int RTF_IGNORE_FOOTERF = 2;
        internal const int RTF_IGNORE_HEADER = 4;
        internal const int RTF_IGNORE_HEADERF = 8;
        internal const int RTF_SSCTL = 8192;
        internal const int TFLAG_CLIP = 1;
        internal const int WM_HSCROLL = 276;
        /// <summary>
        /// The character set numbers, such as ANSI 0, SHIFTJIS 128, GB2312 134 and CHINESEBIG5 136,
        /// are the GDI font charset codes.
        /// </summary>
        internal const int ANSI_CHARSET = 0;
        internal const int CMASK_CHARSCALEX = 128;
        internal const int CMASK_COLOR_BACK = 16;
        internal const int CMASK_FONT_CS = 256;
        internal const int CMASK_FONT_DB = 512;
        internal const int CMASK_FONT_HI = 1024;
        internal const int CMASK_POS = 2048;
        internal const int CMASK_SIZE = 2;
        internal const int CMASK_ULINECOL = 32;
        internal const int ELFX_BORDER = 8192;
        internal const int FLAGS2_INLINE = 1;
        internal const int FPFLAGS_ABSCOL = 2;
        internal const int HTYP_NONE = 0;
        internal const int ID_INSERT_CHECKBOX = 2;
        internal const int LFLAG_FHDR_FFTR = 3145728;
        internal const int MSG_STATUS_PAGE = 16;
        internal const int MSG_STATUS_ROW = 32;
        internal const string PASTE_DESC_PICT = "Picture";
        internal const int PFLAG_CENTER = 1;
        internal const int PFLAG_JUST = 2048;
        internal const int PFLAG_LEFT = 1024;
        internal const int PFLAG_RIGHT = 2;
        internal const int PFLAG_STYLES = 96;
        internal const int PF_ALL = 1;
        internal const int PMASK_BACK_COLOR = 512;
        internal const int PMASK_BKCOLOR = 1024;
        internal const int PMASK_BOX = 256;
        internal const int PMASK_FLOW = 65536;
        internal const int PMASK_IND_FIRST = 524288;
        internal const int PMASK_IND_LEFT = 8192;
        internal const int PMASK_IND_RIGHT = 262144;
        internal const int PMASK_JUST_FLAGS = 8;
        internal const int PMASK_KEEP_LINES = 16;
        internal const int PMASK_KEEP_NEXT = 32;
        internal const int PMASK_LIST = 1;
        internal const int PMASK_LIST_LEVEL = 2;
        internal const int PMASK_MARGIN = 131072;
        internal const int PMASK_OUTLINE = 4;
        internal const int PMASK_SPACING = 4096;
        internal const int PMASK_TABS = 2048;
        internal const int PMASK_WIDOWCTRL = 64;
        internal const int PM_NOREMOVE = 0;
        internal const int PM_NOYIELD = 2;
        internal const int PS_JOIN_MASK = 61440;
        internal const int RTF_FTNNRN = 16384;
        internal const int RTF_FTNREST = 32768;
        internal const int RTF_IGNORE_FOOTERL = 16;
        internal const int RTF_IGNORE_FOOTERR = 32;
        internal const int RTF_IGNORE_HEADERL = 64;
        internal const int RTF_IGNORE_HEADERR = 128;
        internal const int RTF_SECT_FORMAT = 1;
        internal const int RTF_SSTABLED = 65536;
        internal const int RTF_WBITMAP = 131072;
        internal const int STYID_NONE = 1;
        internal const int STYLE_PROTECTED = 2;
        internal const int TER_FIELD_FORMCHECK = 1;
        internal const int TER_FIELD_FORMDDLIST = 2;
        internal const int TER_FIELD_FORMTEXT = 4;
        internal const int TER_UPDATE_STATUSBAR = 8;
        internal const int TFE_NOACTIVEX = 1;
        internal const int TFLAG2_PAGENBRS = 1;
        internal const int TIMER_HILIGHT = 1;
        internal const int TIMER_MOUSE_STOP = 2;
        internal const int TIMER_WHEEL_DOWN = 4;
        internal const int TIMER_WHEEL_UP = 8;
        internal const int TOP_ERASE_BKND = 1;
        internal const int TOP_TERWINSPC = 2;
        internal const int TWIPS_PER_INCH = 1;
        internal const int UNIFORM = 4;
        internal const int WM_KEYDOWN = 256;
        internal const int WM_MOUSEFIRST = 512;
        internal const int XMLTYPE_RELS = 2;
        internal const int BSPILL_BOTTOM = 1;
        internal const int BSPILL_CHECKED = 2;
        internal const int BSPILL_LEFT = 4;
        internal const int BSPILL_NONE = 8;
        internal const int BSPILL_RIGHT = 16;
        internal const int BSPILL_TOP = 32;
        internal const int CHINESEBIG5_CHARSET = 136;
        internal static readonly System.Drawing.Color CLR_BLACK = System.Drawing.Color.FromArgb(0, 0, 0);
        internal const int CMASK_AUX = 4096;
        internal const int CMASK_FLOW = 8192;
        internal const int CMASK_FONT_SZ = 16384;
        internal const int CMASK_LANG = 32768;
        internal const int CMASK_OFFSET = 65536;
        internal const int CMASK_SCALE = 131072;
        internal const int FILE_OPEN_IN_IE = 1;
        internal const int FLAGS2_FLIPH = 2;
        internal const int FLAGS2_FLIPV = 4;
        internal const int FLAGS2_GROUP = 8;
        internal const int FLAGS2_TEXT_VALIGN = 16;
        internal const int FPFLAGS_ABSCENTER = 4;
        internal const int FPFLAGS_ABSPAGE = 8;
        internal const int FPFLAGS_ABSPARA = 16;
        internal const int FPFLAGS_ABSRIGHT = 32;
        internal const int FPFLAGS_VALIGN_CNTR = 64;
        internal const int FSTYLE_SPACE = 1;
        internal const int GB2312_CHARSET = 134;
        internal const int HTYP_COLUMN = 2;
        internal const int ID_DOWN = 4;
        internal const int ID_LINE_END = 8;
        internal const int ID_PGDN = 16;
        internal const int ID_UP = 32;
        internal const int LISTF_LOCK_UPWARD = 1;
        internal const int MAC_CHARSET = 77;
        internal const int MAX_FONTS = 256;
        internal const int MAX_TAG = 64;
        /// <summary>
        /// The SetMapMode mode in which SetWindowExtEx and SetViewportExtEx scale x and y
        /// independently. It is the mode needed when a metafile is stretched into a given
        /// rectangle.
        /// </summary>
        internal const int MM_ANISOTROPIC = 8;
        internal const int MSG_STATUS_PARA = 64;
        internal const int PFLAG_KEEPLINES = 16384;
        internal const int PFLAG_KEEPNEXT = 32768;
        internal const int PFLAG_OVERRIDE_MARGIN = 1048576;
        internal const int PF_CLEARED = 2;
        internal const int PF_DIRTY = 4;
        internal const int PF_ERASE = 8;
        internal const int PF_NONE = 16;
        internal const int PI = 8;
        internal const int PICT_CTL = 4;
        internal const int PICT_HTM = 8;
        internal const int RTF1_NOTSUPPORTED = 1;
        internal const int RTF_BEGIN_VERT_CELL = 1;
        internal const int RTF_IGNORE_FOOTER_F = 256;
        internal const int RTF_IGNORE_FOOTER_L = 512;
        internal const int RTF_IGNORE_FOOTER_R = 1024;
        internal const int RTF_IGNORE_HEADER_F = 2048;
        internal const int RTF_IGNORE_HEADER_L = 4096;
        internal const int RTF_IGNORE_HEADER_R = 8192;
        internal const int RTF_IN_FIELD = 256;
        internal const int RTF_JPEG = 262144;
        internal const int RTF_MERGE_PREV_CELL = 1;
        internal const int RTF_PNGIMAGE = 524288;
        internal const int RTF_SHPPROPS = 1048576;
        internal const int RTF_VMERGE_PREV_CELL = 1;
        internal const int SHIFTJIS_CHARSET = 128;
        internal const int SIDFLAG_CHAR = 2;
        internal const int STYLE_EMBOSS = 4;
        internal const int STYLE_PICTURE = 8;
        internal const int TAG_START = 4;
        internal const int TBKPAT_NONE = 1;
        internal const int TER_FIELD_HIDDEN = 16;
        internal const int TER_FIELD_HYPERLINK = 32;
        internal const int TER_HTML_SIZE = 64;
        internal const int TFE2_READPNG = 1;
        internal const int TFE3_NOVECTORFLAG = 1;
        internal const int TFF2_SHAPEAREPICT = 1;
        internal const int TFLAG2_XP_PICTS = 2;
        internal const int TFLAG9_HIDE_STATUS = 1;
        internal const int TIMER_ANIM = 16;
        internal const int VK_SHIFT = 16;
        internal const int WM_VSCROLL = 277;
        internal const int WS_CLIPCHILDREN = 33554432;
        internal const int WTG_SHAPEPROP = 1;
        internal const int XMLTYPE_DOCUMENT = 1;
        /// <summary>
        /// The control that every forwarding property reads and writes. Reassigning it points the
        /// whole engine at another control.
        /// </summary>
        internal PDFTextControl e;
        internal PDFTextControl mTER { get { return e; } }
        internal PDFTextControl TerDoc { get { return e; } }
        internal PDFTextControl parent;
        internal PDFTextControl Ter { get { return e; } }
        internal PDFTextControl docGlobal { get { return e; } }
        /// <summary>
        /// These properties keep no copy. Each get and set goes straight to the control, so an
        /// assignment replaces the control's own array or value. Because arrays are reference
        /// types, changes to the elements of a returned array also show in the control.
        /// </summary>
        internal tc.StrTableRow[] TableRow { get { return e.TableRow; } set { e.TableRow = value; } }
        internal int RtfCurRowId { get { return e.RtfCurRowId; } set { e.RtfCurRowId = value; } }
        internal tc.StrCell[] cell { get { return e.cell; } set { e.cell = value; } }
        internal int RtfInput { get { return e.RtfInput; } set { e.RtfInput = value; } }
        internal tc.StrTableStyle[] TblStyle { get { return e.TblStyle; } set { e.TblStyle = value; } }
        internal const int LANG_es_ES = 3082;
        internal const int XM2_CommentText = 4;
        internal const int RTF2_CopyCharFlags = 268435456;
        internal tc.FlagWord RtfInHdrFtr { get { return e.RtfInHdrFtr; } set { e.RtfInHdrFtr = value; } }
        internal int TerFlags3 { get { return e.TerFlags3; } set { e.TerFlags3 = value; } }
        internal int TotalTblStyles { get { return e.TotalTblStyles; } set { e.TotalTblStyles = value; } }
        /// <summary>
        /// Twenty distinct bits from 1 to 1&lt;&lt;19, one for each API entry, so any set of them
        /// fits in one int mask.
        /// </summary>
        internal const int API_DeselectTerText = 1;
        internal const int API_GetFontInfo = 2;
        internal const int API_GetTerLine = 4;
        internal const int API_SelectTerText = 8;
        internal const int API_SetTerCursorPos = 16;
        internal const int API_TerAbsToRowCol = 32;
        internal const int API_TerCommand = 64;
        internal const int API_TerDeleteBlock = 128;
        internal const int API_TerGetCaretPos = 256;
        internal const int API_TerGetCurFont = 512;
        internal const int API_TerGetEffectiveFont = 1024;
        internal const int API_TerGetLine = 2048;
        internal const int API_TerGetParam = 4096;
        internal const int API_TerGetReadOnly = 8192;
        internal const int API_TerInsertText = 16384;
        internal const int API_TerLocateStyleChar = 32768;
        internal const int API_TerPixToTextPos = 65536;
        internal const int API_TerRowColToAbs = 131072;
        internal const int API_TerSearchReplace = 262144;
        internal const int API_TerTextPosToPix = 524288;
        internal bool EndnoteAtSect { get { return e.EndnoteAtSect; } set { e.EndnoteAtSect = value; } }
        /// <summary>
        /// Unlike the properties around it, FrmFeed is a plain field. Its value is stored in this
        /// COp, not in the control.
        /// </summary>
        internal int FrmFeed;
        internal const int LANG_ar_SA = 1025;
        internal const int LANG_ru_RU = 1049;
        internal char ParaChar { get { return e.ParaChar; } set { e.ParaChar = value; } }
        internal System.Drawing.Printing.PaperKind PprKind { get { return e.PprKind; } set { e.PprKind = value; } }
        internal bool ProtectForm { get { return e.ProtectForm; } set { e.ProtectForm = value; } }
        internal bool ReformatTable { get { return e.ReformatTable; } set { e.ReformatTable = value; } }
        internal const int SDA_Normal = 1;
        internal const int SGT_CharFmt = 1;
        internal const int SGT_CharStyle = 2;
        internal tc.StrTerArg TerArg { get { return e.TerArg; } set { e.TerArg = value; } }
        internal tc.StrFont[] TerFont { get { return e.TerFont; } set { e.TerFont = value; } }
        internal int TotalFonts { get { return e.TotalFonts; } set { e.TotalFonts = value; } }
        internal const int XM2_SdtCharFmt = 2097152;
        internal const int XM2_SdtNewFont = 4194304;
        internal const int XM2_TableCellMark = 4096;
        internal const int XMG_CharMask = 134217728;
        internal const int XMG_ParaMark = 8;
        internal const int XMG_StyleText = 65536;
        internal const int XMG_XmlStyle = 512;
        internal const int XM_ParaMask = 4;

        /// <summary>
        /// The fields are declared in a different order from the file layout, and some are int. The
        /// bytes in the file come only from GetBytes, not from the struct's memory layout.
        /// </summary>
        internal struct BITMAPFILEHEADER
        {
            internal uint bfOffBits;
            internal int bfReserved1;
            internal int bfReserved2;
            internal uint bfSize;
            internal int bfType;
            /// <summary>
            /// Writes the 14-byte file header in this order: type (2 bytes) at offset 0, size (4)
            /// at 2, the two reserved words (2 each) at 6 and 8, and the pixel-data offset (4) at
            /// 10. The int fields are cast to ushort, so only their low 16 bits are kept.
            /// BitConverter uses the machine's byte order, so on a little-endian machine a bfType
            /// of 0x1234 is written as 0x34, 0x12.
            /// </summary>
            internal byte[] GetBytes() { byte[] b = new byte[14]; BitConverter.GetBytes((ushort)bfType).CopyTo(b, 0); BitConverter.GetBytes(bfSize).CopyTo(b, 2); BitConverter.GetBytes((ushort)bfReserved1).CopyTo(b, 6); BitConverter.GetBytes((ushort)bfReserved2).CopyTo(b, 8); BitConverter.GetBytes(bfOffBits).CopyTo(b, 10); return b; }
        }

        /// <summary>
        /// Holds only the three header values this engine reads. It is a plain struct, not a
        /// marshalled copy of the full header.
        /// </summary>
        internal struct BITMAPINFOHEADER
        {
            internal int biBitCount;
            internal int biClrUsed;
            internal int biSize;
        }

        internal static class Bullet_Font
        {
            internal const int Ter_BULLET_FONT_SYMBOL = 1;
            internal const int Ter_BULLET_FONT_WING = 2;
        }

        internal static class CG
        {
            internal const int RTF_INPUT_RTF = 1;
        }

        internal static class CharFlow
        {
            internal const int RTL = 1;
            internal const int LTR = 0;
        }

        internal static class FORM_FLAGS
        {
            internal const int FORM_ITS_ScreenSize = 1;
        }

        internal static class FORM_TYPE
        {
            internal const int FORM_CHECKBOX = 1;
            internal const int FORM_TEXT = 2;
            internal const int FORM_DROPLIST = 4;
        }

        /// <summary>
        /// A thin wrapper whose members all forward to the wrapped control. It carries no state of
        /// its own apart from that reference.
        /// </summary>
        internal class FormatEvent
        {
            // DoXmlDrawing reaches the control as FormatEvent e = base.e: the control under another name
            private PDFTextControl t;
            /// <summary>
            /// Every conversion creates a new wrapper. Two wrappers of the same control act the
            /// same because all their state is in the control.
            /// </summary>
            public static implicit operator FormatEvent(PDFTextControl c) { return new FormatEvent { t = c }; }
            internal tc.StrFont[] TerFont { get { return t.TerFont; } }
            /// <summary>
            /// The setter writes straight through to the control, so the change is seen by every
            /// other wrapper and by the control itself.
            /// </summary>
            internal bool WmWashed { get { return t.WmWashed; } set { t.WmWashed = value; } }
            internal int TerInsertPictureFile(string file, bool link, int align, bool insert) { return t.TerInsertPictureFile(file, link, align, insert); }
        }

        internal static class GFLAG
        {
            internal const int FORMATCHANGE = 1;
            internal const int WRITEXML = 2;
        }

        internal static class GRoup
        {
            internal const int PcbWord = 1;
        }

        internal static class HtmlCharSet
        {
            internal const int DEFAULT_CHARSET = 1;
            internal const int SYMBOL_CHARSET = 2;
        }

        internal static class InputType
        {
            internal const int kRtfConverter = 1;
        }

        internal static class IntRtfInfoData
        {
            internal const int RTF_INFO_N = 1;
        }

        internal static class LFLAG
        {
            internal const int END = 1;
        }

        /// <summary>
        /// SECTEND and ENDTABLE are both 2, so code that tests that bit sees either one.
        /// FORMATSUCCESS is 1&lt;&lt;29, far above the other values, so it can share an int with
        /// them.
        /// </summary>
        internal static class LI
        {
            internal const int TABLEEND = 32;
            internal const int SECTEND = 2;
            internal const int PARAEND = 1;
            internal const int CELLEND = 16;
            internal const int ENDTABLE = 2;
            internal const int FORMATSUCCESS = 536870912;
        }

        internal static class ListFlags
        {
            internal const int LF_RESTARTHDN = 1;
            internal const int LF_LISTID = 4;
            /// <summary>
            /// LF_ALIGN_MASK is 64|128, which covers both alignment bits. After flags &amp;
            /// LF_ALIGN_MASK, 64 means LF_ALIGN_CEN, 128 means LF_ALIGN_RIGHT, and 0 means neither
            /// is set.
            /// </summary>
            internal const int LF_ALIGN_MASK = 192;
            internal const int LF_ALIGN_RIGHT = 128;
            internal const int LF_ALIGN_CEN = 64;
            internal const int LF_ITS_OLD_NUM_MODE = 2;
            internal const int LF_ITS_LEGAL_NUM = 8;
            internal const int LF_ITS_NRST_NUM = 32;
        }

        /// <summary>
        /// The numbering types are plain codes, not bits, and kNumTypeArabic is 0. Compare them
        /// with == rather than &amp;.
        /// </summary>
        internal static class ListType
        {
            internal const int kNumTypeJapanese = 12;
            internal const int kNumTypeChineseCounting = 39;
            internal const int kNumTypeBullet = 23;
            internal const int kNumTypeArabic = 0;
            internal const int kNumTypeRomanCaps = 1;
            internal const int kNumTypeRomanLower = 2;
            internal const int kNumTypeLetterCaps = 3;
            internal const int kNumTypeLetterLower = 4;
            internal const int kNumTypeOrdinalEnglish = 5;
            internal const int kNumTypeCardinalEnglish = 6;
            internal const int kNumTypeCardinalText = 7;
            internal const int kNumTypeZeroArabic = 22;
        }

        internal class MSG
        {
        }

        internal static class Margin
        {
            internal const int RIGHT = 1;
        }

        internal static class OPFLAGS2
        {
            internal const int _OPF_OPEN = 1;
        }

        /// <summary>
        /// Two ints in declaration order, so an array of these marshals to PolyBezierTo as
        /// consecutive x, y pairs.
        /// </summary>
        internal struct OP_POINT
        {
            internal int x;
            internal int y;
        }

        /// <summary>
        /// Most of these values equal a PMASK_ constant of the outer class, for example LEFTINDENT
        /// and PMASK_IND_LEFT (8192) or BORDERS and PMASK_BOX (256). Where the values match, masks
        /// from either set test the same bits. JUST is 64, the same value as PMASK_WIDOWCTRL, and
        /// TEXTFRAME (1&lt;&lt;20) has no PMASK_ counterpart.
        /// </summary>
        internal static class PMask
        {
            internal const int LISTOVERRIDE = 1;
            internal const int LEFTINDENT = 8192;
            internal const int RIGHTINDENT = 262144;
            internal const int FIRSTINDENT = 524288;
            internal const int PARAFLAGS = 8;
            internal const int APARAFLAGS = 131072;
            internal const int BORDERS = 256;
            internal const int JUST = 64;
            internal const int SHADING = 512;
            internal const int TEXTFLOW = 65536;
            internal const int USERSPACEMEASURES = 4096;
            internal const int CLRS_BACK = 1024;
            internal const int OUTLINELEVEL = 4;
            internal const int LIST = 2;
            internal const int TAB = 2048;
            internal const int TEXTFRAME = 1048576;
        }

        /// <summary>
        /// The point codes are separate bits from 1 to 64, so one code word can hold a drawing
        /// action together with the two mask bits.
        /// </summary>
        internal static class POINT
        {
            internal const int POINT_CODE_END = 1;
            internal const int POINT_CODE_MOVE_TO = 2;
            internal const int POINT_CODE_LINE = 4;
            internal const int POINT_CODE_CURVE = 8;
            internal const int POINT_CODE_CLOSE = 16;
            internal const int POINT_CODE_BIT_MASK = 32;
            internal const int POINT_CODE_BIT_MASK1 = 64;
        }

        internal static class PageFlags
        {
            internal const int Double = 1;
        }

        /// <summary>
        /// Four ints in the order left, top, right, bottom. That order is the one ValidateRect
        /// reads through its ref parameter.
        /// </summary>
        internal struct RECT
        {
            internal int left;
            internal int top;
            internal int right;
            internal int bottom;
        }

        internal static class RtfObjType
        {
            internal const int PICTURE_TYPE_FORM = 1;
        }

        internal static class RtfState1
        {
            internal const int EvenOddPages = 1;
        }

        internal static class RtfState2
        {
            internal const int AddPara = 1;
        }

        internal static class RtfXmlFlags
        {
            internal const int Karaoke = 1;
        }

        internal static class RtfXmlInputFile
        {
            internal const int Footnote = 10;
        }

        internal struct SIZE
        {
            internal int cx;
            internal int cy;
        }

        internal static class SWShapeType
        {
            internal const int SW_TYPE_LEFT_BRACKET = 1;
            internal const int SW_TYPE_ELLIPSE = 2;
            internal const int SW_TYPE_RNDRECT = 4;
            internal const int SW_TYPE_RIGHT_BRACKET = 8;
            internal const int SW_TYPE_LINE = 16;
            internal const int SW_TYPE_RIGHT_ARROW = 32;
        }

        /// <summary>
        /// NUMERIC is 0, so these are compared by value. NUMERIC_PAREN is 32, well above the letter
        /// and Roman codes 1 to 4.
        /// </summary>
        internal static class Sequence_Type
        {
            internal const int Ter_SEQUENCE_TYPE_ROMAN = 3;
            internal const int Ter_SEQUENCE_TYPE_ROMAN_SMALL = 4;
            internal const int Ter_SEQUENCE_TYPE_ALPHA = 1;
            internal const int Ter_SEQUENCE_TYPE_ALPHA_SMALL = 2;
            internal const int Ter_SEQUENCE_TYPE_NUMERIC = 0;
            internal const int Ter_SEQUENCE_TYPE_NUMERIC_PAREN = 32;
        }

        /// <summary>
        /// A class, not a struct, so copies of an instance share one object and a change made
        /// through one reference shows through all of them.
        /// </summary>
        internal class StrMetaFileHdr
        {
            internal int UnitsPerInch;
            internal int CheckSum;
            internal int bottom;
            internal int right;
            internal uint sign;
        }

        internal static class TE_CONSTANTS
        {
            internal const int TFE_INPUT = 1;
            internal const int TFL8_NOCHARSETREPL = 2;
            internal const int TFL9_REPLACE_COMBOS = 4;
            internal const int TFE_NONE = 8;
            internal const int TFL9_RTF_RESET_DUBLICATED_LIST_IDS = 16;
        }

        internal static class TabWidthType
        {
            internal const int TABW_HARD_EOC = 16;
            internal const int TABW_FIELD = 64;
            internal const int TABW_HARD_EOP = 32;
        }

        internal static class TableFlags
        {
            internal const int Outside = 1;
            internal const int OutsideH = 2;
        }

        internal static class TagType
        {
            internal const int TAG_SECTION = 3;
            /// <summary>
            /// Set from tc.STAG_BOOKMARK at compile time, so it always equals that value and
            /// follows it if tc changes it.
            /// </summary>
            internal const int TAG_BOOK = tc.STAG_BOOKMARK;
        }

        internal static class TerShapeType
        {
            internal const int None = 1;
            internal const int Rectangle = 2;
        }

        internal static class TerStateFlags3
        {
            internal const int PhysXmlDocProps = 1;
        }

        internal static class TerWord5
        {
            internal const int TEXT_FLOW_PAGE = 1;
            internal const int TEXT_FLOW_LEFT = 2;
        }

        /// <summary>
        /// GF_TWO_GROUP_TEXT and GF_NUMBERS_TEXT are 1&lt;&lt;27 and 1&lt;&lt;28. They sit well
        /// above GF_ALT_TXT (1), so the three can be combined with |.
        /// </summary>
        internal static class TrGroupFlags
        {
            internal const int GF_ALT_TXT = 1;
            internal const int GF_TWO_GROUP_TEXT = 134217728;
            internal const int GF_NUMBERS_TEXT = 268435456;
        }

        internal static class WrdStyleType
        {
            internal const int STYTYPE_PARA = 2;
        }

        /// <summary>
        /// Field codes as separate bits (1, 2 and 4), so a set of field kinds can be held in one
        /// int and tested with &amp;.
        /// </summary>
        internal static class ftc
        {
            internal const int FIELD_DOCVARIABLE = 1;
            internal const int FIELD_PAGE = 2;
            internal const int FIELD_LINK = 4;
        }

        internal static class tf7
        {
            internal const int TF7_SHOW_TRACKING_LINE = 1;
        }
    }
}

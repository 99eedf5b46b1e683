/*
 * Declares the native gdi32, user32, kernel32, advapi32 and Uniscribe entry points as static
 * extern methods, so managed code can call them directly with handles passed as IntPtr. Each
 * import fixes only how arguments are marshalled. Arrays marked Out or In, Out are filled or
 * rewritten in place, so the caller allocates them at full size first. Handles these calls return
 * stay owned by the caller until the matching Delete, Release, Destroy or Free call.
 */
using System;
using System.Runtime.InteropServices;

namespace DORRINIX
{
    public partial class COp
    {
        /// <summary>
        /// The Windows API calls the writer makes (gdi32, user32, advapi32, usp10, kernel32).
        /// </summary>
        public static class Win32
        {
            //--------------------------------- gdi32 ---------------
            [DllImport("gdi32.dll")]
            internal static extern IntPtr CreateBitmap(int nWidth, int nHeight, uint cPlanes, uint cBitsPerPel, byte[] lpvBits);
            /// <summary>
            /// The returned bitmap has the same format as the device context passed in, not as a
            /// memory DC selected into it.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int cx, int cy);
            [DllImport("gdi32.dll")]
            internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
            /// <summary>
            /// Releases a DC made by CreateCompatibleDC. Select the DC's original objects back
            /// before deleting it.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern bool DeleteDC(IntPtr hdc);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "CreateFontIndirectW")]
            internal static extern IntPtr CreateFontIndirect(ref LOGFONT lplf);
            [DllImport("gdi32.dll")]
            internal static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);
            [DllImport("gdi32.dll")]
            internal static extern bool DeleteObject(IntPtr ho);
            /// <summary>
            /// Both conversions rewrite the points array in place, and c gives how many of its
            /// points are converted.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern bool DPtoLP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            [DllImport("gdi32.dll")]
            internal static extern bool LPtoDP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            [DllImport("gdi32.dll")]
            internal static extern int GetArcDirection(IntPtr hdc);
            [DllImport("gdi32.dll")]
            internal static extern int GetBkColor(IntPtr hdc);
            [DllImport("gdi32.dll")]
            internal static extern int GetBkMode(IntPtr hdc);
            /// <summary>
            /// Fills iLast - iFirst + 1 widths, so for 32 to 126 the buffer needs at least 95 ints.
            /// </summary>
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetCharWidth32W")]
            internal static extern bool GetCharWidth(IntPtr hdc, int iFirst, int iLast, [Out] int[] lpBuffer);
            /// <summary>
            /// The GCP_RESULTS struct carries pointers to output buffers, which the caller
            /// allocates for nCount characters before the call.
            /// </summary>
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetCharacterPlacementW")]
            internal static extern int GetCharacterPlacement(IntPtr hdc, ushort[] lpString, int nCount, int nMexExtent, ref GCP_RESULTS lpResults, int dwFlags);
            /// <summary>
            /// hrgn must be an existing region, such as one from CreateRectRgn, because the clip
            /// region is copied into it. A return of 0 means the DC has no clip region.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);
            [DllImport("gdi32.dll")]
            internal static extern int GetDeviceCaps(IntPtr hdc, int index);
            /// <summary>
            /// With a null lpvBits only the header is filled. With a buffer, each row is padded to
            /// 4 bytes, so a 3-pixel row at 24 bits is 9 bytes padded to 12.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern int GetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, [Out] byte[] lpvBits, ref BITMAPINFOHEADER lpbmi, uint usage);
            /// <summary>
            /// Passing IntPtr.Zero with cjBuffer 0 returns the table's size, so the byte[] overload
            /// can then be called with a buffer of that length.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, IntPtr pvBuffer, uint cjBuffer);
            [DllImport("gdi32.dll")]
            internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, [Out] byte[] pvBuffer, uint cjBuffer);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetGlyphIndicesW")]
            internal static extern uint GetGlyphIndices(IntPtr hdc, ushort[] lpstr, int c, [Out] ushort[] pgi, uint fl);
            /// <summary>
            /// With a zero pointer this returns the size the object needs. The typed overloads
            /// below unmarshal the object straight into a struct, with c set to that struct's size.
            /// </summary>
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, IntPtr pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, out LOGFONT pv);
            [DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, out LOGBRUSH pv);
            [DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, out LOGBRUSH64 pv);
            [DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, out LOGPEN pv);
            [DllImport("gdi32.dll", EntryPoint = "GetObjectW")]
            internal static extern int GetObject(IntPtr h, int c, out EXTLOGPEN pv);
            /// <summary>
            /// Calling with cpt 0 returns the point count, so the apt and aj buffers can then be
            /// sized before a second call.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern int GetPath(IntPtr hdc, IntPtr apt, IntPtr aj, int cpt);
            /// <summary>
            /// The result is a COLORREF laid out as 0x00BBGGRR.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern uint GetPixel(IntPtr hdc, int x, int y);
            [DllImport("gdi32.dll")]
            internal static extern int GetPolyFillMode(IntPtr hdc);
            /// <summary>
            /// Called with nCount 0 and a zero pointer, it returns the byte size needed for the
            /// region data.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern int GetRegionData(IntPtr hrgn, int nCount, IntPtr lpRgnData);
            /// <summary>
            /// Stock objects belong to the system and are not passed to DeleteObject.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern IntPtr GetStockObject(int i);
            [DllImport("gdi32.dll")]
            internal static extern uint GetTextAlign(IntPtr hdc);
            [DllImport("gdi32.dll")]
            internal static extern uint GetTextColor(IntPtr hdc);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTextExtentPoint32W")]
            internal static extern bool GetTextExtentPoint(IntPtr hdc, ushort[] lpString, int c, out SIZE psizl);
            /// <summary>
            /// c is the buffer length in characters, including room for the terminating null.
            /// </summary>
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTextFaceW")]
            internal static extern int GetTextFace(IntPtr hdc, int c, [Out] char[] lpName);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetTextMetricsW")]
            internal static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
            [DllImport("gdi32.dll")]
            internal static extern bool GetWorldTransform(IntPtr hdc, out XFORM lpxf);
            /// <summary>
            /// Returns the object that was selected before. Keep it, so it can be selected back
            /// before the new object is deleted.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);
            /// <summary>
            /// The bits and the BITMAPINFO are passed as raw pointers, so the caller must supply
            /// unmanaged or pinned memory for both.
            /// </summary>
            [DllImport("gdi32.dll")]
            internal static extern int SetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, IntPtr lpBits, IntPtr lpbmi, uint ColorUse);

            //--------------------------------- user32 ---------------
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
            /// <summary>
            /// Each DC from GetDC is handed back with ReleaseDC, using the same window handle.
            /// </summary>
            [DllImport("user32.dll")]
            internal static extern IntPtr GetDC(IntPtr hWnd);
            [DllImport("user32.dll")]
            internal static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
            [DllImport("user32.dll")]
            internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
            /// <summary>
            /// With CharSet.Unicode the string is passed as a pointer to UTF-16 text, and the name
            /// resolves to SendMessageW.
            /// </summary>
            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);

            //--------------------------------- kernel32 ---------------
            [DllImport("kernel32.dll")]
            internal static extern int GetLastError();

            //--------------------------------- advapi32 ---------------
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptAcquireContext(out IntPtr phProv, IntPtr szContainer, IntPtr szProvider, int dwProvType, uint dwFlags);
            /// <summary>
            /// This overload binds CryptAcquireContextW and takes the container name as a string.
            /// The overload above passes a raw pointer and has no CharSet, so under the default
            /// charset its name resolves to the ANSI export. With SetLastError set, the runtime
            /// records each advapi32 failure code, which Marshal.GetLastWin32Error then returns.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CryptAcquireContextW")]
            internal static extern bool CryptAcquireContext(out IntPtr phProv, string szContainer, IntPtr szProvider, int dwProvType, uint dwFlags);
            /// <summary>
            /// The key blob is passed by reference, and dwDataLen should equal its marshalled size.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptImportKey(IntPtr hProv, ref StrKeyData pbData, int dwDataLen, IntPtr hPubKey, int dwFlags, out IntPtr phKey);
            /// <summary>
            /// pdwDataLen goes in as the buffer's capacity and comes back as the number of bytes
            /// written.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptGetKeyParam(IntPtr hKey, int dwParam, [Out] byte[] pbData, ref int pdwDataLen, int dwFlags);
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptSetKeyParam(IntPtr hKey, int dwParam, byte[] pbData, int dwFlags);
            /// <summary>
            /// Encrypts pbData in place. pdwDataLen goes in as the plaintext length and comes back
            /// as the output length. dwBufLen is the full capacity of pbData.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, [In, Out] byte[] pbData, ref int pdwDataLen, int dwBufLen);
            /// <summary>
            /// Keys made under a provider context are destroyed before CryptReleaseContext releases
            /// that context.
            /// </summary>
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptDestroyKey(IntPtr hKey);
            [DllImport("advapi32.dll", SetLastError = true)]
            internal static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);

            //--------------------------------- usp10 (Uniscribe) ---------------
            [DllImport("usp10.dll")]
            internal static extern int ScriptStringAnalyse(IntPtr hdc, ushort[] pString, int cString, int cGlyphs, int iCharset, int dwFlags,
                int iReqWidth, IntPtr psControl, IntPtr psState, int[] piDx, IntPtr pTabdef, byte[] pbInClass, out IntPtr pssa);
            /// <summary>
            /// Results are HRESULTs, where 0 means success. Every analysis handle from
            /// ScriptStringAnalyse is freed with ScriptStringFree.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern int ScriptStringGetLogicalWidths(IntPtr ssa, [Out] int[] piDx);
            [DllImport("usp10.dll")]
            internal static extern int ScriptStringGetOrder(IntPtr ssa, IntPtr puOrder);
            [DllImport("usp10.dll")]
            internal static extern int ScriptStringCPtoX(IntPtr ssa, int icp, bool fTrailing, out int pX);
            /// <summary>
            /// The returned pointer addresses a SIZE held inside the analysis, so it is read before
            /// ScriptStringFree frees that analysis.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern IntPtr ScriptString_pSize(IntPtr ssa);
            [DllImport("usp10.dll")]
            internal static extern int ScriptStringFree(ref IntPtr pssa);
            /// <summary>
            /// The script cache passed by ref to ScriptShape and ScriptPlace is freed here once
            /// shaping is done.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern int ScriptFreeCache(ref IntPtr psc);
            /// <summary>
            /// pItems receives the first of the output items, and cMaxItems bounds how many items
            /// the native side writes from that address.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern int ScriptItemize(ushort[] pwcInChars, int cInChars, int cMaxItems, IntPtr psControl, IntPtr psState,
                ref SCRIPT_ITEM pItems, ref int pcItems);
            /// <summary>
            /// pwLogClust needs cChars entries and psva needs cMaxGlyphs entries. pcGlyphs returns
            /// how many glyphs were actually produced.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern int ScriptShape(IntPtr hdc, ref IntPtr psc, ushort[] pwcChars, int cChars, int cMaxGlyphs,
                ref SCRIPT_ANALYSIS psa, IntPtr pwOutGlyphs, [Out] ushort[] pwLogClust, [Out] ushort[] psva, ref int pcGlyphs);
            /// <summary>
            /// piAdvance and pGoffset need one entry per glyph. Use the same cache and
            /// SCRIPT_ANALYSIS that ScriptShape used for this run.
            /// </summary>
            [DllImport("usp10.dll")]
            internal static extern int ScriptPlace(IntPtr hdc, ref IntPtr psc, IntPtr pwGlyphs, int cGlyphs, ushort[] psva,
                ref SCRIPT_ANALYSIS psa, [Out] int[] piAdvance, [Out] GOFFSET[] pGoffset, [Out] ABC[] pABC);
        }
    }
}

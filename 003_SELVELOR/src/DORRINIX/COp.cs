using System;
using System.Globalization;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace DORRINIX
{
    /// <summary>
    /// Common base of the PDF writer and its modules (CDfl, CEnc, CMisc, CPdo). Every module keeps
    /// the writer in e and, after SetRef, the writer's modules in pdo, enc, misc and dfl, so a
    /// module reaches the others the same way the writer does. Also holds the GDI and PDF constants
    /// and the byte helpers the modules share; the records and P/Invoke declarations are in
    /// COp.Types.cs.
    /// </summary>
    public partial class COp
    {
        internal PDFPdn e;
        internal CPdo pdo;
        internal CEnc enc;
        internal CMisc misc;
        internal CDfl dfl;

        /// <summary>
        /// The writer itself is built with no argument and sets e to itself; each module gets the
        /// writer it works for.
        /// </summary>
        internal COp(PDFPdn Pdn = null)
        {
            e = Pdn;
        }

        /// <summary>
        /// Takes the module references from the writer; called once all modules are created.
        /// </summary>
        internal void SetRef()
        {
            pdo = e.pdo;
            enc = e.enc;
            misc = e.misc;
            dfl = e.dfl;
        }

        //--------------------------------- constants ---------------
        internal const char CR = '\r';
        internal const char LF = '\n';
        internal const double PI = Math.PI;
        // Width unit of a PDF glyph space and the 100 percent zoom factor.
        internal const int UNICHAR_DEF_WIDTH = 1000;
        // Size of ClsFontFile.ExtFont, which holds the external font ids sharing one file.
        internal const int MAX_EXT_FONTS = 500;
        internal const int PdcInitFlags = 0;

        internal const uint ALG_TYPE_STREAM = 4 << 9;
        internal const int CALG_AES_128 = 0x660E;
        internal const uint CRYPT_VERIFYCONTEXT = 0xF0000000;
        internal const int NTE_BAD_KEYSET = unchecked((int)0x80090016);

        internal const int BITSPIXEL = 12;
        internal const int PLANES = 14;
        internal const int BI_RGB = 0;
        internal const int BS_SOLID = 0;
        internal const uint COLORREF_WHITE = 0xFFFFFF;
        internal const int DIB_RGB_COLORS = 0;
        internal const int DIB_PAL_COLORS = 1;
        internal const int DIB_PAL_INDICES = 2;
        internal const int ETO_OPAQUE = 0x2;
        internal const int ETO_GLYPH_INDEX = 0x10;
        internal const int ETO_RTLREADING = 0x80;
        internal const int FF_ROMAN = 0x10;
        internal const int FF_SWISS = 0x20;
        internal const int FF_MODERN = 0x30;
        internal const int FW_REGULAR = 400;
        internal const int FW_BOLD = 700;
        internal const int SYMBOL_CHARSET = 2;
        internal const int TMPF_FIXED_PITCH = 0x1;
        internal const int TMPF_TRUETYPE = 0x4;
        internal const uint TRANSPARENT = 1;

        // Stock objects in a metafile are indices with the high bit set.
        internal const uint IDX_LTGRAY_BRUSH = 0x80000001;
        internal const uint IDX_GRAY_BRUSH = 0x80000002;
        internal const uint IDX_DKGRAY_BRUSH = 0x80000003;
        internal const uint IDX_BLACK_BRUSH = 0x80000004;
        internal const uint IDX_NULL_BRUSH = 0x80000005;
        internal const uint IDX_DC_BRUSH = 0x80000012;

        internal const int MERGECOPY = 0x00C000CA;
        internal const int PATCOPY = 0x00F00021;
        internal const int PATINVERT = 0x005A0049;
        internal const int SRCAND = 0x008800C6;
        internal const int SRCCOPY = 0x00CC0020;
        internal const int SRCINVERT = 0x00660046;
        internal const int SRCPAINT = 0x00EE0086;

        internal const int MM_TEXT = 1;
        internal const int MM_LOMETRIC = 2;
        internal const int MM_HIMETRIC = 3;
        internal const int MM_LOENGLISH = 4;
        internal const int MM_HIENGLISH = 5;

        internal const int PS_ENDCAP_MASK = 0x00000F00;
        internal const int PS_JOIN_MASK = 0x0000F000;
        internal const byte PT_CLOSEFIGURE = 0x01;
        internal const byte PT_LINETO = 0x02;
        internal const byte PT_BEZIERTO = 0x04;
        internal const byte PT_MOVETO = 0x06;

        internal const int TA_TOP = 0;
        internal const int TA_UPDATECP = 1;
        internal const int TA_RIGHT = 2;
        internal const int TA_CENTER = 6;
        internal const int TA_BOTTOM = 8;
        internal const int TA_BASELINE = 24;

        //--------------------------------- helpers ---------------
        internal static bool True(int val) { return val != 0; }
        internal static bool True(uint val) { return val != 0; }
        internal static bool True(bool val) { return val; }
        internal static bool False(int val) { return val == 0; }
        internal static bool False(uint val) { return val == 0; }
        internal static bool False(bool val) { return !val; }
        internal static bool True(IntPtr val) { return val != IntPtr.Zero; }
        internal static bool False(IntPtr val) { return val == IntPtr.Zero; }

        internal static int ResetUintFlag(ref int flags, int flag)
        {
            flags &= ~flag;
            return flags;
        }

        internal static uint ResetUintFlag(ref uint flags, uint flag)
        {
            flags &= ~flag;
            return flags;
        }

        /// <summary>
        /// a * b / c rounded to the nearest integer, with a 64-bit intermediate; -1 when c is 0.
        /// </summary>
        internal static int MulDiv(int a, int b, int c)
        {
            if (c == 0) return -1;
            return (int)Math.Round((double)((long)a * b) / c, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Returns an array of the new size holding the old elements; a null array gives a new one.
        /// </summary>
        internal static T[] ReAlloc<T>(T[] OldObj, int count)
        {
            T[] NewObj = new T[count];
            if (OldObj != null) Array.Copy(OldObj, NewObj, Math.Min(OldObj.Length, count));
            return NewObj;
        }

        internal static void CopyArray(Array src, Array dst, int DstIndex, int len)
        {
            Array.Copy(src, 0, dst, DstIndex, len);
        }

        internal static void CopyArray(Array src, int SrcIndex, Array dst, int DstIndex, int len)
        {
            Array.Copy(src, SrcIndex, dst, DstIndex, len);
        }

        /// <summary>
        /// Reads two bytes at pos in memory (little-endian) order and moves pos past them.
        /// </summary>
        internal static ushort MakeUshort(byte[] data, ref int pos)
        {
            ushort val = (ushort)(data[pos] | (data[pos + 1] << 8));
            pos += 2;
            return val;
        }

        internal static uint MakeUint(byte[] data, ref int pos)
        {
            uint val = (uint)(data[pos] | (data[pos + 1] << 8) | (data[pos + 2] << 16) | (data[pos + 3] << 24));
            pos += 4;
            return val;
        }

        /// <summary>
        /// Stores val at pos in memory order, the reverse of MakeUshort, and moves pos past it.
        /// </summary>
        internal static void SaveUshort(ushort val, byte[] data, ref int pos)
        {
            data[pos++] = (byte)val;
            data[pos++] = (byte)(val >> 8);
        }

        internal static void SaveUint(uint val, byte[] data, ref int pos)
        {
            data[pos++] = (byte)val;
            data[pos++] = (byte)(val >> 8);
            data[pos++] = (byte)(val >> 16);
            data[pos++] = (byte)(val >> 24);
        }

        /// <summary>
        /// Twips (1/1440 inch) to screen pixels at the writer's screen resolution.
        /// </summary>
        internal int TwipsToScrX(int x)
        {
            return MulDiv(x, e.ScrResX, 1440);
        }

        internal int TwipsToScrY(int y)
        {
            return MulDiv(y, e.ScrResY, 1440);
        }

        internal static string hex(int val)
        {
            return val.ToString("X", CultureInfo.InvariantCulture);
        }

        internal static IntPtr CreateFontIndirect(ref LOGFONT lf)
        {
            return Win32.CreateFontIndirect(ref lf);
        }

        internal static IntPtr SelectObject(IntPtr hdc, IntPtr obj)
        {
            return Win32.SelectObject(hdc, obj);
        }

        internal static bool DeleteObject(IntPtr obj)
        {
            return Win32.DeleteObject(obj);
        }

        internal static int GetDeviceCaps(IntPtr hdc, int index)
        {
            return Win32.GetDeviceCaps(hdc, index);
        }
    }

    public partial class PDFPdn
    {
        /// <summary>
        /// The colour profile of GetColorProfile as bytes: each pair of hex digits is one byte.
        /// </summary>
        internal byte[] GetColorProfileBin()
        {
            string profile = GetColorProfile();
            byte[] bin = new byte[profile.Length / 2];
            int len = 0, hi = -1;
            foreach (char c in profile)
            {
                int d = Uri.IsHexDigit(c) ? Uri.FromHex(c) : -1;
                if (d < 0) continue;
                if (hi < 0) hi = d;
                else
                {
                    bin[len++] = (byte)(hi * 16 + d);
                    hi = -1;
                }
            }
            Array.Resize(ref bin, len);
            return bin;
        }
    }
}

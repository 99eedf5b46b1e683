// The text control's records, flags and constants.
using System;
using System.Runtime.InteropServices;

namespace SELVELOR
{
    internal static partial class tc
    {
        /// <summary>
        /// Nested static holder for SsmGetWmfText. The method reads none of its object arguments,
        /// sets TextLen, MaxTextLen and InitNum to 0, and returns 0, so a caller that sizes a
        /// buffer from TextLen or MaxTextLen gets zero.
        /// </summary>
        internal static class Win32
        {
        // SsmGetWmfText lives in a vendor DLL that is not part of this project; no text is got from a metafile without it
        internal static int SsmGetWmfText(object data, int len, object text, object tag, out int TextLen, out int MaxTextLen, out int InitNum) { TextLen = MaxTextLen = InitNum = 0; return 0; }
        }
        // ZIP local file header (the ZIP format fixes its fields and their order)
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct StrZip
        {
            /// <summary>
            /// The fields follow the ZIP local file header in order: a 4-byte signature, version
            /// needed, general-purpose flags, compression method, last-modified time and date,
            /// CRC-32, compressed and uncompressed sizes, then the lengths of the file name and the
            /// extra field. Pack = 1 adds no padding, so Marshal.SizeOf gives 4+2+2+2+2+2+4+4+4+2+2
            /// = 30 bytes, the fixed header size.
            /// </summary>
            internal uint sign;
            internal ushort version;
            internal ushort flags;
            internal ushort method;
            /// <summary>
            /// time and date hold the packed MS-DOS values exactly as stored; nothing in this
            /// struct converts them to or from DateTime.
            /// </summary>
            internal ushort time;
            internal ushort date;
            /// <summary>
            /// crc is carried as raw 32 bits; neither Read nor ToByteArray computes or compares it.
            /// </summary>
            internal uint crc;
            /// <summary>
            /// CmpSize and UncmpSize are declared int but take the same 4 bytes each as the
            /// format's size fields, so the layout and the 30-byte total are unchanged.
            /// </summary>
            internal int CmpSize;
            internal int UncmpSize;
            /// <summary>
            /// FileNameLen and ExtraLen count the bytes of the name and extra field that follow the
            /// 30-byte header in a ZIP file; Read stops after the fixed 30 bytes and does not read
            /// them.
            /// </summary>
            internal ushort FileNameLen;
            internal ushort ExtraLen;
        
            /// <summary>
            /// Turns the header into its 30-byte on-disk form: the struct is marshaled into a
            /// CoTaskMem block, copied out into a managed array, and the block is freed. The bytes
            /// come out in the machine's byte order, which on little-endian machines matches the
            /// little-endian fields ZIP uses.
            /// </summary>
            internal byte[] ToByteArray()
            {
                // Marshal.SizeOf is measured on this packed layout, so it is 30, the same size
                // Read expects.
                int rawsize = Marshal.SizeOf(this);
                IntPtr buffer = Marshal.AllocCoTaskMem(rawsize);
                Marshal.StructureToPtr(this, buffer, true);
                byte[] rawdatas = new byte[rawsize];
                Marshal.Copy(buffer, rawdatas, 0, rawsize);
                // The unmanaged block is released once its bytes are in rawdatas; the returned
                // array owns no native memory.
                Marshal.FreeCoTaskMem(buffer);
                return rawdatas;
            }
        
            // reads one header from the stream, or from InBuf at InBufIdx when there is no stream
            internal static bool Read(System.IO.FileStream iStream, byte[] InBuf, ref int InBufIdx, int InBufLen, out StrZip zip)
            {
                // zip is assigned first so the out parameter is set on every return path; on a
                // false return the caller receives a header with every field 0.
                zip = new StrZip();
                // With Pack = 1 this is 30, so b holds exactly one header's bytes.
                int size = Marshal.SizeOf(zip);
                byte[] b = new byte[size];
                if (iStream != null)
                {
                    // A short read (end of file, or fewer than 30 bytes from one Read call)
                    // returns false; the stream has still moved past whatever bytes were read, and
                    // InBufIdx is left unchanged.
                    if (iStream.Read(b, 0, size) != size) return false;
                }
                else
                {
                    // Buffer mode needs the full 30 bytes before InBufLen: with InBufLen = 100,
                    // InBufIdx = 70 passes (70 + 30 = 100) but 71 fails (101 > 100). A null InBuf
                    // fails the same way, and InBufIdx does not move on failure.
                    if (InBuf == null || InBufIdx + size > InBufLen) return false;
                    Array.Copy(InBuf, InBufIdx, b, 0, size);
                }
                // InBufIdx advances by 30 after a successful read in either mode, so it also
                // counts header bytes when they came from the stream.
                InBufIdx += size;
                // Pinning b keeps the garbage collector from moving it while PtrToStructure copies
                // the bytes into a new StrZip; the finally frees the handle even if the conversion
                // throws.
                GCHandle h = GCHandle.Alloc(b, GCHandleType.Pinned);
                try { zip = (StrZip)Marshal.PtrToStructure(h.AddrOfPinnedObject(), typeof(StrZip)); }
                finally { h.Free(); }
                // Read compares no field with an expected value; true means only that 30 bytes
                // were available and were copied into zip.
                return true;
            }
        }
        // clear the mask bits in a flag word; the new value is also returned
        internal static int ResetUintFlag(ref int flags, long mask) { flags &= ~(int)mask; return flags; }
        /// <summary>
        /// Same clear for a uint word: flags = 0xFF with mask = 0x0F leaves 0xF0.
        /// </summary>
        internal static uint ResetUintFlag(ref uint flags, long mask) { flags &= ~(uint)mask; return flags; }
        /// <summary>
        /// For a long word all 64 bits of mask take part, so a mask bit above 31 is cleared too.
        /// </summary>
        internal static long ResetUintFlag(ref long flags, long mask) { flags &= ~mask; return flags; }
        /// <summary>
        /// The same 64-bit clear as the long ResetUintFlag, without a return value.
        /// </summary>
        internal static void ResetLongFlag(ref long flags, long mask) { flags &= ~mask; }
        /// <summary>
        /// Returns a cleared copy and leaves the caller's value untouched: ResetFlag(6, 4) returns
        /// 2.
        /// </summary>
        internal static int ResetFlag(int flags, long mask) { return flags & ~(int)mask; }
        internal static long ResetFlag(long flags, long mask) { return flags & ~mask; }
        /// <summary>
        /// An inch is 1440 twips, so 8.5 inches give 12240 and 0.25 gives 360; the result stays a
        /// float and is not rounded.
        /// </summary>
        internal static float InchesToTwips(float inches) { return inches * 1440; }
        // A flag word the files set from int and uint values alike (int and uint bits in one word)
        internal struct FlagWord
        {
            /// <summary>
            /// The only stored state is one unsigned 32-bit word. Every conversion below
            /// reinterprets those bits, so an int -1 and a uint 0xFFFFFFFF make the same FlagWord.
            /// A default FlagWord holds 0.
            /// </summary>
            private uint v;
            /// <summary>
            /// unchecked keeps a negative int as its bit pattern rather than throwing in a checked
            /// context: -1 becomes 0xFFFFFFFF.
            /// </summary>
            public static implicit operator FlagWord(int x) { return new FlagWord { v = unchecked((uint)x) }; }
            public static implicit operator FlagWord(uint x) { return new FlagWord { v = x }; }
            /// <summary>
            /// Only the low 32 bits of a long are kept: 0x1_0000_0001 becomes 1, and a long -1
            /// becomes 0xFFFFFFFF.
            /// </summary>
            public static implicit operator FlagWord(long x) { return new FlagWord { v = unchecked((uint)x) }; }
            public static implicit operator int(FlagWord f) { return unchecked((int)f.v); }
            public static implicit operator uint(FlagWord f) { return f.v; }
            /// <summary>
            /// The long conversion passes through int, so the top bit sign-extends. A word of
            /// 0x80000000 reads back as -2147483648 here, while the uint conversion gives
            /// 2147483648.
            /// </summary>
            public static implicit operator long(FlagWord f) { return unchecked((int)f.v); }
            /// <summary>
            /// With user-defined operators present, C# resolves an expression such as f &amp;
            /// TFCH_BOLD to these operators: the int is converted to FlagWord and the raw bit
            /// patterns are ANDed, whether the constants are int or uint.
            /// </summary>
            public static FlagWord operator &(FlagWord a, FlagWord b) { return new FlagWord { v = a.v & b.v }; }
            public static FlagWord operator |(FlagWord a, FlagWord b) { return new FlagWord { v = a.v | b.v }; }
            public static FlagWord operator ^(FlagWord a, FlagWord b) { return new FlagWord { v = a.v ^ b.v }; }
            /// <summary>
            /// ~ complements all 32 bits: ~(FlagWord)4 is 0xFFFFFFFB, which reads as int -5.
            /// </summary>
            public static FlagWord operator ~(FlagWord a) { return new FlagWord { v = ~a.v }; }
            /// <summary>
            /// For the same reason, f == 0 or f != 0 converts the 0 to FlagWord and compares raw
            /// words, rather than converting f to int.
            /// </summary>
            public static bool operator ==(FlagWord a, FlagWord b) { return a.v == b.v; }
            public static bool operator !=(FlagWord a, FlagWord b) { return a.v != b.v; }
            /// <summary>
            /// Equals matches only a boxed FlagWord with the same word; a boxed int with equal bits
            /// compares unequal.
            /// </summary>
            public override bool Equals(object o) { return o is FlagWord && ((FlagWord)o).v == v; }
            /// <summary>
            /// The hash is the word's bits read as int, so two values that Equals accepts give the
            /// same hash.
            /// </summary>
            public override int GetHashCode() { return (int)v; }
            /// <summary>
            /// Prints the word as a signed int, so 0xFFFFFFFF shows as -1.
            /// </summary>
            public override string ToString() { return unchecked((int)v).ToString(); }
        }
        /// <summary>
        /// The FlagWord form of the in-place clear: the long mask is first cut to its low 32 bits
        /// by the long conversion, then complemented and ANDed. flags = 0x0F with mask = 0x05
        /// leaves 0x0A.
        /// </summary>
        internal static FlagWord ResetUintFlag(ref FlagWord flags, long mask) { flags = flags & ~(FlagWord)mask; return flags; }
        /// <summary>
        /// The same clear as the FlagWord ResetUintFlag, without a return value.
        /// </summary>
        internal static void ResetLongFlag(ref FlagWord flags, long mask) { flags = flags & ~(FlagWord)mask; }
        /// <summary>
        /// MaxTableCols is a const, so code compiled against it takes the value 64 at compile time;
        /// changing it means rebuilding those users.
        /// </summary>
        internal const int MaxTableCols = 64;
        /// <summary>
        /// The three-argument FromArgb sets alpha to 255, so this is opaque white.
        /// </summary>
        internal static readonly System.Drawing.Color CLR_WHITE = System.Drawing.Color.FromArgb(255, 255, 255);
        /// <summary>
        /// Alpha 0, red 0, green 0, blue 1. It differs from CLR_BLACK in both alpha and blue, so
        /// Color equality tells the two apart.
        /// </summary>
        internal static readonly System.Drawing.Color CLR_AUTO = System.Drawing.Color.FromArgb(0, 0, 0, 1);
        /// <summary>
        /// The RWF_ constants here and below (RWF_ROW_EXISTS up to RWF_RIGHT_ALIGN = 512) are ten
        /// distinct bits, 1 to 512, so any of them can be ORed into one word and tested separately.
        /// </summary>
        internal const int RWF_ROW_EXISTS = 1;
        internal static readonly System.Drawing.Color CLR_BLACK = System.Drawing.Color.FromArgb(0, 0, 0);
        /// <summary>
        /// Many PHA_ constants in this class share the value 1, among them PHA_RELATIVE_Y,
        /// PHA_TC_ENTRY_FIELD, PHA_FILL_PICT, PHA_NONE, PHA_LINE_COLOR and PHA_DONT_SAVE. A word
        /// holding 1 cannot say which of them was meant.
        /// </summary>
        internal const int PHA_RELATIVE_Y = 1;
        /// <summary>
        /// RTF_DO_STACK_X and RTF_DO_STACK_Y are bits 1 and 2, so both together give 3.
        /// </summary>
        internal const int RTF_DO_STACK_X = 1;
        internal const int RTF_DO_STACK_Y = 2;
        internal const int RTF_IS_GROUP = 1;
        /// <summary>
        /// ETO_OPAQUE (2) and ETO_CLIPPED (4) are the Win32 ExtTextOut option values and can be
        /// ORed to 6.
        /// </summary>
        internal const int ETO_OPAQUE = 2;
        /// <summary>
        /// The PAGM_ constants are seventeen distinct single bits from 1 to 262144, so they can
        /// share one mask word; no PAGM_ constant uses 32 or 32768.
        /// </summary>
        internal const int PAGM_BORDER = 256;
        /// <summary>
        /// Opaque, with blue one step below CLR_WHITE. It draws as white but compares unequal to
        /// CLR_WHITE, so code can tell the two whites apart.
        /// </summary>
        internal static readonly System.Drawing.Color CLR_WHITE_FORCE = System.Drawing.Color.FromArgb(255, 255, 255, 254);
        /// <summary>
        /// RTF_HEADER (4096) and RTF_FOOTER (8192) are separate bits, so one word can carry both.
        /// </summary>
        internal const int RTF_FOOTER = 8192;
        internal const int RTF_HEADER = 4096;
        internal const int RTF_USE_FHDR = 8;
        internal const int XMG_NO_HEADER = 1;
        /// <summary>
        /// CFM_UNDERLINE, CFM_BOLD, CFM_ITALIC, CFM_STRIKEOUT, CFM_SUPERSCRIPT and CFM_SUBSCRIPT
        /// (1, 2, 4, 8, 16, 32) equal TFCH_ULINE through TFCH_SUBSCR bit for bit, so those six
        /// style bits pass between the two sets unchanged. Above 32 the sets part: TFCH_LINK
        /// (16384) equals CFM_PROTECTED, TFCH_DULINE (0x8000) equals CFM_HYPERLINK, and TFCH_ANCHOR
        /// (0x10000) equals CFM_CAPS.
        /// </summary>
        internal const int CFM_UNDERLINE = 1;
        internal const int CFM_WORD_UNDERLINE = 256;
        /// <summary>
        /// RT_LTR, RT_RTL and RT_NONE (below, 4) are the distinct bits 1, 2 and 4.
        /// </summary>
        internal const int RT_LTR = 1;
        internal const int RT_RTL = 2;
        internal const int CFM_HIDDEN = 64;
        internal const int PAGM_ALIGN = 8;
        internal const int PAGM_SPACE = 4096;
        /// <summary>
        /// The SF_ constants form seventeen distinct bits, from 1 (SF_ABS_BOT_MARGIN) to 65536
        /// (SF_VERT_ALIGN_TOP). SF_VERT_ALIGN (128), SF_VERT_ALIGN_CENTER (32768) and
        /// SF_VERT_ALIGN_TOP are three separate bits, not values of one field.
        /// </summary>
        internal const int SF_ABS_BOT_MARGIN = 1;
        internal const int SF_ABS_TOP_MARGIN = 2;
        internal const int PHA_TC_ENTRY_FIELD = 1;
        /// <summary>
        /// RTF_ALIGN_LEFT (1024), RTF_ALIGN_RIGHT (2) and RTF_JUSTIFY (2048) hold the same values
        /// as TFPA_ALIGNLEFT, TFPA_ALIGNRIGHT and TFPA_ALIGNJUSTIFY, so all three fall inside
        /// TFPA_ALIGN_MASK (3075 = 1 + 2 + 1024 + 2048). RTF_ALIGN_JUST below is 1, the value of
        /// TFPA_ALIGNCENTER, not of RTF_JUSTIFY.
        /// </summary>
        internal const int RTF_ALIGN_LEFT = 1024;
        internal const int RTF_ALIGN_RIGHT = 2;
        /// <summary>
        /// The RTF_IN_ family takes 1 (SHP), 4 (SHPGRP), 8 (both DSTYLE and ANIMREC), 16
        /// (STYLESHEET), 32 (NESTED) and 64 (PARA_FRAME). Two of them share 8, so a word holding 8
        /// cannot tell RTF_IN_DSTYLE from RTF_IN_ANIMREC.
        /// </summary>
        internal const int RTF_IN_SHP = 1;
        internal const int RTF_IN_STYLESHEET = 16;
        internal const int RTF_JUSTIFY = 2048;
        internal const int ADJUST_TO_FIT = 1;
        /// <summary>
        /// BRDR_TYPE_ values are sequential codes, not bits: 4 to 7 for the CELL_PAGE sides, 8 to
        /// 11 for the cell sides, 12 and 13 for the two box kinds, 14 to 17 for the page sides, and
        /// 19 and 20 for the diagonals; 18 has no name. The largest, 20, is also the last index of
        /// the 21-slot BorderColor arrays that the init methods build, while their BorderWidth
        /// arrays get 32 slots.
        /// </summary>
        internal const int BRDR_TYPE_CELL_BOT = 9;
        internal const int BRDR_TYPE_CELL_LEFT = 10;
        internal const int BRDR_TYPE_CELL_RIGHT = 11;
        internal const int BRDR_TYPE_CELL_TOP = 8;
        internal const int CFM_BOLD = 2;
        /// <summary>
        /// Every CFM_ value in this class, from 1 up to CFM_REST_OF_PAGE (67108864), is a distinct
        /// single bit, so the whole CFM_ set fits one 32-bit word with bits to spare.
        /// </summary>
        internal const int CFM_DBLSTRIKE = 524288;
        internal const int CFM_EMBOSS = 1048576;
        internal const int CFM_ITALIC = 4;
        internal const int CFM_PROTECTED = 16384;
        internal const int CFM_SSLEFTLINE = 2097152;
        internal const int CFM_STRIKEOUT = 8;
        internal const int CFM_SUBSCRIPT = 32;
        internal const int CFM_SUPERSCRIPT = 16;
        internal const int CFM_UNDERLINETYPE = 8388608;
        /// <summary>
        /// CHAR_DOUBLE, CHAR_LOW_ANSI and CHAR_HIGH_ANSI (below) are the separate bits 1, 2 and 4.
        /// </summary>
        internal const int CHAR_DOUBLE = 1;
        /// <summary>
        /// The F_TS_ bits are 1, 2, 4, 8, 16, then 64, 128, 256, and 131072 up to 1048576.
        /// F_RTF_PICT takes 32, and the other F_ names between 512 and 65536 fill the gap, so the
        /// F_ family as a whole spans bits 1 to 1048576.
        /// </summary>
        internal const int F_TS_ABSVERT = 1;
        internal const int F_TS_BASELINE = 2;
        internal const int F_TS_COLUMN_FRAME = 4;
        internal const int F_TS_PAGE_FRAME = 8;
        internal const int PAD_AUTO = 1;
        internal const int PHA_FILL_PICT = 1;
        internal const int RTF_IN_SHPGRP = 4;
        internal const int SF_BRK_NEXT_PAGE = 4;
        internal const int CFM_BORDER = 8192;
        internal const int CHAR_LOW_ANSI = 2;
        internal const int ETO_CLIPPED = 4;
        internal const int F_TS_HORZ_ABOVE = 16;
        internal const int PAGM_WIDOW = 64;
        /// <summary>
        /// The PGN_ constants are fifteen distinct bits from 1 to 16384. The PGN_PD_BORDER_TYPE_
        /// names take 1 to 128, 2048 and 4096; PGN_DECIMAL, the two ALPHA values and the two ROMAN
        /// values take 256, 512, 1024, 8192 and 16384. One of each group can therefore be ORed into
        /// one word without overlap.
        /// </summary>
        internal const int PGN_PD_BORDER_TYPE_NONE = 1;
        internal const int PGN_PD_BORDER_TYPE_THIN_THICK = 2;
        internal const int PHA_BASED_ON_MARGIN = 1;
        internal const int PHA_BASED_ON_SECT = 2;
        internal const int PHA_LINE_COLOR = 1;
        internal const int PHA_NONE = 1;
        internal const int PHA_STRUCT_SHAPE = 1;
        internal const int RTF_ALIGN_JUST = 1;
        internal const int RTF_CELL = 8;
        internal const int RTF_SL_MULT = 4;
        internal const int RTF_WIDOW_CTRL = 32;
        internal const int RWF_AUTO_PERCENT = 2;
        internal const int RWF_PREF_WIDTH = 4;
        internal const int SF_RESTART_PAGENO = 8;
        internal const int SF_TITLE_PAGE = 16;
        internal const int TAB_RIGHT = 1;
        internal const int WF3_ORG_PG_SPLIT = 1;
        internal const int BRDR_TYPE_CELL_DIAG_DOWN_RIGHT = 19;
        internal const int BRDR_TYPE_CELL_DIAG_UP_RIGHT = 20;
        internal const int BRDR_TYPE_CELL_PAGE_BOT = 5;
        internal const int BRDR_TYPE_CELL_PAGE_LEFT = 6;
        internal const int BRDR_TYPE_CELL_PAGE_RIGHT = 7;
        internal const int BRDR_TYPE_CELL_PAGE_TOP = 4;
        internal const int BRDR_TYPE_PAGE_RIGHT = 17;
        internal const int BRDR_TYPE_PAGE_TOP = 14;
        internal const int CAF_NO_PREF_WIDTH = 8;
        internal const int CFM_ENDNOTE_EVENT = 16777216;
        internal const int CFM_FOOTNOTE_EVENT = 33554432;
        internal const int CFM_OUTLINE = 262144;
        internal const int CFM_REST_OF_PAGE = 67108864;
        internal const int CHAR_HIGH_ANSI = 4;
        internal const int CONVERT_FOR_EXPORT = 1;
        internal const int DO_FIELD_UPDATE = 1;
        internal const int DTFLOW_LEFT = 1;
        internal const int DTFLOW_RIGHT = 2;
        internal const int FLOATING_OBJECT = 1;
        // the number formats FmtRtfFootnoteNbr writes: 1 and 2 upper and lower letters, 3 and 4 upper and lower roman
        internal const int FNOTE_ARABIC = 0;
        /// <summary>
        /// FNOTE_UPPER_ALPHA through FNOTE_LOWER_ROMAN (1 to 4) equal tagNumType.NT_UPPERALPH
        /// through NT_LOWERROMAN one for one, so a value from one set reads the same in the other;
        /// FNOTE_ARABIC (0) has no tagNumType counterpart.
        /// </summary>
        internal const int FNOTE_LOWER_ALPHA = 2;
        internal const int FNOTE_LOWER_ROMAN = 4;
        internal const int FNOTE_UPPER_ALPHA = 1;
        internal const int FNOTE_UPPER_ROMAN = 3;
        internal const int F_RTF_PICT = 32;
        internal const int F_TS_BEHIND_TEXT = 64;
        internal const int F_TS_MARGIN_FRAME = 128;
        internal const int F_TS_SET_LINEWIDTH = 256;
        internal const int PAGM_FLOW = 65536;
        internal const int PAGM_INDENTS = 262144;
        internal const int PAGM_INDENT_FLOW = 8192;
        internal const int PGN_PD_BORDER_TYPE_BOTH_THICK = 4;
        internal const int PGN_PD_BORDER_TYPE_DOUBLE = 8;
        internal const int PGN_PD_BORDER_TYPE_LAST_THICK = 16;
        internal const int PGN_PD_BORDER_TYPE_SHADOW = 32;
        internal const int PGN_PD_BORDER_TYPE_SINGLE = 64;
        internal const int PGN_PD_BORDER_TYPE_TRIPLE = 128;
        internal const int PHA_BASED_ON_PAGE = 4;
        internal const int PHA_DONT_SAVE = 1;
        /// <summary>
        /// PHA_HEADER, PHA_FOOTER and the char-typed PHA_FP_ constants are the distinct codes 2, 3,
        /// 7, 8, 16, 17, 25 and 26, so they can be switch labels or be compared with one char
        /// without clashing. The int PHA_FP_ constants (INDEX_ENTRY_FIELD, PAGENO_FIELD,
        /// REGION_FIELD) are a separate set of bits, 1, 2 and 4.
        /// </summary>
        internal const char PHA_FOOTER = (char)3;
        internal const char PHA_FP_FDR_FIRST = (char)17;
        internal const char PHA_FP_FDR_LEFT = (char)26;
        internal const char PHA_FP_FDR_PAGE = (char)8;
        internal const char PHA_FP_FIRST = (char)16;
        internal const int PHA_FP_INDEX_ENTRY_FIELD = 1;
        internal const char PHA_FP_LEFT = (char)25;
        internal const char PHA_FP_PAGE = (char)7;
        internal const char PHA_HEADER = (char)2;
        /// <summary>
        /// PHA_POLYLINE (8), PHA_LINE_FRAME (256) and PHA_POLYGON (512) are distinct bits, apart
        /// from the many PHA_ values of 1 and 2.
        /// </summary>
        internal const int PHA_POLYGON = 512;
        internal const int PHA_RELATIVE_X_IN_INCH = 2;
        internal const int PICT_FIELD = 1;
        /// <summary>
        /// FromArgb with a single int takes a packed ARGB value, so 1 gives alpha 0, red 0, green
        /// 0, blue 1. That is the same ARGB as CLR_AUTO, and both are made through FromArgb, so
        /// PROTECT_COLOR == CLR_AUTO is true.
        /// </summary>
        internal static readonly System.Drawing.Color PROTECT_COLOR = System.Drawing.Color.FromArgb(1);
        /// <summary>
        /// RBRDR_TOP, RBRDR_BOTTOM, RBRDR_LEFT and RBRDR_RIGHT are bits 1, 2, 4 and 8, so all four
        /// sides together make 15.
        /// </summary>
        internal const int RBRDR_BOTTOM = 2;
        internal const int RBRDR_LEFT = 4;
        internal const int RBRDR_RIGHT = 8;
        internal const int RBRDR_TOP = 1;
        internal const int RTF_BORDER_THICK = 512;
        /// <summary>
        /// RTF_DP_HOLLOW, RTF_DP_LINE_YSET, RTF_DP_RECT_XSET and RTF_DP_CONTROL (below) are the
        /// distinct bits 1, 2, 4 and 8.
        /// </summary>
        internal const int RTF_DP_HOLLOW = 1;
        internal const int RTF_DP_LINE_YSET = 2;
        internal const int RTF_DP_RECT_XSET = 4;
        internal const int RTF_HAS_PICT = 1;
        internal const int RTF_READ_ANIMREC = 1;
        internal const int RTF_TABLE_LEVEL_SET = 1;
        internal const int RTF_UD_FIRST = 1;
        internal const int RTF_UNICODE_FONTS = 1;
        internal const int RTF_UPR_FIRST = 1;
        internal const int RT_NONE = 4;
        internal const int RWF_FORM_PREF_WIDTH = 8;
        internal const int SET_WIN_ORG_CALL = 1;
        internal const int SF_COL_WIDTHS = 32;
        internal const int SF_SPLIT_EVEN_ODD_PAGES = 64;
        internal const int SF_VERT_ALIGN = 128;
        /// <summary>
        /// SHOW_PROTECTED (1) and SHOW_DYN_FIELDS (2, below) are separate bits.
        /// </summary>
        internal const int SHOW_PROTECTED = 1;
        internal const int STYLE_PICTURE = 1;
        /// <summary>
        /// The STYM_ bits run without a gap from 1 (STYM_EXPAND) to 256 (STYM_SCALEX), nine in all,
        /// so any mix of them combines cleanly; all nine set make 511.
        /// </summary>
        internal const int STYM_EXPAND = 1;
        internal const int STYM_OFFSET = 2;
        internal const int TAB_CENTER = 2;
        internal const int TAB_DECIMAL = 3;
        internal const int TAB_LEFT = 0;
        internal const int TRANS_TO_BLACK = 1;
        internal const int VECTORIZED_METAFILE = 1;
        internal const int WF7_HIDE_TC = 1;
        internal const int XMO_FLAG_DEL_IN_RUN = 1;
        internal const int ZTF_RTF_1 = 1;
        internal const int ACELL_WD2000_VMERGE = 8;
        internal const int BRDR_TYPE_BOX = 12;
        internal const int BRDR_TYPE_CHAR_BOX = 13;
        internal const int BRDR_TYPE_PAGE_BOT = 15;
        internal const int BRDR_TYPE_PAGE_LEFT = 16;
        internal const int CELLM_PATTERN_COLOR = 1;
        /// <summary>
        /// CELLM_VALIGN (12288) is CELLM_VALIGN_CENTER (4096) plus CELLM_VALIGN_BOTTOM (8192), a
        /// two-bit field. flags &amp; CELLM_VALIGN gives 0 when neither is set, 4096 or 8192 when
        /// one is, and 12288 when both are. CELLM_VALIGN_STRETCH (16) lies outside this mask.
        /// </summary>
        internal const int CELLM_VALIGN = 12288;
        internal const int CELLM_VALIGN_BOTTOM = 8192;
        internal const int CELLM_VALIGN_CENTER = 4096;
        internal const int CELLM_VALIGN_STRETCH = 16;
        /// <summary>
        /// CELL_PAD_W_BOT, _LEFT, _RIGHT and _TOP are bits 1, 2, 4 and 8, so all four sides give
        /// 15.
        /// </summary>
        internal const int CELL_PAD_W_BOT = 1;
        internal const int CELL_PAD_W_LEFT = 2;
        internal const int CELL_PAD_W_RIGHT = 4;
        internal const int CELL_PAD_W_TOP = 8;
        internal const int CFM_CAPS = 65536;
        internal const int CFM_HYPERLINK = 32768;
        internal const int CFM_SMALLCAPS = 131072;
        /// <summary>
        /// CMASK_POINT_SIZE (2), CMASK_FONT_COLOR (8) and CMASK_HILITE (16) hold the values of
        /// tagFontMask.CHAR_SIZE, COLOR and HILITE, so a mask built from either set tests the same
        /// bits.
        /// </summary>
        internal const int CMASK_FONT_COLOR = 8;
        internal const int CMASK_HILITE = 16;
        internal const int CMASK_POINT_SIZE = 2;
        /// <summary>
        /// FIELDS_AS_PLAIN_TEXT, FIELD_HYPERLINK, FIXED_FRAME, FLAG2_READ_ONLY and
        /// FRAME_IS_PROTECTED all equal 1, like many other single constants in this class; only
        /// their names keep them apart, not their values.
        /// </summary>
        internal const int FIELDS_AS_PLAIN_TEXT = 1;
        internal const int FIELD_HYPERLINK = 1;
        internal const int FIXED_FRAME = 1;
        internal const int FLAG2_READ_ONLY = 1;
        internal const int FRAME_IS_PROTECTED = 1;
        /// <summary>
        /// Two pairs of F_ names share a value: F_CELL_READ_CHECKED and F_RTF_2_SHAPE_PICT are both
        /// 1024, and F_TBL_HAS_READ_CHECKED and F_RTF_PARA_SHPBXCOLUMN are both 16384, so a word
        /// holding either bit cannot say which name set it.
        /// </summary>
        internal const int F_CELL_READ_CHECKED = 1024;
        internal const int F_OP2_PIC_SCALE_TO_FIT = 512;
        internal const int F_RTF_2_SHAPE_PICT = 1024;
        internal const int F_RTF_GRP2_TEXTBOX = 2048;
        internal const int F_RTF_GRP_SHAPE = 4096;
        internal const int F_RTF_GRP_SHPHEADER = 8192;
        internal const int F_RTF_PARA_SHPBXCOLUMN = 16384;
        internal const int F_SHP_ALIGN_LEFT = 32768;
        internal const int F_SHP_ALIGN_RIGHT = 65536;
        internal const int F_TBL_HAS_READ_CHECKED = 16384;
        internal const int F_TS_DASHED = 131072;
        internal const int F_TS_IGNORE_X = 262144;
        internal const int F_TS_IGNORE_Y = 524288;
        internal const int F_TS_RESET_LINEWIDTH = 1048576;
        internal const int HARD_RETURN = 1;
        internal const int HILITE_IN_PRINT = 1;
        internal const int INPUT_EXTERNAL_REFORMAT = 1;
        internal const int INPUT_FILE = 2;
        internal const int INVALID_PICT_OBJECT = 1;
        /// <summary>
        /// IN_MARGIN_BORDER, IN_MARGIN_LEFT and IN_MARGIN_RIGHT are bits 1, 2 and 4.
        /// </summary>
        internal const int IN_MARGIN_BORDER = 1;
        internal const int IN_MARGIN_LEFT = 2;
        internal const int IN_MARGIN_RIGHT = 4;
        /// <summary>
        /// MAX_RTF_GROUPS is a plain count, 10000, not a bit.
        /// </summary>
        internal const int MAX_RTF_GROUPS = 10000;
        internal const int NO_COLOR_COMMENTS = 1;
        internal const int OPF2_NO_CELL_SP = 1;
        /// <summary>
        /// PAGE_CHAR (12), TABLE_CHAR (18), SECT_CHAR (20), PARA_BREAK_SEC_CHAR (28) and PICT_CHAR
        /// (30), together with FORM_LINEBREAK (15) and FORM_CELL (19), are distinct chars below 32,
        /// so no two of them collide.
        /// </summary>
        internal const char PAGE_CHAR = (char)12;
        internal const int PAGM_BACKGROUND = 1024;
        internal const int PAGM_BULLET = 16384;
        internal const int PAGM_EXT_HTML = 131072;
        internal const int PAGM_HEADING = 4;
        internal const int PAGM_KEEP = 16;
        internal const int PAGM_PAGE_BREAK = 128;
        internal const int PAGM_PP_LIST = 1;
        internal const int PAGM_SHADING = 512;
        internal const int PAGM_TAB = 2048;
        internal const int PAGM_TAB_LEVEL = 2;
        internal const int PARA_BORDER_FRAME = 1;
        internal const char PARA_BREAK_SEC_CHAR = (char)28;
        internal const int PAT_CLR_BK = 1;
        internal const int PGN_DECIMAL = 256;
        internal const int PGN_LOWER_ALPHA = 512;
        internal const int PGN_LOWER_ROMAN = 1024;
        internal const int PGN_PD_BORDER_TYPE_FIRST_THICK_LINE = 2048;
        internal const int PGN_PD_BORDER_TYPE_THICK = 4096;
        internal const int PGN_UPPER_ALPHA = 8192;
        internal const int PGN_UPPER_ROMAN = 16384;
        /// <summary>
        /// PHA_ALIGN_CENTER, PHA_ALIGN_RIGHT and PHA_ALIGN_VERT_CENTER are bits 1, 2 and 4, so a
        /// horizontal and the vertical choice can be set together.
        /// </summary>
        internal const int PHA_ALIGN_CENTER = 1;
        internal const int PHA_ALIGN_RIGHT = 2;
        internal const int PHA_ALIGN_VERT_CENTER = 4;
        internal const int PHA_ALLOW_IN_CELL = 1;
        internal const int PHA_CONTAINER_PG = 1;
        internal const int PHA_EXACT = 4;
        internal const int PHA_FILL_COLOR = 2;
        internal const int PHA_FP_PAGENO_FIELD = 2;
        internal const int PHA_FP_REGION_FIELD = 4;
        internal const int PHA_HEIGHT_SET = 1;
        internal const int PHA_INCLUDE_TEXT_FIELD = 1;
        internal const int PHA_LINE_DOT = 2;
        internal const int PHA_LINE_FRAME = 256;
        internal const int PHA_NEW_SHAPE = 1;
        internal const int PHA_NO_OVERLAP = 1;
        internal const int PHA_POLYLINE = 8;
        internal const int PHA_RVERT_ALIGN = 1;
        internal const int PHA_SHAPE_TEXT_BOX = 1;
        internal const int PHA_STRUCTURED_WRAP = 1;
        internal const char PICT_CHAR = (char)30;
        internal const int PICT_TEXTBOX = 2;
        internal const int ROWM_ALL_MASK = 1;
        internal const int ROW_UNINIT = 1;
        internal const int RTF_COLOR_PAGE_BK = 1;
        internal const int RTF_CONTEXSPACE = 1048576;
        internal const int RTF_DEFAULT_CHARMAP = 1;
        internal const int RTF_DP_CONTROL = 8;
        internal const int RTF_DRAW_INIT = 1;
        internal const int RTF_IN_ANIMREC = 8;
        internal const int RTF_IN_DSTYLE = 8;
        internal const int RTF_IN_NESTED = 32;
        internal const int RTF_IN_PARA_FRAME = 64;
        internal const int RTF_IS_DRAWING = 2;
        /// <summary>
        /// RTF_KEEP_WITH_NEXT (16384) and RTF_KEEP_ALL_WITH_NEXT (32768) are neighbouring but
        /// separate bits; both can be set at once.
        /// </summary>
        internal const int RTF_KEEP_ALL_WITH_NEXT = 32768;
        internal const int RTF_KEEP_WITH_NEXT = 16384;
        internal const int RTF_LIST_OVER = 1;
        internal const int RTF_MAX_TABS = 1;
        internal const int RTF_OLD_CPROPS = 1;
        internal const int RTF_OLD_PPROPS = 2;
        internal const int RTF_OUT_RESUME = 1;
        internal const int RTF_PAGE_BREAK_BEFORE = 64;
        /// <summary>
        /// 240 is the four adjacent bits 16, 32, 64 and 128 (0xF0), so flags &amp; RTF_PARA_BOX is
        /// nonzero when any one of them is set.
        /// </summary>
        internal const int RTF_PARA_BOX = 240;
        internal const int RTF_PARA_NOWRAP = 2;
        internal const int RTF_PN_LIST = 1;
        internal const int RTF_SHPRSLT = 32;
        internal const int RTF_SPACE_AFT_AUTO = 1;
        internal const int RTF_SPACE_BEF_AUTO = 2;
        internal const int RTF_TS_STYLE = 1;
        internal const int RTF_UTF_END = 2;
        internal const int RTF_UTF_INIT = 1;
        internal const int RTF_WAS_DRAWING = 1;
        internal const int RWF_CENTERJUST = 16;
        internal const int RWF_HEADER_ROW = 32;
        internal const int RWF_LAST_ROW = 64;
        internal const int RWF_NO_SPLIT_ROW = 128;
        internal const int RWF_PREF_AUTO_WIDTH = 256;
        internal const int RWF_RIGHT_ALIGN = 512;
        internal const char SECT_CHAR = (char)20;
        internal const int SF_BRK_EVEN_PAGE = 256;
        internal const int SF_BRK_ODD_PAGE = 512;
        internal const int SF_COL_LINE = 1024;
        internal const int SF_LINE_PITCH = 2048;
        internal const int SF_PAGE_BORDER_FOOTER = 4096;
        internal const int SF_PAGE_BORDER_HEADER = 8192;
        internal const int SF_RESTART_LINENUM = 16384;
        internal const int SF_VERT_ALIGN_CENTER = 32768;
        internal const int SF_VERT_ALIGN_TOP = 65536;
        internal const int SHOW_DYN_FIELDS = 2;
        internal const int SKIP_PICT_OBJECT = 1;
        internal const int SL_DEFAULT_SPACE = 1;
        internal const int STAG_BOOKMARK = 1;
        /// <summary>
        /// STR_BITMAP, STR_METAFILE and STR_URL_METAFILE are bits 1, 2 and 4.
        /// </summary>
        internal const int STR_BITMAP = 1;
        internal const int STR_METAFILE = 2;
        internal const int STR_URL_METAFILE = 4;
        internal const int STYM_COLOR = 4;
        internal const int STYM_DOUBLE_BYTE = 8;
        internal const int STYM_FACE = 16;
        internal const int STYM_HILITE = 32;
        internal const int STYM_POINTSIZE = 64;
        internal const int STYM_RTL_CHAR = 128;
        internal const int STYM_SCALEX = 256;
        internal const int STY_CHAR = 1;
        internal const int STY_PARA = 2;
        internal const char TABLE_CHAR = (char)18;
        internal const int TABLE_FRAME = 1;
        /// <summary>
        /// TAB_DEC repeats TAB_DECIMAL (3), and TAB_TYPE_LEFT below repeats TAB_LEFT (0), so either
        /// name of a pair matches the same stored value. The TAB_ type values 0 to 3 are codes, not
        /// bits.
        /// </summary>
        internal const int TAB_DEC = 3;
        /// <summary>
        /// TAB_FILL_DOTTED, TAB_FILL_HYPH and TAB_FILL_UL are 1, 2 and 3, and 3 = 1 | 2. Read as a
        /// mask, TAB_FILL_UL would look like both others set; equality is what tells the three
        /// apart.
        /// </summary>
        internal const int TAB_FILL_DOTTED = 1;
        internal const int TAB_FILL_HYPH = 2;
        internal const int TAB_FILL_UL = 3;
        internal const int TAB_TYPE_LEFT = 0;
        internal const int TE_IS_PRINTING = 1;
        internal const int TFLAG3_PORTRAIT_DEFAULT = 1;
        internal const int TFLAG5_TITLE_ON_FILE_READ = 1;
        internal const int TRANSPARENT = 1;
        internal const int TRWF_ALL_MASK = 1;
        internal const int WATERMARK = 1;
        internal const int WF4_ALLOW_NEG_IND = 1;
        internal const int WF7_SCOPE_ONLY = 2;
        internal const int WF8_EXCLUDE_LAST_ROW = 1;
        internal const int WF8_INIT_AUTHORS = 2;
        internal const int WRAP_NONE = 1;
        /// <summary>
        /// XMO_FLAG_DEL_IN_RUN, XMO_FLAG_CUSTOM_XML_FIELD and XMO_FLAG_CUSTOM_XML_RUN are bits 1, 2
        /// and 4.
        /// </summary>
        internal const int XMO_FLAG_CUSTOM_XML_FIELD = 2;
        internal const int XMO_FLAG_CUSTOM_XML_RUN = 4;
        /// <summary>
        /// These static fields are shared by all code in the process and start as false, 0 or null;
        /// the four paper arrays stay null until something assigns them.
        /// </summary>
        internal static bool OSCanRotate;
        internal static int DefPaperCount;
        internal static int[] DefPaperHeight;
        internal static System.Drawing.Printing.PaperKind[] DefPaperKind;
        internal static int[] DefPaperWidth;
        internal static bool disable;
        internal static int[] DefPaperSize;
        internal static int ER_fopen;
        /// <summary>
        /// Returns the index of the segment whose range, col to col + count - 1, holds col. total
        /// is converted with Convert.ToInt32 and clipped to the array length, and segs must be a
        /// StrLineSeg[] or the cast throws. With segments (col 0, count 5) and (col 5, count 3),
        /// col 6 gives 1. Col 20, or a column in a gap between segments, gives the last index, 1. A
        /// negative col or an empty list gives 0.
        /// </summary>
        internal static int GetCharSeg(int line, int col, object total, object segs) { StrLineSeg[] seg = (StrLineSeg[])segs; int n = Math.Min(Convert.ToInt32(total), seg.Length); for (int i = 0; i < n; i++) if (col >= seg[i].col && col < seg[i].col + seg[i].count) return i; return col < 0 || n == 0 ? 0 : n - 1; }

        /// <summary>
        /// Wraps a DateTime in a reference type, so a field can be null for no time. Struct copies
        /// of StrFont, StrPfmt and StrRtfGroup share one wrapper rather than copying it.
        /// </summary>
        internal class ClsDateTime
        {
            internal DateTime dt;
            /// <summary>
            /// Null-aware equality: two nulls are equal, one null is unequal, and otherwise the
            /// DateTime values are compared. DateTime equality compares ticks only, so two values
            /// that differ only in Kind count as the same.
            /// </summary>
            internal static bool Same(ClsDateTime a, ClsDateTime b) { if (a == null || b == null) return a == b; return a.dt == b.dt; }
/// <summary>
/// MemberwiseClone copies dt, a value type, so the clone changes apart from the original; the cast
/// is needed because MemberwiseClone returns object.
/// </summary>
internal ClsDateTime Copy() { ClsDateTime c = (ClsDateTime)MemberwiseClone();  return c; }
        }

        /// <summary>
        /// A reference type: copying a StrFont or StrRtfPict copies only the reference, so both
        /// copies see one ClsForm, and a change made through one shows through the other.
        /// </summary>
        internal class ClsForm
        {
            internal string CtlClass;
            internal int InitNum;
            internal string ListItems;
            internal int MaxLen;
            internal string name;
            internal int FontId;
            internal int ListCount;
            internal int style;
            internal string InitText;
            internal System.Drawing.Color TextBkColor;
            internal bool border;
            /// <summary>
            /// flags is a FlagWord, so int and uint bit constants can be ORed into it directly.
            /// </summary>
            internal tc.FlagWord flags;
            internal int id;
            internal int CheckBoxSize;
            internal bool IsProtected;
            internal int CheckBoxType;
        }

        /// <summary>
        /// A reference type: StrUndo.lines holds references to ClsLinePtr objects, so putting one
        /// into an undo record does not copy its txt, fmt or tag arrays.
        /// </summary>
        internal class ClsLinePtr
        {
            internal int len;
            internal int cid;
            internal int flags;
            internal int pfmt;
            /// <summary>
            /// StrTabw is a class, so this field is a reference that several lines may share.
            /// </summary>
            internal tc.StrTabw tabw;
            internal int fid;
            internal char[] txt;
            internal int flags2;
            internal ushort[] fmt;
            internal int x;
            internal int page;
            internal ushort UniFmt;
            internal int height;
            internal int[] tag;
            internal int y;
        }

        /// <summary>
        /// A mutable reader state passed by reference. InitArray does not allocate group, font,
        /// rels, style, shape or buf, so those stay null until other code assigns them.
        /// </summary>
        internal class ClsRtf
        {
            internal int GroupLevel;
            internal tc.StrRtfGroup[] group;
            internal int IntParam;
            internal string CurWord;
            internal tc.StrSect sect;
            internal string OutBuf;
            internal int OutBufLen;
            internal int flags;
            /// <summary>
            /// flags2 is a FlagWord, unlike flags and flags1, so both int and uint constants can be
            /// ORed into it.
            /// </summary>
            internal tc.FlagWord flags2;
            internal int flags1;
            internal bool IsControlWord;
            internal char CurChar;
            internal tc.StrXmlRels[] rels;
            internal int TotalXmlRels;
            internal int FieldId;
            internal string FieldCode;
            internal int PictFID;
            internal int TotalXmlStyles;
            internal int XmFile;
            internal bool GroupEnd;
            internal tc.StrRtfPict RtfPict;
            internal bool InXml;
            internal int WordLen;
            internal bool GroupBegin;
            internal tc.StrXmlStyle[] style;
            internal string FieldName;
            internal int OpenRowId;
            internal string StoryIds;
            internal int CurTblLevel;
            internal int FieldCount;
            internal tc.StrRtfTableLevel[] TblLevel;
            internal int CurTblStyleItem;
            internal tc.StrRtfFont[] font;
            internal bool PastingColumn;
            internal int ThemeClrIdx;
            internal string param;
            internal int InitTblCol;
            internal int StoryId;
            internal bool TableInFrame;
            internal int TotalRtfFonts;
            internal tc.StrListLevel pListLevel;
            internal int CurListLevel;
            internal int InitSect;
            internal int InputType;
            internal byte[] XmlBuf;
            internal bool InFieldResult;
            internal int InitialCell;
            internal tc.StrXmlFont MajorFont;
            internal tc.StrXmlFont MinorFont;
            internal int OpenCellId;
            internal int OpenLastCellX;
            internal int SectColNo;
            internal bool EmbedTable;
            internal string XmlInFile;
            internal char HdrFtrChar;
            internal bool OutBufHasUnicode;
            internal int TagId;
            internal int TotalXmlShapeIds;
            internal int pict;
            internal tc.StrXmlShapeId[] shape;
            internal int CurTblStyle;
            internal int InitFieldId;
            internal int InsertAftCell;
            internal int InsertBefCell;
            internal int CurTabType;
            internal int PrevCellX;
            internal System.Xml.XmlTextReader pRdr;
            internal int BufLen;
            internal bool FieldResultTextFound;
            internal int FootnoteNo;
            internal int InstGroup;
            internal int OcxPictId;
            internal int PaperHeight;
            internal int PaperWidth;
            internal bool SkipSpaces;
            internal int TextBoxParaFID;
            internal int TextLine;
            internal int TotalXlateLs2;
            internal int lang;
            internal int FilePos;
            internal bool FirstTbLine;
            internal string InnerFile;
            internal int MaxRtfFonts;
            internal int SectFlow;
            internal string SkipNode;
            internal int StackLen;
            internal int TextIndex;
            internal int TopColorGroup;
            internal bool eof;
            internal int CurTabFlags;
            internal double DoubleParam;
            internal int EndnoteNo;
            internal bool HasIncompleteAsianChar;
            internal int InitialParaFID;
            internal string OcxCaption;
            internal int ShpGroup;
            internal int TextFieldLen;
            internal int XmFlags;
            internal bool IgnoreText;
            internal bool InTextBox;
            internal int MaxXmlRels;
            internal int MaxXmlShapeIds;
            internal int MaxXmlStyles;
            internal string RelFile;
            internal tc.StrList RtfList;
            internal tc.StrListOr RtfListOr;
            internal int SkipNodeStack;
            internal bool SomeTextRead;
            internal int TextBoxParentFID;
            internal string file;
            internal System.IO.FileStream iFile;
            internal int BufIndex;
            internal int CellFlow;
            internal int DocDefaultGroup;
            internal bool EnableTracking;
            internal bool ExistingHdrFtr;
            internal bool FieldInstTextFound;
            internal bool IgnoreCrLfInControlWord;
            internal int InsLine;
            internal bool ListRead;
            internal bool SuspendReading;
            internal bool TableRead;
            internal bool TableTextFound;
            internal int TextBoxParentCellId;
            internal bool TextBoxParentInTable;
            internal int TextBoxParentRowId;
            internal int TextLen;
            internal bool WordHasHex;
            internal int[] XlateLs;
            internal int[] XlateLs2;
            internal int[] XlateLsOr2;
            internal bool mac;
            internal char[] text;
            internal int DocFlow;
            internal bool EmptyDoc;
            internal int FirstLine;
            internal int InitAuxId;
            internal int InitStyle;
            internal string OcxName;
            internal int PictFrameCol;
            internal int PictFrameLine;
            internal int PrevField;
            internal bool PrevGroupBegin;
            internal bool SetWidowOrphan;
            internal bool SubEntry;
            internal bool TagMsgDisplayed;
            internal int TeVersion;
            internal string TypeFace;
            internal string TypeFaceCs;
            internal string TypeFaceDB;
            internal string TypeFaceHi;
            internal char[] buf;
            internal char[] stack;
            internal bool ApplyPaperSize;
            internal int FirstAnimPict;
            internal int PrevChar;
            internal int SectGroup;
            /// <summary>
            /// Allocates fresh arrays and replaces any earlier ones, so calling it again discards
            /// their contents. text and stack get 1001 chars, XlateLs 1000 ints, XlateLs2 and
            /// XlateLsOr2 100 ints each, and TblLevel 50 entries. TblLevel entries are structs, so
            /// they start with every field 0 or false and need no init call.
            /// </summary>
            internal void InitArray() { text = new char[1001]; stack = new char[1001]; XlateLs = new int[1000]; XlateLs2 = new int[100]; XlateLsOr2 = new int[100]; TblLevel = new StrRtfTableLevel[50]; }
        }

        internal class ClsRtfOut
        {
            internal tc.ClsXmlBuf[] XmlBuf;
            internal int TotalXmlBufs;
            internal int CurXmlBuf;
            internal int MaxXmlBufs;
            internal int FieldStatus;
            /// <summary>
            /// XmoFlags is a FlagWord, so the XMO_FLAG_ bits 1, 2 and 4 and tagXmoFlag.FROM_TXT can
            /// be ORed into it.
            /// </summary>
            internal tc.FlagWord XmoFlags;
            internal int BufIndex;
            internal int BufLen;
            internal int flags;
            internal byte[] ByteBuf;
            internal int DocumentIdx;
            internal int FieldId;
            internal int DrawObjectBeginLine;
            internal int ENoteIdx;
            internal int FNoteIdx;
            internal System.IO.BinaryWriter bFile;
            internal int ContentIdx;
            internal int TrackId;
            internal string FieldCode;
            internal int TextLen;
            internal string WatermarkMedia;
            internal int output;
            internal int ENoteId;
            internal int FNoteId;
            internal bool HasComments;
            internal int HlinkId;
            internal byte[] ByteText;
            internal bool SpacePending;
        }

        internal class ClsStory
        {
            internal string text;
            internal int y;
            internal int flags;
            internal int RtfId;
            internal int FontId;
            internal int AvailSpace;
            internal bool InUse;
            internal int height2;
            internal int line;
            internal string AuthorInit;
            internal int x;
            internal int y1;
            internal int height;
            internal int type;
            internal string author;
            internal int col;
            internal int NumPixLen;
            internal int TextWidth;
            internal int width;
            internal int x1;
            internal int RightMargX;
            internal int num;
            internal int sect;
            internal int TextHeight;
            internal int page;
            /// <summary>
            /// time may be null; ClsDateTime.Same treats two nulls as equal and a null against a
            /// value as unequal.
            /// </summary>
            internal tc.ClsDateTime time;
        }

        internal class ClsXmlBuf
        {
            internal string name;
            internal int RelBuf;
            internal bool IsOpen;
            internal bool compress;
            internal int type;
            internal bool HiComp;
            internal int BufIndex;
            internal byte[] buf;
            internal int CompBufLen;
            internal byte[] pComp;
            internal int BufLen;
            internal bool WatermarkWritten;
            /// <summary>
            /// crc is a uint like StrZip.crc, so it can be assigned to a header's crc without a
            /// cast.
            /// </summary>
            internal uint crc;
            internal int OffsetLocalHdr;
        }

        internal static class MsoShapeType
        {
            internal const int msoTextBox = 1;
        }

        internal static class PRtfInfoStr
        {
            internal const int XmlStrCompany = 1;
        }

        internal struct StrAnim
        {
            internal int CurAnim;
            internal int TimerId;
            internal int NextAnim;
        }

        internal struct StrBlt
        {
            internal int NumberType;
            internal int ls;
            internal char AftChar;
            internal string BefText;
            internal int level;
            internal bool IsBullet;
            internal int start;
            internal int lvl;
            internal char BulletChar;
            internal int flags;
            internal int font;
/// <summary>
/// Assigning to this resets every field to its default, then BefText becomes an empty string
/// instead of null. The method returns the reset value, so both new StrBlt().init() and x =
/// x.init() work. Called on a variable or array element, it resets that storage in place; called on
/// a readonly field, it changes only a temporary copy.
/// </summary>
internal StrBlt init() { this = new StrBlt(); BefText = ""; return this; }
        }

        internal struct StrCell
        {
            internal tc.FlagWord flags;
            internal int NextCell;
            internal int level;
            internal int width;
            internal tc.FlagWord border;
            internal int[] BorderWidth;
            internal int row;
            internal int margin;
            internal int PrevCell;
            internal System.Drawing.Color[] BorderColor;
            internal int ColSpan;
            internal bool InUse;
            internal int TextAngle;
            internal int ParentCell;
            internal int FixWidth;
            internal int LeftPad;
            internal int RightPad;
            internal int TopPad;
            internal int BotPad;
            internal System.Drawing.Color BackColor;
            internal int shading;
            internal int RowSpan;
            internal int FirstLine;
            internal int x;
            internal int LastLine;
            internal int ClPadFlags;
/// <summary>
/// Resets every field, then gives BorderWidth 32 slots (0) and BorderColor 21 slots (Color.Empty).
/// A StrCell made with new or default instead has both arrays null.
/// </summary>
internal StrCell init() { this = new StrCell(); BorderWidth = new int[32]; BorderColor = new System.Drawing.Color[21]; return this; }
/// <summary>
/// A plain struct assignment would share BorderWidth and BorderColor between the two StrCells. Copy
/// clones both arrays so the copy can change alone, and because int and Color are values, the
/// clones hold independent entries.
/// </summary>
internal StrCell Copy() { StrCell c = this; if (BorderWidth != null) c.BorderWidth = (int[])BorderWidth.Clone(); if (BorderColor != null) c.BorderColor = (System.Drawing.Color[])BorderColor.Clone(); return c; }
        }

        internal struct StrCellAux
        {
            internal int flags;
            internal int clwWidth;
            internal int clftsWidth;
        }

        internal struct StrCharTag
        {
            internal int next;
            internal bool InUse;
            internal int type;
            internal string name;
            internal int AuxInt;
            internal string AuxText;
        }

        internal struct StrDragObj
        {
            internal COp.RECT[] HotRect;
            internal System.Drawing.Point[] ObjPoint;
            internal int ObjPointCount;
            internal bool InUse;
            internal int type;
            internal int HotRectCount;
            internal int id1;
        }

        /// <summary>
        /// A large value type with many reference members (form, image, ctl, gr, font, ImageAttr,
        /// CharWidth, PictData and the three ClsDateTime times) and native handles (hFont, hMeta,
        /// pMem). It has no Copy method, so an assignment copies the references and handle values,
        /// and both copies then refer to the same objects.
        /// </summary>
        internal struct StrFont
        {
            /// <summary>
            /// style is a FlagWord, so TFCH_ and CFM_ bits given as int can be ORed into it
            /// directly.
            /// </summary>
            internal tc.FlagWord style;
            internal int FieldId;
            internal int PictWidth;
            internal int PictHeight;
            internal System.Drawing.Color TextColor;
            internal int TwipsSize;
            internal int flags;
            internal string TypeFace;
            internal System.Drawing.Color TextBkColor;
            internal int height;
            internal string FieldCode;
            internal string StoryIds;
            internal bool InUse;
            internal string LinkFile;
            internal System.Drawing.Color UlineColor;
            internal int offset;
            internal int AuxId;
            internal int FmtRev;
            internal int PictType;
            internal int BaseHeight;
            internal Guid ImageType;
            internal int[] CharWidth;
            internal int CropLeft;
            internal int CropTop;
            internal int DelRev;
            internal int InsRev;
            internal int ParaFID;
            internal int CropBot;
            internal int CropRight;
            internal int FrameType;
            internal int ObjectType;
            internal int expand;
            internal System.IntPtr hFont;
            internal int OrigPictHeight;
            internal int OrigPictWidth;
            internal int PictX;
            internal int ScaleX;
            internal bool rtlch;
            internal string PictAlt;
            internal tc.StrAnim anim;
            internal System.Windows.Forms.Control ctl;
            internal System.Drawing.Image image;
            internal int BaseHeightAdj;
            internal int CharSet;
            internal int CharStyId;
            internal int ParaStyId;
            internal int TextAngle;
            internal System.Drawing.Imaging.ImageAttributes ImageAttr;
            internal int PictAlign;
            internal int PictY;
            internal tc.ClsForm form;
            internal int DispFrame;
            internal int FmtOrigFont;
            internal int TempStyle;
            internal int flow;
            internal int lang;
            internal int Aux1Id;
            internal int CharId;
            internal tc.ClsDateTime DelTime;
            internal tc.ClsDateTime FmtTime;
            internal tc.ClsDateTime InsTime;
            internal byte[] PictData;
            internal System.Drawing.Color WlineColor;
            internal int bmHeight;
            internal int bmWidth;
            internal System.Drawing.Font font;
            internal IntPtr hMeta;
            internal int FontFamily;
            internal int MetaType;
            internal int PctHeight;
            internal System.Drawing.Graphics gr;
            internal int InFrame;
            internal string PictFile;
            internal bool PictXparent;
            internal System.Drawing.Color PictXparentColor;
            internal IntPtr pMem;
            internal bool rtl;
        }

        internal struct StrFrame
        {
            internal int y;
            internal int flags;
            internal int height;
            internal int x;
            internal int CellId;
            internal int width;
            internal int ScrFirstLine;
            internal int PageFirstLine;
            internal bool empty;
            internal int ParaFrameId;
            internal int ScrX;
            internal int SpaceLeft;
            internal int ScrY;
            internal int ScrLastLine;
            internal int border;
            internal int ScrWidth;
            internal int ScrHeight;
            internal int level;
            /// <summary>
            /// StrFrame has no init method, so BorderWidth and BorderColor stay null until
            /// assigned, and an assignment of a StrFrame shares both arrays.
            /// </summary>
            internal int[] BorderWidth;
            internal int SpaceTop;
            internal int PageLastLine;
            internal int LimitY;
            internal int BoxFrame;
            internal int sect;
            internal int SpaceRight;
            internal System.Drawing.Color[] BorderColor;
            internal int RowId;
            internal int RowOffset;
            internal int SpaceBot;
            internal int flags1;
            internal int DispFrame;
            internal int DispOrder;
            internal int shading;
            internal System.Drawing.Color BackColor;
            internal int PageNo;
            internal int LeftBorderWdth;
        }

        internal struct StrHdrFtr
        {
            internal int FirstLine;
            internal int LastLine;
            internal bool saved;
        }

        internal struct StrHlSeg
        {
            internal int x;
            internal int y;
            internal int width;
            internal int height;
        }

        /// <summary>
        /// GetCharSeg treats a segment as covering columns col to col + count - 1: col 5 with count
        /// 3 covers 5, 6 and 7, and count 0 covers none.
        /// </summary>
        internal struct StrLineSeg
        {
            internal int col;
            internal bool rtl;
            internal int count;
            internal bool IsDate;
            internal int x;
            internal char MirrorChar;
        }

        internal struct StrList
        {
            internal int id;
            internal tc.StrListLevel[] level;
            internal int LevelCount;
            internal bool InUse;
            internal string name;
            internal int TmplId;
            internal tc.FlagWord flags;
            internal int RtfId;
            internal int FontId;
/// <summary>
/// Resets every field and gives level 32 entries. Those entries are default StrListLevel values
/// with text null, because StrListLevel.init is not run for them.
/// </summary>
internal StrList init() { this = new StrList(); level = new tc.StrListLevel[32]; return this; }
/// <summary>
/// Clones the level array, but Array.Clone copies each StrListLevel by value, so c.level[i].text is
/// still the same char[] as level[i].text. Editing a level's text through the copy changes the
/// original; editing a level's int fields does not.
/// </summary>
internal StrList Copy() { StrList c = this; if (level != null) c.level = (tc.StrListLevel[])level.Clone(); return c; }
        }

        internal struct StrListLevel
        {
            internal int NumType;
            internal char[] text;
            internal tc.FlagWord flags;
            internal int CharAft;
            internal int FontId;
            internal int start;
            internal int ParaMask;
            internal int ParaStyId;
            internal int CharMask;
            internal int FirstIndent;
            internal int LeftIndent;
            internal int StyleMask;
            internal int TabId;
            internal int FontStylesOff;
            internal int MinIndent;
            internal tc.FlagWord ParaFlags;
            internal int RightIndent;
/// <summary>
/// Resets every field and allocates a 50-char text buffer filled with (char)0.
/// </summary>
internal StrListLevel init() { this = new StrListLevel(); text = new char[50]; return this; }
/// <summary>
/// Clones text so the copy owns its own buffer; the other fields are values or FlagWords and are
/// copied with the struct.
/// </summary>
internal StrListLevel Copy() { StrListLevel c = this; if (text != null) c.text = (char[])text.Clone(); return c; }
        }

        internal struct StrListOr
        {
            internal tc.StrListLevel[] level;
            internal int LevelCount;
            internal int RtfLs;
            internal int ListIdx;
            internal bool InUse;
/// <summary>
/// Same result as StrList.init: 32 default levels whose text arrays are null.
/// </summary>
internal StrListOr init() { this = new StrListOr(); level = new tc.StrListLevel[32]; return this; }
/// <summary>
/// The same sharing as StrList.Copy: the level array is new, but the text arrays inside its entries
/// are shared with the original.
/// </summary>
internal StrListOr Copy() { StrListOr c = this; if (level != null) c.level = (tc.StrListLevel[])level.Clone(); return c; }
        }

        internal struct StrOpGr
        {
            internal System.Drawing.Graphics gr;
            internal System.IntPtr hDC;
        }

        internal struct StrPageInfo
        {
            internal int FirstLine;
            internal int LastLine;
            internal int TopSect;
            internal int DispNbr;
            internal int flags;
        }

        internal struct StrParaFrame
        {
            internal int flags;
            internal int x;
            internal int flags2;
            internal System.Drawing.Color BackColor;
            internal int width;
            internal int ParaY;
            internal System.Drawing.Color LineColor;
            internal int height;
            internal int ShapeType;
            internal int LineWdth;
            internal int FillPattern;
            internal int pict;
            internal int margin;
            internal int OrgX;
            /// <summary>
            /// pPoint and pSegment are arrays and this struct has no Copy method, so an assignment
            /// of a StrParaFrame shares them.
            /// </summary>
            internal System.Drawing.Point[] pPoint;
            internal int y;
            internal int AdjVal1;
            internal int DistFromTextLeft;
            internal int DistFromTextRight;
            internal int MinHeight;
            internal int PointCount;
            internal bool InUse;
            internal int OrgY;
            internal int ZOrder;
            internal int FillPict;
            internal int NextId;
            internal int NextShapeId;
            internal int AdjVal2;
            internal int ShapeId;
            internal int TextAngle;
            internal int BotMarg;
            internal int GroupX;
            internal int GroupY;
            internal int SegmentCount;
            internal int TopMarg;
            internal int[] pSegment;
            internal int rotation;
            internal int FirstLine;
            internal int LineType;
            internal int PageY;
            internal int PrevId;
            internal int TextLine;
            internal int canvas;
        }

        internal struct StrPendPict
        {
            internal int height;
            internal int width;
            internal int count;
            internal int x;
            internal int y;
            internal int pict;
            internal int LineNo;
        }

        internal struct StrPfmt
        {
            internal tc.FlagWord flags;
            internal int StyId;
            internal tc.FlagWord pflags;
            internal int FirstIndentTwips;
            internal int LeftIndentTwips;
            internal System.Drawing.Color BkColor;
            internal int FirstIndent;
            internal int LeftIndent;
            internal int RightIndentTwips;
            internal int BorderSpace;
            internal int SpaceBefore;
            internal int TabId;
            internal int BltId;
            internal int SpaceAfter;
            internal int SpaceBetween;
            internal int shading;
            internal int LineSpacing;
            internal int RightIndent;
            internal int flow;
            internal System.Drawing.Color BorderColor;
            internal int AuxId;
            internal int Aux1Id;
            internal int OutlineLevel;
            internal int FmtOrigPara;
            internal int FmtRev;
            internal tc.ClsDateTime FmtTime;
/// <summary>
/// A plain struct copy: every value field is duplicated, but FmtTime still points to the same
/// ClsDateTime, so changing FmtTime.dt through the copy shows in the original.
/// </summary>
internal StrPfmt Copy() { StrPfmt c = this;  return c; }
        }

        internal struct StrPrtFont
        {
            internal System.IntPtr hFont;
            internal int height;
            internal int BaseHeight;
            internal int BaseHeightAdj;
            internal System.Drawing.Font font;
            internal System.Drawing.Graphics gr;
        }

        internal struct StrReviewer
        {
            internal string name;
            internal int RtfId;
            internal System.Drawing.Color InsColor;
            internal System.Drawing.Color DelColor;
            internal int InsStyle;
            internal int DelStyle;
            internal int FmtStyle;
            internal System.Drawing.Color FmtColor;
        }

        /// <summary>
        /// A one-field wrapper; a new array of these holds Color.Empty in every slot.
        /// </summary>
        internal struct StrRtfColor
        {
            internal System.Drawing.Color color;
        }

        internal struct StrRtfFont
        {
            internal string name;
            internal string family;
            internal int CharSet;
            internal string name2;
            internal bool InUse;
            internal int FontId;
/// <summary>
/// Sets name to an empty string while family and name2 stay null. Arrays of StrRtfFont, such as the
/// 32 that StrRtfGroup.init creates, do not run init, so their names start as null.
/// </summary>
internal StrRtfFont init() { this = new StrRtfFont(); name = "";  return this; }
        }

        internal struct StrRtfGroup
        {
            internal tc.StrXmlShape XmlShape;
            internal tc.StrRtfShape shape;
            internal tc.FlagWord XmgFlags2;
            internal tc.FlagWord XmgFlags;
            internal tc.FlagWord gflags;
            internal tc.FlagWord style;
            internal tc.FlagWord flags;
            internal int FrmFlags;
            internal int ParaMask;
            internal int[] BorderWidth;
            internal tc.StrRtfFont[] font;
            internal tc.StrRtfParaFrameInfo ParaFrameInfo;
            internal int FieldId;
            internal bool InTable;
            internal tc.FlagWord gflags2;
            internal string TypeFace;
            internal int CharMask;
            internal tc.StrBlt blt;
            internal tc.StrTab tab;
            internal int CharSet;
            internal tc.StrShpGrp ShpGrp;
            internal tc.FlagWord StyleMask;
            internal int BorderType;
            internal int TextAngle;
            internal System.Drawing.Color TextColor;
            internal int PointSize2;
            internal int level;
            internal tc.FlagWord pflags;
            internal tc.FlagWord CellFlags;
            internal int IgnoreCount;
            internal string TypeFaceDB;
            internal string TypeFaceHi;
            internal int ClPadFlags;
            internal System.Drawing.Color TextBkColor;
            internal int SpaceBetween;
            internal int TotalRtfColors;
            internal string TypeFaceCs;
            internal tc.StrRtfColor[] color;
            internal int lang;
            internal int CellBorderType;
            internal System.Drawing.Color CellPatBC;
            internal tc.FlagWord CellShading;
            internal int CharType;
            internal tc.StrTableRow row;
            internal System.Drawing.Color[] BorderColor;
            internal int CellMask;
            internal int FrmFlags2;
            internal int[] RtfSID;
            internal bool rtlch;
            internal int MaxRtfFonts;
            internal int RtfLs;
            internal int StyleOff;
            internal int offset;
            internal tc.FlagWord CellBorder;
            internal int CharSetDB;
            internal string FontFamily;
            internal int RowMask;
            internal int AuxId;
            internal int CharSetHi;
            internal int HPageGroup;
            internal int ParShading;
            internal int ParaFontId;
            internal int TextBoxMargin;
            internal System.Drawing.Color UlineColor;
            internal int CharStyId;
            internal int ClBotPad;
            internal int ClLeftPad;
            internal int ClRightPad;
            internal int ClTopPad;
            internal int FirstIndent;
            internal int ListLvl;
            internal System.Drawing.Color ParaBkColor;
            /// <summary>
            /// rtf is a reference to a ClsRtf; StrRtfGroup.Copy does not duplicate it, so a group
            /// and its copy share one reader state.
            /// </summary>
            internal tc.ClsRtf rtf;
            internal int CharFlow;
            internal int LeftIndent;
            internal int LineSpacing;
            internal System.Drawing.Color ParaBorderColor;
            internal int RightIndent;
            internal int clftsWidth;
            internal int flow;
            internal string pSdtText;
            internal int ParaStyId;
            internal int ShapeGroup;
            internal int SpaceAfter;
            internal int SpaceBefore;
            internal System.Drawing.Color CharPatBC;
            internal int CellColSpan;
            internal System.Drawing.Color CellPatFC;
            internal int CharSetCs;
            internal int DpGroupCount;
            internal int FieldGroup;
            internal int[] GridColWidth;
            internal int OutlineLevel;
            internal int ParaFID;
            internal int RowBand;
            internal int RowId;
            internal int TextBoxBotMarg;
            internal int TextBoxTopMarg;
            internal int UcIgnoreCount;
            internal int expand;
            internal int BorderMargin;
            internal int CellLevel;
            internal int CharId;
            internal int CharScaleX;
            internal int CurGridCol;
            internal string FontFamilyHi;
            internal bool InFNoteId;
            internal tc.ClsDateTime InsTime;
            internal int MaxRtfSID;
            internal int SdtTextLen;
            internal int clwWidth;
            internal int CellId;
            internal int DefFont;
            internal int DelRev;
            internal tc.ClsDateTime DelTime;
            internal string EndnoteMarker;
            internal tc.ClsDateTime FmtTime;
            internal int InsRev;
            internal string NoteId;
            internal int PictId;
            internal int SdtLevel;
            internal int TotalGridColWidth;
            internal int ColSpan;
            internal int CurTblStyle;
            internal int[] DpGroupX;
            internal int[] DpGroupY;
            internal int FmtOrigFont;
            internal int FmtRev;
            internal int MaxGridColWidth;
            internal int RightIndentFlow;
            internal int RtfGroup;
            internal bool revised;
            internal int[] BorderSpace;
            internal int CharBkPat;
            internal int ControlCount;
            internal bool FontChanged;
            internal string FontFamilyDB;
            internal int LeftIndentFlow;
            internal int LinkPictHeight;
            internal int LinkPictWidth;
            internal tc.ClsDateTime ParaFmtTime;
            internal int PrevCell;
            internal int RowGroup;
            internal int SaveCellId;
            internal bool SaveInTable;
            internal int SaveLastCellX;
            internal int SaveRowId;
            internal int SaveTblLevel;
            internal bool deleted;
            internal System.Drawing.Color CharPatFC;
            internal int FmtOrigPara;
            internal string FontFamilyCs;
            internal int NextStyId;
            internal int NoteTextStyle;
            internal bool ParaChanged;
            internal int ParaFmtRev;
            internal int ParentCell;
            internal int PrevParaFontId;
            internal int PrevRow;
            internal int RowSpaceBef;
            internal int RowSpaceBefType;
            internal int TblInd;
            internal int TblIndType;
            internal int FieldInstLevel;
            internal int ParaAuxId;
            internal int ParaGroup;
            internal int PrevCellX;
            internal int PrevCharSet;
            internal int RowSpan;
            internal bool SaRun;
            internal int SdtFontId;
            internal int TblGroup;
            internal int XmgFlags3;
            internal bool caps;
            internal int AnimDelay;
            internal int AnimLoops;
            internal int CellMargin;
            internal int FieldLevel;
            internal int ShapeId;
            // bits of XmgFlags (and XmgTable of XmgFlags2) shared with the literal bits the DOCX reader tests
            internal static class XmgActions { internal const int XmgRPr = 4; internal const int XmgPPr = 8; internal const int StyleSheet = 512; internal const int XmlStyleName = 1 << 10; internal const int XmgStyleApp = 1 << 20; internal const int InFld = 1 << 26; internal const int XmgShapeX = 1 << 27; internal const int XmgShapeY = 1 << 28; internal const int XmgPosOffset = 1 << 29; internal const int XmlShapeText = 1 << 30; internal const int XmgTable = 256; }
            // bits of XmgFlags2
            internal static class XmgState2 { internal const int InRow = 128; internal const int InRowProp = 512; internal const int InCellProp = 8192; internal const int TblStyle = 32768; internal const int InTblGrid = 1 << 12; internal const int SectionEnd = 1 << 16; internal const int SendNodeText = 1 << 25; internal const int AltRun = 1 << 30; internal const int FakeTbl = 1 << 29; internal const int NoteList = 1 << 2; internal const int PgNum = 1 << 3; internal const int TableContents = 1 << 4; }
            /// <summary>
            /// Actions.StyleSheet (1 &lt;&lt; 26) is not XmgActions.StyleSheet (512); it has the
            /// value of XmgActions.InFld instead, so the enclosing class name decides which
            /// StyleSheet is meant.
            /// </summary>
            internal static class Actions
            {
            internal const int CharStyle = 16777216;
            internal const int NewParagraph = 33554432;
            internal const int StyleSheet = 67108864;
            }
            /// <summary>
            /// CellProps.HMerge, RtfPNames.Style, StrStyleId.StrStyleFlags.StyleBased and
            /// StrXmlShape.StrShapeFlags2.NoFill all equal 16777216 (1 &lt;&lt; 24), the same bit
            /// as Actions.CharStyle and CFM_ENDNOTE_EVENT, so a word that mixed them could not tell
            /// them apart.
            /// </summary>
            internal static class CellProps
            {
            internal const int HMerge = 16777216;
            }
            internal static class RtfPNames
            {
            internal const int Style = 16777216;
            }
/// <summary>
/// Resets every field. It then gives 32 slots each to BorderWidth, font, color, RtfSID,
/// GridColWidth, DpGroupX, DpGroupY and BorderSpace, and 21 slots to BorderColor. It also runs init
/// on XmlShape, blt, tab and row, so their inner arrays and BefText are set. shape, ParaFrameInfo
/// and ShpGrp hold no arrays and keep their defaults.
/// </summary>
internal StrRtfGroup init() { this = new StrRtfGroup(); BorderWidth = new int[32]; font = new tc.StrRtfFont[32]; color = new tc.StrRtfColor[32]; BorderColor = new System.Drawing.Color[21]; RtfSID = new int[32]; GridColWidth = new int[32]; DpGroupX = new int[32]; DpGroupY = new int[32]; BorderSpace = new int[32]; XmlShape = new tc.StrXmlShape().init(); blt = new tc.StrBlt().init(); tab = new tc.StrTab().init(); row = new tc.StrTableRow().init(); return this; }
/// <summary>
/// Clones the nine arrays and deep-copies tab and row through their own Copy methods, so those
/// change independently. Still shared with the original: XmlShape's pic.data array, pic.form and
/// pic.image, the ClsDateTime times, and the ClsRtf in rtf. blt is copied by value, and its only
/// reference, BefText, is an immutable string.
/// </summary>
internal StrRtfGroup Copy() { StrRtfGroup c = this; if (BorderWidth != null) c.BorderWidth = (int[])BorderWidth.Clone(); if (font != null) c.font = (tc.StrRtfFont[])font.Clone(); if (color != null) c.color = (tc.StrRtfColor[])color.Clone(); if (BorderColor != null) c.BorderColor = (System.Drawing.Color[])BorderColor.Clone(); if (RtfSID != null) c.RtfSID = (int[])RtfSID.Clone(); if (GridColWidth != null) c.GridColWidth = (int[])GridColWidth.Clone(); if (DpGroupX != null) c.DpGroupX = (int[])DpGroupX.Clone(); if (DpGroupY != null) c.DpGroupY = (int[])DpGroupY.Clone(); if (BorderSpace != null) c.BorderSpace = (int[])BorderSpace.Clone(); c.tab = tab.Copy(); c.row = row.Copy(); return c; }
        }

        internal struct StrRtfObject
        {
            internal int ObjectAspect;
            internal int ObjectSize;
            internal int ObjectType;
            internal bool ObjectUpdate;
            internal byte[] data;
            internal int pict;
        }

        internal struct StrRtfParaFrameInfo
        {
            internal int x;
            internal int width;
            internal int y;
            internal int ZOrder;
            internal int height;
            internal int DistFromTextLeft;
            internal int DistFromTextRight;
        }

        internal struct StrRtfPict
        {
            internal int type;
            internal int width;
            internal int height;
            internal byte[] data;
            internal tc.ClsForm form;
            internal int FormId;
            internal int OrigHeight;
            internal int OrigWidth;
            internal int PictId;
            internal int CropBot;
            internal int CropLeft;
            internal int CropRight;
            internal int CropTop;
            internal int ScaleX;
            internal int ScaleY;
            internal Guid ImageType;
            internal System.Drawing.Image image;
            internal int WidthBytes;
            internal int align;
            internal IntPtr hMeta;
            internal int BitsPerPixel;
            internal bool IsHRule;
            internal int MetaType;
            internal IntPtr pMem;
            internal int planes;
            internal int DataSize;
            internal int PictType;
/// <summary>
/// Resets every field and gives data a 32-byte array; image stays null, and hMeta and pMem stay
/// IntPtr.Zero. StrXmlShape.init calls this for its pic field.
/// </summary>
internal StrRtfPict init() { this = new StrRtfPict(); data = new byte[32]; return this; }
        }

        internal struct StrRtfShape
        {
            internal int width;
            internal int height;
            internal int FrmFlags;
            internal int FillPict;
            internal int type;
            internal int NextShapeId;
            internal int LineWdth;
            internal System.Drawing.Color LineColor;
            internal System.Drawing.Color BackColor;
            internal int WrapType;
            internal int WrapSide;
            internal int ZOrder;
            internal int align;
            internal int FillPattern;
            internal int GeoLeft;
            internal int GeoRight;
            internal int GeoTop;
            internal int GeoBot;
            internal int y;
            internal int x;
            internal int FrmFlags2;
            internal int DistFromTextLeft;
            internal int DistFromTextRight;
            internal int ShapeId;
        }

        internal struct StrRtfTableLevel
        {
            internal int CurCellId;
            internal int CurRowId;
            internal int LastCellX;
            internal int OpenRowId;
            internal int OpenCellId;
            internal int OpenLastCellX;
            internal int InitTblCol;
            internal bool PastingColumn;
        }

        internal struct StrScrCtl
        {
            internal bool InUse;
            internal System.Windows.Forms.Control ctl;
            internal int pict;
            internal int LineNo;
            internal int PaintId;
            internal int height;
            internal int width;
            internal int x;
            internal int y;
        }

        internal struct StrSect
        {
            internal tc.FlagWord border;
            internal int BorderType;
            internal int flags;
            internal float LeftMargin;
            internal float RightMargin;
            internal int FirstLine;
            internal int[] BorderSpace;
            internal bool IsPortrait;
            internal float PprWidth;
            internal float PprHeight;
            internal float TopMargin;
            internal System.Drawing.Color BorderColor;
            internal int[] BorderWidth;
            internal float BotMargin;
            internal float ColumnSpace;
            internal float gutter;
            internal bool InUse;
            internal int flow;
            internal int LineStep;
            internal int BorderOpts;
            internal System.Drawing.Printing.PaperKind PprKind;
            internal float HdrMargin;
            internal float FtrMargin;
            internal int FirstPageBin;
            internal int bin;
            internal int columns;
            internal int[] ColWidth;
            internal int[] ColSpace;
            internal int LineSpace;
            /// <summary>
            /// FirstPageNo is a short, so it holds -32768 to 32767, and assigning an int to it
            /// needs a cast.
            /// </summary>
            internal short FirstPageNo;
            internal int PageNumFmt;
/// <summary>
/// Resets every field and gives BorderSpace, BorderWidth, ColWidth and ColSpace 32 slots each.
/// PprKind starts at 0, the PaperKind.Custom value, and IsPortrait starts false.
/// </summary>
internal StrSect init() { this = new StrSect(); BorderSpace = new int[32]; BorderWidth = new int[32]; ColWidth = new int[32]; ColSpace = new int[32]; return this; }
/// <summary>
/// Clones the four arrays. Every other field is a float, int, short, bool, Color, PaperKind or
/// FlagWord, all values, so the copy shares nothing with the original.
/// </summary>
internal StrSect Copy() { StrSect c = this; if (BorderSpace != null) c.BorderSpace = (int[])BorderSpace.Clone(); if (BorderWidth != null) c.BorderWidth = (int[])BorderWidth.Clone(); if (ColWidth != null) c.ColWidth = (int[])ColWidth.Clone(); if (ColSpace != null) c.ColSpace = (int[])ColSpace.Clone(); return c; }
        }

        /// <summary>
        /// Holds eight StrHdrFtr values, each with its own FirstLine, LastLine and saved flag; the
        /// struct is all values, so an assignment duplicates every range.
        /// </summary>
        internal struct StrSect1
        {
            internal float PgWidth;
            internal float PgHeight;
            internal tc.StrHdrFtr lhdr;
            internal tc.StrHdrFtr lftr;
            internal tc.StrHdrFtr hdr;
            internal tc.StrHdrFtr fhdr;
            internal tc.StrHdrFtr rhdr;
            internal tc.StrHdrFtr ftr;
            internal tc.StrHdrFtr fftr;
            internal tc.StrHdrFtr rftr;
        }

        internal struct StrShpGrp
        {
            internal int left;
            internal int top;
            internal int GroupLeft;
            internal int GroupTop;
            internal int height;
            internal int width;
            internal int GroupHeight;
            internal int GroupWidth;
        }

        internal struct StrStyleId
        {
            internal tc.FlagWord ParaFlags;
            internal int BasedOn;
            internal int flags;
            internal int CharMask;
            internal int TwipsSize;
            internal int LeftIndentTwips;
            internal int type;
            internal int FirstIndentTwips;
            internal int RightIndentTwips;
            internal int RtfLs;
            internal int StyleMask;
            internal string TypeFace;
            internal string name;
            internal int next;
            internal tc.FlagWord style;
            internal int ParaMask;
            internal int SpaceAfter;
            internal int SpaceBefore;
            internal int SpaceBetween;
            internal int TabId;
            internal System.Drawing.Color TextBkColor;
            internal System.Drawing.Color TextColor;
            internal tc.FlagWord pflags;
            internal int LineSpacing;
            internal int expand;
            internal int offset;
            internal int CharScaleX;
            internal int OutlineLevel;
            internal System.Drawing.Color ParaBkColor;
            internal System.Drawing.Color ParaBorderColor;
            internal int ParaFlow;
            internal System.Drawing.Color UlineColor;
            internal int lvl;
            internal int shading;
            internal string TypeFaceCs;
            internal string TypeFaceDB;
            internal string TypeFaceHi;
            internal int lang;
            internal int BltId;
            internal bool InUse;
            internal int RtfIndex;
            internal int DistFromTextLeft;
            internal int DistFromTextRight;
            internal int FrmFlags;
            internal int FrmFlags2;
            internal int ZOrder;
            internal int height;
            internal int width;
            internal int x;
            internal int y;
            internal int FontFamily;
            internal static class StrStyleFlags
            {
            internal const int StyleBased = 16777216;
            }
        }

        internal struct StrTab
        {
            internal int[] type;
            internal int count;
            internal int[] pos;
            internal int[] flags;
/// <summary>
/// Resets every field, leaving count at 0, and gives type, pos and flags 32 slots each.
/// </summary>
internal StrTab init() { this = new StrTab(); type = new int[32]; pos = new int[32]; flags = new int[32]; return this; }
/// <summary>
/// Clones all three arrays so the copy's entries change apart from the original's; StrRtfGroup.Copy
/// calls it for its tab field.
/// </summary>
internal StrTab Copy() { StrTab c = this; if (type != null) c.type = (int[])type.Clone(); if (pos != null) c.pos = (int[])pos.Clone(); if (flags != null) c.flags = (int[])flags.Clone(); return c; }
        }

        internal struct StrTableAux
        {
            internal int flags;
            internal int RowBand;
            internal int LastPage;
            internal int FirstPage;
            internal int FrmBegX;
            internal int FrmEndX;
            internal int RtfRowIndent;
        }

        internal struct StrTableRow
        {
            internal int flags;
            internal int[] BorderWidth;
            internal int border;
            internal int FirstCell;
            internal System.Drawing.Color[] BorderColor;
            internal int indent;
            internal int FixWidth;
            internal int NextRow;
            internal int CellMargin;
            internal int PrevRow;
            internal int AddedIndent;
            internal bool InUse;
            internal int MinHeight;
            internal int PrefWidth;
            internal int BotPad;
            internal int LeftPad;
            internal int RightPad;
            internal int TopPad;
            internal int flow;
            internal int LastCell;
            internal int RowSpaceBef;
            internal int RowSpaceBefType;
            internal int TblInd;
            internal int TblIndType;
            internal int id;
            internal int CellSpacing;   // the space between the cells (twips), as HTML tables have it
/// <summary>
/// Works like StrCell.init: every field is reset, BorderWidth gets 32 slots and BorderColor 21, and
/// CellSpacing starts at 0.
/// </summary>
internal StrTableRow init() { this = new StrTableRow(); BorderWidth = new int[32]; BorderColor = new System.Drawing.Color[21]; return this; }
/// <summary>
/// Clones both arrays; the other fields are ints and one bool, so the copy is complete.
/// StrRtfGroup.Copy calls it for its row field.
/// </summary>
internal StrTableRow Copy() { StrTableRow c = this; if (BorderWidth != null) c.BorderWidth = (int[])BorderWidth.Clone(); if (BorderColor != null) c.BorderColor = (System.Drawing.Color[])BorderColor.Clone(); return c; }
        }

        internal struct StrTableStyle
        {
            internal string based;
            internal int BasedOn;
            internal string id;
            internal tc.StrTableStyleItem[] item;
            internal string name;
            internal int NextId;
/// <summary>
/// Resets every field and gives item 32 default entries. Their TblCell and TblRow arrays are null
/// because those init methods are not run, and with no Copy method here, an assignment of a
/// StrTableStyle shares the item array.
/// </summary>
internal StrTableStyle init() { this = new StrTableStyle(); item = new tc.StrTableStyleItem[32]; return this; }
        }

        internal struct StrTableStyleItem
        {
            /// <summary>
            /// TblPara, TblCell, TblFont and TblRow are struct values inside the item, so copying
            /// an item copies them but still shares their arrays and TblFont's object references.
            /// </summary>
            internal tc.StrPfmt TblPara;
            internal tc.StrCell TblCell;
            /// <summary>
            /// ParaMask, CellMask and CharMask are uint, unlike StyleMask and RowMask. A
            /// non-negative int constant converts to uint implicitly, so the bit constants in this
            /// class, all of which are positive, can be ORed in without a cast.
            /// </summary>
            internal uint ParaMask;
            internal tc.StrFont TblFont;
            internal uint CellMask;
            internal int StyleMask;
            internal bool InUse;
            internal uint CharMask;
            internal int RtfLs;
            internal int clftsWidth;
            internal int clwWidth;
            internal int lvl;
            internal int RowMask;
            internal tc.StrTableRow TblRow;
            /// <summary>
            /// The part indexes run from 0 (Whole) to 12 (SWCell), thirteen in all, well inside the
            /// 32 item slots that StrTableStyle.init allocates; they are reached as
            /// StrTableStyleItem.FirstRow and so on.
            /// </summary>
            internal const int Whole = 0;
            internal const int FirstRow = 1;
            internal const int LastRow = 2;
            internal const int FirstCol = 3;
            internal const int LastCol = 4;
            internal const int Band1H = 5;
            internal const int Band2H = 6;
            internal const int Band1V = 7;
            internal const int Band2V = 8;
            internal const int NECell = 9;
            internal const int NWCell = 10;
            internal const int SECell = 11;
            internal const int SWCell = 12;
        }

        /// <summary>
        /// A class despite its Str prefix: ClsLinePtr.tabw holds a reference, so lines given the
        /// same StrTabw share its width and CharFlags arrays.
        /// </summary>
        internal class StrTabw
        {
            internal int type;
            internal int FrameCharPos;
            internal int FrameScrWidth;
            internal int FrameX;
            internal int count;
            internal int[] width;
            internal int FrameWidth;
            internal int CharFlagsLen;
            internal int[] CharFlags;
            internal int ListFontId;
            internal string ListText;
            internal int section;
        }

        /// <summary>
        /// A class, so a StrTerArg passed to a method is changed in place. Its modified field is an
        /// int, while StrTerField.modified is a bool.
        /// </summary>
        internal class StrTerArg
        {
            internal bool ShowHorBar;
            internal bool FittedView;
            internal int SaveFormat;
            internal int modified;
            internal bool PageMode;
            internal bool PrintView;
            internal bool WordWrap;
            internal bool ShowVerBar;
            internal bool ruler;
            internal bool ToolBar;
            internal bool BorderMargin;
            internal bool ShowStatus;
            internal string FontTypeFace;
            internal int PointSize;
            internal bool ReadOnly;
        }

        internal struct StrTextMet
        {
            internal int tmAveCharWidth;
            internal int tmHeight;
            internal int tmExternalLeading;
        }

        internal struct StrUndo
        {
            internal int type;
            // where the change lies, and the lines as they were before it
            internal int UndoRef;
            internal int BegPos;
            internal int EndPos;
            internal int FirstLine;
            internal int TotalLines;
            /// <summary>
            /// lines holds references to ClsLinePtr objects, so a line object changed in place
            /// later also changes what this record holds.
            /// </summary>
            internal tc.ClsLinePtr[] lines;
        }

        internal struct StrXmlFont
        {
            internal string TypeFace;
            internal string TypeFaceCS;
            internal string TypeFaceEA;
            /// <summary>
            /// StrXmlFont has no init method, so script starts as null until assigned.
            /// </summary>
            internal tc.StrXmlScript[] script;
            internal int TotalScripts;
            internal int MaxScripts;
        }

        internal struct StrXmlRels
        {
            internal string ResId;
            internal string target;
            internal bool external;
            internal bool CustomXML;
            internal string StoreItemId;
        }

        internal struct StrXmlScript
        {
            internal string script;
            internal string TypeFace;
        }

        internal struct StrXmlShape
        {
            internal int width;
            internal int ShapeType;
            internal int flags;
            internal int flags2;
            internal int FillPattern;
            internal int BorderMargin;
            internal int DistFromTextLeft;
            internal int DistFromTextRight;
            internal int x;
            internal int y;
            internal bool IsInline;
            internal int parent;
            internal int CordWidth;
            internal int height;
            internal int CordHeight;
            internal int CordX;
            internal int CordY;
            internal int ZOrder;
            internal int LineWdth;
            internal System.Drawing.Color BackColor;
            internal System.Drawing.Color LineColor;
            internal int AdjVal1;
            /// <summary>
            /// pic is a StrRtfPict value; init below gives it its own 32-byte data array.
            /// </summary>
            internal tc.StrRtfPict pic;
            internal bool IsWatermark;
            internal int FirstLine;
            internal int LastLine;
            internal string ShapeId;
            internal bool SimplePos;
            internal int WrapSide;
            internal int GroupParent;
            internal int count;
            internal int AdjVal2;
            internal int canvas;
            internal static class StrShapeFlags2
            {
            internal const int NoFill = 16777216;
            }
/// <summary>
/// Resets every field and runs StrRtfPict.init for pic; StrRtfGroup.init calls this for its
/// XmlShape field.
/// </summary>
internal StrXmlShape init() { this = new StrXmlShape(); pic = new tc.StrRtfPict().init(); return this; }
        }

        internal struct StrXmlShapeId
        {
            internal string ShapeId;
            internal int PictId;
        }

        internal struct StrXmlStyle
        {
            internal string based;
            internal string id;
            internal string name;
            internal string next;
        }

        /// <summary>
        /// LT_DEFINED and LTFL_STARTAT are both 4, and WTF_LSTTEXT equals LTFL_RIGHT (128). The
        /// LTFL_ names alone are the six distinct bits 4, 8, 16, 32, 64 and 128.
        /// </summary>
        internal static class VarProp
        {
            internal const int LTFL_RIGHT = 128;
            internal const int LTFL_CENTERED = 64;
            internal const int LT_DEFINED = 4;
            internal const int LTFL_STARTAT = 4;
            internal const int LTFL_DONTRESUME = 32;
            internal const int LTFL_OVERRIDEFMT = 16;
            internal const int LTFL_LEGAL = 8;
            internal const int WTF_LSTTEXT = 128;
            internal const int WTF_LSTNUMS = 256;
        }

        /// <summary>
        /// Type codes, not bits: 1, 2, 4, 5 and 6, where 5 = 4 | 1, so the types are told apart by
        /// equality; 3 has no name.
        /// </summary>
        internal static class XmlBufType2
        {
            internal const int XmlBufMainDoc = 1;
            internal const int XmlBufFootnote = 4;
            internal const int XmlBufEndnote = 5;
            internal const int XmlBufRelationship = 2;
            internal const int XmlBufAppProps = 6;
        }

        internal static class tagFileFlags
        {
            internal const int OverwritePicts = 1;
        }

        /// <summary>
        /// Nine bits running from 1 to 256 without a gap, so all of them set together make 511.
        /// </summary>
        internal static class tagFontMask
        {
            internal const int CHAR_FONT = 1;
            internal const int CHAR_SIZE = 2;
            internal const int EXPANDED = 4;
            internal const int COLOR = 8;
            internal const int HILITE = 16;
            internal const int RVOFFSET = 32;
            internal const int SCALING = 64;
            internal const int ANIMATION = 128;
            internal const int COMPLEX_SCRIPT = 256;
        }

        internal static class tagFormatFlag
        {
            internal const int OBJWRAP = 1;
        }

        /// <summary>
        /// HDR, FTR, FHDR, FFTR, RHDR and RFTR take 2^18 to 2^23 in that order, LFTR takes 2^15 and
        /// LHDR 2^28; all eight together make 284983296.
        /// </summary>
        internal static class tagLFlag
        {
            internal const int HDR = 262144;
            internal const int FHDR = 1048576;
            internal const int RHDR = 4194304;
            internal const int LHDR = 268435456;
            internal const int FTR = 524288;
            internal const int FFTR = 2097152;
            internal const int RFTR = 8388608;
            internal const int LFTR = 32768;
        }

        /// <summary>
        /// LEGACY, SETSTART, LEVELORIG and MODIFIED are bits 2, 4, 8 and 16; bit 1 has no name
        /// here.
        /// </summary>
        internal static class tagLstFlags
        {
            internal const int LEVELORIG = 8;
            internal const int LEGACY = 2;
            internal const int SETSTART = 4;
            internal const int MODIFIED = 16;
        }

        /// <summary>
        /// Codes, not bits: NT_UPPERALPH (1) ORed with NT_LOWERALPH (2) would read as NT_UPPERROMAN
        /// (3).
        /// </summary>
        internal static class tagNumType
        {
            internal const int NT_UPPERALPH = 1;
            internal const int NT_LOWERALPH = 2;
            internal const int NT_UPPERROMAN = 3;
            internal const int NT_LOWERROMAN = 4;
        }

        /// <summary>
        /// objTypePict, objTypeOle and objTypeVb are bits 1, 2 and 4, so they can be ORed together.
        /// </summary>
        internal static class tagObjectType
        {
            internal const int objTypePict = 1;
            internal const int objTypeOle = 2;
            internal const int objTypeVb = 4;
        }

        internal static class tagPmType
        {
            internal const int TPARA = 1;
        }

        internal static class tagTextFlag2
        {
            internal const int HARD = 1;
        }

        /// <summary>
        /// Sequential codes 9, 10 and 11.
        /// </summary>
        internal static class tagWordLoc
        {
            internal const int HDRLEFT = 9;
            internal const int FTRLEFT = 10;
            internal const int XLISTBULLET = 11;
        }

        /// <summary>
        /// FROM_TXT has the value 1, the same as XMO_FLAG_DEL_IN_RUN.
        /// </summary>
        internal static class tagXmoFlag
        {
            internal const int FROM_TXT = 1;
        }
    }
}

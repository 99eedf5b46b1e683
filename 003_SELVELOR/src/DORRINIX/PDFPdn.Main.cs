/*
 * Turns playback records from an enhanced metafile into PDF page content and the font, glyph,
 * marked-content and paragraph tables that go with it, all kept as state on the shared PDFPdn
 * object. Each growable table is an array paired with a Total count and a Max capacity. When an
 * append reaches capacity, the array is enlarged with ReAlloc and the new entry is stored at index
 * Total. Record handlers read a parameter struct from the record pointer and check it against
 * shared state: the handle table, the current brush, the web band settings, WritingPath and
 * MoveToX/MoveToY. They then emit PDF operators through WritePdfText or pass bitmap data to the
 * image writers. CompressFontFile later reads TrueType tables, sorts the collected glyph table and
 * replaces the stored font data with a compressed copy.
 */
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System;
using System.Drawing.Drawing2D;

using Win32 = DORRINIX.COp.Win32;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    using HANDLE = IntPtr;
    using System.Drawing;

    public partial class PDFPdn : CFct
    {

        internal RECT ClipRect;
        internal bool CropPict;
        internal uint CurBrushIdx;
        internal int CurMapMode;
        internal float CurSx;
        internal float CurSy;
        internal float CurTx;
        internal float CurTy;
        internal XFORM CurXm;
        internal bool debug;
        internal bool DoAes;
        internal int EncKeyLen;
        internal bool encrypt;
        internal int EvalCounter;
        internal int EvalDaysUsed;
        internal bool expired;
        internal int ExtBaseHeight;
        internal int ExtExpand;
        internal int ExtFontId;
        internal int ExtScaleX;
        internal bool FilterHpnRecords;
        /// <summary>
        /// PDF font entries, filled by AddToFontTable; only indexes below TotalFonts hold entries,
        /// and MaxFonts is the usable capacity, one less than the array length.
        /// </summary>
        internal pc.ClsPdfFont[] font;
        /// <summary>
        /// Embedded font file entries, each with its own char and glyph tables; TotalFontFiles and
        /// MaxFontFiles track use and capacity as for font.
        /// </summary>
        internal pc.ClsFontFile[] FontFile;
        internal bool ForceCrLf;
        /// <summary>
        /// Indexed directly by the object index in create and delete records; HandleTableSize is
        /// reset to the array length whenever DoCreateBrushIndirect grows it.
        /// </summary>
        internal pc.StrHandleTable[] HandleTable;
        internal int HandleTableSize;
        internal int HistIdx;
        private HANDLE hRefDC;
        internal bool InDrawEval;
        internal bool InIE;
        internal bool InServer;
        internal bool IntersectClipRect;
        internal bool InWebHpn;
        internal int LastError;
        /// <summary>
        /// Set to IDX_NULL_BRUSH when the current brush is deleted, and substituted for
        /// IDX_DC_BRUSH in DoDeleteObject.
        /// </summary>
        internal string LastMsgText;
        private string LinkBase;
        internal int MaxFontFiles;
        internal int MaxFonts;
        internal int MaxMcids;
        internal int MaxParas;
        internal int MaxPdfBkms;
        private int MaxPdfLnks;
        internal int MaxPicts;
        internal int MaxSysColors;
        internal pc.ClsMcid[] mcid;
        internal float MetaDevResX;
        internal float MetaDevResY;
        private Metafile metafile;
        private Graphics MetaGr;
        internal int MetaLogResX;
        internal int MetaLogResY;
        internal float MetaSx;
        internal float MetaSy;
        /// <summary>
        /// End point of the last arc drawn with IsArcTo, stored by ArcToBezier and used as the
        /// moveto that starts the next arc-to when no path is being written.
        /// </summary>
        internal int MoveToX;
        internal int MoveToY;
        internal int ObjContent;
        internal int ObjEnc;
        internal int ObjInfo;
        internal int ObjMeta;
        internal int ObjPages;
        internal int ObjPageTable;
        internal int ObjResource;
        internal int ObjRoot;
        private int PageFirstLnk;
        internal int PageHeight;
        internal float PageSx;
        internal float PageSy;
        internal float PageTx;
        internal float PageTy;
        internal int PageWidth;
        internal pc.ClsPara[] para;
        internal XFORM PathBeginXm;
        internal bool PathEndWritten;
        internal int PathFlag;
        internal bool PathWritten;
        internal int PdcFlags;
        internal int PdcOpFlags;
        internal bool PdfA;
        internal bool PdfA1b;

        internal pc.StrPdfBkm[] PdfBkm;
        internal pc.StrPdfHlink[] PdfLnk;

        internal uint PermFlagsOrg;
        internal pc.ClsPdfPict[] pict;
        internal bool PictXparent;
        internal int PictXparentColor;
        internal int PictXparentId;
        internal bool played;
        internal pc.ClsPdfOut pPdf;
        internal bool PropAES_128;
        internal string PropAuthor;
        internal bool PropBinaryHint;
        internal bool PropBookmark;
        internal int PropCharScale;
        internal bool PropClearBknd;
        internal bool PropCompressText;
        internal string PropCreDate;
        internal bool PropDoCaching;
        internal bool PropEmbedFonts;
        internal bool PropExactTextPlacement;
        internal bool PropHyperlink;
        internal string PropKeywords;
        internal bool PropMacCompatible;
        internal string PropModDate;
        internal bool PropMultiDoc;
        internal bool PropOpenBookmarkPane;
        internal string PropOwnerPassword;
        internal bool PropPdfA;
        internal bool PropPdfA1b;
        internal int PropPermFlags;
        internal int PropPictQuality;
        internal string PropProducer;
        internal bool PropRC4_128;
        internal bool PropRoundImageData;
        internal string PropSubject;
        internal bool PropTagged;
        internal string PropTitle;
        internal string PropUserPassword;
        internal int PropZoomFactor;
        /// <summary>
        /// Index of the record being played; DispMetaRecType prints it, and it indexes WebRecY only
        /// while it is below WebRecCount.
        /// </summary>
        internal int RecNo;
        internal EmfPlusRecordType RecType;
        internal int ScrResX;
        internal int ScrResY;
        internal int StartX;
        internal int StartY;
        internal int SubPictId;
        internal pc.RGBQUAD[] SysColor;
        internal bool tagged;
        internal int TerPictId;
        internal int TotalFontFiles;
        internal int TotalFonts;
        internal int TotalMcids;
        internal int TotalParas;
        internal int TotalPdfBkms;
        private int TotalPdfLnks;
        internal int TotalPicts;
        internal int VpExtX;
        internal int VpExtY;
        internal int VpOrgX;
        internal int VpOrgY;
        internal int WebBandHeight;
        internal int WebBandLimitHeight;
        internal int WebBandNo;
        internal int WebBandWidth;
        internal int WebDestHeight;
        internal int WebDestWidth;
        internal int WebExtraWidth;
        internal int WebPageBandNo;
        internal int WebRecCount;
        /// <summary>
        /// Per-record y positions indexed by RecNo; records at or beyond WebBandLimitHeight, or
        /// with a negative y on band 0, are dropped by the image handlers.
        /// </summary>
        internal short[] WebRecY;
        internal int WinExtX;
        internal int WinExtY;
        internal int WinOrgX;
        internal int WinOrgY;
        internal bool WriteMatrix;
        /// <summary>
        /// When true, arcs are appended to the open path: ArcToBezier writes no leading moveto, and
        /// DoArc writes no painting operator.
        /// </summary>
        internal bool WritingPath;
        internal byte[] EncKey = new byte[16];
        internal bool eval = true;
        internal int EvalDaysRemaining = 15;
        internal byte[] FileId = new byte[16];
        internal int[] HistX = new int[20];
        internal int[] HistY = new int[20];
        /// <summary>
        /// Starts as zero and is fetched through GetMetaDC the first time DoArc needs the arc
        /// direction.
        /// </summary>
        private HANDLE hMetaDC = HANDLE.Zero;
        internal string LicKey = "XXXXX-XXXXX-XXXXX";
        internal string OutFile = "";
        internal byte[] OwnerString = new byte[32];
        /// <summary>
        /// Fixed at 50 slots.
        /// </summary>
        internal pc.ClsState[] state = new pc.ClsState[50];
        internal byte[] UserString = new byte[32];

        /// <summary>
        /// Assigns e and then runs CommonInit, which builds the helper objects and sets the
        /// property defaults.
        /// </summary>
        public PDFPdn()
        {
            e = this;
            CommonInit();
        }

        /// <summary>
        /// Records that char chr is used in font file idx. It does a linear search over the first
        /// TotalChars entries and appends chr only when it is absent, so duplicates are ignored.
        /// Capacity grows to TotalChars + 100 with one spare slot; for example, from 0 chars and
        /// MaxChars 0 the check 0 + 1 &gt;= 0 allocates 101 slots and sets MaxChars to 100. It
        /// always returns true.
        /// </summary>
        internal bool AddToCharTable(int idx, ushort chr)
        {
            int i = FontFile[idx].TotalChars;
            int j;
            for (j = 0; j < i; j++) {
                if (FontFile[idx].chars[j] == chr) {
                    break;
                }
            }
            if (j >= i) {
                if (i + 1 >= FontFile[idx].MaxChars) {
                    int k = FontFile[idx].TotalChars + 100;
                    if (FontFile[idx].chars == null) {
                        FontFile[idx].chars = new ushort[k + 1];
                    } else {
                        FontFile[idx].chars = ReAlloc<ushort>(FontFile[idx].chars, k + 1);
                    }
                    FontFile[idx].MaxChars = k;
                }
                FontFile[idx].chars[i] = chr;
                FontFile[idx].TotalChars++;
            }
            return true;
        }

        /// <summary>
        /// Returns the index of a font file matching FontData and lFont, or appends a new entry and
        /// returns its index, or returns -1 if the array is null after growth.
        /// </summary>
        internal int AddToFontFileTable(byte[] FontData, int FontDataSize, LOGFONT lFont, byte[] LowGlyphs)
        {
            int idx = FontFileExists(FontData, FontDataSize, lFont, true);
            if (idx < 0) {
                if (TotalFontFiles >= MaxFontFiles) {
                    // Capacity grows by a factor of 5/4. If that is no larger than the current
                    // count, for instance when MaxFontFiles is still 0, it falls back to
                    // TotalFontFiles + 10.
                    int k = MulDiv(MaxFontFiles, 5, 4);
                    if (k <= TotalFontFiles) {
                        k = TotalFontFiles + 10;
                    }
                    if (FontFile == null) {
                        FontFile = new pc.ClsFontFile[k + 1];
                    } else {
                        FontFile = ReAlloc<pc.ClsFontFile>(FontFile, k + 1);
                    }
                    if (FontFile == null) {
                        PrintError(23, "AddToFontFileTable");
                        return -1;
                    }
                    MaxFontFiles = k;
                }
                idx = TotalFontFiles;
                TotalFontFiles++;
                FontFile[idx] = new pc.ClsFontFile();
                FontFile[idx].FontData = FontData;
                FontFile[idx].FontDataSize = FontDataSize;
                FontFile[idx].lFont = lFont;
                // Copies the caller's table into a fresh 256-entry array, so LowGlyphs must hold
                // at least 256 bytes.
                FontFile[idx].LowGlyphs = new byte[256];
                for (int l = 0; l < 256; l++) {
                    FontFile[idx].LowGlyphs[l] = LowGlyphs[l];
                }
                // ObjNbr starts at -1; ExtFont has room for 501 ids, and ExtFontId is stored as
                // the first one only when it is non-negative.
                FontFile[idx].ObjNbr = -1;
                FontFile[idx].ExtFont = new int[501];
                FontFile[idx].TotalExtFonts = 0;
                if (ExtFontId >= 0) {
                    FontFile[idx].ExtFont[0] = ExtFontId;
                    FontFile[idx].TotalExtFonts = 1;
                }
            }
            return idx;
        }

        /// <summary>
        /// Same find-or-append pattern as AddToFontFileTable, keyed on typeface, lFont, the Unicode
        /// flag and the font file index; it returns -1 only if growth leaves font null.
        /// </summary>
        internal int AddToFontTable(string typeface, LOGFONT lFont, bool IsUnicode, int FontFileIdx)
        {
            int idx = FontExists(typeface, lFont, IsUnicode, FontFileIdx);
            if (idx < 0) {
                if (TotalFonts >= MaxFonts) {
                    int k = MulDiv(MaxFonts, 5, 4);
                    if (k <= TotalFonts) {
                        k = TotalFonts + 10;
                    }
                    if (font == null) {
                        font = new pc.ClsPdfFont[k + 1];
                    } else {
                        font = ReAlloc<pc.ClsPdfFont>(font, k + 1);
                    }
                    if (font == null) {
                        PrintError(23, "AddToFontTable");
                        return -1;
                    }
                    MaxFonts = k;
                }
                idx = TotalFonts;
                TotalFonts++;
                font[idx] = new pc.ClsPdfFont();
                font[idx].typeface = typeface;
                font[idx].lFont = lFont;
                font[idx].IsUnicode = IsUnicode;
                font[idx].FontFileIdx = FontFileIdx;
            }
            return idx;
        }

        /// <summary>
        /// Appends glyph to font file idx unless it is already present, keeping glyph, MapChar1,
        /// MapChar2 and MapChar3 as parallel arrays that share index i.
        /// </summary>
        internal bool AddToGlyphTable(HANDLE hDC, int idx, ushort glyph, ushort chr1, ushort chr2, ushort chr3)
        {
            int i = FontFile[idx].TotalGlyphs;
            
            int j;
            for (j = 0; j < i; j++) {
                if (FontFile[idx].glyph[j] == glyph) {
                    break;
                }
            }
            if (j >= i) {
                ushort k;
                // With all three chars set to 65535 and a real DC, it looks for the code that maps
                // to this glyph. It scans codes 0 to 65534 through GetGlyphIndex and keeps the
                // first hit. If no code maps to the glyph, the glyph number itself is used. chr2
                // becomes 0 and chr3 stays 65535. With a zero DC all three stay 65535.
                if (chr1 == 65535 && chr2 == 65535 && chr3 == 65535 && hDC != HANDLE.Zero) {
                    for (k = 0; k < 65535; k++) {
                        if (GetGlyphIndex(hDC, k) == glyph) {
                            break;
                        }
                    }
                    if (k < 65535) {
                        chr1 = k;
                        chr2 = 0;
                    } else {
                        chr1 = glyph;
                        chr2 = 0;
                    }
                }
                // All four parallel arrays are grown together to TotalGlyphs + 100 usable slots,
                // so one index stays valid in each of them.
                if (i + 1 >= FontFile[idx].MaxGlyphs) {
                    int l = FontFile[idx].TotalGlyphs + 100;
                    if (FontFile[idx].glyph == null) {
                        FontFile[idx].glyph = new ushort[l + 1];
                    } else {
                        FontFile[idx].glyph = ReAlloc<ushort>(FontFile[idx].glyph, l + 1);
                    }
                    if (FontFile[idx].MapChar1 == null) {
                        FontFile[idx].MapChar1 = new ushort[l + 1];
                    } else {
                        FontFile[idx].MapChar1 = ReAlloc<ushort>(FontFile[idx].MapChar1, l + 1);
                    }
                    if (FontFile[idx].MapChar2 == null) {
                        FontFile[idx].MapChar2 = new ushort[l + 1];
                    } else {
                        FontFile[idx].MapChar2 = ReAlloc<ushort>(FontFile[idx].MapChar2, l + 1);
                    }
                    if (FontFile[idx].MapChar3 == null) {
                        FontFile[idx].MapChar3 = new ushort[l + 1];
                    } else {
                        FontFile[idx].MapChar3 = ReAlloc<ushort>(FontFile[idx].MapChar3, l + 1);
                    }
                    FontFile[idx].MaxGlyphs = l;
                }
                FontFile[idx].glyph[i] = glyph;
                FontFile[idx].MapChar1[i] = chr1;
                FontFile[idx].MapChar2[i] = chr2;
                FontFile[idx].MapChar3[i] = chr3;
                FontFile[idx].TotalGlyphs++;
            }
            return true;
        }

        /// <summary>
        /// Returns the index of a new marked-content entry. The first allocation creates 100 usable
        /// slots. Later ones grow by an integer 5/4 (100, then 125, then 156), and growth starts
        /// once TotalMcids + 1 reaches MaxMcids.
        /// </summary>
        private int AllocMcid()
        {
            if (TotalMcids + 1 >= MaxMcids) {
                if (MaxMcids == 0 || mcid == null) {
                    MaxMcids = 100;
                    mcid = new pc.ClsMcid[MaxMcids + 1];
                } else {
                    MaxMcids = MaxMcids * 5 / 4;
                    mcid = ReAlloc<pc.ClsMcid>(mcid, MaxMcids + 1);
                }
            }
            mcid[TotalMcids] = new pc.ClsMcid();
            TotalMcids++;
            return TotalMcids - 1;
        }

        /// <summary>
        /// Allocates a paragraph entry with the same growth rule as AllocMcid; FirstMcid starts at
        /// -1.
        /// </summary>
        private int AllocPara()
        {
            if (TotalParas + 1 >= MaxParas) {
                if (MaxParas == 0 || para == null) {
                    MaxParas = 100;
                    para = new pc.ClsPara[MaxParas + 1];
                } else {
                    MaxParas = MaxParas * 5 / 4;
                    para = ReAlloc<pc.ClsPara>(para, MaxParas + 1);
                }
            }
            para[TotalParas] = new pc.ClsPara();
            para[TotalParas].FirstMcid = -1;
            TotalParas++;
            return TotalParas - 1;
        }

        /// <summary>
        /// Applies the matrix elements in place: x comes from elements 0, 1 and 4, and y from 2, 3
        /// and 5. Both are computed from the original point before either is stored, then truncated
        /// to int. Example: elements [2,0,0,3,10,20] map (5,7) to (20,41). It always returns true.
        /// </summary>
        internal bool ApplyMatrix(Matrix xm, ref OP_POINT pt)
        {
            float[] mat = xm.Elements;

            int x = (int)(mat[0] * pt.x + mat[1] * pt.y + mat[4]);
            int y = (int)(mat[2] * pt.x + mat[3] * pt.y + mat[5]);
            pt.x = x;
            pt.y = y;
            return true;
        }

        /// <summary>
        /// Appends one cubic Bezier for the elliptical arc between two angles to str, using the
        /// center and half-axes given. The angles pass through GetAltAngle and are converted to
        /// radians, and the points are computed relative to the center with y pointing up.
        /// </summary>
        internal bool ArcToBezier(double ang1, double ang2, double HalfW, double HalfH, int CtrX, int CtrY, ref string str, bool IsPie, bool IsArcTo)
        {
            OP_POINT startPt;
            OP_POINT endPt;
            OP_POINT ctlPt1;
            OP_POINT ctlPt2;
            double anglei = GetAltAngle(ang1, HalfW, HalfH) * PI / 180.0;
            double anglee = GetAltAngle(ang2, HalfW, HalfH) * PI / 180.0;
            startPt.x = (int)(HalfW * Math.Cos(anglei));
            startPt.y = (int)(HalfH * Math.Sin(anglei));
            endPt.x = (int)(HalfW * Math.Cos(anglee));
            endPt.y = (int)(HalfH * Math.Sin(anglee));
            // Handle length factor sin(d) * (sqrt(4 + 3 tan^2(d/2)) - 1) / 3 for sweep d. For a 90
            // degree sweep, tan(45) = 1 and sqrt(7) = 2.6458, giving 0.5486, so on a 100 by 100
            // ellipse the control points sit about 54 units along the tangents.
            double ctlFactor = Math.Sin(anglee - anglei) * (Math.Sqrt(4d + 3d * Math.Tan((anglee - anglei) / 2d) 
                * Math.Tan((anglee - anglei) / 2d)) - 1d) / 3.0;
            ctlPt1.x = startPt.x + (int)(ctlFactor * (-(HalfW) * Math.Sin(anglei)));
            ctlPt1.y = startPt.y + (int)(ctlFactor * (HalfH * Math.Cos(anglei)));
            ctlPt2.x = endPt.x - (int)(ctlFactor * (-(HalfW) * Math.Sin(anglee)));
            ctlPt2.y = endPt.y - (int)(ctlFactor * (HalfH * Math.Cos(anglee)));
            // Moves the points to the center and flips y into device orientation (CtrY - y); the
            // output then negates y again, so the PDF coordinates are the negated device y values.
            startPt.x += CtrX;
            startPt.y = CtrY - startPt.y;
            endPt.x += CtrX;
            endPt.y = CtrY - endPt.y;
            ctlPt1.x += CtrX;
            ctlPt1.y = CtrY - ctlPt1.y;
            ctlPt2.x += CtrX;
            ctlPt2.y = CtrY - ctlPt2.y;

            // An empty str starts the segment. For a pie it lines from the center, which DoArc
            // writes beforehand, to the arc start. For an arc-to it moves to the stored
            // MoveToX/MoveToY unless a path is open, then lines to the start. Otherwise it moves
            // to the start. A non-empty str continues with only the curve operator.
            if (str.Length == 0) {
                if (IsPie) {
                     str += string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", startPt.x, -(startPt.y), 
                         ctlPt1.x, -(ctlPt1.y), ctlPt2.x, -(ctlPt2.y), endPt.x, -(endPt.y));
                } else if (IsArcTo) {
                    if (!WritingPath) {
                        str += string.Format("{0} {1} m ", MoveToX, -(MoveToY)); 
                    }
                    str += string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", startPt.x, -(startPt.y), 
                        ctlPt1.x, -(ctlPt1.y), ctlPt2.x, -(ctlPt2.y), endPt.x, -(endPt.y));
                } else {
                    str += string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", startPt.x, -(startPt.y), 
                        ctlPt1.x, -(ctlPt1.y), ctlPt2.x, -(ctlPt2.y), endPt.x, -(endPt.y));
                }
            } else {
                 str += string.Format("{0} {1} {2} {3} {4} {5} c ", ctlPt1.x, -(ctlPt1.y), ctlPt2.x, 
                     -(ctlPt2.y), endPt.x, -(endPt.y));
            }
            // Arc-to chaining: the end point becomes the start of the next arc-to.
            if (IsArcTo) {
                MoveToX = endPt.x;
                MoveToY = endPt.y;
            }
            return true;
        }

        /// <summary>
        /// Builds the four helpers first and calls SetRef on each only after all four exist, then
        /// sets property defaults and fills the 20 SysColor entries.
        /// </summary>
        private void CommonInit()
        {
            dfl = new CDfl(this);
            enc = new CEnc(this);
            pdo = new CPdo(this);
            misc = new CMisc(this);
            dfl.SetRef();
            enc.SetRef();
            pdo.SetRef();
            misc.SetRef();
            eval = true;
            PropMacCompatible = false;
            PropOwnerPassword = "";
            PropUserPassword = "";
            PropPermFlags = 0;
            PropZoomFactor = UNICHAR_DEF_WIDTH;
            PropCharScale = 100;
            PropBookmark = true;
            PropPictQuality = 3;
            PropOpenBookmarkPane = true;
            PropHyperlink = true;
            PropEmbedFonts = false;
            PropExactTextPlacement = false;
            PropBinaryHint = false;
            PropDoCaching = true;
            PropMultiDoc = false;
            PropClearBknd = true;
            PropRC4_128 = false;
            PropAES_128 = false;
            PropRoundImageData = true;
            PropPdfA = false;
            PropPdfA1b = false;
            PropClearBknd = true;
            PropTagged = false;
            LinkBase = "";
            MaxSysColors = 20;
            SysColor = new pc.RGBQUAD[20];
            SetSysColor(0, 0);
            SetSysColor(1, 16777215);
            SetSysColor(2, 255);
            SetSysColor(3, 65280);
            SetSysColor(4, 65535);
            SetSysColor(5, 16711680);
            SetSysColor(6, 16711935);
            SetSysColor(7, 16776960);
            SetSysColor(8, 8421504);
            SetSysColor(9, 12632256);
            SetSysColor(10, 128);
            SetSysColor(11, 32768);
            SetSysColor(12, 32896);
            SetSysColor(13, 8388608);
            SetSysColor(14, 8388736);
            SetSysColor(15, 8421376);
            SetSysColor(16, 12639424);
            SetSysColor(17, 15780004);
            SetSysColor(18, 15793151);
            SetSysColor(19, 10789024);
        }

        /// <summary>
        /// Reduces font file idx to the glyphs in use. It reads the glyph count at offset 4 of the
        /// maxp table and the loca format at offset 50 of the head table, and byte-swaps both with
        /// FixShort because TrueType data is big-endian.
        /// </summary>
        internal bool CompressFontFile(int idx)
        {
            int l, index = 0;
            
            byte[] FontData = FontFile[idx].FontData;
            int TableSize = FontFile[idx].FontDataSize;
            int TablePos = 0;
            int pos = GetFontTablePtr(FontData, "maxp", out TableSize) + 4;
            ushort MaxpTotalGlyphs = pc.MakeUshort(FontData, ref pos);
            MaxpTotalGlyphs = FixShort(MaxpTotalGlyphs);
            pos = GetFontTablePtr(FontData, "head", out TableSize) + 50;
            uint HeadIndexToLocFormat = pc.MakeUshort(FontData, ref pos);
            HeadIndexToLocFormat = FixShort((ushort)HeadIndexToLocFormat);
            bool IsLocLong = True((int)HeadIndexToLocFormat);
            int[] GlyphOffsets = new int[MaxpTotalGlyphs + 1];
            pos = GetFontTablePtr(FontFile[idx].FontData, "loca", out TablePos);

            // Reads glyph count + 1 loca entries, so glyph n spans GlyphOffsets[n] to
            // GlyphOffsets[n+1]. Short entries store half the offset, which is why they are
            // doubled; a stored 0x0010 becomes byte offset 32.
            for (l = 0; l < MaxpTotalGlyphs + 1; l = l + 1) {
                uint value;
                if (IsLocLong) {
                    value = pc.MakeUint(FontFile[idx].FontData, ref pos);
                    GlyphOffsets[l] = FixLong((int)value);
                } else {
                    ushort ShortOffset = pc.MakeUshort(FontFile[idx].FontData, ref pos);
                    GlyphOffsets[l] = (int)(2 * FixShort(ShortOffset));
                }
            }
            // Glyph 0 is always added to the used set, with all mapped chars 0.
            AddToGlyphTable(HANDLE.Zero, idx, 0, 0, 0, 0);
            UpdateInUseGlyphTable(idx, GlyphOffsets, (int)MaxpTotalGlyphs);
            int totalGlyphs = FontFile[idx].TotalGlyphs;
            var glyph = FontFile[idx].glyph;
            var mapChar = FontFile[idx].MapChar1;
            var mapChar2 = FontFile[idx].MapChar2;
            var mapChar3 = FontFile[idx].MapChar3;
            ushort temp;
            // Exchange sort by ascending glyph id, O(n squared). It swaps MapChar1, MapChar2 and
            // MapChar3 at the same indexes so each glyph keeps its char mapping.
            for (l = 0; l < totalGlyphs; l = l + 1) {
                for (int j = l + 1; j < totalGlyphs; j++) {
                    if (glyph[j] < glyph[l]) {
                        temp = glyph[l];
                        glyph[l] = glyph[j];
                        glyph[j] = temp;
                        temp = mapChar[l];
                        mapChar[l] = mapChar[j];
                        mapChar[j] = temp;
                        temp = mapChar2[l];
                        mapChar2[l] = mapChar2[j];
                        mapChar2[j] = temp;
                        temp = mapChar3[l];
                        mapChar3[l] = mapChar3[j];
                        mapChar3[j] = temp;
                    }
                }
            }
            // The generated buffer replaces FontData, and index, returned through out, becomes the
            // new FontDataSize.
            var buf = GenerateCompressedFontData(idx, GlyphOffsets, (int)MaxpTotalGlyphs, out index);
            FontFile[idx].FontData = buf;
            FontFile[idx].FontDataSize = index;
            return true;
        }

        /// <summary>
        /// Gets the record type's enum name. With WriteToPdf set, it is written into the content
        /// stream after a "%", which PDF treats as a comment, followed by RecNo in parentheses;
        /// otherwise it goes to OurPrintf.
        /// </summary>
        internal void DispMetaRecType(EmfPlusRecordType id, bool WriteToPdf)
        {
            string label = null;

            pc.ClsPdfOut pPdf = this.pPdf;

            label = ((EmfPlusRecordType)(id)).ToString();
            if (WriteToPdf) {
                WritePdfText(pPdf, " ", true);
                WritePdfText(pPdf, "%", false);
                WritePdfText(pPdf, label + " (" + RecNo.ToString() + ")", true);
            } else {
                OurPrintf(label);
            }
        }
        
        protected void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Handles an alpha blend record. Records whose source offsets fail SrcBitsInRecord are
        /// skipped by returning true, so playback continues.
        /// </summary>
        internal bool DoAlphaBlend(int DataSize, HANDLE pData)
        {
            const int RECORD_TYPE_SIZE = 8;

            pc.StrAlphaBlend pParam = (pc.StrAlphaBlend)Marshal.PtrToStructure(pData, typeof(pc.StrAlphaBlend));
            if (!SrcBitsInRecord(pParam.offBmiSrc, pParam.offBitsSrc, pParam.cbBitsSrc, DataSize)) {
                return true;
            }

            // The record's offsets are reduced by RECORD_TYPE_SIZE (8) before being added to pData
            // to find the bitmap info and the bits.
            uint offset = pParam.offBmiSrc - RECORD_TYPE_SIZE;
            HANDLE bmiPtr = (IntPtr)(pData.ToInt64() + (int)offset);
            offset = pParam.offBitsSrc - RECORD_TYPE_SIZE;
            HANDLE bitsPtr = (IntPtr)(pData.ToInt64() + (int)offset);
            byte[] bits = new byte[(long)pParam.cbBitsSrc];
            Marshal.Copy((IntPtr)(pData.ToInt64() + (int)offset), bits, 0, (int)pParam.cbBitsSrc);

            // In web band mode, the record is dropped by its precomputed y position, and only when
            // RecNo falls inside WebRecY.
            if (InWebHpn && FilterHpnRecords && WebRecY != null && RecNo < WebRecCount) {
                int yPos = WebRecY[RecNo];

                if(yPos >= WebBandLimitHeight) {
                    return true;
                } else if (WebPageBandNo == 0 && yPos < 0) {
                    return true;
                }
            }
                
            return this.WriteImage2(pParam.xSrc, pParam.ySrc, pParam.cxSrc, pParam.cySrc, pParam.xDest, 
                pParam.yDest, pParam.cxDest, pParam.cyDest,
                bmiPtr, bitsPtr, bits, (int)(pParam.dwRop), (int)(pParam.iUsageSrc), true);
        }

        /// <summary>
        /// Converts an arc, pie or arc-to record into PDF path text. Drawing happens only when
        /// WritingPath is set or when GetLogPen or GetLogBrush reports false through its out flag.
        /// In all cases it returns true.
        /// </summary>
        internal bool DoArc(int DataSize, IntPtr pData, bool IsPie, bool IsArcTo)
        {
            bool IsPen;
            bool IsBrush;

            pc.ClsPdfOut pPdf = this.pPdf;
            string pdo = "";
            bool isArcDirClockWise = false;
            pc.StrArc pParam = (pc.StrArc)Marshal.PtrToStructure(pData, typeof(pc.StrArc));

            OP_POINT start = pParam.ptlStart;
            OP_POINT end = pParam.ptlEnd;

            if (False(hMetaDC.ToInt32())) {
                hMetaDC = GetMetaDC();
            }

            // The GDI arc direction value 2 means clockwise; this sets whether quadrants are
            // walked downward or upward.
            isArcDirClockWise = (Win32.GetArcDirection((IntPtr)hMetaDC) == 2);

            pc.LOGPEN logPen = GetLogPen(out IsPen);
            pc.LOGBRUSH logBrush = GetLogBrush(out IsBrush);

            if (this.WritingPath || !IsPen || !IsBrush) {
                if (!IsBrush) {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!IsPen) {
                    WriteColor(logPen.lopnColor, true);
                }
                
                // Sets the PDF line width to the pen's width and the line cap to style 1 (round).
                pdo = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pPdf, pdo, false);
                int left = pParam.rclBox.left;
                int top = pParam.rclBox.top;
                int width = pParam.rclBox.right - pParam.rclBox.left;
                int height = pParam.rclBox.bottom - pParam.rclBox.top;
                // ctlX and ctlY are quadrant control offsets, 0.57 times the half-axes, passed to
                // DrawEllipseQuad. The center uses integer halving, so a box 101 wide from left 0
                // gives ctrX 50 while halfW is 50.5.
                double halfW = width / 2.0;
                double halfH = height / 2.0;
                double kappa = 0.57d;
                int ctlX = (int)(halfW * kappa);
                int ctlY = (int)(halfH * kappa);
                int ctrX = pParam.rclBox.left + width / 2;
                int ctrY = pParam.rclBox.top + height / 2;
                double angle = GetAngleD(ctrX, ctrY, start.x, start.y);
                double endAngle = GetAngleD(ctrX, ctrY, end.x, end.y);
                if (angle == endAngle) {
                    var startCheck = GetAngleD(ctrX, ctrY, start.x, start.y);
                    var endCheck = GetAngleD(ctrX, ctrY, end.x, end.y);
                    if (startCheck > endCheck) {
                        angle += 1.0;
                    } else if (endCheck > startCheck) {
                        endAngle += 1.0;
                    }
                }
                int startQuad = GetAngleQuad(angle);
                int endQuad = GetAngleQuad(endAngle);
                // A start and end in one quadrant, with the end reached in the sweep direction,
                // needs a single Bezier. Any other case walks quadrant by quadrant.
                if (startQuad == endQuad && angle != endAngle
                    && ((isArcDirClockWise && angle > endAngle) || (!isArcDirClockWise && endAngle > angle))) {
                    pdo = "";
                    ArcToBezier(angle, endAngle, halfW, halfH, ctrX, ctrY, ref pdo, IsPie, IsArcTo);
                } else {
                    pdo = "";
                    int quad = startQuad;
                    double segStart;
                    double segEnd;
                    // Clockwise walk with decreasing quad. The first segment runs from the start
                    // angle down to quad * 90, and full quadrants in between come from
                    // DrawEllipseQuad. The last segment runs from the next boundary above ((quad +
                    // 1) * 90, with 360 written as 0) to the end angle.
                    if (isArcDirClockWise) {
                        while (true) {
                            if (pdo.Length == 0) {
                                segStart = angle;
                                segEnd = 0.0;
                                switch (quad) {
                                    case 0: segEnd = 0.0; break;
                                    case 1: segEnd = 90.0; break;
                                    case 2: segEnd = 180.0; break;
                                    case 3: segEnd = 270.0; break;
                                }
                                ArcToBezier(segStart, segEnd, halfW, halfH, ctrX, ctrY, ref pdo, IsPie, IsArcTo);
                            } else if (quad == endQuad) {
                                segEnd = endAngle;
                                segStart = 0.0;
                                if (quad == 0) {
                                    segStart = 90.0;
                                }
                                if (quad == 1) {
                                    segStart = 180.0;
                                }
                                if (quad == 2) {
                                    segStart = 270.0;
                                }
                                if (quad == 3) {
                                    segStart = 0.0;
                                }
                                ArcToBezier(segStart, segEnd, halfW, halfH, ctrX, ctrY, ref pdo, IsPie, IsArcTo);
                                break;
                            } else {
                                DrawEllipseQuad(quad, ref pdo, left, top, width, height, ctlX, ctlY, isArcDirClockWise, IsPie);
                            }
                            quad--;
                            if (quad < 0) {
                                quad = 3;
                            }
                        }
                    }
                    // Counterclockwise walk; this loop runs only when the clockwise loop did not.
                    // Example with start 30 and end 200: 30 to 90 as a Bezier, quadrant 1 in full
                    // through DrawEllipseQuad, then 180 to 200, and the loop stops at the end
                    // quadrant.
                    while (!isArcDirClockWise) {
                        if (pdo.Length == 0) {
                            segStart = angle;
                            segEnd = 0.0;
                            switch (quad) {
                                case 0: segEnd = 90.0; break;
                                case 1: segEnd = 180.0; break;
                                case 2: segEnd = 270.0; break;
                                case 3: segEnd = 0.0; break;
                            }
                            ArcToBezier(segStart, segEnd, halfW, halfH, ctrX, ctrY, ref pdo, IsPie, IsArcTo);
                        } else if (quad == endQuad) {
                            segEnd = endAngle;
                            segStart = 0.0;
                            if (quad == 0) {
                                segStart = 0.0;
                            }
                            if (quad == 1) {
                                segStart = 90.0;
                            }
                            if (quad == 2) {
                                segStart = 180.0;
                            }
                            if (quad == 3) {
                                segStart = 270.0;
                            }
                            ArcToBezier(segStart, segEnd, halfW, halfH, ctrX, ctrY, ref pdo, IsPie, IsArcTo);
                            break;
                        } else {
                            DrawEllipseQuad(quad, ref pdo, left, top, width, height, ctlX, ctlY, isArcDirClockWise, IsPie);
                        }
                        quad++;
                        if (quad > 3) {
                            quad = 0;
                        }
                    }
                }

                // Pie wedge. The center is written first, as a lineto inside an open path or a
                // moveto otherwise; the arc text starts with a line to the arc start, and a final
                // line returns to the center.
                if (IsPie) {
                    string centerStr;
                    if (this.WritingPath) {
                        centerStr = string.Format("{0} {1} l ", ctrX, -(ctrY));
                    } else {
                        centerStr = string.Format("{0} {1} m ", ctrX, -(ctrY));
                    }
                    WritePdfText(pPdf, centerStr, false);
                    pdo += string.Format("{0} {1} l ", ctrX, -(ctrY));
                }
                WritePdfText(pPdf, pdo, false);
                // Without a pie, IsBrush is forced true, so an arc or arc-to never takes the
                // fill-only branch.
                if (!IsPie) {
                    IsBrush = true;
                }
                // Outside a path, one painting operator ends the shape: "f" fills when IsPen is
                // true and IsBrush false, "h S" closes and strokes when IsPen is false and IsBrush
                // true, and "B" fills and strokes otherwise.
                if (!this.WritingPath) {
                    if (IsPen && !IsBrush) {
                        WritePdfText(pPdf, "f ", false);
                    } else if (!IsPen && IsBrush != false) {
                        WritePdfText(pPdf, "h S ", false);
                    } else {
                        WritePdfText(pPdf, "B ", false);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Handles a bit block transfer record: it checks the offsets, locates the bitmap info and
        /// bits, copies the bits, applies web band filtering and passes the image to WriteImage.
        /// </summary>
        internal bool DoBitBlt(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData)
        {
            const int RECORD_TYPE_SIZE = 8;

            pc.StrBitBlt pParam = (pc.StrBitBlt)Marshal.PtrToStructure(pData, typeof(pc.StrBitBlt));
            if (!SrcBitsInRecord(pParam.offBmiSrc, pParam.offBitsSrc, pParam.cbBitsSrc, DataSize)) {
                return true;
            }
            uint offset = 0;
            try {
                offset = pParam.offBmiSrc - RECORD_TYPE_SIZE;
            } catch (Exception) {
            }

            IntPtr vBmi = (IntPtr)0;
            try {
                vBmi = (IntPtr)(pData.ToInt64() + ((int)offset));
            } catch (Exception) {
            }

            offset = pParam.offBitsSrc - RECORD_TYPE_SIZE;

            IntPtr vBits = (IntPtr)0;
            try {
                vBits = (IntPtr)(pData.ToInt64() + ((int)offset));
            } catch (Exception) {
            }

            byte[] lpBits = new byte[(long)pParam.cbBitsSrc];
            Marshal.Copy((IntPtr)(pData.ToInt64() + ((int)offset)), lpBits, 0, (int)pParam.cbBitsSrc);

            // Horizontal web band filter: pieces whose right edge falls just past WebBandWidth are
            // dropped. Example: with WebExtraWidth 101 the second test spans WebBandWidth to
            // WebBandWidth + 151, using the integer 3 * 101 / 2.
            if (InWebHpn && FilterHpnRecords) {
                int xPosL = pParam.xDest;
                int xPosR = pParam.xDest + pParam.cxDest;

                // Exclude left border component
                if (xPosR > WebBandWidth && xPosR < (WebBandWidth + WebExtraWidth)) {
                    return true;
                } else 
                    // Only component of bitmap piece is between WebBandWidth and (WebBandWidth + extraWidth * 1.5)
                    if (xPosL >= WebBandWidth && xPosR < (WebBandWidth + ((3 * WebExtraWidth) / 2))) {
                    return true;
                } else if (pParam.yDest >= WebBandHeight) {
                    return true;
                } else if (WebRecY != null && RecNo < WebRecCount) {
                    int yPos = WebRecY[RecNo];
                    if (yPos >= WebBandLimitHeight) {
                        return true;
                    } else if (WebPageBandNo == 0 && yPos < 0) {
                        return true;
                    }
                }
            }


            return this.WriteImage(pParam.xSrc, pParam.ySrc, pParam.cxDest, pParam.cyDest, 
                pParam.xDest, pParam.yDest, pParam.cxDest, pParam.cyDest, vBmi, vBits, lpBits,
                (int)(pParam.dwRop), (int)(pParam.iUsageSrc));
        }

        /// <summary>
        /// Checks that a record's bitmap info and bits offsets land inside its DataSize bytes after
        /// the 8-byte header. A zero bit count passes without any offset check. Example: DataSize
        /// 100 and offBits 40 allow cbBits up to 68, since 40 - 8 + 68 = 100, and reject 69.
        /// </summary>
        private static bool SrcBitsInRecord(long offBmi, long offBits, long cbBits, int DataSize)
        {
            const long RECORD_TYPE_SIZE = 8;
            if (cbBits == 0) {
                return true;
            }
            return cbBits > 0 && cbBits <= int.MaxValue
                && offBmi >= RECORD_TYPE_SIZE && offBmi - RECORD_TYPE_SIZE < DataSize
                && offBits >= RECORD_TYPE_SIZE && offBits - RECORD_TYPE_SIZE + cbBits <= DataSize;
        }

        /// <summary>
        /// Records a brush created by a record into HandleTable. The first 4 bytes are the object
        /// index, and the LOGBRUSH follows them.
        /// </summary>
        internal bool DoCreateBrushIndirect(int DataSize, IntPtr pData)
        {
            uint value = (uint)Marshal.ReadInt32(pData);
            pData = (IntPtr)(pData.ToInt64() + Marshal.SizeOf(value));
            // Indexes with the high bit set name stock objects and are not stored.
            if (!True(value & 0x80000000u)) {
                // Grows the table to index + 1 entries and fills every slot from the old size
                // onward with a fresh entry, so no lookup at a valid index sees a null slot.
                if (value >= HandleTableSize) {
                    int oldSize = HandleTableSize;
                    HandleTable = ReAlloc(HandleTable, (int)(value + 1));
                    HandleTableSize = HandleTable.Length;
                    for (int i = oldSize; i < HandleTableSize; i++) {
                        HandleTable[i] = new pc.StrHandleTable();
                    }
                }
                HandleTable[value].InUse = true;
                HandleTable[value].IsBrush = true;
                pc.LOGBRUSH logBrush = (pc.LOGBRUSH)Marshal.PtrToStructure(pData, typeof(pc.LOGBRUSH));
                HandleTable[value].style = logBrush.lbStyle;
                HandleTable[value].color = logBrush.lbColor;
            }
            return true;
        }

        /// <summary>
        /// Handles object deletion. IDX_DC_BRUSH is resolved to the current brush first, and
        /// deleting the current brush resets CurBrushIdx to IDX_NULL_BRUSH.
        /// </summary>
        internal bool DoDeleteObject(int DataSize, IntPtr pData)
        {
            uint value = (uint)Marshal.ReadInt32(pData);
            
            if (value == COp.IDX_DC_BRUSH) {
                value = CurBrushIdx;
            }
            if (value == CurBrushIdx) {
                CurBrushIdx = COp.IDX_NULL_BRUSH;
            }
            // Only a non-stock index inside the table whose entry is in use is marked free; the
            // entry's style and color stay as they were until the slot is created again.
            if (((value & 0x80000000u) == 0u) && value < HandleTableSize && HandleTable[value].InUse) {
                HandleTable[value].InUse = false;
            }
            return true;
        }

    }
}

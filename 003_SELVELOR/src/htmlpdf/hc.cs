// The public base of every module (CFct : hc, COp : CFct). It holds the owner (one PDFSubMain under
// the names the modules use: e, inst, GV, html), the text control tern, the eight module references,
// the HTM_* menu ids, the shared helpers and the nested data types of the HTML reader.
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace htmlpdf
{
	/// <summary>
	/// Each module object keeps its own copies of these references, and they all point at the one
	/// owner and at its modules. Assigning one of these fields later does not change the others.
	/// </summary>
	public class hc
	{
		/// <summary>
		/// e, inst, GV and html all hold the same owner object. They are set together in the
		/// constructor, so assigning one of them afterwards leaves the other three unchanged.
		/// </summary>
		internal PDFSubMain e;
		internal PDFSubMain inst;
		internal PDFSubMain GV;
		internal PDFSubMain html;
		/// <summary>
		/// tern is read from the owner here and read again in SetRef. A control the owner sets
		/// between those two calls is therefore still picked up.
		/// </summary>
		internal SELVELOR.PDFTextControl tern;
		/// <summary>
		/// These eight module references stay null until SetRef runs. Any member that uses one of
		/// them before then throws NullReferenceException.
		/// </summary>
		internal CInit init;
		internal CMisc misc;
		internal CEdit edit;
		internal CScr scr;
		internal CIn inp;
		internal COut outp;
		internal CMnu mnu;
		internal CImg img;

		/// <summary>
		/// Htn must not be null, because Htn.tern is read here and would throw.
		/// </summary>
		internal hc(PDFSubMain Htn)
		{
			// This is a chained assignment: Htn is evaluated once and stored in all four fields.
			e = inst = GV = html = Htn;
			tern = Htn.tern;
		}

		/// <summary>Picks up the other modules once the owner has built all eight.</summary>
		internal virtual void SetRef()
		{
			// Call this only after the owner has filled all eight module fields, because a module
			// that is still null on the owner is copied as null. The method is virtual, so a
			// derived module can add its own wiring, but an override that skips this base version
			// leaves these fields unset.
			tern = e.tern;
			init = e.init;
			misc = e.misc;
			edit = e.edit;
			scr = e.scr;
			inp = e.inp;
			outp = e.outp;
			mnu = e.mnu;
			img = e.img;
		}

		//------------------------------ menu ids (HtsCommand, HtsMenuSelect) -------------
		internal const int HTM_NEW = 100, HTM_OPEN = 101, HTM_SAVE = 102, HTM_SAVE_AS = 103, HTM_PRINT = 104,
			HTM_PRINT_OPTIONS = 105, HTM_PRINT_PREVIEW = 106, HTM_EXIT = 107, HTM_EXPORT_X = 108,
			HTM_UNDO = 110, HTM_REDO = 111, HTM_CUT = 112, HTM_COPY = 113, HTM_PASTE = 114, HTM_EDIT_LINK = 115,
			HTM_EDIT_FORM_ID = 116, HTM_SET_FORM_ID = 117, HTM_EDIT_RULE = 118, HTM_ADD_SELECT_ITEM = 119,
			HTM_DEL_SELECT_ITEM = 120, HTM_VIEWER = 130, HTM_EDITOR = 131, HTM_FONTS = 132, HTM_LINK = 133,
			HTM_SHOW_HIDDEN = 134, HTM_SHOW_PARA_MARK = 135, HTM_REFORMAT = 136, HTM_FONT_COLOR = 137, HTM_FONT_SIZE = 138,
			HTM_BOLD = 140, HTM_ITALIC = 141, HTM_ULINE = 142, HTM_STRIKE = 143, HTM_SUPSCR = 144, HTM_SUBSCR = 145,
			HTM_CHAR_NORMAL = 146, HTM_CHAR_TYPE_NORMAL = 147, HTM_TT = 148, HTM_KBD = 149, HTM_SAMP = 150, HTM_VAR = 151,
			HTM_EXAMPLE = 152, HTM_LEFT = 160, HTM_CENTER = 161, HTM_RIGHT = 162, HTM_JUSTIFY = 163,
			HTM_PARA_NORMAL = 164, HTM_PARA_SPACE = 165, HTM_PARA_FORM = 166, HTM_PRE = 167, HTM_ADDRESS = 168,
			HTM_BLOCKQUOTE = 169, HTM_HDR1 = 171, HTM_HDR2 = 172, HTM_HDR3 = 173, HTM_HDR4 = 174, HTM_HDR5 = 175,
			HTM_HDR6 = 176, HTM_HDR7 = 177, HTM_LIST_UL = 180, HTM_LIST_OL = 181, HTM_LIST_DT = 182, HTM_LIST_DD = 183,
			HTM_NEW_LIST_ITEM = 185, HTM_LIST_LVL1 = 191, HTM_LIST_LVL2 = 192, HTM_LIST_LVL3 = 193,
			HTM_LIST_LVL4 = 194, HTM_LIST_LVL5 = 195, HTM_LIST_LVL6 = 196, HTM_LIST_LVL7 = 197,
			HTM_INSERT_LINK = 200, HTM_INSERT_PICT = 201, HTM_INSERT_RULE = 202, HTM_INSERT_TEXT_FIELD = 203,
			HTM_INSERT_SELECT_FIELD = 204, HTM_INSERT_BUTTON_FIELD = 205, HTM_INSERT_IMAGE_FIELD = 206,
			HTM_TBL_CREATE = 210, HTM_TBL_INSERT_ROW = 211, HTM_TBL_INSERT_COL = 212, HTM_TBL_APPEND_ROW = 213,
			HTM_TBL_APPEND_COL = 214, HTM_TBL_DELETE_ROW = 215, HTM_TBL_DELETE_COL = 216, HTM_TBL_CELL_COLOR = 217,
			HTM_TBL_CELL_WIDTH_FLAG = 218;

		//------------------------------ reader constants ----------------------------------
		internal const int MAXTABLELEVEL = 20;          // the owner's open cell/row tables hold 20 levels
		internal const int HTF_Invisible = 64;          // group style bit: hidden text
		internal const int HTF_DIV_OPENED = 1;
		internal const int HTF_LIST_BIT = 8192;        // aux flag of a list item's first paragraph (it gets the bullet)
		internal const int HTF_LIST_BIT_1_ONLY = 4096; // aux flag of a form paragraph (it gets the form shading)
		internal const int HFLAG_SET_CELL_SPACE = 0x40;
		internal const int FORM_SHADING = 2000;
		internal const int PICT_NONE = 0;
		internal const int PICT_FILTERED = -1;
		internal const int WM_MBUTTONUP = 0x0208;
		internal const int HTM_LIST_UNORDER = 2;      // the list type of ul (CIn.ProcessHtmlControl)
		internal const int PFONT_SYMBOL = 10;         // the reader's font id of a bulleted (menu) list
		/// <summary>
		/// CLR_AUTO has alpha 0 and blue 1, so its ToArgb value is 1. That differs from CLR_BLACK
		/// (opaque) and from Color.Empty (0), so IsSameColor can tell all three apart.
		/// </summary>
		internal static readonly Color CLR_AUTO = Color.FromArgb(0, 0, 0, 1);
		internal static readonly Color CLR_BLACK = Color.FromArgb(0, 0, 0);
		internal static readonly Color CLR_WHITE = Color.FromArgb(255, 255, 255);
		/// <summary>
		/// DefBkColor is static and shared by every owner. It can read CLR_WHITE only because
		/// CLR_WHITE is declared above it: static initializers run in textual order.
		/// </summary>
		internal static Color DefBkColor = CLR_WHITE;
		/// <summary>Point sizes of the HTML font sizes 1 to 7 (HtsSetFontSizes changes them).</summary>
		internal static int[] FontSize = { 8, 10, 12, 14, 18, 24, 36 };
		/// <summary>
		/// LinkPath is static, so every owner shares the same value.
		/// </summary>
		internal static string LinkPath = "";
		/// <summary>
		/// HtmlCharSet and WinCharSet are parallel arrays: entry i of one pairs with entry i of the
		/// other. For example, "windows-1250" at index 4 pairs with 238. Both arrays hold 23
		/// entries, and they must grow together.
		/// </summary>
		internal static string[] HtmlCharSet = { "iso-8859-1", "windows-1252", "utf-8", "iso-8859-2", "windows-1250",
			"iso-8859-5", "windows-1251", "koi8-r", "iso-8859-7", "windows-1253", "iso-8859-9", "windows-1254",
			"iso-8859-8", "windows-1255", "iso-8859-6", "windows-1256", "windows-1257", "windows-874",
			"shift_jis", "gb2312", "big5", "ks_c_5601-1987", "euc-kr" };
		/// <summary>
		/// Several names share one value; for example, indexes 0 and 1 both give 0. Mapping a value
		/// back to a name is therefore not one-to-one.
		/// </summary>
		internal static int[] WinCharSet = { 0, 0, 1, 238, 238, 204, 204, 204, 161, 161, 162, 162,
			177, 177, 178, 178, 186, 222, 128, 134, 136, 129, 129 };
		/// <summary>
		/// This is a fixed count, unlike TotalSpcWords, which is derived from its array. It has to
		/// be kept equal to the length of both charset arrays by hand.
		/// </summary>
		internal static int TotalCharSets = 23;
		/// <summary>HTML character entities (the word between '&amp;' and ';') and their characters.</summary>
		internal static string[] SpcWord = { "nbsp", "lt", "gt", "amp", "quot", "apos", "copy", "reg", "trade",
			"laquo", "raquo", "ndash", "mdash", "lsquo", "rsquo", "ldquo", "rdquo", "bull", "hellip", "deg",
			"plusmn", "middot", "para", "sect", "cent", "pound", "yen", "euro", "times", "divide", "frac12",
			"frac14", "frac34", "iexcl", "iquest", "shy", "acute", "uml", "ordf", "ordm", "sup1", "sup2", "sup3",
			"Agrave", "Aacute", "Acirc", "Atilde", "Auml", "Aring", "AElig", "Ccedil", "Egrave", "Eacute", "Ecirc",
			"Euml", "Igrave", "Iacute", "Icirc", "Iuml", "Ntilde", "Ograve", "Oacute", "Ocirc", "Otilde", "Ouml",
			"Oslash", "Ugrave", "Uacute", "Ucirc", "Uuml", "Yacute", "szlig", "agrave", "aacute", "acirc", "atilde",
			"auml", "aring", "aelig", "ccedil", "egrave", "eacute", "ecirc", "euml", "igrave", "iacute", "icirc",
			"iuml", "ntilde", "ograve", "oacute", "ocirc", "otilde", "ouml", "oslash", "ugrave", "uacute", "ucirc",
			"uuml", "yacute", "yuml" };
		/// <summary>
		/// SpcVal[i] is the character for SpcWord[i]: "nbsp" at index 0 gives 160 and "amp" at
		/// index 3 gives '&amp;'. Both arrays hold 101 entries and must change together. The char
		/// literals convert implicitly to their int code points.
		/// </summary>
		internal static int[] SpcVal = { 160, '<', '>', '&', '"', '\'', 169, 174, 8482, 171, 187, 8211, 8212, 8216,
			8217, 8220, 8221, 8226, 8230, 176, 177, 183, 182, 167, 162, 163, 165, 8364, 215, 247, 189, 188, 190, 161,
			191, 173, 180, 168, 170, 186, 185, 178, 179, 192, 193, 194, 195, 196, 197, 198, 199, 200, 201, 202, 203,
			204, 205, 206, 207, 209, 210, 211, 212, 213, 214, 216, 217, 218, 219, 220, 221, 223, 224, 225, 226, 227,
			228, 229, 230, 231, 232, 233, 234, 235, 236, 237, 238, 239, 241, 242, 243, 244, 245, 246, 248, 249, 250,
			251, 252, 253, 255 };
		/// <summary>
		/// This works only because SpcWord is declared above it. Static initializers run in textual
		/// order, so declaring SpcWord later would leave it null here and throw.
		/// </summary>
		internal static int TotalSpcWords = SpcWord.Length;

		/// <summary>Files fetched from the web: url and the local copy (CMisc.HtsInternetGet).</summary>
		public class ClsCacheEntry
		{
			internal string url;
			internal string name;
		}
		/// <summary>
		/// The cache starts as an empty array, not null, so a loop over cache.Length runs zero
		/// times before the first entry. cache, TotalCache and MaxCache are static and shared
		/// across owners.
		/// </summary>
		internal static ClsCacheEntry[] cache = new ClsCacheEntry[0];
		internal static int TotalCache;
		internal static int MaxCache;

		//------------------------------ helpers ------------------------------------------
		/// <summary>A Win32 COLORREF (0x00bbggrr) as a Color.</summary>
		internal static Color ToColor(int rgb)
		{
			// Only the low three bytes are read, and alpha is always 255. 0x0000FF gives red 255,
			// 0xFF0000 gives blue 255, and the top byte is dropped.
			return Color.FromArgb(rgb & 0xff, (rgb >> 8) & 0xff, (rgb >> 16) & 0xff);
		}

		internal static bool IsSameColor(Color c1, Color c2)
		{
			// This compares ARGB values only. Color.Red and Color.FromArgb(255, 0, 0) therefore
			// match here, although Color's == tells them apart because one of them is named.
			return c1.ToArgb() == c2.ToArgb();
		}

		/// <summary>
		/// These are integer-as-boolean tests. True(string) needs a non-null, non-empty string,
		/// while True(object) checks only for null.
		/// </summary>
		internal bool True(int val) { return val != 0; }
		internal bool True(uint val) { return val != 0; }
		internal bool True(string val) { return val != null && val.Length > 0; }
		internal bool True(object val) { return val != null; }
		internal bool False(int val) { return val == 0; }
		internal bool False(uint val) { return val == 0; }
		internal bool False(string val) { return val == null || val.Length == 0; }
		internal bool False(bool val) { return !val; }

		/// <summary>Clears the bits of mask in flag and returns the result.</summary>
		internal static int ResetUintFlag(ref int flag, int mask) { flag &= ~mask; return flag; }
		/// <summary>
		/// This works like the int version above. For example, flag 0x0F with mask 0x05 becomes
		/// 0x0A, which is stored back through ref and also returned. The mask is cast to uint, so
		/// mask -1 clears every bit.
		/// </summary>
		internal static uint ResetUintFlag(ref uint flag, int mask) { flag &= ~(uint)mask; return flag; }

		/// <summary>A copy of old with count elements (the rest cut off or left default).</summary>
		internal static T[] ReAlloc<T>(T[] old, int count)
		{
			// A negative count throws OverflowException, and zero gives an empty array.
			T[] arr = new T[count];
			// Shrinking cuts off the tail, and growing leaves the new slots at default(T), which
			// is null for classes. If old is null, every slot is default. Only element references
			// are copied, not the objects they point to.
			if (old != null) Array.Copy(old, arr, Math.Min(old.Length, count));
			return arr;
		}

		/// <summary>
		/// The string version can only shorten: "abcdef" with 3 gives "abc", while "ab" with 5
		/// stays "ab". A null string gives "".
		/// </summary>
		internal static string ReAlloc(string old, int count)
		{
			if (old == null) return "";
			return old.Length > count ? old.Substring(0, count) : old;
		}

		/// <summary>
		/// The product number * numerator is taken as a long, so it cannot overflow int before the
		/// division. A zero denominator returns -1.
		/// </summary>
		internal static int MulDiv(int number, int numerator, int denominator)
		{
			if (denominator == 0) return -1;
			// Halves round away from zero, so MulDiv(1, 1, 2) = 1 and MulDiv(-1, 1, 2) = -1.
			return (int)Math.Round((long)number * numerator / (double)denominator, MidpointRounding.AwayFromZero);
		}

		/// <summary>
		/// The screen resolution falls back to 96 when the owner's value is zero or negative, so
		/// the divisor is never zero. At 96 dpi, 96 px gives 1440 twips; at 120 dpi, 100 px gives
		/// 1200.
		/// </summary>
		internal int ScrToTwipsX(int x) { return MulDiv(x, 1440, e.ScrResX > 0 ? e.ScrResX : 96); }
		internal int ScrToTwipsY(int y) { return MulDiv(y, 1440, e.ScrResY > 0 ? e.ScrResY : 96); }
		/// <summary>
		/// The reverse conversion divides by the constant 1440; for example, 720 twips at 96 dpi
		/// gives 48 px.
		/// </summary>
		internal int TwipsToScrX(int x) { return MulDiv(x, e.ScrResX > 0 ? e.ScrResX : 96, 1440); }
		internal int TwipsToScrY(int y) { return MulDiv(y, e.ScrResY > 0 ? e.ScrResY : 96, 1440); }
		internal static double CmToInches(float cm) { return cm / 2.54; }
		/// <summary>
		/// 12 points gives 240 twips.
		/// </summary>
		internal static int PointsToTwips(int points) { return points * 20; }
		/// <summary>
		/// Integer division truncates toward zero: 250 twips gives 12 points, and 30 twips gives 1.
		/// </summary>
		internal static int TwipsToPoints(int twips) { return twips / 20; }
		/// <summary>
		/// The result of the API call is discarded.
		/// </summary>
		internal static void MessageBeep(int type) { Win32.MessageBeep(type); }

		/// <summary>
		/// These are P/Invoke declarations for user32 and gdi32, so they can be called only on
		/// Windows.
		/// </summary>
		internal class Win32
		{
			[DllImport("user32.dll")] internal static extern bool MessageBeep(int type);
			[DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleDC(IntPtr hDC);
			[DllImport("gdi32.dll")] internal static extern bool DeleteDC(IntPtr hDC);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern IntPtr FindWindow(string ClassName, string WindowName);
			[DllImport("user32.dll")] internal static extern IntPtr GetWindow(IntPtr hWnd, int cmd);
			[DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
			/// <summary>
			/// In this overload, lParam is marshalled as a string, with the character set chosen by
			/// CharSet.Auto, for messages whose lParam points at text.
			/// </summary>
			[DllImport("user32.dll", CharSet = CharSet.Auto)] internal static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);
		}

		/// <summary>
		/// All fields are public and unchecked. Strings start empty, colours start as Color.Empty,
		/// numbers start at zero and references start null.
		/// </summary>
		public class ClsHtmlGroup
		{
			internal int AuxFlags;
			internal Color BulletColor;
			internal int CharFlow;
			internal int ControlCount;
			internal string ControlWord = "";
			internal string CopyCtrlArgs = "";
			internal Color DivBkColor;
			internal int DivGroup;
			internal int DivId;
			internal int DivRtl;
			internal bool DivToTable;
			internal string EleClass = "";
			internal string EleId = "";
			internal string EleName = "";
			internal int FirstIndent;
			internal string FontFace = "";
			internal int FontSize;
			internal ClsFrame FrameSet;
			internal int GrpStyProp2Used;
			internal int GrpStyPropUsed;
			internal bool HasNestedInlineText;
			internal bool HiddenTblRow;
			internal bool IgnoreText;
			internal int IgnoredLevels;
			internal bool InAnchor;
			internal bool InCenterTag;
			internal bool InLinkAnchor;
			internal bool InOpenList;
			internal bool InPreFormat;
			internal bool InTHead;
			internal int InitIndent;
			internal bool InlineDiv;
			internal int InnerObjectLevel;
			internal int InsertBefCell;
			internal object InsertBefFrame;
			internal int LeftIndent;
			internal int ListCounter;
			internal int ListGroupIndex;
			internal int ListId;
			internal int ListIndent;
			internal int ListLevel;
			internal bool ListMargin;
			internal int ListMarginLeft;
			internal int ListMarginLeftAdj;
			internal int ListNumType;
			internal object ListOrId;
			internal int ListStart;
			internal bool ListTextWritten;
			internal int ListType;
			internal int OverrideFontId;
			internal bool ParaAftObject;
			internal int ParaAux1Id;
			internal Color ParaBkColor;
			internal Color ParaBorderColor;
			internal int ParaBorderSpace;
			internal int ParaFID;
			internal int ParaFlags;
			internal int ParaFlags1;
			internal int ParaFlow;
			internal int ParaHeight;
			internal int ParaWidth;
			internal int PictId;
			internal int PointSize;
			internal int RightIndent;
			/// <summary>
			/// SaveGroup is a struct, so assigning it, or copying the group, copies its values
			/// instead of sharing them.
			/// </summary>
			internal StrSaveGroup SaveGroup;
			internal int SpaceAfter;
			internal int SpaceBefore;
			internal int SpaceBetween;
			internal Color StyBkColor;
			internal Color StyColor;
			internal int StyId;
			internal uint StyProp2Used;
			internal uint StyPropUsed;
			internal bool TextAftObject;
			internal Color TextBkColor;
			internal Color TextColor;
			internal int expand;
			internal int font;
			internal int height;
			internal ClsHtml html;
			internal int shading;
			internal ClsHtsStyle sty;
			internal int style;
			internal int width;
			/// <summary>A copy for a nested group: the values are copied, the style record is shared.</summary>
			internal ClsHtmlGroup Copy()
			{
				// MemberwiseClone makes a shallow copy. FrameSet, html, sty, InsertBefFrame and
				// ListOrId stay shared with the original. The ints, colours, flags and the
				// SaveGroup struct are copied, and the strings are shared but immutable.
				return (ClsHtmlGroup)MemberwiseClone();
			}
			/// <summary>
			/// This struct holds a subset of the group's fields under the same names. Being a
			/// struct, it is copied by value on every assignment.
			/// </summary>
			internal struct StrSaveGroup
			{
				internal int AuxFlags;
				internal int CharFlow;
				internal int DivId;
				internal int FirstIndent;
				internal int GrpStyProp2Used;
				internal int GrpStyPropUsed;
				internal int InitIndent;
				internal int LeftIndent;
				internal int ParaAux1Id;
				internal Color ParaBkColor;
				internal Color ParaBorderColor;
				internal int ParaBorderSpace;
				internal int ParaFlags;
				internal int ParaFlags1;
				internal int ParaFlow;
				internal int ParaWidth;
				internal int RightIndent;
				internal int SpaceAfter;
				internal int SpaceBefore;
				internal int SpaceBetween;
				internal Color TextBkColor;
				internal Color TextColor;
				internal int expand;
				internal int font;
				internal int shading;
				internal int style;
			}
		}
		/// <summary>
		/// Most arrays here are created with the object. StackFont, group, buf and pBase64 stay
		/// null until they are assigned.
		/// </summary>
		public class ClsHtml
		{
			internal bool AnchorTextFound;
			internal int Base64Len;
			internal Color BltColor;
			internal string BltFontFace;
			internal int BltSize;
			internal int BltStyle;
			internal int BufLen;
			internal string CtrlArgs = "";
			internal char CurChar;
			internal int CurCharSet;
			internal int CurField;
			internal int CurForm;
			internal string CurWord = "";
			internal bool DelDblSpace;
			internal bool DivEnding;
			internal string FieldCode = "";
			internal int[] EleLevel = new int[1];      // [0]: the open anchors
			internal int FieldId;
			internal int FilePos;
			internal bool GroupBegin;
			internal bool GroupEnd;
			internal int GroupLevel;
			internal bool IgnoreScript;
			internal bool IgnoreText;
			internal bool InBody;
			internal bool InHead;
			internal bool InParaGroup;
			internal bool InRtlLocale;
			internal bool InTable;
			internal bool InTitle;
			internal bool IsControlWord;
			internal bool IsFakeTag;
			internal bool IsUTF8;
			internal bool LastBreakDeleted;
			internal int LastFID;
			internal int LastPfmt;
			internal int LastStackFont;
			internal int LeftMarg;
			internal bool LineBreak;
			internal int ListCount;
			internal int MapId;
			internal int NewCharSet;
			internal bool NonSpaceTextWritten;
			internal string OutBuf = "";
			internal int OutBufLen;
			internal int PageBeginY;
			internal int PageHeight;
			internal bool ParaEnded;
			internal int ParaGroupLevel;
			internal string PrevWord = "";
			internal int ResetParaFlags;
			internal int SetParaFlags;
			internal StrStackFont[] StackFont;
			internal int StackLen;
			internal bool TableFound;
			internal int TableLevel;
			/// <summary>
			/// TableStack starts as MAXTABLELEVEL default structs whose table arrays are null.
			/// Storing an array in one of them keeps a reference, so later changes to that array
			/// show through the saved entry.
			/// </summary>
			internal StrTableStack[] TableStack = new StrTableStack[MAXTABLELEVEL];
			internal int TableStackCount;
			internal int WinWidth;
			internal int WordLen;
			internal char[] buf;
			internal string dest = "";
			internal int flags;
			internal ClsHtmlGroup[] group;
			internal System.IO.FileStream hFile;
			internal byte[] pBase64;
			/// <summary>
			/// stack is a fixed 100-char buffer; nothing here grows it.
			/// </summary>
			internal char[] stack = new char[100];
			/// <summary>
			/// Each of the 20 entries is a separate ClsHtmlTable, so any level from 0 to
			/// MAXTABLELEVEL - 1 can be indexed without a null check. Level 20 throws
			/// IndexOutOfRangeException.
			/// </summary>
			internal hc.ClsHtmlTable[] table = NewTables();
			/// <summary>The open tables, one per nesting level.</summary>
			private static hc.ClsHtmlTable[] NewTables()
			{
				// The loop is needed because ClsHtmlTable is a class: new[] alone would give 20
				// nulls.
				hc.ClsHtmlTable[] t = new hc.ClsHtmlTable[MAXTABLELEVEL];
				for (int i = 0; i < t.Length; i++)
					t[i] = new hc.ClsHtmlTable();
				return t;
			}

			internal struct StrTableStack
			{
				internal bool InTable;
				internal int TableLevel;
				internal ClsHtmlTable[] table;
			}
		}
		public class ClsHtsStyle
		{
			internal Color BkColor;
			internal int BltChar;
			internal Color BorderColor;
			internal int BorderWidth;
			internal Color BrdrBotColor;
			internal int BrdrBotWidth;
			internal Color BrdrLeftColor;
			internal int BrdrLeftWidth;
			internal Color BrdrRightColor;
			internal int BrdrRightWidth;
			internal Color BrdrTopColor;
			internal int BrdrTopWidth;
			internal string EleClass = "";
			internal string EleId = "";
			internal uint EmUsed;
			internal int FirstIndent;
			internal int FontStyles;
			internal int InitIndent;
			internal int LeftIndent;
			internal int ListType;
			internal int PaddingBot;
			internal int PaddingLeft;
			internal int PaddingRight;
			internal int PaddingTop;
			internal int ParaFlags;
			internal uint Prop2Used;
			internal uint PropUsed;
			internal int RightIndent;
			internal int SpaceAfter;
			internal int SpaceBefore;
			internal int TwipsSize;
			internal string TypeFace = "";
			internal Color color;
			internal string element = "";
			internal int expand;
			internal int flow;
			internal int height;
			internal string parent = "";
			internal uint valign;
			internal int width;

			internal ClsHtsStyle Copy()
			{
				// This is a shallow clone, but every field is a value type or an immutable string.
				// The copy can therefore be changed without touching the original.
				return (ClsHtsStyle)MemberwiseClone();
			}
		}
		public class ClsHtmlTable
		{
			internal int CellId;
			internal int ColSpan;
			internal int CurCol;
			internal bool InCell;
			internal bool InRow;
			internal bool LayoutFixed;
			internal bool NewRow;
			internal int RowHeight;
			internal int RowIndent;
			internal bool RowOpened;
			internal int RowSpan;
			internal bool SaveCaption;
			internal int StyId;
			internal int TableAlign;
			internal Color TableBorderColor;
			internal int TableBorderWidth;
			internal int TableWidth;
			/// <summary>
			/// Each table allocates three 300-int arrays up front. With 20 tables per ClsHtml, that
			/// is 18000 ints before any table is read. Indexes of 300 and above throw.
			/// </summary>
			internal int[] TblColSpan = new int[300];
			internal int TblPictId;
			internal int[] TblRowSpan = new int[300];
			internal int[] TblRowSpanWidth = new int[300];
			internal int TotalCols;
			internal int TotalGrpCols;
			internal StrHtmlCell cell;
			/// <summary>
			/// col stays null until it is assigned. The cell, row, tbl and thead structs, by
			/// contrast, always exist with zeroed fields.
			/// </summary>
			internal StrHtmlCell[] col;
			internal ClsCaption pCapFirst;
			internal ClsCaption pCapLast;
			internal StrHtmlCell row;
			internal bool rtl;
			internal int rules;
			internal StrHtmlCell tbl;
			internal int tframe;
			internal StrHtmlCell thead;
		}
		public class ClsField
		{
			internal int CtlId;
			internal string CtlName;
			internal int FieldNo;
			internal int FormId;
			internal int MaxItems;
			internal int MaxLength;
			internal string OnChange;
			internal string OnClick;
			internal int cols;
			internal System.Windows.Forms.Control ctl;
			internal int iData;
			internal bool multiple;
			internal string name;
			internal string pData;
			internal ClsSelectItem[] pItem;
			internal int pict;
			internal int rows;
			internal int size;
			internal int type;
			internal int x;
			internal int y;

			internal ClsField init()
			{
				// init sets the five strings to "" and returns the same object, so new
				// ClsField().init() works in one expression. pItem and ctl stay null.
				name = CtlName = pData = OnChange = OnClick = "";
				return this;
			}
		}
		public class ClsFrame
		{
			internal bool IsFrameSet;
			internal int MaxFrames;
			internal int TotalFrames;
			internal ClsFrame[] child;
			internal int flags;
			internal int height;
			internal PDFSubMain htn;
			internal string name;
			internal ClsFrame parent;
			internal int size;
			internal string src;
			internal string target;
			internal int width;
			internal int x;
			internal int y;

			internal ClsFrame init()
			{
				// init follows the same pattern; child, parent and htn stay null.
				name = src = target = "";
				return this;
			}
		}
		public class ClsTag
		{
			internal string data1;
			internal string data2;
			internal int id;
			internal int int1;
			internal int int2;
			internal int type;
		}
		public class ClsForm
		{
			internal int FieldCount;
			internal bool IsDefForm;
			internal string action;
			internal int method;
			internal string name;

			internal ClsForm init()
			{
				// init blanks action and name, and returns the same object for chaining.
				action = name = "";
				return this;
			}
		}
		/// <summary>
		/// These fields share their names with fields of ClsHtml. The strings here start null, not
		/// "".
		/// </summary>
		public class ClsSaveHtml
		{
			internal string CtrlArgs;
			internal string CurWord;
			internal bool GroupBegin;
			internal bool GroupEnd;
			internal bool IsControlWord;
		}
		public class ClsSelectItem
		{
			internal string pText;
			internal string pValue;
			internal bool selected;

			internal ClsSelectItem init()
			{
				// init blanks both strings and returns the same object.
				pText = pValue = "";
				return this;
			}
		}
		public class ClsCaption
		{
			internal int FontId;
			internal int ParaId;
			internal ClsCaption pNext;
			internal string pText;
		}
		/// <summary>A list box item: the text shown and the value behind it.</summary>
		public class ClsBox
		{
			internal string text;
			internal int val;

			internal ClsBox(string text, int val)
			{
				this.text = text;
				this.val = val;
			}

			/// <summary>
			/// WinForms list controls show ToString() when no DisplayMember is set. The user sees
			/// text while val stays available to the caller.
			/// </summary>
			public override string ToString()
			{
				return text;
			}
		}
		/// <summary>
		/// typeface defaults to null in a new StrFont.
		/// </summary>
		public struct StrFont
		{
			internal int FontId;
			internal bool InUse;
			internal int PointSize;
			internal Color TextBkColor;
			internal Color TextColor;
			internal int style;
			internal string typeface;
		}
		public struct StrStackFont
		{
			internal string FontFace;
			internal int FontSize;
			internal int GroupLevel;
			internal int PointSize;
			internal Color TextBkColor;
			internal Color TextColor;
			internal int style;

			internal StrStackFont init()
			{
				// init ignores the struct it is called on and returns a fresh default with
				// FontFace set to "". Its result must be assigned, as in f = f.init(); a bare call
				// changes nothing.
				StrStackFont f = new StrStackFont();
				f.FontFace = "";
				return f;
			}
		}
		/// <summary>
		/// This is a value type, so copying cell, row, tbl, thead or a col element copies every
		/// field, and changes to the copy stay local.
		/// </summary>
		public struct StrHtmlCell
		{
			internal bool Border3D;
			internal int CellAlign;
			internal Color CellBackColor;
			internal Color CellBotColor;
			internal int CellBotWidth;
			internal Color CellLeftColor;
			internal int CellLeftWidth;
			internal int CellMargin;
			internal int CellPaddingBot;
			internal int CellPaddingLeft;
			internal int CellPaddingRight;
			internal int CellPaddingTop;
			internal Color CellRightColor;
			internal int CellRightWidth;
			internal Color CellTopColor;
			internal int CellTopWidth;
			internal int CellVertAlign;
			internal int CellWidth;
			internal bool IsHidden;
			internal int OrigCellSpacing;
			internal int PictId;
			internal int SpanHeight;
			internal int TextAngle;
			internal int cellspacing;
			internal int cellpadding;
		}
		public struct StrAnim
		{
		}

	}
}

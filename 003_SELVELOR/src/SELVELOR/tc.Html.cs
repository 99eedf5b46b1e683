// The records and constants of the text control that the HTML reader/editor
// (htmlpdf) reads and sets.
using System.Drawing;

namespace SELVELOR
{
    internal static partial class tc
    {
        /// <summary>A snapshot of the control's state handed to the HTML modules (GetTerFields/SetTerFields).</summary>
        internal struct StrTerField
        {
            internal int TotalLines;
            internal int TotalFonts;
            internal int CurLine;
            internal int CurCol;
            internal int LineLen;
            internal int pfmt;
            internal int[] font;
            internal bool modified;
            internal int HilightType;
            internal int HilightBegRow;
            internal int HilightBegCol;
            internal int HilightEndRow;
            internal int HilightEndCol;
            internal int MouseX;
            internal int MouseY;
            internal int ParaCellId;
            internal int ParaSpaceBefore;
            internal int ParaSpaceAfter;
            internal int ParaSpaceBetween;
            internal bool ShowHiddenText;
            internal bool ShowParaMark;
            internal Color LinkColor;
            internal int LinkStyle;
            internal Rectangle TerWinRect;
        }

        // character styles (TerCreateFont3, SetTerCharStyle): the HTML reader's style bits
        internal const int TFCH_ULINE = 1, TFCH_BOLD = 2, TFCH_ITALIC = 4, TFCH_STRIKE = 8, TFCH_SUPSCR = 16,
            TFCH_SUBSCR = 32, TFCH_DULINE = 0x8000, TFCH_LINK = 16384, TFCH_ANCHOR = 0x10000;
        // paragraph alignment flags (TerCreateParaId flags, SetTerParaFmt): the HTML reader's ParaFlags
        internal const int TFPA_ALIGNCENTER = 1, TFPA_ALIGNRIGHT = 2, TFPA_ALIGNLEFT = 1024, TFPA_ALIGNJUSTIFY = 2048,
            TFPA_ALIGN_MASK = 3075;
        // paragraph aux flag of a form (read-only outside fields)
        internal const int TPF_READONLY = 4096;
        // form field types (ClsField.type), as the HTML reader sets them
        internal const int TFLD_TYPE_TEXT = 0, TFLD_TYPE_TEXTAREA = 4, TFLD_TYPE_PASSWORD = 7, TFLD_TYPE_CHECKBOX = 5,
            TFLD_TYPE_RADIO = 1, TFLD_TYPE_SELECT = 9, TFLD_TYPE_BUTTON = 2, TFLD_TYPE_RESET = 3;
        internal const char FORM_CELL = (char)19;           // the cell character
        internal const char FORM_LINEBREAK = (char)15;      // the line-break character (br)
        internal const int FORM_SHADING = 2000;             // shading of form paragraphs
        internal const int HTF_DD = 5;                      // list type of a definition list

        internal enum InFieldType { FT_TEXT = 1, FT_OPTION = 2 }

        internal enum SelCat { CAT_NONE = 0, CAT_TEXT = 1, CAT_PICT = 2, CAT_CELL = 3 }

        internal struct StrHyperlink
        {
            internal string text;
            internal string code;
        }
    }
}

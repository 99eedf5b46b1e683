// Written for issue 8: the records and constants of the text control that the HTML reader/editor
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

        internal struct StrHyperlink
        {
            internal string text;
            internal string code;
        }
    }
}

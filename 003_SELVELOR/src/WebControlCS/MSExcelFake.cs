/*
 * Defines option enums and a per-cell settings holder for building spreadsheets with NPOI types,
 * plus an example that drives a workbook builder. MSExcel_CellData bundles a cell's text with its
 * font size, column width, row height, bold weight, alignments, back and fore colours, a
 * CellFormat, a font, a column index and optional list settings. A ladder of constructors sets a
 * growing number of these, and properties expose each one. MSExcel_Example shows the order of
 * calls it makes on the builder: headers, then column definitions, then cells row by row with each
 * row closed by AddRow, then FillSheetData, a further sheet through AddNewSheet, and ShowExcel
 * last.
 */
using System.Drawing;
using Excel = Microsoft.Office.Interop.Excel;
using NPOI.SS.UserModel;
using System.Windows.Forms;
using NPOI.HSSF.Util;

namespace WebControlCS {
    /// <summary>
    /// RIGHT is the first member and so the enum's default value; DOWN follows it.
    /// </summary>
    public enum Direction
    {
        RIGHT, DOWN   
    }   

    /// <summary>
    /// General is the first member, so default(CellFormat) is General, the same value
    /// MSExcel_CellData starts t_Format with.
    /// </summary>
    public enum CellFormat
    {
       General,Number,Currency,Date,Text,Dollars,Percent, Txt,Accounting,AccountCurrency,DateMonthYear,DateDayMonth,GeneralNumber,DoubleNumber,Fraction,TimeHHMM,TimeHHMMSS,TimeHHMMAMPM,TimeHHMMSSAMPM
    }

    /// <summary>
    /// These style values are what the example passes to AddHeader, AddColumn and AddCellData.
    /// MSExcel_CellData stores NPOI's FontBoldWeight instead.
    /// </summary>
    public enum MSExcel_FontStyle
    {
        NORMAL, BOLD, ITALIC_BOLD, ITALIC, UNDERLINED, STRIKETHROUGH, REGULAR
    }

    /// <summary>
    /// The example passes this type to the builder, while MSExcel_CellData holds NPOI's own
    /// HorizontalAlignment.
    /// </summary>
    public enum MSExcel_HAlignment
    {
        CENTER,LEFT,RIGHT,JUSTIFY
    }

    /// <summary>
    /// CENTER is the first member and so the default value.
    /// </summary>
    public enum MSExcel_VAlignment
    {
        CENTER, TOP, BOTTOM
    }

    /// <summary>
    /// Holds the text and formatting for one cell. It is a plain mutable holder, so every setting
    /// can be changed after construction through its property.
    /// </summary>
    public class MSExcel_CellData
    {
        /// <summary>
        /// The initializers below run before every constructor body, so a constructor that doesn't
        /// assign a field leaves it at the value given here.
        /// </summary>
        string t_CellValue = "";
        short t_FontSize = 10;
        int t_ColumnWith = 10;
        int t_RowHeight = 15;
        /// <summary>
        /// Normal weight unless a constructor with a FontStyle argument or the FontStyle property
        /// changes it.
        /// </summary>
        NPOI.SS.UserModel.FontBoldWeight t_FontStyle= FontBoldWeight.Normal;
        /// <summary>
        /// Has no initializer, so only the parameterless constructor, the constructors that take an
        /// alignment and the property set it; otherwise it holds the enum's default value.
        /// </summary>
        NPOI.SS.UserModel.HorizontalAlignment t_ha;
        /// <summary>
        /// Justify is the value kept by every constructor that takes a value but no vertical
        /// alignment; the parameterless constructor overwrites it with Center.
        /// </summary>
        NPOI.SS.UserModel.VerticalAlignment t_va= VerticalAlignment.Justify;
        /// <summary>
        /// Back colour, exposed as BackColour; white by default.
        /// </summary>
        NPOI.SS.UserModel.IndexedColors t_FC=NPOI.SS.UserModel.IndexedColors.White;
        /// <summary>
        /// Fore colour, exposed as ForColour; black by default.
        /// </summary>
        NPOI.SS.UserModel.IndexedColors t_Colour = NPOI.SS.UserModel.IndexedColors.Black;        
        CellFormat t_Format=CellFormat.General;
        /// <summary>
        /// Only the parameterless constructor and the constructor taking a font set this, so the
        /// others leave it at its default value.
        /// </summary>
        SysFontName t_Font;
        int t_ColIndex = 0;
        bool t_IsList = false;
        /// <summary>
        /// Stays null until ListItemCollection is assigned, and no constructor sets it, so readers
        /// must allow for null even when IsList is true.
        /// </summary>
        string[] t_ListColl=null;
        int t_IsCompanyOrAddress = 0; // = 0 Nothing, 1 = Company Name, 2= Address

    /// <summary>
    /// Resets each field to a value, with Center in place of the Justify initializer for t_va and
    /// an explicit font. The other constructors don't chain to this one, so an object built with
    /// only a value keeps Justify and the font's default.
    /// </summary>
    public MSExcel_CellData()
        {
           t_CellValue = "";
           t_FontSize = 10;
           t_ColumnWith = 10;
           t_RowHeight = 15;
           t_FontStyle = NPOI.SS.UserModel.FontBoldWeight.Normal;
           t_ha = NPOI.SS.UserModel.HorizontalAlignment.General;
           t_va = NPOI.SS.UserModel.VerticalAlignment.Center;
           t_FC = NPOI.SS.UserModel.IndexedColors.White;
           t_Colour = NPOI.SS.UserModel.IndexedColors.Black;
           t_Format = CellFormat.General;
           t_Font = SysFontName.Arial;
           t_ColIndex = 0;
            t_IsList = false;
            t_IsCompanyOrAddress = 0;
        }
        public int IsCompanyOrAddress
        {
            get { return t_IsCompanyOrAddress; }
            set { t_IsCompanyOrAddress = value; }
        }
        /// <summary>
        /// Returns the stored array itself, not a copy, so changes a caller makes to its items show
        /// through here.
        /// </summary>
        public string [] ListItemCollection
        {
            get { return t_ListColl; }
            set { t_ListColl = value; }
        }
        /// <summary>
        /// Set on its own: assigning ListItemCollection does not turn this on, and turning it on
        /// does not create a list.
        /// </summary>
        public bool IsList
        {
            get {return t_IsList;}
            set {t_IsList=value;}
        }
        /// <summary>
        /// Sets only the text; every other field keeps its initializer. For example, new
        /// MSExcel_CellData("x") has FontSize 10, ColumnWith 10, RowHeight 15, vVerticalAlignment
        /// Justify and ColumnIndex 0.
        /// </summary>
        public MSExcel_CellData(string CellValue)
        {
            t_CellValue = CellValue;
        }
        /// <summary>
        /// Each larger constructor repeats the previous one's assignments and adds one more
        /// parameter, always in the order value, size, width, weight, horizontal, vertical, back,
        /// fore, format, font, row height, column index.
        /// </summary>
        public MSExcel_CellData(string CellValue, short FontSize)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
        }
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
        }
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
        }
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle,
            NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
        }

        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle,
            NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment, NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
        }
        /// <summary>
        /// The first constructor that sets the back colour; the fore colour stays black until the
        /// next overload or ForColour sets it.
        /// </summary>
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle,
            NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment, NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment,
            NPOI.SS.UserModel.IndexedColors BackColour)
        {
           t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
        }
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle,
            NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment, NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment,
            NPOI.SS.UserModel.IndexedColors BackColour, NPOI.SS.UserModel.IndexedColors ForColour)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
            t_Colour = ForColour;
        }
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle, NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment,
            NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment, NPOI.SS.UserModel.IndexedColors BackColour, NPOI.SS.UserModel.IndexedColors ForColour, CellFormat Format)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
            t_Colour = ForColour;
            t_Format = Format;
        }
        /// <summary>
        /// The only constructor apart from the parameterless one that sets the font.
        /// </summary>
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle, NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment,
            NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment, NPOI.SS.UserModel.IndexedColors BackColour, NPOI.SS.UserModel.IndexedColors ForColour, CellFormat Format, SysFontName Font)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
            t_Colour = ForColour;
            t_Format = Format;
            t_Font = Font;

        }

        /// <summary>
        /// Row height comes after the font, so setting it through a constructor means passing all
        /// ten earlier arguments as well.
        /// </summary>
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle, NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment,
            NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment, NPOI.SS.UserModel.IndexedColors BackColour, NPOI.SS.UserModel.IndexedColors ForColour, CellFormat Format, SysFontName Font,
            int RowHeight)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
            t_Colour = ForColour;
            t_Format = Format;
            t_Font = Font;
            t_RowHeight = RowHeight;

        }

        /// <summary>
        /// The full form: every field except the list settings and IsCompanyOrAddress, which only
        /// their properties set.
        /// </summary>
        public MSExcel_CellData(string CellValue, short FontSize, int ColumnWith, NPOI.SS.UserModel.FontBoldWeight FontStyle, NPOI.SS.UserModel.HorizontalAlignment Horizontal_Alignment,
            NPOI.SS.UserModel.VerticalAlignment Vertical_Alignment, NPOI.SS.UserModel.IndexedColors BackColour, NPOI.SS.UserModel.IndexedColors ForColour, CellFormat Format, SysFontName Font,
            int RowHeight, int tColIndex)
        {
            t_CellValue = CellValue;
            t_FontSize = FontSize;
            t_ColumnWith = ColumnWith;
            t_FontStyle = FontStyle;
            t_ha = Horizontal_Alignment;
            t_va = Vertical_Alignment;
            t_FC = BackColour;
            t_Colour = ForColour;
            t_Format = Format;
            t_Font = Font;
            t_RowHeight = RowHeight;
            t_ColIndex = tColIndex;
        }
        /// <summary>
        /// Zero unless given through the last constructor or this setter.
        /// </summary>
        public int ColumnIndex
        {
            get { return t_ColIndex; }
            set { t_ColIndex = value; }
        }
        public int RowHeight
        {
            get { return t_RowHeight; }
            set { t_RowHeight = value; }
        }
       
        public string CellValue
        {
            get { return t_CellValue; }
            set { t_CellValue = value; }
        }
        public short FontSize
        {
            get { return t_FontSize; }
            set { t_FontSize = value; }
        }
        public int ColumnWith
        {
            get { return t_ColumnWith; }
            set { t_ColumnWith = value; }
        }
        public NPOI.SS.UserModel.FontBoldWeight FontStyle
        {
            get { return t_FontStyle; }
            set { t_FontStyle = value; }
        }
            
        public NPOI.SS.UserModel.HorizontalAlignment hHorizontalAlignment
        {
            get { return t_ha; }
            set { t_ha = value; }
        }
        public NPOI.SS.UserModel.VerticalAlignment vVerticalAlignment
        {
            get { return t_va; }
            set { t_va = value; }
        }
        /// <summary>
        /// Reads and writes t_FC, which the constructors receive as their BackColour argument.
        /// </summary>
        public NPOI.SS.UserModel.IndexedColors BackColour
        {
            get { return t_FC; }
            set { t_FC = value; }
        }
        /// <summary>
        /// Reads and writes t_Colour, which the constructors receive as ForColour.
        /// </summary>
        public NPOI.SS.UserModel.IndexedColors ForColour
        {
            get { return t_Colour; }
            set { t_Colour = value; }
        }
        public CellFormat Format
        {
            get { return t_Format; }
            set { t_Format = value; }
        }
        public SysFontName Font
        {
            get { return t_Font; }
            set { t_Font = value; }
        }
    }

    /// <summary>
    /// Shows the call sequence used with MSExcel to build a two-sheet workbook and open it.
    /// </summary>
    public class MSExcel_Example
    {
        public void Use()
        {
            // The string given here names the builder's starting sheet, which the first half of
            // this method fills.
            WebControlCS.MSExcel Xl = new MSExcel("Test");
            // Two header lines are added before any columns; the final arguments 1 and 2 differ
            // between them and are passed as given.
            Xl.AddHeader("Test Header", 16, 16, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.White, SysFontName.MSSansSerif, 1);
            Xl.AddHeader("Sub Test Header", 13, 13, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.White, SysFontName.MSSansSerif, 2);


            // Five column definitions, A to E, come before any cell data; each call passes a
            // column name and a second argument that rises from 10 to 50 across them.
            Xl.AddColumn("A", 10, 12, 12, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.White, NPOI.SS.UserModel.IndexedColors.Grey40Percent, SysFontName.MSSansSerif);
            Xl.AddColumn("B", 20, 12, 12, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.White, NPOI.SS.UserModel.IndexedColors.Grey40Percent, SysFontName.MSSansSerif);
            Xl.AddColumn("C", 30, 12, 12, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.White, NPOI.SS.UserModel.IndexedColors.Grey40Percent, SysFontName.MSSansSerif);
            Xl.AddColumn("D", 40, 12, 12, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.White, NPOI.SS.UserModel.IndexedColors.Grey40Percent, SysFontName.MSSansSerif);
            Xl.AddColumn("E", 50, 12, 12, MSExcel_HAlignment.CENTER, MSExcel_FontStyle.BOLD, NPOI.SS.UserModel.IndexedColors.White, NPOI.SS.UserModel.IndexedColors.Grey40Percent, SysFontName.MSSansSerif);
            /* A1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* B1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* C1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* D1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* E1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            // Cells are added left to right as the A1 to E1 markers show, and AddRow follows each
            // group of five, including the last row before FillSheetData.
            Xl.AddRow();
            /* A2 */
            Xl.AddCellData("22", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* B2 */
            Xl.AddCellData("33", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* C2 */
            Xl.AddCellData("44", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* D2 */
            Xl.AddCellData("55", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* E2 */
            Xl.AddCellData("66", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);

            Xl.AddRow();
            // Called once the rows for the first sheet are complete and before AddNewSheet starts
            // the next one.
            Xl.FillSheetData();

            // The second sheet gets cell rows only; the example makes no AddHeader or AddColumn
            // calls for it.
            Xl.AddNewSheet("rrrr");
            /* A1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* B1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* C1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* D1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* E1 */
            Xl.AddCellData("11", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            Xl.AddRow();
            /* A2 */
            Xl.AddCellData("22", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* B2 */
            Xl.AddCellData("33", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* C2 */
            Xl.AddCellData("44", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* D2 */
            Xl.AddCellData("55", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);
            /* E2 */
            Xl.AddCellData("66", MSExcel_HAlignment.RIGHT, MSExcel_FontStyle.NORMAL, CellFormat.General, NPOI.SS.UserModel.IndexedColors.Black, NPOI.SS.UserModel.IndexedColors.Aqua, SysFontName.MSSansSerif);

            Xl.AddRow();
            // Repeats the same close of rows and fill step for the second sheet.
            Xl.FillSheetData();
            // Called once, after both sheets have been filled.
            Xl.ShowExcel();
        }
    }
}

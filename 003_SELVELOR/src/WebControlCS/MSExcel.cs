/*
 * Builds an .xls workbook with NPOI from report content queued in memory, then lets the user save
 * it through a Windows Forms dialog. Callers queue title rows, special text, column headings and
 * data cells with the Add methods, and close each data row with AddRow. FillSheetData then writes
 * everything to the current sheet from row 0 downward in this order: titles tagged 1, titles
 * tagged 2, the special-text row, the heading row, the data rows, and finally the column widths.
 * CreateStyles turns each cell's font, colour and alignment settings into a cell style that is
 * cached per look, and ShowExcel writes the workbook to a file the user picks. A sheet must exist
 * before FillSheetData runs; it comes from the named constructor, AddFirstSheet or AddNewSheet.
 */
using System;
using System.Windows.Forms;
using NPOI.SS.Util;
using NPOI.SS.UserModel;
using NPOI.HSSF.Util;
using NPOI.HSSF.UserModel;
using NPOI.Util;
using System.Collections.Generic;
using System.IO;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;


namespace WebControlCS
{
    /// <summary>
    /// Holds one workbook and one current sheet. The queued lists outlive a sheet change unless a
    /// reset method clears them, so the same content can be written to several sheets.
    /// </summary>
    public class MSExcel
    {
        /// <summary>
        /// Queued titles. FillSheetData writes only entries whose IsCompanyOrAddress is 1 or 2,
        /// each on its own row merged across the headings; entries with any other tag are never
        /// written.
        /// </summary>
        private List<MSExcel_CellData> HeaderList;
        /// <summary>
        /// Entries for the single special-text row above the headings; each carries a one-based
        /// column number in its ColumnIndex.
        /// </summary>
        private List<MSExcel_CellData> SpecialTextList;
        /// <summary>
        /// Column headings, one per column. Their count sets how far titles are merged, and their
        /// ColumnWith values set the column widths; when the list is empty FillSheetData writes
        /// nothing.
        /// </summary>
        private List<MSExcel_CellData> ColumnList;
        /// <summary>
        /// Cells of the data row being built; AddRow moves this list into RowData and starts a new
        /// one.
        /// </summary>
        private List<MSExcel_CellData> DataList;
        /// <summary>
        /// Finished data rows, in the order AddRow was called.
        /// </summary>
        private List<List<MSExcel_CellData>> RowData;
        /// <summary>
        /// Write cursor for FillSheetData. It is reset to 0 at the start of every fill, so each
        /// fill writes from the top of the current sheet.
        /// </summary>
        private int RowIndex;
        private int ColumnIndex;

        /// <summary>
        /// Owns every sheet, style, font and format made by this class; ShowExcel writes it out
        /// whole.
        /// </summary>
        private HSSFWorkbook hssfworkbook;
        /// <summary>
        /// Sheet that FillSheetData writes to, which is the latest one created. The parameterless
        /// constructor leaves it null.
        /// </summary>
        private ISheet sheet;

        /// <summary>
        /// The style and font last made for each kind of cell, and one data format per kind.
        /// CreateStyles makes a style and font for each look the first time it is asked for and keeps
        /// them in StylesByLook, so the workbook's style count grows with the looks, not the cells,
        /// which matters because the .xls format caps the number of cell styles. H is used for
        /// titles, S for special text, C for column headings, and D_L, D_R and D_D for text, numeric
        /// and date data cells.
        /// </summary>
        private ICellStyle styleH;
        private IFont fontH;
        private IDataFormat exDFH;

        private ICellStyle styleS;
        private IFont fontS;
        private IDataFormat exDFS;

        private ICellStyle styleC;
        private IFont fontC;
        private IDataFormat exDFC;

        private ICellStyle styleD_L;
        private IFont fontD_L;
        private IDataFormat exDFD_L;

        private ICellStyle styleD_R;
        private IFont fontD_R;
        private IDataFormat exDFD_R;

        private ICellStyle styleD_D;
        private IFont fontD_D;
        private IDataFormat exDFD_D;

        /// <summary>
        /// Keyed by the look string built in CreateStyles. It spans the whole workbook, so cells on
        /// different sheets with the same look share one style.
        /// </summary>
        private Dictionary<string, ICellStyle> StylesByLook = new Dictionary<string, ICellStyle>();
        
        /// <summary>
        /// The parameterless constructor copies this into the summary Subject while the object is
        /// being built, so the value stored there is the initial one; setting FileVersion
        /// afterwards does not change the summary.
        /// </summary>
        string fver = "1.0";
        public string FileVersion
        {
            get { return fver; }
            set { fver = value; }
        }

        /// <summary>
        /// Sets up the workbook, the document summaries and empty lists but creates no sheet, so
        /// AddFirstSheet or AddNewSheet must run before FillSheetData.
        /// </summary>
        public MSExcel()
        {
            RowIndex = 0;
            ColumnIndex = 0;
            hssfworkbook = new HSSFWorkbook();
            // Each kind gets a style, font and data format up front; CreateStyles assigns newly
            // created objects to these fields whenever it builds a style for a look not seen
            // before.
            styleH = hssfworkbook.CreateCellStyle();
            fontH = hssfworkbook.CreateFont();
            exDFH = hssfworkbook.CreateDataFormat();

            styleS = hssfworkbook.CreateCellStyle();
            fontS = hssfworkbook.CreateFont();
            exDFS = hssfworkbook.CreateDataFormat();

            styleC = hssfworkbook.CreateCellStyle();
            fontC = hssfworkbook.CreateFont();
            exDFC = hssfworkbook.CreateDataFormat();

            styleD_L = hssfworkbook.CreateCellStyle();
            fontD_L = hssfworkbook.CreateFont();
            exDFD_L = hssfworkbook.CreateDataFormat();

            styleD_R = hssfworkbook.CreateCellStyle();
            fontD_R = hssfworkbook.CreateFont();
            exDFD_R = hssfworkbook.CreateDataFormat();

            styleD_D = hssfworkbook.CreateCellStyle();
            fontD_D = hssfworkbook.CreateFont();
            exDFD_D = hssfworkbook.CreateDataFormat();

            // Company and Subject go into the workbook's summary property streams, which
            // spreadsheet programs show as file properties.
            NPOI.HPSF.DocumentSummaryInformation dsi = NPOI.HPSF.PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "Brasatia Galretec Pvt.Ltd.";
            hssfworkbook.DocumentSummaryInformation = dsi;

            NPOI.HPSF.SummaryInformation si = NPOI.HPSF.PropertySetFactory.CreateSummaryInformation();
            si.Subject = FileVersion;

            hssfworkbook.SummaryInformation = si;
            HeaderList = new List<MSExcel_CellData>();
            SpecialTextList = new List<MSExcel_CellData>();
            ColumnList = new List<MSExcel_CellData>();
            DataList = new List<MSExcel_CellData>();
            RowData = new List<List<MSExcel_CellData>>();
        }
        /// <summary>
        /// Same setup as the parameterless constructor, except that the summary Subject is fixed
        /// and the first sheet is created, so FillSheetData can run right away.
        /// </summary>
        public MSExcel(string SheetName)
        {
            RowIndex = 0;
            ColumnIndex = 0;
            hssfworkbook = new HSSFWorkbook();
            styleH = hssfworkbook.CreateCellStyle();
            fontH = hssfworkbook.CreateFont();
            exDFH = hssfworkbook.CreateDataFormat();

            styleS = hssfworkbook.CreateCellStyle();
            fontS = hssfworkbook.CreateFont();
            exDFS = hssfworkbook.CreateDataFormat();

            styleC = hssfworkbook.CreateCellStyle();
            fontC = hssfworkbook.CreateFont();
            exDFC = hssfworkbook.CreateDataFormat();

            styleD_L = hssfworkbook.CreateCellStyle();
            fontD_L = hssfworkbook.CreateFont();
            exDFD_L = hssfworkbook.CreateDataFormat();

            styleD_R = hssfworkbook.CreateCellStyle();
            fontD_R = hssfworkbook.CreateFont();
            exDFD_R = hssfworkbook.CreateDataFormat();

            styleD_D = hssfworkbook.CreateCellStyle();
            fontD_D = hssfworkbook.CreateFont();
            exDFD_D = hssfworkbook.CreateDataFormat();

            NPOI.HPSF.DocumentSummaryInformation dsi = NPOI.HPSF.PropertySetFactory.CreateDocumentSummaryInformation();
            dsi.Company = "Brasatia Galretec Pvt.Ltd.";
            hssfworkbook.DocumentSummaryInformation = dsi;

            NPOI.HPSF.SummaryInformation si = NPOI.HPSF.PropertySetFactory.CreateSummaryInformation();
            si.Subject = "Excel Report";

            hssfworkbook.SummaryInformation = si;
            sheet = hssfworkbook.CreateSheet(SheetName);
            // Every sheet made by this class prints in landscape, fitted to the page and centred
            // horizontally.
            IPrintSetup printSetup = sheet.PrintSetup;
            printSetup.Landscape = true;

            sheet.FitToPage = true;
            sheet.HorizontallyCenter = true;
            HeaderList = new List<MSExcel_CellData>();
            SpecialTextList = new List<MSExcel_CellData>();
            ColumnList = new List<MSExcel_CellData>();
            DataList = new List<MSExcel_CellData>();
            RowData = new List<List<MSExcel_CellData>>();
        }


        /// <summary>
        /// Drops all queued titles; headings, special text and data stay queued.
        /// </summary>
        public void AddNewHeader()
        {
            HeaderList = new List<MSExcel_CellData>();
        }
        /// <summary>
        /// Starts a new table: clears headings, special text, the current row and the finished
        /// rows, while keeping the titles, the current sheet and the write cursor.
        /// </summary>
        public void AddNewColumn()
        {
            ColumnList = new List<MSExcel_CellData>();
            SpecialTextList = new List<MSExcel_CellData>();
            DataList = new List<MSExcel_CellData>();
            RowData = new List<List<MSExcel_CellData>>();
        }
        /// <summary>
        /// Creates a sheet and makes it current without touching the queued lists or the cursor; it
        /// pairs with the parameterless constructor, which creates no sheet. NPOI refuses a sheet
        /// name already used in the workbook.
        /// </summary>
        public void AddFirstSheet(string SheetName)
        {
            sheet = hssfworkbook.CreateSheet(SheetName);
            IPrintSetup printSetup = sheet.PrintSetup;
            printSetup.Landscape = true;

            sheet.FitToPage = true;
            sheet.HorizontallyCenter = true;
        }

        /// <summary>
        /// Moves output to a new sheet and resets the cursor, special text, the current row and the
        /// finished rows. Titles and headings are kept, so the next FillSheetData repeats them on
        /// the new sheet unless they are replaced.
        /// </summary>
        public void AddNewSheet(string SheetName)
        {
            sheet = hssfworkbook.CreateSheet(SheetName);
            IPrintSetup printSetup = sheet.PrintSetup;
            printSetup.Landscape = true;

            sheet.FitToPage = true;
            sheet.HorizontallyCenter = true;
            RowIndex = 0;
            ColumnIndex = 0;
            SpecialTextList = new List<MSExcel_CellData>();
            DataList = new List<MSExcel_CellData>();
            RowData = new List<List<MSExcel_CellData>>();
        }
        /// <summary>
        /// Appends a bold title; size, row height, colours and alignment keep whatever
        /// MSExcel_CellData holds by default. Unlike the five-argument overload, it never replaces
        /// an existing title with the same tag.
        /// </summary>
        public void AddHeader(string CellValue, SysFontName Font, int IsCompanyOrAddress)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.FontStyle = FontBoldWeight.Bold;
            ObjData.Font = Font;
            ObjData.IsCompanyOrAddress = IsCompanyOrAddress;
            HeaderList.Add(ObjData);
        }
        /// <summary>
        /// Replaces the first queued title that has the same IsCompanyOrAddress tag, or appends
        /// when none matches. The new entry always goes to the end, so with [A(1), B(2), C(1)],
        /// adding D tagged 1 gives [B, C, D], and the title rows come out as C, D, then B.
        /// </summary>
        public void AddHeader(string CellValue, int FontSize, MSExcel_HAlignment HA, SysFontName Font, int IsCompanyOrAddress)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.FontSize =Convert.ToInt16(FontSize);
            ObjData.Font = Font;
            ObjData.IsCompanyOrAddress = IsCompanyOrAddress;
            // An alignment outside the four values handled here leaves hHorizontalAlignment at its
            // default.
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            ObjData.FontStyle = FontBoldWeight.Bold;
            int cnt = 0;
            bool ifExist=false;
            // cnt stops at the index of the first match; when nothing matches the loop runs out
            // with ifExist false and cnt is not used.
            foreach (MSExcel_CellData MExl in HeaderList)
            {
                if (MExl.IsCompanyOrAddress == IsCompanyOrAddress)
                {
                    ifExist = true;
                    break;
                }
                cnt++;
            }
            if (ifExist)
            {
                HeaderList.RemoveAt(cnt);
            }
            HeaderList.Add(ObjData);
        }
        /// <summary>
        /// Appends a title with every setting given, with no replacement by tag; RowHeight becomes
        /// the row height in points when the title is written.
        /// </summary>
        public void AddHeader(string CellValue, int RowHeight, int FontSize, MSExcel_HAlignment HA, MSExcel_FontStyle FS, IndexedColors ForColour, IndexedColors BackColour, SysFontName Font, int IsCompanyOrAddress)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.RowHeight = RowHeight;
            ObjData.FontSize = Convert.ToInt16(FontSize);
            ObjData.Font = Font;
            ObjData.IsCompanyOrAddress = IsCompanyOrAddress;
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            if (FS == MSExcel_FontStyle.BOLD)
            {
                ObjData.FontStyle = FontBoldWeight.Bold;
            }
            else if (FS == MSExcel_FontStyle.REGULAR)
            {
                ObjData.FontStyle = FontBoldWeight.Normal;
            }
            ObjData.ForColour = ForColour;
            ObjData.BackColour = BackColour;
            HeaderList.Add(ObjData);
        }
        /// <summary>
        /// Queues bold 8-point special text. colIndex is one-based, so 1 puts the text in column A.
        /// </summary>
        public void AddSpecialText(int colIndex, string CellValue,SysFontName Font )
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.FontStyle = FontBoldWeight.Bold;
            ObjData.ColumnIndex = colIndex;
            ObjData.FontSize = 8;
            ObjData.Font = Font;
            SpecialTextList.Add(ObjData);
        }
        /// <summary>
        /// Same as above, with the size and alignment given; the text stays bold.
        /// </summary>
        public void AddSpecialText(int colIndex, string CellValue, int FontSize, MSExcel_HAlignment HA,SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.FontSize = Convert.ToInt16(FontSize);
            ObjData.ColumnIndex = colIndex;
            ObjData.Font = Font;
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            ObjData.FontStyle = FontBoldWeight.Bold;
            SpecialTextList.Add(ObjData);
        }
        /// <summary>
        /// Queues special text with every setting given. All special-text entries share one row, so
        /// the RowHeight of the last entry is the one that sticks.
        /// </summary>
        public void AddSpecialText(int colIndex, string CellValue, int RowHeight,int FontSize, MSExcel_HAlignment HA,  MSExcel_FontStyle FS, IndexedColors ForColour, IndexedColors BackColour,SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.RowHeight = RowHeight;
            ObjData.FontSize = Convert.ToInt16(FontSize);
            ObjData.Font = Font;
            ObjData.ColumnIndex = colIndex;
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            if (FS == MSExcel_FontStyle.BOLD)
            {
                ObjData.FontStyle = FontBoldWeight.Bold;
            }
            else if (FS == MSExcel_FontStyle.REGULAR)
            {
                ObjData.FontStyle = FontBoldWeight.Normal;
            }
            ObjData.ForColour = ForColour;
            ObjData.BackColour = BackColour;
            SpecialTextList.Add(ObjData);
        }
        /// <summary>
        /// Queues a heading in white bold text on a 40% grey fill; its width stays at the
        /// ColumnWith default of MSExcel_CellData.
        /// </summary>
        public void AddColumn(string CellValue, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.FontStyle = FontBoldWeight.Bold;
            ObjData.ForColour = IndexedColors.White;
            ObjData.BackColour = IndexedColors.Grey40Percent;
            ObjData.Font = Font;
            ColumnList.Add(ObjData);
        }
        /// <summary>
        /// ColumnWith is in characters; FillSheetData multiplies it by 256 when it sets the column
        /// width.
        /// </summary>
        public void AddColumn(string CellValue, int ColumnWith, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.ColumnWith = ColumnWith;
            ObjData.FontStyle = FontBoldWeight.Bold;
            ObjData.ForColour = IndexedColors.White;
            ObjData.BackColour = IndexedColors.Grey40Percent;
            ObjData.Font = Font;
            ColumnList.Add(ObjData);
        }
        /// <summary>
        /// Queues a heading with every setting given; headings are laid out left to right in call
        /// order, starting at column A.
        /// </summary>
        public void AddColumn(string CellValue, int ColumnWith, int RowHeight, int FontSize, MSExcel_HAlignment HA, MSExcel_FontStyle FS, IndexedColors ForColour, IndexedColors BackColour, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.RowHeight = RowHeight;
            ObjData.FontSize = Convert.ToInt16(FontSize);
            ObjData.ColumnWith = ColumnWith;
            ObjData.Font = Font;
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            if (FS == MSExcel_FontStyle.BOLD)
            {
                ObjData.FontStyle = FontBoldWeight.Bold;
            }
            else if (FS == MSExcel_FontStyle.REGULAR)
            {
                ObjData.FontStyle = FontBoldWeight.Normal;
            }
            ObjData.ForColour = ForColour;
            ObjData.BackColour = BackColour;
            ColumnList.Add(ObjData);
        }
        /// <summary>
        /// Queues a cell in the current row. Cells of a row are written left to right in call
        /// order, starting at column A.
        /// </summary>
        public void AddCellData(string CellValue, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.Font = Font;
            DataList.Add(ObjData);
        }
        /// <summary>
        /// With IsListm true, FillSheetData attaches a drop-down validation to this cell offering
        /// the listItem values; the cell itself shows CellValue.
        /// </summary>
        public void AddCellData(string CellValue, bool IsListm, string[] listItem, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.IsList = IsListm;
            ObjData.ListItemCollection = listItem;
            ObjData.Font = Font;
            DataList.Add(ObjData);
        }

        public void AddCellData(string CellValue, CellFormat Format, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.Format = Format;
            ObjData.Font = Font;
            DataList.Add(ObjData);
        }
        /// <summary>
        /// Colours and weight take effect in the written cell, but the alignment of a data cell
        /// comes from CreateStyles: right for values that read as numbers or dates, left otherwise.
        /// </summary>
        public void AddCellData(string CellValue, MSExcel_HAlignment HA, MSExcel_FontStyle FS, CellFormat Format, IndexedColors ForColour, IndexedColors BackColour, SysFontName Font)
        {
            MSExcel_CellData ObjData = new MSExcel_CellData();
            ObjData.CellValue = CellValue;
            ObjData.BackColour = BackColour;
            ObjData.ForColour = ForColour;
            ObjData.Format = Format;
            ObjData.Font = Font;
            if (HA == MSExcel_HAlignment.CENTER)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Center;
            }
            else if (HA == MSExcel_HAlignment.JUSTIFY)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Justify;
            }
            else if (HA == MSExcel_HAlignment.LEFT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Left;
            }
            else if (HA == MSExcel_HAlignment.RIGHT)
            {
                ObjData.hHorizontalAlignment = HorizontalAlignment.Right;
            }
            if (FS == MSExcel_FontStyle.BOLD)
            {
                ObjData.FontStyle = FontBoldWeight.Bold;
            }
            else if (FS == MSExcel_FontStyle.REGULAR)
            {
                ObjData.FontStyle = FontBoldWeight.Normal;
            }
            DataList.Add(ObjData);
        }
        /// <summary>
        /// Closes the current row by moving the list object itself into RowData and starting a new
        /// one, so later AddCellData calls cannot change a finished row. Cells queued after the
        /// last AddRow are not written, and an AddRow with no cells produces an empty sheet row.
        /// </summary>
        public void AddRow()
        {
            RowData.Add(DataList);
            DataList = new List<MSExcel_CellData>();
        }

        /// <summary>
        /// Writes all queued content to the current sheet and returns true, or returns false if any
        /// step throws, including when no sheet exists yet. On failure the cursor is restored, but
        /// rows already written stay on the sheet.
        /// </summary>
        public bool FillSheetData()
        {
            bool rval=true;
            int RowIndexF = RowIndex;
            int ColIndexF = ColumnIndex;
            if (ColumnList.Count == 0)
                return true;
            try
            {
                // Every fill starts at row 0, column A, whatever earlier fills left in the cursor,
                // so a second fill on the same sheet writes over the first.
                RowIndex = 0;
                ColumnIndex = 0;
                int colCnt = ColumnList.Count;
                IRow row1;
                IRow rowHF;
                ICell cell;
                IRow row3;
                IRow row;
                MSExcel_CellData ObjData;
                // Two passes over the same list keep every title tagged 1 above every title tagged
                // 2, each group in list order.
                foreach (MSExcel_CellData val in HeaderList)
                {
                    ObjData = ((MSExcel_CellData)(val));
                    if (ObjData.IsCompanyOrAddress == 1)
                    {
                        row1 = sheet.CreateRow(RowIndex);
                        // RowHeight is applied in points.
                        row1.HeightInPoints = ObjData.RowHeight;
                        cell = row1.CreateCell(0);
                        cell.SetCellValue(ObjData.CellValue);
                        cell.CellStyle = CreateStyles(ObjData, "Title");
                        // Merges the title across every column. NPOI rows are zero-based but A1
                        // references are one-based, hence RowIndex + 1. With RowIndex 0 and 5
                        // columns this is "$A$1:$E$1". Over one column there is nothing to merge
                        // (NPOI refuses a one-cell region).
                        if (colCnt > 1)
                            sheet.AddMergedRegion(CellRangeAddress.ValueOf((("$" 
                                            + (GetAlpha(ColumnIndex) 
                                            + ("$" 
                                            + ((RowIndex + 1) 
                                            + (":$" + (GetAlpha((colCnt - 1)) + ("$" + (RowIndex + 1)))))))))));
                        RowIndex++;
                    }
                }
                foreach (MSExcel_CellData val in HeaderList)
                {
                    ObjData = ((MSExcel_CellData)(val));
                    if (ObjData.IsCompanyOrAddress == 2)
                    {
                        rowHF = sheet.CreateRow(RowIndex);
                        rowHF.HeightInPoints = ObjData.RowHeight;
                        cell = rowHF.CreateCell(0);
                        cell.SetCellValue(ObjData.CellValue);
                        cell.CellStyle = CreateStyles(ObjData, "Title");
                        if (colCnt > 1)
                            sheet.AddMergedRegion(CellRangeAddress.ValueOf((("$" 
                                            + (GetAlpha(ColumnIndex) 
                                            + ("$" 
                                            + ((RowIndex + 1) 
                                            + (":$" + (GetAlpha((colCnt - 1)) + ("$" + (RowIndex + 1)))))))))));
                        RowIndex++;
                    }
                }
                // All special text goes into one row; the height is set again for each entry, so
                // the last entry's RowHeight is the one that stays.
                if (SpecialTextList.Count > 0)
                {
                    row = sheet.CreateRow(RowIndex);
                    foreach (MSExcel_CellData val in SpecialTextList)
                    {
                        ObjData = ((MSExcel_CellData)(val));
                        row.HeightInPoints = ObjData.RowHeight;
                        // The stored column is one-based: colIndex 3 creates the cell at index 2,
                        // which is column C.
                        cell = row.CreateCell((ObjData.ColumnIndex - 1));
                        cell.SetCellValue(ObjData.CellValue);
                        cell.CellStyle = CreateStyles(ObjData, "SpecialText");
                    }
                    RowIndex++;
                }
                if (ColumnList.Count > 0)
                {
                    // ColumnIndex is still 0 here, so headings fill A, B, C and so on; after the
                    // loop it equals the number of headings. As with special text, the last
                    // heading's RowHeight sets the row height.
                    row3 = sheet.CreateRow(RowIndex);
                    foreach (MSExcel_CellData val in ColumnList)
                    {
                        ObjData = ((MSExcel_CellData)(val));
                        cell = row3.CreateCell(ColumnIndex);
                        row3.HeightInPoints = ObjData.RowHeight;
                        cell.SetCellValue(ObjData.CellValue);
                        cell.CellStyle = CreateStyles(ObjData, "Column");
                        ColumnIndex++;
                    }
                    RowIndex++;
                }
                if (RowData.Count > 0)
                {
                    foreach (List<MSExcel_CellData> val in RowData)
                    {
                        // Each data row restarts at column A. A row with more cells than there are
                        // headings runs past the last heading column.
                        ColumnIndex = 0;
                        IRow rowD = null;
                        rowD = sheet.CreateRow(RowIndex);
                        ICell cellD;
                        foreach (MSExcel_CellData val1 in val)
                        {
                            ObjData = ((MSExcel_CellData)(val1));
                            if (ObjData.IsList == true)
                            {
                                cellD = null;
                                cellD = rowD.CreateCell(ColumnIndex);
                                cellD.SetCellValue(ObjData.CellValue);
                                cellD.CellStyle = CreateStyles(ObjData, "Data");
                                // Adds list validation so the list cell offers
                                // ListItemCollection as drop-down choices.
                                CellRangeAddressList regions = new CellRangeAddressList();
                                // A one-cell range for the current cell; with ColumnIndex 2 and
                                // RowIndex 5 the reference is "$C$6:$C$6".
                                regions.AddCellRangeAddress(CellRangeAddress.ValueOf((("$" 
                                                + (GetAlpha(ColumnIndex) 
                                                + ("$" 
                                                + ((RowIndex + 1) 
                                                + (":$" + (GetAlpha(ColumnIndex) + ("$" + (RowIndex + 1)))))))))));
                                // An explicit list constraint makes the cell offer exactly these
                                // values in a drop-down.
                                DVConstraint constraint = DVConstraint.CreateExplicitListConstraint(ObjData.ListItemCollection);
                                HSSFDataValidation dataValidate = new HSSFDataValidation(regions, constraint);
                                ((HSSFSheet)(sheet)).AddValidationData(dataValidate);
                                ColumnIndex++;
                            }
                            else
                            {
                                cellD = null;
                                cellD = rowD.CreateCell(ColumnIndex);
                                cellD.SetCellValue(ObjData.CellValue);
                                cellD.CellStyle = CreateStyles(ObjData, "Data");
                                ColumnIndex++;
                            }
                        }
                        RowIndex++;
                    }
                }
                if (ColumnList.Count > 0)
                {
                    // Widths are set once all rows are written. SetColumnWidth counts in 1/256 of
                    // a character width, so a ColumnWith of 15 becomes 3840.
                    ColumnIndex = 0;
                    foreach (MSExcel_CellData val in ColumnList)
                    {
                        ObjData = ((MSExcel_CellData)(val));
                        sheet.SetColumnWidth(ColumnIndex, (ObjData.ColumnWith * 256));
                        ColumnIndex++;
                    }
                }
            }
            catch (Exception)
            {
                rval = false;
                RowIndex = RowIndexF;
                ColumnIndex = ColIndexF;
            }
            return rval;
        }

        /// <summary>
        /// Returns the style for the requested kind and look. A cell keeps the style object it is
        /// given, so each look gets a style and font of its own, made on first use and shared by
        /// the cells that look alike. tType is matched exactly: "Title", "Column" and "Data".
        /// Anything else, including "SpecialText", gets the plain special-text style with no fill,
        /// borders or alignment.
        /// </summary>
        private ICellStyle CreateStyles(MSExcel_CellData ObjData, string tType)
        {
            // The look key joins every setting that can change the style, plus, for data cells,
            // whether the value reads as a number or a date. Two text cells with the same font,
            // size, weight, colours and alignment build the same key and get one shared style.
            string look = string.Join("|", tType, ObjData.Font, ObjData.FontSize, ObjData.FontStyle, ObjData.ForColour.Index, ObjData.BackColour.Index, ObjData.hHorizontalAlignment,
                tType == "Data" && Microsoft.VisualBasic.Information.IsNumeric(ObjData.CellValue), tType == "Data" && Microsoft.VisualBasic.Information.IsDate(ObjData.CellValue));
            ICellStyle made;
            // A cached style is returned as is; nothing is created in the workbook on a cache hit.
            if (StylesByLook.TryGetValue(look, out made))
                return made;
            // Titles get a solid fill in BackColour, vertical centring and the text format "@".
            if (tType=="Title") 
            {
                styleH = hssfworkbook.CreateCellStyle();
                fontH = hssfworkbook.CreateFont();
                fontH.FontName = GetFontName(ObjData.Font);
                fontH.FontHeightInPoints = ObjData.FontSize;
                // Boldweight takes the numeric value of the FontBoldWeight enum.
                fontH.Boldweight =(Int16)ObjData.FontStyle; 
                fontH.Color = ObjData.ForColour.Index;
                styleH.Alignment = ObjData.hHorizontalAlignment;
                styleH.VerticalAlignment = VerticalAlignment.Center;
                styleH.FillForegroundColor = ObjData.BackColour.Index;
                styleH.FillPattern = FillPattern.SolidForeground;
                styleH.SetFont(fontH);
                styleH.DataFormat = exDFH.GetFormat("@");
                return StylesByLook[look] = styleH;
            }
            else if (tType=="Column") 
            {
                // Headings wrap their text and get a medium black border on all four sides.
                styleC = hssfworkbook.CreateCellStyle();
                fontC = hssfworkbook.CreateFont();
                fontC.FontName = GetFontName(ObjData.Font);
                fontC.FontHeightInPoints = ObjData.FontSize;
                fontC.Boldweight =(Int16)ObjData.FontStyle; ;
                fontC.Color = ObjData.ForColour.Index;
                styleC.Alignment = ObjData.hHorizontalAlignment;
                styleC.VerticalAlignment = VerticalAlignment.Center;
                styleC.FillForegroundColor = ObjData.BackColour.Index;
                styleC.FillPattern = FillPattern.SolidForeground;
                styleC.SetFont(fontC);
                styleC.WrapText = true;
                styleC.BorderRight = NPOI.SS.UserModel.BorderStyle.Medium;
                styleC.RightBorderColor = IndexedColors.Black.Index;
                styleC.BorderLeft = NPOI.SS.UserModel.BorderStyle.Medium;
                styleC.LeftBorderColor = IndexedColors.Black.Index;
                styleC.BorderTop = NPOI.SS.UserModel.BorderStyle.Medium;
                styleC.TopBorderColor = IndexedColors.Black.Index;
                styleC.BorderBottom = NPOI.SS.UserModel.BorderStyle.Medium;
                styleC.BottomBorderColor = IndexedColors.Black.Index;
                styleC.DataFormat = exDFC.GetFormat(GetCellFormat(CellFormat.Txt));
                return StylesByLook[look] = styleC;
            }
            else if (tType=="Data") 
            {
                // The numeric test runs first, so a value that passes both IsNumeric and IsDate
                // gets the numeric style. Data fonts are given no height here, so they keep NPOI's
                // default font height.
                if (Microsoft.VisualBasic.Information.IsNumeric(ObjData.CellValue))
                {
                    styleD_R = hssfworkbook.CreateCellStyle();
                    fontD_R = hssfworkbook.CreateFont();
                    fontD_R.FontName = GetFontName(ObjData.Font);
                    fontD_R.Color = ObjData.ForColour.Index;
                    fontD_R.Boldweight =(Int16)ObjData.FontStyle;
                    styleD_R.Alignment = HorizontalAlignment.Right;
                    styleD_R.FillForegroundColor = ObjData.BackColour.Index;
                    styleD_R.FillPattern = FillPattern.SolidForeground;
                    styleD_R.WrapText = true;
                    styleD_R.BorderRight = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_R.RightBorderColor = IndexedColors.Black.Index;
                    styleD_R.BorderLeft = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_R.LeftBorderColor = IndexedColors.Black.Index;
                    styleD_R.BorderTop = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_R.TopBorderColor = IndexedColors.Black.Index;
                    styleD_R.BorderBottom = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_R.BottomBorderColor = IndexedColors.Black.Index;
                    // "#,##0.00" displays a numeric value of 1234.5 as 1,234.50.
                    styleD_R.DataFormat = exDFC.GetFormat(GetCellFormat(CellFormat.DoubleNumber));
                    styleD_R.SetFont(fontD_R);
                    return StylesByLook[look] = styleD_R;
                }
                else if (Microsoft.VisualBasic.Information.IsDate(ObjData.CellValue))
                {
                    styleD_D = hssfworkbook.CreateCellStyle();
                    fontD_D = hssfworkbook.CreateFont();
                    fontD_D.FontName = GetFontName(ObjData.Font);
                    fontD_D.Color = ObjData.ForColour.Index;
                    fontD_D.Boldweight =(Int16)ObjData.FontStyle; ;
                    styleD_D.Alignment = HorizontalAlignment.Right;
                    styleD_D.FillForegroundColor = ObjData.BackColour.Index;
                    styleD_D.FillPattern = FillPattern.SolidForeground;
                    styleD_D.WrapText = true;
                    styleD_D.BorderRight = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_D.RightBorderColor = IndexedColors.Black.Index;
                    styleD_D.BorderLeft = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_D.LeftBorderColor = IndexedColors.Black.Index;
                    styleD_D.BorderTop = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_D.TopBorderColor = IndexedColors.Black.Index;
                    styleD_D.BorderBottom = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_D.BottomBorderColor = IndexedColors.Black.Index;
                    // "d-mmm-yy" displays a date value as day, short month name and two-digit
                    // year.
                    styleD_D.DataFormat = exDFC.GetFormat(GetCellFormat(CellFormat.Date));
                    styleD_D.SetFont(fontD_D);
                    return StylesByLook[look] = styleD_D;
                }
                else
                {
                    // Any other value is treated as text: left-aligned with the "@" format.
                    styleD_L = hssfworkbook.CreateCellStyle();
                    fontD_L = hssfworkbook.CreateFont();
                    fontD_L.FontName = GetFontName(ObjData.Font);
                    fontD_L.Color = ObjData.ForColour.Index;
                    fontD_L.Boldweight =(Int16)ObjData.FontStyle;
                    styleD_L.Alignment = HorizontalAlignment.Left;
                    styleD_L.FillForegroundColor = ObjData.BackColour.Index;
                    styleD_L.FillPattern = FillPattern.SolidForeground;
                    styleD_L.WrapText = true;
                    styleD_L.BorderRight = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_L.RightBorderColor = IndexedColors.Black.Index;
                    styleD_L.BorderLeft = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_L.LeftBorderColor = IndexedColors.Black.Index;
                    styleD_L.BorderTop = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_L.TopBorderColor = IndexedColors.Black.Index;
                    styleD_L.BorderBottom = NPOI.SS.UserModel.BorderStyle.Medium;
                    styleD_L.BottomBorderColor = IndexedColors.Black.Index;
                    styleD_L.DataFormat = exDFC.GetFormat(GetCellFormat(CellFormat.Txt));
                    styleD_L.SetFont(fontD_L);
                    return StylesByLook[look] = styleD_L;
                }
            }
            else
            {
                // Special text and any unknown kind get a font and the text format only: no fill,
                // borders or alignment.
                styleS = hssfworkbook.CreateCellStyle();
                fontS = hssfworkbook.CreateFont();
                fontS.FontName = GetFontName(ObjData.Font);
                fontS.FontHeightInPoints = ObjData.FontSize;
                fontS.Color = ObjData.ForColour.Index;
                fontS.Boldweight =(Int16)ObjData.FontStyle;
                styleS.DataFormat = exDFS.GetFormat("@");
                styleS.SetFont(fontS);
                return StylesByLook[look] = styleS;
            }
        }
         
        /// <summary>
        /// Asks for a file name on the desktop and writes the whole workbook there as .xls;
        /// FillSheetData must already have run for the content to appear. Cancelling the dialog
        /// writes nothing, and any error is shown in a message box rather than thrown.
        /// </summary>
        public void ShowExcel()
        {
            try
            {
                SaveFileDialog fileSaveDialog = new SaveFileDialog();

                fileSaveDialog.Title = "Save Excel Report";
                fileSaveDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                fileSaveDialog.AddExtension = true;
                fileSaveDialog.DefaultExt = "*.xls";
                fileSaveDialog.Filter = "Excel File|*.xls";

                if (fileSaveDialog.ShowDialog() == DialogResult.OK)
                {
                    // FileMode.Create overwrites a file that already exists at the chosen path.
                    FileStream file = new FileStream(fileSaveDialog.FileName, FileMode.Create);
                    hssfworkbook.Write(file);
                    file.Close();
                    file.Dispose();
                    file = null;
                    MessageBox.Show("Data export successfully.");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show((ex.Message.ToString()));
            }
        }
         
        /// <summary>
        /// Maps the font choice to the family name stored in the workbook; any value not listed
        /// falls back to Times New Roman.
        /// </summary>
        public string GetFontName(SysFontName fName)
        {
            string FontN = "Times New Roman";
            if (fName == SysFontName.Arial)
            {
                FontN = "Arial";
            }
            else if (fName == SysFontName.ArialBlack)
            {
                FontN = "Arial Black";
            }
            else if (fName == SysFontName.BookmanOldStyle)
            {
                FontN = "Bookman Old Style";
            }
            else if (fName == SysFontName.ComicSansMS)
            {
                FontN = "Comic Sans MS";
            }
            else if (fName == SysFontName.Garamond)
            {
                FontN = "Garamond";
            }
            else if (fName == SysFontName.MicrosoftSansSerif)
            {
                FontN = "Microsoft Sans Serif";
            }
            else if (fName == SysFontName.MSSansSerif)
            {
                FontN = "MS Sans Serif";
            }
            else if (fName == SysFontName.MSSerif)
            {
                FontN = "MS Serif";
            }
            else if (fName == SysFontName.TimesNewRoman)
            {
                FontN = "Times New Roman";
            }
            return FontN;
        }

        /// <summary>
        /// Maps a CellFormat to an Excel number-format code, where "@" means text; any value not
        /// listed falls back to "General".
        /// </summary>
        private string GetCellFormat(CellFormat cf)
        {
            string csFormat = "General";
            if (cf == CellFormat.Accounting)
            {
                csFormat = "_($*#,##0.00_);_($*(#,##0.00);_($*\"-\"??_);_(@_)";
            }
            else if (cf == CellFormat.Currency)
            {
                csFormat = "($#,##0.00);($#,##0.00)";
            }
            else if (cf == CellFormat.Date)
            {
                csFormat = "d-mmm-yy";
            }
            else if (cf == CellFormat.DateMonthYear)
            {
                csFormat = "mmm-yy";
            }
            else if (cf == CellFormat.General)
            {
                csFormat = "General";
            }
            else if (cf == CellFormat.GeneralNumber)
            {
                csFormat = "#,##0";
            }
            else if (cf == CellFormat.Txt)
            {
                csFormat = "@";
            }
            else if (cf == CellFormat.TimeHHMM)
            {
                csFormat = "h:mm";
            }
            else if (cf == CellFormat.TimeHHMMSS)
            {
                csFormat = "h:mm:ss";
            }
            else if (cf == CellFormat.TimeHHMMAMPM)
            {
                csFormat = "h:mm AM/PM";
            }
            else if (cf == CellFormat.TimeHHMMSSAMPM)
            {
                csFormat = "h:mm:ss AM/PM";
            }
            else if (cf == CellFormat.DoubleNumber)
            {
                csFormat = "#,##0.00";
            }
            else if (cf == CellFormat.DateDayMonth)
            {
                csFormat = "d-mmm";
            }
            else if (cf == CellFormat.Number)
            {
                csFormat = "0";
            }
            else if (cf == CellFormat.Fraction)
            {
                csFormat = "# ?/?";
            }
            return csFormat;
        }
        /// <summary>
        /// Converts a zero-based column index to its letters: 0 gives A, 25 gives Z, 26 gives AA
        /// and 701 gives ZZ.
        /// </summary>
        private string GetAlpha(int i)
        {
            return GetAlpha(i, string.Empty);
        }
        private string GetAlpha(int i, string s)
        {
            // Works like base 26 but subtracts one at each step, because letter columns have no
            // zero digit. Tracing 27: 27 % 26 is 1, which gives "B"; then 27 / 26 - 1 is 0, which
            // prepends "A" to give "AB"; then 0 / 26 - 1 is -1, so the recursion ends.
            int num = i % 26;
            s = ((char)(65 + num)) + s;
            i = (i / 26) - 1;
            if (i >= 0)
            {
                return GetAlpha(i, s);
            }
            else
            {
                return s;
            }
        }

    }
}

/*
 * Builds a formatted spreadsheet report in one of two ways: by driving Excel through COM interop
 * when OfficeType is 0, or by forwarding each call to an MSExcel object held in MSExcelOpenOffice
 * for any other OfficeType. On the interop path, AddColumnText queues column captions and widths.
 * AddHeader then lays out optional company title rows, an optional special-text row and the header
 * row on sheet SheetNumber, and fixes the first data row. AddCellValue queues cells as
 * caret-separated strings, and AddData writes them as one row, decoding colour, bold and drop-down
 * list markers. The usual order is: constructor, CreateDoc, style and company settings,
 * AddColumnText, AddHeader, AddSplText, repeated AddCellValue and AddData, AddSheet for each
 * further sheet, then VisibleDoc and Dispose.
 */
using System;
using System.Collections.Generic;
using Excel=Microsoft.Office.Interop.Excel;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;

namespace WebControlCS
{
    /// <summary>
    /// All report state lives in private fields shared by the methods: the COM objects, the queued
    /// header and cell lists, the next row and sheet numbers, and the style settings. Style fields
    /// are read each time a range is formatted, so changing one affects only rows and headers
    /// written afterwards, not ones already on the sheet.
    /// </summary>
    public class MSExcelAutomation : IDisposable
    {
        /// <summary>
        /// CreateDoc is the only place app and workbook are created, and AddHeader is the only
        /// place worksheet is assigned. AddSplText, AddData and AddSheet therefore need both of
        /// those calls to have run first on the interop path.
        /// </summary>
        Excel.Application app;
        Excel.Workbook workbook;
        Excel.Worksheet worksheet;
        /// <summary>
        /// Scratch range reused by nearly every formatting step; it always holds the range set most
        /// recently, and Dispose releases only that last one.
        /// </summary>
        Excel.Range workSheet_range;
        /// <summary>
        /// Column captions, widths and formats queued by AddColumnText and read by AddHeader.
        /// AddSheet replaces it with an empty list, so each sheet needs its own AddColumnText
        /// calls.
        /// </summary>
        List<TextAndWith> HeaderItem;        
        /// <summary>
        /// Cells of the row being built, one caret-separated string per cell in column order.
        /// AddData writes them and then starts a fresh list, so cells never carry over between
        /// rows.
        /// </summary>
        ArrayList aaData;

        /// <summary>
        /// Next data row, 1-based. AddHeader sets it to the row under the header, and AddData
        /// increments it after writing each row.
        /// </summary>
        int l_row = 2;
        int l_col = 1;
        /// <summary>
        /// 1-based index into workbook.Sheets used by AddHeader to pick the sheet it writes to;
        /// AddSheet increments it after appending a sheet.
        /// </summary>
        int l_sheetNum = 1;
        /// <summary>
        /// Number of the last header column, set by AddHeader. Add borders and formats each data
        /// row from column A through this column, for example A to E when it is 5.
        /// </summary>
        int lastRange;

        /// <summary>
        /// Title and address that AddHeader writes into rows 1 and 2 when pvt_AddCompName is true;
        /// on the MSExcel path the setters push them straight out instead.
        /// </summary>
        string pvt_CompanyName = "";
        string pvt_CompanyAddress = "";
        bool pvt_AddCompName;
        bool pvt_appHBackcolor = true;

        /// <summary>
        /// Header font size. The title, address and special-text cells use it only when it is
        /// larger than their minimums of 18, 14 and 12.
        /// </summary>
        int pvt_fintSize = 9;
        int pvt_RowfintSize = 9;

        /// <summary>
        /// Excel palette index used for the fill of the header row.
        /// </summary>
        int pvt_colorIndex = 16;
        /// <summary>
        /// Used as a font colour rather than a fill. The default Black is treated as "use the
        /// built-in colours": white header text and dark blue title and address text.
        /// </summary>
        Color pvt_HBackcolor = Color.Black;
        /// <summary>
        /// Applied as the font colour of data rows, but only when mdl_RowBold is true.
        /// </summary>
        Color pvt_RowBackcolor = Color.Black;

        Color pvt_RowForcolor = Color.White;
        Color pvt_CellBackcolor = Color.White;

        /// <summary>
        /// Text and column number most recently passed to AddSplText; the writes that follow in the
        /// same call use them.
        /// </summary>
        string pvt_splTxt = "";
        bool pvt_addSplTxt = false;
        int pvt_splColl = 0;
        /// <summary>
        /// Copied into the workbook Subject property by CreateDoc and handed to the MSExcel object
        /// by the constructor.
        /// </summary>
        string fver = "1.0";
        /// <summary>
        /// Excel font name applied to every range this class formats; SetFontName keeps it in step
        /// with SetFont.
        /// </summary>
        string ExFname = "Bookman Old Style"; //Arial,Arial Black,Bookman Old Style,Comic Sans MS,Garamond,MS Sans Serif,MS Serif,Garamond,Microsoft Sans Serif,Times New Roman
        /// <summary>
        /// When true, Add makes every cell of each data row bold and colours the text with
        /// pvt_RowBackcolor.
        /// </summary>
        bool mdl_RowBold = false;

        /// <summary>
        /// Stores the enum in SetFont for the MSExcel calls and maps it to the matching Excel font
        /// name for the interop path. A value that matches none of the branches updates SetFont but
        /// leaves ExFname as it was. Because the name is read at formatting time, call this before
        /// AddHeader and AddData for it to apply to them.
        /// </summary>
        public void SetFontName(SysFontName fName)
        {
            SetFont = fName;
            if (fName == SysFontName.Arial)
            {
                ExFname = "Arial";
            }
            else if (fName == SysFontName.ArialBlack)
            {
                ExFname = "Arial Black";
            }
            else if (fName == SysFontName.BookmanOldStyle)
            {
                ExFname = "Bookman Old Style";
            }
            else if (fName == SysFontName.ComicSansMS)
            {
                ExFname = "Comic Sans MS";
            }
            else if (fName == SysFontName.Garamond)
            {
                ExFname = "Garamond";
            }
            else if (fName == SysFontName.MicrosoftSansSerif)
            {
                ExFname = "Microsoft Sans Serif";
            }
            else if (fName == SysFontName.MSSansSerif)
            {
                ExFname = "MS Sans Serif";
            }
            else if (fName == SysFontName.MSSerif)
            {
                ExFname = "MS Serif";
            }
            else if (fName == SysFontName.TimesNewRoman)
            {
                ExFname = "Times New Roman";
            }
        }

        /// <summary>
        /// Read by the constructor and by CreateDoc. A value set after construction never reaches
        /// the MSExcel object, and it reaches the workbook Subject only if it is set before
        /// CreateDoc.
        /// </summary>
        public string FileVersion
        {
            get
            {
                return (fver);
            }
            set
            {
                fver = value;
            }
        }

        /// <summary>
        /// Palette index for the header-row fill. AddHeader reads it, so set it before that call.
        /// </summary>
        public int ColorIndex
        {
            get
            {
                return (pvt_colorIndex);
            }
            set
            {
                pvt_colorIndex = value;
            }
        }

        public bool AppHeaderBackColor
        {
            get
            {
                return (pvt_appHBackcolor);
            }
            set
            {
                pvt_appHBackcolor = value;
            }
        }

        /// <summary>
        /// Turns on bold data rows in Add; the text colour then comes from RowBackColor.
        /// </summary>
        public bool RowBold
        {
            get
            {
                return mdl_RowBold;
            }
            set
            {
                mdl_RowBold = value;
            }
        }

        /// <summary>
        /// Font size Add applies to each data row from column A through the last header column.
        /// </summary>
        public int RowFontSize
        {
            get
            {
                return pvt_RowfintSize;
            }
            set
            {
                pvt_RowfintSize = value;
            }
        }

        /// <summary>
        /// Despite its name, Add uses this as the text colour of bold rows. It has no effect while
        /// RowBold is false.
        /// </summary>
        public Color RowBackColor
        {
            get
            {
                return pvt_RowBackcolor;
            }
            set
            {
                pvt_RowBackcolor = value;
            }
        }

        /// <summary>
        /// Size of the header-row text. It also acts as a floor-raising value for the title (18),
        /// address (14) and special text (12) when it is larger than those sizes.
        /// </summary>
        public int HeaderFontSize
        {
            get
            {
                return (pvt_fintSize);
            }
            set
            {
                pvt_fintSize = value;
            }
        }

        /// <summary>
        /// Stored in pvt_HBackcolor and used as the font colour of the header, title and
        /// special-text cells. Leaving it Black selects the built-in colours instead.
        /// </summary>
        public Color HeaderColor
        {
            get
            {
                return (pvt_HBackcolor);
            }
            set
            {
                pvt_HBackcolor = value;
            }
        }

        /// <summary>
        /// Set this before AddHeader. When true, AddHeader reserves a row for special text above
        /// the header row (row 3 with company rows, otherwise row 1) and moves the header and the
        /// data down by one row. The AddSplText overloads also check it before writing.
        /// </summary>
        public bool AddSpeclText
        {
            get
            {
                return pvt_addSplTxt;
            }
            set
            {
                pvt_addSplTxt = value;
            }
        } 

        /// <summary>
        /// Writes bold special text with a white fill into one cell of the reserved row: row 3 when
        /// the company name is on, otherwise row 1. On the interop path nothing is written unless
        /// AddSpeclText is true, and worksheet must already have been set by AddHeader. Other
        /// office types forward the text to AddSpecialText with the current font.
        /// </summary>
        public void AddSplText(int ColumnNo, string SplText)
        {
            if (OfficeType == 0)
            {
                // Text and column are kept in fields even when AddSpeclText is false and nothing
                // gets written.
                pvt_splTxt = SplText;
                pvt_splColl = ColumnNo;
                if (pvt_AddCompName)
                {
                    if (pvt_addSplTxt == true)
                    {
                        // The value goes into pvt_splColl, which was just set to ColumnNo, so the
                        // text cell and the formatted cell are the same.
                        worksheet.Cells[3, pvt_splColl] = pvt_splTxt;
                        worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]).HorizontalAlignment = Excel.XlHAlign.xlHAlignGeneral;
                        worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]);
                        workSheet_range.Font.Bold = true;
                        // With a DarkBlue header colour the text is set white. Any other colour,
                        // including the default Black, is used as it is.
                        if (pvt_HBackcolor != Color.DarkBlue)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();

                        // Font size is the header size but never below 12: the default 9 gives 12,
                        // while 14 stays 14.
                        if (pvt_fintSize > 12)
                            workSheet_range.Font.Size = pvt_fintSize;
                        else
                            workSheet_range.Font.Size = 12;

                        workSheet_range.Font.Name = ExFname;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]);
                        // The fill is white whatever the header fill palette index is, so this
                        // cell does not pick up the header-row colour.
                        workSheet_range.Interior.Color = Color.White.ToArgb();

                        
                    }
                }
                else
                {
                    if (pvt_addSplTxt == true)
                    {
                        // Without company rows the special text sits in row 1, directly above the
                        // header row in row 2.
                        worksheet.Cells[1, pvt_splColl] = pvt_splTxt;                        
                        worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]).HorizontalAlignment = Excel.XlHAlign.xlHAlignGeneral;
                        worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]);
                        workSheet_range.Font.Bold = true;
                        // In this layout a DarkBlue header colour stays DarkBlue, so both branches
                        // end up using the header colour itself.
                        if (pvt_HBackcolor != Color.DarkBlue)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.DarkBlue.ToArgb();

                        if (pvt_fintSize > 12)
                            workSheet_range.Font.Size = pvt_fintSize;
                        else
                            workSheet_range.Font.Size = 12;

                        workSheet_range.Font.Name = ExFname;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]);
                        workSheet_range.Interior.Color = Color.White.ToArgb();
                        
                    }
                }
            }
            else
            {
                // AddSpecialText is called only when the flag is true, the same rule the interop
                // branches apply.
                if (AddSpeclText == true)
                    MSExcelOpenOffice.AddSpecialText(ColumnNo, SplText, SetFont);
            }
        }

        /// <summary>
        /// Uses the same row placement as the two-argument overload. When IsList is true, it writes
        /// the text and attaches a drop-down validation whose choices are listItem joined with
        /// commas, and it does this even when AddSpeclText is false. When IsList is false, it
        /// behaves like the two-argument overload. The MSExcel path ignores IsList and listItem.
        /// </summary>
        public void AddSplText(int ColumnNo, string SplText,bool IsList,string [] listItem)
        {
            if (OfficeType==0)
            {
                pvt_splTxt = SplText;
                pvt_splColl = ColumnNo;
                if (pvt_AddCompName)
                {
                    // The list branch skips the AddSpeclText check and all font and fill
                    // formatting; only the value and the validation are set.
                    if (IsList== false)
                    {
                        if (pvt_addSplTxt == true)
                        {
                            worksheet.Cells[3, pvt_splColl] = pvt_splTxt;
                            worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]).HorizontalAlignment = Excel.XlHAlign.xlHAlignGeneral;
                            worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            workSheet_range = worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]);
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.DarkBlue)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();

                            if (pvt_fintSize > 12)
                                workSheet_range.Font.Size = pvt_fintSize;
                            else
                                workSheet_range.Font.Size = 12;

                            workSheet_range.Font.Name = ExFname;

                            workSheet_range = worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]);
                            workSheet_range.Interior.Color = Color.White.ToArgb();


                        }
                    }
                    else
                    {
                        worksheet.Cells[3, pvt_splColl] = pvt_splTxt;
                        // setValidation deletes any existing rule first, so calling this again on
                        // the same cell replaces the list rather than adding a second rule.
                        // Choices are separated by commas, so an item that contains a comma
                        // becomes two choices.
                        setValidation(worksheet.get_Range(worksheet.Cells[3, ColumnNo], worksheet.Cells[3, ColumnNo]), string.Join(",", listItem));
                    }
                }
                else
                {
                    // Same choice as above for the layout without company rows, which targets row
                    // 1.
                    if (IsList == false)
                    {
                        if (pvt_addSplTxt == true)
                        {
                            worksheet.Cells[1, pvt_splColl] = pvt_splTxt;
                            worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]).HorizontalAlignment = Excel.XlHAlign.xlHAlignGeneral;
                            worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            workSheet_range = worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]);
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.DarkBlue)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.DarkBlue.ToArgb();

                            if (pvt_fintSize > 12)
                                workSheet_range.Font.Size = pvt_fintSize;
                            else
                                workSheet_range.Font.Size = 12;

                            workSheet_range.Font.Name = ExFname;

                            workSheet_range = worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]);
                            workSheet_range.Interior.Color = Color.White.ToArgb();

                        }
                    }
                    else
                    {
                        worksheet.Cells[1, pvt_splColl] = pvt_splTxt;                        
                        // The list variant for row 1 mirrors the row 3 branch: the text is written
                        // and the validation attached whatever AddSpeclText holds.
                        setValidation(worksheet.get_Range(worksheet.Cells[1, ColumnNo], worksheet.Cells[1, ColumnNo]), String.Join(",",listItem));
                    }
                }
            }
            else
            {
                // Only the column and text reach the MSExcel object; IsList and listItem are not
                // passed on.
                if (AddSpeclText == true)
                    MSExcelOpenOffice.AddSpecialText(ColumnNo, SplText, SetFont);
            }
        }

        /// <summary>
        /// Writes special text into ColumnNoText of the reserved row. It merges that row from
        /// ColumnNoFromMerg to ColumnNoToMerg, fills the merged area with palette index
        /// BackColourIndex and colours its text with ForColourIndex. Centring, bold and the
        /// 12-point minimum go on the first merged cell. For example, with company rows on, From 2
        /// and To 5 give the range B3:E3. The MSExcel path uses ColumnNoFromMerg as the column and
        /// drops the colours.
        /// </summary>
        public void AddSplText(int ColumnNoText,int ColumnNoFromMerg, int ColumnNoToMerg, string SplText, int ForColourIndex, int BackColourIndex)
        {
            if (OfficeType==0)
            {
                pvt_splTxt = SplText;
                pvt_splColl = ColumnNoText;
                if (pvt_AddCompName)
                {
                    if (pvt_addSplTxt == true)
                    {
                        worksheet.Cells[3, pvt_splColl] = pvt_splTxt;
                        // Column numbers pass through GetRange, so they must lie between 1 and
                        // 208; any other number becomes column A.
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "3", GetRange(ColumnNoToMerg) + "3").Merge(Type.Missing);
                        // The white fill is overwritten straight away by the palette index on the
                        // next line.
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "3", GetRange(ColumnNoToMerg) + "3").Interior.Color = Color.White.ToArgb();
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "3", GetRange(ColumnNoToMerg) + "3").Cells.Interior.ColorIndex = BackColourIndex;
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "3", GetRange(ColumnNoToMerg) + "3").Font.ColorIndex = ForColourIndex;
                        // Alignment is set on the first cell of the merged area, which is the cell
                        // whose value a merged area displays.
                        worksheet.get_Range(worksheet.Cells[3, ColumnNoFromMerg], worksheet.Cells[3, ColumnNoFromMerg]).HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        worksheet.get_Range(worksheet.Cells[3, ColumnNoFromMerg], worksheet.Cells[3, ColumnNoFromMerg]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[3, ColumnNoFromMerg], worksheet.Cells[3, ColumnNoFromMerg]);
                        workSheet_range.Font.Bold = true;

                        if (pvt_fintSize > 12)
                            workSheet_range.Font.Size = pvt_fintSize;
                        else
                            workSheet_range.Font.Size = 12;

                        workSheet_range.Font.Name = ExFname;
                    }
                }
                else
                {
                    if (pvt_addSplTxt == true)
                    {
                        worksheet.Cells[1, pvt_splColl] = pvt_splTxt;
                        // Same merge and colour steps for row 1, used when the company rows are
                        // off.
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "1", GetRange(ColumnNoToMerg) + "1").Merge(Type.Missing);
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "1", GetRange(ColumnNoToMerg) + "1").Interior.Color = Color.White.ToArgb();
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "1", GetRange(ColumnNoToMerg) + "1").Cells.Interior.ColorIndex = BackColourIndex;
                        worksheet.get_Range(GetRange(ColumnNoFromMerg) + "1", GetRange(ColumnNoToMerg) + "1").Font.ColorIndex = ForColourIndex;
                        worksheet.get_Range(worksheet.Cells[1, ColumnNoFromMerg], worksheet.Cells[1, ColumnNoFromMerg]).HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                        worksheet.get_Range(worksheet.Cells[1, ColumnNoFromMerg], worksheet.Cells[1, ColumnNoFromMerg]).VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                        workSheet_range = worksheet.get_Range(worksheet.Cells[1, ColumnNoFromMerg], worksheet.Cells[1, ColumnNoFromMerg]);
                        workSheet_range.Font.Bold = true;

                        if (pvt_fintSize > 12)
                            workSheet_range.Font.Size = pvt_fintSize;
                        else
                            workSheet_range.Font.Size = 12;

                        workSheet_range.Font.Name = ExFname;
                    }
                }
            }
            else
            {
                // Only the first merged column is passed on; the merge span and the colour indexes
                // apply to the interop path alone.
                if (AddSpeclText == true)
                    MSExcelOpenOffice.AddSpecialText(ColumnNoFromMerg, SplText, SetFont);
            }
        }

        /// <summary>
        /// UseOfficeType 0 selects Excel interop: it resets the row, column and sheet counters and
        /// creates empty queues. Any other value creates the MSExcel helper instead, and the
        /// interop queues stay null. The adding and output methods branch on OfficeType in this
        /// same way. FileVersion is passed here, before any setter can run, so the helper receives
        /// the field's initial value.
        /// </summary>
        public MSExcelAutomation(int UseOfficeType)
        {
            OfficeType = UseOfficeType;            
            if (OfficeType==0)
            {
                l_row = 2;
                l_col = 1;
                l_sheetNum = 1;
                HeaderItem = new List<TextAndWith>();
                aaData = new ArrayList();
            }
            else
            {
                MSExcelOpenOffice = new MSExcel();
                MSExcelOpenOffice.FileVersion = FileVersion;
            }
        }

        /// <summary>
        /// Queues a plain cell as the value followed by ^0, which Add reads as "no colour". The
        /// value must not contain a caret, because Add splits each entry on ^ and converts the
        /// second field to a number. Other office types add the cell directly to the MSExcel row
        /// with the current font.
        /// </summary>
        public void AddCellValue(string vValue)
        {
            if (OfficeType == 0)
                aaData.Add(vValue + "^0");
            else
                MSExcelOpenOffice.AddCellData(vValue, SetFont);
        }

        /// <summary>
        /// Queues a cell that becomes a drop-down list only when IsList is true and listItem has at
        /// least one item. A null or empty listItem, or IsList false, queues a plain cell. For
        /// example, value Yes with items Yes and No queues Yes^999999999^Yes,No, and Add attaches
        /// the list Yes,No to that cell.
        /// </summary>
        public void AddCellValue(string vValue,bool IsList, string[] listItem)
        {
            if (OfficeType == 0)
            {
                // The null and empty checks come before IsList, so a list request with no items
                // falls back to a plain cell rather than an empty validation.
                if (listItem == null)
                {
                    aaData.Add(vValue + "^0");
                }
                else
                {
                    if (listItem.Length == 0)
                    {
                        aaData.Add(vValue + "^0");
                    }
                    else
                    {
                        if (IsList)
                            aaData.Add(vValue + "^999999999^" + String.Join(",", listItem));
                        else
                            aaData.Add(vValue + "^0");
                    }
                }
            }
            else
            {
                // The MSExcel branch applies the same null, empty and IsList checks before
                // choosing which AddCellData overload to call.
                if (listItem == null)
                    MSExcelOpenOffice.AddCellData(vValue, SetFont);
                else
                {
                    if (listItem.Length == 0)
                        MSExcelOpenOffice.AddCellData(vValue, SetFont);
                    else
                    {
                        if (IsList)
                            MSExcelOpenOffice.AddCellData(vValue, IsList, listItem, SetFont);
                        else
                            MSExcelOpenOffice.AddCellData(vValue, SetFont);
                    }
                }
            }
        }

        /// <summary>
        /// Queues value^back^fore^bold. Add uses the background palette index only when it lies
        /// from 1 to 999999998. The fore code maps 0 to white, 1 black, 2 red, 3 green and 4 blue,
        /// and treats any other number as a palette index. Bold applies when FontBold is 1.
        /// Example: ("Total", 6, 2, 1) queues Total^6^2^1, written as palette fill 6 with red bold
        /// text. With BackColourIndex 0 the fore code is ignored and only bold counts. The MSExcel
        /// path keeps the value only.
        /// </summary>
        public void AddCellValue(string vValue, int BackColourIndex, int ForColourIndex,int FontBold)
        {
            if (OfficeType == 0)
                aaData.Add(vValue + "^" + BackColourIndex.ToString() + "^" + ForColourIndex.ToString() + "^" + FontBold.ToString());
            else
                MSExcelOpenOffice.AddCellData(vValue, SetFont);
                
        }

        /// <summary>
        /// Queues a header caption and column width. The order of the calls fixes the column order,
        /// and nothing reaches the sheet until AddHeader runs.
        /// </summary>
        public void AddColumnText(string ColumnText, int ColumnWidth)
        {
            if (OfficeType == 0)
            {
                // The width is later set as the Excel ColumnWidth of this column by AddHeader.
                TextAndWith vAw = new TextAndWith(ColumnText, ColumnWidth);
                HeaderItem.Add(vAw);
            }
            else
                MSExcelOpenOffice.AddColumn(ColumnText, ColumnWidth, SetFont);
        }

        /// <summary>
        /// Also stores a CellFormat. Only AddHeader(name, true) applies it, as a whole-column
        /// number format obtained through GetCellFormat. The MSExcel path ignores cf.
        /// </summary>
        public void AddColumnText(string ColumnText,int ColumnWidth,CellFormat cf)
        {
            if (OfficeType == 0)
            {
                TextAndWith vAw = new TextAndWith(ColumnText, ColumnWidth, cf);
                HeaderItem.Add(vAw);
            }
            else
                MSExcelOpenOffice.AddColumn(ColumnText, ColumnWidth, SetFont);
        }

        /// <summary>
        /// Selects sheet l_sheetNum, names it, and lays out the top of the sheet from the queued
        /// columns, then sets l_row to the first data row and lastRange to the column count. With
        /// company rows: title in row 1, address in row 2, optional special text in row 3, header
        /// in row 3 or 4, data from row 4 or 5. Without them: optional special text in row 1,
        /// header in row 1 or 2, data from row 2 or 3. On the MSExcel path, the first call adds the
        /// first sheet and later calls add new ones.
        /// </summary>
        public void AddHeader(string WebsheetName)
        {
            if (OfficeType == 0)
            {
                // Sheets is 1-based, and a sheet at index l_sheetNum must already exist; AddSheet
                // appends one before incrementing the index.
                worksheet = (Excel.Worksheet)workbook.Sheets[l_sheetNum];
                worksheet.Name = WebsheetName;
                // TotRange walks the header columns from 1. While it is still 1, GetRange(TotRange
                // - 1) is GetRange(0), which returns A, so the title and address formatting below
                // covers only cell A1 or A2.
                int TotRange = 1;
                if (pvt_AddCompName)
                {
                    worksheet.Cells[1, 1] = pvt_CompanyName;
                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    // Sets the number format of the whole of column A to text, so values written
                    // later into column A of the data rows are stored as text.
                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").EntireColumn.NumberFormat = "@";

                    workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                    workSheet_range.Font.Bold = true;
                    // A non-Black HeaderColor colours the title; the default Black gives dark
                    // blue.
                    if (pvt_HBackcolor != Color.Black)
                        workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                    else
                        workSheet_range.Font.Color = (Color.DarkBlue).ToArgb();

                    // Title size is the header size but at least 18: the default 9 gives 18.
                    if (pvt_fintSize > 18)
                        workSheet_range.Font.Size = pvt_fintSize;
                    else
                        workSheet_range.Font.Size = 18;

                    workSheet_range.Font.Name = ExFname;

                    // Merges A1 across every header column, for example A1:E1 for five columns.
                    // With no queued columns, GetRange(0) gives A and the merge covers only A1.
                    worksheet.get_Range("A1", GetRange(HeaderItem.Count) + "1").Merge(Type.Missing);
                    worksheet.get_Range("A1", GetRange(HeaderItem.Count) + "1").Interior.Color = Color.White.ToArgb();

                    // The address goes in row 2 and is formatted and merged the same way as the
                    // title, with a 14-point minimum.
                    worksheet.Cells[2, 1] = pvt_CompanyAddress;
                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").EntireColumn.NumberFormat = "@";

                    workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                    workSheet_range.Font.Bold = true;
                    if (pvt_HBackcolor != Color.Black)
                        workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                    else
                        workSheet_range.Font.Color = (Color.DarkBlue).ToArgb();

                    // Address size is at least 14: the default 9 gives 14, while 16 stays 16.
                    if (pvt_fintSize > 14)
                        workSheet_range.Font.Size = pvt_fintSize;
                    else
                        workSheet_range.Font.Size = 14;

                    workSheet_range.Font.Name = ExFname;

                    worksheet.get_Range("A2", GetRange(HeaderItem.Count) + "2").Merge(Type.Missing);
                    worksheet.get_Range("A2", GetRange(HeaderItem.Count) + "2").Interior.Color = Color.White.ToArgb();

                    // For each queued column, the loop writes the caption into the header row and
                    // formats the header cells written so far, up to the previous column. It then
                    // sets the width of the current column through that column's row-1 cell. The
                    // whole header row is formatted again after the loop, which also covers the
                    // last column.
                    for (int a = 0; a < HeaderItem.Count; a++)
                    {
                        TextAndWith aw = (TextAndWith)HeaderItem[a];
                        if (pvt_addSplTxt)
                        {
                            worksheet.Cells[4, TotRange] = aw.HeaderText;
                            // GetRange(TotRange - 1) stops one column short, so on the third
                            // column the range is A4:B4, and on the first it is A4:A4 through
                            // GetRange(0).
                            worksheet.get_Range("A4", GetRange(TotRange - 1) + "4").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            workSheet_range = worksheet.get_Range("A4", GetRange(TotRange - 1) + "4");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        else
                        {
                            worksheet.Cells[3, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A3", GetRange(TotRange - 1) + "3").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            workSheet_range = worksheet.get_Range("A3", GetRange(TotRange - 1) + "3");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        // ColumnWidth applies to the entire column even though the range is only
                        // its row-1 cell.
                        workSheet_range = worksheet.get_Range(GetRange(TotRange) + "1", GetRange(TotRange) + "1");
                        workSheet_range.ColumnWidth = aw.HeaderCollWith;
                        TotRange++;
                    }
                    // First data row is the one under the header: 5 with special text, otherwise
                    // 4.
                    if (pvt_addSplTxt == true)
                    {
                        l_row = 5;
                        l_col = 1;
                    }
                    else
                    {
                        l_row = 4;
                        l_col = 1;
                    }
                    // After the loop TotRange is one past the last column, so with five columns
                    // lastRange is 5 and Add borders rows from A to E.
                    lastRange = TotRange - 1;
                    if (pvt_addSplTxt == true)
                    {
                        // Formats the full header row from A to the last column: thin borders, the
                        // ColorIndex fill, bold, and white text unless a non-Black HeaderColor is
                        // set.
                        worksheet.get_Range("A4", GetRange(TotRange - 1) + "4").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A4", GetRange(TotRange - 1) + "4");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.White.ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    else
                    {
                        worksheet.get_Range("A3", GetRange(TotRange - 1) + "3").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A3", GetRange(TotRange - 1) + "3");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;

                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.White.ToArgb();

                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    // Makes this sheet the active one in the workbook.
                    worksheet.Activate();
                }
                else
                {
                    // Same per-column loop without company rows: the header goes in row 2 when
                    // special text is on, otherwise in row 1.
                    for (int a = 0; a < HeaderItem.Count; a++)
                    {
                        TextAndWith aw = (TextAndWith)HeaderItem[a];
                        if (pvt_addSplTxt)
                        {
                            worksheet.Cells[2, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.White.ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        else
                        {
                            worksheet.Cells[1, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.White.ToArgb();

                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        workSheet_range = worksheet.get_Range(GetRange(TotRange) + "1", GetRange(TotRange) + "1");
                        workSheet_range.ColumnWidth = aw.HeaderCollWith;
                        TotRange++;
                    }
                    // Data start at row 3 with special text, otherwise at row 2.
                    if (pvt_addSplTxt == true)
                    {
                        l_row = 3;
                        l_col = 1;
                    }
                    else
                    {
                        l_row = 2;
                        l_col = 1;
                    }
                    // lastRange equals the number of queued columns, so zero columns leave 0, and
                    // Add's GetRange(0) then formats column A only.
                    lastRange = TotRange - 1;
                    if (pvt_addSplTxt == true)
                    {
                        worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    else
                    {
                        worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }

                    worksheet.Activate();
                }
            }
            else
            {
                // IsFirstSheetAdded makes the first header call use AddFirstSheet and every later
                // one use AddNewSheet.
                if (IsFirstSheetAdded == false)
                {
                    IsFirstSheetAdded = true;
                    MSExcelOpenOffice.AddFirstSheet(WebsheetName);
                }
                else
                    MSExcelOpenOffice.AddNewSheet(WebsheetName);
            }
        }

        /// <summary>
        /// Lays out the sheet exactly as AddHeader(string) does. When withformat is true, it also
        /// gives each column the whole-column number format from the CellFormat stored by
        /// AddColumnText. The column loop runs after the title rows, so column A's format replaces
        /// the text format that the company-name branch sets on it.
        /// </summary>
        public void AddHeader(string WebsheetName,bool withformat)
        {
            if (OfficeType == 0)
            {
                worksheet = (Excel.Worksheet)workbook.Sheets[l_sheetNum];
                worksheet.Name = WebsheetName;
                int TotRange = 1;
                // ccol moves in step with TotRange and names the column whose number format is
                // being set.
                int ccol = 1;
                if (pvt_AddCompName)
                {
                    worksheet.Cells[1, 1] = pvt_CompanyName;
                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").EntireColumn.NumberFormat = "@";

                    workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                    workSheet_range.Font.Bold = true;
                    if (pvt_HBackcolor != Color.Black)
                        workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                    else
                        workSheet_range.Font.Color = (Color.DarkBlue).ToArgb();

                    if (pvt_fintSize > 18)
                        workSheet_range.Font.Size = pvt_fintSize;
                    else
                        workSheet_range.Font.Size = 18;

                    workSheet_range.Font.Name = ExFname; ;

                    worksheet.get_Range("A1", GetRange(HeaderItem.Count) + "1").Merge(Type.Missing);
                    worksheet.get_Range("A1", GetRange(HeaderItem.Count) + "1").Interior.Color = Color.White.ToArgb();

                    worksheet.Cells[2, 1] = pvt_CompanyAddress;
                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").HorizontalAlignment = Excel.XlHAlign.xlHAlignCenter;
                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                    worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").EntireColumn.NumberFormat = "@";

                    workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                    workSheet_range.Font.Bold = true;
                    if (pvt_HBackcolor != Color.Black)
                        workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                    else
                        workSheet_range.Font.Color = (Color.DarkBlue).ToArgb();

                    if (pvt_fintSize > 14)
                        workSheet_range.Font.Size = pvt_fintSize;
                    else
                        workSheet_range.Font.Size = 14;

                    workSheet_range.Font.Name = ExFname;

                    worksheet.get_Range("A2", GetRange(HeaderItem.Count) + "2").Merge(Type.Missing);
                    worksheet.get_Range("A2", GetRange(HeaderItem.Count) + "2").Interior.Color = Color.White.ToArgb();

                    for (int a = 0; a < HeaderItem.Count; a++)
                    {
                        TextAndWith aw = (TextAndWith)HeaderItem[a];
                        if (pvt_addSplTxt)
                        {
                            worksheet.Cells[4, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A4", GetRange(TotRange - 1) + "4").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            if (withformat)
                            {
                                // The range from row 1 to 65000 is widened to the whole column by
                                // EntireColumn, so the header and title cells of that column get
                                // the format too. NumberFormat takes the string in Excel's
                                // standard notation.
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormat = GetCellFormat(aw.C_Format);
                                // The same string is then tried as a locale-specific format. Any
                                // exception from Excel is swallowed, so a rejected local format
                                // leaves the NumberFormat already set on the column.
                                try
                                {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormatLocal = GetCellFormat(aw.C_Format);
                                }
                                catch { }
                            }
                            workSheet_range = worksheet.get_Range("A4", GetRange(TotRange - 1) + "4");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        else
                        {
                            worksheet.Cells[3, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A3", GetRange(TotRange - 1) + "3").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                            if (withformat)
                            {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormat = GetCellFormat(aw.C_Format);
                                try
                                {
                                    worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormatLocal = GetCellFormat(aw.C_Format);
                                }
                                catch { }
                            }
                            workSheet_range = worksheet.get_Range("A3", GetRange(TotRange - 1) + "3");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        
                        // Width goes on the column just captioned, before TotRange and ccol
                        // advance together.
                        workSheet_range = worksheet.get_Range(GetRange(TotRange) + "1", GetRange(TotRange) + "1");
                        workSheet_range.ColumnWidth = aw.HeaderCollWith;
                        TotRange++;
                        ccol++;
                    }
                    // Row numbers follow the same rules as the one-argument overload: 5 or 4 with
                    // company rows.
                    if (pvt_addSplTxt == true)
                    {
                        l_row = 5;
                        l_col = 1;
                    }
                    else
                    {
                        l_row = 4;
                        l_col = 1;
                    }
                    lastRange = TotRange - 1;
                    if (pvt_addSplTxt == true)
                    {
                        worksheet.get_Range("A4", GetRange(TotRange - 1) + "4").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A4", GetRange(TotRange - 1) + "4");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    else
                    {
                        worksheet.get_Range("A3", GetRange(TotRange - 1) + "3").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A3", GetRange(TotRange - 1) + "3");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    worksheet.Activate();
                }
                else
                {
                    // Layout without company rows, with the same optional per-column format step.
                    for (int a = 0; a < HeaderItem.Count; a++)
                    {
                        TextAndWith aw = (TextAndWith)HeaderItem[a];
                        if (pvt_addSplTxt)
                        {
                            worksheet.Cells[2, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            if (withformat)
                            {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormat = GetCellFormat(aw.C_Format);
                                try {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormatLocal = GetCellFormat(aw.C_Format);
                                }
                                catch { }
                            }
                            workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.White.ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        else
                        {
                            worksheet.Cells[1, TotRange] = aw.HeaderText;
                            worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;

                            if (withformat)
                            {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormat = GetCellFormat(aw.C_Format);
                                try {
                                worksheet.get_Range(GetRange(ccol) + "1", GetRange(ccol) + "65000").EntireColumn.NumberFormatLocal = GetCellFormat(aw.C_Format);
                                }
                                catch { }
                            }
                            workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                            workSheet_range.Font.Bold = true;
                            if (pvt_HBackcolor != Color.Black)
                                workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                            else
                                workSheet_range.Font.Color = Color.White.ToArgb();
                            workSheet_range.Font.Size = pvt_fintSize;
                            workSheet_range.Font.Name = ExFname;
                        }
                        workSheet_range = worksheet.get_Range(GetRange(TotRange) + "1", GetRange(TotRange) + "1");
                        workSheet_range.ColumnWidth = aw.HeaderCollWith;
                        TotRange++;
                        ccol++;
                    }
                    // Data start at row 3 or 2, as in the one-argument overload.
                    if (pvt_addSplTxt == true)
                    {
                        l_row = 3;
                        l_col = 1;
                    }
                    else
                    {
                        l_row = 2;
                        l_col = 1;
                    }
                    lastRange = TotRange - 1;
                    if (pvt_addSplTxt == true)
                    {
                        worksheet.get_Range("A2", GetRange(TotRange - 1) + "2").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A2", GetRange(TotRange - 1) + "2");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }
                    else
                    {
                        worksheet.get_Range("A1", GetRange(TotRange - 1) + "1").VerticalAlignment = Excel.XlVAlign.xlVAlignCenter;
                        workSheet_range = worksheet.get_Range("A1", GetRange(TotRange - 1) + "1");
                        workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
                        workSheet_range.Interior.ColorIndex = pvt_colorIndex;
                        workSheet_range.Font.Bold = true;
                        if (pvt_HBackcolor != Color.Black)
                            workSheet_range.Font.Color = pvt_HBackcolor.ToArgb();
                        else
                            workSheet_range.Font.Color = Color.FromArgb(255, 255, 255).ToArgb();
                        workSheet_range.Font.Size = pvt_fintSize;
                        workSheet_range.Font.Name = ExFname;
                    }

                    worksheet.Activate();
                }
            }
            else
            {
                // The MSExcel path ignores withformat and adds the sheet exactly as the other
                // overload does.
                if (IsFirstSheetAdded == false)
                {
                    IsFirstSheetAdded = true;
                    MSExcelOpenOffice.AddFirstSheet(WebsheetName);
                }
                else
                    MSExcelOpenOffice.AddNewSheet(WebsheetName);
            }
        }

        /// <summary>
        /// Writes the queued cells to row l_row starting at column 1, advances l_row by one and
        /// starts an empty queue, so call it once per row after that row's AddCellValue calls.
        /// AddHeader must have run on the sheet so that worksheet and lastRange are set. On the
        /// MSExcel path it closes the current row.
        /// </summary>
        public void AddData()
        {
            if (OfficeType == 0)
            {
                // Post-increment: Add receives the current row, and l_row then points at the next
                // row.
                Add(l_row++, 1);
                aaData = new ArrayList();
            }
            else
                MSExcelOpenOffice.AddRow();
        }

        /// <summary>
        /// Decodes each queued entry by splitting it on ^. Field 0 is the value, and field 1
        /// selects the case: 1 to 999999998 is a background palette index followed by a fore code
        /// and a bold flag; 999999999 or more marks a list whose comma-joined items are in field 2;
        /// 0 or less is plain. Entries from AddCellValue with field 1 at 0 have two fields or four.
        /// The row is then bordered and given the font settings from A through the last header
        /// column.
        /// </summary>
        void Add(int row, int col)
        {
            int cellCol = 0;            
            for (int w = 0; w < aaData.Count; w++)
            {
                string[] cellParts;
                // Example: "Total^6^2^1" splits into Total, 6, 2 and 1, meaning fill 6, red text
                // and bold.
                string cellEntry = Convert.ToString(aaData[w]);
                cellParts = cellEntry.Split('^');
                // col++ hands out consecutive columns, so the n-th queued entry lands in column n
                // counting from the starting column 1.
                cellCol = col++;
                worksheet.Cells[row, cellCol] = cellParts[0].ToString();

                // Convert.ToInt32 throws on a non-numeric second field, which is why a value
                // containing a caret breaks the row.
                if (Convert.ToInt32(cellParts[1].ToString()) > 0 && Convert.ToInt32(cellParts[1].ToString()) < 999999999)
                {
                    // The background is set as a palette index, not as an RGB colour.
                    worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Cells.Interior.ColorIndex = cellParts[1].ToString();
                    // Fore codes 0 to 4 are fixed RGB colours; any other code is passed through as
                    // a palette index.
                    if (cellParts[2].ToString() =="0")
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Color = Color.White.ToArgb();
                    else if (cellParts[2].ToString() == "1")
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Color = Color.Black.ToArgb();
                    else if (cellParts[2].ToString() == "2")
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Color = Color.Red.ToArgb();
                    else if (cellParts[2].ToString() == "3")
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Color = Color.Green.ToArgb();
                    else if (cellParts[2].ToString() == "4")
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Color = Color.Blue.ToArgb();
                    else                     
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.ColorIndex = cellParts[2].ToString();
                    // Bold is applied only when the flag is exactly 1.
                    if (cellParts[3].ToString() == "1")
                    {
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Bold = true;
                    }
                }
                else if (Convert.ToInt32(cellParts[1].ToString()) >= 999999999)
                {
                    // Field 2 holds the comma-joined list that becomes the cell's drop-down
                    // choices.
                    setValidation(worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]),cellParts[2].ToString()); 
                }
                else if (cellParts.Length >= 3)
                {
                    // A four-field entry with background 0 still gets its bold flag; its fore code
                    // is not used.
                    if (cellParts[3].ToString() == "1")
                    {
                        worksheet.get_Range(worksheet.Cells[row, cellCol], worksheet.Cells[row, cellCol]).Font.Bold = true;
                    }
                }
            }
            // Row formatting spans A to lastRange. Cells beyond the last header column get no
            // border or font settings, and with lastRange 0 GetRange returns A.
            workSheet_range = worksheet.get_Range("A" + row.ToString(), GetRange(lastRange) + row.ToString());
            workSheet_range.Borders.Weight = Excel.XlBorderWeight.xlThin;
            workSheet_range.Font.Name = ExFname;
            
            // Row font size is separate from the header size; both default to 9.
            workSheet_range.Font.Size = pvt_RowfintSize;

            
            if (mdl_RowBold)
            {
                workSheet_range.Font.Bold = true;
                // RowBackColor is applied here as the text colour of the bold row.
                workSheet_range.Font.Color = pvt_RowBackcolor.ToArgb();
            }
        }

        /// <summary>
        /// Replaces any validation on xlRange with a list rule whose formula is listItem, a
        /// comma-separated list of allowed values. The information alert style lets a user keep a
        /// value outside the list after a message.
        /// </summary>
        private void setValidation(Excel.Range xlRange,string listItem)
        {
            xlRange.Validation.Delete();
            xlRange.Validation.Add(Excel.XlDVType.xlValidateList ,
                                             Excel.XlDVAlertStyle.xlValidAlertInformation , Excel.XlFormatConditionOperator.xlBetween, listItem, null);
        }

        /// <summary>
        /// Starts a new sheet: clears the queued columns and cells, advances l_sheetNum and appends
        /// a worksheet after the last one in the active workbook. The next AddColumnText calls and
        /// AddHeader then fill that sheet, and AddHeader resets the row counter. On the MSExcel
        /// path it calls FillSheetData and then AddNewColumn.
        /// </summary>
        public void AddSheet()
        {
            if (OfficeType == 0)
            {
                HeaderItem = new List<TextAndWith>();
                aaData = new ArrayList();
                l_sheetNum++;
                // Arguments: no Before sheet, After the current last sheet, count 1, default sheet
                // type.
                workbook.Worksheets.Add(Type.Missing, app.ActiveWorkbook.Worksheets[app.ActiveWorkbook.Worksheets.Count], 1, Type.Missing);
            }
            else
            {
                MSExcelOpenOffice.FillSheetData();
                MSExcelOpenOffice.AddNewColumn();
            }
        }

        /// <summary>
        /// Starts the Excel application and a new workbook, and writes FileVersion into the
        /// workbook's Subject property. It must run before AddHeader, and it does nothing for other
        /// office types.
        /// </summary>
        public void CreateDoc(bool DocVisible)
        {
            if (OfficeType == 0)
            {
                app = new Excel.Application();

                workbook = app.Workbooks.Add(1);
                workbook.Subject = FileVersion;
                // With DocVisible false the window stays hidden until VisibleDoc sets Visible
                // later.
                if (DocVisible == true)
                    app.Visible = true;
                else
                    app.Visible = false;
            }
        }

        /// <summary>
        /// On the interop path it shows the Excel window. Otherwise it fills and shows the document
        /// once: ShowOpenOffDoc is set only when FillAndShow succeeds, so a failed attempt is
        /// retried by the next VisibleDoc or by Dispose.
        /// </summary>
        public void VisibleDoc()
        {
            if (OfficeType == 0)
            {
                app.Visible = true;
            }
            else
            {
                if (ShowOpenOffDoc == false)
                {
                    if (FillAndShow() == true)
                    {
                        ShowOpenOffDoc = true;
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when OfficeType is exactly 1. It fills the sheet data and shows the document
        /// if filling returned true. For 0 or any other value it returns false without doing
        /// anything.
        /// </summary>
        public Boolean FillAndShow()
        {
            Boolean RetValOFF = false;
            if (OfficeType == 1)
            {
                RetValOFF = MSExcelOpenOffice.FillSheetData();
                if (RetValOFF == true) MSExcelOpenOffice.ShowExcel();
            }
            return RetValOFF;
        }

        /// <summary>
        /// On the MSExcel path, set this before CompanyName and CompanyAddress, because their
        /// setters push a header only when it is already true. On the interop path, set it before
        /// AddHeader.
        /// </summary>
        public bool AddCompanyName
        {
            set
            {
                pvt_AddCompName = value;
            }
            get
            {
                return pvt_AddCompName;
            }
        }
        /// <summary>
        /// On the interop path the name is only stored for AddHeader. With OfficeType 1 and
        /// AddCompanyName true, each set immediately adds a centred header of size 12, passing 1 as
        /// the last argument; CompanyAddress passes 2. Setting the name twice on that path calls
        /// AddHeader twice.
        /// </summary>
        public string CompanyName
        {
            set
            {
                pvt_CompanyName = value;
                if (OfficeType == 1)
                    if (AddCompanyName == true)
                        MSExcelOpenOffice.AddHeader(pvt_CompanyName, 12, MSExcel_HAlignment.CENTER, SetFont, 1);
            }
            get
            {
                return pvt_CompanyName;
            }
        }

        /// <summary>
        /// Works like CompanyName: stored for AddHeader's row 2 on the interop path, pushed at once
        /// on the OfficeType 1 path.
        /// </summary>
        public string CompanyAddress
        {
            set
            {
                pvt_CompanyAddress = value;
                if (OfficeType == 1)
                    if (AddCompanyName == true)
                        MSExcelOpenOffice.AddHeader(pvt_CompanyAddress, 12, MSExcel_HAlignment.CENTER, SetFont, 2);
            }
            get
            {
                return pvt_CompanyAddress;
            }
        }

        /// <summary>
        /// Next data row. Setting it redirects the next AddData, but AddHeader overwrites it.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return l_row;
            }
            set
            {
                l_row = value;
            }
        }
        /// <summary>
        /// AddData always starts writing at column 1, whatever this holds.
        /// </summary>
        public int CollIndex
        {
            get
            {
                return l_col;
            }
            set
            {
                l_col = value;
            }
        }

        /// <summary>
        /// Setting it chooses which existing sheet the next AddHeader writes to; AddSheet
        /// increments it.
        /// </summary>
        public int SheetNumber
        {
            get
            {
                return l_sheetNum;
            }
            set
            {
                l_sheetNum = value;
            }
        }

        /// <summary>
        /// Maps a CellFormat to an Excel number-format string; any value not matched returns
        /// General. For example, GeneralNumber gives #,##0, so 1234567 shows as 1,234,567. Number
        /// gives 0, so 12.6 shows as 13. Txt gives @, the text format.
        /// </summary>
        public string GetCellFormat(CellFormat cf)
        {
            string sFormat = "General";
            if (cf == CellFormat.AccountCurrency)
            {
                // Accounting layout with four sections for positive, negative, zero and text; zero
                // shows as a dash.
                sFormat = @"_($* #,##0.00_);_($* (#,##0.00);_($* ""-""??_);_(@_)";
            }
            else if (cf == CellFormat.Currency)
            {
                sFormat = @"$#,##0.00_);($#,##0.00)";
            }
            else if(cf == CellFormat.Date)
            {
                // Day, then month, then year; within an Excel date code, MM here means month.
                sFormat = "dd/MM/yyyy";
            }
            else if(cf== CellFormat.DateMonthYear)
            {
                sFormat = "MMM/yyyy";
            }
            else if(cf==CellFormat.General)
            {
                sFormat = "General";
            }
            else if(cf== CellFormat.GeneralNumber)
            {
                sFormat = "#,##0";
            }
            else if(cf == CellFormat.Txt)
            {
                sFormat = "@";
            }
            else if(cf == CellFormat.Number)
            {
                sFormat = "0";
            }
            else if(cf == CellFormat.Fraction)
            {
                // Fraction with a one-digit denominator: 1.5 shows as 1 1/2.
                sFormat = "# ?/?";
            }
            return sFormat;
        }

        /// <summary>
        /// Turns a 1-based column number into its letters for A1-style addresses, using a fixed
        /// table from 1 (A) to 208 (GZ). Each block of 26 numbers advances the first letter, so 27
        /// is AA, 53 is BA and 208 is GZ. Any number outside 1 to 208, including 0 and negatives,
        /// gives A; that is the result the header code gets from its GetRange(0) calls.
        /// </summary>
        public string GetRange(int iIndex)
        {
            string vRange = "";
            // The cast is a no-op on an int.
            switch ((int)iIndex)
            {
                case 1:
                    vRange = "A";
                    break;
                case 2:
                    vRange = "B";
                    break;
                case 3:
                    vRange = "C";
                    break;
                case 4:
                    vRange = "D";
                    break;
                case 5:
                    vRange = "E";
                    break;
                case 6:
                    vRange = "F";
                    break;
                case 7:
                    vRange = "G";
                    break;
                case 8:
                    vRange = "H";
                    break;
                case 9:
                    vRange = "I";
                    break;
                case 10:
                    vRange = "J";
                    break;
                case 11:
                    vRange = "K";
                    break;
                case 12:
                    vRange = "L";
                    break;
                case 13:
                    vRange = "M";
                    break;
                case 14:
                    vRange = "N";
                    break;
                case 15:
                    vRange = "O";
                    break;
                case 16:
                    vRange = "P";
                    break;
                case 17:
                    vRange = "Q";
                    break;
                case 18:
                    vRange = "R";
                    break;
                case 19:
                    vRange = "S";
                    break;
                case 20:
                    vRange = "T";
                    break;
                case 21:
                    vRange = "U";
                    break;
                case 22:
                    vRange = "V";
                    break;
                case 23:
                    vRange = "W";
                    break;
                case 24:
                    vRange = "X";
                    break;
                case 25:
                    vRange = "Y";
                    break;
                case 26:
                    vRange = "Z";
                    break;
                // Two-letter columns begin here: 26 + 1 gives AA.
                case 27:
                    vRange = "AA";
                    break;
                case 28:
                    vRange = "AB";
                    break;
                case 29:
                    vRange = "AC";
                    break;
                case 30:
                    vRange = "AD";
                    break;
                case 31:
                    vRange = "AE";
                    break;
                case 32:
                    vRange = "AF";
                    break;
                case 33:
                    vRange = "AG";
                    break;
                case 34:
                    vRange = "AH";
                    break;
                case 35:
                    vRange = "AI";
                    break;
                case 36:
                    vRange = "AJ";
                    break;
                case 37:
                    vRange = "AK";
                    break;
                case 38:
                    vRange = "AL";
                    break;
                case 39:
                    vRange = "AM";
                    break;
                case 40:
                    vRange = "AN";
                    break;
                case 41:
                    vRange = "AO";
                    break;
                case 42:
                    vRange = "AP";
                    break;
                case 43:
                    vRange = "AQ";
                    break;
                case 44:
                    vRange = "AR";
                    break;
                case 45:
                    vRange = "AS";
                    break;
                case 46:
                    vRange = "AT";
                    break;
                case 47:
                    vRange = "AU";
                    break;
                case 48:
                    vRange = "AV";
                    break;
                case 49:
                    vRange = "AW";
                    break;
                case 50:
                    vRange = "AX";
                    break;
                case 51:
                    vRange = "AY";
                    break;
                case 52:
                    vRange = "AZ";
                    break;
                case 53:
                    vRange = "BA";
                    break;
                case 54:
                    vRange = "BB";
                    break;
                case 55:
                    vRange = "BC";
                    break;
                case 56:
                    vRange = "BD";
                    break;
                case 57:
                    vRange = "BE";
                    break;
                case 58:
                    vRange = "BF";
                    break;
                case 59:
                    vRange = "BG";
                    break;
                case 60:
                    vRange = "BH";
                    break;
                case 61:
                    vRange = "BI";
                    break;
                case 62:
                    vRange = "BJ";
                    break;
                case 63:
                    vRange = "BK";
                    break;
                case 64:
                    vRange = "BL";
                    break;
                case 65:
                    vRange = "BM";
                    break;
                case 66:
                    vRange = "BN";
                    break;
                case 67:
                    vRange = "BO";
                    break;
                case 68:
                    vRange = "BP";
                    break;
                case 69:
                    vRange = "BQ";
                    break;
                case 70:
                    vRange = "BR";
                    break;
                case 71:
                    vRange = "BS";
                    break;
                case 72:
                    vRange = "BT";
                    break;
                case 73:
                    vRange = "BU";
                    break;
                case 74:
                    vRange = "BV";
                    break;
                case 75:
                    vRange = "BW";
                    break;
                case 76:
                    vRange = "BX";
                    break;
                case 77:
                    vRange = "BY";
                    break;
                case 78:
                    vRange = "BZ";
                    break;
                case 79:
                    vRange = "CA";
                    break;
                case 80:
                    vRange = "CB";
                    break;
                case 81:
                    vRange = "CC";
                    break;
                case 82:
                    vRange = "CD";
                    break;
                case 83:
                    vRange = "CE";
                    break;
                case 84:
                    vRange = "CF";
                    break;
                case 85:
                    vRange = "CG";
                    break;
                case 86:
                    vRange = "CH";
                    break;
                case 87:
                    vRange = "CI";
                    break;
                case 88:
                    vRange = "CJ";
                    break;
                case 89:
                    vRange = "CK";
                    break;
                case 90:
                    vRange = "CL";
                    break;
                case 91:
                    vRange = "CM";
                    break;
                case 92:
                    vRange = "CN";
                    break;
                case 93:
                    vRange = "CO";
                    break;
                case 94:
                    vRange = "CP";
                    break;
                case 95:
                    vRange = "CQ";
                    break;
                case 96:
                    vRange = "CR";
                    break;
                case 97:
                    vRange = "CS";
                    break;
                case 98:
                    vRange = "CT";
                    break;
                case 99:
                    vRange = "CU";
                    break;
                case 100:
                    vRange = "CV";
                    break;
                case 101:
                    vRange = "CW";
                    break;
                case 102:
                    vRange = "CX";
                    break;
                case 103:
                    vRange = "CY";
                    break;
                case 104:
                    vRange = "CZ";
                    break;
                case 105:
                    vRange = "DA";
                    break;
                case 106:
                    vRange = "DB";
                    break;
                case 107:
                    vRange = "DC";
                    break;
                case 108:
                    vRange = "DD";
                    break;
                case 109:
                    vRange = "DE";
                    break;
                case 110:
                    vRange = "DF";
                    break;
                case 111:
                    vRange = "DG";
                    break;
                case 112:
                    vRange = "DH";
                    break;
                case 113:
                    vRange = "DI";
                    break;
                case 114:
                    vRange = "DJ";
                    break;
                case 115:
                    vRange = "DK";
                    break;
                case 116:
                    vRange = "DL";
                    break;
                case 117:
                    vRange = "DM";
                    break;
                case 118:
                    vRange = "DN";
                    break;
                case 119:
                    vRange = "DO";
                    break;
                case 120:
                    vRange = "DP";
                    break;
                case 121:
                    vRange = "DQ";
                    break;
                case 122:
                    vRange = "DR";
                    break;
                case 123:
                    vRange = "DS";
                    break;
                case 124:
                    vRange = "DT";
                    break;
                case 125:
                    vRange = "DU";
                    break;
                case 126:
                    vRange = "DV";
                    break;
                case 127:
                    vRange = "DW";
                    break;
                case 128:
                    vRange = "DX";
                    break;
                case 129:
                    vRange = "DY";
                    break;
                case 130:
                    vRange = "DZ";
                    break;
                case 131:
                    vRange = "EA";
                    break;
                case 132:
                    vRange = "EB";
                    break;
                case 133:
                    vRange = "EC";
                    break;
                case 134:
                    vRange = "ED";
                    break;
                case 135:
                    vRange = "EE";
                    break;
                case 136:
                    vRange = "EF";
                    break;
                case 137:
                    vRange = "EG";
                    break;
                case 138:
                    vRange = "EH";
                    break;
                case 139:
                    vRange = "EI";
                    break;
                case 140:
                    vRange = "EJ";
                    break;
                case 141:
                    vRange = "EK";
                    break;
                case 142:
                    vRange = "EL";
                    break;
                case 143:
                    vRange = "EM";
                    break;
                case 144:
                    vRange = "EN";
                    break;
                case 145:
                    vRange = "EO";
                    break;
                case 146:
                    vRange = "EP";
                    break;
                case 147:
                    vRange = "EQ";
                    break;
                case 148:
                    vRange = "ER";
                    break;
                case 149:
                    vRange = "ES";
                    break;
                case 150:
                    vRange = "ET";
                    break;
                case 151:
                    vRange = "EU";
                    break;
                case 152:
                    vRange = "EV";
                    break;
                case 153:
                    vRange = "EW";
                    break;
                case 154:
                    vRange = "EX";
                    break;
                case 155:
                    vRange = "EY";
                    break;
                case 156:
                    vRange = "EZ";
                    break;
                case 157:
                    vRange = "FA";
                    break;
                case 158:
                    vRange = "FB";
                    break;
                case 159:
                    vRange = "FC";
                    break;
                case 160:
                    vRange = "FD";
                    break;
                case 161:
                    vRange = "FE";
                    break;
                case 162:
                    vRange = "FF";
                    break;
                case 163:
                    vRange = "FG";
                    break;
                case 164:
                    vRange = "FH";
                    break;
                case 165:
                    vRange = "FI";
                    break;
                case 166:
                    vRange = "FJ";
                    break;
                case 167:
                    vRange = "FK";
                    break;
                case 168:
                    vRange = "FL";
                    break;
                case 169:
                    vRange = "FM";
                    break;
                case 170:
                    vRange = "FN";
                    break;
                case 171:
                    vRange = "FO";
                    break;
                case 172:
                    vRange = "FP";
                    break;
                case 173:
                    vRange = "FQ";
                    break;
                case 174:
                    vRange = "FR";
                    break;
                case 175:
                    vRange = "FS";
                    break;
                case 176:
                    vRange = "FT";
                    break;
                case 177:
                    vRange = "FU";
                    break;
                case 178:
                    vRange = "FV";
                    break;
                case 179:
                    vRange = "FW";
                    break;
                case 180:
                    vRange = "FX";
                    break;
                case 181:
                    vRange = "FY";
                    break;
                case 182:
                    vRange = "FZ";
                    break;
                case 183:
                    vRange = "GA";
                    break;
                case 184:
                    vRange = "GB";
                    break;
                case 185:
                    vRange = "GC";
                    break;
                case 186:
                    vRange = "GD";
                    break;
                case 187:
                    vRange = "GE";
                    break;
                case 188:
                    vRange = "GF";
                    break;
                case 189:
                    vRange = "GG";
                    break;
                case 190:
                    vRange = "GH";
                    break;
                case 191:
                    vRange = "GI";
                    break;
                case 192:
                    vRange = "GJ";
                    break;
                case 193:
                    vRange = "GK";
                    break;
                case 194:
                    vRange = "GL";
                    break;
                case 195:
                    vRange = "GM";
                    break;
                case 196:
                    vRange = "GN";
                    break;
                case 197:
                    vRange = "GO";
                    break;
                case 198:
                    vRange = "GP";
                    break;
                case 199:
                    vRange = "GQ";
                    break;
                case 200:
                    vRange = "GR";
                    break;
                case 201:
                    vRange = "GS";
                    break;
                case 202:
                    vRange = "GT";
                    break;
                case 203:
                    vRange = "GU";
                    break;
                case 204:
                    vRange = "GV";
                    break;
                case 205:
                    vRange = "GW";
                    break;
                case 206:
                    vRange = "GX";
                    break;
                case 207:
                    vRange = "GY";
                    break;
                case 208:
                    vRange = "GZ";
                    break;
                // Numbers past 208 fall back to A, so ranges for a column beyond GZ would point at
                // column A.
                default:
                    vRange = "A";
                    break;
            }
            return vRange;
        }

        /// <summary>
        /// On the interop path it drops the queues, releases the COM references for the last
        /// scratch range, the workbook and the application, and then forces a garbage collection.
        /// On the other path it fills and shows the document if VisibleDoc has not already done so.
        /// </summary>
        public void Dispose()
        {
            if (OfficeType == 0)
            {
                HeaderItem = null;
                aaData = null;
                // Only COM wrappers hold a reference count to release.
                if (Marshal.IsComObject(app))
                {
                    // Released in order: scratch range, then workbook, then application.
                    Marshal.ReleaseComObject(workSheet_range);                
                    Marshal.ReleaseComObject(workbook);
                    Marshal.ReleaseComObject(app);
                }
                // Collecting here lets the runtime clean up any COM wrappers that are no longer
                // referenced.
                GC.Collect();
                GC.SuppressFinalize(this);
            }
            else
            {
                // Guarded by ShowOpenOffDoc so the document is not filled and shown a second time
                // after VisibleDoc.
                if (ShowOpenOffDoc == false)
                {
                    if (FillAndShow() == true)
                    {
                        ShowOpenOffDoc = true;
                    }
                }
            }
        }

        /// <summary>
        /// Explicit IDisposable implementation with an empty body. A using statement, or a call
        /// through an IDisposable reference, runs this instead of the public Dispose above. Cleanup
        /// therefore happens only when Dispose is called on a variable of this class type.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// 0 selects Excel interop. Set once by the constructor and tested by the adding and output
        /// methods, with FillAndShow acting only on 1.
        /// </summary>
        private int OfficeType;
        /// <summary>
        /// Created only when OfficeType is not 0; every forwarded call goes through it.
        /// </summary>
        private MSExcel MSExcelOpenOffice;
        /// <summary>
        /// Lets AddHeader tell the first sheet from later ones on the MSExcel path.
        /// </summary>
        private bool IsFirstSheetAdded = false;

        /// <summary>
        /// Font enum passed to the MSExcel calls. It starts as BookmanOldStyle, matching ExFname's
        /// initial name, and SetFontName updates both.
        /// </summary>
        private SysFontName SetFont = SysFontName.BookmanOldStyle;
        /// <summary>
        /// Set once the MSExcel document has been filled and shown, so VisibleDoc and Dispose show
        /// it at most once between them.
        /// </summary>
        private bool ShowOpenOffDoc = false;
        
    }
}

// Stand-in for Microsoft Excel driven through COM (Microsoft.Office.Interop.Excel), a host program
// that is not on this machine. It keeps workbooks, sheets, cell values and the formats set on ranges
// in memory, with only the members MSExcelAutomation calls. Nothing is shown or saved.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlHAlign { xlHAlignGeneral = 1, xlHAlignCenter = -4108 }
    public enum XlVAlign { xlVAlignCenter = -4108 }
    public enum XlBorderWeight { xlThin = 2 }
    public enum XlDVType { xlValidateList = 3 }
    public enum XlDVAlertStyle { xlValidAlertInformation = 3 }
    public enum XlFormatConditionOperator { xlBetween = 1 }

    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        public Workbook ActiveWorkbook { get { return Workbooks.Count == 0 ? null : Workbooks[Workbooks.Count]; } }
    }

    public class Workbooks : List<Workbook>
    {
        /// <summary>Adds a workbook with one sheet. Items are 1-based, as in Excel.</summary>
        public Workbook Add(object Template)
        {
            var book = new Workbook();
            // Template is ignored here; Excel bases the new workbook on the template it is given.
            book.Worksheets.Add(Type.Missing, Type.Missing, 1, Type.Missing);
            base.Add(book);
            return book;
        }
        public new Workbook this[int index] { get { return base[index - 1]; } }
    }

    public class Workbook
    {
        public string Subject { get; set; }
        public Sheets Worksheets { get; } = new Sheets();
        public Sheets Sheets { get { return Worksheets; } }
    }

    public class Sheets
    {
        readonly List<Worksheet> list = new List<Worksheet>();
        public int Count { get { return list.Count; } }
        /// <summary>1-based sheet index or sheet name.</summary>
        public object this[object index]
        {
            // An unknown sheet name gives null here, unlike Excel, which throws.
            get { return index is string ? list.Find(s => s.Name == (string)index) : list[Convert.ToInt32(index) - 1]; }
        }
        /// <summary>Inserts Count new sheets before Before, after After, or at the end.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            // With neither Before nor After the sheets go at the end, while Excel puts them before
            // the active sheet.
            int at = Before is Worksheet ? list.IndexOf((Worksheet)Before) : After is Worksheet ? list.IndexOf((Worksheet)After) + 1 : list.Count;
            int n = Count is int ? (int)Count : 1;
            Worksheet added = null;
            for (int i = 0; i < n; i++)
            {
                added = new Worksheet();
                list.Insert(at + i, added);
                added.Name = "Sheet" + list.Count;
            }
            return added;
        }
    }

    public class Worksheet
    {
        internal readonly Dictionary<long, object> Values = new Dictionary<long, object>();
        /// <summary>Format settings in the order they were made: a later one covering a cell wins.</summary>
        internal readonly List<KeyValuePair<Range, KeyValuePair<string, object>>> Formats = new List<KeyValuePair<Range, KeyValuePair<string, object>>>();
        public string Name { get; set; }
        public Range Cells { get { return new Range(this, 1, 1, 1048576, 16384); } }
        /// <summary>
        /// Does nothing here, so no sheet becomes active as it would in Excel.
        /// </summary>
        public void Activate() { }

        /// <summary>A range given by A1 references ("A1", "B3") or by two cells.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            // A string such as "A1:B3" throws here, while Excel accepts it.
            Range a = Cell1 as Range ?? Parse((string)Cell1);
            Range b = Cell2 == null || Cell2 == Type.Missing ? a : Cell2 as Range ?? Parse((string)Cell2);
            return new Range(this, Math.Min(a.Row, b.Row), Math.Min(a.Column, b.Column), Math.Max(a.LastRow, b.LastRow), Math.Max(a.LastColumn, b.LastColumn));
        }

        Range Parse(string a1)
        {
            int col = 0, i = 0;
            a1 = a1.Replace("$", "").ToUpperInvariant();
            for (; i < a1.Length && char.IsLetter(a1[i]); i++) col = col * 26 + (a1[i] - 'A' + 1);
            int row = int.Parse(a1.Substring(i));
            return new Range(this, row, col, row, col);
        }
    }

    public class Range
    {
        internal readonly Worksheet Sheet;
        public int Row { get; }
        public int Column { get; }
        internal int LastRow, LastColumn;

        internal Range(Worksheet sheet, int row, int col, int lastRow, int lastCol)
        {
            Sheet = sheet; Row = row; Column = col; LastRow = lastRow; LastColumn = lastCol;
        }

        /// <summary>The cell at the 1-based offset in this range; setting it stores the value.</summary>
        public object this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int r = Row + Convert.ToInt32(RowIndex) - 1, c = Column + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(Sheet, r, c, r, c);
            }
            set { ((Range)this[RowIndex, ColumnIndex]).Value2 = value; }
        }

        public object Value2
        {
            // A range of several cells gives only its upper-left value, where Excel returns a
            // two-dimensional array.
            get { object v; return Sheet.Values.TryGetValue(Key(Row, Column), out v) ? v : null; }
            set
            {
                // Stores the same object in each cell, up to 65536 rows by 256 columns; Excel
                // spreads an array over the cells and has no such cap.
                for (int r = Row; r <= Math.Min(LastRow, Row + 65535); r++)
                    for (int c = Column; c <= Math.Min(LastColumn, Column + 255); c++)
                        Sheet.Values[Key(r, c)] = value;
            }
        }

        static long Key(int r, int c) { return ((long)r << 20) | (uint)c; }

        internal object Get(string name)
        {
            object v = null;
            foreach (var f in Sheet.Formats)
                if (f.Value.Key == name && f.Key.Covers(Row, Column)) v = f.Value.Value;
            return v;
        }
        internal void Set(string name, object value)
        {
            Sheet.Formats.Add(new KeyValuePair<Range, KeyValuePair<string, object>>(this, new KeyValuePair<string, object>(name, value)));
        }
        bool Covers(int r, int c) { return r >= Row && r <= LastRow && c >= Column && c <= LastColumn; }

        public Range Cells { get { return this; } }
        public Range EntireColumn { get { return new Range(Sheet, 1, Column, 1048576, LastColumn); } }
        public Font Font { get { return new Font(this); } }
        public Interior Interior { get { return new Interior(this); } }
        public Borders Borders { get { return new Borders(this); } }
        public Validation Validation { get { return new Validation(this); } }
        public object HorizontalAlignment { get { return Get("HorizontalAlignment"); } set { Set("HorizontalAlignment", value); } }
        public object VerticalAlignment { get { return Get("VerticalAlignment"); } set { Set("VerticalAlignment", value); } }
        public object NumberFormat { get { return Get("NumberFormat"); } set { Set("NumberFormat", value); } }
        public object NumberFormatLocal { get { return Get("NumberFormat"); } set { Set("NumberFormat", value); } }
        public object ColumnWidth { get { return Get("ColumnWidth"); } set { EntireColumn.Set("ColumnWidth", value); } }

        /// <summary>Merges the range into one cell that keeps the upper-left value.</summary>
        public void Merge(object Across)
        {
            // Across is ignored and the cells are not marked as merged; with Across true, Excel
            // merges each row on its own.
            object keep = Value2;
            Value2 = null;
            ((Range)this[1, 1]).Value2 = keep;
        }
    }

    public class Font
    {
        readonly Range r;
        internal Font(Range range) { r = range; }
        public object Bold { get { return r.Get("Font.Bold"); } set { r.Set("Font.Bold", value); } }
        public object Color { get { return r.Get("Font.Color"); } set { r.Set("Font.Color", value); } }
        public object ColorIndex { get { return r.Get("Font.ColorIndex"); } set { r.Set("Font.ColorIndex", value); } }
        public object Size { get { return r.Get("Font.Size"); } set { r.Set("Font.Size", value); } }
        public object Name { get { return r.Get("Font.Name"); } set { r.Set("Font.Name", value); } }
    }

    public class Interior
    {
        readonly Range r;
        internal Interior(Range range) { r = range; }
        public object Color { get { return r.Get("Interior.Color"); } set { r.Set("Interior.Color", value); } }
        public object ColorIndex { get { return r.Get("Interior.ColorIndex"); } set { r.Set("Interior.ColorIndex", value); } }
    }

    public class Borders
    {
        readonly Range r;
        internal Borders(Range range) { r = range; }
        public object Weight { get { return r.Get("Borders.Weight"); } set { r.Set("Borders.Weight", value); } }
    }

    public class Validation
    {
        readonly Range r;
        internal Validation(Range range) { r = range; }
        /// <summary>The list choices (Formula1) of an in-cell drop-down, null when there is none.</summary>
        public object Formula1 { get { return r.Get("Validation"); } }

        public void Add(XlDVType Type, object AlertStyle, object Operator, object Formula1, object Formula2)
        {
            if (this.Formula1 != null)
                throw new InvalidOperationException("The range already has validation.");
            r.Set("Validation", Formula1);
        }
        public void Delete() { r.Set("Validation", null); }
    }
}

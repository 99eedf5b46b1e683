using System;
using System.Collections.Generic;
using WebControlCS.ExcelReader.ExcelMain;
using WebControlCS.ExcelReader.FileFormat;

namespace WebControlCS.ExcelReader.SpreadSheet
{
    public class ExcelRow
    {
        /// <summary>
        /// These start as sentinels until the first SetCell, so FirstColIndex greater than
        /// LastColIndex means the row has no cells.
        /// </summary>
        public int FirstColIndex = Int32.MaxValue;
        public int LastColIndex = Int32.MinValue;

        public ushort Height = 0x101;

        /// <summary>
        /// the cells of the row
        /// </summary>
        Dictionary<int, ExcelCell> Cells = new Dictionary<int, ExcelCell>();	//key Column , store cell

        /// <summary>
        /// get the cell of row at the index
        /// </summary>
        /// <param name="IndexOfcol">index of col</param>
        /// <returns>the cell</returns>
        public ExcelCell GetCell(int IndexOfcol)
        {
            if (Cells.ContainsKey(IndexOfcol))
                return Cells[IndexOfcol];
            // A missing column gives ExcelCell.EmptyCell instead of a lookup failure.
            return ExcelCell.EmptyCell;	//is return empty cell
        }

        /// <summary>
        /// store the cell into Row cell in collection
        /// </summary>
        /// <param name="IndexofCol">index of the col</param>
        /// <param name="cell">cell which you want to store</param>
        public void SetCell(int IndexofCol, ExcelCell cell)
        {
            // The bounds only widen; replacing an existing cell leaves them unchanged.
            FirstColIndex = Math.Min(FirstColIndex, IndexofCol);
            LastColIndex = Math.Max(LastColIndex, IndexofCol);
            Cells[IndexofCol] = cell;
        }

        public Dictionary<int, ExcelCell>.Enumerator GetEnumerator()
        {
            return Cells.GetEnumerator();
        }
    }
}

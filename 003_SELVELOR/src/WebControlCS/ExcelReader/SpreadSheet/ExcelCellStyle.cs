using System.Drawing;
using WebControlCS.ExcelReader.FileFormat;

namespace WebControlCS.ExcelReader.SpreadSheet
{
    /// <summary>
    /// Style (include back-ground,font...) of an Excel Cell
    /// </summary>
    public class ExcelCellStyle
    {
        /// <summary>
        /// Cells with no explicit fill are treated as white.
        /// </summary>
        public Color BackColor=Color.White;
        public RichTextMyFormat RichTextFormat;
    }

    /// <summary>
    /// Excel Col Widths
    /// </summary>
    public class ExcelColumnWidth
    {
        /// <summary>
        /// Store Exel Col Widths
        /// </summary>
        internal System.Collections.Generic.Dictionary<ExcelMain.PairMy<ushort, ushort>, ushort> COLWIDTH = new System.Collections.Generic.Dictionary<ExcelMain.PairMy<ushort, ushort>, ushort>();
        /// <summary>
        /// This width is returned for any column not covered by a stored range.
        /// </summary>
        public ushort Default = 2048;

        /// <summary>
        /// Get the col width of excel at the col index.
        /// </summary>
        /// <param name="firColIndex">index of first col</param>
        /// <param name="lstColIndex">index of last col</param>
        /// <returns>the col width at the index</returns>
        public ushort this[ushort firColIndex, ushort lstColIndex]
        {
            // Needs the exact stored range; a pair that was never stored makes the Dictionary
            // throw KeyNotFoundException.
            get { return COLWIDTH[new ExcelMain.PairMy<ushort, ushort>(firColIndex, lstColIndex)]; }
            set { COLWIDTH[new ExcelMain.PairMy<ushort, ushort>(firColIndex, lstColIndex)] = value; }
        }

        /// <summary>
        /// find the range of col contain the colIndex
        /// </summary>
        /// <param name="IndexOfCol">the index of the col</param>
        /// <returns>[FirstColIndex,LastColIndex]</returns>
        ExcelMain.PairMy<ushort, ushort> FindColumnRange(ushort IndexOfCol)
        {
            // A linear scan where the first covering key wins if ranges overlap. With [2,5]
            // stored, column 4 gives [2,5], and column 9 gives [9,9].
            foreach (ExcelMain.PairMy<ushort, ushort> keyDim in COLWIDTH.Keys)
                if (keyDim.Left <= IndexOfCol && IndexOfCol <= keyDim.Right)
                    return keyDim;
            return new ExcelMain.PairMy<ushort, ushort>(IndexOfCol, IndexOfCol);
        }

        public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<ExcelMain.PairMy<ushort, ushort>, ushort>> GetEnumerator()
        {
            return COLWIDTH.GetEnumerator();
        }

        /// <summary>
        /// Get the col width by col index
        /// </summary>
        /// <param name="colIndex">index of col</param>
        /// <returns>the col width of col at the index</returns>
        public ushort this[ushort colIndex]
        {
            get
            {
                ExcelMain.PairMy<ushort, ushort> dim = FindColumnRange(colIndex);
                if (COLWIDTH.ContainsKey(dim))
                    return COLWIDTH[dim];
                else
                    return Default;
            }
            // Writes to the whole covering range, so setting column 4 changes columns 2 to 5. An
            // uncovered column gets its own [col,col] entry.
            set
            {
                ExcelMain.PairMy<ushort, ushort> dim = FindColumnRange(colIndex);
                COLWIDTH[dim] = value;
            }
        }
    }
}

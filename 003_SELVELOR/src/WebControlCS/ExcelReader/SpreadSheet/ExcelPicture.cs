using WebControlCS.ExcelReader.ExcelMain;
using WebControlCS.ExcelReader.FileFormat;

namespace WebControlCS.ExcelReader.SpreadSheet
{
    /// <summary>
    /// A cell position given as row and column indexes together with DX and DY values.
    /// </summary>
    public struct Excel
    {
        public Excel(ushort indexOfRow, ushort colmnindex, ushort dxpos, ushort dypos)
        {
            RowIndex = indexOfRow;
            ColIndex = colmnindex;
            DX = dxpos;
            DY = dypos;
        }

        public ushort RowIndex,
                      ColIndex,
                      DX,
                      DY;
    }

    /// <summary>
    /// Represent a picture of excel (image is only)
    /// </summary>
    public class ExcelPicture
    {
        /// <summary>
        /// The top left Corner of picture
        /// </summary>
        public Excel TopLeftCorner;
        /// <summary>
        /// The bottom-right corner of picture
        /// </summary>
        public Excel BottomRightCorner;
        /// <summary>
        /// The image in Excel
        /// </summary>
        public ExcelImage ExcelImage;
        /// <summary>
        /// Specify the base cell (top-left cell) of the Image
        /// </summary>
        public PairMy<int, int> CellPos
        {
            // Returns (row, column) from the top-left corner, widened to int, as a new pair on
            // each read.
            get { return new PairMy<int, int>(TopLeftCorner.RowIndex, TopLeftCorner.ColIndex); }
        }
    }
}

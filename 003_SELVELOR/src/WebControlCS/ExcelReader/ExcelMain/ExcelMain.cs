using System.Collections.Generic;

namespace WebControlCS.ExcelReader.ExcelMain
{
    /// <summary>
    /// A pair of values compared by value, so that a new pair finds the entry stored under an
    /// equal one in a dictionary.
    /// </summary>
    public class PairMy<TL, TR>
    {
        public TL Left;
        public TR Right;

        public PairMy(TL left, TR right)
        {
            Left = left;
            Right = right;
        }

        public override bool Equals(object obj)
        {
            PairMy<TL, TR> other = obj as PairMy<TL, TR>;
            return other != null && EqualityComparer<TL>.Default.Equals(Left, other.Left) && EqualityComparer<TR>.Default.Equals(Right, other.Right);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TL>.Default.GetHashCode(Left) * 31 + EqualityComparer<TR>.Default.GetHashCode(Right);
        }
    }

    /// <summary>
    /// One cell of a sheet read from a workbook.
    /// </summary>
    public class ExcelCell
    {
        /// <summary>
        /// The cell given for a position that holds nothing.
        /// </summary>
        public static readonly ExcelCell EmptyCell = new ExcelCell();
    }

    /// <summary>
    /// An image stored in a workbook.
    /// </summary>
    public class ExcelImage
    {
    }
}

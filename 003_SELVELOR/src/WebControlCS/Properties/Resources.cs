using System.Drawing;

namespace WebControlCS.Properties
{
    /// <summary>
    /// The images of the library's forms. The original images are not in the repository, so each
    /// is a blank (transparent) 16 by 16 placeholder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap wbSelect { get { return new Bitmap(16, 16); } }
        internal static Bitmap wbCross { get { return new Bitmap(16, 16); } }
    }
}

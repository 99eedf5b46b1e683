namespace WebControlCS
{
    /// <summary>
    /// Font families a report can use. MSExcel maps each to its font name (Times New Roman for
    /// any other value).
    /// </summary>
    public enum SysFontName
    {
        TimesNewRoman, Arial, ArialBlack, BookmanOldStyle, ComicSansMS, Garamond, MicrosoftSansSerif, MSSansSerif, MSSerif
    }

    /// <summary>
    /// One header column of an Excel report: its text, its width and the number format of its
    /// cells.
    /// </summary>
    public class TextAndWith
    {
        public string HeaderText;
        public int HeaderCollWith;
        public CellFormat C_Format = CellFormat.General;

        public TextAndWith(string headerText, int headerCollWith)
        {
            HeaderText = headerText;
            HeaderCollWith = headerCollWith;
        }

        public TextAndWith(string headerText, int headerCollWith, CellFormat format)
            : this(headerText, headerCollWith)
        {
            C_Format = format;
        }
    }

    /// <summary>
    /// Whether MSWordAutomation holds an open document.
    /// </summary>
    public enum DocumentStatus
    {
        Unloaded, Loaded
    }
}

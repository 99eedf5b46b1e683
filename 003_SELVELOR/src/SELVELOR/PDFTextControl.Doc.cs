// The control's document state and the calls that read RTF and DOCX and write DOCX.
using System;
using System.IO;

namespace SELVELOR
{
    public partial class PDFTextControl : System.Windows.Forms.Control
    {
        public PDFTextControl()
        {
            Rtfr = new CRtfr(this);
            Draw = new CDraw(this);
            Xml = new CXml(this);
            Xmo = new CXmo(this);
            Drg = new CDrg(this);
            InitTer();
        }

        // an empty document: one line holding the paragraph mark, the default font, paragraph and section
        private void InitTer()
        {
            ParaChar = (char)21;
            CellChar = (char)19;
            // the characters that end a line: paragraph, cell, row, section, page, column and line breaks, and the
            // marks that open and close a header or footer
            BreakChars = new string(new char[] { ParaChar, CellChar, tc.TABLE_CHAR, tc.SECT_CHAR, tc.PAGE_CHAR, (char)0x16, (char)0x0F,
                tc.PHA_HEADER, tc.PHA_FOOTER, tc.PHA_FP_FIRST, tc.PHA_FP_FDR_FIRST, tc.PHA_FP_LEFT, tc.PHA_FP_FDR_LEFT, tc.PHA_FP_PAGE, tc.PHA_FP_FDR_PAGE });
            DefLang = 1033;
            DefTabWidth = 720;
            ScrResX = ScrResY = OrigScrResX = OrigScrResY = 96;
            TextDefColor = System.Drawing.Color.Black;
            PaintEnabled = true;
            TerArg = new tc.StrTerArg();
            TerArg.FontTypeFace = "Arial";
            TerArg.PointSize = 10;
            TerArg.WordWrap = true;

            MaxFonts = 50;
            TerFont = new tc.StrFont[MaxFonts];
            TotalFonts = 1;
            TerFont[0].InUse = true;
            TerFont[0].TypeFace = TerArg.FontTypeFace;
            TerFont[0].TwipsSize = TerArg.PointSize * 20;
            TerFont[0].TextColor = TextDefColor;
            TerFont[0].TextBkColor = tc.CLR_WHITE;
            TerFont[0].UlineColor = tc.CLR_AUTO;
            TerFont[0].ParaStyId = 0;
            TerFont[0].CharStyId = 1;

            PfmtId = new tc.StrPfmt[50];
            TotalPfmts = 1;
            TerTab = new tc.StrTab[20];
            TerTab[0].init();
            TerBlt = new tc.StrBlt[20];
            TotalBlts = 1;
            StyleId = new tc.StrStyleId[20];
            TotalSID = 2;
            for (int i = 0; i < TotalSID; i++)
            {
                StyleId[i].InUse = true;
                StyleId[i].TypeFace = TerArg.FontTypeFace;
                StyleId[i].TwipsSize = TerArg.PointSize * 20;
                StyleId[i].TextColor = tc.CLR_AUTO;
                StyleId[i].TextBkColor = tc.CLR_WHITE;
                StyleId[i].name = i == 0 ? "Normal" : "Default Paragraph Font";
                StyleId[i].type = i == 0 ? tc.STY_PARA : tc.STY_CHAR;
            }

            MaxSects = 10;
            TerSect = new tc.StrSect[MaxSects];
            TerSect1 = new tc.StrSect1[MaxSects];
            TotalSects = 1;
            TerSect[0].init();
            TerSect[0].InUse = true;
            TerSect[0].IsPortrait = IsPortrait = true;
            TerSect[0].columns = 1;
            TerSect[0].LeftMargin = TerSect[0].RightMargin = 1;
            TerSect[0].TopMargin = TerSect[0].BotMargin = 1;
            TerSect[0].HdrMargin = TerSect[0].FtrMargin = 0.5f;
            TerSect[0].PprWidth = 8.5f;
            TerSect[0].PprHeight = 11f;
            TerSect1[0].PgWidth = 8.5f;
            TerSect1[0].PgHeight = 11f;

            TableRow = new tc.StrTableRow[20];
            TableAux = new tc.StrTableAux[20];
            TotalTableRows = 1;
            cell = new tc.StrCell[50];
            CellAux = new tc.StrCellAux[50];
            TotalCells = 1;
            ParaFrame = new tc.StrParaFrame[10];
            TotalParaFrames = 1;
            frame = new tc.StrFrame[10];
            TotalFrames = 1;
            MaxLinesPerWin = 100;
            RowX = new int[MaxLinesPerWin];
            RowY = new int[MaxLinesPerWin];
            RowHeight = new int[MaxLinesPerWin];
            list = new tc.StrList[10];
            ListOr = new tc.StrListOr[10];
            TotalLists = TotalListOr = 1;
            reviewer = new tc.StrReviewer[5];
            TotalReviewers = 1;
            story = new tc.ClsStory[0];
            CharTag = new tc.StrCharTag[10];
            TotalCharTags = 1;
            RtfInfo = new string[20];
            pRtfInfo = new string[20];

            text = new tc.ClsLinePtr[100];
            TotalLines = 1;
            text[0] = new tc.ClsLinePtr();
            text[0].txt = new char[] { ParaChar };
            text[0].fmt = new ushort[] { 0 };
            text[0].len = 1;
            text[0].flags = 1;     // a paragraph end, as the readers mark it
            CurLine = CurCol = 0;
        }

        /// <summary>
        /// Reads a document file into the control: a .docx file through the DOCX reader, any other
        /// file through the RTF reader. Returns false when the reader refuses the file.
        /// </summary>
        public bool ReadTerFile(string file)
        {
            if (file == null)
                return false;
            if (file.ToLower().IndexOf(".docx") >= 0)
            {
                // the document part must be there and well-formed before the document is replaced
                bool zip;
                byte[] doc = Xml.GetXmlFileData(0, file, null, 0, "word/document.xml", out zip);
                if (doc == null)
                    return false;
                try { new System.Xml.XmlDocument { XmlResolver = null }.Load(new MemoryStream(doc)); }
                catch (System.Xml.XmlException) { return false; }
                return Xml.XmlRead(0, file, null) && TotalLines > 0;
            }
            int size;
            char[] mem = TerFileToMem(file, out size);
            if (mem == null)
                return false;
            return Rtfr.RtfRead(1, null, new string(mem), size);
        }

        /// <summary>
        /// Writes the whole document to a .docx file.
        /// </summary>
        public bool SaveTerFile(string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            using (BinaryWriter bw = new BinaryWriter(fs))
            {
                tc.ClsRtfOut rtf = new tc.ClsRtfOut();
                rtf.bFile = bw;
                return Xmo.XmlWrite(rtf, 0, 0, TotalLines - 1, text[TotalLines - 1].len);
            }
        }

        /// <summary>
        /// The file's bytes, one char each; null when the file cannot be read.
        /// </summary>
        public char[] TerFileToMem(string file, out int size)
        {
            size = 0;
            byte[] data;
            try
            {
                data = File.ReadAllBytes(file);
            }
            catch (Exception)
            {
                return null;
            }
            size = data.Length;
            char[] mem = new char[size];
            for (int i = 0; i < size; i++)
                mem[i] = (char)data[i];
            return mem;
        }

        /// <summary>
        /// The text of a line and the font id of each of its characters; -1 when the line does
        /// not exist.
        /// </summary>
        public int TerGetLine(int line, out string LineText, out int[] fonts)
        {
            LineText = null;
            fonts = null;
            if (line < 0 || line >= TotalLines || text[line] == null)
                return -1;
            int len = text[line].len;
            LineText = new string(text[line].txt, 0, len);
            fonts = new int[len];
            for (int i = 0; i < len; i++)
                fonts[i] = text[line].fmt != null && i < text[line].fmt.Length ? text[line].fmt[i] : text[line].UniFmt;
            return len;
        }

        /// <summary>
        /// The type face, point size and style bits of a font id; false when the id is not in use.
        /// </summary>
        public bool GetFontInfo(int font, out string TypeFace, out int PointSize, out int style)
        {
            TypeFace = null;
            PointSize = style = 0;
            if (font < 0 || font >= TotalFonts || !TerFont[font].InUse)
                return false;
            TypeFace = TerFont[font].TypeFace;
            PointSize = TerFont[font].TwipsSize / 20;
            style = TerFont[font].style;
            return true;
        }
    }
}

/*
 * Reads a DOCX package into the editor. XmlRead validates the input, prepares existing tables,
 * lists and reviewers, and builds a fresh tc.ClsRtf parse state and a group stack. It then has
 * ProcessXmlInnerFile read six inner parts in a fixed chain, where any failure stops the chain.
 * All the parsing shares the ClsRtf object and the editor fields reached through e. The helpers do
 * small jobs for that parsing: converting measurement strings to twips, and reading bytes or
 * strings from either a stream or a buffer through a shared index. Others query attributes on the
 * current XmlTextReader node, decode %XX escapes, reload relationships per inner part and pass
 * control words to the RTF handler.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace SELVELOR
{
    partial class CXml : COp
    {
        /// <summary>
        /// Converts a size string to twips. The number starts at the first digit, '.', '-' or '+',
        /// and ends at the first space or the end of the string. The unit is taken from its last
        /// two characters. A percentage gives a negative value with pIsPercentage set. A bare
        /// number is returned as is, or as screen pixels converted by axis when DefaultScr is set.
        /// </summary>
        internal int SizeToTwips2(string size, bool horz, bool HandlePercentage, out bool pIsPercentage, bool DefaultScr)
        {
            int i, len, end;
            int IsPercentage = 0;
            int result = 0;
            string sz = "";

            pIsPercentage = false;
            len = size.Length;
            for (i = 0; i < len; i++)
            {
                if ((size[i] >= '0' && size[i] <= '9') || size[i] == '.' || size[i] == '-' || size[i] == '+')
                    break;
            }

            // With no numeric character anywhere, the result is 0.
            if (i == len)
                return 0;

            for (end = i; end < len; end++)
            {
                if (size[end] == ' ')
                    break;
            }

            e.TempString1 = size.Substring(i, end - i);
            e.TempString1.ToUpper();
            len = e.TempString1.Length;

            // Percentages are handled only when HandlePercentage is set. For example, "50%" gives
            // -50 and "0%" is clamped to -1. The sign marks a percentage to the caller. With
            // HandlePercentage off, the string falls through to the unit checks.
            if (len > 1 && e.TempString1[len - 1] == '%')
            {
                if (HandlePercentage)
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 1);
                    int val2 = ToInt(e.TempString1);
                    if (val2 < 1)
                        val2 = 1;
                    pIsPercentage = true;
                    return - val2;
                }
            }

            // Only strings longer than two characters can carry a unit, so "12" goes to the
            // plain-number path below while "5pt" is checked here.
            if (len > 2)
            {
                if (len >= 2) sz = e.TempString1.Substring(len - 2); else sz = "";
                // Points are 20 twips each: "12pt" gives 240.
                if (OurCmp(sz, "pt"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    return (int) (UsaStrToDouble(e.TempString1) * 20);
                }
                else if (OurCmp(sz, "pi"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Picas are taken as whole numbers through ToInt, at 12 points of 20 twips
                    // each, so "2pi" gives 480.
                    return ToInt(e.TempString1) * 12 * 20;
                }
                else if (OurCmp(sz, "in"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Inches are 1440 twips: "0.5in" gives 720.
                    return (int)(UsaStrToDouble(e.TempString1) * 1440);
                }
                else if (OurCmp(sz, "mm"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Millimetres are 1440/25.4 twips. "10mm" gives 566.9, which the cast
                    // truncates to 566.
                    return (int) (UsaStrToDouble(e.TempString1) * 1440 * 10 / 254);
                }
                else if (OurCmp(sz, "cm"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Centimetres are 1440/2.54 twips: "2.5cm" gives 1417.3, truncated to 1417.
                    return (int) (UsaStrToDouble(e.TempString1) * 1440 * 100 / 254);
                }
                else if (OurCmp(sz, "em"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Em is converted exactly like a pica, 240 twips per unit.
                    return ToInt(e.TempString1) * 12 * 20;
                }
                else if (OurCmp(sz, "px"))
                {
                    e.TempString1 = e.TempString1.Substring(0, len - 2);
                    // Pixels go through the screen-to-twips conversion for the axis chosen by
                    // horz.
                    int val2 = ToInt(e.TempString1);
                    if (horz)
                        result = ScrToTwipsX(val2);
                    else
                        result = ScrToTwipsY(val2);
                    return result;
                }

                // No recognised unit: the integer value is used. It is converted as screen pixels
                // only when DefaultScr is set; IsPercentage just holds the parsed number here.
                IsPercentage = result = ToInt(e.TempString1);
                if (DefaultScr)
                {
                    if (horz)
                        result = ScrToTwipsX(IsPercentage);
                    else
                        result = ScrToTwipsY(IsPercentage);
                }
                return result;
            }

            // Same handling for numbers of one or two characters, which skip the unit checks.
            IsPercentage = result = ToInt(e.TempString1);
            if (DefaultScr)
            {
                if (horz)
                    result = ScrToTwipsX(IsPercentage);
                else
                    result = ScrToTwipsY(IsPercentage);
            }
            return result;
        }

        /// <summary>
        /// Records the node name on rtf and sets SkipNodeStack to 1. It always returns true, so a
        /// caller can return its result directly.
        /// </summary>
        internal bool SkipXmlNode(tc.ClsRtf rtf, string node)
        {
            rtf.SkipNode = node;
            rtf.SkipNodeStack = 1;
            return true;
        }

        /// <summary>
        /// Copies size bytes into a new OutBuf, from iStream when one is given or else from InBuf
        /// at InBufIdx. On success InBufIdx advances by size in both modes, so callers keep one
        /// position counter whichever source is used.
        /// </summary>
        internal bool TerFarRead(FileStream iStream, byte[] InBuf, ref int InBufIdx, int InBufLen, int size, out byte[] OutBuf)
        {
            int src, i;
            int pidx, plen;
            OutBuf = new byte[size];
            pidx = InBufIdx;
            plen = InBufLen;
            if (iStream != null)
            {
                try
                {
                    iStream.Read(OutBuf, 0, size);
                }
                catch (System.Exception) { return false; }
            }
            else
            {
                // Buffer mode refuses to read past InBufLen. For example, index 90, size 20 and
                // length 100 return false with the index unchanged.
                if (pidx + size > plen)
                    return false;

                src = pidx;
                for (i = 0; i < size; i++)
                    OutBuf[i] = InBuf[src + i];
            }

            // The index also advances in stream mode, keeping it in step with the stream position.
            InBufIdx = InBufIdx + size;
            return true;
        }

        /// <summary>
        /// Skips SkipBytes with the same two modes as TerFarRead. A stream seeks relative to its
        /// current position, while buffer mode only checks bounds and moves the index.
        /// </summary>
        internal bool TerFarSkip(FileStream iStream, byte[] InBuf, ref int InBufIdx, int InBufLen, int SkipBytes)
        {
            int pidx, plen;
            pidx = InBufIdx;
            plen = InBufLen;

            if (iStream != null)
            {
                try
                {
                    iStream.Seek(SkipBytes, SeekOrigin.Current);
                }
                catch (System.Exception) { return false; }
            }
            else
            {
                if (pidx + SkipBytes > plen)
                    return false;
            }
            InBufIdx = InBufIdx + SkipBytes;
            return true;
        }

        /// <summary>
        /// Reads size bytes as a string, turning each byte into one char with the same value
        /// (0–255) and no text decoding. Like TerFarRead, it advances InBufIdx by size on success.
        /// </summary>
        internal bool TerReadString(FileStream iStream, byte[] InBuf, ref int InBufIdx, int InBufLen, int size, out string OutStr)
        {
            int src, i;
            int pidx, plen;
            byte[] array1 = new byte[size];
            char[] array2 = new char[size];
            OutStr = "";

            pidx = InBufIdx;
            plen = InBufLen;

            if (iStream != null)
            {
                try
                {
                    iStream.Read(array1, 0, size);
                }
                catch (System.Exception) { return false; }
            }
            else
            {
                // The bounds check runs before any copying; on failure OutStr stays empty and the
                // index does not move.
                if (pidx + size > plen)
                    return false;
            }

            if (iStream != null)
            {
                for (i = 0; i < size; i++)
                    array2[i] = (char)array1[i];
            }
            else
            {
                src = pidx;
                for (i = 0; i < size; i++)
                    array2[i] = (char)InBuf[src + i];
            }

            OutStr = new string(array2);
            InBufIdx = InBufIdx + size;
            return true;
        }

        /// <summary>
        /// Lets XML parsing reuse the RTF control-word handler. It loads the word and parameter
        /// into rtf, calls ProcessRtfControl, then clears both so later input is not taken as a
        /// control word.
        /// </summary>
        internal bool ToRtfControl(tc.ClsRtf rtf, string CurWord, int IntParam)
        {
            rtf.CurWord = CurWord;
            rtf.IntParam = IntParam;
            rtf.IsControlWord = true;
            ProcessRtfControl(rtf);
            rtf.CurWord = "";
            rtf.IntParam = 0;
            rtf.IsControlWord = false;
            return true;
        }

        /// <summary>
        /// Derives the relationship part for the current inner file. For example,
        /// "word/header1.xml" becomes "word/_rels/header1.xml.rels", and a name outside "word/" is
        /// appended whole.
        /// </summary>
        internal bool UpdateXmlRels(tc.ClsRtf rtf)
        {
            string rels;
            int InXml = 0;
            rels = "word/_rels/";
            if (rtf.InnerFile.StartsWith("word/"))
                rels += rtf.InnerFile.Substring(5);
            rels += ".rels";

            // Relationships are re-read only when the derived name differs from the loaded
            // RelFile, and TotalXmlRels is zeroed first so the previous part's entries are
            // dropped.
            if (strcmpi(rels, rtf.RelFile) !=  0)
            {
                rtf.RelFile = rels;
                rtf.TotalXmlRels = 0;
                // XmFile is switched to 5, the code XmlRead uses for document.xml.rels, for the
                // nested read. It is then restored so the caller's current part type is unchanged.
                InXml = rtf.XmFile;
                rtf.XmFile = 5;
                ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, rtf.RelFile, true);
                rtf.XmFile = InXml;
            }
            return true;
        }

        /// <summary>
        /// Decodes percent escapes in place: each '%' and the two characters after it become one
        /// char from HexStrToDec. Null or empty input is left unchanged, and the result is always
        /// true.
        /// </summary>
        internal bool XlateHexChars(ref string str)
        {
            if (str != null)
            {
                int i, j;
                int len, val;

                len = str.Length;
                if (len == 0)
                { 
                    return true;
                }
                char[] retVal = new char[len + 1];

                for (i = j = 0; i < len; i++, j++)
                {
                    // An escape needs two characters after the '%', so a trailing "%4" is copied
                    // literally. i skips the two consumed characters while j moves by one, so the
                    // output is never longer than the input.
                    if (i + 2 < len && str[i] == '%')
                    {
                        val = HexStrToDec(str.Substring(i + 1, 2), 2);
                        retVal[j] = (char)val;
                        i = i + 2;
                    }
                    else retVal[j] = str[i];
                }
                str = new string(retVal, 0, j); 
            }
           return true;
        }
        /// <summary>
        /// Presence test for a prefixed attribute; the value is discarded.
        /// </summary>
        private bool XmlAttrib(tc.ClsRtf rtf, string attrib)
        {
            string val; return XmlAttrib(rtf, attrib, out val);
        }
        /// <summary>
        /// Qualifies the name with the current element's prefix, so on "w:b" the name "val" is
        /// looked up as "w:val". A missing attribute gives null and false.
        /// </summary>
        private bool XmlAttrib(tc.ClsRtf rtf, string attrib, out string pOut)
        {
            XmlTextReader rdr = rtf.pRdr;
            attrib = rdr.Prefix + ":" + attrib;
            pOut = rdr[attrib];
            return (pOut != null);
        }
        /// <summary>
        /// Looks the name up exactly as given, for attributes that are already qualified or
        /// unprefixed.
        /// </summary>
        private bool XmlAttribQ(tc.ClsRtf rtf, string attrib, out string pOut)
        {
            XmlTextReader rdr = rtf.pRdr;
            pOut = rdr[attrib];
            return (pOut != null);
        }
        /// <summary>
        /// Reads an on/off property. It returns true when val is absent or is anything other than
        /// exactly "off", "0" or "false", with the comparison case-sensitive. So a bare w:b element
        /// counts as on, and w:val="0" as off.
        /// </summary>
        private bool XmlAttribVal(tc.ClsRtf rtf)
        {
            XmlTextReader rdr = rtf.pRdr;
            string val = "";
            return ((!XmlAttrib(rtf, "val", out val)) || (val != "off" && val != "0" && val != "false"));
        }
        /// <summary>
        /// The length test uses len1, not str1.Length, before a case-insensitive comparison of the
        /// whole strings.
        /// </summary>
        private bool XmlCmp(string str1, int len1, string str2)
        {
            if (len1 != str2.Length)
                return false;
            return (string.Compare(str1, str2, true) == 0);
        }
        /// <summary>
        /// Substring keeps the colon, so "w:tbl" becomes ":tbl" and matches only if str2 starts
        /// with ':'. Names without a colon are compared whole, ignoring case.
        /// </summary>
        private bool XmlCmpSuffix(string str1, string str2)
        {
            int pIdx = str1.IndexOf(":");
            if (pIdx >= 0)
                str1 = str1.Substring(pIdx);
            return (string.Compare(str1, str2, true) == 0);
        }
        /// <summary>
        /// Entry point for reading. With input 0, InFile is a path whose name must contain ".docx"
        /// in any case. Otherwise InBuf and its length are handed to the part readers.
        /// </summary>
        internal bool XmlRead(int input, string InFile, byte[] InBuf)
        {
            int i;
            int BufLen = 0;
            tc.ClsRtf rtf = null;
            tc.StrRtfGroup[] group = null;
            bool RetVal = true;
            Cursor tmp=null;
            tc.StrRtfPict pCurPict = new tc.StrRtfPict().init();
            tc.StrRtfObject TxObject = new tc.StrRtfObject();
            bool noOp=false;

            dm("XmlRead");
            if (input == 0 && InFile.ToLower().IndexOf(".docx") <  0)
                return false;

            if (InBuf != null)
                BufLen = InBuf.Length;

            // If the settings.xml probe leaves noOp false, reading stops with false before any
            // editor state is changed.
            GetXmlFileData(input, InFile, InBuf, BufLen, "word/settings.xml", out noOp);
            if (!noOp)
                return false;

            e.RtfInput = input;
           e.FootnoteRest = "";
            e.FootnoteRestFont = 0;
            // Existing in-use rows and cells get flag bits set and auxiliary flags cleared. List
            // ids are reset to -1 and reviewers are renumbered by position before the import
            // starts.
            for ( i = 0 ; i < e.TotalTableRows; i++)
            {
                if (e.TableRow[i].InUse)
                    e.TableRow[i].flags |= 16384;
                tc.ResetUintFlag(ref e.TableAux[i].flags, 55);
            }
            for (i = 0; i < e.TotalCells; i++)
            {
             if (e.cell[i].InUse)
                {
                    e.cell[i].flags |= 1024;
                    tc.ResetUintFlag(ref e.CellAux[i].flags, 8);
                }
            }
            for (i = 0; i < e.TotalLists; i++)
                e.list[i].id = -1;
            for (i = 0; i < e.TotalReviewers; i++)
                e.reviewer[i].RtfId = i;

            // The new ClsRtf carries all parse state shared with ProcessXmlInnerFile. Paper size
            // comes from the section of the current line, converted from inches to twips.
            rtf = new tc.ClsRtf();
            rtf.InitArray();
            int st;
            st=GetSection(e.CurLine);
            rtf.PaperWidth = (int) InchesToTwips(e.TerSect1[st].PgWidth);
            rtf.PaperHeight = (int) InchesToTwips(e.TerSect1[st].PgHeight);
            rtf.InitTblCol = -1;
            rtf.CurTabType = 0;
            rtf.lang = e.DefLang;

            rtf.InXml = true;
            rtf.InputType = input;
            rtf.XmlBuf = InBuf;
            rtf.BufLen = BufLen;
            rtf.XmlInFile = InFile;
            rtf.DocDefaultGroup = -1;
            rtf.SkipNode = "";
            rtf.InnerFile = "";
            rtf.RelFile = "";
            tc.StrListLevel ls;
            ls = new tc.StrListLevel();
            rtf.pListLevel = ls.init();
            if (input == 0)
                rtf.file = InFile;

            rtf.TypeFace = e.TerArg.FontTypeFace; 
            rtf.TypeFaceDB = e.TerArg.FontTypeFace;
            rtf.TypeFaceHi = e.TerArg.FontTypeFace;
            rtf.TypeFaceCs = e.TerArg.FontTypeFace;
            rtf.MajorFont.TypeFace = e.TerArg.FontTypeFace;
            rtf.MajorFont.TypeFaceEA = e.TerArg.FontTypeFace;
            rtf.MajorFont.TypeFaceCS = e.TerArg.FontTypeFace;
            rtf.MinorFont.TypeFace = e.TerArg.FontTypeFace;
            rtf.MinorFont.TypeFaceEA = e.TerArg.FontTypeFace;
            rtf.MinorFont.TypeFaceCS = e.TerArg.FontTypeFace; 


            // A document counts as empty only when it has one line of at most one character.
            if (e.TotalLines == 1 && e.text[0].len <= 1)
                rtf.EmptyDoc = true;

            // The group stack is allocated in full and each entry initialised, then group[0] gets
            // the root defaults.
            group = rtf.group = new tc.StrRtfGroup[MAX_RTF_GROUPS];
            for (i = 0 ; i < MAX_RTF_GROUPS; i++)
            {
                group[i] = new tc.StrRtfGroup();
                group[i].init();
            }


            group[0].rtf = rtf;
            group[0].CharStyId = 1;
            group[0].CharSet = 1;
            group[0].CellPatBC = tc.CLR_WHITE;
            group[0].CharPatBC = tc.CLR_WHITE;
            group[0].CellBorderType = 8;
            group[0].ParaBkColor = tc.CLR_WHITE;
            group[0].shape.WrapType = 1;
            group[0].shape.WrapSide = 0;
            group[0].shape.type = -1;
            group[0].UcIgnoreCount = 1;
            group[0].TextBoxMargin = -1;
            group[0].OutlineLevel = -1;
            group[0].RowBand = -2;
            group[0].ParaBorderColor = tc.CLR_AUTO;
            group[0].TypeFace = e.TerArg.FontTypeFace; 
            group[0].TypeFaceDB = e.TerArg.FontTypeFace;
            group[0].TypeFaceHi = e.TerArg.FontTypeFace;
            group[0].TypeFaceCs = e.TerArg.FontTypeFace;
            group[0].FontFamily = "nil";
            // InXml was set true just above, so this always gives 20.
            group[0].PointSize2 = (rtf.InXml?20:2*e.TerArg.PointSize);
            group[0].TextColor = e.TerFont[0].TextColor;
            group[0].TextBkColor = tc.CLR_WHITE;
            group[0].UlineColor = tc.CLR_AUTO;
            group[0].XmlShape.ShapeId = "";
            for (i = 0; i < 21; i++)
                group[0].BorderColor[i] = tc.CLR_AUTO;

            group[0].blt = e.TerBlt[0];

            e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = e.RtfParaFID = 0;
            e.RtfInEquation = false;
            e.RtfParaFrameInfo = new tc.StrRtfParaFrameInfo();
            e.FirstFreeCellId = 0;

            // Painting stays off for the whole read and is restored at the end whatever the
            // outcome. RetVal remains false until every part succeeds.
            bool OldPaint = e.PaintEnabled;
            e.PaintEnabled = false;
            RetVal = false;
            InitRtfGroup(rtf, rtf.GroupLevel);

            // A wait cursor is shown unless TerFlags bit 512 is set; the saved cursor is put back
            // after the read.
            if (False(e.TerFlags & 512))
            {
                tmp = e.Cursor;
                e.Cursor = Cursors.WaitCursor;
            }

            // Phase 1 of ImportRtfData runs before any part is read. If it fails, no part is read
            // and RetVal stays false.
            if (ImportRtfData(1, ref group[rtf.GroupLevel], null, pCurPict, TxObject))
            {
                e.UseHtmlAutoSpacing = true;

                e.UseW2007Features = true;
                e.NoW2003Features = true;
                e.UseIndentBefTab = true;

                rtf.sect = e.TerSect[rtf.InitSect].Copy();
                if (True(e.TerFlags3 & 32768))
                    rtf.sect.IsPortrait = true;

                // Lower group levels take the flags, level and frame info of the current level.
                for (i = 0; i < rtf.GroupLevel; i++)
                {
                    group[i].flags = group[rtf.GroupLevel].flags;
                    group[i].FrmFlags = group[rtf.GroupLevel].FrmFlags;
                    group[i].level = group[rtf.GroupLevel].level;
                    group[i].ParaFrameInfo = group[rtf.GroupLevel].ParaFrameInfo;
                }
              // The stack is kept at level 1 or deeper by copying group 0 upward, so the root
              // group is not changed during parsing.
              if (rtf.GroupLevel == 0)
                {
                    rtf.GroupLevel++;
                    rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                }

                rtf.InitialCell = e.RtfCurCellId;
                rtf.InitialParaFID = e.RtfParaFID;
                group[rtf.GroupLevel].ParentCell = rtf.InitialCell;

                // CellLevel comes from the starting cell when the read begins inside one;
                // otherwise it is -1.
                if (rtf.InitialCell > 0)
                    group[rtf.GroupLevel].CellLevel = e.cell[rtf.InitialCell].level;
                else
                    group[rtf.GroupLevel].CellLevel = -1;

                // XmFile is set before each part, and each later part is read only if the one
                // before succeeded. The document body is read last, after relationships, settings,
                // fonts, numbering and styles.
                rtf.XmFile = 5;
                if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/_rels/document.xml.rels", false))
                {
                    rtf.XmFile = 7;
                    if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/settings.xml", false))
                    {
                        rtf.XmFile = 2;
                        if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/fontTable.xml", false))
                        {
                            rtf.XmFile = 9;
                            if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/numbering.xml", false))
                            {
                                rtf.XmFile = 3;
                                if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/styles.xml", false))
                                {
                                    rtf.XmFile = 1;
                                    if (ProcessXmlInnerFile(rtf, input, InFile, InBuf, "word/document.xml", false))
                                        RetVal = true;
                                }
                            }
                        }
                    }
                }
            }

            // Pending text is flushed and any unfinished row removed whether or not the parts
            // succeeded.
            SendRtfText(rtf);

            if (rtf.OpenRowId > 0)
                DeleteRtfRow(rtf, rtf.OpenRowId);

            // Phase 2 of ImportRtfData runs only on success; on failure InRtfRead is just cleared.
            if (RetVal)
                ImportRtfData(2, ref group[0], rtf, pCurPict, TxObject);
            else
                e.InRtfRead = false;

            if (True(tmp))
                e.Cursor = tmp;
            
            // Table styles gathered during the read are discarded before returning.
            e.TblStyle = null;
            e.TotalTblStyles = e.MaxTblStyles = 0;

            group = null;
            rtf = null;
            e.PaintEnabled = OldPaint;
            // Returns whether every inner part was parsed.
            return RetVal;
        }
    }
}

/*
 * Builds the in-memory XML parts of a WordprocessingML package: the main document, footnote or
 * endnote parts, relationship parts and app properties, each held in its own slot of rtf.XmlBuf.
 * Writing always goes to the one slot named by rtf.CurXmlBuf, so the Init and New methods take the
 * next slot, switch to it with SwitchXmlBuf, write its prolog and root start tag, register
 * relationships or content types, and then switch back. Run and paragraph openers write the
 * wrapper elements for custom XML, tracked revisions and hyperlinks, and set bits in rtf.XmoFlags.
 * SetXmlColSpan works out a shared column grid for a table, and SsDeflate compresses finished
 * bytes.
 */
using System;
using System.IO;
using static SELVELOR.tc;

namespace SELVELOR
{
    partial class CXmo : COp
    {
        /// <summary>
        /// Creates the main document part and leaves it current with w:document and w:body open, so
        /// body text can follow at once. It returns the index of its relationship buffer, or -1 if
        /// the document buffer can't be allocated; its own index is kept in rtf.DocumentIdx.
        /// </summary>
        internal int InitXmlMainDoc(tc.ClsRtfOut rtf)
        {
            int DocIdx;
            // Grow the slot table before taking slot TotalXmlBufs, so the new index is always
            // inside XmlBuf.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);
            DocIdx = rtf.DocumentIdx = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[DocIdx] = new tc.ClsXmlBuf();
            rtf.XmlBuf[DocIdx].IsOpen = true;
            rtf.XmlBuf[DocIdx].type = tc.XmlBufType2.XmlBufMainDoc;
            rtf.XmlBuf[DocIdx].HiComp = true;
            rtf.XmlBuf[DocIdx].compress = true;
            rtf.XmlBuf[DocIdx].name = "word/document.xml";
            if (!AllocXmlBuf(rtf, DocIdx, 5000))
                return -1;
            SwitchXmlBuf(rtf, DocIdx);
            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            // EndTag false writes "<w:document " with the tag left open so the namespace
            // attributes can follow before the explicit ">".
            OpenXmlBlock(rtf, "w:document", false);
            WriteCommonXmlns(rtf);
            WriteXmlText(rtf, ">");
            OpenXmlBlock(rtf, "w:body", true);
            // NewXmlRelBuf switches back to the buffer that was current when it was called, which
            // is DocIdx here, so the main document stays the target for later writes.
            rtf.XmlBuf[DocIdx].RelBuf = NewXmlRelBuf(rtf, "word/_rels/document.xml.rels");
            return rtf.XmlBuf[DocIdx].RelBuf;
        }

        /// <summary>
        /// Creates the footnotes or endnotes part, writes only its root start tag, gives it a
        /// relationship buffer, links it from the relationship buffer of the buffer current on
        /// entry and registers its content type. It restores that buffer before returning the new
        /// part's index, or -1 if allocation fails.
        /// </summary>
        internal int InitXmlNote(tc.ClsRtfOut rtf, bool footnote)
        {
            // Saved before any switching, because the relationship to the notes part belongs to
            // this buffer's relationship part, and this buffer is made current again at the end.
            int rtfBuf = rtf.CurXmlBuf;
            int NoteBuf = 0;
            string FileBaseName = "", StoryType, CurName;
            FileBaseName = footnote ? "footnotes" : "endnotes";
            StoryType = footnote ? "w:footnotes" : "w:endnotes";
            // Like the other Init and New methods, this one checks MaxXmlBufs before
            // taking the next slot.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);
            NoteBuf = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[NoteBuf] = new tc.ClsXmlBuf();
            rtf.XmlBuf[NoteBuf].IsOpen = true;
            rtf.XmlBuf[NoteBuf].type = footnote ? tc.XmlBufType2.XmlBufFootnote : tc.XmlBufType2.XmlBufEndnote;
            rtf.XmlBuf[NoteBuf].HiComp = true;
            rtf.XmlBuf[NoteBuf].compress = true;
            CurName = string.Format("word/{0}.xml", FileBaseName);
            rtf.XmlBuf[NoteBuf].name = CurName;
            if (!AllocXmlBuf(rtf, NoteBuf, 5000))
                return -1;
            SwitchXmlBuf(rtf, NoteBuf);
            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, StoryType, false);
            WriteCommonXmlns(rtf);
            WriteXmlText(rtf, ">");
            CurName = string.Format("word/_rels/{0}.xml.rels", FileBaseName);
            rtf.XmlBuf[NoteBuf].RelBuf = NewXmlRelBuf(rtf, CurName);
            SwitchXmlBuf(rtf, NoteBuf);

            // The notes relationship is only added when the calling buffer has a relationship
            // buffer index above zero.
            if (rtf.XmlBuf[rtfBuf].RelBuf > 0)
            {
                // The target is relative to the word folder, for example "footnotes.xml", while
                // the content type path below is absolute from the package root, for example
                // "/word/footnotes.xml".
                string RelUrl = string.Format("{0}.xml", FileBaseName);
                SwitchXmlBuf(rtf, rtf.XmlBuf[rtfBuf].RelBuf);
                if (True(footnote))
                    AddRelationship(rtf, FileBaseName, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footnotes", RelUrl);
                else
                    AddRelationship(rtf, FileBaseName, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/endnotes", RelUrl);
            }
            CurName = string.Format("/word/{0}.xml", FileBaseName);
            if (footnote)
                AddContentType(rtf, CurName, "application/vnd.openxmlformats-officedocument.wordprocessingml.footnotes+xml");
            else
                AddContentType(rtf, CurName, "application/vnd.openxmlformats-officedocument.wordprocessingml.endnotes+xml");

            SwitchXmlBuf(rtf, rtfBuf);
            return NoteBuf;
        }

        /// <summary>
        /// Builds a style id from style sty's name by keeping only ASCII letters and digits, so
        /// "Heading 1" becomes "Heading1" and "Título" becomes "Ttulo". A null name gives an empty
        /// id, and two names that differ only in dropped characters give the same id.
        /// </summary>
        internal string MakeXmlStyleId(tc.ClsRtfOut rtf,
              int sty)
        {
            int i, j;
            string StyName, IdName;
            StyName = e.StyleId[sty].name;
            if (StyName == null) StyName = "";
            // One extra slot is allocated, but only the first j characters are turned into the
            // string.
            char[] IdNameBuf = new char[StyName.Length + 1];
            for (i = j = 0; i < StyName.Length; i++)
                if ((StyName[i] >= 'a' && StyName[i] <= 'z') ||
                     (StyName[i] >= 'A' && StyName[i] <= 'Z') ||
                     (StyName[i] >= '0' && StyName[i] <= '9'))
                {
                    IdNameBuf[j] = StyName[i];
                    j++;
                }
            IdName = new string(IdNameBuf, 0, j);
            return IdName;
        }

        /// <summary>
        /// Like MakeXmlStyleId, but spaces and hyphens are kept as well, so "Heading 1" stays
        /// "Heading 1" and "Body-Text!" becomes "Body-Text".
        /// </summary>
        internal string MakeXmlStyleName(tc.ClsRtfOut rtf,
                   int sty)
        {
            int i, j;
            string StyName, OutName;
            StyName = e.StyleId[sty].name;
            if (StyName == null) StyName = "";
            char[] OutNameBuf = new char[StyName.Length + 1];
            for (i = j = 0; i < StyName.Length; i++)
                if ((StyName[i] >= 'a' && StyName[i] <= 'z') ||
                     (StyName[i] >= 'A' && StyName[i] <= 'Z') ||
                     (StyName[i] >= '0' && StyName[i] <= '9') ||
                     (StyName[i] == ' ' || StyName[i] == '-'))
                {
                    OutNameBuf[j] = StyName[i];
                    j++;
                }
            OutName = new string(OutNameBuf, 0, j);
            return OutName;
        }

        /// <summary>
        /// Creates a relationship part with file name RelFileName, writes its prolog and open
        /// Relationships element, and returns its slot index or -1 on allocation failure. The
        /// buffer current on entry is current again on return.
        /// </summary>
        internal int NewXmlRelBuf(tc.ClsRtfOut rtf,
                string RelFileName)
        {
            int rtfBuf = rtf.CurXmlBuf;
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);
            int RelBuf = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[RelBuf] = new tc.ClsXmlBuf();
            rtf.XmlBuf[RelBuf].IsOpen = true;
            rtf.XmlBuf[RelBuf].type = tc.XmlBufType2.XmlBufRelationship;
            rtf.XmlBuf[RelBuf].HiComp = true;
            rtf.XmlBuf[RelBuf].compress = true;
            rtf.XmlBuf[RelBuf].name = RelFileName;
            if (!AllocXmlBuf(rtf, RelBuf, 5000))
                return -1;
            SwitchXmlBuf(rtf, RelBuf);
            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, "Relationships", false);
            // The trailing space after each attribute keeps attributes apart, because ">" is
            // written as separate text.
            WriteXmlText(rtf, "xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\" ");
            WriteXmlText(rtf, ">");
            SwitchXmlBuf(rtf, rtfBuf);
            return RelBuf;
        }

        /// <summary>
        /// Removes every occurrence of SkipWord from str, searching again from the start after each
        /// cut. For example, "a&lt;b&gt;c&lt;b&gt;" with "&lt;b&gt;" gives "ac".
        /// </summary>
        internal string OmitXmlText(tc.ClsRtfOut rtf,
                    string str,
                    string SkipWord)
        {
            int TagLoc;
            int SkipLen = SkipWord.Length;
            while ((TagLoc = str.IndexOf(SkipWord)) >= 0)
                str = str.Substring(0, TagLoc) + str.Substring(TagLoc + SkipLen);
            return str;
        }

        /// <summary>
        /// Writes "&lt;TagName&gt;" when EndTag is true, or "&lt;TagName " when it is false so the
        /// caller can add attributes and then write "&gt;" itself. With an empty or null name,
        /// EndTag true writes a lone "&gt;", which closes a start tag already left open, and EndTag
        /// false writes nothing.
        /// </summary>
        internal bool OpenXmlBlock(tc.ClsRtfOut rtf,
                       string TagName,
                       bool EndTag = true)
        {
            string TagStr = "";
            if (TagName != null && TagName.Length > 0)
            {
                TagStr = "<";
                TagStr += TagName;
                if (!EndTag)
                    TagStr += " ";
            }
            if (EndTag)
                TagStr += ">";
            WriteXmlText(rtf, TagStr);
            return true;
        }

        /// <summary>
        /// When the paragraph format carries a nonzero AuxId or Aux1Id, the paragraph is wrapped in
        /// a w:customXml element named SSParaPr whose properties store both ids as attributes. The
        /// XMO_FLAG_CUSTOM_XML_FIELD bit records that this wrapper is open, and w:p is always
        /// opened last.
        /// </summary>
        internal bool OpenXmlParaBlock(tc.ClsRtfOut rtf,
                      int ParaId)
        {
            if (e.PfmtId[ParaId].AuxId != 0 || e.PfmtId[ParaId].Aux1Id != 0)
            {
                OpenXmlBlock(rtf, "w:customXml", false);
                WriteXmlTagStr(rtf, "", "w:element", "SSParaPr", false);
                WriteXmlText(rtf, ">");
                if (OpenXmlBlock(rtf, "w:customxmlPr", true))
                {
                    WriteXmlTagStr(rtf, "w:attr", "w:name", "AuxId", false);
                    WriteXmlTagInt(rtf, "", "w:val", e.PfmtId[ParaId].AuxId, true);
                    WriteXmlTagStr(rtf, "w:attr", "w:name", "Aux1Id", false);
                    WriteXmlTagInt(rtf, "", "w:val", e.PfmtId[ParaId].Aux1Id, true);
                    CloseXmlBlock(rtf, "w:customxmlPr");
                }
                rtf.XmoFlags |= tc.XMO_FLAG_CUSTOM_XML_FIELD;
            }
            OpenXmlBlock(rtf, "w:p", true);
            return true;
        }

        /// <summary>
        /// Writes the wrappers for a run in a fixed order (custom XML, tracked insertion, tracked
        /// deletion, hyperlink) and then opens w:r. Each wrapper is written only when the font
        /// entry calls for it, and the flags in rtf.XmoFlags record which ones were opened.
        /// </summary>
        internal bool OpenXmlRunBlock(tc.ClsRtfOut rtf,
                     int RunFont)
        {
            string TimeStr;
            // The hyperlink relationship goes into the relationship buffer of this buffer, so the
            // index must be taken before any switch.
            int rtfBuf = rtf.CurXmlBuf;
            if (e.TerFont[RunFont].AuxId != 0 || e.TerFont[RunFont].Aux1Id != 0)
            {
                OpenXmlBlock(rtf, "w:customXml", false);
                WriteXmlTagStr(rtf, "", "w:element", "SSRunPr", false);
                WriteXmlText(rtf, ">");
                if (OpenXmlBlock(rtf, "w:customxmlPr", true))
                {
                    WriteXmlTagStr(rtf, "w:attr", "w:name", "AuxId", false);
                    WriteXmlTagInt(rtf, "", "w:val", e.TerFont[RunFont].AuxId, true);
                    WriteXmlTagStr(rtf, "w:attr", "w:name", "Aux1Id", false);
                    WriteXmlTagInt(rtf, "", "w:val", e.TerFont[RunFont].Aux1Id, true);
                    CloseXmlBlock(rtf, "w:customxmlPr");
                }
                rtf.XmoFlags |= tc.XMO_FLAG_CUSTOM_XML_RUN;
            }
            if (e.TerFont[RunFont].InsRev > 0)
            {
                OpenXmlBlock(rtf, "w:ins", false);
                // TrackId is advanced before each revision so every w:ins and w:del in the output
                // gets a new w:id; a run that is both inserted and deleted uses two ids.
                rtf.TrackId++;
                WriteXmlTagInt(rtf, "", "w:id", rtf.TrackId, false);
                WriteXmlTagStr(rtf, "", "w:author", e.reviewer[e.TerFont[RunFont].InsRev].name, false);
                TimeStr = FormatXmlDateTime(rtf, e.TerFont[RunFont].InsTime);
                WriteXmlTagStr(rtf, "", "w:date", TimeStr, false);
                WriteXmlText(rtf, ">");
            }
            if (e.TerFont[RunFont].DelRev > 0)
            {
                OpenXmlBlock(rtf, "w:del", false);
                rtf.TrackId++;
                WriteXmlTagInt(rtf, "", "w:id", rtf.TrackId, false);
                WriteXmlTagStr(rtf, "", "w:author", e.reviewer[e.TerFont[RunFont].DelRev].name, false);
                TimeStr = FormatXmlDateTime(rtf, e.TerFont[RunFont].DelTime);
                WriteXmlTagStr(rtf, "", "w:date", TimeStr, false);
                WriteXmlText(rtf, ">");
                // This flag makes OpenXmlTextBlock write w:delText instead of w:t for this run's
                // text.
                rtf.XmoFlags |= tc.XMO_FLAG_DEL_IN_RUN;
            }
            if (e.TerFont[RunFont].FieldId == tc.FIELD_HYPERLINK && e.TerFont[RunFont].FieldCode != null)
            {
                string NewTarget, Query = "", mlPath;
                OpenXmlBlock(rtf, "w:hyperlink", false);
                rtf.HlinkId++;
                // The r:id written here, such as "HLink3" for the third hyperlink, must equal the
                // relationship id that AddRelationship writes below. HlinkId is incremented first
                // so ids are never reused.
                mlPath = string.Format("HLink{0}", rtf.HlinkId);
                WriteXmlTagStr(rtf, "", "r:id", mlPath, false);
                WriteXmlTagInt(rtf, "", "w:history", 1, false);
                WriteXmlText(rtf, ">");
                int rBuf = rtf.XmlBuf[rtfBuf].RelBuf;
                SwitchXmlBuf (rtf, rBuf);
                Query = e.TerFont[RunFont].FieldCode.Trim();
                if (Query.IndexOf("file:///") < 0 &&
                    Query.IndexOf("http://") < 0 &&
                    Query.IndexOf("https://") < 0 &&
                    Query.IndexOf("ftp://") < 0)
                    NewTarget = "file:///";
                else
                    NewTarget = "";
                int i;
                for (i = 0; i < Query.Length; i++)
                    if (Query[i] != ' ' && Query[i] != ',' && Query[i] != '"' && Query[i] != '\'')
                    {
                        if (Query[i] == '&')
                            NewTarget += "&amp;";
                        else if (Query[i] == '<')
                            NewTarget += "&lt;";
                        else if (Query[i] == '>')
                            NewTarget += "&gt;";
                        else if (Query[i] == '"')
                            NewTarget += "&quot;";
                        else
                            NewTarget += Query[i];
                    }
                AddRelationship(rtf, mlPath,
                  "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink",
                  NewTarget, 
                  "External");
                // Return to the run's buffer so that w:r is written into the story and not into
                // the relationship part.
                SwitchXmlBuf(rtf, rtfBuf);
            }
            OpenXmlBlock(rtf, "w:r", true);
            return true;
        }

        /// <summary>
        /// Chooses the text element for the current run. A deleted run uses w:delText, which takes
        /// priority over field status; otherwise FieldStatus 1 gives w:instrText, and anything else
        /// gives w:t. The close argument is passed on as EndTag.
        /// </summary>
        internal bool OpenXmlTextBlock(tc.ClsRtfOut rtf,
                    bool close)
        {
            string TagName = "w:t";
            if (True(rtf.XmoFlags & tc.XMO_FLAG_DEL_IN_RUN))
                TagName = "w:delText";
            else if (rtf.FieldStatus == 1)
                TagName = "w:instrText";
            OpenXmlBlock(rtf, TagName, close);
            return true;
        }

        /// <summary>
        /// Builds one column grid for a chain of table rows starting at FirstRow, linked by
        /// NextRow, and sets ColSpan on each cell to match it. Every row's left edge and every cell
        /// boundary is collected as an x position, and positions within DefPos (15) of one already
        /// collected are merged with it. The sorted positions give the column widths. Each cell's
        /// span is the number of grid columns whose total width matches its own width within
        /// DefPos. The column count and widths are returned through pColCount and pColWidths, and
        /// pColWidths must have room for that many entries.
        /// </summary>
        internal bool SetXmlColSpan(
            int FirstRow, out int pColCount, int[] pColWidths, out int TblIndent)
        {
            int CurCell, ColCount, MatchCol;
            int MatchRow, CurRow, CurIndent;
            int[] XPos = new int[tc.MaxTableCols + 1];
            int[] ColWid = new int[tc.MaxTableCols + 1];
            int DefPos = 15;
            TblIndent = 0;
            TblIndent = FILE_OPEN_IN_IE;
            // TblIndent ends as the smallest row indent in the chain, unless every indent is at
            // least the starting value; it becomes the first grid position.
            for (CurRow = FirstRow; CurRow > 0; CurRow = e.TableRow[CurRow].NextRow)
                if (e.TableRow[CurRow].indent < TblIndent)
                    TblIndent = e.TableRow[CurRow].indent;
            XPos[0] = TblIndent;
            ColCount = 1;
            MatchRow = FirstRow;
            for (CurRow = FirstRow; CurRow > 0; CurRow = e.TableRow[CurRow].NextRow)
            {
                CurIndent = e.TableRow[CurRow].indent;
                for (CurCell = e.TableRow[CurRow].FirstCell; CurCell > 0; CurCell = e.cell[CurCell].NextCell)
                {
                    for (MatchCol = 0; MatchCol < ColCount; MatchCol++)
                        if (System.Math.Abs(XPos[MatchCol] - CurIndent) <= DefPos)
                            break;
                    // A boundary not close to any collected one is added, but only while ColCount
                    // + 1 stays below MaxTableCols; beyond that the boundary is silently ignored.
                    if (MatchCol == ColCount && ColCount + 1 < tc.MaxTableCols)
                    {
                        XPos[ColCount] = CurIndent;
                        ColCount++;
                    }
                    // CurIndent advances to the cell's right edge, so once a row's cells are done
                    // it holds the row's right edge, which is checked after the loop.
                    CurIndent += e.cell[CurCell].width;
                }
                for (MatchCol = 0; MatchCol < ColCount; MatchCol++)
                    if (System.Math.Abs(XPos[MatchCol] - CurIndent) <= DefPos)
                        break;
                if (MatchCol == ColCount && ColCount + 1 < tc.MaxTableCols)
                {
                    XPos[ColCount] = CurIndent;
                    ColCount++;
                }
                // MatchRow ends up as the last row in the chain, where the span pass below stops.
                MatchRow = CurRow;
            }
            int i;
            for (i = 0; i < ColCount; i++)
                for (int j = i + 1; j < ColCount; j++)
                    if (XPos[j] < XPos[i])
                        SwapInts(ref XPos[j], ref XPos[i]);
            // N boundaries enclose N - 1 columns. For example, rows of cells 1000+1000 and 2000
            // starting at 0 give boundaries 0, 1000 and 2000, so there are two columns of width
            // 1000 each.
            ColCount--;
            for (i = 0; i < ColCount; i++)
                ColWid[i] = XPos[i + 1] - XPos[i];
            for (CurRow = FirstRow; CurRow > 0; CurRow = e.TableRow[CurRow].NextRow)
            {
                MatchCol = 0;
                // A row indented further than the table skips the grid columns its indent covers
                // before its first cell is matched.
                if (e.TableRow[CurRow].indent > TblIndent)
                {
                    int IndentLeft = e.TableRow[CurRow].indent - TblIndent;
                    MatchCol = 0;
                    while (IndentLeft > 0)
                    {
                        IndentLeft -= ColWid[MatchCol];
                        MatchCol++;
                    }
                }
                for (CurCell = e.TableRow[CurRow].FirstCell; CurCell > 0; CurCell = e.cell[CurCell].NextCell)
                {
                    // A cell within DefPos of the current column's width spans one column;
                    // otherwise widths are added until the sum matches. In the example above, the
                    // 2000-wide cell adds 1000 (span 1) and then 2000 (span 2) and stops there.
                    if (System.Math.Abs(ColWid[MatchCol] - e.cell[CurCell].width) <= DefPos)
                        e.cell[CurCell].ColSpan = 1;
                    else
                    {
                        int SpannedWidth;
                        for (SpannedWidth = 0, e.cell[CurCell].ColSpan = 0; MatchCol < ColCount; MatchCol++)
                        {
                            SpannedWidth += ColWid[MatchCol];
                            e.cell[CurCell].ColSpan++;
                            if (System.Math.Abs(SpannedWidth - e.cell[CurCell].width) <= DefPos)
                                break;
                        }
                    }
                    // This moves past the last column that the cell consumed, so the next cell
                    // starts at the following column.
                    MatchCol++;
                }
                if (CurRow == MatchRow)
                    break;
            }
            pColCount = ColCount;
            for (i = 0; i < ColCount; i++)
                pColWidths[i] = ColWid[i];
            return true;

        }

        /// <summary>
        /// Writes a picture as a VML w:pict/v:shape that points to the image data by relationship
        /// id. The image data is written first; if that fails, nothing is written and false is
        /// returned.
        /// </summary>
        internal bool ShortWriteXmlPict(tc.ClsRtfOut rtf,
                       int pict)
        {
            string RelPath;

            if (!WriteXmlPictData(rtf, pict, out RelPath))
                return false;
            if (OpenXmlBlock(rtf, "w:pict", true))
            {
                if (OpenXmlBlock(rtf, "v:shape", false))
                {
                    // Sizes are given in points from twips, so 1440 by 720 twips gives
                    // "width:72pt;height:36pt".
                    string ShapeStyle = string.Format("width:{0}pt;height:{1}pt",
                      TwipsToPointsDec(e.TerFont[pict].PictWidth),
                      TwipsToPointsDec(e.TerFont[pict].PictHeight));
                    WriteXmlTagStr(rtf, "", "style", ShapeStyle, false);
                    WriteXmlText(rtf, ">");
                    WriteXmlTagStr(rtf, "v:imagedata", "r:id", RelPath, false);
                    WriteXmlTagStr(rtf, "", "o:title", "", false);
                    WriteXmlTagStr(rtf, "", "xmlns:o", "urn:schemas-microsoft-com:office:office", false);
                    WriteXmlTagStr(rtf, "", "xmlns:r", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", true);
                    CloseXmlBlock(rtf, "v:shape");
                }
                CloseXmlBlock(rtf, "w:pict");
            }
            return true;
        }

        /// <summary>
        /// Returns true when run properties for FontId can be left out. That is the case for font
        /// 0, or when the font has no paragraph style, matches style 0 in each attribute that style
        /// 0's CharMask selects, and has none of the extra properties checked below. A font with a
        /// paragraph style always returns false.
        /// </summary>
        internal bool SkipXmlRunProps(tc.ClsRtfOut rtf,
                      int FontId)
        {
            int Match1, Mask;
            if (FontId == 0) return true;
            if (e.TerFont[FontId].ParaStyId == 0)
            {
                bool res = true;
                Mask = e.StyleId[0].CharMask;
                // A typeface is compared only if style 0 has one, and the comparison ignores case.
                if (res && True(Mask & CMASK_FONT) &&
                    e.StyleId[0].TypeFace.Length > 0 &&
                    strcmpi(e.StyleId[0].TypeFace, e.TerFont[FontId].TypeFace) != 0)
                    res = false;
                // A point size of zero on either side counts as unset and does not make the result
                // false.
                if (res && True(Mask & tc.CMASK_POINT_SIZE) &&
                    e.StyleId[0].TwipsSize > 0 &&
                    e.TerFont[FontId].TwipsSize > 0 &&
                    e.StyleId[0].TwipsSize != e.TerFont[FontId].TwipsSize)
                    res = false;
                // Only the style bits that StyleMask selects in style 0 are compared, but against
                // all of the font's style bits, so an extra bit on the font makes the result
                // false.
                Match1 = e.StyleId[0].style & e.StyleId[0].StyleMask;
                if (res && Match1 != e.TerFont[FontId].style) res = false;
                if (res && True(Mask & tc.CMASK_FONT_COLOR) && e.StyleId[0].TextColor != e.TerFont[FontId].TextColor) res = false;
                if (res && True(Mask & tc.CMASK_HILITE) && e.StyleId[0].TextBkColor != e.TerFont[FontId].TextBkColor) res = false;
                if (res && e.TerFont[FontId].lang != e.TerFont[0].lang) res = false;
                if (res && e.TerFont[FontId].flow != 0) res = false;
                if (res && e.TerFont[FontId].rtlch != false) res = false;
                if (res && e.TerFont[FontId].rtlch != false) res = false;
                if (res && e.TerFont[FontId].StoryIds != null) res = false;
                if (res && e.TerFont[FontId].AuxId != 0) res = false;
                if (res && e.TerFont[FontId].Aux1Id != 0) res = false;
                if (res && e.TerFont[FontId].offset != 0) res = false;
                if (res && e.TerFont[FontId].TextAngle != 0) res = false;
                if (res && e.TerFont[FontId].ScaleX != 0) res = false;
                if (res && e.TerFont[FontId].expand != 0) res = false;
                if (res && e.TerFont[FontId].UlineColor != tc.CLR_AUTO) res = false;
                if (res && e.TerFont[FontId].WlineColor != tc.CLR_AUTO) res = false;
                return res;
            }
            return false;
        }

        /// <summary>
        /// Compresses the first InLen bytes of InBuf with raw Deflate (no zlib or gzip header) and
        /// returns a new array of exactly OutLen bytes.
        /// </summary>
        internal byte[] SsDeflate(byte[] InBuf,
                 int InLen,
                 out int OutLen,
                 bool HiComp)
        {
            byte[] buf = null;
            MemoryStream ms = new MemoryStream();
            System.IO.Compression.DeflateStream ds = 
                      new System.IO.Compression.DeflateStream(ms, System.IO.Compression.CompressionMode.Compress, true);
            ds.Write(InBuf, 0, InLen);
            ds.Flush();
            ds.Close();
            OutLen = (int)ms.Length;
            buf = new byte[OutLen];
            ms.Position = 0;
            ms.Read(buf, 0, OutLen);
            ms.Close();
            return buf;
        }

        /// <summary>
        /// Makes NewBuf the target of all output. The active byte buffer, its length and its write
        /// index are first saved into the current slot and then loaded from the new one. Passing -1
        /// saves the current buffer and leaves none active.
        /// </summary>
        internal bool SwitchXmlBuf(tc.ClsRtfOut rtf,
                      int NewBuf)
        {
            if (rtf.CurXmlBuf >= 0)
            {
                int CurBuf = rtf.CurXmlBuf;
                // Pending line text is flushed into the outgoing buffer first, with RTF_OUT_RESUME
                // set only for that flush, so no text ends up in the wrong part.
                if (rtf.TextLen > 0)
                {
                    int oldFlags = rtf.flags;
                    rtf.flags |= tc.RTF_OUT_RESUME;
                    rtfw.FlushRtfLine(rtf);
                    rtf.flags = oldFlags;
                }
                rtf.XmlBuf[CurBuf].buf = rtf.ByteBuf;
                rtf.XmlBuf[CurBuf].BufLen = rtf.BufLen;
                rtf.XmlBuf[CurBuf].BufIndex = rtf.BufIndex;
                rtf.ByteBuf = null;
                rtf.BufLen = rtf.BufIndex = 0;
                rtf.CurXmlBuf = -1;
            }
            if (NewBuf >= 0)
            {
                rtf.ByteBuf = rtf.XmlBuf[NewBuf].buf;
                rtf.BufLen = rtf.XmlBuf[NewBuf].BufLen;
                rtf.BufIndex = rtf.XmlBuf[NewBuf].BufIndex;
            }
            rtf.CurXmlBuf = NewBuf;
            return true;
        }

        /// <summary>
        /// Converts twips to a point string with two decimal places, leaving out the fraction when
        /// it is zero. For example, 40 gives "2", 250 gives "12.50" (remainder 10 becomes 10 * 100
        /// / 20 = 50), and -21 gives "-1.05".
        /// </summary>
        string TwipsToPointsDec(int val)
        {
            string res, val2;
            if (val < 0)
            {
                res = "-";
                val = -val;
            }
            else
                res = "";
            int pts = val / 20;
            val2 = string.Format("{0}", pts);
            res += val2;
            if (pts * 20 == val) return res;
            res += ".";
            val = val - pts * 20;
            val = val * 100 / 20;
            // A single-digit hundredths value is zero-padded so that 5 prints as ".05" and not
            // ".5".
            if (val < 10)
                val2 = string.Format("0{0}", val);
            else
                val2 = string.Format("{0}", val);
            res += val2;
            return res;
        }

        /// <summary>
        /// Writes the namespace declarations shared by document and note roots, each followed by a
        /// space. It must be called while a start tag is still open, and the caller writes "&gt;"
        /// afterward.
        /// </summary>
        internal bool WriteCommonXmlns(tc.ClsRtfOut rtf)
        {
            WriteXmlText(rtf, "xmlns:ve=\"http://schemas.openxmlformats.org/markup-compatibility/2006\" ");
            WriteXmlText(rtf, "xmlns:o=\"urn:schemas-microsoft-com:office:office\" ");
            WriteXmlText(rtf, "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" ");
            WriteXmlText(rtf, "xmlns:m=\"http://schemas.openxmlformats.org/officeDocument/2006/math\" ");
            WriteXmlText(rtf, "xmlns:v=\"urn:schemas-microsoft-com:vml\" ");
            WriteXmlText(rtf, "xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\" ");
            WriteXmlText(rtf, "xmlns:w10=\"urn:schemas-microsoft-com:office:word\" ");
            WriteXmlText(rtf, "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" ");
            WriteXmlText(rtf, "xmlns:wne=\"http://schemas.microsoft.com/office/word/2006/wordml\" ");
            return true;
        }

        /// <summary>
        /// Appends len bytes from pMem either to rtf.bFile, when a file is attached, or to the
        /// active memory buffer. A write error on the file is reported through PrintError with code
        /// 31.
        /// </summary>
        internal bool WriteRtfBytes(tc.ClsRtfOut rtf,
                   byte[] pMem,
                   int len)
        {
            if (len == 0)
                return true;
            if (rtf.bFile != null)
            {
                try
                {
                    byte[] outbuf1 = new byte[len];
                    int outIndex = 0;
                    while (outIndex < len) { outbuf1[outIndex] = pMem[outIndex]; outIndex++; }
                    rtf.bFile.Write(outbuf1);
                }
                catch (Exception)
                {
                    return PrintError(31, "WriteRtfBytes");
                }
            }
            else
            {
                // The buffer grows by a quarter, or to exactly the size needed if that is larger.
                // For example, BufLen 5000 with BufIndex 4990 and len 20 becomes 6250.
                if (rtf.BufIndex + len > rtf.BufLen)
                {
                    rtf.BufLen += rtf.BufLen / 4;
                    if (rtf.BufLen < rtf.BufIndex + len)
                        rtf.BufLen = rtf.BufIndex + len;
                    rtf.ByteBuf = ReAlloc(rtf.ByteBuf, rtf.BufLen);
                }
                int outIndex = 0;
                while (outIndex < len) { rtf.ByteBuf[rtf.BufIndex + outIndex] = pMem[outIndex]; outIndex++; }
                rtf.BufIndex += len;
            }
            // After any successful write, TextLen and SpacePending are reset, since the pending
            // line has been emitted.
            rtf.TextLen = 0;
            rtf.SpacePending = false;
            return true;
        }

        /// <summary>
        /// Writes the entire docProps/app.xml part in one pass, with only a Company element filled
        /// from document info when that value is non-null, and registers its content type. The slot
        /// is marked not open, unlike the story and relationship parts, and the buffer current on
        /// entry is made current again.
        /// </summary>
        internal bool WriteXmlAppProps(tc.ClsRtfOut rtf)
        {
            int PropBuf;
            int CurBuf = rtf.CurXmlBuf;
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);
            PropBuf = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[PropBuf] = new tc.ClsXmlBuf();
            rtf.XmlBuf[PropBuf].IsOpen = false;
            rtf.XmlBuf[PropBuf].type = tc.XmlBufType2.XmlBufAppProps;
            rtf.XmlBuf[PropBuf].HiComp = true;
            rtf.XmlBuf[PropBuf].compress = true;
            rtf.XmlBuf[PropBuf].name = "docProps/app.xml";
            if (!AllocXmlBuf(rtf, PropBuf, 5000))
                return false;

            SwitchXmlBuf(rtf, PropBuf);
            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, "Properties", false);
            WriteXmlText(rtf, "xmlns=\"http://schemas.openxmlformats.org/officeDocument/2006/extended-properties\" ");
            WriteXmlText(rtf, "xmlns:vt=\"http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes\" ");
            WriteXmlText(rtf, ">");
            if (OpenXmlBlock(rtf, "Company", true))
            {
                if (e.pRtfInfo[(int)tc.PRtfInfoStr.XmlStrCompany] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[(int)tc.PRtfInfoStr.XmlStrCompany]);
                CloseXmlBlock(rtf, "Company");
            }
            CloseXmlBlock(rtf, "Properties");
            AddContentType(
                rtf,
                "/docProps/app.xml",
                "application/vnd.openxmlformats-officedocument.extended-properties+xml");
            SwitchXmlBuf(rtf, CurBuf);
            return true;
        }

        /// <summary>
        /// Writes each bookmark in the character tag chain that starts at CurTag as a
        /// w:bookmarkStart immediately followed by a w:bookmarkEnd, both with the tag index as
        /// w:id. The walk follows next links and stops quietly at a zero, out-of-range or unused
        /// tag; tags of other types are passed over.
        /// </summary>
        internal bool WriteXmlBkmTag(tc.ClsRtfOut rtf,
                      int CurTag /* Character Tag */)
        {
            if (CurTag > 0 &&
                CurTag < e.TotalCharTags &&
                e.CharTag[CurTag].InUse)
            {
                while (CurTag != 0)
                {
                    if (CurTag <= 0 ||
                        CurTag >= e.TotalCharTags ||
                        !e.CharTag[CurTag].InUse)
                        return true;
                    if (e.CharTag[CurTag].type == tc.STAG_BOOKMARK)
                    {
                        WriteXmlTagInt(rtf, "w:bookmarkStart", "w:id", CurTag, false);
                        WriteXmlTagStr(rtf, "", "w:name", e.CharTag[CurTag].name, true);
                        WriteXmlTagInt(rtf, "w:bookmarkEnd", "w:id", CurTag, true);
                    }
                    CurTag = e.CharTag[CurTag].next;
                }
            }
            return true;
        }
    }
}

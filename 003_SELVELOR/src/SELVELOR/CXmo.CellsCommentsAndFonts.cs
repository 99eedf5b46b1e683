/*
 * Serializes a document model into WordprocessingML XML: table cell properties, the comments part,
 * comment range markers, core document properties, field markup, run font properties and the font
 * table. The three part writers (comments, core properties, font table) share one pattern. Each
 * remembers the current XML buffer, grows the buffer table if it is full, allocates and names a
 * new buffer, switches to it, writes the part, registers a content type (and, for comments and
 * fonts, a relationship on the parent's relationship buffer), then switches back. Comment output
 * depends on call order: WriteXmlCommentRef stamps each started comment story's RtfId while the
 * body is written, and WriteXmlCommentData later emits bodies only for stamped stories.
 * WriteXmlField and WriteXmlFieldName share the open-field state kept in rtf.FieldId,
 * rtf.FieldCode and rtf.FieldStatus.
 */
using System;
using System.Drawing;

namespace SELVELOR
{
    internal partial class CXmo : COp
        {
        /// <summary>
        /// Writes the w:tcPr block for cell cl: width, margins, borders, shading, text direction,
        /// vertical alignment, column span and vertical merge, all read from e.cell[cl]. Elements
        /// whose source value is at its default are left out. Always returns true.
        /// </summary>
        internal bool WriteXmlCellProps(tc.ClsRtfOut rtf, int cl)
        {
            string s;
            int tcFlags = e.cell[cl].flags;

            OpenXmlBlock(rtf, "w:tcPr", true);

            int width = e.cell[cl].width;
            int fixWidth = e.cell[cl].FixWidth;
            // When a fixed width is set but differs from the cell's current width, rows flagged
            // with LFLAG_HDR_FTR use the current width instead of the fixed one.
            if (fixWidth > 0  &&  width > 0  &&  fixWidth != width)
                {
                int row = e.cell[cl].row;
                if (True(e.TableRow[row].flags & LFLAG_HDR_FTR))
                    fixWidth = width;
                }
            // The sign of fixWidth picks the width type: zero writes the plain cell width as
            // "auto", a positive value is written as dxa, and a negative value is a percentage.
            if (fixWidth == 0)
                {
                WriteXmlTagInt(rtf, "w:tcW", "w:w", width, false);
                WriteXmlTagStr(rtf, "", "w:type", "auto", true);
                }
            else if (fixWidth > 0)
                {
                WriteXmlTagInt(rtf, "w:tcW", "w:w", fixWidth, false);
                WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                }
            else
                {
                // w:tcW percentages are written in fiftieths of a percent, so a fixWidth of -40
                // (40%) is written as w:w="2000".
                int percent = - fixWidth;
                WriteXmlTagInt(rtf, "w:tcW", "w:w", percent * 50, false);
                WriteXmlTagStr(rtf, "", "w:type", "pct", true);
                }

            // Left and right margins fall back to the cell's general margin when the per-side pad
            // is negative; top and bottom are only written when their pad is zero or more.
            if (OpenXmlBlock(rtf, "w:tcMar", true))
                {
                int pad = e.cell[cl].margin;
                int npad = e.cell[cl].LeftPad;
                WriteXmlTagInt(rtf, "w:left", "w:w", npad >= 0 ? npad : pad, false);
                WriteXmlTagStr(rtf, "", "w:type", "dxa", true);

                npad = e.cell[cl].RightPad;
                WriteXmlTagInt(rtf, "w:right", "w:w", npad >= 0 ? npad : pad, false);
                WriteXmlTagStr(rtf, "", "w:type", "dxa", true);

                npad = e.cell[cl].TopPad;
                if (npad >= 0)
                    {
                    WriteXmlTagInt(rtf, "w:top", "w:w", npad, false);
                    WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                    }

                npad = e.cell[cl].BotPad;
                if (npad >= 0)
                    {
                    WriteXmlTagInt(rtf, "w:bottom", "w:w", npad, false);
                    WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                    }

                CloseXmlBlock(rtf, "w:tcMar");
                }

            // The block is entered only if at least one of the four low border bits is set. Once
            // inside, all four sides are written, and unset sides become "none". Bits map to
            // BorderWidth/BorderColor indexes as 4→2 (left), 8→3 (right), 1→0 (top), 2→1 (bottom).
            if (True(e.cell[cl].border & 15) 
                    &&
               OpenXmlBlock(rtf, "w:tcBorders", true))
                {
                s = "";

                if (True(e.cell[cl].border & 4))
                    {
                    WriteXmlTagStr(rtf, "w:left", "w:val", "single", false);
                    if (e.cell[cl].BorderWidth[2] >= 0)
                        {
                        // The variable width is reused here because the cell width has already
                        // been written. The border width is scaled by 8/20, so a width of 20
                        // becomes w:sz="8".
                        width = MulDiv(e.cell[cl].BorderWidth[2], 8, 20);
                        // A width small enough to scale to 0 is raised to 1 so that a set border
                        // still carries a nonzero size.
                        if (width == 0)
                            width = 1;
                        WriteXmlTagInt(rtf, null, "w:sz", width, false);
                        }

                    s = GetXmlHexColorStr(rtf, e.cell[cl].BorderColor[2],
                            tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", s, true);
                    }
                else
                    WriteXmlTagStr(rtf, "w:left", "w:val", "none", true);

                if (True(e.cell[cl].border & 8))
                    {
                    WriteXmlTagStr(rtf, "w:right", "w:val", "single", false);
                    if (e.cell[cl].BorderWidth[3] >= 0)
                        {
                        width = MulDiv(e.cell[cl].BorderWidth[3], 8, 20);
                        if (width == 0)
                            width = 1;
                        WriteXmlTagInt(rtf, null, "w:sz", width, false);
                        }

                    s = GetXmlHexColorStr(rtf, e.cell[cl].BorderColor[3],
                            tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", s, true);
                    }
                else
                    WriteXmlTagStr(rtf, "w:right", "w:val", "none", true);

                if (True(e.cell[cl].border & 1))
                    {
                    WriteXmlTagStr(rtf, "w:top", "w:val", "single", false);
                    if (e.cell[cl].BorderWidth[0] >= 0)
                        {
                        width = MulDiv(e.cell[cl].BorderWidth[0], 8, 20);
                        if (width == 0)
                            width = 1;
                        WriteXmlTagInt(rtf, null, "w:sz", width, false);
                        }

                    s = GetXmlHexColorStr(rtf, e.cell[cl].BorderColor[0],
                            tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", s, true);
                    }
                else
                    WriteXmlTagStr(rtf, "w:top", "w:val", "none", true);

                if (True(e.cell[cl].border & 2))
                    {
                    WriteXmlTagStr(rtf, "w:bottom", "w:val", "single", false);
                    if (e.cell[cl].BorderWidth[1] >= 0)
                        {
                        width = MulDiv(e.cell[cl].BorderWidth[1], 8, 20);
                        if (width == 0)
                            width = 1;
                        WriteXmlTagInt(rtf, null, "w:sz", width, false);
                        }

                    s = GetXmlHexColorStr(rtf, e.cell[cl].BorderColor[1],
                            tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", s, true);
                    }
                else
                    WriteXmlTagStr(rtf, "w:bottom", "w:val", "none", true);

                CloseXmlBlock(rtf, "w:tcBorders");
                }

            // Shading is written when the background is not white or a shading value is present.
            if (e.cell[cl].BackColor != tc.CLR_WHITE  ||  e.cell[cl].shading != 0)
                {
                int shading = e.cell[cl].shading;
                Color color = e.cell[cl].BackColor;
                // Opens w:shd with no attributes yet. By the pattern used throughout, later calls
                // with a null or empty tag add attributes to the still-open element, and the final
                // call with true ends it.
                WriteXmlTagStr(rtf, "w:shd", "", "", false);

                // For a positive shading value the pattern is "pctN" with N equal to the original
                // shading value. For example, 25 becomes 2500 and then "pct25", unless the scaled
                // value equals MAX_RTF_GROUPS, in which case the pattern is "solid".
                if (shading > 0)
                    {
                    string pat = "clear";
                    shading = shading * 100;
                    if (shading == 0  &&  color != tc.CLR_AUTO  &&  color != tc.CLR_WHITE)
                        shading = MAX_RTF_GROUPS;

                    if (shading == MAX_RTF_GROUPS)
                        pat = "solid";
                    else if (shading > 0)
                        {
                        int pct = shading / 100;
                        pat = string.Format("pct{0}",pct);
                        }
                    WriteXmlTagStr(rtf, "", "w:val", pat, false);
                    }

                // The fill attribute is left out when the background color matches CLR_AUTO.
                if (!IsSameColor(color, tc.CLR_AUTO))
                    {
                    s = GetXmlHexColorStr(rtf, color, tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:fill", s, false);
                    }

                WriteXmlTagStr(rtf, null, null, "", true);
                }

            // An angle of 90 writes "btLr"; any other nonzero angle writes "tbRl".
            if (e.cell[cl].TextAngle != 0)
                {
                WriteXmlTagStr(rtf, "w:textDirection", "w:val", 
                        e.cell[cl].TextAngle == 90 ? "btLr" : "tbRl", true);
                }

            // Vertical alignment is written only when the PAGE_HDR_FTR bit is set in the cell
            // flags; flag bit 4096 then chooses "center", otherwise "bottom".
            if (True(tcFlags & PAGE_HDR_FTR))
                WriteXmlTagStr(rtf, "w:vAlign", "w:val", 
                        True(tcFlags & 4096) ? "center" : "bottom", true);

            if (e.cell[cl].ColSpan > 1)
                WriteXmlTagInt(rtf, "w:gridSpan", "w:val", e.cell[cl].ColSpan, true);

            // A cell spanning several rows starts a vertical merge. A single-row cell with flag
            // bit 16 continues the merge above it; otherwise no w:vMerge is written.
            if (e.cell[cl].RowSpan > 1)
                {
                WriteXmlTagStr(rtf, "w:vMerge", "w:val", "restart", true);
                }
            else if (True(tcFlags & 16))
                {
                WriteXmlTagStr(rtf, "w:vMerge", "w:val", "continue", true);
                }

            CloseXmlBlock(rtf, "w:tcPr");
            return (true);
        }

        /// <summary>
        /// Builds the word/comments.xml part from every story whose RtfId was stamped by
        /// WriteXmlCommentRef, then links it to ParentBuf's relationship buffer and registers its
        /// content type. Returns false only when the text buffer cannot be allocated; in that case
        /// the current buffer is left unchanged.
        /// </summary>
        internal bool WriteXmlCommentData(tc.ClsRtfOut rtf, int ParentBuf)
        {
            int CurBuf, i, j, start;
            bool NewPara = false;

            // The caller's active buffer is saved so it can be restored after this part and its
            // relationship are written.
            CurBuf = rtf.CurXmlBuf;

            // Make sure there is enough room for another XML buffer.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);

            // Allocate a new XML buffer for this file.
            int RtfId = rtf.TotalXmlBufs++;

            // The new buffer starts closed, marked with type 8 and both compression flags, and is
            // named after its path inside the package.
            rtf.XmlBuf[RtfId] = new tc.ClsXmlBuf();
            rtf.XmlBuf[RtfId].IsOpen = false;
            rtf.XmlBuf[RtfId].type = 8;
            rtf.XmlBuf[RtfId].HiComp = true;
            rtf.XmlBuf[RtfId].compress = true;
            rtf.XmlBuf[RtfId].name = "word/comments.xml";

            // Allocate space for the text.
            if (!AllocXmlBuf(rtf, RtfId, 5000))
                return (false);

            // All following WriteXml calls go into the new comments buffer until the switch back
            // at the end.
            SwitchXmlBuf(rtf, RtfId);

            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");

            // Opening with false leaves the start tag unterminated so the namespace declarations
            // can be added before the ">" written next.
            OpenXmlBlock(rtf, "w:comments", false);
            WriteCommonXmlns(rtf);
            WriteXmlText(rtf, ">");

            // Stories are scanned from index 1, so story 0 never becomes a comment.
            for (int storyId = 1; storyId < e.TotalStories; ++storyId)
                {
                // RtfId is nonzero only for stories whose w:commentRangeStart was emitted by
                // WriteXmlCommentRef, so comments never referenced in the body are skipped.
                if (e.story[storyId].RtfId == 0)
                    continue;

                if (OpenXmlBlock(rtf, "w:comment", false))
                    {
                    // The comment id is the story index, the same id WriteXmlCommentRef wrote into
                    // the range start, range end and reference.
                    WriteXmlTagInt(rtf, "", "w:id", storyId, false);
                    WriteXmlTagStr(rtf, "", "w:author", e.story[storyId].author, false);
                    WriteXmlTagStr(rtf, "", "w:initials", e.story[storyId].AuthorInit, false);
                    WriteXmlText(rtf, ">");

                    OpenXmlBlock(rtf, "w:p", true);
                    OpenXmlBlock(rtf, "w:r", true);
                    OpenXmlBlock(rtf, "w:t", true);

                    int length;
                    // A null comment text is treated as an empty buffer, which produces an empty
                    // run.
                    if (e.story[storyId].text == null)
                        length = 0;
                    else
                        length = e.story[storyId].text.Length;

                    char[] txt;
                    // For null text a one-element array is used; it is never read because length
                    // is 0, so the loop only writes an empty w:t.
                    if (e.story[storyId].text == null)
                        txt = new char[1];
                    else
                        txt = e.story[storyId].text.ToCharArray();

                    // The loop runs up to j == length inclusive so that the text after the last
                    // line break is flushed when the end is reached.
                    for (j = i = start = 0; j <= length; ++j)
                        {
                        if (j == length || txt[j] == '\r'  || txt[j] == '\n')
                            {
                            // An empty segment, such as text that starts with a break, writes
                            // nothing and does not start a new paragraph.
                            NewPara = j > start;
                            if (NewPara)
                                WriteXmlText(rtf, new string(txt, start, j - start));

                            if (j == length)
                                break;

                            // Step past the line-break character; a second adjacent break
                            // character is then skipped as well, so a CR/LF pair ends only one
                            // paragraph. The check reads txt[j] after the increment, so it
                            // looks at the character just reached.
                            ++j;
                            if (j < length)
                                {
                                if ((txt[j] == '\r')
                                         ||
                                        (txt[j] == '\n'))
                                    {
                                    ++j;
                                    }
                                }

                            // Tracing "ab\r\ncd": at j=2 the text "ab" is written, j moves to 3,
                            // the '\n' is skipped to j=4, and start becomes 4. A new paragraph
                            // then opens, and at j=6 the text "cd" is written before the loop
                            // ends.
                            i = start = j;

                            // No paragraph is opened after a break at the very end of the text, so
                            // trailing breaks do not leave an empty paragraph.
                            if (NewPara && start < length)
                                {
                                CloseXmlBlock(rtf, "w:t");
                                CloseXmlBlock(rtf, "w:r");
                                CloseXmlBlock(rtf, "w:p");
                                OpenXmlBlock(rtf, "w:p", true);
                                OpenXmlBlock(rtf, "w:r", true);
                                OpenXmlBlock(rtf, "w:t", true);
                                }
                            }
                        }

                    // These closes end the last paragraph, which is always open here, whether it
                    // came from the block opened above or from the most recent split.
                    CloseXmlBlock(rtf, "w:t");
                    CloseXmlBlock(rtf, "w:r");
                    CloseXmlBlock(rtf, "w:p");

                    CloseXmlBlock(rtf, "w:comment");
                    }
                }

            CloseXmlBlock(rtf, "w:comments");

            // This file has a relationship to the parent buffer.
            if (rtf.XmlBuf[ParentBuf].RelBuf > 0)
                {
                // The relationship id comes from the buffer index, so buffer 5 gives "rId5"; each
                // part buffer therefore gets a distinct id.
                string RelId = string.Format("rId{0}",  RtfId);
                SwitchXmlBuf(rtf, rtf.XmlBuf[ParentBuf].RelBuf);
                AddRelationship(rtf, RelId, 
                        "http://schemas.openxmlformats.org/officeDocument/2006/relationships/comments", "comments.xml");
                }

            // Note that this file should be added to the content types list
            // with a mime type of "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml".
            AddContentType(rtf, "/word/comments.xml",
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.comments+xml");

            // Restores the buffer that was active on entry, which matters because the relationship
            // step may have switched to the parent's relationship buffer.
            SwitchXmlBuf(rtf, CurBuf);
            return (true);
        }
        /// <summary>
        /// Emits comment markers into the current buffer. When begin is true it writes
        /// w:commentRangeStart for each qualifying story and stamps its RtfId. When begin is false
        /// it writes w:commentRangeEnd plus a reference run for each stamped story. Always returns
        /// true.
        /// </summary>
        internal bool WriteXmlCommentRef(tc.ClsRtfOut rtf, bool begin)
        {
            int storyId;

            if (begin)
                {
                for (storyId = 1;  storyId < e.TotalStories;  ++storyId)
                    {
                    // A story qualifies when it is in use, has type 1 and has flag bit 1 set;
                    // !False(x) is the same test as True(x).
                    if (e.story[storyId].InUse   &&
                            e.story[storyId].type == 1  &&
                            !False(e.story[storyId].flags & 1))
                        {
                        WriteXmlTagInt(rtf, "w:commentRangeStart", "w:id",
                                storyId, true);
                        // Stamping RtfId with the story index marks the story for
                        // WriteXmlCommentData and for the end markers below. HasComments records
                        // on rtf that at least one comment started.
                        e.story[storyId].RtfId = storyId;
                        rtf.HasComments = true;
                        }
                    }
                }
            else
                {
                for (storyId = 1;  storyId < e.TotalStories;  ++storyId)
                    {
                    // An end marker needs flag bit 2 and a nonzero RtfId, so ends are written only
                    // for comments whose start was written by an earlier begin call.
                    if (e.story[storyId].InUse   &&
                            e.story[storyId].type == 1  &&
                            !False(e.story[storyId].flags & 2) &&
                            e.story[storyId].RtfId != 0)
                        {
                        WriteXmlTagInt(rtf, "w:commentRangeEnd", "w:id", 
                                storyId, true);
                        // The w:commentReference is wrapped in its own w:r, directly after the
                        // range end.
                        OpenXmlBlock(rtf, "w:r", true);
                        WriteXmlTagInt(rtf, "w:commentReference", "w:id", 
                                storyId, true);
                        CloseXmlBlock(rtf, "w:r");
                        }
                    }
                }

            return (true);
        }

        /// <summary>
        /// Builds the docProps/core.xml part from e.pRtfInfo and registers its content type.
        /// Returns false only if the buffer cannot be allocated, otherwise true.
        /// </summary>
        internal bool WriteXmlCoreProps(tc.ClsRtfOut rtf)
        {
            string s;
            int CurBuf;

            CurBuf = rtf.CurXmlBuf;

            // Make sure there is enough room for another XML buffer.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);

            // Allocate a new XML buffer for this file.
            int RtfId = rtf.TotalXmlBufs++;

            rtf.XmlBuf[RtfId] = new tc.ClsXmlBuf();
            rtf.XmlBuf[RtfId].IsOpen = false;
            rtf.XmlBuf[RtfId].type = 8;
            rtf.XmlBuf[RtfId].HiComp = true;
            rtf.XmlBuf[RtfId].compress = true;
            rtf.XmlBuf[RtfId].name = "docProps/core.xml";

            // Allocate space for the text.
            if (!AllocXmlBuf(rtf, RtfId, 5000))
                return (false);

            SwitchXmlBuf(rtf, RtfId);

            WriteXmlText(rtf, 
                   "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");

            //
            // Common core properties.
            //
            OpenXmlBlock(rtf, "cp:coreProperties", false);
            // The namespace declarations are appended to the still-open cp:coreProperties start
            // tag, which the ">" below then ends.
            WriteXmlText(rtf, 
                    "xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" ");
            WriteXmlText(rtf, "xmlns:dc=\"http://purl.org/dc/elements/1.1/\" ");
            WriteXmlText(rtf, "xmlns:dcterms=\"http://purl.org/dc/terms/\" ");
            WriteXmlText(rtf, "xmlns:dcmitype=\"http://purl.org/dc/dcmitype/\" ");
            WriteXmlText(rtf, "xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" ");
            WriteXmlText(rtf, ">");

            // Each property element is written even when its pRtfInfo entry is null, which gives
            // an empty element. Indexes 0, 1, 2, 7 and 8 feed title, subject, creator, keywords
            // and description.
            if (OpenXmlBlock(rtf, "dc:title", true))
                {
                if (e.pRtfInfo[0] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[0]);
                CloseXmlBlock(rtf, "dc:title");
                }

            if (OpenXmlBlock(rtf, "dc:subject", true))
                {
                if (e.pRtfInfo[1] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[1]);
                CloseXmlBlock(rtf, "dc:subject");
                }

            if (OpenXmlBlock(rtf, "dc:creator", true))
                {
                if (e.pRtfInfo[2] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[2]);
                CloseXmlBlock(rtf, "dc:creator");
                }

            if (OpenXmlBlock(rtf, "cp:keywords", true))
                {
                if (e.pRtfInfo[7] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[7]);
                CloseXmlBlock(rtf, "cp:keywords");
                }

            if (OpenXmlBlock(rtf, "dc:description", true))
                {
                if (e.pRtfInfo[8] != null)
                    WriteXmlParseText(rtf, e.pRtfInfo[8]);
                CloseXmlBlock(rtf, "dc:description");
                }

            // cp:lastModifiedBy and cp:revision are always written empty.
            if (OpenXmlBlock(rtf, "cp:lastModifiedBy", true))
                {
                CloseXmlBlock(rtf, "cp:lastModifiedBy");
                }

            if (OpenXmlBlock(rtf, "cp:revision", true))
                {
                CloseXmlBlock(rtf, "cp:revision");
                }

            // Both timestamps are opened with false so the xsi:type attribute can be added before
            // ">". Both take their value from the same FormatXmlDateTime(rtf, null) call.
            if (OpenXmlBlock(rtf, "dcterms:created", false))
                {
                WriteXmlTagStr(rtf, null, "xsi:type", "dcterms:W3CDTF", false);
                WriteXmlText(rtf, ">");
                s = FormatXmlDateTime(rtf, null);
                WriteXmlText(rtf, s);
                CloseXmlBlock(rtf, "dcterms:created");
                }

            if (OpenXmlBlock(rtf, "dcterms:modified", false))
                {
                WriteXmlTagStr(rtf, null, "xsi:type", "dcterms:W3CDTF", false);
                WriteXmlText(rtf, ">");
                s = FormatXmlDateTime(rtf, null);
                WriteXmlText(rtf, s);
                CloseXmlBlock(rtf, "dcterms:modified");
                }

            CloseXmlBlock(rtf, "cp:coreProperties");
            // Only a content-type entry is registered here; this method adds no relationship to a
            // parent buffer.
            AddContentType(rtf, "/docProps/core.xml",
                    "application/vnd.openxmlformats-package.core-properties+xml");

            SwitchXmlBuf(rtf, CurBuf);
            return (true);
        }
        /// <summary>
        /// Moves the open-field state forward when the run at BegLine/BegCol with font RunFont
        /// changes the field id or field code compared with rtf.FieldId/rtf.FieldCode. FieldStatus
        /// 2 is set once "separate" is written and 0 once "end" is written; status 1 is treated as
        /// the state before "separate". Always returns true.
        /// </summary>
        internal bool WriteXmlField(tc.ClsRtfOut rtf, int BegLine, int BegCol, int RunFont)
        {
            char[] txt = e.text[BegLine].txt;
            int FieldId = e.TerFont[RunFont].FieldId;
            // If the run has the same field id and field code as the tracked field, nothing is
            // written and the state is unchanged.
            if (FieldId != rtf.FieldId  ||
                    !IsSameFieldCode(rtf.FieldCode, e.TerFont[RunFont].FieldCode))
                {
                // Field id 14 returns before the tracked id and code are updated, so the next run
                // is still compared against the previously tracked field.
                if (FieldId == 14)
                    return (true);

                // With no instruction pending (status 0 or 2) and a field run arriving, a field
                // that has reached its result is ended first. The new field is then started by
                // BeginXmlField.
                if (rtf.FieldStatus != 1  &&  FieldId > 0)
                    {
                    // Closing a previous field
                    if (rtf.FieldStatus == 2)
                        {
                        WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "end", true);
                        rtf.FieldStatus = 0;
                        }

                    BeginXmlField(rtf, RunFont);
                    }
                else if (rtf.FieldStatus == 1  &&
                            rtf.FieldId == 6  &&  FieldId == 7)  // MERGEFIELD inside
                    {
                    // Field 7 following a pending field 6 does not start a new field; it writes
                    // "separate" so that its runs become the result of the field 6 instruction.
                    WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "separate", true);
                    rtf.FieldStatus = 2;
                    }

                else if (rtf.FieldStatus == 1  &&  FieldId > 0)
                    {
                    // With an instruction pending, a different field id closes the old field with
                    // "separate" and "end" and starts the new one. The same id with only a
                    // different code keeps the field open and just records the new code below.
                    bool TerminateField = FieldId != rtf.FieldId;
                    // One exception to that rule: a field 6 run that starts with '{' and has style
                    // bit 512 set ends the current field 6 and starts a new one, even though the
                    // id is unchanged.
                    if (!TerminateField  &&  FieldId == 6  &&
                            rtf.FieldId == 6  &&  txt[BegCol] == '{'  &&
                            True(e.TerFont[RunFont].style & 512))
                        {
                        TerminateField = true;      // Merge image
                        }

                    if (TerminateField)
                        {
                        WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "separate", true);
                        WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "end", true);
                        BeginXmlField(rtf, RunFont);
                        }
                    }

                else if (rtf.FieldId > 0  &&  FieldId == 0)     // a non-field
                    {
                    // Leaving a field for plain text writes "separate" first if the instruction
                    // was still pending, so every field gets both markers before "end".
                    if (rtf.FieldStatus == 1)
                        WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "separate", true);

                    WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "end", true);
                    rtf.FieldStatus = 0;
                    }

                // The id and code are recorded for every change, including when a run drops out of
                // a field, so that the next comparison uses this run's values.
                rtf.FieldId = FieldId;
                rtf.FieldCode = e.TerFont[RunFont].FieldCode;
                }

            return (true);
        }
        /// <summary>
        /// Writes the w:instrText for the field on font RunFont: the field keyword mapped from the
        /// field id, followed by the font's field code. Ids 0 and below, and id 14, write nothing.
        /// Always returns true.
        /// </summary>
        internal bool WriteXmlFieldName(tc.ClsRtfOut rtf, int RunFont)
        {
            int FieldId = e.TerFont[RunFont].FieldId;
            string s = "";

            if (FieldId > 0  &&  FieldId != 14)
                {
                // Opening with false allows xml:space="preserve" to be added, which keeps the
                // leading and trailing spaces in the instruction.
                OpenXmlBlock(rtf, "w:instrText", false);
                WriteXmlTagStr(rtf, "", "xml:space", "preserve", false);
                WriteXmlText(rtf, ">");

                if (FieldId == 6)
                    s = "MERGEFIELD";
                else if (FieldId == 9)
                    s = "TOC";
                else if (FieldId == 11)
                    s = "LISTNUM";
                else if (FieldId == 12)
                    s = "AUTONUMLG";
                else if (FieldId == 14)
                    s = "HYPERLINK";
                else if (FieldId == 16)
                    s = "PAGEREF";
                else if (FieldId == 19)
                    s = "REF";
                else if (FieldId == 8)
                    s = "TIME";
                else if (FieldId == 10)
                    s = "PRINTDATE";
                else if (FieldId == 1)
                    s = "PAGE";
                else if (FieldId == 5)
                    s = "NUMPAGES";
                else if (FieldId == 17)
                    s = "SECTIONPAGES";
                else if (FieldId == 13)
                    s = "TC";
                else if (FieldId == 15)
                    s = "XE";
                else if (FieldId == 2)
                    s = "FORMTEXT";
                else if (FieldId == 3)
                    s = "FORMCHECKBOX";
                else if (FieldId == 4)
                    s = "FORMDROPDOWN";

                // A field id missing from the mapping above still produces an empty w:instrText
                // element.
                if (s.Length > 0)
                    {
                    // For id 2 (FORMTEXT) only the keyword is written and the field code is left
                    // out.
                    if (FieldId != 2)
                        {
                        // For TIME and PRINTDATE the code is wrapped as a date-format switch. A
                        // code of h:mm gives TIME \@ "h:mm"; a code that already contains \@ or a
                        // quote is used without adding those parts.
                        bool EnclosePhrase = FieldId == 8  ||  FieldId == 10;

                        s += " ";
                        string FieldCode = e.TerFont[RunFont].FieldCode;
                        if (FieldCode != null)
                            {
                            if (EnclosePhrase)
                                {
                                if (FieldCode.IndexOf("\\@") < 0)
                                    s += "\\@ ";
                                if (FieldCode.IndexOf("\"") < 0)
                                    s += "\"";
                                }

                            s += FieldCode;

                            // The closing quote is added only when the opening one was added,
                            // which happens when the code contains no quote of its own.
                            if (EnclosePhrase  &&  FieldCode.IndexOf("\"") < 0)
                                s += "\"";
                            }
                        }

                    WriteXmlText(rtf, s);
                    }

                CloseXmlBlock(rtf, "w:instrText");

                // Every field except 6 goes straight to its result by writing "separate" and
                // setting status 2. Field 6 stays pending so that WriteXmlField can write
                // "separate" when a field 7 run follows.
                if (FieldId != 6)
                    {
                    WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "separate", true);
                    rtf.FieldStatus = 2;
                    }
                }

            return (true);
        }

        /// <summary>
        /// Writes run properties for the style bits selected in StyleMask. Each selected property
        /// is written with an explicit on or off value from font.style; unselected properties are
        /// left out. Always returns true.
        /// </summary>
        internal bool WriteXmlFontStyles(tc.ClsRtfOut rtf, tc.StrFont font, int StyleMask)
        {
            string color;

            if (True(StyleMask & 2))
                WriteXmlTagBool(rtf, "w:b", "w:val", True(font.style & 2), true);

            if (True(StyleMask & 4))
                WriteXmlTagBool(rtf, "w:i", "w:val", True(font.style & 4), true);

            // If mask bit 256 is set, the underline is written as double or none, and mask bit 1
            // (single underline) is then ignored. Either way only one w:u element is written.
            if (True(StyleMask & 256))
                {
                WriteXmlTagStr(rtf, "w:u", "w:val", 
                        True(font.style & 256) ? "double" : "none", false);

                // The underline color attribute is added only when the underline color is not
                // CLR_AUTO.
                if (!IsSameColor(font.UlineColor, tc.CLR_AUTO))
                    {
                    color = GetXmlHexColorStr(rtf, font.UlineColor, tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", color, false);
                    }

                WriteXmlTagStr(rtf, null, null, "", true);
                }
            else if (True(StyleMask & 1))
                {
                WriteXmlTagStr(rtf, "w:u", "w:val", 
                        True(font.style & 1) ? "single" : "none", false);

                if (!IsSameColor(font.UlineColor, tc.CLR_AUTO))
                    {
                    color = GetXmlHexColorStr(rtf, font.UlineColor, tc.CLR_AUTO);
                    WriteXmlTagStr(rtf, null, "w:color", color, false);
                    }

                WriteXmlTagStr(rtf, null, null, "", true);
                }

            if (True(StyleMask & 8))
                WriteXmlTagBool(rtf, "w:strike", "w:val", True(font.style & 8), true);

            if (True(StyleMask & 524288))
                WriteXmlTagBool(rtf, "w:dstrike", "w:val", True(font.style & 524288), true);

            if (True(StyleMask & 65536))
                WriteXmlTagBool(rtf, "w:caps", "w:val", True(font.style & 65536), true);

            if (True(StyleMask & 131072))
                WriteXmlTagBool(rtf, "w:smallCaps", "w:val", True(font.style & 131072), true);

            if (True(StyleMask & 64))
                WriteXmlTagBool(rtf, "w:vanish", "w:val", True(font.style & 64), true);

            if (True(StyleMask & 8192))
                WriteXmlTagStr(rtf, "w:bdr", "w:val", 
                        True(font.style & 8192) ? "single" : "none", true);

            // Mask bit 16 (superscript) takes precedence over bit 32 (subscript), so at most one
            // w:vertAlign is written.
            if (True(StyleMask & 16))
                WriteXmlTagStr(rtf, "w:vertAlign", "w:val", 
                        True(font.style & 16) ? "superscript" : "none", true);
            else if (True(StyleMask & 32))
                WriteXmlTagStr(rtf, "w:vertAlign", "w:val", 
                        True(font.style & 32) ? "subscript" : "none", true);

            return (true);
        }
        /// <summary>
        /// Builds the word/fontTable.xml part with one w:font for each distinct non-empty typeface
        /// in e.TerFont, then links it to ParentBuf's relationship buffer and registers its content
        /// type. Returns false only if the buffer cannot be allocated.
        /// </summary>
        internal bool WriteXmlFontTable(tc.ClsRtfOut rtf, int ParentBuf)
        {
            int CurBuf, i, fontNum;
            string s;

            CurBuf = rtf.CurXmlBuf;

            // Make sure there is enough room for another XML buffer.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                ExpandXmlBufTable(rtf);

            // Allocate a new XML buffer for this file.
            int RtfId = rtf.TotalXmlBufs++;

            rtf.XmlBuf[RtfId] = new tc.ClsXmlBuf();
            rtf.XmlBuf[RtfId].IsOpen = false;
            rtf.XmlBuf[RtfId].type = 8;
            rtf.XmlBuf[RtfId].HiComp = true;
            rtf.XmlBuf[RtfId].compress = true;
            rtf.XmlBuf[RtfId].name = "word/fontTable.xml";

            // Allocate space for the text.
            if (!AllocXmlBuf(rtf, RtfId, 5000))
                    return (false);

            SwitchXmlBuf(rtf, RtfId);

            WriteXmlText(rtf, 
                   "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, "w:fonts", false);
            WriteXmlText(rtf, "xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" ");
            WriteXmlText(rtf, 
               "xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" ");
            WriteXmlText(rtf, ">");

            for (fontNum = 0;  fontNum < e.TotalFonts;  ++fontNum)
                {
                // Fonts with no typeface are skipped, so they never appear in the table.
                if (e.TerFont[fontNum].TypeFace == null
                        || 0 == e.TerFont[fontNum].TypeFace.Length)
                    {
                        continue;
                    }

                // Make sure the typeface wasn't declared previously.
                for (i = 0;  i < fontNum;  ++i)
                    {
                    if (0 == strcmpi(e.TerFont[fontNum].TypeFace, e.TerFont[i].TypeFace))
                        break;
                    }

                // A typeface already seen at a lower index is skipped, compared with strcmpi. For
                // example, if font 0 is "Arial" and font 3 is "arial", only font 0 is written.
                if (i != fontNum)
                    continue;

                if (OpenXmlBlock(rtf, "w:font", false))
                    {
                    WriteXmlTagStr(rtf, null, "w:name", e.TerFont[fontNum].TypeFace, false);
                    WriteXmlText(rtf, ">");

                    // The charset is written as stored, without being checked.
                    WriteXmlTagInt(rtf, "w:charset", "w:val", 
                            e.TerFont[fontNum].CharSet, true);

                    // Family values 16, 32, 48, 64 and 80 map to roman, swiss, modern, script and
                    // decor; any other value is written as "nil".
                    int i1 = e.TerFont[fontNum].FontFamily;
                    if (i1 == 16)
                        s = "roman";
                    else if (i1 == 32)
                        s = "swiss";
                    else if (i1 == 48)
                        s = "modern";
                    else if (i1 == 64)
                        s = "script";
                    else if (i1 == 80)
                        s = "decor";
                    else
                        s = "nil";

                    WriteXmlTagStr(rtf, "w:family", "w:val", s, true);

                    CloseXmlBlock(rtf, "w:font");
                    }
                }

            CloseXmlBlock(rtf, "w:fonts");

            // This file has a relationship to the parent buffer.
            if (rtf.XmlBuf[ParentBuf].RelBuf > 0)
                {
                // As for the comments part, the relationship id is built from this buffer's index,
                // and it is added only when the parent buffer has a relationship buffer.
                string RelId = string.Format("rId{0}", RtfId);
                SwitchXmlBuf(rtf, rtf.XmlBuf[ParentBuf].RelBuf);
                AddRelationship(rtf, RelId,
                        "http://schemas.openxmlformats.org/officeDocument/2006/relationships/fontTable", "fontTable.xml");
                }

            // Note that this file should be added to the content types list
            // with a mime type of "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml".
            AddContentType(rtf, "/word/fontTable.xml",
                    "application/vnd.openxmlformats-officedocument.wordprocessingml.fontTable+xml");

            // Switches back to the buffer that was current on entry, undoing both the part switch
            // and any switch to the relationship buffer.
            SwitchXmlBuf(rtf, CurBuf);
            return (true);
        }
        }
    }

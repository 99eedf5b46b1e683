/*
 * Converts the in-memory document (line text arrays, per-character font ids into e.TerFont and
 * paragraph formats in e.PfmtId) into WordprocessingML elements written through rtf. WriteXmlPara
 * opens a w:p element, writes its w:pPr through WriteXmlParaProps, and passes the text range to
 * WriteXmlRuns. WriteXmlOneRun writes one w:r element for a range that shares a font. It splits
 * the text into w:t blocks around characters that need their own element. WriteXmlPict writes the
 * w:drawing markup for a picture font. Output goes through Open/Close block helpers and
 * WriteXmlTag* calls whose last bool argument ends the current tag, so blocks must close in
 * reverse order of opening.
 */
namespace SELVELOR
{
    /// <summary>
    /// Xml写入处理
    /// </summary>
    internal partial class CXmo : COp
    {
        /// <summary>
        /// 输出1段run
        /// </summary>
        internal bool WriteXmlOneRun(tc.ClsRtfOut rtf, int BegLine, int BegCol, int EndLine, int EndCol, int RunFont, int StyleMask)
        {
            int i;
            // These stay -1 unless WriteXmlNote reports a footnote or endnote at the run start. A
            // non-negative id adds the matching reference element after the run properties.
            int FootNoteId = -1;
            int EndNoteId = -1;
            string str;
            // True while a w:t element is open. It is closed before each special character and
            // after the loop, so special characters are never written inside text.
            bool TextBlockOpen = false;

            // Starts with all bits set. Each attribute at its default value clears its bit before
            // the mask goes to WriteXmlRunProps. For example, a font with CLR_AUTO text and zero
            // offset ends with bits 8 and 32 cleared.
            int color_mask = -1;
            int pfmt;
            // Note handling runs only when bit 8 of rtf.XmoFlags is clear. A font with any of
            // style bits 34816 then writes nothing and returns at once, and style bit 1024 asks
            // WriteXmlNote for the note id.
            if(!True(rtf.XmoFlags & 8))
            {
                if(True(e.TerFont[RunFont].style & 34816))
                    return (true);
                else if(True(e.TerFont[RunFont].style & 1024))
                    WriteXmlNote(rtf, BegLine, BegCol, out FootNoteId, out EndNoteId);
            }
            // The paragraph format of the first line is used for the start-side header/footer
            // test.
            pfmt = e.text[BegLine].pfmt;
            // A comment start reference is written before the run opens. This happens only for
            // fonts with story ids, outside header/footer paragraphs, and when
            // CheckForCommentChange reports a change at the first character.
            if(e.TerFont[RunFont].StoryIds != null && e.TerFont[RunFont].StoryIds.Length > 0 && False(e.PfmtId[pfmt].flags & PAGE_HDR_FTR) && CheckForCommentChange(true, BegLine, BegCol, false, 0, 0, true))
                WriteXmlCommentRef(rtf, true);
            if(e.TerFont[RunFont].TextColor == tc.CLR_AUTO)
                tc.ResetUintFlag(ref color_mask, 8);
            if(e.TerFont[RunFont].TextBkColor == tc.CLR_WHITE)
                tc.ResetUintFlag(ref color_mask, 16);
            if(e.TerFont[RunFont].expand == 0)
                tc.ResetUintFlag(ref color_mask, 4);
            // FieldId 4 also clears the offset bit, so such a run never passes its offset on.
            if(e.TerFont[RunFont].offset == 0 || e.TerFont[RunFont].FieldId == 4)
                tc.ResetUintFlag(ref color_mask, 32);
            if(e.TerFont[RunFont].ScaleX == 0)
                tc.ResetUintFlag(ref color_mask, 512);
            // Run properties must come right after the run opens, before any reference, field or
            // text content.
            OpenXmlRunBlock(rtf, RunFont);
            if(!SkipXmlRunProps(rtf, RunFont))
                WriteXmlRunProps(rtf, RunFont, e.TerFont[RunFont], color_mask, StyleMask, false);
            // The reference tag stays open after w:customMarkFollows so the id attribute can be
            // appended. The final true argument closes it.
            if(FootNoteId >= 0)
            {
                WriteXmlTagInt(rtf, "w:footnoteReference", "w:customMarkFollows", 1, false);
                WriteXmlTagInt(rtf, "", "w:id", FootNoteId, true);
            }
            else if(EndNoteId >= 0)
            {
                WriteXmlTagInt(rtf, "w:endnoteReference", "w:customMarkFollows", 1, false);
                WriteXmlTagInt(rtf, "", "w:id", EndNoteId, true);
            }
            // Field markup for the run start is written before the text loop, which then reads
            // rtf.FieldStatus and rtf.FieldId.
            WriteXmlField(rtf, BegLine, BegCol, RunFont);
            // j counts characters buffered in local_text. The buffer is flushed once j exceeds
            // 250, so at most 251 of the 1001 slots are filled. j carries across line boundaries,
            // so one text block can span lines.
            int j = 0;
            char[] local_text = new char[1001];
            // Each line from BegLine to EndLine is scanned from its start column to its end column
            // inclusive. The extra position at iend only triggers the final flush or the break, so
            // it is never copied.
            for(int sect = BegLine; sect <= EndLine; sect++)
            {
                int ibeg = sect == BegLine ? BegCol : 0;
                // Middle lines run to their full length. The last line stops at EndCol, which is
                // exclusive because the character at iend is never copied.
                int iend = sect == EndLine ? EndCol : e.text[sect].len;
                char[] text = e.text[sect].txt;
                // OpenCfmt yields the line's per-character font ids, indexed like text.
                ushort[] cfmt = OpenCfmt(sect);
                for(i = ibeg; i <= iend; i++, j++)
                {
                    bool spec = false;
                    int ifnt = cfmt[i + 0];
                    if(i < iend)
                    {
                        // A character is special when it is a control character other than tab, or
                        // one of the XML reserved characters <, > and &. Special characters go
                        // through WriteXmlSpecChar instead of plain text.
                        spec = (text[i] < ' ' && text[i] != '\t') || (text[i] == '<') || (text[i] == '>') || (text[i] == '&');
                        // Style bit 128 on the character's own font forces special handling. The
                        // two checks below still clear it for '\x0018' inside fields with FieldId
                        // 3 or 4.
                        if(True(e.TerFont[ifnt].style & 128))
                            spec = true;
                        if(spec && text[i] == '\x0018' && e.TerFont[ifnt].FieldId == 3)
                            spec = false;
                        if(spec && text[i] == '\x0018' && e.TerFont[ifnt].FieldId == 4)
                            spec = false;
                        // Inside an open field with FieldId 6 and run style bit 512, braces are
                        // also routed through WriteXmlSpecChar.
                        if(rtf.FieldStatus == 1 && rtf.FieldId == 6 && True(e.TerFont[RunFont].style & 512))
                        {
                            if(text[i] == '{' || text[i] == '}')
                                spec = true;
                        }
                    }
                    // The buffer is written at three points: when it passes 250 characters, before
                    // a special character, and at the sentinel position of the last line.
                    if(j > 250 || spec || (sect == EndLine && i == iend))
                    {
                        str = new string(local_text, 0, j);
                        if(j > 0)
                        {
                            // The text block is opened with its start tag left open, so
                            // xml:space="preserve" can be added before the closing '>' is written
                            // here. This keeps leading and trailing spaces in the text.
                            if(!TextBlockOpen && OpenXmlTextBlock(rtf, false))
                            {
                                WriteXmlTagStr(rtf, "", "xml:space", "preserve", false);
                                WriteXmlText(rtf, ">");
                                TextBlockOpen = true;
                            }
                            // While writing FieldId 6 field code text, OmitXmlText removes the
                            // "MERGEFIELD " keyword from the flushed chunk. The test is per chunk,
                            // so it matches only when the keyword lies within one flushed piece.
                            if(rtf.FieldStatus == 1 && rtf.FieldId == 6 && str.IndexOf("MERGEFIELD ") >= 0)
                                str = OmitXmlText(rtf, str, "MERGEFIELD ");
                            // With style bit 128 on the run font, the buffered text is not
                            // written, but the buffer is still reset.
                            if(False(e.TerFont[RunFont].style & 128))
                                WriteXmlText(rtf, str);
                            j = 0;
                        }
                        // A special character closes any open text block first, so it is written
                        // as its own element between text blocks.
                        if(spec)
                        {
                            if(TextBlockOpen)
                            {
                                CloseXmlTextBlock(rtf);
                                TextBlockOpen = false;
                            }
                            WriteXmlSpecChar(rtf, text[i], cfmt[i], sect);
                            // This decrement offsets the loop's j++, so j is 0 again when scanning
                            // resumes. For example, after flushing 5 characters j is 0, becomes -1
                            // here and returns to 0 after continue.
                            j--;
                            continue;
                        }
                    }
                    // At iend nothing is copied. On middle lines this ends the line with the
                    // buffer still holding its text, which is then written together with the next
                    // line's characters.
                    if(i == iend)
                        break;
                    local_text[j] = text[i];
                }
            }
            if(TextBlockOpen)
                CloseXmlTextBlock(rtf);
            CloseXmlRunBlock(rtf, RunFont);
            pfmt = e.text[EndLine].pfmt;
            // The comment end check looks at the last written character, EndCol - 1 on EndLine,
            // and uses that line's paragraph format for the header/footer test.
            if(e.TerFont[RunFont].StoryIds != null && e.TerFont[RunFont].StoryIds.Length > 0 && False(e.PfmtId[pfmt].flags & PAGE_HDR_FTR) && CheckForCommentChange(false, EndLine, EndCol - 1, false, 0, 0, true))
                WriteXmlCommentRef(rtf, false);
            // A field still in progress is checked for its end at the run's end position.
            if(rtf.FieldStatus != 0)
                CheckXmlFieldEnd(rtf, EndLine, EndCol);
            return (true);
        }

        //
        // 写一段段落
        //
        internal bool WriteXmlPara(tc.ClsRtfOut rtf, int BegLine, int EndLine, int ParaFont)
        {
            // Records which XML buffer is current on entry, so the watermark test below reads that
            // buffer's type and flag.
            int rtfXmlBuf = rtf.CurXmlBuf;
            // All bits are set, so WriteXmlParaProps considers every paragraph property.
            uint mask = unchecked(~0u);
            var pfmt = 0;
            int sect = -1;
            bool EOP = false;
            bool pfmtCode = false;

            // The paragraph format comes from the last line, the one holding the paragraph-ending
            // characters.
            pfmt = e.text[EndLine].pfmt;
            OpenXmlParaBlock(rtf, pfmt);
            char[] utxt = e.text[EndLine].txt;
            int len = e.text[EndLine].len;
            // EOP is set when the last line ends with '\x0014' and has neither fid nor cid. Only
            // then is a section index looked up.
            if(len >0 && utxt[len - 1] == '\x0014' && e.text[EndLine].fid == 0 && e.text[EndLine].cid == 0)
                EOP = true;
            // pfmtCode marks a paragraph mark in the last position or, after the EOP character, in
            // the one before it. Example: a line ending in ParaChar then '\x0014' sets both EOP
            // and pfmtCode.
            if(len > 0 && utxt[len - 1] == e.ParaChar)
                pfmtCode = true;
            if(EOP && len > 1 && utxt[len - 2] == e.ParaChar)
                pfmtCode = true;
            if(EOP)
                sect = GetSection(EndLine);
            // Section properties go into this paragraph only when EOP is set without a paragraph
            // mark. Otherwise -1 leaves them out here.
            WriteXmlParaProps(rtf, pfmt, e.PfmtId[pfmt], mask, false, false, e.text[EndLine].fid, ParaFont, EndLine, EOP && !pfmtCode ? sect : -1);
            // The watermark is written only when the document has a watermark paragraph frame, the
            // buffer current on entry has type 4, and its WatermarkWritten flag is still false.
            if(e.WmParaFID > 0 && rtf.XmlBuf[rtfXmlBuf].type == 4 && !rtf.XmlBuf[rtfXmlBuf].WatermarkWritten)
                WriteXmlWatermark(rtf);
            // Drawing objects recorded in rtf are written before this paragraph's runs whenever
            // DrawObjectBeginLine is set.
            if(rtf.DrawObjectBeginLine >= 0)
                WriteXmlPrevDrawObjects(rtf, BegLine);
            // The run range starts at column 0 of BegLine and ends at the full length of EndLine.
            // The trailing mark characters are therefore part of the range passed to WriteXmlRuns.
            WriteXmlRuns(rtf, BegLine, 0, EndLine, e.text[EndLine].len);
            CloseXmlParaBlock(rtf, pfmt);
            // When both the paragraph mark and the EOP character end the paragraph, the first w:p
            // was written without section properties. An extra empty paragraph with the same
            // properties then carries them.
            if(EOP)
            {
                if(pfmtCode)     /* para-mark is also para format */
                {
                    OpenXmlParaBlock(rtf, pfmt);
                    WriteXmlParaProps(rtf, pfmt, e.PfmtId[pfmt], mask, false, false, e.text[EndLine].fid, ParaFont, EndLine, sect);
                    CloseXmlParaBlock(rtf, pfmt);
                }
            }
            return (true);
        }

        /// <summary>
        /// 输出一段属性
        /// </summary>
        internal bool WriteXmlParaProps(tc.ClsRtfOut rtf, int ParaId, tc.StrPfmt para, uint mask, bool TrackChangePara, bool WriteDefault, int ParaFID, int ParaFont, int EndLine, int sect)
        {
            // pstyle stays -1 unless the paragraph names a style. Several checks below compare
            // values with the flattened style in parastyle and write a value that differs from it,
            // even a zero.
            int pstyle = -1;
            tc.StrStyleId parastyle = default(tc.StrStyleId);

            // A zero mask writes nothing, not even an empty w:pPr.
            if(mask == 0)
                return true;
            // Flattening resolves the paragraph style into parastyle, which is used only for the
            // comparisons below.
            if(ParaId >= 0 && para.StyId >= 0)
                FlattenXmlOneStyle(rtf, ref parastyle, para.StyId, -1);
            OpenXmlBlock(rtf, "w:pPr", true);
            // A frame block is written only for a plain paragraph frame: nonzero frame id,
            // ShapeType 0, and no PARA_FRAME_OBJECT flag.
            if(ParaFID > 0 && e.ParaFrame[ParaFID].ShapeType == 0 && False(e.ParaFrame[ParaFID].flags & PARA_FRAME_OBJECT))
            {
                WriteXmlTagStr(rtf, "w:framePr", "", "", false);
                WriteXmlTagInt(rtf, "", "w:w", e.ParaFrame[ParaFID].width, false);
                WriteXmlTagInt(rtf, "", "w:h", e.ParaFrame[ParaFID].height, false);
                string str = "margin";
                // The horizontal anchor is always margin. The vertical one defaults to text and
                // becomes page or margin through flags 32 and 64.
                WriteXmlTagStr(rtf, "", "w:hAnchor", str, false);
                str = "text";
                if(True(e.ParaFrame[ParaFID].flags & 32))
                    str = "page";
                else if(True(e.ParaFrame[ParaFID].flags & 64))
                    str = "margin";
                WriteXmlTagStr(rtf, "", "w:vAnchor", str, false);
                str = "";
                // An alignment keyword replaces the explicit coordinate. Center or right leaves
                // out w:x; otherwise w:x is written and w:xAlign is skipped because str stays
                // empty.
                if(True(e.ParaFrame[ParaFID].flags & 8))
                    str = "center";
                else if(True(e.ParaFrame[ParaFID].flags & 4))
                    str = "right";
                else
                    WriteXmlTagInt(rtf, "", "w:x", e.ParaFrame[ParaFID].x, false);
                if(str.Length > 0)
                    WriteXmlTagStr(rtf, "", "w:xAlign", str, false);
                str = "";
                // The vertical position follows the same rule: flags bit 33554432 or flags2 bit 16
                // gives a w:yAlign keyword, and anything else writes the explicit w:y.
                if(True(e.ParaFrame[ParaFID].flags & 33554432))
                    str = "center";
                else if(True(e.ParaFrame[ParaFID].flags2 & 16))
                    str = "bottom";
                else
                    WriteXmlTagInt(rtf, "", "w:y", e.ParaFrame[ParaFID].ParaY, false);
                if(str.Length > 0)
                    WriteXmlTagStr(rtf, "", "w:yAlign", str, false);
                // w:hSpace takes one value, so the left and right distances are averaged with
                // integer division. For example, 120 and 181 give 150.
                WriteXmlTagInt(rtf, "", "w:hSpace", (e.ParaFrame[ParaFID].DistFromTextLeft + e.ParaFrame[ParaFID].DistFromTextRight) / 2, false);
                // Wrapping defaults to around. Flag 8192 gives notBeside and flag 16384 gives
                // through, with 8192 checked first.
                str = "around";
                if(True(e.ParaFrame[ParaFID].flags & 8192))
                    str = "notBeside";
                else if(True(e.ParaFrame[ParaFID].flags & 16384))
                    str = "through";
                WriteXmlTagStr(rtf, "", "w:wrap", str, false);
                // An empty tag name with true closes the framePr start tag opened above.
                WriteXmlTagStr(rtf, "", "", "", true);
            }
            // The style reference is written as the id that MakeXmlStyleId builds from the style
            // index.
            if(ParaId >= 0 && para.StyId >= 0)
            {
                pstyle = para.StyId;
                string pname = MakeXmlStyleId(rtf, para.StyId);
                WriteXmlTagStr(rtf, "w:pStyle", "w:val", pname, true);
            }
            // Numbering is written for any of mask bits 16387, but only when the paragraph has a
            // bullet id above 0.
            if(True(mask & 16387u))
            {
                int b = para.BltId;
                if(b > 0)
                {
                    if(OpenXmlBlock(rtf, "w:numPr", true))
                    {
                        // A bullet with ls > 0 writes its own level and ls as the numbering id.
                        // Otherwise it writes level 0 and numId TotalListOr + b; for example,
                        // TotalListOr 5 and b 2 give numId 7.
                        if(e.TerBlt[b].ls > 0)
                        {
                            WriteXmlTagInt(rtf, "w:ilvl", "w:val", e.TerBlt[b].lvl, true);
                            WriteXmlTagInt(rtf, "w:numId", "w:val", e.TerBlt[b].ls, true);
                        }
                        else
                        {
                            WriteXmlTagInt(rtf, "w:ilvl", "w:val", 0, true);
                            WriteXmlTagInt(rtf, "w:numId", "w:val", e.TotalListOr + b, true);
                        }
                        CloseXmlBlock(rtf, "w:numPr");
                    }
                    // The outline level is added only when ParaId is -1.
                    if(ParaId == -1)
                        WriteXmlTagInt(rtf, "w:outlineLvl", "w:val", e.TerBlt[b].lvl, true);
                }
            }
            if(True(mask & 8u))
            {
                var tmp = false;
                // tmp marks a right-to-left paragraph: bidi is in the mask and flow is 2. The left
                // and right keywords are then swapped, so flag 2 writes left and the default
                // writes right.
                if(True(mask & 65536u) && para.flow == 2)
                    tmp = true;
                var p = "";
                if(True(para.flags & 1))
                    p = "center";
                else if(True(para.flags & 2048))
                    p = "both";
                else if(tmp)
                {
                    if(True(para.flags & 2))
                        p = "left";
                    else if(WriteDefault)
                        p = "right";
                }
                else if(True(para.flags & 2))
                    p = "right";
                else if(WriteDefault)
                    p = "left";
                else if(ParaId >= 0 && para.StyId >= 0 && True(parastyle.ParaFlags & 2051))
                    p = "left";
                if(p.Length > 0)
                    WriteXmlTagStr(rtf, "w:jc", "w:val", p, true);
            }
            if(True(mask & 16u))
            {
                // Each on/off property is written when WriteDefault asks for all values or when
                // the property is on. The value attribute carries the actual state.
                if(WriteDefault || True(para.flags & 16384))
                    WriteXmlTagBool(rtf, "w:keepLines", "w:val", True(para.flags & 16384), true);
            }
            if(True(mask & 32u))
            {
                if(WriteDefault || True(para.flags & 32768))
                    WriteXmlTagBool(rtf, "w:keepNext", "w:val", True(para.flags & 32768), true);
            }
            if(True(mask & 64u))
            {
                if(WriteDefault || True(para.pflags & 32))
                    WriteXmlTagBool(rtf, "w:widowControl", "w:val", True(para.pflags & 32), true);
            }
            if(True(mask & 131072u))
            {
                if(WriteDefault || True(para.flags & 1048576))
                    WriteXmlTagBool(rtf, "w:contextualSpacing", "w:val", True(para.flags & 1048576), true);
            }
            if(True(mask & 128u))
            {
                if(WriteDefault || True(para.pflags & 64))
                    WriteXmlTagBool(rtf, "w:pageBreakBefore", "w:val", True(para.pflags & 64), true);
            }
            if(True(mask & 256u))
            {
                // The border style is double for flag 256 and thick for flag 512, which overrides
                // the name; otherwise it is single. Size 6 is written only with flag 256, even
                // when thick replaces the name.
                if(WriteDefault || True(para.flags & PARA_BOX))
                {
                    var bstr = True(para.flags & 256) ? "double" : "single";
                    int bsz = -1;
                    if(True(para.flags & 512))
                        bstr = "thick";
                    // The border color is converted with CLR_AUTO as the automatic color.
                    var bcstr = GetXmlHexColorStr(rtf, para.BorderColor, tc.CLR_AUTO);
                    if(True(para.flags & 256))
                        bsz = 6;
                    if(OpenXmlBlock(rtf, "w:pBdr", true))
                    {
                        // Each side flag writes its own border element with the same style, size,
                        // spacing and color. BorderSpace is converted from twips by
                        // TwipsToPointsDec.
                        if(True(para.flags & 64))
                        {
                            WriteXmlTagStr(rtf, "w:left", "w:val", bstr, false);
                            if(bsz >= 0)
                                WriteXmlTagInt(rtf, null, "w:sz", bsz, false);
                            WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(para.BorderSpace), false);
                            WriteXmlTagStr(rtf, null, "w:color", bcstr, true);
                        }
                        if(True(para.flags & 128))
                        {
                            WriteXmlTagStr(rtf, "w:right", "w:val", bstr, false);
                            if(bsz >= 0)
                                WriteXmlTagInt(rtf, null, "w:sz", bsz, false);
                            WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(para.BorderSpace), false);
                            WriteXmlTagStr(rtf, null, "w:color", bcstr, true);
                        }
                        if(True(para.flags & 16))
                        {
                            WriteXmlTagStr(rtf, "w:top", "w:val", bstr, false);
                            if(bsz >= 0)
                                WriteXmlTagInt(rtf, null, "w:sz", bsz, false);
                            WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(para.BorderSpace), false);
                            WriteXmlTagStr(rtf, null, "w:color", bcstr, true);
                        }
                        if(True(para.flags & 32))
                        {
                            WriteXmlTagStr(rtf, "w:bottom", "w:val", bstr, false);
                            if(bsz >= 0)
                                WriteXmlTagInt(rtf, null, "w:sz", bsz, false);
                            WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(para.BorderSpace), false);
                            WriteXmlTagStr(rtf, null, "w:color", bcstr, true);
                        }
                        if(True(para.flags & 65536))
                        {
                            WriteXmlTagStr(rtf, "w:between", "w:val", bstr, false);
                            if(bsz >= 0)
                                WriteXmlTagInt(rtf, null, "w:sz", bsz, false);
                            WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(para.BorderSpace), false);
                            WriteXmlTagStr(rtf, null, "w:color", bcstr, true);
                        }
                        CloseXmlBlock(rtf, "w:pBdr");
                    }
                }
            }
            if(True(mask & 1536u))
            {
                // Shading is skipped only when defaults are not requested, shading is zero or
                // less, and the background is white.
                var color = !WriteDefault && para.shading <= 0 && para.BkColor == tc.CLR_WHITE;
                if(!color)
                {
                    int shd = para.shading;
                    WriteXmlTagStr(rtf, "w:shd", "", "", false);
                    // Shading equal to MAX_RTF_GROUPS writes solid. Any other positive value
                    // becomes a percentage by integer division by 100, so both 2500 and 2599 give
                    // pct25.
                    if(shd > 0)
                    {
                        var str = "clear";
                        if(shd == MAX_RTF_GROUPS)
                            str = "solid";
                        else if(shd > 0)
                            str = string.Format("pct{0}", shd / 100);
                        WriteXmlTagStr(rtf, "", "w:val", str, false);
                    }
                    // The fill attribute is left out for an automatic background color.
                    if(!IsSameColor(para.BkColor, tc.CLR_AUTO))
                    {
                        var bkstr = GetXmlHexColorStr(rtf, para.BkColor, tc.CLR_AUTO);
                        WriteXmlTagStr(rtf, null, "w:fill", bkstr, false);
                    }
                    WriteXmlTagStr(rtf, null, null, "", true);
                }
            }
            if(True(mask & 4096u))
            {
                // Spacing is written for any nonzero value, flag 4 or WriteDefault. Without those,
                // it is written when a value differs from the paragraph style.
                var spacing = WriteDefault || para.SpaceBefore > 0 || para.SpaceAfter > 0 || para.SpaceBetween != 0 || para.LineSpacing != 0 || True(para.flags & 4);
                if(!spacing && pstyle >= 0)
                {
                    if(para.SpaceBefore != parastyle.SpaceBefore)
                        spacing = true;
                    if(para.SpaceAfter != parastyle.SpaceAfter)
                        spacing = true;
                    if(para.SpaceBetween != parastyle.SpaceBetween)
                        spacing = true;
                    if(para.LineSpacing != parastyle.LineSpacing)
                        spacing = true;
                }
                if(spacing)
                {
                    var spc = 0;
                    // The w:spacing start tag stays open for the optional before, after, line and
                    // lineRule attributes, and the last call closes it.
                    WriteXmlTagInt(rtf, "w:spacing", null, 0, false);
                    if(para.SpaceBefore > 0 || (pstyle >= 0 && para.SpaceBefore != parastyle.SpaceBefore))
                        WriteXmlTagInt(rtf, null, "w:before", para.SpaceBefore, false);
                    if(para.SpaceAfter > 0 || (pstyle >= 0 && para.SpaceAfter != parastyle.SpaceAfter))
                        WriteXmlTagInt(rtf, null, "w:after", para.SpaceAfter, false);
                    // The line value is taken in order: a nonzero or style-differing SpaceBetween,
                    // then FRAME_BORDER when flag 4 is set, then a value from LineSpacing. For
                    // example, LineSpacing 50 gives (50 + 100) * 240 / 100 = 360.
                    if(para.SpaceBetween != 0 || (pstyle >= 0 && para.SpaceBetween != parastyle.SpaceBetween))
                        spc = para.SpaceBetween;
                    else if(True(para.flags & 4))
                        spc = FRAME_BORDER;
                    if(spc == 0 && para.LineSpacing > 0)
                        spc = (para.LineSpacing + 100) * 240 / 100;
                    if(spc != 0)
                    {
                        WriteXmlTagInt(rtf, null, "w:line", System.Math.Abs(spc), false);
                        WriteXmlTagStr(rtf, null, "w:lineRule", spc < 0 ? "exact" : "auto", false);
                    }
                    WriteXmlTagStr(rtf, null, null, "", true);
                }
            }
            if(True(mask & 794624u))
            {
                // Indents are written for any nonzero side or WriteDefault. Without those, they
                // are written when a side differs from the paragraph style.
                var ind = WriteDefault || para.LeftIndentTwips != 0 || para.RightIndentTwips != 0 || para.FirstIndentTwips != 0;
                if(!ind && pstyle >= 0)
                {
                    if(para.LeftIndentTwips != parastyle.LeftIndentTwips || para.RightIndentTwips != parastyle.RightIndentTwips || para.FirstIndentTwips != parastyle.FirstIndentTwips)
                        ind = true;
                }
                if(ind)
                {
                    WriteXmlTagInt(rtf, "w:ind", null, 0, false);
                    // Each side is written when its own mask bit allows and the value is nonzero
                    // or defaults are requested. It is also written, whatever the mask bit, when
                    // it differs from the style.
                    ind = True(mask & 8192u) && (WriteDefault || para.LeftIndentTwips != 0);
                    if(!ind && pstyle >= 0 && para.LeftIndentTwips != parastyle.LeftIndentTwips)
                        ind = true;
                    if(ind)
                        WriteXmlTagInt(rtf, null, "w:left", para.LeftIndentTwips, false);
                    ind = True(mask & 262144u) && (WriteDefault || para.RightIndentTwips != 0);
                    if(!ind && pstyle >= 0 && para.RightIndentTwips != parastyle.RightIndentTwips)
                        ind = true;
                    if(ind)
                        WriteXmlTagInt(rtf, null, "w:right", para.RightIndentTwips, false);
                    ind = True(mask & 524288u) && (WriteDefault || para.FirstIndentTwips != 0);
                    if(!ind && pstyle >= 0 && para.FirstIndentTwips != parastyle.FirstIndentTwips)
                        ind = true;
                    if(ind)
                    {
                        // A negative first-line indent is written as a positive hanging indent.
                        // For example, -360 gives w:hanging 360.
                        if(para.FirstIndentTwips >= 0)
                            WriteXmlTagInt(rtf, null, "w:firstLine", para.FirstIndentTwips, false);
                        else
                            WriteXmlTagInt(rtf, null, "w:hanging", -para.FirstIndentTwips, false);
                    }
                    WriteXmlTagInt(rtf, null, null, 0, true);
                }
            }
            // Right-to-left direction is written when it is on, or as an explicit off value when
            // defaults are requested.
            if(True(mask & 65536u))
                if(WriteDefault || para.flow == 2)
                    WriteXmlTagBool(rtf, "w:bidi", "w:val", para.flow == 2, true);
            if(True(mask & 2048u))
            {
                // Tab stops are written only for a paragraph format index above 0 that has a tab
                // table. Type codes 1, 2 and 3 give right, center and decimal, and any other code
                // gives left.
                if(para.TabId > 0 && ParaId > 0)
                {
                    if(OpenXmlBlock(rtf, "w:tabs", true))
                    {
                        int k = para.TabId;
                        for(int i = 0; i < e.TerTab[k].count; ++i)
                        {
                            var type = "left";
                            if(e.TerTab[k].type[i] == 1)
                                type = "right";
                            else if(e.TerTab[k].type[i] == 2)
                                type = "center";
                            else if(e.TerTab[k].type[i] == 3)
                                type = "decimal";
                            WriteXmlTagStr(rtf, "w:tab", "w:val", type, false);
                            WriteXmlTagInt(rtf, null, "w:pos", e.TerTab[k].pos[i], false);
                            type = "";
                            // Leader flags are tested in the order dot, hyphen, underscore, and
                            // the first match wins.
                            if(True(e.TerTab[k].flags[i] & 1))
                                type = "dot";
                            else if(True(e.TerTab[k].flags[i] & 2))
                                type = "hyphen";
                            else if(True(e.TerTab[k].flags[i] & 4))
                                type = "underscore";
                            if(type.Length > 0)
                                WriteXmlTagStr(rtf, null, "w:leader", type, false);
                            WriteXmlTagStr(rtf, null, null, "", true);
                        }
                        CloseXmlBlock(rtf, "w:tabs");
                    }
                }
            }
            // The paragraph mark's run properties go into w:pPr. They use the same default-bit
            // clearing as WriteXmlOneRun, except that FieldId 4 does not clear the offset bit. The
            // font's own style serves as the style mask.
            if(ParaFont >= 0)
            {
                int color_mask = -1;
                if(e.TerFont[ParaFont].TextColor == tc.CLR_AUTO)
                    tc.ResetUintFlag(ref color_mask, 8);
                if(e.TerFont[ParaFont].TextBkColor == tc.CLR_WHITE)
                    tc.ResetUintFlag(ref color_mask, 16);
                if(e.TerFont[ParaFont].expand == 0)
                    tc.ResetUintFlag(ref color_mask, 4);
                if(e.TerFont[ParaFont].offset == 0)
                    tc.ResetUintFlag(ref color_mask, 32);
                if(e.TerFont[ParaFont].ScaleX == 0)
                    tc.ResetUintFlag(ref color_mask, 512);
                if(!SkipXmlRunProps(rtf, ParaFont))
                    WriteXmlRunProps(rtf, ParaFont, e.TerFont[ParaFont], color_mask, e.TerFont[ParaFont].style, false);
            }
            // Section properties are the last child inside w:pPr. They are written only when the
            // caller passes a section index.
            if(sect >= 0)
                WriteXmlSectProps(rtf, sect);
            CloseXmlBlock(rtf, "w:pPr");
            return (true);
        }

        /// <summary>
        /// Writes a string as UTF-8 bytes, turning &lt;, &gt; and &amp; into entities and passing
        /// every other byte to PutXmlByte. It returns false as soon as PutXmlByte fails. An empty
        /// string writes nothing and returns true.
        /// </summary>
        internal bool WriteXmlParseText(tc.ClsRtfOut rtf, string text)
        {
            var utf8NoBOM = new System.Text.UTF8Encoding();
            // Multi-byte UTF-8 sequences use only bytes of 0x80 and above, so single-byte
            // comparisons with <, > and & cannot match inside another character.
            var buf = utf8NoBOM.GetBytes(text);
            int i, count = buf.Length;
            if(count != 0)
            {
                // Flag bits 2080 are set before the loop, set again around each PutXmlByte call
                // and cleared after it. They are cleared once more at the end.
                rtf.flags |= 2080;
                for(i = 0; i < count; ++i)
                {
                    var c = buf[i];
                    if(c == '<')
                    {
                        WriteXmlText(rtf, "&lt;");
                    }
                    else if(c == '>')
                    {
                        WriteXmlText(rtf, "&gt;");
                    }
                    else if(c == '&')
                    {
                        WriteXmlText(rtf, "&amp;");
                    }
                    else
                    {
                        rtf.flags |= 2080;
                        if(!PutXmlByte(rtf, c))
                            return false;
                        rtf.flags = tc.ResetUintFlag(ref rtf.flags, 2080);
                    }
                }
                rtf.flags = tc.ResetUintFlag(ref rtf.flags, 2080);
            }
            return (true);
        }

        /// <summary>
        /// 写图片内容
        /// </summary>
        internal bool WriteXmlPict(tc.ClsRtfOut rtf, int pict)
        {
            string img;

            // A picture is linked rather than embedded when it has a link file name, ObjectType 0
            // and TerFlags bit 16 clear. The same test picks r:link or r:embed below, so the two
            // must stay identical. img receives the value written as that attribute.
            if(e.TerFont[pict].LinkFile != null && e.TerFont[pict].LinkFile.Length > 0 && e.TerFont[pict].ObjectType == 0 && False(e.TerFlags & 16))
            {
                if(!WriteXmlPictLink(rtf, pict, out img))
                    return (false);
            }
            else
            {
                if(!WriteXmlPictData(rtf, pict, out img))
                    return (false);
            }
            // The nesting follows the DrawingML inline picture layout: drawing, inline, extent,
            // docPr, frame locks, then graphic, graphicData and pic with its non-visual, fill and
            // shape properties.
            if(OpenXmlBlock(rtf, "w:drawing", true))
            {
                // Blocks opened with false keep their start tag open. Attributes follow, and the
                // '>' is written explicitly.
                if(OpenXmlBlock(rtf, "wp:inline", false))
                {
                    WriteXmlTagInt(rtf, "", "distT", 0, false);
                    WriteXmlTagInt(rtf, "", "distB", 0, false);
                    WriteXmlTagInt(rtf, "", "distL", 0, false);
                    WriteXmlTagInt(rtf, "", "distR", 0, false);
                    WriteXmlText(rtf, ">");
                    // The extents are the picture size multiplied by ID_SEARCH_BACK. The same
                    // products appear again in a:ext below.
                    WriteXmlTagInt(rtf, "wp:extent", "cx", e.TerFont[pict].PictWidth * ID_SEARCH_BACK, false);
                    WriteXmlTagInt(rtf, "", "cy", e.TerFont[pict].PictHeight * ID_SEARCH_BACK, true);
                    WriteXmlTagInt(rtf, "wp:effectExtent", "l", 0, false);
                    WriteXmlTagInt(rtf, "", "t", 0, false);
                    WriteXmlTagInt(rtf, "", "r", 0, false);
                    WriteXmlTagInt(rtf, "", "b", 0, true);
                    // The font index serves as the drawing id in both wp:docPr and pic:cNvPr.
                    WriteXmlTagInt(rtf, "wp:docPr", "id", pict, false);
                    WriteXmlTagStr(rtf, "", "descr", e.TerFont[pict].LinkFile == null ? "" : e.TerFont[pict].LinkFile, false);
                    WriteXmlTagStr(rtf, "", "name", e.TerFont[pict].PictAlt == null ? "" : e.TerFont[pict].PictAlt, true);
                    if(OpenXmlBlock(rtf, "wp:cNvGraphicFramePr", true))
                    {
                        WriteXmlTagInt(rtf, "a:graphicFrameLocks", "noChangeAspect", 1, false);
                        WriteXmlTagStr(rtf, "", "xmlns:a", "http://schemas.openxmlformats.org/drawingml/2006/main", true);
                        CloseXmlBlock(rtf, "wp:cNvGraphicFramePr");
                    }
                    if(OpenXmlBlock(rtf, "a:graphic", false))
                    {
                        WriteXmlText(rtf, "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"> ");
                        if(OpenXmlBlock(rtf, "a:graphicData", false))
                        {
                            WriteXmlText(rtf, "uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"> ");
                            if(OpenXmlBlock(rtf, "pic:pic", false))
                            {
                                WriteXmlText(rtf, "xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"> ");
                                if(OpenXmlBlock(rtf, "pic:nvPicPr", true))
                                {
                                    WriteXmlTagInt(rtf, "pic:cNvPr", "id", pict, false);
                                    // The non-visual name falls back to PASTE_DESC_PICT when there
                                    // is no alt text, while docPr uses an empty name.
                                    WriteXmlTagStr(rtf, "", "name", e.TerFont[pict].PictAlt == null ? PASTE_DESC_PICT : e.TerFont[pict].PictAlt, true);
                                    WriteXmlTagInt(rtf, "pic:cNvPicPr", "", 0, true);
                                    CloseXmlBlock(rtf, "pic:nvPicPr");
                                }
                                if(OpenXmlBlock(rtf, "pic:blipFill", true))
                                {
                                    if(e.TerFont[pict].LinkFile != null && e.TerFont[pict].LinkFile.Length > 0 && e.TerFont[pict].ObjectType == 0 && False(e.TerFlags & 16))
                                        WriteXmlTagStr(rtf, "a:blip", "r:link", img, true);
                                    else
                                        WriteXmlTagStr(rtf, "a:blip", "r:embed", img, true);
                                    // Cropping is written only when at least one side is nonzero,
                                    // and only the nonzero sides get attributes.
                                    if(e.TerFont[pict].CropLeft != 0 || e.TerFont[pict].CropRight != 0 || e.TerFont[pict].CropTop != 0 || e.TerFont[pict].CropBot != 0)
                                    {
                                        var orig_w = e.TerFont[pict].OrigPictWidth;
                                        var orig_h = e.TerFont[pict].OrigPictHeight;
                                        WriteXmlTagStr(rtf, "a:srcRect", "", "", false);
                                        if(e.TerFont[pict].CropLeft != 0)
                                        {
                                            // Each crop is scaled as a fraction of the original
                                            // size by MulDiv(crop, MAX_PAGES, orig). For example,
                                            // cropping 100 of an original width 1000 gives one
                                            // tenth of MAX_PAGES. Left and right use the original
                                            // width; top and bottom use the original height.
                                            var val = MulDiv(e.TerFont[pict].CropLeft, MAX_PAGES, orig_w);
                                            WriteXmlTagInt(rtf, "", "l", val, false);
                                        }
                                        if(e.TerFont[pict].CropTop != 0)
                                        {
                                            var val = MulDiv(e.TerFont[pict].CropTop, MAX_PAGES, orig_h);
                                            WriteXmlTagInt(rtf, "", "t", val, false);
                                        }
                                        if(e.TerFont[pict].CropRight != 0)
                                        {
                                            var val = MulDiv(e.TerFont[pict].CropRight, MAX_PAGES, orig_w);
                                            WriteXmlTagInt(rtf, "", "r", val, false);
                                        }
                                        if(e.TerFont[pict].CropBot != 0)
                                        {
                                            var val = MulDiv(e.TerFont[pict].CropBot, MAX_PAGES, orig_h);
                                            WriteXmlTagInt(rtf, "", "b", val, false);
                                        }
                                        WriteXmlTagStr(rtf, "", "", "", true);
                                    }
                                    if(OpenXmlBlock(rtf, "a:stretch", true))
                                    {
                                        WriteXmlTagStr(rtf, "a:fillRect", "", "", true);
                                        CloseXmlBlock(rtf, "a:stretch");
                                    }
                                    CloseXmlBlock(rtf, "pic:blipFill");
                                }
                                // The shape properties are fixed: zero offset, the same extent as
                                // above, a rect preset, no fill, and an outline of width 9525 with
                                // no fill.
                                if(OpenXmlBlock(rtf, "pic:spPr", false))
                                {
                                    WriteXmlTagStr(rtf, "", "bwMode", "auto", false);
                                    WriteXmlText(rtf, ">");
                                    if(OpenXmlBlock(rtf, "a:xfrm", true))
                                    {
                                        WriteXmlTagInt(rtf, "a:off", "x", 0, false);
                                        WriteXmlTagInt(rtf, null, "y", 0, true);
                                        WriteXmlTagInt(rtf, "a:ext", "cx", e.TerFont[pict].PictWidth * ID_SEARCH_BACK, false);
                                        WriteXmlTagInt(rtf, null, "cy", e.TerFont[pict].PictHeight * ID_SEARCH_BACK, true);
                                        CloseXmlBlock(rtf, "a:xfrm");
                                    }
                                    if(OpenXmlBlock(rtf, "a:prstGeom", false))
                                    {
                                        WriteXmlTagStr(rtf, "", "prst", "rect", false);
                                        WriteXmlText(rtf, ">");
                                        WriteXmlTagStr(rtf, "a:avLst", "", "", true);
                                        CloseXmlBlock(rtf, "a:prstGeom");
                                    }
                                    WriteXmlTagStr(rtf, "a:noFill", "", "", true);
                                    if(OpenXmlBlock(rtf, "a:ln", false))
                                    {
                                        WriteXmlTagInt(rtf, "", "w", 9525, false);
                                        WriteXmlText(rtf, ">");
                                        WriteXmlTagStr(rtf, "a:noFill", "", "", true);
                                        WriteXmlTagInt(rtf, "a:miter", "lim", 800000, true);
                                        WriteXmlTagStr(rtf, "a:headEnd", "", "", true);
                                        WriteXmlTagStr(rtf, "a:tailEnd", "", "", true);
                                        CloseXmlBlock(rtf, "a:ln");
                                    }
                                    CloseXmlBlock(rtf, "pic:spPr");
                                }
                                CloseXmlBlock(rtf, "pic:pic");
                            }
                            CloseXmlBlock(rtf, "a:graphicData");
                        }
                        CloseXmlBlock(rtf, "a:graphic");
                    }
                    CloseXmlBlock(rtf, "wp:inline");
                }
                CloseXmlBlock(rtf, "w:drawing");
            }
            // Returns true even if a block failed to open. False comes only from the link or data
            // writers above.
            return true;
        }
    }
}

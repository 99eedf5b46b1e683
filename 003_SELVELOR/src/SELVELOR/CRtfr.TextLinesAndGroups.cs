/*
 * Turns parsed RTF text runs and the per-level group state into editor lines, fonts, paragraph
 * formats and tags, and feeds an RTF buffer into the open document. ImportRtfTextLine is the core
 * step. It converts a run to Unicode according to the group's character set and stores it as one
 * new line with a single font id. It marks paragraph, cell, row, section and field ends and
 * updates earlier lines' paragraph format, cell ids, parent cells and frame ids to match.
 * InitRtfGroup, InitGroupForStyle and InitGroupFromStyle fill the rtf.group entry for the current
 * level that later text is imported with. MakeRtfBookmark chains bookmark tags on rtf.TagId, which
 * ImportRtfTextLine applies to the line it writes while that id is set. InsertRtfBuf clamps the
 * insertion point, splits the caret line, calls RtfRead, rewraps or merges the new lines and
 * records one undo step; the other methods are yes/no checks on group, frame and field-name state.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SELVELOR
{
    internal partial class CRtfr : COp
    {
        /// <summary>
        /// Writes one text run as a new line at the insertion line from GetRtfInsertionLine, then
        /// sets its font, cell, paragraph, frame and end-of-paragraph marks. On success it moves
        /// e.CurLine on by one (two if a closing paragraph line is inserted before it) and returns
        /// true; it returns false only when no insertion line is available.
        /// </summary>
        internal bool ImportRtfTextLine(ref tc.StrRtfGroup group, string text)
        {
            int len, k, size, m, n, temp;
            char ch;
            string str, str2;
            int para, level, cellId, frame, row;
            bool sectionTag = false;
            char[] chars;
            tc.StrRtfGroup temp_group;
            tc.ClsRtf rtf = group.rtf;

            // Nothing is written and no state is changed when no insertion line is available.
            if (-1 == (n = GetRtfInsertionLine(rtf)))
            {
                return false;
            }

            SetRtfParaFID(n, ref group);

            // Group style bit 2048 hands the previous line index to SetRtfFootnote, before this
            // run's text is stored.
            if (True(group.style & 2048))
            {
                SetRtfFootnote(ref group, n - 1);
            }

            // Only rtf.OutBuf is upper-cased here; the incoming text is upper-cased further down,
            // and only when group.caps is set.
            if (True(group.gflags & 4096) && rtf.OutBufLen > 0)
            {
                rtf.OutBuf = rtf.OutBuf.ToUpper();
            }

            len = text.Length;

            // Character-set conversion runs only when rtf.flags2 bit 32 is clear, the output
            // buffer holds no Unicode yet and the input is not XML; in every other case the text
            // is taken as it is.
            if (False(rtf.flags2 & 32) && !rtf.OutBufHasUnicode && !rtf.InXml)
            {
                // Picks the charset of the face that the run's character type uses: the
                // double-byte charset for type 3 and the high charset for type 2, each only when
                // that face name is set; otherwise the plain charset.
                int char_type = group.CharType;
                int CharSet = 0;
                if (char_type == 3 && group.TypeFaceDB != null && group.TypeFaceDB.Length > 0)
                {
                    CharSet = group.CharSetDB;
                }
                else if (char_type == 2 && group.TypeFaceHi != null && group.TypeFaceHi.Length > 0)
                {
                    CharSet = group.CharSetHi;
                }
                else
                {
                    CharSet = group.CharSet;
                }

                // Type 3 text is converted as a whole. gflags2 bit 16 is set when the result is
                // shorter than the input, which records that bytes were combined into fewer
                // characters.
                if (group.CharType == 3)
                {
                    tc.ResetUintFlag(ref group.gflags2, 16);
                    if (RtfTextToUnicode(rtf, text, out temp_group.TypeFace, ref group))
                    {
                        if (temp_group.TypeFace.Length < text.Length)
                        {
                            group.gflags2 |= 16;
                        }
                        text = temp_group.TypeFace;
                    }
                }
                else if (CharSet >= 2 && len > 0)
                { //doublebyte or unicode fonts
                    // For multi-byte charsets a trailing control character (below a space) is held
                    // back so that only the printable part is converted, and it is appended again
                    // afterwards. A run made of that one control character alone is left
                    // unconverted.
                    ch = text[len - 1];
                    if (ch < ' ')
                    {
                        len--;
                    }
                    if (len > 0)
                    {
                        if (ch < ' ')
                        {
                            text = text.Substring(0, len);
                        }
                        if (RtfTextToUnicode(rtf, text, out temp_group.TypeFace, ref group))
                        {
                            text = temp_group.TypeFace;
                        }
                        if (ch < ' ')
                        {
                            text += new string(ch, 1);
                        }
                    }
                }
                else
                { //single byte fonts have to check every char
                    // Single-byte runs are scanned for the first character that is 256 or above or
                    // lies in 128..161. If there is none, the text is kept as it is.
                    k = 0;
                    for (; k < len; k++)
                    {
                        if (text[k] >= 256 || (text[k] >= 128 && text[k] <= 161))
                        {
                            break;
                        }
                    }

                    // The clean prefix is kept and the rest is rebuilt one character at a time.
                    // For example "ab" + (char)133 + "c" keeps "ab", converts only (char)133 and
                    // keeps 'c'.
                    if (k < len)
                    {
                        temp_group.TypeFace = text.Substring(0, k);
                        for (; k < len; k++)
                        {
                            if (text[k] < 128)
                            { //normal char
                                temp_group.TypeFace += new string(text[k], 1);
                            }
                            else if (text[k] > 161 && text[k] < 256)
                            { //good char
                                temp_group.TypeFace += new string(text[k], 1);
                            }
                            else
                            { //bad char
                                // A failed conversion keeps the original character, so the rebuilt
                                // text never loses a position.
                                str = new string(text[k], 1);
                                if (RtfTextToUnicode(rtf, str, out str2, ref group))
                                { //convert any bad char to unicode
                                    str = str2;
                                }
                                temp_group.TypeFace += str;
                            }
                        }
                        text = temp_group.TypeFace;
                    }
                }
            }

            // Drops up to IgnoreCount leading characters and carries the remainder to later runs.
            // With IgnoreCount 3, "hello" becomes "lo" and the count becomes 0; "ab" becomes ""
            // and the count 1 stays for the next run.
            if (group.IgnoreCount > 0)
            {
                len = text.Length;
                size = len > group.IgnoreCount ? group.IgnoreCount : len;

                if (size == len)
                {
                    text = "";
                }
                else
                {
                    text = text.Substring(size);
                }

                group.IgnoreCount = group.IgnoreCount - size;
            }

            if (group.caps)
            {
                text = text.ToUpper();
            }

            len = text.Length;
            ushort[] sfmt;

            // A run made of one character 15 is emptied when the previous line already ends in
            // character 15 whose font has a CharId and this group has none, so the mark is not
            // stored twice.
            if (len == 1 && text[0] == 15 && group.CharId == 0 && n > 0 && e.text[n - 1].len > 0)
            {
                m = e.text[n - 1].len;

                if (e.text[n - 1].txt[m - 1] == 15)
                {
                    sfmt = OpenCfmt(n - 1);

                    if (e.TerFont[sfmt[m - 1]].CharId > 0)
                    {
                        text = "";
                        len = text.Length;
                    }
                }
            }

            // The line is cleared to a single-format state before allocation, and the characters
            // are copied in after it. Every character of the line shares the one font id stored in
            // UniFmt.
            e.text[n].fmt = null;
            e.text[n].UniFmt = 0;

            LineAlloc(n, 0, len);
            chars = e.text[n].txt;

            if (len > 0)
            {
                FarMove(text.ToCharArray(), chars, len);
            }

            // The font id comes from the paragraph font when XmgFlags bit 256 is set, from the SDT
            // font when XmgFlags2 bit 4194304 is set, and otherwise from GetRtfFontId. The first
            // two are replaced through SetFontFieldId when their field id or field code differs
            // from the field being read.
            if (True(group.XmgFlags & 256))
            {
                temp = group.ParaFontId;
                if (rtf.FieldId != e.TerFont[temp].FieldId || !IsSameFieldCode(rtf.FieldCode, e.TerFont[temp].FieldCode))
                {
                    temp = SetFontFieldId(temp, rtf.FieldId, rtf.FieldCode);
                }
            }
            else if (True(group.XmgFlags2 & 4194304))
            {
                temp = group.SdtFontId;
                if (rtf.FieldId != e.TerFont[temp].FieldId || !IsSameFieldCode(rtf.FieldCode, e.TerFont[temp].FieldCode))
                {
                    temp = SetFontFieldId(temp, rtf.FieldId, rtf.FieldCode);
                }
            }
            else
            {
                temp = GetRtfFontId(rtf, ref group);
            }

            // The field id is taken before the picture override below, so the field flags set
            // further down follow the text font and not the picture font.
            int pfield = e.TerFont[temp].FieldId;

            // An in-use picture font with style bit 128 replaces the text font for the whole line.
            if (group.PictId > 0 && e.TerFont[group.PictId].InUse && True(e.TerFont[group.PictId].style & 128))
            {
                temp = group.PictId;
            }

            e.text[n].fmt = null;
            e.text[n].UniFmt = (ushort)temp;
            e.text[n].y = 0;
            e.text[n].x = 0;
            e.text[n].height = e.TerFont[temp].height;

            // A negative current cell id is clamped to 0, so lines outside a table get cell id 0.
            if (e.RtfCurCellId < 0)
            {
                e.RtfCurCellId = 0;
            }

            e.text[n].cid = e.RtfCurCellId;
            SetRtfParaId(n, ref group);

            // When a frame paragraph with both flags 128 and 131072 starts, the previous line is
            // closed with a paragraph char if it does not already end with one. An empty previous
            // line is left as it is.
            if (n > 0 && e.text[n - 1].fid != e.text[n].fid)
            { //if different para frame
                // Frame-change check against the previous line; the rule for it is given above.
                m = e.text[n].fid;
                if (True(e.ParaFrame[m].flags & 128) && True(e.ParaFrame[m].flags & 131072))
                { //don't want a hard para after para frame para
                    len = e.text[n - 1].len;
                    if (len > 0 && e.text[n - 1].txt[len - 1] != e.ParaChar)
                    {
                        MoveLineData(n - 1, len - 1, 1, 'A');
                        len = e.text[n - 1].len;
                        e.text[n - 1].txt[len - 1] = e.ParaChar;
                    }
                }
            }

            // Single-character runs carry structure marks. The checks below test that character
            // against 20, 12, 18 and a set of other codes and adjust the line's tab-width record,
            // paragraph format and frame id.
            if (text.Length == 1)
            {
                // Character 20 gets a tab-width record of field type tied to the current wrap
                // section, and the section tag is added at the end of this method. If AllocTabw
                // fails, neither is done.
                if (text[0] == 20 && AllocTabw(n))
                {
                    e.text[n].tabw.type = TabWidthType.TABW_FIELD;
                    e.text[n].tabw.section = e.WrapSect;
                    e.text[n].tabw.count = 0;
                    sectionTag = true;
                }

                // Character 20 takes the previous line's paragraph format, so the paragraph format
                // carries on across it.
                if (text[0] == 20 && n > 0)
                {
                    e.text[n].pfmt = e.text[n - 1].pfmt; //para fmt continues
                }

                // Lines holding character 20 or 12 never belong to a paragraph frame.
                if (text[0] == 20 || text[0] == 12)
                {
                    e.text[n].fid = 0;
                }

                // Character 18 takes the previous line's frame, and the reader's current frame id
                // follows it. When that frame is not 0, the saved frame info is restored too.
                if (text[0] == 18 && n > 0 && e.text[n].fid != e.text[n - 1].fid)
                {
                    e.text[n].fid = e.RtfParaFID = e.text[n - 1].fid;
                    if (e.RtfParaFID > 0)
                    {
                        e.RtfParaFrameInfo = e.PrevRtfParaFrameInfo;
                    }
                }

                // When the two lines before are single characters, the older one is in this same
                // set and the newer one is character 21, that newer character is replaced by a
                // space. MoveLineData is called before the new character is written.
                if (text[0] == 17 || text[0] == 16 || text[0] == 2 || text[0] == 3 || text[0] == 25 || text[0] == 26 || text[0] == 7 || text[0] == 8)
                {
                    if (n - 2 >= 0 && e.text[n - 2].len == 1 && e.text[n - 1].len == 1)
                    {
                        ch = e.text[n - 2].txt[0];
                        switch (ch)
                        {
                            case '\x0002':
                            case '\x0003':
                            case '\x0007':
                            case '\x0008':
                            case '\x0010':
                            case '\x0011':
                            case '\x0019':
                            case '\x001A':
                                ch = e.text[n - 1].txt[0];
                                if (ch == '\x0015')
                                {
                                    MoveLineData(n - 1, 0, 1, 'B');
                                    e.text[n - 1].txt[0] = ' ';
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

                // Header and footer flags are updated from the single character here, and again
                // below from the line's last character.
                SetHdrFtrLineFlags(n, text[0]);
            }

            len = text.Length;
            // rtf.flags1 bit 32 is cleared for every run and set again only when the run ends in
            // the paragraph character.
            tc.ResetUintFlag(ref rtf.flags1, 32);

            if (len > 0)
            {
                ch = text[len - 1];

                if (ch == e.ParaChar)
                {
                    rtf.flags1 |= 32;
                }

                // A trailing 18 or cell character marks the tab-width record as a hard end of
                // paragraph or a hard end of cell. When no record can be allocated, the mark is
                // skipped.
                if (ch == 18 || ch == e.CellChar)
                {
                    if (e.text[n].tabw == null)
                    {
                        AllocTabw(n);
                    }

                    if (True(e.text[n].tabw))
                    {
                        if (ch == 18)
                        {
                            e.text[n].tabw.type |= TabWidthType.TABW_HARD_EOP;
                        }
                        else if (ch == e.CellChar)
                        {
                            e.text[n].tabw.type |= TabWidthType.TABW_HARD_EOC;
                        }
                    }
                }

                SetHdrFtrLineFlags(n, ch);

                // Bit 1 marks a line that ends a paragraph or a cell. The backward walks below
                // stop at these lines.
                if (ch == e.ParaChar || ch == e.CellChar)
                {
                    e.text[n].flags |= 1;
                }

                // Field ids 9, 11, 12 and 13 of the text font each set their own line flag. Other
                // field ids set none.
                switch (pfield)
                {
                    case 9:
                        e.text[n].flags |= 16777216;
                        break;
                    case 11:
                        e.text[n].flags |= 134217728;
                        break;
                    case 12:
                        e.text[n].flags |= 1073741824;
                        break;
                    case 13:
                        e.text[n].flags2 |= 4;
                        break;
                    default:
                        break;
                }

                rtf.PrevField = pfield;

                // Bit 2 marks a line that ends in a break-type character: 12, 20, 22, 18 or a
                // header/footer character.
                switch (ch)
                {
                    case (char)12:
                    case (char)20:
                    case (char)22:
                        e.text[n].flags |= 2;
                        break;
                    case (char)18:
                        e.text[n].flags |= 2;
                        break;
                    default:
                        if (IsHdrFtrChar(ch))
                            e.text[n].flags |= 2;
                        break;
                }

                if (ch == 20)
                {
                    e.text[n].flags |= 2048;
                }

                // Font style 32768 takes precedence over style 2048, so a line gets at most one of
                // the two flags these checks set.
                if (True(e.TerFont[temp].style & 32768))
                {
                    e.text[n].flags2 |= 2;
                    e.TerOpFlags |= 1073741824;
                }

                else if (True(e.TerFont[temp].style & 2048))
                {
                    e.text[n].flags |= 65536;
                }

                if (True(e.text[n].flags & 1))
                {
                    k = n - 1;
                    for (; k >= 0 && False(e.text[k].flags & 3); k--)
                    {
                        e.text[k].pfmt = e.text[n].pfmt;
                    }
                }
                // At the end of a cell that has a previous cell, the earlier lines with cell id 0
                // are moved into this cell, and their paragraphs get pflags bit 2. The walk stops
                // at the previous hard end of cell or at a change of frame.
                if (n > 0 && ch == e.CellChar && e.text[n].cid > 0 && e.cell[e.text[n].cid].PrevCell > 0)
                {
                    m = e.text[n].cid;
                    k = n - 1;
                    for (; k >= 0; k--)
                    {
                        if ((True(e.text[k].tabw) && True((int)e.text[k].tabw.type & (int)TabWidthType.TABW_HARD_EOC)) || e.text[n].fid != e.text[k].fid)
                            break;

                        // Lines that already have a cell id are skipped but do not stop the walk.
                        if (e.text[k].cid == 0)
                        {
                            e.text[k].cid = m;
                            para = e.text[k].pfmt;

                            if (False(e.PfmtId[para].pflags & 2))
                            {
                                e.text[k].pfmt = SetParaParam(para, 9/*formatting flags*/, e.PfmtId[para].pflags | 2);
                            }
                        }
                    }
                }

                // Walks back through table lines and makes each cell exactly one level deeper than
                // this cell a child of it. Deeper cells are passed over, and the walk stops at the
                // first cell of this level or higher, or at a line outside the table.
                if (n > 0 && ch == e.CellChar && e.text[n].cid > 0)
                { //set row's parent cell if any
                    m = e.text[n].cid;
                    level = e.cell[m].level;
                    k = n - 1;
                    for (; k >= 0 && e.text[k].cid > 0; k--)
                    {
                        cellId = e.text[k].cid;
                        if (cellId != m)
                        {
                            if (e.cell[cellId].level <= level)
                                break;

                            if (e.cell[cellId].level == level + 1 && level >= 0)
                                e.cell[cellId].ParentCell = m;
                        }
                    }
                }

                // At a row end the line takes the previous line's paragraph format. When more than
                // one frame exists, the first frame id found among the row's lines, scanning back
                // from this line, is given to all lines of the row.
                if (n > 0 && ch == 18)
                { //end of row: spread the row's para frame over the row
                    frame = 0;
                    e.text[n].pfmt = e.text[n - 1].pfmt;
                    if (e.TotalParaFrames > 1)
                    {
                        row = e.cell[e.text[n].cid].row;
                        k = n;
                        for (; k >= 0; k--)
                        {
                            cellId = e.text[k].cid;
                            if (False(cellId) || e.cell[cellId].row != row)
                                break;

                            if ((frame = e.text[k].fid) > 0)
                                break;
                        }

                        // Only a frame id above 0 is spread; a row without any framed line keeps
                        // its ids.
                        if (frame > 0)
                        {
                            k = n;
                            for (; k >= 0; k--)
                            {
                                cellId = e.text[k].cid;
                                if (False(cellId) || e.cell[cellId].row != row)
                                    break;

                                e.text[k].fid = frame;
                            }
                        }
                    }
                }

                if (n > 0 && e.text[n - 1].fid > 0 && e.text[n - 1].fid != e.text[n].fid && e.text[n - 1].len > 0)
                { //close the previous para frame with a para char
                    // The closing line is needed only when the previous frame's last line does not
                    // already end in the paragraph character.
                    len = e.text[n - 1].len;
                    ch = e.text[n - 1].txt[len - 1];
                    if (ch != e.ParaChar)
                    {
                        // A paragraph-character line is inserted at n. The current run moves to
                        // n+1, and rtf.InsLine and e.CurLine move with it so that later inserts
                        // stay behind it.
                        MoveLineArrays(n, 1, 'B');
                        e.text[n].cid = 0;
                        e.text[n].flags = 1;
                        LineAlloc(n, 0, 1);
                        e.text[n].txt[0] = e.ParaChar;
                        n++;
                        rtf.InsLine = n;
                        e.CurLine++;
                    }
                }
            }
            //apply tags...
            if (True(rtf.TagId))
            {
                // Tags waiting on rtf.TagId, such as bookmarks chained by MakeRtfBookmark, are
                // applied to the line just written.
                ApplyRtfTagId(rtf, n);
            }

            // The section tag is named from the wrap section; section 3 gives "Section3".
            if (sectionTag)
            {
                str = "Section" + e.WrapSect;
                SetTag(n, 0, TagType.TAG_SECTION, str, null, e.WrapSect);
            }

            // Records for the reader that text, and when the cell or field ids are set table text
            // or field result text, has been read.
            rtf.SomeTextRead = true;
            rtf.FirstTbLine = false;

            if (e.RtfCurCellId > 0 && e.RtfCurCellId != e.RtfInitCellId)
            {
                rtf.TableTextFound = true;
            }

            if (rtf.FieldId > 0)
            {
                rtf.FieldResultTextFound = true;
            }

            // The line index is stored after any inserted closing line has shifted n.
            rtf.TextLine = n;

            // The shape group's line range starts at the first line imported for it and grows to
            // each later line.
            if (rtf.group[group.ShapeGroup].XmlShape.FirstLine == -1)
            {
                rtf.group[group.ShapeGroup].XmlShape.FirstLine = rtf.group[group.ShapeGroup].XmlShape.LastLine = n;
            }
            else
            {
                rtf.group[group.ShapeGroup].XmlShape.LastLine = n;
            }

            // e.CurLine ends one past the line just written, ready for the next run.
            e.CurLine++;

            return true;
        }

        #region InitGroupFromStyle
        /// <summary>
        /// Resets the group entry at the current level to plain defaults: paragraph style 0,
        /// character style 1, no face or size, font 0's text color, white background, zero indents
        /// and spacing and no tabs. It always returns true.
        /// </summary>
        internal bool InitGroupForStyle(tc.ClsRtf rtf)
        {
            int group = rtf.GroupLevel;
            tc.StrRtfGroup[] group_list = rtf.group;
            group_list[group].ParaStyId = 0;
            group_list[group].CharStyId = 1;
            group_list[group].TypeFace = "";
            group_list[group].PointSize2 = 0;
            group_list[group].style = 0;
            group_list[group].TextColor = e.TerFont[0].TextColor;
            group_list[group].TextBkColor = tc.CLR_WHITE;
            group_list[group].UlineColor = tc.CLR_AUTO;
            group_list[group].lang = 0;
            group_list[group].LeftIndent = 0;
            group_list[group].RightIndent = 0;
            group_list[group].FirstIndent = 0;
            group_list[group].flags = 0;
            group_list[group].ParShading = 0;
            group_list[group].SpaceBefore = 0;
            group_list[group].SpaceAfter = 0;
            group_list[group].SpaceBetween = 0;
            group_list[group].LineSpacing = 0;
            group_list[group].ParaBkColor = tc.CLR_WHITE;
            group_list[group].ParaBorderColor = tc.CLR_AUTO;
            group_list[group].tab.count = 0;
            return true;
        }

        /// <summary>
        /// Applies style id from the current group's style map to the group at the current level,
        /// and copies the style's properties when initialize is set. It always returns true,
        /// including when the id cannot be mapped.
        /// </summary>
        internal bool InitGroupFromStyle(tc.ClsRtf rtf, int id, int type, bool initialize)
        {
            int i, k, l;
            // The style map comes from the group that GetRtfGroup returns. The changes are made on
            // rtf_group and stored back into rtf.group at the current level just before the method
            // returns.
            tc.StrRtfGroup group = GetRtfGroup(rtf);
            int ParaMask = 0, StyleMask = 0, CharMask = 0;
            tc.StrRtfGroup rtf_group = rtf.group[rtf.GroupLevel];

            // Footnote groups are left alone unless the input is XML.
            if (rtf.InXml || !True(rtf_group.style & FNOTEALL))
            { //normally not for footnotes, except when parsing xml
                // The style is silently ignored when the index is beyond the map, maps to -1, or
                // maps beyond the defined styles.
                if (id >= group.RtfSID.Length)
                {
                    return true;
                }

                id = group.RtfSID[id];

                if (id < 0)
                {
                    return true;
                }

                if (id >= e.TotalSID)
                {
                    return true;
                }

                if (type == (int)WrdStyleType.STYTYPE_PARA)
                {
                    rtf_group.ParaStyId = id;
                }
                else
                {
                    rtf_group.CharStyId = id;
                }

                // Each property is copied only when the style's mask has its bit set. Face names
                // are copied only when non-empty, and the size only when above 0.
                if (initialize)
                {

                    i = e.StyleId[id].ParaMask;
                    k = e.StyleId[id].StyleMask;
                    l = e.StyleId[id].CharMask;
                    tc.ResetUintFlag(ref k, StyleMask); //format already established
                    tc.ResetUintFlag(ref l, CharMask);  //same
                    tc.ResetUintFlag(ref i, ParaMask);  //same
                    if (True(l & CMASK_FONT) && e.StyleId[id].TypeFace.Length > 0)
                    {
                        rtf_group.TypeFace = e.StyleId[id].TypeFace;
                    }

                    if (True(l & 1024) && e.StyleId[id].TypeFaceDB.Length > 0)
                    {
                        rtf_group.TypeFaceDB = e.StyleId[id].TypeFaceDB;
                    }

                    if (True(l & 4096) && e.StyleId[id].TypeFaceHi.Length > 0)
                    {
                        rtf_group.TypeFaceHi = e.StyleId[id].TypeFaceHi;
                    }

                    if (True(l & 2048) && e.StyleId[id].TypeFaceCs.Length > 0)
                    {
                        rtf_group.TypeFaceCs = e.StyleId[id].TypeFaceCs;
                    }

                    // TwipsSize / 10 gives half-points: 240 twips (12 pt) becomes 24.
                    if (True(l & 2) && e.StyleId[id].TwipsSize > 0)
                    {
                        rtf_group.PointSize2 = e.StyleId[id].TwipsSize / 10;//units of 1/2 of a point
                    }

                    // Style bits are added only where the style's mask allows them, and none are
                    // cleared.
                    if (True(k))
                    {
                        rtf_group.style |= e.StyleId[id].style & k;
                    }

                    if (True(l & 8))
                    {
                        rtf_group.TextColor = e.StyleId[id].TextColor;
                    }

                    if (True(l & 16))
                    {
                        rtf_group.TextBkColor = e.StyleId[id].TextBkColor;
                    }

                    if (True(l & 128))
                    {
                        rtf_group.UlineColor = e.StyleId[id].UlineColor;
                    }

                    if (True(l & 4))
                    {
                        rtf_group.expand = e.StyleId[id].expand;
                    }

                    if (True(l & 32))
                    {
                        rtf_group.offset = e.StyleId[id].offset;
                    }

                    if (True(l & 512))
                    {
                        rtf_group.CharScaleX = e.StyleId[id].CharScaleX;
                    }

                    if (True(l & 8192))
                    {
                        rtf_group.lang = e.StyleId[id].lang;
                    }

                    // Paragraph properties are copied only for paragraph styles; character styles
                    // change only character properties.
                    if (type == (int)WrdStyleType.STYTYPE_PARA)
                    {
                        if (True(i & (int)PMask.LEFTINDENT))
                        {
                            rtf_group.LeftIndent = e.StyleId[id].LeftIndentTwips;
                        }

                        if (True(i & (int)PMask.RIGHTINDENT))
                        {
                            rtf_group.RightIndent = e.StyleId[id].RightIndentTwips;
                        }

                        if (True(i & (int)PMask.FIRSTINDENT))
                        {
                            rtf_group.FirstIndent = e.StyleId[id].FirstIndentTwips;
                        }

                        // Only flag bits 3075 are replaced. The other flag branches below only add
                        // their single bit and never clear it.
                        if (True(i & (int)PMask.PARAFLAGS))
                        { //only pass certain flags
                            tc.ResetUintFlag(ref rtf_group.flags, 3075);
                            rtf_group.flags = rtf_group.flags | e.StyleId[id].ParaFlags & 3075;
                        }

                        if (True(i & (int)PMask.APARAFLAGS))
                        { //only pass certain flags
                            rtf_group.flags = rtf_group.flags | e.StyleId[id].ParaFlags & 1048576;
                        }

                        if (True(i & 16))
                        {
                            rtf_group.flags = rtf_group.flags | e.StyleId[id].ParaFlags & 16384;
                        }

                        if (True(i & 32))
                        {
                            rtf_group.flags = rtf_group.flags | e.StyleId[id].ParaFlags & 32768;
                        }

                        if (True(i & (int)PMask.BORDERS))
                        {
                            rtf_group.flags = rtf_group.flags | e.StyleId[id].ParaFlags & PARA_BOX;
                            rtf_group.ParaBorderColor = e.StyleId[id].ParaBorderColor;
                        }

                        if (True(i & (int)PMask.JUST))
                        {
                            tc.ResetUintFlag(ref rtf_group.pflags, 32);
                            rtf_group.pflags = rtf_group.pflags | e.StyleId[id].pflags & 32;
                        }

                        if (True(i & (int)PMask.SHADING))
                        {
                            rtf_group.ParShading = e.StyleId[id].shading;
                        }

                        if (True(i & (int)PMask.TEXTFLOW))
                        {
                            rtf_group.flow = e.StyleId[id].ParaFlow;
                        }

                        if (True(i & (int)PMask.USERSPACEMEASURES))
                        {
                            rtf_group.SpaceBefore = e.StyleId[id].SpaceBefore;
                            rtf_group.SpaceAfter = e.StyleId[id].SpaceAfter;
                            rtf_group.SpaceBetween = e.StyleId[id].SpaceBetween;
                            rtf_group.LineSpacing = e.StyleId[id].LineSpacing;
                        }

                        if (True(i & (int)PMask.CLRS_BACK))
                        {
                            rtf_group.ParaBkColor = e.StyleId[id].ParaBkColor;
                        }

                        if (True(i & (int)PMask.OUTLINELEVEL))
                        {
                            rtf_group.OutlineLevel = e.StyleId[id].OutlineLevel;
                        }

                        if (True(i & (int)PMask.LISTOVERRIDE))
                        {
                            rtf_group.RtfLs = e.StyleId[id].RtfLs;
                        }

                        if (True(i & (int)PMask.LIST))
                        {
                            rtf_group.ListLvl = e.StyleId[id].lvl;
                        }

                        // The tab list is copied from the style's tab entry with Copy, not shared
                        // with it.
                        if (True(i & (int)PMask.TAB))
                        {
                            int TabId = e.StyleId[id].TabId;
                            rtf_group.tab = e.TerTab[TabId].Copy();
                        }

                        // The group is stored with its mask merged with the style's paragraph
                        // mask, so AddXmlListParaPropsToGroup can see which properties the style
                        // already set. It is then read back to keep what that call added, and its
                        // own paragraph mask is put back.
                        if (rtf.InXml && True(i & (int)PMask.LISTOVERRIDE))
                        {
                            int group_ListOverride = rtf_group.ParaMask;
                            rtf_group.ParaMask = rtf_group.ParaMask | i;
                            rtf.group[rtf.GroupLevel] = rtf_group;
                            AddXmlListParaPropsToGroup(rtf, rtf_group.RtfLs, rtf_group.ListLvl);

                            rtf_group = rtf.group[rtf.GroupLevel];
                            rtf_group.ParaMask = group_ListOverride;
                        }

                        // In XML, frame position, size, distances and frame flags come from the
                        // style when its mask has the text-frame bit; otherwise both frame-flag
                        // fields are cleared.
                        if (rtf.InXml)
                        {
                            if (True(i & (int)PMask.TEXTFRAME))
                            {
                                rtf_group.ParaFrameInfo.x = e.StyleId[id].x;
                                rtf_group.ParaFrameInfo.y = e.StyleId[id].y;
                                rtf_group.ParaFrameInfo.width = e.StyleId[id].width;
                                rtf_group.ParaFrameInfo.height = e.StyleId[id].height;
                                rtf_group.ParaFrameInfo.DistFromTextLeft = e.StyleId[id].DistFromTextLeft;
                                rtf_group.ParaFrameInfo.DistFromTextRight = e.StyleId[id].DistFromTextRight;
                                rtf_group.ParaFrameInfo.ZOrder = e.StyleId[id].ZOrder;
                                rtf_group.FrmFlags = e.StyleId[id].FrmFlags;
                                rtf_group.FrmFlags2 = e.StyleId[id].FrmFlags2;
                            }
                            else
                            {
                                rtf_group.FrmFlags = 0;
                                rtf_group.FrmFlags2 = 0;
                            }
                        }
                    }
                }

                // Without this store the changes made to rtf_group would not reach rtf.group.
                rtf.group[rtf.GroupLevel] = rtf_group;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Prepares group entry RtfGroup for a new level: a fresh table of 200 empty fonts, a reset
        /// style map and a color table. It always returns true.
        /// </summary>
        internal bool InitRtfGroup(tc.ClsRtf rtf, int RtfGroup)
        {
            int i, k;

            tc.StrRtfGroup[] group = rtf.group;
            group[RtfGroup].RtfGroup = RtfGroup;

            // Levels above 1 inherit the face, family and charset of the default font of the entry
            // the level below points to. Levels 0 and 1 have no such level to read from.
            if (RtfGroup > 1)
            { //else can't look back...
                k = group[RtfGroup - 1].RtfGroup;
                i = group[k].DefFont;
                group[RtfGroup].TypeFace = group[k].font[i].name;
                group[RtfGroup].FontFamily = group[k].font[i].family;
                group[RtfGroup].CharSet = (int)group[k].font[i].CharSet;
            }

            group[RtfGroup].DefFont = 0;
            // Clearing gflags2 bit 2 marks this entry as newly initialized.
            tc.ResetUintFlag(ref group[RtfGroup].gflags2, 2); //new group initialized
            group[RtfGroup].MaxRtfFonts = 200;
            group[RtfGroup].font = new tc.StrRtfFont[group[RtfGroup].MaxRtfFonts];

            for (k = 0; k < group[RtfGroup].MaxRtfFonts; k++)
            {
                group[RtfGroup].font[k] = default(tc.StrRtfFont);
                group[RtfGroup].font[k] = group[RtfGroup].font[k].init();
            }

            // At the level that owns the color table, the table is always rebuilt; at other levels
            // an existing table is kept.
            if (RtfGroup == rtf.TopColorGroup)
                group[RtfGroup].color = null;

            // A new color table has e.MaxRtfColors entries, all black, and a count of 0.
            if (group[RtfGroup].color == null)
            {
                group[RtfGroup].color = new tc.StrRtfColor[e.MaxRtfColors];

                for (k = 0; k < e.MaxRtfColors; k++)
                    group[RtfGroup].color[k].color = System.Drawing.Color.Black;

                group[RtfGroup].TotalRtfColors = 0;

                // Above the owning level, levels 1 up to RtfGroup - 1 get the same array, so
                // colors added through any of them are seen by all. Only the count, 0 here, is
                // copied as a value.
                if (RtfGroup > rtf.TopColorGroup)
                { //give every lower group the color table
                    k = 1;
                    for (; k < RtfGroup; k++)
                    {
                        group[k].color = group[RtfGroup].color;
                        group[k].TotalRtfColors = group[RtfGroup].TotalRtfColors;
                    }
                }
            }

            group[RtfGroup].MaxRtfSID = 200;
            // Every RTF style index starts unmapped (-1), which InitGroupFromStyle treats as no
            // style.
            group[RtfGroup].RtfSID = new int[group[RtfGroup].MaxRtfSID];

            for (k = 0; k < group[RtfGroup].MaxRtfSID; k++)
                group[RtfGroup].RtfSID[k] = -1;

            // The reverse style links are reset too, for every defined style.
            for (k = 0; k < e.TotalSID; k++)
                e.StyleId[k].RtfIndex = -1;
            return true;
        }

        #region InsertRtfBuf

        /// <summary>
        /// Inserts RTF text from buf at line and col, or at the caret when line is negative, or at
        /// the end when line is -2. It returns RtfRead's result, or false when the caret line
        /// cannot be split.
        /// </summary>
        public bool InsertRtfBuf(string buf, int BufLen, int line, int col, bool repaint)
        {
            int j, startPos, startLine, startCol, endLine, endCol, endPos;
            bool split = false;
            bool ok = false, paint;
            int readType = 2;
            bool indentable = false;
            bool noChange;
            bool rowundo = false;
            int rowtype = 0;
            int undoRef;

            // The control is created first if needed, because the steps below work on its lines
            // and caret.
            if (!e.IsHandleCreated)
            {
                e.TerCreateControl();
            }

            if (line < 0)
            {
                // Appending uses read type 5 and places the caret on the last character of the
                // last line, or at column 0 on an empty line.
                if (line == -2)
                {
                    readType = 5;      //insert at the end of the text
                    line = e.CurLine = e.TotalLines - 1;
                    col = e.CurCol = e.text[e.CurLine].len - 1;
                    if (e.CurCol < 0)
                    {
                        col = e.CurCol = 0;
                    }
                }
                else
                {
                    line = e.CurLine;
                    col = e.CurCol;
                }
            }
            else
            {
                // A negative col means that line holds an absolute text index, which is converted
                // to a line and column.
                if (col < 0)
                {
                    AbsToRowCol(line, out line, out col); //absolute text index
                }
                if (line >= e.TotalLines)
                {
                    line = e.TotalLines - 1;
                    col = e.text[line].len;
                    if (e.TerArg.WordWrap)
                    {
                        col--;
                    }
                    if (col < 0)
                    {
                        col = 0;
                    }
                }
                if (line < 0)
                {
                    line = 0;
                }
                if (col > e.text[line].len)
                {
                    col = e.text[line].len;
                }
                if (col < 0)
                {
                    col = 0;
                }
            }

            int h;

            // While a clipboard table is pasted (TerOpFlags2 bit 64), a position inside a field-7
            // font moves past the next field character 6, one position on, when both field
            // characters are found.
            if (True(e.TerOpFlags2 & 64) && e.ClipTblLevel > 0)
            {
                h = GetCurCfmt(line, col);

                if (e.TerFont[h].FieldId == 7 && e.TerLocateFieldChar(7, null, false, ref line, ref col, false))//locate next chunk
                {
                    if (e.TerLocateFieldChar(6, null, false, ref line, ref col, false))
                    { //locate end
                        NextTextPos(ref line, ref col);                          //advance by one
                    }
                }
            }

            e.CurLine = line;
            e.CurCol = col;

            // Insertion inside a table cell is noted, so the end of the undo range can be pulled
            // back by one below.
            if (readType == 2 && True(e.text[e.CurLine].cid))
            {
                indentable = true;
            }

            // The undo reference is taken before reading, so row undo can refer to the state
            // before the insert.
            undoRef = e.UndoRef;
            rowundo = false;
            // The undo start is fixed before any split or read changes the text. For appends it is
            // the last character; otherwise it comes from CheckForRowUndo or from the caret.
            if (readType == 5)
            {
                startPos = RowColToAbs(e.TotalLines - 1, e.text[e.TotalLines - 1].len - 1);
            }
            else
            {
                rowundo = CheckForRowUndo(readType, out startPos, out rowtype, buf);
                if (!rowundo)
                {
                    startPos = RowColToAbs(e.CurLine, e.CurCol);
                }
            }

            // Text is always read into the start of a line. A caret in mid-line is split first
            // with painting turned off, and the paint setting is restored before the result is
            // checked.
            if (e.CurCol > 0 && readType != 5)
            { //if we're not at line start, then force a split
                paint = e.PaintEnabled;
                e.PaintEnabled = false;
                ok = TerSplitLine(0, e.TabAlign, true);
                e.PaintEnabled = paint;
                split = true;

                if (!ok)
                {
                    return false;
                }
                // The first half of the split line has its bits 1 and 2 cleared, so it does not
                // count as a paragraph or break end.
                if (e.CurLine > 0)
                {
                    tc.ResetUintFlag(ref e.text[e.CurLine - 1].flags, 3); //erase marks
                }
            }

            if (e.InUndo && True(e.TerOpFlags2 & 262144))
            {
                j = e.CurLine - 1;
                for (; j >= 0; j--)
                {
                    if (True(e.text[j].flags & 4))
                        break;
                }
                if (j < 0)
                {
                    j = 0;
                }

                while (j < e.CurLine)
                {
                    e.text[j].cid = 0;
                    j++;
                }
            }

            // Outside a table paste and outside undo, the clipboard table state is reset from
            // TerFlags3 bit 8192 before reading.
            if (False(e.TerOpFlags2 & 64) && !e.InUndo)
            {
                e.ClipEmbTable = True(e.TerFlags3 & 8192);
                e.ClipTblLevel = 0;
            }

            // The rewrap range starts at the caret line, moved back one after a split so that the
            // split-off first half is included.
            j = e.CurLine;
            ok = RtfRead(readType, null, buf, BufLen);
            if (j > 0)
            {
                if (split)
                {
                    j--;
                }
            }

            // Under word wrap the lines from j to the new caret line are rewrapped with
            // e.InRtfRead set, and the flag is cleared again afterwards. Without word wrap the
            // read line pieces are merged instead.
            if (e.TerArg.WordWrap)
            {
                if (readType >= 2)
                {
                    e.InRtfRead = true;
                }
                WordWrap(j, e.CurLine - j + 1);
                e.InRtfRead = false;
            }

            if (!e.TerArg.WordWrap && e.CurLine > j)
            {
                MergeRtfLinePieces(j, e.CurLine);
            }

            // The undo range runs from the saved start to the character before the new caret. An
            // unchanged position counts as no change.
            AbsToRowCol(startPos, out startLine, out startCol);        //start point
            endPos = RowColToAbs(e.CurLine, e.CurCol); //end point
            noChange = startPos == endPos;

            // When a cell insert leaves the caret at the start of a line that follows a different
            // cell, and LineInfo(..., 48) holds for the previous line, that cell's end is left out
            // of the range.
            if (indentable && e.CurCol == 0 && e.CurLine > 0 && e.text[e.CurLine].cid != e.text[e.CurLine - 1].cid && e.text[e.CurLine - 1].cid > 0 && LineInfo(e.CurLine - 1, 48))
            {
                endPos--;
            }

            AbsToRowCol(endPos - 1, out endLine, out endCol);

            // Undo is recorded only after a successful read: a row undo, or an insert undo when
            // something was inserted.
            if (ok)
            {                             //save undo
                if (rowundo)
                {
                    SaveUndoRows(startLine, startCol, rowtype, undoRef);
                }
                else if (!noChange)
                {
                    SaveUndo(startLine, startCol, endLine, endCol, 'I');
                }
            }

            // Painting happens only on request and also when the read failed.
            if (repaint)
            {
                PaintTer();
            }

            return ok;
        }
        #endregion

        /// <summary>
        /// True only when every character property of the group is at its default: no face or size,
        /// auto or default color, white background, auto underline, character style 1, charset 1,
        /// document language, no offset or pattern, and pattern colors equal to the text colors.
        /// </summary>
        internal bool IsRtfPlainFont(tc.ClsRtf rtf, ref tc.StrRtfGroup group)
        {
            if (group.TypeFace.Length > 0) return false;
            if (group.PointSize2 != 0) return false;
            if (group.TextColor != e.TerFont[0].TextColor && group.TextColor != tc.CLR_AUTO) return false;
            if (group.TextBkColor != tc.CLR_WHITE) return false;
            if (group.UlineColor != tc.CLR_AUTO) return false;
            if (True(group.style & FNOTENONE)) return false;
            if (group.CharStyId != 1) return false;
            if (group.CharSet != 1) return false;
            if (group.AuxId != 0) return false;
            if (group.lang != rtf.lang) return false;
            if (group.offset != 0) return false;
            if (group.CharBkPat != 0) return false;
            // Pattern colors count as default only when they equal the group's own text and
            // background colors.
            if (group.CharPatFC != group.TextColor) return false;
            if (group.CharPatBC != group.TextBkColor) return false;
            return true;
        }

        /// <summary>
        /// Compares position, size, z-order and left and right text distances; other fields of the
        /// frame info are not compared.
        /// </summary>
        private bool IsSameRtfParaFrame(tc.StrRtfParaFrameInfo frame1, tc.StrRtfParaFrameInfo frame2)
        {
            if (frame1.x != frame2.x) return false;
            if (frame1.y != frame2.y) return false;
            if (frame1.width != frame2.width) return false;
            if (frame1.height != frame2.height) return false;
            if (frame1.ZOrder != frame2.ZOrder) return false;
            if (frame1.DistFromTextLeft != frame2.DistFromTextLeft) return false;
            if (frame1.DistFromTextRight != frame2.DistFromTextRight) return false;

            return true;
        }

        /// <summary>
        /// Accepts a field name unless it holds a lone operator character. A null name is accepted.
        /// </summary>
        internal bool IsValidDataFieldName(tc.ClsRtf rtf)
        {
            string valid_chars = "-+/*!#%&*():";
            // A name holding any of these keywords, or an equals sign, is accepted at once without
            // checking its characters.
            if (rtf.FieldName != null)
            {
                string field_to_test = "MERGEFIELD";
                if (rtf.FieldName.Length >= field_to_test.Length && rtf.FieldName.IndexOf(field_to_test) >= 0)
                {
                    return true;
                }

                field_to_test = "MERGEFORMAT";
                if (rtf.FieldName.Length >= field_to_test.Length && rtf.FieldName.IndexOf(field_to_test) >= 0)
                {
                    return true;
                }

                field_to_test = "COMMENT";
                if (rtf.FieldName.Length >= field_to_test.Length && rtf.FieldName.IndexOf(field_to_test) >= 0)
                {
                    return true;
                }

                field_to_test = "FILLIN";
                if (rtf.FieldName.Length >= field_to_test.Length && rtf.FieldName.IndexOf(field_to_test) >= 0)
                {
                    return true;
                }

                field_to_test = "=";
                if (rtf.FieldName.Length >= field_to_test.Length && rtf.FieldName.IndexOf(field_to_test) >= 0)
                {
                    return true;
                }

                // Operator characters that stand next to another operator character are accepted.
                // For example "A+B" is rejected but "A++B" passes.
                int i = 0, len = rtf.FieldName.Length;
                for (; i < len; i++)
                {
                    if (valid_chars.IndexOf(rtf.FieldName[i]) >= 0)
                    {
                        if (i <= 0 || valid_chars.IndexOf(rtf.FieldName[i - 1]) < 0)
                        {
                            if (i + 1 >= len || valid_chars.IndexOf(rtf.FieldName[i + 1]) < 0)
                            { //a lone operator char
                                // A name that reaches this point holds no "MERGEFORMAT", so a lone
                                // '*' passes only right after a backslash.
                                if (rtf.FieldName[i] == '*')
                                {
                                    if (rtf.FieldName.Substring(i).IndexOf("* MERGEFORMAT") != 0 && (i <= 0 || rtf.FieldName[i - 1] != '\\'))
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Adds a bookmark tag named by name to the chain on rtf.TagId, where ImportRtfTextLine
        /// applies it. It returns 0 in every case.
        /// </summary>
        internal int MakeRtfBookmark(tc.ClsRtf rtf, string name)
        {
            int temp;
            name = name.Trim();
            // Table-of-contents bookmarks beginning with "_Toc" are dropped unless TerFlags9 bit
            // 16384 is set.
            if (name.IndexOf("_Toc") == 0)
            {
                if (False(e.TerFlags9 & 16384))
                    return 0;
            }

            // Names that are empty after trimming are skipped, as are names arriving when no tag
            // slot is free.
            if (name.Length > 0)
            {
                if (-1 == (temp = GetTagSlot()))        //no tags available
                {
                    return 0;
                }

                e.CharTag[temp].InUse = true;
                e.CharTag[temp].type = TagType.TAG_BOOK;//record it's a bookmark
                e.CharTag[temp].name = name;

                // The new tag goes at the end of the chain, following next links until a next of
                // 0, so bookmarks keep their order; an empty chain starts with it.
                if (True(rtf.TagId))
                {
                    int i = rtf.TagId;
                    for (; e.CharTag[i].next > 0; i = e.CharTag[i].next) {}
                    e.CharTag[i].next = temp;
                }
                else
                {
                    rtf.TagId = temp;
                }
            }
            return 0;
        }
    }
}

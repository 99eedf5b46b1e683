/*
 * Turns WordprocessingML element events into changes on the RTF reader's group stack and its text
 * output. ProcessXmlTag is called once when an element starts and once when it ends, with `begin`
 * telling which. It first hands whole sub-files, chosen by rtf.XmFile, and context bits on the top
 * group to specialized readers. It then handles body elements itself: runs, paragraphs, text,
 * fields, hyperlinks, revisions, content controls, comments, breaks and notes. Scoping elements
 * push a copy of the top group on begin and pop on end, so settings made inside are dropped
 * afterward. Notes and comments are read by recursive ProcessXmlInnerFile calls with XmFile
 * switched and then restored, and text builds up in rtf.OutBuf/OutBufLen until SendRtfText sends
 * it.
 */
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.VisualBasic;


namespace SELVELOR
{
    /// <summary>
    /// CXml类的摘要说明。
    /// </summary>
    internal partial class CXml : COp
    {
        /// <summary>
        /// Returns the routed handler's result when one takes the element. Otherwise it returns
        /// true, or false only where a checked SendRtfText call fails, which tells the caller to
        /// stop.
        /// </summary>
        internal bool ProcessXmlTag(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            int i;

            // `group` refers to the same array as rtf.group, so writes through either are shared.
            // `g` is the top level at entry, and branches that push reassign it to follow the new
            // top.
            tc.StrRtfGroup[] group = rtf.group;
            int g = rtf.GroupLevel;
            string attrib = "";

            // Read before IgnoreXmlNode so the floating-picture bit of the current top group is
            // captured even though a push may follow.
            bool floating_pict = True(group[g].XmgFlags2 & 16777216);
            if (IgnoreXmlNode(rtf, begin, ele)) return true;

            // False only when the group lies in the region marked by bit 1073741824 and the
            // element is not w:txbxContent itself. The picture branches below use it to let such
            // content fall through to body handling.
            bool outside_txbx = true;
            if (True(group[g].XmgFlags & 1073741824) && !XmlCmp(ele, EleLen, "w:txbxContent")) {
                outside_txbx = false;
            }
            // True when a paragraph opened inside a cell has set bit 32 and the element is not a
            // new w:tc. The cell, row and table handlers are then bypassed so the paragraph's
            // content reaches the code below.
            bool outside_cell = True(group[g].XmgFlags2 & 32) && !XmlCmp(ele, EleLen, "w:tc");
            // In the notes sub-file (XmFile 10), runs and text inside the note-id run (InFNoteId)
            // are kept from DoXmlFNote so they flow through the general run and text handling
            // here.
            bool fnote_ref = (rtf.XmFile == 10 && group[g].InFNoteId && (XmlCmp(ele, EleLen, "w:r") || XmlCmp(ele, EleLen, "w:t")));
            // True for w:sdt and w:sdtPr themselves and for anything inside sdtPr (bit 2097152).
            // These skip the table and form-field readers so the content-control code below gets
            // them.
            bool in_content_ctl_skip = (XmlCmp(ele, EleLen, "w:sdt") || XmlCmp(ele, EleLen, "w:sdtPr")
                || True(group[g].XmgFlags2 & 2097152));

            // Sub-files other than the main document go to their own reader by XmFile. Value 10 is
            // the notes part and 11 the comments part, as set before the recursive reads further
            // down.
            if (rtf.XmFile == 5) {
                return DoXmlRels(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 8) {
                return DoXmlTheme(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 7) {
                return DoXmlSettings(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 6) {
                return DoXmlActiveX(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 11) {
                return DoXmlComment(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 9) {
                return DoXmlListTable(rtf, begin, ele, EleLen);
            }
            if (rtf.XmFile == 10 && !fnote_ref) {
                return DoXmlFNote(rtf, begin, ele, EleLen);
            }
            // Context bits on the top group route nested elements in this fixed order, so a group
            // carrying several bits goes to the first match. Bit 4 comes from w:rPr, 8 from w:pPr,
            // 512 from w:styles, 33554432 from w:drawing and 4194304 from w:sectPr.
            if (True(group[g].XmgFlags & 4)) {
                return DoXmlCharFmt(rtf, begin, ele, EleLen);
            }
            if (True(group[g].XmgFlags & 8)) {
                return DoXmlParaFmt(rtf, begin, ele, EleLen);
            }
            if (True(group[g].XmgFlags & 512)) {
                return DoXmlStyleSheet(rtf, begin, ele, EleLen);
            }
            if (True(group[g].XmgFlags & 33554432)) {
                return DoXmlDrawing(rtf, begin, ele, EleLen);
            }
            // A w:pict group (bit 524288) goes to DoXmlPict unless it lies inside text-box content
            // and was not marked floating at its start. In that case the content falls through to
            // the body code below.
            if (True(group[g].XmgFlags & 524288)) {
                if (outside_txbx || floating_pict) {
                    return DoXmlPict(rtf, begin, ele, EleLen);
                }
            }
            // Same rule for a w:object group, which is marked by XmgFlags2 bit 1.
            if (True(group[g].XmgFlags2 & 1)) {
                if (outside_txbx || floating_pict) {
                    return DoXmlPict(rtf, begin, ele, EleLen);
                }
            }
            if (True(group[g].XmgFlags & 4194304)) {
                return DoXmlSectFmt(rtf, begin, ele, EleLen);
            }
            // Cell, row and table groups are tested in that order. Each test is skipped while a
            // paragraph in a cell is open or a content-control element is being handled.
            if (True(group[g].XmgFlags2 & 64) && !outside_cell && !in_content_ctl_skip) {
                return DoXmlCell(rtf, begin, ele, EleLen);
            }
            if (True(group[g].XmgFlags2 & 128) && !outside_cell && !in_content_ctl_skip) {
                return DoXmlRow(rtf, begin, ele, EleLen);
            }
            if (True(group[g].XmgFlags2 & 256) && !outside_cell && !in_content_ctl_skip) {
                return DoXmlTable(rtf, begin, ele, EleLen);
            }
            // Bit 131072 is set by w:ffData, so form-field data elements go to DoXmlFormField
            // unless they belong to a content control's property scope.
            if (True(group[g].XmgFlags2 & 131072) && !in_content_ctl_skip) {
                return DoXmlFormField(rtf, begin, ele, EleLen);
            }

            tc.ClsForm form;
            tc.StrRtfPict pict;
            // w:t and w:delText hold plain text. Between begin and end, XmFlags bit 1 is set, and
            // at end any buffered text is sent and the bit cleared.
            if (XmlCmp(ele, EleLen, "w:t") || XmlCmp(ele, EleLen, "w:delText")) {
                if (begin) {
                    // Text bound to a content control's data (bit 1048576 with pSdtText set) is
                    // sent once, at the first text element after it was found.
                    if (True(group[g].XmgFlags2 & 1048576) && group[g].pSdtText != null) {
                        int group_num = group[g].SdtLevel;
                        SendXmlWideText(rtf, group[g].pSdtText);
                        // Clears the bound text on every level from the control's SdtLevel up to
                        // the top, the same range the dataBinding code filled, so later text
                        // elements do not send it again.
                        for (i = group_num; i <= g; i++) {
                            group[i].pSdtText = null;
                            group[i].SdtTextLen = 0;
                        }
                    }
                    rtf.XmFlags |= 1;
                    // Marks the group as deleted only for w:delText inside a w:del scope whose
                    // reviewer id is above zero.
                    if (group[g].DelRev > 0 && XmlCmp(ele, EleLen, "w:delText")) {
                        group[g].deleted = true;
                    }
                }
                else {
                    // Flushes pending text before clearing the text flag, so characters collected
                    // inside the element are not held over.
                    if (rtf.OutBufLen > 0) SendRtfText(rtf);
                    tc.ResetUintFlag(ref rtf.XmFlags, 1);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:r")) {
                // A run pushes its own group. Bit 1 marks being inside a run, which w:fldChar,
                // w:commentReference, w:br and the note-reference elements require. `g` is not
                // updated here, so the bit is set through rtf.GroupLevel.
                if (begin) {
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                    }
                    group[rtf.GroupLevel].XmgFlags |= 1;
                }
                else {
                    // A custom note mark recorded on the run's group (a NoteTextStyle bit in 34816
                    // and a non-empty NoteId) is copied out before the pop, because the pop
                    // discards that group.
                    bool fnote_end = (True(group[g].NoteTextStyle & 34816)
                        && group[g].NoteId.Length > 0);
                    int fnote_style = 0;
                    string fnote_id = "";
                    bool fnote_pos = false;
                    if (fnote_end) {
                        fnote_id = group[g].NoteId;
                        fnote_style = group[g].NoteTextStyle;
                        fnote_pos = group[g].InFNoteId;
                    }
                    if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    if (fnote_end) {
                        // The endnote bit 32768 selects endnotes. Bit 2048 alone cannot, since
                        // 34816 includes 2048 together with the endnote bit.
                        string subfile = !True(fnote_style & 32768) ?
                          "word/footnotes.xml" : "word/endnotes.xml";
                        // XmFile is saved so that after the recursive read the main document
                        // continues under its own sub-file number.
                        int oldfile = rtf.XmFile;
                        // A fresh group copied from the parent carries the saved note style,
                        // position flag and id into the notes sub-file read. For example, a
                        // footnote reference with id "3" and a custom mark gives NoteTextStyle
                        // 2048 and NoteId "3" here, and word/footnotes.xml is then read at XmFile
                        // 10.
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            g = rtf.GroupLevel;
                        }
                        group[g].style |= fnote_style;
                        group[g].InFNoteId = fnote_pos;
                        group[g].NoteId = fnote_id;
                        rtf.XmFile = 10;
                        ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, subfile, true);
                        rtf.XmFile = oldfile;
                        if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:sdt")) {
                // Begins a content control. The new group stores its own level in SdtLevel so
                // bound text can later be spread over levels SdtLevel through the top. Bit 524288
                // marks being inside a control.
                if (begin) {
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        g = rtf.GroupLevel;
                    }
                    group[g].SdtLevel = g;
                    group[g].pSdtText = null;
                    group[g].SdtTextLen = 0;
                    group[g].XmgFlags2 |= 524288;
                    // Clears bits inherited from an outer control: mask 7340032 covers 4194304,
                    // 2097152 (sdtPr scope) and 1048576 (bound text pending), and 268435456 is the
                    // checkbox-emitted mark.
                    tc.ResetUintFlag(ref group[g].XmgFlags2, 7340032);
                    tc.ResetUintFlag(ref group[g].XmgFlags2, 268435456);
                }
                else {
                    // On end it clears the pending bound text and the same bits, plus 524288,
                    // since 7864320 adds that bit to 7340032. It then pops the control's group.
                    group[g].pSdtText = null;
                    group[g].SdtTextLen = 0;
                    tc.ResetUintFlag(ref group[g].XmgFlags2, 7864320);
                    tc.ResetUintFlag(ref group[g].XmgFlags2, 268435456);
                    if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:sdtpr")) {
                // sdtPr does not push, so its scope bit sits on the control's group from start to
                // end.
                if (begin) {
                    group[g].XmgFlags2 |= 2097152;
                }
                else {
                    tc.ResetUintFlag(ref group[g].XmgFlags2, 2097152);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:sdtcontent")) {
                // sdtContent sets XmgFlags3 bit 1 on the current group for the span of the
                // content, without a push.
                if (begin) {
                    group[g].XmgFlags3 |= 1;
                }
                else {
                    tc.ResetUintFlag(ref group[g].XmgFlags3, 1);
                }
            }
            else if (!XmlCmp(ele, EleLen, "w:dataBinding")) {
                // A checkbox is recognized only inside a content control (bit 524288). Elsewhere
                // it is ignored.
                if (XmlCmp(ele, EleLen, "w14:checkbox")) {
                    if (!True(group[g].XmgFlags2 & 524288))
                        return true;
                    if (begin) {
                        // Builds a form-field picture record: type 6, form id 3, class "CheckBox",
                        // square with both sides PointSize2 × 10. For example, PointSize2 24 gives
                        // 240 × 240.
                        pict = new tc.StrRtfPict();
                        rtf.RtfPict = pict.init();
                        rtf.RtfPict.type = 6;
                        rtf.RtfPict.FormId = -1;
                        rtf.RtfPict.width = group[g].PointSize2 * 10;
                        rtf.RtfPict.height = group[g].PointSize2 * 10;
                        form = new tc.ClsForm();
                        rtf.RtfPict.form = form;
                        form.FontId = -1;
                        form.style |= 1140850688;
                        form.ListItems = "";
                        rtf.RtfPict.FormId = 3;
                        form.CtlClass = "CheckBox";
                        // If bound text was pending, it is dropped here so the text handler has
                        // nothing to send for this control. Only the current group's copy is
                        // cleared.
                        if (!True(group[g].XmgFlags2 & 1048576))
                            return true;
                        tc.ResetUintFlag(ref group[g].XmgFlags2, 1048576);
                        group[g].pSdtText = null;
                    }
                    else {
                        // At checkbox end, the form built at begin goes to ReadRtfFormField2 with
                        // FieldGroup set to this level. Bit 268435456 then makes a later w:sym in
                        // the same group return without output.
                        if (rtf.RtfPict.form == null) return true;
                        group[g].FieldGroup = g;
                        ReadRtfFormField2(rtf, ref rtf.RtfPict);
                        group[g].XmgFlags2 |= 268435456;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w14:checked")) {
                    // Applies only at begin and inside a control. It sets the checkbox's initial
                    // state to 1 or 0 from the element's value on the form built by w14:checkbox.
                    if (!begin || !True(group[g].XmgFlags2 & 524288))
                        return true;
                    form = rtf.RtfPict.form;
                    if (form == null) return true;
                    form.InitNum = (XmlAttribVal(rtf) ? 1 : 0);
                }
                else if (XmlCmp(ele, EleLen, "w:commentRangeStart")) {
                    // Starts a comment range. A story slot is taken (a value of 0 or less means
                    // none is free), tagged as type 1 with the document's comment id, and added to
                    // the open list rtf.StoryIds. StoryId returns to 0.
                    int rtf_comment_id;
                    if (!begin) return true;
                    if (!XmlAttrib(rtf, "id", out attrib)) return true;
                    rtf_comment_id = ToInt(attrib);
                    int num = GetStorySlot();
                    if (num <= 0) return true;
                    e.story[num] = new tc.ClsStory();
                    e.story[num].InUse = true;
                    e.story[num].type = 1;
                    e.story[num].RtfId = rtf_comment_id;
                    rtf.StoryIds = AddStoryId(num, rtf.StoryIds);
                    rtf.StoryId = 0;
                }
                else if (XmlCmp(ele, EleLen, "w:commentRangeEnd")) {
                    int i2;
                    int rtf_comment_id;
                    if (!begin) return true;
                    if (!XmlAttrib(rtf, "id", out attrib)) return true;
                    rtf_comment_id = ToInt(attrib);
                    // Linear search over slots 1 to TotalStories-1 for the matching comment id. If
                    // found, the slot becomes the current StoryId and leaves the open list. If not
                    // found, nothing changes.
                    for (i2 = 1; i2 < e.TotalStories; i2++) {
                        if (e.story[i2].RtfId == rtf_comment_id) break;
                    }
                    if (i2 < e.TotalStories)
                    {
                        rtf.StoryId = i2;
                        rtf.StoryIds = RemoveStoryId(i2, rtf.StoryIds);
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:commentReference")) {
                    // A comment reference counts only inside a run. The comment's slot is looked
                    // up the same way, and if none matches, any StoryId left by commentRangeEnd
                    // stays in place.
                    if (!begin || !True(group[g].XmgFlags & 1)) return true;
                    int rtf_comment_id = 0;
                    int i2;
                    if (!XmlAttrib(rtf, "id", out attrib)) return true;
                    int oldfile = rtf.XmFile;
                    rtf_comment_id = ToInt(attrib);
                    for (i2 = 1; i2 < e.TotalStories; i2++) {
                        if (e.story[i2].RtfId == rtf_comment_id) break;
                    }
                    if (i2 < e.TotalStories) {
                        rtf.StoryId = i2;
                    }
                    // Reads word/comments.xml as sub-file 11 while StoryId names the comment's
                    // slot, then restores XmFile.
                    rtf.XmFile = 11;
                    ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf,
                      "word/comments.xml", true);
                    rtf.XmFile = oldfile;
                    // The paragraph group is used only when ParaGroup is a level between 0 and the
                    // current top. If its font carries story ids, that font is replaced by one
                    // made by GetNewStoryFont for this comment's story.
                    int g2 = group[g].ParaGroup;
                    if (g2 >= 0 && g2 <= g) {
                        int paraC_fid = group[g2].ParaFontId;
                        if (paraC_fid > 0 && paraC_fid < e.TotalFonts
                          && e.TerFont[paraC_fid].StoryIds != null
                          && e.TerFont[paraC_fid].StoryIds != "") {
                            group[g2].ParaFontId = GetNewStoryFont((ushort)paraC_fid, rtf.StoryId, 0, null, 0, 0);
                        }
                    }
                    // StoryId is reset so text after the reference is no longer attributed to the
                    // comment.
                    rtf.StoryId = 0;
                }
                else if (XmlCmp(ele, EleLen, "w:sym")) {
                    // w:sym pushes a group so its font change is undone by the pop at end. The
                    // early return after a checkbox still leaves the push for that pop to balance.
                    char uni;
                    if (begin) {
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            g = rtf.GroupLevel;
                        }
                        if (!False(rtf.group[g].XmgFlags2 & 268435456))
                            return true;
                        // The font attribute sets all four typeface slots before
                        // SetXmlGroupFontProps applies them.
                        if (XmlAttrib(rtf, "font", out attrib)) {
                            group[g].TypeFace = attrib;
                            group[g].TypeFaceDB = attrib;
                            group[g].TypeFaceHi = attrib;
                            group[g].TypeFaceCs = attrib;
                            SetXmlGroupFontProps(rtf);
                        }
                        // Pending text is sent first. The buffer is then replaced by the single
                        // symbol character and sent, so the symbol goes out on its own.
                        if (!XmlAttrib(rtf, "char", out attrib)) return true;
                        SendRtfText(rtf);
                        // The char attribute is hex. For example, "0041" gives 65, which is 'A',
                        // and it is used unchanged unless it exceeds PS_JOIN_MASK, in which case
                        // PS_JOIN_MASK is subtracted.
                        uni = (char)HexToDec(attrib);
                        if (uni > PS_JOIN_MASK) uni = (char)(uni - PS_JOIN_MASK);

                        rtf.OutBuf = uni.ToString();
                        rtf.OutBufLen = 1;
                        SendRtfText(rtf);
                    }
                    else {
                        if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:del") || XmlCmp(ele, EleLen, "w:ins")) {
                    // Revision marks push a group holding the reviewer id and time. Without author
                    // or date, they stay 0 and a new ClsDateTime.
                    int reviewer;
                    tc.ClsDateTime d_and_t;
                    if (begin) {
                        reviewer = 0;
                        d_and_t = new tc.ClsDateTime();
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            g = rtf.GroupLevel;
                        }
                        if (XmlAttrib(rtf, "author", out attrib)) {
                            reviewer = GetXmlReviewerId(rtf, attrib);
                        }
                        if (XmlAttrib(rtf, "date", out attrib)) {
                            d_and_t = GetXmlReviewTime(rtf, attrib);
                        }
                        // A deletion stores DelRev/DelTime, which w:delText checks. An insertion
                        // stores InsRev/InsTime and sets `revised`. Both are dropped by the pop at
                        // end.
                        if (XmlCmp(ele, EleLen, "w:del")) {
                            group[g].DelRev = reviewer;
                            group[g].DelTime = d_and_t;
                        }
                        else {
                            group[g].InsRev = reviewer;
                            group[g].InsTime = d_and_t;
                            group[g].revised = true;
                        }
                    }
                    else if (rtf.GroupLevel > 0) {
                        rtf.GroupLevel--;
                    }
                }
                else if (!XmlCmp(ele, EleLen, "w:footnoteReference") && !XmlCmp(ele, EleLen, "w:endnoteReference")) {
                    // Run properties reset the group's run formatting and set bit 4, so nested
                    // property elements go to DoXmlCharFmt.
                    if (XmlCmp(ele, EleLen, "w:rPr")) {
                        if (!begin) return true;
                        InitXmlRunProps(rtf);
                        group[g].XmgFlags |= 4;
                    }
                    else if (XmlCmp(ele, EleLen, "w:tab")) {
                        // A tab is appended and sent at once. A failed send stops the parse.
                        if (!begin) return true;
                        rtf.OutBuf = rtf.OutBuf + new string('\t', 1);
                        rtf.OutBufLen++;
                        if (!SendRtfText(rtf)) return false;
                    }
                    else if (XmlCmp(ele, EleLen, "w:p")) {
                        // A paragraph pushes a group and records its own level in ParaGroup, which
                        // comment references use to find the paragraph. Bit 2 marks being inside a
                        // paragraph.
                        if (begin) {
                            if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                                rtf.GroupLevel++;
                                group[rtf.GroupLevel] = group[rtf.GroupLevel - 1].Copy();
                                g = rtf.GroupLevel;
                                group[g].ParaGroup = g;
                            }
                            group[rtf.GroupLevel].XmgFlags |= 2;
                            // Inside a cell (XmgFlags2 bit 64) the paragraph also sets bit 32.
                            // outside_cell then keeps its content from the cell, row and table
                            // handlers.
                            if (!True(group[rtf.GroupLevel].XmgFlags2 & 64))
                                return true;
                            group[rtf.GroupLevel].XmgFlags2 |= 32;
                        }
                        else {
                            if (True(group[g].XmgFlags & 8388608)
                                && False(group[g].XmgFlags & 16777216)) {
                                rtf.OutBuf = rtf.OutBuf + new string('\u0014', 1);
                                rtf.OutBufLen++;
                            }
                            else {
                                rtf.OutBuf = rtf.OutBuf + new string((char)e.ParaChar, 1);
                                rtf.OutBufLen++;
                            }
                            // Bit 262144 adds bit 256 only for this send. It is cleared again
                            // right after.
                            if (True(group[g].XmgFlags & 262144)) {
                                group[g].XmgFlags |= 256;
                            }
                            // While comment ranges are open (StoryIds not empty), a paragraph font
                            // whose story list differs, compared without regard to case, is
                            // swapped for the GetStoryFont font tied to the open ids.
                            int oldid = group[g].ParaFontId;
                            if (oldid >= 0 && oldid < e.TotalFonts
                              && rtf.StoryIds != null && rtf.StoryIds.Length > 0
                              && strcmpi(e.TerFont[oldid].StoryIds, rtf.StoryIds) != 0) {
                                group[g].ParaFontId = GetStoryFont(oldid, rtf.StoryIds);
                            }
                            if (rtf.FieldCount == 0
                              || rtf.InFieldResult
                              || rtf.OutBuf[0] == '\u0014') {
                                if (!SendRtfText(rtf)) return false;
                            }
                            else {
                                rtf.OutBuf = "";
                                rtf.OutBufLen = 0;
                            }
                            group[g].CharId = 0;
                            group[g].PrevParaFontId = group[g].ParaFontId;
                            group[g].ParaFontId = 0;
                            tc.ResetUintFlag(ref group[g].XmgFlags, 256);
                            // When bit 8388608 is set, reader flags are cleared too, including the
                            // LFLAG_FHDR_FFTR and LFLAG_HDR_FTR bits, before the paragraph's group
                            // is popped.
                            if (True(group[g].XmgFlags & 8388608)) {
                                rtf.flags = tc.ResetUintFlag(ref rtf.flags, 3072);
                                rtf.flags1 = tc.ResetUintFlag(ref rtf.flags1, 65560);
                                rtf.flags1 = tc.ResetUintFlag(ref rtf.flags1, LFLAG_FHDR_FFTR);
                                rtf.flags1 = tc.ResetUintFlag(ref rtf.flags1, LFLAG_HDR_FTR);
                            }
                            if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:pPr")) {
                        // Paragraph properties set bit 8 without a push, so nested elements go to
                        // DoXmlParaFmt.
                        if (!begin) return true;
                        group[g].XmgFlags |= 8;
                    }
                    else if (XmlCmp(ele, EleLen, "w:sectPr")) {
                        // Section properties emit "sectd", reset the section's border type, the
                        // four widths and spaces, and the color to auto. Bit 4194304 then sends
                        // nested elements to DoXmlSectFmt.
                        if (!begin) return true;
                        ToRtfControl(rtf, "sectd", 0);
                        rtf.sect.BorderType = 0;
                        for (i = 0; i < 4; i++) {
                            rtf.sect.BorderWidth[i] = rtf.sect.BorderSpace[i] = 0;
                            rtf.sect.BorderColor = tc.CLR_AUTO;
                        }
                        group[g].XmgFlags |= 4194304;
                    }
                    else if (XmlCmp(ele, EleLen, "w:body")) {
                        // The body pushes a group, marks it with XmgFlags bit 2097152, and seeds
                        // it through InitGroupFromStyle before any paragraph is read.
                        if (begin) {
                            if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                                rtf.GroupLevel++;
                                rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            }
                            rtf.group[rtf.GroupLevel].XmgFlags |= 2097152;
                            InitGroupFromStyle(rtf, 0, 2, true);
                        }
                        else if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                    else if (XmlCmp(ele, EleLen, "wx:sect")) {
                        // wx:sect starts a section in its own pushed group with the same "sectd"
                        // and border reset as w:sectPr, and pops at end.
                        if (begin) {
                            if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                                rtf.GroupLevel++;
                                rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                                g = rtf.GroupLevel;
                            }
                            ToRtfControl(rtf, "sectd", 0);
                            rtf.sect.BorderType = 0;
                            for (i = 0; i < 4; i++) {
                                rtf.sect.BorderWidth[i] = rtf.sect.BorderSpace[i] = 0;
                                rtf.sect.BorderColor = tc.CLR_AUTO;
                            }
                        }
                        else if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                    else if (XmlCmp(ele, EleLen, "w:fonts")) {
                        // w:fonts sets bit 16 for its span so nested elements reach the font-table
                        // branch below.
                        if (begin) {
                            group[g].XmgFlags |= 16;
                        }
                        else {
                            tc.ResetUintFlag(ref group[g].XmgFlags, 16);
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:drawing") || XmlCmp(ele, EleLen, "w:pict")
                      || XmlCmp(ele, EleLen, "w:object")) {
                        // A drawing, picture or object pushes a group and sets the bit that the
                        // dispatch above uses to route its children. When the stack is full, begin
                        // returns without a push.
                        if (begin) {
                            if (rtf.GroupLevel + 1 >= MAX_RTF_GROUPS) return true;
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            g = rtf.GroupLevel;
                            if (XmlCmp(ele, EleLen, "w:drawing"))
                                group[g].XmgFlags |= 33554432;
                            else if (XmlCmp(ele, EleLen, "w:pict"))
                                group[g].XmgFlags |= 524288;
                            else
                                group[g].XmgFlags2 |= 1;
                            // Inside the region marked by bit 1073741824, a picture or object is
                            // marked floating (16777216), so DoXmlPict still receives its
                            // children.
                            if (True(group[g].XmgFlags & 1073741824)) {
                                if (True(group[g].XmgFlags & 524288))
                                    group[g].XmgFlags2 |= 16777216;
                                if (True(group[g].XmgFlags2 & 1))
                                    group[g].XmgFlags2 |= 16777216;
                            }
                            // Each graphic starts from a fresh shape: empty id, black line, white
                            // back, inline, and flags 16384 and 1073741824 set.
                            tc.StrXmlShape shape = new tc.StrXmlShape();
                            group[g].XmlShape = shape.init();
                            group[g].XmlShape.ShapeId = "";
                            group[g].XmlShape.LineColor = tc.CLR_BLACK;
                            group[g].XmlShape.BackColor = tc.CLR_WHITE;
                            group[g].XmlShape.IsInline = true;
                            group[g].XmlShape.flags |= 16384;
                            group[g].XmlShape.flags |= 1073741824;
                        }
                        else if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                    else if (True(group[g].XmgFlags & 16)) {
                        // Default fonts set both the reader-wide and the current group's typefaces
                        // from the ascii, fareast, h-ansi and cs attributes. Missing attributes
                        // leave the old values.
                        if (XmlCmp(ele, EleLen, "w:defaultFonts")) {
                            if (!begin) return true;
                            if (XmlAttrib(rtf, "ascii", out attrib)) rtf.TypeFace = attrib;
                            if (XmlAttrib(rtf, "fareast", out attrib)) rtf.TypeFaceDB = attrib;
                            if (XmlAttrib(rtf, "h-ansi", out attrib)) rtf.TypeFaceHi = attrib;
                            if (XmlAttrib(rtf, "cs", out attrib)) rtf.TypeFaceCs = attrib;

                            if (XmlAttrib(rtf, "ascii", out attrib)) group[g].TypeFace = attrib;
                            if (XmlAttrib(rtf, "fareast", out attrib)) group[g].TypeFaceDB = attrib;
                            if (XmlAttrib(rtf, "h-ansi", out attrib)) group[g].TypeFaceHi = attrib;
                            if (!XmlAttrib(rtf, "cs", out attrib)) return true;
                            group[g].TypeFaceCs = attrib;
                        }
                        else if (XmlCmp(ele, EleLen, "w:font") || True(group[g].XmgFlags & 32)) {
                            ReadXmlFontTable(rtf, begin, ele, EleLen);
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:styles")) {
                        // w:styles sets bit 512 (routing to DoXmlStyleSheet) and gflags 16 on the
                        // current group without a push.
                        if (!begin) return true;
                        group[g].XmgFlags |= 512;
                        group[g].gflags |= 16;
                    }
                    else if (XmlCmp(ele, EleLen, "w:lists")) {
                        // w:lists pushes a group marked with bit 8192 and pops it at end.
                        if (begin) {
                            if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                                rtf.GroupLevel++;
                                rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                                g = rtf.GroupLevel;
                            }
                            group[g].XmgFlags |= 8192;
                        }
                        else if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                    }
                    else if (XmlCmp(ele, EleLen, "w:fldChar")) {
                        // Field characters count only at begin, inside a run, and with a
                        // fldCharType attribute. FieldCount tracks nesting, and only the outermost
                        // begin resets the field state.
                        if (!begin
                          || !True(group[g].XmgFlags & 1)
                          || !XmlAttrib(rtf, "fldCharType", out attrib)) return true;
                        if (strcmpi(attrib, "begin") == 0) {
                            rtf.FieldCount++;
                            if (rtf.FieldCount != 1) return true;
                            rtf.InFieldResult = false;
                            rtf.FieldResultTextFound = false;
                            rtf.FieldInstTextFound = false;
                        }
                        else if (strcmpi(attrib, "end") == 0) {
                            if (rtf.FieldCount > 0) rtf.FieldCount--;
                            if (rtf.FieldCount != 0) return true;
                            if (!rtf.FieldResultTextFound && rtf.FieldId > 0) {
                                if (rtf.FieldId == 13) {
                                    rtf.OutBuf = rtf.OutBuf + new string(' ', 1);
                                    rtf.OutBufLen++;
                                }
                                else {
                                    rtf.OutBuf = rtf.OutBuf + new string('?', 1);
                                    rtf.OutBufLen++;
                                }
                                if (!SendRtfText(rtf)) return false;
                            }
                            rtf.FieldId = 0;
                        }
                        else if (strcmpi(attrib, "separate") == 0 && rtf.FieldCount == 1) {
                            rtf.InFieldResult = true;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:instrText")) {
                        // Inside a field, instruction text sets bit 4096 while open. At end
                        // FixXmlFieldInst processes it, and for FieldId 6 at depth 1 the field
                        // name is inserted.
                        if (rtf.FieldCount > 0) {
                            if (begin) {
                                group[g].XmgFlags |= 4096;
                            }
                            else {
                                FixXmlFieldInst(rtf);
                                tc.ResetUintFlag(ref group[g].XmgFlags, 4096);
                                if (rtf.FieldCount == 1 && rtf.FieldId == 6) {
                                    InsertXmlFieldName(rtf);
                                }
                            }
                        }
                        else {
                            // Outside any field, instrText is treated like w:t: a text flag while
                            // open, then a flush at end.
                            if (begin) {
                                rtf.XmFlags |= 1;
                            }
                            else {
                                if (rtf.OutBufLen > 0) SendRtfText(rtf);
                                tc.ResetUintFlag(ref rtf.XmFlags, 1);
                            }
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:fldSimple")) {
                        // A simple field counts as one nesting level. Only at depth 1 with an
                        // instr attribute is the instruction parsed, and a failed parse returns
                        // before result mode.
                        if (begin) {
                            rtf.FieldCount++;
                            if (rtf.FieldCount != 1 || !XmlAttrib(rtf, "instr", out attrib)) return true;
                            rtf.InFieldResult = false;
                            if (!DoXmlFieldInst2(rtf, attrib, true)) return true;
                            if (rtf.FieldCount == 1 && rtf.FieldId == 6) {
                                InsertXmlFieldName(rtf);
                            }
                            rtf.FieldResultTextFound = false;
                            rtf.InFieldResult = true;
                        }
                        else {
                            // The end follows the same placeholder rule as fldChar end, and also
                            // leaves result mode.
                            if (rtf.FieldCount > 0) rtf.FieldCount--;
                            if (rtf.FieldCount != 0) return true;
                            if (!rtf.FieldResultTextFound && rtf.FieldId > 0) {
                                if (rtf.FieldId == 13) {
                                    rtf.OutBuf = rtf.OutBuf + new string(' ', 1);
                                    rtf.OutBufLen++;
                                }
                                else {
                                    rtf.OutBuf = rtf.OutBuf + new string('?', 1);
                                    rtf.OutBufLen++;
                                }
                                if (!SendRtfText(rtf)) return false;
                            }
                            rtf.FieldId = 0;
                            rtf.InFieldResult = false;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:ffData")) {
                        // Form-field data is read only at begin in the instruction part of an
                        // outermost field. It builds a form picture like the checkbox one, without
                        // a form id or class, and bit 131072 sends its children to DoXmlFormField.
                        if (!begin || rtf.FieldCount != 1 || rtf.InFieldResult) return true;
                        pict = new tc.StrRtfPict();
                        rtf.RtfPict = pict.init();
                        rtf.RtfPict.type = 6;
                        rtf.RtfPict.FormId = -1;
                        rtf.RtfPict.width = group[g].PointSize2 * 10;
                        rtf.RtfPict.height = group[g].PointSize2 * 10;
                        form = new tc.ClsForm();
                        rtf.RtfPict.form = form;
                        form.FontId = -1;
                        form.style |= 1140850688;
                        form.ListItems = "";
                        group[g].XmgFlags2 |= 131072;
                    }
                    else if (XmlCmp(ele, EleLen, "w:hyperlink")) {
                        // A hyperlink is counted as a field level so fldChar and fldSimple nesting
                        // stays consistent. At end the count drops and, at 0, result mode ends.
                        if (!begin) {
                            if (rtf.FieldCount > 0) rtf.FieldCount--;
                            if (rtf.FieldCount != 0) return true;
                            rtf.FieldId = 0;
                            rtf.InFieldResult = false;
                        }
                        else {
                            rtf.FieldCount++;
                            // At depth 1, the r:id is looked up case-insensitively in the
                            // refreshed relationship list, and its target T becomes the
                            // instruction "HYPERLINK T". An unknown id leaves the count raised
                            // with no field started.
                            if (rtf.FieldCount != 1 || !XmlAttribQ(rtf, "r:id", out attrib)) return true;
                            UpdateXmlRels(rtf);
                            for (i = 0; i < rtf.TotalXmlRels; i++) {
                                if (strcmpi(rtf.rels[i].ResId, attrib) == 0) break;
                            }
                            if (i >= rtf.TotalXmlRels) return true;
                            attrib = "HYPERLINK ";
                            attrib += rtf.rels[i].target;
                            rtf.InFieldResult = false;
                            if (!DoXmlFieldInst2(rtf, attrib, true)) return true;
                            rtf.FieldResultTextFound = false;
                            rtf.InFieldResult = true;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:bookmarkStart")) {
                        // A bookmark start needs a name attribute and passes it to
                        // MakeRtfBookmark. w:bookmarkEnd is not handled here.
                        if (!begin || !XmlAttrib(rtf, "name", out attrib)) return true;
                        MakeRtfBookmark(rtf, attrib);
                    }
                    else if (XmlCmp(ele, EleLen, "w:br")) {
                        // Breaks count only at begin, inside a run, and while no bound
                        // content-control text is pending.
                        bool in_sdt_textbox = True(group[g].XmgFlags2 & 1048576);
                        if (!begin || !True(group[g].XmgFlags & 1) || in_sdt_textbox) return true;
                        if (XmlAttrib(rtf, "type", out attrib)) {
                            // A page break is skipped in tables and in headers or footers.
                            // Otherwise a form feed is appended and sent at once.
                            if (strcmpi(attrib, "page") == 0) {
                                if (!False(group[g].InTable) || !False(e.RtfInHdrFtr)) return true;
                                rtf.OutBuf = rtf.OutBuf + new string('\u000C', 1);
                                rtf.OutBufLen++;
                                SendRtfText(rtf);
                            }
                            else if (strcmpi(attrib, "column") == 0) {
                                if (group[g].InTable) return true;
                                rtf.OutBuf = rtf.OutBuf + new string('\u0016', 1);
                                rtf.OutBufLen++;
                            }
                            else {
                                rtf.OutBuf = rtf.OutBuf + new string('\u000F', 1);
                                rtf.OutBufLen++;
                            }
                        }
                        else {
                            rtf.OutBuf = rtf.OutBuf + new string('\u000F', 1);
                            rtf.OutBufLen++;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:softHyphen")) {
                        if (!begin) return true;
                        rtf.OutBuf = rtf.OutBuf + new string('\u0006', 1);
                        rtf.OutBufLen++;
                    }
                    else if (XmlCmp(ele, EleLen, "w:noBreakHyphen")) {
                        if (!begin) return true;
                        rtf.OutBuf = rtf.OutBuf + new string('\u0017', 1);
                        rtf.OutBufLen++;
                    }
                    else if (XmlCmp(ele, EleLen, "w:tbl")) {
                        // Table start goes to BeginXmlTable. Table end pops one group level.
                        if (begin) {
                            BeginXmlTable(rtf);
                        }
                        else {
                            if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                        }
                    }
                    else if (XmlCmpSuffix(ele, ":Choice")) {
                        // Any element whose name ends in ":Choice" is skipped whole with
                        // SkipXmlNode.
                        SkipXmlNode(rtf, ele);
                    }
                }
                else {
                    // Note references count only at begin inside a run. The id is kept only if it
                    // is shorter than 8 characters.
                    if (!begin || !True(group[rtf.GroupLevel].XmgFlags & 1)) return true;
                    bool footend = XmlCmp(ele, EleLen, "w:footnoteReference");
                    string fmt_no = "";
                    bool in_fnote = false;
                    if (XmlAttrib(rtf, "id", out attrib) && attrib.Length < 8) fmt_no = attrib;
                    // With customMarkFollows="1", the id and note style are only recorded on the
                    // run's group. The note is read at run end, after the custom mark text.
                    if (fmt_no.Length > 0 && XmlAttrib(rtf, "customMarkFollows", out attrib)
                      && strcmpi(attrib, "1") == 0) {
                        group[g].NoteId = fmt_no;
                        group[g].NoteTextStyle = footend ? 2048 : 34816;
                        group[g].style |= 1024;
                        in_fnote = true;
                    }
                    if (in_fnote) return true;
                    // Auto-numbered notes bump their own counter. For example, with FootnoteNo 2 a
                    // new footnote reference sends "3" twice: first with style bit 1024, then with
                    // the note style 2048, or 34816 for endnotes.
                    int fnote_num = 0;
                    string subfile = footend ? "word/footnotes.xml" : "word/endnotes.xml";
                    int oldfile = rtf.XmFile;
                    if (footend) {
                        rtf.FootnoteNo++;
                        fnote_num = rtf.FootnoteNo;
                    }
                    else {
                        rtf.EndnoteNo++;
                        fnote_num = rtf.EndnoteNo;
                    }
                    group[g].style |= 1024;
                    rtf.OutBuf = fnote_num.ToString();
                    rtf.OutBufLen = rtf.OutBuf.Length;
                    if (!SendRtfText(rtf)) return false;

                    tc.ResetUintFlag(ref group[g].style, 1024);
                    group[g].style |= (footend ? 2048 : 34816);
                    rtf.OutBuf = fnote_num.ToString();
                    rtf.OutBufLen = rtf.OutBuf.Length;
                    if (!SendRtfText(rtf)) return false;
                    tc.ResetUintFlag(ref group[g].style, 34816);
                    // A pushed group with default font, note style and id carries the note
                    // sub-file read at XmFile 10. XmFile is restored and the group popped
                    // afterward.
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        g = rtf.GroupLevel;
                    }
                    SetRtfFontDefault(rtf, group);
                    group[g].style |= footend ? 2048 : 34816;
                    group[g].NoteId = fmt_no;
                    rtf.XmFile = 10;
                    ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, subfile, true);
                    rtf.XmFile = oldfile;
                    if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                }
            }
            else {
                // dataBinding counts only at begin inside a content control and needs a non-empty
                // xpath. A missing storeItemID comes back null and is treated as empty.
                if (!begin || !True(group[g].XmgFlags2 & 524288)) return true;
                string xpath = "";
                string store_id = "";
                string item_text = null;
                if (!XmlAttrib(rtf, "xpath", out xpath) || xpath.Length <= 0) return true;
                XmlAttrib(rtf, "storeItemID", out store_id);
                if (store_id == null) store_id = "";
                UpdateXmlRels(rtf);
                // First pass: custom XML parts whose store id matches, or all of them when none is
                // given, are queried with the xpath. Text found is copied to every level from
                // SdtLevel to the top with bit 1048576. With a store id, the search stops at the
                // first matching part even if the query failed.
                for (i = 0; i < rtf.TotalXmlRels; i++) {
                    if (rtf.rels[i].CustomXML
                      && (store_id.Length == 0 || strcmpi(rtf.rels[i].StoreItemId, store_id) == 0)) {
                        if (GetXmlFileItemAttrib(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, rtf.rels[i].target,
                          "", "", xpath, "", out item_text) && item_text != null) {
                            for (int j = group[g].SdtLevel; j <= g; j++) {
                                group[j].pSdtText = item_text;
                                group[j].SdtTextLen = item_text.Length;
                                group[j].XmgFlags2 |= 1048576;
                            }
                            break;
                        }
                        if (store_id.Length > 0) break;
                    }
                }
                if (True(group[g].XmgFlags2 & 1048576)) return true;
                // Second pass, only when nothing was found: any custom XML part is tried in order
                // regardless of store id, and the first hit is spread the same way.
                for (i = 0; i < rtf.TotalXmlRels; i++) {
                    if (rtf.rels[i].CustomXML
                      && GetXmlFileItemAttrib(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, rtf.rels[i].target,
                        "", "", xpath, "", out item_text) && item_text != null) {
                        for (int j = group[g].SdtLevel; j <= g; j++) {
                            group[j].pSdtText = item_text;
                            group[j].SdtTextLen = item_text.Length;
                            group[j].XmgFlags2 |= 1048576;
                        }
                        return true;
                    }
                }
            }
            return true;
        }
    }
}

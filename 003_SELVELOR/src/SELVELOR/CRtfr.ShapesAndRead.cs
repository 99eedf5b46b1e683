/*
 * Reads RTF from a file or a string into the editor. RtfRead checks for the opening "{\rtf" group,
 * then loops over the words that GetRtfWord yields: it sends control words to ProcessRtfControl,
 * copies text through CopyToOutBuf, and ends with a flush and a closing ImportRtfData call. The
 * shape helpers read nested groups and share one rule: each records rtf.GroupLevel on entry and
 * returns once a group end drops the level below it. ReadRtfShpGrp fills the current group's shape
 * and ShpGrp records from shp* control words and sn/sv name-value pairs, using ReadRtfShapeParam
 * to collect each value's text. ReadRtfShapeText reads a shape's text and may place it as an
 * inline text box. ReadRtfTag builds a character tag and appends it to the rtf.TagId chain, and
 * the remaining helpers resolve link paths, detect non-empty headers and footers, and translate
 * list ids.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Windows.Forms;

using WebControlCS;

namespace SELVELOR
{
    internal partial class CRtfr : COp
    {
        /// <summary>
        /// Joins the CurWord of every word in the current group that is neither a group start nor a
        /// group end into str, without checking IsControlWord. It returns 0 when the group closes
        /// and 1 when GetRtfWord fails, in which case str holds whatever was gathered so far.
        /// </summary>
        internal int ReadRtfShapeParam(tc.ClsRtf rtf, out string str)
        {
            int l=0;
            bool LookForText = true;

            str = "";

            int Len = 0;
            // The entry level marks this group. For example, with entry level 5, a nested group's
            // end leaves the level at 5 and reading continues, while the group's own closing brace
            // drops it to 4 and returns 0.
            l = rtf.GroupLevel;
            while (true)
            {
                if (!GetRtfWord(rtf))
                    return (1);
                // Group starts are skipped, so text inside nested groups is gathered as well.
                if (False(rtf.GroupBegin))
                {
                    if (rtf.GroupEnd)
                    {
                        if (rtf.GroupLevel >= l)
                            continue;
                        return (0);
                    }
                    if (LookForText)
                    {
                        int WordLen = rtf.CurWord.Length;
                        str += rtf.CurWord;
                        Len += WordLen;
                    }
                }
            }
        }

        /// <summary>
        /// Scans the current group for control words that match prop case-insensitively and calls
        /// ReadRtfPicture(rtf, 0, 0) on each match. It returns 0 when the group closes, 1 if
        /// reading fails, or the first nonzero picture result.
        /// </summary>
        internal int ReadRtfShapeProp(tc.ClsRtf rtf, string prop)
        {
            int l = 0;
            // Group ends that leave the level at or above this entry value belong to nested groups
            // and are passed over.
            l = rtf.GroupLevel;

            int rc;
            while (true)			// loop the group
            {
                if (!GetRtfWord(rtf))
                    return (1);
                if (False(rtf.GroupBegin))
                {
                    // end group?
                    if (rtf.GroupEnd)
                    {
                        if (rtf.GroupLevel >= l)
                            continue;
                        return (0);
                    }

                    if (rtf.IsControlWord)
                    {
                        if (strcmpi(rtf.CurWord, prop) == 0)
                        {
                            rc = ReadRtfPicture(rtf, 0, 0);
                            // A zero result from the picture reader keeps scanning, so a later
                            // match of prop can be read again. A nonzero result ends the loop and
                            // becomes the return value.
                            if (True(rc))
                                break;
                        }
                    }
                }
            }
            return (rc);
        }

        /// <summary>
        /// Reads the text inside a shape group. Control words go to ProcessRtfControl and text goes
        /// to CopyToOutBuf, while the code tracks whether the last thing seen ended a paragraph.
        /// When the group ends it flushes the text, closes the paragraph and, under certain layout
        /// conditions, imports the pending picture as an inline text box. Returns 0 on normal end,
        /// 1 on read failure, or a nonzero ProcessRtfControl result.
        /// </summary>
        internal int ReadRtfShapeText(tc.ClsRtf rtf)
        {
            int l = 0;
            // True when the text so far already ends in a paragraph break, either from a \par word
            // or from a trailing ParaChar, so no extra break is added at group end.
            bool ForceNewPara = false;
            bool HasCells = false;
            bool NextShape = false;
            tc.StrRtfObject rco = new tc.StrRtfObject();   // objects

            l = rtf.GroupLevel;
            // Marks the entry group as a shape group before the defaults below are applied.
            rtf.group[l].gflags |= tc.F_RTF_GRP_SHAPE;
            // The level is lowered by one (not below zero) so that the first pair of default calls
            // runs for the parent group.
            if (rtf.GroupLevel > 0)
                rtf.GroupLevel--;

            SetRtfParaDefault(rtf, rtf.group);
            SetRtfFontDefault(rtf, rtf.group);

            // Restores the shape's own level so the second pair of default calls resets its own
            // paragraph and font state.
            rtf.GroupLevel = l;

            SetRtfParaDefault(rtf, rtf.group);
            SetRtfFontDefault(rtf, rtf.group);


            // read contents
            while (true)
            {
                if (!GetRtfWord(rtf))
                    return (1);

                // end group?
                if (rtf.GroupEnd && rtf.GroupLevel < l)
                {
                    // Only a group end that drops below the entry level ends the shape. Buffered
                    // text is sent first so the paragraph mark below follows it.
                    if (rtf.OutBufLen > 0)
                        SendRtfText(rtf);

                    // on parabreak w/out pending para break, add para break
                    if (!ForceNewPara)
                    {
                        // Adds a paragraph mark only when none is pending. For example, text "abc"
                        // with no trailing ParaChar gets one appended and sent, while "abc"
                        // followed by ParaChar does not.
                        rtf.OutBuf += (char)e.ParaChar;
                        rtf.OutBufLen++;
                        SendRtfText(rtf);
                    }

                    // True when the group just before the instance group carries the
                    // shape-box-column paragraph flag. The InstGroup > 0 test keeps the index from
                    // going below zero.
                    HasCells = rtf.InstGroup > 0 && True(rtf.group[rtf.InstGroup - 1].pflags & tc.F_RTF_PARA_SHPBXCOLUMN);
                    // True when the instance group's shape has type 202 and a positive
                    // NextShapeId.
                    NextShape = rtf.group[rtf.InstGroup].shape.type == 202 && rtf.group[rtf.InstGroup].shape.NextShapeId > 0;

                    // if multi-column, or pending para break, send new para
                    if (rtf.sect.columns > 1 || rtf.InsLine + 1 < e.CurLine || HasCells || NextShape)
                    {
                        // The text-box conversion runs only when a picture is pending (F_RTF_PICT
                        // set) and one of the layout tests above held.
                        if (True(rtf.flags & tc.F_RTF_PICT))
                        {
                            // The current level is saved so it can be restored after the import is
                            // done at the instance group's level.
                            int l2 = rtf.GroupLevel;
                            int inst = rtf.InstGroup;

                            tc.StrRtfPict rpict = new tc.StrRtfPict();

                            // force inline
                            tc.ResetUintFlag(ref rtf.flags, tc.F_RTF_PICT);
                            // Clearing both picture flags and setting the type to PICT_TEXTBOX
                            // makes the import treat the shape as a text box rather than a
                            // floating picture.
                            tc.ResetUintFlag(ref rtf.flags2, tc.F_RTF_2_SHAPE_PICT);
                            rpict.type = tc.PICT_TEXTBOX;
                            rtf.group[inst].gflags2 |= tc.F_RTF_GRP2_TEXTBOX;
                            // The text box keeps the current paragraph frame id, and the editor's
                            // frame, cell and row ids switch to the text box's parent values so
                            // the box lands in the parent's context.
                            rtf.TextBoxParaFID = e.RtfParaFID;
                            e.RtfParaFID = rtf.TextBoxParentFID;
                            e.RtfCurCellId = rtf.TextBoxParentCellId;
                            e.RtfCurRowId = rtf.TextBoxParentRowId;
                            // Every group from the instance group up to the current level takes
                            // the parent's InTable value.
                            for (int ii = inst; ii <= rtf.GroupLevel; ii++)
                                rtf.group[ii].InTable = rtf.TextBoxParentInTable;
                            // ImportRtfData works on the group at the current level, so the level
                            // is set to the instance group for the call and restored right after.
                            rtf.GroupLevel = inst;
                            ImportRtfData(6, ref rtf.group[rtf.GroupLevel], null, rpict, rco);
                            rtf.GroupLevel = l2;
                        }
                    }

                    // Returns 0 whether or not the text box was imported.
                    return (0);
                }

                // control word?
                if (rtf.IsControlWord)
                {
                    // determine if new para
                    if (strcmpi(rtf.CurWord, "par") == 0)
                        ForceNewPara = true;

                    // Any nonzero result from control processing stops the shape read and is
                    // passed back to the caller.
                    int rc = ProcessRtfControl(rtf);
                    if (rc == 0)
                        continue;
                    return (rc);
                }


                // copy text
                if (rtf.WordLen > 0)
                {
                    // A text word ending in ParaChar leaves a break pending, and any other text
                    // clears it. So \par followed by "abc" with no trailing mark ends up false.
                    ForceNewPara = (rtf.CurWord[rtf.WordLen - 1] == e.ParaChar);
                    CopyToOutBuf(rtf);
                }
            }
        }    // ReadRtfShapeText

        /// <summary>
        /// Reads a shape group into the entry group's records: position and size in ShpGrp, and
        /// frame flags, wrap, z-order, line and fill in shape. Group starts are ignored, so words
        /// inside nested {\sp{\sn..}{\sv..}} groups are handled at any depth. It returns 0 when the
        /// group closes, 1 on read failure, or a nonzero ProcessRtfControl result.
        /// </summary>
        internal int ReadRtfShpGrp(tc.ClsRtf rtf)
        {
            // l is the level that ends the loop and l1 is the group that receives every value. l2
            // is reused as scratch.
            int l = rtf.GroupLevel, l1 = rtf.GroupLevel;
            int rc = 0;

            int LineWdth = 20;
            // The fill pattern that fillColor applies. It starts at 1 and becomes 0 after
            // "fFilled" is 0, so fFilled 0 followed by fillColor sets the colour but keeps pattern
            // 0.
            int FillPattern = 1;
            string shpfld = "";
            string Word;
            bool InHeader = false;
            // j and k hold the raw relLeft and relTop values for the later relRight and relBottom,
            // which depend on them. A relRight seen before any relLeft uses 0.
            int j = 0;
            int k = 0;

            l = rtf.GroupLevel;
            int l2 = l1 = rtf.GroupLevel;
            tc.StrRtfGroup[] rg = rtf.group;
            // The shape starts with line width 0, a black line and a white background, and is
            // flagged so the line width is reset unless a property sets it.
            rg[l2].shape.LineWdth = 0;
            rg[l2].shape.LineColor = Color.Black;
            rg[l2].shape.BackColor = Color.White;
            rg[l2].shape.FrmFlags |= tc.F_TS_RESET_LINEWIDTH;
            // The entry group's ShpGrp values are the reference frame that the rel* coordinates
            // are placed into.
            tc.StrShpGrp gp = rg[l2].ShpGrp;

            // Shapes whose parent group carries the shape-header flag skip the posrelv and posrelh
            // properties.
            InHeader = l1 > 0 && True(rg[l1 - 1].gflags & tc.F_RTF_GRP_SHPHEADER);

            // loop the group
            while (true)
            {
                if (!GetRtfWord(rtf))
                    return (1);
                // end group?
                if (False(rtf.GroupBegin))
                {
                    if (rtf.GroupEnd)
                    {
                        if (rtf.GroupLevel >= l)
                            continue;
                        return (0);
                    }

                    // l2 is set to the current level here but is overwritten before any use below.
                    l2 = rtf.GroupLevel;	// current group

                    if (rtf.IsControlWord)
                    {
                        // shpright and shpbottom are turned into sizes by subtracting the left or
                        // top seen earlier, so they must follow shpleft and shptop. For example,
                        // shpleft 1000 and shpright 3000 give a width of 2000.
                        if (strcmpi(rtf.CurWord, "shpleft") == 0)
                            rg[l1].ShpGrp.left = rtf.IntParam;

                        else if (strcmpi(rtf.CurWord, "shpright") == 0)
                            rg[l1].ShpGrp.width = rtf.IntParam - rg[l1].ShpGrp.left;

                        else if (strcmpi(rtf.CurWord, "shptop") == 0)
                            rg[l1].ShpGrp.top = rtf.IntParam;

                        else if (strcmpi(rtf.CurWord, "shpbottom") == 0)
                            rg[l1].ShpGrp.height = rtf.IntParam - rg[l1].ShpGrp.top;

                        else if (strcmpi(rtf.CurWord, "shpbxpage") == 0)
                            rg[l1].shape.FrmFlags |= tc.F_TS_PAGE_FRAME;

                        else if (strcmpi(rtf.CurWord, "shpbxcolumn") == 0)
                            rg[l1].shape.FrmFlags |= tc.F_TS_COLUMN_FRAME;

                        else if (strcmpi(rtf.CurWord, "shpbypage") == 0)
                            rg[l1].shape.FrmFlags |= tc.F_TS_ABSVERT;

                        else if (strcmpi(rtf.CurWord, "shpbymargin") == 0)
                            rg[l1].shape.FrmFlags |= tc.F_TS_BASELINE;

                        else if (strcmpi(rtf.CurWord, "shpbxignore") == 0)
                        {
                            // Ignoring the horizontal anchor drops the page frame and falls back
                            // to a column frame with IGNORE_X.
                            tc.ResetUintFlag(ref rg[l1].shape.FrmFlags, tc.F_TS_PAGE_FRAME);
                            rg[l1].shape.FrmFlags |= tc.F_TS_COLUMN_FRAME | tc.F_TS_IGNORE_X;
                        }
                        else if (strcmpi(rtf.CurWord, "shpbyignore") == 0)
                        {
                            // Ignoring the vertical anchor clears every vertical anchoring flag
                            // before setting IGNORE_Y.
                            tc.ResetUintFlag(ref rg[l1].shape.FrmFlags, tc.F_TS_HORZ_ABOVE | tc.F_TS_BASELINE | tc.F_TS_ABSVERT);
                            rg[l1].shape.FrmFlags |= tc.F_TS_IGNORE_Y;
                        }

                        else if (strcmpi(rtf.CurWord, "shpwr") == 0)
                            rg[l1].shape.WrapType = rtf.IntParam;

                        else if (strcmpi(rtf.CurWord, "shpwrk") == 0)
                            rg[l1].shape.WrapSide = rtf.IntParam;

                        else if (strcmpi(rtf.CurWord, "shpz") == 0)
                            rg[l1].shape.ZOrder = rtf.IntParam;

                        else if (strcmpi(rtf.CurWord, "ssshpalignleft") == 0)
                            rg[l1].shape.align = tc.F_SHP_ALIGN_LEFT;

                        else if (strcmpi(rtf.CurWord, "ssshpalignright") == 0)
                            rg[l1].shape.align = tc.F_SHP_ALIGN_RIGHT;

                        // new shape
                        else if (strcmpi(rtf.CurWord, "sp") == 0)
                            shpfld = "";

                        // copy string name to Word
                        else if (strcmpi(rtf.CurWord, "sn") == 0)
                            ReadRtfShapeParam(rtf, out shpfld);

                        // copy string value to Word
                        else if (strcmpi(rtf.CurWord, "sv") == 0)
                        {
                            // A value is matched against the name most recently read by "sn". Each
                            // branch reads the value group's text with ReadRtfShapeParam and
                            // returns at once if that read fails. Values with unknown names are
                            // not consumed, and their text words pass through the loop without
                            // effect.
                            if (strcmpi(shpfld, "groupLeft") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // Sets the left edge of the group's own coordinate space.
                                rg[l1].ShpGrp.GroupLeft = ToInt(Word);
                            }
                            else if (strcmpi(shpfld, "groupRight") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // The width is right minus left. For example, groupLeft 0 and
                                // groupRight 21600 give a GroupWidth of 21600.
                                rg[l1].ShpGrp.GroupWidth = ToInt(Word) - rg[l1].ShpGrp.GroupLeft;
                            }
                            else if (strcmpi(shpfld, "groupTop") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                rg[l1].ShpGrp.GroupTop = ToInt(Word);
                            }
                            else if (strcmpi(shpfld, "groupBottom") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                rg[l1].ShpGrp.GroupHeight = ToInt(Word) - rg[l1].ShpGrp.GroupTop;
                            }

                            // shape box
                            else if (strcmpi(shpfld, "relLeft") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // Keeps the raw value in j and sets left to gp.left plus that raw
                                // value, without scaling. A following relRight recomputes left
                                // with scaling.
                                j = l2 = ToInt(Word);
                                l2 = gp.left + l2;
                                rg[l1].ShpGrp.left = l2;
                            }
                            else if (strcmpi(shpfld, "relRight") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // l4 is the child's width in group units. If MulDiv(a,b,c) is
                                // a*b/c, then with gp.left 1000, gp.width 2000, GroupLeft 0,
                                // GroupWidth 4000, relLeft 800 and relRight 2000, l4 is 1200, left
                                // becomes 1000+400=1400 and width becomes 600.
                                int l4 = ToInt(Word) - j, l5, l6, l7;
                                l5 = gp.GroupWidth;
                                l6 = gp.width;
                                l7 = gp.left + MulDiv(j - gp.GroupLeft, l6, l5);
                                rg[l1].ShpGrp.left = l7;
                                rg[l1].ShpGrp.width = MulDiv(l4, l6, l5);
                            }
                            else if (strcmpi(shpfld, "relTop") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // Keeps the raw top in k for relBottom and sets top unscaled,
                                // mirroring relLeft.
                                k = l2 = ToInt(Word);
                                l2 = gp.top + l2;
                                rg[l1].ShpGrp.top = l2;
                            }
                            else if (strcmpi(shpfld, "relBottom") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // The vertical counterpart of relRight: it maps relTop and
                                // relBottom from the group's GroupTop/GroupHeight space into
                                // gp.top and gp.height.
                                int l4 = ToInt(Word) - k, l5, l6, l7;
                                l5 = gp.GroupHeight;
                                l6 = gp.height;
                                l7 = gp.top + MulDiv(k - gp.GroupTop, l6, l5);
                                rg[l1].ShpGrp.top = l7;
                                rg[l1].ShpGrp.height = MulDiv(l4, l6, l5);
                            }
                            else if (strcmpi(shpfld, "lineWidth") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                LineWdth = ToInt(Word);	// emu
                                // The value arrives in the unit named in the comment above and is
                                // stored after EmuToTwips, marking the width as explicitly set.
                                LineWdth = EmuToTwips(LineWdth);
                                rg[l1].shape.LineWdth = LineWdth;
                                rg[l1].shape.FrmFlags |= tc.F_TS_SET_LINEWIDTH;
                            }
                            else if (strcmpi(shpfld, "fLine") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // A nonzero fLine only marks the line width as set, so the width
                                // stays at whatever value it holds, 0 unless lineWidth came first.
                                if (True(ToInt(Word)))
                                    rg[l1].shape.FrmFlags |= tc.F_TS_SET_LINEWIDTH;
                            }
                            else if (strcmpi(shpfld, "lineDashing") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // Only the value 6 sets the dashed flag. Other values leave the
                                // flag as it was.
                                if (ToInt(Word) == 6)
                                    rg[l1].shape.FrmFlags |= tc.F_TS_DASHED;
                            }
                            else if (strcmpi(shpfld, "fillOpacity") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                int l2i = ToInt(Word);
                                // Any positive opacity gives fill pattern 1, and zero or a
                                // negative value gives 0.
                                rg[l1].shape.FillPattern = l2i > 0 ? 1 : 0;
                            }
                            else if (strcmpi(shpfld, "fillColor") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // The colour number is turned into a Color with ToColor, and the
                                // fill pattern tracked in FillPattern is applied along with it.
                                Color Clr = ToColor(ToInt(Word));
                                rg[l1].shape.BackColor = Clr;
                                rg[l1].shape.FillPattern = FillPattern;
                            }
                            else if (strcmpi(shpfld, "fFilled") == 0)  // on/off flag
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                // Only a value of 0 clears the fill, to white with pattern 0, and
                                // it also updates the local pattern used by later fillColor
                                // values. Nonzero values change nothing.
                                if (ToInt(Word) == 0)
                                {
                                    rg[l1].shape.BackColor = tc.CLR_WHITE;
                                    FillPattern = rg[l1].shape.FillPattern = 0;
                                }
                            }
                            else if (strcmpi(shpfld, "lineColor") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                Color Clr = ToColor(ToInt(Word));
                                rg[l1].shape.LineColor = Clr;
                            }
                            else if (strcmpi(shpfld, "fBehindDocument") == 0)
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                int l2i = ToInt(Word);
                                // The flag is cleared first, so the last fBehindDocument value in
                                // the group decides it.
                                tc.ResetUintFlag(ref rg[l1].shape.FrmFlags, tc.F_TS_BEHIND_TEXT);
                                if (True(l2i))
                                    rg[l1].shape.FrmFlags |= tc.F_TS_BEHIND_TEXT;
                            }
                            else if (strcmpi(shpfld, "posrelv") == 0 && !InHeader)  // vert
                            {
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                int l2i = ToInt(Word);
                                // All three vertical anchoring flags are cleared, then 0 maps to
                                // BASELINE, 1 to ABSVERT and 3 to HORZ_ABOVE. Any other value,
                                // such as 2, leaves none set.
                                tc.ResetUintFlag(ref rg[l1].shape.FrmFlags, tc.F_TS_ABSVERT | tc.F_TS_HORZ_ABOVE | tc.F_TS_BASELINE);
                                switch (l2i)
                                {
                                    case 0:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_BASELINE;
                                        break;
                                    case 1:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_ABSVERT;
                                        break;
                                    case 3:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_HORZ_ABOVE;
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else if (strcmpi(shpfld, "posrelh") == 0)  // horz
                            {
                                // Inside a header the value is not read. The loop moves to the
                                // next word, and the value's text words are passed over without
                                // effect.
                                if (InHeader)
                                    continue;
                                rc = ReadRtfShapeParam(rtf, out Word);
                                if (rc > 0) return rc;
                                int l2i = ToInt(Word);
                                // The frame flags are cleared, then 1 selects the page, 2 the
                                // column and 3 the margin. Any other value, 0 included, leaves no
                                // frame flag.
                                tc.ResetUintFlag(ref rg[l1].shape.FrmFlags, tc.F_TS_PAGE_FRAME | tc.F_TS_COLUMN_FRAME | tc.F_TS_MARGIN_FRAME);
                                switch (l2i)
                                {
                                    case 1:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_PAGE_FRAME;
                                        break;
                                    case 2:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_COLUMN_FRAME;
                                        break;
                                    case 3:
                                        rg[l1].shape.FrmFlags |= tc.F_TS_MARGIN_FRAME;
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // process other control words
                            rc = ProcessRtfControl(rtf);
                            // A nonzero control result leaves the loop and is returned as the
                            // method's result.
                            if (rc != 0)
                                break;
                        }
                    }
                }
            }
            return rc;

        }    // ReadRtfShpGrp

        /// <summary>
        /// Reads a tag group. Text words form the tag name until \sstagint, which stores its
        /// parameter in AuxInt and switches collection to AuxText. At the group's end a non-empty
        /// trimmed name is stored in a free CharTag slot and linked to the end of the rtf.TagId
        /// chain. It returns 0 at group end, including when no slot is free, and 1 on read failure.
        /// </summary>
        internal int ReadRtfTag(tc.ClsRtf rtf)
        {
            int l = 0;
            int AuxInt = 0;
            string tag = "";
            string AuxText = "";
            bool LookForText = true;
            bool LookForInt = false;


            l = rtf.GroupLevel;
            tag = "";

            // get tag name
            while (true)
            {
                if (!GetRtfWord(rtf))
                    return (1);
                // end group?
                if (False(rtf.GroupBegin))
                {
                    if (rtf.GroupEnd)
                    {
                        if (rtf.GroupLevel >= l)
                            continue;

                        // Surrounding spaces are removed, so a name made only of spaces creates no
                        // tag.
                        tag = tag.Trim();

                        if (tag.Length > 0)
                        {
                            // look for free record
                            int ups;
                            // GetTagSlot returning -1 means there is no free record, and the tag
                            // is dropped without an error.
                            if (-1 == (ups = GetTagSlot()))
                                return (0);

                            // set attributes
                            e.CharTag[ups].InUse = true;
                            e.CharTag[ups].type = TAG_START;
                            e.CharTag[ups].AuxInt = AuxInt;
                            e.CharTag[ups].AuxText = AuxText;
                            e.CharTag[ups].name = tag;

                            // link to end of tag list
                            if (True(rtf.TagId))
                            {
                                int tid = rtf.TagId;
                                // A next value of 0 ends the chain, just as a TagId of 0 means no
                                // chain yet. The walk follows next until it reaches the last tag,
                                // then links the new slot there.
                                while (e.CharTag[tid].next > 0)
                                    tid = e.CharTag[tid].next;
                                e.CharTag[tid].next = ups;
                            }
                            else
                                rtf.TagId = ups;
                        }
                        return (0);
                    }

                    // record int
                    if (rtf.IsControlWord)
                    {
                        // Plain ==, so unlike the strcmpi checks elsewhere this match is
                        // case-sensitive.
                        if (rtf.CurWord == "sstagint")
                        {
                            AuxInt = rtf.IntParam;
                            LookForText = false;
                            LookForInt = true;
                        }
                    }
                    else
                    {
                        // record name
                        if (LookForText && tag.Length + rtf.CurWord.Length < MAX_TAG)
                            tag += rtf.CurWord;

                        // record aux text
                        if (LookForInt)
                            AuxText += rtf.CurWord;
                    }
                }
            }
        } // ReadRtfTag

        /// <summary>
        /// Returns PictFile unchanged if it starts with a drive letter and colon, a backslash,
        /// ".\", "..\", "file:", "http:" or "https:". Otherwise it prefixes LinkPictDir if that is
        /// set, else UserDir, else the folder of DocName when DocName is itself such a path. If
        /// none of these gives a folder, the name is returned unchanged.
        /// </summary>
        internal string ResolveLinkFileName(string PictFile)
        {
            if (!((PictFile.Length > 1 && PictFile[1] == ':') ||
                 (PictFile.Length > 0 && PictFile[0] == '\\') ||
                  PictFile.IndexOf("..\\") == 0 ||
                  PictFile.IndexOf(".\\") == 0 ||
                  PictFile.IndexOf("file:") == 0 ||
                  PictFile.IndexOf("http:") == 0 ||
                  PictFile.IndexOf("https:") == 0))
            {
               if (e.LinkPictDir.Length > 0)
               {
                   // A separator is always inserted here, even if LinkPictDir already ends with
                   // one.
                   PictFile = e.LinkPictDir + "\\" + PictFile;
                   return (PictFile);
               }

               // prefix directory to file name
               int k;
               string DirC = "";		// current directory
               if (e.UserDir.Length > 0)
               {
                   DirC = e.UserDir;
               }
               else
               {
                   // DocName supplies the folder only when it begins with a backslash, a drive
                   // letter and colon, ".\" or "..\".
                   if ((e.DocName.Length > 0 && e.DocName[0] == '\\') ||
                       (e.DocName.Length > 1 && e.DocName[1] == ':') ||
                       (e.DocName.IndexOf("..\\") == 0) ||
                       (e.DocName.IndexOf(".\\") == 0))
                   {
                       k = e.DocName.Length;
                       DirC = e.DocName;
                       // Scans back for the last backslash at index 1 or later and cuts it off.
                       // For example, "C:\dir\doc.rtf" gives "C:\dir", while "\doc.rtf" finds
                       // none, stops at 0 and yields an empty folder.
                       int ii = k - 1;
                       for (; ii > 0; ii--)
                       {
                           if (DirC[ii] == '\\')
                               break;
                       }
                       DirC = DirC.Substring(0, ii);
                   }
               }

               if (DirC.Length > 0)
               {
                   k = DirC.Length;
                   char c = DirC[k - 1];
                   // Adds the trailing separator only if it is missing, so "C:\dir" and "C:\dir\"
                   // both lead to "C:\dir\pic.png".
                   if (c != '\\')
                       DirC = DirC + "\\";
                   PictFile = DirC + PictFile;
               }
            }
            return (PictFile);
        }

        /// <summary>
        /// Returns 0 when the strings are equal by String.Equals, which is ordinal and
        /// case-sensitive, and 1 otherwise. It never returns a negative ordering.
        /// </summary>
        internal int RtfCmp(string x, string y)
        {
            if (!x.Equals(y))
                return (1);
            return (0);
        }

        /// <summary>
        /// Checks a section's eight header and footer kinds in order (hdr, ftr, fhdr, fftr, rhdr,
        /// rftr, lhdr, lftr) and returns true on the first one that has content. A kind counts only
        /// if both its line numbers lie in 0..TotalLines-1 and its first line is not before the
        /// section's FirstLine.
        /// </summary>
        internal bool RtfHdrFtrExists(int sect)
        {
            int l1, l2;
            l1 = e.TerSect1[sect].hdr.FirstLine;
            l2 = e.TerSect1[sect].hdr.LastLine;

            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                // A span with more than one line between its first and last has content. With
                // exactly one line between them, that line must hold more than one character:
                // FirstLine 10, LastLine 12 and text[11].len 1 count as empty, while len 5 counts.
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            l1 = e.TerSect1[sect].ftr.FirstLine;
            l2 = e.TerSect1[sect].ftr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            l1 = e.TerSect1[sect].fhdr.FirstLine;
            l2 = e.TerSect1[sect].fhdr.LastLine;

            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            l1 = e.TerSect1[sect].fftr.FirstLine;
            l2 = e.TerSect1[sect].fftr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            // right
            l1 = e.TerSect1[sect].rhdr.FirstLine;
            l2 = e.TerSect1[sect].rhdr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            // right ftr
            l1 = e.TerSect1[sect].rftr.FirstLine;
            l2 = e.TerSect1[sect].rftr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            // left
            l1 = e.TerSect1[sect].lhdr.FirstLine;
            l2 = e.TerSect1[sect].lhdr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            // left ftr
            l1 = e.TerSect1[sect].lftr.FirstLine;
            l2 = e.TerSect1[sect].lftr.LastLine;
            if (l1 >= 0 && l1 < e.TotalLines && l2 >= 0 && l2 < e.TotalLines && l1 >= e.TerSect[sect].FirstLine)
            {
                if (l2 > l1 + 2)
                    return (true);
                else if (l2 == l1 + 2 && e.text[l1 + 1].len > 1)
                    return (true);
            }

            // Reached only when none of the eight kinds passed the tests.
            return (false);
        }

        /// <summary>
        /// Translates an RTF list id. Values below 5000 index XlateLs directly. Larger ones are
        /// searched in the first TotalXlateLs2 entries of XlateLs2, and the matching entry of the
        /// parallel XlateLsOr2 array is returned. For example, 7000 stored at XlateLs2[3] returns
        /// XlateLsOr2[3], and an id that is not found returns 0.
        /// </summary>
        internal int RtfLsToLsOr(tc.ClsRtf rtf, int RtfLs)
        {
            if (RtfLs < 5000)
                return (rtf.XlateLs[RtfLs]);

            for (int ii = 0; ii < rtf.TotalXlateLs2; ii++)
            {
                if (rtf.XlateLs2[ii] == RtfLs)
                    return (rtf.XlateLsOr2[ii]);
            }

            return (0);
        }

        /// <summary>
        /// Reads a whole RTF document from a file (input 0, InFile) or from a string (StrBuf with
        /// BufLen) into the editor. It returns true once the header and the start import have
        /// succeeded, even if a later control word stops reading with an error. It returns false on
        /// an empty file name, a bad header or a failed start import, and a failed file open
        /// returns PrintError's result.
        /// </summary>
        internal bool RtfRead(int input, string InFile, string StrBuf, int BufLen)
        {
            // input: 0-file, 1-dynamic string
            bool b;
            FileStream iFile = null;   // input
            tc.ClsRtf rtf = null;		// document group
            tc.StrRtfGroup[] rg = null;	// group array array
            string tmsg;
            bool ReadSuccessful = true;
            System.Windows.Forms.Cursor oldcsr = null;

            tc.StrRtfPict rpict = new tc.StrRtfPict();    // may not get set
            tc.StrRtfObject rco = new tc.StrRtfObject();   // objects

            dm("RtfRead");

            // The source kind stays in e.RtfInput for the rest of the import. Values below 2 turn
            // off justification expansion.
            e.RtfInput = input;	// remember source
            e.FootnoteRest = "";
            e.FootnoteRestFont = 0;
            e.RtfDefFont = "";
            if (e.RtfInput < 2)
                e.ExpandJustification = false; // do not shrink justified right

            if (input == 0)
            {
                InFile = InFile.Trim();
                // A blank or all-space file name fails at once, before the file or any table state
                // is touched.
                if (InFile.Length == 0)
                    return (false);
                // The open is attempted even when the file is absent. A missing file raises
                // FileNotFoundException, which derives from IOException, so it ends in the same
                // catch.
                if (!File.Exists(InFile))
                    iFile = null;
                try
                {
                    // Opens for reading only while letting other handles keep read and write
                    // access, with a 4096-byte buffer.
                    iFile = new FileStream(InFile, FileMode.Open, FileSystemRights.Read, FileShare.ReadWrite, 4096, FileOptions.None);
                }
                catch (IOException)
                {
                    return (PrintError(tc.ER_fopen, "RtfRead"));
                }
            }

            // the following can NOT be set sect-by-sect, must be done at doc level
            for (int ii = 0; ii < e.TotalTableRows; ii++)
            {
                // to spot a merged row
                if (e.TableRow[ii].InUse)
                    e.TableRow[ii].flags |= tc.F_TBL_HAS_READ_CHECKED;
                // Every row's aux flags, in use or not, have the bits of 55 cleared.
                tc.ResetUintFlag(ref e.TableAux[ii].flags, 55);
            }

            for (int ii = 0; ii < e.TotalCells; ii++)
            {
                // to spot a merged row
                if (e.cell[ii].InUse)
                {
                    // Only cells in use are marked as read-checked and lose the vertical-merge aux
                    // flag.
                    e.cell[ii].flags |= tc.F_CELL_READ_CHECKED;
                    tc.ResetUintFlag(ref e.CellAux[ii].flags, tc.ACELL_WD2000_VMERGE);
                }
            }

            // reset flags
            e.TerOpFlags2 = tc.ResetFlag(e.TerOpFlags2, tc.F_OP2_PIC_SCALE_TO_FIT);

            // reviewer id number to export will be position
            for (int ii = 0; ii < e.TotalReviewers; ii++)
                e.reviewer[ii].RtfId = ii;

            for (int ii = 0; ii < e.TotalLists; ii++)
            {
                // Each list's RtfId is zeroed and its lock-upward flag cleared before the read.
                e.list[ii].RtfId = 0;
                tc.ResetUintFlag(ref e.list[ii].flags, LISTF_LOCK_UPWARD);
            }

            rtf = new tc.ClsRtf();
            rtf.InitArray();

            // The paper size comes from the section holding the current line, converted from
            // inches to twips.
            int sect = GetSection(e.CurLine);
            rtf.PaperWidth = (int)InchesToTwips(e.TerSect1[sect].PgWidth);
            rtf.PaperHeight = (int)InchesToTwips(e.TerSect1[sect].PgHeight);


            rtf.InitTblCol = -1;	//init cell
            rtf.CurTabType = tc.TAB_TYPE_LEFT;
            rtf.lang = e.DefLang;

            // A document of one line with at most one character is treated as empty.
            if (e.TotalLines == 1 && e.text[0].len <= 1)
                rtf.EmptyDoc = true;

            rtf.TopColorGroup = 1;
            rtf.StoryIds = "";
            if (input == 0)
            {
                rtf.iFile = iFile;
            }
            else
            {
                // A string source is read from a char array limited by BufLen, with no file
                // attached.
                rtf.buf = StrBuf.ToCharArray();
                rtf.BufLen = BufLen;
                rtf.iFile = null;
            }

            e.MaxRtfGroups = tc.MAX_RTF_GROUPS;
            // The group stack has a fixed size of MAX_RTF_GROUPS, and each group is created and
            // initialised before the read.
            rg = rtf.group = new tc.StrRtfGroup[e.MaxRtfGroups];
            for (int ii = 0; ii < e.MaxRtfGroups; ii++)
            {
                rg[ii] = new tc.StrRtfGroup();
                rg[ii].init();
            }
            // Group 0 holds the starting formatting, taken from the editor's defaults and fixed
            // values.
            rg[0].rtf = rtf;		// set our global for this
            rg[0].CharStyId = 1;	// initialize

            // reset to default
            rg[0].CharSet = tc.RTF_DEFAULT_CHARMAP;
            rg[0].CellPatBC = tc.CLR_WHITE;	// cell bk color
            rg[0].CharBkPat = TBKPAT_NONE;	// character bk
            rg[0].CellBorderType = 8;
            rg[0].ParaBkColor = tc.CLR_WHITE;
            rg[0].CharPatBC = tc.CLR_WHITE;
            rg[0].shape.WrapType = tc.WRAP_NONE;
            rg[0].shape.WrapSide = 0;
            rg[0].shape.type = -1;
            rg[0].UcIgnoreCount = 1;
            rg[0].TextBoxMargin = -1;	// maybe set in here
            rg[0].OutlineLevel = -1;
            rg[0].RowBand = -2; //none -1 means first in band
            rg[0].ParaBorderColor = tc.CLR_AUTO;
            rg[0].TypeFace = e.TerArg.FontTypeFace;
            rg[0].TypeFaceDB = e.TerArg.FontTypeFace;
            rg[0].TypeFaceHi = e.TerArg.FontTypeFace;
            rg[0].TypeFaceCs = e.TerArg.FontTypeFace;
            rg[0].FontFamily = "nil";
            // Twice the point size unless InXml is set, so a 12 pt default gives 24.
            rg[0].PointSize2 = rtf.InXml ? 20 : 2 * e.TerArg.PointSize;

            rg[0].TextColor = e.TerFont[0].TextColor;
            rg[0].TextBkColor = tc.CLR_WHITE;
            rg[0].UlineColor = tc.CLR_AUTO;
            // All 21 border colour slots start as automatic.
            for (int ii = 0; ii < 21; ii++)
                rg[0].BorderColor[ii] = tc.CLR_AUTO;

            rg[0].blt = e.TerBlt[0];

            // picture
            e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = e.RtfParaFID = 0;
            e.RtfInEquation = false;
            e.RtfParaFrameInfo = new tc.StrRtfParaFrameInfo();
            e.FirstFreeCellId = 0;

            // A failed header check or start import breaks out to the shared cleanup after the
            // block, which runs for every outcome.
            do
            {
                // Painting is switched off for the read and the old state is restored at the end.
                b = e.PaintEnabled;
                e.PaintEnabled = false;

                // Stays false until the header is confirmed and the start import has run.
                ReadSuccessful = false;

                // look for opening rtf group
                if (!GetRtfWord(rtf))
                    break;
                // The input must begin with a group start followed by a control word equal to
                // "rtf" in any case. Anything else ends the read with ReadSuccessful false.
                if (False(rtf.GroupBegin))
                    break;
                if (!GetRtfWord(rtf))
                    break;
                if (False(rtf.IsControlWord))
                    break;
                rtf.CurWord = rtf.CurWord.ToUpper();
                if (strcmpi("RTF", rtf.CurWord) != 0)
                    break;

                InitRtfGroup(rtf, rtf.GroupLevel);

                // The wait cursor is shown only when the editor is not read-only, and the old
                // cursor is kept for restoring.
                if (False(e.TerFlags & tc.FLAG2_READ_ONLY))
                {
                    oldcsr = e.Cursor;
                    e.Cursor = Cursors.WaitCursor;
                }

                // A failed start import also ends the read as unsuccessful.
                if (!ImportRtfData(tc.RTF_UTF_INIT, ref rg[rtf.GroupLevel], null, rpict, rco))
                    break;

                // The working section is a copy of the initial section, forced to portrait when
                // the portrait-default flag is set.
                rtf.sect = e.TerSect[rtf.InitSect].Copy();
                if (True(e.TerFlags3 & tc.TFLAG3_PORTRAIT_DEFAULT))
                    rtf.sect.IsPortrait = true;

                // slide group info down
                for (int ii = 0; ii < rtf.GroupLevel; ii++)
                {
                    // Groups below the current level receive its flags, frame flags, level and
                    // frame info, so any group end that drops below the start keeps the same
                    // state.
                    rg[ii].flags = rg[rtf.GroupLevel].flags;			// key to list in table
                    rg[ii].FrmFlags = rg[rtf.GroupLevel].FrmFlags;			// key to list in table
                    rg[ii].level = rg[rtf.GroupLevel].level;
                    rg[ii].ParaFrameInfo = rg[rtf.GroupLevel].ParaFrameInfo;
                }

                // The starting cell, paragraph frame id and section group level are kept in rtf
                // for the rest of the read.
                rtf.InitialCell = e.RtfCurCellId;	// table flag is store in cell
                rtf.InitialParaFID = e.RtfParaFID;
                rtf.SectGroup = rtf.GroupLevel;


                // From here the read counts as successful, even if an error stops the loop below.
                ReadSuccessful = true;

                // loop all 'pardefault* ' stuff in file
                while (true)
                {
                    // ZTF_RTF_1 is set only while GetRtfWord reads the next word and is cleared
                    // right after.
                    rtf.flags2 |= tc.ZTF_RTF_1;
                    if (!GetRtfWord(rtf))
                        break;
                    // rg is refreshed after each word, so the closing import uses whatever array
                    // rtf.group holds by then.
                    rg = rtf.group;

                    tc.ResetUintFlag(ref rtf.flags2, tc.ZTF_RTF_1);
                    if (rtf.IsControlWord)
                    {
                        // A result of 1 or 2 reports the reader's position and current word
                        // through PrintError (39 for 1, 124 for 2) and stops. A result of 3 or
                        // SuspendReading stops quietly, and any other value keeps reading.
                        int rc = ProcessRtfControl(rtf);
                        if (rc == 1 || rc == 2) // stop
                        {
                            tmsg = string.Format("pos: {0}, control: {1}, beg group: {2}, end group: {3}, word: {4}, word len: {5}, param: {6}",
                                rtf.FilePos, rtf.IsControlWord, rtf.GroupBegin, rtf.GroupEnd, rtf.CurWord, rtf.WordLen,
                                rtf.IntParam);
                            PrintError(rc == 1 ? 39 : 124, tmsg);
                            break;
                        }
                        if (rc == 3)
                            break;
                        if (rtf.SuspendReading)
                            break;
                    }
                    else if (rtf.WordLen > 0)
                    {
                        // A failed copy of text to the output buffer also ends the loop.
                        if (!CopyToOutBuf(rtf))
                            break;
                    }
                }
            } while (false);	// just needed a break out

            // Pending text is sent on every path, including after a failed header check.
            SendRtfText(rtf);

            // delete cell that was created but not used
            if (rtf.OpenRowId > 0)
                DeleteRtfRow(rtf, rtf.OpenRowId);

            // restore
            if (ReadSuccessful)
            {
                // Only a successful read runs the closing import with rtf. Otherwise the in-read
                // flag is simply cleared.
                ImportRtfData(tc.RTF_UTF_END, ref rg[0], rtf, rpict, rco);
            }
            else
                e.InRtfRead = false;

            // The cursor is restored only if it was changed above.
            if (True(oldcsr))
                e.Cursor = oldcsr;

            if (iFile != null)
                iFile.Close();

            // The window title shows the file name only for file input when the title flag is set
            // and a parent exists.
            if (e.RtfInput == tc.INPUT_FILE && True(e.TerFlags5 & tc.TFLAG5_TITLE_ON_FILE_READ) && e.Parent != null)
                e.Parent.Text = InFile;

            // Restores the paint state saved at the start of the block.
            e.PaintEnabled = b;

            return (ReadSuccessful);
        } // RtfRead
    }
}

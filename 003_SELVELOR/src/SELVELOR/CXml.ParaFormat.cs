/*
 * Translates WordprocessingML paragraph-property elements into fields of the RTF group at the top
 * of rtf.group, one start or end tag at a time. DoXmlParaFmt is the single entry point. It matches
 * the element name through an else-if chain, stores the value and sets a ParaMask bit recording
 * that the property was given explicitly. Container elements such as w:pBdr and w:tabs set an
 * XmgFlags bit while open, so their children are read in context. w:rPr and w:sectPr set bits that
 * send every later element to the character or section handlers. The closing w:pPr finishes the
 * paragraph: it mirrors alignment for right-to-left text and copies results into the list level or
 * table style.
 */
using System;
using System.Collections.Generic;

namespace SELVELOR
{
    internal partial class CXml : COp
    {

        /// <summary>
        /// Called for both the opening tag (begin true) and the closing tag of each element; ele
        /// and EleLen go to XmlCmp and on to the delegates unchanged. Attributes are read through
        /// XmlAttrib and XmlAttribVal on rtf, so they belong to the tag being processed now. Every
        /// path of its own returns true; only the delegated calls to DoXmlCharFmt and DoXmlSectFmt
        /// can return something else.
        /// </summary>
        internal bool DoXmlParaFmt(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // group aliases rtf.group and lev is taken once; only the w:rPr branch moves lev, so
            // every other branch writes the level current at entry.
            tc.StrRtfGroup[] group;
            int lev;
            int tabType, tabPos, leaderType;
            group = rtf.group;
            lev = rtf.GroupLevel;
            string val;
            // The closing w:pPr is tested before any delegation, so it is handled here even while
            // a run or section flag is set.
            if (!begin && XmlCmp(ele, EleLen, "w:pPr"))
            {
                {
                    // XmgFlags bit 2 together with flow 2 (set by w:bidi) mirrors alignment once
                    // all children are read, because w:bidi may come after w:jc. Flags bits 1, 2
                    // and 2048 hold center, right and justified; none of them set means left.
                    if (True(group[lev].XmgFlags & 2))
                    {
                        if (group[lev].flow == 2)
                        {
                            if (True(group[lev].ParaMask & 8))
                            {
                                // Alignment was given explicitly. Left (no bits) becomes right,
                                // bit 1024 is swapped for right, and right becomes left. Centered
                                // or justified without bit 1024 stays as it is.
                                if (False(group[lev].flags & 2051))
                                    group[lev].flags |= 2;
                                else if (True(group[lev].flags & 1024))
                                {
                                    tc.ResetUintFlag(ref group[lev].flags, 1024);
                                    group[lev].flags |= 2;
                                }
                                else if (True(group[lev].flags & 2))
                                    tc.ResetUintFlag(ref group[lev].flags, 2);
                            }
                            else
                            {
                                // No alignment was given for a right-to-left paragraph, so it
                                // becomes right and is marked as explicit.
                                tc.ResetUintFlag(ref group[lev].flags, 2051);
                                group[lev].flags |= 2;
                                group[lev].ParaMask |= 8;
                            }
                        }
                    }
                    // With XmgFlags bit 65536, the paragraph's indents, its tab set (registered
                    // through NewTabId) and its ParaMask are written into a copy of
                    // rtf.pListLevel. A further copy is then stored back, so the object read from
                    // rtf.pListLevel is not edited in place.
                    if (True(group[lev].XmgFlags & 65536))
                    {
                        tc.StrListLevel pListEdit;
                        tc.StrListLevel pList;
                        pList = rtf.pListLevel;
                        pListEdit = pList.Copy();
                        pListEdit.LeftIndent = group[lev].LeftIndent;
                        pListEdit.FirstIndent = group[lev].FirstIndent;
                        pListEdit.TabId = NewTabId(0, group[lev].tab);
                        pListEdit.ParaMask = group[lev].ParaMask;
                        rtf.pListLevel = pListEdit.Copy();
                    }
                    else if (True(group[lev].XmgFlags2 & 32768) && lev > 0)
                    {
                        // Otherwise, with XmgFlags2 bit 32768 set and a parent level present, the
                        // gathered properties go into the table style item chosen by
                        // rtf.CurTblStyle and rtf.CurTblStyleItem.
                        SetXmlTableStyleParaProp(rtf, ref Doc.TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem], false);
                    }
                    // XmgFlags bit 8 is cleared on every closing w:pPr, whichever branch above
                    // ran.
                    tc.ResetUintFlag(ref group[lev].XmgFlags, 8);
                    return true;
                }
            }
            // While bit 4 is set (by w:rPr below), every element, including the closing w:rPr,
            // goes to DoXmlCharFmt instead of this chain.
            if (True(group[lev].XmgFlags & 4))
            {
                return DoXmlCharFmt(rtf, begin, ele, EleLen);
            }
            // Bit 4194304 is part of the mask set by w:sectPr; while it is set, every element goes
            // to DoXmlSectFmt.
            if (True(group[lev].XmgFlags & 4194304))
            {
                return DoXmlSectFmt(rtf, begin, ele, EleLen);
            }
            if (XmlCmp(ele, EleLen, "w:rPr"))
            {   // Run properties of the paragraph mark.
                if (begin)
                {
                    {
                        // Pushes a new group that starts as a copy of the paragraph's group, so
                        // the paragraph mark's run properties are gathered apart from the
                        // paragraph. If the stack is full, nothing is pushed and the run
                        // properties are initialised on the current level.
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS)
                        {
                            ++rtf.GroupLevel;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            lev = rtf.GroupLevel;
                        }
                        InitXmlRunProps(rtf);
                        // group still refers to rtf.group, so group[lev] is the newly pushed level
                        // when the push succeeded.
                        group[lev].XmgFlags |= 4;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:sectPr"))
            {
                if (begin)
                {
                    // Emits the sectd control to reset section defaults, then clears border type,
                    // widths, spaces and colour for all four sides before the section children
                    // arrive.
                    ToRtfControl(rtf, "sectd", 0);
                    rtf.sect.BorderType = 0;
                    for (int i = 0; i < 4; i++)
                        rtf.sect.BorderWidth[i] = rtf.sect.BorderSpace[i] = 0;
                    rtf.sect.BorderColor = tc.CLR_AUTO;
                    // 12582912 is 4194304 plus 8388608; the first of these bits routes later
                    // elements to DoXmlSectFmt.
                    group[lev].XmgFlags |= 12582912;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pStyle"))
            {   // Applies a paragraph style.
                // Skipped while XmgFlags bit 512 is set. Style ids are compared case-insensitively
                // in a linear search over the first rtf.TotalXmlStyles entries; an id with no
                // match leaves the group unchanged.
                if (begin && False(group[lev].XmgFlags & 512) && XmlAttrib(rtf, "val", out val))
                {
                    int styleIndex;
                    for (styleIndex = 0; styleIndex < rtf.TotalXmlStyles; styleIndex++)
                    {
                        if (strcmpi(rtf.style[styleIndex].id, val) == 0)
                            break;
                    }
                    if (styleIndex < rtf.TotalXmlStyles)
                        InitGroupFromStyle(rtf, styleIndex, 2, true);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:cnfStyle"))
            {
                // The val attribute is passed to ApplyXmlTableStyle with selector 3.
                if (begin && XmlAttrib(rtf, "val", out val))
                    ApplyXmlTableStyle(rtf, val, 3);

            }
            else if (XmlCmp(ele, EleLen, "w:numPr"))
            {   // Specifies numbering properties for the paragraph.
                // The opening tag resets the level to 0, so a w:numPr with a w:numId but no w:ilvl
                // uses level 0. The closing tag then applies the list's paragraph properties from
                // the RtfLs and ListLvl its children set.
                if (begin)
                {
                    group[lev].ListLvl = 0;
                    group[lev].ParaMask |= 2;
                }
                else
                {
                    AddXmlListParaPropsToGroup(rtf, group[lev].RtfLs, group[lev].ListLvl);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:numId"))
            {
                // numId, ilvl and outlineLvl are all skipped while XmgFlags bit 32768 is set;
                // otherwise the value is parsed with ToInt and its ParaMask bit is set.
                if (begin && False(group[lev].XmgFlags & 32768) && XmlAttrib(rtf, "val", out val))
                {
                    group[lev].RtfLs = ToInt(val);
                    group[lev].ParaMask |= 1;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:ilvl"))
            {
                if (begin && False(group[lev].XmgFlags & 32768) && XmlAttrib(rtf, "val", out val))
                {
                    group[lev].ListLvl = ToInt(val);
                    group[lev].ParaMask |= 2;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:outlineLvl"))
            {   // Specifies the outline level.
                if (begin && False(group[lev].XmgFlags & 32768) && XmlAttrib(rtf, "val", out val))
                {
                    group[lev].OutlineLevel = ToInt(val);
                    group[lev].ParaMask |= 4;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:jc"))
            {   // Alignment.
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out val))
                    {
                        // All three alignment bits are cleared first. A value other than center,
                        // right or both, or a missing val, therefore leaves the paragraph left
                        // aligned. ParaMask bit 8 is set either way.
                        tc.ResetUintFlag(ref group[lev].flags, 2051);
                        if (strcmpi(val, "center") == 0)
                            group[lev].flags |= 1;
                        else if (strcmpi(val, "right") == 0)
                            group[lev].flags |= 2;
                        else if (strcmpi(val, "both") == 0)
                            group[lev].flags |= 2048;
                    }
                    else
                        tc.ResetUintFlag(ref group[lev].flags, 2051);
                    group[lev].ParaMask |= 8;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:keepLines"))
            {   // Paragraph is kept on one page.
                if (begin)
                {
                    // XmlAttribVal gives the on/off state. An explicit off clears the bit, so it
                    // can override a value copied from a style, and the ParaMask bit is set in
                    // both cases. The toggles that follow work the same way.
                    if (XmlAttribVal(rtf))
                        group[lev].flags |= 16384;
                    else
                        tc.ResetUintFlag(ref group[lev].flags, 16384);
                    group[lev].ParaMask |= 16;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:keepNext"))
            {
                if (begin)
                {
                    if (XmlAttribVal(rtf))
                        group[lev].flags |= 32768;
                    else
                        tc.ResetUintFlag(ref group[lev].flags, 32768);
                    group[lev].ParaMask |= 32;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:widowControl"))
            {   // Suppresses widow/orphan control if 0.
                // widowControl and pageBreakBefore keep their state in pflags rather than flags.
                if (begin)
                {
                    if (XmlAttribVal(rtf))
                        group[lev].pflags |= 32;
                    else
                        tc.ResetUintFlag(ref group[lev].pflags, 32);
                    group[lev].ParaMask |= 64;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:contextualSpacing"))
            {   // Suppresses spacing if paragraphs of same style are adjacent.
                if (begin)
                {
                    if (XmlAttribVal(rtf))
                        group[lev].flags |= 1048576;
                    else
                        tc.ResetUintFlag(ref group[lev].flags, 1048576);
                    group[lev].ParaMask |= 131072;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pageBreakBefore"))
            {   // Paragraph begins on a new page.
                if (begin)
                {
                    if (XmlAttribVal(rtf))
                        group[lev].pflags |= 64;
                    else
                        tc.ResetUintFlag(ref group[lev].pflags, 64);
                    group[lev].ParaMask |= 128;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pBdr"))
            {   // Borders.
                // Bit 64 lets the border children below be read; ParaMask bit 256 is set on both
                // the opening and the closing tag.
                if (begin)
                    group[lev].XmgFlags |= 64;
                else
                    tc.ResetUintFlag(ref group[lev].XmgFlags, 64);
                group[lev].ParaMask |= 256;
            }
            else if (True(group[lev].XmgFlags & 64))
            {   // Border elements
                // Inside w:pBdr every later element lands in this branch. top, bottom, left and
                // right pass their own flag bit and side index 0 to 3 to SetXmlParaBorder. Closing
                // tags return at once, and any other element name is ignored.
                if (XmlCmp(ele, EleLen, "w:top"))
                {
                    if (!begin)
                        return true;
                    SetXmlParaBorder(rtf, 16, 0);
                }
                else if (XmlCmp(ele, EleLen, "w:bottom"))
                {
                    if (!begin)
                        return true;
                    SetXmlParaBorder(rtf, 32, 1);
                }
                else if (XmlCmp(ele, EleLen, "w:left"))
                {
                    if (!begin)
                        return true;
                    SetXmlParaBorder(rtf, 64, 2);
                }
                else if (XmlCmp(ele, EleLen, "w:right"))
                {
                    if (!begin)
                        return true;
                    SetXmlParaBorder(rtf, 128, 3);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:shd"))
            {   // Paragraph shading.
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out val))
                    {
                        // "pct-" is tested before "pct" because it also starts with "pct".
                        // Example: "pct25" gives 25 times 100, which is 2500, and "pct-25" strips
                        // four characters and also gives 2500. An unknown value keeps the old
                        // shading but still sets ParaMask bit 512.
                        if (strcmpi(val, "clear") == 0) // background color
                            group[lev].ParShading = 0;
                        else if (strcmpi(val, "solid") == 0)    // foreground color
                            group[lev].ParShading = MAX_RTF_GROUPS;
                        else if (val.IndexOf("pct-") == 0)
                            group[lev].ParShading = ToInt(val.Substring(4)) * 100;
                        else if (val.IndexOf("pct") == 0)
                            group[lev].ParShading = ToInt(val.Substring(3)) * 100;
                        group[lev].ParaMask |= 512;
                    }
                    if (XmlAttrib(rtf, "fill", out val))
                    {
                        // fill is parsed by GetXmlHexColor, with white passed as the fallback.
                        group[lev].ParaBkColor = GetXmlHexColor(rtf, val, tc.CLR_WHITE);
                        group[lev].ParaMask |= 1024;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tabs"))
            {   // List of tabs.
                // Bit 128 lets the w:tab children below be read; it is cleared on the closing tag.
                if (begin)
                {
                    group[lev].XmgFlags |= 128;
                    group[lev].ParaMask |= 2048;
                }
                else
                {
                    tc.ResetUintFlag(ref group[lev].XmgFlags, 128);
                }
            }
            else if (True(group[lev].XmgFlags & 128))
            {   // Tab stops in paragraph.
                // Only w:tab is acted on inside w:tabs; any other element is ignored.
                if (XmlCmp(ele, EleLen, "w:tab"))
                {
                    if (!begin)
                        return true;
                    bool bMatching;
                    int count;
                    int j;

                    tabPos = 0;
                    tabType = 0;
                    leaderType = 0;
                    count = group[lev].tab.count;
                    // The tab set holds at most 20 entries. Once it is full, every further w:tab,
                    // a clear included, is ignored.
                    if (count >= 20)
                        return true;
                    bMatching = false;
                    if (XmlAttrib(rtf, "pos", out val))
                        tabPos = ToInt(val);
                    if (XmlAttrib(rtf, "leader", out val))
                    {   // Leader dots
                        // dot, heavy and middleDot share leader 1, hyphen is 2 and underscore is
                        // 4; none and any other value keep 0.
                        if (strcmpi(val, "none") == 0)
                            leaderType = 0;
                        else if (strcmpi(val, "dot") == 0)
                            leaderType = 1;
                        else if (strcmpi(val, "heavy") == 0)
                            leaderType = 1;
                        else if (strcmpi(val, "middleDot") == 0)
                            leaderType = 1;
                        else if (strcmpi(val, "hyphen") == 0)
                            leaderType = 2;
                        else if (strcmpi(val, "underscore") == 0)
                            leaderType = 4;
                    }
                    // A w:tab with no val is ignored entirely. left maps to type 0, right to 1,
                    // center to 2 and decimal to 3; other values keep 0.
                    if (XmlAttrib(rtf, "val", out val))
                    {   // Tab type
                        // A clear removes the first entry with the same position and shifts the
                        // later type, pos and flags entries down one. Example: positions 720, 1440
                        // and 2160 with a clear at 1440 leave 720 and 2160 with count 2. A clear
                        // with no matching position changes nothing.
                        if (strcmpi(val, "clear") == 0)
                        {   // Clear a tab with the same position.
                            if (XmlAttrib(rtf, "pos", out val))
                            {
                                tabPos = ToInt(val);
                                for (j = 0; j < count; j++)
                                {
                                    if (group[lev].tab.pos[j] == tabPos)
                                    {
                                        for (int k = j; k < (count - 1); k++)
                                        {
                                            group[lev].tab.type[k] = group[lev].tab.type[k + 1];
                                            group[lev].tab.pos[k] = group[lev].tab.pos[k + 1];
                                            group[lev].tab.flags[k] = group[lev].tab.flags[k + 1];
                                        }
                                        --(group[lev].tab.count);
                                        break;
                                    }
                                }
                            }
                            return true;
                        }
                        else if (strcmpi(val, "left") == 0)
                            tabType = 0;
                        else if (strcmpi(val, "center") == 0)
                            tabType = 2;
                        else if (strcmpi(val, "right") == 0)
                            tabType = 1;
                        else if (strcmpi(val, "decimal") == 0)
                            tabType = 3;
                    }
                    else
                        return true;
                    if (!bMatching)
                    {
                        // The stop is added through AddXmlTabStop with the parsed position, type
                        // and leader.
                        AddXmlTabStop(rtf, tabPos, tabType, leaderType);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:spacing"))
            {   // Before/after spacing and line spacing.
                if (begin)
                {
                    {
                        // before, after and line are stored as given, and lineRule then
                        // reinterprets line. A lineRule without line works on the SpaceBetween
                        // already in the group.
                        if (XmlAttrib(rtf, "before", out val))
                            group[lev].SpaceBefore = ToInt(val);
                        if (XmlAttrib(rtf, "after", out val))
                            group[lev].SpaceAfter = ToInt(val);
                        if (XmlAttrib(rtf, "line", out val))
                            group[lev].SpaceBetween = ToInt(val);
                        if (XmlAttrib(rtf, "lineRule", out val))
                        {
                            if (strcmpi(val, "exact") == 0)
                                group[lev].SpaceBetween = -group[lev].SpaceBetween;
                            else if (strcmpi(val, "auto") == 0)
                            {
                                // auto turns line into a percentage above single spacing, stores
                                // it in LineSpacing and zeroes SpaceBetween. A value equal to
                                // FRAME_BORDER instead sets flags bit 4 with LineSpacing 0.
                                // Examples: 360 gives (360-240)*100/240 = 50, 480 gives 100 and
                                // 240 gives 0. A zero or negative line leaves LineSpacing
                                // unchanged.
                                if (group[lev].SpaceBetween == FRAME_BORDER)
                                {
                                    group[lev].flags |= 4;
                                    group[lev].LineSpacing = 0;
                                }
                                else if (group[lev].SpaceBetween > 0)
                                {   // Auto line spacing: 240 is single spacing, 360 is 150% spacing.
                                    group[lev].LineSpacing = MulDiv(group[lev].SpaceBetween - 240, 100, 240);
                                    tc.ResetUintFlag(ref group[lev].flags, 4);
                                }
                                group[lev].SpaceBetween = 0;
                            }
                        }
                        group[lev].ParaMask |= 4096;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:ind"))
            {
                if (begin)
                {
                    // Each indent attribute sets its own ParaMask bit. hanging is read after
                    // firstLine and stores the negated value, so hanging 360 gives FirstIndent
                    // -360 and wins when both attributes appear.
                    if (XmlAttrib(rtf, "left", out val))
                    {
                        group[lev].LeftIndent = ToInt(val);
                        group[lev].ParaMask |= 8192;
                    }
                    if (XmlAttrib(rtf, "right", out val))
                    {
                        group[lev].RightIndent = ToInt(val);
                        group[lev].ParaMask |= 262144;
                    }
                    if (XmlAttrib(rtf, "firstLine", out val))
                    {
                        group[lev].FirstIndent = ToInt(val);
                        group[lev].ParaMask |= 524288;
                    }
                    if (XmlAttrib(rtf, "hanging", out val))
                    {
                        group[lev].FirstIndent = -ToInt(val);
                        group[lev].ParaMask |= 524288;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:bidi"))
            {   // Right to left paragraph formatting.
                if (begin)
                {
                    // flow 2 marks right-to-left and 1 left-to-right; the closing w:pPr uses flow
                    // 2 to mirror alignment.
                    if (XmlAttribVal(rtf))
                        group[lev].flow = 2;
                    else
                        group[lev].flow = 1;
                    group[lev].ParaMask |= 65536;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:framePr"))
            {   // Text frame
                if (begin)
                {
                    Boolean bInTextBox;
                    Boolean bInLine;        // inline frame
                    Boolean bNoWidth;
                    Boolean bInheritPos;

                    bInLine = false;
                    bNoWidth = false;
                    // bInheritPos is true when FrmFlags bit 2 was already set on this group and
                    // XmgFlags bit 512 is clear. In that case, missing anchor attributes below
                    // keep the anchor bits already present.
                    bInTextBox = True(group[lev].XmgFlags & 512);
                    bInheritPos = !bInTextBox && True(group[lev].FrmFlags & 2);
                    // FrmFlags bit 2 and gflags bits 192 mark the paragraph as framed; an inline
                    // frame clears them again at the end.
                    group[lev].FrmFlags |= 2;
                    group[lev].gflags |= 192;

                    if (XmlAttrib(rtf, "x", out val))
                        group[lev].ParaFrameInfo.x = ToInt(val);
                    // center and right set FrmFlags bits 8 and 4; left sets x to 0, overriding an
                    // x attribute read just above.
                    if (XmlAttrib(rtf, "xAlign", out val))
                    {
                        if (strcmpi(val, "center") == 0)
                            group[lev].FrmFlags |= 8;
                        else if (strcmpi(val, "right") == 0)
                            group[lev].FrmFlags |= 4;
                        else if (strcmpi(val, "left") == 0)
                            group[lev].ParaFrameInfo.x = 0;
                    }
                    if (XmlAttrib(rtf, "y", out val))
                        group[lev].ParaFrameInfo.y = ToInt(val);
                    if (XmlAttrib(rtf, "yAlign", out val))
                    {
                        // top sets y to 0 and, unless bit 32 (vAnchor page) is already set, the
                        // margin bit 64. center sets bit 33554432, bottom sets FrmFlags2 bit 16,
                        // and inline is applied after all attributes are read.
                        if (strcmpi(val, "top") == 0)
                        {
                            group[lev].ParaFrameInfo.y = 0;
                            if (False(group[lev].FrmFlags & 32))
                                group[lev].FrmFlags |= 64;
                        }
                        else if (strcmpi(val, "center") == 0)
                            group[lev].FrmFlags |= 33554432;
                        else if (strcmpi(val, "bottom") == 0)
                            group[lev].FrmFlags2 |= 16;
                        else if (strcmpi(val, "inline") == 0)
                        {
                            bInLine = true;
                        }
                    }
                    if (XmlAttrib(rtf, "w", out val))
                    {
                        group[lev].ParaFrameInfo.width = ToInt(val);
                        // A width of 0 is remembered so that any wrap value later sets 8192, the
                        // same bit that none and notBeside set.
                        if (group[lev].ParaFrameInfo.width == 0)
                            bNoWidth = true;
                    }
                    if (XmlAttrib(rtf, "h", out val))
                    {
                        int n;
                        n = ToInt(val);
                        // The height is stored as its absolute value; a negative h sets FrmFlags
                        // bit 67108864, as hRule exact does.
                        group[lev].ParaFrameInfo.height = System.Math.Abs(n);
                        if (n < 0)
                            group[lev].FrmFlags |= 67108864;
                    }
                    if (XmlAttrib(rtf, "hRule", out val))
                    {
                        if (strcmpi(val, "exact") == 0)
                            group[lev].FrmFlags |= 67108864;
                    }
                    if (XmlAttrib(rtf, "hSpace", out val))
                    {   // Horizontal text keep distance
                        group[lev].ParaFrameInfo.DistFromTextLeft = ToInt(val);
                        group[lev].ParaFrameInfo.DistFromTextRight = ToInt(val);
                    }
                    if (XmlAttrib(rtf, "wrap", out val))
                    {
                        // through sets 16384, none and notBeside set 8192, and other values set
                        // nothing unless the width was 0.
                        if (bNoWidth)
                            group[lev].FrmFlags |= 8192;
                        else if (strcmpi(val, "through") == 0)
                            group[lev].FrmFlags |= 16384;
                        else if (strcmpi(val, "none") == 0)
                            group[lev].FrmFlags |= 8192;
                        else if (strcmpi(val, "notBeside") == 0)
                            group[lev].FrmFlags |= 8192;
                    }
                    if (XmlAttrib(rtf, "vAnchor", out val))
                    {
                        // Bits 32 and 64 are both cleared before page or margin is applied, so any
                        // other value leaves neither set. Without vAnchor, a frame that does not
                        // inherit its position gets the margin bit 64.
                        tc.ResetUintFlag(ref group[lev].FrmFlags, 96);
                        if (strcmpi(val, "page") == 0)
                            group[lev].FrmFlags |= 32;
                        else if (strcmpi(val, "margin") == 0)
                            group[lev].FrmFlags |= 64;
                    }
                    else
                    {
                        if (bInTextBox || !bInheritPos)
                        {
                            tc.ResetUintFlag(ref group[lev].FrmFlags, 96);
                            group[lev].FrmFlags |= 64;
                        }
                    }
                    if (XmlAttrib(rtf, "hAnchor", out val))
                    {
                        // 1610612737 covers bit 1 plus bits 536870912 and 1073741824. text sets
                        // 1073741824, and page sets bit 1 and records this level in HPageGroup.
                        // Without hAnchor, a non-inherited frame defaults to bit 1, and HPageGroup
                        // is set to this level either way.
                        tc.ResetUintFlag(ref group[lev].FrmFlags, 1610612737);
                        if (strcmpi(val, "text") == 0)
                            group[lev].FrmFlags |= 1073741824;
                        else if (strcmpi(val, "page") == 0)
                        {
                            group[lev].FrmFlags |= 1;
                            group[lev].HPageGroup = lev;
                        }
                    }
                    else
                    {
                        if (bInTextBox || !bInheritPos)
                        {
                            tc.ResetUintFlag(ref group[lev].FrmFlags, 1610612737);
                            group[lev].FrmFlags |= 1;
                        }
                        group[lev].HPageGroup = lev;
                    }
                    // An inline frame clears FrmFlags bits 2, 32 and 64 and gflags bits 192 set
                    // above, and resets y, which undoes the frame marking and vertical anchor.
                    // ParaMask bit 1048576 is still set.
                    if (bInLine)
                    {
                        tc.ResetUintFlag(ref group[lev].FrmFlags, 98);
                        tc.ResetUintFlag(ref group[lev].gflags, 192);
                        group[lev].ParaFrameInfo.y = 0;
                    }
                    group[lev].ParaMask |= 1048576;
                }
            }
            // Unmatched elements, and the closing tags of most elements, end here with no change.
            return true;
        }
    }
}

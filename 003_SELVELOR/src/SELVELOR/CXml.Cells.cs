using System;
namespace SELVELOR
{
    internal partial class CXml : COp
    {
        //-------------------------------------------------------------------------
        // A table cell in XML ends with a new paragraph.
        // NOTE: There must be a new paragraph at the end of the cell. This makes
        // the cell length one greater than the visible text in the cell.
        // This new paragraph is found in the TEXT buffer and SET width the cell EOF
        // flag. This action prevents a text length mismatch error. Without this
        // action, the last paragraph of the cell does not have the TABLE_PARA or
        // N_TABLE_ROW flag.
        //-------------------------------------------------------------------------
        internal bool DoXmlCell(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // grp and lvl cache the group stack and the current level; lvl is refreshed after a
            // w:p push below, so the later flag writes land on the new level.
            tc.StrRtfGroup[] grp = rtf.group;
            int lvl = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:tc"))
            {
                // prev is the last text line already written, which may belong to this cell or to
                // an earlier one.
                int prev = rtf.TextLine;

                if (e.RtfCurCellId > 0)
                {
                    bool paused = false;

                    if (prev >= 0 && e.text[prev].cid == e.RtfCurCellId && e.text[prev].len > 0)
                    {
                        int n = (int)e.text[prev].len - 1;
                        char[] buf = e.text[prev].txt;

                        if (buf[n] == e.ParaChar)
                        {
                            buf[n] = '\u0013';
                            e.text[prev].flags |= 1;

                            // tabw is allocated on demand, and bit 16 of its type is set only if
                            // tabw exists after the allocation call.
                            if (False(e.text[prev].tabw))
                            {
                                AllocTabw(prev);
                            }

                            if (True(e.text[prev].tabw))
                            {
                                e.text[prev].tabw.type |= 16;
                            }

                            paused = true;
                        }
                    }
                    // Otherwise the cell end is written as a new character. The paragraph font is
                    // restored from PrevParaFontId and XmgFlags bit 256 is set before the buffer
                    // is sent, and a failed send aborts with false.
                    if (!paused)
                    {
                        rtf.OutBuf += new string('\u0013', 1);
                        rtf.OutBufLen++;
                        grp[lvl].ParaFontId = grp[lvl].PrevParaFontId;
                        grp[lvl].XmgFlags |= 256;

                        if (!SendRtfText(rtf))
                        {
                            return false;
                        }
                    }
                    // Cell flag 4 comes from w:hMerge through CellFlags, copied in the w:p/w:tbl
                    // branch below. PrevCell is read before MergeRtfColCells and then becomes both
                    // the current and the last cell id, so the next cell continues from the one
                    // before the merged cell.
                    if (True(e.cell[e.RtfCurCellId].flags & 4))
                    {
                        int prev_cell = e.cell[e.RtfCurCellId].PrevCell;
                        MergeRtfColCells(rtf, e.RtfCurCellId);
                        e.RtfCurCellId = e.RtfLastCellX = prev_cell;
                    }
                }
                // The level is lowered only when above zero, so an unbalanced close cannot drive
                // it negative; CheckXmlGroupEnd is then told that a TableCell ended.
                if (rtf.GroupLevel > 0) rtf.GroupLevel--;
                CheckXmlGroupEnd(rtf, 0, 64, "TableCell");
                return true;
            }

            // While XmgFlags bit 2048 is set, begin elements are ignored here and the property
            // routing at the end is skipped too.
            if (True(grp[lvl].XmgFlags & 2048))
            {
            }
            else if (XmlCmp(ele, EleLen, "w:p")
                     || XmlCmp(ele, EleLen, "w:tbl"))
            {
                if (begin)
                {
                    // A cell is created only once per group, at its first w:p or w:tbl. Because
                    // w:tcPr precedes the cell content in WordprocessingML, the span, border and
                    // merge values gathered from it are already in grp[lvl]. Only CellFlags bits
                    // 16 and 4 are carried across to the cell.
                    if (grp[lvl].CellId == 0)
                    {
                        CreateRtfCell(rtf, grp, lvl);
                        grp[lvl].CellId = e.RtfCurCellId;
                        e.cell[e.RtfCurCellId].ColSpan = grp[lvl].ColSpan;
                        e.cell[e.RtfCurCellId].RowSpan = grp[lvl].RowSpan;
                        e.cell[e.RtfCurCellId].border = grp[lvl].CellBorder;

                        if (True(grp[lvl].CellFlags & 16))
                        {
                            e.cell[e.RtfCurCellId].flags |= 16;
                        }
                        if (True(grp[lvl].CellFlags & 4))
                        {
                            e.cell[e.RtfCurCellId].flags |= 4;
                        }
                    }
                    if (XmlCmp(ele, EleLen, "w:p"))
                    {
                        // Each paragraph gets its own level, copied from the cell's level, so
                        // paragraph settings don't flow back into the cell group. At
                        // MAX_RTF_GROUPS no level is pushed, and the flags are set on the cell
                        // level itself.
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS)
                        {
                            rtf.GroupLevel++;
                            grp[rtf.GroupLevel] =
                                grp[rtf.GroupLevel - 1].Copy();
                            lvl = rtf.GroupLevel;
                        }
                        grp[lvl].XmgFlags |= 2;
                        grp[lvl].XmgFlags2 |= 32;
                    }
                    else
                    {
                        // A nested w:tbl starts a table through BeginXmlTable instead of opening a
                        // paragraph level.
                        BeginXmlTable(rtf);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tcPr"))
            {
                if (begin)
                {
                    // This bit routes every following element to DoXmlCellProp, including the
                    // closing w:tcPr, where DoXmlCellProp clears it again.
                    grp[lvl].XmgFlags2 |= 8192;
                }
            }
            // The check runs after the branches, so the w:tcPr begin element itself is passed on
            // as well; DoXmlCellProp takes no action for it.
            if (!True(grp[lvl].XmgFlags & 2048) && True(grp[lvl].XmgFlags2 & 8192))
            {
                return DoXmlCellProp(rtf, begin, ele, EleLen);
            }
            return true;
        }
        //---------------------------------------------------------------------
        // Do the properties for a table cell.
        //---------------------------------------------------------------------
        internal bool DoXmlCellProp(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            tc.StrRtfGroup[] grp = rtf.group;
            int lvl = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:tcPr"))
            {//w:tcPr</w:tcPr
                // At the close of w:tcPr, each padding set explicitly on a side that has a border
                // is raised to at least that border's width. BorderWidth slots 4 to 7 are top,
                // bottom, left and right, as assigned in the tcBorders branch. Example: a left
                // padding of 20 with a left border of sz 12 (30 twips) becomes 30.
                if (True(grp[lvl].CellBorder & 1)
                    && True(grp[lvl].ClPadFlags & 1)
                    && grp[lvl].ClTopPad < grp[lvl].BorderWidth[4])
                {
                    grp[lvl].ClTopPad = grp[lvl].BorderWidth[4];
                }
                if (True(grp[lvl].CellBorder & 2)
                    && True(grp[lvl].ClPadFlags & 2)
                    && grp[lvl].ClBotPad < grp[lvl].BorderWidth[5])
                {
                    grp[lvl].ClBotPad = grp[lvl].BorderWidth[5];
                }
                if (True(grp[lvl].CellBorder & 4)
                    && True(grp[lvl].ClPadFlags & 4)
                    && grp[lvl].ClLeftPad < grp[lvl].BorderWidth[6])
                {
                    grp[lvl].ClLeftPad = grp[lvl].BorderWidth[6];
                }
                if (True(grp[lvl].CellBorder & 8)
                    && True(grp[lvl].ClPadFlags & 8)
                    && grp[lvl].ClRightPad < grp[lvl].BorderWidth[7])
                {
                    grp[lvl].ClRightPad = grp[lvl].BorderWidth[7];
                }
                // With XmgFlags2 bit 32768 set, the cell properties of the current table style
                // item are applied after the element's own ones.
                if (True(grp[lvl].XmgFlags2 & 32768))
                {
                    SetXmlTableStyleCellProp(rtf, ref e.TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem], false);
                }
                // Clearing bit 8192 ends the routing that DoXmlCell started.
                tc.ResetUintFlag(ref grp[lvl].XmgFlags2, 8192);
                return true;
            }
            if (True(grp[lvl].XmgFlags & 2048))
            {
                // ignore the element
            }
            else if (XmlCmp(ele, EleLen, "w:tcW"))
            {// <w:tcW w:w="3126" w:type="dxa" />
                if (begin)
                {
                    int w = 0;
                    int r = grp[lvl].RowGroup;

                    // r is the row's group level, which holds the grid cursor. The width is read
                    // only when CurGridCol is beyond TotalGridColWidth; otherwise the element
                    // leaves the group unchanged.
                    if (grp[r].CurGridCol > grp[r].TotalGridColWidth)
                    {
                        string s2;
                        if (XmlAttrib(rtf, "w", out s2))
                        {
                            grp[lvl].clwWidth = w = ToInt(s2);
                        }
                        // dxa maps to 3, auto to 1, pct to 2 and anything else to 0, and a missing
                        // type is treated as dxa.
                        if (XmlAttrib(rtf, "type", out s2))
                        {
                            if (strcmpi(s2, "dxa") == 0)
                            {
                                grp[lvl].clftsWidth = 3;
                            }
                            else if (strcmpi(s2, "auto") == 0)
                            {
                                grp[lvl].clftsWidth = 1;
                            }
                            else if (strcmpi(s2, "pct") == 0)
                            {
                                grp[lvl].clftsWidth = 2;
                            }
                            else
                            {
                                grp[lvl].clftsWidth = 0;
                            }
                        }
                        else
                        {
                            grp[lvl].clftsWidth = 3;
                        }
                        grp[lvl].CellMask |= 1;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:cnfStyle"))
            {// <w:cnfStyle w:firstRow="1" w:lastRow="0" w:firstColumn="0" w:lastColumn="0" w:oddVBand="0" w:evenVBand="0" w:oddHBand="0" w:evenHBand="0" w:firstRowFirstColumn="0" w:firstRowLastColumn="0" w:lastRowFirstColumn="0" w:lastRowLastColumn="0"
                // Only a val attribute is used, and its value is passed to ApplyXmlTableStyle; the
                // per-flag attribute form shown above carries no val and is skipped.
                if (begin && XmlAttrib(rtf, "val", out string s))
                {
                    ApplyXmlTableStyle(rtf, s, 7);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:gridSpan"))
            {// <w:gridSpan w:val="3" />
                if (begin)
                {
                    int r = grp[lvl].RowGroup;
                    int col_span = 0;
                    int curcol = grp[r].CurGridCol;

                    if (XmlAttrib(rtf, "val", out string s2))
                    {
                        col_span = ToInt(s2);
                    }

                    // Each column after the first in the span adds its grid width to rtf.IntParam
                    // while the index is inside the grid, and every spanned column advances the
                    // cursor. Example: val=3 at curcol 2 adds GridColWidth[2] and [3] and leaves
                    // CurGridCol at 4. A span of 0 or 1 adds nothing.
                    for (int n = 1; n < col_span; n++)
                    {
                        if (curcol < grp[r].TotalGridColWidth)
                        {
                            rtf.IntParam += grp[r].GridColWidth[curcol];
                        }
                        ++curcol;
                    }
                    grp[lvl].ColSpan = col_span;
                    grp[r].CurGridCol = curcol;
                    grp[lvl].CellMask |= 4;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tcMar"))
            {// <w:tcMar> ... </w:tcMar>
                if (begin)
                {
                    // XmgFlags2 bit 2048 makes the following w:top, w:bottom, w:left and w:right
                    // be read as padding rather than borders. ClPadFlags restarts empty, so only
                    // sides given here count in the border check at the close of w:tcPr.
                    grp[lvl].XmgFlags2 |= 2048;
                    grp[lvl].CellMask |= 512;
                    grp[lvl].ClTopPad = grp[lvl].ClBotPad = grp[lvl].ClLeftPad = grp[lvl].ClRightPad = -1; // to inherit the row padding
                    grp[lvl].ClPadFlags = 0;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[lvl].XmgFlags2, 2048);
                }
            }
            else if (True(grp[lvl].XmgFlags2 & 2048)
                     && (XmlCmp(ele, EleLen, "w:top")
                      || XmlCmp(ele, EleLen, "w:bottom")
                      || XmlCmp(ele, EleLen, "w:left")
                      || XmlCmp(ele, EleLen, "w:right")))
            {
                if (!begin) return true;
                // w:top, bottom, left, right
                // Cell padding in twips.
                //<w:tcW w:w="1379" w:type="dxa" />
                //<w:tcMar>
                //	<w:top w:w="0" w:type="dxa" />
                //	<w:left w:w="98" w:type="dxa" />
                //	<w:bottom w:w="0" w:type="dxa" />
                //	<w:right w:w="98" w:type="dxa" />
                //</w:tcMar>

                int padding = -1;
                bool is_twips = false;
                if (XmlAttrib(rtf, "w", out string s))
                {
                    padding = ToInt(s);
                }
                if (XmlAttrib(rtf, "type", out s))
                {
                    if (strcmpi(s, "dxa") == 0)
                    {
                        is_twips = true;
                    }
                }
                // Only a positive dxa width is stored. A zero width or any other type leaves that
                // side at -1, with its ClPadFlags bit clear.
                if (padding <= 0 || !is_twips)
                {
                    return true;
                }
                if (XmlCmp(ele, EleLen, "w:top"))
                {
                    grp[lvl].ClTopPad = padding;
                    grp[lvl].ClPadFlags |= 1;
                }
                else if (XmlCmp(ele, EleLen, "w:bottom"))
                {
                    grp[lvl].ClBotPad = padding;
                    grp[lvl].ClPadFlags |= 2;
                }
                else if (XmlCmp(ele, EleLen, "w:left"))
                {
                    grp[lvl].ClLeftPad = padding;
                    grp[lvl].ClPadFlags |= 4;
                }
                else
                {
                    grp[lvl].ClRightPad = padding;
                    grp[lvl].ClPadFlags |= 8;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tcBorders"))
            {
                if (begin)
                {
                    grp[lvl].XmgFlags2 |= 16384;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[lvl].XmgFlags2, 16384);
                }
                // Bit 8 of CellMask is set on both the open and the close of w:tcBorders.
                grp[lvl].CellMask |= 8;
            }
            else if (True(grp[lvl].XmgFlags2 & 16384)
                     && (XmlCmp(ele, EleLen, "w:top")
                      || XmlCmp(ele, EleLen, "w:bottom")
                      || XmlCmp(ele, EleLen, "w:left")
                      || XmlCmp(ele, EleLen, "w:right")))
            {
                if (!begin) return true;
                //<w:tcBorders>
                //	<w:top w:val="nil" />
                //	<w:left w:val="nil" />
                //	<w:bottom w:val="nil" />
                //	<w:right w:val="nil" />
                //</w:tcBorders>
                // w:sz width 1/8 pt
                // w:val: nil
                // w:color: hex

                int b = 0;
                int bw = 0;
                // b is the side's CellBorder bit, and bw is its slot in BorderWidth and
                // BorderColor.
                if (XmlCmp(ele, EleLen, "w:top"))
                {
                    b = 1;
                    grp[lvl].CellBorder |= 1;
                    bw = 4;
                }
                else if (XmlCmp(ele, EleLen, "w:bottom"))
                {
                    b = 2;
                    grp[lvl].CellBorder |= 2;
                    bw = 5;
                }
                else if (XmlCmp(ele, EleLen, "w:left"))
                {
                    b = 4;
                    grp[lvl].CellBorder |= 4;
                    bw = 6;
                }
                else
                {
                    b = 8;
                    grp[lvl].CellBorder |= 8;
                    bw = 7;
                }

                if (XmlAttrib(rtf, "sz", out string s))
                {
                    // sz is in eighths of a point and is turned into twips (20 per point) with
                    // integer division. For example, sz=4 gives 10 and sz=3 gives 7.
                    grp[lvl].BorderWidth[bw] = ToInt(s) * 20 / 8;
                }
                if (XmlAttrib(rtf, "val", out s))
                {
                    // val is read after sz, so nil or none forces the width to 0 whatever sz said.
                    // The CellBorder bit is dropped only when XmgFlags bit 512 is set or the row
                    // has none of its low four border bits; otherwise the bit stays with zero
                    // width.
                    if (strcmpi(s, "nil") == 0 || strcmpi(s, "none") == 0)
                    {
                        grp[lvl].BorderWidth[bw] = 0;

                        if (True(grp[lvl].XmgFlags & 512) || False(grp[lvl].row.border & 15))
                        {
                            tc.ResetUintFlag(ref grp[lvl].CellBorder, b);
                        }
                    }
                }

                // Without a color attribute the side keeps its colour; otherwise it is parsed with
                // CLR_AUTO as the fallback.
                if (!XmlAttrib(rtf, "color", out s)) return true;

                grp[lvl].BorderColor[bw] = GetXmlHexColor(rtf, s, tc.CLR_AUTO);
            }
            else if (XmlCmp(ele, EleLen, "w:shd"))
            {
                //<w:shd w:val="clear" w:color="auto" w:fill="auto" />
                //<w:shd w:val="clear" w:color="auto" w:fill="E5EFFF" />
                //<w:shd w:val="pct30" w:color="auto" w:fill="000000" />
                //<w:shd w:val="clear" w:color="auto" w:fill="3366FF" />
                //<w:shd w:val="clear" w:color="auto" w:fill="BFBFBF" />
                // w:val: clear, solid, pctxx->xx
                // w:color: hex
                // w:fill: hex
                if (!begin) return true;

                if (XmlAttrib(rtf, "fill", out string s2))
                {
                    // fill becomes the pattern background, with white as the fallback, and marks
                    // CellMask bit 32.
                    grp[lvl].CellPatBC = GetXmlHexColor(rtf, s2, tc.CLR_WHITE);
                    grp[lvl].CellMask |= 32;
                }
                if (XmlAttrib(rtf, "val", out string s))
                {
                    if (strcmpi(s, "clear") == 0)
                    {
                        grp[lvl].CellShading = 0;
                    }
                    else if (strcmpi(s, "solid") == 0)
                    {
                        grp[lvl].CellShading = 100;
                    }
                    else if (s.StartsWith("pct-"))
                    {
                        grp[lvl].CellShading = ToInt(s.Substring(4));
                    }
                    else if (s.StartsWith("pct"))
                    {
                        grp[lvl].CellShading = ToInt(s.Substring(3));
                    }
                    grp[lvl].CellMask |= 16;

                    // When there is shading, a non-auto pattern colour and a white or absent fill,
                    // the pattern colour is blended over the background by the shading percent
                    // into one background colour. Shading then drops to 0 and CellMask bit 16 is
                    // cleared, so only the blended fill remains.
                    if (grp[lvl].CellShading > 0
                        && XmlAttrib(rtf, "color", out s2)
                        && strcmpi(s2, "auto") != 0
                        && (IsSameColor(grp[lvl].CellPatBC, tc.CLR_WHITE) || False(grp[lvl].CellMask & 32)))
                    {
                        // use fg for the bg
                        System.Drawing.Color bg = tc.CLR_WHITE;

                        if (True(grp[lvl].CellMask & 32))
                        {
                            bg = grp[lvl].CellPatBC;
                        }
                        grp[lvl].CellPatBC = GetXmlHexColorShading(rtf, s2, tc.CLR_AUTO, grp[lvl].CellShading, bg);
                        grp[lvl].CellMask |= 32;
                        grp[lvl].CellShading = 0;
                        tc.ResetUintFlag(ref grp[lvl].CellMask, 16);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:textDirection"))
            {
                if (begin && XmlAttrib(rtf, "val", out string s))
                {
                    /*
                        <w:textDirection w:val="btLr" />	left-to-right rotated clockwise 90.
                     <w:textDirection w:val="btRl" />		right-to-left rotated clockwise 90.
                     <w:textDirection w:val="tbLr" />		left-to-right rotated clockwise 270.
                     <w:textDirection w:val="tbRl" />		right-to-left rotated clockwise 270
                    */
                    if (strcmpi(s, "btLr") == 0)
                    {
                        // btLr and btRl both give 90, tbLr and tbRl give 270, and any other value
                        // gives 0; CellMask bit 64 is set in each case.
                        grp[lvl].TextAngle = 90;
                    }
                    else if (strcmpi(s, "btRl") == 0)
                    {
                        grp[lvl].TextAngle = 90; // right to left
                    }
                    else if (strcmpi(s, "tbLr") == 0)
                    {
                        grp[lvl].TextAngle = 270;
                    }
                    else if (strcmpi(s, "tbRl") == 0)
                    {
                        grp[lvl].TextAngle = 270; // right to left
                    }
                    else
                    {
                        grp[lvl].TextAngle = 0;
                    }
                    grp[lvl].CellMask |= 64;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:vAlign")) // vertical alignment
            {
                //<w:vAlign w:val="top" />
                //<w:vAlign w:val="center" />
                //<w:vAlign w:val="bottom" />
                if (begin && XmlAttrib(rtf, "val", out string s))
                {
                    // center sets CellFlags bit 4096 and bottom sets bit 8192; any other value,
                    // top included, clears the PAGE_HDR_FTR bits instead.
                    if (strcmpi(s, "center") == 0)
                    {
                        grp[lvl].CellFlags |= 4096;
                    }
                    else if (strcmpi(s, "bottom") == 0)
                    {
                        grp[lvl].CellFlags |= 8192;
                    }
                    else
                    {
                        tc.ResetUintFlag(ref grp[lvl].CellFlags, PAGE_HDR_FTR);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:vMerge"))
            {
                //<w:vMerge w:val="continue" />
                if (begin)
                {
                    string s = "";
                    // A missing val is treated as empty. Any value other than restart, including
                    // empty, marks the cell as continuing a vertical merge; restart leaves both
                    // bits unset.
                    if (!XmlAttrib(rtf, "val", out s))
                    {
                        s = "";
                    }
                    if (strcmpi(s, "restart") != 0)
                    {
                        grp[lvl].CellFlags |= 16;
                        grp[lvl].CellMask |= 128;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:hMerge"))
            {
                //<w:hMerge/>
                if (begin)
                {
                    string s = "";
                    // The rule is the same as for w:vMerge. Bit 4 is copied to the cell when it is
                    // created, and the closing w:tc then merges the cell into the previous one.
                    if (!XmlAttrib(rtf, "val", out s))
                    {
                        s = "";
                    }
                    if (strcmpi(s, "restart") != 0)
                    {
                        grp[lvl].CellFlags |= 4;
                        grp[lvl].CellMask |= 256;
                    }
                }
            }
            // Elements not handled above are accepted without changing any state.
            return true;
        }
    }
}

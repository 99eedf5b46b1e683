/*
 * Converts WordprocessingML table-row and section-property elements into the reader's row,
 * table-style and section state. Each handler is called once when an element starts (begin true)
 * and once when it ends, compares the element name through XmlCmp, and works on the group at
 * rtf.GroupLevel. DoXmlRow handles row ends and cell starts and ends. Once w:tblPrEx or w:trPr
 * opens, DoXmlRow routes later elements to DoXmlRowProp, which edits a copy of a row record and
 * stores it back. DoXmlSectFmt fills rtf.sect from the children of w:sectPr, and for a header or
 * footer reference it pushes a group and reads the referenced part. Nested modes such as cell
 * margins, table borders and page borders are group flag bits that are set on begin and cleared on
 * end, so child elements are read correctly only inside their parent.
 */
using System;

namespace SELVELOR
{
    internal partial class CXml : COp
    {
        /// <summary>
        /// Called for each element start and end inside a table row. It returns false only when
        /// flushing text at the end of the row fails. The end of w:tr is handled first and
        /// unconditionally; while bit 2048 of XmgFlags is set, every other element is ignored.
        /// </summary>
        internal bool DoXmlRow(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // grp aliases rtf.group and level is captured once, so the later decrement of
            // rtf.GroupLevel doesn't change which group these writes hit.
            tc.StrRtfGroup[] grp = rtf.group;
            int level = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:tr"))
            {
                // The row end appends one control character to the output buffer, and OutBufLen is
                // kept in step by hand before the buffer goes to SendRtfText.
                rtf.OutBuf += '\u0012';
                rtf.OutBufLen++;
                // The paragraph font saved in PrevParaFontId is restored for the row-end mark. If
                // it is a valid font index and the document has story ids that differ
                // case-insensitively from that font's, GetStoryFont picks a replacement. An
                // out-of-range id such as -1 is kept as it is.
                grp[level].ParaFontId = grp[level].PrevParaFontId;
                int fid = grp[level].ParaFontId;
                if (fid >= 0 && fid < TotalFonts && rtf.StoryIds != null && rtf.StoryIds.Length > 0)
                    if (strcmpi(TerFont[fid].StoryIds, rtf.StoryIds) != 0)
                        grp[level].ParaFontId = GetStoryFont(fid, rtf.StoryIds);
                // Bit 256 stays set only while SendRtfText runs; it is cleared again below once
                // the row is finished.
                grp[level].XmgFlags |= 256;

                // A failed flush returns false before any cell width or row state is reset.
                if (!SendRtfText(rtf))
                    return false;

                // RtfCurRowId 0 means there is no row to fix up. The cells form a linked list
                // through NextCell that ends at id 0.
                if (RtfCurRowId > 0)
                {
                    // The first pass counts the cells and notes whether any has zero width. A
                    // zero-width cell is itself counted, so cellCount is at least 1 whenever the
                    // second pass divides by it.
                    int cellId, cellCount = 0;
                    bool hasZeroWidth = false;
                    cellId = TableRow[RtfCurRowId].FirstCell;
                    while (cellId > 0)
                    {
                        if (cell[cellId].width == 0)
                            hasZeroWidth = true;
                        cellCount++;
                        cellId = cell[cellId].NextCell;
                    }
                    if (hasZeroWidth)
                    {
                        cellId = TableRow[RtfCurRowId].FirstCell;
                        while (cellId > 0)
                        {
                            // With a positive fixed row width, every cell gets an equal share by
                            // integer division, whether or not its own width was zero: FixWidth
                            // 9000 over 3 cells gives 3000 each, and 10000 over 3 gives 3333. A
                            // zero or negative FixWidth (a percentage from w:tblW) falls through
                            // to the per-cell default instead.
                            if (TableRow[RtfCurRowId].FixWidth > 0)
                                cell[cellId].width = TableRow[RtfCurRowId].FixWidth / cellCount;
                            else if (cell[cellId].width == 0)
                            {
                                // A zero-width cell gets width 720 and flag bits on itself and on
                                // the row. The loop then walks PrevRow from this row back to id 0,
                                // marking this row and each earlier one, and ReformatTable asks
                                // for the table to be laid out again.
                                cell[cellId].width = 720;
                                cell[cellId].flags |= 262152;
                                TableRow[RtfCurRowId].flags |= 524288;

                                int rowId = RtfCurRowId;
                                while (rowId > 0)
                                {
                                    TableRow[rowId].flags |= 67633152;
                                    rowId = TableRow[rowId].PrevRow;
                                }
                                ReformatTable = true;
                            }
                            cellId = cell[cellId].NextCell;
                        }
                    }
                }
                // Row state is cleared only after the width fixes, because they need RtfCurRowId.
                // The next w:tr starts with char id 0, font 0 and no current row.
                grp[level].CharId = 0;
                grp[level].ParaFontId = 0;
                RtfCurRowId = 0;
                tc.ResetUintFlag(ref grp[level].XmgFlags, 256);

                // The pop is guarded so that the level never drops below 0. CheckXmlGroupEnd then
                // runs against the popped level.
                if (rtf.GroupLevel > 0)
                    rtf.GroupLevel--;

                CheckXmlGroupEnd(rtf, 0, 128, "TableRow");
                return true;
            }
            if (!True(grp[level].XmgFlags & 2048))
            {
                // After w:tblPrEx or w:trPr has set bit 1024 of XmgFlags2, every element,
                // including their own end tags, goes to DoXmlRowProp for as long as the bit stays
                // set.
                if (True(grp[level].XmgFlags2 & 1024))
                    return DoXmlRowProp(rtf, begin, ele, EleLen);

                if (XmlCmp(ele, EleLen, "w:tc"))
                {
                    // A cell start hands over to BeginXmlCell. A cell end only pops one group
                    // level, guarded at 0.
                    if (begin)
                        BeginXmlCell(rtf);
                    else if (rtf.GroupLevel > 0)
                        rtf.GroupLevel--;
                }
                else if (XmlCmp(ele, EleLen, "w:tblPrEx"))
                {
                    // Both property containers only raise the routing bit on begin. Their end tags
                    // never reach these branches while the bit is set, because the check above
                    // sends them to DoXmlRowProp.
                    if (begin) grp[level].XmgFlags2 |= 1024;
                }
                else if (XmlCmp(ele, EleLen, "w:trPr"))
                {
                    if (begin) grp[level].XmgFlags2 |= 1024;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads table and row property elements into a row record and returns true in every case.
        /// End tags of w:tblPr, w:tblPrEx and w:trPr close the property block. The only other end
        /// tags that have an effect are those of w:tblCellMar and w:tblBorders, which clear their
        /// nested-mode bits.
        /// </summary>
        internal bool DoXmlRowProp(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            tc.StrRtfGroup[] grp = rtf.group;
            int level = rtf.GroupLevel;
            string sval;

            if (!begin)
            {
                // When a table style item is being built (bit 32768 of XmgFlags2), the RowMask
                // gathered so far is stored on that item before the bits in FFLAG_MASK are
                // cleared.
                if (XmlCmp(ele, EleLen, "w:tblPr") || XmlCmp(ele, EleLen, "w:tblPrEx") ||
                    XmlCmp(ele, EleLen, "w:trPr"))
                {
                    if (True(grp[level].XmgFlags2 & 32768))
                        TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem].RowMask = grp[level].RowMask;
                    tc.ResetUintFlag(ref grp[level].XmgFlags2, FFLAG_MASK);
                    return true;
                }
            }

            // Bit 2048 of XmgFlags suppresses all other row properties. It is checked after the
            // closing tags so that a property block can still be ended.
            if (True(grp[level].XmgFlags & 2048))
                return true;

            // The row record comes from a target chosen by XmgFlags2. Bit 512 selects the group's
            // own row, bit 32768 selects the current table-style item's row, and otherwise the
            // record is TableRow at the group's RowId. The same test at the end writes the edited
            // record back, so the two selections must stay identical.
            tc.StrTableRow tr;
            int rid;
            if (True(grp[level].XmgFlags2 & 512))
                tr = grp[level].row.Copy();
            else if (True(grp[level].XmgFlags2 & 32768))
                tr = TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem].TblRow.Copy();
            else
            {
                rid = grp[level].RowId;
                tr = TableRow[rid].Copy();
            }

            // Every element except w:tblStyle is handled in this branch; w:tblStyle is handled in
            // the else branch near the end.
            if (!XmlCmp(ele, EleLen, "w:tblStyle"))
            {
                if (XmlCmp(ele, EleLen, "w:cnfStyle"))
                {
                    // ApplyXmlTableStyle2 receives the cnfStyle value and the row by reference, so
                    // its edits land in tr and are saved with the rest.
                    if (begin && XmlAttrib(rtf, "val", out sval))
                        ApplyXmlTableStyle2(rtf, sval, ref tr, 15);
                }
                else if (XmlCmp(ele, EleLen, "w:gridBefore"))
                {
                    // gridBefore sets the group's current grid column directly from its value and
                    // sets no RowMask bit.
                    if (begin && XmlAttrib(rtf, "val", out sval))
                        grp[level].CurGridCol = ToInt(sval);
                }
                else if (XmlCmp(ele, EleLen, "w:tblW"))
                {
                    if (begin)
                    {
                        // A missing w gives 0. Type dxa, or no type at all, stores w as it is.
                        // Type pct stores minus w divided by 50 with integer division, so w 5000
                        // gives -100 and w 2500 gives -50, and a negative FixWidth therefore holds
                        // a percentage. Any other type, such as auto or nil, stores 0.
                        int val = 0;
                        if (XmlAttrib(rtf, "w", out sval))
                            val = ToInt(sval);

                        if (XmlAttrib(rtf, "type", out sval)) // Auto pct dxa nil
                        {
                            if (strcmpi(sval, "dxa") == 0)
                                tr.FixWidth = val;
                            else if (strcmpi(sval, "pct") == 0)
                                tr.FixWidth = -(val / 50);
                            else
                                tr.FixWidth = 0;
                        }
                        else
                            tr.FixWidth = val;

                        // RowMask records which row properties were present; bit 0x01 is the table
                        // width.
                        grp[level].RowMask |= 0x01;

                        // If a w:tblpPr read earlier in this group turned on floating mode (bit
                        // 8388608), a positive fixed width also becomes the floating shape's
                        // width. A percentage or zero leaves the shape width unchanged.
                        if (True(grp[level].XmgFlags2 & 8388608) && tr.FixWidth > 0)
                            grp[level].XmlShape.width = tr.FixWidth;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblInd"))
                {
                    if (begin)
                    {
                        // The indent takes w for type dxa or no type, and 0 for type auto. Any
                        // other type leaves the previous indent in place, but RowMask 0x10 is
                        // still set.
                        int val = 0;
                        if (XmlAttrib(rtf, "w", out sval))
                            val = ToInt(sval);

                        if (XmlAttrib(rtf, "type", out sval)) // Auto pct dxa nil
                        {
                            if (strcmpi(sval, "dxa") == 0)
                                tr.indent = val;
                            else if (strcmpi(sval, "auto") == 0)
                                tr.indent = 0;
                        }
                        else
                            tr.indent = val;
                        grp[level].RowMask |= 0x10;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:trHeight"))
                {
                    if (begin)
                    {
                        // The height value is read first and hRule then adjusts it. exact negates
                        // it, so val 400 becomes -400; auto sets 0; atLeast or a missing rule
                        // keeps 400. Without a val attribute, hRule acts on whatever MinHeight the
                        // record already had.
                        if (XmlAttrib(rtf, "val", out sval))
                            tr.MinHeight = ToInt(sval);

                        if (XmlAttrib(rtf, "hRule", out sval)) // auto exact atLeast
                        {
                            if (strcmpi(sval, "exact") == 0)
                                tr.MinHeight = -tr.MinHeight;
                            else if (strcmpi(sval, "auto") == 0)
                                tr.MinHeight = 0;
                        }
                        grp[level].RowMask |= 0x200;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:jc"))
                {
                    if (begin)
                    {
                        // The alignment bits in mask 2051 are cleared first so that only one
                        // alignment survives. center sets 1 and right sets 2; left, start, end or
                        // a missing val leave the bits clear.
                        if (XmlAttrib(rtf, "val", out sval))
                        {
                            // start left end right center
                            tc.ResetUintFlag(ref tr.flags, 2051);
                            if (strcmpi(sval, "center") == 0)
                                tr.flags |= 1;
                            else if (strcmpi(sval, "right") == 0)
                                tr.flags |= 2;
                        }
                        else
                            tc.ResetUintFlag(ref tr.flags, 2051);
                        grp[level].RowMask |= 0x08;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblLayout"))
                {
                    if (begin && XmlAttrib(rtf, "type", out sval))
                    {
                        // Only auto sets bit 524288, and other layout types don't clear it.
                        // RowMask 0x04 is set whenever a type attribute is present.
                        if (strcmpi(sval, "auto") == 0)
                            tr.flags |= 524288;
                        grp[level].RowMask |= 0x04;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblHeader")) // TRUE FALSE
                {
                    if (begin)
                    {
                        // Only the presence of the element is used here and for w:cantSplit; no
                        // val attribute is read.
                        tr.flags |= 4;
                        grp[level].RowMask |= 0x40;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:cantSplit")) // TRUE FALSE
                {
                    if (begin)
                    {
                        tr.flags |= 8192;
                        grp[level].RowMask |= 0x80;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:bidiVisual"))
                {
                    if (begin)
                    {
                        // bidiVisual sets the row flow to 0x02, the same value that w:bidi gives a
                        // section.
                        tr.flow = 0x02;
                        grp[level].RowMask |= 0x100;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblCellMar"))
                {
                    // Bit 2048 of XmgFlags2 is held from the start to the end of w:tblCellMar, so
                    // that its w:left child is read as a cell margin. RowMask 0x02 is set on both
                    // tags.
                    if (begin)
                        grp[level].XmgFlags2 |= 2048;
                    else
                        tc.ResetUintFlag(ref grp[level].XmgFlags2, 2048);
                    grp[level].RowMask |= 0x02;
                }
                else if (XmlCmp(ele, EleLen, "w:left") && True(grp[level].XmgFlags2 & 2048)) // dxa, dct
                {
                    // default only for uniform
                    if (begin)
                    {
                        // The left margin is taken from w only when the type is dxa or missing;
                        // other types leave CellMargin as it was. Other margin sides are not read
                        // as margins.
                        int val = 0;
                        if (XmlAttrib(rtf, "w", out sval))
                            val = ToInt(sval);
                        if (XmlAttrib(rtf, "type", out sval))
                        {
                            if (strcmpi(sval, "dxa") == 0)
                                tr.CellMargin = val;
                        }
                        else
                            tr.CellMargin = val;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblBorders")) // left bottom right top ...
                {
                    // Bit 16384 marks the inside of w:tblBorders, so the side names below are read
                    // as table borders. A w:left while cell-margin mode is on is matched first by
                    // the branch above.
                    if (begin)
                        grp[level].XmgFlags2 |= 16384;
                    else
                        tc.ResetUintFlag(ref grp[level].XmgFlags2, 16384);
                    grp[level].RowMask |= 0x20;
                }
                else if (True(grp[level].XmgFlags2 & 16384) &&
                    (XmlCmp(ele, EleLen, "w:left") || XmlCmp(ele, EleLen, "w:right") ||
                    XmlCmp(ele, EleLen, "w:top") || XmlCmp(ele, EleLen, "w:bottom") ||
                    XmlCmp(ele, EleLen, "w:insideH") || XmlCmp(ele, EleLen, "w:insideV")))
                {
                    if (begin)
                    {
                        // Each side sets one bit in tr.border and picks a slot in BorderWidth and
                        // BorderColor: top 0, bottom 1, left 2, right 3, insideV 4 (the final
                        // else) and insideH 5.
                        int borderIdx = 0;
                        if (XmlCmp(ele, EleLen, "w:top")) { tr.border |= 0x01; borderIdx = 0; }
                        else if (XmlCmp(ele, EleLen, "w:bottom")) { tr.border |= 0x02; borderIdx = 1; }
                        else if (XmlCmp(ele, EleLen, "w:left")) { tr.border |= 0x04; borderIdx = 2; }
                        else if (XmlCmp(ele, EleLen, "w:right")) { tr.border |= 0x08; borderIdx = 3; }
                        else if (XmlCmp(ele, EleLen, "w:insideH")) { tr.border |= 0x20; borderIdx = 5; }
                        else { tr.border |= 0x10; borderIdx = 4; }
                        // sz is in eighths of a point and is scaled by 20/8 to twips, so sz 4
                        // gives 10 and sz 12 gives 30. A val of nil or none is read after sz and
                        // forces the width back to 0 whatever sz said.
                        if (XmlAttrib(rtf, "sz", out sval))
                            tr.BorderWidth[borderIdx] = ToInt(sval) * 20 / 8;
                        if (XmlAttrib(rtf, "val", out sval))
                            if (strcmpi(sval, "nil") == 0 || strcmpi(sval, "none") == 0)
                                tr.BorderWidth[borderIdx] = 0;
                        if (XmlAttrib(rtf, "color", out sval))
                            tr.BorderColor[borderIdx] = GetXmlHexColor(rtf, sval, tc.CLR_AUTO);
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblpPr"))
                {
                    // A floating table position is taken only at cell level 0 and while bit 128 of
                    // XmgFlags2 is clear. Bit 8388608 then marks the group as floating, which a
                    // later w:tblW uses to size the shape. The shape fields are preset first and
                    // the attributes below override them.
                    if (begin && False(grp[level].XmgFlags2 & 128) && grp[level].CellLevel == 0)
                    {
                        grp[level].XmgFlags2 |= 8388608;
                        grp[level].XmlShape.ShapeType = 202;
                        grp[level].XmlShape.flags = 160;
                        grp[level].XmlShape.flags |= 16;
                        grp[level].XmlShape.flags2 |= 1024 | 262144;
                        grp[level].XmlShape.FillPattern = 0; // NOT allow any background fill 
                        grp[level].XmlShape.BorderMargin = 0;
                        grp[level].HPageGroup = level;  // belong to current group, before pop table group

                        // The distances from text are stored unconverted; a missing attribute
                        // leaves the field as it was.
                        if (XmlAttrib(rtf, "leftFromText", out sval))
                            grp[level].XmlShape.DistFromTextLeft = ToInt(sval);
                        if (XmlAttrib(rtf, "rightFromText", out sval))
                            grp[level].XmlShape.DistFromTextRight = ToInt(sval);
                        if (XmlAttrib(rtf, "vertAnchor", out sval)) // page margin text
                        {
                            // Each anchor clears its own mask before setting one bit. An
                            // unrecognised vertAnchor value therefore leaves none of 32, 64 or
                            // 268435456 set.
                            tc.ResetUintFlag(ref grp[level].XmlShape.flags, 268435552);
                            if (strcmpi(sval, "page") == 0)
                                grp[level].XmlShape.flags |= 32;
                            else if (strcmpi(sval, "margin") == 0)
                                grp[level].XmlShape.flags |= 64;
                            else if (strcmpi(sval, "text") == 0)
                                grp[level].XmlShape.flags |= 268435456;
                        }
                        if (XmlAttrib(rtf, "horzAnchor", out sval)) // page text
                        {
                            tc.ResetUintFlag(ref grp[level].XmlShape.flags, 1610612737);
                            if (strcmpi(sval, "page") == 0)
                                grp[level].XmlShape.flags |= 1;
                            else if (strcmpi(sval, "text") == 0)
                                grp[level].XmlShape.flags |= 1073741824;
                        }
                        // The tblpX and tblpY offsets are stored unconverted.
                        if (XmlAttrib(rtf, "tblpX", out sval))
                            grp[level].XmlShape.x = ToInt(sval);
                        if (XmlAttrib(rtf, "tblpY", out sval))
                            grp[level].XmlShape.y = ToInt(sval);

                        // tblpXSpec adds bits without clearing any: center sets 8 and right sets
                        // 4, while left, inside and outside add nothing.
                        if (XmlAttrib(rtf, "tblpXSpec", out sval)) // left right center inside outside
                        {
                            if (strcmpi(sval, "center") == 0)
                                grp[level].XmlShape.flags |= 8;
                            else if (strcmpi(sval, "right") == 0)
                                grp[level].XmlShape.flags |= 4;
                        }
                        if (XmlAttrib(rtf, "tblpYSpec", out sval)) // top bottom inside outside 
                        {
                            // A top YSpec pins the paragraph frame's y to 0 and sets FrmFlags 64
                            // unless 32 is already set. center and bottom set other frame bits;
                            // inside and outside set nothing.
                            if (strcmpi(sval, "top") == 0)
                            {
                                grp[level].ParaFrameInfo.y = 0;
                                if (False(grp[level].FrmFlags & 32))
                                    grp[level].FrmFlags |= 64;
                            }
                            else if (strcmpi(sval, "center") == 0) grp[level].FrmFlags |= 33554432;
                            else if (strcmpi(sval, "bottom") == 0) grp[level].FrmFlags2 |= 16;
                        }
                        // Once the shape and frame fields are filled in, DoXmlTextBoxContent is
                        // called with true.
                        DoXmlTextBoxContent(rtf, true);
                    }
                }
            }
            else
            {
                // The style id is matched case-insensitively by a linear search through
                // TotalTblStyles entries. On a match, the group's CurTblStyle is set and the style
                // is applied with an empty cnf value; an unknown id changes nothing.
                if (begin && XmlAttrib(rtf, "val", out sval))
                {
                    int i;
                    for (i = 0; i < TotalTblStyles; i++)
                        if (strcmpi(TblStyle[i].id, sval) == 0)
                            break;
                    if (i < TotalTblStyles)
                    {
                        grp[level].CurTblStyle = i;
                        ApplyXmlTableStyle2(rtf, "", ref tr, 15);
                    }
                }
            }

            // The write-back runs on every path that reaches here, including elements that matched
            // no branch, in which case tr is stored unchanged.
            if (True(grp[level].XmgFlags2 & 512))
                grp[level].row = tr.Copy();
            else if (True(grp[level].XmgFlags2 & 32768))
                TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem].TblRow = tr.Copy();
            else
            {
                rid = grp[level].RowId;
                TableRow[rid] = tr.Copy();
            }

            return true;
        }

        // <w:sectPr>
        //  <w:headerReference w:type="default" r:id="rId7"/>
        //  <w:headerReference w:type="first" r:id="rId8"/>
        //  <w:footerReference w:type="default" r:id="rId9"/>
        //  <w:footerReference w:type="first" r:id="rId10"/>
        //  <w:type w:val="continuous"/>
        //  <w:pgSz w:w="11906" w:h="16838"/>
        //  <w:pgMar w:top="1077" w:right="1797" w:bottom="1440" w:left="1797" w:header="432" w:footer="432" w:gutter="0"/>
        //  <w:paperSrc w:first="15" w:other="15"/>
        //  <w:lnNumType w:countBy="0" w:distance="1" w:restart="newSection"/>
        //  <w:cols w:space="425"/>
        //  <w:docGrid w:type="linesAndChars" w:linePitch="380" w:charSpace="5624"/>
        // </w:sectPr>

        internal bool DoXmlSectFmt(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // Handles each child of w:sectPr on begin and on end, filling rtf.sect, and returns
            // true in every case. Page sizes, margins and column spacing go through TwipsToInches;
            // bins, per-column entries, line pitch and offsets are stored as raw numbers.
            string sval;
            int ival;
            tc.StrRtfGroup[] grp = rtf.group;
            int level = rtf.GroupLevel;
            // ctrlWord stays empty unless a header or footer reference carries a type attribute.
            string ctrlWord = "";

            // The end of w:sectPr only clears bit 4194304 of XmgFlags; the values already stored
            // in rtf.sect stay.
            if (!begin && XmlCmp(ele, EleLen, "w:sectPr"))
            {
                tc.ResetUintFlag(ref grp[level].XmgFlags, 4194304);
                return true;
            }

            if (XmlCmp(ele, EleLen, "w:headerReference") || XmlCmp(ele, EleLen, "w:footerReference"))
            {
                if (begin)
                {
                    // A copy of the current group is pushed when there is room below
                    // MAX_RTF_GROUPS. Without room, the reference is processed in the current
                    // group. In both cases the pop at the end runs whenever GroupLevel is above 0.
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS)
                    {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        level = rtf.GroupLevel;
                    }
                    // The group is reset to default paragraph and font settings and initialised
                    // from style before the control word is applied, and again after it.
                    grp[level].XmgFlags |= 16777216;
                    tc.ResetUintFlag(ref grp[level].XmgFlags, 262144);
                    SetRtfParaDefault(rtf, rtf.group);
                    SetRtfFontDefault(rtf, grp);
                    InitGroupFromStyle(rtf, 0, 2, true);
                    // sect flag 4096 is set only when bit 65536 of rtf.flags1 is on and either
                    // RtfInput is below 2 or bit 32768 of TerFlags3 is on.
                    if (True(rtf.flags1 & 65536))
                        if (RtfInput < 2 || True(TerFlags3 & 32768))
                            rtf.sect.flags |= 4096;

                    // even maps to the l control words, odd to r, first to f, and default or any
                    // other value to plain header or footer. In the sample above, the default and
                    // first headers give header and headerf.
                    if (XmlAttrib(rtf, "type", out sval))
                    {
                        if (XmlCmp(ele, EleLen, "w:headerReference"))
                        {
                            if (strcmpi(sval, "even") == 0) ctrlWord = "headerl";
                            else if (strcmpi(sval, "odd") == 0) ctrlWord = "headerr";
                            else if (strcmpi(sval, "first") == 0) ctrlWord = "headerf";
                            else
                                ctrlWord = "header";
                        }
                        else
                        {
                            if (strcmpi(sval, "even") == 0) ctrlWord = "footerl";
                            else if (strcmpi(sval, "odd") == 0) ctrlWord = "footerr";
                            else if (strcmpi(sval, "first") == 0) ctrlWord = "footerf";
                            else
                                ctrlWord = "footer";
                        }
                    }

                    ToRtfControl(rtf, ctrlWord, 0);
                    InitGroupFromStyle(rtf, 0, 2, true);

                    // Content is read only when RtfInHdrFtr is nonzero after the control word. The
                    // r:id is found among the relations, refreshed first by UpdateXmlRels, by
                    // case-insensitive linear search. An id with no match skips the inner file,
                    // but the closing text below is still sent.
                    if (RtfInHdrFtr != 0)
                    {
                        if (XmlAttribQ(rtf, "r:id", out sval))
                        {
                            UpdateXmlRels(rtf);
                            for (ival = 0; ival < rtf.TotalXmlRels; ival++)
                                if (strcmpi(rtf.rels[ival].ResId, sval) == 0) break;
                            if (ival < rtf.TotalXmlRels)
                            {
                                string tgt = rtf.rels[ival].target;
                                // Bits 4194312 of XmgFlags are cleared before ProcessXmlInnerFile
                                // reads the target part into this group.
                                tc.ResetUintFlag(ref grp[level].XmgFlags, 4194312);
                                ProcessXmlInnerFile(rtf, rtf.InputType, rtf.XmlInFile, rtf.XmlBuf, tgt, true);
                            }
                        }
                        // Unless bit 32 of rtf.flags is set, two characters are sent: a space and
                        // then ParaChar. OutBuf is replaced, not appended to.
                        if (False(rtf.flags & 32))
                        {
                            rtf.OutBuf = new string(' ', 1);
                            rtf.OutBuf += new string(ParaChar, 1);
                            rtf.OutBufLen = 2;
                            SendRtfText(rtf);
                        }
                        // After the paragraph defaults are reset, the single HdrFtrChar is sent on
                        // its own. RtfInHdrFtr is then zeroed and the group popped, with level
                        // updated to match.
                        SetRtfParaDefault(rtf, rtf.group);
                        InitGroupFromStyle(rtf, 0, 2, true);
                        rtf.OutBuf = new string(rtf.HdrFtrChar, 1);
                        rtf.OutBufLen = 1;
                        SendRtfText(rtf);
                    }
                    RtfInHdrFtr = 0;
                    if (rtf.GroupLevel > 0)
                    {
                        rtf.GroupLevel--;
                        level = rtf.GroupLevel;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pgSz"))
            {
                if (begin)
                {
                    // Width and height are converted from twips. landscape swaps them after both
                    // are read, so w 16838, h 11906 with orient landscape ends with the width from
                    // 11906 and the height from 16838. SetRtfSectPaperSize runs on these values
                    // before any paper code is checked.
                    if (XmlAttrib(rtf, "w", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.PprWidth = TwipsToInches(ival);
                    }

                    if (XmlAttrib(rtf, "h", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.PprHeight = TwipsToInches(ival);
                    }

                    if (XmlAttrib(rtf, "orient", out sval) && strcmpi(sval, "landscape") == 0)
                    {
                        rtf.sect.IsPortrait = false;
                        float f = rtf.sect.PprWidth;
                        rtf.sect.PprWidth = rtf.sect.PprHeight;
                        rtf.sect.PprHeight = f;
                    }
                    SetRtfSectPaperSize(rtf);
                    if (XmlAttrib(rtf, "code", out sval))
                    {
                        // A code found in DefPaperSize replaces the sizes read above. It sets
                        // rtf.PaperWidth and PaperHeight in twips at 1440 per inch (8.5 inches
                        // gives 12240) and also sets the paper kind and the sect sizes. An unknown
                        // code changes nothing.
                        int code = ToInt(sval);
                        for (ival = 0; ival < tc.DefPaperCount; ival++)
                            if (tc.DefPaperSize[ival] == code) break;
                        if (ival < tc.DefPaperCount)
                        {
                            rtf.PaperWidth = (int)(tc.DefPaperWidth[ival] * 1440f);
                            rtf.PaperHeight = (int)(tc.DefPaperHeight[ival] * 1440f);
                            PprKind = tc.DefPaperKind[ival];
                            rtf.sect.PprWidth = tc.DefPaperWidth[ival];
                            rtf.sect.PprHeight = tc.DefPaperHeight[ival];
                            rtf.sect.PprKind = tc.DefPaperKind[ival];
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pgMar"))
            {
                if (begin)
                {
                    // Top and bottom may be negative. The magnitude is stored and the sign is kept
                    // in sect flag 8 or 16, so top -1440 stores the same margin as 1440 plus flag
                    // 8. Left and right drop any sign without a flag, and left also sets bit 1 of
                    // rtf.flags2. Header, footer and gutter are converted with their sign.
                    if (XmlAttrib(rtf, "top", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.TopMargin = TwipsToInches(Math.Abs(ival));
                        if (ival < 0)
                            rtf.sect.flags |= 8;
                    }
                    if (XmlAttrib(rtf, "bottom", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.BotMargin = TwipsToInches(Math.Abs(ival));
                        if (ival < 0)
                            rtf.sect.flags |= 16;
                    }
                    if (XmlAttrib(rtf, "left", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.LeftMargin = TwipsToInches(Math.Abs(ival));
                        rtf.flags2 |= 1;
                    }

                    if (XmlAttrib(rtf, "right", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.RightMargin = TwipsToInches(Math.Abs(ival));
                    }
                    if (XmlAttrib(rtf, "header", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.HdrMargin = TwipsToInches(ival);
                    }
                    if (XmlAttrib(rtf, "footer", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.FtrMargin = TwipsToInches(ival);
                    }
                    if (XmlAttrib(rtf, "gutter", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.gutter = TwipsToInches(ival);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:type"))
            {
                if (begin)
                {
                    // Only continuous clears bit 1 of sect.flags; any other break type leaves the
                    // flags unchanged.
                    if (XmlAttrib(rtf, "val", out sval) && strcmpi(sval, "continuous") == 0)
                        rtf.sect.flags = tc.ResetUintFlag(ref rtf.sect.flags, 1);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:paperSrc"))
            {
                if (begin)
                {
                    // Paper bins are stored as raw numbers, for example 15 in the sample above.
                    if (XmlAttrib(rtf, "first", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.FirstPageBin = ival;
                    }
                    if (XmlAttrib(rtf, "other", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.bin = ival;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:cols"))
            {
                if (begin)
                {
                    // num is stored as the column count, space is converted to inches, and any
                    // nonzero sep sets flag 2048. SectColNo is reset so that the following w:col
                    // entries fill ColWidth and ColSpace from slot 0.
                    if (XmlAttrib(rtf, "num", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.columns = ival;
                    }
                    if (XmlAttrib(rtf, "space", out sval))
                    {
                        ival = ToInt(sval);
                        rtf.sect.ColumnSpace = TwipsToInches(ival);
                    }
                    if (XmlAttrib(rtf, "sep", out sval))
                    {
                        ival = ToInt(sval);
                        if (True(ival))
                            rtf.sect.flags |= 2048;
                    }
                    rtf.SectColNo = 0;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:col"))
            {
                if (begin)
                {
                    // At most 20 w:col entries are stored and later ones are ignored. Each stored
                    // entry sets flag 8192. Its width and space are kept unconverted, unlike
                    // ColumnSpace.
                    if (rtf.SectColNo < 20)
                    {
                        if (XmlAttrib(rtf, "w", out sval))
                        {
                            ival = ToInt(sval);
                            rtf.sect.ColWidth[rtf.SectColNo] = ival;
                        }
                        if (XmlAttrib(rtf, "space", out sval))
                        {
                            ival = ToInt(sval);
                            rtf.sect.ColSpace[rtf.SectColNo] = ival;
                        }
                        rtf.sect.flags |= 8192;
                        rtf.SectColNo++;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:bidi"))
            {
                if (begin)
                    rtf.sect.flow = 0x02;
            }
            else if (XmlCmp(ele, EleLen, "w:lnNumType"))
            {
                if (begin)
                {
                    // The presence of lnNumType sets flag 512; countBy 0, as in the sample, is
                    // stored as LineStep 0.
                    rtf.sect.flags |= 512;
                    if (XmlAttrib(rtf, "countBy", out sval))
                        rtf.sect.LineStep = ToInt(sval);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pgBorders"))
            {
                if (begin)
                {
                    // BorderOpts is set to 0x20 on begin, replacing any earlier value. Bit 2 of
                    // XmgFlags2 marks the inside of w:pgBorders, so the side elements below reach
                    // SetXmlSectBorder with 0 for top, 1 bottom, 2 left and 3 right. Outside
                    // pgBorders, these side names are ignored here.
                    rtf.sect.BorderOpts = 0x20;
                    grp[level].XmgFlags2 |= 2;
                }
                else
                    tc.ResetUintFlag(ref grp[level].XmgFlags2, 2);
            }
            else if (XmlCmp(ele, EleLen, "w:top"))
            {
                if (begin && True(grp[level].XmgFlags2 & 2))
                    SetXmlSectBorder(rtf, 0);
            }
            else if (XmlCmp(ele, EleLen, "w:bottom"))
            {
                if (begin && True(grp[level].XmgFlags2 & 2))
                    SetXmlSectBorder(rtf, 1);
            }
            else if (XmlCmp(ele, EleLen, "w:left"))
            {
                if (begin && True(grp[level].XmgFlags2 & 2))
                    SetXmlSectBorder(rtf, 2);
            }
            else if (XmlCmp(ele, EleLen, "w:right"))
            {
                if (begin && True(grp[level].XmgFlags2 & 2))
                    SetXmlSectBorder(rtf, 3);
            }
            else if (XmlCmp(ele, EleLen, "w:docGrid"))
            {
                if (begin)
                {
                    // Only linesAndChars sets flag 1024. linePitch, 380 in the sample, is stored
                    // unconverted in LineSpace.
                    if (XmlAttrib(rtf, "type", out sval) && strcmpi(sval, "linesAndChars") == 0)
                        rtf.sect.flags |= 1024;
                    if (XmlAttrib(rtf, "linePitch", out sval))
                        rtf.sect.LineSpace = ToInt(sval);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:formProt"))
            {
                // Form protection needs a true result from XmlAttribVal and RtfInput below 2. It
                // then sets ProtectForm and TerArg.ReadOnly.
                if (begin && XmlAttribVal(rtf) && RtfInput < 2)
                {
                    ProtectForm = true;
                    TerArg.ReadOnly = true;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pgNumType"))
            {
                if (begin)
                {
                    // start is cast to short, and flag 2 records that a start number was given.
                    // fmt maps lowerLetter to 2, upperLetter 1, lowerRoman 4, upperRoman 3, and
                    // anything else, such as decimal, to 0.
                    if (XmlAttrib(rtf, "start", out sval))
                    {
                        rtf.sect.FirstPageNo = (short)ToInt(sval);
                        rtf.sect.flags |= 2;
                    }
                    if (XmlAttrib(rtf, "fmt", out sval))
                    {
                        if (strcmpi(sval, "lowerLetter") == 0) rtf.sect.PageNumFmt = 2;
                        else if (strcmpi(sval, "upperLetter") == 0) rtf.sect.PageNumFmt = 1;
                        else if (strcmpi(sval, "lowerRoman") == 0) rtf.sect.PageNumFmt = 4;
                        else if (strcmpi(sval, "upperRoman") == 0) rtf.sect.PageNumFmt = 3;
                        else
                            rtf.sect.PageNumFmt = 0;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:textFlow"))
            {
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out sval))
                    {
                        // tbRl and tbRlV set rtf.SectFlow to 0x02 and any other value gives 0x01.
                        // This writes rtf.SectFlow, not rtf.sect.flow, which w:bidi sets.
                        if (strcmpi(sval, "tbRl") == 0) rtf.SectFlow = 0x02;
                        else if (strcmpi(sval, "tbRlV") == 0) rtf.SectFlow = 0x02;
                        else rtf.SectFlow = 0x01;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:vAlign"))
            {
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out sval))
                    {
                        // center and bottom add 128 or 256 without clearing the other bit; any
                        // other value, such as top, clears both bits of mask 384.
                        if (strcmpi(sval, "center") == 0) rtf.sect.flags |= 128; // center top bottom 
                        else if (strcmpi(sval, "bottom") == 0) rtf.sect.flags |= 256;
                        else
                            tc.ResetUintFlag(ref rtf.sect.flags, 384);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:noEndnote"))
            {
                // noEndnote acts only when RtfInput is below 2.
                if (begin && RtfInput < 2)
                    EndnoteAtSect = false;
            }
            else if (XmlCmp(ele, EleLen, "w:titlePg"))
            {
                // titlePg sets flag 4 when RtfInput is below 2 or bit 32768 of TerFlags3 is on,
                // the same condition used for flag 4096 above.
                if (begin && (RtfInput < 2 || True(TerFlags3 & 32768)))
                    rtf.sect.flags |= 4;
            }
            return true;
        }
    }
}

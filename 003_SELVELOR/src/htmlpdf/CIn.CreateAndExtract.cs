/*
 * Turns parsed HTML tags into document-building calls on the editor control `tern`: table cells
 * and their row and column spans, frame sets as embedded sub-views, select fields as combo or list
 * boxes, margin, indent and border styles, and @media-style blocks. ExtractHtmlControl reads one
 * tag into CurWord and CtrlArgs, and later steps such as CreateCell read attributes back from
 * CtrlArgs through ExtractHtmlAttrib, which keeps a per-instance cache of the last argument string
 * it split. Table state comes from GetTablePtr and persists between cells, so CreateCell and
 * CreateColSpanCells must run in document order. Scratch text (TempString) and settings such as
 * SysCharWidth, InField and HtsFlags2 are read from the instance's own html object even where a
 * parameter named html is also passed.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Media;
using System.Security.Cryptography;
using System.Windows.Forms;
using SELVELOR;

namespace htmlpdf
{
    using StrTerField = tc.StrTerField;
    using Word = htmlpdf.hc;


    internal partial class CIn : COp
    {

        //**************************************
        // **  CreateCell - Insert a cell
        //**************************************
        internal bool CreateCell(hc.ClsHtml html)
        {
            // The group level is taken before an open cell is closed below, so the THEAD test
            // further down still sees the level the tag arrived at.
            int GrpLvl = html.GroupLevel;
            int ColWidth = 0;
            Word.ClsHtmlGroup[] grp = html.group;
            hc.ClsHtmlTable pTbl = GetTablePtr(html);

            // A cell that is still open in the current row is closed first: a trailing paragraph
            // break is removed, the cell marker is sent, and one group level is dropped.
            if (!pTbl.NewRow && pTbl.InCell)
            {
                if (html.ParaEnded)
                {
                    // The break is deleted before the marker is sent, so the marker follows the
                    // last text of the cell rather than an empty paragraph.
                    DelLastBreak(html, this.html.ParaChar);
                }
                if (!SendMarker(html, '\u0013', true))
                {
                    return false;
                }
                if (html.GroupLevel > 0)
                {
                    html.GroupLevel--;
                }
            }
            // insert cells args first
            CreateColSpanCells(html);
            // Use col default cell and width 
            if (pTbl.CurCol < pTbl.TotalGrpCols && pTbl.col != null)
            {
                // The current background is kept so that a column definition left white does not
                // overwrite a color already set for this cell.
                Color cell_color = pTbl.cell.CellBackColor;
                pTbl.cell = pTbl.col[pTbl.CurCol];
                if (pTbl.cell.CellBackColor == tc.CLR_WHITE)
                {
                    pTbl.cell.CellBackColor = cell_color;
                }
                ColWidth = pTbl.cell.CellWidth;
                // Inside THEAD, a white background or a zero alignment from the column definition
                // falls back to the THEAD defaults.
                if (grp[GrpLvl].InTHead)
                {
                    if (IsSameColor(pTbl.cell.CellBackColor, hc.CLR_WHITE))
                    {
                        pTbl.cell.CellBackColor = pTbl.thead.CellBackColor;
                    }
                    if (0 == pTbl.cell.CellAlign)
                    {
                        pTbl.cell.CellAlign = pTbl.thead.CellAlign;
                    }
                }
            }
            else
            {
                // Beyond the defined column group, or with no column definitions at all, the row's
                // properties become the cell defaults.
                pTbl.cell = pTbl.row;
            }
            // ROWSPAN is clamped to 1..299. A missing or unparsable value gives 1, and 500 becomes
            // 299.
            if (ExtractHtmlAttrib(html.CtrlArgs, "ROWSPAN", out this.html.TempString))
            {
                pTbl.RowSpan = ToInt(this.html.TempString);
                if (pTbl.RowSpan >= 300)
                {
                    pTbl.RowSpan = 299;
                }
                if (pTbl.RowSpan < 1)
                {
                    pTbl.RowSpan = 1;
                }
            }
            else
            {
                pTbl.RowSpan = 1;
            }
            // TblRowSpan holds the rows still to be covered below this one. For rowspan=3 it
            // stores 2, which CreateColSpanCells counts down in the following rows.
            pTbl.TblRowSpan[pTbl.CurCol] = pTbl.RowSpan - 1;

            int CurCol = pTbl.CurCol;
            // COLSPAN is clamped so that CurCol + ColSpan stays below 300. At CurCol 290 with
            // COLSPAN=20 the span becomes 9, and a value below 1 becomes 1.
            if (ExtractHtmlAttrib(html.CtrlArgs, "COLSPAN", out this.html.TempString))
            {
                pTbl.ColSpan = ToInt(this.html.TempString);
                if (CurCol + pTbl.ColSpan >= 300)
                {
                    pTbl.ColSpan = 299 - CurCol;
                }
                if (pTbl.ColSpan < 1)
                {
                    pTbl.ColSpan = 1;
                }
            }
            else
            {
                pTbl.ColSpan = 1;
            }
            int ColSpan = pTbl.ColSpan;
            // The first column of the span records its width in columns. The columns it covers are
            // zeroed in both tables so they start no cell and no pending row span of their own.
            pTbl.TblColSpan[pTbl.CurCol] = pTbl.ColSpan;
            for (int k = 1; k < ColSpan; k++)
            {
                pTbl.TblColSpan[CurCol + k] = 0;
                pTbl.TblRowSpan[CurCol + k] = 0;
            }
            // Attributes of this tag are applied after the column defaults, and then a positive
            // column width overrides any width the tag gave.
            GetCellProps(html, ref pTbl.cell);
            if (ColWidth > 0)
            {
                pTbl.cell.CellWidth = ColWidth;
            }
            // set a unique identifier for the cell
            if (!SetCellId(html))
            {
                return false;
            }
            // The width is saved so that the placeholder cells made in later rows under this row
            // span get the same width.
            if (pTbl.RowSpan > 1)
            {
                pTbl.TblRowSpanWidth[pTbl.CurCol] = pTbl.cell.CellWidth;
            }

            // A qfn attribute is stored against the new cell id, so SetCellId must already have
            // run.
            if (ExtractHtmlAttrib(html.CtrlArgs, "qfn", out this.html.TempString))
            {
                SaveTag(1, pTbl.CellId, this.html.TempString);
            }
            // check for cols
            pTbl.CurCol += pTbl.ColSpan;
            // CurCol moves past the whole span, and TotalCols grows to the widest row seen so far.
            if (pTbl.CurCol > pTbl.TotalCols)
            {
                pTbl.TotalCols = pTbl.CurCol;
            }

            // Re-read after the close step above may have lowered GroupLevel, so the paragraph
            // flags land on the group now in effect.
            GrpLvl = html.GroupLevel;
            // 3075 is the sum of the four bits the ALIGN branch below can set (1, 2, 1024, 2048),
            // so this clears any earlier alignment.
            grp[GrpLvl].ParaFlags = hc.ResetUintFlag(ref grp[GrpLvl].ParaFlags, 3075);

            if (True(pTbl.cell.CellAlign))
            {
                grp[GrpLvl].ParaFlags |= pTbl.cell.CellAlign;
            }
            else if (OurCmp(html.CurWord, "th"))
            {
                // Bit 1 is the same bit that ALIGN="center" sets below.
                grp[GrpLvl].ParaFlags |= 1; // default for TH
            }

            // When the cell has its own alignment it wins over the ALIGN attribute. Otherwise
            // ALIGN is read, and a value matching none of the words leaves alignment cleared,
            // which also removes the TH default set above.
            if (True(pTbl.cell.CellAlign))
            {
                grp[GrpLvl].ParaFlags = hc.ResetUintFlag(ref grp[GrpLvl].ParaFlags, 3075);
                grp[GrpLvl].ParaFlags |= pTbl.cell.CellAlign;
            }
            else if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out this.html.TempString))
            {
                // center and middle both map to bit 1, right to 2, justify to 2048 and left to
                // 1024.
                grp[GrpLvl].ParaFlags = hc.ResetUintFlag(ref grp[GrpLvl].ParaFlags, 3075);

                if (OurCmp(this.html.TempString, "center"))
                {
                    grp[GrpLvl].ParaFlags |= 1;
                }
                if (OurCmp(this.html.TempString, "middle"))
                {
                    grp[GrpLvl].ParaFlags |= 1;
                }
                if (OurCmp(this.html.TempString, "right"))
                {
                    grp[GrpLvl].ParaFlags |= 2;
                }
                if (OurCmp(this.html.TempString, "justify"))
                {
                    grp[GrpLvl].ParaFlags |= 2048;
                }
                if (OurCmp(this.html.TempString, "left"))
                {
                    grp[GrpLvl].ParaFlags |= 1024;
                }
            }
            // NOWRAP counts as present even with no value, because ExtractHtmlAttrib returns true
            // for a bare name.
            if (ExtractHtmlAttrib(html.CtrlArgs, "NOWRAP", out this.html.TempString))
            {
                grp[GrpLvl].ParaFlags1 |= 16;
            }
            else
            {
                hc.ResetUintFlag(ref grp[GrpLvl].ParaFlags1, 16);
            }

            // InCell lets the next cell tag, or the end of the row, know that this cell still
            // needs its closing marker.
            pTbl.InCell = true;
            html.IgnoreText = false;

            return true;
        }


        //**************************************
        // **  CreateColSpanCells
        //**************************************
        internal bool CreateColSpanCells(hc.ClsHtml html)
        {
            // Emits placeholder cells for every column, starting at CurCol, that is still covered
            // by a ROWSPAN from an earlier row. For example, after a cell at column 0 with
            // rowspan=3 and colspan=2, the next row gets a placeholder at column 0 and jumps
            // CurCol to 2.
            hc.ClsHtmlTable pTbl = GetTablePtr(html);
            while (pTbl.CurCol < pTbl.TotalCols && pTbl.TblRowSpan[pTbl.CurCol] > 0)
            {
                // A placeholder carries no new row span. It reuses the column span stored when the
                // spanning cell was made.
                pTbl.RowSpan = 0;
                pTbl.ColSpan = pTbl.TblColSpan[pTbl.CurCol];

                pTbl.cell.CellWidth = pTbl.TblRowSpanWidth[pTbl.CurCol];

                // set a unique identifier for the cell
                if (!SetCellId(html))
                {
                    return false;
                }
                if (!SendMarker(html, '\u0013', true))
                {
                    return false;
                }
                // One covered row is used up. When the count reaches zero, the control is told
                // that this is the last spanned row, so the following row gets a real cell at this
                // column.
                pTbl.TblRowSpan[pTbl.CurCol]--;

                tern.TerSetSpannedCellProp(pTbl.CellId, pTbl.TblRowSpan[pTbl.CurCol] == 0);

                // The jump uses the stored span, and the while condition stops at the first column
                // with no pending row span or at TotalCols.
                pTbl.CurCol += pTbl.TblColSpan[pTbl.CurCol];
            }
            return true;
        }



        //*********************************
        // ** CreateFrames
        //*********************************
        internal bool CreateFrames(hc.ClsFrame FrameSet)
        {
            // Creates one embedded text-view sub-window per leaf frame, recursing into nested
            // frame sets. Frame numbering is shared across the whole tree.
            int SubWndSize = 0;
            if (FrameSet.TotalFrames != 0 && FrameSet.IsFrameSet)
            {
                StrTerField FieldRec;
                tern.GetTerFields(out FieldRec);
                if (FieldRec.TotalLines > 1)
                {
                    html.UsfList |= 8;
                }
                if (True(FrameSet.flags & 1))
                {
                    SubWndSize = 0;  // no border - all of size
                }
                // Numbering restarts only for the top frame set. For the list A, nested{B, C}, D
                // the indexes are A=0, B=1, C=2 and D=4, because the nested set's own entry also
                // advances FrameNo after its recursion.
                if (FrameSet == html.frame)
                {
                    html.FrameNo = 0;
                }
                for (int i = 0; i < FrameSet.TotalFrames; i++)
                {
                    hc.ClsFrame Frame = FrameSet.child[i];
                    if (Frame.IsFrameSet)
                    {
                        CreateFrames(Frame);
                    }
                    else
                    {
                        if (Frame.name.Length > 0)
                        {
                            html.FireChildFrameName(Frame.name);
                        }
                        if (Frame.src.Length > 0)
                        {
                            // The handler receives src by reference, so it may change the file
                            // name used below.
                            html.FireChildFrameFile(ref Frame.src);
                        }
                        if (Frame.src.Length != 0)
                        {
                            string FName;
                            // When src has no directory part, the frame file is taken relative to
                            // the directory of the current document. Otherwise src is used as
                            // given.
                            tern.TerGetDir(Frame.src, out FName);  // returns path/file
                            if (FName.Length == 0 && Frame.src.Length > 0)
                            {
                                tern.TerGetDir(html.FileName, out FName);
                                FName += Frame.src;
                            }
                            else
                            {
                                FName = Frame.src;
                            }
                            Control PView = new PDFTextControl();
                            PDFTextControl View = (PDFTextControl)PView;

                            // set up as a subwindow
                            View.FittedView = true;  // scale to fit
                            View.BorderMargin = true;  // margin
                            if (html.HtsInViewMode())
                            {
                                View.ReadOnlyMode = true;
                            }
                            // The view is placed at the frame's own position and size, less
                            // SubWndSize.
                            View.Bounds = new Rectangle(Frame.x, Frame.y, Frame.width - SubWndSize, Frame.height - SubWndSize);
                            View.Text = Frame.name;
                            // A scroll bar is added unless frame flag 64 is set, src is empty, or
                            // the file length does not exceed FORM_SHADING.
                            if (!True(Frame.flags & 64) && True(Frame.src) && GetFileLength(FName) > FORM_SHADING)
                            {
                                // default yes
                                View.VertScrollBar = true;
                            }
                            View.Parent = (Control)tern;
                            // The script path of the child is the parent's path plus ".frames[n]",
                            // and the class suffix is the frame number right-aligned in two
                            // characters, so frame 3 gives " 3".
                            string ArghWindow = html.WinPath + ".frames[" + html.FrameNo.ToString() + "]";
                            string ClassSuffix = html.ClassSuffix + string.Format("{0,2}", html.FrameNo);
                            PDFSubMain NewJsChildWnd = Frame.htn = new PDFSubMain(View, ArghWindow, html.WinPath, ClassSuffix, html.ScriptObject);
                            SetFrameTop(NewJsChildWnd, html.TopHtn);
                            SetFrameParent(NewJsChildWnd, (html == html.TopHtn) ? html.TopHtn : html);
                            NewJsChildWnd.HtsSetFrameName(Frame.name);
                            NewJsChildWnd.HtsSetDefaultTarget(Frame.target);
                            SetTopHtn(NewJsChildWnd, html.TopHtn);
                            html.HtsSetActiveWnd(NewJsChildWnd);

                            // Frame flag 64 is passed on as flag 128 to both the script window and
                            // its view.
                            if (True(Frame.flags & 64))
                            {
                                NewJsChildWnd.HtsSetFlags(true, 128);
                                View.TerSetFlags3(true, 128);
                            }
                            // Flag 512 is set on the view only for the duration of the read and
                            // cleared right after it.
                            View.TerSetFlags(true, 512);
                            NewJsChildWnd.HtsRead(0, FName, null, null);
                            View.TerSetFlags(false, 512);
                        }
                    }
                    // FrameNo advances for every entry, including nested frame sets and frames
                    // with no src.
                    html.FrameNo++;
                }
            }
            return true;
        }


        //**********************************************
        // ** CreateListBox
        //**********************************************
        internal int CreateListBox(hc.ClsHtmlGroup group)
        {
            int i, pict;
            int maxChar = 0, popup = 1;
            ComboBox pCombo = null;
            ListBox pList = null;
            hc.ClsHtml html = group.html;
            // The field slot is taken from the instance's InField table at the parameter's
            // CurField index, and iData is treated as the index of the last item, so count is
            // iData + 1.
            hc.ClsField field = this.html.InField[html.CurField];
            hc.ClsSelectItem[] items = field.pItem;
            int count = field.iData + 1;
            // A size above 1 gives a list box showing several rows. Otherwise a drop-down combo
            // box is used.
            if (field.size > 1)
            {
                popup = 0;  // list box
            }
            for (i = 0; i < count; i++)
            {
                if (True(items[i].pText))
                {
                    // set to longest string
                    if (items[i].pText.Length > maxChar)
                    {
                        maxChar = items[i].pText.Length;
                    }
                }
            }
            // Width is based on the longest item text, clamped to 3..60 characters, with 15 used
            // when there are no items.
            if (count == 0)
            {
                maxChar = 15;	// default
            }
            if (maxChar < 3)
            {
                maxChar = 3;
            }
            if (maxChar > 60)
            {
                maxChar = 60;
            }

            // Three extra character widths are added. A longest item of 10 characters with
            // SysCharWidth 8 gives 8 × 13 = 104.
            int width = this.html.SysCharWidth * (maxChar + 3);

            if (popup != 0)
            {
                pCombo = new ComboBox();
                field.ctl = pCombo;
                field.CtlName = "ComboBox";
                pCombo.Width = width;
                pCombo.Height = this.html.SysCharHeight * 8;  // INCLUDES drop down height, 8 is about right for twips
                // A zero return from the insert means failure, and that zero is passed back to the
                // caller. Otherwise the picture id is used to size the embedded object.
                if ((pict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                {
                    return 0;
                }
                // Each item is 5/4 of a character high, and the picture is 5 units taller than
                // that, so SysCharHeight 16 gives item height 20 and picture height 25.
                int height = this.html.SysCharHeight * 5 / 4;
                pCombo.ItemHeight = height;
                tern.TerSetPictSize(pict, -1, height + 5);
            }
            else
            {  // list box
                pList = new ListBox();
                field.ctl = pList;
                field.CtlName = "ListBox";
                pList.Width = width;
                // Two rows are added to the requested size, so size=4 gives six character heights.
                pList.Height = this.html.SysCharHeight * (field.size + 2);
                if (field.multiple)
                {
                    pList.SelectionMode = SelectionMode.MultiExtended;
                }
                if ((pict = tern.TerInsertControl(field.ctl, field.CtlName, 1, field.CtlId, false)) == 0)
                {
                    return 0;
                }
                tern.TerSetPictSize(pict, pList.Width, pList.Height);
            }
            // Items are added only after the control has been inserted, in the order of the
            // field's item array.
            for (i = 0; i < count; i++)
            {
                if (popup != 0)
                {
                    pCombo.Items.Add(items[i].pText);
                }
                else
                {
                    pList.Items.Add(items[i].pText);
                }
            }
            InitControl(field);
            return pict;
        }


        /// <summary>
        /// Decodes base64 text from src[0..len) into a new byte array, and reports the decoded byte
        /// count in pOutLen.
        /// </summary>
        private byte[] DecodeBase64(hc.ClsHtml html, byte[] src, int len, out int pOutLen)
        {
            byte[] pub = null;
            int i;
            int outLen = 0;
            pOutLen = 0;
            // Reverse lookup table: A–Z map to 0–25, a–z to 26–51, 0–9 to 52–61, '+' to 62 and '/'
            // to 63. Every other byte, including '=', maps to 0.
            byte[] base64DeAlphabet = new byte[256];
            for (i = 0; i < 256; i++)
            {
                base64DeAlphabet[i] = 0;
            }
            for (i = 0; i < 26; i++)
            {
                base64DeAlphabet['A' + i] = (byte)i;
            }
            for (i = 0; i < 26; i++)
            {
                base64DeAlphabet['a' + i] = (byte)(i + 26);
            }
            for (i = 0; i < 10; i++)
            {
                base64DeAlphabet['0' + i] = (byte)(i + 26 * 2);
            }
            base64DeAlphabet['+'] = 62;
            base64DeAlphabet['/'] = 63;
            // len is clamped to the source length, so a larger len cannot read past src.
            if (len > src.Length)
            {
                len = src.Length;
            }
            // Each group of 4 input characters yields 3 bytes. A partial last group is rounded up,
            // so 10 characters give 3 groups and 9 output slots.
            int nGroups = len / 4;	// # of groups
            if (nGroups * 4 < len)
            {
                nGroups++;
            }
            outLen = nGroups * 3;  // groups * 3

            pub = new byte[outLen + 1];

            for (i = 0; i < nGroups; i++)
            {
                int o = i * 4;
                // Positions beyond len in the last group read as 0 before lookup.
                int a = o < len ? src[o] : 0;
                int b = o + 1 < len ? src[o + 1] : 0;
                int c = o + 2 < len ? src[o + 2] : 0;
                int d = o + 3 < len ? src[o + 3] : 0;
                a = (int)(base64DeAlphabet[(byte)a]);
                b = (int)(base64DeAlphabet[(byte)b]);
                c = (int)(base64DeAlphabet[(byte)c]);
                d = (int)(base64DeAlphabet[(byte)d]);
                int p = i * 3;
                // The four 6-bit values are packed into 24 bits and split into three bytes.
                pub[p] = (byte)((a << 2) + (b >> 4));
                pub[p + 1] = (byte)(((b & 0xFF) << 4) + (c >> 2));
                pub[p + 2] = (byte)(((c & 3) << 6) + d);
            }
            // Every trailing '=' removes one byte from the count, so 8 characters ending in "=="
            // give 6 − 2 = 4 bytes. Index 0 is never examined.
            i = len - 1;
            for (; i > 0; i--)
            {
                if (src[i] == '=')
                {
                    outLen--;
                }
                else
                {
                    break;
                }
            }
            // A zero byte is written just after the data, and the array is one byte longer than
            // the group output to hold it.
            pub[outLen] = (byte)'\0';
            pOutLen = outLen;
            return pub;
        }


        //**********************************************
        // ** DelLastBreak - Delete Previous LineBreak
        //**********************************************
        internal bool DelLastBreak(hc.ClsHtml html, char BreakChar)
        {
            StrTerField TerRec;
            int[] FieldPtr = null;
            tern.GetTerFields(out TerRec);
            // Only the last line of the document is examined. With no lines at all, nothing
            // changes.
            int pLine = TerRec.TotalLines - 1;
            if (pLine >= 0)
            {
                tern.GetTerFieldsAlt(out TerRec, pLine);	// get parms at line		
                string LinePtr;
                // For break character 21 inside a table, the break is left alone when the last
                // line belongs to another cell or has a negative ParaSpaceBetween.
                if (BreakChar == 21 && html.InTable)
                {
                    hc.ClsHtmlTable pTbl = GetTablePtr(html);
                    if (TerRec.ParaCellId != pTbl.CellId)
                    {
                        return true;
                    }
                    if (TerRec.ParaSpaceBetween < 0)
                    {
                        return true;
                    }
                }
                // TerGetLine returns the character count of the line, and an empty line is left
                // unchanged.
                int LineCount = tern.TerGetLine(pLine, out LinePtr, out FieldPtr);
                if (LineCount == 0)
                {
                    return true;
                }
                // Only a final character equal to BreakChar is removed. The flag and the paragraph
                // format are recorded so later code can see what was removed.
                if (LinePtr[LineCount - 1] == BreakChar)
                {
                    LinePtr = LinePtr.Substring(0, (LineCount - 1));
                    tern.TerSetLine(pLine, LinePtr, null);
                    html.LastBreakDeleted = true;
                    html.LastPfmt = TerRec.pfmt;
                }
                // For break character 15, LineBreak is cleared whether or not a character was
                // removed.
                if (BreakChar == 15)
                {
                    html.LineBreak = false;
                }
            }
            return true;
        }


        //***********************************************
        // ** DelLastSpace - Delete Last Space
        //***********************************************
        internal bool DelLastSpace(hc.ClsHtml html)
        {
            StrTerField TerRec;
            int[] FieldPtr = null;
            // Same last-line lookup as DelLastBreak, but it removes at most one trailing space.
            tern.GetTerFields(out TerRec);
            int pLine = TerRec.TotalLines - 1;
            if (pLine >= 0)
            {
                tern.GetTerFieldsAlt(out TerRec, pLine);	// get parms at line		
                string LinePtr;
                int LineCount = tern.TerGetLine(pLine, out LinePtr, out FieldPtr);
                if (LineCount == 0)
                {
                    return true;
                }
                if (LinePtr[LineCount - 1] == ' ')
                {
                    LinePtr = LinePtr.Substring(0, (LineCount - 1));
                    tern.TerSetLine(pLine, LinePtr, null);
                }
            }
            return true;
        }


        //**************************
        // ** DoMediaScript
        //**************************
        internal int DoMediaScript(hc.ClsHtml html, string CurStyleBuf, int idx, int len)
        {
            int i = idx;
            // Scanning starts six characters past idx, then the media type token is read, and the
            // block is skipped unless the next token is an opening brace.
            i = idx + 6;
            string MediaTypeBuf = "";
            string tok = "";
            char[] content = null;
            int level = 1;
            i = GetNextToken(out MediaTypeBuf, CurStyleBuf, i, len);
            if (MediaTypeBuf != "")
            {
                i = GetNextToken(out tok, CurStyleBuf, i, len);
                if (tok != "{")
                {
                    return i;
                }
                // The content buffer is sized to the whole style buffer, so it can hold any block
                // body.
                content = new char[len];
                int save = i;
                // level starts at 1 for the brace already read. Inner braces raise and lower it,
                // and the loop stops on the brace that brings it to 0. For "{ p { x } } rest", the
                // copied body is " p { x } ".
                for (; i < len; i++)
                {
                    if (CurStyleBuf[i] == '{')
                    {
                        level++;
                    }
                    else if (CurStyleBuf[i] == '}')
                    {
                        level--;
                    }
                    if (level == 0)
                    {
                        break;
                    }
                    // Characters are copied before the level test of the next step, so the final
                    // closing brace is never copied.
                    content[i - save] = (char)CurStyleBuf[i];
                }
                string ptr;
                if (i - save == 0)
                {
                    ptr = "";
                }
                else
                {
                    ptr = new string(content, 0, i - save);
                }
                bool doit = false;
                // When HtsFlags2 bit 2097152 is set, only "print" blocks are loaded. When it is
                // clear, only "screen" blocks are loaded, and any other media type is skipped.
                if (True(this.html.HtsFlags2 & 2097152) && strcmpi(MediaTypeBuf, "print") == 0)
                {
                    doit = true;
                }
                else if (False(this.html.HtsFlags2 & 2097152) && strcmpi(MediaTypeBuf, "screen") == 0)
                {
                    doit = true;  // default
                }
                if (doit)
                {
                    // The block body is parsed by LoadStyle through pStyleBuf, so the outer buffer
                    // is saved and put back afterwards.
                    string pSavedStyleBuf = this.html.pStyleBuf;
                    this.html.pStyleBuf = ptr;
                    LoadStyle(html);
                    this.html.pStyleBuf = pSavedStyleBuf;
                }
            }
            // Returns the position of the closing brace, or the end of the buffer if braces are
            // unbalanced, for the caller to resume from.
            return i;
        }


        //*********************************************
        // ** ExpandFields
        //*********************************************
        internal bool ExpandFields()
        {
            int i;
            // The first call makes 200 + 1 slots, and each later call adds 50. Slots from the old
            // MaxFields onward are filled with fresh initialized objects.
            if (html.MaxFields == 0)
            {
                html.MaxFields = 200;
                html.InField = new hc.ClsField[html.MaxFields + 1];
                for (i = 0; i < html.MaxFields + 1; i++)
                {
                    html.InField[i] = new hc.ClsField().init();
                }
            }
            else
            {
                int mf = html.MaxFields;
                html.MaxFields += 50;
                html.InField = ReAlloc(html.InField, html.MaxFields + 1);

                for (i = mf; i < html.MaxFields + 1; i++)
                {
                    html.InField[i] = new hc.ClsField().init();
                }
            }
            return true;
        }


        //**********************************************
        // ** ExpandForms
        //**********************************************
        internal bool ExpandForms()
        {
            int i;
            // Same growth scheme as ExpandFields for forms: 100 + 1 slots at first, then 50 more
            // per call.
            if (html.MaxForms == 0)
            {
                html.MaxForms = 100;
                html.form = new hc.ClsForm[html.MaxForms + 1];
                for (i = 0; i < html.MaxForms + 1; i++)
                {
                    html.form[i] = new hc.ClsForm().init();
                }
            }
            else
            {
                int mf = html.MaxForms;
                html.MaxForms += 50;
                html.form = ReAlloc(html.form, html.MaxForms + 1);
                for (i = mf; i < html.MaxForms + 1; i++)
                {
                    html.form[i] = new hc.ClsForm().init();
                }
            }
            return true;
        }


        /// <summary>
        /// Returns the width from GetStyBorder only when the text parsed as a valid border.
        /// Otherwise it returns 0.
        /// </summary>
        internal int ExtractBorderWidth(hc.ClsHtml html, string BorderWidth)
        {
            int width;
            Color color;
            bool valid = false;
            bool IsColor = false;
            string cp = BorderWidth;
            GetStyBorder(html, cp, out valid, out width, out IsColor, out color);
            return valid ? width : 0;
        }


        internal Color ExtractColor(string str)
        {
            bool IsColor;
            return ExtractColor2(str, out IsColor);
        }


        /// <summary>
        /// Empty or all-blank text returns white with IsColor false. Everything else sets IsColor
        /// true before parsing.
        /// </summary>
        internal Color ExtractColor2(string str, out bool IsColor)
        {
            IsColor = false;
            str = str.Trim();
            if (str == "")
            {
                return tc.CLR_WHITE;
            }
            IsColor = true;
            // "transparent" is handled by a fixed value rather than by ColorTranslator.
            if (OurCmp(str, "transparent"))
            {
                return ToColor(0xffffff);
            }
            Color color = tc.CLR_WHITE;

            try
            {
                // ColorTranslator.FromHtml accepts #rrggbb forms and known color names. Anything
                // it rejects with an exception goes to OldExtractColor2, which sets IsColor
                // itself.
                color = System.Drawing.ColorTranslator.FromHtml(str);
                return color;
            }
            catch (Exception)
            {
                return OldExtractColor2(str, out IsColor);
            }
        }


        /// <summary>
        /// Looks up a tag attribute in name=value form, with space-separated pairs and no delimiter
        /// character.
        /// </summary>
        internal bool ExtractHtmlAttrib(string args, string locate, out string OutText)
        {
            return ExtractHtmlAttrib2(args, locate, out OutText, '=', '\0');
        }


        /// <summary>
        /// Returns the value of the first pair whose name matches locate. A value looked up as
        /// "style" is lowered to lower case. Calls repeated with the same args, assign character
        /// and delimiter are answered from a cached table of parsed pairs, which is shared instance
        /// state.
        /// </summary>
        internal bool ExtractHtmlAttrib2(string args, string locate, out string OutText, char AssignChar, char delim)
        {
            string LocalCurWord;
            int rv;
            bool found = false;
            string LastMatch = "";
            OutText = "";
            if (args == null)
            {
                args = "";
            }
            int i;
            // Cache hit: the name compare is case-insensitive (invariant culture), and a miss
            // returns false without parsing again.
            if ((args == AttrArgs) && (AttrAssignChar == AssignChar) && (AttrDelim == delim) && (AttrCount < 30))
            {
                for (i = 0; i < AttrCount; i++)
                {
                    if (String.Compare(locate, AttrString[i], true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        OutText = AttrValue[i];
                        if (locate == "style")
                        {
                            OutText = OutText.ToLower();
                        }
                        return true;
                    }
                }
                return false;
            }
            // A new argument string replaces the whole cache before it is parsed.
            AttrArgs = args;
            AttrAssignChar = AssignChar;
            AttrDelim = delim;
            AttrCount = 0;
            int offset;
            // ExtractNextPair returns how far it advanced within the substring, so offset
            // accumulates to the absolute position. A return of 0 means only separators are left.
            for (offset = 0; (rv = ExtractNextPair(args.Substring(offset), out LocalCurWord, out OutText, AssignChar, delim)) > 0; offset += rv)
            {
                // At most 29 pairs are stored in the cache.
                if ((AttrCount + 1) < 30)
                {
                    AttrString[AttrCount] = LocalCurWord;
                    AttrValue[AttrCount] = OutText;
                    AttrCount++;
                }
                // found is set only once, so the first matching name wins, as on the cached path.
                if (!found && OurCmp(LocalCurWord, locate))
                {
                    LastMatch = OutText;
                    found = true;
                }
            }
            if (found)
            {
                OutText = LastMatch;
                if (locate == "style")
                {
                    OutText = OutText.ToLower();
                }
                // A name that is present with an empty value returns true, with empty text.
                return true;
            }
            OutText = "";
            return false;
        }


        //**********************************************
        // ** ExtractHtmlControl
        //**********************************************
        internal bool ExtractHtmlControl(hc.ClsHtml html, string CtrlWord)
        {
            char ch = '\0';			// current html char
            char LastCh = '\0';
            char LastLastCh = '\0';
            char QuoteChar = '"';// allow <a href=http....com> or with quotes 
            int inArgs = 0;
            int inComment = 0;
            int inQuotes = 0;
            // The tag name and argument buffers start at 300 characters and grow while reading.
            int WordLength = 300;
            int MaxCtrlLength = 300;
            char[] CurWord = new char[WordLength + 1];
            char[] CtrlArgs = new char[MaxCtrlLength + 1];

            // Base64 capture state. Data after ";base64," in the arguments goes into its own byte
            // buffer instead of CtrlArgs.
            int InBase64 = 0;
            byte[] pBase64 = null;
            int Base64Len = 0, BufferLength = 0;

            // start with known
            html.CurWord = html.CtrlArgs = "";

            html.IsControlWord = true;
            int true_word_len;
            // A tag word supplied by the caller skips the reading loop. inArgs then stays 0, so
            // CtrlArgs stays empty.
            if (CtrlWord != null && CtrlWord.Length > 0)
            {
                html.CurWord = CtrlWord;
                true_word_len = CtrlWord.Length;
            }
            else
            {
                html.pBase64 = null;
                pBase64 = null;
                html.Base64Len = 0;

                //*************************************
                // ** get entire control word
                //*************************************
                for (true_word_len = 0; GetHtmlChar(html); )
                {
                    // A buffer grows when fewer than 20 free places remain, to the current length
                    // plus 100. true_word_len counts the name before the first space and the
                    // arguments after it.
                    if (inArgs == 0 && (true_word_len + 20) > WordLength)
                    {
                        WordLength = true_word_len + 100;
                        CurWord = ReAlloc(CurWord, WordLength + 1);
                    }
                    if (inArgs != 0 && (true_word_len + 20) > MaxCtrlLength)
                    {
                        MaxCtrlLength = true_word_len + 100;
                        CtrlArgs = ReAlloc(CtrlArgs, MaxCtrlLength + 1);
                    }
                    LastLastCh = LastCh;
                    LastCh = ch;
                    ch = html.CurChar;
                    // Inside base64 data, a quote, space or comma ends the capture and is then
                    // processed as a normal character. Line breaks are dropped, and every other
                    // character is appended.
                    if (InBase64 != 0)
                    {
                        if (ch == '"' || ch == ' ' || ch == ',')
                        {
                            InBase64 = 0;		// continue with code
                        }
                        else if (ch != '\r' && ch != '\n')
                        {
                            // The base64 buffer grows by a quarter whenever it is nearly full:
                            // 1000, then 1250, then 1562.
                            if ((Base64Len + 1) >= BufferLength)
                            {
                                BufferLength += BufferLength / 4;
                                pBase64 = ReAlloc(pBase64, BufferLength + 10);
                            }
                            pBase64[Base64Len] = (byte)ch;
                            Base64Len++;
                            continue;		// IGNORE rest of BASE64
                        }
                    }
                    // '>' ends the tag unless a comment is open. Inside a comment, only "-->" ends
                    // it, and the whole comment is then dropped with an empty word and
                    // IsControlWord false.
                    if (ch == '>')
                    {
                        // close control			
                        // -->
                        if (LastCh == '-' && LastLastCh == '-')
                        {
                            if (inComment != 0)
                            {
                                html.CurWord = html.CtrlArgs = "";
                                html.WordLen = 0;
                                html.IsControlWord = false;
                                return true;		// ignore this comment
                            }
                        }
                        else
                        {	// comment
                            if (inComment == 0)
                            {
                                break;		// real close
                            }
                        }
                    }
                    // Only double quotes are tracked. Line breaks inside them are dropped rather
                    // than turned into spaces.
                    if (ch == QuoteChar && inQuotes == 0)
                    {
                        inQuotes = 1;		// start quotes
                    }
                    else if (ch == QuoteChar)
                    {
                        if (inQuotes != 0)
                        {
                            inQuotes = 0;	// end quotes
                        }
                    }
                    // A line break is dropped at the start, after a space or inside quotes.
                    // Otherwise it becomes a single space, so a tag spread over several lines
                    // reads as one line.
                    if (ch == '\r' || ch == '\n')
                    {  // check for multiline controls (they look bad)
                        if (true_word_len == 0 || LastCh == ' ' || inQuotes != 0)
                        {
                            continue;		// do not put in blanks after start
                        }
                        ch = ' ';  // maybe faster than if in close paren
                    }
                    if (ch == '\t')
                    {
                        ch = ' ';		// convert tabs
                    }
                    // The first space outside a comment ends the tag name. The counter then
                    // restarts at 0 and counts argument characters.
                    if (ch == ' ' && inArgs == 0 && inComment == 0)
                    {
                        html.CurWord = new string(CurWord, 0, true_word_len);
                        html.WordLen = true_word_len;
                        true_word_len = 0;
                        inArgs = 1;
                    }
                    else
                    {
                        // Characters with codes up to 26 are never stored, and characters inside a
                        // comment are not stored either.
                        if (inComment == 0 && ((int)ch) > 26)
                        {   // 0 - 26 test fixes rendition bug
                            if (inArgs != 0)
                            {
                                CtrlArgs[true_word_len] = ch;
                            }
                            else
                            {
                                CurWord[true_word_len] = ch;
                            }
                            true_word_len++;
                        }

                        // When the last eight argument characters equal ";base64," (compared
                        // case-insensitively), capture starts. This can happen only once per tag,
                        // because pBase64 must still be null.
                        if (ch == ',')
                        {			// BASE64 data starts after ";base64," in the args
                            if (inArgs != 0 && inComment == 0 && pBase64 == null && InBase64 == 0 && (true_word_len > 8))
                            {
                                string check = ";base64,";
                                int len = check.Length;
                                string ptr = new string(CtrlArgs, true_word_len - len, len);
                                if (strcmpi(ptr, check) == 0)
                                {
                                    BufferLength = 1000;
                                    pBase64 = new byte[BufferLength + 10];
                                    Base64Len = 0;
                                    InBase64 = 1;
                                }
                            }
                        }
                        // A tag name of exactly "!--" opens a comment, and characters after it are
                        // no longer stored.
                        if (inComment == 0 && true_word_len == 3 && CurWord[0] == '!' && CurWord[1] == '-' && CurWord[2] == '-')
                        {
                            inComment = 1;
                        }
                    }
                }
                // The base64 data and its length are handed to html whether or not any was found.
                // Without it they are null and 0.
                html.pBase64 = pBase64;
                html.Base64Len = Base64Len;

                // If no space was seen, the whole text read is the tag name.
                if (inArgs != 0)
                {
                    html.CtrlArgs = new string(CtrlArgs, 0, true_word_len);
                }
                else
                {
                    html.CurWord = new string(CurWord, 0, true_word_len);
                    html.WordLen = true_word_len;
                }
            }
            // delete trailing spaces
            html.CurWord.Trim();
            html.CtrlArgs.Trim();

            // A leading '/' marks a closing tag, and the slash is removed from the name.
            if (html.CurWord.Length > 0 && html.CurWord[0] == '/')
            {
                html.GroupEnd = true;
                html.CurWord = html.CurWord.Substring(1);  // skip slash
            }
            else
            {
                html.GroupBegin = true;
            }
            // A trailing '/' on the arguments, or on the name when there are no arguments, marks a
            // self-closing tag: "<br/>" gives name "br" with both GroupBegin and GroupEnd set.
            if (html.GroupBegin)
            {
                if (inArgs != 0)
                {
                    true_word_len = html.CtrlArgs.Length;
                    if (true_word_len > 0 && html.CtrlArgs[true_word_len - 1] == '/')
                    {   // final args like <form /> 
                        html.GroupEnd = true;
                        true_word_len--;
                        html.CtrlArgs = html.CtrlArgs.Substring(0, true_word_len);		// remove slash
                    }
                }
                else
                {
                    true_word_len = html.CurWord.Length;
                    if (true_word_len > 0 && html.CurWord[true_word_len - 1] == '/')
                    {
                        html.GroupEnd = true;
                        true_word_len--;
                        html.CurWord = html.CurWord.Substring(0, true_word_len);
                    }
                }
            }
            //*************************************
            // ** handle group begin
            //*************************************
            if (html.GroupBegin)
            {
                // Text collected before this tag is sent out before a new group is pushed, so it
                // keeps the properties of the enclosing group.
                if (!SendHtmlText(html))
                {
                    return false;
                }
                PushHtmlGroup(html);
            }
            // ControlCount is counted on whichever group is current after any push.
            Word.ClsHtmlGroup Group = html.group[html.GroupLevel];
            Group.ControlCount++;
            return true;
        }


        //**************************
        // ** ExtractHtmlIndent
        //**************************
        internal bool ExtractHtmlIndent(hc.ClsHtml html, string style, ref int pLeftIndent, ref int pRightIndent, ref int pFirstIndent, ref int pPaddingLeft)
        {
            string border_style;
            int width, yTemp, type;
            bool BorderShown, CellVisited;
            Color color;
            bool IsPercent = false;
            // The two flags that mark margin-top and margin-bottom as used are cleared first, so
            // they show only what this style sets.
            hc.ResetUintFlag(ref html.group[html.GroupLevel].GrpStyPropUsed, 1048576 | 2097152);

            // Each property goes through SizeToTwips. A percentage is negated and scaled by the
            // window width: a result of -10 with WinWidth 800 gives 80, which is then converted to
            // twips.
            if (ExtractSpanStyleAttrib(style, "margin-left", out this.html.TempString))
            {
                yTemp = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    yTemp = html.WinWidth * -yTemp / 100;
                    yTemp = ScrToTwipsX(yTemp);
                }
                pLeftIndent = yTemp;
            }
            if (ExtractSpanStyleAttrib(style, "margin-right", out this.html.TempString))
            {
                yTemp = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    yTemp = html.WinWidth * -yTemp / 100;
                    yTemp = ScrToTwipsX(yTemp);
                }
                pRightIndent = yTemp;
            }
            if (ExtractSpanStyleAttrib(style, "margin-top", out this.html.TempString))
            {
                type = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    type = html.WinWidth * -type / 100;
                    type = ScrToTwipsX(type);
                }
                html.group[html.GroupLevel].SpaceBefore = type;
                html.group[html.GroupLevel].GrpStyPropUsed |= 1048576;  // signal TH|TD so as to put this style in right place
            }
            if (ExtractSpanStyleAttrib(style, "margin-bottom", out this.html.TempString))
            {
                type = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    type = html.WinWidth * -type / 100;
                    type = ScrToTwipsX(type);
                }
                // A negative bottom margin from margin-bottom is raised to 0.
                if (type < 0)
                {
                    type = 0;
                }
                html.group[html.GroupLevel].SpaceAfter = type;
                html.group[html.GroupLevel].GrpStyPropUsed |= 2097152;
            }
            string[] cp;
            // The margin shorthand is read after the single properties and overrides them. One
            // value sets all four sides, a second value resets left and right, a third sets
            // bottom, and a fourth sets left. For example, "5px 10px" gives top and bottom 5 and
            // left and right 10.
            if (ExtractSpanStyleAttrib(style, "margin", out this.html.TempString))
            {
                cp = this.html.TempString.Split(' ');
                int k = cp.Length;
                if (cp.Length > 0)
                {
                    for (int j = 0; j < k; j++)
                    {
                        type = SizeToTwips(cp[j], true, true, ref IsPercent);
                        if (IsPercent)
                        {
                            type = html.WinWidth * -type / 100;
                            type = ScrToTwipsX(type);
                        }
                        // j is the position of the value within the shorthand. Positions beyond
                        // the fourth are parsed but not used.
                        switch (j)
                        {
                            case 0: // top
                                html.group[html.GroupLevel].SpaceBefore = type;
                                html.group[html.GroupLevel].GrpStyPropUsed |= 1048576;

                                html.group[html.GroupLevel].SpaceAfter = type;
                                html.group[html.GroupLevel].GrpStyPropUsed |= 2097152;
                                pRightIndent = type;
                                pLeftIndent = type;
                                break;
                            case 1: // right
                                pRightIndent = type;
                                pLeftIndent = type;
                                break;
                            case 2: // bottom
                                html.group[html.GroupLevel].SpaceAfter = type;
                                html.group[html.GroupLevel].GrpStyPropUsed |= 2097152;
                                break;
                            case 3:// left
                                pLeftIndent = type;
                                break;
                        }
                    }
                }
            }
            if (ExtractSpanStyleAttrib(style, "text-indent", out this.html.TempString))
            {
                yTemp = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    yTemp = html.WinWidth * -yTemp / 100;
                    yTemp = ScrToTwipsX(yTemp);
                }
                pFirstIndent = yTemp;
            }
            if (ExtractSpanStyleAttrib(style, "padding-left", out this.html.TempString))
            {
                yTemp = SizeToTwips(this.html.TempString, true, true, ref IsPercent);
                if (IsPercent)
                {
                    yTemp = html.WinWidth * -yTemp / 100;
                    yTemp = ScrToTwipsX(yTemp);
                }
                pPaddingLeft = yTemp;
            }
            // 65776 includes the four side bits 16, 32, 64 and 128 set below. All are cleared
            // before the border properties are read again.
            hc.ResetUintFlag(ref html.group[html.GroupLevel].ParaFlags, 65776);

            // "border" sets all border bits, and each side property after it adds only its own
            // bit. A positive width is needed to set a bit.
            if (ExtractSpanStyleAttrib(style, "border", out border_style))
            {
                CellVisited = false;
                BorderShown = false;
                GetStyBorder(html, border_style, out CellVisited, out width, out BorderShown, out color);
                if (width > 0)
                {
                    html.group[html.GroupLevel].ParaFlags |= 65776;  // signal a change
                }
                // Every side shares one ParaBorderColor, so the last property in the order border,
                // top, bottom, left, right that reports a color decides it.
                if (BorderShown)
                {
                    html.group[html.GroupLevel].ParaBorderColor = color;
                }
            }
            if (ExtractSpanStyleAttrib(style, "border-top", out border_style))
            {
                CellVisited = false;
                BorderShown = false;
                GetStyBorder(html, border_style, out CellVisited, out width, out BorderShown, out color);
                if (width > 0)
                {
                    html.group[html.GroupLevel].ParaFlags |= 16;  // signal a change
                }
                if (BorderShown)
                {
                    html.group[html.GroupLevel].ParaBorderColor = color;
                }
            }
            if (ExtractSpanStyleAttrib(style, "border-bottom", out border_style))
            {
                CellVisited = false;
                BorderShown = false;
                GetStyBorder(html, border_style, out CellVisited, out width, out BorderShown, out color);
                if (width > 0)
                {
                    html.group[html.GroupLevel].ParaFlags |= 32;  // signal a change
                }
                if (BorderShown)
                {
                    html.group[html.GroupLevel].ParaBorderColor = color;
                }
            }
            if (ExtractSpanStyleAttrib(style, "border-left", out border_style))
            {
                CellVisited = false;
                BorderShown = false;
                GetStyBorder(html, border_style, out CellVisited, out width, out BorderShown, out color);
                if (width > 0)
                {
                    html.group[html.GroupLevel].ParaFlags |= 64;  // signal a change
                }
                if (BorderShown)
                {
                    html.group[html.GroupLevel].ParaBorderColor = color;
                }
            }
            if (ExtractSpanStyleAttrib(style, "border-right", out border_style))
            {
                CellVisited = false;
                BorderShown = false;
                GetStyBorder(html, border_style, out CellVisited, out width, out BorderShown, out color);
                if (width > 0)
                {
                    html.group[html.GroupLevel].ParaFlags |= 128;  // signal a change
                }
                if (BorderShown)
                {
                    html.group[html.GroupLevel].ParaBorderColor = color;
                }
            }
            return true;
        }


        /// <summary>
        /// Reads one name/value pair from the start of str and returns the index just past it, or 0
        /// if only separators remain. For ` width="50" height=3` it yields width and 50 and returns
        /// 11.
        /// </summary>
        internal int ExtractNextPair(string str, out string CurWord, out string value, char AssignChar, char delim)
        {
            value = "";
            CurWord = "";
            // enclosed value expected except if delim matches
            char quote1 = '"';
            char quote2 = '\'';
            char quote = '\0';
            bool quote_used = false;

            // skip spaces and find word
            int idx = 0;  // assume beginning
            while (idx < str.Length && (str[idx] == ' ' || str[idx] == ';' || str[idx] == '\t' || str[idx] == '\u00FF'))
            {
                idx++;
            }
            if (idx == str.Length)
            {
                return 0;
            }

            // extract tag name
            int start = idx;
            // A name ends at the assign character, at '=' (always accepted), or at a space.
            while (idx < str.Length && str[idx] != AssignChar && str[idx] != '=' && str[idx] != ' ')
            {
                idx++;
            }
            int len = idx - start;
            CurWord = str.Substring(start, len);

            // A name with no assignment after it returns with an empty value. "nowrap" alone
            // returns its full length, and "nowrap width=5" returns at 'w', so the next call reads
            // width.
            if (idx != str.Length) // got the tag name
            {
                while (idx < str.Length && str[idx] == ' ')
                {
                    idx++;
                }
                if (idx == str.Length)
                {
                    return idx;
                }

                // If the next non-blank character is not an assignment, the name stands alone, and
                // the position of that character is returned.
                if (str[idx] != AssignChar && str[idx] != '=')
                {
                    return idx;
                }
                idx++;  // skip past assign
                while (idx < str.Length && str[idx] == ' ')
                {
                    idx++;
                }
                if (idx == str.Length)
                {
                    return idx;
                }
                // A value may be quoted with either ' or ". Inside quotes, only the same quote
                // character ends it.
                if (str[idx] == quote1 || str[idx] == quote2)
                {  // permit quoted value
                    quote_used = true;
                    quote = (char)str[idx];
                    idx++;
                }
                start = idx;
                for (; idx < str.Length; idx++)
                {
                    if (str[idx] == quote)
                    {
                        break;
                    }
                    // Unquoted, a value ends at a space when no delimiter is given, or at the
                    // delimiter otherwise. Style values such as "1px solid red" therefore keep
                    // their spaces.
                    if (!quote_used && (delim == '\0' && str[idx] == ' ' || str[idx] == delim))
                    {
                        break;
                    }
                }
                len = idx - start;
                value = str.Substring(start, len);
                // The closing quote and one following delimiter are consumed, so the next call
                // starts at the next pair.
                if (idx < str.Length && str[idx] == quote)
                {
                    idx++;
                }
                if (idx < str.Length && delim != '\0' && str[idx] == delim)
                {
                    idx++;
                }
            }
            return idx;  // next pair
        }

        /// <summary>
        /// Reads a style property as name:value pairs separated by ';'.
        /// </summary>
        internal bool ExtractSpanStyleAttrib(string args, string locate, out string OutText)
        {
            bool found = ExtractHtmlAttrib2(args, locate, out OutText, ':', ';');
            // Unlike ExtractHtmlAttrib, a property present with an empty value counts as not
            // found.
            if (found && OutText.Length == 0)
            {
                found = false;
            }
            return found;
        }

    }
}

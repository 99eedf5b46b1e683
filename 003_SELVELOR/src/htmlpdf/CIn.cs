/*
 * Turns pieces of parsed HTML into the converter's layout model: frame sets and frames, CSS style
 * records merged into the current group, div elements rebuilt as one-cell tables, closing of table
 * rows, form button clicks, text box heights and decoding of UTF-8 byte sequences held in
 * characters. Most methods read attributes from html.CtrlArgs through ExtractHtmlAttrib or
 * ExtractSpanStyleAttrib and write to the group at html.GroupLevel, to the table from GetTablePtr,
 * or to the shared state in e. Frames are handled in three steps: BuildFrameSet pre-creates child
 * slots from a rows or cols list, AddFrame fills those slots as frame tags arrive, and
 * CalcFrameSizes turns the stored sizes into positions, recursing into nested sets. ApplyStyle
 * only ORs property bits into a group, so bits from several styles applied to one group add up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

#pragma warning disable CS0168, CS0219, CS0414

namespace htmlpdf
{
    using static hc;    // htmlclass static members
                        // ReSharper disable RedundantBaseConstructorCall
                        // ReSharper disable AssignNullToNotNullAttribute
                        // ReSharper disable PossibleNullReferenceException
                        // ReSharper disable EmptyStatement
                        // ReSharper disable RedundantTypeArgumentsOfMethod
                        // ReSharper disable once CheckNamespace

    internal partial class CIn : COp
    {
        /// <summary>
        /// Sets the length of AttrString and AttrValue, which the constructor allocates, so at most
        /// 30 attribute entries fit in each.
        /// </summary>
        internal const int MaxArgStrings = 30;
        internal string AttrArgs;
        internal char AttrAssignChar;
        internal int AttrCount;
        internal char AttrDelim; // what delimits each attribute, default is space
        internal string[] AttrString; // array of attrib strings;
        internal string[] AttrValue;

        /// <summary>
        /// Starts with empty argument text and no attributes, and uses a space as both the
        /// assignment and the delimiter character. Both 30-slot arrays are allocated here, and each
        /// slot stays null until something fills it.
        /// </summary>
        internal CIn(PDFSubMain Htn) : base(Htn)
        {
            AttrArgs = "";
            AttrString = new string[MaxArgStrings];
            AttrValue = new string[MaxArgStrings];
            AttrAssignChar = ' ';
            AttrDelim = ' ';
            AttrCount = 0;
        }

        /// <summary>
        /// Adds one frame to the frameset of pGroup, or to the root frame e.frame when the group
        /// has none. It reuses a slot that BuildFrameSet pre-created if one is free, and grows the
        /// child array otherwise. It then copies name, src, target, noresize and scrolling from the
        /// tag's attributes. It returns true in every path.
        /// </summary>
        internal bool AddFrame(ClsHtml html, ClsHtmlGroup pGroup)
        {
            string str = "";

            // A group with no frameset of its own sends its frames into the root, and records the
            // root on the group so later frames in the same group also land there.
            if (pGroup.FrameSet == null)
            {
                pGroup.FrameSet = e.frame;
            }

            ClsFrame FrameSet = pGroup.FrameSet;

            // The array only grows when the next index would pass MaxFrames. Slots below MaxFrames
            // were already created by BuildFrameSet and are left in place.
            if ((FrameSet.TotalFrames + 1) > FrameSet.MaxFrames)
            {
                if (FrameSet.MaxFrames == 0)
                {
                    FrameSet.child = new ClsFrame[FrameSet.TotalFrames + 1];
                }
                else
                {
                    FrameSet.child = ReAlloc(FrameSet.child, FrameSet.TotalFrames + 1);
                }
            }

            // Gives the pre-created frame when the index is below MaxFrames. Past that, the slot
            // is still empty and is created below.
            ClsFrame frame = FrameSet.child[FrameSet.TotalFrames];

            FrameSet.TotalFrames += 1;

            // Example: BuildFrameSet with cols "30%,*" leaves MaxFrames 2 and TotalFrames 0. The
            // first two AddFrame calls take child[0] and child[1]. A third call grows the array to
            // 3, finds child[2] empty, raises MaxFrames to 3 and creates a new frame there.
            if (FrameSet.TotalFrames > FrameSet.MaxFrames)
            {
                FrameSet.MaxFrames = FrameSet.TotalFrames;
                frame = FrameSet.child[FrameSet.TotalFrames - 1] = new ClsFrame().init();
                frame.parent = FrameSet;
            }

            // A missing name, src or target is stored as an empty string, so these fields are
            // never left at an earlier value.
            if (!ExtractHtmlAttrib(html.CtrlArgs, "name", out str))
            {
                str = "";
            }

            frame.name = str;
            NormalizeName(ref frame.name);

            if (!ExtractHtmlAttrib(html.CtrlArgs, "src", out str))
            {
                str = "";
            }

            frame.src = str;

            if (!ExtractHtmlAttrib(html.CtrlArgs, "target", out str))
            {
                str = "";
            }

            frame.target = str;

            // Only the presence of noresize counts, and its value is ignored. It sets bit 32.
            if (ExtractHtmlAttrib(html.CtrlArgs, "noresize", out str))
            {
                frame.flags |= 32;
            }

            // Only the values "no" and "0" set bit 64. Any other scrolling value, such as "yes" or
            // "auto", leaves the bit unchanged.
            if (ExtractHtmlAttrib(html.CtrlArgs, "scrolling", out str))
            {
                if (OurCmp(str, "no") || OurCmp(str, "0"))
                {
                    frame.flags |= 64;
                }
            }

            return true;
        }

        /// <summary>
        /// Grows a multiline text box field so that all its wrapped text fits, then resizes the
        /// field's picture to match. It returns false without measuring when feature bit 1024 of
        /// e.HtsFlags2 is off or the box is single-line, and true otherwise, even when the height
        /// stays the same.
        /// </summary>
        internal bool AdjustTextBoxHeight(ClsHtml html, ClsField fld)
        {
            TextBox text = (TextBox) fld.ctl;
            int width = text.Width;
            int OrigHeight = text.Height;
            SizeF gdi;
            int TextHeight = 0;

            if (False(e.HtsFlags2 & 1024) || !text.Multiline)
            {
                return false;
            }

            // determine height of text

            IntPtr hdc = Win32.CreateCompatibleDC(IntPtr.Zero);
            // A memory DC compatible with the screen gives a Graphics object that is used only for
            // MeasureString. Nothing is drawn on it.
            Graphics g = Graphics.FromHdc(hdc);

            Font DrawFont = new Font(text.Font, text.Font.Style);
            // Half a font height is held back for the control's margins. Example: width 200 with a
            // 16-pixel font gives CheckWidth 192. A very narrow box whose result is zero or less
            // uses one font height instead, which keeps the division below from being by zero or a
            // negative number.
            int CheckWidth = width - (DrawFont.Height / 2);

            if (CheckWidth <= 0)
            {
                CheckWidth = DrawFont.Height;
            }

            string[] Lines = text.Lines;

            foreach (var t in Lines)
            {
                gdi = g.MeasureString(t, DrawFont);
                // Each measured line is taken to wrap into its width divided by CheckWidth, plus
                // one, truncated. Example: 400 / 192 = 2.08, plus 1 gives 3.08, which becomes 3
                // lines. A line exactly CheckWidth wide counts as 2 lines.
                int LineCount = (int) ((float) (gdi.Width / CheckWidth) + ((float)1.0));

                // An empty line measures lower than the font, so every line is given at least one
                // font height.
                if (gdi.Height < DrawFont.Height)
                {
                    gdi.Height = DrawFont.Height;
                }

                TextHeight += (int) (LineCount * gdi.Height);
            }

            // Adds a quarter of the font height below the last line. With no lines at all, this
            // padding is the whole height and is smaller than any normal box, so the box is left
            // alone.
            TextHeight += DrawFont.Height / 4;

            // The box only ever grows, never shrinks. The picture size is updated together with
            // the control so that layout sees the same height.
            if (TextHeight > OrigHeight)
            {
                text.Height = TextHeight;
                tern.TerSetPictSize(fld.pict, text.Width, text.Height);
            }

            // The font and the Graphics object are disposed before the DC they were made from is
            // deleted.
            DrawFont.Dispose();
            g.Dispose();

            Win32.DeleteDC(hdc);
            return true;
        }

        internal bool AnimatePict(int pict, StrAnim anim, int align)
        {
            return true;
        }

        /// <summary>
        /// Merges one parsed style record into a group. Each PropUsed or Prop2Used bit that is set
        /// copies the matching value, and bits that are not set leave the group's inherited values
        /// alone. It also derives paragraph flags for div, p and blockquote borders and for
        /// right-to-left flow. It returns true in every path.
        /// </summary>
        internal bool ApplyStyle(ClsHtml html, ClsHtmlGroup pGroup, ClsHtsStyle pStyle)
        {

            // style props
            pGroup.StyPropUsed |= pStyle.PropUsed;
            // Used-property bits are ORed and never cleared here, so the group keeps the bits of
            // every style applied to it.
            pGroup.StyProp2Used |= pStyle.Prop2Used;

            if (True(pStyle.PropUsed & 256))
            {
                pGroup.StyColor = pStyle.color;
            }

            if (True(pStyle.PropUsed & 512))
            {
                pGroup.StyBkColor = pStyle.BkColor;
            }

            if (True(pStyle.PropUsed & 64))
            {

                // For an em-relative size with a parent group, the parent's point size is scaled
                // by TwipsSize / 240. Example: TwipsSize 360 on a parent of 12 points gives 12 *
                // 1.5 = 18. A parent size of 0 falls back to the default font e.HtsFont[0].
                if (True(pStyle.EmUsed & 64) && html.GroupLevel > 0)
                {
                    double Mult = (double) pStyle.TwipsSize / (240);
                    int lastsize = html.group[html.GroupLevel - 1].PointSize;

                    if (lastsize == 0)
                    {
                        lastsize = e.HtsFont[0].PointSize;
                    }
                    pGroup.PointSize = (int) (lastsize * Mult);
                }
                else if (pStyle.TwipsSize < 0)
                {
                    // A negative TwipsSize is read as a percentage of the root group's size, or of
                    // the default font if the root has no size. Example: -150 on a 12-point root
                    // gives 12 * 150 / 100 = 18.
                    int pts = html.group[0].PointSize > 0 ? html.group[0].PointSize : e.HtsFont[0].PointSize;
                    pGroup.PointSize = pts * -pStyle.TwipsSize / 100;
                }
                else
                {
                    // Otherwise the size is in twips, 20 per point. Example: 240 twips gives 12
                    // points.
                    pGroup.PointSize = pStyle.TwipsSize / 20;
                }
            }

            // An em-based indent is scaled by PointSize / 12 using the point size set just above,
            // so this block must stay after the font size block. Example: an indent of 360 at 18
            // points becomes 540.
            if (True(pStyle.PropUsed & 1))
            {
                int LeftIndent = pStyle.LeftIndent;

                if (True(pStyle.EmUsed & 1))
                {
                    LeftIndent = MulDiv(LeftIndent, pGroup.PointSize, 12);
                }

                // A list item adds the indent to both the left and the first-line indent, so
                // nested items build up indentation. Every other tag replaces the left indent.
                if (strcmpi(html.CurWord, "li") == 0)
                {
                    pGroup.LeftIndent += LeftIndent;
                    pGroup.FirstIndent += LeftIndent;
                }
                else
                {
                    pGroup.LeftIndent = LeftIndent;
                }

                pGroup.sty.LeftIndent = LeftIndent;

                if (html.GroupLevel > 0)
                {
                    // A label also adds its indent to the parent group, so the parent's content
                    // shifts as well.
                    if (strcmpi(html.CurWord, "label") == 0)
                    {
                        ClsHtmlGroup parentgrp = html.group[html.GroupLevel - 1];
                        parentgrp.LeftIndent += LeftIndent;
                    }
                }
            }

            if (True(pStyle.PropUsed & 2))
            {
                pGroup.RightIndent = pStyle.RightIndent;
            }

            if (True(pStyle.PropUsed & 4))
            {
                pGroup.FirstIndent = pStyle.FirstIndent;
            }

            if (True(pStyle.PropUsed & 1048576))
            {
                pGroup.SpaceBefore = pStyle.SpaceBefore;
            }

            if (True(pStyle.PropUsed & 2097152))
            {
                pGroup.SpaceAfter = pStyle.SpaceAfter;
            }

            if (True(pStyle.PropUsed & 65536))
            {
                // The bits under mask 3075 are cleared before the style's bits are written. Every
                // other ParaFlags bit is kept.
                ResetUintFlag(ref pGroup.ParaFlags, 3075);
                pGroup.ParaFlags |= pStyle.ParaFlags & 3075;
            }

            if (True(pStyle.PropUsed & 4096))
            {
                pGroup.sty.valign = pStyle.valign;
            }

            if (True(pStyle.PropUsed & 128) && (pStyle.TypeFace != null) && (pStyle.TypeFace.Length > 0))
            {
                pGroup.FontFace = pStyle.TypeFace;
            }

            // Each font-style property bit either sets or clears the matching style bit. A style
            // that declares a property without the flag, such as normal weight, therefore removes
            // a flag the group inherited.
            if (True(pStyle.PropUsed & 8))
            {
                if (True(pStyle.FontStyles & 4))
                {
                    pGroup.style |= 4;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 4);
                }
            }

            if (True(pStyle.PropUsed & 16))
            {
                if (True(pStyle.FontStyles & 131072))
                {
                    pGroup.style |= 131072;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 131072);
                }
            }

            if (True(pStyle.PropUsed & 32))
            {
                if (True(pStyle.FontStyles & 2))
                {
                    pGroup.style |= 2;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 2);
                }
            }

            if (True(pStyle.PropUsed & 1024))
            {
                if (True(pStyle.FontStyles & 1))
                {
                    pGroup.style |= 1;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 1);
                }
            }

            if (True(pStyle.PropUsed & 2048))
            {
                if (True(pStyle.FontStyles & 8))
                {
                    pGroup.style |= 8;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 8);
                }
            }

            if (True(pStyle.PropUsed & 16777216))
            {
                if (True(pStyle.FontStyles & 64))
                {
                    pGroup.style |= 64;
                }
                else
                {
                    ResetUintFlag(ref pGroup.style, 64);
                }
            }

            if (True(pStyle.PropUsed & 134217728))
            {
                pGroup.expand = pStyle.expand;
            }

            // root style props

            if (True(pStyle.PropUsed & 256))
            {
                // The same color value is also stored as the group's text color, and the
                // background below likewise, so both pairs stay in step.
                pGroup.TextColor = pStyle.color;
            }

            if (True(pStyle.PropUsed & 512))
            {
                pGroup.TextBkColor = pStyle.BkColor;
            }

            if (True(pStyle.PropUsed & 131072))
            {
                pGroup.width = pStyle.width;
            }

            if (True(pStyle.PropUsed & 262144))
            {
                pGroup.height = pStyle.height;
            }

            // Bit 64 of ParaFlags1 is only ever set here, never cleared.
            if (True(pStyle.PropUsed & 33554432))
            {
                pGroup.ParaFlags1 |= 64;
            }

            if (True(pStyle.PropUsed & 4194304))
            {
                pGroup.sty.BorderWidth = pStyle.BorderWidth;
            }

            if (True(pStyle.PropUsed & 8388608))
            {
                pGroup.sty.BorderColor = pStyle.BorderColor;
            }

            if (True(pStyle.Prop2Used & 1))
            {
                pGroup.sty.BrdrTopWidth = pStyle.BrdrTopWidth;
            }

            if (True(pStyle.Prop2Used & 4))
            {
                pGroup.sty.BrdrBotWidth = pStyle.BrdrBotWidth;
            }

            if (True(pStyle.Prop2Used & 16))
            {
                pGroup.sty.BrdrLeftWidth = pStyle.BrdrLeftWidth;
            }

            if (True(pStyle.Prop2Used & 64))
            {
                pGroup.sty.BrdrRightWidth = pStyle.BrdrRightWidth;
            }

            if (True(pStyle.Prop2Used & 2))
            {
                pGroup.sty.BrdrTopColor = pStyle.BrdrTopColor;
            }

            if (True(pStyle.Prop2Used & 8))
            {
                pGroup.sty.BrdrBotColor = pStyle.BrdrBotColor;
            }

            if (True(pStyle.Prop2Used & 32))
            {
                pGroup.sty.BrdrLeftColor = pStyle.BrdrLeftColor;
            }

            if (True(pStyle.Prop2Used & 128))
            {
                pGroup.sty.BrdrRightColor = pStyle.BrdrRightColor;
            }

            // For block tags, the border-width property sets ParaFlags bits 65776, and each
            // per-side border width sets its own bit: top 16, bottom 32, left 64 and right 128.
            if (strcmpi(html.CurWord, "div") == 0 || strcmpi(html.CurWord, "p") == 0 ||
                strcmpi(html.CurWord, "blockquote") == 0)
            {
                if (True(pStyle.PropUsed & 4194304))
                {
                    pGroup.ParaFlags |= 65776;
                }

                if (True(pStyle.Prop2Used & 1))
                {
                    pGroup.ParaFlags |= 16;
                }

                if (True(pStyle.Prop2Used & 4))
                {
                    pGroup.ParaFlags |= 32;
                }

                if (True(pStyle.Prop2Used & 16))
                {
                    pGroup.ParaFlags |= 64;
                }

                if (True(pStyle.Prop2Used & 64))
                {
                    pGroup.ParaFlags |= 128;
                }
            }

            // The bullet character and the list type are always copied together.
            if (True(pStyle.Prop2Used & 8192))
            {
                pGroup.sty.BltChar = pStyle.BltChar;
                pGroup.sty.ListType = pStyle.ListType;
            }

            // A flow of 0 means the style gave no flow, so the group keeps the flow it inherited.
            if (pStyle.flow != 0)
            {
                pGroup.sty.flow = pStyle.flow;
            }

            // A flow of 2 without an explicit paragraph-flag property puts value 2 under mask
            // 3075. It also marks property 65536 as used, so later code sees the flags as set by a
            // style.
            if ((pStyle.flow == 2) && False(pStyle.PropUsed & 65536))
            {
                ResetUintFlag(ref pGroup.ParaFlags, 3075);
                pGroup.ParaFlags |= 2;
                pGroup.StyPropUsed |= 65536;
            }

            // 12582912 is 4194304 | 8388608, the BorderWidth and BorderColor bits tested above.
            // Because StyProp2Used builds up across calls, bit 4096 from any earlier style also
            // removes these border bits from both the group and its sty.
            if (True(pGroup.StyProp2Used & 4096))
            {
                ResetUintFlag(ref pGroup.StyPropUsed, 12582912);
                ResetUintFlag(ref pGroup.sty.PropUsed, 12582912);
            }

            return true;
        } // !ApplyStyle

        /// <summary>
        /// Rebuilds a div as a one-cell table. It opens or nests a table level, resets that table's
        /// state, resets the group's font and indents, and then reads width, height, direction,
        /// colors, background image, border and padding. Attributes are read first and the inline
        /// style is read after, so the style wins where both are given. It returns false only when
        /// SetCellId fails.
        /// </summary>
        internal bool BeginTableForDiv(ClsHtml html)
        {

            ClsHtmlTable PrevTable = null;

            string str;
            int level = html.GroupLevel;
            ClsHtmlGroup[] group = html.group;
            bool temp = false;

            // PrevTable is read before TableLevel changes. A new nested table can therefore
            // inherit the cell background of the table that encloses it.
            if (html.InTable)
            {
                PrevTable = GetTablePtr(html);
            }

            // Inside a table the level goes one deeper. Otherwise this becomes the top-level table
            // at level 0.
            if (html.InTable)
            {
                html.TableLevel += 1;
            }
            else
            {
                html.TableLevel = 0;
            }

            ClsHtmlTable TablePtr = GetTablePtr(html);

            html.InTable = true;
            html.TableFound = true;
            TablePtr.RowSpan = 1;
            TablePtr.ColSpan = 1;
            TablePtr.CellId = 0;
            TablePtr.NewRow = true;
            TablePtr.InCell = false;
            TablePtr.TotalCols = 0;
            TablePtr.CurCol = 0;
            TablePtr.TableAlign = 0;
            TablePtr.rtl = false;
            TablePtr.tbl.CellWidth = 0;
            TablePtr.RowHeight = 0;
            TablePtr.tbl.CellLeftWidth = TablePtr.tbl.CellRightWidth = TablePtr.tbl.CellTopWidth =
                TablePtr.tbl.CellBotWidth = 0;
            TablePtr.TableBorderWidth = 0;
            TablePtr.SaveCaption = false;
            TablePtr.pCapFirst = TablePtr.pCapLast = null;
            // The cell margin is set to -1 here, unlike the other cell measurements, which start
            // at 0.
            TablePtr.tbl.CellMargin = -1;
            TablePtr.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE;
            TablePtr.tbl.CellAlign = 0;
            TablePtr.RowIndent = group[level].LeftIndent;
            TablePtr.tbl.OrigCellSpacing = 0;
            TablePtr.tbl.cellspacing = 0;
            TablePtr.tbl.cellpadding = 0;
            TablePtr.tbl.CellVertAlign = 0;
            TablePtr.StyId = group[level].StyId;
            TablePtr.TotalGrpCols = 0;
            TablePtr.col = null;
            TablePtr.TblPictId = 0;
            TablePtr.rules = 0;
            TablePtr.tframe = 0;
            TablePtr.LayoutFixed = false;
            // The group's font, indents and border flags are cleared so the cell starts plain.
            // SetStyleInfo then applies this level's style again on top of the cleared values.
            group[level].font = 0;
            group[level].style = 0;
            group[level].FontFace = "";
            group[level].FontSize = 0;
            group[level].PointSize = 0;
            group[level].TextColor = SELVELOR.tc.CLR_BLACK;
            group[level].expand = 0;
            group[level].LeftIndent = group[level].RightIndent = group[level].FirstIndent = 0;
            ResetUintFlag(ref group[level].ParaFlags, 65776);

            SetStyleInfo(html, level);

            // Width precedence is the width attribute, then a width from the style (bit 131072),
            // then 0. Height below follows the same order with bit 262144.
            if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out e.TempString))
            {
                TablePtr.TableWidth = SizeToTwips(e.TempString, true, true, ref temp);
            }
            else if (True(group[level].StyPropUsed & 131072))
            {
                TablePtr.TableWidth = group[level].width;
            }
            else
            {
                TablePtr.TableWidth = 0; // tons of HTML still uses 640 for default but auto works better for text
            }

            if (ExtractHtmlAttrib(html.CtrlArgs, "height", out e.TempString))
            {
                TablePtr.RowHeight = SizeToTwips(e.TempString, true, true, ref temp);
            }
            else if (True(group[level].StyPropUsed & 262144))
            {
                TablePtr.RowHeight = group[level].height;
            }
            else
            {
                TablePtr.RowHeight = 0;
            }

            // dir="rtl" or an inherited style flow of 2 sets ParaFlow to 2. Any other dir value
            // leaves ParaFlow unchanged.
            if (ExtractHtmlAttrib(html.CtrlArgs, "dir", out e.TempString))
            {
                if (strcmpi(e.TempString, "rtl") == 0)
                {
                    group[level].ParaFlow = 2;
                }
            }
            else if (group[level].sty.flow == 2)
            {
                group[level].ParaFlow = 2;
            }

            group[level].FirstIndent = 0;

            // font was zeroed above, so this case can only occur when SetStyleInfo set font to 9.
            if (group[level].font == 9)
            {
                TablePtr.RowIndent = WM_MBUTTONUP;
                group[level].font = 0;
                SetFlagMisc(ref group[level].AuxFlags, 0);
                group[level].LeftIndent = 0;
            }

            // Background precedence is the bgcolor attribute, then the style background, then the
            // enclosing table's cell color, then the window background if one was set, and finally
            // white.
            if (ExtractHtmlAttrib(html.CtrlArgs, "bgcolor", out e.TempString))
            {
                TablePtr.tbl.CellBackColor = ExtractColor(e.TempString);
                // An explicit white is stored as CLR_WHITE_FORCE. This keeps it apart from the
                // CLR_WHITE default given above.
                if (TablePtr.tbl.CellBackColor == hc.CLR_WHITE)
                {
                    TablePtr.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
                }
            }
            else if (True(group[level].StyPropUsed & 512))
            {
                TablePtr.tbl.CellBackColor = group[level].StyBkColor;
            }
            else if (PrevTable != null)
            {
                TablePtr.tbl.CellBackColor = PrevTable.cell.CellBackColor;
            }
            else if (e.BkColorSet)
            {
                TablePtr.tbl.CellBackColor = e.NewWinBkColor;
            }
            else
            {
                TablePtr.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE;
            }

            string Temp;

            // Either attribute name inserts the image and records its picture id on the table.
            if (ExtractHtmlAttrib(html.CtrlArgs, "background", out e.TempString) ||
                ExtractHtmlAttrib(html.CtrlArgs, "background-image", out e.TempString))
            {
                Temp = e.TempString;
                TablePtr.TblPictId = InsertHtmlPict(Temp, 0);
            }
            else if (True(group[level].StyPropUsed & 512))
            {
                TablePtr.tbl.CellBackColor = group[level].StyBkColor;
            }

            // A bordercolor attribute colors the table and all four cell sides. Without it, the
            // table border color is CLR_AUTO.
            if (ExtractHtmlAttrib(html.CtrlArgs, "bordercolor", out e.TempString))
            {
                TablePtr.TableBorderColor = ExtractColor(e.TempString);
                TablePtr.tbl.CellLeftColor = TablePtr.TableBorderColor;
                TablePtr.tbl.CellRightColor = TablePtr.TableBorderColor;
                TablePtr.tbl.CellTopColor = TablePtr.TableBorderColor;
                TablePtr.tbl.CellBotColor = TablePtr.TableBorderColor;
            }
            else
            {
                TablePtr.TableBorderColor = hc.CLR_AUTO;
            }

            /********** STYLE **********/

            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out str))
            {

                string Buf;
                int k, s;
                Color BorderColor;
                int BorderSize;
                bool pBorder;
                bool pColor;
                string str2;

                if (ExtractSpanStyleAttrib(str, "background-color", out Buf))
                { // if transparent, stays WHITE
                    if (strcmpi(Buf, "transparent") != 0)
                    {
                        TablePtr.tbl.CellBackColor = ExtractColor(Buf);
                    }

                    if (IsSameColor(TablePtr.tbl.CellBackColor, SELVELOR.tc.CLR_WHITE))
                    {
                        TablePtr.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
                    }
                }

                // The background shorthand is used as a color only when it names neither
                // transparent nor a url, and only its first space-separated word is taken.
                // Example: "red no-repeat" gives "red".
                if (ExtractSpanStyleAttrib(str, "background", out Buf))
                {
                    if (Buf.IndexOf("transparent") < 0 && Buf.IndexOf("url") < 0)
                    {
                        k = Buf.IndexOf(' ');
                        if (k > 0)
                        {
                            Buf = Buf.Substring(0, k);
                        }

                        TablePtr.tbl.CellBackColor = ExtractColor(Buf);
                    }

                    // The white-to-force step runs on whatever color is now stored, even when the
                    // value was skipped as transparent or a url.
                    if (IsSameColor(TablePtr.tbl.CellBackColor, SELVELOR.tc.CLR_WHITE))
                    {
                        TablePtr.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
                    }
                }

                if (ExtractSpanStyleAttrib(str, "float", out e.TempString) && strcmpi(e.TempString, "right") == 0)
                {
                    TablePtr.TableAlign = 2;
                }

                if (ExtractSpanStyleAttrib(str, "width", out e.TempString))
                {
                    TablePtr.TableWidth = SizeToTwips(e.TempString, true, true, ref temp);
                }

                if (ExtractSpanStyleAttrib(str, "height", out e.TempString))
                {
                    TablePtr.RowHeight = SizeToTwips(e.TempString, true, true, ref temp);
                }

                if (ExtractSpanStyleAttrib(str, "border-width", out e.TempString))
                {
                    TablePtr.TableBorderWidth = SizeToTwips(e.TempString, true, true, ref temp);
                }

                // Every per-side border color writes the single TableBorderColor, so the last one
                // present wins. The order is top, bottom, left, right, border-color, then the
                // border shorthand.
                if (ExtractSpanStyleAttrib(str, "border-top-color", out e.TempString))
                {
                    TablePtr.TableBorderColor = ExtractColor(e.TempString);
                }

                if (ExtractSpanStyleAttrib(str, "border-bottom-color", out e.TempString))
                {
                    TablePtr.TableBorderColor = ExtractColor(e.TempString);
                }

                if (ExtractSpanStyleAttrib(str, "border-left-color", out e.TempString))
                {
                    TablePtr.TableBorderColor = ExtractColor(e.TempString);
                }

                if (ExtractSpanStyleAttrib(str, "border-right-color", out e.TempString))
                {
                    TablePtr.TableBorderColor = ExtractColor(e.TempString);
                }

                if (ExtractSpanStyleAttrib(str, "border-color", out e.TempString))
                {
                    TablePtr.TableBorderColor = ExtractColor(e.TempString);
                }

                // The border shorthand only replaces the width or the color when GetStyBorder
                // reports that part as present.
                if (ExtractSpanStyleAttrib(str, "border", out e.TempString))
                {
                    pBorder = pColor = false;
                    str2 = e.TempString;
                    GetStyBorder(html, str2, out pBorder, out BorderSize, out pColor, out BorderColor);
                    if (pBorder)
                    {
                        TablePtr.TableBorderWidth = BorderSize;
                    }

                    if (pColor)
                    {
                        TablePtr.TableBorderColor = BorderColor;
                    }
                }

                // CellAlign is reset first, so only one alignment bit is ever set. Values other
                // than right, center and justify, including left, give 1024.
                if (ExtractSpanStyleAttrib(str, "text-align", out e.TempString))
                {
                    TablePtr.tbl.CellAlign = 0;
                    if (strcmpi(e.TempString, "right") == 0)
                    {
                        TablePtr.tbl.CellAlign |= 2;
                    }
                    else if (strcmpi(e.TempString, "center") == 0)
                    {
                        TablePtr.tbl.CellAlign |= 1;
                    }
                    else if (strcmpi(e.TempString, "justify") == 0)
                    {
                        TablePtr.tbl.CellAlign |= 2048;
                    }
                    else
                    {
                        TablePtr.tbl.CellAlign |= 1024;
                    }
                }

                // Top and bottom padding are converted from twips to screen units with
                // TwipsToScrY. Left and right padding below stay in twips.
                if (ExtractSpanStyleAttrib(str, "padding-top", out e.TempString))
                {
                    s = SizeToTwips(e.TempString, true, true, ref temp);
                    TablePtr.tbl.CellPaddingTop = TwipsToScrY(s);
                }

                if (ExtractSpanStyleAttrib(str, "padding-bottom", out e.TempString))
                {
                    s = SizeToTwips(e.TempString, true, true, ref temp);
                    TablePtr.tbl.CellPaddingBot = TwipsToScrY(s);
                }

                if (ExtractSpanStyleAttrib(str, "padding-left", out e.TempString))
                {
                    TablePtr.tbl.CellPaddingLeft = SizeToTwips(e.TempString, true, true, ref temp);
                }

                if (ExtractSpanStyleAttrib(str, "padding-right", out e.TempString))
                {
                    TablePtr.tbl.CellPaddingRight = SizeToTwips(e.TempString, true, true, ref temp);
                }

            } // !STYLE PARSING

            // cell, row and thead are all assigned from tbl before the cell width is set to the
            // table width.
            ReadFontStyles(html);
            TablePtr.cell = TablePtr.row = TablePtr.thead = TablePtr.tbl;
            TablePtr.cell.CellWidth = TablePtr.TableWidth;

            // If SetCellId fails, the method returns before the group is marked DivToTable.
            if (!SetCellId(html))
            {
                return false;
            }

            group[level].DivToTable = true;
            return true;

        } // !BeginTableForDiv

        /// <summary>
        /// Returns true unless the border style is none, hidden or dotted. The comparison ignores
        /// case, and the html argument is not used.
        /// </summary>
        internal bool BorderSet(ClsHtml html, string str)
        {
            return (strcmpi(str, "none") != 0) && (strcmpi(str, "hidden") != 0) && (strcmpi(str, "dotted") != 0);
        }

        /// <summary>
        /// Creates a frameset from a frameset tag. A nested tag becomes a child frame of the
        /// group's current set. The first top-level tag uses the root e.frame. Any later top-level
        /// tag only sets bit 4 in e.UsfList and returns. The set is then split along rows or cols,
        /// with one pre-created child per list entry, and border visibility is read last. It
        /// returns true in every path.
        /// </summary>
        internal bool BuildFrameSet(ClsHtml html, ClsHtmlGroup pGroup)
        {
            int i;
            string rowcol;
            ClsFrame FrameSet;
            string RowList = "";
            string ColList = "";
            int TotalRows = 0;
            int TotalCols = 0;
            ClsFrame FrameSet1, FrameSet2;

            // The nested set takes the next child slot of the parent set, growing the array when
            // needed, exactly as AddFrame does for a plain frame.
            if (pGroup.FrameSet != null)
            {
                FrameSet2 = pGroup.FrameSet;

                if ((FrameSet2.TotalFrames + 1) > FrameSet2.MaxFrames)
                {
                    if (FrameSet2.MaxFrames == 0)
                    {
                        FrameSet2.child = new ClsFrame[FrameSet2.TotalFrames + 1];
                    }
                    else
                    {
                        FrameSet2.child = ReAlloc(FrameSet2.child, FrameSet2.TotalFrames + 1);
                    }

                    FrameSet1 = FrameSet2.child[FrameSet2.TotalFrames] = new ClsFrame().init();
                    FrameSet2.TotalFrames += 1;
                    FrameSet2.MaxFrames = FrameSet2.TotalFrames;
                }
                else
                {
                    FrameSet1 = FrameSet2.child[FrameSet2.TotalFrames];
                    FrameSet2.TotalFrames += 1;
                }

                FrameSet1.parent = FrameSet2;
                FrameSet = FrameSet1;
            }
            else if (e.frame.MaxFrames == 0)
            {
                // The root is used only while it has no children yet, that is, while MaxFrames is
                // 0.
                FrameSet = e.frame;
            }
            else
            {
                // The root already has children, so this second top-level frameset is not built.
                e.UsfList |= 4;
                return true;
            }

            pGroup.FrameSet = FrameSet;
            FrameSet.IsFrameSet = true;

            // The number of entries is the number of commas plus one. Example: "20%,*,100" gives
            // 3.
            if (ExtractHtmlAttrib(html.CtrlArgs, "rows", out RowList))
            {
                for (i = 0; i < RowList.Length; i++)
                {
                    if (RowList[i] == ',')
                    {
                        TotalRows += 1;
                    }
                }

                TotalRows += 1;
            }

            if (ExtractHtmlAttrib(html.CtrlArgs, "cols", out ColList))
            {
                for (i = 0; i < ColList.Length; i++)
                {
                    if (ColList[i] == ',')
                    {
                        TotalCols += 1;
                    }
                }

                TotalCols += 1;
            }

            // The list with more entries decides the split. Rows set flag 2, and a tie, including
            // both lists being absent, picks cols and sets flag 4. Example: rows "50%,50%" with no
            // cols gives 2 against 0, so rows are used.
            if (TotalRows > TotalCols)
            {
                rowcol = RowList;
                FrameSet.flags |= 2;
            }
            else
            {
                rowcol = ColList;
                FrameSet.flags |= 4;
            }

            string chunk = "";

            // i runs up to Length inclusive so that the last chunk, which has no trailing comma,
            // is still turned into a frame.
            for (i = 0; i <= rowcol.Length; i++)
            {
                if ((i == rowcol.Length) || (rowcol[i] == ','))
                {

                    chunk = chunk.Trim();
                    // Only MaxFrames grows here and TotalFrames does not. AddFrame later fills
                    // these slots in order.
                    FrameSet.MaxFrames += 1;

                    if (FrameSet.MaxFrames == 1)
                    {
                        FrameSet.child = new ClsFrame[FrameSet.MaxFrames];
                    }
                    else
                    {
                        FrameSet.child = ReAlloc(FrameSet.child, FrameSet.MaxFrames);
                    }

                    ClsFrame frame2 = FrameSet.child[FrameSet.MaxFrames - 1] = new ClsFrame().init();

                    frame2.parent = FrameSet;
                    frame2.width = FrameSet.width;
                    frame2.height = FrameSet.height;

                    int len = chunk.Length;

                    // A trailing '%' sets flag 16 for a percentage, and a trailing '*' sets flag 8
                    // for a relative share. Either suffix is removed before the number is read.
                    // Example: "25%" becomes size 25 with flag 16.
                    if (len > 0 && chunk[len - 1] == '%')
                    {
                        frame2.flags |= 16;
                        chunk = chunk.Substring(0, len - 1);
                    }
                    else if (len > 0 && chunk[len - 1] == '*')
                    {
                        frame2.flags |= 8;
                        chunk = chunk.Substring(0, len - 1);
                    }

                    frame2.size = ToInt(chunk);
                    chunk = "";
                }
                else
                {
                    chunk += rowcol[i];
                }
            }

            FrameSet.flags |= 1; // frame borders are visible unless overriden

            // When frameborder is present, border is not consulted. Only the values "no" and "0"
            // clear bit 1.
            if (ExtractHtmlAttrib(html.CtrlArgs, "frameborder", out rowcol))
            {
                if (OurCmp(rowcol, "no") || OurCmp(rowcol, "0"))
                {
                    ResetUintFlag(ref FrameSet.flags, 1);
                }
            }
            else if (ExtractHtmlAttrib(html.CtrlArgs, "border", out rowcol))
            {
                if (OurCmp(rowcol, "no") || OurCmp(rowcol, "0"))
                {
                    ResetUintFlag(ref FrameSet.flags, 1);
                }
            }

            return true;

        } // !BuildFrameSet

        /// <summary>
        /// Appends inline style text to the shared e.pStyleBuf, creating the buffer on first use.
        /// Null or empty text is ignored, and the method always returns true.
        /// </summary>
        internal bool BuildStyleBuf(ClsHtml html, string pStyText)
        {
            if ((pStyText != null) && (pStyText.Length > 0))
            {
                if (e.pStyleBuf == null)
                {
                    e.pStyleBuf = "";
                }

                e.pStyleBuf += pStyText;
            }

            return true;
        }

        /// <summary>
        /// Handles clicks from form buttons. It finds the field whose control raised the event,
        /// then either resets the form or submits it, depending on the field type. A sender that
        /// matches no field does nothing.
        /// </summary>
        internal void ButtonClick(object sender, EventArgs ev)
        {
            int i;
            // ReSharper disable once UnusedVariable
            Button button = (Button) sender;

            // Linear search. When the loop finishes without a match, i equals TotalFields.
            for (i = 0; i < e.TotalFields; i++)
            {
                if (e.InField[i].ctl == (Control) sender)
                {
                    break;
                }
            }

            if (i != e.TotalFields)
            {

                ClsField field = e.InField[i];

                // A type-3 button reinitializes every other field of the same form, leaving the
                // type-3 buttons themselves untouched. The field is captured before i is reused
                // for this loop.
                if (field.type == 3)
                {

                    for (i = 0; i < e.TotalFields; i++)
                    {

                        // clear all fields except for default buttons

                        if (e.InField[i].FormId == field.FormId && e.InField[i].type != 3)
                        {
                            InitControl(e.InField[i]);
                        }
                    }

                    return;
                }

                // A type-2 button sends the data of its form. Any other field type does nothing on
                // click.
                if (field.type == 2)
                {
                    SendFormData(field.FormId);
                }
            }

        } // !ButtonClick

        /// <summary>
        /// Divides a frameset's area among its children along one axis, then places the children
        /// one after another from the set's x and y. Space is given out in three passes. Fixed
        /// sizes go first, then percentages of what remains, then '*' shares of the rest, and each
        /// frame is clamped to the space still left. Nested framesets are sized recursively once
        /// their own box is known. It returns true in every path.
        /// </summary>
        internal bool CalcFrameSizes(ClsFrame FrameSet)
        {
            int i;
            int fractotal = 0;
            int cumtotal = 0;
            int abstotal = 0;
            int relwidthtotal = 0;
            int FrameBorderWidth = 0;

            if ((FrameSet.TotalFrames != 0) && FrameSet.IsFrameSet)
            {

                if (True(FrameSet.flags & 1))
                {
                    FrameBorderWidth = 0;
                }

                for (i = 0; i < FrameSet.TotalFrames; i++)
                {

                    ClsFrame frame = FrameSet.child[i];

                    // set up relative sizes

                    if (True(frame.flags & 8))
                    {
                        // A '*' with no number counts as one share.
                        if (frame.size == 0)
                        {
                            frame.size = 1;
                        }

                        relwidthtotal += frame.size;
                    }
                    else if (True(frame.flags & 16))
                    {
                        fractotal += frame.size;
                    }
                    else
                    {
                        abstotal += frame.size;
                    }

                    // Every child first gets the set's full width and height. The split below then
                    // changes only one axis, so the other axis keeps the full size.
                    frame.width = FrameSet.width;
                    frame.height = FrameSet.height;
                }

                // Percentages are scaled to add up to 100 only when no '*' frames exist. Example:
                // 30% and 30% add up to 60, and each becomes 30 * 100 / 60 = 50.
                if (relwidthtotal == 0 && fractotal != 100 && fractotal != 0)
                {
                    //normalize relative sizes
                    for (i = 0; i < FrameSet.TotalFrames; i++)
                    {
                        ClsFrame frame = FrameSet.child[i];

                        if (True(frame.flags & 16))
                        {
                            frame.size = MulDiv(frame.size, 100, fractotal);
                        }
                    }
                }

                // compute height of rows

                bool VertSplit = True(FrameSet.flags & 2);
                int cumsize;

                // Flag 2 (rows) divides the height. Otherwise the width is divided.
                if (VertSplit)
                {
                    cumsize = FrameSet.height;
                }
                else
                {
                    cumsize = FrameSet.width;
                }

                for (i = 0; i < FrameSet.TotalFrames; i++)
                {

                    ClsFrame frame = FrameSet.child[i];

                    // first, subtract absolute sizes...
                    if (False(frame.flags & (8 | 16)))
                    {
                        // With visible borders, each fixed-size frame takes 4 more units than its
                        // size. Example: size 100 takes 104.
                        int tempsize = frame.size + FrameBorderWidth;

                        if (True(FrameSet.flags & 1))
                        {
                            tempsize += 4;
                        }

                        if (tempsize > cumsize)
                        {
                            tempsize = cumsize;
                        }

                        if (VertSplit)
                        {
                            frame.height = tempsize;
                        }
                        else
                        {
                            frame.width = tempsize;
                        }

                        cumsize -= tempsize;
                    }
                }

                // Percentages are taken of the space left after the fixed frames, not of the full
                // size.
                int fracsize = cumsize;

                for (i = 0; i < FrameSet.TotalFrames; i++)
                {

                    ClsFrame frame = FrameSet.child[i];

                    // next, subtract fraction sizes... (as a fraction)
                    if (True(frame.flags & 16))
                    {
                        int tempsize = MulDiv(fracsize, frame.size, 100);

                        if (tempsize > cumsize)
                        {
                            tempsize = cumsize;
                        }

                        if (VertSplit)
                        {
                            frame.height = tempsize;
                        }
                        else
                        {
                            frame.width = tempsize;
                        }

                        cumsize -= tempsize;
                    }

                }

                // finally we have to divy up the remaining width/height among the *'s
                int perstar;

                // Each share is the remaining space divided by the total shares, using integer
                // division, so a remainder can stay undivided. Example: width 800 with cols
                // "100,*,2*" and no borders leaves 700, so perstar is 233 and the frames get 233
                // and 466, leaving 1 unit over.
                if (relwidthtotal > 0)
                {
                    perstar = cumsize / relwidthtotal;
                    for (i = 0; i < FrameSet.TotalFrames; i++)
                    {
                        ClsFrame frame = FrameSet.child[i];

                        if (True(frame.flags & 8))
                        {
                            int tempsize = perstar * frame.size;

                            if (tempsize > cumsize)
                            {
                                tempsize = cumsize;
                            }

                            if (VertSplit)
                            {
                                frame.height = tempsize;
                            }
                            else
                            {
                                frame.width = tempsize;
                            }
                            cumsize -= tempsize;
                        }
                    }
                }

                // set upper left x,y for next time around

                int x = FrameSet.x;
                int y = FrameSet.y;

                // Frames are placed one after another along the split axis, each starting where
                // the previous one ended.
                for (i = 0; i < FrameSet.TotalFrames; i++)
                {
                    ClsFrame frame = FrameSet.child[i];

                    frame.x = x;
                    frame.y = y;

                    if (VertSplit)
                    {
                        y += frame.height;
                    }
                    else
                    {
                        x += frame.width;
                    }

                    // nested framesets later can get different sizes based on
                    // size width/height of its bounding frame

                    if (frame.IsFrameSet)
                    {
                        // The recursion runs after this frame's size and position are set, so a
                        // nested set is divided inside its bounding frame.
                        CalcFrameSizes(frame);
                    }
                }

            } // !totframes

            return true;

        } // !CalcFrameSizes

        /// <summary>
        /// Returns false when the current group level is at or below the DivGroup level recorded in
        /// that group's entry, and true otherwise.
        /// </summary>
        internal bool CanDescend(ClsHtml html)
        {
            int level = html.GroupLevel;

            if (level <= html.group[level].DivGroup)
            {
                return false;
            }

            return true;
        }

        internal bool CloseTableRow(ClsHtml html)
        {
            int level = html.GroupLevel;
            ClsHtmlGroup[] group = html.group;
            ClsHtmlTable TablePtr = GetTablePtr(html);

            // A row that was started but never got a cell is given one built from empty
            // attributes.
            if (TablePtr.NewRow)
            {
                html.CtrlArgs = "";
                CreateCell(html);
            }

            if (!TablePtr.NewRow && TablePtr.CellId > 0 && TablePtr.InCell)
            {

                // A paragraph break right before the cell marker would add an empty line at the
                // end of the cell, so it is removed first.
                if (html.ParaEnded)
                {
                    DelLastBreak(html, (char) e.ParaChar);
                }

                if (!SendMarker(html, '\u0013', true))
                {
                    return false;
                }

                // The group level is never lowered below 0.
                if (html.GroupLevel > 0)
                {
                    --html.GroupLevel;
                }
            }

            CreateColSpanCells(html);
            // level was read on entry, before any pop, so this flag is cleared on the group that
            // was current when the method started.
            ResetUintFlag(ref group[level].ParaFlags1, 16);
            // Text that arrives between a closed row and the next cell is ignored.
            html.IgnoreText = true;
            TablePtr.RowOpened = false;

            if (TablePtr.CellId > 0)
            {

                if (TablePtr.InCell)
                {

                    if (html.ParaEnded)
                    {
                        DelLastBreak(html, (char) e.ParaChar);
                    }

                    SendMarker(html, '\u0013', true);

                    if (html.GroupLevel > 0)
                    {
                        --html.GroupLevel;
                    }

                }

                // The row marker is sent only while InRow is set.
                if (TablePtr.InRow)
                {
                    SendMarker(html, '\u0012', true);
                }

            }

            return true;
        } // !CloseTableRow

        /// <summary>
        /// Decodes UTF-8 byte sequences whose bytes are held one per char. Characters below 192 or
        /// above 255 are copied as they are. A lead byte from 192 to 255 is joined with its
        /// continuation characters into one character. It returns true when at least one sequence
        /// was decoded.
        /// </summary>
        private bool ConvertUTF8(ClsHtml html, string InStr, out string OutStr)
        {
            // Each entry is subtracted from the shifted sum for the matching number of
            // continuation bytes. This removes the lead and continuation marker bits that the
            // shift-and-add leaves in the value.
            uint[] offsets = new uint[]
            {0u, 12416u, 925824u, 63447168u, 4194836608u, 2181570688u};
            uint widech = 0;
            bool conversion = false;
            
            int j;
            
            int max = InStr.Length;
            // The output can never be longer than the input, so max + 1 slots are always enough.
            char[] sbuf = new char[max + 1];

            int sc = 0;

            for (j = 0; j < max; j++)
            {

                int marker;
                char ch = InStr[j];

                if ((ch < 192) || (ch > 255))
                {
                    sbuf[sc] = ch;
                    sc += 1;
                }
                else
                {

                    // Lead bytes 192-223 take 1 continuation byte, 224-239 take 2, and 240-255
                    // take 3.
                    if (ch < 224)
                    {
                        marker = 1;
                    }
                    else if (ch < 240)
                    {
                        marker = 2;
                    }
                    else
                    {
                        marker = 3;
                    }

                    widech = ch;
                    int s = 0;

                    while (s < marker)
                    {
                        // The input ends before the sequence is complete.
                        if ((j + 1) >= max)
                        {
                            break;
                        }

                        widech = widech << 6;
                        widech += InStr[j + 1];
                        s += 1;
                        j += 1;
                    }

                    // A truncated sequence stops decoding altogether. The partial sequence and
                    // anything after it are left out of the output.
                    if (s < marker)
                    {
                        break;
                    }

                    // Example: 195 followed by 169 gives 195 << 6 = 12480, plus 169 is 12649,
                    // minus 12416 is 233. That is the single character U+00E9.
                    widech -= offsets[marker];
                    sbuf[sc] = (char) widech;
                    sc += 1;

                    conversion = true;
                };
            }

            // Only the sc characters that were filled are used for the result.
            OutStr = new string(sbuf, 0, sc);

            return conversion;
        }

    }
}

/*
 * Drawing state for a rich text editor. ResetBufBM rebuilds the off-screen buffer. SetFont and
 * SetColor work out the colors and font for each run, and SetFrameBoxClipping clips frames to
 * their box. Other methods handle the selection range, the window origin and scroll position, the
 * mouse-stop and wheel timers, the window border, picture output and repaint entry points. All
 * state lives in the shared object e, so call order matters. SetFont calls SetColor before it
 * selects a font. SetYOrigin calls SetTerWindowOrg only when the Y origin changes, and that resets
 * the TerGr and BufGr transforms. SetFrameBoxClipping expects its returned flag to be passed back
 * on the next call so it can undo the clip.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics.Contracts;
using System.Security.Policy;
using System.Drawing;
using System.Resources;
using size_t = System.UIntPtr;
using HWND = System.IntPtr;
using COLORREF = System.UInt32;
using Microsoft.Win32;

namespace SELVELOR
{
    partial class CDraw : COp
    {
        /// <summary>
        /// Tears down the managed buffer Graphics and Bitmap and the GDI bitmap. When
        /// SET_WIN_ORG_CALL is set, it builds a new buffer sized to TerRect, selects it into hBufDC
        /// and fills it with the page color. Returns false only when Graphics.FromImage yields
        /// null.
        /// </summary>
        internal bool ResetBufBM()
        {
            // Writes the method name through dm before any work is done.
            dm(@"ResetBufBM");
            int k;

            // Every OpGr entry that points at the buffer Graphics is cleared first, so none of
            // them holds an object that is about to be disposed.
            if (True(e.BufGr))
            {
                // detach graphics from picture
                for (k = 0; k < e.TotalOpGrs; k++)
                    if (e.OpGr[k].gr == e.BufGr)
                    {
                        if (True(e.OpGr[k].hDC))
                        {
                            e.OpGr[k].hDC = IntPtr.Zero;
                        }
                        e.OpGr[k].gr = null;
                    }
                // Both managed objects are disposed and nulled, including OrigBufBM, so later
                // True(e.BufGr) checks see that no buffer exists.
                e.BufGr.Dispose();
                e.BufBM.Dispose();
                e.BufGr = null;
                e.BufBM = e.OrigBufBM = null;
            }
            // The previous bitmap is put back into the buffer DC before hBufBM is deleted, because
            // GDI will not delete a bitmap that is still selected into a DC.
            Win32.SelectObject(e.hBufDC, e.hOldBufBM);
            Win32.DeleteObject(e.hBufBM);
            e.hBufBM = IntPtr.Zero;
            if (e.hBufDC != IntPtr.Zero)
            {
                // When SET_WIN_ORG_CALL is set the DC is kept, because the rebuild below selects
                // the new bitmap into this same hBufDC.
                if (False(e.TerFlags & tc.SET_WIN_ORG_CALL))
                {
                    Win32.DeleteDC(e.hBufDC);
                    e.hBufDC = IntPtr.Zero;
                }
            }

            if (True(e.TerFlags & tc.SET_WIN_ORG_CALL))
            {
                // The bounds are inclusive, so the size adds 1; a TerRect from left 0 to right 799
                // gives a width of 800. The bitmap is created compatible with TerGr.
                if ((e.BufGr = Graphics.FromImage(e.BufBM = new Bitmap(e.TerRect.right - e.TerRect.left + 1,
                                                            e.TerRect.bottom - e.TerRect.top + 1,
                                                            e.TerGr))) == null)
                    return false;

                // GetHbitmap makes a separate GDI bitmap from the managed one, and the code
                // selects that bitmap into hBufDC, keeping the old one for the next reset.
                e.hBufBM = e.BufBM.GetHbitmap();

                e.hOldBufBM = Win32.SelectObject(e.hBufDC, e.hBufBM);

                // The background color is swapped to the page color for one opaque fill with no
                // text, which paints all of TerRect, and is then put back to its previous value.
                var CrefTheBkColor = SetBkColor(e.BufGr, PageColor());
                OurExtTextOut(e.BufGr, 0, 0, tc.ETO_OPAQUE, e.TerRect, null, 0, null);
                SetBkColor(e.BufGr, CrefTheBkColor);
            }

            return true;
        }


        /// <summary>
        /// Leaves wheel-scroll mode: kills both wheel timers through SetWheelTimer with reset true
        /// (lParam is ignored then), restores the normal cursor and repaints. Does nothing when the
        /// wheel is not showing, and always returns true.
        /// </summary>
        internal bool ResetWheel()
        {
            if (e.WheelShowing)
            {
                SetWheelTimer(0, true);
                e.WheelShowing = false;
                if (True(e.WheelCur))
                {
                    e.WheelCur = null;
                    TerSetCursorShape(0, false);
                }

                PaintTer();
            }

            return true;
        }


        /// <summary>
        /// Adds highlight rectangles for the columns from HiBegCol up to but not including
        /// HiEndCol. With right-to-left screen segments the range is split per segment. Otherwise a
        /// single pass uses the whole range.
        /// </summary>
        internal bool SaveHlLine(Graphics gr, int LineNo, int HiBegCol, int HiEndCol, int y, int height)
        {
            int k, n;
            // CurScrSeg is changed inside the loop for AddHlSeg and restored at the end, so
            // callers see no change.
            int PreCurScrSeg = e.CurScrSeg;
            if (e.ScrRtl && True(e.pScrSeg))
                n = e.TotalScrSeg;
            else
                n = 1;
            for (k = 0; k < n; k++)
            {
                int OrigHiBegCol, OrigHiEndCol;
                if (e.ScrRtl && True(e.pScrSeg) && n > 1)
                {
                    // Skips segments that do not overlap the range. For example, a segment at col
                    // 10 with count 5 covers cols 10 to 14, so a range starting at 15 or ending at
                    // 10 is skipped.
                    if (HiBegCol >= e.pScrSeg[k].col + e.pScrSeg[k].count ||
                        HiEndCol <= e.pScrSeg[k].col)
                        continue;
                    // Clips the range to the segment and makes the end inclusive. With HiBeg 8,
                    // HiEnd 12 and the segment above, this gives OrigHiBegCol 10 and OrigHiEndCol
                    // min(12,15)-1 = 11.
                    OrigHiBegCol = HiBegCol > e.pScrSeg[k].col ? HiBegCol : e.pScrSeg[k].col;
                    OrigHiEndCol = HiEndCol < e.pScrSeg[k].col + e.pScrSeg[k].count ?
                        HiEndCol : e.pScrSeg[k].col + e.pScrSeg[k].count;
                    OrigHiEndCol--;

                }
                else
                {
                    OrigHiBegCol = HiBegCol;
                    OrigHiEndCol = HiEndCol - 1;
                }
                // The first column is converted with margin 0 and the last with Margin.RIGHT. The
                // width passed to AddHlSeg is the difference of the two results.
                int HlBeg = ColToUnits(OrigHiBegCol, LineNo, 0);
                int HlEnd = ColToUnits(OrigHiEndCol, LineNo, (int) Margin.RIGHT);
                // CurScrSeg is set after the ColToUnits calls, so only AddHlSeg runs with the
                // current segment.
                if (e.ScrRtl && True(e.pScrSeg))
                    e.CurScrSeg = k;
                AddHlSeg(gr, HlBeg, y, HlEnd - HlBeg, height);
            }
            e.CurScrSeg = PreCurScrSeg;

            return true;
        }


        /// <summary>
        /// Public API that sets a character selection. A negative column means the matching line
        /// argument is an absolute character position, which AbsToRowCol splits into a line and a
        /// column.
        /// </summary>
        public bool SelectTerText(int FirstLine, int FirstCol, int LastLine, int LastCol, bool repaint)
        {
            if (!e.IsHandleCreated)
                e.TerCreateControl();
            int rc;
            if (FirstCol < 0)
            {
                rc = FirstLine;
                AbsToRowCol(rc, out FirstLine, out FirstCol);
            }
            if (LastCol < 0)
            {
                rc = LastLine;
                AbsToRowCol(rc, out LastLine, out LastCol);
                // Snapping applies only to a non-empty selection. When word wrap is on and the end
                // lands at column 0 of a line whose previous line ends in a break, the end moves
                // to the end of that previous line.
                if (FirstLine != LastLine || FirstCol != LastCol)
                {
                    /******* snap to preceding real CR if WordWrap is not on ********/
                    if (e.TerArg.WordWrap && LastCol == 0 && LastLine > 0 &&
                        LineEndsInBreak(LastLine - 1))
                    {
                        LastLine--;
                        LastCol = e.text[LastLine].len;
                    }
                }
            }
            // Type 2 is an exact row/column selection. TerGetSelection treats type 0 as no
            // selection and type 1 as whole lines.
            e.HilightType = 2;
            e.HilightBegRow = FirstLine;
            e.HilightBegCol = FirstCol;
            e.HilightEndRow = LastLine;
            e.HilightEndCol = LastCol;
            e.StretchHilight = false;
            if (repaint)
            {
                // The format of the first selected character decides whether this is a picture
                // selection.
                int fmt = GetCurCfmt(e.HilightBegRow, e.HilightBegCol);

                e.PictureClicked = false;

                // A picture without a control counts as clicked only when the selection is exactly
                // that one character. For example, a picture at absolute position 40 with the end
                // at 41 gives ClickAbs == CurAbs + 1.
                if (True(e.TerFont[fmt].style & STYLE_PICTURE) && e.TerFont[fmt].ctl == null)
                {
                    int CurAbs = RowColToAbs(e.HilightBegRow, e.HilightBegCol);
                    int ClickAbs = RowColToAbs(e.HilightEndRow, e.HilightEndCol);
                    e.PictureClicked = ClickAbs == CurAbs + 1;
                }
                // A clicked picture shows drag handles instead of a full repaint, unless
                // HILITE_IN_PRINT is set.
                if (e.PictureClicked && False(e.TerFlags & tc.HILITE_IN_PRINT))
                {
                    e.PictureHilighted = false;
                    ShowPictureDragObjects(fmt);
                }
                else
                    PaintTer();
            }
            return true;
        }


        /// <summary>
        /// Computes the text and background color for format font in the given area, writes them to
        /// gr and to CurForeColor/CurBackColor, and picks opaque or transparent mode. Besides the
        /// areas in the parameter note, it also accepts 'P', which uses the paragraph or page
        /// background and then continues as 'T'. The stages run in a fixed order: base colors,
        /// frame shading, revision colors, area rules, emboss, paragraph shading, contrast checks,
        /// field and comment coloring. Later stages override earlier ones.
        /// </summary>
        internal bool SetColor(Graphics gr, // graphics context for output (maybe screen or printer)
                Char area, // ('N', 'T', 'H', 'S') ('N' = none, 'T' = text, 
                           // 'H' = highlite, 'S' = status line)
                int font) // fmt = font
        {
            int i;
            // ForceBkWhite decides whether automatic text color is inverted from the background.
            // Frame gray shading under 80 and a non-white page color both clear it.
            bool ForceBkWhite = true;
            bool FrameHasSolidPat = false;
            byte red, green, blue;

            /******* change paragraph background to real background if necessary *******/
            if (e.CurFrame < 0)
                e.CurFrame = 0;
            // CurFrame was clamped to 0 just above, so this block always runs, reading frame[0] at
            // least.
            if (e.CurFrame >= 0)
            {
                int cur_pfid = e.frame[e.CurFrame].ParaFrameId;
                // The paragraph frame id must be between 1 and TotalParaFrames-1. A table or
                // border frame with a non-zero fill pattern later forces opaque output.
                if (cur_pfid > 0 && cur_pfid < e.TotalParaFrames &&
                   True(e.ParaFrame[cur_pfid].flags & (tc.TABLE_FRAME | tc.PARA_BORDER_FRAME)))
                    FrameHasSolidPat = e.ParaFrame[cur_pfid].FillPattern != 0;
            }

            // White counts as no color here. A white font background falls back to the paragraph
            // color, and then to the page color.
            Color BkColor = e.TerFont[font].TextBkColor;
            if (IsSameColor(BkColor, tc.CLR_WHITE))
                BkColor = e.ParaBackColor;
            if (IsSameColor(BkColor, tc.CLR_WHITE))
                BkColor = PageColor();

            if (area == 'P')
            {
                BkColor = e.ParaBackColor != tc.CLR_WHITE ? e.ParaBackColor : PageColor();
                area = 'T';
            }

            /******* determine FrameBkColor ********/
            Color FrameBkColor = e.FrameBkColor;
            if (FrameBkColor == tc.CLR_WHITE)
                FrameBkColor = PageColor();

            // Frame coloring applies only when the text background is still the page color, the
            // area is text or highlight, and the paragraph has neither shading nor a color of its
            // own.
            if (e.FrameShading != 0 || FrameBkColor != PageColor() || True(e.PaintFrameFlags & 1024))
            {
                if (BkColor == PageColor() && (area == 'T' || area == 'H') &&
                                    e.ParaShading == 0 && e.ParaBackColor == tc.CLR_WHITE)
                {
                    // A FrameShading of -1 uses the frame color unchanged.
                    if (e.FrameShading == -1)
                    {
                        BkColor = FrameBkColor;
                    }
                    else if (FrameBkColor != PageColor() || True(e.PaintFrameFlags & 1024))
                    {
                        // Darkens the frame color by the shading percentage, with negative shading
                        // treated as 0. For example, red 200 with shading 25 gives 200*75/100 =
                        // 150.
                        int frameShading = (int)(e.FrameShading > 0 ? e.FrameShading : 0);

                        red = (byte)(FrameBkColor.R * (100 - frameShading) / 100);
                        green = (byte)(FrameBkColor.G * (100 - frameShading) / 100);
                        blue = (byte)(FrameBkColor.B * (100 - frameShading) / 100);
                        BkColor = ToColor(red, green, blue);
                    }
                    else
                    {
                        // Maps the shading percentage to a gray by inverting the low byte. Shading
                        // 20 gives i = 51, and ~51 & 0xff = 204, so the background becomes gray
                        // 204.
                        i = e.FrameShading * 255 / 100;
                        if (i > 255) i = 255;
                        i = (~i) & 0x000000ff;
                        BkColor = ToColor(i, i, i);
                        if (e.FrameShading < 80)
                            ForceBkWhite = false;
                    }
                }
            }


            // A full-cell highlight makes every area use the highlight colors below.
            if (e.FullCellHilight)
                area = 'H';

            /******* determine TextColor ********/
            Color TextColor = e.TerFont[font].TextColor;
            // Revision colors come from the reviewer table indexed by the revision id. When both
            // ids are set, the deletion color wins because it is assigned last.
            if (!e.HideChanges)
            {
                if (True(e.TerFont[font].InsRev))
                    TextColor = e.reviewer[e.TerFont[font].InsRev].InsColor;
                if (True(e.TerFont[font].DelRev))
                    TextColor = e.reviewer[e.TerFont[font].DelRev].DelColor;
            }



            if (e.PageBkColor != tc.CLR_WHITE)
                ForceBkWhite = false;
            // Automatic text is inverted against the background only while ForceBkWhite holds and
            // TRANS_TO_BLACK is off. Any automatic or black text left after that becomes
            // TextDefColor.
            if (TextColor == tc.CLR_AUTO && False(e.TerFlags3 & tc.TRANS_TO_BLACK))
            {
                if (ForceBkWhite)
                    TextColor = ReverseColor(BkColor);
            }
            if (TextColor == tc.CLR_BLACK || TextColor == tc.CLR_AUTO)
            {
                TextColor = e.TextDefColor;
            }

            if (area == 'T')
            {
                // A read-only control showing protection turns black text into gray 128 and
                // combines any other color with PROTECT_COLOR. Otherwise, for protected text,
                // shown dynamic fields, protected frames, header/footer text viewed but not
                // edited, or CurSID >= 0, the color is combined with 63,63,63.
                if (e.TerArg.ReadOnly && True(e.TerFlags3 & tc.SHOW_PROTECTED))
                {
                    if (TextColor == Color.Black)
                        TextColor = ToColor(128, 128, 128);
                    else
                        TextColor = XOrColor(TextColor, tc.PROTECT_COLOR);
                }
                else if (True(e.TerFont[font].style & STYLE_PROTECTED) &&
                                e.ModifyProtectColor ||
                        (e.TerArg.ReadOnly && True(e.TerFlags3 & tc.SHOW_PROTECTED) ||
                         True(e.TerOpFlags & tc.SHOW_DYN_FIELDS) ||
                         True(e.frame[e.CurFrame].flags & tc.FRAME_IS_PROTECTED) &&
                                e.ModifyProtectColor ||
                         (e.ViewPageHdrFtr && !e.EditPageHdrFtr &&
                                True(e.PfmtId[e.CurPfmt].flags & PAGE_HDR_FTR) &&
                                False(e.TerFlags3 & tc.TRANS_TO_BLACK) ||
                                e.CurSID >= 0)))
                    TextColor = XOrColor(TextColor, ToColor(63, 63, 63));
            }
            else if (area == 'H')
            {

                // Highlighting inverts both colors through ReverseColor. Protected text is first
                // combined with PROTECT_COLOR.
                if (True(e.TerFont[font].style & STYLE_PROTECTED) && e.ModifyProtectColor)
                    TextColor = ReverseColor(XOrColor(TextColor, tc.PROTECT_COLOR));
                else
                    TextColor = ReverseColor(TextColor);
                BkColor = ReverseColor(BkColor);
            }
            else if (area == 'S')
            {
                TextColor = e.StatusColor;
                BkColor = e.StatusBkColor;
            }

            // Emboss derives the text color from both the text color and the background, so it
            // runs after the area rules have settled them.
            if (True(e.TerFont[font].style & STYLE_EMBOSS))
                TextColor = EmbossColor(TextColor, BkColor);

            /******* apply shading ********/
            if (True(e.ParaShading) && e.ParaBackColor == tc.CLR_WHITE)
            {
                // Shading without a paragraph color becomes a gray level clamped to 255. Gray
                // levels from 104 to 152 are pulled down to 104.
                i = e.ParaShading * 255 / MAX_RTF_GROUPS;
                if (i > 255) i = 255;
                if (i >= 104 && i <= 152) // some of value closer 128 highlite some characters in text (example: value will be 152)
                    i = 104;
                Color col =  ToColor(i, i, i);
                if (!e.HtmlMode || False(e.TerFont[font].style & e.LinkStyle))
                {
                    // Text in the default color of format 0 is recolored only at heavy shading, 80
                    // or more, and never for link-styled text in HTML mode.
                    if (TextColor == e.TerFont[0].TextColor && e.ParaShading >= 80)
                        TextColor = XOrColor(TextColor, col);
                }
                // A background that is still the page color is shaded starting from white rather
                // than from the page color.
                if (BkColor == PageColor())
                    BkColor = XOrColor(Color.White, col);
                else
                    BkColor = XOrColor(BkColor, col);
            }
            else if (e.ParaShading != 0)
            {
                // With a paragraph color, each channel is reduced by darken and floored at 0. For
                // example, with darken 64, red 50 becomes 0 and green 200 becomes 136.
                byte darken = (byte)(255 * e.ParaShading / MAX_RTF_GROUPS);
                red = BkColor.R;
                green = BkColor.G;
                blue = BkColor.B;
                red = (red < darken) ? (byte)0 : (byte)(red - darken);
                green = (green < darken) ? (byte)0 : (byte)(green - darken);
                blue = (blue < darken) ? (byte)0 : (byte)(blue - darken);
                BkColor = ToColor(red, green, blue);
            }
            /**** reverse TextColor and BkColor if TextColor is same as BkColor ********/
            if (True(e.ParaShading) || e.ParaBackColor != tc.CLR_WHITE)
                if ((TextColor == tc.CLR_AUTO ? tc.CLR_BLACK : TextColor) == BkColor)
                    TextColor = ReverseColor(BkColor);

            /******* color field text if it's dynamic ********/
            if ((e.TerFont[font].FieldId > 0 && False(e.TerFlags9 & tc.FIELDS_AS_PLAIN_TEXT) && IsDynField(e.TerFont[font].FieldId)) ||
                e.TerFont[font].FieldId == (int) ftc.FIELD_DOCVARIABLE
                || (e.TerFont[font].FieldId == (int) ftc.FIELD_PAGE && False(e.TerFlags2 & tc.DO_FIELD_UPDATE))
                || (e.TerFont[font].FieldId == (int) ftc.FIELD_LINK && False(e.TerFlags2 & tc.DO_FIELD_UPDATE)))
            {
                TextColor = XOrColor(TextColor, ToColor(63, 63, 63));
                BkColor = XOrColor(BkColor, ToColor(63, 63, 63));
            }

            if (False(e.TerFlags9 & tc.NO_COLOR_COMMENTS) && HasComments(font))
                BkColor = e.CommentBkColor;

            // When the computed colors have become nearly equal but the font's own colors differ,
            // the font's text color is restored.
            if (SameColorApprox(TextColor, BkColor) &&
                                !SameColorApprox(e.TerFont[font].TextColor, e.TerFont[font].TextBkColor))
                TextColor = e.TerFont[font].TextColor;

            SetTextColor(gr, TextColor);
            SetBkColor(gr, BkColor);

            e.CurForeColor = TextColor;
            e.CurBackColor = BkColor;
            // Transparent mode is used only when it is enabled, the final background equals the
            // page color, and the frame has no solid fill pattern.
            e.transparent = e.EnableTransparent;



            if (BkColor != PageColor())
                e.transparent = false;
            if (FrameHasSolidPat)
                e.transparent = false;
            SetBkMode(gr, e.transparent ? TRANSPARENT : OPAQUE);
            return true;
        }


        /// <summary>
        /// Sets the current format for output. Colors are applied first unless the area is 'N'.
        /// CurFmtId is then recorded, and the font handle is selected unless the format is a
        /// picture.
        /// </summary>
        internal bool SetFont(
                            Graphics gr, // graphics context for output (maybe screen or printer)
                            ushort fmt,
                            char area)  // ('N', 'T', 'H', 'S') ('N' = none, 'T' = text, 'H' = highlite,
                                        // 'S' = status line)
        {
            if (area != 'N')
                SetColor(gr, area, fmt);

            e.CurFmtId = fmt; // needed for OurExtTextOut

            /******* don't select font if style is STYLE_PICTURE ********/
            if (!True(e.TerFont[fmt].style & tc.STYLE_PICTURE))
            {
                // While printing, the font comes from PrtFont, which is indexed by the same format
                // id as TerFont, so printer-sized fonts are used.
                if (e.InPrinting)
                {
                    e.TerCurFont = e.PrtFont[fmt].font;
                    e.hTerCurFont = e.PrtFont[fmt].hFont;
                }
                else
                {
                    e.TerCurFont = e.TerFont[fmt].font;
                    e.hTerCurFont = e.TerFont[fmt].hFont;
                }

                OurSetFont(gr, e.hTerCurFont);
            }

            return true;
        }


        /*********** set or reset clipping for frame with box ************/
        internal bool SetFrameBoxClipping(
                        Graphics gr, // graphics context for output (maybe screen or printer)
                        int FrameNo,
                        bool BoxClipSet,
                        int LeftMargin,
                        int TopMargin)
        {
            // Called in pairs around drawing a frame. The flag returned by one call is passed back
            // as BoxClipSet on the next, which undoes the earlier clip before deciding on a new
            // one. The return value is true only when a new clip was set. Printing saves Graphics
            // state and keeps a GDI region. The screen path saves the DC instead.
            int BoxNo = e.frame[FrameNo].BoxFrame;
            bool SetBoxClip = false;
            bool CalloutFrameExists = false;

            /******* delete existing frame clip region (if any) ********/
            if (BoxClipSet)
            {
                if (e.InPrinting)
                {
                    // PrtStateLevel counts the saved print states, so a restore happens only when
                    // an earlier call actually saved one.
                    if (e.PrtStateLevel > 0)
                    {
                        gr.Restore(e.PrtState);
                        DeleteObject(e.PrtRgn); // destroy clipping rect
                        e.PrtRgn = IntPtr.Zero;
                        e.PrtStateLevel--;

                        /******* release TE printing flag *******/
                        if (True(e.TerOpFlags2 & tc.TE_IS_PRINTING))
                        {
                            SelectClipRgn(gr, (IntPtr)0);
                        }
                    }
                }
                else
                {
                    OurRestoreDC(gr, -1);
                }

                BoxClipSet = false;
            }

            /******* determine if we should set the box clipping rect ********/
            if (True(e.TerFlags7 & tc.WATERMARK))
            {
                if (e.frame[FrameNo].CellId > 0 ||
                    (BoxNo >= 0 && BoxNo < e.TotalFrames && e.frame[BoxNo].ParaFrameId > 0))
                {
                    // In watermark mode the clip uses the frame's own rectangle.
                    // CalloutFrameExists records that the frame's box is a different frame, whose
                    // bottom border is excluded below.
                    BoxNo = FrameNo;
                    if (BoxNo != e.frame[FrameNo].BoxFrame)
                        CalloutFrameExists = true;
                    /* a watermark needs clipping for normal editing and printing
                     * otherwise there will be a mess 
                     */
                    SetBoxClip = true;
                }
            }
            else if (e.frame[FrameNo].CellId > 0 && e.frame[FrameNo].ParaFrameId > 0 && FrameNo != BoxNo &&
                    BoxNo >= 0 && BoxNo < e.TotalFrames && e.frame[BoxNo].ParaFrameId > 0)
                SetBoxClip = true;
            if (True(e.TerFlags8 & tc.CONVERT_FOR_EXPORT))
                SetBoxClip = false;
            if (SetBoxClip)
            {
                /******* set up new clipping region ********/
                int x = e.frame[BoxNo].x;
                int y = e.frame[BoxNo].y;
                int x2 = e.frame[BoxNo].x + e.frame[BoxNo].width;
                int y2 = e.frame[BoxNo].y + e.frame[BoxNo].height;




                if (CalloutFrameExists)
                {
                    // ajust bottom because the border will take up some space

                    int bi = e.frame[FrameNo].BoxFrame;

                    // The bottom border width is kept in twips when border bit 2 is set and is
                    // converted to printer or screen units. y2 is then pulled up so the clip stops
                    // above that border.
                    int lineHeight = True(e.frame[bi].border & 2) ?
                        e.frame[bi].BorderWidth[(int)Border.BOTTOM] : 0;
                    if (e.InPrinting)
                        lineHeight = TwipsToUnitY(lineHeight);
                    else
                        lineHeight = TwipsToScrY(lineHeight);

                    if (y2 > (e.frame[bi].y + e.frame[bi].height) - lineHeight)
                    {
                        y2 = (e.frame[bi].y + e.frame[bi].height) - lineHeight;
                    }
                }

                // Clipping is needed only when the frame starts beyond the box or reaches its
                // right or bottom edge. For example, a box at y 100 with height 200 gives y2 300,
                // and a frame at y 250 with height 60 reaches 310, so it is clipped.
                if ((e.frame[FrameNo].x >= x2 || e.frame[FrameNo].y >= y2) ||
                    (e.frame[FrameNo].y + e.frame[FrameNo].height >= y2 ||
                    (e.frame[FrameNo].x + e.frame[FrameNo].width >= x2)))
                {
                    BoxClipSet = true;
                }
                // On screen with paragraph marks shown, clipping is always skipped.
                if (!e.InPrinting && e.ShowParaMark)
                {
                    BoxClipSet = false;
                }

                if (!BoxClipSet)
                {
                    return BoxClipSet;
                }
                // The left edge is widened by 108 twips, converted to printer or screen units.
                x -= e.InPrinting ? TwipsToUnitX(108) : TwipsToScrX(108);

                Point[] pt;
                if (e.InPrinting)
                {
                    // The printer clip is set on the Graphics in page units offset by the margins.
                    // The same corners are converted to device units for PrtRgn, which the next
                    // call deletes.
                    e.PrtState = gr.Save();
                    pt = new Point[2];
                    pt[0].X = x + LeftMargin;
                    pt[1].X = x2 + LeftMargin;
                    pt[0].Y = y + TopMargin;
                    pt[1].Y = y2 + TopMargin;

                    gr.Clip = new Region(new Rectangle(pt[0].X, pt[0].Y, pt[1].X - pt[0].X, pt[1].Y - pt[0].Y));

                    LPtoDP(gr, pt);
                    e.PrtRgn = Win32.CreateRectRgn(pt[0].X, pt[0].Y, pt[1].X, pt[1].Y);

                    e.PrtStateLevel++;
                    return BoxClipSet;
                }

                int sf = 0;
                // The screen clip is shifted by the window origin. Right and bottom get +1 because
                // CreateRectRgn excludes its right and bottom edges.
                OurSaveDC(gr, out sf);

                /************* create clip region ************/
                IntPtr hRgn = Win32.CreateRectRgn(x - e.TerWinOrgX, y - e.TerWinOrgY, x2 + 1 - e.TerWinOrgX, y2 + 1 - e.TerWinOrgY);

                SelectClipRgn(gr, hRgn);

                DeleteObject(hRgn);
            }

            return BoxClipSet;
        }



        /********** sets or resets MouseStopTimer if mouse has moved **********/
        internal bool SetMouseStopTimer(int lParam)
        {
            int x, y;

            /****** for TE 4.0 tooltip help, the mouse must stop for the help box to appear ******/
            x = e.MouseX = (short)LOWORD(lParam);
            y = e.MouseY = (Int16)HIWORD(lParam);
            if (!e.MouseStopTimerOn || x != e.MouseStopX || y != e.MouseStopY)
            {
                /******* start timer for TE 4.0 tips *******/
                e.MouseStopX = x;
                e.MouseStopY = y;

                // The hit-test updates MouseLine and MouseCol. Moving within the same line and
                // column keeps a running or finished timer as it is.
                TerMousePos(lParam, true);
                if (e.MouseStopTimerOn && e.MouseLine == e.MouseStopLine &&
                    e.MouseCol == e.MouseStopCol)
                    return true;
                if (e.MouseStopDone && e.MouseLine == e.MouseStopLine &&
                    e.MouseCol == e.MouseStopCol)
                    return true;
                // A stop position outside text, in a margin or border, or beyond the last line is
                // recorded as line -1.
                e.MouseStopLine = e.MouseLine;
                if (!e.MouseOnTextLine || True(e.TerOpFlags & 
                    (tc.IN_MARGIN_LEFT | tc.IN_MARGIN_RIGHT | tc.IN_MARGIN_BORDER)))
                    e.MouseStopLine = -1;
                if (e.MouseStopLine >= e.TotalLines)
                    e.MouseStopLine = -1;
                e.MouseStopCol = e.MouseCol;
                // With the timer already running, only the stop position is updated. Otherwise the
                // timer starts and MouseStopDone is cleared.
                if (e.MouseStopTimerOn)
                    return true;
                SetTimer(e.hTerWnd, TIMER_MOUSE_STOP, 500);
                e.MouseStopTimerOn = true;
                e.MouseStopDone = false;
            }

            return true;
        }

        /// <summary>
        /// Applies the current window origin to drawing. Drag rectangles are drawn with PaintFlag 4
        /// and drag objects are deleted. The caret is destroyed, transforms are rebuilt, and the
        /// caret is recreated.
        /// </summary>
        internal void SetTerWindowOrg()
        {
            if (e.PictureHilighted)
            {
                e.PaintFlag = 4;
                DrawDragPictRect();
            }
            if (e.FrameTabsHilighted)
            {
                e.PaintFlag = 4;
                DrawDragFrameTabs();
            }
            DeleteDragObjects(1, 3);
            TerDestroyCaret();
            if (e.UseWin)
            {
                // The screen transform also adds the window rectangle offset. The buffer transform
                // uses only the negative origin.
                e.TerGr.ResetTransform();
                e.TerGr.TranslateTransform(-e.TerWinOrgX + e.TerWinRect.left, -e.TerWinOrgY + e.TerWinRect.top);
            }
            if (True(e.BufGr))
            {
                e.BufGr.ResetTransform();
                e.BufGr.TranslateTransform(-e.TerWinOrgX, -e.TerWinOrgY);
            }
            InitCaret();
            // The text map is discarded and the ruler marked pending, because positions change
            // with the origin.
            DeleteTextMap(false);
            e.RulerPending = true;
        }

        /// <summary>
        /// Always kills both wheel timers. When reset is false, it picks the wheel cursor from how
        /// far the pointer's y is from WheelY and starts a repeating timer for that direction.
        /// Within 14 pixels of WheelY only the neutral cursor is set.
        /// </summary>
        internal bool SetWheelTimer(int lParam, bool reset)
        {
            int interval = 100;
            /******* shut down wheel timers *******/
            if (e.WheelTimerUpOn)
            {
                KillTimer(e.hTerWnd, TIMER_WHEEL_UP);
                e.WheelTimerUpOn = false;
            }
            if (e.WheelTimerDownOn)
            {
                KillTimer(e.hTerWnd, TIMER_WHEEL_DOWN);
                e.WheelTimerDownOn = false;
            }
            if (!reset)
            {
                e.WheelCur = e.WheelFullCur;

                int msec;
                int y = (short)HIWORD(lParam);
                if (y <= e.WheelY - 14)
                {
                    e.WheelCur = e.WheelUpCur;
                    // The interval shrinks as the pointer moves further away: 14 px gives 100 ms
                    // and 42 px gives 100/3 = 33 ms. Beyond 1400 px the integer division gives 0
                    // ms.
                    msec = interval / ((e.WheelY - y) / 14);
                    e.WheelTimerUpOn = (True(SetTimer(e.hTerWnd, TIMER_WHEEL_UP, msec)));
                }
                else if (y >= e.WheelY + 14)
                {
                    e.WheelCur = e.WheelDownCur;

                    msec = interval / ((y - e.WheelY) / 14);
                    e.WheelTimerDownOn = (True(SetTimer(e.hTerWnd, TIMER_WHEEL_DOWN, msec)));
                }
            }

            return true;
        }

        /********** set window Y origin based on line *************/
        internal bool SetYOrigin(int line)
        {
            bool AdjustY = false;
            int FullLineHeight;

            /***** determine Y origin ******/
            int frame = GetFrame(line);
            if (frame < 0)
                return false; // safety check (shouldn't happen)
            // The line's Y is built from the frame top plus SpaceTop, adding the heights of
            // earlier page lines at the same table level. Nested table lines are skipped.
            int @base = e.frame[frame].y + e.frame[frame].SpaceTop;


            for (int i = e.frame[frame].PageFirstLine; i < line; i++)

            {
                if (TableLevel(i) == e.frame[frame].level)
                    @base += ScrLineHeight(i, true);

            }

            FullLineHeight = ScrLineHeight(line, true);
            int halfLineHeight = ScrLineHeight(line, false);
            // The difference between the full and half line heights is added, so the comparisons
            // below use the part of the line that must stay visible.
            @base += FullLineHeight - halfLineHeight;

            /****** make sure cursor goes back down *********/
            if (e.CurLineY > e.TerWinHeight - halfLineHeight)
                AdjustY = true;
            else if (@base > e.TerWinOrgY + e.TerWinHeight - halfLineHeight)
                AdjustY = true;

            /****** keep this part of line from going off top or bottom edges ******/
            if (AdjustY)
            {
                e.CurLineY = e.TerWinHeight - halfLineHeight;
            }

            if (e.CurLineY < 0)
                e.CurLineY = 0;

            // Near the top of the document the offset cannot exceed the line's Y. This keeps the
            // origin from going negative: a Y of 1000 with CurLineY 300 gives origin 700, and a Y
            // of 200 gives origin 0.
            if (@base < e.CurLineY)
                e.CurLineY = @base;
            /****** now calculate new origin to window ******/
            int y = @base - e.CurLineY;
            if (e.TerWinOrgY != y)
            {
                e.TerWinOrgY = y;
                SetTerWindowOrg();
            }
            return true;
        }

        /// <summary>
        /// Returns a lighter or darker variant of a color. White maps to gray 192 or 128, and black
        /// to 128 or 64. Other colors move each channel by 32, clamped to 0 to 255; for example,
        /// 240,10,100 lightened gives 255,42,132.
        /// </summary>
        internal System.Drawing.Color ShadeColor(System.Drawing.Color color, bool lighten)
        {
            int r = color.R;
            int g = color.G;
            int b = color.B;
            int step = 32;
            if (IsSameColor(color, tc.CLR_WHITE))
            {
                if (lighten)
                    return ToColor(192, 192, 192);
                return ToColor(128, 128, 128);
            }

            if (IsSameColor(color, tc.CLR_BLACK))
            {
                if (lighten)
                    return ToColor(128, 128, 128);
                return ToColor(64, 64, 64);
            }

            if (lighten)
            {
                r += step;
                if (r > 255) r = 255;
                g += step;
                if (g > 255) g = 255;
                b += step;
                if (b > 255) b = 255;
            }
            else
            {
                r -= step;
                if (r < 0) r = 0;
                g -= step;
                if (g < 0) g = 0;
                b -= step;
                if (b < 0) b = 0;
            }
            return ToColor(r, g, b);
        }

        /// <summary>
        /// Moves the selection end to the caret. A line-end command with the caret on the last
        /// character extends the end by one so the line's CR is selected.
        /// </summary>
        internal bool SyncHilight()
        {
            e.HilightEndRow = e.CurLine;
            e.HilightEndCol = e.CurCol;
            if (e.CommandId == ID_LINE_END && e.HilightEndCol == e.text[e.HilightEndRow].len - 1)
                e.HilightEndCol++;		/****** select CR ********/
            /******* snap to preceding real CR if WordWrap is not on ********/
            if (e.HilightEndRow > e.HilightBegRow ||
                   (e.HilightEndRow == e.HilightBegRow && e.HilightEndCol > e.HilightBegCol))
            {
                // For a forward selection with word wrap on and the end at column 0 after a
                // breaking line, the end steps back to the previous line's end. If that line has a
                // hard return, it steps back one more line.
                if (e.TerArg.WordWrap && !e.HilightAtCurPos && e.HilightEndCol == 0 &&
                    e.HilightEndRow > 0 && LineEndsInBreak(e.HilightEndRow - 1))
                {
                    e.HilightEndRow--;
                    e.HilightEndCol = e.text[e.HilightEndRow].len;
                    /******* don't highlite paragraph mark ********/
                    if (LineInfo(e.HilightEndRow, tc.HARD_RETURN) && e.HilightEndRow > 0)
                    {
                        e.HilightEndRow--;
                        e.HilightEndCol = e.text[e.HilightEndRow].len;
                    }
                }
            }
            return true;
        }


        /*********** draw text border for text window ***********/
        internal bool TerDrawBorder()
        {
            if (e.TerArg.BorderMargin || e.InPrintPreview)
            {
                Graphics tempgr = e.TerGr;

                System.Drawing.Drawing2D.GraphicsState gState = tempgr.Save();

                tempgr.ResetTransform();

                SetBkMode(e.TerGr, OPAQUE);
                SetBkColor(e.TerGr, e.TextBorderColor);
                TerResetClipRgn();

                RECT rect = e.TerRect;
                if (e.ShowVRuler)
                    rect.left = e.VRulerRect.right + 1;
                // Print preview fills the whole area below the toolbar instead of four strips.
                if (e.InPrintPreview)
                {
                    HideControl(-1);
                    rect.top = rect.top + e.ToolBarHeight;
                    ExtTextOut(e.TerGr, 0, 0, tc.ETO_OPAQUE, rect, (char[])null, 0, (int[])null);
                }
                else
                {
                    // The top edge starts below the toolbar, or at the ruler bottom when a ruler
                    // is shown. The bottom edge stops above the status bar.
                    if (True(e.StatusBarHeight) || True(e.ToolBarHeight) || e.TerArg.ruler)
                    {
                        rect.top = rect.top + e.ToolBarHeight;
                        if (e.TerArg.ruler) rect.top = e.RulerRect.bottom;
                        rect.bottom = rect.bottom - e.StatusBarHeight;
                    }

                    // Each of the four strips is painted only where the text window leaves a gap
                    // and the rectangle is not empty.
                    if (rect.top < e.TerWinRect.top && rect.left < rect.right)
                    {
                        RECT temp = rect;
                        temp.bottom = e.TerWinRect.top;
                        ExtTextOut(e.TerGr, 0, 0, tc.ETO_OPAQUE, temp, (char[])null, 0, (int[])null);
                    }
                    if (rect.bottom > e.TerWinRect.bottom && rect.left < rect.right)
                    {
                        RECT temp = rect;
                        temp.top = e.TerWinRect.bottom;
                        ExtTextOut(e.TerGr, 0, 0, tc.ETO_OPAQUE, temp, (char[])null, 0, (int[])null);
                    }
                    if (rect.left < e.TerWinRect.left && rect.top < rect.bottom)
                    {
                        RECT temp = rect;
                        temp.right = e.TerWinRect.left;
                        ExtTextOut(e.TerGr, 0, 0, tc.ETO_OPAQUE, temp, (char[])null, 0, (int[])null);
                    }
                    if (rect.right > e.TerWinRect.right && rect.top < rect.bottom)
                    {
                        RECT temp = rect;
                        temp.left = e.TerWinRect.right;
                        ExtTextOut(e.TerGr, 0, 0, tc.ETO_OPAQUE, temp, (char[])null, 0, (int[])null);
                    }
                }

                e.TerGr.Restore(gState);

                e.RedrawBorder = false;
            }

            return true;
        }

        /********** enables/disables refresh ********/
        public bool TerEnableRefresh(bool enable)
        {
            // Only stores the PaintEnabled flag; nothing is repainted here.
            if (!e.IsHandleCreated)
                e.TerCreateControl();
            e.PaintEnabled = enable;
            return true;
        }

        /******** retrieves pointer to background buffer bitmap ********/
        public Graphics TerGetBufferGr()
        {
            // Returns null when no buffer bitmap has been built.
            if (!e.IsHandleCreated)
                e.TerCreateControl();
            return e.BufGr;
        }

        /********* retrieves current selection ********/
        public bool TerGetSelection(
                                    out int pBegLine, // beginning line number
                                    out int pBegCol, // beginning column number
                                    out int pEndLine, // ending line number
                                    out int pEndCol) // ending column number
        {
            if (!e.IsHandleCreated)
                e.TerCreateControl();
            // All outputs are zeroed, so with no selection the caller gets zeros and false.
            pEndCol = pEndLine = pBegLine = pBegCol = 0;
            if (e.HilightType == 0)
                return false;
            pBegLine = e.HilightBegRow;
            pBegCol = e.HilightBegCol;

            pEndLine = e.HilightEndRow;
            pEndCol = e.HilightEndCol;

            // A line selection (type 1) reports whole lines: column 0 through the length of the
            // end line.
            if (e.HilightType == 1)
            {
                pBegCol = 0;
                pEndCol = e.text[e.HilightEndRow].len;
            }

            return true;
        }

        /// <summary>
        /// Draws a picture at CurX and CurY and always returns true. The terPictOut local only
        /// marks bitmaps and metafiles whose background is erased around the picture rather than
        /// under it. Hidden pictures are skipped.
        /// </summary>
        internal bool TerPictOut(Graphics gr, int CurX, int CurY, RECT rect, int pict, int count, int LineNo)
        {
            bool terPictOut = true;
            bool SkipDraw = false;
            bool BkWindowPict;

            if (!HiddenText(pict))
            {
                var paraId = e.TerFont[pict].ParaFID;
                var isConvertForExport = True(e.TerOpFlags & tc.CONVERT_FOR_EXPORT);
                // Inline pictures, export conversion and floating objects record their position
                // relative to the window for click tests. In right-to-left layout the X is
                // mirrored using the width stored in CharWidth[24].
                var SavePictPos = e.TerFont[pict].FrameType == 0 || isConvertForExport;
                if (!SavePictPos && paraId > 0 && True(e.ParaFrame[paraId].flags2 & tc.FLOATING_OBJECT))
                    SavePictPos = true;


                /******* save X for page mode click test *******/
                if (SavePictPos)
                {
                    e.TerFont[pict].PictX = CurX;
                    if (e.ScrRtl)
                        e.TerFont[pict].PictX = RtlX(e.TerFont[pict].PictX, e.TerFont[pict].CharWidth[24], e.CurFrame, e.pScrSeg[e.CurScrSeg]);
                    e.TerFont[pict].PictX -= e.TerWinOrgX;
                    e.TerFont[pict].PictY = CurY - e.TerWinOrgY;
                }
                e.TerFont[pict].InFrame = e.CurFrame;
                // A picture entirely left of the window origin is not drawn in left-to-right
                // layout.
                if (rect.right < e.TerWinOrgX && !e.ScrRtl)
                    return true;

                var FramedPict = e.TerArg.PageMode && e.TerFont[pict].FrameType != 0 &&
                    False(e.ParaFrame[paraId].flags2 & tc.FLOATING_OBJECT) &&
                    !isConvertForExport && !e.ShowParaMark;

                TextSegmentExists(CurX, CurY, rect);
                // The background is erased only when there is no background picture, no positive
                // WmParaFID and no fixed frame.
                BkWindowPict = e.BkPictId == 0 && !(e.WmParaFID > 0);
                if (BkWindowPict && True(e.frame[e.CurFrame].flags & tc.FIXED_FRAME))
                    BkWindowPict = false;
                if (BkWindowPict)
                {
                    if (e.TerFont[pict].PictType == tc.STR_BITMAP ||
                        e.TerFont[pict].PictType == tc.STR_METAFILE ||
                        e.TerFont[pict].PictType == tc.STR_URL_METAFILE)
                    {
                        if (!FramedPict)
                        {
                            terPictOut = false;
                        }
                    }
                    if (e.TerFont[pict].ObjectType == tc.PICT_FIELD && False(e.TerFont[pict].flags & tc.VECTORIZED_METAFILE) && False(e.ScrollBM))
                        terPictOut = false;

                    // For these pictures only the strips above and below the picture height are
                    // filled, so the picture itself paints the middle.
                    if (!terPictOut)
                    {
                        var objRectTop = rect;
                        if (CurY > rect.top)
                        {
                            objRectTop.bottom = CurY;
                            OurExtTextOut(gr, CurX, CurY, tc.ETO_OPAQUE | tc.ETO_CLIPPED, objRectTop, null, 0, null);
                        } /* top part of object */
                        if (CurY + e.TerFont[pict].height < rect.bottom)
                        {
                            objRectTop = rect;
                            objRectTop.top = CurY + e.TerFont[pict].height;
                            OurExtTextOut(gr, CurX, CurY, tc.ETO_OPAQUE | tc.ETO_CLIPPED, objRectTop, null, 0, null);
                        } /* bottom part of object */
                    }
                    else if (FramedPict ||
                        Guid.Equals(e.TerFont[pict].ImageType, System.Drawing.Imaging.ImageFormat.Emf.Guid) ||
                        Guid.Equals(e.TerFont[pict].ImageType, System.Drawing.Imaging.ImageFormat.Wmf.Guid) ||
                        e.TerFont[pict].FrameType != 0)
                        OurExtTextOut(gr, CurX, CurY, tc.ETO_OPAQUE | tc.ETO_CLIPPED, rect, null, 0, null);
                }
                // Framed page-mode pictures get their background here and return without PictOut.
                if (FramedPict)
                    return true; /* done */

                /****** don't draw in buffer bitmap if object is animated ********/
                if (True(e.BufGr) && gr != e.TerGr && False(e.ScrollBM) && !FramedPict &&
                    e.TerFont[pict].ObjectType == tc.PICT_FIELD &&
                    False(e.TerFont[pict].flags & tc.VECTORIZED_METAFILE))
                    SkipDraw = true;

                if (SkipDraw)
                {
                    e.TerFont[pict].flags |= tc.SKIP_PICT_OBJECT;
                }
                else
                {
                    int height;
                    int width;
                    var picCurrentAnim = pict;
                    // For an animation, the current frame is drawn when it is a picture in use,
                    // after copying the base picture's size to it. Otherwise the base picture is
                    // drawn.
                    if (True(e.TerFont[pict].anim) && True(e.TerFont[pict].anim.CurAnim))
                    {
                        picCurrentAnim = e.TerFont[pict].anim.CurAnim;
                        if (e.TerFont[picCurrentAnim].InUse &&
                            True(e.TerFont[picCurrentAnim].style & tc.STYLE_PICTURE))
                        {
                            e.TerFont[picCurrentAnim].CharWidth[24] = e.TerFont[pict].CharWidth[24];
                            e.TerFont[picCurrentAnim].height = e.TerFont[pict].height;
                        }
                        else
                            picCurrentAnim = pict;
                    }
                    width = e.TerFont[picCurrentAnim].CharWidth[24];
                    height = e.TerFont[picCurrentAnim].height;
                    PictOut(gr, CurX, CurY, width, height, picCurrentAnim, count, LineNo, !e.InPrinting);   // a printed page is drawn straight
                }

                // After output the picture is flagged INVALID_PICT_OBJECT. A paragraph box border
                // is redrawn, and animated pictures rearm their timer.
                e.TerFont[pict].flags |= tc.INVALID_PICT_OBJECT;
                if (True(e.TextBorder & PARA_BOX))
                    DrawParaBorder(gr, rect, true);
                if (True(e.TerFont[pict].anim))
                    SetAnimTimer(pict);
            }
            return true;
        }


        /// <summary>
        /// Public full-repaint entry: logs the call, makes sure the control exists, then calls
        /// PaintTer.
        /// </summary>
        public bool TerQuickRepaint()
        {
            String msg = "TerQuickRepaint";
            dm(msg);

            if (!e.IsHandleCreated)
                e.TerCreateControl();
            PaintTer();
            return true;
        }
    }
}

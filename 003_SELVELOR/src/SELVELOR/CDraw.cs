/*
 * These are the screen-painting helpers of the editor, and all of them read and change the shared
 * editor state held in e. They record highlight segments and pending pictures in arrays that grow
 * as needed, trim column highlights that begin in a header or footer, and move fonts and op
 * graphics to a new Graphics. They also draw the background picture, copy between the back buffer
 * and the screen, clear line ends and keep a cached copy of the background. DisplayStatus draws
 * the whole status bar and saves where each number field starts. DisplayStatusInfo later uses
 * those saved positions to overwrite only the numbers, so DisplayStatus must run first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
namespace SELVELOR
{
	//--------------------------------------------------------------
	internal partial class CDraw : COp
		{
		public CDraw(PDFTextControl Tern): base(Tern)
		{
		}
		//--------------------------------------------------------------
		internal bool ActivateWheel(int lParam)
		{
		// Turns on wheel mode. Any engaged caret is let go and any highlight made by a picture
		// click is dropped first, so the wheel cursor does not show together with those states.
		if(e.CaretEngaged)
			DisengageCaret();
		if(e.PictureClicked)
			{
			e.HilightType = HTYP_NONE;
			e.PictureClicked = false;
			}
		e.WheelShowing = true;
		// The word is cast to short so that a low word of 0xFFFF is read as -1 and not 65535,
		// which keeps coordinates left of or above the window negative.
		e.WheelX = (short)LOWORD(lParam);
		e.WheelY = (short)HIWORD(lParam);
		// The wheel starts with its full cursor. The cursor shape is then set and the window
		// repainted, so the wheel appears at once.
		e.WheelCur = e.WheelFullCur;
		TerSetCursorShape(lParam, false);
		PaintTer();
		return(true);
		}
	//--------------------------------------------------------------
	internal bool AddHlSeg(System.Drawing.Graphics gr, int DestX, int DestY,
		int DestWidth, int DestHeight)
	{
	int ndx;
	int pitch1, pitch2;
	COp.RECT rect;

	// The slot index is taken before the count goes up, and the array grows by 10 only once the
	// new count passes the capacity. For example, with a capacity of 10, the eleventh call gets
	// ndx 10, the count becomes 11, and the capacity grows to 20 before slot 10 is written.
	ndx = e.TotalHlSegs;
	e.TotalHlSegs++;
	if(e.TotalHlSegs > e.MaxHlSegs)
		{
		e.MaxHlSegs += 10;
		e.HlSeg = ReAlloc(e.HlSeg, e.MaxHlSegs);
		}
	// In right-to-left display both edges are mirrored through RtlX and then put back in order.
	// For example, x 10 with width 30 might map to 90 and 60, which become DestX 60 and width 30.
	// This only runs when CurScrSeg points at a valid screen segment.
	if(e.ScrRtl && e.pScrSeg != null && e.CurScrSeg < e.TotalScrSeg)
		{
		pitch1 = RtlX(DestX, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
		pitch2 = RtlX(DestX + DestWidth, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
		if(pitch2 < pitch1)
			SwapInts(ref pitch1, ref pitch2);
		DestX = pitch1;
		DestWidth = pitch2 - pitch1;
		}
	if(e.ScrFrameAngle == 0)
		{
		e.HlSeg[ndx].x				= DestX;
		e.HlSeg[ndx].y				= DestY;
		e.HlSeg[ndx].width		= DestWidth;
		e.HlSeg[ndx].height		= DestHeight;
	return(true);
		}
	else
		{
		// For a rotated frame the box is rotated and its smaller corner becomes the origin. Width
		// and height are swapped, which fits a rotation that turns the box on its side.
		SetRect(out rect, DestX, DestY, (DestX + DestWidth), (DestY + DestHeight));
		FrameRotateRect(ref rect, e.CurFrame);
		pitch1 = (rect.left < rect.right)? rect.left: rect.right;
		pitch2 = (rect.top < rect.bottom)? rect.top: rect.bottom;
		e.HlSeg[ndx].x = pitch1;
		e.HlSeg[ndx].y = pitch2;
		e.HlSeg[ndx].width = DestHeight;
		e.HlSeg[ndx].height = DestWidth;
	return(true);
		}
	}
	//--------------------------------------------------------------
	internal bool AddPendPict(int CurX, int CurY, int pict, int count, int LineNo)
	{
	int loop;
	int picwidth, picheight;
	COp.RECT rect;

	// Unlike AddHlSeg, this checks capacity before writing and bumps the count after all fields
	// are set. A full array grows by 10 slots.
	if(e.TotalPendPicts >= e.MaxPendPicts)
		{
		e.MaxPendPicts += 10;
		e.PendPict = ReAlloc(e.PendPict, e.MaxPendPicts);
		}
	loop = e.TotalPendPicts;
	// The picture size comes from its font slot, with CharWidth[24] as the width; BkPictOut and
	// CopyCtlImage read it the same way.
	picwidth  = e.TerFont[pict].CharWidth[24];
	picheight = e.TerFont[pict].height;
	// Only the origin is moved for a rotated frame. Width and height are stored without swapping,
	// which differs from AddHlSeg.
	if(e.ScrFrameAngle != 0)
		{
		SetRect(out rect, CurX, CurY, (CurX + picwidth), (CurY + picheight));
		FrameRotateRect(ref rect, e.CurFrame);
		CurX = (rect.left < rect.right)? rect.left: rect.right;
		CurY = (rect.top < rect.bottom)? rect.top: rect.bottom;
		}
	e.PendPict[loop].x				= CurX;
	e.PendPict[loop].y				= CurY;
	e.PendPict[loop].width		= picwidth;
	e.PendPict[loop].height		= picheight;
	e.PendPict[loop].pict		= pict;
	e.PendPict[loop].count		= count;
	e.PendPict[loop].LineNo		= LineNo;
	e.TotalPendPicts++;
	return(true);
	}
	//--------------------------------------------------------------
	internal bool AdjustHilight()
	{
	int ert;
	int pfmtid;

	// Only column highlights are adjusted, and not those made by clicking a picture. A repaint
	// happens when AdjustBlockForTable reports that it changed the block.
	if(e.HilightType == HTYP_COLUMN && !e.PictureClicked)
		{
		if(AdjustBlockForTable(true))
			PaintTer();
		if(e.HilightBegRow >= e.TotalLines)
			return(true);
		pfmtid = e.text[e.HilightBegRow].pfmt;
		if(True(e.PfmtId[pfmtid].flags & PAGE_HDR_FTR) && !AllSelected())
			{
			// Can't span an end of page header to the next page.
			for(ert = e.HilightBegRow + 1;
					ert < e.TotalLines && ert <= e.HilightEndRow;
					ert++)
				{
				if(True(e.text[ert].flags & LFLAG_HDRS_FTRS))
					break;
				}
			// When no flagged line is found, ert stops at HilightEndRow + 1 or at TotalLines. So
			// the end is trimmed only if it pointed past the last line, and then it moves to
			// TotalLines - 1.
			if(ert-1 < e.HilightEndRow)
				{
				e.HilightEndRow = ert-1;
				e.HilightEndCol = e.text[e.HilightEndRow].len;
				PaintTer();
				}
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool ApplyNewGr(System.Drawing.Graphics gr)
	{
	var i1 = 0;
	for(i1 = 0; i1 < e.TotalFonts; i1++)
		{
		// The match uses e.TerGr, so it needs e.TerGr to still hold the old Graphics. In print
		// view the matching print font is retargeted as well.
		if(e.TerFont[i1].InUse && e.TerFont[i1].gr == e.TerGr)
			{
			e.TerFont[i1].gr = gr;
			if(e.TerArg.PrintView)
				e.PrtFont[i1].gr = gr;
			}
		}
	for(i1 = 0; i1 < e.TotalOpGrs; i1++)
		{
		if(e.OpGr[i1].gr == e.TerGr)
			{
			// A device context taken from a Graphics must be handed back to that same Graphics, so
			// the handle is released before the reference is dropped.
			if(True(e.OpGr[i1].hDC))
				{
				e.OpGr[i1].gr.ReleaseHdc(e.OpGr[i1].hDC);
				e.OpGr[i1].hDC = IntPtr.Zero;
				}
			e.OpGr[i1].gr = null;
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool BkPictOut(System.Drawing.Graphics gr, int x, int y)
	{
	int width, height;
	int right, bottom;
	bool FlagSoc = false;

	// The picture size comes from the background picture's font slot. If either dimension is zero,
	// nothing is drawn.
	width  = e.TerFont[e.BkPictId].CharWidth[24];
	height = e.TerFont[e.BkPictId].height;
	dm("BkPictOut");
	if (width != 0 && height != 0)
		{
		if(e.BkPictFlag == 1)
			PictOut(gr, x, y, width, height, e.BkPictId, 1, -1, false);
		else if(e.BkPictFlag == 2)
			{
			right  = x + e.TerWinWidth;
			bottom = y + e.TerWinHeight;
			// FlagSoc remembers whether clipping was already on, so that the tiling below clears
			// TFLAG_CLIP afterwards only if it turned the flag on itself.
			if(True((e.TerFlags & TFLAG_CLIP)))
				FlagSoc = true;
			TerSetClipRgn();
			// The tiles step one pixel less than the picture size, so next tiles overlap by a
			// pixel. For example, a 50-pixel-wide picture from x 0 is drawn at 0, 49, 98 and so
			// on.
			for(int row = y; row < bottom; row += height)
				{
				for(int col = x; col < right; col += width)
					{
					PictOut(gr, col, row, width, height, e.BkPictId, 1, -1, false);
					if(width > 1)
						col--;
					e.TerFlags |= TFLAG_CLIP;
					}
				if(height > 1)
					row--;
				}
			if(!FlagSoc)
				e.TerSetFlags(false, TFLAG_CLIP);
			TerResetClipRgn();
			}
		else
			{
			// Any mode other than 1 or 2 draws the picture once. When the target is the screen or
			// the buffer, it fills the uncovered strip to the right and the full-width strip below
			// with the page colour.
			PictOut(gr, x, y, width, height, e.BkPictId, 1, -1, false);
			if(gr == e.TerGr || gr == e.BufGr)
				{
				COp.RECT rect;
				if(width < e.TerWinWidth)
					{
					rect.left		= x + width;
					rect.right	= x + e.TerWinWidth;
					rect.top		= y;
					rect.bottom	= y + height;
					SetBkColor(gr, PageColor());
					ExtTextOut(gr, 0, 0, ETO_OPAQUE, rect, null, 0, null);
					}
				if(height < e.TerWinHeight)
					{
					rect.left		= x;
					rect.right	= x + e.TerWinWidth;
					rect.top		= y + height;
					rect.bottom	= y + e.TerWinHeight;
					SetBkColor(gr, PageColor());
					ExtTextOut(gr, 0, 0, ETO_OPAQUE, rect, null, 0, null);
					}
				}
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal void BlastToScreen()
	{
	IntPtr GrDC;
	System.Drawing.Rectangle rect;
	GrDC = GetOpDC(e.TerGr);
	// A dirty or cleared paint copies only the dirty rectangle from the buffer DC. Any other flag
	// except PF_NONE copies the whole window, and PF_NONE copies nothing.
	if((e.PaintFlag == PF_DIRTY) | (e.PaintFlag == PF_CLEARED))
		{
		rect = ToRectangle(e.DirtyRect);
		Win32.BitBlt(GrDC, rect.X, rect.Y, rect.Width, rect.Height,
			e.hBufDC, rect.X, rect.Y, SRCCOPY);
		}
	else if(e.PaintFlag != PF_NONE)
		Win32.BitBlt(GrDC, e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight,
			e.hBufDC, e.TerWinOrgX, e.TerWinOrgY, SRCCOPY);
	ReleaseOpDC(e.TerGr);
	}
	//--------------------------------------------------------------
	internal bool CalcBorderSpill(int x1, int y1, int x2, int y2)
	{
	// The flags are only ORed in and never cleared, so bits from earlier calls stay.
	// BSPILL_CHECKED is added whenever any spill bit is set, including bits left from before.
	if(x1 <= e.TerWinRect.left && x2 >= 0)
		e.BorderSpill |= BSPILL_LEFT;
	if(x1 <= e.TerRect.right && x2 >= e.TerWinRect.right)
		e.BorderSpill |= BSPILL_RIGHT;
	if(y1 <= e.TerWinOrgY && y2 >= (e.TerWinOrgY - e.TerWinRect.top))
		e.BorderSpill |= BSPILL_TOP;
	if(y2 >= e.TerWinOrgY + e.TerWinHeight &&
			y1 < e.TerWinOrgY + e.TerRect.bottom - e.TerWinRect.top)
		e.BorderSpill |= BSPILL_BOTTOM;
	if(e.BorderSpill != BSPILL_NONE)
		e.BorderSpill |= BSPILL_CHECKED;
	return(true);
	}
	//--------------------------------------------------------------
	internal bool ClearEOL(System.Drawing.Graphics gr, int x, int y,
		int LastX, int height, bool ClearBknd)
	{
	var i1 = 0;
	int temp, SaveBound;
	int WinHeight = e.TerWinOrgY + e.TerWinHeight;
	COp.RECT rect;
	bool ScrRtl = e.ScrRtl;
	dm("ClearEOL");
	// Nothing is cleared for a zero-width or zero-height span.
	if(x != LastX && height != 0)
		{
		rect = new RECT();
		if(e.ScrRtl && e.pScrSeg != null)
			{
			// Adjust for right-to-left display.
			SaveBound = e.frame[(int)e.CurFrame].width;
			// The span is mirrored inside the frame as ScrX + width - (x - ScrX). For example,
			// ScrX 100, width 400 and span 150..300 become 450 and 300, which are swapped to
			// 300..450. ScrRtl stays off until it is restored at the end.
			temp = e.frame[(int)e.CurFrame].ScrX;
			x = temp + (SaveBound - (x - temp));
			LastX = temp + (SaveBound - (LastX - temp));
			if(x > LastX)
				SwapInts(ref x, ref LastX);
			e.ScrRtl = false;
			}
			rect.left = x;
		// For rows inside the window, the left edge is clamped to the window origin. The right
		// edge is stretched one pixel past the window edge when it reaches that edge, and clamped
		// there when it goes further.
		if(rect.left < e.TerWinOrgX && y < WinHeight)
			rect.left = e.TerWinOrgX;
		rect.top	= y;
		rect.right	= LastX;
		if(rect.right == e.TerWinOrgX + e.TerWinWidth)
			rect.right = rect.right + 1;
		if(rect.right > e.TerWinOrgX + e.TerWinWidth + 1 && y < WinHeight)
			rect.right = e.TerWinOrgX + e.TerWinWidth + 1;
		rect.bottom = rect.top + height;
		if(rect.right > rect.left && rect.bottom > rect.top)
			{
			// CurFmtId is set to 0 so that colour comes from the default format, and it is put
			// back afterwards. The op flags are set only for the write and then reset.
			i1 = e.CurFmtId;
			e.CurFmtId = 0;
			SetColor(gr, 'T', (ushort)e.CurFmtId);
			if(ClearBknd)
				e.TerOpFlags |= TOP_ERASE_BKND;
			e.TerOpFlags |= TOP_TERWINSPC;
			// Rows below the window go through TerTextOut, while rows inside it are filled with
			// WriteSpaceRect.
			if(y > e.TerWinOrgY + e.TerWinHeight)
				TerTextOut(gr, x, y, rect, null, 0, null, 0);
			else
				WriteSpaceRect(gr, rect);
			e.TerOpFlags = ResetTerOpFlag(TOP_TERWINSPC);
			if(ClearBknd)
				e.TerOpFlags = ResetTerOpFlag(TOP_ERASE_BKND);
			e.CurFmtId = i1;
			}
		e.ScrRtl = ScrRtl;
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool ClearScrForXparentWrite(System.Drawing.Graphics gr)
	{
	// This only runs when transparent pictures are enabled and a full or erase paint is pending.
	// It sets CurFrame to 0 and leaves it at 0, then clears the whole window with the background.
	if(True(e.TerFlags2 & TFLAG2_XP_PICTS))
		{
		if(e.PaintFlag == COp.PF_ALL || e.PaintFlag == PF_ERASE)
			{
			e.CurFrame = 0;
			ClearEOL(gr, e.TerWinOrgX, e.TerWinOrgY, (e.TerWinOrgX + e.TerWinWidth),
						(e.TerWinOrgY + e.TerWinHeight), true);
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool CopyControls()
	{
	// For each visible control in use, the editor area (below the toolbar when there is one) is
	// validated, so that Windows drops it from the pending update region. The control's image is
	// then copied into the buffer.
	for(int i = 0; i < e.TotalScrCtls; i++)
		{
		if(e.ScrCtl[i].InUse && e.ScrCtl[i].ctl.Visible)
			{
			COp.RECT rect = e.TerRect;
			if(e.TerTlb != null)
				rect.top = e.ToolBarHeight;
			Win32.ValidateRect(e.hTerWnd, ref rect);
			TerSetClipRgn();
			CopyCtlImage(e.ScrCtl[i].pict);
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool CopyCtlImage(int pict)
	{
	// A picture index of 0 or more limits the work to that slot; a negative index scans every font
	// slot.
	int first = 0;
	int last = e.TotalFonts - 1;
	if(!IsNull(e.BufGr))
		{
		if(pict >= 0)
			first = last = pict;
		for (int i = first; i <= last; i++)
			{
			if(e.TerFont[i].InUse && True(e.TerFont[i].style & FSTYLE_SPACE))
				{
				// Only control and HTML picture slots with a visible control are copied. The copy
				// reads the screen pixels at the picture's place into the buffer DC, the opposite
				// direction to BlastToScreen, and is skipped when UseWin is set.
				if(e.TerFont[i].PictType == PICT_CTL ||
					e.TerFont[i].PictType == PICT_HTM)
					{
					if(e.TerFont[i].ctl != null && e.TerFont[i].ctl.Visible)
						{
						int x = e.TerFont[i].PictX + e.TerWinOrgX;
						int y = e.TerFont[i].PictY + e.TerWinOrgY;
						int width = e.TerFont[i].CharWidth[24];
						int height = e.TerFont[i].height;
						if(!e.UseWin)
							{
							IntPtr GrDC = GetOpDC(e.TerGr);
							Win32.BitBlt(e.hBufDC, x, y, width, height, GrDC,
								x, y, SRCCOPY);
							ReleaseOpDC(e.TerGr);
							}
						}
					}
				}
			}
		}
	return(true);
	}
	//--------------------------------------------------------------
	internal bool DeleteTextMap(bool RedrawBackground)
	{
	dm("DeleteTextMap");
	// Work happens only when a redraw is asked for and a background picture exists. With a cached
	// bitmap and no buffer, the cache is drawn straight onto the window; with both a cached bitmap
	// and a buffer, nothing is drawn.
	if(RedrawBackground && e.BkPictId > 0)
		{
		if(True(e.BkPictBM))
			{
			if(e.BufGr == null)
				{
				e.TerGr.DrawImage(e.BkPictBM,
						new System.Drawing.Rectangle(e.TerWinOrgX, e.TerWinOrgY,
						e.TerWinWidth, e.TerWinHeight),
						new System.Drawing.Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight),
						GraphicsUnit.Pixel);
				if(e.CaretEnabled && !e.CaretHidden)
					ShowCaret(e.hTerWnd);
				}
			}
		else if(e.TerWinWidth > 0 && e.TerWinHeight > 0)
			{
			// With no cache yet, the background is painted, a window-sized bitmap is made, and the
			// buffer bitmap is copied into it. Its Graphics, DC and HBITMAP are kept in e, and the
			// bitmap they replace in the DC is saved in hPrevBkPictBM.
			System.Drawing.Graphics gr = (True(e.BufGr))? e.BufGr: e.TerGr;
			PaintBkPict(gr);
			if(IsNull(e.BkPictBM =
					new System.Drawing.Bitmap(e.TerWinWidth, e.TerWinHeight, e.TerGr)))
			return(false);
			System.Drawing.Graphics BkPictGr =
								System.Drawing.Graphics.FromImage(e.BkPictBM);
			BkPictGr.DrawImage(e.BufBM,
						new System.Drawing.Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight),
						new System.Drawing.Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight),
						GraphicsUnit.Pixel);
			e.BkPictGr = BkPictGr;
			e.hBkPictDC = e.BkPictGr.GetHdc();
			e.hBkPictBM = e.BkPictBM.GetHbitmap();
			e.hPrevBkPictBM = (IntPtr)SelectObject(e.hBkPictDC, e.hBkPictBM);
			if(e.CaretEnabled && !e.CaretHidden)
				ShowCaret(e.hTerWnd);
			}
		}
	// PaintFlag is set to PF_ALL, so the next paint redraws the whole window.
	e.PaintFlag = PF_ALL;
	return(true);
	}
	//--------------------------------------------------------------
	public bool DeselectTerText(bool repaint)
	{
	// The control handle is created first if needed, so a deselect can run before the control has
	// been shown.
	if(!e.IsHandleCreated)
		e.TerCreateControl();
	e.HilightType = HTYP_NONE;
	if(repaint)
		PaintTer();
	return(true);
	}
	//--------------------------------------------------------------
	internal bool DisplayStatus()
	{
	int LastCaretX, LastCaretY;
	bool FlagPrinting = e.InPrinting;
	string StatusString;
	COp.RECT rect = new RECT();
	// Nothing is drawn in print preview. With the status bar hidden, the parent is notified
	// instead, and its reply, turned into a bool, is returned.
	if(e.InPrintPreview)
		return(true);
	if(!e.TerArg.ShowStatus)
		return(True(e.SendMessageToParent(TER_UPDATE_STATUSBAR, (int)e.hTerWnd, 0, false)));
	// InPrinting is turned off while the bar is drawn and restored at the end. The saved value
	// still picks the page layout.
	e.InPrinting = false;
	TerResetClipRgn();
	if(e.FontsReleased)
		RecreateFonts(e.TerGr);
	System.Drawing.Pen ShadowPen	=
						new System.Drawing.Pen(ToColor(0x7F7F7F),
						e.StatusLineWidth);
	System.Drawing.Pen HiLitePen	=
						new System.Drawing.Pen(ToColor(0xEFEFEF),
						e.StatusLineWidth);
	e.TerCurFont = e.StatusFont;
	System.Drawing.Color SaveColor	= SetTextColor(e.TerGr, e.StatusColor);
	System.Drawing.Color SaveBkColor= SetBkColor(e.TerGr, e.StatusBkColor);
	// Both variables start at the bar's top y from LineToUnits(-1). LastCaretX is then moved down
	// to serve as the text row.
	LastCaretY = LastCaretX = LineToUnits(-1);
	int x1	= e.TerWinOrgX - (e.TerWinRect.left - e.TerRect.left);
	int x2	= x1 + e.TerRect.right - e.TerRect.left;
	// Display interior portion.
	rect.left		= x1;
	rect.right		= x2;
	rect.top		= LastCaretX;
	// The bar's height is the font height plus six line widths. For example, a 16-pixel font with
	// 1-pixel lines gives a 22-pixel bar, and the highlight line is drawn on its last row.
	rect.bottom	= rect.top + e.StatusFontHeight + 6 * e.StatusLineWidth;
	ExtTextOut(e.TerGr, 0, 0, ETO_OPAQUE, rect, null, 0, null);
	int y2	= LastCaretX + e.StatusFontHeight + 6 * e.StatusLineWidth - 1;
	DrawShadowLine(e.TerGr, x1, y2, x2, y2, HiLitePen, null);
	LastCaretX += 3 * e.StatusLineWidth;
	if(e.InsertMode)
		StatusString = e.MsgString[(int)MSG_STATUS_INSERT];
	else
		StatusString = e.MsgString[(int)MSG_STATUS_TYPEOVER];
	// Display insert/type over.
	int y1	= e.TerWinOrgX + 2;
	OurSetFont(e.TerGr, e.hStatusFont);
	// Only the first three characters of the mode string are written.
	TextOut(e.TerGr, y1 + e.StatusLineWidth, LastCaretX, StatusString, 3);
	// Display box around insert/type over.
	int width	= TerTextExtentX(e.TerGr, e.MsgString[(int)MSG_STATUS_INSERT],
									e.MsgString[(int)MSG_STATUS_INSERT].Length);
	int width2	= TerTextExtentX(e.TerGr, e.MsgString[(int)MSG_STATUS_TYPEOVER],
									e.MsgString[(int)MSG_STATUS_TYPEOVER].Length);
	if (width2 > width)
		width = width2;
	int top		= LastCaretY + 2 * e.StatusLineWidth;
	int bottom	= top + e.StatusFontHeight + e.StatusLineWidth;
	x1			= y1;
	x2			= y1 + width + 2 * e.StatusLineWidth;
	DrawShadowBox(e.TerGr, x1, top, x2, bottom, ShadowPen, HiLitePen);
	// Update row, line, col status.
	if(FlagPrinting)
		StatusString = e.MsgString[(int)MSG_STATUS_PAGE] + "00000";
	else if(e.TerArg.FittedView)
		StatusString = e.MsgString[(int)MSG_STATUS_LINE] + "00000 " +
							e.MsgString[(int)MSG_STATUS_COLUMN] + "0000";
	else
		StatusString = e.MsgString[(int)MSG_STATUS_ROW] + "0000 " +
							e.MsgString[(int)MSG_STATUS_LINE] + "00000 "
							+ e.MsgString[(int)MSG_STATUS_COLUMN] + "0000";
	width = TerTextExtentX(e.TerGr, StatusString, StatusString.Length);
	// The fields are centred in the window but start at least 10 pixels right of the mode box. For
	// example, with window 800 and width 300 the start is 250, unless the box ends past 240. x2
	// then marks the left edge of the second box.
	x1 = System.Math.Max((e.TerWinRect.right - e.TerWinRect.left - width)/2, x2 + 10) +
			e.TerWinOrgX;
	x2 = x1 - 4;
	// Write status row.
	if(FlagPrinting)
		{
		StatusString = e.MsgString[(int)MSG_STATUS_PAGE];
		TextOut(e.TerGr, x1, LastCaretX, StatusString, StatusString.Length);
		x1 += TerTextExtentX(e.TerGr, StatusString, StatusString.Length);
		// Field positions are saved relative to TerWinOrgX so DisplayStatusInfo can later
		// overwrite just the numbers.
		e.StatusRowPos = x1 - e.TerWinOrgX;
		e.TempString = (e.PrtCurPage + 1).ToString();
		// A negative page shows as blanks. Values are padded with spaces to five characters, so
		// shorter numbers overwrite the old digits.
		if(e.PrtCurPage < 0)
			e.TempString = "";
		for(int loop = e.TempString.Length; loop < 5; loop++)
			e.TempString += ' ';
		TextOut(e.TerGr, x1, LastCaretX, e.TempString, e.TempString.Length);
		x1 += TerTextExtentX(e.TerGr, "00000 ", 6);
		}
	else
		{
		if(!e.TerArg.FittedView)
			{
			// In word-wrapped print view the first field shows the page number. It uses the page's
			// display number when TFLAG2_PAGENBRS is set.
			if(e.TerArg.WordWrap && e.TerArg.PrintView)
				StatusString = e.MsgString[(int)MSG_STATUS_PARA];
			else
				StatusString = e.MsgString[(int)MSG_STATUS_ROW];
			TextOut(e.TerGr, x1, LastCaretX, StatusString, StatusString.Length);
			x1 += TerTextExtentX(e.TerGr, StatusString, StatusString.Length);
			e.StatusRowPos = x1 - e.TerWinOrgX;
			if(e.TerArg.WordWrap && e.TerArg.PrintView)
				{
				if(True(e.TerFlags2 & TFLAG2_PAGENBRS))
					e.TempString = e.PageInfo[e.CurPage].DispNbr.ToString();
				else
					e.TempString = (e.CurPage+1).ToString();
				}
			else
				e.TempString = (e.CurRow + 1).ToString();
			for (int loop = e.TempString.Length; loop < 5; loop++)
				e.TempString += ' ';
			TextOut(e.TerGr, x1, LastCaretX, e.TempString, e.TempString.Length);
			x1 += TerTextExtentX(e.TerGr, "00000 ", 6);
			}
		StatusString = e.MsgString[(int)MSG_STATUS_LINE];
		TextOut(e.TerGr, x1, LastCaretX, StatusString, StatusString.Length);
		x1 += TerTextExtentX(e.TerGr, StatusString, StatusString.Length);
		// Write status line.
		e.StatusLinePos = x1 - e.TerWinOrgX;
		e.TempString = GetStatusLineNo().ToString();
		for(int loop = e.TempString.Length; loop < 5; loop++)
			e.TempString += ' ';
		TextOut(e.TerGr, x1, LastCaretX, e.TempString, e.TempString.Length);
		x1 += TerTextExtentX(e.TerGr, "00000 ", 6);
		// Write status col.
		StatusString = e.MsgString[(int)MSG_STATUS_COLUMN];
		TextOut(e.TerGr, x1, LastCaretX, StatusString, StatusString.Length);
		x1 += TerTextExtentX(e.TerGr, StatusString, StatusString.Length);
		e.StatusColPos = x1 - e.TerWinOrgX;
		e.TempString = (e.CurCol + 1).ToString();
		for(int loop = e.TempString.Length; loop < 4; loop++)
			e.TempString += ' ';
		TextOut(e.TerGr, x1, LastCaretX, e.TempString, e.TempString.Length);
        }
	// Display a box around the status entries.
	x1 = x1 + TerTextExtentX(e.TerGr, "00000", 5) + 1;
	DrawShadowBox(e.TerGr, x2, top, x1, bottom, ShadowPen, HiLitePen);
	SetTextColor(e.TerGr, SaveColor);
	SetBkColor(e.TerGr, SaveBkColor);
	TerResetClipRgn();
	e.InPrinting = FlagPrinting;
	// The pens are made on each call, so they are disposed here.
	ShadowPen.Dispose();
	HiLitePen.Dispose();
	return(true);
	}
	//--------------------------------------------------------------
	internal bool DisplayStatusInfo()
	{
	int LineNo;
	int[] widths = new int[5];
	bool FlagPrinting = e.InPrinting;
	// The parent is also notified when TFLAG9_HIDE_STATUS is set. Drawing happens only when no op
	// DC is open on TerGr; otherwise the method just returns true.
	if(!e.TerArg.ShowStatus || True(e.TerFlags9 & TFLAG9_HIDE_STATUS))
		return(True(e.SendMessageToParent(TER_UPDATE_STATUSBAR, (int)e.hTerWnd, 0, false)));
	COp.SIZE size;
	COp.RECT rect = new RECT();
	if(!OpDCIsOpen(e.TerGr))
		{
		e.InPrinting = false;
		// Clipping covers the status area from the window's left to one pixel short of its right,
		// down to the editor's bottom.
		System.Drawing.Region rgn = new System.Drawing.Region(
			new System.Drawing.Rectangle(e.TerWinRect.left, e.TerWinRect.top,
			e.TerWinRect.right-1 - e.TerWinRect.left, e.TerRect.bottom - e.TerWinRect.top));
		e.TerGr.Clip = rgn;
		e.TerCurFont = e.StatusFont;
		OurSetFont(e.TerGr, e.hStatusFont);
		System.Drawing.Color SaveColor = SetTextColor(e.TerGr, e.StatusColor);
		System.Drawing.Color SaveBkColor = SetBkColor(e.TerGr, e.StatusBkColor);
		int PrevMode = SetBkMode(e.TerGr, OPAQUE);
		// One digit cell is a tenth of the width of "0123456789". For example, 80 pixels gives
		// 8-pixel cells, so every character lands on a fixed grid with ETO_OPAQUE, and each field
		// keeps the same width.
		e.TempString = "0123456789";
		GetTextExtentPoint(e.TerGr, e.TerCurFont, e.TempString, e.TempString.Length, out size);
		for (int i = 0; i < 5; i++)
			widths[i] = size.cx/10;
		// The top matches DisplayStatus's text row of LineToUnits(-1) plus three line widths, so
		// the new numbers sit exactly over the old ones.
		int top = LineToUnits(-1) + 3 * e.StatusLineWidth;
		rect.top		= top;
		rect.bottom	= top + size.cy;
		if(FlagPrinting)
			{
			// Only five characters are passed, so a page number longer than five digits is cut
			// short.
			e.TempString = (e.PrtCurPage + 1).ToString();
			for(int loop = e.TempString.Length; loop < 5; loop++)
				e.TempString += ' ';
			rect.left = e.TerWinOrgX + e.StatusRowPos;
			rect.right = rect.left + 5*widths[0];
			ExtTextOut(e.TerGr, e.TerWinOrgX + e.StatusRowPos, top, ETO_OPAQUE,
							rect, e.TempString.ToCharArray(), 5, widths);
			}
		else
			{
			if(!e.TerArg.FittedView)
				{
				if(e.TerArg.WordWrap && e.TerArg.PrintView)
					{
					if(True(e.TerFlags2 & TFLAG2_PAGENBRS))
						e.TempString = e.PageInfo[e.CurPage].DispNbr.ToString();
					else
						e.TempString = (e.CurPage + 1).ToString();
					}
				else
					e.TempString = (e.CurRow + 1).ToString();
				for(LineNo = e.TempString.Length; LineNo < 5; LineNo++)
					e.TempString += ' ';
				rect.left = e.TerWinOrgX + e.StatusRowPos;
				rect.right = rect.left + 5*widths[0];
				ExtTextOut(e.TerGr, e.TerWinOrgX + e.StatusRowPos, top, ETO_OPAQUE,
								rect, e.TempString.ToCharArray(), 5, widths);
				}
			e.TempString = GetStatusLineNo().ToString();
			for(LineNo = e.TempString.Length; LineNo < 5; LineNo++)
				e.TempString += ' ';
			rect.left = e.TerWinOrgX + e.StatusLinePos;
			rect.right = rect.left + 5*widths[0];
			ExtTextOut(e.TerGr, e.TerWinOrgX + e.StatusLinePos, top, ETO_OPAQUE,
							rect, e.TempString.ToCharArray(), 5, widths);
			e.TempString = (e.CurCol + 1).ToString();
			for(int loop = e.TempString.Length; loop < 4; loop++)
				e.TempString += ' ';
			rect.left = e.TerWinOrgX + e.StatusColPos;
			// The column field uses four cells, matching the four-character padding in
			// DisplayStatus.
			rect.right = rect.left + 4*widths[0];
			ExtTextOut(e.TerGr, e.TerWinOrgX + e.StatusColPos, top, ETO_OPAQUE,
							rect, e.TempString.ToCharArray(), 4, widths);
			}
		SetTextColor(e.TerGr, SaveColor);
		SetBkColor(e.TerGr, SaveBkColor);
		SetBkMode(e.TerGr, PrevMode);
		TerResetClipRgn();
		e.InPrinting = FlagPrinting;
		}
	return(true);
	}
	}
	//--------------------------------------------------------------
	}

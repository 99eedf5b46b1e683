using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SELVELOR
{
	partial class CDraw : COp
	{
		
		internal int GetStatusLineNo()
		
		// Returns the line number, 1 - n, for the current line as displayed in the status line
		{
		int		CurScreenLineNo, NoLine, FirstLine;
		int		n, LastPage;
		tc.StrHdrFtr HdrFtr;
		int		HdrFtrHt;
		bool		InHdr;
		
	   // Non-wrapped, draft or fitted layout numbers lines straight through the document, so the
	   // status line is simply CurLine + 1 with no page arithmetic.
	   if (!e.TerArg.WordWrap || !e.TerArg.PrintView || e.TerArg.FittedView)
		{
		CurScreenLineNo = e.CurLine;   // If no wordwrap then text is laid out linearly in document
		// TerFlags3 bit 4 enables the proportional-stretch correction; fitted view applies it from
		// line 0 because there are no page boundaries to restart it.
		if (e.TerArg.FittedView && True(e.TerFlags3 & 4))
			CurScreenLineNo = CurScreenLineNo - GetStatusLineNoAdj(0, e.CurLine);
		return  (CurScreenLineNo + 1);
		}

	// Display in page mode
	   CurScreenLineNo = e.CurLine + 1 - e.PageInfo[e.CurPage].FirstLine;   // Initial CurScreenLineNo, another initial value is computed when page hdr/ft displayed

		if (e.TerArg.PageMode)
		{
		// First calculate NoLine
		if (e.CurPage < e.TotalPages - 1)
			NoLine = e.PageInfo[e.CurPage+1].FirstLine - e.PageInfo[e.CurPage].FirstLine;
		else
			NoLine = e.TotalLines - e.PageInfo[e.CurPage].FirstLine;
		// FirstLine and LastPage start equal; LastPage only moves forward when the page opens with
		// a header or footer block.
		LastPage = FirstLine = e.PageInfo[e.CurPage].FirstLine;
		if (True(e.PfmtId[e.text[FirstLine].pfmt].flags & PAGE_HDR_FTR))  // If in hdr/ftr then bypass hdr/ftr section in no lines per page computation
			{
		   // Skip page hdr or ftr in NoLine
		   for (n = FirstLine; n < e.TotalLines && True(e.PfmtId[e.text[n].pfmt].flags & PAGE_HDR_FTR) && NoLine > 1; NoLine--, n++);
		   LastPage = n;   // Set LastPage to 1st line after hdr/ftr
			}
		if (e.ViewPageHdrFtr)   // If hdrs/ftrs displayed viewed in print view
			{
			// include displayed page hdr and page ftr in NoLine
			if (PageHdrSect(e.CurPage, out HdrFtr) < 0)
				{
				HdrFtr.FirstLine = HdrFtr.LastLine = -1;
				}
			// The two subtracted lines are the empty line and the field blank line of the header
			// block. Example: FirstLine 10 and LastLine 14 give 14 - 10 + 1 - 2 = 3. With no
			// header section both are -1, giving -1.
			HdrFtrHt = HdrFtr.LastLine - HdrFtr.FirstLine + 1 - 2;   // Subtract empty line and field blank line
			// Check for empty field pseudo line
			if (HdrFtrHt == 1 && HdrFtr.FirstLine >= 0 && HdrFtr.FirstLine + 1 < e.TotalLines && e.text[HdrFtr.FirstLine + 1].len == 1 && !e.EditPageHdrFtr)
				HdrFtrHt = 0;
			// Pfmt flag 4096 marks header text and 8192 marks footer text. In a header the count
			// restarts from 0 and walks back to the nearest LFLAG_HDRS_FTRS line.
			if (True(e.PfmtId[e.text[e.CurLine].pfmt].flags & 4096))   // If in hdr
				{
					// Account for number of lines in header
					for (CurScreenLineNo = 0, n = e.CurLine; n >= 0 && False(e.text[n].flags & LFLAG_HDRS_FTRS); n--)
						CurScreenLineNo++;					
				}
			else if (True(e.PfmtId[e.text[e.CurLine].pfmt].flags & 8192))   // If in ftr
				{
					// Account for number of lines in header and footer and text lines
					CurScreenLineNo = HdrFtrHt + NoLine;
					// Footer lines come after the header and the page body, so the count starts
					// from HdrFtrHt + NoLine and then adds the lines walked back within the
					// footer.
					for (n = e.CurLine; n >= 0 && False(e.text[n].flags & LFLAG_HDRS_FTRS); n--)
						CurScreenLineNo++;					
				}
			else
				CurScreenLineNo = e.CurLine - LastPage + HdrFtrHt + 1;
			}
		else  // Separate page mode
			{
			// Lines in the leading header or footer block are not counted, because LastPage points
			// past them.
			CurScreenLineNo = e.CurLine  - LastPage + 1;   // 1st approximation	
			if (True(e.TerFlags3 & 4))
				CurScreenLineNo = CurScreenLineNo - GetStatusLineNoAdj(e.PageInfo[e.CurPage].FirstLine, e.PageInfo[e.CurPage].LastLine);
			}
		}

	// Adjust line number for any blank lines
	   for (n = e.PageInfo[e.CurPage].FirstLine; n < e.CurLine; n++)
		{ 
		// Zero-height lines are not drawn, so each one before the current line lowers the number
		// by one.
		if (e.text[n].height == 0)
			CurScreenLineNo--;
		}	
	   // Clamping here and again at the end keeps the status line at 1 or more, even when the
	   // adjustments overshoot.
	   if (CurScreenLineNo < 1)
		   CurScreenLineNo = 1;

	// Don't count the header/footer lines that follow the page's leading header/footer block
	n = e.PageInfo[e.CurPage].FirstLine;
	// Only header or footer lines after the page's leading block are subtracted. The leading block
	// was already skipped through LastPage.
	InHdr = True(e.PfmtId[e.text[n].pfmt].flags & PAGE_HDR_FTR);  // If 1st line of page is in a header or footer start in this state
	while (n < e.CurLine)
		{ 
		if (!InHdr || !True(e.PfmtId[e.text[n].pfmt].flags & PAGE_HDR_FTR))
			{ 
			InHdr = false;   // Leading hdr/ftr block has ended
			if (True(e.PfmtId[e.text[n].pfmt].flags & PAGE_HDR_FTR))
				CurScreenLineNo--;   // Subtract hdr/ftr line beyond the leading block
			}
		n++;
		}
	   if (CurScreenLineNo < 1)
		   CurScreenLineNo = 1;
	return CurScreenLineNo;
		}


		/// <summary>
		/// Returns how many lines before CurLine in [FirstLine, LastLine] should be dropped from
		/// the count. Comment lines keep 100 percent height while other lines stretch, so a
		/// paragraph counts only as many comment lines as its longest wrapped segment. Returns 0
		/// when CurLine is before FirstLine.
		/// </summary>
		internal int GetStatusLineNoAdj(int FirstLine, int LastLine)

// Accounts for proportional stretch which changes the heights of lines and therefore the total number of lines fit on a page
		{
		int 	n, CurScreenLineNo = 0;
		int		ConsecCount = 0;  // Comment lines in the current wrapped segment
		int		ParaCount = 0;  // Comment lines in the current paragraph
		int		MaxConsecCount = 0;  // Most comment lines in one wrapped segment of the paragraph

	if (e.CurLine < FirstLine)
	   return 0;

	for (n = FirstLine; n <= LastLine; n++)
		{
		// When the current line is itself a comment line, the lines of its paragraph outside the
		// current segment are still dropped. Example: ParaCount 5 and ConsecCount 2 drop 3.
		if (n == e.CurLine)  // On the current line
			{
			if (e.text[e.CurLine].cid != 0)
				CurScreenLineNo += ParaCount - ConsecCount;
			return CurScreenLineNo; 	
			}
		
		if (True(e.text[n].cid))   // If we're in a comment annotation where line height is th stardard 100 percent independent of proportional stretch
			{
			ParaCount++;
			ConsecCount++;
			}

		// LineInfo 16 closes a wrapped segment and LineInfo 32 closes a paragraph; the order
		// matters because segment counts must be folded into MaxConsecCount first.
		if (LineInfo(n, 16))
			{
			if (ConsecCount > MaxConsecCount)
				MaxConsecCount = ConsecCount;
			ConsecCount = 0;
			}
		if (LineInfo(n, 32))
			{
			if (ConsecCount > MaxConsecCount)
				MaxConsecCount = ConsecCount;
			// Example: a paragraph with 6 comment lines whose longest segment has 4 adds 2 to the
			// lines dropped.
			CurScreenLineNo += ParaCount - MaxConsecCount;
			ConsecCount = ParaCount = MaxConsecCount = 0;
			}
		}

	return CurScreenLineNo;  
		}

		internal bool GetWinDimension()

		// Find the pixels width and height of the window within which we shall draw the frame

		{
		// The old width is kept so fitted view repaginates only when the text width really
		// changes.
		int OldWidth = e.TerWinWidth;

		dm("GetWinDimension");

		e.TerRect = ToRect(e.ClientRectangle);		// RECT used for whole window
		int LineHt = e.TerTextMet.tmHeight + e.TerTextMet.tmExternalLeading;
		// Zero or negative font metrics are forced to 1 so the divisions below cannot divide by
		// zero.
		if (LineHt <= 0)
			LineHt = 1;
		int tmAveCharWidth = e.TerTextMet.tmAveCharWidth;
		if (tmAveCharWidth <= 0)
			tmAveCharWidth = 1;

		int RulerStart;
		if (e.TerArg.ruler)
			{
			e.RulerRect.top = e.TerRect.top + e.ToolBarHeight;
			e.RulerRect.bottom = e.RulerRect.top + 2 * e.RulerFontHeight;
			RulerStart = e.RulerRect.bottom - e.RulerRect.top;
			}
		else
			RulerStart = 0;

		int VRulerStart;
		if (e.ShowVRuler)
			{
			e.VRulerRect.left = e.TerRect.left;
			e.VRulerRect.right = e.VRulerRect.left + 2 * e.RulerFontHeight;
			VRulerStart = e.VRulerRect.right - e.VRulerRect.left;
			}
		else
			VRulerStart = 0;
		
		if (e.TerTextMet.tmAveCharWidth > 0)  
			e.WinWidth = (e.TerRect.right - e.TerRect.left)/tmAveCharWidth - 1;
		// The line and column counts are estimates from average character metrics and are kept at
		// 1 or more.
		e.WinHeight = (e.TerRect.bottom - e.TerRect.top - RulerStart)/LineHt;
		if (e.WinHeight == 0)	e.WinHeight = 1;  
		if (e.WinWidth <= 0)	e.WinWidth = 1;

		// If we are showing the page border margin
		if (e.TerArg.BorderMargin && e.ScrResX > 0)
			{
			e.BorderMarg = 75;   // Leave a 75 twip margin around the page
				// The 75-twip border applies on all four sides, each side converted separately for
				// X and Y resolution.
				e.TerWinRect.left = e.TerRect.left + VRulerStart + TwipsToOrigScrX(75);
				e.TerWinRect.right = e.TerRect.right - TwipsToOrigScrX(75);
				e.TerWinRect.top = e.TerRect.top + RulerStart + e.ToolBarHeight + TwipsToOrigScrY(75);
				e.TerWinRect.bottom = e.TerRect.bottom - TwipsToOrigScrY(75);
				}
		else
			{   // Use the whole window below the ruler and right of the v ruler
				e.TerWinRect = e.TerRect;
			e.TerWinRect.left += VRulerStart;
			e.TerWinRect.top += RulerStart + e.ToolBarHeight;
				e.BorderMarg = 0;
				}

		// Subtract status bar from window at the bottom
		if (e.TerArg.ShowStatus)
			e.StatusBarHeight = e.StatusFontHeight + 6 * e.StatusLineWidth;
		else
			e.StatusBarHeight = 0;
		// The status bar is taken from the bottom of the text area after the border is applied, so
		// the border sits above the status bar.
		e.TerWinRect.bottom -= e.StatusBarHeight;

		// Ruler and v ruler extents
		e.RulerRect.left = e.TerRect.left;
		e.RulerRect.right = e.TerRect.right;
		e.VRulerRect.top = e.TerRect.top + e.ToolBarHeight + RulerStart;
		e.VRulerRect.bottom = e.TerRect.bottom - e.StatusBarHeight;

	e.TerWinWidth = e.TerWinRect.right - e.TerWinRect.left;  // Value actually used for fitting lines in TerWinRect
	e.TerWinHeight = e.TerWinRect.bottom - e.TerWinRect.top;

	// The thumb size is capped at half the track between the arrows. MinThumbHt is in thousandths
	// of that track; for example, a thumb of 20 px on a 400 px track gives 50.
	int PixelScrollRange = SystemInformation.VerticalScrollBarThumbHeight;
	int PixelScrollableAreaHt = e.TerRect.bottom - e.TerRect.top - 2 * SystemInformation.VerticalScrollBarArrowHeight;
	if (PixelScrollRange > PixelScrollableAreaHt / 2)
		PixelScrollRange = PixelScrollableAreaHt / 2;
	e.MinThumbHt = MulDiv(PixelScrollRange, 1000, PixelScrollableAreaHt);

		// Fix the tool bar at top
		if (e.TerTlb != null)
			{
				e.TerTlb.Location = new Point(e.TerRect.left, 0);
				e.TerTlb.Size = new Size(e.TerRect.right - e.TerRect.left, e.ToolBarHeight);
				}
		if (e.PvTlb != null)
			{
				e.PvTlb.Location = new Point(e.TerRect.left, 0);
			e.PvTlb.Size = new Size(e.TerRect.right - e.TerRect.left, e.ToolBarHeight);
				}

		// Reset the dimensions of the main frame
		e.frame[0].width = e.frame[0].ScrWidth = 9999;   // Unconstrained width
		// Frame 0 is the whole window: its width is left unbounded and its height follows the text
		// area.
		e.frame[0].height = e.frame[0].ScrHeight = e.TerWinHeight;   // Frame defines whole window

	// The back buffer is rebuilt before the transforms are set, because BufGr changes here. Screen
	// drawing is offset by the window rect, while buffer drawing is offset only by the scroll
	// origin.
	ResetBufBM();
	if (e.UseWin)
		 {
			 e.TerGr.ResetTransform();
			 e.TerGr.TranslateTransform(- e.TerWinOrgX + e.TerWinRect.left, - e.TerWinOrgY + e.TerWinRect.top);
		 }
	if (e.BufGr != null)
			{
			e.BufGr.ResetTransform();
			e.BufGr.TranslateTransform(-e.TerWinOrgX, -e.TerWinOrgY);
			}

	// Size the background pict to the new window if we are sizing to the window
	if (e.BkPictId != 0 && e.BkPictFlag == 1)
		SetPictSize(e.BkPictId, e.TerWinHeight, e.TerWinWidth, true);

	// Fitted view wraps to the window width, so a width change calls for repagination. The first
	// sizing, with OldWidth 0, is skipped.
	if (e.TerArg.FittedView && e.TerWinWidth != OldWidth && OldWidth > 0)
		RequestPagination(true);
	
	return true;
	}
		

		internal bool HideCtls()

		// Hides any controls that are no longer on the view

		{
		bool  ToBeHidden = false;
		bool	HasHidden = false;   // Set if any visible controls are hidden, hidden controls require the border to be repainted.
		int		Row, Pict;
		ushort[]	cfmt;
		int		len;
		int		k;
			
		for (int n = 0; n < e.TotalScrCtls; n++)
			{
			// Controls already painted in the current paint pass, which have PaintId equal to
			// e.PaintId, are left as they are.
			if (e.ScrCtl[n].InUse && e.ScrCtl[n].PaintId != e.PaintId)
				{   // A control stays if its text line is visible and its pict is referenced in that line
				Row = e.ScrCtl[n].LineNo;
				Pict = e.ScrCtl[n].pict;
				if (Row < 0 || Row >= e.TotalLines)
					ToBeHidden = true;
				else
					ToBeHidden = !IsLineVisible(Row);
				if (!ToBeHidden)    // If row in view check that the pict is in the line
					{
					cfmt = OpenCfmt(Row);
					len = e.text[Row].len;
					for (k = 0; k < len; k++)
						{
						if (cfmt[k] == Pict)
							break;
						}
					// k reaches len only when no character format in the line matches the
					// control's picture id.
					if (k ==len)   // If pict is not in the line
						ToBeHidden = true;
					CloseCfmt(Row);
					}

				if (ToBeHidden)
					{
					if (e.ScrCtl[n].ctl.Visible)
						HasHidden = true;
					e.ScrCtl[n].ctl.Visible = false;
					// Clearing InUse frees the ScrCtl slot for another control.
					e.ScrCtl[n].InUse = false;   // Make it available for a new control
				
					// Validate the window area
					RECT	 rect = e.TerRect;   // Work with copy which we will modify
					if (e.TerTlb != null)
						rect.top = e.ToolBarHeight;  // Don't use toolbar area because it is handled by the toolbar
					Win32.ValidateRect(e.hTerWnd, ref rect);
					TerSetClipRgn();
					}
				}
			}

		if (HasHidden)	// If controls have been hidden then the border may need to be repainted
			TerDrawBorder();
		
		return true;
		}
		
		
		internal bool IsFontBreak(int fmt1, int fmt2)

		// Returns true if a fmt change across fmt1 and fmt2 is large enough to warrent drawing glyphs seperately by testing
		// key font parameters including color and revision marks

		{   
		// Any difference here starts a new text run. For TempStyle only bit 1 is compared.
		return (e.TerFont[fmt1].TwipsSize != e.TerFont[fmt2].TwipsSize
			     || strcmpi(e.TerFont[fmt1].TypeFace, e.TerFont[fmt2].TypeFace) != 0
			     || e.TerFont[fmt1].offset != e.TerFont[fmt2].offset
			     || e.TerFont[fmt1].style != e.TerFont[fmt2].style
				 || e.TerFont[fmt1].TextColor != e.TerFont[fmt2].TextColor
				 || e.TerFont[fmt1].TextBkColor != e.TerFont[fmt2].TextBkColor
			     || (e.TerFont[fmt1].TempStyle & 1) != (e.TerFont[fmt2].TempStyle & 1)
			     || e.TerFont[fmt1].InsRev != e.TerFont[fmt2].InsRev
			     || e.TerFont[fmt1].DelRev != e.TerFont[fmt2].DelRev
			     || e.TerFont[fmt1].FmtRev != e.TerFont[fmt2].FmtRev); 
		}
  
		internal bool KillHilightTimer()

		{
		if (e.HilightTimerOn)
			{
			KillTimer(e.hTerWnd, TIMER_HILIGHT);
			e.HilightTimerOn = false;
			}
		return true;
		} 

		
		internal bool MouseStopAction()

		// Called by timer when mouse is still for enough milliseconds to popup the status msg

		{
		string	M = "";

		KillTimer(e.hTerWnd, TIMER_MOUSE_STOP);
		e.MouseStopTimerOn = false;

		// If mouse stop info was displayed then undisplay it
		if (e.MouseStopMsgOn)
			PaintTer();

		if (e.MouseStopLine >= 0 && e.MouseStopLine < e.TotalLines)
			{
			if (TrackingComment(e.MouseStopLine, e.MouseStopCol, out M))
				DrawMouseStopMsg(e.TerGr, M);
			else if (InvokeTextLink(false, e.MouseStopLine, e.MouseStopCol))
				DrawMouseStopMsg(e.TerGr, e.MsgString[221]);
			}
		e.MouseStopDone = true;

		return true;
		}
		
		internal void OldBlastToScreen()
		
		{
		// PaintFlag 2 and 3 copy only the dirty rect from the buffer. PaintFlag 1 copies nothing,
		// and any other value copies the whole text area.
		if (e.PaintFlag == 2 || e.PaintFlag == 3)
			{
			Rectangle dest = ToRectangle(e.DirtyRect);
			Rectangle src = dest;
			src.X -= e.TerWinOrgX;
			src.Y -= e.TerWinOrgY;
			e.TerGr.DrawImage(e.BufBM, ToRectangle(e.DirtyRect), src, GraphicsUnit.Pixel);
			}
		else  if (e.PaintFlag != 1)
			{
			e.TerGr.DrawImage(e.BufBM, new Rectangle(e.TerWinOrgX, e.TerWinOrgY, e.TerWinWidth, e.TerWinHeight),
			    new Rectangle(0, 0, e.TerWinWidth, e.TerWinHeight), GraphicsUnit.Pixel);
			}
		}
		
		internal void OldDrawRuler(bool CanPostpone)

		{
		Point[] P = new Point[3];
	 			
	 bool	EditObjects = False(e.TerFlags7 & 32768);  // Create drag objects unless this flag is set

		if (e.TerArg.ruler)
			{
			// Unless the caret moved, a repaint was asked for, the view is scrolling sideways or
			// text is selected, the ruler is only marked pending.
			if (!e.CaretEngaged && !e.RepaintRuler && e.MessageId != WM_HSCROLL && e.HilightType == 0)
				{
				e.RulerPending = true;
			return;   // Draw the ruler later
				}

			MSG		msg;

			// With the same line position and a character (258) or key-down message waiting,
			// drawing is put off so typing is not slowed.
			if (CanPostpone && e.RulerLineX == e.text[e.CurLine].x)
				{
				if (PeekMessage(out msg, e.hTerWnd, 258, 258, PM_NOREMOVE | PM_NOYIELD) ||
					PeekMessage(out msg, e.hTerWnd, WM_KEYDOWN, WM_KEYDOWN, PM_NOREMOVE | PM_NOYIELD))
					{
					e.RulerPending = true;
				return;
					}
				}
			e.RulerPending = e.RepaintRuler = false;
			e.RulerSection = GetSection(e.CurLine);
			e.RulerLineX = e.text[e.CurLine].x;

			if (e.HilightType != 0)
				e.CurPfmt = e.text[e.HilightBegRow].pfmt;
			else
				e.CurPfmt = e.text[e.CurLine].pfmt;
			// Drag objects of types 5 to 9 (the indent and tab handles) are cleared before they
			// are recreated below.
			DeleteDragObjects(5, 9);
			int		n, x, RulerDim, Section, Slot;
			int		TabId;
			tc.StrLineSeg	SegInfo;

			int PixPerInch = e.ScrResX;
			Section = GetSection(e.CurLine);
			
// Set width of ruler in pixels (on the screen, may be stretched)
			if (e.BorderShowing)
				RulerDim = (int) (PixPerInch * e.TerSect1[Section].PgWidth) + 2 * UnitToScrX(e.LeftBorderWidth);
			else
				RulerDim = (int) (PixPerInch * (e.TerSect1[Section].PgWidth - e.TerSect[Section].LeftMargin - e.TerSect[Section].RightMargin));
			// The ruler is made at least as wide as the scrolled window so its right part is never
			// left unpainted.
			if (RulerDim < e.TerWinOrgX + e.TerWinWidth)		// If ruler is narrower than window then make it same width as window
				RulerDim = e.TerWinOrgX + e.TerWinWidth;
		
			int CurFrame = GetFrame(e.CurLine);
			if (CurFrame < 0 )
				CurFrame = 0;
			e.CurFrame = CurFrame;
			int left = e.frame[CurFrame].x + e.frame[CurFrame].SpaceLeft;

			TerResetClipRgn();
			RECT	RulerBox = default(RECT);
			RulerBox.left = e.TerWinOrgX + (e.RulerRect.left - e.TerWinRect.left);
			RulerBox.right = e.TerWinOrgX + e.TerWinWidth + (e.RulerRect.right - e.TerWinRect.right);
		int	RulerBoxWidth = RulerBox.right - RulerBox.left;
			RulerBox.top = 0;
			RulerBox.bottom = e.RulerRect.bottom - e.RulerRect.top;
			int	RulerTop = e.TerWinOrgY + e.RulerRect.top - e.TerWinRect.top;

			// The ruler is drawn into its own bitmap, shifted by RulerBox.left, and then copied to
			// the screen in one step.
			Bitmap ScrBM = new Bitmap (RulerBox.right - RulerBox.left + 1, RulerBox.bottom - RulerBox.top + 1, e.TerGr);
			Graphics	ScrGr = Graphics.FromImage(ScrBM);

		ScrGr.ResetTransform();
		ScrGr.TranslateTransform(-RulerBox.left, 0);

			SetTextColor(ScrGr, Color.Black);
			SetBkMode(ScrGr, TRANSPARENT);
			Pen pen = Pens.Black;
			Pen penWhite = Pens.White;
			OurSetFont(ScrGr, e.hRulerFont);

		// Erase ruler
		Brush brush = new SolidBrush(e.StatusBkColor);   // Use statusline background for ruler, it won't be printed
		ScrGr.FillRectangle(brush, new Rectangle(RulerBox.left, 0, RulerBox.right + 2 - RulerBox.left, RulerBox.bottom + 1 - RulerBox.top));

		brush.Dispose();
		DrawShadowLine(ScrGr, RulerBox.left, RulerBox.top, RulerBox.right, RulerBox.top, pen, penWhite);
	 int LinePos1 = RulerBox.top + e.RulerFontHeight;
		DrawShadowLine(ScrGr, RulerBox.left, LinePos1, RulerBox.right, LinePos1, pen, penWhite);

		e.ScrRtl = True(e.text[e.CurLine].flags2 & 32);
		e.pScrSeg = null;
		
		// Draw inch marks
			float XStep = PixPerInch;
			if (True(e.TerFlags & 2))   // Use cm rather than inches
				XStep *= 10.0f/InchesToMm(1.0f);
			
			float i = left;
			int LinePos2 = RulerBox.top;
			int	InchCount = 0;
			while (i <= RulerDim) 
				{   // display inch labels starting at 1 on the page
		   // Rounding is done in tenths of a pixel so ticks stay evenly spaced when the step is
		   // fractional.
		   x = RoundInt((int)(i * 10), 10) / 10;
				DrawShadowLine(ScrGr, x, LinePos1, x, LinePos2, pen, penWhite);
			   string IS = InchCount.ToString();
				int LeftPos = x + 2;  // Start text 2 dots to right of tick 
				if (e.ScrRtl)
					{
					SegInfo = default(tc.StrLineSeg);
					LeftPos = RtlX(LeftPos - 5, 0, CurFrame, SegInfo); // In RTL last digit does not end above the graduation but next one to the right of it
					}
				if (i > left) // Skip the 0 at the left end
					ScrGr.DrawString(IS, e.RulerFont, Brushes.Black, new Point(LeftPos, LinePos2));
				i += XStep;
			   InchCount++;
			   }

		// Draw half inch marks
			XStep = PixPerInch / 2.0f;
			if (True(e.TerFlags & 2))
				XStep *= 10.0f/InchesToMm(1.0f);
			
			i = left + XStep;
		LinePos2 = LinePos1 - e.RulerFontHeight / 2;
			while (i < RulerDim)
				{   
		   x = RoundInt((int)(i * 10), 10) / 10;   // Round to nearest 10th
				DrawShadowLine(ScrGr, x, LinePos1, x, LinePos2, pen, penWhite);
				i += XStep;
				} 
			
		// Draw eigth inch marks
			XStep = PixPerInch / 8.0f;
			if (True(e.TerFlags & 2))
				XStep *= 20.0f/InchesToMm(1.0f);
			
			i = left + XStep;
		LinePos2 = LinePos1 - e.RulerFontHeight / 3;
			while (i < RulerDim)
				{   
		   x = RoundInt((int)(i * 10), 10) / 10;   // Round to nearest 10th
				DrawShadowLine(ScrGr, x, LinePos1, x, LinePos2, pen, penWhite);
				i += XStep;
				} 

		// Get tab list
			if (e.EditingParaStyle)  // If editing paragraph styles use the paragraph
				TabId = e.StyleId[e.CurSID].TabId;
			else
				TabId = e.PfmtId[e.CurPfmt].TabId;
			
			tc.StrTab	tab = e.TerTab[TabId];
			
		// Fixed tab marks
			for (n = 0; n < tab.count; n++)
				{
				x = tab.pos[n];   // tab.pos[n] is distance of n'th tab from left margin
				x = TwipsToScrX(x) + left;

				// Stem of the tab mark
				if (tab.type[n] == 2)
					LinePos2 = LinePos1 + e.RulerFontHeight * 3 / 4;
				else if (tab.type[n] == 3)
					LinePos2 = LinePos1 + e.RulerFontHeight * 2 / 3 - 1;
				else
					LinePos2 = LinePos1 + e.RulerFontHeight * 2 / 3;
				DrawShadowLine(ScrGr, x, LinePos1, x, LinePos2, pen, null);
				
			// Make these drag objects for editing things
				if (EditObjects)
					{
					// A handle is made only when no style is selected or a style is being edited,
					// and only when a drag slot is free.
					if ((e.CurSID < 0 || e.EditingParaStyle) && (Slot = GetDragObjectSlot()) >= 0)
						{
						int h = x;
						if (e.ScrRtl)
							{
							SegInfo = default(tc.StrLineSeg);
							h = RtlX(x, 0, CurFrame, SegInfo);
							}
						e.DragObj[Slot].InUse = true;
						e.DragObj[Slot].type = 8;
						e.DragObj[Slot].id1 = n;  // Tab slot inside StrTab
						e.DragObj[Slot].HotRectCount = 1;
						// The hot area spans 60 twips each side of the tab so a thin stem can
						// still be grabbed.
						e.DragObj[Slot].HotRect[0].left = h - TwipsToScrX(60);
				e.DragObj[Slot].HotRect[0].top = RulerTop + LinePos1;
						e.DragObj[Slot].HotRect[0].right = h + TwipsToScrX(60);
						e.DragObj[Slot].HotRect[0].bottom = RulerTop + LinePos1 + e.RulerFontHeight + 1;
						e.DragObj[Slot].ObjPointCount = 2;
			            e.DragObj[Slot].ObjPoint[0].X = h; e.DragObj[Slot].ObjPoint[0].Y = RulerTop + LinePos1;
						e.DragObj[Slot].ObjPoint[1].X = h; e.DragObj[Slot].ObjPoint[1].Y = RulerTop + LinePos1 + e.RulerFontHeight;
						}
					}

				// Arrow head of the tab mark
				LinePos2 = LinePos1 + e.RulerFontHeight / 4;
				DrawShadowLine(ScrGr, x, LinePos1, x - e.RulerFontHeight / 4, LinePos2, pen, null);
				DrawShadowLine(ScrGr, x, LinePos1, x + e.RulerFontHeight / 4, LinePos2, pen, null);

				// Foot showing the tab type
				LinePos2 = LinePos1 + e.RulerFontHeight * 2 / 3;
				if (tab.type[n] == 0)
					DrawShadowLine(ScrGr, x, LinePos2, x + e.RulerFontHeight / 3, LinePos2, pen, null);
				else if (tab.type[n] == 1)
					DrawShadowLine(ScrGr, x, LinePos2, x - e.RulerFontHeight / 3, LinePos2, pen, null);
				else if (tab.type[n] == 3)
					DrawShadowLine(ScrGr, x, LinePos2, x, LinePos2 + 2, pen, null);
				}

			// At the end of the defined fixed tabs put some tab marks for default tabs
			if (tab.count == 0)	 // Start after the last fixed tab
				x = 0;
			else
				x = tab.pos[tab.count - 1]; 
			int RealX;
			if (e.DefTabWidth > 0)
				{
				// The first default tab is the next multiple of DefTabWidth past the last fixed
				// tab plus 60 twips. Example: last tab 1400 with width 720 gives (1460 / 720 + 1)
				// * 720 = 2160.
				x = (x + 60)/ e.DefTabWidth + 1;
				x *= e.DefTabWidth;
				do {
					RealX = TwipsToScrX(x) + left;
					if (RealX >= RulerDim)
						break;
					if (True(e.TerFlags & 2))
						{ // Draw one line mark
				   LinePos2 = LinePos1 + e.RulerFontHeight;
						DrawShadowLine(ScrGr, RealX, LinePos1 + e.RulerFontHeight / 2, RealX, LinePos2, pen, penWhite);
						}
					else
						{
						// Draw tab marks
				   LinePos2 = LinePos1 + e.RulerFontHeight / 2;
						DrawShadowLine(ScrGr, RealX, LinePos1, RealX, LinePos2, pen, null);
						DrawShadowLine(ScrGr, RealX - e.RulerFontHeight / 4, LinePos2, RealX + e.RulerFontHeight / 4, LinePos2, pen, null);
						}
					x += e.DefTabWidth;
					} while (x >= 0);
				}
			// Left indent pointing up
			if (e.EditingParaStyle)
			// Use paragraph style info if editing a style
				P[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips);
			else
				P[0].X = e.PfmtId[e.CurPfmt].LeftIndent;
			P[0].X += left;
				P[0].Y = LinePos1;
				P[1].X = P[0].X; 
				P[1].Y = LinePos1 + e.RulerFontHeight; 
				P[2].X = P[0].X + e.RulerFontHeight / 2; 
				P[2].Y = LinePos1 + e.RulerFontHeight / 2;
			if (e.ScrRtl)
				for (n = 0; n < 3; n++)
					{
					SegInfo = default(tc.StrLineSeg);
					P[n].X = RtlX(P[n].X, 0, CurFrame, SegInfo);
					}
			ScrGr.FillPolygon(Brushes.Black, P);
			if (EditObjects)
				{
				if ((e.CurSID < 0 || e.EditingParaStyle) && (Slot = GetDragObjectSlot()) >= 0)
					{
					e.DragObj[Slot].InUse = true;
					e.DragObj[Slot].type = 5;
					e.DragObj[Slot].id1 = e.CurPfmt;
					e.DragObj[Slot].HotRectCount = 1;
					e.DragObj[Slot].HotRect[0].left = P[0].X;
			        e.DragObj[Slot].HotRect[0].top = RulerTop + P[0].Y;
					e.DragObj[Slot].HotRect[0].right = P[2].X;
					// In right-to-left layout the mirrored triangle reverses left and right, so
					// they are swapped to keep left <= right.
					if (e.ScrRtl)	SwapInts(ref e.DragObj[Slot].HotRect[0].left, ref e.DragObj[Slot].HotRect[0].right);
					e.DragObj[Slot].HotRect[0].bottom = RulerTop + P[1].Y;   // Use whole triangle
					e.DragObj[Slot].ObjPointCount = 3;
					for (n = 0; n < e.DragObj[Slot].ObjPointCount; n++)
						e.DragObj[Slot].ObjPoint[n] = P[n];
					}
				}
			// First indent pointing down
			if (e.EditingParaStyle)
				P[0].X = TwipsToScrX(e.StyleId[e.CurSID].LeftIndentTwips + e.StyleId[e.CurSID].FirstIndentTwips);
			else
				P[0].X = e.PfmtId[e.CurPfmt].LeftIndent + e.PfmtId[e.CurPfmt].FirstIndent;
			P[0].X += left;
				P[0].Y = LinePos1 - e.RulerFontHeight;
				P[1].X = P[0].X; 
				P[1].Y = LinePos1; 
				P[2].X = P[0].X + e.RulerFontHeight / 2; 
				P[2].Y = LinePos1 - e.RulerFontHeight / 2;
			if (e.ScrRtl)
				for (n = 0; n < 3; n++)
					{
					SegInfo = default(tc.StrLineSeg);
					P[n].X = RtlX(P[n].X, 0, CurFrame, SegInfo);
					}
			ScrGr.FillPolygon(Brushes.Black, P);
			if (EditObjects)
				{
				if ((e.CurSID < 0 || e.EditingParaStyle)&& (Slot = GetDragObjectSlot()) >= 0)
					{
					e.DragObj[Slot].InUse = true;
					e.DragObj[Slot].type = 7;
					e.DragObj[Slot].id1 = e.CurPfmt;
					e.DragObj[Slot].HotRectCount = 1;
					e.DragObj[Slot].HotRect[0].left = P[0].X;
			        e.DragObj[Slot].HotRect[0].top = RulerTop + P[0].Y;
					e.DragObj[Slot].HotRect[0].right = P[2].X;
					if (e.ScrRtl)	SwapInts(ref e.DragObj[Slot].HotRect[0].left, ref e.DragObj[Slot].HotRect[0].right);
					e.DragObj[Slot].HotRect[0].bottom = RulerTop + P[1].Y;   // Use whole triangle
					e.DragObj[Slot].ObjPointCount = 3;
					for (n = 0; n < e.DragObj[Slot].ObjPointCount; n++)
						e.DragObj[Slot].ObjPoint[n] = P[n];
					}
				}
			// Right indent pointing up at end of text column
			if (e.EditingParaStyle)
				P[0].X = TerWrapWidth(e.CurLine, -1) - TwipsToScrX(e.StyleId[e.CurSID].RightIndentTwips);
			else
				P[0].X = TerWrapWidth(e.CurLine, -1) - e.PfmtId[e.CurPfmt].RightIndent;
			P[0].X += left;
				P[0].Y = LinePos1; 
				P[1].X = P[0].X;
				P[1].Y = LinePos1 + e.RulerFontHeight; 
				P[2].X = P[0].X - e.RulerFontHeight / 2; 
				P[2].Y = LinePos1 + e.RulerFontHeight / 2;
			if (e.ScrRtl)
				for (n = 0; n < 3; n++)
					{
					SegInfo = default(tc.StrLineSeg);
					P[n].X = RtlX(P[n].X, 0, CurFrame, SegInfo);
					}
			ScrGr.FillPolygon(Brushes.Black, P);
			if (EditObjects)
				{
				if ((e.CurSID < 0 || e.EditingParaStyle) && (Slot = GetDragObjectSlot()) >= 0)
					{
					e.DragObj[Slot].InUse = true;
					e.DragObj[Slot].type = 6;
					e.DragObj[Slot].id1 = e.CurPfmt;
					e.DragObj[Slot].HotRectCount = 1;
					e.DragObj[Slot].HotRect[0].left = P[2].X;
			        e.DragObj[Slot].HotRect[0].top = RulerTop + P[0].Y;
					e.DragObj[Slot].HotRect[0].right = P[0].X;
					if (e.ScrRtl)	SwapInts(ref e.DragObj[Slot].HotRect[0].left, ref e.DragObj[Slot].HotRect[0].right);
					e.DragObj[Slot].HotRect[0].bottom = RulerTop + P[1].Y;   // Use full length of triangle
					e.DragObj[Slot].ObjPointCount = 3;
					for (n = 0; n < e.DragObj[Slot].ObjPointCount; n++)
						e.DragObj[Slot].ObjPoint[n] = P[n];
					}
				}

			SetBkMode(ScrGr, OPAQUE);
			Rectangle destrec = new Rectangle(RulerBox.left, e.TerWinOrgY + RulerBox.top - (e.TerWinRect.top - e.RulerRect.top),
				RulerBoxWidth, (RulerBox.bottom - RulerBox.top));
			Rectangle sourcerec = new Rectangle(0, RulerBox.top, RulerBoxWidth, (RulerBox.bottom - RulerBox.top));
			e.TerGr.DrawImage(ScrBM, destrec, sourcerec, GraphicsUnit.Pixel);
			
			ScrGr.Dispose();
			ScrBM.Dispose();

			TerResetClipRgn();
			// ScrRtl is shared with other drawing such as OurBitBlt, so it is cleared once the
			// ruler is done.
			e.ScrRtl = false;  // Done with RTL ruler drawing
			}
		}
		
		
		internal bool OldResetBufBM()


		{
		int sta;

		dm("ResetBufBM");

		if (e.BufGr != null)
			 {
			 for (sta = 0; sta < e.TotalOpGrs; sta++)
				 {
				 if (e.OpGr[sta].gr == e.BufGr)
					 {
					 if (e.OpGr[sta].hDC != IntPtr.Zero)
						 {
						 e.OpGr[sta].gr.ReleaseHdc(e.OpGr[sta].hDC);
						 e.OpGr[sta].hDC = IntPtr.Zero;
						 }
					 e.OpGr[sta].gr = null;
					 }
				 }
			e.BufGr.Dispose();
			e.BufBM.Dispose();
			e.BufGr = null;
		e.BufBM = e.OrigBufBM = null;
		}

		// A back buffer is made only when TerFlags bit 134217728 is set. It is one pixel larger
		// than the window on each axis and filled with the page colour.
		if (!False(e.TerFlags & 134217728))
			{
			if ((e.BufGr = Graphics.FromImage(e.BufBM = new Bitmap(e.TerRect.right - e.TerRect.left + 1, e.TerRect.bottom - e.TerRect.top + 1, e.TerGr))) == null)
				return false; 
			// Fill the buffer with the page color
			Color OldColor = SetBkColor(e.BufGr, PageColor());
			OurExtTextOut(e.BufGr, 0, 0, ETO_OPAQUE, e.TerRect, null, 0, null);
			SetBkColor(e.BufGr, OldColor);
			}
		return true;
		}

		internal void OurArc(Graphics gr, Pen pen, RECT rect, int BegX, int BegY, int EndX, int EndY)

		{
		if (OpDCIsOpen(gr))
			{
			Arc(gr, pen, rect, BegX, BegY, EndX, EndY);
			return;
			}

		bool	Arced = false;
		int	OrgX = rect.left + (rect.right - rect.left) / 2;  // Mid points of rect in which ellipse will be inscribed
		int	OrgY = rect.top + (rect.bottom - rect.top) / 2;

		// The start and end are swapped: the arc runs from the end point, and the sweep is made
		// positive so it goes counter-clockwise toward BegX, BegY.
		double	StartAngle = GetAngleD(OrgX, OrgY, EndX, EndY);  // These angles are the angles from the midpoint of the ellipse to the starting and ending points
		double	SweepAngle = GetAngleD(OrgX, OrgY, BegX, BegY) - StartAngle;    // In units of degree in WinCE and GDI+
		if (SweepAngle < 0.0) 
			SweepAngle += 360.0;
        
		// We draws the arc if it can -- otherwise we just connect it with a line
		try {
			gr.DrawArc(pen, ToRectangle(rect), (float)StartAngle, (float)SweepAngle);
			 Arced = true;
            }
	    catch(Exception)
            {
            }
		// If DrawArc throws, a straight line from begin to end is drawn instead.
		if (!Arced && pen != null)
			OurDrawLine(gr, pen, BegX, BegY, EndX, EndY);
		}




		internal bool OurBitBlt(Graphics gr, int DestX, int DestY, int DestWidth, int DestHeight,
							Graphics SrcGr, Bitmap SrcBM, int SrcX, int SrcY, int rop)
		{
      RECT Rect;
      int   left, right;

		// On screen without window output nothing is drawn, yet the call still reports success.
		if (!e.UseWin && !e.InPrinting)
			return true;
		// In right-to-left layout both edges are mirrored through the current segment and put back
		// in order.
		if (e.ScrRtl && e.pScrSeg != null && e.CurScrSeg < e.TotalScrSeg)
			{
			left = RtlX(DestX, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
			right = RtlX(DestX + DestWidth, 0, e.CurFrame, e.pScrSeg[e.CurScrSeg]);
			if (right < left)
			   SwapInts(ref left, ref right);
			DestX = left;
			DestWidth = right - left;
			}

		// For rotated frames we do the blit in landscape orientation rather than portrait
		if (e.ScrFrameAngle == 0)
		    return BitBlt(gr, DestX, DestY, DestWidth, DestHeight, SrcGr, SrcBM, SrcX, SrcY, rop);

		SetRect(out Rect, DestX, DestY, DestX + DestWidth, DestY + DestHeight);
		FrameRotateRect(ref Rect, e.CurFrame);
		left = Rect.left < Rect.right ? Rect.left : Rect.right;
		int top = Rect.top < Rect.bottom ? Rect.top : Rect.bottom;
		// A rotated frame swaps width and height, and the top-left corner is taken from the
		// rotated rect whatever its orientation.
		return BitBlt(gr, left, top, DestHeight, DestWidth, SrcGr, SrcBM, SrcX, SrcY, rop);
		}		
		
	}  // End of class
}

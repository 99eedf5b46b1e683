/*
 * Repaints the editor and keeps its colors, clip region and text selection in step with the window
 * and the mouse. TerRepaint reads the new window size, translates and clamps the paint clip
 * rectangle, drops the text map and calls PaintTer. It then invalidates the toolbars and notifies
 * the parent when the size changed. TerSetHilight runs on mouse movement or scrolling: it scrolls
 * when the mouse is past the text, picks the end column, extends the selection forward or backward
 * from its anchor, and repaints a line range. The color setters store colors and then invalidate
 * or repaint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Xml.Xsl;

namespace SELVELOR
{
	partial class CDraw : COp
	{
		#region Public Methods
		public bool TerRepaint (bool ClearBackground)
		{
			dm("TerRepaint");
			// The window handle is created first so that the size and painting calls below have a
			// window to work on.
			if (!e.IsHandleCreated) e.TerCreateControl ();
			bool OldOnWmPaint;
			int ofst, OldWinWidth, OldWinHeight;
			
			e.TerOpFlags |= 128;
			OldOnWmPaint = e.OnWmPaint;
			
			if (True(e.BkPictBM)) DisposeBkPictBM ();
			if (e.FontsReleased) RecreateFonts (e.TerGr);
			
			// Moves the clip rectangle by the scroll origin and the text-area offset; e.g.
			// TerWinOrgX 100 and TerWinRect.left 10 give ofst -90, so a clip left of 150 becomes
			// 60.
			if (e.OnWmPaint) {
				ofst = -e.TerWinOrgX + e.TerWinRect.left;
				e.ClipRect.left += ofst;
				e.ClipRect.right += ofst;
				ofst = -e.TerWinOrgY + e.TerWinRect.top;
				e.ClipRect.top += ofst;
				e.ClipRect.bottom += ofst;
			}
			// The old size is kept so that later steps run only when GetWinDimension reports a
			// change: HTML re-layout, toolbar invalidation, the parent notice and fitted-view
			// repagination.
			OldWinWidth = e.TerWinWidth;
			OldWinHeight = e.TerWinHeight;
			GetWinDimension ();

			if (ClearBackground || e.RedrawBorder) TerDrawBorder ();

			if (e.HtmlMode || True(e.TerFlags8 & 1))  {
				if (e.TerWinWidth != OldWinWidth)  {
					if (e.TotalCells > 1) e.TerAdjustHtmlTable ();
					AdjustHtmlRulerWidth ();
					if (e.TotalFonts > 1) AdjustHtmlPictWidth ();
					if (e.TotalCells > 1) RequestPagination (true);
				}
			}

			// Keeps the cursor row inside the window; with WinHeight 25 and CurRow 30, CurRow
			// becomes 24 and BeginLine becomes CurLine - 24.
			if (e.CurRow >= e.WinHeight) {
				e.CurRow = e.WinHeight - 1;
				e.BeginLine = e.CurLine - e.CurRow;
			} 

			// Clamps each edge to TerWinRect so that left never passes right and top never passes
			// bottom, then builds the clip region unless in print preview.
			if (e.OnWmPaint) {
				if (e.ClipRect.left < e.TerWinRect.left) e.ClipRect.left = e.TerWinRect.left;
				if (e.ClipRect.right > e.TerWinRect.right) e.ClipRect.right = e.TerWinRect.right;
				if (e.ClipRect.left > e.ClipRect.right) e.ClipRect.left = e.ClipRect.right;
				if (e.ClipRect.top < e.TerWinRect.top) e.ClipRect.top = e.TerWinRect.top;
				if (e.ClipRect.bottom > e.TerWinRect.bottom) e.ClipRect.bottom = e.TerWinRect.bottom;
				if (e.ClipRect.top > e.ClipRect.bottom) e.ClipRect.top = e.ClipRect.bottom;
				if (False(e.InPrintPreview)) e.CurClipRgn = new Region (FromRect (e.ClipRect));
			}

			DeleteTextMap (true);
			
			// PaintTer can change RepageBeginLine, so the value is saved here and put back
			// afterward for HTML documents with more than one cell.
			int SavedRepageBeginLine = e.RepageBeginLine;
			
			if (ClearBackground) {
				e.RepaintRuler = true;
				e.RulerPending = true;
			}

			PaintTer ();

			if (e.HtmlMode && e.TotalCells > 1) e.RepageBeginLine = SavedRepageBeginLine;

			if (e.TerArg.ShowStatus) DisplayStatus ();

			if (ClearBackground || e.TerWinWidth != OldWinWidth || OldOnWmPaint) {
				if (e.TerTlb != null) e.TerTlb.Invalidate ();
				if (e.PvTlb != null) e.PvTlb.Invalidate ();
			}
			
			if (e.HtmlMode) {
				if (e.TerWinWidth != OldWinWidth || e.TerWinHeight != OldWinHeight) {
					e.SendMessageToParent (TER_HTML_SIZE, (int) e.hTerWnd, 0, false);
				}
			}

			if (e.TerArg.FittedView && e.TerWinWidth != OldWinWidth && OldWinWidth > 0) RequestPagination (true);

			ResetTerOpFlag (2176);
			return true;
		}

		internal bool TerResetClipRgn ()
		{
			// The clip is only reset when OpDCIsOpen reports false for the graphics object.
			if (False(OpDCIsOpen (e.TerGr)))
				e.TerGr.ResetClip ();
			return true;
		}

		public bool TerSetBorderColor (Color BkColor)
		{
			e.TextBorderColor = e.PageBorderColor = BkColor;
			e.Invalidate ();
			return true;
		}

		public bool TerSetBorderLineColor (Color BorderLineColor)
		{
			e.PageBorderLineColor = BorderLineColor;
			e.Invalidate ();
			return true;
		}

		internal bool TerSetCharHilight ()
		{
			// A pending highlight timer is cancelled before the selection state is changed.
			KillHilightTimer ();

			if (e.PictureClicked) e.HilightType = 0;

			if (False(e.TerFlags5 & 16))  {
				// With Shift held, a char highlight is anchored at the cursor unless one already
				// exists; without Shift, an existing char highlight is removed and the text
				// repainted.
				if (True(GetKeyState (VK_SHIFT) & 0x8000))  {
					if (e.HilightType != HILIGHT_CHAR) {
						e.HilightType = HILIGHT_CHAR;
						e.HilightBegRow = e.HilightEndRow = e.CurLine;
						e.HilightBegCol = e.HilightEndCol = e.CurCol;
					}
					e.StretchHilight = true;
				} else if (e.HilightType == HILIGHT_CHAR) {
					e.HilightType = 0;
					PaintTer ();
				}
				e.InputFontId = -1;
				e.PictureClicked = e.FrameClicked = false;
				e.HilightWithColCursor = false;
			}
			return true;
		}

		internal bool TerSetClipRgn ()
		{
			Rectangle rect;

			// The clip starts at the window origin and spans the text area; e.g. a TerWinRect from
			// 10 to 610 wide gives a width of 600.
			rect = new Rectangle (e.TerWinOrgX, e.TerWinOrgY,
				e.TerWinRect.right - e.TerWinRect.left,
				e.TerWinRect.bottom - e.TerWinRect.top);

			if (False(OpDCIsOpen (e.TerGr))) 
				e.TerGr.Clip = new Region (rect);
			return true;
		}

		public bool TerSetCtlColor (Color BkColor, bool repaint)
		{
			if (!e.IsHandleCreated) e.TerCreateControl ();
			e.TextDefBkColor = e.TextBorderColor = BkColor;
			// Unlike TerSetDefBkColor, this stores the color even if it did not change, and it
			// invalidates when no repaint is asked for.
			if (repaint) e.TerRepaint (true);
			else e.Invalidate ();
			
			return true;
		}
		public bool TerSetDefBkColor (Color BackColor, bool repaint)
		{
			if (!e.IsHandleCreated) e.TerCreateControl ();
			// Does nothing when the color is unchanged, and when repaint is false it does not
			// invalidate either.
			if (BackColor != e.TextDefBkColor) {
				e.TextDefBkColor = e.TextBorderColor = BackColor;
				if (repaint)  TerRepaint (true);
			}
			return true;
		}

		internal bool TerSetHilight (MouseButtons button, int lParam, bool scrolling)
		{
			int new_cid = 0;

			int ptx, pty, OldBeginLine;
			int OldMouseLine;
			int OldMouseCol;
			int OldMouseX;
			int OldMouseY;
			
			bool last_line_selected;
			
			MSG msg;
			bool OldLastLineSelected;
			bool shiftDownClick;
			bool smallMove = false;
			bool TextScrolled = false;
			bool NoHilight;
			bool StretchHilightFlag;
			bool FrameRefreshFlag;
			int HilightFlag;

			// The method continues only when bit 1073741824 of TerFlags3 is clear.
			shiftDownClick = False(e.TerFlags3 & 1073741824);

			NoHilight = (e.HilightType == 0);
			
			if (False(shiftDownClick)) return true;
			
			// Snapshots the mouse state from before TerMousePos updates it; OldBeginLine actually
			// holds the previous HilightEndRow, which is compared again when the paint range is
			// chosen.
			OldMouseLine = e.MouseLine;
			OldMouseCol = e.MouseCol;
			OldMouseX = e.MouseX;
			OldMouseY = e.MouseY;
			OldLastLineSelected = True(e.TerOpFlags & 524288);
			OldBeginLine = e.HilightEndRow;
			
			KillHilightTimer ();
			
			if (scrolling) {
				TextScrolled = true;
			} else {
				// smallMove becomes true once the pointer moves more than a quarter of the average
				// char width, or an eighth of the line height; e.g. width 8 and height 16 give
				// thresholds of 2 px each way.
				ptx = Math.Abs ((short) LOWORD (lParam) - e.MouseX);
				pty = Math.Abs ((short) HIWORD (lParam) - e.MouseY);
				smallMove = ptx > e.TerTextMet.tmAveCharWidth / 4 || pty > (e.TerTextMet.tmHeight + e.TerTextMet.tmExternalLeading) / 8;
				
				if (e.VerySmallMovement) {
					if (smallMove) e.VerySmallMovement = false;
				}
				
				TerMousePos (lParam, true);

				// While the table column cursor shows and the drag stays inside the same table,
				// column highlighting takes over and its result is returned.
				if (e.TblSelCursShowing && e.MouseOverShoot == ' ' && e.HilightType == HILIGHT_CHAR && InSameTable (e.text[e.HilightBegRow].cid, e.text[e.MouseLine].cid))
					 return HilightTableCol (e.MouseLine, false, true);
			}
			
			if (smallMove) e.FrameClicked = false;

			if (button == MouseButtons.Left || button == MouseButtons.Middle || button == MouseButtons.Right || scrolling) {
				// When the mouse is past the text area, the text is scrolled with painting
				// disabled, and the mouse position is moved to the new cursor.
				if (e.MouseOverShoot != ' ') {
					e.PaintEnabled = false;
					ScrollText ();
					e.PaintEnabled = true;
					e.MouseLine = e.CurLine;
					if (False(e.text[e.CurLine].flags2 & 32)) e.MouseCol = e.CurCol;
					TextScrolled = true;
				}
			}

			// A fixed highlight that is not being stretched is dropped by any button press.
			if (e.HilightType != 0 && !e.StretchHilight) {
				switch (button) {
					case MouseButtons.Left:
					case MouseButtons.Middle:
					case MouseButtons.Right:
						e.HilightType = 0;
						e.WrapFlag = 0;
						PaintTer ();
						break;
				}
			}
		
			// A new highlight is anchored at the pre-move mouse position; an end of -1 marks it as
			// not yet set, and the mouse is captured for the drag.
			if (e.HilightType == 0) {  // if no hilight already exists start new hilight
				if (button == MouseButtons.Left) e.HilightType = HILIGHT_CHAR;
				if (e.HilightType != 0) {
					e.HilightBegRow = OldMouseLine;
					e.HilightBegCol = OldMouseCol;
					e.HilightEndRow = e.HilightEndCol = -1;
					e.StretchHilight = true;
					e.HilightWithColCursor = false;
					e.Capture = true;
					
				}
				e.VerySmallMovement = true;
			}

			// m is the end column. While dragging forward it is moved one place so the char under
			// the mouse is included; e.g. begin (5,3), end (5,7), mouse column 9 gives 10. With
			// WordWrap it is not moved past the line end.
			int m = e.MouseCol;
			if (!TextScrolled && e.MouseLine < e.TotalLines - 1 && e.MouseCol < e.text[e.MouseLine].len) {
				if ((e.HilightEndRow > e.HilightBegRow || 
					(e.HilightEndRow == e.HilightBegRow && e.HilightEndCol > e.HilightBegCol) || 
					(e.HilightEndRow == e.HilightBegRow && e.HilightEndCol == e.HilightBegCol && e.MouseX > OldMouseX && False(e.text[e.MouseLine].flags2 & 32)))) {
					m++;
					if (e.TerArg.WordWrap && m >= e.text[e.MouseLine].len) m--;
				}
			}
			
			if (!TextScrolled && m == e.text[e.MouseLine].len - 1 && True(e.TerOpFlags & 524288)) {
				if (!(NoHilight && OldLastLineSelected)) m++;
			}

			// A double-click selection keeps its end at least at DblClickEndCol while the mouse
			// stays on that row.
			if (e.DblClickHilight && e.MouseLine != e.DblClickEndRow) e.DblClickHilight = false;
			
			if (e.DblClickHilight && m >= e.HilightBegCol && m < e.DblClickEndCol) m = e.DblClickEndCol;
			
			if (e.StretchHilight) {
				if (e.HilightEndRow != e.MouseLine || e.HilightEndCol != m) {
					// The selection is only stretched when its end is unset or both rows share the
					// same PAGE_HDR_FTR state.
					if (e.HilightEndRow < 0 || e.HilightEndRow >= e.TotalLines || (e.PfmtId[e.text[e.HilightBegRow].pfmt].flags & PAGE_HDR_FTR) == (e.PfmtId[e.text[e.MouseLine].pfmt].flags & PAGE_HDR_FTR)) {
						last_line_selected = true;
						
						if (e.HilightEndRow >= 0 && e.HilightEndRow < e.TotalLines) new_cid = e.text[e.HilightEndRow].cid;

						if (True(e.TerOpFlags & 524288) && e.HilightEndRow >= 0 && e.HilightEndRow < e.TotalLines && e.HilightBegRow >= 0 && e.HilightBegRow < e.TotalLines) {
							// Direction is found from end versus anchor. Ties are broken by the
							// mouse position against the anchor, and then by vertical and
							// horizontal movement since the last call.
							bool forward = false;
							if (e.HilightEndRow > e.HilightBegRow)
								forward = true;
							else if (e.HilightEndRow == e.HilightBegRow) {
								if (e.HilightEndCol > e.HilightBegCol)
									forward = true;
								else if (e.HilightEndCol == e.HilightBegCol) {
									if (e.MouseLine > e.HilightBegRow)
										forward = true;
									else if (e.MouseLine == e.HilightBegRow) {
										if (e.MouseCol > e.HilightBegCol)
											forward = true;
										else if (e.MouseCol == e.HilightBegCol) {
											if (e.MouseY > OldMouseY)
												forward = true;
											else if (e.MouseY == OldMouseY && e.MouseX >= OldMouseX)
												forward = true;
										}
									}
								}
							}
							if (forward && e.MouseLine < e.HilightBegRow && e.text[e.HilightBegRow].cid > 0)
								forward = false;
							// When the drag crosses back over the anchor, the end col moves to the
							// end or the start of the end row, and the end is not moved to the
							// mouse this time.
							if (forward && e.MouseLine < e.HilightBegRow) {
								e.HilightEndCol = e.text[e.HilightEndRow].len - 1;
								if (e.HilightEndCol < 0) e.HilightEndCol = 0;
								last_line_selected = false;
							}
							if (!forward && e.MouseLine > e.HilightBegRow) {
								e.HilightEndCol = 0;
								last_line_selected = false;
							}
							if (!last_line_selected && e.text[e.HilightBegRow].cid > 0 && e.text[e.HilightEndRow].cid != e.text[e.HilightBegRow].cid)
								last_line_selected = true;
						}

						if (last_line_selected) {
							e.HilightEndRow = e.MouseLine;
							e.HilightEndCol = m;
						}
						if (e.HilightBegRow >= e.TotalLines) {
							e.HilightBegRow = e.TotalLines - 1;
							e.HilightBegCol = 0;
						}
						if (e.HilightEndRow >= e.TotalLines) {
							e.HilightEndRow = e.TotalLines - 1;
							e.HilightEndCol = e.text[e.HilightEndRow].len;
						}

						// After a scroll, the cursor follows the mouse and the whole view is
						// repainted.
						if (TextScrolled) {
							e.CurLine = e.MouseLine;
							e.CurCol = m;
							e.CurRow = e.CurLine - e.BeginLine;
							PaintTer ();
						} else {
							int min = e.CurLine;
							int max = e.MouseLine;
							if (e.CurLine > e.MouseLine) {
								min = e.MouseLine;
								max = e.CurLine;
							}
							
							// PaintTer runs with stretching and frame refresh turned off; both,
							// and the highlight type, are restored right after it.
							StretchHilightFlag = e.StretchHilight;
							e.StretchHilight = false;
							FrameRefreshFlag = e.FrameRefreshEnabled;
							e.FrameRefreshEnabled = false;

							HilightFlag = e.HilightType;

							// In page mode only the lines from min-1 to max+1 are painted.
							// PaintFlag is raised to 4 when the rows are in different cells, a
							// frame overlays the text, a line info bit is set, or the text is
							// angled.
							if (e.TerArg.PageMode) {
								e.CurLine = e.MouseLine;
								if (e.CurCol >= e.text[e.MouseLine].len && e.text[e.MouseLine].len > 0) e.CurCol = e.text[e.MouseLine].len - 1;
								e.PaintBegLine = min - 1;
								e.PaintEndLine = max + 1;
								e.PaintFlag = 3;
								if (True(e.TerFlags2 & 32)) e.PaintFlag = 4;
								if (min == max && OldBeginLine == e.HilightEndRow) e.PaintFlag = 2;

								if (e.text[e.HilightBegRow].cid != e.text[e.HilightEndRow].cid)
									e.PaintFlag = 4;
								else if (e.text[e.HilightEndRow].cid != new_cid)
									e.PaintFlag = 4;
								else if (True(e.text[e.HilightBegRow].flags & 16384))
									e.PaintFlag = 4;
								else if (e.HasOverlayingFrames)
									e.PaintFlag = 4;
								else if (LineInfo (e.HilightBegRow, 1024))
									e.PaintFlag = 4;
								else if (LineTextAngle (e.HilightBegRow) > 0) e.PaintFlag = 4;
							} else{
								e.CurLine = e.MouseLine;
								e.CurRow = e.CurLine - e.BeginLine;
								e.PaintFlag = 4;
							}

							e.WrapFlag = 0;
							PaintTer ();
							
							e.HilightType = HilightFlag;

							e.StretchHilight = StretchHilightFlag;
							e.FrameRefreshEnabled = FrameRefreshFlag;
							e.CurLine = e.MouseLine;
							e.CurCol = m;
							// On the last line, the cursor is kept before the end of the text.
							if (e.CurLine + 1 == e.TotalLines && e.CurCol >= e.text[e.CurLine].len && e.CurCol > 0) e.CurCol--;
							e.CurRow = e.CurLine - e.BeginLine;
							OurSetCaretPos ();
						}
					}
				}
			}
			// The rows of any remaining highlight are clamped into the range 0 to TotalLines-1.
			if (e.HilightType != 0) {
				if (e.HilightBegRow >= e.TotalLines) e.HilightBegRow = e.TotalLines - 1;
				if (e.HilightEndRow >= e.TotalLines) e.HilightEndRow = e.TotalLines - 1;
				if (e.HilightBegRow < 0) e.HilightBegRow = 0;
				if (e.HilightEndRow < 0) e.HilightEndRow = 0;
			}

			// After a scroll, TIMER_HILIGHT is started with 40 unless the timer is already on or a
			// mouse message in that range is queued.
			if (TextScrolled && False(PeekMessage (out msg, IntPtr.Zero, WM_MOUSEFIRST, WM_MOUSEFIRST + 10, 2)) && !e.HilightTimerOn) 
				e.HilightTimerOn = True(SetTimer (e.hTerWnd, TIMER_HILIGHT, 40));
			return true;
		}

		public bool TerSetStatusColor (Color TextColor, Color BkColor)
		{
			if (!e.IsHandleCreated) e.TerCreateControl ();
			e.StatusColor = TextColor;
			e.StatusBkColor = BkColor;
			// The old toolbar brush is disposed before it is replaced by one built from the new
			// status background color.
			if (e.ToolbarBrush != null) e.ToolbarBrush.Dispose ();
			e.ToolbarBrush = new SolidBrush (e.StatusBkColor);
			if (e.TerTlb != null) e.TerTlb.Invalidate ();
			if (e.PvTlb != null) e.PvTlb.Invalidate ();
			e.RulerPending = true;
			e.Invalidate ();
			return true;
		}
		#endregion
	}
}

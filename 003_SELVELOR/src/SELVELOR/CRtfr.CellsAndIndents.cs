/*
 * Reading helpers for an RTF parser, all working on the shared editor state `e` (lines, cells,
 * rows, styles, sections) and the per-file `ClsRtf` descriptor. CreateRtfCell turns the cell
 * properties gathered in the current group into a table cell, links it after the previous cell and
 * then resets those group properties; DelExistingCells and DeleteRtfRow remove cells and rows
 * again. DeletedPrevHdrFtr and DeletePrevPict remove text already emitted before the current line,
 * while FixNegativeIndents shifts content right after loading so that negative indents stay inside
 * the page. GetRtfChar supplies characters from a pushback stack, a file buffer or an in-memory
 * buffer.
 */
using static SELVELOR.tc;
using System;
using System.Runtime.InteropServices;


namespace SELVELOR {
	internal partial class CRtfr : COp {
		/* * RtfR - RTF internal functions */

		#region Interface

		/*
		 * CreateRtfCell - create a new RTF table cell
		 * In:
		 * rtf		rtf descriptor
		 * group	rtf stack
		 * CurGroup	index to current member of rtf stack
		 * Out:
		 * TRUE		success
		 * FALSE	abort
		 * */
		/*
		 * DeletedPrevHdrFtr - delete the previous header/footer that was created for a portion of the document that the user has deleted
		 * In:
		 * rtf		descriptor of rtf file
		 * lflag	LF_HDR or LF_FTR
		 * Out:
		 * TRUE		success - there has been a deletion
		 * FALSE	if not all the lines a header were deleted. Or no header.
		 * */
		/*
		 * DeletePrevPict - delete the previous picture that was included in RTF for a preview of Windows graphic metafile
		 * In:
		 * rtf		descriptor of rtf file currently processed
		 * Out:
		 * TRUE		success
		 * FALSE	fail
		 * */
		/*
		 * DeleteRtfRow - remove a table row placed in the DOC
		 * In:
		 * rtf		rtf file descriptor
		 * row		row that was replaced
		 * Out:
		 * TRUE		success
		 * FALSE	fail
		 * */
		/*
		 * DelExistingCells - during RTF table parsing, we found cells that
		 * correspond to the new cells, delete the old
		 * In:
		 * row		new row where we are trying to insert cells
		 * Out:
		 * TRUE		deletion was successful
		 * FALSE	a problem occurred
		 * */
		/*
		 * DoRtfUnicodeChar - Handle unicode character
		 * In:
		 * rtf			information about the current rtf file
		 * CurGroup		the current stack group
		 * Out:
		 * */
		/*
		 * EndRtfCommentedText - End of RTF comment
		 * In:
		 * rtf			rtf descriptor
		 * Out:
		 * TRUE if success
		 * FALSE otherwise
		 * */
		/*
		 * ExitRtfGroup - remove all inherited properties
		 * In:
		 * rtf		rtf information
		 * CurGroup	the current group
		 * */
		/*
		 * ExtractRtfPict - extract a picture
		 * In:
		 * rtf		rtf descriptor
		 * Out:
		 * style	picture extracted
		 * 0		group ended without a picture
		 * 1		no more input
		 * */
		/*
		 * FixNegativeIndents - fix instances where negative indents could
		 * cause information to be lost.
		 * In:
		 * rtf		rtf descriptor
		 * Out:
		 * TRUE		success
		 * */
		/*
		 * FixStyleList - handle the fact that PageMaker listtype don't conform
		 * to the Word listtype
		 * In:
		 * rtf		descriptor of rtf file
		 * Out:
		 * TRUE		success
		 * */
		/*
		 * FmtRtfFootnoteNbr - Format the footnote number using the format string
		 * to be used for the rtf footnote conversion
		 * In:
		 * rtf		rtf information
		 * nbr		nbr to format
		 * NumFmt	numbering format
		 * Out:
		 * str		nbr formatted as string
		 * */
		/*
		 * GetRtfChar - Get a character from the rtf doc, or stack if pushed back
		 * In:
		 * rtf		rtf information
		 * Out:
		 * TRUE		success
		 * FALSE	no more characters
		 * */

		#endregion Interface

		internal bool CreateRtfCell(ClsRtf rtf, StrRtfGroup[] group, int CurGroup) {
			int newClwWidth, newClftsWidth;
			bool NewCell = false;
			int LastCellX, x;
			int LastCellId;
			// The width request is taken out of the group and cleared at once, so it applies to
			// this cell only and the next cell definition starts from zero, even when the early
			// return below skips the cell.
			newClwWidth = group[CurGroup].clwWidth;
			newClftsWidth = group[CurGroup].clftsWidth;
			group[CurGroup].clwWidth = 0;
			group[CurGroup].clftsWidth = 0;
			// Bit 16 of rtf.flags is set further down when no cell slot is free, so after that
			// failure every later cell definition returns here.
			if (True(rtf.flags & 24)) return true;
			// With no open row, the row saved in the rtf.Open* fields is resumed; without one,
			// BeginRtfTable starts a table, and if that fails the result of PrintError for error 6
			// is returned.
			if (e.RtfCurRowId == 0) {
				if (rtf.OpenRowId > 0) {
					e.RtfCurRowId = rtf.OpenRowId;
					e.RtfCurCellId = rtf.OpenCellId;
					e.RtfLastCellX = rtf.OpenLastCellX;
				} else if (!BeginRtfTable(rtf, group, CurGroup, out LastCellX)) {
					return PrintError(6, null);
				}
			}

			// LastCellId -1 means "allocate a new cell". Rows whose TableAux has flag 2 reuse the
			// existing chain: the row's first cell when no cell was defined yet, else the cell
			// after RtfLastCellX, unless that cell carries flag 1024.
			LastCellId = -1;
			if (True(e.TableAux[e.RtfCurRowId].flags & 2)) {
				if (e.RtfLastCellX == 0) {
					LastCellId = e.TableRow[e.RtfCurRowId].FirstCell;
				} else {
					LastCellId = e.cell[e.RtfLastCellX].NextCell;
					if (LastCellId > 0 && True(e.cell[LastCellId].flags & 1024)) {
						LastCellId = -1;
					}
				}
			}

			if (LastCellId <= 0) {
				// If no slot is free, the error is reported but true is still returned so parsing
				// continues, and bit 16 makes later calls skip their cells.
				LastCellId = GetCellSlot(false);
				if (LastCellId <= 0) {
					PrintError(101, null);
					rtf.flags |= 16;
					return true;
				}
				NewCell = true;
				e.cell[LastCellId].InUse = true;
				e.cell[LastCellId].row = e.RtfCurRowId;
				e.cell[LastCellId].FirstLine = e.cell[LastCellId].LastLine = -1;
				// Level defaults to one below the current table nesting depth. XML input takes
				// both the parent cell and the level from the group instead of the TblLevel stack.
				e.cell[LastCellId].level = rtf.CurTblLevel - 1;
				if (rtf.InXml) {
					e.cell[LastCellId].ParentCell = x = group[CurGroup].ParentCell;
					e.cell[LastCellId].level = group[CurGroup].CellLevel;
				} else {
					e.cell[LastCellId].ParentCell = x = rtf.TblLevel[rtf.CurTblLevel - 1].CurCellId;
				}
				if (e.HtmlMode) {
					e.cell[LastCellId].flags |= 256;
				}
				// x is reused here, first as the parent cell id and then as that cell's row, which
				// gets row flag 8 when this cell is nested.
				if (x > 0) {
					x = e.cell[x].row;
					e.TableRow[x].flags |= 8;
				}
				e.cell[LastCellId].PrevCell = e.cell[LastCellId].NextCell = -1;
			}

			// The margin is the largest of the row margin and group border widths 6 and 7, for
			// example row 108 with widths 20 and 150 gives 150.
			int margin = Math.Max(Math.Max(e.TableRow[e.RtfCurRowId].CellMargin, group[CurGroup].BorderWidth[6]), group[CurGroup].BorderWidth[7]);
			e.cell[LastCellId].margin = margin;

			// Each padding side is resolved the same way: the group's cell pad if its ClPadFlags
			// bit is set (4 left, 8 right, 1 top, 2 bottom), otherwise the row's pad if it is not
			// negative, otherwise -1.
			if (True(group[CurGroup].ClPadFlags & 4)) {
				e.cell[LastCellId].LeftPad = group[CurGroup].ClLeftPad;
			} else if (e.TableRow[e.RtfCurRowId].LeftPad >= 0) {
				e.cell[LastCellId].LeftPad = e.TableRow[e.RtfCurRowId].LeftPad;
			} else e.cell[LastCellId].LeftPad = -1;

			if (True(group[CurGroup].ClPadFlags & 8)) {
				e.cell[LastCellId].RightPad = group[CurGroup].ClRightPad;
			} else if (e.TableRow[e.RtfCurRowId].RightPad >= 0) {
				e.cell[LastCellId].RightPad = e.TableRow[e.RtfCurRowId].RightPad;
			} else e.cell[LastCellId].RightPad = -1;

			if (True(group[CurGroup].ClPadFlags & 1)) {
				e.cell[LastCellId].TopPad = group[CurGroup].ClTopPad;
			} else if (e.TableRow[e.RtfCurRowId].TopPad >= 0) {
				e.cell[LastCellId].TopPad = e.TableRow[e.RtfCurRowId].TopPad;
			} else e.cell[LastCellId].TopPad = -1;

			if (True(group[CurGroup].ClPadFlags & 2)) {
				e.cell[LastCellId].BotPad = group[CurGroup].ClBotPad;
			} else if (e.TableRow[e.RtfCurRowId].BotPad >= 0) {
				e.cell[LastCellId].BotPad = e.TableRow[e.RtfCurRowId].BotPad;
			} else e.cell[LastCellId].BotPad = -1;

			// Group border slots 4 to 7 map to cell border bits 1, 2, 4 and 8 and to cell slots 0
			// to 3. A width is copied only when nonzero, but colors are copied in every case.
			e.cell[LastCellId].border = 0;
			if (True(group[CurGroup].BorderWidth[4])) {
				e.cell[LastCellId].border |= 1;
			}

			if (True(group[CurGroup].BorderWidth[5])) {
				e.cell[LastCellId].border |= 2;
			}

			if (True(group[CurGroup].BorderWidth[6])) {
				e.cell[LastCellId].border |= 4;
			}

			if (True(group[CurGroup].BorderWidth[7])) {
				e.cell[LastCellId].border |= 8;
			}

			if (True(e.cell[LastCellId].border & 1)) {
				e.cell[LastCellId].BorderWidth[0] = group[CurGroup].BorderWidth[4];
			}

			if (True(e.cell[LastCellId].border & 2)) {
				e.cell[LastCellId].BorderWidth[1] = group[CurGroup].BorderWidth[5];
			}

			if (True(e.cell[LastCellId].border & 4)) {
				e.cell[LastCellId].BorderWidth[2] = group[CurGroup].BorderWidth[6];
			}

			if (True(e.cell[LastCellId].border & 8)) {
				e.cell[LastCellId].BorderWidth[3] = group[CurGroup].BorderWidth[7];
			}

			e.cell[LastCellId].BorderColor[0] = group[CurGroup].BorderColor[4];
			e.cell[LastCellId].BorderColor[1] = group[CurGroup].BorderColor[5];
			e.cell[LastCellId].BorderColor[2] = group[CurGroup].BorderColor[6];
			e.cell[LastCellId].BorderColor[3] = group[CurGroup].BorderColor[7];

			int i;
			// The group's cell border slots are cleared after copying so the next cell does not
			// inherit them.
			for (i = 0; i < 4; i++) {
				group[CurGroup].BorderWidth[4 + i] = 0;
				group[CurGroup].BorderColor[4 + i] = CLR_AUTO;
			}

			e.cell[LastCellId].shading = group[CurGroup].CellShading;
			e.cell[LastCellId].BackColor = group[CurGroup].CellPatBC;
			// With a non-black pattern color, the shading is folded into BackColor through
			// GetShadedColor and the shading value is zeroed. With a black pattern color, the raw
			// shading value is kept.
			if (group[CurGroup].CellShading > 0 && group[CurGroup].CellPatFC != System.Drawing.Color.Black) {
				int mix;
				System.Drawing.Color FColor, BackColor;
				mix = group[CurGroup].CellShading;
				FColor = group[CurGroup].CellPatFC;
				BackColor = group[CurGroup].CellPatBC;
				e.cell[LastCellId].BackColor = GetShadedColor(FColor, BackColor, mix);
				e.cell[LastCellId].shading = 0;
			}

			if (group[CurGroup].CellColSpan > 0) {
				e.cell[LastCellId].ColSpan = group[CurGroup].CellColSpan;
			}

			e.cell[LastCellId].TextAngle = group[CurGroup].TextAngle;
			// Per-cell group properties return to their defaults here, because each cell
			// definition in RTF carries its own set.
			group[CurGroup].CellShading = 0;
			group[CurGroup].CellPatBC = CLR_WHITE;
			group[CurGroup].CellPatFC = System.Drawing.Color.Black;
			group[CurGroup].CellColSpan = 1;
			group[CurGroup].TextAngle = 0;
			group[CurGroup].CellBorderType = 8;
			group[CurGroup].CellMargin = 0;
			group[CurGroup].ClLeftPad = group[CurGroup].ClRightPad =
				group[CurGroup].ClTopPad = group[CurGroup].ClBotPad = -1;
			group[CurGroup].ClPadFlags = 0;
			// Only the bits in this mask pass from the group's CellFlags to the cell: they are
			// cleared on the cell, ORed in from the group, then cleared in the group.
			int mask = 94208;
			e.cell[LastCellId].flags = ResetUintFlag(ref e.cell[LastCellId].flags, mask);
			e.cell[LastCellId].flags |= group[CurGroup].CellFlags & (uint)mask;
			group[CurGroup].CellFlags = ResetUintFlag(ref group[CurGroup].CellFlags, mask);

			// The first cell created for a row becomes RtfCurCellId.
			if (e.RtfCurCellId == 0) {
				e.RtfCurCellId = LastCellId;
			}

			// Only freshly allocated cells are linked after RtfLastCellX; reused cells are already
			// in the row's chain.
			if (NewCell) {
				InsertCell(LastCellId, e.RtfLastCellX, e.RtfCurRowId, 'A');
			}

			// The left edge is the previous cell's x plus its width, or the row indent for the
			// first cell.
			if (e.RtfLastCellX > 0) {
				x = e.cell[e.RtfLastCellX].x + e.cell[e.RtfLastCellX].width;
			} else {
				x = e.TableRow[e.RtfCurRowId].indent;
			}

			e.cell[LastCellId].x = x;
			// rtf.IntParam is the cell's right boundary. A zero boundary sets row flag 524288,
			// which selects the automatic-width branch below and sets ReformatTable.
			int RightX = rtf.IntParam;
			if (rtf.IntParam == 0) {
				e.TableRow[e.RtfCurRowId].flags |= 524288;
			}

			e.CellAux[LastCellId].clwWidth = newClwWidth;
			e.CellAux[LastCellId].clftsWidth = newClftsWidth;
			// Normally the width is RightX - x + AddedIndent, for example x 1000, RightX 2500 and
			// AddedIndent 0 give 1500. With row flag 16384 it is the distance from the previous
			// boundary PrevCellX instead.
			if (True(e.TableRow[e.RtfCurRowId].flags & 16384)) {
				e.cell[LastCellId].width = RightX - rtf.PrevCellX;
			} else {
				e.cell[LastCellId].width = RightX - x + e.TableRow[e.RtfCurRowId].AddedIndent;
			}

			// Automatic width sets cell flags 262152 and keeps a minimum of twice the margin plus
			// 60, for example margin 108 gives at least 276.
			if (newClftsWidth == 1 || (True(e.TableRow[e.RtfCurRowId].flags & 524288) && e.TableRow[e.RtfCurRowId].FixWidth == 0)) {
				e.cell[LastCellId].flags |= 262152;
				if (e.cell[LastCellId].width <= e.cell[LastCellId].margin * 2 + 60) {
					e.cell[LastCellId].width = e.cell[LastCellId].margin * 2 + 60;
				}
			} else if (newClwWidth > 0) {
				// An explicit width replaces the computed one. If it is not above twice the
				// margin, the margin shrinks to (width - 40) / 2, for example 200 gives 80, never
				// below 0. Since RightX started as IntParam, RightX ends up equal to newClwWidth.
				if (newClftsWidth == 3 || (newClftsWidth == 2 && rtf.InXml)) {
					e.cell[LastCellId].width = newClwWidth;
					if (newClwWidth <= e.cell[LastCellId].margin * 2) {
						e.cell[LastCellId].margin = (newClwWidth - 40) / 2;
						if (e.cell[LastCellId].margin < 0) e.cell[LastCellId].margin = 0;
					}
					RightX += (newClwWidth) - rtf.IntParam;
				}
			}

			// A last fallback applies to width type 3: a width no larger than twice the margin is
			// replaced by a larger requested width.
			if (e.cell[LastCellId].width <= e.cell[LastCellId].margin * 2 && newClwWidth > 0 && newClftsWidth == 3 && newClwWidth > e.cell[LastCellId].width) {
				e.cell[LastCellId].width = newClwWidth;
			}

			// FixWidth is 0 for type 1. For XML type 2 it is the negated width divided by 50, for
			// example 5000 gives -100, and the row gets flags 8912896. Otherwise FixWidth is the
			// computed width.
			if (newClftsWidth == 1) {
				e.cell[LastCellId].FixWidth = 0;
			} else if (rtf.InXml && newClftsWidth == 2) {
				e.cell[LastCellId].FixWidth = -(newClwWidth / 50);
				e.TableRow[e.RtfCurRowId].flags |= 8912896;
				ResetUintFlag(ref e.cell[LastCellId].flags, 262152);
			} else {
				e.cell[LastCellId].FixWidth = e.cell[LastCellId].width;
				ResetUintFlag(ref e.cell[LastCellId].flags, 262152);
			}

			if (True(e.TableRow[e.RtfCurRowId].flags & 524288)) {
				e.ReformatTable = true;
			}

			// PrevCellX and RtfLastCellX are what the next call uses to place and size the
			// following cell.
			rtf.PrevCellX = RightX;
			e.RtfLastCellX = LastCellId;
			// Bit 1 of rtf.flags is consumed by one cell: it becomes cell flag 4 and is cleared,
			// otherwise the cell's flag 4 is cleared.
			if (True(rtf.flags & 1)) {
				e.cell[LastCellId].flags |= 4;
				rtf.flags = ResetUintFlag(ref rtf.flags, 1);
			} else {
				ResetUintFlag(ref e.cell[LastCellId].flags, 4);
			}

			int RowId;
			// Bit 4096 of rtf.flags1 is consumed in the same way. It sets cell flag 16, clears
			// flag 32768 on the current row and flag 4194304 on the previous row.
			if (True(rtf.flags1 & 4096)) {
				e.cell[LastCellId].flags |= 16;
				rtf.flags1 = ResetUintFlag(ref rtf.flags1, 4096);
				if (e.RtfCurRowId > 0) {
					RowId = e.TableRow[e.RtfCurRowId].PrevRow;
					ResetUintFlag(ref e.TableRow[e.RtfCurRowId].flags, 32768);
					if (RowId > 0) {
						ResetUintFlag(ref e.TableRow[RowId].flags, 4194304);
					}
				}
			} else {
				ResetUintFlag(ref e.cell[LastCellId].flags, 16);
			}

			return true;
		}

		internal bool DeletedPrevHdrFtr(ClsRtf rtf, int lflag) {
			int FirstLine = -1;
			int LastLine = -1;
			if (rtf.ExistingHdrFtr) return false;
			if (e.CurLine == 0) return false;
			int Line = e.CurLine - 1;
			for (; Line >= 0; Line--) {
				int i = e.text[Line].pfmt;
				// Meeting any paragraph without PAGE_HDR_FTR before the second lflag line ends the
				// search with nothing deleted.
				if (False(e.PfmtId[i].flags & PAGE_HDR_FTR)) return false;
				LastLine = Line;
				if (FirstLine >= 0 && True(e.text[Line].flags & lflag))
					break;

				if (FirstLine < 0 && True(e.text[Line].flags & lflag))
					FirstLine = Line;
			}

			// Line < 0 means the walk ran out without meeting a second lflag line, so nothing is
			// deleted.
			if (Line < 0 || FirstLine < 0) return false;

			int NbrLines = FirstLine - LastLine + 1;
			MoveLineArrays(LastLine, NbrLines, 'D');
			e.CurLine -= NbrLines;
			return true;
		}

		/// <summary>
		/// Only single-character lines are checked; the character's font id is read between
		/// OpenCfmt and CloseCfmt. The nearest one whose font style has bit 128 loses its character
		/// and object, then the search stops. True is returned whether or not anything was found.
		/// </summary>
		internal bool DeletePrevPict(ClsRtf rtf) {
			for (int Line = e.CurLine - 1; Line >= 0; Line--) {
				if (e.text[Line].len == 1) {
					int NbrPictChars;
					NbrPictChars = OpenCfmt(Line)[0];
					CloseCfmt(Line);
					if (True(e.TerFont[NbrPictChars].style & 128)) {
						MoveLineData(Line, 0, 1, 'D');
						DeleteTerObject(NbrPictChars);
						break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Detaches the row from its predecessor's NextRow and marks the row and every cell on its
		/// NextCell chain unused. The lines of text are left as they are.
		/// </summary>
		internal bool DeleteRtfRow(ClsRtf rtf, int row) {

			int PrevRow = e.TableRow[row].PrevRow;
			int CellId = e.TableRow[row].FirstCell;
			if (PrevRow > 0) {
				e.TableRow[PrevRow].NextRow = -1;
			}

			e.TableRow[row].InUse = false;
			while (CellId > 0) {
				e.cell[CellId].InUse = false;
				CellId = e.cell[CellId].NextCell;
			}
			return true;
		}

		/// <summary>
		/// Cells without flag 1024 are counted, and the run of flag-1024 cells after them, up to
		/// that count, becomes the span NewRowFC..LastCell. For example, chain A B (no flag) then C
		/// D E (flag) gives NewRowFC C and LastCell D.
		/// </summary>
		internal bool DelExistingCells(int row) {
			int NbrNewCells = 0;
			int NewRowFC = -1;
			int LastCell = -1;
			int LineFirstCell = -1, LineLastCell = -1;
			bool NewCells = false;
			bool OldCells = true;

			int CellId = e.TableRow[row].FirstCell;
			while (CellId > 0) {
				if (!NewCells && False(e.cell[CellId].flags & 1024)) {
					NewCells = true;
				}

				if (NewCells && True(e.cell[CellId].flags & 1024)) {
					OldCells = true;
					NewRowFC = CellId;
					NewCells = false;
				}

				if (NewCells) {
					NbrNewCells++;
				} else if (OldCells && NbrNewCells > 0) {
					LastCell = CellId;
					NbrNewCells--;
				}

				CellId = e.cell[CellId].NextCell;
			}

			// Text is removed only when the current line belongs to NewRowFC. Lines are gathered
			// from there until a line with cid 0, a line with LineInfo 32, or LastCell's line with
			// LineInfo 16, which is included.
			if (e.CurLine >= 0 && e.CurLine < e.TotalLines && e.text[e.CurLine].cid == NewRowFC) {
				for (int CurLine = e.CurLine; CurLine < e.TotalLines; CurLine++) {
					int newCellId;
					newCellId = e.text[CurLine].cid;
					if (newCellId == 0 || LineInfo(CurLine, 32)) break;

					if (LineFirstCell < 0) {
						LineFirstCell = CurLine;
					}

					LineLastCell = CurLine;
					if (newCellId == LastCell && LineInfo(CurLine, 16))
						break;

				}
			}

			// Lines, cell flags and links change together: delete the lines, mark NewRowFC through
			// LastCell unused, then splice the neighbours pCell and nCell past the span.
			if (LineFirstCell > 0) {
				MoveLineArrays(LineFirstCell, LineLastCell - LineFirstCell + 1, 'D');
				CellId = NewRowFC;

				while (CellId > 0) {
					e.cell[CellId].InUse = false;
					if (CellId == LastCell) break;

					CellId = e.cell[CellId].NextCell;
				}

				int pCell;
				pCell = e.cell[NewRowFC].PrevCell;
				int nCell;
				nCell = e.cell[LastCell].NextCell;
				if (pCell > 0) {
					e.cell[pCell].NextCell = nCell;
				}

				if (nCell > 0) {
					e.cell[nCell].PrevCell = pCell;
				}

				// CurLine goes back to where the deleted lines began, clamped to the last line. A
				// LineInfo 32 line there takes the previous line's cid and is stepped over.
				e.CurLine = LineFirstCell;
				if (e.CurLine >= e.TotalLines) {
					e.CurLine = e.TotalLines - 1;
				}

				if (LineInfo(e.CurLine, 32)) {
					e.text[e.CurLine].cid = e.text[e.CurLine - 1].cid;
					e.CurLine++;
				}
			}

			return true;
		}

		/// <summary>
		/// IntParam is taken as one UTF-16 unit. Pending text is sent first unless OutBuf already
		/// holds unicode text, then an en space becomes a plain space and U+2011 becomes 0x17.
		/// </summary>
		internal bool DoRtfUnicodeChar(ClsRtf rtf, int CurGroup) {
			StrRtfGroup[] group = rtf.group;
			char UniCode;
			UniCode = (char)rtf.IntParam;
			if (!rtf.OutBufHasUnicode) {
				SendRtfText(rtf);
			}

			switch (UniCode) {
				case '\u2002': //(EN SPACE)
					UniCode = ' ';
					break;

				case (char)0x2011: //(non-breaking hyphen)
					UniCode = (char)0x17;
					break;
			}

			rtf.OutBuf += new string(UniCode, 1);
			rtf.OutBufLen++;
			rtf.OutBufHasUnicode = true;
			group[CurGroup].IgnoreCount = group[CurGroup].UcIgnoreCount;
			return true;
		}

		/// <summary>
		/// Reads words until the group that was open on entry closes, skipping nested groups. The
		/// first non-control word is the id; an empty id returns true with no change, and read
		/// failure returns false.
		/// </summary>
		internal bool EndRtfCommentedText(ClsRtf rtf) {
			int i;
			int startlevel;
			i = 0;

			string str = "";
			startlevel = rtf.GroupLevel;
			while (true) {
				if (!GetRtfWord(rtf)) return false;

				if (rtf.GroupBegin) continue;
				if (rtf.GroupEnd) {
					if (rtf.GroupLevel >= startlevel) continue;
					if (str.Length <= 0) return true;

					int j;
					j = ToInt(str);
					// Story 0 is never matched. When the id is found, that story becomes current
					// and is removed from StoryIds; when it is not found, i equals TotalStories
					// and nothing changes.
					for (i = 1; i < e.TotalStories; i++) {
						if (e.story[i].RtfId == j)
							break;
					}

					break;
				}

				if (!rtf.IsControlWord) {
					if (str.Length == 0)
						str = rtf.CurWord;
				}
			}

			if (i < e.TotalStories) {
				rtf.StoryId = i;
				rtf.StoryIds = RemoveStoryId(i, rtf.StoryIds);
			}

			return true;
		}

		/// <summary>
		/// Acts only for a group that owns its own tables (RtfGroup == CurGroup). Each style's next
		/// value is mapped from an RTF index through RtfSID before RtfSID is dropped, and an index
		/// outside 0..MaxRtfSID-1 becomes 0.
		/// </summary>
		internal bool ExitRtfGroup(ClsRtf rtf, int CurGroup) {
			if (rtf.group[CurGroup].RtfGroup == CurGroup) {
				StrRtfGroup[] group = rtf.group;
				for (int sidnum = 0; sidnum < e.TotalSID; sidnum++) {
					if (e.StyleId[sidnum].RtfIndex != -1 && e.StyleId[sidnum].next != 0) {
						int RtfIndex = e.StyleId[sidnum].next;
						if (RtfIndex < 0 || RtfIndex >= group[CurGroup].MaxRtfSID) {
							e.StyleId[sidnum].next = 0;
						} else {
							e.StyleId[sidnum].next = group[CurGroup].RtfSID[RtfIndex];
						}
					}
				}
				group[CurGroup].font = null;
				group[CurGroup].RtfSID = null;
				// The color table is released only for groups at or below TopColorGroup; deeper
				// groups keep it.
				if (CurGroup <= rtf.TopColorGroup) {
					group[CurGroup].color = null;
					group[CurGroup].TotalRtfColors = 0;
				}
			}
			return true;
		}

		/// <summary>
		/// Scans the current group for a \pict control word and hands it to ReadRtfPicture. A zero
		/// result keeps scanning. Input end returns 1, and the group closing returns 0.
		/// </summary>
		internal int ExtractRtfPict(ClsRtf rtf) {
			int StartLevel;
			int style;
			StartLevel = rtf.GroupLevel;
			while (true) {
				if (!GetRtfWord(rtf)) return 1; //*no Pict Found*/
				if (rtf.GroupBegin) continue;
				if (rtf.GroupEnd) {
					if (rtf.GroupLevel >= StartLevel) continue;
					return 0; //*no Pict Found*/
				}

				if (rtf.IsControlWord) {
					if (strcmpi(rtf.CurWord, "pict") == 0) {
						style = ReadRtfPicture(rtf, 0, 0);
						if (True(style)) break;

					}
				}
			}
			return style;
		}

		internal bool FixNegativeIndents(ClsRtf rtf) {
			int MaxNegIndent = 0;
			bool OkFix = true;

			// The work is done only when TerFlags8 bit 32 is set, or when TerFlags4 bit 268435456
			// is clear outside HTML mode; otherwise nothing changes.
			if (!False(e.TerFlags8 & 32) || (!True(e.TerFlags4 & 268435456) && !e.HtmlMode)) {
				// No shift is made outside fitted view, with rtf.flags2 bit 64, or when any
				// paragraph id has both pflags 1 and 2.
				if (!e.TerArg.FittedView) OkFix = false;
				if (OkFix && True(rtf.flags2 & 64)) {
					OkFix = false;
				}

				int Pfmt;
				if (OkFix) {
					for (Pfmt = 0; Pfmt < e.TotalPfmts; Pfmt++) {
						if (True(e.PfmtId[Pfmt].pflags & 1) && True(e.PfmtId[Pfmt].pflags & 2)) {
							OkFix = false;
							break;
						}
					}
				}

				int indent, cell;
				// Without a shift, each in-use level-0 row folds AddedIndent back into its indent,
				// for example indent 500 and AddedIndent 108 give 392.
				if (!OkFix) {
					for (Pfmt = 0; Pfmt < e.TotalTableRows; Pfmt++) {
						cell = e.TableRow[Pfmt].FirstCell;
						if (e.TableRow[Pfmt].InUse && e.cell[cell].InUse && e.cell[cell].level == 0) {
							e.TableRow[Pfmt].indent += (MaxNegIndent - e.TableRow[Pfmt].AddedIndent);
							e.TableRow[Pfmt].AddedIndent = 0;
						}
					}
					return true;
				}

				if (e.TerArg.PageMode && !e.TerArg.FittedView) {
					for (Pfmt = 0; Pfmt < e.TotalTableRows; Pfmt++) {
						if (e.TableRow[Pfmt].InUse && e.TableRow[Pfmt].AddedIndent < 108) break;
					}
					if (Pfmt == e.TotalTableRows) return true;
				}

				// Each in-use cell's margin is raised to cover its borders: half the width where a
				// border is shared with a neighbour, and the full width at the row's outer edges.
				for (Pfmt = 0; Pfmt < e.TotalCells; Pfmt++) {
					if (e.cell[Pfmt].InUse) {
						indent = 0;
						if (e.cell[Pfmt].PrevCell > 0) {
							if (True(e.cell[Pfmt].border & 4) && e.cell[Pfmt].margin < e.cell[Pfmt].BorderWidth[2]) {
								indent = e.cell[Pfmt].BorderWidth[2] / 2;
							}

							cell = e.cell[Pfmt].PrevCell;
							if (True(e.cell[cell].border & 8) && indent < e.cell[cell].BorderWidth[3] / 2) {
								indent = e.cell[cell].BorderWidth[3] / 2;
							}
						} else if (True(e.cell[Pfmt].border & 4)) {
							indent = e.cell[Pfmt].BorderWidth[2];
						}

						if (e.cell[Pfmt].NextCell > 0) {
							if (True(e.cell[Pfmt].border & 8) && e.cell[Pfmt].margin < e.cell[Pfmt].BorderWidth[3]) {
								indent = e.cell[Pfmt].BorderWidth[3] / 2;
							}

							cell = e.cell[Pfmt].NextCell;
							if (True(e.cell[cell].border & 4) && indent < e.cell[cell].BorderWidth[2] / 2) {
								indent = e.cell[cell].BorderWidth[2] / 2;
							}
						} else if (True(e.cell[Pfmt].border & 8)) {
							indent = e.cell[Pfmt].BorderWidth[3];
						}

						if (e.cell[Pfmt].margin < indent) {
							e.cell[Pfmt].margin = indent;
						}
					}
				}

				// Paragraphs with neither pflag 1 nor 2 contribute their left indent plus any
				// negative first indent, for example 0 and -360 give -360.
				for (Pfmt = 0; Pfmt < e.TotalPfmts; Pfmt++) {
					if (False(e.PfmtId[Pfmt].pflags & 3)) {
						indent = e.PfmtId[Pfmt].LeftIndentTwips;
						if (e.PfmtId[Pfmt].FirstIndentTwips < 0) {
							indent += e.PfmtId[Pfmt].FirstIndentTwips;
						}

						if (indent < MaxNegIndent) {
							MaxNegIndent = indent;
						}
					}
				}

				// Rows with a nonzero AddedIndent, row flags 1 and 2 clear, and a first cell at
				// level 0 or below contribute -AddedIndent.
				for (Pfmt = 0; Pfmt < e.TotalTableRows; Pfmt++) {
					if (e.TableRow[Pfmt].InUse && e.TableRow[Pfmt].AddedIndent != 0 &&
						False(e.TableRow[Pfmt].flags & 3)) {
						cell = e.TableRow[Pfmt].FirstCell;
						if (e.cell[cell].level <= 0) {
							indent = -e.TableRow[Pfmt].AddedIndent;
							if (indent < MaxNegIndent) {
								MaxNegIndent = indent;
							}
						}
					}
				}

				if (False(rtf.flags2 & 1)) {
					for (Pfmt = 0; Pfmt < e.TotalParaFrames; Pfmt++) {
						if (False(e.ParaFrame[Pfmt].flags & 12) && e.ParaFrame[Pfmt].x < MaxNegIndent) {
							MaxNegIndent = e.ParaFrame[Pfmt].x;
						}
					}
				}

				// The shift is capped at the smallest section left margin minus a quarter inch, in
				// twips at 1440 per inch. For example, a 1.0-inch margin allows 1080, so 1500
				// becomes 1080.
				if (MaxNegIndent < 0) {
					MaxNegIndent = -MaxNegIndent;
					float minLeftMargin = e.TerSect[0].LeftMargin;
					for (Pfmt = 1; Pfmt < e.TotalSects; Pfmt++) {
						if (e.TerSect[Pfmt].LeftMargin < minLeftMargin) {
							minLeftMargin = e.TerSect[Pfmt].LeftMargin;
						}
					}

					minLeftMargin -= 0.25f;
					if (minLeftMargin < 0) minLeftMargin = 0;
					if (MaxNegIndent > (int)(minLeftMargin * 1440)) {
						MaxNegIndent = (int)(minLeftMargin * 1440);
					}

					// Paragraph indents grow by the shift while section margins shrink by it,
					// never below 0.
					for (Pfmt = 0; Pfmt < e.TotalPfmts; Pfmt++) {
						if (False(e.PfmtId[Pfmt].pflags & 3)) {
							e.PfmtId[Pfmt].LeftIndentTwips += MaxNegIndent;
							e.PfmtId[Pfmt].LeftIndent = TwipsToScrX(e.PfmtId[Pfmt].LeftIndentTwips);
						}
					}

					for (Pfmt = 0; Pfmt < e.TotalSects; Pfmt++) {
						e.TerSect[Pfmt].LeftMargin -= TwipsToInches(MaxNegIndent);
						if (e.TerSect[Pfmt].LeftMargin < 0) {
							e.TerSect[Pfmt].LeftMargin = 0;
						}
					}

					// Frames with flag 8 move by half the shift, other frames with flag 1 clear
					// move by all of it unless they have flag 16777216 with flags2 512, and moved
					// frames copy x into OrgX.
					for (Pfmt = 0; Pfmt < e.TotalParaFrames; Pfmt++) {
						bool SetOrgX = False(e.ParaFrame[Pfmt].flags & 1);
						if (SetOrgX && True(e.ParaFrame[Pfmt].flags & 16777216) && True(e.ParaFrame[Pfmt].flags2 & 512)) {
							SetOrgX = false;
						}

						if (True(e.ParaFrame[Pfmt].flags & 8)) {
							e.ParaFrame[Pfmt].x += MaxNegIndent / 2;
						} else if (SetOrgX) {
							e.ParaFrame[Pfmt].x += MaxNegIndent;
						}

						if (SetOrgX) {
							e.ParaFrame[Pfmt].OrgX = e.ParaFrame[Pfmt].x;
						}
					}

					// Unlike the loop above, this one starts at row 1, and each qualifying row's
					// indent absorbs the shift minus AddedIndent.
					for (Pfmt = 1; Pfmt < e.TotalTableRows; Pfmt++) {
						cell = e.TableRow[Pfmt].FirstCell;
						if (e.TableRow[Pfmt].InUse && e.cell[cell].InUse && e.cell[cell].level == 0) {
							e.TableRow[Pfmt].indent += (MaxNegIndent - e.TableRow[Pfmt].AddedIndent);
							e.TableRow[Pfmt].AddedIndent = 0;
						}
					}

					// For lines outside cells and frames, the tab stops of the line's paragraph
					// are copied, moved by the shift, and stored under new tab and paragraph ids.
					if (e.RtfInput < 2) {
						int pfmt;
						StrTab NewTabs;
						int TabId;
						StrPfmt pfmtstr;
						for (int Line = 0; Line < e.TotalLines; Line++) {
							if (!True(e.text[Line].cid) && !True(e.text[Line].fid)) {
								pfmt = e.text[Line].pfmt;
								TabId = e.PfmtId[pfmt].TabId;
								if (TabId != 0) {
									NewTabs = e.TerTab[TabId].Copy();
									for (Pfmt = 0; Pfmt < NewTabs.count; Pfmt++) {
										NewTabs.pos[Pfmt] += MaxNegIndent;
									}

									TabId = NewTabId(TabId, NewTabs);
									pfmtstr = e.PfmtId[e.text[Line].pfmt].Copy();
									pfmtstr.TabId = TabId;
									e.text[Line].pfmt = NewParaId2(e.text[Line].pfmt, pfmtstr);
								}
							}
						}
					}

					// RtfNegIndent keeps the applied shift in twips.
					e.RtfNegIndent = MaxNegIndent;
				}
			}
			return true;
		}

		/// <summary>
		/// Each in-use style with a positive RtfLs gets its list number converted by RtfLsToLsOr. A
		/// nonzero result is stored as a new bullet id with ParaFlags 8, and RtfLs is set to -1 so
		/// the style is not converted again.
		/// </summary>
		internal bool FixStyleList(ClsRtf rtf) {
			StrBlt NewBlt = new StrBlt();
			NewBlt = NewBlt.init();
			for (int StyleId = 0; StyleId < e.TotalSID; StyleId++) {
				if (e.StyleId[StyleId].InUse && e.StyleId[StyleId].RtfLs > 0) {
					int BltId = e.StyleId[StyleId].BltId;
					NewBlt = e.TerBlt[BltId];
					int ls;
					ls = e.StyleId[StyleId].RtfLs;
					NewBlt.ls = RtfLsToLsOr(rtf, ls);
					if (NewBlt.ls != 0) {
						e.StyleId[StyleId].BltId = NewBltId(0, NewBlt);
						e.StyleId[StyleId].ParaFlags |= 8;
						e.StyleId[StyleId].RtfLs = -1;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Formats 1 and 2 go to AlphaFormat and formats 3 and 4 to romanize, the second of each
		/// pair with false. Any other value gives decimal, for example 12 gives "12". True is
		/// always returned.
		/// </summary>
		internal bool FmtRtfFootnoteNbr(ClsRtf rtf, out string str, int nbr, int NumFmt) {
			str = "";
			if (NumFmt == 1) {
				str = AlphaFormat(nbr, true);
			} else if (NumFmt == 2) {
				str = AlphaFormat(nbr, false);
			} else if (NumFmt == 3) {
				str = romanize(nbr, true);
			} else if (NumFmt == 4) {
				str = romanize(nbr, false);
			} else {
				str = nbr.ToString();
			}
			return true;
		}

		/// <summary>
		/// Characters pushed back are read first, last pushed first out, then the file or the
		/// memory buffer. FilePos advances once for every character returned.
		/// </summary>
		internal bool GetRtfChar(ClsRtf rtf) {
			if (rtf.StackLen > 0) {
				rtf.StackLen--;
				rtf.CurChar = rtf.stack[rtf.StackLen];
				rtf.FilePos++;
				return true;
			}

			rtf.eof = false;
			if (rtf.iFile != null) {
				if (rtf.TextIndex < rtf.TextLen) {
					rtf.CurChar = rtf.text[rtf.TextIndex];
					rtf.TextIndex++;
					rtf.FilePos++;
					return true;
				}

				// The file is refilled 1000 bytes at a time, and each byte is widened to one char
				// in the range 0 to 255; a read of zero bytes sets eof.
				byte[] bfr = new byte[1000];
				int cnt;
				cnt = rtf.iFile.Read(bfr, 0, 1000);
				for (int i = 0; i < cnt; i++)
					rtf.text[i] = (char)bfr[i];

				rtf.TextLen = cnt;
				if (rtf.TextLen == 0) {
					rtf.eof = true;
					return false;
				}

				rtf.TextIndex = 0;
				rtf.CurChar = rtf.text[rtf.TextIndex];
				rtf.TextIndex++;
				rtf.FilePos++;
				return true;
			}

			// A negative BufLen disables the end check on the memory buffer.
			if (rtf.BufLen >= 0 && rtf.BufIndex >= rtf.BufLen) {
				rtf.eof = true;
				return false;
			}

			rtf.CurChar = rtf.buf[rtf.BufIndex];
			rtf.BufIndex++;
			rtf.FilePos++;
			return true;
		}
	}
}

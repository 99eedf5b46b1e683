/*
 * Converts buffered RTF text runs to Unicode, passes them to ImportRtfData, and resets or fills
 * character, paragraph, frame, table-width and paper-size state while an RTF stream is read.
 * Reader state lives in a tc.ClsRtf object whose group array is indexed by GroupLevel.
 * Document-wide tables (text lines, fonts, cells, table rows, paragraph frames) live on e.
 * SendRtfSpecChar flushes pending OutBuf text through SendRtfText before emitting its own
 * character. SendRtfText keeps the last buffered char when rtf.HasIncompleteAsianChar is set, a
 * flag that RtfTextToUnicode raises or clears on each call.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace SELVELOR
{
	internal partial class CRtfr:COp
	{
		/// <summary>
		/// Converts a string whose chars are single bytes to Unicode using the code page for the
		/// group's charset. Returns false with UniText equal to the input for charset 2, and false
		/// with UniText empty when any char exceeds 255. Otherwise returns whether
		/// MultiByteToWideChar reported success. HasIncompleteAsianChar is reset on every call.
		/// </summary>
		internal bool RtfTextToUnicode(tc.ClsRtf rtf, string text, out string UniText, ref tc.StrRtfGroup pGroup)
		{
			int CharSet;
			int CodePage = 0;
			int LastChar = 0;
			rtf.HasIncompleteAsianChar = false;
			
			// The double-byte charset is used only when a double-byte typeface is set and CharType
			// is 3; in all other cases the plain group charset applies.
			if ((pGroup.TypeFaceDB != null) && (pGroup.TypeFaceDB.Length > 0) && (pGroup.CharType == 3))
				CharSet = pGroup.CharSetDB;
			else 
				CharSet = pGroup.CharSet;
			UniText = "";

			// Charset 2 bypasses conversion entirely: the text is handed back as-is and false is
			// returned.
			if (CharSet == 2)
			{
				UniText = text;
				return false;
				
			}

			// IsMbcsCharSet fills CodePage and its bool result is ignored; for charset 77 the code
			// page is then overwritten with MAX_RTF_GROUPS.
			IsMbcsCharSet(CharSet, out CodePage);
			if (CharSet == 77)
				CodePage = MAX_RTF_GROUPS;
			int length = text.Length;
			byte[] MbcsText = new byte[length];
			int i;
			// Each char is narrowed to a byte. A char above 255 cannot be a raw byte, so
			// conversion stops and false is returned with UniText still empty.
			for (i = 0; i < length; i++)
			{
				if ((char) text[i] > 255)
					return false;
				MbcsText[i] = (byte) text[i];
			}
			// The last input byte is remembered so that a genuine trailing question mark can be
			// told apart from a substituted one below.
			if (length > 0)
				LastChar = (char) text[length - 1];
			bool retc = True(MultiByteToWideChar(CodePage, MbcsText, out UniText));
			// For these four charsets, a trailing NUL in the output, or a trailing '?' that
			// differs from the last input byte, is dropped and HasIncompleteAsianChar is set.
			// Example: bytes ending in 0x81 convert to text ending in '?'; since '?' is not 0x81,
			// the '?' is removed.
			if ((CharSet == 134) || (CharSet == 136) || (CharSet == 128) || (CharSet == 129))
			{
				if (UniText.Length > 0)
				{
					length = UniText.Length;
					int UniLastChar = UniText[length - 1];
					if (UniLastChar == 0)
					{
						UniText = UniText.Substring(0, length - 1);
						rtf.HasIncompleteAsianChar = true;
					}
					else if (UniText[length - 1] == '?')
					{
						if (UniLastChar != LastChar)
						{
							UniText = UniText.Substring(0, length - 1);
							rtf.HasIncompleteAsianChar = true;
						}
					}
				}
			}
			
			return retc;
		}

		/// <summary>
		/// Copies the current row, cell and last-cell ids from e, plus the open row/cell state,
		/// initial column and pasting column from rtf, into slot level of rtf.TblLevel. level must
		/// index an existing slot. Always returns true.
		/// </summary>
		internal bool SaveRtfLevelInfo(tc.ClsRtf rtf, int level)
		{
			rtf.TblLevel[level].CurRowId = e.RtfCurRowId;
			rtf.TblLevel[level].CurCellId = e.RtfCurCellId;
			rtf.TblLevel[level].LastCellX = e.RtfLastCellX;
			rtf.TblLevel[level].OpenRowId = rtf.OpenRowId;
			rtf.TblLevel[level].OpenCellId = rtf.OpenCellId;
			rtf.TblLevel[level].OpenLastCellX = rtf.OpenLastCellX;
			rtf.TblLevel[level].InitTblCol = rtf.InitTblCol;
			rtf.TblLevel[level].PastingColumn = rtf.PastingColumn;
			return true;
		}

		/// <summary>
		/// Scans forward from UndoBegRow for the first line whose cell id equals UndoEndCell. It
		/// then records an 'S' undo tagged with GrpUndoRef, from UndoBegRow/UndoBegCol to the last
		/// char of the line before the match. If no line matches, the scan stops at TotalLines and
		/// the range ends on the final line.
		/// </summary>
		internal bool SaveUndoRows(int UndoBegRow, int UndoBegCol, int UndoEndCell, int GrpUndoRef)
		{
			int UndoEndRow;
			for (UndoEndRow = UndoBegRow; UndoEndRow < e.TotalLines; UndoEndRow++)
			{
				if (e.text[UndoEndRow].cid == UndoEndCell)
					break;
			}
			// UndoEndCol holds a line index, the line just before the matching one, and its last
			// offset is taken as len - 1.
			int UndoEndCol = UndoEndRow - 1;
			e.UndoRef = GrpUndoRef;
			SaveUndo(UndoBegRow, UndoBegCol, UndoEndCol, (int) e.text[UndoEndCol].len - 1, 'S');
			
			return true;
		}

		/// <summary>
		/// Emits one char under a given charset without disturbing the group's charset state.
		/// Pending text is flushed first so that it converts under its own charset. All three
		/// charset fields are then set to CharSet, the char is appended and flushed alone, and the
		/// saved values are restored.
		/// </summary>
		internal bool SendRtfSpecChar(tc.ClsRtf rtf, char chr, int CharSet)
		{
			
			tc.StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			int PrevCharSet = 0;
			int PrevCharSetDB = 0;
			int PrevCharSetHi = 0;
			if (rtf.OutBufLen > 0)
				SendRtfText(rtf);
			PrevCharSet = group[GroupLevel].CharSet;
			PrevCharSetDB = group[GroupLevel].CharSetDB;
			PrevCharSetHi = group[GroupLevel].CharSetHi;
			group[GroupLevel].CharSet = CharSet;
			group[GroupLevel].CharSetDB = CharSet;
			group[GroupLevel].CharSetHi = CharSet;
			rtf.OutBuf = rtf.OutBuf + (new string(chr, 1));
			rtf.OutBufLen++;
			SendRtfText(rtf);
			group[GroupLevel].CharSet = PrevCharSet;
			group[GroupLevel].CharSetDB = PrevCharSetDB;
			group[GroupLevel].CharSetHi = PrevCharSetHi;
			return true;
		}

		/// <summary>
		/// Flushes rtf.OutBuf into the document via ImportRtfData and then resets the buffer.
		/// Returns true without importing when the buffer is empty, at group level 0, for field ids
		/// 6 or 2 while InitFieldId is positive, or when text is diverted to a font slot's form
		/// text.
		/// </summary>
		internal bool SendRtfText(tc.ClsRtf rtf)
		{
			bool retc;
			tc.StrRtfGroup group = rtf.group[rtf.GroupLevel];
			tc.StrRtfPict Pict = new tc.StrRtfPict();
			tc.StrRtfObject Obj =  new tc.StrRtfObject();
			if (rtf.OutBufLen == 0)
				return true;

			// Text at group level 0 is outside every group and is discarded.
			if (rtf.GroupLevel == 0)
			{
				rtf.OutBufLen = 0;
				rtf.OutBuf = "";
				return true;
			}
			// In XML mode the group takes the reader's current FieldId, so the field checks below
			// see it.
			if (rtf.InXml == true)
			{
				rtf.group[rtf.GroupLevel].FieldId = rtf.FieldId;
			}
			if (rtf.InitFieldId > 0)
			{
				int fid = rtf.group[rtf.GroupLevel].FieldId;
				if ((fid == 6) || (fid == 2))
				{
					rtf.OutBufLen = 0;
					rtf.OutBuf = "";
					return true;
				}
			}

			// Field id 6 text is accumulated into FieldName across calls and also goes on to
			// import; FieldName starts fresh only when it is null.
			if (rtf.group[rtf.GroupLevel].FieldId == 6)
			{
				// retrieve field name
				if (rtf.FieldName == null)
					rtf.FieldName = rtf.OutBuf;
				else
					rtf.FieldName = rtf.FieldName + rtf.OutBuf;
			}
			// With gflags bit 32 set, the method returns before the buffer is cleared, so OutBuf
			// keeps its text.
			if (True(rtf.group[rtf.GroupLevel].gflags & 32))
				return true;
			// When bit 32768 is set and rtf.pict names an in-use font slot whose style has bit
			// 128, the text is appended to that slot's form InitText instead of being imported.
			if (True(group.gflags & 32768))
			{
				if ((rtf.pict >= 0) && (rtf.pict < e.TotalFonts) && (e.TerFont[rtf.pict].InUse == true))
				{
					if (True(e.TerFont[rtf.pict].style & 128))
					{
						e.TerFont[rtf.pict].form.InitText = e.TerFont[rtf.pict].form.InitText + rtf.OutBuf;
						rtf.OutBufLen = 0;
						rtf.OutBuf = "";
						return true;
					}
				}
			}
			if (((rtf.group[rtf.GroupLevel].TypeFace == null) || (rtf.group[rtf.GroupLevel].TypeFace.Length == 0)))
				GetRtfDefaultFont(rtf);
			// A buffer holding only char 20 is imported with code 7 and the rtf object; any other
			// text is imported with code 4 as a string.
			if (rtf.OutBufLen == 1 && (rtf.OutBuf[0] == 20))
				retc = ImportRtfData(7, ref rtf.group[rtf.GroupLevel], rtf, Pict, Obj);
			else
				retc = ImportRtfData(4, ref rtf.group[rtf.GroupLevel], rtf.OutBuf, Pict, Obj);
			// PrevChar keeps the last buffered char before the buffer is reset.
			if (rtf.OutBufLen > 0)
				rtf.PrevChar = rtf.OutBuf[rtf.OutBufLen - 1];
			// After an incomplete double-byte char, only the last char of OutBuf is kept for the
			// next run. Example: a 5-char buffer becomes OutBuf.Substring(4), with length 1.
			if ((rtf.HasIncompleteAsianChar == true) && (rtf.OutBufLen > 0))
			{
				rtf.OutBuf = rtf.OutBuf.Substring(rtf.OutBufLen - 1);
				rtf.OutBufLen = rtf.OutBuf.Length;
				rtf.HasIncompleteAsianChar = false;
			}
			else
			{
				rtf.OutBuf = "";
				rtf.OutBufLen = 0;
			}
			// After any import, the buffer is marked non-Unicode and bit 32 of flags, bit 2 of
			// flags1 and bit 1024 of flags2 are set.
			rtf.OutBufHasUnicode = false;
			rtf.flags |= 32;
			rtf.flags1 |= 2;
			rtf.flags2 |= 1024;
			return retc;
		}

		/// <summary>
		/// Resolves a table row's preferred width into cell widths. With flag 33554432, PrefWidth
		/// is scaled as a share of 5000 of the usable page or column width. Cells with width type 2
		/// then take their share of FixWidth, and the remaining flexible cells are stretched,
		/// shrunk or evenly split to fill PrefWidth.
		/// </summary>
		internal bool SetRowPrefWidth(tc.ClsRtf rtf, int row)
		{
			int Cell, Cell2;
			int i;
			int TableWidth = 0;
			int TableWidth2 = 0;
			int NumFlexCell = 0;
			bool IsPctUnit = false;

			if (True(e.TableRow[row].flags & 33554432))
			{
				Cell = e.TableRow[row].FirstCell;
				// For a row whose first cell has a nonzero level, conversion is skipped: PrefWidth
				// is cleared, FixWidth becomes -FixWidth*50, flag 1048576 is set and the table is
				// marked for reformat.
				if (e.cell[Cell].level != 0)
				{
					e.TableRow[row].PrefWidth = 0;
					e.TableRow[row].FixWidth = -e.TableRow[row].FixWidth * 50;
					e.TableRow[row].flags |= 1048576;
					e.ReformatTable = true;
					return true;
				}
				int InchWidth = 0;
				// Usable width is the paper width (the larger side when not portrait) minus both
				// side margins. With more than one column, the gaps are removed and the rest is
				// split. Example: 8.5in minus two 1in margins is 6.5in; two columns with 0.5in
				// spacing give 3in each.
				float PageWidth = rtf.sect.PprWidth;
				if (rtf.sect.IsPortrait == false)
					PageWidth = System.Math.Max(rtf.sect.PprWidth, rtf.sect.PprHeight);
				PageWidth = PageWidth - rtf.sect.LeftMargin - rtf.sect.RightMargin;
				if (rtf.sect.columns > 1)
					PageWidth = (PageWidth - ((rtf.sect.columns - 1) * rtf.sect.ColumnSpace)) / rtf.sect.columns;
				InchWidth = (int) InchesToTwips(PageWidth);
				// 6.5in is 9360 twips, so a PrefWidth of 2500 gives MulDiv(9360, 2500, 5000) =
				// 4680 for both FixWidth and PrefWidth.
				e.TableRow[row].FixWidth = e.TableRow[row].PrefWidth = MulDiv(InchWidth, e.TableRow[row].PrefWidth, 5000);
				tc.ResetUintFlag(ref e.TableRow[row].flags, 33554432);
				e.TableRow[row].flags |= 2097152;
				
			}
			if (False(e.TableRow[row].flags & 2097152))
				e.TableRow[row].FixWidth = e.TableRow[row].PrefWidth = 0;
			Cell = Cell2 = e.TableRow[row].FirstCell;
			// Rows without flag 2097152, or with a zero PrefWidth, get no distribution. Only under
			// flag 134217728 is each cell raised to at least twice its margin plus 60.
			if (False(e.TableRow[row].flags & 2097152) || e.TableRow[row].PrefWidth == 0)
			{
				if (True(e.TableRow[row].flags & 134217728))
				{
					for (i = Cell; i > 0; i = e.cell[i].NextCell)
					{
						if (e.cell[i].width < 2 * e.cell[i].margin + 15 * 4)
							e.cell[i].width = 2 * e.cell[i].margin + 15 * 4;
					}
				}
				return true;
			}

			/* First Determine Total specified cell widths */
			int PrevLen = 0;
			// IsPctUnit stays true only if every visited cell has width type 3.
			IsPctUnit = true;
			for (i = Cell; i > 0; i = e.cell[i].NextCell)
			{
				if (e.CellAux[i].clftsWidth != 3)
					IsPctUnit = false;
				// A type 2 cell with positive clwWidth takes clwWidth/5000 of FixWidth into
				// TableWidth. Every other cell is flexible: its width adds to TableWidth2, and
				// Cell2 ends as the last flexible cell.
				if ((e.CellAux[i].clftsWidth == 2) && (e.CellAux[i].clwWidth > 0))
				{
					e.cell[i].width = MulDiv(e.TableRow[row].FixWidth, e.CellAux[i].clwWidth, 5000);
					TableWidth += e.cell[i].width;
					PrevLen += e.CellAux[i].clwWidth;
				}
				else
				{
					TableWidth2 += e.cell[i].width;
					Cell2 = i;
					NumFlexCell++;
				}
				// The walk stops at RtfLastCellX and cuts the cell chain there by setting NextCell
				// to -1.
				if (i == e.RtfLastCellX)
				{
					e.cell[i].NextCell = -1;
					break;
				}
			}
			// Shares totalling more than 5000 are scaled down proportionally. Example: shares 3000
			// and 3000 give PrevLen 6000, so each width is multiplied by 5000/6000.
			if (PrevLen > 5000)
			{
				TableWidth = 0;
				for (i = Cell; i > 0; i = e.cell[i].NextCell)
				{
					if ((e.CellAux[i].clftsWidth == 2) && (e.CellAux[i].clwWidth > 0))
					{
						e.cell[i].width = MulDiv(e.cell[i].width, 5000, PrevLen);
						TableWidth += e.cell[i].width;
					}
				}
			}

			if (TableWidth2 > 0)
			{
				// Flexible widths are left alone only when all cells are type 3 and their sum fits
				// within PrefWidth.
				if ((TableWidth2 < 0 || TableWidth2 > e.TableRow[row].PrefWidth || IsPctUnit == false))
				{
					// Adjust is the gap to PrefWidth, spread over flexible cells in proportion to
					// width; the last flexible cell takes the remainder. Example: PrefWidth 9000,
					// fixed 2000, flexible 1000 and 3000 give Adjust 3000. The first cell gains
					// 750 and becomes 1750; the last gains 2250 and becomes 5250.
					int Adjust = e.TableRow[row].PrefWidth - TableWidth - TableWidth2;
					if (Adjust == 0)
						return true;
					int CellUsed = 0;
					for (i = Cell; i > 0; i = e.cell[i].NextCell)
					{
						if ((e.CellAux[i].clftsWidth != 2) || (e.CellAux[i].clwWidth <= 0))
						{
							if ((i == Cell2) || (e.cell[i].NextCell <= 0))
								e.cell[i].width = e.cell[i].width + (Adjust - CellUsed);
							else
							{
								int AdjustCell = MulDiv(Adjust, e.cell[i].width, TableWidth2);
								e.cell[i].width = e.cell[i].width + AdjustCell;
								CellUsed = CellUsed + AdjustCell;
							}
						}
					}
				}
				return true;
			}
			int AverageWidth;
			// When flexible cells exist but their widths sum to zero, each gets PrefWidth divided
			// by NumFlexCell, e.g. 9000 over 3 cells is 3000 each. The walk ends at Cell2.
			if (NumFlexCell > 0)
			{
				for (Cell = Cell; Cell> 0; Cell = e.cell[Cell].NextCell)
				{
					if ((e.CellAux[Cell].clftsWidth != 2) || (e.CellAux[Cell].clwWidth <= 0))
					{
						AverageWidth = e.TableRow[row].PrefWidth / NumFlexCell;
						e.cell[Cell].width = AverageWidth;
						if (Cell2 == Cell)
							break;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Classifies rtf.PaperWidth and PaperHeight and stores the PaperKind in e.PprKind.
		/// SetRtfPaperSize always returns true, so this method does too.
		/// </summary>
		internal bool SetRtfDocPaperSize(tc.ClsRtf rtf)
		{
			PaperKind PprKind;
			bool retc = SetRtfPaperSize(rtf, rtf.PaperWidth, rtf.PaperHeight, out PprKind);
			e.PprKind = PprKind;
			return retc;
		}

		/// <summary>
		/// Resets the current group's character formatting to defaults. Text color comes from font
		/// 0, with black mapped to CLR_AUTO when RtfInput is below 2. Pattern colors follow the
		/// reset text and background colors. Both masks end at 0x7fffffff, with every bit except
		/// the sign bit set.
		/// </summary>
		internal bool SetRtfFontDefault(tc.ClsRtf rtf, tc.StrRtfGroup[] group)
		{
			int GroupLevel = rtf.GroupLevel;
			group[GroupLevel].CharMask = 0;
			group[GroupLevel].StyleMask = 0;
			group[GroupLevel].TypeFace = "";
			group[GroupLevel].TypeFaceDB = "";
			group[GroupLevel].TypeFaceHi = "";
			group[GroupLevel].TypeFaceCs = "";
			group[GroupLevel].PointSize2 = 0;
			group[GroupLevel].TextColor = e.TerFont[0].TextColor;
			if ((e.RtfInput < 2) && (group[GroupLevel].TextColor == Color.Black))
				group[GroupLevel].TextColor = tc.CLR_AUTO;
			group[GroupLevel].TextBkColor =     tc.CLR_WHITE;
			group[GroupLevel].UlineColor = tc.CLR_AUTO;
			// Only the FNOTEALL bits of style survive the reset.
			group[GroupLevel].style = group[GroupLevel].style & FNOTEALL;
			group[GroupLevel].StyleOff = 0;
			group[GroupLevel].CharStyId = 1;
			group[GroupLevel].CharSet = 1;
			group[GroupLevel].CharType = 0;
			group[GroupLevel].TypeFaceDB = "";
			group[GroupLevel].FontFamilyDB = "";
			group[GroupLevel].CharSetDB = 0;
			group[GroupLevel].TypeFaceHi = "";
			group[GroupLevel].FontFamilyHi = "";
			group[GroupLevel].CharSetHi = 0;
			// AuxId is kept for groups whose field id is 2.
			if (group[GroupLevel].FieldId != 2)
				group[GroupLevel].AuxId = 0;
			group[GroupLevel].lang = rtf.lang;
			group[GroupLevel].offset = 0;
			group[GroupLevel].expand = 0;
			group[GroupLevel].CharScaleX = 0;
			group[GroupLevel].rtlch = false;
			group[GroupLevel].CharFlow = 0;
			// Clearing RtfUsesCharFlow changes editor-wide state on e, not only this group.
			e.RtfUsesCharFlow = false;
			group[GroupLevel].caps = false;
			tc.ResetUintFlag(ref group[GroupLevel].gflags, 4096);
			group[GroupLevel].CharBkPat = 0;
			group[GroupLevel].CharPatFC = group[GroupLevel].TextColor;
			group[GroupLevel].CharPatBC = group[GroupLevel].TextBkColor;
			// Revision marks are cleared when RtfInput is below 2, change tracking is off, or
			// TerFlags8 bit 67108864 is set; in every other case they carry over.
			if (e.RtfInput < 2 || e.TrackChanges == false || True(e.TerFlags8 & 67108864))
			{
				group[GroupLevel].revised = false;
				group[GroupLevel].deleted = false;
				group[GroupLevel].FontChanged = false;
			}
			group[GroupLevel].StyleMask = (int) 0x7fffffff;
			group[GroupLevel].CharMask = (int) 0x7fffffff;
			return true;
		}

		/// <summary>
		/// Gives a line footnote character styling when the font of its last char lacks the
		/// FNOTEALL bits. That font id is run through SetTerCharStyle(1024, true, false) via
		/// InputFontId, and the resulting id is written to every char and saved as
		/// FootnoteRestFont. An empty line returns at once, leaving EndnoteMarker untouched;
		/// otherwise the format is closed and the marker cleared.
		/// </summary>
		internal bool SetRtfFootnote(ref tc.StrRtfGroup pGroup, int line)
		{
			if (e.text[line].len == 0)
				return true;
			int i;

			int length = (int) e.text[line].len;
			ushort[] fmt = this.OpenCfmt(line);
			int fmtid = (int) fmt[length - 1];
			if (False(e.TerFont[fmtid].style & FNOTEALL))
			{
				e.InputFontId = fmtid;
				e.HilightType = 0;
				e.SetTerCharStyle(1024, true, false);
				for (i = 0; i < length; i++)
					fmt[i] = (ushort) e.InputFontId;
				e.FootnoteRestFont = e.InputFontId;
				// InputFontId goes back to -1 once the style has been applied.
				e.InputFontId = -1;
				if (pGroup.EndnoteMarker != null && pGroup.EndnoteMarker.Length > 0)
				{
					int markerLen = pGroup.EndnoteMarker.Length;
					// After LineAlloc grows the line by the marker length, the text and format
					// arrays are fetched again. The first markerLen chars are then overwritten
					// with the marker in FootnoteRestFont.
					LineAlloc(line, (int) e.text[line].len, markerLen);
					char[] txt = e.text[line].txt;
					fmt = OpenCfmt(line);
					for (i = 0; i < markerLen; i++)
					{
						txt[i] = (char) pGroup.EndnoteMarker[i];
						fmt[i] = (ushort) e.FootnoteRestFont;
					}
				}

			}
			this.CloseCfmt(line);
			pGroup.EndnoteMarker = "";
			return true;
		}

		/// <summary>
		/// Works on the current frame e.RtfParaFID. A width or height within ±1 becomes 0,
		/// MinHeight follows height, and flags2 bits 4 and 8 are set or cleared to match FlipH and
		/// FlipV.
		/// </summary>
		internal bool SetRtfLineOrient(tc.ClsRtf rtf, bool FlipH, bool FlipV)
		{
			if (Math.Abs(e.ParaFrame[e.RtfParaFID].width) <= 1)
				e.ParaFrame[e.RtfParaFID].width = 0;
			if (Math.Abs(e.ParaFrame[e.RtfParaFID].height) <= 1)
				e.ParaFrame[e.RtfParaFID].height = 0;
			e.ParaFrame[e.RtfParaFID].MinHeight = e.ParaFrame[e.RtfParaFID].height;
			if (FlipH)
			{
				e.ParaFrame[e.RtfParaFID].flags2 |= 4;
			}
			else
			{
				tc.ResetUintFlag(ref e.ParaFrame[e.RtfParaFID].flags2, 4);
			}
			if (FlipV)
			{
				e.ParaFrame[e.RtfParaFID].flags2 |= 8;
			}
			else
			{
				tc.ResetUintFlag(ref e.ParaFrame[e.RtfParaFID].flags2, 8);
			}
			return true;
		}

		/// <summary>
		/// Matches width and height against Letter, Legal, A4, Tabloid and #10 envelope sizes in
		/// either orientation, within 9 units. Example: 11905 x 16840 is A4, since the differences
		/// are 4 and 6. Any other positive size yields Custom and sets rtf.ApplyPaperSize; a
		/// non-positive size leaves PprKind 0. Always returns true.
		/// </summary>
		internal bool SetRtfPaperSize(tc.ClsRtf rtf, int width, int height, out PaperKind PprKind)
		{
			PprKind = 0;
			if (Math.Abs(width - (12240)) < 10 && Math.Abs(height - (15840)) < 10)
			{
				PprKind = PaperKind.Letter;
			}
			else if (Math.Abs(width - (15840)) < 10 && Math.Abs(height - (12240)) < 10)
			{
				PprKind = PaperKind.Letter;
			}

			else if (Math.Abs(width - (12240)) < 10 && Math.Abs(height - (20160)) < 10)
			{
				PprKind = PaperKind.Legal;
			}
			else if (Math.Abs(width - (20160)) < 10 && Math.Abs(height - (12240)) < 10)
			{
				PprKind = PaperKind.Legal;
			}
			else if (Math.Abs(width - (11909)) < 10 && Math.Abs(height - (16834)) < 10)
			{
				PprKind = PaperKind.A4;
			}
			else if (Math.Abs(width - (16834)) < 10 && Math.Abs(height - (11909)) < 10)
			{
				PprKind = PaperKind.A4;
			}
			else if (Math.Abs(width - (24480)) < 10 && Math.Abs(height - (15840)) < 10)
			{
				PprKind = PaperKind.Tabloid;
			}
			else if (Math.Abs(width - (15840)) < 10 && Math.Abs(height - (24480)) < 10)
			{
				PprKind = PaperKind.Tabloid;
			}
			else if (Math.Abs(width - (5940)) < 10 && Math.Abs(height - (13680)) < 10)
			{
				PprKind = PaperKind.Number10Envelope;
			}
			else if (Math.Abs(width - (13680)) < 10 && Math.Abs(height - (5940)) < 10)
			{
				PprKind = PaperKind.Number10Envelope;
			}
			else if (width > 0 && height > 0)
			{
				PprKind = PaperKind.Custom;
				rtf.ApplyPaperSize = true;
			}

			return true;
		}

		/// <summary>
		/// Border types 0, 1, 2 and 3 set flag bits 16, 32, 64 and 128; type 12 sets all four (240)
		/// and type 18 sets 65536. Other types change nothing, and bits are only added, never
		/// cleared.
		/// </summary>
		internal bool SetRtfParaBorders(ref tc.StrRtfGroup group, int BorderType)
		{
			if (BorderType == 12)
				group.flags |= 240;
			if (BorderType == 2)
				group.flags |= 64;
			if (BorderType == 3)
				group.flags |= 128;
			if (BorderType == 0)
				group.flags |= 16;
			if (BorderType == 1)
				group.flags |= 32;
			if (BorderType == 18)
				group.flags |= 65536;
			return true;
		}

		/// <summary>
		/// Resets the current group's paragraph formatting to defaults. Table membership is dropped
		/// unless a cell is initially open, the style has FNOTEALL bits, or gflags bit 524288 is
		/// set. The paragraph style and level are kept for groups with FNOTEALL style bits.
		/// </summary>
		internal bool SetRtfParaDefault(tc.ClsRtf rtf, tc.StrRtfGroup[] group)
		{
			int GroupLevel = rtf.GroupLevel;
			bool ElementDef = True(group[GroupLevel].style & FNOTEALL);
			if (rtf.InitialCell == 0 && !ElementDef && False(group[GroupLevel].gflags & 524288))
				group[GroupLevel].InTable = false;
			if (!group[GroupLevel].InTable)
				rtf.CellFlow = 0;
			group[GroupLevel].ParaMask = 0;
			group[GroupLevel].LeftIndent = 0;
			group[GroupLevel].RightIndent = 0;
			group[GroupLevel].LeftIndentFlow = 0;
			group[GroupLevel].RightIndentFlow = 0;
			group[GroupLevel].FirstIndent = 0;
			// flags restarts from e.RtfInHdrFtr rather than from zero.
			group[GroupLevel].flags = e.RtfInHdrFtr;
			group[GroupLevel].ParaBorderColor = tc.CLR_AUTO;
			group[GroupLevel].flow = 0;
			group[GroupLevel].tab.count = 0;
			group[GroupLevel].BorderMargin = 0;
			group[GroupLevel].ParShading = 0;
			group[GroupLevel].CellShading = 0;
			group[GroupLevel].CellPatBC = tc.CLR_WHITE;
			group[GroupLevel].CellPatFC = Color.Black;
			group[GroupLevel].CellBorderType = 8;
			group[GroupLevel].CellColSpan = 1;
			group[GroupLevel].SpaceBefore = 0;
			group[GroupLevel].SpaceAfter = 0;
			group[GroupLevel].SpaceBetween = 0;
			group[GroupLevel].LineSpacing = 0;
			group[GroupLevel].ParaBkColor = tc.CLR_WHITE;
			group[GroupLevel].RtfLs = 0;
			group[GroupLevel].ListLvl = 0;
			group[GroupLevel].OutlineLevel = -1;
			if (!ElementDef)
				group[GroupLevel].ParaStyId = 0;
			// level returns to RtfInitLevel only when rtf.flags1 bit 128 is clear.
			if (False(rtf.flags1 & 128) && !ElementDef)
				group[GroupLevel].level = e.RtfInitLevel;
			int z0 = PFLAG_STYLES;
			// The PFLAG_STYLES bits are cleared from pflags; the True() result is discarded.
			True(group[GroupLevel].pflags &= ~z0);
			if (rtf.SetWidowOrphan == true)
				group[GroupLevel].pflags |= 32;
      
			// Frame info is reset only when no initial frame exists and gflags bits 33554436 are
			// clear. The previous line must also be absent, outside a cell, or satisfy LineInfo
			// bit 32.
			if (rtf.InitialParaFID == 0 && False(group[GroupLevel].gflags & 33554436) && !ElementDef)
			{
				if (e.CurLine <= 0 || ((int) e.text[e.CurLine - 1].cid) <= 0 || LineInfo(e.CurLine - 1, 32) == true)
				{
					group[GroupLevel].ParaFrameInfo = new tc.StrRtfParaFrameInfo();
					group[GroupLevel].FrmFlags = 0;
					group[GroupLevel].TextBoxMargin = 0;
					group[GroupLevel].TextBoxTopMarg = 0;
					group[GroupLevel].TextBoxBotMarg = 0;
					group[GroupLevel].ParaFID = 0;
					group[GroupLevel].TextAngle = 0;
					tc.ResetUintFlag(ref group[GroupLevel].gflags, 192);
				}
			}
			int b;
			// All 21 border slots get width 0 and CLR_AUTO, so BorderWidth and BorderColor need at
			// least 21 entries.
			for (b = 0; b < 21; b++)
			{
				group[GroupLevel].BorderWidth[b] = 0;
				group[GroupLevel].BorderColor[b] = tc.CLR_AUTO;
			}
			if (e.RtfInput < 2 || e.TrackChanges == false)
				group[GroupLevel].ParaChanged = false;
			return true;
		}

		/// <summary>
		/// Chooses the paragraph frame for the current paragraph and stores its slot in
		/// group.ParaFID and e.RtfParaFID. Unless gflags2 bit 1 is set, shape wrap types become
		/// frame flags and the frame position and width are computed against the page. A slot comes
		/// from GetParaFrameSlot when frame flag 2 is set and no frame is current.
		/// </summary>
		internal bool SetRtfParaFID(int line, ref tc.StrRtfGroup group)
		{
			int XOrg = 0;
			bool XOrgFound = false;
			tc.ClsRtf rtf = group.rtf;
			// rtf.flags2 bit 128 is cleared here and set again only after a new slot is filled, so
			// callers can tell whether this call created a frame.
			tc.ResetUintFlag(ref rtf.flags2, 128);
			if ((group.gflags2 & 1) == 0)
			{
				if (True(group.gflags & 256) || True(group.gflags & 8388608))
				{
					
					// Wrap type 1 adds frame flag 8192. Type 3, and type 5 except for shape type
					// 202, add 16384; other types clear the DSEG_CLOSE bits.
					if (group.shape.WrapType == 1)
						group.FrmFlags |= 8192;
					else if (group.shape.WrapType == 3)
						group.FrmFlags |= 16384;
					else if (group.shape.WrapType == 5 && group.shape.type != 202)		
						group.FrmFlags |= 16384;
					else
						tc.ResetUintFlag(ref group.FrmFlags, DSEG_CLOSE);
					// For wrap types 3 and 5 on non-object frames, gflags bit 1 and frame flags
					// 128 and 131072 are set, and a ZOrder of 0 becomes -1 in both shape and frame
					// info.
					if (group.shape.WrapType == 3 || group.shape.WrapType == 5)
					{
						if (False(group.FrmFlags & PARA_FRAME_OBJECT))
						{
							group.gflags |= 1;
							group.FrmFlags |= 128;
							group.FrmFlags |= 131072;
							if (group.shape.WrapType == 3 || 
								group.shape.WrapType == 5)
							{
								if (group.shape.ZOrder == 0)
									group.ParaFrameInfo.ZOrder = group.shape.ZOrder = -1;
							}
						}
					}
					group.FrmFlags |= 2;
					// With gflags bit 8388608 the frame info is rebuilt from the shape, and shape
					// x is also written into the HPageGroup group's frame info, which the
					// left-align step reads.
					if (True(group.gflags & 8388608))
					{
						group.ParaFrameInfo = new tc.StrRtfParaFrameInfo();
						group.ParaFrameInfo.x = group.shape.x;
						int chrID = group.HPageGroup;
						rtf.group[chrID].ParaFrameInfo.x = group.shape.x;
						group.ParaFrameInfo.y = group.shape.y;
						group.ParaFrameInfo.width = group.shape.width;
						group.ParaFrameInfo.height = group.shape.height;
						group.ParaFrameInfo.ZOrder = group.shape.ZOrder;
						group.ParaFrameInfo.DistFromTextLeft = group.shape.DistFromTextLeft;
						group.ParaFrameInfo.DistFromTextRight = group.shape.DistFromTextRight;
					}
				}
				else if (True(group.FrmFlags & PARA_FRAME_OBJECT) == true)
					group.FrmFlags |= 16384;
				
				if (True(group.FrmFlags & 2) && e.RtfParaFID == 0)
				{
					rtf.flags |= 4096;
				}

				tc.StrRtfParaFrameInfo ParaFrameInfo = group.ParaFrameInfo;
				if (True(group.FrmFlags & 2) && False(group.gflags & 1))
				{
					// adjust parameters
					float refwidth = rtf.sect.PprWidth;
					if (rtf.sect.IsPortrait == false)
						refwidth = System.Math.Max(rtf.sect.PprWidth, rtf.sect.PprHeight);
					refwidth = refwidth - rtf.sect.LeftMargin - rtf.sect.RightMargin;
					int InchWidth = (int) InchesToTwips(refwidth);
					// For left alignment, x becomes the HPageGroup group's x minus the left
					// margin, and that group's x is kept as OrgX. Example: x 2880 with a 1in
					// margin gives 1440.
					if (True(group.FrmFlags & 1) || 	// align left
						True(group.shape.FrmFlags & 1)) 
					{
						// align left
						if (True(group.shape.FrmFlags & 1))
							group.FrmFlags |= 1;
						int i = rtf.GroupLevel;
						int chrID = rtf.group[i].HPageGroup;
						XOrg = rtf.group[chrID].ParaFrameInfo.x;
						XOrgFound = true;
						ParaFrameInfo.x = rtf.group[chrID].ParaFrameInfo.x - (int) InchesToTwips(rtf.sect.LeftMargin);
					}
					// A zero width without flag 256 becomes the full usable width for flags 12,
					// otherwise the usable width plus the right margin minus x. Any width under
					// 360 is raised to 360, and flag 16 marks it.
					if (ParaFrameInfo.width == 0 && False(group.FrmFlags & 256))
					{
						if (True(group.FrmFlags & 12))
							ParaFrameInfo.width = InchWidth;
						else
							ParaFrameInfo.width = InchWidth + (int) InchesToTwips(rtf.sect.RightMargin) - ParaFrameInfo.x;
						if (ParaFrameInfo.width < 360)
							ParaFrameInfo.width = 360;
						group.FrmFlags |= 16;
					}
					
					if (True(group.FrmFlags & 12)) // align center or right
					{
						// Example: InchWidth 9360 and width 3000 give x 6360, halved to 3180 with
						// flag 8. A non-positive width puts x at InchWidth.
						ParaFrameInfo.x = InchWidth - ParaFrameInfo.width;
						if (ParaFrameInfo.width <= 0)
							ParaFrameInfo.x = InchWidth;
						if (True(group.FrmFlags & 8))
							ParaFrameInfo.x = ParaFrameInfo.x / 2;
					}
				}
				// A frame that differs from the current one, or rtf.flags bit 64, becomes current
				// only when no initial frame exists or this is the first line. The old info moves
				// to PrevRtfParaFrameInfo and bit 64 is cleared.
				if (IsSameRtfParaFrame(ParaFrameInfo, e.RtfParaFrameInfo) == false || True(rtf.flags & 64))
				{
					if (rtf.InitialParaFID == 0 || line == rtf.FirstLine)
					{
						e.RtfParaFID = 0;
						rtf.InitialParaFID = 0;
						e.PrevRtfParaFrameInfo = e.RtfParaFrameInfo;
						e.RtfParaFrameInfo = ParaFrameInfo;
						rtf.flags = tc.ResetUintFlag(ref rtf.flags, 64);
					}
				}
				if (False(group.FrmFlags & 2))
					e.RtfParaFID = 0;
				if (False(e.RtfParaFID) && True(group.FrmFlags & 2))
				{
					// A slot number of 0 or less leaves the paragraph unframed.
					if (((e.RtfParaFID = GetParaFrameSlot()) > 0))
					{
						e.ParaFrame[e.RtfParaFID].InUse = true;
						e.ParaFrame[e.RtfParaFID].x = e.RtfParaFrameInfo.x;
						e.ParaFrame[e.RtfParaFID].OrgX = (XOrgFound == true) ? XOrg : e.RtfParaFrameInfo.x;
						e.ParaFrame[e.RtfParaFID].GroupX = e.RtfParaFrameInfo.x;
						e.ParaFrame[e.RtfParaFID].ParaY = e.RtfParaFrameInfo.y;
						e.ParaFrame[e.RtfParaFID].GroupY = e.RtfParaFrameInfo.y;
						e.ParaFrame[e.RtfParaFID].OrgY = e.RtfParaFrameInfo.y;
						e.ParaFrame[e.RtfParaFID].width = e.RtfParaFrameInfo.width;
						e.ParaFrame[e.RtfParaFID].height = e.RtfParaFrameInfo.height;
						e.ParaFrame[e.RtfParaFID].MinHeight = e.RtfParaFrameInfo.height;
						e.ParaFrame[e.RtfParaFID].ZOrder = e.RtfParaFrameInfo.ZOrder;
						e.ParaFrame[e.RtfParaFID].DistFromTextLeft = e.RtfParaFrameInfo.DistFromTextLeft;
						e.ParaFrame[e.RtfParaFID].DistFromTextRight = e.RtfParaFrameInfo.DistFromTextRight;
						e.ParaFrame[e.RtfParaFID].BackColor = Color.White;
						e.ParaFrame[e.RtfParaFID].flags = group.FrmFlags;
						e.ParaFrame[e.RtfParaFID].flags2 = group.FrmFlags2;
						e.ParaFrame[e.RtfParaFID].TextLine = line;
						e.ParaFrame[e.RtfParaFID].LineColor = System.Drawing.Color.Black;
						e.ParaFrame[e.RtfParaFID].TextAngle = group.TextAngle;
						// Groups with gflags bit 1 or 8388608 take text-box margins (-1 meaning 0)
						// only under frame flag 128, otherwise zero margins; other groups use
						// BorderMargin.
						if (True(group.gflags & 8388609))
						{
							if (True(e.ParaFrame[e.RtfParaFID].flags & 128))
							{
								e.ParaFrame[e.RtfParaFID].margin = (group.TextBoxMargin == -1) ? 0 : group.TextBoxMargin;
								e.ParaFrame[e.RtfParaFID].TopMarg = (group.TextBoxTopMarg == -1) ? 0 : group.TextBoxTopMarg;
								e.ParaFrame[e.RtfParaFID].BotMarg = (group.TextBoxBotMarg == -1) ? 0 : group.TextBoxBotMarg;
							}
							else
							{
								e.ParaFrame[e.RtfParaFID].margin = 0;
								e.ParaFrame[e.RtfParaFID].TopMarg = 0;
								e.ParaFrame[e.RtfParaFID].BotMarg = 0;
							}
						}
						else
							e.ParaFrame[e.RtfParaFID].margin = group.BorderMargin;
						if (True(group.gflags & 8388608))
						{
							e.ParaFrame[e.RtfParaFID].flags |= group.shape.FrmFlags;
							e.ParaFrame[e.RtfParaFID].flags2 |= group.shape.FrmFlags2;
							e.ParaFrame[e.RtfParaFID].LineWdth = group.shape.LineWdth;
							e.ParaFrame[e.RtfParaFID].LineColor = group.shape.LineColor;
							e.ParaFrame[e.RtfParaFID].BackColor = group.shape.BackColor;
							e.ParaFrame[e.RtfParaFID].FillPattern = group.shape.FillPattern;
						}
						rtf.flags2 |= 128;
					}
				}
			}
			group.ParaFID = e.RtfParaFID;
			// Inside a cell, if the previous line is in a cell, unframed, non-empty and does not
			// start with char 18, a frame whose pict is 0 is dropped.
			if (e.RtfCurCellId > 0)
			{
				bool bbind = false;
				if (line > 0 && e.text[line - 1].cid > 0 && e.text[line - 1].fid == 0 &&
					e.text[line - 1].len > 0 && e.text[line - 1].txt[0] != 18)
					bbind = true;
				if (bbind && e.ParaFrame[e.RtfParaFID].pict == 0)
					group.ParaFID = e.RtfParaFID = 0;
			}
			
			// pflags bit 64 drops the frame regardless of earlier choices.
			if (e.RtfParaFID > 0 && True(group.pflags & 64))
			{
				group.ParaFID = e.RtfParaFID = 0;
			}
			
			return true;
            
		}
	}
}

/*
 * Builds the editor's internal objects from RTF input that is already split into words. Picture
 * groups become entries in the control's TerFont table, and shapes become paragraph frames linked
 * to those entries. Table groups set the nesting level, and each new row is copied from the row
 * before it, cell by cell. Comment groups are turned into story slots. Text words are gathered in
 * rtf.OutBuf and handed to SendRtfText in chunks. All methods change the shared state of the
 * control held in e, together with the ClsRtf reader state passed in, so the results depend on the
 * order in which the parser calls them.
 */
using System;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;


namespace SELVELOR
{
    // Control (Editor) RTF class
	internal partial class CRtfr : COp
	{
		internal CRtfr(PDFTextControl Tern) : base(Tern)
		{
			// Every method below reads and writes the control through e: its TerFont picture
			// table, ParaFrame frames, TableRow and cell lists, text lines and undo records.
			e = Tern;
		}

		//-----------------------------------------------------------------------------
		// Function: ApplyPictureBrightnessContrast
		// Sets the watermark brightness/contrast attributes
		//-----------------------------------------------------------------------------
		internal bool ApplyPictureBrightnessContrast(int pict, int bright, int contrast)
		{
			// Each call disposes both the watermark ImageAttributes and the picture's own
			// ImageAttributes, then replaces them, so the two always end up holding the same
			// matrix.
			if (e.WmImageAttr != null)
				{
					e.WmImageAttr.Dispose();
				}
			e.WmImageAttr = new System.Drawing.Imaging.ImageAttributes();

			if (e.TerFont[pict].ImageAttr != null)
				{
					e.TerFont[pict].ImageAttr.Dispose();
				}
			e.TerFont[pict].ImageAttr = new System.Drawing.Imaging.ImageAttributes();

			float b;
			System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix();
			// A new ColorMatrix starts as the identity. bright is divided by 32768 and written
			// into the translation row, row 4, for red, green and blue, so that amount is added to
			// each channel. For example, bright 16384 gives 0.5, which lifts every channel by half
			// of full intensity.
			float i = (float)(bright)/(float)(32768);
			
			cm[4, 2] = i;
			cm[4, 0] = cm[4, 1] = b = i;

			e.WmImageAttr.SetColorMatrix(cm);
			e.TerFont[pict].ImageAttr.SetColorMatrix(cm);
			return true;
		}

		internal bool ApplyRtfTagId(tc.ClsRtf rtf, int InsLine)
		{
			// The tag is written only when the line has text. On an empty line rtf.TagId stays
			// pending for a later call. Once written, it is cleared so it is applied only once.
			if (e.text[InsLine].len != 0)
				{
					OpenCtid(InsLine)[0] = (ushort)(rtf.TagId);
					CloseCtid(InsLine);
					rtf.TagId = 0;
				}
			return true;
		}

		//-----------------------------------------------------------------------------
		// Function: BeginRtfCommentedText
		//-----------------------------------------------------------------------------
		internal bool BeginRtfCommentedText(tc.ClsRtf rtf)
		{
			// Returns false only when GetRtfWord fails. Otherwise it reads to the end of the
			// comment group and returns true, whether or not a story was recorded.
			int s;
			int story, level = 0;
			string pw = "";

			level = rtf.GroupLevel;
			while (true)
				{
					if (GetRtfWord(rtf)==false) return false;
					if (rtf.GroupBegin==false)
						{
							if (rtf.GroupEnd==true)
								{
									// A close of a nested group leaves GroupLevel at or above the
									// level saved on entry and is skipped. Only the close that
									// drops below that level ends the scan.
									if (rtf.GroupLevel >= level) continue;
									if (pw.Length > 0)
										{
											story = -1;
											// pw holds the first plain, non-control word seen
											// inside the group, and it is parsed as the comment's
											// numeric id.
											int sidnum = ToInt(pw);
											if (e.InUndo==false)
												{
													// In normal reading, a fresh story slot is taken for
													// the comment. A slot number of zero or less means
													// nothing is recorded.
													if (story < 0) story = GetStorySlot();
												}
									        else
												{
													// During undo, the story is not allocated again. An
													// in-use story of type 1 with the same RtfId is
													// reused, and its text is cleared. If no such story
													// exists, the scan ends with nothing recorded.
													for (s = 1; s < e.TotalStories; s++)
														{
															if (e.story[s].InUse && e.story[s].type==1 && e.story[s].RtfId==sidnum)
															{
																break;
															}
														}
													if (s < e.TotalStories)
														{
															story = s;
															e.story[story].text = null;
														}
													else break;
												}
											
											// Slot 0 is never treated as a comment story. The
											// search above also starts at 1.
											if (story > 0)
												{
													e.story[story].InUse = true;
													e.story[story].type = 1;
													e.story[story].RtfId = ToInt(pw);
													rtf.StoryIds = AddStoryId(story, rtf.StoryIds);
													rtf.StoryId = 0;
												} 
										}
									break;
								}
							if (rtf.IsControlWord==false)
								{
									if (pw.Length==0) pw = rtf.CurWord;
								}
						}
				} // while (1)
			return true;
		}

		internal bool BeginRtfTable(tc.ClsRtf rtf, tc.StrRtfGroup[] group, int CurGroup, out int ResultCode)
		{
			ResultCode = 0;

			if (True(group[CurGroup].FrmFlags & 2)) rtf.TableInFrame = true;

			// A paragraph mark is pushed before the table when the previous line has text, lies
			// outside any cell, has flag bits 1 and 2 clear, and no cell is current. The mark is
			// flushed at once, so the table starts on its own line. If the flush fails, ResultCode
			// is 3.
			if (e.RtfInput >= 2 && e.RtfInput!=5 && False(rtf.flags1 & 2) && e.RtfCurCellId==0 && e.CurLine > 0
					&& e.text[e.CurLine-1].len > 0 && e.text[e.CurLine-1].cid==0 && False(e.text[e.CurLine-1].flags & 3))
				{
					rtf.OutBuf = rtf.OutBuf + new string(e.ParaChar, 1);
					rtf.OutBufLen += 1;
					if (SendRtfText(rtf)==false) {ResultCode = 3; return false;}
				}
			// Pasting a column after plain text, before any table was read, stops reading with a
			// beep. In this case false is returned with ResultCode still 0.
			if (rtf.PastingColumn && rtf.SomeTextRead && False(rtf.TableRead))
				{
					rtf.SuspendReading = true;
					MessageBeep(0);
					return false;
				}

			// The table level is the initial RTF level plus one, or the level itself when the
			// table is not embedded. For example, RtfInitLevel 0 with EmbedTable false gives level
			// 0. SetRtfTblLevel is called only when the level differs from rtf.CurTblLevel.
			if (False(group[CurGroup].gflags & 0x80000) && False(rtf.flags1 & 128))
				{
					group[CurGroup].level = e.RtfInitLevel + 1;
					if (rtf.EmbedTable==false) group[CurGroup].level--;
					if (rtf.CurTblLevel != group[CurGroup].level)
						SetRtfTblLevel(rtf, CurGroup, group[CurGroup].level, rtf.CurTblLevel);
				}
			if (True(group[CurGroup].gflags2 & 64) && False(rtf.flags1 & 128)  &&  rtf.CurTblLevel!=group[CurGroup].level)
				SetRtfTblLevel(rtf, CurGroup, group[CurGroup].level, rtf.CurTblLevel);
			if (SetRtfRowDefault(rtf, group, CurGroup)==false) {ResultCode = 2; return false;}
			// This makes CopyToOutBuf drop the space-only words that follow, unless the current
			// group is marked InTable.
			rtf.SkipSpaces = true;
    
			return true;
		}

		internal bool BuildRtfAnimSeq(ref tc.StrRtfGroup group, tc.StrRtfPict pic, int pict)
		{
			int i = group.rtf.FirstAnimPict;
			// The picture is built only when the first picture of the animation is in use and has
			// style bit 128, which BuildRtfPicture sets. Otherwise true is returned and nothing is
			// built.
			if (!False(e.TerFont[i].InUse) && !False(e.TerFont[i].style & 128))
				{
					if (BuildRtfPicture(ref group, pic, pict)==false) return false;
				}
			return true;
		}

		//-----------------------------------------------------------------------------
		// Function: BuildRtfPictFrame
		// Builds a paragraph frame from an RTF shape.
		//-----------------------------------------------------------------------------
		internal bool BuildRtfPictFrame(ref tc.StrRtfGroup group, int pict)
		{
			int i;

			tc.ClsRtf rtf = group.rtf;

			// Shape type 202 reuses the text-box frame already held in rtf.TextBoxParaFID, and
			// that frame is not reset. Any other shape gets a new frame with 180-twip text
			// distances and no margin.
			if (group.shape.type==202)
				{
					i = rtf.TextBoxParaFID;
				}
			else
				{
					i = GetParaFrameSlot();
					if (i < 0) return false;

					e.ParaFrame[i] = new tc.StrParaFrame();
					e.ParaFrame[i].InUse = true;
					e.ParaFrame[i].DistFromTextLeft = 180;
					e.ParaFrame[i].DistFromTextRight = 180;
					e.ParaFrame[i].margin =0;
				}
			e.TerFont[pict].ParaFID = i;

			// Alignment 1024 gives frame type 1, alignment 2 gives type 2, and anything else gives
			// type 3. The FrmFlags test on the next line can still force type 3 after this choice.
			if (group.shape.align == 1024) e.TerFont[pict].FrameType=1;
			else if (group.shape.align==2) e.TerFont[pict].FrameType=2;
			else e.TerFont[pict].FrameType = 3;
			if (True(group.shape.FrmFlags & 97)) e.TerFont[pict].FrameType=3;
			int fid = e.TerFont[pict].ParaFID;
			e.ParaFrame[fid].pict = pict;
			if (e.TerFont[pict].PictType == 11)
				{
					e.TerFont[pict].PictWidth = group.shape.width;
					e.TerFont[pict].PictHeight = group.shape.height;
					if (group.shape.type == 202)
						e.ParaFrame[fid].margin = (int)group.TextBoxMargin;
					else
						e.ParaFrame[fid].margin = 0;
					e.ParaFrame[fid].ShapeType = group.shape.type;
				}
			if (e.TerFont[pict].FrameType != 0)
				{
					e.ParaFrame[fid].ShapeType = group.shape.type;
				}
			// Width and height add the margin on both sides. For example, PictWidth 1440 with
			// margin 90 gives 1620. A type 202 frame keeps its existing height, and MinHeight then
			// copies whichever height the frame has.
			e.ParaFrame[fid].width = e.TerFont[pict].PictWidth + 2 * e.ParaFrame[fid].margin;
			if (group.shape.type != 202) e.ParaFrame[fid].height = e.TerFont[pict].PictHeight + 2 * e.ParaFrame[fid].margin;
			e.ParaFrame[fid].MinHeight = e.ParaFrame[fid].height;
			int f = group.shape.FrmFlags;
			// WrapType 1 adds frame flag 0x2000, and WrapType 3 or 5 adds 0x4000. Flag 0x01,
			// tested below, makes x relative to the section's left margin, which is kept in inches
			// and converted to twips.
			if (group.shape.WrapType == 1) f |= 0x2000;
			else if (group.shape.WrapType==3 || group.shape.WrapType==5) f |= 0x4000;
			e.ParaFrame[fid].ParaY = group.shape.y;
			e.ParaFrame[fid].OrgY = group.shape.y;
			e.ParaFrame[fid].GroupY = group.shape.y;
			e.ParaFrame[fid].x = group.shape.x;
			e.ParaFrame[fid].OrgX = group.shape.x;
			e.ParaFrame[fid].GroupX = group.shape.x;
			if (True(f & 0x01)) 
				{
					e.ParaFrame[fid].x -= (int)InchesToTwips(rtf.sect.LeftMargin);
				}
			e.ParaFrame[fid].ZOrder = group.shape.ZOrder;
			e.ParaFrame[fid].BackColor = group.shape.BackColor;
			e.ParaFrame[fid].FillPattern = group.shape.FillPattern;
			e.ParaFrame[fid].flags = f;
			if (group.shape.type == 202) e.ParaFrame[fid].flags |= 0x80;
			e.ParaFrame[fid].flags2 = group.shape.FrmFlags2;

			if (True(group.shape.WrapType==2)) e.ParaFrame[fid].flags2 |= 0x400000;
			// When the group carries flag 0x200000, line width, line color and the text distances
			// come from the shape. For a new frame, this overrides the 180-twip defaults set
			// above.
			if (True(group.FrmFlags2 & 0x200000))
				{
					e.ParaFrame[fid].LineWdth = group.shape.LineWdth;
					e.ParaFrame[fid].LineColor = group.shape.LineColor;
					e.ParaFrame[fid].BackColor = group.shape.BackColor;
					e.ParaFrame[fid].ZOrder = group.shape.ZOrder;
					e.ParaFrame[fid].DistFromTextLeft = group.shape.DistFromTextLeft;
					e.ParaFrame[fid].DistFromTextRight = group.shape.DistFromTextRight;
				}
			e.ParaFrame[fid].ShapeId = group.shape.ShapeId;
			e.ParaFrame[fid].NextShapeId = group.shape.NextShapeId;
			// The picture size is converted from twips to screen units before SetPictSize runs,
			// and XlateSizeForPrt runs afterwards.
			SetPictSize(pict, TwipsToScrY(e.TerFont[pict].PictHeight), TwipsToScrX(e.TerFont[pict].PictWidth), true);
			XlateSizeForPrt(pict);
			// The reader records that a frame was built and which one it was. Only PictType 11
			// also becomes the current paragraph frame in e.RtfParaFID.
			rtf.flags |= 0x1000;
			if (e.TerFont[pict].PictType==11) e.RtfParaFID = fid;
			rtf.flags2 |= 8;
			rtf.PictFID = fid;
			return true;
		}

		//-----------------------------------------------------------------------------
		// Function: BuildRtfPicture
		// Builds a picture attribute from an RTF group.
		//-----------------------------------------------------------------------------
		internal bool BuildRtfPicture(ref tc.StrRtfGroup group, tc.StrRtfPict pic, int pict)
		{
			tc.ClsRtf rtf = group.rtf;
			// Style always gains bit 128. BuildRtfAnimSeq tests this bit on the first animation
			// picture.
			e.TerFont[pict].InUse = true;
			e.TerFont[pict].PictType = pic.type;
			e.TerFont[pict].MetaType = pic.MetaType;
			e.TerFont[pict].ImageType = pic.ImageType;
			e.TerFont[pict].ObjectType = 0;
			e.TerFont[pict].style = 128 | group.style;
			e.TerFont[pict].AuxId = group.AuxId;
			e.TerFont[pict].PictAlign = pic.align;
			e.TerFont[pict].PictData = pic.data;
			e.TerFont[pict].offset = group.offset;
			e.TerFont[pict].CropLeft = pic.CropLeft;
			e.TerFont[pict].CropRight = pic.CropRight;
			e.TerFont[pict].CropTop = pic.CropTop;
			e.TerFont[pict].CropBot = pic.CropBot;
			// The original size and the crop values are stored before the scaling below, so
			// TerFont keeps them unscaled. Only PictWidth and PictHeight receive the scaled and
			// cropped size.
			e.TerFont[pict].OrigPictWidth = pic.width;
			e.TerFont[pict].OrigPictHeight = pic.height;
			e.TerFont[pict].image = pic.image;
			e.TerFont[pict].hMeta = pic.hMeta;
			e.TerFont[pict].pMem = pic.pMem;
			e.TerFont[pict].rtlch = false;
			e.TerFont[pict].flow = (ushort)0;
			// An unaligned picture in a group with style bit 32 gets alignment 1.
			if (e.TerFont[pict].PictAlign == 0 && True(group.style & 32)) e.TerFont[pict].PictAlign = 1;
			if (True(group.FieldId))
				{
					e.TerFont[pict].FieldId = group.FieldId;
					if (True(rtf.FieldCode))
						e.TerFont[pict].FieldCode = rtf.FieldCode;
				}

			int type = e.TerFont[pict].PictType;

			// Scale factors are percentages, applied first and then followed by the crop. For
			// example, height 2000 with ScaleY 50 gives 1000. The crops 200 and 100 become 100 and
			// 50, which leaves a height of 850.
			if (True(pic.ScaleY))
				{
					pic.height = MulDiv(pic.height, pic.ScaleY, 100);
					pic.CropTop = MulDiv(pic.CropTop, pic.ScaleY, 100);
					pic.CropBot = MulDiv(pic.CropBot, pic.ScaleY, 100);
				}
			if (True(pic.ScaleX))
				{
					pic.width = MulDiv(pic.width, pic.ScaleX, 100);
					pic.CropLeft = MulDiv(pic.CropLeft, pic.ScaleX, 100);
					pic.CropRight = MulDiv(pic.CropRight, pic.ScaleX, 100);
				}
			if (pic.CropTop != 0) pic.height -= pic.CropTop;
			if (pic.CropBot != 0) pic.height -= pic.CropBot;
			if (pic.CropLeft != 0) pic.width -= pic.CropLeft;
			if (pic.CropRight != 0) pic.width -= pic.CropRight;
			e.TerFont[pict].PictHeight = pic.height;
			e.TerFont[pict].PictWidth = pic.width;
			if (pic.IsHRule)
				{
					// A horizontal rule spans the text width, meaning the paper width minus both
					// margins. Landscape sections use the longer paper side. With columns, the
					// space between columns is removed and the rest is split. For example, 6.5
					// inches with 2 columns and a 0.5-inch space gives 3.0 inches.
					float width = rtf.sect.PprWidth;
					if (rtf.sect.IsPortrait == false)
						width = Math.Max(rtf.sect.PprWidth, rtf.sect.PprHeight);
					width = (float)(width - rtf.sect.LeftMargin - rtf.sect.RightMargin);
					// account for columns
					if (rtf.sect.columns > 1)
						width = (width - ((rtf.sect.columns - 1) * rtf.sect.ColumnSpace))/rtf.sect.columns;
				    e.TerFont[pict].PictWidth = (int)InchesToTwips(width);
				}

			if (type == 2)
				{
					// Type 2 is given an empty form when the RTF supplied none, so RealizeControl
					// always receives a form.
					if (pic.form == null)
						e.TerFont[pict].form = new tc.ClsForm();
				    else e.TerFont[pict].form = pic.form;
					RealizeControl(pict, null);
					XlateSizeForPrt(pict); 
				}
			else if (type == 6)
				{
					e.TerFont[pict].form = pic.form;
					e.TerFont[pict].FieldId = pic.FormId;
					// A form with FormId 2 is not realized here. Its picture slot is left in
					// rtf.pict for later handling.
					if (e.TerFont[pict].FieldId == 2)
						rtf.pict = pict;
				    else
						{
							RealizeControl(pict, null); 
							XlateSizeForPrt(pict);
						}
				}
			else
				{
					e.TerFont[pict].bmWidth = (ushort)pic.OrigWidth;
					e.TerFont[pict].bmHeight = (ushort)pic.OrigHeight;
					SetPictSize(pict, TwipsToScrY(e.TerFont[pict].PictHeight), TwipsToScrX(e.TerFont[pict].PictWidth), true);
					XlateSizeForPrt(pict); 
				}
			pic.PictId = pict;
			return true;
		}

		//-----------------------------------------------------------------------------
		// Function: CheckForRowUndo
		//-----------------------------------------------------------------------------
		internal bool CheckForRowUndo(int RtfReadMode, out int UndoBegPos, out int UndoEndCell, string buf)
		{
			int row, cell;
			int undoRow;

			UndoBegPos = UndoEndCell = 0;
			// Returns false, with both outputs set to 0, unless reading mode is 2 outside undo,
			// the current line is in a cell, and the buffer contains a \cell word.
			if (e.InUndo==true || RtfReadMode != 2) return false;
			int cid = e.text[e.CurLine].cid;
			if (cid == 0) return false;
			if (buf == null || buf.Length==0) return false;
			if (buf.IndexOf("\\cell") < 0) return false;
			cid = LevelCell(0, -cid);
			row = e.cell[cid].row;
			// Walks back over rows while each row has a previous row, lacks flag 0x8000, and holds
			// at least one cell with flag 0x10. The first row that fails any of these tests is
			// where the undo range begins.
			while (row >= 0)
				{
					if (e.TableRow[row].PrevRow <= 0 || True(e.TableRow[row].flags & 0x8000)) break;

					// look for closed cell
					cell = e.TableRow[row].FirstCell;
					while (cell > 0)
						{
							if (True(e.cell[cell].flags & 0x10)) break;
							cell = e.cell[cell].NextCell;
						}
					if (cell <= 0) break;
					row = e.TableRow[row].PrevRow;
				}

			// found first row of spanned rows. move back to CurLine (first line inserted)
			// first save beginning position
			bool firsttime = false;
			cell = e.TableRow[row].FirstCell;
			int level = e.cell[cell].level;

			int r;
			// Scans up from CurLine. Lines of deeper cells are skipped, and a line outside any
			// cell or at a shallower level stops the scan. Once the row's first cell has been
			// reached, leaving that cell also stops it.
			for (r = e.CurLine; r >= 0; r--)
				{
					cid = e.text[r].cid;
					if (cid == 0) break;
					if (e.cell[cid].level > level) continue;
					if (e.cell[cid].level < level) break;
					if (cid == cell) firsttime = true;
					if (firsttime && cid != cell) break;
				}

			r++; // r overstepped above
			int FirstLine = r;
			UndoBegPos = RowColToAbs(r, 0);

			int NumRowsInCol = 0;
			// When a clipboard table level is set and TerOpFlags2 bit 64 is on, the clipboard's
			// row count keeps the forward walk going.
			if (e.ClipTblLevel >= 0 && True(e.TerOpFlags2 & 64))
				NumRowsInCol = e.ClipNumRowsInCol;

			int rown = 1;
			row = e.cell[cid].row;
			// Walks forward from the row of the last cid read above. It stops at the end of the
			// row list or at a row flagged 0x8000, and otherwise continues while the next row is
			// spanned or a row count applies.
			while (row >= 0)
				{
					int nrow = e.TableRow[row].NextRow;
					if (nrow <= 0 || True(e.TableRow[nrow].flags & 0x8000))
						break;

					// look for start of spanned rows
					if (IsSpannedRow(nrow) || NumRowsInCol != 0 || rown < NumRowsInCol)
						{
						}
					else break;
					row = e.TableRow[row].NextRow;
					rown++;
				}

			firsttime = false;
			cell = e.TableRow[row].LastCell;
			level = e.cell[cell].level;

			// Scans down from CurLine to the first line past the last cell of the chosen row. The
			// cid of that line becomes UndoEndCell.
			for (r = e.CurLine; r < e.TotalLines; r++)
				{
					cid = e.text[r].cid;
					if (e.cell[cid].level > level && !(firsttime && LevelCell(level, r) != cell)) continue;
					if (e.cell[cid].level < level) break;
					if (cid == cell) firsttime = true;
					if (firsttime && cid != cell) break;
				}
			UndoEndCell = e.text[r].cid;

    // make sure isn't called below
	int OldClipTblLevel = e.ClipTblLevel;
	bool OldClipEmbTable = e.ClipEmbTable;
	// No return lies between here and the restore below, so both saved clipboard values are put
	// back on every normal path.
	e.ClipTblLevel = 0;
	e.ClipEmbTable = false;

			if (UndoEndCell > 0)
				{
					// Rewinds to the first row of the table holding UndoEndCell. From there, it
					// clears the header/footer flag and the fixed width on each row through the
					// last row.
					row = e.cell[UndoEndCell].row;
					while (true)
					{
						if (IsFirstTableRow(row))
							break;
						row = e.TableRow[row].PrevRow;
					}
					while (true)
					{
						e.TableRow[row].flags = tc.ResetFlag(e.TableRow[row].flags, LFLAG_HDR_FTR);
						e.TableRow[row].FixWidth = 0;
						if (IsLastTableRow(row)) break;
						row = e.TableRow[row].NextRow;
					}
				}

			undoRow = e.UndoCount;
			// Saves a delete undo from FirstLine through the last character of line r-1. It
			// relabels the entry as 'T' only if SaveUndo actually added one.
			SaveUndo(FirstLine, 0, r - 1, e.text[r - 1].len - 1, 'D');
			if (e.UndoCount > undoRow)
				e.undo[e.UndoCount - 1].type = 'T'; // indicate TableRow undo

    // restore
    		e.ClipTblLevel = OldClipTblLevel;
		e.ClipEmbTable = OldClipEmbTable;
			return true;
		}

		//-----------------------------------------------------------------------------
		// Function: CopyRtfRow
		// Only call for new alloc rtf row
		//-----------------------------------------------------------------------------
		internal bool CopyRtfRow(tc.ClsRtf rtf, tc.StrRtfGroup[] group, int CurGroup)
		{
			// Flags 8 and 16 are set below when a row slot or cell slot cannot be had. Once either
			// is set, later calls do nothing and return true.
			if (True(rtf.flags & 24))
				return true;

			if (e.RtfCurRowId <= 0)
				{
					return SetRtfRowDefault(rtf, group, CurGroup);
				}

			int row;
			int crow = e.TableRow[e.RtfCurRowId].NextRow;
			// A column paste that runs past the last existing row suspends reading instead of
			// creating a row.
			if (rtf.PastingColumn && crow <= 0 && rtf.InitTblCol >= 0)
				{
					rtf.SuspendReading = true;
					return true;
				}

			// The next existing row is reused if there is one. Otherwise a new slot is taken, and
			// failure sets flag 8.
			if (crow <= 0)
				{
					if ((crow = GetTableRowSlot()) < 0)
						{
							PrintError(112, "CopyRtfRow");
							rtf.flags |= 8;
							return true;
						}
				}
			row = e.RtfCurRowId;
			e.RtfCurRowId = crow;

			// no row copy when pasting a column into an existing row
			bool doCellCopy = (!(rtf.PastingColumn && rtf.InitTblCol >= 0 && True(e.TableRow[e.RtfCurRowId].flags & 0x4000)));

			bool Span;
			if (doCellCopy)
				{
					Span = True(e.TableRow[row].flags & 0x400000);
					// The copy becomes the last row, linked after the source row. The reset masks
					// clear bit 0x400000 among others, so a source row with that bit marks its
					// copy with 0x8000 instead.
					e.TableRow[crow] = e.TableRow[row].Copy();
					e.TableAux[crow] = e.TableAux[row];
					e.TableRow[row].NextRow = crow;
					e.TableRow[crow].PrevRow = row;
					e.TableRow[crow].NextRow = -1;
					// need to keep spacing for dll table settings
					e.TableRow[crow].flags = tc.ResetUintFlag(ref e.TableRow[crow].flags, 4243456);
					e.TableRow[crow].flags = tc.ResetUintFlag(ref e.TableRow[crow].flags, 8196); // 4+8192
					tc.ResetUintFlag(ref e.TableAux[crow].flags, 0x10);
					e.TableAux[crow].flags |= 4+32; // inuse+fixed cellx

					if (Span) e.TableRow[crow].flags |= 0x8000;
				}
			int cell = e.TableRow[row].FirstCell;
			// Leading cells with flag 1024 are skipped. If every cell has it, copying starts from
			// the first cell, and the loop below then copies nothing.
			while (cell > 0 && True(e.cell[cell].flags & 1024)) 
				// leave vertically spanned cell at beg of list until called next
				cell = e.cell[cell].NextCell;

			if (cell <= 0) cell = e.TableRow[row].FirstCell;

			int prev = -1;
			if (doCellCopy == false)
				{
					if (rtf.PastingColumn && rtf.InitTblCol==0)
						prev = -1;
					else if (rtf.PastingColumn && rtf.InitTblCol > 0)
						{
							// Steps through the target row's cells by ColSpan to find the
							// insertion point. For example, InitTblCol 3 with single-span cells
							// ends on the third cell, and new cells go after it.
							int ncol = rtf.InitTblCol;
							prev = e.TableRow[crow].FirstCell;
							while (ncol > 1 && e.cell[prev].NextCell > 0)
								{
									ncol -= e.cell[prev].ColSpan;
									prev = e.cell[prev].NextCell;
								}
						}
				}
			else
				e.TableRow[crow].FirstCell = e.TableRow[crow].LastCell = -1;

			int cell2;
			// These end up holding the first and the last cell copied into the new row.
			e.RtfCurCellId = e.RtfLastCellX = 0; 
			while (cell > 0 && False(e.cell[cell].flags & 1024))
				{
					cell2 = GetCellSlot(false);
					// Failing to get a cell slot sets flag 16, which makes later calls return at
					// once.
					if (cell2 <= 0)
						{
							PrintError(101, "CopyRtfRow");
							rtf.flags |= 16;
							return true;
						}
					CopyCell(cell, cell2);
					e.cell[cell2].row = crow;
					e.cell[cell2].RowSpan = e.cell[cell2].ColSpan = 1; // new cell don't copy span
					tc.ResetUintFlag(ref e.CellAux[cell2].flags, 0x8);
					if (e.cell[cell2].level > 0) tc.ResetUintFlag(ref e.cell[cell2].flags,0x4);
					InsertCell(cell2, prev, crow, 'A');
					prev = cell2;
					if (e.RtfCurCellId==0) e.RtfCurCellId = cell2;
					e.RtfLastCellX = cell2;

					// if vertically merged, copy merged cell allocs to next row before deleting (below)
					if (True(e.cell[cell].flags & 4))
						cell = MergeRtfColCells(rtf, cell);
					else 
						cell = e.cell[cell].NextCell; // copy next
				} // while cell
    
			// For a column paste into a flagged row, the next cells go after the cell before the
			// first copied cell, or after the source row's last cell. Otherwise InitTblCol is set
			// to -1, which ends column-paste handling.
			if (rtf.PastingColumn && rtf.InitTblCol >= 0 && True(e.TableRow[row].flags & 0x4000))
				{
					if (e.RtfCurCellId > 0 && e.cell[e.RtfCurCellId].PrevCell > 0)
						rtf.InsertAftCell = e.cell[e.RtfCurCellId].PrevCell;
					else rtf.InsertAftCell = e.TableRow[row].LastCell;
				}
			else rtf.InitTblCol = -1;
			rtf.PrevCellX = 0;
			return true;
			}

		//-----------------------------------------------------------------------------
		// Function: CopyToOutBuf
		//-----------------------------------------------------------------------------
		internal bool CopyToOutBuf(tc.ClsRtf rtf)
		{
			tc.StrRtfGroup[] group = rtf.group;

			// Inside a table group, spaces are kept.
			if (rtf.SkipSpaces && group[rtf.GroupLevel].InTable)
				rtf.SkipSpaces = false;
			if (rtf.SkipSpaces==true)
				{
					int n;
					// While SkipSpaces is set, a word made only of spaces is dropped, and
					// SkipSpaces stays set.
					for (n = 0; n < rtf.WordLen; n++)
						{
							if (rtf.CurWord[n] != ' ') break;
						}
					if (n==rtf.WordLen) return true;
				}
			if (group[rtf.GroupLevel].IgnoreCount > 0)
				{
					// IgnoreCount drops leading characters and can carry across words. For
					// example, a count of 3 with the word "ab" empties the word and leaves 1 for
					// the next word.
					int n = (group[rtf.GroupLevel].IgnoreCount > rtf.WordLen) ? rtf.WordLen : group[rtf.GroupLevel].IgnoreCount;
					rtf.CurWord = rtf.CurWord.Substring(n);
					rtf.WordLen = rtf.CurWord.Length;
					group[rtf.GroupLevel].IgnoreCount -= n;
				}
			if (rtf.WordLen > 0)
				{
					// The buffer is flushed before it would pass 80 characters, or whenever it
					// holds Unicode. For example, 78 buffered characters plus a 5-character word
					// sends the 78 first. Returns false only if that send fails.
					if (rtf.OutBufLen + rtf.WordLen > 80 || rtf.OutBufHasUnicode == true)
						{
							if (SendRtfText(rtf)==false) return false;
						}
					rtf.OutBuf = rtf.OutBuf + rtf.CurWord;
					rtf.OutBufLen += rtf.WordLen;
				}
			// Any word that gets past the space check clears SkipSpaces, even one that IgnoreCount
			// emptied.
			rtf.SkipSpaces = false;
			return true;
		}
	}//* end class CRtfr
}//* end namespace

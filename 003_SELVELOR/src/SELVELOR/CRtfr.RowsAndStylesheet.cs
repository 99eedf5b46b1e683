/*
 * Turns parsed RTF group state into editor data: paragraph format ids, table rows and cells,
 * section borders and paper size, stylesheet entries, list translation tables and shape
 * coordinates. Most methods read a group record in rtf.group and write to shared editor state
 * reached through e, such as e.text, e.TableRow, e.TableAux, e.cell and e.StyleId. The table
 * position carries over between calls in e.RtfCurRowId, e.RtfCurCellId and e.RtfLastCellX, and is
 * parked in the rtf.Open* fields while outside a table. SetRtfTableInfo adjusts nesting through
 * SetRtfTblLevel, which opens rows and cells with SetRtfRowDefault and CreateRtfCell.
 */
namespace SELVELOR
{
	using System;
	
	internal partial class CRtfr: COp
	{
		/// <summary>
		/// Builds a paragraph format record from the group's current paragraph attributes, interns
		/// it with NewParaId2 and returns its id. When line is zero or more, the id and the frame
		/// id are also stored on that text line. The tab and bullet ids are made first because the
		/// record refers to them by id.
		/// </summary>
		internal int SetRtfParaId(int line, ref tc.StrRtfGroup group)
		{
			int BltId;
	        tc.ClsRtf rtf = group.rtf;
			int TabId = NewTabId(0, group.tab);
	
			// A positive RtfLs starts a fresh bullet record with NumberType 5 and sets flag bit 8.
			// If the list id does not yet translate to an editor list, a hidden list is made and
			// registered through SetXlateLs, so the lookup that follows finds it.
			if (group.RtfLs > 0)
			{
				group.flags |= 8;
				tc.StrBlt _strBlt = new tc.StrBlt() ;
                group.blt = _strBlt.init();
                group.blt.NumberType = 5;
				if (RtfLsToLsOr(rtf, group.RtfLs) == 0)
					SetXlateLs(rtf, group.RtfLs, MakeRtfHiddenList(rtf));
			}
			// ls is looked up even when RtfLs is 0. A bullet id is made only when ls is positive
			// or bit 8 is set; otherwise bit 8 is cleared so the format does not claim a bullet
			// with id 0.
			group.blt.ls = RtfLsToLsOr(rtf, group.RtfLs);
			if (group.blt.ls > 0 || True(group.flags & 8))
			   {
			    group.blt.lvl = group.ListLvl;
				BltId = NewBltId(0, group.blt);
			   }
			else
			   {
				BltId = 0;
				tc.ResetUintFlag(ref group.flags, 8);
			   }
	
			// Without a paragraph change mark, the revision fields are reset so that revision data
			// from an earlier paragraph is not copied into this format.
			if (!group.ParaChanged)
			   {
				group.ParaFmtRev = 0;
				group.ParaFmtTime = null;
				group.FmtOrigPara = 0;
			   }
	
			// A negative line means there is no text line to update; only the id is returned.
			if (line >= 0)
			   {
				e.text[line].tabw = null;
		 		e.text[line].fid = e.RtfParaFID;
			   }
	
			if (e.RtfParaFID == 0 && False(group.gflags & 33554432))
					rtf.TableInFrame = false;
	
			// pflags start from the group's value. Bit 1 is added when the paragraph has a frame,
			// or in XML when the shape type is 202. Bit 2 is added when the paragraph is in a
			// cell: by the line's cid, or by the current RTF cell when there is no line.
			int  pflags = group.pflags;
			if (True(e.RtfParaFID))
					pflags |= 1;
			if (rtf.InXml && group.XmlShape.ShapeType == 202)
					pflags |= 1;
			if (line >= 0 && True(e.text[line].cid))
					pflags |= 2;
			if (line < 0 && e.RtfCurCellId > 0)
					pflags |= 2;

			// A border margin of 0 falls back to 20: BorderMargin 0 gives BorderSpace 20, and 45
			// stays 45.
			int BSpace = (group.BorderMargin == 0) ? 20 : group.BorderMargin;
	
			tc.StrPfmt  pfmt = new tc.StrPfmt() ;
			pfmt.LeftIndentTwips = group.LeftIndent;
			pfmt.RightIndentTwips = group.RightIndent;
			// Flow 2 takes the flow-specific indents in place of LeftIndent and RightIndent.
			if (group.flow == 2)
				{
				pfmt.LeftIndentTwips = group.LeftIndentFlow;
				pfmt.RightIndentTwips = group.RightIndentFlow;
				}
			pfmt.FirstIndentTwips = group.FirstIndent;
			pfmt.TabId = TabId;
			pfmt.BltId = BltId;
			pfmt.StyId = group.ParaStyId;
			pfmt.shading = group.ParShading;
			pfmt.pflags = pflags;
			pfmt.SpaceBefore = group.SpaceBefore;
			pfmt.SpaceAfter = group.SpaceAfter;
			pfmt.SpaceBetween = group.SpaceBetween;
			pfmt.LineSpacing = group.LineSpacing;
			pfmt.BkColor = group.ParaBkColor;
			pfmt.BorderColor = group.ParaBorderColor;
			pfmt.BorderSpace = BSpace;
			pfmt.flow = group.flow;
			pfmt.flags = group.flags;
			pfmt.AuxId = group.ParaAuxId;
			pfmt.FmtRev = group.ParaFmtRev;
			// The format receives the result of Copy, not the group's own FmtTime object; null
			// stays null.
			pfmt.FmtTime = (group.ParaFmtTime == null) ? null : group.ParaFmtTime.Copy();
			pfmt.FmtOrigPara = group.FmtOrigPara;
			pfmt.OutlineLevel = group.OutlineLevel;
	
			int pfmtid = NewParaId2(0, pfmt);
			if (line >= 0)
				e.text[line].pfmt = pfmtid;
	
			return pfmtid;
		}
		
		/// <summary>
		/// Fits the current paragraph frame to the size and orientation of group InstGroup's shape.
		/// Returns false when there is no current frame or its PointCount is 0 or less, and true
		/// otherwise, even if nothing was changed.
		/// </summary>
		internal bool SetRtfPointsOrient(tc.ClsRtf rtf, bool FlipH, bool FlipV, int InstGroup, int RelLeft, int RelWidth, int RelTop, int RelHeight)
		{
		    int count;
			int GeoLeft = 0;
			int GeoBot = 0;
			tc.StrRtfGroup[] group = rtf.group;
			tc.StrRtfGroup gp = group[InstGroup];
	
			if (e.RtfParaFID <= 0 || (count = e.ParaFrame[e.RtfParaFID].PointCount) <= 0)
				return false;

			System.Drawing.Point[] point = e.ParaFrame[e.RtfParaFID].pPoint;
			int ShapeWidth = gp.shape.width;
			int ShapeHeight = gp.shape.height;
	
			// GeoLeft and GeoBot hold the spans of the shape's geometry box. Each stays 0 when
			// both of its ends are 0, which leaves that axis unscaled.
			if (gp.shape.GeoLeft != 0 || gp.shape.GeoRight != 0)
					GeoLeft = Math.Abs(gp.shape.GeoRight - gp.shape.GeoLeft);
			if (gp.shape.GeoTop != 0 || gp.shape.GeoBot != 0)
					GeoBot = Math.Abs(gp.shape.GeoBot - gp.shape.GeoTop);
	
			if (point != null)
			   {
				// Each point is first scaled from geometry units to the shape size and then
				// mirrored. For example, with ShapeWidth 2000 and FlipH, a scaled X of 500 becomes
				// 1500.
				for (int i = 0; i < count; i++)
				   {
					if (GeoLeft != 0)
						point[i].X = MulDiv(point[i].X, ShapeWidth, GeoLeft);
					if (GeoBot != 0)
						point[i].Y = MulDiv(point[i].Y, ShapeHeight, GeoBot);
					if (FlipH)
						point[i].X = ShapeWidth - point[i].X;
					if (FlipV)
						point[i].Y = ShapeHeight - point[i].Y;
				   }
			   }
			else if (e.ParaFrame[e.RtfParaFID].ShapeType == 20)
			   {
				int xa = e.ParaFrame[e.RtfParaFID].x;
				int xb = e.ParaFrame[e.RtfParaFID].x + e.ParaFrame[e.RtfParaFID].width;
				xa = XlateRtfGroupPointX(rtf, xa, FlipH, InstGroup, RelLeft, RelWidth);
				xb = XlateRtfGroupPointX(rtf, xb, FlipH, InstGroup, RelLeft, RelWidth);
                e.ParaFrame[e.RtfParaFID].x = xa;
                e.ParaFrame[e.RtfParaFID].width = xb - xa;
                e.ParaFrame[e.RtfParaFID].OrgX = e.ParaFrame[e.RtfParaFID].x;

				int ya = e.ParaFrame[e.RtfParaFID].y;
				int yb = e.ParaFrame[e.RtfParaFID].y + e.ParaFrame[e.RtfParaFID].height;
				ya = XlateRtfGroupPointY(rtf, ya, FlipV, InstGroup, RelTop, RelHeight);
				yb = XlateRtfGroupPointY(rtf, yb, FlipV, InstGroup, RelTop, RelHeight);
                e.ParaFrame[e.RtfParaFID].y = ya;
                e.ParaFrame[e.RtfParaFID].height = yb - ya;
                e.ParaFrame[e.RtfParaFID].OrgY = e.ParaFrame[e.RtfParaFID].y;
                e.ParaFrame[e.RtfParaFID].ParaY = e.ParaFrame[e.RtfParaFID].y;
                e.ParaFrame[e.RtfParaFID].PageY = e.ParaFrame[e.RtfParaFID].y;
			   }

			return true;
		}
	
		/// <summary>
		/// Readies the current or a new table row for the row definition that follows and resets
		/// the group's cell defaults. Every path returns true.
		/// </summary>
		internal bool SetRtfRowDefault(tc.ClsRtf rtf, tc.StrRtfGroup[] group, int CurGroup)
		{
			// If any bit in 24 of rtf.flags is set, nothing is done.
			if (True(rtf.flags & 24))
				return true;
	
		    int j, t;
	
			/* save last cell of table before changing current row */
	
			if (rtf.InitialCell > 0 && !rtf.PastingColumn)
			   {
				// When the initial cell and the current cell have the same level, the table is
				// closed. A current cell id of 0 counts as level 0.
				int level = e.cell[rtf.InitialCell].level;
				int level2 = (e.RtfCurCellId > 0) ? e.cell[e.RtfCurCellId].level : 0;
				if (level == level2)
				   {  /* end of table, close it */
					e.RtfCurCellId = e.RtfCurRowId = 0;
					group[CurGroup].InTable = false;
				   }
			   }

			/* close row that has no cells (like \par) before starting a new one */
	
			if (rtf.OpenRowId > 0)
					DeleteRtfRow(rtf, rtf.OpenRowId);
			// A row left open without cells is deleted first, so the row prepared here is the only
			// pending one.
			rtf.OpenRowId = 0;
	
			// While bit 1 is set on the current row, and the end of this method sets it, a later
			// call for the same row takes this branch. RtfLastCellX becomes the cell before the
			// first cell that lacks bit 1024, or 0 if that cell has no predecessor. The cell
			// defaults are reset, bit 2 is set, and no new row is started.
			if (True(e.TableAux[e.RtfCurRowId].flags & 1)) 	/* joined to next table */
			   {
				j = e.TableRow[e.RtfCurRowId].FirstCell;
				while (j > 0  && True(e.cell[j].flags & 1024))
							j = e.cell[j].NextCell;
				if (j > 0 && e.cell[j].PrevCell > 0)
					e.RtfLastCellX = e.cell[j].PrevCell;  /* last cell of table */
				else
					e.RtfLastCellX = 0;
							/* 0 = dummy cell only table */
		
				/* clear current row defaults */
	
				for (t = 0; t < 21; t++)
				   {
					group[CurGroup].BorderWidth[t] = 0;
					group[CurGroup].BorderColor[t] = tc.CLR_AUTO;
				   }
				group[CurGroup].CellShading = 0;
				group[CurGroup].CellPatBC = tc.CLR_WHITE;
				group[CurGroup].CellPatFC = System.Drawing.Color.Black;
				group[CurGroup].CellColSpan = 1;
				group[CurGroup].TextAngle = 0;
				group[CurGroup].CellBorderType = 8;
				group[CurGroup].ClLeftPad = group[CurGroup].ClRightPad =
				                group[CurGroup].ClTopPad = group[CurGroup].ClBotPad = -1;
				group[CurGroup].ClPadFlags = 0;
				e.TableAux[e.RtfCurRowId].flags |= 2;
				return true;
			}

			/*  If we have a current table row, we are about to define a new TableRow
			 *  and a new set of Cell definitions.  If there are any open cells
			 *  from before (in previous row),  close them now.
			 */
			int k;
			bool close;
			// An existing current row is reused in place; a new slot is taken only when there is
			// none.
			int  a, slot = e.RtfCurRowId;
			if (slot > 0)
			   {
				// Bit 16, which SetRtfTableInfo sets on the current row, keeps the cells and adds
				// bit 2. Otherwise every cell lacking bit 1024 is removed.
				if (True(e.TableAux[slot].flags & 16))
					e.TableAux[slot].flags |= 2;
				else
				   {
					j = e.TableRow[slot].FirstCell;
					while (j > 0)
					   {
						if (False(e.cell[j].flags & 1024))
								RemoveCell(j);
						j = e.cell[j].NextCell;
					   }
				   }
				// A row left with no cells is reinitialised. Only its PrevRow and NextRow links
				// are kept, and it gets the defaults InUse, pads of -1 and RowBand -2.
				if (e.TableRow[slot].FirstCell <= 0)		/* didn't even get a cell */
				   {  // clear it
					a = e.TableRow[slot].PrevRow;
					k = e.TableRow[slot].NextRow;
                    e.TableRow[slot] = new tc.StrTableRow() ;
                    e.TableRow[slot].init();
                    e.TableAux[slot] = new tc.StrTableAux() ;
					e.TableRow[slot].InUse = true;
					e.TableRow[slot].PrevRow = a;
					e.TableRow[slot].NextRow = k;
					e.TableRow[slot].flags = tc.ResetUintFlag(ref e.TableRow[slot].flags, 16384);
					e.TableRow[slot].CellMargin = 0;
					e.TableRow[slot].LeftPad = e.TableRow[slot].RightPad =
									e.TableRow[slot].TopPad = e.TableRow[slot].BotPad = -1;	/* (-1 = unused) */
					e.TableAux[slot].RowBand = -2;
				   }
				// MinHeight is kept only while pasting a column that has an initial cell.
				if (rtf.InitialCell <= 0 || !rtf.PastingColumn)
					e.TableRow[slot].MinHeight = 0;
			   }
			else
			   {
				// The new slot becomes the current row. It has no first cell and no next row (both
				// -1), unset pads and RowBand -2 for both the row and the group.
				slot = GetTableRowSlot();
				if (slot > 0)
				   {
					e.TableRow[slot].InUse = true;
					a = e.RtfCurRowId;
					e.RtfCurRowId = slot;
					if (a > 0)
					   {
						e.TableRow[a].NextRow = slot;
						e.TableRow[slot].PrevRow = a;
					    }
					else
						e.TableRow[slot].PrevRow = -1;
					e.TableRow[slot].FirstCell = -1;
					e.TableRow[slot].NextRow = -1;
					e.TableRow[slot].CellMargin = 0;
					e.TableRow[slot].LeftPad = e.TableRow[slot].RightPad =
									e.TableRow[slot].TopPad = e.TableRow[slot].BotPad = -1;	/* (-1 = unused) */
					e.TableAux[slot].RowBand = -2;
					group[CurGroup].RowBand = -2;
					// flags1 bit 64 is used by one new row and then cleared. That row gets bit
					// 32768 when InitialCell is 0 or a table is embedded, TerFlags8 bit 2048 is
					// clear, and no undo is running.
					if (True(rtf.flags1 & 64))
					   {			/* save row def stuff */
						    close = (rtf.InitialCell == 0 || rtf.EmbedTable)
	                            && False(e.TerFlags8 & 2048);
						if (!e.InUndo)
						   {
								if (close)
									e.TableRow[slot].flags |= 32768;
						   }
						tc.ResetUintFlag(ref rtf.flags1, 64);
					   }
				   }
			   }
	
			if (True(e.TerFlags7 & 256))
				e.TableRow[slot].flow = 2;
			// When pasting a column, RtfLastCellX walks forward by ColSpan to the column
			// InitTblCol. For example, with InitTblCol 3 and spans of 1 it stops on the third
			// cell; with spans 2,1 it stops on the second.
			bool cols = (rtf.PastingColumn && rtf.InitTblCol >= 0) && True(e.TableRow[slot].flags & 16384);

			// The current cell is cleared unless the row kept its cells through bit 16.
			if (False(e.TableAux[slot].flags & 16))
					e.RtfCurCellId = 0;

			e.RtfLastCellX = 0;
			int cnt;
			if (cols)
			   {
				cnt = rtf.InitTblCol;
				if (cnt > 0)
				   {
					e.RtfLastCellX = e.TableRow[slot].FirstCell;
					while (cnt > 1 && e.cell[e.RtfLastCellX].NextCell > 0)
					  {
						cnt -= e.cell[e.RtfLastCellX].ColSpan;
						e.RtfLastCellX = e.cell[e.RtfLastCellX].NextCell;
					  }
				   }
			   }
	
			// Resets all 21 border slots and the cell defaults; pads of -1 mean unset.
			for (a = 0; a < 21; a++)
			   {
				group[CurGroup].BorderWidth[a] = 0;
				group[CurGroup].BorderColor[a] = tc.CLR_AUTO;
			   }
			group[CurGroup].CellShading = 0;
			group[CurGroup].CellPatBC = tc.CLR_WHITE;
			group[CurGroup].CellPatFC = System.Drawing.Color.Black;
			group[CurGroup].CellColSpan = 1;
			group[CurGroup].TextAngle = 0;
			group[CurGroup].CellBorderType = 8;
			group[CurGroup].ClLeftPad = group[CurGroup].ClRightPad =
			                    group[CurGroup].ClTopPad = group[CurGroup].ClBotPad = -1;
			group[CurGroup].ClPadFlags = 0;
	
			group[CurGroup].TblInd = 0;
			group[CurGroup].TblIndType = 0;
			group[CurGroup].RowSpaceBef = 0;
			group[CurGroup].RowSpaceBefType = 0;
		    // Bit 1 marks the row as defined. TableRead lets SetRtfTableInfo keep InsertBefCell.
		    e.TableAux[e.RtfCurRowId].flags |= 1;
			rtf.TableRead = true;
			return true;
		}
		
		/// <summary>
		/// Maps BorderType 14, 15, 16 and 17 to section border bits 1, 2, 4 and 8 and to slots 0 to
		/// 3. It then copies the group's width and space at index BorderType into that slot. Any
		/// other type changes nothing, and the result is always true.
		/// </summary>
		internal bool SetRtfSectBorders(ref tc.StrRtfGroup group, int BorderType)
		{
			int surround = -1;
			tc.ClsRtf rtf = group.rtf;

			if (BorderType == 16)
			   {
				rtf.sect.border |= 4;
				surround = 2;
			   }
			else if (BorderType == 17)
			   {
				rtf.sect.border |= 8;
				surround = 3;
			   }
			else if (BorderType == 14)
			   {
				rtf.sect.border |= 1;
				surround = 0;
			   }
			else if (BorderType == 15)
			   {
				rtf.sect.border |= 2;
				surround = 1;
			   }

			if (surround >= 0)
			   {
				rtf.sect.BorderWidth[surround] = group.BorderWidth[BorderType];
				rtf.sect.BorderSpace[surround] = group.BorderSpace[BorderType];
			   }
			return true;
		}
		
		internal bool SetRtfSectPaperSize(tc.ClsRtf rtf)
		{
			// Passes the section paper width and height through InchesToTwips to SetRtfPaperSize,
			// which writes the paper kind into rtf.sect.PprKind.
			return SetRtfPaperSize(rtf,
				            (int) InchesToTwips(rtf.sect.PprWidth),
					        (int) InchesToTwips(rtf.sect.PprHeight), out rtf.sect.PprKind);
		}
		
		/// <summary>
		/// Brings the table position in line with the group's InTable state before text is placed.
		/// In order, it adjusts the nesting level, restores or parks the row, advances past a cell
		/// with bit 8, and creates a level-1 cell when none exists. It returns false only when
		/// creating a cell fails, and returns true at once in XML.
		/// </summary>
		internal bool SetRtfTableInfo(ref tc.StrRtfGroup CurGroup)
		{
			tc.ClsRtf rtf = CurGroup.rtf;
	
			if (rtf.InXml)
				return true;

			// Nesting is left alone while flags1 bit 128 is set.
			if (rtf.CurTblLevel != CurGroup.level && False(rtf.flags1 & 128))
				SetRtfTblLevel(rtf, rtf.GroupLevel, CurGroup.level, rtf.CurTblLevel);

			// Leaving a table parks the current row, cell and last cell in the Open* fields.
			// Entering it again with no current row restores them, so text between rows resumes
			// the same row.
			if (CurGroup.InTable && e.RtfCurRowId <= 0 && rtf.OpenRowId > 0)
			   {
				e.RtfCurRowId   = rtf.OpenRowId;
				e.RtfCurCellId  = rtf.OpenCellId;
				e.RtfLastCellX  = rtf.OpenLastCellX;
			   }
			if (!CurGroup.InTable)
				   {
				if (e.RtfCurRowId > 0)
				   {
					rtf.OpenRowId      = e.RtfCurRowId;
					rtf.OpenCellId     = e.RtfCurCellId;
					rtf.OpenLastCellX  = e.RtfLastCellX;
				   }
				e.RtfCurRowId  = e.RtfCurCellId = e.RtfLastCellX = 0;
			   }
	
		    // code is the first character of the pending output, or 0 when it is empty. A code of
		    // 18 stops the cell changes below.
		    int code = (True(rtf.OutBuf) && rtf.OutBuf.Length > 0) ? rtf.OutBuf[0] : 0;
			// A current cell with CellAux bit 8 is passed over. A next cell is created if none
			// exists.
			if (CurGroup.InTable && e.RtfCurCellId > 0 &&
			             True(e.CellAux[e.RtfCurCellId].flags & 8) && code != 18)
					{
				if (e.cell[e.RtfCurCellId].NextCell <= 0 && !CreateRtfCell(rtf, rtf.group, rtf.GroupLevel))
	                return false;
				e.RtfCurCellId = e.cell[e.RtfCurCellId].NextCell;
			}
			if (rtf.CurTblLevel == 1 && CurGroup.InTable && e.RtfCurCellId == 0 && code != 18)
			{
				if (e.RtfCurRowId == 0)
					SetRtfRowDefault(rtf, rtf.group, rtf.GroupLevel);

				if (!CreateRtfCell(rtf, rtf.group, rtf.GroupLevel))
                    return false;
			}
			// Marks the row as holding content: bit 4 cleared, bit 16 set.
			if (e.RtfCurRowId > 0)
			   {
				tc.ResetUintFlag(ref e.TableAux[e.RtfCurRowId].flags, 4);
				e.TableAux[e.RtfCurRowId].flags |= 16;
			   }
			// InsertBefCell is dropped when no row definition has been read, or when that cell
			// sits at a shallower level than the current cell.
			if (False(rtf.TableRead))
					rtf.InsertBefCell = 0;
			if (rtf.InsertBefCell > 0 && e.RtfCurCellId > 0 &&
			    e.cell[rtf.InsertBefCell].level < e.cell[e.RtfCurCellId].level)
					rtf.InsertBefCell = 0;

			return true;
		}
		
		/// <summary>
		/// Moves the table state from PrevLevel to NewLevel; here CurGroup is a group index. Going
		/// down marks the open and current rows with bit 4, saves the old level's info and loads
		/// the new one's. Going up opens each level in turn.
		/// </summary>
		internal bool SetRtfTblLevel(tc.ClsRtf rtf, int CurGroup, int NewLevel, int PrevLevel)
		{
			tc.StrRtfGroup[] group = rtf.group;
			   
			if (rtf.InXml)
				return true;
				
		    int c;
			if (NewLevel == PrevLevel)
				return true;
	
			if (NewLevel < PrevLevel)
			   {		/* pop cel attributes */
				if (rtf.OpenRowId > 0)
				   {
					e.TableAux[rtf.OpenRowId].flags |= 4;
					}
				if (e.RtfCurRowId > 0)
					e.TableAux[e.RtfCurRowId].flags |= 4;
	
				SaveRtfLevelInfo(rtf, PrevLevel);
				GetRtfLevelInfo(rtf, NewLevel);
				group[CurGroup].level = rtf.CurTblLevel = NewLevel;
				return true;
			   }
	
			SaveRtfLevelInfo(rtf, rtf.CurTblLevel);
	
			// For example, with RtfInitLevel 0 and EmbedTable, init_level is 1. A PrevLevel of 0
			// is raised to 1, so levels 2 up to NewLevel are opened.
			int init_level = e.RtfInitLevel;
			if (rtf.EmbedTable)
				init_level++;  /* otherwise always refers back to outside table */
			if (PrevLevel < init_level)
		    		PrevLevel = init_level;
			GetRtfLevelInfo(rtf, PrevLevel);
			// For each new level c, the enclosing level first gets a row and cell if its row lacks
			// aux bits 1 and 32, and skips a bit-8 cell. Its state is saved under c-1. All
			// positions are then cleared and a fresh row is started at level c, with a cell unless
			// gflags2 bit 64 is set. With PrevLevel 1 and NewLevel 3 this runs for c = 2 and 3.
			for (c = PrevLevel + 1; c <= NewLevel; c++)
			   {  /* begin new level */
	
				if (group[CurGroup].InTable && e.RtfCurRowId <= 0 && rtf.OpenRowId > 0)
				   {
					e.RtfCurRowId   = rtf.OpenRowId;
					e.RtfCurCellId  = rtf.OpenCellId;
					e.RtfLastCellX  = rtf.OpenLastCellX;
				   }
				if (e.RtfCurRowId <= 0 || False(e.TableAux[e.RtfCurRowId].flags & 33))
				   {
					rtf.CurTblLevel = c - 1;
					SetRtfRowDefault(rtf, group, CurGroup);
					CreateRtfCell(rtf, group, CurGroup);
				   }
				if (e.RtfCurCellId > 0 && True(e.CellAux[e.RtfCurCellId].flags & 8))
				   {
					if (e.cell[e.RtfCurCellId].NextCell <= 0
						&& !CreateRtfCell(rtf, rtf.group, rtf.GroupLevel))
		                return false;
					e.RtfCurCellId = e.cell[e.RtfCurCellId].NextCell;
				   }
				SaveRtfLevelInfo(rtf, c - 1);
				group[CurGroup].level = rtf.CurTblLevel = c;
				e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
				rtf.OpenRowId = rtf.OpenCellId = rtf.OpenLastCellX = 0;
				rtf.InitTblCol = -1;
				rtf.PastingColumn = false;
				if (!SetRtfRowDefault(rtf, group, CurGroup))
					return false;
				if (False(group[CurGroup].gflags2 & 64) && !CreateRtfCell(rtf, group, CurGroup))
	                return false;
				rtf.group[CurGroup].InTable = true;
			   }
			return true;
		}
	
		/// <summary>
		/// Ids below 5000 index XlateLs directly, and negative or too-large ids return false. Ids
		/// of 5000 and above are appended as pairs to XlateLs2 and XlateLsOr2, returning false when
		/// the tables are full. A repeated id is appended again.
		/// </summary>
		internal bool SetXlateLs(tc.ClsRtf rtf, int RtfLs, int lsor)
		{
			if (RtfLs < 5000)
			   {
				if (RtfLs < 0 || RtfLs >= rtf.XlateLs.Length)
					return false;
				rtf.XlateLs[RtfLs] = lsor;
			   }
			else
			   {
				if (rtf.TotalXlateLs2 < 0 || rtf.TotalXlateLs2 >= rtf.XlateLs2.Length
				    || rtf.TotalXlateLs2 >= rtf.XlateLsOr2.Length)
					return false;
				rtf.XlateLs2   [rtf.TotalXlateLs2] = RtfLs;
				rtf.XlateLsOr2 [rtf.TotalXlateLs2] = lsor;
				rtf.TotalXlateLs2++;
			   }
			return true;
		}
	
		/// <summary>
		/// Reads words until the group open at entry closes. Returns 0 when it closes, or at once
		/// in XML, and 1 when GetRtfWord fails.
		/// </summary>
		internal int SkipRtfGroup(tc.ClsRtf rtf)
		{
			int InstLevel = 0;
			    
		    int cnt;
			if (rtf.InXml)
				return 0;
			
			InstLevel = rtf.GroupLevel;
			while (true)
			{
				if (! GetRtfWord(rtf))
					return 1;
				if (rtf.IsControlWord && rtf.CurWord == "bin")
				   {
					// The bin parameter gives a count of raw characters, which are read with
					// GetRtfChar so they are not parsed as braces or words. For example, bin with
					// 5 consumes 5 characters.
					int len = (int) rtf.DoubleParam;  /* get binary data */
					rtf.WordLen = 0;  /* don't save in control buf */
					cnt = 0;
					do
					   {
						if (! GetRtfChar(rtf))
							break;  /* nest level already adjusted */
						cnt++;
					   }
					while (cnt < len);
					continue;
				   }
				// Reading stops only when a group end drops GroupLevel below the entry level. With
				// InstLevel 4, it returns when the level reaches 3.
				if (! rtf.GroupEnd || rtf.GroupLevel >= InstLevel)
					continue;
				return 0;
			}
		}
		
		/// <summary>
		/// Flushes pending text, tags the groups with FieldId 6 and sends an opening brace, then
		/// sets gflags bit 131072 from ControlGroupLevel up. Finally it either handles a Unicode
		/// character or copies the current word into the output buffer.
		/// </summary>
		internal bool StartRtfDataField(tc.ClsRtf rtf, int InstGroupLevel, int ControlGroupLevel, bool FirstWord, int UChar)
		{
            string save = "";
			int level;
			
			// While IgnoreCount is positive, the pending text is held aside with the count zeroed,
			// so the flush and the brace are unaffected. Both are restored only in the non-Unicode
			// path.
			int flags = rtf.group[rtf.GroupLevel].IgnoreCount;
			if (flags > 0)
			{
				save = rtf.OutBuf;
				rtf.OutBuf = "";
				rtf.OutBufLen = 0;
				rtf.group[rtf.GroupLevel].IgnoreCount = 0;
			}
			if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
				return false;

			for (level = InstGroupLevel; level <= rtf.GroupLevel; level++)
					rtf.group[level].FieldId = 6;

			// The style is saved and restored so that bit 512 applies only to the brace.
			int save2 = rtf.group[rtf.GroupLevel].style;
			rtf.group[rtf.GroupLevel].style |= 512;
			rtf.OutBuf = "{";
			rtf.OutBufLen = rtf.OutBuf.Length;
			if (!SendRtfText(rtf))
				return false;
			rtf.group[rtf.GroupLevel].style = save2;

			for (level = ControlGroupLevel; level <= rtf.GroupLevel; level++)
					rtf.group[level].gflags |= 131072;
	
			if (UChar != 0)
			   {
				DoRtfUnicodeChar(rtf, rtf.GroupLevel);
			   }
			else
			   {
				if (flags > 0)
				   {
					rtf.OutBuf = save;
					rtf.OutBufLen = save.Length;
					rtf.group[rtf.GroupLevel].IgnoreCount = flags;
				   }

				// Leading spaces are trimmed for the first word or a one-character word.
				if (FirstWord || rtf.CurWord.Length == 1)
						rtf.CurWord = rtf.CurWord.TrimStart(' ');
	
				rtf.WordLen = rtf.CurWord.Length;
				CopyToOutBuf(rtf);
			   }
			return true;
		}
	
		/// <summary>
		/// Writes val as four bytes, low byte first, and returns the index after them. For example,
		/// 0x01020304 at idx 10 fills mem[10..13] with 04,03,02,01 and returns 14. mem must have
		/// room for four bytes.
		/// </summary>
		internal int StuffRtfInt(byte[] mem, int idx, int val)
		{
			mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++; mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++; mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++; mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++;
			return idx;
		}
	
		/// <summary>
		/// Writes the two bytes of val, low byte first, and returns idx+2.
		/// </summary>
		internal int StuffRtfWord(byte[] mem, int idx, ushort val)
		{
			mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++; mem[idx] = (byte)(val & 0xff);
			val >>= 8;
			idx++;
			return idx;
		}
	
		/// <summary>
		/// Creates the control's handle if it is missing, reads the file into memory and inserts it
		/// as RTF text. Returns false when the file read yields null.
		/// </summary>
		public bool TerInsertRtfFile(string FileName, int line, int col, bool repaint)
		{
		    int size;
			if (!e.IsHandleCreated)
               e.TerCreateControl();
                
			char[] mem;
			if ((mem = e.TerFileToMem(FileName, out size)) == null)
				return false;
	
			return e.InsertRtfBuf(new string(mem), line, col, repaint);
		}
	
		/// <summary>
		/// At the end of a stylesheet entry, maps the entry's RTF style number to an editor style
		/// slot, reusing a same-named style or filling a new one from the group's attributes.
		/// Nothing is done while gflags2 bit 32 is set; otherwise it returns false only on
		/// allocation failure or a full style table.
		/// </summary>
		internal bool UpdateRtfStylesheet(tc.ClsRtf rtf)
		{
			int RtfListId;
			int type = 2;
			tc.StrRtfGroup group = GetRtfGroup(rtf, out RtfListId);
			if (False(rtf.group[rtf.GroupLevel].gflags2 & 32))
			   {
				// The name is trimmed and loses one trailing semicolon: " Heading 1;" becomes
				// "Heading 1".
				string name = rtf.OutBuf.Trim();
	 			int i = name.Length;
				if (i > 0 && name[i - 1] == ';')
						i--;
				name = name.Substring(0, i);
				rtf.OutBuf = "";
				rtf.OutBufLen = 0;
				tc.StrRtfGroup g = rtf.group[rtf.GroupLevel];
				// gflags bit 8 marks a character style (type 1) keyed by CharStyId; otherwise it
				// is a paragraph style (type 2) keyed by ParaStyId.
				if (True(g.gflags & 8))
						type = 1;

				int idx;
				if (type == 2)
						idx = g.ParaStyId;
				else
						idx = g.CharStyId;

				// The RtfSID table in the list group grows to idx+1, with new entries set to -1.
				// It is stored back into rtf.group[RtfListId], and ReAlloc returning null reports
				// error 108.
				if (idx >= group.MaxRtfSID)
				   {
	 				if ((group.RtfSID = ReAlloc(group.RtfSID, idx + 1)) == null)
	 				   {
						PrintError(108,	"UpdateRtfStyleSheet");
	 					return false;
	 				   }

					for (i = group.MaxRtfSID; i <= idx; i++)
						group.RtfSID[i] = -1;
	 				group.MaxRtfSID = idx + 1;
					rtf.group[RtfListId] = group;
	 			   }
	
	 			i = 0;
	 			// Finds an in-use style of the same type with the same name, ignoring case. A
	 			// match at index 2 or above, or any match when RtfInput is 2 or more, keeps its
	 			// attributes. Indexes 0 and 1 are otherwise overwritten from the group.
	 			for (; i < e.TotalSID; i++)
					if (e.StyleId[i].InUse && e.StyleId[i].type == type &&
	 					strcmpi(name, e.StyleId[i].name) == 0)
	 						break;

				if (i < e.TotalSID)
				   {
					group.RtfSID[idx] = i;
	                if (i > 1 || e.RtfInput >= 2)
						return true;
	 			   }
	 			else
				   {
					i = GetStyleIdSlot();
	 				if (i < 0)
						return false;
					e.StyleId[i] = NewStyleId();
	 			   }
	
				e.StyleId[i].InUse = true;
				e.StyleId[i].type = type;
				e.StyleId[i].RtfIndex = idx;
				group.RtfSID[idx] = i;
				e.StyleId[i].name = name;
				e.StyleId[i].next = g.NextStyId;
				e.StyleId[i].TypeFace = g.TypeFace;
				e.StyleId[i].TypeFaceDB = g.TypeFaceDB;
				e.StyleId[i].TypeFaceHi = g.TypeFaceHi;
				e.StyleId[i].TypeFaceCs = g.TypeFaceCs;
				e.StyleId[i].FontFamily = 0;
				// For example, PointSize2 24 gives TwipsSize 240.
				e.StyleId[i].TwipsSize = g.PointSize2 * 10;
				e.StyleId[i].style = g.style;
				e.StyleId[i].TextColor = g.TextColor;
				e.StyleId[i].TextBkColor = g.TextBkColor;
				e.StyleId[i].UlineColor = g.UlineColor;
				e.StyleId[i].expand= g.expand;
				e.StyleId[i].CharScaleX= g.CharScaleX;
				e.StyleId[i].offset = g.offset;
				e.StyleId[i].lang = g.lang;
				e.StyleId[i].LeftIndentTwips = g.LeftIndent;
				e.StyleId[i].RightIndentTwips = g.RightIndent;
				e.StyleId[i].FirstIndentTwips = g.FirstIndent;
				e.StyleId[i].ParaFlags = g.flags;
				e.StyleId[i].pflags = g.pflags & PFLAG_STYLES;
				e.StyleId[i].shading = g.ParShading;
				e.StyleId[i].ParaFlow = g.flow;
				e.StyleId[i].SpaceBefore = g.SpaceBefore;
				e.StyleId[i].SpaceAfter = g.SpaceAfter;
				e.StyleId[i].SpaceBetween = g.SpaceBetween;
				e.StyleId[i].LineSpacing = g.LineSpacing;
				e.StyleId[i].ParaBkColor = g.ParaBkColor;
				e.StyleId[i].ParaBorderColor = g.ParaBorderColor;
				e.StyleId[i].OutlineLevel = g.OutlineLevel;

				// Frame placement is stored only for paragraph styles read from XML.
				if (rtf.InXml && type == 2)
				   {
					e.StyleId[i].x = g.ParaFrameInfo.x;  /* default frame info */
					e.StyleId[i].y = g.ParaFrameInfo.y;
					e.StyleId[i].width = g.ParaFrameInfo.width;
					e.StyleId[i].height = g.ParaFrameInfo.height;
					e.StyleId[i].DistFromTextLeft = g.ParaFrameInfo.DistFromTextLeft;
					e.StyleId[i].DistFromTextRight = g.ParaFrameInfo.DistFromTextRight;
					e.StyleId[i].ZOrder  = g.ParaFrameInfo.ZOrder;
					e.StyleId[i].FrmFlags    = g.FrmFlags;
					e.StyleId[i].FrmFlags2   = g.FrmFlags2;
				   }
	
				// A character style has its flags replaced by 1. gflags2 bit 256 then adds bit 8.
				if (type == 1)
					e.StyleId[i].flags = 1;
				if (True(g.gflags2 & 256))
					e.StyleId[i].flags |= 8;
				// List handling mirrors SetRtfParaId. ls is looked up only once the list table has
				// been read; before that, the RTF list id is kept in RtfLs. In XML, RtfLs and lvl
				// are stored in all cases.
				if (g.RtfLs > 0)
				   {
					g.flags |= 8;
					tc.StrBlt _strBlt = new tc.StrBlt() ;
				    g.blt = _strBlt.init();
					g.blt.NumberType = 5;
				   }
				if (rtf.ListRead)
					g.blt.ls = RtfLsToLsOr(rtf, g.RtfLs);
				else
					g.blt.ls = 0;
				g.blt.lvl = g.ListLvl;
				if (True(g.flags & 8))
					e.StyleId[i].BltId = NewBltId(0, g.blt);

				if (rtf.ListRead)
					e.StyleId[i].RtfLs = -1;
				else
					e.StyleId[i].RtfLs = g.RtfLs;

				if (rtf.InXml)
				   {
					e.StyleId[i].RtfLs = g.RtfLs;
					e.StyleId[i].lvl = g.ListLvl;
				   }

				e.StyleId[i].ParaMask = g.ParaMask;
				e.StyleId[i].StyleMask = g.StyleMask;
				e.StyleId[i].CharMask = g.CharMask;
				e.StyleId[i].TabId = NewTabId(0, g.tab);
				// g is written back so that the flag and bullet changes made to the local copy are
				// kept in the group.
				rtf.group[rtf.GroupLevel] = g;
			} /* not ESID */
			return true;
		}
	
		/// <summary>
		/// Only for a group with gflags bit 536870912; otherwise x comes back unchanged. x is first
		/// mapped from the shape's geometry span into RelLeft/RelWidth. With no span or a zero
		/// RelWidth, RelLeft is just added. The result is then scaled from the group's
		/// GroupLeft/GroupWidth space to its placed left and width.
		/// </summary>
		internal int XlateRtfGroupPointX(tc.ClsRtf rtf, int x, bool flip, int InstGroup, int RelLeft, int RelWidth)
		{
			int GeoLeft = 0;
			tc.StrRtfGroup[] group = rtf.group;
			if (True(group[InstGroup].gflags & 536870912))
			   {
				int OrgX = group[InstGroup].shape.GeoLeft;
				if (group[InstGroup].shape.GeoLeft != 0 || group[InstGroup].shape.GeoRight != 0)
					GeoLeft = Math.Abs(group[InstGroup].shape.GeoRight - OrgX);

				int newx;
				if (GeoLeft != 0 && RelWidth != 0)
				   {
					newx = x - OrgX;
					newx = MulDiv(newx, RelWidth, GeoLeft) + RelLeft;
				   }
				else
					newx = x + RelLeft;

				int GroupWidth = group[InstGroup].ShpGrp.GroupWidth;
				int GroupShapeWidth = group[InstGroup].ShpGrp.width;
				return group[InstGroup].ShpGrp.left + MulDiv(newx-group[InstGroup].ShpGrp.GroupLeft, GroupShapeWidth, GroupWidth);
			    }

			return x;
		}
	
		/// <summary>
		/// Vertical form of XlateRtfGroupPointX. It uses GeoTop and GeoBot, RelTop and RelHeight,
		/// then GroupTop and GroupHeight onto the group's top and height.
		/// </summary>
		internal int XlateRtfGroupPointY(tc.ClsRtf rtf, int y, bool flip, int InstGroup, int RelTop, int RelHeight)
		{
			int GeoTop = 0;
			tc.StrRtfGroup[] group = rtf.group;
			if (True(group[InstGroup].gflags & 536870912))
			   {
				int OrgY = group[InstGroup].shape.GeoTop;
				if (group[InstGroup].shape.GeoTop != 0 || group[InstGroup].shape.GeoBot != 0)
					GeoTop = Math.Abs(group[InstGroup].shape.GeoBot - OrgY);

				int newy;
				if (GeoTop != 0 && RelHeight != 0)
				   {
					newy = y - OrgY;
					newy = MulDiv(newy, RelHeight, GeoTop) + RelTop;
				   }
				else
					newy = y + RelTop;

				int GroupHeight = group[InstGroup].ShpGrp.GroupHeight;
				int GroupShapeHeight = group[InstGroup].ShpGrp.height;
				return group[InstGroup].ShpGrp.top + MulDiv(newy-group[InstGroup].ShpGrp.GroupTop, GroupShapeHeight, GroupHeight);
			   }
			return y;
		}
	}
}


namespace SELVELOR
{
	internal partial class CRtfr : COp 
	{
		// Make a list slot for a hidden list.
		internal int MakeRtfHiddenList(tc.ClsRtf rtf) 
		{
			int j;

			/* hard coded settings */
			int level_count = 9;

			/* make a dummy list */
			/* get next list and template ids */
			int next_list_id = 0;
			int next_tmpl_id = 0;
			// The new list and template ids are one above the largest ids in use. For example, if
			// the existing ids are 3 and 7, the new list gets 8. This keeps the ids unique.
			for (j = 0; j < e.TotalLists; j++) 
			{
				if (e.list[j].id > next_list_id)
					next_list_id = e.list[j].id;
				if (e.list[j].TmplId > next_tmpl_id)
					next_tmpl_id = e.list[j].TmplId;
			}
			next_list_id++;
			next_tmpl_id++;

			/* find list slot */
			int slot = GetListSlot();
			if (slot < 0)
				return 0;

			/* init list */
			e.list[slot].InUse = true;
			e.list[slot].id = next_list_id;
			e.list[slot].TmplId = next_tmpl_id;
			e.list[slot].FontId = 0;
			e.list[slot].LevelCount = level_count;
			e.list[slot].flags = 0;
			if (rtf.InXml) 
				e.list[slot].name = "default " + slot.ToString();
			else
				e.list[slot].name = "hidden " + slot.ToString();
			e.list[slot].level = new tc.StrListLevel[level_count];

			/* init levels */
			tc.StrListLevel[] lev = e.list[slot].level;
			for (j = 0; j < level_count; j++) 
			{
				// For XML input the levels get NumType 0 and a one-character level text. Otherwise
				// they get NumType 255 and empty text.
				lev[j].NumType = rtf.InXml ? 0 : 255;
				lev[j].start = 1;
				lev[j].CharAft = 0;
				lev[j].text = new char[50];

				lev[j].text[0] = '\0';
				if (rtf.InXml) 
				{
					lev[j].text[0] = '\x0001';
					lev[j].text[1] = '\0';
				}
			}
			/* make an list override like Word does */
			int OrSlot = GetListOrSlot();
			// Returns 0 on failure, the same as line 35, so 0 is not a usable override slot for
			// callers.
			if (OrSlot < 0)
				return 0;
			e.ListOr[OrSlot].InUse = true;
			e.ListOr[OrSlot].ListIdx = slot;
			e.ListOr[OrSlot].LevelCount = 0;
			return OrSlot;
		}
		/// <summary>
		/// Make a RTF internal object
		/// </summary>
		internal bool MakeRtfObject(tc.ClsRtf rtf,byte[] data,int ObjectType,int ObjectSize,int ObjectAspect,bool ObjectUpdate) 
		{
			tc.StrRtfObject obj;
			int idx = rtf.GroupLevel;
			tc.StrRtfGroup[] grp = rtf.group;
			tc.StrRtfPict pict;

			pict = default(tc.StrRtfPict);
			obj.ObjectType = ObjectType;
			obj.ObjectSize = ObjectSize;
			obj.ObjectAspect = ObjectAspect;
			obj.ObjectUpdate = ObjectUpdate;
			obj.pict = e.CurObject;
			obj.data = data;
			/* scale top level images to fit column width */
			if (e.CurObject > 0 && True(grp[idx].gflags & 33554432) && e.RtfParaFID > 0 && e.TerFont[e.CurObject].PictWidth > e.ParaFrame[e.RtfParaFID].width - 2 * e.ParaFrame[e.RtfParaFID].margin) 
			{
				int pid = e.CurObject;
				int height = e.ParaFrame[e.RtfParaFID].width - 2 * e.ParaFrame[e.RtfParaFID].margin;
				e.TerFont[pid].PictHeight = e.TerFont[pid].OrigPictHeight = MulDiv(e.TerFont[pid].PictHeight, height, e.TerFont[pid].PictWidth);
				e.TerFont[pid].PictWidth = e.TerFont[pid].OrigPictWidth = height;
				SetPictSize(pid, TwipsToScrY(e.TerFont[pid].PictHeight), TwipsToScrX(e.TerFont[pid].PictWidth), true);
				/* for printing */
				XlateSizeForPrt(pid);
			}
			ImportRtfData(8, ref rtf.group[rtf.GroupLevel], null, pict, obj);
			return true;
		}

		/// <summary>
		/// Merge cells for RTF reader
		/// </summary>
		internal int MergeRtfColCells(tc.ClsRtf rtf, int CurCell) 
		{
			int PrevCell = e.cell[CurCell].PrevCell;
			int NextCell = e.cell[CurCell].NextCell;
			int row = e.cell[CurCell].row;

			/* do nothing if no cells to merge with */
			if (PrevCell < 0)
				PrevCell = 0;
			if (NextCell < 0)
				NextCell = 0;
			// With no earlier cell there is nothing to merge into, so the current cell is kept and
			// the next cell is returned.
			if (PrevCell <= 0)
				return NextCell;

			/* merge cell entries */
			if (PrevCell > 0) 
			{
				if (PrevCell > 0) 
				{
					e.cell[PrevCell].NextCell = NextCell;
					e.cell[PrevCell].width += e.cell[CurCell].width;
					e.cell[PrevCell].ColSpan++;
					// The merged cell takes its border bit 8, border width and border color at
					// index 3 from the absorbed cell. These describe the far edge of the merged
					// cell.
					tc.ResetUintFlag(ref e.cell[PrevCell].border, 8);
					e.cell[PrevCell].border |= (e.cell[CurCell].border & 8);
					e.cell[PrevCell].BorderWidth[3] = e.cell[CurCell].BorderWidth[3];
					e.cell[PrevCell].BorderColor[3] = e.cell[CurCell].BorderColor[3];	/* color too */
				}
				if (NextCell > 0)
					e.cell[NextCell].PrevCell = PrevCell;

				/* adjust row state */
				if (e.TableRow[row].FirstCell == CurCell)
					e.TableRow[row].FirstCell = NextCell;
				if (e.TableRow[row].LastCell == CurCell)
					e.TableRow[row].LastCell = PrevCell;

				/* fix cell refs in lines */
				for (int j = 0; j < e.TotalLines; j++) 
				{
					/* prior cell line gets terminator */
					if (e.text[j].cid == PrevCell) 
					{
						int k = e.text[j].len;
						char[] txt = e.text[j].txt;
						if (k > 0 && txt[k - 1] == e.CellChar) 
						{
							TransferTags(j, k - 1);
							LineAlloc(j, k, k - 1);
						}
					}
					/* local cell line takes prior number */
					if (e.text[j].cid == CurCell)
						e.text[j].cid = PrevCell;
				}
				/* cell to be removed */
				DelCell(CurCell);
			}
			return NextCell;
		}

		/* Remerge pieces after line splits and tag promotions */
		internal bool MergeRtfLinePieces(int FirstLine, int LastLine) 
		{
			int j, k, start_cfmt = 0;
			/* get chars of paragraph */
			char[] txt_buf = new char[1];
			ushort[] cfmt_buf = new ushort[1];

			int CurPos = 0;
			// The cursor offset is counted as a flat character position from the document start. A
			// paragraph mark from FirstLine through LastLine is not counted, because the merge below
			// strips those marks, so the offset still lands on the same character afterwards.
			for (j = 0; j <= e.CurLine; j++) 
			{
				int count;
				if (j < e.CurLine)
					count = e.text[j].len;
				else
					count = e.CurCol;
				CurPos += count;
				if (count > 0 && j >= FirstLine && j <= LastLine && e.text[j].txt[count - 1] == e.ParaChar)
					CurPos--;
			}
			/* merge complete paragraph */
			int count2 = 0;
			for (j = FirstLine; j <= LastLine; j++) 
			{
				if (count2 == 0)
					start_cfmt = j;
				int count = e.text[j].len;
				char[] txt = e.text[j].txt;
				char term;
				if (count > 0)
					term = txt[count - 1];
				else
					term = '\0';
				bool last_piece = false;
				if (term == e.ParaChar || lstrchr(e.BreakChars, term))
					last_piece = true;
				if (last_piece) 
				{
					LineAlloc(j, count, count - 1);
					count = e.text[j].len;
				}
				/* line too long to merge */
				if (count2 == 0 && count >= 1000)
					continue;
				int SplitAt = -1;
				// Adding this line would take the buffer to 1000 characters or more. Stepping j
				// back makes the pieces buffered so far a paragraph of their own, and the next
				// pass reads this line again as the start of a new run.
				if (count2 > 0 && count2 + count >= 1000) 
				{
					SplitAt = --j;
				}
				if (SplitAt == -1) 
				{
					txt = e.text[j].txt;
					ushort[] cfmt = OpenCfmt(j);
					txt_buf = ReAlloc(txt_buf, count2 + count);
					cfmt_buf = ReAlloc(cfmt_buf, count2 + count);
					for (k = 0; k < count; k++) 
					{
						txt_buf[count2 + k] = txt[k];
						cfmt_buf[count2 + k] = cfmt[k];
					}
					CloseCfmt(j);
					count2 += count;
					if (last_piece || j == LastLine)
						SplitAt = j;
				}
				if (SplitAt != -1) 
				{
					if (SplitAt < start_cfmt)
						SplitAt = start_cfmt;
					// A single-line run is already in place. Otherwise the buffered text is
					// written into its first line, and the SplitAt - start_cfmt lines after it are
					// deleted. j and LastLine move back by the same count so they keep pointing at
					// the same text.
					if (SplitAt > start_cfmt) 
					{
						LineAlloc(start_cfmt, e.text[start_cfmt].len, count2);
						txt = e.text[start_cfmt].txt;
						ushort[] cfmt = OpenCfmt(start_cfmt);
						for (k = 0; k < count2; k++) 
						{
							txt[k] = txt_buf[k];
							cfmt[k] = cfmt_buf[k];
						}
						CloseCfmt(start_cfmt);
						count = SplitAt - start_cfmt;
						MoveLineArrays(start_cfmt + 1, count, 'D');
						j -= count;
						LastLine -= count;
					}
					count2 = 0;
				}
			}
			/* clear prior para fmt */
			for (j = FirstLine; j <= LastLine; j++) 
			{
				e.text[j].pfmt = 0;
				e.TotalPfmts = 1;
				if (True(e.text[j].tabw))
					FreeTabw(j);
			}
			e.CurLine = e.CurCol = 0;
			// This walks forward until the flat offset falls inside a line. If the offset runs
			// past the last line, the cursor goes to the end of that line.
			while (CurPos >= 0) 
			{
				if (CurPos >= e.text[e.CurLine].len) 
				{
					CurPos -= e.text[e.CurLine].len;
				} 
				else 
				{
					e.CurCol = CurPos;
					break;
				}
				if (e.CurLine >= e.TotalLines - 1) 
				{
					e.CurCol = e.text[e.TotalLines - 1].len;
					break;
				}
				e.CurLine++;
			}
			if (e.CurCol < 0)
				e.CurCol = 0;
			return true;
		}
	}
}

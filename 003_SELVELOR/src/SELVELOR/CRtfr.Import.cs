/*
 * Converts parsed RTF into the editor's line, table, frame and section arrays, with ImportRtfData
 * acting as a dispatcher keyed by action. Action 1 prepares the root group and editor state before
 * any content arrives, 4 and 6 pass a text run or a picture to ImportRtfTextLine and
 * ImportRtfPicture, 7 stores a finished section and flushes the buffered output, and 2 finalizes
 * everything once the stream ends. Action 1 must come first and action 2 last: 1 sets e.InRtfRead
 * and the starting cell, level and section values that later calls read, and 2 clears InRtfRead.
 * When e.RtfInput is 0 or 1 the whole document is replaced; for any other value content is
 * inserted at e.CurLine and inherits table, frame, section and field context from that line.
 */
namespace SELVELOR
{
	internal partial class CRtfr : COp
	{
		// 
		// Subroutine....: ImportRtfData
		// Purpose.......: Copy RTF objects to the editing buffer, including a process of
		//                 converting to internal representation.
		//
		internal bool ImportRtfData(int action, ref tc.StrRtfGroup CurGroup, object data, tc.StrRtfPict pic, tc.StrRtfObject obj)
		{
			tc.ClsRtf rtf;
			int i;
			float rv;

			// Set only on a full load in page mode when a frame other than index 0 is in use
			// without flag 16384; near the end it triggers TerRepaginate(true).
			bool AddSect = false;

			// The start and end actions skip this, so for actions 4, 6 and 7 the group's table
			// info is refreshed before each content call.
			if (action != 1 && action != 2)
			{
				SetRtfTableInfo(ref CurGroup);
			}

			switch (action)
			{

				// --------------------------------------------------------------------
				case 1:
					// set flags indicating that we're reading rtf
					e.InRtfRead = true;
					e.RtfUsesCharFlow = false;

					rtf = CurGroup.rtf;
					rtf.FirstLine = e.CurLine;

					CurGroup.TypeFace = e.TerArg.FontTypeFace;
					CurGroup.FontFamily = "nil";
					CurGroup.TypeFaceDB = e.TerArg.FontTypeFace;
					CurGroup.TypeFaceHi = e.TerArg.FontTypeFace;
					CurGroup.TypeFaceCs = e.TerArg.FontTypeFace;
					// Holds twice the point size, so a default of 12 gives 24; XML input starts at
					// a fixed 20.
					CurGroup.PointSize2 = (rtf.InXml ? 20 : (2 * e.TerArg.PointSize));
					CurGroup.TextColor = e.TerFont[0].TextColor;
					CurGroup.TextBkColor = tc.CLR_WHITE;
					CurGroup.UlineColor = tc.CLR_AUTO;

					// Every import starts outside any table; the insert branch below overwrites
					// these from the cursor's cell.
					e.RtfInitCellId = e.RtfCurCellId = e.RtfCurRowId = e.RtfLastCellX = 0;
					rtf.OpenCellId = rtf.OpenRowId = rtf.OpenLastCellX = 0;
					e.RtfInitLevel = 0;
					rtf.EmbedTable = true;

					if (e.RtfInput != 0 && e.RtfInput != 1)
					{
						// RtfInHdrFtr keeps only the PAGE_HDR_FTR bit of the cursor's paragraph
						// (zero or that mask), and OR-ing it into the group keeps inserted text in
						// the same header or footer.
						e.RtfInHdrFtr = e.PfmtId[e.text[e.CurLine].pfmt].flags & PAGE_HDR_FTR;
						rtf.flags1 |= 64;
						CurGroup.flags |= e.RtfInHdrFtr;

						e.RtfInitCellId = e.RtfCurCellId = e.text[e.CurLine].cid;
						// For undo type 'T' the starting cell is remembered but content goes
						// outside the table; with TerOpFlags2 bit 262144 during undo both ids are
						// cleared.
						if (e.InUndo && e.CurUndoType == 'T')
						{
							e.RtfCurCellId = 0;
						}
						else if (e.InUndo && True(e.TerOpFlags2 & 262144))
						{
							e.RtfInitCellId = e.RtfCurCellId = 0;
						}
						if (e.RtfCurCellId > 0)
						{
							e.RtfCurRowId = e.cell[e.RtfCurCellId].row;
							CurGroup.InTable = true;
							rtf.flags |= 4;

							rtf.InitTblCol = GetCellColumn(e.RtfCurCellId, true);

							// Unless the clipboard holds an embedded table, a table whose level
							// matches the cell (ClipTblLevel - 1 equals the cell level, or the
							// level is unknown) is merged into the current table instead of
							// nested; Alt or TerFlags9 4096 with RtfInput 2 forces nesting.
							if (!e.ClipEmbTable)
							{
								if (e.ClipTblLevel <= 0 || e.cell[e.RtfCurCellId].level == e.ClipTblLevel - 1)
								{
									bool PasteEmb = false;

									if (True(GetKeyState(18) & 32768) || True(e.TerFlags9 & 4096)) // Alt key
									{
										if (e.RtfInput == 2)
										{
											PasteEmb = true;
										}
									}
									if (!PasteEmb)
									{
										rtf.EmbedTable = false;
										if (e.cell[e.RtfCurCellId].PrevCell > 0 || False(e.TerFlags & 536870912))
										{
											rtf.PastingColumn = true;
										}
									}
								}
							}
							// A negative clipboard level is normalized to 1 after the merge
							// decision, and TerOpFlags2 bit 64 then forces nesting.
							if (e.ClipTblLevel < 0)
							{
								if (True(e.TerOpFlags2 & 64))
								{
									rtf.PastingColumn = false;
									rtf.EmbedTable = true;
								}
								e.ClipTblLevel = 1;
							}
							else if (e.ClipNumTblRows > 0 && True(e.TerOpFlags2 & 64))
							{
								rtf.PastingColumn = false;
							}

							if (!LineInfo(e.CurLine, 32))
							{
								rtf.InsertBefCell = e.RtfCurCellId;
							}
							// The import level is one deeper than the cell's, e.g. a cell at level
							// 0 gives 1; the slot below holds the parent cell so leaving a nested
							// row returns to it.
							e.RtfInitLevel = e.cell[e.RtfCurCellId].level + 1;
							CurGroup.level = rtf.CurTblLevel = e.RtfInitLevel;
							SaveRtfLevelInfo(rtf, rtf.CurTblLevel);
							if (rtf.CurTblLevel > 0)
							{
								rtf.TblLevel[rtf.CurTblLevel - 1].CurCellId = e.cell[e.RtfCurCellId].ParentCell;
							}
						}

						// determine if current pos is in a frame obj.
						e.RtfParaFID = e.text[e.CurLine].fid;
						// Copying the frame's geometry into the group places imported paragraphs
						// in the same frame; FrmFlags 2 and flags1 16384 record this.
						if (e.RtfParaFID > 0)
						{
							e.RtfParaFrameInfo.x = e.ParaFrame[e.RtfParaFID].x;
							e.RtfParaFrameInfo.y = e.ParaFrame[e.RtfParaFID].ParaY;
							e.RtfParaFrameInfo.width = e.ParaFrame[e.RtfParaFID].width;
							e.RtfParaFrameInfo.height = e.ParaFrame[e.RtfParaFID].MinHeight;
							e.RtfParaFrameInfo.DistFromTextLeft = e.ParaFrame[e.RtfParaFID].DistFromTextLeft;
							e.RtfParaFrameInfo.DistFromTextRight = e.ParaFrame[e.RtfParaFID].DistFromTextRight;
							e.RtfParaFrameInfo.ZOrder = e.ParaFrame[e.RtfParaFID].ZOrder;

							CurGroup.ParaFrameInfo = e.RtfParaFrameInfo;
							CurGroup.FrmFlags |= 2;
							rtf.flags1 |= 16384;
						}

						rtf.InitSect = GetSection(e.CurLine);
						if (True(e.TerFlags3 & 32768))
						{
							tc.ResetUintFlag(ref e.TerSect[rtf.InitSect].flags, 4);
						}
						e.IsPortrait = e.TerSect[rtf.InitSect].IsPortrait;
						if (True(e.TerFlags3 & 32768))
						{
							e.IsPortrait = true;
						}

						// Existing header/footer flags are set unless TerFlags3 bit 32768 is on
						// and the start section has no header or footer.
						if (False(e.TerFlags3 & 32768) || RtfHdrFtrExists(rtf.InitSect))
						{
							rtf.flags |= 0x0C80;
							rtf.flags1 |= 24;
							rtf.ExistingHdrFtr = true;
						}

						// A field at the cursor carries over: FieldId 7, or 6 unless the cursor
						// sits on '{', goes into InitFieldId; FieldId 2 also copies code, style
						// and AuxId when a code exists.
						i = GetCurCfmt(e.CurLine, e.CurCol);
						char Chr = GetCurChar(e.CurLine, e.CurCol);
						if ((e.TerFont[i].FieldId == 6 && Chr != '{') || e.TerFont[i].FieldId == 7)
						{
							rtf.InitFieldId = e.TerFont[i].FieldId;
						}

						if (rtf.InitFieldId == 0 && e.TerFont[i].FieldId == 2)
						{
							bool AddFld = false;
							if (e.ProtectForm)
							{
								AddFld = true;
							}
							else if (e.TerFont[i].FieldId == 2)
							{
								AddFld = true;
							}

							if (AddFld)
							{
								rtf.InitFieldId = 2;
								if (e.TerFont[i].FieldCode != null)
								{
									rtf.FieldCode = e.TerFont[i].FieldCode;
									rtf.InitStyle = e.TerFont[i].style;
									rtf.InitAuxId = e.TerFont[i].AuxId;
								}
							}
						}

						CurGroup.ParaStyId = e.PfmtId[e.text[e.CurLine].pfmt].StyId;

						if (e.TrackChanges)
						{
							CurGroup.revised = true;
							CurGroup.InsRev = e.TrackRev;
							CurGroup.InsTime = e.TrackTime;
						}

						// An undo into a document holding only one single-character line with pfmt
						// 0 sets flags2 16, which lets action 2 delete the leftover trailing line.
						if (e.InUndo && e.TotalLines == 1 && e.text[0].len == 1 && e.text[0].txt[0] == 21 && e.text[0].pfmt == 0)
						{
							rtf.flags2 |= 16;
						}
					}
					else
					{
						// Full load: every existing line is freed so the import builds the
						// document from an empty buffer.
						for (var L = 0; L < e.TotalLines; L++)
						{
							init.FreeLine(L);
						}
						e.TotalLines = 0;
						e.FileFormat = 2;
						if (CurGroup.TextColor == System.Drawing.Color.Black)
						{
							CurGroup.TextColor = tc.CLR_AUTO;
						}
						e.RtfInHdrFtr = 0;
						rtf.InitSect = 0;
						e.UseW2007Features = false;
						e.DontBalanceFarEastText = false;
					}
					// Bit 268435456 is cleared first so the value left by a previous import cannot
					// survive; afterwards it mirrors rtf.EmbedTable.
					e.TerOpFlags2 = tc.ResetFlag(e.TerOpFlags2, 268435456);
					if (rtf.EmbedTable)
					{
						e.TerOpFlags2 |= 268435456;
					}
					e.RepageBeginLine = e.CurLine;

					break;

				// --------------------------------------------------------------------
				case 2:
dm("RTF_END");

					// In this action data carries the reader object itself rather than text.
					rtf = (tc.ClsRtf)data;

					// delete prev. row overrides
					for (var RwId = 0; RwId < e.TotalTableRows; RwId++)
					{
						if (e.TableRow[RwId].InUse && True(e.TableAux[RwId].flags & 4))
						{
							DeleteRtfRow(rtf, RwId);
						}
					}

					// link the para frames
					for (var F = 0; F < e.TotalParaFrames; F++)
					{
						if (e.ParaFrame[F].NextShapeId > 0)
						{
							int TS = e.ParaFrame[F].NextShapeId;
							if (TS == e.ParaFrame[F].ShapeId)
							{
								e.ParaFrame[F].NextId = 0; // no self reference
							}
							else
							{
								int NF;
								for (NF = 0; NF < e.TotalParaFrames; NF++)
								{
									if (e.ParaFrame[NF].ShapeId == TS)
									{
										break;
									}
								}
								if (NF < e.TotalParaFrames)
								{
									e.ParaFrame[F].NextId = NF;
									e.ParaFrame[NF].PrevId = F;
								}
								else
								{
									e.ParaFrame[F].NextId = 0;
								}
							}
						}
						else
						{
							e.ParaFrame[F].NextId = 0;
						}
					}

					// Pairs with flags2 16 from action 1: the extra last line is deleted when the
					// line before it has text, and the cursor is pulled back into range.
					if (True(rtf.flags2 & 16) && e.CurLine + 1 == e.TotalLines && e.CurLine > 0 && e.text[e.CurLine - 1].len > 0)
					{
						MoveLineArrays(e.CurLine, 1, 'D');
						if (e.CurLine >= e.TotalLines)
						{
							e.CurLine = e.TotalLines - 1;
							e.CurCol = e.text[e.CurLine].len - 1;
						}
					}

					// On a full load, a final character with code 20 on the last line is removed
					// and that line's flag 2048 cleared.
					if (e.RtfInput == 0 || e.RtfInput == 1)
					{
						if (e.TotalLines > 0)
						{
							i = e.TotalLines - 1;
							if (e.text[i].len > 0)
							{
								var col = e.text[i].len - 1;
								if (e.text[i].txt[col] == 20)
								{
									MoveLineData(i, col, 1, 'D');
									tc.ResetUintFlag(ref e.text[i].flags, 2048);
								}
							}
						}
					}

					// The editor always needs at least one line, so an empty import gets one
					// initialized line.
					if (e.TotalLines == 0)
					{
						e.TotalLines = 1;
						InitLine(0);
					}

					if (!e.TerArg.WordWrap && e.RtfInput < 2)
					{
						MergeRtfLinePieces(0, e.TotalLines - 1);
					}

					// hide lines with hidden para markers
					if (True(e.TerFlags4 & 4) && e.RtfInput < 2)
					{
						HideHiddenParaMarkers();
					}

					// A single-character paragraph line inserted right after an unfinished line in
					// the same cell and frame takes that line's paragraph format.
					if (e.RtfInput >= 2 && e.CurLine < e.TotalLines && e.CurLine > 0 && False(e.text[e.CurLine - 1].flags & 1) && e.text[e.CurLine - 1].cid == e.text[e.CurLine].cid && e.text[e.CurLine - 1].fid == e.text[e.CurLine].fid && e.text[e.CurLine].len == 1 && True(e.text[e.CurLine].flags & 1) && False(e.TerOpFlags2 & 64))
					{
						// copy attributes, pfmt only for now
						e.text[e.CurLine].pfmt = e.text[e.CurLine - 1].pfmt;
					}

					// When width and height are swapped for a non-portrait section, width 8.5 and
					// height 11 become 11 and 8.5.
					if (e.RtfInput < 2 || True(e.TerFlags3 & 32768))
					{
						e.TerSect[rtf.InitSect] = rtf.sect.Copy();

						if (True(rtf.flags2 & 4) && !e.TerSect[rtf.InitSect].IsPortrait)
						{
							rv = e.TerSect[rtf.InitSect].PprWidth;
							e.TerSect[rtf.InitSect].PprWidth = e.TerSect[rtf.InitSect].PprHeight;
							e.TerSect[rtf.InitSect].PprHeight = rv;
						}
					}

					// Section flag 4096 is kept only if every section has it; if any section lacks
					// it, it is cleared on all of them.
					if (e.TotalSects > 1)
					{
						i = 0;
						for (; i < e.TotalSects; i++)
						{
							if (False(e.TerSect[i].flags & 4096))
							{
								break;
							}
						}
						if (i < e.TotalSects)
						{
							for (i = 0; i < e.TotalSects; i++)
							{
								e.TerSect[i].flags = tc.ResetFlag(e.TerSect[i].flags, 4096);
							}
						}
					}

					// The gutter is added to the left margin once per section; flag 65536 records
					// it so a later finalization does not add it again.
					for (i = 0; i < e.TotalSects; i++)
					{
						if (False(e.TerSect[i].flags & 65536))
						{
							e.TerSect[i].LeftMargin += e.TerSect[i].gutter;
							e.TerSect[i].flags |= 65536;
						}
					}

					FixNegativeIndents(rtf);
					if (e.TotalSects > 1)
					{
						RecreateSections();
					}
					SetSectPageSize();

					if (e.TerArg.PrintView)
					{
						RepairTable(true);
					}

					for (i = 0; i < e.TotalTableRows; i++)
					{
						tc.ResetUintFlag(ref e.TableAux[i].flags, 64);
					}

					// For the first row of each table with TblIndType 3, walks the NextRow chain
					// setting indent to TblInd - 108 (500 gives 392), plus RowSpaceBef when its
					// type is 3, clamped to 0 in fitted view.
					for (i = 0; i < e.TotalTableRows; i++)
					{
						if (e.TableRow[i].InUse && e.TableRow[i].PrevRow < 0 && e.TableRow[i].TblIndType == 3)
						{
							int TblInd = e.TableRow[i].TblInd;
							int RwId = i;
							while (RwId > 0)
							{
								// if already done, exit
								if (True(e.TableAux[RwId].flags & 64))
								{
									break;
								}
								e.TableRow[RwId].indent = TblInd - 108;
								if (e.TableRow[RwId].RowSpaceBefType == 3)
								{
									e.TableRow[RwId].indent += e.TableRow[RwId].RowSpaceBef;
								}
								e.TableRow[RwId].AddedIndent = 0;
								if (e.TerArg.FittedView && e.TableRow[RwId].indent < 0)
								{
									e.TableRow[RwId].indent = 0;
								}
								e.TableAux[i].flags |= 64;
								RwId = e.TableRow[RwId].NextRow;
							}
						}
					}

					// Insert mode: the cursor is clamped into the line range and moved to column
					// 0.
					if (e.RtfInput != 0 && e.RtfInput != 1)
					{
						if (e.CurLine >= e.TotalLines)
						{
							e.CurLine = e.TotalLines - 1;
						}
						if (e.CurLine < 0)
						{
							e.CurLine = 0;
						}
						e.CurCol = 0;

						if (e.ReformatTable && !e.InUndo)
						{
							e.TerAdjustHtmlTable();
						}
					}
					else
					{
						// Far-east layout switches on if any font uses charset 136 or 134 or the
						// typeface PMingLiU or SimSun, unless non-XML input has
						// DontBalanceFarEastText set.
						if (!rtf.InXml)
						{
							e.UseFarEastLayout = false;
						}

						// default to UseFarEastLayout for CJK
						for (i = 0; i < e.TotalFonts; i++)
						{
							if
							(
							e.TerFont[i].CharSet == 136 ||
							e.TerFont[i].CharSet == 134 ||
							strcmpi(e.TerFont[i].TypeFace, "PMingLiU") == 0 ||
							strcmpi(e.TerFont[i].TypeFace, "SimSun") == 0
							)
							{
								e.UseFarEastLayout = true;
								break;
							}
						}

						if (!rtf.InXml && e.DontBalanceFarEastText)
						{
							e.UseFarEastLayout = false;
						}

						e.IsPortrait = e.TerSect[0].IsPortrait; // initial value
						e.CurLine = e.CurRow = e.CurCol = 0;
						e.RepageBeginLine = 0;

						if (e.TotalParaFrames == 1)
						{
							e.WrapAddLines = 50;
						}

						// Full repagination (iteration count 0) happens in batch mode, under 5000
						// lines, with any in-use FieldId 9 font, any bullet list with ls > 0,
						// TerFlags5 16384 or in a web server; otherwise e.g. 8000 lines and 10
						// frames gives Repaginate with 30 iterations, or 2 above 500 frames.
						if (e.TerArg.PageMode)
						{
							int MaxIter = (e.TotalParaFrames > 500 ? 2 : 30);
							bool DoFullRepg = e.BatchMode || e.TotalLines < 5000;
							if (e.TotalParaFrames > 500)
							{
								DoFullRepg = false;
							}
							if (!DoFullRepg)
							{
								for (i = 0; i < e.TotalFonts; i++)
								{
									if (e.TerFont[i].InUse && e.TerFont[i].FieldId == 9)
									{
										DoFullRepg = true;
									}
								}
							}
							if (!DoFullRepg)
							{
								for (i = 0; i < e.TotalPfmts; i++)
								{
									if (e.TerBlt[e.PfmtId[i].BltId].ls > 0)
									{
										DoFullRepg = true;
									}
								}
							}
							if (True(e.TerFlags5 & 16384) || e.InWebServer)
							{
								DoFullRepg = true;
							}
							if (DoFullRepg)
							{
								Repaginate(false, false, 0, true);
							}
							else
							{
								Repaginate(false, false, MaxIter, true);
							}
						}
						else if (e.TerArg.WordWrap)
						{
							WordWrap(0, e.TotalLines);
						}

						if (e.TerArg.PageMode)
						{
							for (i = 1; i < e.TotalParaFrames; i++)
							{
								if (e.ParaFrame[i].InUse && False(e.ParaFrame[i].flags & 16384))
								{
									AddSect = true;
									break;
								}
							}
						}
					}

					// The header/footer view is turned on with painting suspended, and
					// PaintEnabled is restored afterwards.
					if (True(rtf.flags & 0x1000) || True(rtf.flags1 & 0x8000))
					{
						if (!e.ViewPageHdrFtr && e.TerArg.PageMode && False(e.TerFlags2 & 262144) && !e.InUndo)
						{
							var PEtemp = e.PaintEnabled;
							e.PaintEnabled = false;
							ToggleViewHdrFtr();
							e.PaintEnabled = PEtemp;
						}
					}

					if (e.RtfInput == 0 || e.RtfInput == 1)
					{
						if (AddSect)
						{
							e.TerRepaginate(true);
						}

						// The cursor moves to the first line with pfmt flag 4096 and no
						// LFLAG_HDRS, preferring one after a line with flag 131072; the scan stops
						// at the first non-header/footer paragraph.
						if (e.ViewPageHdrFtr && e.TerArg.PageMode)
						{
							var Found = false;
							for (i = 0; i < e.TotalLines; i++)
							{
								if (True(e.PfmtId[e.text[i].pfmt].flags & 4096) && False(e.text[i].flags & LFLAG_HDRS))
								{
									if (!Found)
									{
										e.CurLine = i;
									}
									Found = true;
									if (i > 0 && True(e.text[i - 1].flags & 131072))
									{
										e.CurLine = i;
										break;
									}
								}
								if (False(e.PfmtId[e.text[i].pfmt].flags & PAGE_HDR_FTR))
								{
									break;
								}
							}
						}
						// Clearing modified keeps a freshly loaded document from counting as
						// edited.
						e.TerArg.modified = 0;
					}

					if (e.RtfInput < 2 && rtf.EnableTracking)
					{
						e.TerEnableTracking(true, "", true, 0, tc.CLR_AUTO, 0, tc.CLR_AUTO);
					}

					e.ToolBarFillStyles = true;
					UpdateToolBar(true);
					RequestPagination(true);

					e.InRtfRead = false;
dm("RTF_END - exit");
					break;

				// --------------------------------------------------------------------
				case 4:
					return ImportRtfTextLine(ref CurGroup, (string)data);

				// --------------------------------------------------------------------
				case 6:
					return ImportRtfPicture(ref CurGroup, pic);

				// --------------------------------------------------------------------
				case 7:
					// The section goes into the first unused slot; if every slot is used one is
					// appended, growing the array by one element, and PrintError(128) results if
					// it cannot grow.
					rtf = (tc.ClsRtf)data;

					for (i = 0; i < e.TotalSects; i++)
					{
						if (!e.TerSect[i].InUse)
						{
							break;
						}
					}
					if (i == e.TotalSects)
					{
						if (e.TotalSects >= e.MaxSects)
						{
							ExpandSectArray(-1); // expand by one element
							if (e.TotalSects >= e.MaxSects)
							{
								return PrintError(128, null);
							}
						}
						e.TotalSects++;
					}

					e.TerSect[i] = rtf.sect.Copy();
					if (True(rtf.flags2 & 4) && !e.TerSect[i].IsPortrait)
					{
						rv = e.TerSect[i].PprWidth;
						e.TerSect[i].PprWidth = e.TerSect[i].PprHeight;
						e.TerSect[i].PprHeight = rv;
					}

					// Without flag 4096 the section's header and footer start with FirstLine -1.
					if (False(e.TerSect[i].flags & 4096))
					{
						e.TerSect1[i].lhdr.FirstLine = e.TerSect1[i].lftr.FirstLine = -1;
					}

					// Text buffered before the section break is flushed through the current group,
					// so it is wrapped under the section just stored.
					e.WrapSect = i;

					return ImportRtfTextLine(ref rtf.group[rtf.GroupLevel], rtf.OutBuf);
			}
			return true;
		}

		internal bool ImportRtfPicture(ref tc.StrRtfGroup group, tc.StrRtfPict pic)
		{
			int CurTextLine, picl;
			tc.ClsRtf rtf;

			rtf = group.rtf;
			// gflags2 8192 asks for the previous picture to be deleted first; clearing the flag
			// keeps the deletion to one.
			if (True(group.gflags2 & 8192))
			{
				DeletePrevPict(rtf);
				tc.ResetUintFlag(ref group.gflags2, 8192);
			}

			// A positive PictId reuses that object slot and skips BuildRtfPicture below; otherwise
			// a new slot comes from FindOpenSlot, where -1 fails the import, and gflags 1024 sends
			// it to the animation builder with no line allocated.
			if (pic.PictId > 0)
			{
				e.CurObject = picl = pic.PictId;
			}
			else
			{
				picl = FindOpenSlot();
				if (picl == -1)
				{
					return false;
				}
				e.CurObject = picl;

				if (True(group.gflags & 1024))
				{
					return BuildRtfAnimSeq(ref group, pic, picl);
				}
			}

			// allocate a line to place the pict obj. in
			if (-1 == (CurTextLine = GetRtfInsertionLine(rtf)))
			{
				return false;
			}

			e.TerFont[e.CurObject].AuxId = group.AuxId;

			SetRtfParaFID(CurTextLine, ref group);

			// The line holds one character whose cfmt entry is the object index, so the picture is
			// reached through e.TerFont[e.CurObject].
			LineAlloc(CurTextLine, 0, 1);
			e.text[CurTextLine].txt[0] = '\u0018';
			var cfmt = OpenCfmt(CurTextLine);
			cfmt[0] = (ushort)e.CurObject;
			CloseCfmt(CurTextLine);
			e.text[CurTextLine].y = e.text[CurTextLine].x = 0;

			// A negative cell id is clamped to 0 so the line is stored outside any table.
			if (e.RtfCurCellId < 0)
			{
				e.RtfCurCellId = 0;
			}
			e.text[CurTextLine].cid = e.RtfCurCellId;

			SetRtfParaId(CurTextLine, ref group);

			if (pic.PictId <= 0)
			{
				BuildRtfPicture(ref group, pic, e.CurObject);
			}

			// Read after BuildRtfPicture so a newly built picture's height is used.
			e.text[CurTextLine].height = e.TerFont[e.CurObject].height;

			bool BuildFrame = false;
			// A frame is built when gflags 256 is clear and the shape type is 75 or 201, or for
			// PictType 11 on non-XML input; PictFrameLine and PictFrameCol record where it sits.
			if
			(
				False(group.gflags & 256) &&
				(
					group.shape.type == 75 ||
					group.shape.type == 201
				)
			)
			{
				BuildFrame = true;
			}
			if (e.TerFont[e.CurObject].PictType == 11 && !rtf.InXml)
			{
				BuildFrame = true;
			}
			if (BuildFrame)
			{
				BuildRtfPictFrame(ref group, e.CurObject);
				rtf.PictFrameLine = CurTextLine;
				rtf.PictFrameCol = 0;
			}

			if (True(rtf.TagId))
			{
				ApplyRtfTagId(rtf, CurTextLine);
			}

			rtf.SomeTextRead = true;
			rtf.FirstTbLine = false;

			if (e.RtfCurCellId > 0 && e.RtfCurCellId != e.RtfInitCellId)
			{
				rtf.TableTextFound = true;
			}

			rtf.flags2 |= 1024;
			tc.ResetUintFlag(ref rtf.flags1, 32);
			// A picture inside a field group stands in for the field result.
			if (rtf.FieldId > 0)
			{ // if pict in fld group, fld rslt is rep'd by obj
				rtf.FieldResultTextFound = true;
			}

			rtf.TextLine = CurTextLine;

			// The enclosing shape group's line range grows with each picture; the first one sets
			// both FirstLine and LastLine.
			if (True(group.XmgFlags & 1073741824))
			{
				if (rtf.group[group.ShapeGroup].XmlShape.FirstLine == -1)
				{
					rtf.group[group.ShapeGroup].XmlShape.FirstLine = rtf.group[group.ShapeGroup].XmlShape.LastLine = CurTextLine;
				}
				else
				{
					rtf.group[group.ShapeGroup].XmlShape.LastLine = CurTextLine;
				}
			}
			// Moving past the picture line makes the next content go after it.
			e.CurLine++;
			return true;
		}
	}
}

/*
 * Converts XML document elements into the RTF-style reading state: the group stack in rtf.group,
 * indexed by rtf.GroupLevel, and the document tables in TerDoc. Most methods read and change only
 * the group at the current level. BeginXmlTable and BeginXmlCell push a copy of the current group,
 * and CheckXmlGroupEnd drops levels that were left open. Table styles are resolved by walking the
 * BasedOn chain up to its root and then applying each style from the root down, item by item in a
 * fixed order. The remaining methods merge list-level paragraph settings and tab stops, spread a
 * row's outline borders over its cells, turn a parsed shape into a paragraph frame, decode Base64
 * text and turn one ActiveX checkbox into a form field.
 */
using static SELVELOR.tc;
using System;
using System.Drawing;

using sc = System.Char;
using su = System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Linq;

namespace SELVELOR
{
	using Cstr = System.String;
	internal partial class CXml: COp
	{
		/// <summary>
		/// Sets the fixed length of both attribute arrays allocated in the constructor.
		/// </summary>
		internal const int MaxArgStrings = 30;

		internal bool TxmlSearched;
		internal bool XmlFound;
		internal string AttrArgs;
		internal  char AttrAssignChar = ' ', AttrDelim = ' ';
		internal  int AttrCount;
		/// <summary>
		/// AttrString and AttrValue are created together in the constructor with the same length,
		/// MaxArgStrings.
		/// </summary>
		internal string[] AttrString;
		internal string[] AttrValue;

		/// <summary>
		/// Starts with no search done, nothing found, an empty attribute argument string and empty
		/// attribute arrays.
		/// </summary>
		internal CXml( PDFTextControl Tern ): base( Tern)
		{
			TxmlSearched = false;
			XmlFound = false;
			AttrArgs = "";
			AttrString = new string[ MaxArgStrings];
			AttrValue = new string[ MaxArgStrings];
		}

		/// <summary>
		/// Copies list-level paragraph settings into the current group, but only those the group
		/// has not already set. The level comes from the list override if the override has that
		/// many levels, otherwise from the base list the override points to. If neither has the
		/// level, the default from init() is used. Every path returns true.
		/// </summary>
		internal bool AddXmlListParaPropsToGroup( tc.ClsRtf rtf, int RtfLs, int lvl)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			tc.StrListLevel levelref = new tc.StrListLevel(), level = levelref.init();
			if( RtfLs != 0)
			{
				// An RTF list number that maps to override 0 has nothing to apply.
				int ls = RtfLsToLsOr( rtf, RtfLs);
				if( ls == 0)
					return true;
				// Only override indexes 1 to TotalListOr-1 and levels 0 to 8 are looked up;
				// anything else leaves the group unchanged.
				if( ls  > 0 && ls  < TerDoc.TotalListOr && lvl >= 0 && lvl < 9)
				{
					if( lvl < TerDoc.ListOr[ ls].LevelCount)
						level = TerDoc.ListOr[ ls].level[ lvl].Copy();
					else
					{
						int Idx = TerDoc.ListOr[ ls].ListIdx;
						if( lvl < TerDoc.list[ Idx].LevelCount)
						level = TerDoc.list[ Idx].level[ lvl].Copy();
					}
					// A value the group already set through its own ParaMask bit wins over the
					// list level's value.
					if( False( group[ GroupLevel].ParaMask & 0x00002000) && True( level.ParaMask & 0x00002000))
						group[ GroupLevel].LeftIndent = level.LeftIndent;

					if( False( group[ GroupLevel].ParaMask & 0x00080000) && True( level.ParaMask & 0x00080000))
						group[ GroupLevel].FirstIndent = level.FirstIndent;

					// The level's tabs are used only when its mask bit is set and it names a tab
					// table entry above 0.
					if( True( level.ParaMask & 0x00000800) && level.TabId > 0)
					{
						int TabId = level.TabId;
						// With no group tabs, the whole tab set is taken at once. Otherwise each
						// stop is merged through AddXmlTabStop, so at an existing position the
						// level's type and flags replace the group's.
						if( group[ GroupLevel].tab.count == 0)
							group[ GroupLevel].tab = TerDoc.TerTab[ TabId].Copy();
						else
						{
							for( int i = 0; i < TerDoc.TerTab[ TabId].count; i++)
								AddXmlTabStop( rtf, TerDoc.TerTab[ TabId].pos[ i], TerDoc.TerTab[ TabId].type[ i], TerDoc.TerTab[ TabId].flags[ i]);
						}
					}
					return true;
				}
			}
			return true;
		}
		/// <summary>
		/// Keeps the group's tab stops sorted by position. A stop at an existing position only
		/// updates that stop's type and flags. A new stop is inserted in order, and is dropped when
		/// the list already holds 19. Always returns true.
		/// </summary>
		internal bool AddXmlTabStop( tc.ClsRtf rtf, int TabPos, int TabType, int flags)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			int count = group[ GroupLevel].tab.count, j = 0, i;

			// Stops early on a duplicate position. Otherwise j ends as the index just after the
			// last smaller position, which is the insertion point because the list is sorted.
			for( i = 0; i < count; ++i)
			{
				if( group[ GroupLevel].tab.pos[ i] == TabPos)
					break; // Duplicate Tab
				if( TabPos > group[ GroupLevel].tab.pos[ i])
					j = i + 1;
			}
			if( i < count)
			{
				group[ GroupLevel].tab.type[ i] = TabType;
				group[ GroupLevel].tab.flags[ i] = (byte)flags;
			}
			else    // Add new tab stop
			{
				// count + 1 must stay below 20, so at most 19 stops are kept. Extra stops are
				// ignored without any error.
				if( (count + 1) < 20)
				{
					if( count > 0)
					{
						// Shifts entries j..count-1 up one slot from the end. Example: positions
						// [720, 1440, 2880] with 2160 inserted give j = 2, so 2880 moves to slot 3
						// and 2160 goes into slot 2, making count 4.
						i = count - 1;
						while( i >= j)
						{
							group[ GroupLevel].tab.pos[ i + 1] = group[ GroupLevel].tab.pos[ i];
							group[ GroupLevel].tab.type[ i + 1] = group[ GroupLevel].tab.type[ i];
							group[ GroupLevel].tab.flags[ i + 1] = group[ GroupLevel].tab.flags[ i];
							--i;
						}
					}
					group[ GroupLevel].tab.pos[ j] = TabPos;
					group[ GroupLevel].tab.type[ j] = TabType;
					group[ GroupLevel].tab.flags[ j] = (byte)flags;
					count++;
					group[ GroupLevel].tab.count = count;
				}
			}
			return true;
		}
		/// <summary>
		/// Spreads the row's outline border settings over every cell of the table that holds the
		/// current row. The code follows PrevRow back to the first row, then visits each row
		/// through NextRow and each cell through NextCell. A cell side that already has its own
		/// flag is never overwritten. Does nothing when the group has no row (RowId 0).
		/// </summary>
		internal bool ApplyXmlTableOutlineBorders( tc.ClsRtf rtf)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			int RowId = group[ GroupLevel].RowId, FirstRowId;
			if( RowId != 0)
			{
				// The empty loop body only walks RowId back to the row with no previous row.
				for( ; TerDoc.TableRow[ RowId].PrevRow > 0; RowId = TerDoc.TableRow[ RowId].PrevRow) {;}

				FirstRowId = RowId;
				int CellId = TerDoc.TableRow[ FirstRowId].FirstCell;
				int border = group[ GroupLevel].row.border;
				int[] BorderWidth = group[ GroupLevel].row.BorderWidth;
				Color[] BorderColor = group[ GroupLevel].row.BorderColor;

				RowId = FirstRowId;
				while( RowId > 0)
				{
					CellId = TerDoc.TableRow[ RowId].FirstCell;

					while( CellId > 0)
					{
						// Bit 1 with slot 0 is applied only to the first row, and bit 2 with slot
						// 1 only to the row with no NextRow. Bit 32 fills those same two slots
						// from row slot 5 on the other rows, as the inner edges.
						if( True( border & 1) && RowId == FirstRowId && False( TerDoc.cell[ CellId].border & 1))
						{
							TerDoc.cell[ CellId].border |= 1;
							TerDoc.cell[ CellId].BorderWidth[ 0] = BorderWidth[ 0];
							TerDoc.cell[ CellId].BorderColor[ 0] = BorderColor[ 0];
						}
						if( True( border & 32) && RowId != FirstRowId && False( TerDoc.cell[ CellId].border & 1))
						{
							TerDoc.cell[ CellId].border |= 1;
							TerDoc.cell[ CellId].BorderWidth[ 0] = BorderWidth[ 5];
							TerDoc.cell[ CellId].BorderColor[ 0] = BorderColor[ 5];
						}
						if( True( border & 2) && TerDoc.TableRow[ RowId].NextRow <= 0 && False( TerDoc.cell[ CellId].border & 2))
						{
							TerDoc.cell[ CellId].border |= 2;
							TerDoc.cell[ CellId].BorderWidth[ 1] = BorderWidth[ 1];
							TerDoc.cell[ CellId].BorderColor[ 1] = BorderColor[ 1];
						}
						if( True( border & 32) && TerDoc.TableRow[ RowId].NextRow > 0 && False( TerDoc.cell[ CellId].border & 2))
						{
							TerDoc.cell[ CellId].border |= 2;
							TerDoc.cell[ CellId].BorderWidth[ 1] = BorderWidth[ 5];
							TerDoc.cell[ CellId].BorderColor[ 1] = BorderColor[ 5];
						}
						// Bit 4 with slot 2 goes to cells with no PrevCell, and bit 8 with slot 3
						// to cells with no NextCell. Bit 16 fills those slots from row slot 4 on
						// the inner cells.
						if( True( border & 4) && TerDoc.cell[ CellId].PrevCell <= 0 && False( TerDoc.cell[ CellId].border & 4))
						{
							TerDoc.cell[ CellId].border |= 4;
							TerDoc.cell[ CellId].BorderWidth[ 2] = BorderWidth[ 2];
							TerDoc.cell[ CellId].BorderColor[ 2] = BorderColor[ 2];
						}
						if( True( border & 16) && TerDoc.cell[ CellId].PrevCell > 0 && False( TerDoc.cell[ CellId].border & 4))
						{
							TerDoc.cell[ CellId].border |= 4;
							TerDoc.cell[ CellId].BorderWidth[ 2] = BorderWidth[ 4];
							TerDoc.cell[ CellId].BorderColor[ 2] = BorderColor[ 4];
						}
						if( True( border & 8) && TerDoc.cell[ CellId].NextCell <= 0 && False( TerDoc.cell[ CellId].border & 8))
						{
							TerDoc.cell[ CellId].border |= 8;
							TerDoc.cell[ CellId].BorderWidth[ 3] = BorderWidth[ 3];
							TerDoc.cell[ CellId].BorderColor[ 3] = BorderColor[ 3];
						}
						if( True( border & 16) && TerDoc.cell[ CellId].NextCell > 0 && False( TerDoc.cell[ CellId].border & 8))
						{
							TerDoc.cell[ CellId].border |= 8;
							TerDoc.cell[ CellId].BorderWidth[ 3] = BorderWidth[ 4];
							TerDoc.cell[ CellId].BorderColor[ 3] = BorderColor[ 4];
						}
						// Makes each side flag match its width: sides with width 0 are cleared,
						// and any width above 0 sets the flag. Example: a cell with BorderWidth[3]
						// = 15 but bit 8 clear ends with bit 8 set.
						if( True( TerDoc.cell[ CellId].border & 1) && TerDoc.cell[ CellId].BorderWidth[ 0] == 0)
							ResetUintFlag( ref TerDoc.cell[ CellId].border, 1);

						if( True( TerDoc.cell[ CellId].border & 2) && TerDoc.cell[ CellId].BorderWidth[ 1] == 0)
							ResetUintFlag( ref TerDoc.cell[ CellId].border, 2);

						if( True( TerDoc.cell[ CellId].border & 4) && TerDoc.cell[ CellId].BorderWidth[ 2] == 0)
							ResetUintFlag( ref TerDoc.cell[ CellId].border, 4);

						if( True( TerDoc.cell[ CellId].border & 8) && TerDoc.cell[ CellId].BorderWidth[ 3] == 0)
							ResetUintFlag( ref TerDoc.cell[ CellId].border, 8);

						if( TerDoc.cell[ CellId].BorderWidth[ 0] > 0)
							TerDoc.cell[ CellId].border |= 1;
						if( TerDoc.cell[ CellId].BorderWidth[ 1] > 0)
							TerDoc.cell[ CellId].border |= 2;
						if( TerDoc.cell[ CellId].BorderWidth[ 2] > 0)
							TerDoc.cell[ CellId].border |= 4;
						if( TerDoc.cell[ CellId].BorderWidth[ 3] > 0)
							TerDoc.cell[ CellId].border |= 8;

						CellId = TerDoc.cell[ CellId].NextCell;
					}
					RowId = TerDoc.TableRow[ RowId].NextRow;
				}
			}
			return true;
		}
		/// <summary>
		/// Applies the current table style to the row held in the current group.
		/// </summary>
		internal bool ApplyXmlTableStyle( tc.ClsRtf rtf, Cstr BitStr, int StyType)
		{
			return ApplyXmlTableStyle2( rtf, BitStr, ref rtf.group[ rtf.GroupLevel].row, StyType);
		}
		/// <summary>
		/// Resolves style inheritance. The code first clears every NextId, then climbs BasedOn from
		/// the current style and stores in each parent a NextId link back to its child. It then
		/// walks those links from the root down, so base settings go first and derived ones
		/// override them. Example: style 5 based on 2, which is based on 0 (BasedOn -1), gives
		/// NextId[0] = 2 and NextId[2] = 5, and the styles are applied in the order 0, 2, 5.
		/// </summary>
		internal bool ApplyXmlTableStyle2( tc.ClsRtf rtf, Cstr BitStr, ref tc.StrTableRow row, int StyType)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			if( group[ GroupLevel].CurTblStyle >= 0)
			{
				int CurStyleIdx, NextStyleIdx, StyleId = CurStyleIdx = group[ GroupLevel].CurTblStyle;

				if( StyleId < 0 || StyleId >= TerDoc.TotalTblStyles)
					return true;

				for( int i = 0; i < TerDoc.TotalTblStyles; i++)
					TerDoc.TblStyle[ i].NextId = - 1;

				while( (NextStyleIdx = TerDoc.TblStyle[ StyleId].BasedOn) >= 0)
				{
					// Have we seen this style before?
					// Store cur style id in next link
					// If based on was set to cur style id,
					//    the system was recursive
					//                             ---------------------
					if( NextStyleIdx >= TerDoc.TotalTblStyles || TerDoc.TblStyle[ NextStyleIdx].NextId >= 0 || NextStyleIdx == CurStyleIdx)
						break;

					TerDoc.TblStyle[ NextStyleIdx].NextId = StyleId;
					StyleId = NextStyleIdx;
				}
				// The starting style keeps NextId -1, which ends the downward walk.
				NextStyleIdx = StyleId;

				//--------------------------------------------
				// Walk the linked list from based on down -
				// Apply base ->next->next.. etc
				//--------------------------------------------
				for( StyleId = NextStyleIdx; StyleId >= 0; StyleId = TerDoc.TblStyle[ StyleId].NextId)
					ApplyXmlTableStyleId( rtf, BitStr, ref row, StyleId, StyType);
			}
			return true;
		}
		/// <summary>
		/// Applies the style's items in the fixed order 0, 5, 6, 7, 8, 1, 2, 3, 4, 10, 9, 12, 11,
		/// so later items override earlier ones.
		/// </summary>
		internal bool ApplyXmlTableStyleId( tc.ClsRtf rtf, Cstr BitStr, ref tc.StrTableRow row, int id, int StyType)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			const int MaxTblStyleItems = 13;
			int i, item;
			int[] items = new int[ 13];
			int count = -1;

			items[ ++count] = 0;
			items[++count] = 5;

			items[++count] = 6;
			items[++count] = 7;
			items[++count] = 8;

			items[++count] = 1;
			items[++count] = 2;
			items[++count] = 3;
			items[++count] = 4;

			items[++count] = 10;
			items[++count] = 9;

			items[++count] = 12;
			items[++count] = 11;

			// Now we have an ordered list of table elements to apply the ctyle BitStr to
			for( i = 0; i < MaxTblStyleItems; i++)
			{
				item = items[ i];

				// Item 0 is applied only when BitStr is empty. Item n > 0 is applied when
				// character n-1 of BitStr is '1', and the length test keeps that index in range.
				// Example: BitStr "0100" applies only item 2.
				bool SendIt = (item == 0 && BitStr.Length == 0);
				if( !SendIt && BitStr.Length >= item && item > 0 && BitStr[ item - 1] == '1')  // a zero-based array with item one-based
					SendIt = true;
				if( SendIt)
					ApplyXmlTableStyleItem( rtf, id, ref row, item, StyType);
			}
			return true;
		}
		/// <summary>
		/// StyType chooses what is copied from the style item: bit 8 copies row settings into
		/// DestRow, bit 4 cell settings, bit 2 paragraph settings and bit 1 character format. For
		/// the row, each RowMask bit chooses which fields to take.
		/// </summary>
		internal bool ApplyXmlTableStyleItem( tc.ClsRtf rtf, int id, ref tc.StrTableRow DestRow, int ItemIdx, int StyType)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;

			StrTableRow row = new StrTableRow();
			if( True( StyType & 8))
			{
				int RowMask = TerDoc.TblStyle[ id].item[ ItemIdx].RowMask;
				row = TerDoc.TblStyle[ id].item[ ItemIdx].TblRow.Copy();

				if( True( RowMask & 1))
					DestRow.FixWidth = row.FixWidth;

				if( True( RowMask & 2))
					DestRow.CellMargin = row.CellMargin;

				if( True( RowMask & 4))
				{
					// The flag bits are cleared first and then ORed from the style, so the style's
					// value replaces the row's whether it is set or clear.
					ResetUintFlag( ref DestRow.flags, 0x00080000);
					DestRow.flags |= row.flags & 0x00080000;
				}

				if( True( RowMask & 0x40))
				{
					ResetUintFlag( ref DestRow.flags, 4);
					DestRow.flags |= row.flags & 4;
				}
				if( True( RowMask & 0x40))
				{
					ResetUintFlag( ref DestRow.flags, 4);
					DestRow.flags |= row.flags & 4;
				}
				if( True( RowMask & 0x80))
				{
					ResetUintFlag( ref DestRow.flags, 8192);
					DestRow.flags |= row.flags & 8192;
				}
				if( True( RowMask & 0x100))
					DestRow.flow = row.flow;

				if( True( RowMask & 8))
				{
					int removeflags = 0x00000803;
					ResetUintFlag( ref DestRow.flags, removeflags);
					DestRow.flags |= row.flags & removeflags;
				}
				if( True( RowMask & 0x10))
					DestRow.indent = row.indent;

				if( True( RowMask & 0x200))
					DestRow.MinHeight = row.MinHeight;

				// When border bit 0x20 is set, all six border widths and colors are copied
				// together with the border flags.
				if( True( RowMask & 0x20))
				{
					DestRow.border = row.border;
					for( int i = 0; i < 6; i++)
					{
						DestRow.BorderWidth[ i] = row.BorderWidth[ i];
						DestRow.BorderColor[ i] = row.BorderColor[ i];
					}
				}
			}
			if( True( StyType & 4))
				SetXmlTableStyleCellProp( rtf, ref TerDoc.TblStyle[ id].item[ ItemIdx], true);

			if( True( StyType & 2))
				SetXmlTableStyleParaProp( rtf, ref TerDoc.TblStyle[ id].item[ ItemIdx], true);

			if( True( StyType & 1))
				SetXmlTableStyleCharFmt( rtf, ref TerDoc.TblStyle[ id].item[ ItemIdx], true);

			return true;
		}
		/// <summary>
		/// Starts a cell. rtf.IntParam is set to the cell's end position: PrevCellX plus the width
		/// of the current grid column, or just PrevCellX once the columns run out. Example:
		/// PrevCellX 1440 and a column width of 2880 give 4320. The grid column counter is then
		/// advanced on the table's group.
		/// </summary>
		internal bool BeginXmlCell( tc.ClsRtf rtf)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			int TblGroup = group[ GroupLevel].RowGroup;

			// Get the current grid column width
			int CurCol = group[ TblGroup].CurGridCol;
			rtf.IntParam = rtf.PrevCellX;
			if( CurCol < group[ TblGroup].TotalGridColWidth)
				rtf.IntParam += group[ TblGroup].GridColWidth[ CurCol];

			group[ TblGroup].CurGridCol++;

			// A new level, copied from the current one, is pushed only while MAX_RTF_GROUPS
			// allows. Otherwise the cell settings are written into the current level.
			if( rtf.GroupLevel +1 < MAX_RTF_GROUPS)
			{
				rtf.GroupLevel++;
				rtf.group[ rtf.GroupLevel] = rtf.group[ rtf.GroupLevel- 1].Copy();
				GroupLevel = rtf.GroupLevel;
			}

			group[ GroupLevel].XmgFlags2 |= 0x40;

			// Clears the current cell id both in the group and in the document, so the cell is
			// created afresh.
			group[ GroupLevel].CellId = 0;
			TerDoc.RtfCurCellId = 0;
			return true;
		}
		/// <summary>
		/// Starts a table. The outer cell positions are saved in the current group, and a new level
		/// is pushed and reset to empty table, row and cell defaults. Row pads are set to -1 and
		/// the FirstCell, LastCell and NextRow links to -1.
		/// </summary>
		internal bool BeginXmlTable( tc.ClsRtf rtf)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			group[ GroupLevel].PrevCell = TerDoc.RtfLastCellX;
			group[ GroupLevel].PrevCellX = rtf.PrevCellX;

			if( rtf.GroupLevel+1 < MAX_RTF_GROUPS)
			{
				rtf.GroupLevel++;
				rtf.group[ rtf.GroupLevel] = rtf.group[ rtf.GroupLevel- 1].Copy();
				GroupLevel = rtf.GroupLevel;
			}

			group[ GroupLevel].XmgFlags2 |= 0x100;

			// Leave 0x00200000 set to force cell ctl
			ResetUintFlag( ref group[ GroupLevel].XmgFlags2, 0x008000E0);

			group[ GroupLevel].CellLevel++;
			group[ GroupLevel].ParentCell = TerDoc.RtfCurCellId;
			group[ GroupLevel].InTable = true;
			group[ GroupLevel].GridColWidth = null;
			group[ GroupLevel].TotalGridColWidth = 0;
			group[ GroupLevel].MaxGridColWidth = 0;
			group[ GroupLevel].CellId = group[ GroupLevel].PrevCell = 0;
			group[ GroupLevel].RowId = group[ GroupLevel].PrevRow = 0;
			group[ GroupLevel].RowMask = 0;
			group[ GroupLevel].CellMask = 0;
			group[ GroupLevel].CurTblStyle = -1;

			group[ GroupLevel].TblGroup = GroupLevel;
			tc.StrTableRow rowref = new tc.StrTableRow();
			group[ GroupLevel].row = rowref.init();
			group[ GroupLevel].row.InUse = true;
			group[ GroupLevel].row.LeftPad = group[ GroupLevel].row.RightPad = -1;
			group[ GroupLevel].row.TopPad = group[ GroupLevel].row.BotPad = -1;
			group[ GroupLevel].row.FirstCell = -1;
			group[ GroupLevel].row.LastCell = -1;
			group[ GroupLevel].row.NextRow = -1;
			group[ GroupLevel].row.CellMargin = TerDoc.DefCellMargin;
			group[ GroupLevel].CellShading = 0;
			group[ GroupLevel].CellPatBC = tc.CLR_WHITE;
			group[ GroupLevel].CellPatFC = tc.CLR_BLACK;
			group[ GroupLevel].CellColSpan = 1;
			group[ GroupLevel].TextAngle = 0;
			group[ GroupLevel].ClLeftPad = group[ GroupLevel].ClRightPad = group[ GroupLevel].ClTopPad = group[ GroupLevel].ClBotPad = -1;
			group[ GroupLevel].ClPadFlags = 0;
			group[ GroupLevel].clftsWidth = 0;
			group[ GroupLevel].clwWidth = 0;
			group[ GroupLevel].RowSpan = group[ GroupLevel].ColSpan = 1;
			group[ GroupLevel].CellBorderType = 8;
			group[ GroupLevel].CellBorder = 0;
			int StyleId = 0;
			// Border color slots 4 to 7 are reset to automatic color.
			for( int i = 0; i < 4; i++)
				group[ GroupLevel].BorderColor[ 4+i] = CLR_AUTO;
			// Looks for a table style whose id equals "TableNormal", compared without regard to
			// case.
			for( StyleId = 0; StyleId < TerDoc.TotalTblStyles; StyleId++)
			{
				if( strcmpi( TerDoc.TblStyle[ StyleId].id, "TableNormal") == 0)
					break;
			}
			if( StyleId < TerDoc.TotalTblStyles)
			{
				// With an empty BitStr only item 0 is applied, for all four parts (8 + 4 + 2 + 1).
				// XmgFlags2 gets 0x200 only while the style is applied and then gets its previous
				// value back, while CurTblStyle keeps the style found.
				int TmpFlags = group[ GroupLevel].XmgFlags2;
				group[ GroupLevel].CurTblStyle = StyleId;
				group[ GroupLevel].XmgFlags2 |= 0x200;
				ApplyXmlTableStyle( rtf, "", 8+4+2+1);
				group[ GroupLevel].XmgFlags2 = TmpFlags;
			}

			TerDoc.RtfCurCellId = 0;
			return true;
		}
		/// <summary>
		/// Handles a tag that arrives while lower groups are still open. The check applies when
		/// flag is 0 or set in the current group. It returns early if flag2 is required but
		/// missing, or if the next level's CellLevel differs. Otherwise it reports once per reader
		/// and drops levels. It reads group[GroupLevel+1], so GroupLevel must be below the last
		/// slot.
		/// </summary>
		internal bool CheckXmlGroupEnd( tc.ClsRtf rtf, uint flag, uint flag2, Cstr tag)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;

			//---------------------------------------------
			// Some tests to see if we missed a group end
			//---------------------------------------------
			if( flag == 0 || !False( group[ GroupLevel].XmgFlags & flag))
			{
				if( flag2 != 0 && False( group[ GroupLevel].XmgFlags2 & flag2))
					return true;

				if( group[ GroupLevel].CellLevel != group[ GroupLevel+ 1].CellLevel)
					return true;
				if( !rtf.TagMsgDisplayed)
				{
					Cstr str = string.Format( "Missing a closing tag before tag: {0}, line: {1}, col: {2}", tag, rtf.pRdr.LineNumber, rtf.pRdr.LinePosition);
					PrintError( 234, str);
					rtf.TagMsgDisplayed = true; // So we don't display multiple messages
				}

				//---------------------------------------------------------------
				// Close missing groups, because these are just tables, leave
				// the level parameters as is, and just fix the group end so we
				// don't have to test this on every character.
				//---------------------------------------------------------------
				if( flag != 0)
				{
					// Lowers GroupLevel while the levels carry flag. When flag2 is given, the
					// inner loop also keeps lowering it while flag2 is set. Neither loop goes
					// below level 0.
					for( ; GroupLevel > 0; GroupLevel--)
					{
						if( False( group[ GroupLevel].XmgFlags & flag))
							break;
						if( flag2 != 0)
						{
							for( ; GroupLevel > 0; GroupLevel--)
							{
								if( False( group[ GroupLevel].XmgFlags2 & flag2))
									break;
							}
						}
					}
				}
				rtf.GroupLevel = GroupLevel;
			}
			return true;
		}
		/// <summary>
		/// Turns the shape parsed into the current group into a paragraph frame. A watermark is
		/// handled only when RtfInput is 1 or less. Returns false only when no picture slot can be
		/// found. Returns true without a frame when no frame slot is free.
		/// </summary>
		internal bool CreateXmlShape( tc.ClsRtf rtf)
		{
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			int MarginX = 0;
			bool WasLeftpos = false;
			bool IsWatermark = group[ GroupLevel].XmlShape.IsWatermark;
			if( !IsWatermark || TerDoc.RtfInput <= 1)
			{
				StrRtfPict pic = group[ GroupLevel].XmlShape.pic;
				int PictId = pic.PictId;

				// A shape without a picture gets a new slot of type 11, sized from the shape. The
				// picture is sent except for a watermark.
				if( PictId <= 0)
				{
					PictId = FindOpenSlot();
					if( PictId == -1)
						return false;

					pic.type = 11;
					pic.PictId = PictId;
					TerDoc.TerFont[ PictId].InUse = true;
					TerDoc.TerFont[ PictId].PictType = pic.type;
					TerDoc.TerFont[ PictId].ObjectType = 0;
					TerDoc.TerFont[ PictId].OrigPictWidth = TerDoc.TerFont[ PictId].PictWidth = group[ GroupLevel].XmlShape.width;
					TerDoc.TerFont[ PictId].OrigPictHeight = TerDoc.TerFont[ PictId].PictHeight = group[ GroupLevel].XmlShape.height;
					if( !IsWatermark)
						SendXmlPicture( rtf, ref pic);
				}
				// The usable width is the page width for portrait pages, else PprHeight, minus
				// both side margins, converted from inches to twips. Example: 8.5 in minus 1 in
				// margins on each side gives 6.5 in, or 9360 twips.
				float ServiceHeight = (rtf.sect.IsPortrait) ?
					rtf.sect.PprWidth : rtf.sect.PprHeight;
				ServiceHeight = ServiceHeight - rtf.sect.LeftMargin - rtf.sect.RightMargin;

				int ServiceTwips = (int)tc.InchesToTwips( ServiceHeight);
				// With FrmFlags bit 1, x is made relative to the left margin, and the value as
				// read is kept in MarginX for OrgX.
				if( True( group[ GroupLevel].FrmFlags & 1))
				{
					MarginX = group[ GroupLevel].XmlShape.x;
					WasLeftpos = true;
					group[ GroupLevel].XmlShape.x -= (int)tc.InchesToTwips( rtf.sect.LeftMargin);
				}
				// A zero width without flag 0x100 is derived. With flags 0x0C the shape takes the
				// whole usable width, otherwise it runs from x to the right page edge. Either way
				// it is at least 360 twips and is marked with 0x10.
				if( group[ GroupLevel].XmlShape.width == 0 && False( group[ GroupLevel].XmlShape.flags & 0x100))
				{
					//------------------------------------
					// find width - dup code in SetShape
					//------------------------------------
					if( True( group[ GroupLevel].XmlShape.flags & 0x0C))
						group[ GroupLevel].XmlShape.width = ServiceTwips;
					else
						group[ GroupLevel].XmlShape.width = ServiceTwips + (int)tc.InchesToTwips( rtf.sect.RightMargin) - group[ GroupLevel].XmlShape.x;

					if( group[ GroupLevel].XmlShape.width < 360)
						group[ GroupLevel].XmlShape.width = 360;
					group[ GroupLevel].XmlShape.flags |= 0x10;
				}
				// With flags 0x0C, x is placed so the shape ends at the usable width, and with
				// 0x08 that offset is halved. Example: 9360 usable twips and a width of 2880 give
				// x = 6480, then 3240.
				if( True( group[ GroupLevel].XmlShape.flags & 0x0C))
				{
					group[ GroupLevel].XmlShape.x = ServiceTwips - group[ GroupLevel].XmlShape.width;
					if(  group[ GroupLevel].XmlShape.width <= 0)
						group[ GroupLevel].XmlShape.x = ServiceTwips;
					if( True( group[ GroupLevel].XmlShape.flags & 0x08))
						group[ GroupLevel].XmlShape.x /= 2;
				}


				int fid = GetParaFrameSlot();
				if( fid <= 0)
					return true;

				TerDoc.ParaFrame[ fid].InUse = true;
				TerDoc.ParaFrame[ fid].x = group[ GroupLevel].XmlShape.x;
				TerDoc.ParaFrame[ fid].OrgX = (WasLeftpos) ? MarginX : group[ GroupLevel].XmlShape.x;
				TerDoc.ParaFrame[ fid].GroupX = group[ GroupLevel].XmlShape.x;
				TerDoc.ParaFrame[ fid].ParaY = group[ GroupLevel].XmlShape.y;
				TerDoc.ParaFrame[ fid].OrgY = group[ GroupLevel].XmlShape.y;
				TerDoc.ParaFrame[ fid].GroupY = group[ GroupLevel].XmlShape.y;
				TerDoc.ParaFrame[ fid].width = group[ GroupLevel].XmlShape.width;
				TerDoc.ParaFrame[ fid].height = group[ GroupLevel].XmlShape.height;
				TerDoc.ParaFrame[ fid].MinHeight = group[ GroupLevel].XmlShape.height;
				TerDoc.ParaFrame[ fid].ZOrder = group[ GroupLevel].XmlShape.ZOrder;
				// A ZOrder of 0 with flag 0x08000000 becomes -1.
				if( TerDoc.ParaFrame[ fid].ZOrder == 0 && True( group[ GroupLevel].XmlShape.flags & 0x08000000))
					TerDoc.ParaFrame[ fid].ZOrder = -1;

				TerDoc.ParaFrame[ fid].DistFromTextLeft = group[ GroupLevel].XmlShape.DistFromTextLeft;
				TerDoc.ParaFrame[ fid].DistFromTextRight = group[ GroupLevel].XmlShape.DistFromTextRight;
				TerDoc.ParaFrame[ fid].BackColor = tc.CLR_WHITE;
				TerDoc.ParaFrame[ fid].flags = group[ GroupLevel].XmlShape.flags;
				TerDoc.ParaFrame[ fid].flags2 = group[ GroupLevel].XmlShape.flags2;
				if( group[ GroupLevel].XmlShape.canvas == 0 && group[ GroupLevel].XmlShape.IsInline)
				{
					TerDoc.ParaFrame[ fid].flags2 |= 0x80;
				}
				TerDoc.ParaFrame[ fid].TextLine = group[ GroupLevel].XmlShape.FirstLine;
				TerDoc.ParaFrame[ fid].TextAngle = group[ GroupLevel].TextAngle;

				TerDoc.ParaFrame[ fid].margin = group[ GroupLevel].XmlShape.BorderMargin;
				TerDoc.ParaFrame[ fid].ShapeType = group[ GroupLevel].XmlShape.ShapeType;
				TerDoc.ParaFrame[ fid].LineWdth = group[ GroupLevel].XmlShape.LineWdth;
				TerDoc.ParaFrame[ fid].LineColor = group[ GroupLevel].XmlShape.LineColor;
				TerDoc.ParaFrame[ fid].BackColor = group[ GroupLevel].XmlShape.BackColor;
				TerDoc.ParaFrame[ fid].FillPattern = group[ GroupLevel].XmlShape.FillPattern;
				TerDoc.ParaFrame[ fid].AdjVal1 = group[ GroupLevel].XmlShape.AdjVal1;
				TerDoc.ParaFrame[ fid].AdjVal2 = group[ GroupLevel].XmlShape.AdjVal2;
				TerDoc.ParaFrame[ fid].canvas = group[ GroupLevel].XmlShape.canvas;
				// With flags2 0x40, levels from the shape's parent up to the level below the
				// current one take this frame as their canvas. The walk stops at the first level
				// that already has a canvas.
				if( True( group[ GroupLevel].XmlShape.flags2 & 0x40))
				{
					for( int i = group[ GroupLevel].XmlShape.parent; i < GroupLevel; i++)
					{
						if( group[ i].XmlShape.canvas != 0)
							break;
						group[ i].XmlShape.canvas = fid;
					}
				}
				if( PictId > 0)
				{
					TerDoc.ParaFrame[ fid].pict = PictId;
					TerDoc.TerFont[ PictId].ParaFID = fid;
					TerDoc.TerFont[ PictId].FrameType = 3;
				}

				// A watermark frame is recorded as the document's watermark frame. For shape type
				// 202, text lines FirstLine through LastLine are attached to the frame instead.
				if( IsWatermark)
				{
					TerDoc.WmParaFID = fid;
					TerDoc.ParaFrame[ fid].flags |= 0x00400000;
				}
				else if( group[ GroupLevel].XmlShape.ShapeType == 202 &&
							  group[ GroupLevel].XmlShape.FirstLine >= 0)
				{
					for( int i = group[ GroupLevel].XmlShape.FirstLine; i <= group[ GroupLevel].XmlShape.LastLine; i++)
						TerDoc.text[ i].fid = fid;
				}
				group[ GroupLevel].XmlShape.pic = pic;
			}
			return true;
		}
		/// <summary>
		/// Decodes standard Base64 text. The len argument is ignored and replaced by InStr.Length.
		/// Each block of 4 input characters gives 3 bytes. The output length drops by one for each
		/// trailing '=', and a zero byte is written just past the last decoded byte.
		/// </summary>
		byte[] DecodeBase64( string InStr, int len, out int pOutLen)
		{
			byte[] ret = null;
			int i, OutLen = 0;

			pOutLen = 0;
			char[] instr = InStr.ToCharArray();
			len = InStr.Length;
			// The input is padded with zero bytes to a multiple of 4, and those bytes decode as
			// value 0.
			byte[] InArray = new byte[ ((len + 3) / 4) * 4];
			for( i = 0; i < len; i++)
				InArray[ i] = (byte)instr[ i];

			// Setup Base64Char array
			byte[] Base64Char = new byte[ 256];
			// Lookup table for the standard alphabet: A–Z give 0–25, a–z give 26–51, 0–9 give
			// 52–61, '+' gives 62 and '/' gives 63. Every other character, '=' included, gives 0.
			for( i = 0; i < 256; i++)
				Base64Char[ i] = 0;

			for( i = 0; i < 26; i++)
				Base64Char[ 0x41+i] = (byte)i;
			for( i = 0; i < 26; i++)
				Base64Char[ 0x61+i] = (byte)(26+i);
			for( i = 0; i < 10; i++)
				Base64Char[ 0x30+i] = (byte)(52+i);
			Base64Char[ 0x2B] = (byte)62;
			Base64Char[ 0x2F] = (byte)63;

			int BlockCount = len/4;
			if( BlockCount * 4 < len)
				BlockCount++;
			OutLen = BlockCount * 3;
			ret = new byte[ OutLen+1];

			for( i = 0; i < BlockCount; i++)
			{
				byte b1, b2, b3, b4;
				int offset = 4 * i;
				b1 = InArray[ offset];
				b2 = InArray[ offset+1];
				b3 = InArray[ offset+2];
				b4 = InArray[ offset+3];

				b1 = Base64Char[ (int)b1];
				b2 = Base64Char[ (int)b2];
				b3 = Base64Char[ (int)b3];
				b4 = Base64Char[ (int)b4];
				offset = 3 * i;

				// Repacks four 6-bit values into three bytes. Example: "TWE=" gives 19, 22, 4, 0,
				// which produce 77 and 97 ('M', 'a'). The single '=' then cuts the output length
				// from 3 to 2.
				ret[ offset] = (byte)((byte)(b1 << 2) + (byte)(b2 >> 4));
				ret[ offset+1] = (byte)((byte)((b2 & 15) << 4) + (byte)(b3 >> 2));
				ret[ offset+2] = (byte)((byte)((b3 & 3) << 6) + b4);
			}
			//--------------------------
			// Take care of trailing ==
			//--------------------------
			for( i = len-1; i > 0; i--)
			{
				if( InArray[ i] != 0x3D) // '='
					break;
				OutLen--;
			}
			ret[ OutLen] = 0;
			pOutLen = OutLen;
			return ret;
		}
		/// <summary>
		/// Handles ActiveX elements. On the start of "ax:ocx", a control whose class id matches the
		/// one checked here becomes a pending checkbox form, and its caption comes from the stored
		/// picture data. On the end of "ax:ocx" the pending form replaces that picture. The start
		/// of "ax:ocxPr" supplies the checkbox's initial value. Always returns true.
		/// </summary>
		internal bool DoXmlActiveX( tc.ClsRtf rtf, bool begin, string ele, int EleLen)
		{
			tc.ClsForm form;
			Cstr str;
			Cstr ClassId = "";
			StrRtfGroup[] group = rtf.group;
			int GroupLevel = rtf.GroupLevel;
			bool UseCheckbox = true;

			if( XmlCmp( ele, EleLen, "ax:ocx"))
			{
				if( begin == false)
				{
					// Runs only when the start tag created a form and set flag 0x20000000. The
					// placeholder picture is removed, the form field is read at this level, and
					// the flag is cleared so the end tag is handled once.
					if( rtf.RtfPict.form != null && True( group[ GroupLevel].XmgFlags2 & 0x20000000))
					{
						DeletePrevPict( rtf);
						rtf.OcxPictId = 0;
						group[ GroupLevel].FieldGroup = GroupLevel; // cannot go one below
						ReadRtfFormField2( rtf, ref rtf.RtfPict);
						ResetUintFlag( ref group[ GroupLevel].XmgFlags2, 0x20000000);
					}
				}
				else if( rtf.OcxPictId > 0)
				{
					str = "";
					int ShapeId = rtf.OcxPictId;
					if( XmlAttribQ( rtf, "ax:classid", out str))
					{
						ClassId = str;

						// Any other class id drops the pending form.
						if( UseCheckbox == false || strcmpi( ClassId, "{8BD21D40-EC42-11CE-9E0D-00AA006002F3}") != 0)
							rtf.RtfPict.form = null;
						else
						{
							int TextLen = 0, MaxTextLen = 0, InitNum = 0;
							bool IsCheckbox = false;
							if( TerDoc.TerFont[ ShapeId].PictData != null)
							{
								char[] charText = new char[ 101];
								char[] charTag = new char[ 33];
								try
								{
									// A nonzero result marks the control as a checkbox. The
									// caption is the text up to the first zero character, padded
									// with two spaces on each side. An exception leaves IsCheckbox
									// false, so no form is created.
									if( tc.Win32.SsmGetWmfText( TerDoc.TerFont[ ShapeId].PictData, TerDoc.TerFont[ ShapeId].PictData.Length,
										charText, charTag, out TextLen, out MaxTextLen, out InitNum) != 0)
									{
										int j = 0;
										for( j = 0; j < charText.Length; j++)
										{
											if( charText[ j] == 0)
												break;
										}
										if( j > 0)
											rtf.OcxCaption = "  " + new string( charText, 0, j) + "  ";

										IsCheckbox = true;
									}
								}
								catch{;}
							}
							if( IsCheckbox)
							{
								rtf.RtfPict = new tc.StrRtfPict().init();
								rtf.RtfPict.type = 6;
								rtf.RtfPict.FormId = -1;
								// The checkbox is sized square from PointSize2 times 10.
								rtf.RtfPict.width = (group[ GroupLevel].PointSize2 * 10);
								rtf.RtfPict.height = (group[ GroupLevel].PointSize2 * 10);
								form = rtf.RtfPict.form = new tc.ClsForm();
								form.FontId = -1;
								form.style |= 0x44000000; // WS_CHILD | WS_CLIPSIBLINGS
								form.ListItems = "";
								rtf.RtfPict.FormId = 3;
								form.CtlClass = "CheckBox";
								form.InitNum = InitNum;
								form.name = rtf.OcxName;
								group[ GroupLevel].XmgFlags2 |= 0x20000000; // Check for field in FormEnd
							}
						}
					}
					XmlAttribQ( rtf, "ax:persistence", out str);
				}
			}
			else if( XmlCmp( ele, EleLen, "ax:ocxPr"))
			{
				if( begin)
				{
					form = rtf.RtfPict.form;
					// The value is applied only while a checkbox form is pending from the start of
					// "ax:ocx".
					if( (rtf.OcxPictId > 0) && (form != null) && (True( group[ GroupLevel].XmgFlags2 & 0x20000000)))
					{
						XmlAttribQ( rtf, "ax:name", out str);

						if( XmlAttribQ( rtf, "ax:value", out str))
							form.InitNum = ToInt( str);
					}
				}
			}
			return true;
		}
	} // CXml
}

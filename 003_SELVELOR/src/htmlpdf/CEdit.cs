/*
 * Provides the editing operations for an HTML-style document held in a rich-text editor: form
 * fields, links, pictures, horizontal rules, headings, lists, font sizes, and the conversion of
 * RTF paragraph formatting into HTML paragraph flags. Most public Hts methods follow one path.
 * They read the caret or selection from tern.GetTerFields and then read line or paragraph info.
 * When arguments are missing they fill the shared inst.Dlg* fields, run a dialog through
 * CallDialogBox and read the answers back from those same fields. They then build a new paragraph
 * id or font and apply it. Paragraph-wide methods walk the lines from GetParaRange, skipping
 * unselected lines and, in most cases, rule paragraphs (misc type 3). Field insertion runs
 * CanInsertField, then PreInsertField, which appends to inst.InField, then ImportHtmlField.
 */
namespace htmlpdf
{
	using System;
	using System.Windows.Forms;


	//**********************************************
	internal class CEdit:COp
	{
		/// <summary>
		/// Only forwards Htn to the COp base; nothing else is set up here.
		/// </summary>
		internal CEdit( PDFSubMain Htn):base(Htn)
		{
		}
		//***************************************************
		internal bool CanInsertField(bool msg)
		{
			// Returns true only when the caret is in a form paragraph, is not on a line flagged
			// 256, and is not on a character whose picture info has any of the bits in 16448. The
			// msg argument decides whether a refusal shows an error message or a beep.
			SELVELOR.tc.StrTerField flds;
			int para;
			int line,para_aux,pict;
			System.Drawing.Rectangle rc;

			// With an empty form table, slot 0 is filled with method 0 and action "empty".
			// PreInsertField falls back to form 0 when the paragraph has no field yet, so that
			// slot must exist before any field is added.
			if(inst.TotalForms == 0)
			{
				// The form array is grown first when its capacity is zero, so form[0] can be
				// written.
				if(inst.TotalForms >= inst.MaxForms)
					ExpandForms();

				inst.form[0].method = 0;
				inst.form[0].action = "empty";
				inst.TotalForms++;
			}

			if(!tern.GetTerFields(out flds))
				return false;

			// Only the seventh out value, the line's flags, is kept; every other output goes to
			// the scratch variable line.
			if(!tern.TerGetLineInfo(flds.CurLine,out line,out line,out line,out line,out line,out line,out para,out line))
				return false;
			
			// A line with flag 256 set refuses insertion, the same test HtsInsertLink and
			// HtsInsertPicture make.
			if(True(para & 256))
				return false;
			
			if(!tern.TerGetParaInfo(flds.CurLine,out line,out line,out line,out line,out line,out para_aux,out line,out line,out line,out line,out line,out line))
				return false;

			// Bit 4096 of the paragraph aux id is the bit HtsSetForm sets or clears; fields may
			// only go into paragraphs that have it.
			if(!True(para_aux & 4096))
			{
				if(msg) PrintError("Must be positioned in a Form", 13);
				return false;
			}
			
			// The font id of the character under the caret is looked up so that its picture info
			// can be checked.
			int font =  flds.font[flds.CurCol];
			tern.TerGetPictInfo(font, out pict,out rc,out line,out line);
			if(True(pict & 16448))
			{
				if(msg) COp.Win32.MessageBeep(0);
				return false;
			}

			return true;
		}
		// Hypertext Callbacks
		//***************************************************
		internal void EvHypertext(object Sender, ref SELVELOR.tc.StrHyperlink link)
		{
			// Handles a clicked hyperlink: extracts HREF and target from the raw code and passes
			// them to JumpLink.
			string s;

			// The raw code is kept in inst.TempString because link.code is overwritten by the HREF
			// extraction on the next line.
			inst.TempString = link.code;
			if(ExtractHtmlAttrib(inst.TempString,"HREF",out link.code) || link.code.Length <= 0)
			{
				// A missing target becomes an empty string, which then falls back to
				// inst.DefTarget.
				if(!ExtractHtmlAttrib(inst.TempString,"target",out s))
					s="";
				if(s.Length == 0)
					s = inst.DefTarget;

				// Unless HtsFlags bit 4194304 is set, both the address and the target pass through
				// XlateHexChars before the jump.
				if(False(inst.HtsFlags & 4194304))
				{
					XlateHexChars(ref link.code);
					XlateHexChars(ref s);
				}
				// JumpLink decides whether this is a jump inside the current document or a link
				// event for the host.
				JumpLink(link.code, s);
			}
		}
		//***********************************************
		internal void EvResize( object sender, System.EventArgs ev)
		{
			// Copies the editor window rectangle into inst.frame; frame sizes are recomputed and
			// applied only when the document has frames.
			SELVELOR.tc.StrTerField flds;
			if(tern.GetTerFields(out flds))
			{
				inst.frame.x = flds.TerWinRect.X;
				inst.frame.y = flds.TerWinRect.Y;
				inst.frame.width = flds.TerWinRect.Width;
				inst.frame.height = flds.TerWinRect.Height;
				
				if(inst.frame.TotalFrames>0)
				{
					CalcFrameSizes(inst.frame);
					ResizeFrames(inst.frame);
				}
			}
		}
		//***************************************************
		internal bool GetNewListName( int counter,
			out string name)
		{
			// Builds candidate names from counter until TerGetListId returns -1 for one. The only
			// way out of the loop is that return, so the method always returns true.
			name = "";

			while(true)
			{
				name = "HTML-List%d" +  counter;
				if(tern.TerGetListId(name) == -1)
					return true;
				counter++;
				counter++;
			}
		}
		//***************************************************
		internal bool GetParaRange( int LineNo,
			out int FirstLine, out int LastLine)
		{
			// Widens a line, or the caret or selection when LineNo is negative, to whole
			// paragraphs. A paragraph ends at a line whose seventh line-info value has bit 1 or 2
			// set. FirstLine is one past the previous such line, and LastLine is the first such
			// line at or after the end row.
			FirstLine = LastLine = 0;

			int para_aux,i, ftype, endrow;
			SELVELOR.tc.StrTerField flds;

			if(LineNo >= 0)
				endrow = i = LineNo;
			else
			{
				if(!tern.GetTerFields(out flds))
					return false;
				
				// With no highlight only the caret line is used. Otherwise the selection rows are
				// ordered so that i is the upper row and endrow the lower.
				if(flds.HilightType == 0)
					endrow =  i = flds.CurLine; 
				else if(flds.HilightEndRow >= flds.HilightBegRow)
				{
					i = flds.HilightBegRow; 
					endrow = flds.HilightEndRow;
					// A forward selection that ends at column 0 of a later row does not include
					// that row. For example, rows 3 to 5 ending at column 0 become rows 3 to 4.
					if(endrow > i && flds.HilightEndCol==0)
						endrow--;
				}
				else
				{
					i = flds.HilightEndRow; 
					endrow = flds.HilightBegRow;
				}
			}

			// Scans upward from the line before i, and the first paragraph-ending line found
			// bounds the range. When none is found, j ends at -1 and FirstLine becomes 0.
			if(i == 0)
				FirstLine = i;
			else
			{
				int j;
				for(j=i-1;j>=0;j--)
				{
					if(!tern.TerGetLineInfo(j,out ftype,out ftype,out ftype,
						out ftype,out ftype,out ftype,out para_aux,out ftype))
						return false;
					if(True(para_aux & 3))
						break;
				}
				FirstLine = j + 1;
			}

			// Scans downward with no fixed limit. The loop stops at the first paragraph-ending
			// line, or returns false as soon as TerGetLineInfo fails.
			for(int j=endrow;;j++)
			{
				if(!tern.TerGetLineInfo(j,out ftype,out ftype,out ftype,
					out ftype,out ftype,out ftype,out para_aux,out ftype))
					return false;

				if(True(para_aux & 3))
				{
					LastLine = j;
					break;
				}
			}

			return true;
		}
		//***************************************************
		public bool HtsAddSelectionItem( int CtlId,
				string text, string value, bool selected, bool insert)
		{
			// A negative CtlId selects the field whose control currently has focus; otherwise the
			// field with that CtlId is searched for.
			int i;

			if( CtlId < 0)
			{
				for( i = 0;i < inst.TotalFields; i++)
				{
					if( inst.InField[i].ctl != null && inst.InField[i].ctl.Focused)
				    {
						CtlId = inst.InField[i].CtlId;
						break;
				    }
				}
			}
			else
			for( i = 0;i < inst.TotalFields; i++)
			{
				if( inst.InField[i].CtlId == CtlId)
					break;

			}
			// When nothing matches, i equals TotalFields and the call fails. Type 9 is the select
			// field type that HtsInsertSelectField creates.
			if( i == inst.TotalFields)
				return false;
			
			if( inst.InField[i].type != 9)
				return false;

			int index;
			hc.ClsField  fld = inst.InField[i];  
			// With no text, the item dialog supplies the selected flag, insert mode and value,
			// starting from unselected and insert mode. On both paths the item text ends up in
			// DlgString1, which is read back after this block.
			if(False(text) || text.Length == 0)
			{
				selected = false;
				inst.DlgInt1 = 0; 
				inst.DlgInt2=1;
				insert = true;
				inst.DlgString1 = "";
				inst.DlgString2 = "";
				if(!CallDialogBox(new htsdlg_add_sel_item(inst)))
					return false;

				selected = True(inst.DlgInt1);
				insert = True(inst.DlgInt2);
				value = inst.DlgString2;
			}
			else
			{
				inst.DlgString1 = text;
				if(True(value))
				{	
					inst.DlgString2 = value;
					value = inst.DlgString2;
				}
			}
			text = inst.DlgString1;

			// iData holds the index of the last item, or -1 when there are none. After the
			// increment, size is therefore the item count before this insertion; for example,
			// iData 1 gives a size of 2.
			int size = fld.iData;
			size++;
			// When the count reaches MaxItems, the item array grows by 50 and the old entries are
			// copied. Its length stays one above MaxItems, leaving room for the upward shift
			// below.
			if(size >= fld.MaxItems)
			{
				fld.MaxItems += 50;
				hc.ClsSelectItem[] grown = new hc.ClsSelectItem[fld.MaxItems+1];
				if(fld.pItem != null)
					Array.Copy(fld.pItem, grown, Math.Min(fld.pItem.Length, grown.Length));
				fld.pItem = grown;
			}
			hc.ClsSelectItem[] item = fld.pItem;

			ComboBox cmb=null;
			ListBox lst=null;
			// A size of 1 means the field is shown as a ComboBox; larger sizes use a ListBox, here
			// and in every other select-field method.
			if(fld.size == 1)
				cmb = (ComboBox) fld.ctl;
			else
				lst = (ListBox) fld.ctl;

			if(insert)
			{
				if(fld.size == 1)
					index = cmb.SelectedIndex;
				else
					index = lst.SelectedIndex;

				// The insert position is the selected entry, clamped to 0..size-1; with nothing
				// selected (-1) the item goes first.
				if(index >= size)
						index = size-1;
				if( index < 0)
					index = 0;
				if(fld.size == 1)
					cmb.Items.Insert(index,text);
				else
					lst.Items.Insert(index, text);


				// Moves the entries from index upward by one slot, starting at the top so that no
				// entry is overwritten before it has been moved.
				for( i=size-1;i>=index;i--)
					item[i+1] = item[i];

			}
			else
			{
				// In append mode the new item goes after the last one, at index size.
				index = size;
				if(fld.size == 1)
					cmb.Items.Add(text);
				else
					lst.Items.Add(text);
			}

			if(selected)
			{
				if(fld.size == 1)
					cmb.SelectedIndex = index;
				else
					lst.SelectedIndex = index;

			}

			// A fresh item object fills the slot, holding the text and, when given, the value.
			item[index] = new hc.ClsSelectItem();
			item[index].selected=selected;

			item[index].pText=text;
			if(True(value))
				item[index].pValue = value;

			// After this second increment, iData becomes the new last index; for example, iData 1
			// (two items) becomes 2.
			size++;
			fld.iData = size-1;
			tern.TerSetModify(true);
			return true;
		}
		//***************************************************
		public bool HtsDelSelectionItem(int CtlId)
		{
			// Field lookup works as in HtsAddSelectionItem: a negative CtlId means the focused
			// control.
			int i;
			if( CtlId < 0)
			{
				for( i = 0;i < inst.TotalFields; i++)
				{
					if( inst.InField[i].ctl!=null && inst.InField[i].ctl.Focused)
					{
						CtlId = inst.InField[i].CtlId;
						break;
					}
				}
			  }
			else
				for( i = 0;i < inst.TotalFields; i++)
				{
					if( inst.InField[i].CtlId == CtlId)
						break;

				}
			if( i == inst.TotalFields)
				return false;
			
			if( inst.InField[i].type != 9)
				return false;

			int num,index;
			hc.ClsField  fld = inst.InField[i];  
			
			hc.ClsSelectItem[] item= fld.pItem;
			// size is the item count taken from iData, so a field with no items (iData -1) fails.
			int size = fld.iData + 1;
			if( size <=0)
				return false;

			ComboBox cmb=null;
			ListBox lst=null;

			if(fld.size == 1)
				cmb = (ComboBox) fld.ctl;
			else
				lst = (ListBox) fld.ctl;

			// Combo boxes and single-select lists remove only the selected entry, if any, and
			// close the gap by moving later entries down.
			if(fld.size == 1 || !fld.multiple)
			{
				if(fld.size == 1)
					index = cmb.SelectedIndex;
				else
					index = lst.SelectedIndex;
				if( index >= 0 && index < size)
				{
					if(fld.size == 1)
						cmb.Items.RemoveAt(index);
					else
						lst.Items.RemoveAt(index);

					for( i=index;i<size-1;i++)
						item[i] = item[i+1];
					size--;
				}
			}
			else
			{
				// For multi-select lists, selected entries are removed from the highest position
				// to the lowest. Removing one then leaves the indices of the remaining lower
				// entries unchanged.
				num = lst.SelectedIndices.Count;
				for( i=num-1;i>=0;i--)
				{
					index = lst.SelectedIndices[i];
					lst.Items.RemoveAt(index);
					for( int j=index;j<size-1;j++)
						item[j] = item[j+1];
					size--;
				}

			}

			// The item count drops by one for each entry removed, and iData is stored back as the
			// new last index.
			fld.iData = size-1;
			tern.TerSetModify(true);
			return true;

		}

		//***************************************************
		public int HtsEditFormId(bool NewForm, int id,
				int method, string action, bool ShowDialog)
		{
			// Returns the id of the form that was edited or created, or -1 on cancel, empty action
			// or a table holding 100 forms. Any method other than 1 is stored as 0, which
			// HtsGetFormInfo reports as GET; 1 is reported as POST.
			if(ShowDialog)
			{
				// User wants to use dialog box to select/edit a form id
				// The selection dialog is displayed first.
				// End user can select an existing form or specify that
				// a new form is to be created.
				// If the end user select an existing form, the form info
				// is displayed for edit.
				CallDialogBox(new htsdlg_form_list(inst));

				// End user selected id of form or -1=cancels
				id = inst.DlgResult;
				if(id == -1)
					return -1;

				// Determine if new form or existing 
				if( id >= inst.TotalForms)
					NewForm = true;
				else
					NewForm = false;

				// Check limit on forms, return fail if too many
				if(NewForm && inst.TotalForms >= 100)
					return -1;

				// Call the form dialog for the selected form edit
				inst.DlgInt1 = id;
				if(!CallDialogBox(new htsdlg_form_edit(inst)))
					return -1;

				// Get the info from the dialog box
				method = inst.DlgInt2;
				action = inst.DlgString1;
			}

			// Do some checking, require an action parameter
			if(action.Length == 0)
				return -1;

			// Validate the method incoming
			if(method != 1)
				method = 0;

			// New form desired
			if(NewForm)
			{
				// Check limit on forms, return fail if too many
				if(inst.TotalForms >= 100)
					return -1;

				// Assume new form is appended to form table
				id = inst.TotalForms;
				inst.TotalForms++;
			}

			// Form info valid, send back an id parameter that
			// indicates the selected or new form id
			inst.form[id].method = method;
			inst.form[id].action = action;
			return id;

		}
		//***************************************************
		public bool HtsEditRule( int width, int thickness, int align, bool repaint)
		{
			// Changes the width, thickness and alignment of the rule paragraph under the caret,
			// either from the arguments or from a dialog pre-filled with the rule's current
			// values.
			int para_aux, flag, tmp, flags;
			SELVELOR.tc.StrTerField tds;

			if(!tern.GetTerFields(out tds))
				return false;

			int i,j,tleft,tright,tabid,shading,pflags,spaceb,spacea,spacebet;
			int lineno = tds.CurLine;

			if(!tern.TerGetLineInfo(lineno, out tmp, out tmp, out tmp, out tmp,
					out tmp, out tmp, out flags, out tmp))
				return false;

			// Only lines whose flags include 256 are edited; HtsInsertRule checks flag 4 instead.
			if(False(flags & 256))
				return false;

			if(!tern.TerGetParaInfo(lineno,out i,out j,out tleft,
				out tright,out tabid,out para_aux,out shading,out pflags,out spaceb,
				out spacea,out spacebet,out flag))
				return false;


			// A non-positive width or thickness opens the rule dialog. It is pre-filled with
			// thickness taken from the negative line spacing, width as the share of the window not
			// used by the indents, and alignment derived from which indents are set.
			if(width <= 0 || thickness <=0 )
			{
				// Current rule thickness
				if(True(flag & 16))
					thickness = 0;
				else
				{
				   	// Thick rules store their thickness as negative line spacing (see
				   	// SetRuleParam), so the value is negated before conversion; for example,
				   	// spacebet -40 is passed as 40.
				   	thickness = (int) TwipsToPoints(-spacebet);
					if(thickness < 1)
						thickness = 1;
				}

				int totalw;
				// Current rule width
				if(i>0 || j>0)
				{
					// Width is the window width minus both indents in screen units, as a
					// percentage clamped to 0..100. For example, a 600-wide window with indents
					// totalling 150 gives MulDiv(450,100,600) = 75.
					totalw = tds.TerWinRect.Width;
					width = totalw - TwipsToScrX(i + j);
					width = MulDiv(width,100,totalw);
					if(width < 0)
						width = 0;
					if(width >100)
						width = 100;

				}
				else
					width = 100;

				// Current rule align
				align = 1024;
				// Alignment defaults to 1024; both indents set gives 1, and only a left indent
				// gives 2. This matches how SetRuleParam places the indents for those values.
				if(i>0)
				{
					if(j>0)
						align = 1;
					else if(j==0)
						align = 2;

				}

				inst.DlgInt1 = width;
				inst.DlgInt2 = thickness;
				inst.DlgInt3 = align;
				if(!CallDialogBox(new htsdlg_rule(inst)))
					return false;

				width = inst.DlgInt1;
				thickness = inst.DlgInt2;
				align = inst.DlgInt3;

			}

			// Whatever came from the caller or the dialog is clamped here: thickness to 0..50 and
			// width to 1..100. Any align without bit 1 or 2 set becomes 1024.
			if( thickness < 0)
				thickness = 0;

			if( thickness > 50)
				thickness = 50;

			if( width < 1)
				width = 1;

			if( width > 100)
				width = 100;

			if(False(align & 3))
				align = 1024;

			// Transfer rule settings to paragraph parameters
			SetRuleParam(width,-thickness,align,ref i,ref j,ref tleft,
				ref spaceb,ref spacea, ref spacebet, ref shading, ref flag);

			// SetRuleParam gets the thickness negated, so it treats the value as points and
			// converts it to twips. SetParaSpace then replaces spaceb and spacea with this line's
			// default spacing.
			SetParaSpace(lineno,para_aux,out spaceb,out spacea);

			int para;
			// The adjusted indents, spacing, shading and flags become a new paragraph id, applied
			// at the current position with -1,-1.
			para = tern.TerCreateParaId(-1, true,
					i,j,tleft,
					tright,tabid,para_aux,
					shading,pflags,
					spaceb,spacea,
					spacebet,flag);

			tern.TerSetParaId(-1,-1,para);

			if(repaint)
				tern.TerRepaint(false);

			return true;
		}
		//***************************************************
		public int HtsGetFieldData( int FormNo,
				int FieldNo, out string name, out int IntData,
				out string TextData)
		{
			// A negative FormNo reads inst.SentField, the field JumpLink last submitted. Otherwise
			// the method reads the FieldNo-th field, counting from 0, among the fields whose
			// FormId is FormNo. It returns the field type, or -1 when no field is found.
			name = TextData = "";
			IntData = 0;
			int FldNo;
			if(FormNo < 0)
				FldNo = inst.SentField;
			else
			{
				if(FormNo < 0 || FormNo >= inst.TotalForms)
					return -1;

				if(FieldNo < 0 || FieldNo>= inst.TotalFields)
					return -1;

				// For example, with field FormIds 0,1,1, FormNo 1 and FieldNo 1 stop at index 2.
				// If too few fields match, FldNo reaches TotalFields and the check below fails.
				int i=0;
				for(FldNo=0; FldNo < inst.TotalFields;FldNo++)
				{
					if(inst.InField[FldNo].FormId == FormNo)	
					{
						if( FieldNo == i)
							break;

						i++;
					}
				}
			}

			if( FldNo < 0 || FldNo >= inst.TotalFields)
				return -1;

			hc.ClsField fld = inst.InField[FldNo];
			name = fld.name;
			// The outputs depend on the type. Types 0, 7 and 4 read a TextBox, 1 and 5 give the
			// checked state plus the stored value, and 6 and 2 give only the stored value. Type 8
			// gives the click position, and 9 gives the selected values.
			if(fld.type == 0 || fld.type==7 || fld.type == 4)
			{
				TextData = ((TextBox)fld.ctl).Text; 
			}
			else if(fld.type == 1)
			{
				IntData = ((RadioButton)fld.ctl).Checked? 1 : 0;
				if(fld.pData !=null)
					TextData= fld.pData;
			}
			else if( fld.type == 5)
			{
				IntData = ((CheckBox) fld.ctl).Checked? 1:0;
				if(fld.pData != null)
					TextData = fld.pData;
			}
			else if( fld.type == 6 || fld.type == 2)
			{
				if(fld.pData != null)
					TextData = fld.pData;
			}
			else if( fld.type == 8)
			{
				// x and y are written by JumpLink from the click position relative to the picture;
				// for example, 12 and 40 give "12,40".
				TextData = fld.x.ToString()  + ","+fld.y.ToString();
			}
			else if( fld.type == 9)
			{

				bool cmb = false;
				hc.ClsSelectItem[] item = fld.pItem;
				
				if(fld.size == 1)
					cmb = true;

				if(cmb)
				{
					ComboBox cbox = (ComboBox) fld.ctl;
					int sel = cbox.SelectedIndex;
					if(sel != -1)
					{
						if(item[sel].pValue != null)
						    TextData = item[sel].pValue;
						else
							TextData = item[sel].pText;
					}
				}
				else
				{
					ListBox.SelectedIndexCollection col;
					ListBox lst = (ListBox) fld.ctl;
					col = lst.SelectedIndices;
					// For a ListBox, each selected item's value, or its text when there is no
					// value, is joined with "|"; selecting a and b gives "a|b". FormNo and FieldNo
					// are reused here as loop variables.
					for(FormNo=0;FormNo<col.Count;FormNo++)
					{
						FieldNo=col[FormNo];
						if(TextData.Length>0)
							TextData = TextData + "|";

						if(item[FieldNo].pValue != null)
							TextData = TextData + item[FieldNo].pValue;
						else
							TextData = TextData +  item[FieldNo].pText;
		
					}
						
				}
			}

			return  fld.type;
		}
		//***********************************************
		public int HtsGetFontSize(out bool relative)
		{
			// Decodes the effective font's aux1 id into a size from 1 to 7. Values above 100 are
			// absolute sizes stored as 100+size, 0 means the default size 3, and anything else is
			// a relative offset clamped to -7. For example, 104 gives 4 with relative false, and
			// -2 gives -2 with relative true.
			int font = tern.TerGetEffectiveFont();
			int aux1 = tern.TerGetFontAux1Id(font);
			relative = false;

			if(aux1 > 100)
				aux1 -= 100;
			else if(aux1 == 0)
				aux1 = 3;
			else		// relative font size
			{
				relative= true;
				if(aux1 <-7)
					aux1 = -7;
			}

			if(aux1 > 7)
				aux1 = 7;
			
			return aux1;
		}
		//***********************************************
		public int HtsGetFormInfo( int FormNo,
				out string action,out string method)
		{
			// Returns how many fields have FormId equal to FormNo, or -1 for a form number outside
			// the table.
			action = method = "";

			if(FormNo < 0 || FormNo >= inst.TotalForms)
				return -1;

			action = inst.form[FormNo].action;
			if(inst.form[FormNo].method == 0 )
				method = "GET";
			else
				method = "POST";

			int i,count = 0;
			for( i = 0; i < inst.TotalFields; i++)
			{
				if(inst.InField[i].FormId == FormNo)
					count++;
			}

			return count;
		}
		//***********************************************
		public bool HtsGetLinkData( out string LinkHref,
				out string LinkName)
		{
			// Same as HtsGetLinkDataEx, with the target discarded.
			string LinkTarget;
			return HtsGetLinkDataEx(out LinkHref,out LinkName,out LinkTarget);
		}

		//***************************************************
		public bool HtsGetLinkDataEx( out string LinkHref,
				out string LinkName, out string LinkTarget)
		{
			string hypertext,hypercode;

			// The results of the three attribute extractions are not checked, so true is returned
			// whenever hypertext exists at the caret.
			LinkName = LinkTarget = LinkHref = "";
			if(!tern.TerGetHypertextEx( out hypertext, out hypercode, false))
				return false;

			ExtractHtmlAttrib(hypercode,"HREF", out LinkHref);
			ExtractHtmlAttrib(hypercode,"NAME", out LinkName);
			ExtractHtmlAttrib(hypercode,"TARGET", out LinkTarget);
			return true;
		}
		//***********************************************
		public bool HtsGetParaAttrib( out int HdrLevel,
				out int ListType, out int ListLevel,
				out int ParaAuxId, out int MiscType)
		{
			int para_aux, i3;	

			// Splits the caret paragraph's aux id with the GetFlag helpers and also returns the
			// raw id; all outputs are 0 on failure.
			MiscType=ParaAuxId=ListLevel=HdrLevel=ListType=0;

			SELVELOR.tc.StrTerField tds;
			if (!tern.GetTerFields(out tds))
				return false;

            if (!tern.TerGetParaInfo(tds.CurLine, out i3, out i3, out i3, out i3, out i3, out para_aux, out i3, out i3, out i3, out i3, out i3, out i3))
				return false;

			HdrLevel = GetFlagHdr(para_aux);
			ListType = GetFlagListType(para_aux);
			ListLevel = GetFlagListLevel(para_aux);
			ParaAuxId = para_aux;
			MiscType = GetFlagMisc(para_aux);
			return true;
		}
		//***************************************************
		public int HtsInsertButtonField(string name,
				int type, bool IsChecked, string value,
				bool repaint)
		{
			// Returns the new field's CtlId, or 0 when insertion is refused, the dialog is
			// cancelled or ImportHtmlField fails.
			hc.ClsHtml html = null;
			hc.ClsHtmlGroup group = null;
			hc.ClsField fld;

			if(CanInsertField(true))
			{
				// An empty name opens the button dialog, which supplies the type (starting at -1),
				// checked state, name and value.
				if(False(name) || name.Length == 0)
				{
					inst.DlgInt1 = -1;
					inst.DlgInt2 = IsChecked? 1 : 0;
					inst.DlgString1 = "";		// Name
					inst.DlgString2 = "";		// Value
					if(!CallDialogBox(new htsdlg_button_field(inst)))
						return 0;

					type = inst.DlgInt1;
					IsChecked = True(inst.DlgInt2);
					name = inst.DlgString1;
					value = inst.DlgString2;
				}
				else
				{
					inst.DlgString1 = name;
					name = inst.DlgString1;
					if(True(value))
					{
						inst.DlgString2 = value;
						value = inst.DlgString2;
					}
				}

				if(PreInsertField(out html, out group, out fld))
				{
					// iData stores the checked state as 1 or 0, and a missing value is stored as
					// an empty pData.
					fld.type = type;
					fld.name = name;
					if(True(value))
						fld.pData = value;
					else
						fld.pData = "";

					fld.iData = (IsChecked?1:0);
					// PreInsertField has already appended the field; ImportHtmlField is then given
					// group 0 of the new html structure, and the CtlId is returned only if that
					// call succeeds.
					if(ImportHtmlField(group,false,repaint))
						return fld.CtlId;
				}
			}
			return 0;

		}
		//***************************************************
		public bool HtsInsertLink( string LinkText,
				string LinkPict, string LinkHref, string LinkName,
				bool IsMap, bool repaint)
		{
			// Inserts a text or picture hyperlink at the caret, from the arguments or from the
			// link dialog, and builds its href and name code.
			int para_aux;
			int tmp, pict, legacyFldAttr;
			System.Drawing.Rectangle rc;
			System.Drawing.Color fg, bk;

			int PictNo = 0;
			string PictFile = null;
			string Text = "";
			string href = "";
			string name = "";
			bool done = false;
			bool resolved = true;
			bool CallDialog = false;
			SELVELOR.tc.StrTerField flds;


			// Determine if the page is in a state that a link can be input
			if(!tern.GetTerFields(out flds))
				return false;

			int lineno= flds.CurLine;
			if(!tern.TerGetLineInfo(lineno,out tmp,out tmp,
					out tmp,out tmp,out tmp,out tmp,out para_aux,out tmp))
				return false;

			if(True(para_aux & 256))
				return false;		// Not when at end of paragraph

			// Determine if page is currently inside a picture or a field
			// We can't allow a link in an existing picture or field
			int font = tern.TerGetEffectiveFont();
			tern.TerGetPictInfo(font,out pict,out rc,out tmp,out legacyFldAttr);
			if(True(pict & 16448)
				|| 14 == tern.TerGetFontFieldId(font)
				)
			{
				MessageBeep(0);
				return false;
			}
			tern.TerGetTextColor(font,out fg,out bk);

			// Empty strings are turned into null so that a single test decides the mode: with
			// neither text nor picture, the link dialog supplies every part.
			if(False(LinkText)||LinkText.Length == 0)
				LinkText = null;
			if(False(LinkPict)||LinkPict.Length == 0)
				LinkPict = null;

			if(False(LinkText) && False(LinkPict))
				CallDialog=true;

			inst.DlgString1 = inst.DlgString2 = inst.DlgString3 = inst.DlgString4 = "";
			// The loop repeats only in dialog mode. A text link ends it at once. A picture that
			// InsertHtmlPict rejects (returns 0) reopens the dialog, or reports an error when the
			// arguments came from the caller.
			while(true)
			{
				if(CallDialog)
				{
					// Call the dialog box to get a link
					if(!CallDialogBox(new htsdlg_link(inst)))
						return false;
						
					IsMap = True(inst.DlgInt1);
					Text = inst.DlgString1;
					PictFile = inst.DlgString2;
					href = inst.DlgString3;
					name = inst.DlgString4;
				}
				else
				{
					if(True(LinkText))
						Text = LinkText;
					if(True(LinkPict))
						PictFile = LinkPict;
					if(True(LinkHref))
						href = LinkHref;
					if(True(LinkName))
						name = LinkName;
				}

				if(Text.Length > 0)
					resolved = true;
				else
					resolved=false;

				if(resolved)
					break;

				// Otherwise the link must be set on a picture
				if(0 == (PictNo = InsertHtmlPict(PictFile, 0)))
				{
					if(CallDialog)
						continue;

					PrintError("Invalid Picture File", 12);
					return false;
				}

				// Picture is valid
				tern.TerPictLinkName(PictNo, false, ref PictFile);
				break;
			}

			// The code is href="…" then name="…", separated by a space when both exist; href a.htm
			// with name top gives href="a.htm" name="top". No target is written here.
			string hypercode="";

			if(href.Length > 0)
			{
				hypercode +="href=";
				hypercode += '"' ;
				hypercode += href;
				hypercode +='"';

				done=true;
			}
			if(name.Length > 0)
			{
				if(done) hypercode += ' ';
				hypercode += "name=";
				hypercode += '"';
				hypercode += name;
				hypercode += '"';
			}

			// Text is empty for a picture link and PictNo is 0 for a text link; a negative result
			// from TerInsertHyperlink means failure.
			if(tern.TerInsertHyperlink( Text, hypercode, PictNo, repaint) < 0)
				return false;

			return true;
		}

		//***************************************************
		public int HtsInsertPicture( string file,
				int align, bool IsMap, bool IsInput, bool repaint)
		{
			int para_aux, tmp;
			string FontName;
			SELVELOR.tc.StrTerField flds;
			int PictNo= 0,FieldAttr;
			int type;
			hc.ClsHtml html = null;
			hc.ClsHtmlGroup group = null;

			// Determine if OK to insert a picture type field
			if(IsInput)
			{
				// Picture input fields need the same form-paragraph checks as any other field.
				if(!CanInsertField(true))
					return 0;
			}

			// Determine if the page is in a state that a picture can be input
			if(!tern.GetTerFields(out flds))
				return 0;

			int lineno= flds.CurLine;

			if(!tern.TerGetLineInfo(lineno,out tmp,out tmp,out tmp,out tmp,out tmp,out tmp,out para_aux,out tmp))
				return 0;
			if(True(para_aux & 256))
				return 0;

			// Collect current font info
			int font = flds.font[flds.CurCol];
			tern.GetFontInfo(font,out FontName,out tmp,out FieldAttr);

			// Determine if inside a picture
			// We can't allow a picture in an existing picture
			if(True(FieldAttr & 64))
			{
				MessageBeep(0);
				return 0;
			}

			inst.DlgString1 = "";

			// A non-null empty file is treated like null, which selects dialog mode. The do-while
			// repeats only in that mode, so a bad file from the dialog reopens it, while a bad
			// file from the caller ends with an error.
			if(True(file) && file.Length==0)
				file=null;
			do
			{
				string PictFile;
				if(file == null)
				{
					inst.DlgInt3 = IsInput? 1 : 0;
					if(!CallDialogBox(new htsdlg_picture(inst)))
						return 0;

					PictFile = inst.DlgString1;
					IsMap = True(inst.DlgInt1);
					align = inst.DlgInt2;

				}
				else
				{
					PictFile = file;
					// Caller alignment outside 1..4 becomes 0.
					if(align!=1 && align != 2 && align != 3
						&& align != 4)
						align = 0;
				}

				int tmpalign = align;
				// InsertHtmlPict only receives alignment 1 or 2, anything else being passed as 0;
				// alignments 3 and 4 are applied afterwards as a picture frame with selector 1 or
				// 2.
				if(tmpalign != 2 && tmpalign != 1)
					tmpalign = 0;
				// Insert the picture via text editor, get id of it
				if(0 != (PictNo = (InsertHtmlPict(PictFile, tmpalign))))
				{
					// As in SetPictFileName, the false form stores PictFile as the picture's link
					// name.
					tern.TerPictLinkName(PictNo, false, ref PictFile);

					// Pict info assume support for web images
					int PictInfo=128;

					// If current font is input mode, keep it that way
					if(True(FieldAttr & 16384) || IsInput)
						PictInfo |= 16384;
					else if(flds.CurCol > 0)
					{
						// Outside input mode, the 16384 bit is also carried over when the
						// character before the caret has font attribute 64.
						int col = flds.font[flds.CurCol-1];
						tern.GetFontInfo(col, out FontName, out tmp, out type);
						if(True(type & 64))
							PictInfo |= 16384;
					}
					// Initialize a new field for a picture input field
					hc.ClsField fld;
					if(IsInput)
					{
						if(!PreInsertField(out html, out group, out fld))
							return 0;
						fld.type = 8;
					}

					// The last TerSetPictInfo value marks the picture's role: 0 for plain, 1 for
					// an image map, or 2 plus the index of the field just added. JumpLink reads it
					// back as column; with 3 fields after PreInsertField the value is 4, which
					// maps back to field 2.
					tmp = 0;
					if(IsMap)
						tmp = 1;

					if(IsInput)
						tmp = 2 + (inst.TotalFields - 1);
					tern.TerSetPictInfo(PictNo,PictInfo,align,tmp);

					if(align == 3 || align==4)
					{
						int AlignSel = ((align == 3)?1:2);
						tern.TerSetPictFrame(PictNo, AlignSel, false);
					}

				   // Now tell the editor to insert this picture as an object
					tern.TerInsertObjectId(PictNo,repaint);
					return PictNo;
				}
			}
			while(file == null);

			// Reached only when a caller-supplied file cannot be inserted.
			PrintError("Invalid Picture File", 12);
			return 0;
		}
		//***********************************************
		public bool HtsInsertRule( bool repaint)
		{
			// Inserts a new paragraph at the caret line and formats it as a full-width rule.
			int para_aux, flag, tmp, flags;
			SELVELOR.tc.StrTerField flds;

			if(!tern.GetTerFields(out flds))
				return false;

			int i,j,tleft,tright,tabid,shading,pflags,spaceb,spacea,spacebet;
			int lineno = flds.CurLine;
			if(!tern.TerGetLineInfo(lineno, out tmp, out tmp, out tmp, out tmp,
					out tmp, out tmp, out flags, out tmp))
				return false;

			// The caret line must have flag 4 in its line info.
			if(False(flags & 4))
				return false;

			if(!tern.TerGetParaInfo(lineno,out i,out j,out tleft,
				out tright, out tabid, out para_aux,
				out shading, out pflags, out spaceb,
				out spacea,out spacebet, out flag))
				return false;

			//Use same paragraph for new rule
			SetFlagHdr(ref para_aux,0);
			SetFlagListType(ref para_aux,0);
			SetFlagListLevel(ref para_aux,0);
			// Misc type 3 marks the paragraph as a rule. HtsParaNormal, HtsSetHeader, HtsSetListEx
			// and HtsSetMiscParaType leave paragraphs with that type alone.
			SetFlagMisc(ref para_aux,3);

			// Set new parameters
			pflags = hc.ResetUintFlag(ref pflags,16);
			// Thickness 0 is not negative, so SetRuleParam leaves it unconverted and takes the
			// thin-rule branch; width is 100 percent with alignment 1024.
			SetRuleParam(100,0,1024,ref i,ref j,ref tleft,
					ref spaceb,ref spacea,ref spacebet,ref shading,ref flag);

			SetParaSpace(lineno,para_aux,out spaceb,out spacea);

			int para;
			para = tern.TerCreateParaId(-1,true,
					i,j,tleft,
					tright,tabid,para_aux,
					shading,pflags,
					spaceb,spacea,
					spacebet,flag);

			// The caret moves to column 0 so that the inserted paragraph break, carrying the new
			// paragraph id, goes in before the line's text.
			tern.SetTerCursorPos(lineno,0,false);
			tern.TerInsertText("\r\n",0, para, repaint);

			return true;

		}
		//***************************************************
		public int HtsInsertSelectField( string name,
			bool MultSelect,int NumLines, bool repaint)
		{
			hc.ClsHtml html=null; 
			hc.ClsHtmlGroup group=null;
			int i;

			if(CanInsertField(true))
			{
				// An empty name opens the select dialog with single selection and 4 lines as
				// defaults.
				if(False(name) || name.Length == 0)
				{
					inst.DlgInt1 = 0;
					MultSelect = false;
					inst.DlgInt2 = NumLines = 4;
					inst.DlgString1 = "";
					if(!CallDialogBox(new htsdlg_select_field(inst)))
						return 0;

					MultSelect = True(inst.DlgInt1);
					NumLines = inst.DlgInt2;


				}
				else
					inst.DlgString1 = name;

				name=inst.DlgString1;

				// NumLines is clamped to 1..20; one line means a ComboBox, which cannot allow
				// multiple selection.
				if(NumLines < 1)
					NumLines = 1;
				if(NumLines >20)
					NumLines=20;

				if(NumLines == 1)
					MultSelect = false;

				hc.ClsField fld;
				if(PreInsertField(out html, out group, out fld))
				{
					fld.type = 9;
					fld.name = name;
					fld.multiple = MultSelect;
					fld.size = NumLines;

					// A new select field starts with iData -1 (no items) and 50 item objects in an
					// array of 51, leaving the spare slot HtsAddSelectionItem uses when shifting.
					fld.iData = -1;
					fld.pItem=new hc.ClsSelectItem[51];
					for( i = 0; i < 50; i++)
						fld.pItem[i] = new hc.ClsSelectItem();

					fld.MaxItems = 50;
					if(ImportHtmlField(group,false,repaint))
						return fld.CtlId;
				}
			}

			return 0;
		}
		//***************************************************
		public int HtsInsertTextField(string name,
				int type, int NumCols, int MaxCols,
				int NumRows,string InitText, bool repaint)
		{
			hc.ClsHtml html=null; 
			hc.ClsHtmlGroup group=null;

			if(!CanInsertField(true))
				return 0;

			// An empty name opens the text dialog with type -1, 30 columns, a maximum of 50 and 2
			// rows as defaults.
			if(False(name) || name.Length == 0)
			{
				inst.DlgInt1 = -1;
				inst.DlgInt2 = 30;
				inst.DlgInt3 = 50;
				inst.DlgInt4 = 2;
				inst.DlgString1 = "";		// Name
				if(!CallDialogBox(new htsdlg_text_field(inst)))
					return 0;

				type = inst.DlgInt1;
				NumCols = inst.DlgInt2;
				MaxCols = inst.DlgInt3;
				NumRows = inst.DlgInt4;
				name = inst.DlgString1;
			}
			else
			{
				inst.DlgString1 = name;
				name = inst.DlgString1;
			}

			// Zero columns, or a type 4 field with fewer than two rows, is refused before any
			// field is created.
			if(NumCols < 1)
				return 0;

			if(type == 4 && NumRows < 2)
				return 0;

			hc.ClsField fld;
			if(!PreInsertField(out html, out group, out fld))
				return 0;

			fld.type = type;
			fld.name = name;
			if(True(InitText))
				fld.pData = InitText;
			else
				fld.pData = "";
			// size and cols both hold the visible column count, and MaxLength holds MaxCols.
			fld.size = fld.cols = NumCols;
			fld.rows = NumRows;
			fld.MaxLength = MaxCols;

			if(ImportHtmlField(group,false,repaint))
				return fld.CtlId;

			return 0;
		}
		//***************************************************
		public bool HtsParaNormal(bool repaint)
		{
			// Turns each selected non-rule paragraph in the range back into plain text. Header,
			// list and misc flags and bits 24576 are cleared, pflags bit 16 is dropped, indents
			// are zeroed, and flag bits 2059 are cleared while 1024 is set.
			int row;
			int Count;
			if(!GetParaRange(-1,out row, out Count))
				return false;

			for (int i = row; i <= Count; i++)
			{	
				int para, ptemp,space_before,space_after,jmpfmt,shading,spacebet;

				if( !tern.TerLineSelected(i))
					continue;

				int left,right,first,flags,hshade;
			    
				if(!tern.TerGetParaInfo(i,out left,out first,out right,out ptemp,
					out hshade, out para, out shading, out jmpfmt, out space_before,
					out space_after, out spacebet,
					out flags))
					continue;

				if(GetFlagMisc(para) == 3)
					continue;

				SetFlagHdr(ref para,0);
				SetFlagListType(ref para,0);
				SetFlagListLevel(ref para,0);
				SetFlagMisc(ref para,0);
			    para = hc.ResetUintFlag(ref para, 24576);

				jmpfmt = hc.ResetUintFlag(ref jmpfmt, 16);
				// The cleared aux id is also applied directly with TerSetParaAuxId before the
				// rebuilt paragraph id is set.
				tern.TerSetParaAuxId(i,i,para);

				left=0;
				right=0;
				flags = hc.ResetUintFlag(ref flags, 2059)
					| 1024;
				SetParaSpace(i,para,out space_before,out space_after);

				int ParaId = tern.TerCreateParaId(-1, true,
						left, first, right,
						ptemp, hshade, para,
						shading, jmpfmt,
						space_before, space_after,
						spacebet, flags);
				tern.TerSetParaId(i,i,ParaId);
			}


			if(repaint)
				tern.TerRepaint(false);

			return true;

		}
		//***************************************************
		public bool HtsPositionName(string name)
		{
			// Looks for an anchor named name, first quoted with double quotes and then with single
			// quotes, passing "=name" as the second pattern; for example "\"top\"" and "=top". On
			// a hit the row is scrolled to the top; after two misses it returns false.
			string FieldSpec;
			int row=0,col=0;
			int dblquote=2;

			int j;
			for(j=0;j<dblquote;j++)
			{
				if(j==0)
					FieldSpec = new string('"',1);
				else
					FieldSpec = new string('\'',1);

				FieldSpec += name;
				FieldSpec += new string(FieldSpec[0],1);

				string VerNs = new string('=',1);
				VerNs += name;

				col= 0;
				row = 0;
				if(tern.TerFindHlinkField(FieldSpec,VerNs, ref row, ref col))
					break;

			}
			if(j==dblquote)
				return false;

			tern.TerPosLineAtTop(row,true);
			return true;

		}

		//***************************************************
		public bool HtsReformat()
		{
			SELVELOR.tc.StrTerField pds;
            string HtsString;
			string sSave;
			string DefPictFile;

			inst.HtsGetTopWin();

			// IgnoreActiveWnd is forced true while the document is rebuilt; it is restored,
			// together with FileName and DefBasePictFile, just before returning true.
			bool SetBusy = inst.IgnoreActiveWnd;
			inst.IgnoreActiveWnd = true;

			tern.GetTerFields(out pds);


			sSave =inst.FileName;
			DefPictFile = inst.DefBasePictFile;

			// An unnamed document takes its name from TerDocName so that picture files written
			// during the rebuild can be named after it.
			if(inst.FileName.Length == 0)
				tern.TerDocName(true,ref inst.FileName);

			if(inst.FileName.Length > 0)
			{
				inst.DefBasePictFile = inst.FileName;

				// Strip the extension and shorten the name
				int i;
				// Walks back to the last path separator or colon, cutting at each dot on the way,
				// then keeps up to four name characters and adds "_". For example,
				// C:\docs\report.htm becomes C:\docs\repo_, and with no separator only the first
				// four characters remain.
				for( i = inst.DefBasePictFile.Length - 1; i >= 0; i--)
				{
					if(IsSlash(inst.DefBasePictFile[i]) || inst.DefBasePictFile[i] == ':' )
						break;

					if(inst.DefBasePictFile[i] == '.')
						inst.DefBasePictFile = inst.DefBasePictFile.Substring(0,i);
				}

				inst.DefBasePictFile = inst.DefBasePictFile.Substring(0,Math.Min(i+5,inst.DefBasePictFile.Length));
				inst.DefBasePictFile = inst.DefBasePictFile + "_";

			}

			// The rebuild is a round trip: the document is written to an HTML string, the window
			// is cleared, and the string is read back while HtsOpFlags bit 1 is set.
			if(!inst.HtsWrite(1, null,out HtsString, false))
				return false;

			if(!inst.HtsClearWindow())
				return false;

			inst.HtsOpFlags |= 1;

			if(!inst.HtsRead(1,null,HtsString,null))
				return false;

			hc.ResetUintFlag(ref inst.HtsOpFlags, 1);

			inst.DefBasePictFile = DefPictFile;
			// The modified state from before the round trip is restored if it was set.
			if(pds.modified)
				tern.TerSetModify(true);
			inst.FileName = sSave;
			inst.IgnoreActiveWnd =  SetBusy;

			return true;

		}
		//***************************************************
		public bool HtsRtfToHtml(string BasePictFile)
		{
			// Same as HtsRtfToHtmlEx with flags 0, so header detection stays on.
			return HtsRtfToHtmlEx(BasePictFile,0);
		}
		//***************************************************
		public bool HtsRtfToHtmlEx(string BasePictFile,int flags)
		{
			int endrow,attr;
			int fsize;
			string junk;
			SELVELOR.tc.StrTerField pds;
			int FontSize=0;
			int segi=0;
			int FirstPara;
			System.Windows.Forms.Cursor cSave=null;

			// A wait cursor is shown while the paragraphs are classified, and the old cursor is
			// restored before the reformat.
			cSave = tern.Cursor;
			tern.Cursor = System.Windows.Forms.Cursors.WaitCursor;


			tern.GetTerFields(out pds);
			// Save the total lines in case we qualify the last paragraph
			int TotalLines = pds.TotalLines;

			endrow=-1;
			inst.PictCount = 0;
			// fsize, the size of font 0, is the baseline that paragraph averages are compared
			// against.
			tern.GetFontInfo(0,out junk,out fsize,out attr);

			// Each GetParaRange call starts at the line after the previous paragraph's last line,
			// and the walk ends when the call fails.
			while(GetParaRange(endrow+1,out FirstPara,out endrow))
			{
				int TotalFSizes=0,SumFSizes=0,PreSize=-1,AvgSize,CurSize;
				int ParaAuxId=0;
				int OldAuxId,ParaFlags,LeftIndent,FirstIndent,tmp;

				for(int i=FirstPara;i<=endrow;i++)
				{
					string TextStr;
					int[] FontVector;
					segi = tern.TerGetLine(i,out TextStr,out FontVector);

					if(segi==0)
						continue;

					// A single character paragraph holding a break
					if(segi == 1 && FirstPara == endrow
						&& (TextStr[0] == 20 || TextStr[0] == 22 || TextStr[0] == 12))
					{
						// A paragraph made of one character 20, 22 or 12 is rewritten to character
						// 15 and skipped for size averaging, unless the next line is a bullet. Its
						// paragraph id is reset to pds.pfmt when more lines follow.
						if(LineIsBullet(i+1))
							continue;

						TextStr = new string((char)15,1) + TextStr.Substring(1);
						tern.TerSetLine(i,TextStr,FontVector);

						// If there are more lines after this one,
						// reset the paragraph of this line
						if(i+1<TotalLines)
						{
							tern.TerSetParaId(i,i,pds.pfmt);
						}
						continue;
					}

					for(int j=0;j<segi;j++)
					{
						// Characters with these control codes are left out of the size average.
						if(TextStr[j]==21 || TextStr[j]==15
							|| TextStr[j]==19 || TextStr[j]==18
							|| TextStr[j]==20 || TextStr[j]==22
							|| TextStr[j]==17 || TextStr[j]==16
							|| TextStr[j]==12 )
							continue;

						// Font info is fetched only when the font id changes. Fonts whose attr has
						// bit 64 are not counted, and repeats of the last counted font add the
						// same size again.
						if( FontVector[j] != PreSize)
						{
							if(!tern.GetFontInfo(FontVector[j],out junk,out CurSize,out attr))
								break;

							if( False(attr & 64))
							{
								PreSize = FontVector[j];
								FontSize = CurSize;
								SumFSizes += FontSize;
								TotalFSizes++;
							}
						}
						else
						{
							SumFSizes  += FontSize;
							TotalFSizes++;
						}
					}
				}

				// Get the average font size for this paragraph
				if(TotalFSizes==0)
					AvgSize = fsize;
				else
					AvgSize = SumFSizes/TotalFSizes;


				// If average font size is greater than typical
				// In HTML mode, must be set to a header font
				
				if(AvgSize > fsize && False(flags & 1))
				{
					// Unless flags bit 1 is set, a paragraph above the baseline is shifted onto
					// HtsFont[0]'s scale and given the first header level whose point size it
					// reaches. For example, averages of 3 chars at 24 and 1 at 12 give 21; with
					// baseline 10 and HtsFont[0] at 12 that becomes 23.
					AvgSize = AvgSize + inst.HtsFont[0].PointSize - fsize;
					if(AvgSize >= inst.HtsFont[1].PointSize)
						SetFlagHdr(ref ParaAuxId,1);
					else if(AvgSize >= inst.HtsFont[2].PointSize)
						SetFlagHdr(ref ParaAuxId,2);
					else if(AvgSize >= inst.HtsFont[3].PointSize)
						SetFlagHdr(ref ParaAuxId,3);
					else if(AvgSize >= inst.HtsFont[4].PointSize)
						SetFlagHdr(ref ParaAuxId,4);
					else if(AvgSize >= inst.HtsFont[5].PointSize)
						SetFlagHdr(ref ParaAuxId,5);
					else if(AvgSize >= inst.HtsFont[6].PointSize)
						SetFlagHdr(ref ParaAuxId,6);
					else if(AvgSize >= inst.HtsFont[7].PointSize)
						SetFlagHdr(ref ParaAuxId,7);
				}
				
				if(tern.TerGetParaInfo(endrow,out LeftIndent,out tmp,out FirstIndent,
						out tmp,out tmp,out OldAuxId,out tmp,
						out tmp,out tmp,out tmp,out tmp,
						out ParaFlags))
				{

					// A paragraph with flag 8 and a negative first indent becomes a list at level
					// (left+first)/720+1, clamped to 1..7; left 1440 with first -360 gives level
					// 2. The bullet info's boolean picks list type 2 when true and 1 otherwise.
					if(True(ParaFlags & 8) && FirstIndent < 0)
					{
						bool OrderedElem=true;
						int NegSum = LeftIndent + FirstIndent;
						int elem = NegSum / 720 + 1;
						if(elem  < 1)
							elem=1;
						if(elem>7)
							elem=7;

						tern.TerGetBulletInfo(0,endrow,out OrderedElem,out tmp,
							out tmp,out tmp,out tmp);

						SetFlagListType(ref ParaAuxId,OrderedElem? 2: 1);
						SetFlagListLevel(ref ParaAuxId,elem);
						ParaAuxId |= 8192;
					}

					// A one-line paragraph with any of the 65776 flag bits, whose last line read
					// has length 1, becomes a rule (misc 3).
					if(True(ParaFlags & 65776) && FirstPara == endrow && segi==1)
					{
						SetFlagMisc(ref ParaAuxId,3);
					}
				}
				// The computed aux id is applied only to paragraphs that had none, so existing
				// HTML paragraph flags are kept.
				if(OldAuxId == 0)
					tern.TerSetParaAuxId(FirstPara, endrow,ParaAuxId);

			}

		
		   tern.Cursor=cSave;

		   // Now clear the modified flag, as the rest below is HTML reformatting
		   // in an effort to beautify the incoming text
		   tern.TerSetModify(false);

		   // InRtfToHtml is true only while HtsReformat runs.
		   inst.InRtfToHtml=true;
		   inst.HtsReformat();
		   inst.InRtfToHtml=false;

		   return true;
		}
		//***************************************************
		public bool HtsSetBkPict(string PictFile)
		{
			// A non-empty file becomes the page background, in mode 2, only when InsertHtmlPict
			// returns a positive id; an empty or null file clears the background.
			if(True(PictFile) && PictFile.Length>0)
			{
				int PictNo = InsertHtmlPict(PictFile,0);
				if(PictNo > 0)
				{
					tern.TerSetBkPictId(PictNo,2,true);
					inst.BkndPictFile = PictFile;
				}
			}
			else
			{
				tern.TerSetBkPictId(0,2,true);
				inst.BkndPictFile = "";
			}
			return true;
		}
		//***************************************************
		public bool HtsSetFontSize( int size, bool relative, bool repaint)
		{
			SELVELOR.tc.StrTerField flds;

			int font,i,j,endcol,endrow;
			int attr=0,aux1=0,field=0,fmt=0;
			string face;
			string field_code="";
			string font_face="";
			int[] font_table=null;
			System.Drawing.Color fg=SELVELOR.tc.CLR_BLACK;
			System.Drawing.Color bk=SELVELOR.tc.CLR_WHITE;
			System.Drawing.Rectangle rc;

		   // Size 0 or a size outside -7..7 opens the size dialog, pre-filled from HtsGetFontSize.
		   if(size == 0 || size < -7 || size > 7 )
		   {
			   size=HtsGetFontSize(out relative);
				inst.DlgInt1 = size;
				inst.DlgInt2 = relative? 1: 0;
				if(!CallDialogBox(new htsdlg_font_size(inst)))
					return false;

				size = inst.DlgInt1;
				relative = True(inst.DlgInt2);
			}

			if(size > 7)
				size = 7;

			// Relative sizes are clamped to -7, and a zero offset changes nothing. Absolute sizes
			// are clamped to 1..7 and stored as 100+size, the form HtsGetFontSize decodes.
			if(relative)
			{
				if(size < -7)
					size = -7;
				if(size == 0)
					return true;
			}
			else
			{
				if(size < 1)
					size = 1;
				size += 100;
			}

			tern.TerNormalizeBlock();

			if(!tern.GetTerFields(out flds))
				return false;
			
			// Only highlight types 0 (none) and 2 are handled; with no highlight, just the caret
			// position is used.
			if(flds.HilightType!=2 && flds.HilightType!=0)
				return false;

			bool none = flds.HilightType==0;

			if(none)
			{
				i = endrow = flds.CurLine;
				j = endcol = flds.CurCol;
			}
			else if(flds.HilightEndRow >= flds.HilightBegRow)
			{
				i = flds.HilightBegRow;
				j = flds.HilightBegCol;
				endrow = flds.HilightEndRow;
				endcol = flds.HilightEndCol;
			}
			else
			{
				i = flds.HilightEndRow;
				j = flds.HilightEndCol;
				endrow = flds.HilightBegRow;
				endcol = flds.HilightBegCol;
			}

			for(int row=i;row<=endrow;row++)			// For each line in the selected block
			{
				int endseg,k,mysize,tmp,para_aux,seg,seglen,prevfont,level;

				if(!tern.TerGetParaInfo(row,out tmp,out tmp,
					out tmp,out tmp,out tmp, out para_aux,
					out tmp,out tmp,out tmp,out tmp,
					out tmp,out tmp))
					continue;

				// mysize is the HtsFont index for the paragraph: the header level 1-7, or 9, 8 or
				// 12 for misc types 1, 2 and 4. UpdateLineFont uses the same mapping.
				mysize = 0;
				level = GetFlagHdr(para_aux);
				if(level>0)
					mysize=level;
				else
				{
					level = GetFlagMisc(para_aux);
					if(level > 0)
					{
						switch(level)
						{
						case 1:
							mysize = 9;
							break;
						case 2:
							mysize = 8;
							break;
						case 4:
							mysize = 12;
							break;
						}
					}
				}

				seglen = tern.TerGetLine(row,out face,out font_table);
				if(row==i)
					seg = j;
				else
					seg = 0;
				if(row==endrow)
					endseg = endcol;
				else
					endseg=seglen;

				prevfont = 0;
				// With no selection, the loop runs once on the effective font and then breaks.
				// Any character limit is ignored in that case.
				for(k=seg;k<endseg || none;k++)
				{
					// Font details are refetched at the first character and whenever the font id
					// changes. Characters whose attr has any of the bits 192 keep their font.
					if(font_table[k] != prevfont || k==seg || none)
					{
						if(none)
							font = tern.TerGetEffectiveFont();
						else
							font = font_table[k];

						tern.TerGetPictInfo(font,out attr,out rc,out tmp,out fmt);
						tern.TerGetTextColor(font,out fg,out bk);
						tern.GetFontInfo(font,out font_face,out tmp,out tmp);
						aux1 = tern.TerGetFontAux1Id(font);
						field = tern.TerGetFontFieldId(font);
						tern.TerGetFontFieldCode(font,out field_code);
						prevfont = font;
					}

					if(False(attr & 192))
					{
						int newsize = aux1;

						// A relative change offsets an absolute stored size (above 100), while
						// other fonts start from inst.BaseFontSize; the result is clamped to 1..7.
						// For example, stored 104 with -2 gives 2, and BaseFontSize 3 with +2
						// gives 5.
						if(relative)
						{
							if(newsize > 100)
							{
								newsize-=100;
								newsize += size;
							}
							else
								newsize = inst.BaseFontSize + size;

							if(newsize < 1)
								newsize = 1;
							if(newsize > 7)
								newsize = 7;
						}
						else
							newsize = size;

						int attr2 = 0;
						// fmt 20-39 take link attributes. Below 20, or from 40 to 59, the HtsFont
						// style at index fmt or fmt-40 is cleared from attr.
						if(fmt >= 20 && fmt < 40)
						{
							attr2 = 16384|inst.LinkStyle;
						}
						else if( fmt < 60)
						{
							int faux1;
							if( fmt < 20)
								faux1 = fmt;
							else
								faux1 = fmt - 40;

							int style = inst.HtsFont[faux1].style;

							attr2 = attr;
							hc.ResetUintFlag(ref attr2,style);
						}

						// Create a new font with modified size
						int newfont = RetrieveFont(mysize,
								attr2,fg,bk,(fmt>=20),newsize,0,
								font_face,inst.DocWinCharSet,
								0);

						// Fonts that belonged to a field are rebuilt with the same field id and
						// code.
						if(field > 0)
							newfont = tern.TerGetFieldFont(newfont, field, field_code);
						// With no selection only the effective font changes, and the loop ends
						// after that one font.
						if(none)
						{
							tern.TerSetEffectiveFont(newfont);
							break;
						}

						
						font_table[k] = newfont;


					}
					if(none)
						break;
				}
				// The whole line is written back, with the changed font ids in font_table.
				tern.TerSetLine(row,face,font_table);
			}

			if(repaint && !none)
				tern.TerRepaint(false);

			return true;
		}
		//***************************************************
		public static bool HtsSetFontSizeTbl(int size1, int size2,int size3,int size4,int size5,int size6,int size7)
		{
			// Accepts only a strictly increasing list, such as 8,10,12,14,18,24,36. Otherwise it
			// returns false and the size table is left as it was.
			if(size1 >= size2)
			 return false;
			if(size2 >= size3)
				return false;
			if(size3 >= size4)
				return false;
			if(size4 >= size5)
				return false;
			if(size5 >= size6)
				return false;
			if(size6 >= size7)
				return false;

			hc.FontSize[0] = size1;
			hc.FontSize[1] = size2;
			hc.FontSize[2] = size3;
			hc.FontSize[3] = size4;
			hc.FontSize[4] = size5;
			hc.FontSize[5] = size6;
			hc.FontSize[6] = size7;

			return true;
		}
		//***************************************************
		public bool HtsSetForm(bool IsForm,bool repaint)
		{
			int j,para,i,left,right;
			int first,para_aux,flags;
			int ShadingColor,space_before,space_after;
			int ptemp,hshade,pflags,spacebet;
			int rows;
			bool ReadOnly;

			// Sets or clears form bit 4096 on every selected paragraph in the range; the selection
			// is removed from view first.
			if(!GetParaRange(-1, out j, out rows))
				return false;

			tern.DeselectTerText(false);

			ReadOnly = tern.TerGetReadOnly();
			for(i=j;i<=rows;i++)
			{
				if(!tern.TerLineSelected(i))
					continue;

				if(!tern.TerGetParaInfo(i, out left, out first, out right, out ptemp,
					out hshade, out para_aux, out ShadingColor,
					out pflags, out space_before, out space_after, out spacebet,
					out flags))
					return false;

				// In an editable document, non-rule paragraphs get FORM_SHADING when they become
				// forms, unless HtsFlags bit 32 is set, and otherwise lose their shading. A
				// read-only document keeps its existing shading.
				para_aux = IsForm? para_aux | 4096 : hc.ResetUintFlag(ref para_aux, 4096);
				if(GetFlagMisc(para_aux) != 3)
				{
					if(!ReadOnly)
					{
						if(True(para_aux & 4096) && False(inst.HtsFlags & 32))
							ShadingColor = FORM_SHADING;
						else
							ShadingColor = 0;
					}
				}

				SetParaSpace(i,para_aux,out space_before,out space_after);
				para = tern.TerCreateParaId(-1, true,
						left, first, right,
						ptemp, hshade, para_aux,
						ShadingColor, pflags,
						space_before, space_after,
						spacebet, flags);
				tern.TerSetParaId(i,i,para);

			}

			if(repaint)
			    tern.TerRepaint(false);

			return true;
		}
		//***************************************************
		public bool HtsSetFormId( int FormId)
		{
			// Reassigns the form of the field that FindFirstFormField returns for the caret line.
			// A negative FormId asks through the set-form dialog, pre-selected with that field's
			// current form, and a negative result cancels.
			if(inst.TotalForms == 0)
				return PrintError("Form Table Empty!",13);

			SELVELOR.tc.StrTerField flds;
			if(!tern.GetTerFields(out flds))
				return false;

			int para_aux,i;
			if(!tern.TerGetParaInfo(flds.CurLine,out i,out i,out i,out i,out i,out para_aux,out i,out i,out i,out i,out i,out i))
				return false;

			if(!True(para_aux & 4096))
				return false;

			int TableId = FindFirstFormField(flds.CurLine);
			if(TableId < 0 )
				return PrintError("Current Form Empty! The e.form must have atleast one field",13);

			if(FormId<0)
			{
				inst.DlgInt1 = inst.InField[TableId].FormId;
				CallDialogBox(new htsdlg_set_form(inst));
				FormId = inst.DlgResult;
				if(FormId<0)
					return false;
			}

			inst.InField[TableId].FormId = FormId;
			return true;
		}
		//***************************************************
		public bool HtsSetHeader(int HdrLevel, bool repaint)
		{
			// Levels 0..7 are accepted; each selected non-rule paragraph in the range gets the
			// level and loses its misc type.
			if(HdrLevel<0 || HdrLevel>7)
				return false;

			int j;
			int starts,i;
			if(!GetParaRange(-1,out j,out starts))
				return false;

			for(i=j;i<=starts;i++)
			{
				if(!tern.TerLineSelected(i))
					continue;

				int old;
				int flags,para,para_aux,ptemp,hshade,left,right,first;
				int shading,pflags,space_before,space_after,spacebet;
				if(!tern.TerGetParaInfo(i,out left,out first,out right,
					out ptemp,out hshade,out para_aux,out shading,out pflags,
					out space_before,out space_after,out spacebet,out flags))
					return false;

				if(GetFlagMisc(para_aux) != 3)
				{
					// The old aux id is kept so that UpdateLineFont can swap the old paragraph
					// style for the new one on every character.
					old = para_aux;
					SetFlagHdr(ref para_aux,HdrLevel);
					SetFlagMisc(ref para_aux,0);
					// pflags bit 16 is cleared here; HtsSetMiscParaType sets it only for type 4.
					pflags = hc.ResetUintFlag(ref pflags,16);
					SetParaSpace(i,para_aux,out space_before,out space_after);
					para = tern.TerCreateParaId(-1, true, 
						left,first,right, 
						ptemp, hshade, para_aux,
						shading, pflags,
						space_before, space_after,
						spacebet, flags);
					tern.TerSetParaId(i,i,para);
					UpdateLineFont(i,old,para_aux);
				}
			}

			if(repaint)
				tern.TerRepaint(false);

			return true;
		}
		//***************************************************
		public bool HtsSetList( int ListType, int ListLevel,int DtDd, bool repaint)
		{
			return HtsSetListEx(ListType,ListLevel,DtDd,0, repaint);
		}
		//***************************************************
		public bool HtsSetListEx( int ListType, int ListLevel,
				int DtDd, int nbr, bool repaint)
		{
			// The first processed paragraph records its list, override, bullet id and indents, and
			// later paragraphs reuse them so the whole range shares one list. firstList stays 0
			// while no list has been created, so until then each paragraph is handled as the
			// first.
			int bulletListLevel=0,ListOrId=0,list=0,listOrLevel=0,listFlags=0;
			int firstListOr=0,firstList=0,firstBullet=0,firstIndent=0,firstLeft=0;
			bool NoList=false;
			int row,endrow;

			// Valid inputs are list types 0, 1, 2 and 5, levels 0..7 and DtDd 0..2. Type 0 with
			// level 0 means removing the list, and level 0 is then treated as 1.
			if(ListType!=0 && ListType!=1 && ListType!=2 && ListType!=5)
				return false;
			if(ListLevel<0 ||  ListLevel>7)
				return false;
			if(DtDd!=1 && DtDd!=2 && DtDd!=0)
				return false;

			if(ListType==0 && ListLevel==0)
				NoList=true;

			if(ListLevel<1)
				ListLevel=1;

			// nbr values other than 1 and 2 become 0.
			if(nbr!=1 && nbr!=2)
				nbr=0;

			if(!GetParaRange(-1, out row, out endrow))
				return false;

			for(int i=row;i<=endrow;i++)
			{
				int left,right,first,ptemp,hshade,para_aux,shading,pflags;
				int SpaceBefore,SpaceAfter,spacebet,flags;

				if(!tern.TerLineSelected(i))
					continue;

				if(!tern.TerGetParaInfo(i,out left,
					out right,out first,out ptemp,
					out hshade,out para_aux,
					out shading,out pflags,
					out SpaceBefore,out SpaceAfter,
					out spacebet,out flags))
					continue;

				if(GetFlagMisc(para_aux) == 3)			// Leave rules aligned
					continue;

				SetFlagMisc(ref para_aux,0);
				pflags = hc.ResetUintFlag(ref pflags, 16);
				
				// Get the type of bullet currently used here
				bool bulletType;
				int bulletLevel;
				int ListId;
				int psAux;
				string s;
			    
				int curListType=0;
				// The current type comes from the bullet info. A bullet gives 2; a list override
				// gives 2 when its level format is 23 and 1 otherwise; a plain number gives 1.
				// Without bullet info, the aux flag decides.
				if(tern.TerGetBulletInfo2(0,i,out bulletType,out bulletLevel,
					out bulletListLevel,out ListId,out ListOrId,out psAux) != 0)
				{
					if(bulletType)
						curListType=2;
					else if(ListOrId>0)
					{
						int levelInfo;
						tern.TerGetListOrInfo(ListOrId,out list,out listOrLevel,out psAux);
						tern.TerGetListInfo(list,out s,out listFlags,out psAux);
						
						bool level0;
						level0 = (listOrLevel<=bulletListLevel);
						if(tern.TerGetListLevelInfo(level0,level0?list:ListOrId
							,bulletListLevel,out psAux,out levelInfo,out psAux,
							out s,out psAux,out psAux))
							curListType = (levelInfo == 23 ? 2 : 1);
					}
					else
						curListType=1;
				}

				if(curListType == 0)
					curListType = GetFlagListType(para_aux);

				// This entire para is collapsing the list to nothing, determine
				// what the current list type is, then switch the collapsed para
				// to that type.  
				if(ListType == 0 && listOrLevel == 0 && listFlags == 9)
				{
					// In the collapse case the paragraph keeps its current type if that is 1, 2 or
					// 5; any other type skips the paragraph.
					switch(curListType)
					{
					case 1:
					case 2:
					case 5:
						ListType = curListType;
						break;

					default:
						continue;
					}
				}
				else
				{
					// A change of type sets bit 8192. Type 5 then clears flag 8, and any other
					// type gets a hanging first indent of -260.
					SetFlagListType(ref para_aux,ListType);
					// New paragraph list parameters have been set here
					if(ListType!=curListType)
					{
						if(ListType==0)
							ListType=curListType;
						para_aux |= 8192;
						if(ListType == 5)
							flags = hc.ResetUintFlag(ref flags, 8);
						else
							first = -260;
					}

					if(ListType==2 || ListType==1)
					{
						// Types 1 and 2 create a new list and override under a fresh name for the
						// first paragraph; later paragraphs reuse them.
						if(firstList>0)				// reuse the list of the first paragraph
						{
							list=firstList;
							ListOrId=firstListOr;
						}
						else
						{
							GetNewListName(0,out s);
							list=tern.TerEditList(true, 0, false, s, true, 0);
							ListOrId=tern.TerEditListOr(true, 0, false, list, false, 0);
						}
					}

					int listlevel;
					// Nested paragraphs use the bullet's list level plus one; top-level ones use
					// the aux flag level, reset to 1 when it is outside 1..7.
					if(ListOrId>0)
						listlevel=bulletListLevel+1;		// nested
					else								// top list
						listlevel=GetFlagListLevel(para_aux);

					if(listlevel<1||listlevel>7)
					{
						SetFlagListLevel(ref para_aux,1);
						listlevel=1;
					}
					// The left indent is 260 per level, with one extra level for types other than
					// 5; level 2 gives 780, or 520 for type 5.
					if(ListType==5)
						left = 260*listlevel;
					else
						left = 260*(listlevel+1);
				}

				if(ListLevel > 0)
				{				
					SetFlagListLevel(ref para_aux,ListLevel);
					if(ListType==5)
						left=260*ListLevel;
					else
					{
						left=260*(ListLevel+1);

						// The list level format is defined only while handling the first
						// paragraph. Type 2 uses begSwitch 23 with a symbol chosen by level. Type
						// 1 uses a "~n~." pattern with a numbering style chosen by nbr, so level 3
						// gives "~3~.".
						if(firstList == 0)
						{
							int begSwitch=0;
							s="";

							if(ListType==2)
							{
								string sFont="";
								int font;

								begSwitch=23;
								if(ListLevel==1)
								{
									sFont = "Symbol";
									char[] carr = {(char) 0xF0B7};
									s=new string(carr);
								}
								else if(ListLevel==2)
								{
									char[] carr = {(char) 'o'};
									s = new string(carr);
								}
								else
								{
									sFont = "Wingdings";
									char[] carr = {(char)0xF0A7};
									s = new string(carr);
								}

								if(0 == sFont.Length)
									font = 0;
								else
									font = tern.TerCreateFont3(-1, true, sFont, 
									inst.HtsFont[0].PointSize, inst.HtsFont[0].style, 
									SELVELOR.tc.CLR_BLACK,SELVELOR.tc.CLR_WHITE, 
									0, 0, 0,  0,  0,  1);

								tern.TerEditListLevel(true, list, ListLevel-1,1,begSwitch,0,s,font,0);

							}
							else if(ListType == 1)
							{
								if(nbr == 1)
									begSwitch = 3;
								else if(nbr == 2)
									begSwitch = 4;
								else if(nbr==3)
									begSwitch = 1;
								else if(nbr==4)
									begSwitch = 2;
								else
									begSwitch=0;

								s = "~" + ListLevel.ToString() + "~.";
								tern.TerEditListLevel(true, list, ListLevel-1,1,begSwitch,0,s,0,0);
							}
							else
							{
								tern.TerEditListLevel(true, list, ListLevel-1,1,begSwitch,0,s,0,0);
							}
						}
					}
				}

				// For type 5, DtDd 1 sets bit 16384 with a -260 hanging indent, and DtDd 2 clears
				// it with no first indent. UpdateLineFont adds style bit 2 to type-5 paragraphs
				// that have this bit.
				if(ListType==5 && DtDd>0)
				{
					if(DtDd==1)
					{
						para_aux |= 16384;
						first=-260;
					}
					else
					{
						para_aux=hc.ResetUintFlag(ref para_aux,16384);
						first=0;
					}
				}

				// Removing a list drops the override. Without an override, ListLevel is taken from
				// the previous line's bullet level plus one.
				if(NoList)
				{
					if(ListOrId>0)
						ListOrId=0;
					else if(i>0 && tern.TerGetBulletInfo2(0,i-1,out bulletType,out bulletLevel,
						out bulletListLevel,out ListId,out ListOrId,out psAux) != 0)		// Get prev indent
					{
						ListLevel = bulletListLevel + 1;
					}
				}

				SetParaSpace(i,para_aux,out SpaceBefore,out SpaceAfter);
				int ParaIdBul;
				// A paragraph with an override gets flag 8 and a bullet id, which is created once
				// from the override and level and then reused.
				if(ListOrId > 0)
				{
					flags |= 8;
					if(firstBullet>0)
						ParaIdBul = firstBullet;
					else
						ParaIdBul = tern.TerCreateListBulletId(ListOrId,ListLevel-1);
				}
				else 
					ParaIdBul = 0;

				// Later paragraphs copy the first paragraph's indents so the whole list lines up.
				if(firstList > 0)
				{
					first = firstIndent;
					left = firstLeft;
				}

				int ParaIdOut=tern.TerCreateParaIdEx(-1, true,
					left,right,first,ptemp,hshade,para_aux,
					shading, pflags, SpaceBefore,
					SpaceAfter, spacebet, flags,
					ParaIdBul,SELVELOR.tc.CLR_WHITE);
				tern.TerSetParaId(i,i,ParaIdOut);
				// Only the first processed paragraph stores these values; later ones read them.
				if(firstList == 0)
				{
					firstList = list;
					firstListOr = ListOrId;
					firstBullet = ParaIdBul;
					firstIndent = first;
					firstLeft = left;
				}
			}

			// A true repaint repaginates the document instead of just repainting it.
			if(repaint)
				tern.TerRepaginate(true);

			return true;

		}
		//***************************************************
		public bool HtsSetMiscParaType(int type, bool repaint)
		{

			// Accepts misc types 1, 2 and 4, which SetParaSpace and UpdateLineFont treat
			// specially. For each selected non-rule paragraph, header and list flags and bits
			// 24576 are cleared before the type is set.
			if(type != 1 && type != 2 && type != 4)
				return false;

			int endrow;
			int i;
			if(!GetParaRange(-1,out i,out endrow))
				return false;

			for(;i<=endrow;i++)
			{
				if(!tern.TerLineSelected(i))
					continue;

				int para_aux,para,para2,left,right,first,flags;
				int ptemp,hshade,shading,pflags,space_before,space_after,spacebet;

				if(!tern.TerGetParaInfo(i,out left,out first,out right,
					out ptemp,out hshade,out para_aux,out shading,
					out pflags,out space_before,out space_after,
					out spacebet,out flags))
					return false;

				para2 = para_aux;
				if(GetFlagMisc(para_aux) != 3)
				{
					SetFlagHdr(ref para_aux,0);
					SetFlagListType(ref para_aux,0);
					SetFlagListLevel(ref para_aux,0);

					para_aux = hc.ResetUintFlag(ref para_aux, 24576);
					SetFlagMisc(ref para_aux,type);

					// pflags bit 16 is set only for type 4 and cleared otherwise.
					if(type == 4)
						pflags |= 16;
					else
						pflags = hc.ResetUintFlag(ref pflags, 16);

					SetParaSpace(i,para_aux,out space_before,out space_after);

					para = tern.TerCreateParaId(-1, true,
						left,first,right, 
						ptemp,hshade,para_aux,
						shading, pflags,
						space_before,space_after,
						spacebet,flags);
					tern.TerSetParaId(i,i,para);
					UpdateLineFont(i,para2,para_aux);
				}
			}

			if(repaint)
				tern.TerRepaint(false);

			return true;
		}
		//***************************************************
		public bool HtsSetNewBkColor(System.Drawing.Color color, bool set)
		{
			// Passing false reverts to the default text background. The page is recoloured and
			// invalidated only when the colour changes, and BkColorSet records whether it differs
			// from the default.
			if(set)
				inst.NewWinBkColor = color;
			else
				inst.NewWinBkColor = inst.TextDefBkColor;

			if(!IsSameColor(inst.NewWinBkColor,inst.CurWinBkColor))
			{
				inst.CurWinBkColor = inst.NewWinBkColor;
				tern.TerSetPageBkColor(inst.CurWinBkColor);
				// Force everything to repaint
				tern.Invalidate();
			}
			inst.BkColorSet = inst.CurWinBkColor != inst.TextDefBkColor;

			return true;
		}

		//***************************************************
		public bool HtsSetNewTextColor(System.Drawing.Color color)
		{
			// The default text colour is changed, and TextColorSet raised, only when the new
			// colour differs from the current one.
			if(!IsSameColor(color, inst.CurTextColor))
			{
				tern.TerSetDefTextColor(color, true);
				inst.CurTextColor = color;
				inst.TextColorSet=true;
			}
			return true;
		}
		//***************************************************
		public bool HtsSetParaSpace(bool space, bool repaint)
		{
			SELVELOR.tc.StrTerField flds;
			if(!tern.GetTerFields(out flds))
				return false;

			int para_aux,i;
			// Spacing may change only when the caret paragraph has aux id 0. True applies inst's
			// before and after spacing, and false removes it.
			tern.TerGetParaInfo(flds.CurLine,out i,out i,out i,out i,out i,out para_aux,out i,out i,out i,out i,out i,out i);
			if(!ParaSpaceEnabled(para_aux))
				return false;

			if(space)
				tern.TerSetParaSpacing(inst.ParaSpaceBefore,inst.ParaSpaceAfter, 0, repaint);
			else
				tern.TerSetParaSpacing(0, 0, 0, repaint);

			return true;
		}

		//***************************************************
		public bool HtsSetPictFileBase(string name)
		{
			// Sets the base name that SetPictFileName falls back to when it gets no base;
			// HtsReformat replaces it for the length of a rebuild.
			inst.DefBasePictFile = name;
			return true;
		}
		//***************************************************
		public bool HtsSetTableWidth(int width, bool repaint)
		{
			// Positive widths are in screen units and converted to twips; zero or negative values
			// are passed through unchanged.
			if(width > 0)
				width = ScrToTwipsX(width);

			if(tern.TerSetHtmlTblWidth(-1,width))
			{
				tern.TerAdjustHtmlTable();
				tern.TerRepaginate(repaint);
				tern.TerSetModify(true);
				return true;
			}
			return false;
		}
		//***************************************************
		public bool HtsUpdateLink( string LinkHref, string LinkName, bool repaint)
		{
			string junk=null;
			// Delegates with a null target, which HtsUpdateLinkEx treats as absent.
			return HtsUpdateLinkEx(LinkHref,LinkName,junk,repaint);
		}
		//***************************************************
		public bool HtsUpdateLinkEx( string LinkHref, string LinkName,
				string LinkTarget, bool repaint)
		{
			int info;
			string href=null,name=null,target=null;
			int pict;
            int fmt;
			System.Drawing.Color color;
			System.Drawing.Color bk;
			System.Drawing.Rectangle rc;
			SELVELOR.tc.StrTerField flds;
			bool prompt_user=false;
			bool resolved=false;
			string hypertext;


			// Get the current hypertext code associated with text cursor pos
			if(!tern.TerGetHypertextEx(out hypertext,out hypertext, false))
				return false;

			// Fails unless hypertext exists at the caret; the picture and map info of the caret
			// character are read next.
			if(!tern.GetTerFields(out flds))
				return false;

			int font = flds.font[flds.CurCol];
			tern.TerGetPictInfo(font,out pict,out rc,out fmt,out info);
			// A positive map id means the caret is on an image-map picture. In that case the map
			// rectangle is updated instead of the hyperlink code, and the method returns false
			// afterwards.
			int map = tern.TerGetPictMapId(font);
			tern.TerGetTextColor(font,out color,out bk);
			// Empty arguments count as absent. When all three are absent, the link dialog opens,
			// pre-filled from the map rectangle or the current link.
			if(True(LinkHref) && LinkHref.Length == 0)
				LinkHref = null;
			if(True(LinkName) && LinkName.Length == 0 )
				LinkName = null;
			if(True(LinkTarget) && LinkTarget.Length == 0 )
				LinkTarget = null;
			if(False(LinkHref) && False(LinkName) && False(LinkTarget))
				prompt_user=true;


			// All three parts start empty so that the code builder below can rely on Length.
			string hyperobject="";
			target=hyperobject;
			name = hyperobject;
			href = hyperobject;
			inst.DlgString3 = inst.DlgString4 = "";

			if(prompt_user)		// Prompt the user for an html link
			{
				if(map>0)
				{
					tern.TerGetImageMapRectInfo(map,-1,
						out inst.DlgString4,out inst.DlgString3,out inst.DlgString5,
						out fmt,out fmt,out fmt,out fmt);
				}
				else
				{
					HtsGetLinkDataEx(out inst.DlgString3,out inst.DlgString4,out inst.DlgString5);
				}

				if(!CallDialogBox(new htsdlg_link_data(inst)))
					return false;
			
				// Always store when a link is added
				href = inst.DlgString3;
				name = inst.DlgString4;
				target = inst.DlgString5;
			}
			else
			{
				if(True(LinkHref))
					href = LinkHref;
				if(True(LinkName))
					name = LinkName;
				if(True(LinkTarget))
					target = LinkTarget;
			}

			// Hypertext is active and on an incoming image field
			if(map > 0)
			{
				tern.TerSetMapRectInfo(map,-1,name, href, target);
				return false;
			}

			// Builds the href, name and target attributes into inst.TempString; for example, href
			// a.htm with target main gives href="a.htm" target="main".
			inst.TempString = "";

			// construct hypercode, "href='LinkHref'"
			if(href.Length > 0)
			{
				inst.TempString += "href=";
				inst.TempString +='"';
				inst.TempString +=href;
				inst.TempString +='"';
				resolved = true;
			}

			if(name.Length > 0)
			{
				if(resolved) inst.TempString += ' ';
				inst.TempString += "name=";
				inst.TempString +='"';
				inst.TempString += name;
				inst.TempString+='"';
			}

			if(target.Length>0)
			{
				if(resolved) inst.TempString += ' ';
				inst.TempString += "target=";
				inst.TempString +='"';
				inst.TempString += target;
				inst.TempString+='"';
			}

			return tern.TerUpdateHyperlinkCode(inst.TempString);
		}
		//***************************************************
		internal bool JumpLink(string code, string target)
		{
			// Splits code at the first '#'. A link that starts with '#', or whose part before '#'
			// names the current file, is internal.
			bool ReadOnly = tern.TerGetReadOnly();

			int FragmentIndex = -1;
			int i;
			for(i = 0; i < code.Length; i++)
			{
				if(code[i]=='#')
				{
				    break;
				}
			}
			if(i < code.Length) 
			   FragmentIndex = i;
			

			bool InternalLink = false;
			if(FragmentIndex == 0) // format is #label
				InternalLink = true;
			else if(FragmentIndex > 0)
			{
				if(IsSameFile(inst.FileName,code.Substring(0,FragmentIndex)))
					InternalLink = true;
			}

			// Internal links in a read-only document fire the internal-link event and scroll to
			// the anchor after '#'; in an editable document only the link-info event fires.
			if(InternalLink)
			{
				if(ReadOnly)
				{
					inst.FireInternalLink(code);
				    return HtsPositionName( code.Substring(FragmentIndex + 1));
				}
				else
				{
					inst.FireLinkInfo(code);
					return true;
				}
			
			}

			// If we are here then we assume that the user is browsing and
			// the href is a non-frame link to a new document.
			if(string.Compare(inst.FileName,code, true) !=0 || inst.FileName.Length <= 0)
			{
				// Check to see if this is a link with a map embedded in a pict
				SELVELOR.tc.StrTerField flds;
				// For a picture with bit 128, the click is measured from the picture's corner.
				// Column 1 appends "?x,y"; mouse 150,90 over a picture at 100,50 in a window at
				// 0,0 gives "?50,40". Column 2 or more stores x,y on field column-2 and submits
				// its form.
				tern.GetTerFields(out flds);
				int fldAux;
				System.Drawing.Rectangle rc;
				int pict, fmt;
				int column;
				string sByte1;
				int[] fatptr;
				int row = flds.CurLine;
				int col = flds.CurCol;
				tern.TerGetLine(row,out sByte1,out fatptr);
				pict = fatptr[col];


				string FieldData="";
				tern.TerGetPictInfo(pict,out fldAux,out rc,out fmt,out column);
				if(True(fldAux & 128))
				{
					int X = flds.MouseX - rc.X - flds.TerWinRect.X;
					int Y = flds.MouseY - rc.Y - flds.TerWinRect.Y;
					if( column == 1)							// Send as map data
					{
						FieldData = "?" + X.ToString() + ',' + Y.ToString();
					}
					else if( column >= 2)				// Send as image field
					{
						int f = column - 2;
												   
						inst.InField[f].x = X;
						inst.InField[f].y = Y;
						inst.SentField=f;
						return SendFormData(inst.InField[f].FormId);
					}
				}

				// LinkPath is built from LinkBase, the code and any map coordinates.
				hc.LinkPath = inst.LinkBase;
				hc.LinkPath += code;
				hc.LinkPath += FieldData;

				if(ReadOnly)
					inst.HtsSetTarget(target);

				// Modification for html embedded with frames and anchors.  In this case
				// we want to redirect link calls up the stack to see if we get
				// a URL match point to a frame with matching anchors.
				if( ReadOnly && FragmentIndex > 0 && (object)inst.TopHtn != (object)inst &&  string.Compare(inst.FrameName,target,true) != 0) 
				{
					// In a read-only sub-document with a fragment and a target other than this
					// frame's name, a link whose file matches the top document goes to the top
					// document's JumpLink with its default target.
					PDFSubMain TopDoc = inst.TopHtn;
					string hold = hc.LinkPath;
					
					TopDoc.HtsSetTarget("");
					if(IsSameFile(TopDoc.FileName,hold.Substring(0,FragmentIndex)))
					{
						return TopDoc.edit.JumpLink(hold,TopDoc.DefTarget);
					}
				}

				// Read-only documents fire the link event on the top document, and editable ones
				// fire link info.
				if(ReadOnly)
					inst.TopHtn.FireLink(hc.LinkPath);
				else
					inst.TopHtn.FireLinkInfo(hc.LinkPath);
			}
			return true;
		}
		//***********************************************
		internal bool ParaSpaceEnabled(int ParaAuxId)
		{
			// True only for a paragraph with aux id 0, that is, one with no header, list, form or
			// misc flags.
			return ParaAuxId == 0;
		}
		//***********************************************
		// Returns an initialized field structure
		private bool PreInsertField( out hc.ClsHtml html,
				out hc.ClsHtmlGroup group, out hc.ClsField fld)
		{
			// The new field joins the form of the field that FindFirstFormField returns for the
			// caret line, or form 0 when that is negative. It is appended at TotalFields (growing
			// the table when full), takes the next CtlId, and html.CurField points at it. Always
			// returns true.
			html=null;
			group=null;
			fld=null;

			int TableId; 
			int i;
			SELVELOR.tc.StrTerField flds;

			tern.GetTerFields(out flds);
			i=FindFirstFormField(flds.CurLine);

			if(i < 0)
				TableId = 0;
			else
				TableId = inst.InField[i].FormId;

			// Initialize  a new html structure
			html = new hc.ClsHtml();

			html.CurForm = TableId;
			html.group = new hc.ClsHtmlGroup[100];
			int j;
			for(j=0;j<100;j++)
				html.group[j]=new hc.ClsHtmlGroup();

			group = html.group[0];
			group.html = html;
			// Reset some attributes to defaults in the group 0
			group.TextBkColor = System.Drawing.Color.White;		// White

			// Leave the group field header on the top of stack
			group.html = html;

			// Create a structure to hold the field attributes
			if(inst.TotalFields >= inst.MaxFields)
				ExpandFields();

			// init the fld structure as new
			fld=inst.InField[inst.TotalFields]=new hc.ClsField();
			html.CurField = inst.TotalFields;
			inst.TotalFields++; 

			fld.FormId = html.CurForm;
			fld.CtlId = inst.NextFieldId;
			inst.NextFieldId++;
			return true;
		}
		//***********************************************
		internal bool SendFormData(int frm)
		{
			// Fires the form event for form frm and always returns true.
			inst.FireForm(frm);
			return true;
		}

		//**********************************************
		internal bool SetParaSpace(int line, int ParaAuxId,
					out int SpaceBefore, out int SpaceAfter)
		{
			// Spacing defaults to zero. It is set only on lines whose second info value is 0 and
			// whose flags lack bits 384, in paragraphs that are neither lists nor misc types 2 or
			// 4. Headers get 1.5 times the before space and half the after space; 100 and 60
			// become 150 and 30.
			SpaceBefore = 0;
			SpaceAfter = 0;
			int attr;
			int ParaId;
			int i;
			if(!tern.TerGetLineInfo(line,out i,out ParaId,out i,out i,out i,out i,out attr,out i))
				return false;

			if(ParaId == 0)
			{
				if( False(attr & 384))
				{
					int ListType = GetFlagListType(ParaAuxId);
					int HdrLevel = GetFlagHdr(ParaAuxId);
					int MiscType = GetFlagMisc(ParaAuxId);
					if(ListType == 0  && MiscType != 4 && MiscType != 2)
					{
						SpaceBefore = inst.ParaSpaceBefore;
						if(HdrLevel > 0)
							SpaceBefore += inst.ParaSpaceBefore/2;
						SpaceAfter = inst.ParaSpaceAfter;
						if(HdrLevel > 0)
							SpaceAfter -= inst.ParaSpaceAfter/2;
					}
				}
			}
			return true;
		}
		//***************************************************
		internal bool SetPictFileName(int pict, string BasePictFile)
		{
			// Names and saves a picture that has no link name yet. The name is a base (the
			// caller's, with the extension stripped and "_" added, or else DefBasePictFile) plus a
			// running PictCount; C:\out\page.htm with count 3 gives C:\out\page_3.
			string PictFile = "";

			if(!tern.TerPictLinkName(pict,true,ref PictFile))
				return false;

			if(PictFile.Length <= 0)
			{
				inst.PictCount++;
				if(BasePictFile == null || BasePictFile.Length==0)
					PictFile =inst.DefBasePictFile;
				else
				{
					PictFile = BasePictFile;
					int i;
					for(i=PictFile.Length-1;i>=0;i--)
					{
						if(IsSlash(PictFile[i]) || PictFile[i] == ':')
							break;

						if(PictFile[i]=='.')
							PictFile = PictFile.Substring(0,i);
					}

					PictFile = PictFile + "_";
				}
				PictFile += inst.PictCount.ToString();
				// HtsFlags 512 selects EMF, HtsFlags2 2048 BMP and HtsFlags2 1048576 JPEG.
				// Otherwise JPEG is tried first, and PNG is used when TerSavePict2 reports
				// failure.
				if(True(inst.HtsFlags & 512))
				{
					PictFile += ".EMF";
					tern.TerSavePict(pict,PictFile,System.Drawing.Imaging.ImageFormat.Emf);
				}
				else if(True(inst.HtsFlags2 & 2048))
				{
					PictFile += ".BMP";
					tern.TerSavePict(pict,PictFile,System.Drawing.Imaging.ImageFormat.Bmp);
				}
				else if(True(inst.HtsFlags2 & 1048576))
				{
					PictFile += ".JPG";
					tern.TerSavePict(pict,PictFile,System.Drawing.Imaging.ImageFormat.Jpeg);
				}
				else
				{
					string hold = PictFile;
					PictFile=hold +".JPG";

					// If Jpeg fails, try PNG
					if(!tern.TerSavePict2(pict,PictFile,System.Drawing.Imaging.ImageFormat.Jpeg, true))
					{
						PictFile=hold+".PNG";
						tern.TerSavePict(pict,PictFile,System.Drawing.Imaging.ImageFormat.Png);
					}
				}

				// The saved name becomes the link name, so later calls find it non-empty and do
				// not save the picture again.
				tern.TerPictLinkName(pict,false,ref PictFile);
			}

			return true;

		}
		//***********************************************
		internal bool SetRuleParam( int width, int thickness,
				 int align, ref int LeftIndent, ref int RightIndent,
				 ref int FirstIndent, ref int SpaceBefore,
				 ref int SpaceAfter, ref int SpaceBetween, ref int shading,
				 ref int ParaFlags)
		{

			// A negative thickness is in points and is converted to twips. Rules of 25 or less use
			// flags 528, spacing -20 and 150 after; thicker rules use shading 8000, flags 32 and
			// spacing equal to minus the thickness.
			if(thickness < 0)
				thickness = PointsToTwips(-thickness);

			if(thickness <= 25)
			{
				shading = 0;
				ParaFlags = 528;
				SpaceBefore = 0;
				SpaceBetween = -20;
				SpaceAfter = 150;
			}
			else
			{
				shading = 8 * 1000;
				ParaFlags = 32;
				SpaceBefore = 0;
				SpaceBetween = -thickness;
				SpaceAfter = 0;
			}
			SELVELOR.tc.StrTerField flds;
			tern.GetTerFields(out flds);

			int i,j;
			// A width of 0 or more is a percentage of the window, with the rest split equally into
			// left and right indents; 80 percent of 500 leaves 100, or 50 per side. A negative
			// width is an absolute width in twips, capped at the window width.
			if(width >= 0)
			{
				if(width > 100)
					width = 100;
				// Percentage
				i = MulDiv(flds.TerWinRect.Width, 100 - width, 100);
				RightIndent = LeftIndent = ScrToTwipsX( i/2);
				FirstIndent = 0;
			}
			else // convert pixels to twips
			{
				width = -width;
				j = ScrToTwipsX(flds.TerWinRect.Width);
				if(width > j)
					width = j;
				RightIndent = LeftIndent = ((j - width)/2);
				FirstIndent = 0;
			}

			// Alignment 1024 moves the whole indent to the right side and 2 moves it to the left;
			// other values keep the two sides equal.
			if(align == 1024)
			{
				RightIndent = RightIndent + LeftIndent;
				LeftIndent = 0;
			}
			else if(align==2)
			{
				LeftIndent = LeftIndent + RightIndent;
				RightIndent = 0;
			}

			return true;
		}
		//***************************************************
		internal bool UpdateLineFont(int line, int PreAuxId, int NewAuxId)
		{
			// The paragraph's heading is changing, the font must be updated
			// to reflect this change.  This requires a new font
			// to be selected.  The other attributes of the font must
			// be preserved

			string LineData;
			int[] FatPtr;
			int orig_attr1=0,new_attr1=0;
			int i;
			int len;
			string junk="";
			int attr;
			int aux,misc,tmp,faux1,faux2;
		    System.Drawing.Rectangle rc;
			System.Drawing.Color fg,bk;
			int font,size,aux1;

			// The old and new aux ids are each mapped to an HtsFont index: the header level, or 9,
			// 8 or 12 for misc 1, 2 or 4, else 0. Their style bits are collected, and type-5
			// paragraphs with bit 16384 add style 2.
			if(GetFlagListType(PreAuxId) == 5 && True(PreAuxId & 16384))
				orig_attr1 |= 2;
			faux1 = 0;
			aux = GetFlagHdr(PreAuxId);
			if(aux > 0)
				faux1 = aux;
			else
			{
				misc = GetFlagMisc(PreAuxId);
				switch(misc)
				{
				case 1:	faux1 = 9;	break;
				case 2:	faux1 = 8;	break;
				case 4:	faux1 = 12;	break;
				}
			}

			orig_attr1 |= inst.HtsFont[faux1].style;

			if(GetFlagListType(NewAuxId) == 5 && True(NewAuxId&16384))
				new_attr1 |= 2;

			faux1 = 0;
			aux = GetFlagHdr(NewAuxId);
			if(aux > 0)
				faux1 = aux;
			else
			{
				misc = GetFlagMisc(NewAuxId);
				switch(misc)
				{
				case 1:	faux1 = 9;	break;
				case 2:	faux1 = 8;	break;
				case 4:	faux1 = 12;	break;
				}

				// For the new id, misc 4 always maps to 12 and an all-zero id to 0.
				if(misc == 4)
					faux1 = 12;
				else if(NewAuxId == 0)
					faux1 = 0;
			}

			// text marks a header or misc-4 paragraph, whose characters take the paragraph's
			// HtsFont index and lose their explicit size. In other paragraphs each character keeps
			// its own index.
			bool text = (faux1 >= 1 && faux1 <=7) || faux1 == 12;
			new_attr1 |= inst.HtsFont[faux1].style;

			len = tern.TerGetLine(line,out LineData,out FatPtr);

			font=0;attr=0;faux2=0;
			fg=SELVELOR.tc.CLR_BLACK;
			bk=SELVELOR.tc.CLR_WHITE;
			aux1=size=0;
			// Font info is reread only when the font id changes, and characters with attr bits 192
			// are left as they are.
			for(i=0;i<len;i++)
			{
				if(FatPtr[i] != font || i==0)
				{
					tern.TerGetPictInfo(FatPtr[i],out attr,out rc,out tmp,out faux2);
					tern.TerGetTextColor(FatPtr[i],out fg,out bk);
					tern.GetFontInfo(FatPtr[i],out junk,out size,out tmp);
					aux1 = tern.TerGetFontAux1Id(FatPtr[i]);
					font=FatPtr[i];
				}
				if(True(attr & 192))
					continue;

				int attr2 = 0;
				System.Drawing.Color fg2;
				System.Drawing.Color bk2;

				// HtsFont colours replace the character's own only when they differ from black
				// text and a white background.
				if(!IsSameColor(inst.HtsFont[faux1].TextColor,SELVELOR.tc.CLR_BLACK))
					fg2 = inst.HtsFont[faux1].TextColor;
				else
					fg2 = fg;

				if(!IsSameColor(inst.HtsFont[faux1].TextBkColor,SELVELOR.tc.CLR_WHITE))
					bk2 = inst.HtsFont[faux1].TextBkColor;
				else
					bk2 = bk;

				// fmt 20-39 are link fonts that take LinkStyle and LinkColor. Otherwise, below 60,
				// the old paragraph style and the character's HtsFont style are cleared from attr
				// and the new paragraph style is added.
				if(20 <= faux2 && faux2 < 40)
				{
					attr2 = 16384|inst.LinkStyle;
					fg2 = inst.LinkColor;
				}
				else if(faux2 < 60)
				{
					int SetIt;
					if(faux2 < 20)
						SetIt = faux2;
					else
						SetIt = faux2-40;

					int style = orig_attr1 | inst.HtsFont[SetIt].style;
					attr2 = attr;
					hc.ResetUintFlag(ref attr2,style);
					attr2 |= new_attr1;
					if(!text)
						faux1 = SetIt;
				}

				// if it's font of type 1-7, clear out attributes
				if(text)
					aux1 = size = 0;

				// RetrieveFont gets a null face for header and misc-4 text and the character's own
				// face otherwise; the line is then written back in one call.
				FatPtr[i] = RetrieveFont(faux1,attr2,
					fg2,bk2,(faux2 >= 20),
					aux1, size,
					text?null:junk,inst.DocWinCharSet,
					0);
			}

			tern.TerSetLine(line,LineData,FatPtr);
			return true;
		}
	}
}

/*
 * Writes a word-processing document as Office Open XML package parts, each held in its own byte
 * buffer on the rtf output object, and then packs those buffers into a ZIP archive. XML text
 * always goes to the buffer currently selected through SwitchXmlBuf; AddContentType and
 * InitXmlContentTypes switch to the content-types buffer for a moment and then restore the
 * previous one. Runs, paragraphs and fields open and close nested elements, and rtf.XmoFlags and
 * rtf.FieldStatus carry that open state from one call to the next. Style output is flattened by
 * walking BasedOn chains, using SIDFLAG_MARK on styles as a visited marker. CompressXmlBufs must
 * run before DoZip, because DoZip reads the compressed data, sizes and CRCs that it stores.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVELOR
{
	internal partial class CXmo : COp
	{
		/// <summary>
		/// Buffer type codes for ClsXmlBuf.type. In this code only XMLBUF_CONTENT_TYPE is assigned,
		/// by InitXmlContentTypes.
		/// </summary>
		internal const int      XMLBUF_BINARY = 3;
		internal const int      XMLBUF_CONTENT_TYPE = 1;
		internal const int      XMLBUF_DOC = 0;
		internal const int      XMLBUF_ENOTE = 7;
		internal const int      XMLBUF_FNOTE = 6;
		internal const int      XMLBUF_FTR = 5;
		internal const int      XMLBUF_HDR = 4;
		internal const int      XMLBUF_OTHER = 8;
		internal const int      XMLBUF_RELS = 2;
		/// <summary>
		/// Distinct single bits, so they can be combined in rtf.XmoFlags and cleared one at a time
		/// with ResetUintFlag.
		/// </summary>
		internal const int      XMOFLAG_IN_DELTEXT = 1;
		internal const int      XMOFLAG_IN_NOTETEXT = 8;
		internal const int      XMOFLAG_IN_PARA_SMARTTAG = 4;
		internal const int      XMOFLAG_IN_RUN_SMARTTAG = 2;
		/// <summary>
		/// Values for rtf.FieldStatus; 0 means no field is open. BeginXmlField sets XMOFLD_INST,
		/// and CheckXmlFieldEnd writes a "separate" marker only while the status is still
		/// XMOFLD_INST.
		/// </summary>
		internal const int      XMOFLD_INST = 1;
		internal const int      XMOFLD_RESULT = 2;

		internal CXmo(PDFTextControl Tern): base(Tern) {
		}
		/// <summary>
		/// Needs InitXmlContentTypes to have run first, so that rtf.ContentIdx names a real buffer.
		/// The caller's current buffer is saved and restored, so the Override entry can be added
		/// while another part is being written. PartName and ContentType are inserted unescaped.
		/// </summary>
		internal bool AddContentType(tc.ClsRtfOut rtf, String PartName, String ContentType) {
			int		tmp_id = rtf.CurXmlBuf;

			SwitchXmlBuf(rtf, rtf.ContentIdx);
			String	str = String.Format("<Override PartName=\"{0}\" ContentType=\"{1}\"/>", PartName, ContentType);
			WriteXmlText(rtf, str);
			SwitchXmlBuf(rtf, tmp_id);
			return(true);
		}
		/// <summary>
		/// Writes into whichever buffer is current, so the caller must already have switched to the
		/// relationships part.
		/// </summary>
		internal bool AddRelationship(tc.ClsRtfOut rtf, String RelId, String RelType, String RelTarget) {
			String	str = String.Format("<Relationship Id=\"{0}\" Type=\"{1}\" Target=\"{2}\"/>", RelId, RelType, RelTarget);
			WriteXmlText(rtf, str);
			return(true);
		}
		/// <summary>
		/// The target is written as its own piece rather than through String.Format. The TargetMode
		/// attribute is left out when the mode is null or empty.
		/// </summary>
		internal bool AddRelationship(tc.ClsRtfOut rtf, String RelId, String RelType, String RelTarget, String TargetMode) {
			String		str = String.Format("<Relationship Id=\"{0}\" Type=\"{1}\" Target=\"", RelId, RelType);
			WriteXmlText(rtf, str);
			WriteXmlText(rtf, RelTarget);
			WriteXmlText(rtf, "\" ");
			if(TargetMode != null  &&  TargetMode.Length > 0) {
				str = String.Format("TargetMode=\"{0}\" ", TargetMode);
				WriteXmlText(rtf, str);
			}
			WriteXmlText(rtf, "/>");
			return(true);
		}
		/// <summary>
		/// Replaces any existing array and resets the write index to 0, so earlier content in that
		/// slot is lost. InitSize is the starting capacity.
		/// </summary>
		internal bool AllocXmlBuf(tc.ClsRtfOut rtf, int CurBuf, int InitSize) {
			rtf.XmlBuf[CurBuf].BufLen = InitSize;
			rtf.XmlBuf[CurBuf].buf = new byte[InitSize];
			rtf.XmlBuf[CurBuf].BufIndex = 0;
			return(true);
		}
		/// <summary>
		/// Merges the BasedOn chain starting at StyId into sty. An attribute is copied only when
		/// its mask bit is still clear in sty, so the nearest style that defines a value wins. The
		/// loop stops at a negative BasedOn or at a style already marked; callers clear the marks
		/// beforehand, and the marks also stop the walk if the chain loops.
		/// </summary>
		internal bool ApplyXmlStyles(tc.ClsRtfOut rtf, ref tc.StrStyleId sty, int StyId) {
		int		basesty_id;
		int		mask;
		int		pmask;

			basesty_id = StyId;
			while(basesty_id >= 0) {
				// A style based on itself would loop forever, so its parent is reset to style 0
				// and the walk continues there.
				if(e.StyleId[basesty_id].BasedOn == basesty_id)
					e.StyleId[basesty_id].BasedOn = 0;

				if(True(e.StyleId[basesty_id].flags & SIDFLAG_MARK))
					break;			// already got it

				e.StyleId[basesty_id].flags |= SIDFLAG_MARK;

				// Only bits the base style actually defines are taken, minus those sty already
				// defines. For example, if sty defines only bold and the base defines bold and
				// italic, only italic is added.
				mask = e.StyleId[basesty_id].style & e.StyleId[basesty_id].StyleMask;
				mask &= ~sty.StyleMask;
				sty.style |= mask;
				sty.StyleMask |= e.StyleId[basesty_id].StyleMask;

				// Character attributes follow the same rule field by field: the base value is used
				// only when the base defines it and sty does not yet.
				mask = sty.CharMask;
				pmask = e.StyleId[basesty_id].CharMask;
				if(False(mask & CMASK_FONT)  &&  True(pmask & CMASK_FONT))
					sty.TypeFace = e.StyleId[basesty_id].TypeFace;

				if(False(mask & CMASK_SIZE)  &&  True(pmask & CMASK_SIZE))
					sty.TwipsSize = e.StyleId[basesty_id].TwipsSize;

				if(False(mask & CMASK_COLOR)  &&  True(pmask & CMASK_COLOR))
					sty.TextColor = e.StyleId[basesty_id].TextColor;

				if(False(mask & CMASK_COLOR_BACK)  &&  True(pmask & CMASK_COLOR_BACK))
					sty.TextBkColor = e.StyleId[basesty_id].TextBkColor;

				if(False(mask & CMASK_ULINECOL)  &&  True(pmask & CMASK_ULINECOL))
					sty.UlineColor = e.StyleId[basesty_id].UlineColor;

				if(False(mask & CMASK_EXPAND)  &&  True(pmask & CMASK_EXPAND)) {
					sty.expand = e.StyleId[basesty_id].expand;
				}

				if(False(mask & CMASK_POS)  &&  True(pmask & CMASK_POS)) {
					sty.offset = e.StyleId[basesty_id].offset;
				}

				if(False(mask & CMASK_CHARSCALEX) && True(pmask & CMASK_CHARSCALEX))
					sty.CharScaleX = e.StyleId[basesty_id].CharScaleX;

				// Accumulating the mask keeps bases further up the chain from overriding what a
				// nearer style set.
				sty.CharMask |= pmask;

				// When the base's type is 1, paragraph merging and the SIDFLAG_CHAR stop below are
				// both skipped, and the walk simply moves on to the next parent.
				if(e.StyleId[basesty_id].type != 1) {
					// Paragraph attributes are merged only when both the target and this base have
					// type 2.
					if(sty.type == 2  &&  e.StyleId[basesty_id].type == 2) {
						mask = sty.ParaMask;
						pmask = e.StyleId[basesty_id].ParaMask;

						if(False(mask & PMASK_IND_LEFT)  &&  True(pmask & PMASK_IND_LEFT))
							sty.LeftIndentTwips = e.StyleId[basesty_id].LeftIndentTwips;

						if(False(mask & PMASK_IND_RIGHT)  &&  True(pmask & PMASK_IND_RIGHT))
							sty.RightIndentTwips = e.StyleId[basesty_id].RightIndentTwips;

						if(False(mask & PMASK_IND_FIRST)  &&  True(pmask & PMASK_IND_FIRST))
							sty.FirstIndentTwips = e.StyleId[basesty_id].FirstIndentTwips;

						if(False(mask & PMASK_JUST_FLAGS)  &&  True(pmask & PMASK_JUST_FLAGS)) {
							// Alignment is replaced as a group: all four alignment flags are
							// cleared before the base's flags are copied, so two alignments cannot
							// end up set together.
							tc.ResetUintFlag(ref sty.ParaFlags, PFLAG_LEFT | PFLAG_RIGHT | PFLAG_CENTER | PFLAG_JUST);
							sty.ParaFlags |= e.StyleId[basesty_id].ParaFlags &
												(PFLAG_LEFT | PFLAG_RIGHT | PFLAG_CENTER | PFLAG_JUST);
						}

						if(False(mask & PMASK_MARGIN)  &&  True(pmask & PMASK_MARGIN))
							sty.ParaFlags |= e.StyleId[basesty_id].ParaFlags & PFLAG_OVERRIDE_MARGIN;

						if(False(mask & PMASK_KEEP_NEXT)  &&  True(pmask & PMASK_KEEP_NEXT))
							sty.ParaFlags |= e.StyleId[basesty_id].ParaFlags & PFLAG_KEEPNEXT;

						if(False(mask & PMASK_KEEP_LINES)  &&  True(pmask & PMASK_KEEP_LINES))
							sty.ParaFlags |= e.StyleId[basesty_id].ParaFlags & PFLAG_KEEPLINES;

						if(False(mask & PMASK_BOX)  &&  True(pmask & PMASK_BOX)) {
							sty.ParaFlags |= e.StyleId[basesty_id].ParaFlags & PARA_BOX;
							sty.ParaBorderColor = e.StyleId[basesty_id].ParaBorderColor;
						}

						if(False(mask & PMASK_WIDOWCTRL)  &&  True(pmask & PMASK_WIDOWCTRL)) {
							// Bit 32 is cleared before it is copied, so the base's value replaces
							// the target's value instead of being ORed into it.
							tc.ResetUintFlag(ref sty.pflags, 32);
							sty.pflags |= e.StyleId[basesty_id].pflags & 32;
						}

						if(False(mask & PMASK_BACK_COLOR)  &&  True(pmask & PMASK_BACK_COLOR))
							sty.shading = e.StyleId[basesty_id].shading;

						if(False(mask & PMASK_FLOW)  &&  True(pmask & PMASK_FLOW))
							sty.ParaFlow = e.StyleId[basesty_id].ParaFlow;

						// The spacing values travel together under the single PMASK_SPACING bit.
						if(False(mask & PMASK_SPACING)  &&  True(pmask & PMASK_SPACING)) {
							sty.SpaceBefore = e.StyleId[basesty_id].SpaceBefore;
							sty.SpaceAfter = e.StyleId[basesty_id].SpaceAfter;
							sty.SpaceBetween = e.StyleId[basesty_id].SpaceBetween;
							sty.LineSpacing = e.StyleId[basesty_id].LineSpacing;
						}

						if(False(mask & PMASK_BKCOLOR)  &&  True(pmask & PMASK_BKCOLOR))
							sty.ParaBkColor = e.StyleId[basesty_id].ParaBkColor;

						if(False(mask & PMASK_OUTLINE)  &&  True(pmask & PMASK_OUTLINE))
							sty.OutlineLevel = e.StyleId[basesty_id].OutlineLevel;

						if(False(mask & PMASK_LIST)  &&  True(pmask & PMASK_LIST))
							sty.RtfLs = e.StyleId[basesty_id].RtfLs;

						if(False(mask & PMASK_LIST_LEVEL)  &&  True(pmask & PMASK_LIST_LEVEL))
							sty.lvl = e.StyleId[basesty_id].lvl;

						if(False(mask & PMASK_TABS)  &&  True(pmask & PMASK_TABS))
							sty.TabId = e.StyleId[basesty_id].TabId;

						// Once paragraph attributes are merged, their bits are recorded so that
						// later bases cannot replace them.
						sty.ParaMask |= pmask;
					}
					if(False(e.StyleId[basesty_id].flags & SIDFLAG_CHAR))		// flattening a character style
						break;
				}

				// Moves up to the parent style. A negative value ends the loop.
				basesty_id = e.StyleId[basesty_id].BasedOn;
			}
			return(true);
		}
		/// <summary>
		/// Writes the opening fldChar for the field attached to RunFont. Form fields (text,
		/// checkbox, dropdown) also get a w:ffData block describing the control. Every other field
		/// gets a plain begin marker, and a hidden field is additionally locked. Afterwards
		/// rtf.FieldStatus marks the instruction phase, and the field name is written.
		/// </summary>
		internal bool BeginXmlField(tc.ClsRtfOut rtf, int RunFont) {
		bool		emit_run = false;
		String		field_code = e.TerFont[RunFont].FieldCode;
		tc.ClsForm	field_form = e.TerFont[RunFont].form;
		int			field_id = e.TerFont[RunFont].FieldId;

			switch(field_id) {
				case TER_FIELD_FORMTEXT:
				case TER_FIELD_FORMCHECK:
				case TER_FIELD_FORMDDLIST:
					// The element is opened without its closing '>', so the fldCharType attribute
					// can be added before the '>' is written explicitly.
					OpenXmlBlock(rtf, "w:fldChar", false);
					WriteXmlTagStr(rtf, "", "w:fldCharType", "begin", false);
					WriteXmlText(rtf, ">");
					if(OpenXmlBlock(rtf, "w:ffData")) {				// form data
						if(field_code != null) {
							// The form field name is the second '|'-separated piece of the field
							// code (index 1). Without a code, the name comes from the attached
							// form object.
							String name = GetStringField(field_code, 1, '|');
							WriteXmlTagStr(rtf, "w:name", "w:val", name, true);
						} else if(field_form != null) {
							WriteXmlTagStr(rtf, "w:name", "w:val", field_form.name, true);
						}
						WriteXmlTagBool(rtf, "w:enabled", "", true, true);
						WriteXmlTagInt(rtf, "w:calcOnExit", "w:val", 0, true);
						if(field_id == TER_FIELD_FORMTEXT  &&  OpenXmlBlock(rtf, "w:textInput")) {
							String	max_len;

							// For a text input, the maximum length is the first '|'-separated
							// piece (index 0) of the field code, converted with ToInt.
							max_len = GetStringField(field_code, 0, '|');
							WriteXmlTagInt(rtf, "w:maxLength", "w:val", ToInt(max_len), true);
							CloseXmlBlock(rtf, "w:textInput");
						}
						if(field_id == TER_FIELD_FORMCHECK  &&  OpenXmlBlock(rtf, "w:checkBox")) {
						// The run's control is cast to a WinForms CheckBox, and its current
						// Checked state is written as the w:checked value.
						CheckBox		chkbox = (CheckBox)e.TerFont[RunFont].ctl;

							WriteXmlTagBool(rtf, "w:checked", "w:val", chkbox.Checked, true);
							WriteXmlTagBool(rtf, "w:sizeAuto", "w:val", true, true);
							CloseXmlBlock(rtf, "w:checkBox");
						}
						if(field_id == TER_FIELD_FORMDDLIST  &&  OpenXmlBlock(rtf, "w:ddList")) {
							if(field_form != null) {
							ComboBox	combo = (ComboBox)(e.TerFont[RunFont].ctl);

								// The ComboBox's SelectedIndex becomes w:result. WinForms reports
								// -1 when nothing is selected. Each item is cast to String and
								// written as a w:listEntry, in order.
								int		sel_idx = combo.SelectedIndex;
								WriteXmlTagInt(rtf, "w:result", "w:val", sel_idx, true);

								int		idx, count = combo.Items.Count;
								String	str;
								for(idx=0; idx<count; idx++) {
									str = (String)combo.Items[idx];
									if(str == "")			// empty strings are illegal
										str = " ";
									WriteXmlTagStr(rtf, "w:listEntry", "w:val", str, true);
								}
							}
							CloseXmlBlock(rtf, "w:ddList");
						}
						CloseXmlBlock(rtf, "w:ffData");			// form data
					}
					CloseXmlBlock(rtf, "w:fldChar");
					emit_run = true;
					break;

				default:
					// When the field is not hidden, the fldChar tag is closed immediately. For a
					// hidden field it stays open, so the fldLock attribute can be added through an
					// empty tag name before the tag is closed.
					bool is_hidden = field_id == TER_FIELD_HIDDEN;

					WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "begin", !is_hidden);
					if(is_hidden)
						WriteXmlTagInt(rtf, "", "w:fldLock", 1, true);
					emit_run = true;
					break;
			}
			// Both branches set emit_run, so every field enters the instruction phase. While in
			// that phase, CloseXmlTextBlock closes text as w:instrText, and CheckXmlFieldEnd
			// writes "separate" before "end".
			if(emit_run) {
				rtf.FieldStatus = XMOFLD_INST;
				WriteXmlFieldName(rtf, RunFont);
			}
			return(true);
		}
		/// <summary>
		/// Standard reflected CRC-32 as used by ZIP: the lookup table is rebuilt on each call, the
		/// running value starts at 0xffffffff, and the result is inverted. An empty buffer (BufSize
		/// 0) gives ~0xffffffff = 0. CompressXmlBufs repeats the same calculation inline.
		/// </summary>
		private uint CalcCrc32(byte[] buf, int BufSize) {
		uint		crc;
		uint[]		ttab = new uint[256];
		uint		cval = 0xedb88320;
		int			idx;

			for(idx=0; idx<=255; idx++) {
				crc = (uint)idx;
				int		bit;
				for(bit=8; bit>0; bit--) {
					if((crc & 1) == 1) {
						crc = (crc >> 1) ^ cval;
					} else {
						crc >>= 1;
					}
				}
				ttab[idx] = crc;
			}

			crc = 0xffffffff;
			for(idx=0; idx<BufSize; idx++) {
			byte	ch = buf[idx];

				crc = ttab[(crc ^ ch) & 0xff] ^ (crc >> 8);
			}
			return ~crc;
		}
		/// <summary>
		/// Closes an open field once the text at (line, col) no longer carries a field. A negative
		/// line forces the close without looking at the text. The closing run writes "separate" if
		/// the instruction phase never ended, then "end", and clears the field state on rtf.
		/// </summary>
		internal bool CheckXmlFieldEnd(tc.ClsRtfOut rtf, int line, int col) {
		bool	no_fonts = line < 0;
		
			if(rtf.FieldStatus != 0) {
				if(!no_fonts  &&  line >= 0) {
					// A column past the end of the line is moved to the start of the next line, so
					// the check looks at the next character actually emitted.
					if(col >= e.text[line].len) {		// over the end of the line?
						line++;							// next line
						col = 0;									// first character
					}
					// Past the last line the field stays open, and nothing is written.
					if(line >= e.TotalLines)
						return(true);						// end of selection
					
				int fmt = GetCurCfmt(line, col);
					if(e.TerFont[fmt].FieldId == 0)			// could have been the end of the field... ignore hidden
						no_fonts = true;
				}
				if(no_fonts) {
					if(OpenXmlBlock(rtf, "w:r")) {
						if(rtf.FieldStatus == XMOFLD_INST)
							WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "separate", true);
						WriteXmlTagStr(rtf, "w:fldChar", "w:fldCharType", "end", true);
						rtf.FieldStatus = 0;
						rtf.FieldId = 0;
						rtf.FieldCode = null;
						CloseXmlBlock(rtf, "w:r");
					}
				}
			}
			return(true);
		}
		/// <summary>
		/// A null or empty tag name writes nothing.
		/// </summary>
		internal bool CloseXmlBlock(tc.ClsRtfOut rtf, String TagName) {
		String	str = "";

			if(TagName != null  &&  TagName.Length>0) {
				str = "</"; str += TagName+">";
				WriteXmlText(rtf, str);
			}
			return(true);
		}
		internal bool CloseXmlParaBlock(tc.ClsRtfOut rtf, int ParaId) {

			// The paragraph smart-tag wrapper encloses the w:p element, so it has to be closed
			// after the paragraph, and its flag is cleared so the next paragraph starts unwrapped.
			CloseXmlBlock(rtf, "w:p");
			if(True(rtf.XmoFlags & XMOFLAG_IN_PARA_SMARTTAG)) {
				CloseXmlBlock(rtf, "w:customXml");
				tc.ResetUintFlag(ref rtf.XmoFlags, XMOFLAG_IN_PARA_SMARTTAG);
			}
			return(true);
		}
		/// <summary>
		/// Closes the run's elements in reverse nesting order: run, hyperlink, del, ins, and then
		/// the run smart tag. Each condition is checked again from RunFont, so the caller must pass
		/// the same font that was used when the run was opened.
		/// </summary>
		internal bool CloseXmlRunBlock(tc.ClsRtfOut rtf, int RunFont) {

			CloseXmlBlock(rtf, "w:r");		// run block
			if(e.TerFont[RunFont].FieldId == TER_FIELD_HYPERLINK  &&  e.TerFont[RunFont].FieldCode != null) {		// hyperlink, need to close its containing block
				CloseXmlBlock(rtf, "w:hyperlink");
			}
			if(e.TerFont[RunFont].DelRev > 0) {
				CloseXmlBlock(rtf, "w:del");
				tc.ResetUintFlag(ref rtf.XmoFlags, XMOFLAG_IN_DELTEXT);
			}
			if(e.TerFont[RunFont].InsRev > 0) {
				CloseXmlBlock(rtf, "w:ins");
			}
			if(True(rtf.XmoFlags & XMOFLAG_IN_RUN_SMARTTAG)) {
				CloseXmlBlock(rtf, "w:customXml");
				tc.ResetUintFlag(ref rtf.XmoFlags, XMOFLAG_IN_RUN_SMARTTAG);
			}
			return(true);
		}
		internal bool CloseXmlTextBlock(tc.ClsRtfOut rtf) {
		String		tag = "w:t";

			// Deleted text takes precedence over field instruction text when both states are
			// active.
			if(True(rtf.XmoFlags & XMOFLAG_IN_DELTEXT)) {
				tag = "w:delText";
			} else if(rtf.FieldStatus == XMOFLD_INST) {
				tag = "w:instrText";		// for hyperlinks
			}
			CloseXmlBlock(rtf, tag);		// text block
			return(true);
		}
		/// <summary>
		/// Turns every non-empty buffer into the form DoZip writes. The data is deflated when
		/// compress is set and copied unchanged otherwise. A CRC-32 is taken over the uncompressed
		/// bytes, and the source array is then dropped. BufIndex is kept, because DoZip uses it as
		/// the uncompressed size. The current buffer is deselected first.
		/// </summary>
		internal bool CompressXmlBufs(tc.ClsRtfOut rtf) {
		int				idx;
		uint			crc, ct;
		uint[]			tab = new uint[256];
		const uint		coef = 0xedb88320;
			
			// build the crc table, might as well do it once here
			SwitchXmlBuf(rtf, -1);
			for(idx=0; idx<=255; idx++) {
				ct = (uint)idx;
				int bit;
				for(bit=8; bit>0; bit--) {
					if((ct & 1) == 1) {
						ct = (ct >> 1) ^ coef;
					} else {
						ct >>= 1;
					}
				}
				tab[idx] = ct;
			}

			for(idx=0; idx<rtf.TotalXmlBufs; idx++) {
				// Reset for every slot, so empty buffers end up with no data and a length of 0.
				rtf.XmlBuf[idx].pComp = null;
				rtf.XmlBuf[idx].CompBufLen = 0;
				if(rtf.XmlBuf[idx].buf != null  &&  rtf.XmlBuf[idx].BufIndex != 0) {
					if(rtf.XmlBuf[idx].compress) {
						rtf.XmlBuf[idx].pComp = SsDeflate(rtf.XmlBuf[idx].buf, rtf.XmlBuf[idx].BufIndex,
													out rtf.XmlBuf[idx].CompBufLen, rtf.XmlBuf[idx].HiComp);
					} else {
						rtf.XmlBuf[idx].pComp = new byte[rtf.XmlBuf[idx].BufIndex];
						Array.Copy(rtf.XmlBuf[idx].buf, rtf.XmlBuf[idx].pComp, rtf.XmlBuf[idx].BufIndex);
						rtf.XmlBuf[idx].CompBufLen = rtf.XmlBuf[idx].BufIndex;
					}

				// ZIP stores the CRC of the uncompressed content, so the CRC is computed over buf
				// up to BufIndex, not over pComp.
				int			buf_idx, buf_len = rtf.XmlBuf[idx].BufIndex;

                    crc = 0xffffffff;
					for(buf_idx=0; buf_idx<buf_len; buf_idx++) {
					byte		ch = rtf.XmlBuf[idx].buf[buf_idx];

						crc = tab[(crc ^ ch) & 0xff] ^ (crc >> 8);
					}
                    crc = ~crc;
                    rtf.XmlBuf[idx].crc = crc;

					// After this point the buffer cannot be written to again. Only pComp, the
					// lengths and the CRC remain.
					rtf.XmlBuf[idx].buf = null;		// release the memory
				}
			}
			return(true);
		}
		/// <summary>
		/// Appends a new plain-formatted line at the end of the text and moves the characters from
		/// StartCol onward into it. For example, with StartCol 10 and EndCol 14, note_len is 5.
		/// </summary>
		internal bool CopyXmlNoteText(tc.ClsRtfOut rtf, int line, int StartCol, int EndCol) {
		int				note_len = EndCol - StartCol + 1;			// include null
		int				idx;

			// The new line is always the last one, at index TotalLines-1 after the increment.
			e.TotalLines++;																		// alloc a new line
			idx = e.TotalLines-1;
			InitLine(idx);
			e.text[idx].fid = 0;
			e.text[idx].cid = 0;
			e.text[idx].pfmt = 0;																// plain text
			LineAlloc(idx, 0, note_len);										// alloc enough for the null
			
			MoveCharInfo(line, StartCol, idx, 0, note_len);						// cid & fid in characters
			return(true);
		}
		/// <summary>
		/// Writes the ZIP archive to the rtf output. For each buffer it writes a local header, the
		/// name and the data. It then writes a central directory with one entry per buffer, and
		/// finally the end-of-central-directory record. offset_local_hdr counts the bytes written,
		/// so each entry can point back to its local header.
		/// </summary>
		internal bool DoZip(tc.ClsRtfOut rtf) {
			// zip all this suff up
		int			buf_id, idx, buf_len;
		uint		offset_local_hdr, notused;
		ushort		date, time;
		byte[]		used;
		
		System.DateTime	dt = System.DateTime.Now;
			// MS-DOS date and time packing: the year since 1980 in the top bits, then month and
			// day. Time holds hour, minute and seconds divided by 2, because the seconds field is
			// only 5 bits wide.
			date = (ushort)((dt.Year-1980)<<9);
			date |= (ushort)(dt.Month<<5);
			date |= (ushort)dt.Day;
			time = (ushort)(dt.Hour<<11);
			time |= (ushort)(dt.Minute<<5);
			time |= (ushort)(dt.Second/2);

			offset_local_hdr = 0;
			for(buf_id=0; buf_id<rtf.TotalXmlBufs; buf_id++) {
			tc.StrZip		localhdr = new tc.StrZip();

				localhdr.sign = 0x04034b50;
				localhdr.version = 20;
				localhdr.flags = 0x02;													// max compression
				// Method 8 (deflate) or 0 (stored) matches the choice CompressXmlBufs made for
				// this buffer.
				localhdr.method = rtf.XmlBuf[buf_id].compress ? (ushort)8 : (ushort)0;
				localhdr.time = time;
				localhdr.date = date;
				localhdr.CmpSize = rtf.XmlBuf[buf_id].CompBufLen;
				localhdr.UncmpSize = rtf.XmlBuf[buf_id].BufIndex;
				localhdr.FileNameLen = (ushort)rtf.XmlBuf[buf_id].name.Length;
				localhdr.ExtraLen = 0;
				localhdr.crc = rtf.XmlBuf[buf_id].crc;
				rtf.XmlBuf[buf_id].OffsetLocalHdr = (int)offset_local_hdr;

			byte[]		data = localhdr.ToByteArray();
				WriteRtfBytes(rtf, data, data.Length);
				offset_local_hdr += (uint)data.Length;

				if(rtf.XmlBuf[buf_id].name.Length > 0) {
					buf_len = rtf.XmlBuf[buf_id].name.Length;
					used = new byte[buf_len];
					// Names are written one byte per char, keeping only the low 8 bits of each
					// character.
					for(idx=0; idx<buf_len; idx++)
						used[idx] = (byte)rtf.XmlBuf[buf_id].name[idx];
					WriteRtfBytes(rtf, used, buf_len);
					offset_local_hdr += (uint)buf_len;
				}
				WriteRtfBytes(rtf, rtf.XmlBuf[buf_id].pComp, rtf.XmlBuf[buf_id].CompBufLen);
				offset_local_hdr += (uint)rtf.XmlBuf[buf_id].CompBufLen;
			}

			// Marks where the central directory begins. For example, if the local section ends at
			// 1000 bytes and the central entries add 150 more, the end record stores offset 1000
			// and size 150.
			notused = offset_local_hdr;
			for(buf_id=0; buf_id<rtf.TotalXmlBufs; buf_id++) {
			StrZipCentral		central = new StrZipCentral();

				central.sign = 0x02014b50;
				central.VerMade = 20;
				central.VerNeeded = 20;
				central.flags = 0x02;													// max compression
				central.method = rtf.XmlBuf[buf_id].compress ? (ushort)8 : (ushort)0;		// deflated
				central.time = time;
				central.date = date;
				central.crc = rtf.XmlBuf[buf_id].crc;
				central.CmpSize = (uint)rtf.XmlBuf[buf_id].CompBufLen;
				central.UncmpSize = (uint)rtf.XmlBuf[buf_id].BufIndex;
				central.FileNameLen = (ushort)rtf.XmlBuf[buf_id].name.Length;
				central.ExtraLen = 0;
				central.CommentLen = 0;
				central.DiskNum = 0;
				central.InternalAttrib = 0;
				central.ExternalAttrib = 0;
				central.OffsetLocalHdr = (uint)rtf.XmlBuf[buf_id].OffsetLocalHdr;

			byte[]		data = central.ToByteArray();
				WriteRtfBytes(rtf, data, data.Length);
				offset_local_hdr += (uint)data.Length;
				if(rtf.XmlBuf[buf_id].name.Length > 0) {
					buf_len = rtf.XmlBuf[buf_id].name.Length;
					used = new byte[buf_len];
					for(idx=0; idx<buf_len; idx++)
						used[idx] = (byte)rtf.XmlBuf[buf_id].name[idx];
					WriteRtfBytes(rtf, used, buf_len);
					offset_local_hdr += (uint)buf_len;
				}
			}

		StrZipCentralEnd		endcentral = new StrZipCentralEnd();
			
			endcentral.sign = 0x06054b50;
			endcentral.DiskNum = 0;
			endcentral.CentralDirDiskNum = 0;
			endcentral.NumCentralRecsOnDisk = (ushort)rtf.TotalXmlBufs;
			endcentral.NumCentralRecsHere = (ushort)rtf.TotalXmlBufs;
			endcentral.SizeCentralDir = (uint)(offset_local_hdr-notused);
			endcentral.OffsetCentralDir = (uint)(notused);
			endcentral.CommentLength = 0;

		byte[]		end_data = endcentral.ToByteArray();
			WriteRtfBytes(rtf, end_data, end_data.Length);

			// When the output goes to memory rather than a file, the byte buffer is trimmed to the
			// number of bytes actually written.
			if(rtf.bFile == null) {
				rtf.ByteBuf = ReAlloc(rtf.ByteBuf, rtf.BufIndex);
			}
			return(true);
		}
		/// <summary>
		/// Grows the buffer table by 5 slots, or to TotalXmlBufs+5 if that is larger, and keeps one
		/// spare slot beyond MaxXmlBufs. For example, with Max 10 and Total 10, Max becomes 15 and
		/// the array holds 16 entries. Entries already in use are carried over, and slots from
		/// old_max upward are freshly created.
		/// </summary>
		internal bool ExpandXmlBufTable(tc.ClsRtfOut rtf) {
		int 				old_max = rtf.TotalXmlBufs;
		tc.ClsXmlBuf[]		old_buf = rtf.XmlBuf;

			rtf.MaxXmlBufs += 5;							// expand by 5
			if(rtf.MaxXmlBufs < rtf.TotalXmlBufs)
				rtf.MaxXmlBufs = rtf.TotalXmlBufs + 5;

			rtf.XmlBuf = new tc.ClsXmlBuf[rtf.MaxXmlBufs+1];
			Array.Copy(old_buf, rtf.XmlBuf, old_max);
			for(int s=old_max; s<rtf.MaxXmlBufs+1; s++)
				rtf.XmlBuf[s] = new tc.ClsXmlBuf();

			return(true);
		}
		/// <summary>
		/// Builds the effective style in sty. With a character style, the merge starts from that
		/// style and walks its parents. Marks are then cleared, and the paragraph style's whole
		/// chain, starting with ParaStyId itself, fills whatever is still undefined. Without a
		/// character style, the paragraph style is used alone if it has no parent; otherwise its
		/// chain is merged.
		/// </summary>
		internal bool FlattenXmlOneStyle(tc.ClsRtfOut rtf, ref tc.StrStyleId sty, int ParaStyId, int CharStyId) {
		int		id;

			if(CharStyId > 0  &&  CharStyId != STYID_NONE) {
				sty = e.StyleId[CharStyId];

				if(sty.BasedOn >= 0  &&  sty.BasedOn != CharStyId) {
					// Marks are cleared across all TotalSID styles before each walk, so marks from
					// an earlier walk do not stop this one.
					for(id=0; id<e.TotalSID; id++) {					// clear the flags so we can flag only once
						e.StyleId[id].flags &= ~SIDFLAG_MARK;
					}
					e.StyleId[CharStyId].flags |= SIDFLAG_MARK;
					// Marking STYID_NONE ahead of time makes the character style walk stop if it
					// reaches that entry.
					e.StyleId[STYID_NONE].flags |= SIDFLAG_MARK;
					
					ApplyXmlStyles(rtf, ref sty, sty.BasedOn);
				}

				for(id=0; id<e.TotalSID; id++) {					// clear the flags so we can flag only once
					e.StyleId[id].flags &= ~SIDFLAG_MARK;
				}
				ApplyXmlStyles(rtf, ref sty, ParaStyId);
			} else {
				sty = e.StyleId[ParaStyId];
				if(sty.BasedOn < 0  ||  sty.BasedOn == ParaStyId)		// no style or no based on
					return(true);
				
				for(id=0; id<e.TotalSID; id++) {					// clear the flags so we can flag only once
					e.StyleId[id].flags &= ~SIDFLAG_MARK;
				}
				e.StyleId[ParaStyId].flags |= SIDFLAG_MARK;
				
				ApplyXmlStyles(rtf, ref sty, sty.BasedOn);
			}
			return(true);
		}
		/// <summary>
		/// Produces year-month-day, 'T', then hour:minute:second, each part zero-padded, with no
		/// time zone. For example, hour 9 and minute 5 give "09:05". A null argument means the
		/// current local time.
		/// </summary>
		internal String FormatXmlDateTime(tc.ClsRtfOut rtf, tc.ClsDateTime dt) {

			if(dt == null) {
				dt = new tc.ClsDateTime();
				dt.dt = System.DateTime.Now;
			}
			System.DateTime dt_time = dt.dt;
			String		str; 

					str = dt_time.Year.ToString("d4") + "-";
					str += dt_time.Month.ToString("d2") + "-";
					str += dt_time.Day.ToString("d2") + "T";
					return str + dt_time.Hour.ToString("d2") + ":" + dt_time.Minute.ToString("d2") +
						":" + dt_time.Second.ToString("d2");
		}
		/// <summary>
		/// Returns "auto" when the color matches AutoColor. Otherwise the three bytes of
		/// ToColorRef's value are written low byte first, as two lowercase hex digits each. For
		/// example, 0x00336699 gives "996633".
		/// </summary>
		internal String GetXmlHexColorStr(tc.ClsRtfOut rtf, Color color, Color AutoColor) {

			if(IsSameColor(color, AutoColor))
				return("auto");

		int		clr = ToColorRef(color);
		int		blu = clr & 0xff;
		int		grn = (clr >> 8) & 0xff;
		int		red = (clr >> 16) & 0xff;

			return blu.ToString("x2")+grn.ToString("x2")+red.ToString("x2");
		}
		/// <summary>
		/// Finds the last grid column covered by the row. The row's extent is its offset from the
		/// table indent plus the sum of its cell widths, and grid widths are subtracted until that
		/// extent is used up. For example, with grid widths 1000, 1000, 1000 and a row totalling
		/// 2000, the loop stops at col 2 and returns 1. A row with no extent returns -1.
		/// </summary>
		internal int GetXmlLastGridCol(tc.ClsRtfOut rtf, int row, int ColCount, int[] ColWidth, int TblIndent) {
		int		wid = 0, col;
		int		cell;

			wid = e.TableRow[row].indent - TblIndent;					// start where the table starts

			cell = e.TableRow[row].FirstCell;									// cell in the first column for this row
			// Cell index 0 ends the NextCell chain.
			while(cell > 0) {
				wid += e.cell[cell].width;
				cell = e.cell[cell].NextCell;
			}

			for(col=0; col<ColCount; col++) {
				if(wid <= 0)
					break;
				wid -= ColWidth[col];
			}
			return col-1;
		}
		/// <summary>
		/// Sums the widths along the row's NextCell chain. A row whose FirstCell is 0 has width 0.
		/// </summary>
		internal int GetXmlRowWidth(tc.ClsRtfOut rtf, int row) {
		int		wid = 0;
		int		cell;

			cell = e.TableRow[row].FirstCell;				// cell in the first column for this row
			while(cell > 0) {
				wid += e.cell[cell].width;
				cell = e.cell[cell].NextCell;
			}
			return wid;
		}
		/// <summary>
		/// Builds the style attribute for a frame or picture shape from ParaFrame data, converting
		/// twips to points. Inside a group, the position is derived from the group parent. flip
		/// records that x came from the parent, so the OrgX overrides below are skipped.
		/// </summary>
		internal String GetXmlShapeStyle(tc.ClsRtfOut rtf, int ParaFID) {
			bool	flip = false;
			String	style = "";

			if(False(e.ParaFrame[ParaFID].flags2 & FLAGS2_INLINE))
				style += "position:absolute; ";

		int		x = e.ParaFrame[ParaFID].x;
		int		y = e.ParaFrame[ParaFID].ParaY;
		int		parentOp;

			parentOp = e.ParaFrame[ParaFID].canvas;
			// For a non-inline group, y is the parent's ParaY plus the child's own ParaY. x is
			// recomputed from the parent only for non-picture children.
			if(parentOp > 0  &&  True(e.ParaFrame[parentOp].flags2 & FLAGS2_GROUP)) {
				if(True(e.ParaFrame[parentOp].flags2 & FLAGS2_INLINE)) {
					x -= e.ParaFrame[parentOp].x + e.ParaFrame[parentOp].width;
					flip = true;
				} else {
					if(False(e.ParaFrame[ParaFID].flags & FPFLAGS_PICT)) {
						x = e.ParaFrame[parentOp].x + e.ParaFrame[ParaFID].OrgX;
						flip = true;
					}
					y = e.ParaFrame[parentOp].ParaY + e.ParaFrame[ParaFID].ParaY;
				}
			}

			if(!flip) {
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_PICT))
					x = e.ParaFrame[ParaFID].OrgX;
			}
			if(!flip) {
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSCOL))
					x = e.ParaFrame[ParaFID].OrgX;
			}

			style += String.Format("margin-left:{0}pt;margin-top:{1}pt; ", TwipsToPointsDec(x),
					TwipsToPointsDec(y));

			style += String.Format("width:{0}pt;height:{1}pt; ", TwipsToPointsDec(e.ParaFrame[ParaFID].width),
					TwipsToPointsDec(e.ParaFrame[ParaFID].height));

			style += String.Format("z-index:{0};mso-wrap-distance-left:{1}pt;mso-wrap-distance-right:{2}pt; ",
									e.ParaFrame[ParaFID].ZOrder, TwipsToPointsDec(e.ParaFrame[ParaFID].DistFromTextLeft),
									TwipsToPointsDec(e.ParaFrame[ParaFID].DistFromTextRight));

			style += "mso-position-horizontal-relative:";
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSCOL))			// frame with column type anchoring
					style += "text; ";
				// Pictures are anchored horizontally to the character; other frames are anchored
				// to the margin.
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_PICT))				// pictures anchor to character
					style += "char; ";
				else
					style += "margin; ";			// only other choice would be left

			style += "mso-position-vertical-relative:";
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSPARA))			// frame with paragraph type anchoring
					style += "margin; ";
				if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSPAGE))			// frame with page type anchoring
					style += "page; ";
				else
					style += "line; ";

			// Horizontal centering takes precedence over right alignment, and vertical centering
			// over bottom alignment.
			if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSCENTER))			// center horizontally
				style += "mso-position-horizontal: center; ";
				else if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_ABSRIGHT))			// right justify right margins
					style += "mso-position-horizontal: right; ";

			if(True(e.ParaFrame[ParaFID].flags & FPFLAGS_VALIGN_CNTR))			// center vertical
				style += "mso-position-vertical: center; ";
				else if(True(e.ParaFrame[ParaFID].flags2 & FLAGS2_TEXT_VALIGN))			// bottom align
					style += "mso-position-vertical: bottom; ";

			if(True(e.ParaFrame[ParaFID].flags2 & FLAGS2_FLIPH))
				style += "flip:x; ";
			if(True(e.ParaFrame[ParaFID].flags2 & FLAGS2_FLIPV))
				style += "flip:y; ";
			return style;
		}
		/// <summary>
		/// Creates the "[Content_Types].xml" part with a 5000-byte starting capacity and records
		/// its slot in rtf.ContentIdx. It then writes the XML declaration, the opening Types
		/// element, the default mappings from file extension to content type, and the main document
		/// override. The caller's current buffer is restored at the end. Returns false only if the
		/// allocation reports failure.
		/// </summary>
		internal bool InitXmlContentTypes(tc.ClsRtfOut rtf) {
		int			tmp_id = rtf.CurXmlBuf;

			// The table is grown before a slot is taken, so the index used below stays inside the
			// array.
			if(rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
				ExpandXmlBufTable(rtf);
			// ContentIdx has to be set at this point, because AddContentType at the end of this
			// method switches to it.
			int id = rtf.ContentIdx = rtf.TotalXmlBufs;
			rtf.TotalXmlBufs++;
			rtf.XmlBuf[id] = new tc.ClsXmlBuf();
			rtf.XmlBuf[id].IsOpen = true;
			rtf.XmlBuf[id].type = XMLBUF_CONTENT_TYPE;
			rtf.XmlBuf[id].HiComp = true;
			rtf.XmlBuf[id].compress = true;
			rtf.XmlBuf[id].name = "[Content_Types].xml";
			if(!AllocXmlBuf(rtf, id, 5000))
				return false;

			SwitchXmlBuf(rtf, id);

			WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
			// The Types start tag is left open so the namespace attribute can be written before
			// the closing '>'.
			OpenXmlBlock(rtf, "Types", false);
			WriteXmlText(rtf, "xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\" ");
			WriteXmlText(rtf, ">");

			WriteXmlText(rtf, "<Default Extension=\"jpg\" ContentType=\"image/jpeg\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"jpeg\" ContentType=\"image/jpeg\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"png\" ContentType=\"image/png\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"tif\" ContentType=\"image/tiff\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"bmp\" ContentType=\"image/bmp\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"gif\" ContentType=\"image/gif\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"wmf\" ContentType=\"image/metafile\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"emf\" ContentType=\"image/x-emf\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"bin\" ContentType=\"application/vnd.openxmlformats-officedocument.oleObject\"/>");
			WriteXmlText(rtf, "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/> ");
			WriteXmlText(rtf, "<Default Extension=\"xml\" ContentType=\"application/xml\"/> ");
			AddContentType(rtf, "/word/document.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");

			SwitchXmlBuf(rtf, tmp_id);
			return(true);
		}

	}
}

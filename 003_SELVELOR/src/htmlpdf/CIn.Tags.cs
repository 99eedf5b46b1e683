/*
 * Turns one parsed HTML token per call into content for the tern document. Plain words are
 * buffered in html.OutBuf and flushed through SendHtmlText. Tags are matched by name in one long
 * chain and become paragraph, table, list, frame, form, field and character settings on the group
 * entry for the current nesting level (html.GroupLevel). State is shared through the html object,
 * its group array and table stack, and the document object e, so each call builds on what earlier
 * calls left there. Flags set by a begin tag are cleared by the matching end tag, so begin and end
 * must arrive in order. OpenDefaultForm gives form fields found outside any form tag a form to
 * belong to.
 */
#pragma warning disable 162

using System;
using SELVELOR;

namespace htmlpdf
{
    partial class CIn:COp
    { //Start CIn

		/// <summary>
		/// Handles the token held in html: IsControlWord tells a tag from a text word, CurWord
		/// holds the word or tag name, CtrlArgs the raw attribute text, and GroupBegin/GroupEnd
		/// whether the tag opens or closes. Returns 1 when sending text, a marker or a line end
		/// fails, 2 when ImportHtmlData fails, and 0 otherwise.
		/// </summary>
		internal int ProcessHtmlControl(hc.ClsHtml html, hc.ClsHtmlGroup[] group, hc.StrStackFont[] StackFont)
		{
			int i, n, OuterGroup, TempInt;
			string szArg, szValue;
			int ControlGroup, ParentGroup, ControlGroupBeg,
						nSpanIndent = 0;
			bool IsPCT = false;
			hc.ClsHtmlGroup pGroup;
			hc.ClsHtmlTable pTable;
			System.Drawing.Color TempColor;

			// ControlGroupBeg keeps the level on entry for the level restore at the very end.
			// ControlGroup is read again after any branch that lowers html.GroupLevel.
			ControlGroupBeg = ControlGroup = html.GroupLevel;
			// ParentGroup is the div level enclosing the entry level. It is used only by the final
			// level restore for end tags.
			ParentGroup = group [ControlGroup].DivGroup;

			if (!html.IsControlWord)
			{
				// Bit 4 of html.flags is set by a script begin tag and bit 8 by a style begin tag.
				// While either is set, text words go to the script or style buffer instead of the
				// document text.
				if (True (html.flags & 4))
				{
					// IgnoreScript stays false only when the script tag named JavaScript or
					// JScript as its LANGUAGE.
					if (!html.IgnoreScript)
						BuildScript (html.CurWord, false);
				}
				else if (True (html.flags & 8))
				{
					// When bit 67108864 of e.HtsFlags is set, embedded style text is not collected
					// at all.
					if (!True (e.HtsFlags & 67108864))
						BuildStyleBuf (html, html.CurWord);
				}
				else if (html.WordLen > 0 && !html.IgnoreText)
				{
					int NewCharSet, CurCharSet;
					char PrevChar = '\0';

					// NewCharSet is the character set of the incoming word and CurCharSet that of
					// the text already buffered.
					NewCharSet = html.NewCharSet;
					CurCharSet = html.CurCharSet;

					html.LineBreak = false;
					// A character set change forces the buffered text out before the word is
					// added, so each buffered run has a single character set.
					bool bCharSetDifference = NewCharSet != CurCharSet;

					// PrevChar stays '\0' when the buffer is empty, and '\0' never matches the
					// space test below.
					if (html.OutBufLen > 0)
						PrevChar = html.OutBuf [ html.OutBufLen - 1 ];

					if (html.DelDblSpace)
					{
						if (PrevChar == ' ' || PrevChar == '\u000E')
						{
							if (html.CurWord [0] == ' ' || html.CurWord [0] == '\u000E')
							{
								// OutBufLen and OutBuf.Length are kept in step by hand, so every
								// trim or append in this method changes both.
								html.OutBufLen--;

								if (html.OutBuf.Length > 0)
									html.OutBuf = html.OutBuf.Substring(0, (html.OutBuf.Length-1) - 0);
							}
							html.DelDblSpace = false;
						}
					}
					/* Only send the new text if we have a full line or a
					 * character set change.
					 */

					if ( (html.OutBufLen + html.WordLen > 80 || bCharSetDifference) &&
						(html.InBody || html.InHead) &&
						!SendHtmlText (html))
					{
						// A failed flush ends the call with 1. Example: 75 buffered characters
						// plus an 8-character word give 83 > 80, so the 75 are sent before the
						// word is added. Outside head and body nothing is flushed here and text
						// keeps collecting.
						return 1;
					}

					// The word is appended after any flush. CurCharSet takes NewCharSet so the
					// next word is compared against the set of the text now in the buffer.
					html.OutBuf = html.OutBuf + html.CurWord;
					html.OutBufLen = html.OutBufLen + html.WordLen;
					html.CurCharSet = html.NewCharSet;
				}
			}
			else // Special control word handling.
			{
				// Do not send any text on "p" since this may cause a *new* paragraph
				if (string.Compare(html.CurWord, "p", true) != 0 &&
					string.Compare(html.CurWord, "br", true) != 0 &&
					string.Compare(html.CurWord, "ssprebr", true) != 0 &&
					string.Compare(html.CurWord, "div", true) != 0 &&
					(html.InBody || html.InHead) &&
					!SendHtmlText (html))
				{
						// Every tag other than p, br, ssprebr and div first flushes the buffered
						// text. A failed flush returns 1 before the tag has any effect.
						return 1;
				}
				
				// On a begin tag, the tag name is stored on the group entry of this level.
				if (html.GroupBegin)
					group [ControlGroup].ControlWord = html.CurWord;

                // ParaAftObject and TextAftObject on an outer group are set when a p ends and
                // cleared by hr and li. A table, div or hr that begins while that group shows a
                // paragraph after an object with no text after it ends the pending line first. The
                // end of such a tag clears both flags.
                if (IsWordInList ("table,div,hr", html.CurWord) && ControlGroup > 0)
				{
					// GetOuterGroup is asked about the level below this tag, so the flags read and
					// cleared belong to the container rather than to the table, div or hr itself.
					int BeforeParaLevel = GetOuterGroup (html, ControlGroup - 1);
					if (html.GroupBegin)
					{
						if (group [BeforeParaLevel].ParaAftObject && !group [BeforeParaLevel].TextAftObject)
						{
							// ParaEnded is forced false so TerminatePrevLine ends the line even
							// though no text is waiting.
							html.ParaEnded = false;
	                        if (!TerminatePrevLine (html, false))
	                        	return	1;
							group [BeforeParaLevel].ParaAftObject =
							group [BeforeParaLevel].TextAftObject = false;
						}
					}
					else
						group [BeforeParaLevel].TextAftObject = group [BeforeParaLevel].ParaAftObject = false;
				}

				if (html.GroupBegin)
				{
	                // List tags run SetStyleInfo themselves after closing the previous line, so
	                // they are skipped here. Every other begin tag gets its style sheet properties
	                // at once.
	                if (!IsWordInList ("ol,ul,li,menu,dl,dir", html.CurWord))
	                  SetStyleInfo(html, ControlGroup);
				}

                // head, title, base, basefont, meta, body, script, style and link are handled
                // before the in-body check, so they take effect even before any body tag. A head
                // begin sets InHead, a head end sets InBody, and buffered text is discarded either
                // way.
                if (OurCmp( html.CurWord, "head"))
				{
				   	html.InBody = html.GroupEnd;
					html.InHead = html.GroupBegin;

					html.OutBuf = "";
					html.OutBufLen = 0;

				}
				else if (OurCmp( html.CurWord, "title"))
				{
					if (html.InHead)
					{
						// Extract document title for use in print formatting.
						if (html.GroupEnd)
						{
							// Only the top-level document object fires the title event. DocTitle
							// is set for nested documents as well.
							if ((object) e == (object) e.TopHtn)
								e.FireFileTitle(html.OutBuf);
							e.DocTitle = html.OutBuf;
							// The title end lowers the nesting level itself, never below zero.
							if (html.GroupLevel > 0)
								html.GroupLevel--;
						}
						html.OutBuf = "";
						html.OutBufLen = 0;
						// InTitle is true from the title begin until its end, and InBody becomes
						// true once the title closes.
						html.InTitle = html.GroupBegin;
						if (html.GroupEnd)
							html.InTitle = false;
						html.InBody = html.GroupEnd;
					}
				}
				else if (OurCmp( html.CurWord, "base") && html.GroupBegin)
				{
				      // The HREF of base is sent to the document base event and stored with
				      // TerSetRtfDocInfo under item 10. A base begin drops its level at once.
				      if (ExtractHtmlAttrib(html.CtrlArgs, "HREF", out e.TempString))
                      {
                        e.FireDocBase(e.TempString);
                        tern.TerSetRtfDocInfo(10, e.TempString);
                      }
                		if (html.GroupLevel > 0)
                        	html.GroupLevel--;
				}
				else if (OurCmp( html.CurWord, "basefont") && html.GroupBegin)
				{
		                // BaseFontSize is the value that signed font sizes such as size="+1" are
		                // added to in the font branch.
		                ExtractHtmlAttrib(html.CtrlArgs, "size", out e.TempString);
		                e.BaseFontSize = ToInt(e.TempString);
                		if (html.GroupLevel > 0)
                        	html.GroupLevel--;
				}
				else if (OurCmp( html.CurWord, "meta") && html.GroupBegin)
				{
						// n stays -1 unless SaveTag stores an http-equiv pair (kind 1) or a name
						// pair (kind 2), so content is recorded only when a slot was saved.
						// http-equiv is preferred when both are present.
						n = -1;

                  		if (ExtractHtmlAttrib(html.CtrlArgs, "http-equiv", out e.TempString)) {
							// Store the http-equiv name-value pair
							n = SaveTag (3, 1, e.TempString);
						} else if (ExtractHtmlAttrib (html.CtrlArgs, "name", out e.TempString)) {
							// Store the name name-value pair
							n = SaveTag (3, 2, e.TempString);
						}

					    if (n >= 0 && ExtractHtmlAttrib (html.CtrlArgs, "content", out e.TempString))
					    {
						      // The content string is kept as data2 of the saved tag and passed to
						      // SetCharSet. Afterwards both character sets equal e.DocWinCharSet,
						      // so the next word causes no character-set flush.
						      e.TagTbl [n].data2 = e.TempString;
						      SetCharSet (html, e.TagTbl [n].data2);
						      html.NewCharSet = html.CurCharSet = e.DocWinCharSet;
						}

					  // A meta tag can carry a numbered user tag: UserTagId gives the number and
					  // UserTagData the text. Both are needed before e.HtsSetUserTag is called.
					  if (ExtractHtmlAttrib ( html.CtrlArgs, "UserTagId", out e.TempString))
					  {
						    n = ToInt (e.TempString);

		                    if (ExtractHtmlAttrib ( html.CtrlArgs, "UserTagData", out e.TempString))
		                    	e.HtsSetUserTag (n, e.TempString);
					  }
				}
                else if (OurCmp( html.CurWord, "body"))
				{
					// The body tag may contain background and color info.
					if (html.InBody)
					{
						// A body tag met while already in the body first ends the open paragraph.
						// A ParaChar is appended when text is pending or the group has a frame id
						// (ParaFID > 0), then the buffer is sent.
						if (!html.ParaEnded || group [ControlGroup].ParaFID > 0)
						{
							html.OutBuf = html.OutBuf + e.ParaChar;
							html.OutBufLen++;
						}
						if (!SendHtmlText(html))
							return 1;
						// When LastFID is positive, the group's frame id is zeroed and one more
						// ParaChar marker is sent.
						if (html.LastFID > 0)
						{
							group [ControlGroup].ParaFID = 0;
							if (!SendMarker(html, e.ParaChar, true))
								return 1;
						}
					}

					if (html.GroupBegin)
					{
						string BkPictFile;

						// A BACKGROUND picture becomes the page background through TerSetBkPictId
						// only when InsertHtmlPict returns a positive id. The file name is kept in
						// e.BkndPictFile.
						if (ExtractHtmlAttrib(html.CtrlArgs, "BACKGROUND", out BkPictFile))
						{
							int BkPictId;

							e.FireBkPict();
							BkPictId = InsertHtmlPict(BkPictFile, 0);
							if (BkPictId > 0)
							{
								tern.TerSetBkPictId(BkPictId, 2, false);
								e.BkndPictFile = BkPictFile;
							}
						}

						// Page color is taken from the bgcolor attribute, else from a style sheet
						// background (StyPropUsed bit 512). Text color is taken from the text
						// attribute, else from a style sheet color (bit 256).
						if (ExtractHtmlAttrib(html.CtrlArgs, "bgcolor", out e.TempString))
						{
							e.NewWinBkColor = ExtractColor(e.TempString);
							e.BkColorSet = true;
						}
						else if (True(group [ControlGroup].StyPropUsed & 512))
						{
							e.NewWinBkColor = group [ControlGroup].StyBkColor;
							e.BkColorSet = true;
						}
						if (e.BkColorSet)
							tern.TerSetPageBkColor(e.NewWinBkColor);

						if (ExtractHtmlAttrib(html.CtrlArgs, "text", out e.TempString))
						{
							e.CurTextColor = ExtractColor(e.TempString);
							e.TextColorSet = true;
						}
						else if (True(group [ControlGroup].StyPropUsed & 256))
						{
							e.CurTextColor = group [ControlGroup].StyColor;
							e.TextColorSet = true;
						}

						// ReadFontStyles fills the body group's font before it is copied outward.
						ReadFontStyles(html);

						// Make the outer groups inherit the body font.
						for (i = 0; i < ControlGroup; i++)
						{
							// Each level below the body's own gets these seven font fields. Levels
							// above ControlGroup are left alone.
							html.group [i].FontFace = html.group [ControlGroup].FontFace;
							html.group [i].FontSize = html.group [ControlGroup].FontSize;
							html.group [i].PointSize = html.group [ControlGroup].PointSize;
							html.group [i].style = html.group [ControlGroup].style;
							html.group [i].TextColor = html.group [ControlGroup].TextColor;
							html.group [i].TextBkColor = html.group [ControlGroup].TextBkColor;
							html.group [i].expand = html.group [ControlGroup].expand;
						}

						// Apply a plain "p" style to the body when one is defined.
						for (i = 0; i < e.TotalStyles; i++)
						{
							// The search stops at the first style rule for element p with neither
							// a class nor an id. i equals TotalStyles when there is none.
							if (e.HtsStyle [i].EleClass.Length <= 0 && e.HtsStyle [i].EleId.Length <= 0 &&
								strcmpi(e.HtsStyle [i].element, "p") == 0)
								break;
						}
						if (i < e.TotalStyles)
						{
							// CurWord and CtrlArgs are set to a bare p so SetStyleInfo applies
							// that rule to the body group, and CurWord is then set back to body.
							html.CurWord = "p";
							html.CtrlArgs = "";
							SetStyleInfo(html, ControlGroup);
							html.CurWord = "body";
						}

						// ParaEnded starts true, so no paragraph is pending when body text begins.
						html.InBody = true;
						html.ParaEnded = true;
					}

					if (html.GroupEnd && html.GroupLevel > 0)
						html.GroupLevel--;
                }
                else if (OurCmp( html.CurWord, "script"))
				{
					// Bit 16 of e.UsfList is set on both the script begin and the script end.
					e.UsfList |= 16;
					if (html.GroupBegin)
					{
						// While bit 4 is set, words go to BuildScript (top of this method) and
						// IgnoreText keeps them out of the document text.
						html.flags |= 4;
						html.IgnoreText = true;
						html.IgnoreScript = true;
                      if (ExtractHtmlAttrib(html.CtrlArgs, "LANGUAGE", out szArg))
                      {
                           if (OurCmp(szArg, "JavaScript") || OurCmp(szArg, "JScript"))
                           {
                              html.IgnoreScript = false;
                           }
                      }

                      // Without a LANGUAGE attribute, or with another language, the script text is
                      // skipped and e.ScriptLang is set to 0.
                      if (html.IgnoreScript)
                        e.ScriptLang = 0;
					}
					else
					{
						// At the script end the collected script is loaded, bit 4 is cleared, the
						// level drops and text is accepted again.
						LoadScript();
						hc.ResetUintFlag(ref html.flags, 4);
                  if (html.GroupLevel > 0)
                    html.GroupLevel--;
						html.IgnoreText = false;
					}
				}
                else if (OurCmp( html.CurWord, "style"))
				{
					if (html.GroupBegin)
					{
						// Bit 8 sends the words inside style to BuildStyleBuf until the end tag.
						html.flags |= 8;
						html.IgnoreText = true;
					}
					else
					{
						// This has to wait until we have read the whole </style> tag.
						LoadStyle(html);
                        // Once LoadStyle has the whole buffer, bit 8 is cleared, the level drops
                        // and text is accepted again.
                        hc.ResetUintFlag(ref html.flags, 8);
                  if (html.GroupLevel > 0)
                    html.GroupLevel--;
						html.IgnoreText = false;
					}
				}
                else if (OurCmp( html.CurWord, "link"))
				{
				    if (html.GroupBegin)
				    {
				      // Only a link whose rel is stylesheet and that has an href is read. One
				      // whose media is print is skipped.
				      bool bLink = true;

				      // A print media stylesheet is skipped.
				      if (ExtractHtmlAttrib(html.CtrlArgs, "media", out szArg) && strcmpi(szArg, "print") == 0)
				          bLink = false;

				      if (bLink && ExtractHtmlAttrib(html.CtrlArgs, "rel", out szArg) &&
				          strcmpi(szArg, "stylesheet") == 0 && ExtractHtmlAttrib(html.CtrlArgs, "href", out szArg))
				      {
				        int nLen = 0;
				        char[] cStyle = null;
				        bool bHitDisk = false;

				        // LocatePicture resolves the href to a file path. When it reports
				        // bHitDisk, the file at that path is deleted once its contents are in
				        // memory.
				        if (LocatePicture(ref szArg, out bHitDisk))
				          cStyle = tern.TerFileToMem(szArg, out nLen);

				        if (bHitDisk)
				          System.IO.File.Delete(szArg);

				        if (cStyle != null)
				        {
				          // Stylesheets are a big string. Clean this up for our LoadStyle parser engine.
				          for (i = 0; i < nLen; i++)
				          {
				            // nLen comes from TerFileToMem, so only the filled part of cStyle is
				            // scanned and copied into e.pStyleBuf.
				            if (cStyle[i] == ('\n') || cStyle[i] == ('\r') || cStyle[i] == ('\t'))
				              cStyle[i] = ' ';
				          }

				          e.pStyleBuf = new String(cStyle, 0, nLen);

				          LoadStyle(html);
				        }
				      }

				      // A link begin lowers the level right away.
				      if (html.GroupLevel > 0)
				        html.GroupLevel--;
				    }
				}
                else if (!html.InBody && !html.InHead)
				{
					// Tags met while neither head nor body is open are ignored. A begin gives back
					// its level, and the method returns 0 without the final level restore.
					if (html.GroupBegin && html.GroupLevel > 0)
						html.GroupLevel--;
					return 0;
                }
                else if (OurCmp( html.CurWord, "p") || OurCmp(html.CurWord, "div"))
				{
					if (html.GroupBegin)
					{
						// Flags and sizes collected while reading the tag. The four paddings are
						// used only if the div becomes a frame.
						bool bParaSent = false, bOverflowHidden = false, bAlignSet = false, bBkColorSet = false;
						int DivHeight = 0, StyAlign = 0, PadTop = 0, PadBottom = 0, PadLeft = 0, PadRight = 0;

						// End the prior paragraph if text was found on the line.
						if (!html.ParaEnded && !group [ControlGroup].InPreFormat)
						{
							if (html.LineBreak)
								DelLastBreak(html, '\u000F');
							if (OurCmp(html.CurWord, "div"))
								html.DivEnding = true;
							if (!SendMarker(html, e.ParaChar, true))
								return 1;
							// bParaSent lets later steps undo or adjust the marker just sent, for
							// example when the div becomes a frame.
							bParaSent = true;
						}

						// A p keeps no level of its own. Its begin lowers GroupLevel and calls
						// SaveGroupProps(..., true), and its end calls SaveGroupProps(..., false)
						// on that same level.
						if (strcmpi(html.CurWord, "p") == 0 && html.GroupLevel > 0)
						{
							html.GroupLevel--;
							SaveGroupProps(html, html.GroupLevel, true);
						}

						ControlGroup = html.GroupLevel;

						// Indents are cleared unless the group is in a list or its misc value has
						// bit 1 set (blockquote sets 1, the simulated hr sets 3). So a
						// blockquote's indent survives a p inside it.
						if (group [ControlGroup].ListType == 0 && False(GetFlagMisc(group [ControlGroup].AuxFlags) & 1))
							group [ControlGroup].FirstIndent = group [ControlGroup].RightIndent = group [ControlGroup].LeftIndent = 0;

						// Further paragraph flag bits (65776, 393216) are cleared. Style bit 64,
						// which display:none and visibility:hidden set, is kept only for a hidden
						// table row.
						group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 65776);
						group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 393216);
						if (!group [ControlGroup].HiddenTblRow)
							hc.ResetUintFlag(ref group [ControlGroup].style, 64);
						group [ControlGroup].SpaceBefore = 0;
						group [ControlGroup].SpaceAfter = 0;
						group [ControlGroup].SpaceBetween = 0;
						group [ControlGroup].ParaFlow = 1;
						group [ControlGroup].ParaBkColor = SELVELOR.tc.CLR_WHITE;
						group [ControlGroup].GrpStyPropUsed = 0;

						if (strcmpi(html.CurWord, "div") == 0)
						{
							// A div starts as its own DivGroup, with no frame picture, no table
							// conversion and not inline. The div end uses DivGroup to climb back
							// to this level.
							group [ControlGroup].PictId = 0;
							group [ControlGroup].DivToTable = false;
							group [ControlGroup].DivGroup = ControlGroup;
							group [ControlGroup].InlineDiv = false;
						}

						SetStyleInfo(html, ControlGroup);

						// StyAlign keeps only the alignment bits (3075 = 1 + 2 + 1024 + 2048) that
						// SetStyleInfo left in ParaFlags, and only when the style sheet gave an
						// alignment (StyPropUsed bit 65536).
						if (True(group [ControlGroup].StyPropUsed & 65536))
							StyAlign = group [ControlGroup].ParaFlags & 3075;

						if (bParaSent && True(group [ControlGroup].AuxFlags & 8192))
							group [ControlGroup].AuxFlags = hc.ResetUintFlag(ref group [ControlGroup].AuxFlags, 8192);

						// Inside a table the paragraph starts with the cell alignment.
						if (html.InTable)
						{
							// Inside a table the paragraph flags start from the current cell's
							// CellAlign.
							pTable = GetTablePtr(html);
							if (pTable != null)
							{
								group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
								group [ControlGroup].ParaFlags = pTable.cell.CellAlign;
							}
						}

						// ALIGN maps right to 2, center and middle to 1, justify to 2048 and
						// anything else to 1024. The same four values stand for alignment
						// throughout this method.
						if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out e.TempString))
						{
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
							if (OurCmp(e.TempString, "right"))
								group [ControlGroup].ParaFlags |= 2;
							else if (OurCmp(e.TempString, "center"))
								group [ControlGroup].ParaFlags |= 1;
							else if (OurCmp(e.TempString, "middle"))
								group [ControlGroup].ParaFlags |= 1;
							else if (OurCmp(e.TempString, "justify"))
								group [ControlGroup].ParaFlags |= 2048;
							else
								group [ControlGroup].ParaFlags |= 1024;
							bAlignSet = true;
						}
						else if (StyAlign != 0)
						{
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
							group [ControlGroup].ParaFlags |= StyAlign;
							bAlignSet = true;
						}

						// dir="rtl" sets flow 2 and "ltr" flow 1, and for a div the flow is also
						// stored in DivRtl. Without dir, a nonzero style sheet flow is used
						// instead.
						if (ExtractHtmlAttrib(html.CtrlArgs, "dir", out e.TempString))
						{
							if (strcmpi(e.TempString, "rtl") == 0)
								group [ControlGroup].ParaFlow = 2;
							else if (strcmpi(e.TempString, "ltr") == 0)
								group [ControlGroup].ParaFlow = 1;
							if (strcmpi(html.CurWord, "div") == 0)
								group [ControlGroup].DivRtl = group [ControlGroup].ParaFlow;
						}
						else if (group [ControlGroup].sty.flow != 0)
						{
							group [ControlGroup].ParaFlow = group [ControlGroup].sty.flow;
							if (strcmpi(html.CurWord, "div") == 0)
								group [ControlGroup].DivRtl = group [ControlGroup].ParaFlow;
						}

						// Without an explicit alignment, align by the text flow.
						if (!bAlignSet && group [ControlGroup].ParaFlow != 0)
						{
							// ParaFlow was reset to 1 above and can only become 1, 2 or a nonzero
							// style flow. So a paragraph without ALIGN or style alignment gets 2
							// when the flow is 2 and 1024 otherwise.
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
							if (group [ControlGroup].ParaFlow == 2)
								group [ControlGroup].ParaFlags |= 2;
							else
								group [ControlGroup].ParaFlags |= 1024;
						}

						// A style sheet background colors both the paragraph and the div, and the
						// text background goes back to white.
						if (True(group [ControlGroup].StyPropUsed & 512))
						{
							group [ControlGroup].ParaBkColor = group [ControlGroup].DivBkColor = group [ControlGroup].StyBkColor;
							group [ControlGroup].TextBkColor = hc.CLR_WHITE;
						}

						if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
						{
							bool bFloat = false, bAbsolute = false, bRelative = false;

							// ExtractHtmlIndent writes the style margins into the group indents. A
							// nonzero first-line indent right after a line break turns that break
							// into a paragraph through LineBreakToPara.
							ExtractHtmlIndent(html, szArg, ref group [ControlGroup].LeftIndent, ref group [ControlGroup].RightIndent,
									ref group [ControlGroup].FirstIndent, ref nSpanIndent);

							if (group [ControlGroup].FirstIndent != 0 && html.LineBreak)
								LineBreakToPara(html);

							// The inline text-align is applied after ALIGN and dir, so it takes
							// precedence over both.
							if (ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
							{
								hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
								if (OurCmp(e.TempString, "right"))
									group [ControlGroup].ParaFlags |= 2;
								else if (OurCmp(e.TempString, "center"))
									group [ControlGroup].ParaFlags |= 1;
								else if (OurCmp(e.TempString, "justify"))
									group [ControlGroup].ParaFlags |= 2048;
								else
									group [ControlGroup].ParaFlags |= 1024;
							}

							if (ExtractSpanStyleAttrib(szArg, "line-height", out e.TempString))
							{
								// line-height is converted to twips. A negative result is scaled
								// against 240: -150 gives MulDiv(240, 150, 100) = 360.
								group [ControlGroup].SpaceBetween = SizeToTwips(e.TempString, true, true, ref IsPCT);
								if (group [ControlGroup].SpaceBetween < 0)
								{
									// A negative value is a percentage of the line.
									int Percent = -group [ControlGroup].SpaceBetween;
									group [ControlGroup].SpaceBetween = MulDiv(240, Percent, 100);
								}
							}

							// background counts as a color only if it mentions neither transparent
							// nor url. background-color is tried only when background is absent.
							if (ExtractSpanStyleAttrib(szArg, "background", out e.TempString))
							{
								if (e.TempString.IndexOf("transparent") < 0 && e.TempString.IndexOf("url") < 0)
								{
									group [ControlGroup].ParaBkColor = ExtractColor(e.TempString);
									bBkColorSet = true;
								}
							}
							else if (ExtractSpanStyleAttrib(szArg, "background-color", out e.TempString) &&
								strcmpi(e.TempString, "transparent") != 0 && e.TempString.IndexOf("url") < 0)
							{
								group [ControlGroup].ParaBkColor = ExtractColor(e.TempString);
								bBkColorSet = true;
							}

							// For a div, an inline background is also kept as DivBkColor.
							if (bBkColorSet && strcmpi(html.CurWord, "div") == 0)
								group [ControlGroup].DivBkColor = group [ControlGroup].ParaBkColor;

							// Each padding is converted to twips separately. A padding that is
							// absent stays 0.
							if (ExtractSpanStyleAttrib(szArg, "padding-top", out e.TempString))
								PadTop = SizeToTwips(e.TempString, true, true, ref IsPCT);
							if (ExtractSpanStyleAttrib(szArg, "padding-bottom", out e.TempString))
								PadBottom = SizeToTwips(e.TempString, true, true, ref IsPCT);
							if (ExtractSpanStyleAttrib(szArg, "padding-left", out e.TempString))
								PadLeft = SizeToTwips(e.TempString, true, true, ref IsPCT);
							if (ExtractSpanStyleAttrib(szArg, "padding-right", out e.TempString))
								PadRight = SizeToTwips(e.TempString, true, true, ref IsPCT);

							// visibility:hidden and display:none both set style bit 64.
							// display:inline marks the div inline, which lets its end skip the
							// paragraph break.
							if (ExtractSpanStyleAttrib(szArg, "visibility", out e.TempString) && OurCmp(e.TempString, "hidden"))
								group [ControlGroup].style |= 64;

							if (ExtractSpanStyleAttrib(szArg, "display", out e.TempString))
							{
								if (OurCmp(e.TempString, "none"))
									group [ControlGroup].style |= 64;
								else if (OurCmp(e.TempString, "inline"))
									group [ControlGroup].InlineDiv = true;
							}

							// page-break-before is checked first, and page-break-after only when
							// before is absent. A value of always sends a form feed marker.
							if ((ExtractSpanStyleAttrib(szArg, "page-break-before", out e.TempString) ||
								 ExtractSpanStyleAttrib(szArg, "page-break-after", out e.TempString)) &&
								string.Compare(e.TempString, "always", true) == 0 &&
								!SendMarker(html, '\u000C', true))
							{
								return 1;
							}

							// A height on p becomes ParaHeight. On a div it goes to DivHeight for
							// TerNewDivId2.
							if (ExtractSpanStyleAttrib(szArg, "height", out e.TempString))
							{
								if (OurCmp(html.CurWord, "p"))
									group [ControlGroup].ParaHeight = SizeToTwips(e.TempString, true, true, ref IsPCT);
								else
									DivHeight = SizeToTwips(e.TempString, true, true, ref IsPCT);
							}

							if (ExtractSpanStyleAttrib(szArg, "overflow", out e.TempString) && OurCmp(e.TempString, "hidden"))
								bOverflowHidden = true;

							if (ExtractSpanStyleAttrib(szArg, "float", out e.TempString))
								bFloat = true;

							if (ExtractSpanStyleAttrib(szArg, "position", out e.TempString))
							{
								bAbsolute = OurCmp(e.TempString, "absolute");
								bRelative = OurCmp(e.TempString, "relative");
							}

							// Bit 4194304 of e.HtsFlags2 turns off float, absolute and relative,
							// so no frame is built for the div.
							if (True(e.HtsFlags2 & 4194304))
								bFloat = bRelative = bAbsolute = false;

							// A clear value other than none makes the div relative unless it is
							// absolute.
							if (ExtractSpanStyleAttrib(szArg, "clear", out e.TempString) && !OurCmp(e.TempString, "none") && !bAbsolute)
								bRelative = true;

							if (strcmpi(html.CurWord, "div") == 0)
							{
								// Only a positioned or floating div that is not already in a frame
								// (ParaFID == 0) gets a new frame. A div inside a frame is passed
								// to BeginTableForDiv while the table stack has room (TableLevel <
								// 19).
								if ((bFloat || bAbsolute || bRelative) && group [ControlGroup].ParaFID == 0)
								{
									// Positioned or floating div: place the contents in a frame.
									int ShapeWidth = 0, ShapeLeft = 0, ShapeTop = 0, ShapeHeight = group [ControlGroup].ParaHeight;
									bool bFloatLeft = false, bFloatRight = false, bBorder = false, bBorderColor = false;
									System.Drawing.Color BorderColor = SELVELOR.tc.CLR_BLACK;
									int BorderWidth = 0, ShapePictId, ShapeFlags = 0, ShapeFlags2 = 0, FrameId;
									string szBorder;

									// A float is treated as a relative frame, and the float side
									// (left or right) is read only in that case.
									if (bFloat)
									{
										bRelative = true;
										bAbsolute = false;
									}

									if (bRelative && ExtractSpanStyleAttrib(szArg, "float", out e.TempString))
									{
										if (strcmpi(e.TempString, "left") == 0)
											bFloatLeft = true;
										if (strcmpi(e.TempString, "right") == 0)
											bFloatRight = true;
									}

									if (ExtractSpanStyleAttrib(szArg, "width", out e.TempString))
										ShapeWidth = SizeToTwips(e.TempString, true, true, ref IsPCT);

									// For an absolute div, left is measured from the page, so the
									// page's left margin is taken off. A left float ignores left
									// entirely.
									if (ExtractSpanStyleAttrib(szArg, "left", out e.TempString))
									{
										ShapeLeft = SizeToTwips(e.TempString, true, true, ref IsPCT);
										if (bAbsolute)
											ShapeLeft -= html.LeftMarg;
										if (bFloatLeft)
											ShapeLeft = 0;
									}

									if (ExtractSpanStyleAttrib(szArg, "top", out e.TempString))
										ShapeTop = SizeToTwips(e.TempString, true, true, ref IsPCT);

									// An absolute top is page-relative. If it lies past the
									// current page, one form feed is sent and PageBeginY moves on
									// by one page. Example: PageBeginY 0, PageHeight 15840 and top
									// 20000 send a break, PageBeginY becomes 15840 and ShapeTop
									// 4160.
									if (bAbsolute && ShapeTop > html.PageBeginY + html.PageHeight)
									{
										if (!SendMarker(html, '\u000C', true))
											return 1;
										html.PageBeginY += html.PageHeight;
									}

									if (bAbsolute)
										ShapeTop -= html.PageBeginY;

									if (ExtractSpanStyleAttrib(szArg, "border", out szBorder))
										GetStyBorder(html, szBorder, out bBorder, out BorderWidth, out bBorderColor, out BorderColor);

									// The frame gets 128 and 65536 every time, 32 when absolute,
									// 1024 with a border, 16777216 inside a table, 4 for a right
									// float, 4096 in the second set for a left float, and 16384
									// when not floating.
									ShapeFlags |= 128;
									ShapeFlags2 |= 65536;
									if (bAbsolute)
										ShapeFlags |= 32;
									if (bBorder)
										ShapeFlags |= 1024;
									if (html.InTable)
										ShapeFlags |= 16777216;
									if (bFloatRight)
										ShapeFlags |= 4;
									if (bFloatLeft)
										ShapeFlags2 |= 4096;
									if (!bFloatLeft && !bFloatRight)
										ShapeFlags |= 16384;

									// A kind 202 shape is created at the computed place and size,
									// with the group's current frame id passed in. FrameId
									// receives the new frame's id.
									ShapePictId = tern.TerCreateShape(202, ShapeLeft, ShapeTop, ShapeWidth, ShapeHeight, group [ControlGroup].ParaFID,
										BorderWidth, BorderColor, ShapeFlags, ShapeFlags2, false, out FrameId, false);

									if (ShapePictId > 0 && FrameId > 0)
									{
										group [ControlGroup].PictId = ShapePictId;

										if (bParaSent)
										{
											DelLastBreak(html, '\u0015');
											html.ParaEnded = false;
										}

										if (PadTop > 0)
											tern.TerSetFrameParam(FrameId, 23, PadTop);
										if (PadBottom > 0)
											tern.TerSetFrameParam(FrameId, 24, PadBottom);
										// Left and right padding are averaged into one frame
										// parameter: 100 and 300 give 200. Parameter 4 is 1 when
										// an inline or style sheet background was set and 0
										// otherwise.
										if (PadLeft > 0 || PadRight > 0)
											tern.TerSetFrameParam(FrameId, 22, (PadLeft + PadRight) / 2);

										if (bBkColorSet || True(group [ControlGroup].StyPropUsed & 512))
											tern.TerSetFrameParam(FrameId, 4, 1);
										else
											tern.TerSetFrameParam(FrameId, 4, 0);

										// Inside a table, InsertBefCell records the current cell
										// id. PushTableStack here is matched by PopTableStack at
										// the div end.
										if (html.InTable)
											group [ControlGroup].InsertBefCell = html.table [html.TableLevel].CellId;

										group [ControlGroup].ParaFID = FrameId;
										PushTableStack(html);
									}

									// Once the frame is handled, the 65776 paragraph bits are
									// cleared.
									hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 65776);
								}
								else if (group [ControlGroup].ParaFID > 0 && html.TableLevel < 19)
								{
									BeginTableForDiv(html);
								}
							}

							// A div with neither a frame picture nor a table conversion gets a div
							// id from TerNewDivId2, linked to the enclosing level's DivId.
							if (OurCmp(html.CurWord, "div") && group [ControlGroup].PictId == 0 && !group [ControlGroup].DivToTable)
							{
								int DivIndent = group [ControlGroup].RightIndent;

								// A negative first indent is added to the indent passed as
								// DivIndent. overflow:hidden is passed as a negative height, so
								// 200 twips become -200.
								if (group [ControlGroup].FirstIndent < 0)
									DivIndent += group [ControlGroup].FirstIndent;
								if (bOverflowHidden)
									DivHeight = -DivHeight;

								group [ControlGroup].DivId = tern.TerNewDivId2(group [ControlGroup - 1].DivId, DivHeight, DivIndent,
									group [ControlGroup].RightIndent, group [ControlGroup].ParaBkColor, group [ControlGroup].ParaFlags);
							}

							ReadFontStyles(html);
						}

						// Justified text in a right-to-left style flow is turned into right
						// alignment.
						if (group [ControlGroup].sty.flow == 2 && True(group [ControlGroup].ParaFlags & 2048))
						{
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
							group [ControlGroup].ParaFlags |= 2;
						}

						// A style sheet background is applied to the paragraph again, after every
						// inline setting.
						if (True(group [ControlGroup].StyPropUsed & 512))
							group [ControlGroup].ParaBkColor = group [ControlGroup].StyBkColor;

						// InParaGroup and ParaGroupLevel mark the level of the open p. Unknown
						// tags count themselves in that group's IgnoredLevels.
						if (OurCmp(html.CurWord, "p"))
						{
							html.InParaGroup = true;
							html.ParaGroupLevel = ControlGroup;
						}
					}

					if (html.GroupEnd)
					{
						int PictId = 0, CellId, pListGroup;
						bool bSendPara;

						// A div end first climbs back to the level where its div began (DivGroup),
						// clamped at 0, dropping any levels left open inside it.
						if (strcmpi(html.CurWord, "div") == 0 && ControlGroup > group [ControlGroup].DivGroup)
						{
							html.GroupLevel = ControlGroup = group [ControlGroup].DivGroup;
							if (ControlGroup < 0)
								html.GroupLevel = ControlGroup = 0;
						}

						// A div with a frame keeps its picture id for the frame close below and
						// forces a paragraph end.
						if (group [ControlGroup].ParaFID > 0)
						{
							PictId = group [ControlGroup].PictId;
							html.ParaEnded = false;
						}

						// A div turned into a table is closed with TerminateTableForDiv only when
						// it has no frame picture.
						if (PictId == 0 && group [ControlGroup].DivToTable && strcmpi(html.CurWord, "div") == 0)
							TerminateTableForDiv(html);

						// A list item that was started after at least one earlier li (ListCounter
						// > 1) and whose ListTextWritten is false is ended before the paragraph
						// marker.
						pListGroup = group [ControlGroup].ListGroupIndex;
						if (group [ControlGroup].ListType > 0 && !group [pListGroup].ListTextWritten && group [pListGroup].ListCounter > 1)
						{
							html.ParaEnded = false;
							if (!TerminatePrevLine(html, false))
								return 1;
						}

						// Set on this group by an inner inline div, this forces a paragraph end
						// even though that div already set ParaEnded.
						if (group [ControlGroup].HasNestedInlineText)
							html.ParaEnded = false;

						// A paragraph marker is sent when text is pending. The exception is an
						// inline div outside frames and table conversion, whose text is flushed
						// onto the surrounding paragraph instead.
						if (!html.ParaEnded || html.OutBufLen > 0)
						{
							if (OurCmp(html.CurWord, "div"))
								html.DivEnding = true;

							bSendPara = true;
							if (html.DivEnding && group [ControlGroup].InlineDiv && !group [ControlGroup].DivToTable &&
								group [ControlGroup].ParaFID == 0)
								bSendPara = false;

							if (bSendPara)
							{
								if (html.LineBreak)
									DelLastBreak(html, '\u000F');
								if (!SendMarker(html, e.ParaChar, true))
									return 1;
							}
							else
							{
								// An inline div keeps its text on the outer paragraph.
								if (html.OutBufLen > 0)
									SendHtmlText(html);
								html.ParaEnded = true;
								// The nearest enclosing group that is not an inline div is marked
								// HasNestedInlineText, so that group's own end still sends a
								// paragraph marker.
								for (i = html.GroupLevel - 1; i >= 0; i--)
								{
									if (!group [i].InlineDiv)
									{
										group [i].HasNestedInlineText = true;
										break;
									}
								}
							}

							if (True(group [ControlGroup].AuxFlags & 8192))
								group [ControlGroup].AuxFlags = hc.ResetUintFlag(ref group [ControlGroup].AuxFlags, 8192);
							// Only alignment bits 1, 2 and 2048 are cleared here (2051 = 1 + 2 +
							// 2048). The current level then gets its indents cleared outside lists
							// and is set back to 1024.
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 2051);

							ControlGroup = html.GroupLevel;
							if (group [ControlGroup].ListType == 0)
								group [ControlGroup].FirstIndent = group [ControlGroup].RightIndent = group [ControlGroup].LeftIndent = 0;
							group [ControlGroup].ParaFlags = hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
							group [ControlGroup].ParaFlags |= 1024;
						}

						// A div end lowers the level once more. A p end does not, since its begin
						// already lowered it.
						if (html.GroupLevel > 0 && strcmpi(html.CurWord, "div") == 0)
							html.GroupLevel--;
						ControlGroup = html.GroupLevel;

						// Close the frame of a positioned div.
						if (strcmpi(html.CurWord, "div") == 0 && PictId > 0)
						{
							PopTableStack(html);
							CellId = html.InTable ? html.table [html.TableLevel].CellId : 0;
							szValue = new string('\u0018', 1);
							tern.TerAppendTextEx2(szValue, PictId, -1, CellId, group [ControlGroup].ParaFID, 0, group [ControlGroup].InsertBefFrame, false);
							szValue = new string(e.ParaChar, 1);
							tern.TerAppendTextEx2(szValue, 0, -1, CellId, group [ControlGroup].ParaFID, 0, group [ControlGroup].InsertBefFrame, false);
							html.ParaEnded = true;
						}

						if (strcmpi(html.CurWord, "p") == 0)
							SaveGroupProps(html, html.GroupLevel, false);

						ControlGroup = html.GroupLevel;
						if (True(group [ControlGroup].AuxFlags & 8192))
							group [ControlGroup].AuxFlags = hc.ResetUintFlag(ref group [ControlGroup].AuxFlags, 8192);

						// After a p end the font face goes back to the enclosing level's face, or
						// to HtsFont[0] at level 0. The container records that a paragraph ended
						// after an object, and TextAftObject is copied from the level just inside.
						if (OurCmp(html.CurWord, "p"))
						{
							html.InParaGroup = false;
							ControlGroup = html.GroupLevel;
							if (ControlGroup > 0)
								group [ControlGroup].FontFace = group [ControlGroup - 1].FontFace;
							else
								group [ControlGroup].FontFace = e.HtsFont [0].typeface;

							OuterGroup = GetOuterGroup(html, html.GroupLevel);
							group [OuterGroup].ParaAftObject = true;
							if (group [html.GroupLevel + 1].TextAftObject)
								group [OuterGroup].TextAftObject = true;
						}
					}
				}
                else if ((OurCmp( html.CurWord, "br") || OurCmp(html.CurWord, "br/") || OurCmp(html.CurWord, "ssprebr")) && html.GroupBegin)
				{
                        // bNeedBreak records that a page break was sent, in which case no line
                        // break follows.
                        bool bNeedBreak = false;

                        // Paragraph bits 65776 are cleared on the current group before any break
                        // is sent.
                        hc.ResetUintFlag(ref group[ControlGroup].ParaFlags, 65776);

                        if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
                        {
                            // page-break-before is read first, and page-break-after only when
                            // before is absent. A value of always sends a form feed in place of
                            // the line break.
                            if (ExtractSpanStyleAttrib(szArg, "page-break-before", out e.TempString) ||
                                 ExtractSpanStyleAttrib(szArg, "page-break-after", out e.TempString))
                            {
                                if (string.Compare(e.TempString, "always", true) == 0)
                                {
                                    if (!SendMarker(html, '\u000C', true))
                                        return 1;
                                    else
                                        bNeedBreak = true;
                                }
                            }
                        }

                        if (!bNeedBreak && !ExtractHtmlAttrib(html.CtrlArgs, "clear", out e.TempString))
                        {
							if (!SendMarker (html, '\u000F', true))
								return 1;
							if (OurCmp(html.CurWord, "ssprebr"))
								html.LineBreak = false;
                        }
                      // br and ssprebr lower the level right after the begin tag.
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                }
                else if (OurCmp( html.CurWord, "page"))
				{
					if (html.GroupBegin)
					{
						// page sends a form feed only outside tables. Inside a table the tag only
						// gives back its level.
						if (!html.InTable && !SendMarker(html, '\u000C', true))
							return 1;
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
					}
                }
                else if (OurCmp( html.CurWord, "map"))
				{
					if (html.GroupBegin)
					{
						if (ExtractHtmlAttrib(html.CtrlArgs, "name", out e.TempString))
						{
							// MapId is set from TerCreateImageMap by a named map and cleared at
							// the map end. area tags add rectangles only while MapId > 0.
							html.MapId = tern.TerCreateImageMap(e.TempString);
						}
					}
					else
					{
						html.MapId = 0;
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
					}
                }
                else if (OurCmp( html.CurWord, "area"))
				{
					// If this is an area tag within a map tag, save in our image map.
					if (html.MapId > 0)
					{
						int X = 0, Y = 0, W = 0, H = 0;
						string alt, anchor, target;

						if (ExtractHtmlAttrib(html.CtrlArgs, "coords", out e.TempString))
						{
							// coords is read as up to four comma-separated numbers. "10,20,30,40"
							// gives X 10, Y 20, W 30 and H 40. "10,20" leaves W and H at 0, and a
							// fifth number is not read.
							int Start = 0, Pos, Len = e.TempString.Length;

							for (Pos = Start; Pos < Len && e.TempString[Pos] != ','; Pos++) { }
							X = ToInt(e.TempString.Substring(Start, Pos - Start));
							Start = Pos + 1;
							if (Start < Len)
							{
								for (Pos = Start; Pos < Len && e.TempString[Pos] != ','; Pos++) { }
								Y = ToInt(e.TempString.Substring(Start, Pos - Start));
								Start = Pos + 1;
							}
							if (Start < Len)
							{
								for (Pos = Start; Pos < Len && e.TempString[Pos] != ','; Pos++) { }
								W = ToInt(e.TempString.Substring(Start, Pos - Start));
								Start = Pos + 1;
							}
							if (Start < Len)
							{
								for (Pos = Start; Pos < Len && e.TempString[Pos] != ','; Pos++) { }
								H = ToInt(e.TempString.Substring(Start, Pos - Start));
							}
						}

						// alt, href and target are passed to TerAddImageMapRect as
						// ExtractHtmlAttrib returned them, whether or not each was present.
						ExtractHtmlAttrib(html.CtrlArgs, "alt", out alt);
						ExtractHtmlAttrib(html.CtrlArgs, "href", out anchor);
						ExtractHtmlAttrib(html.CtrlArgs, "target", out target);

						// Each area tag gives back its level whether or not a map is open.
						tern.TerAddImageMapRect(html.MapId, alt, anchor, target, X, Y, W, H);
					}

                  if (html.GroupLevel > 0)
				    html.GroupLevel--;
                }
                else if (OurCmp( html.CurWord, "frameset"))
				{
					// frameset ends the pending line on both its begin and its end. The begin
					// hands the current group to BuildFrameSet.
					if (!TerminatePrevLine(html, true))
						return 1;
					if (html.GroupBegin)
						BuildFrameSet(html, group[ControlGroup]);
					else 
					{
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
					}
                }
                else if (OurCmp( html.CurWord, "frame"))
				{
					// frame has no content of its own, so its level is dropped right after
					// AddFrame.
					if (html.GroupBegin)
						AddFrame(html, group[ControlGroup]);
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                }
                else if (OurCmp( html.CurWord, "noframes"))
				{
					// Text inside noframes is ignored through the group's IgnoreText. The end
					// gives back the level.
					if (html.GroupBegin)
						group [ControlGroup].IgnoreText = true;
					else
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                }
                else if (OurCmp( html.CurWord, "table"))
				{
					{ // start table handling

						hc.ClsHtmlTable pParentTbl = null;
						bool	FoundSpecialBorder = false, FoundEmbedded = false, FoundBorder = false;
                        hc.ClsHtmlGroup tempGroup;

						// A table end is handled entirely by TerminateTable.
						if (html.GroupEnd)
						{
							TerminateTable(html);
						}
						else
						{ //1

							// A list still open around the table is ended with TerminatePrevLine2,
							// and the group's ListId is cleared.
							if (group [ControlGroup].ListId > 0)
							{
								int pLG = group [ControlGroup].ListGroupIndex;

								// When the enclosing list's ListTextWritten is false, ParaEnded is
								// cleared first so the open item is ended.
								if (!group [pLG].ListTextWritten)
								{
									html.ParaEnded = false;
								}
								if (!TerminatePrevLine2 (html, false, true))
									return 1;

								group [ControlGroup].ListId = 0;
							}
							// Close prior paragraph if text found on the line.
							if (!html.ParaEnded)
							{
								if (html.LineBreak)
									DelLastBreak (html, '\u000F');
		                      if (!TerminatePrevLine(html, true))
	    	                    return 1;
							}
							// The parent table is fetched before TableLevel is raised, so it
							// refers to the enclosing table.
							if (html.InTable)
								pParentTbl = GetTablePtr(html);

							// A top-level table starts at level 0 and each nested table adds one.
							// From level 19 on, bit 2 of e.UsfList is set and no table is built;
							// only a bgcolor is passed to the current cell.
							if (html.InTable)
								html.TableLevel++;
							else
								html.TableLevel = 0;
							if (html.TableLevel >= 19)
								e.UsfList |= 2;
							if (html.TableLevel < 19)
							{
								pTable = GetTablePtr(html);
								html.InTable = true;
								html.TableFound = true;
								// IgnoreText drops text between the table tag and its first row. A
								// tr begin turns text on again.
								html.IgnoreText = true;
								// Every table property is reset here, because the table record at
								// this level may hold values from an earlier table.
								pTable.RowSpan = pTable.ColSpan = 1;
								pTable.CellId = 0;

								pTable.NewRow = true;
								pTable.InCell = false;
								pTable.TotalCols = 0;
								pTable.CurCol = 0;
								pTable.TableAlign = 0;
								pTable.rtl = false;
								pTable.tbl.CellWidth = 0;
								pTable.RowHeight = 0;
								pTable.tbl.CellBotWidth = pTable.tbl.CellTopWidth
										= pTable.tbl.CellRightWidth = pTable.tbl.CellLeftWidth = 0;
								pTable.TableBorderWidth = 0;
								pTable.SaveCaption = false;
								pTable.pCapFirst = pTable.pCapLast = null;
								pTable.tbl.CellMargin = -1;
								pTable.tbl.CellBackColor = hc.CLR_WHITE;
								pTable.tbl.CellAlign = 0;
				                // RowIndent starts from the group's left indent, before the
				                // indents are cleared below.
				                pTable.RowIndent = group[ControlGroup].LeftIndent;
		              			pTable.tbl.OrigCellSpacing = pTable.tbl.cellspacing = pTable.tbl.cellpadding = 0;
								// 4096 is the same value that vertical-align:middle gives a row.
								pTable.tbl.CellVertAlign = 4096;
								pTable.StyId = group [ControlGroup].StyId;
								pTable.TotalGrpCols = 0;
								pTable.col = null;
	            				pTable.TblPictId = 0;
								pTable.rules = pTable.tframe = 0;
								pTable.LayoutFixed = false;

								// The group that holds the table starts with no font, style,
								// colors, indents, spacing or list type. SetStyleInfo then applies
								// only the style sheet rules.
								group [ControlGroup].font = group [ControlGroup].style = 0;

								// style bit 64 is set again when the table lies in a hidden row.
								if (group [ControlGroup].HiddenTblRow)
								{
									tempGroup = group [ControlGroup];
									tempGroup.style |= 64;
								}
								group [ControlGroup].FontFace = "";
				                group[ControlGroup].FontSize = group[ControlGroup].PointSize = 0;
								group [ControlGroup].TextColor = hc.CLR_BLACK;
								group [ControlGroup].ParaBkColor
										= group [ControlGroup].TextBkColor = hc.CLR_WHITE;
								group [ControlGroup].expand = 0;
				                group[ControlGroup].FirstIndent = group[ControlGroup].RightIndent =
				                      group[ControlGroup].LeftIndent = 0;
				                group[ControlGroup].SpaceBetween = group[ControlGroup].SpaceAfter = group[ControlGroup].SpaceBefore = 0;

								hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 65776);
								SetFlagListType(ref group [ControlGroup].AuxFlags, 0);
								SetStyleInfo(html, ControlGroup);

				                // BORDER="0" only marks FoundSpecialBorder, which skips RULES and
				                // FRAME. Any other value sets all four cell edges to 15 and
				                // Border3D. Example: BORDER="2" also sets TableBorderWidth to
				                // ScrToTwipsY(2), while BORDER="1" leaves it 0.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "BORDER", out e.TempString))
				                {
				                  if (strcmpi(e.TempString, "0") == 0)
				                  {
				                    FoundSpecialBorder = true;
				                  }
				                  else
				                  {
				                    int nBorder = ToInt(e.TempString);

				                    pTable.tbl.CellBotWidth = pTable.tbl.CellTopWidth = pTable.tbl.CellRightWidth =
				                          pTable.tbl.CellLeftWidth = 15;

				                    if (nBorder > 1)
				                      pTable.TableBorderWidth = ScrToTwipsY(nBorder);

				                    pTable.tbl.Border3D = true;
				                    FoundBorder = true;
				                  }
				                }

				                if (!FoundSpecialBorder)
				                {
				                  // RULES maps all to 1, rows to 2, cols to 3 and anything else to
				                  // 0.
				                  if (ExtractHtmlAttrib(html.CtrlArgs, "RULES", out e.TempString))
				                  {
				                    if (OurCmp(e.TempString, "all"))
				                      pTable.rules = 1;
				                    else if (OurCmp(e.TempString, "rows"))
				                      pTable.rules = 2;
				                    else if (OurCmp(e.TempString, "cols"))
				                      pTable.rules = 3;
				                    else
				                      pTable.rules = 0;
				                  }
				                  // FRAME bits: above 1, below 2, lhs 4, rhs 8, hsides 3, vsides
				                  // 12, box and border 15. VOID replaces them all with 16.
				                  if (ExtractHtmlAttrib(html.CtrlArgs, "FRAME", out e.TempString))
				                  {
				                    if (strcmpi(e.TempString, "above") == 0)
				                      pTable.tframe |= 1;
				                    else if (strcmpi(e.TempString, "below") == 0)
				                      pTable.tframe |= 2;
				                    else if (strcmpi(e.TempString, "lhs") == 0)
				                      pTable.tframe |= 4;
				                    else if (strcmpi(e.TempString, "rhs") == 0)
				                      pTable.tframe |= 8;
				                    else if (strcmpi(e.TempString, "hsides") == 0)
				                      pTable.tframe |= 3;
				                    else if (strcmpi(e.TempString, "vsides") == 0)
				                      pTable.tframe |= 12;
				                    else if (strcmpi(e.TempString, "box") == 0)
				                      pTable.tframe |= 15;
				                    else if (strcmpi(e.TempString, "border") == 0)
				                      pTable.tframe |= 15;
				                    else if (strcmpi(e.TempString, "VOID") == 0)
				                      pTable.tframe = 16;
				                  }
				                }

				                // The WIDTH attribute wins, then a style sheet width (StyPropUsed
				                // bit 131072), and otherwise the width is 0.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out e.TempString))
				                  pTable.TableWidth = SizeToTwips(e.TempString, true, true, ref IsPCT);
				                else if (True(group[ControlGroup].StyPropUsed & 131072))
				                  pTable.TableWidth = group[ControlGroup].width;
				                else
				                  pTable.TableWidth = 0;

				                // Each ALIGN value is compared separately and ORed in. Without
				                // ALIGN, a centered (1) or right (2) paragraph alignment of the
				                // group carries over to the table.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out e.TempString))
				                {
				                  if (OurCmp(e.TempString, "center"))
				                    pTable.TableAlign |= 1;
				                  if (OurCmp(e.TempString, "middle"))
				                    pTable.TableAlign |= 1;
				                  if (OurCmp(e.TempString, "right"))
				                    pTable.TableAlign |= 2;
				                  if (OurCmp(e.TempString, "justify"))
				                    pTable.TableAlign |= 2048;
				                  if (OurCmp(e.TempString, "left"))
				                    pTable.TableAlign |= 1024;
				                }
				                else if (True(group[ControlGroup].ParaFlags & 1))
				                {
				                  pTable.TableAlign |= 1;
				                }
				                else if (True(group[ControlGroup].ParaFlags & 2))
				                {
				                  pTable.TableAlign |= 2;
				                }

				                // dir="rtl" sets rtl and swaps left (1024) and right (2)
				                // alignment. Center and combined values are not swapped.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "dir", out e.TempString) && OurCmp(e.TempString, "rtl"))
				                {
				                  pTable.rtl = true;

				                  if (pTable.TableAlign == 1024)
				                    pTable.TableAlign = 2;
				                  else if (pTable.TableAlign == 2)
				                    pTable.TableAlign = 1024;
				                }

				                group[ControlGroup].FirstIndent = 0;
				                // If this table is the result of older list nesting, it may have a left indent
				                // we need to get rid of to avoid lots of bogus leading white space.
				                if (group[ControlGroup].font == 9)
				                {
				                  // Font 9 is the value blockquote gives its group. Such a table
				                  // gets WM_MBUTTONUP as its row indent, and the group's font,
				                  // misc value and left indent are cleared.
				                  pTable.RowIndent = WM_MBUTTONUP;
				                  group[ControlGroup].font = 0;
				                  SetFlagMisc(ref group[ControlGroup].AuxFlags, 0);
				                  group[ControlGroup].LeftIndent = 0;
				                }
				                if (ExtractHtmlAttrib(html.CtrlArgs, "cellpadding", out e.TempString))
				                {
				                  // cellpadding is kept in screen units and CellMargin in twips:
				                  // cellpadding="4" stores 4 and ScrToTwipsX(4).
				                  pTable.tbl.CellMargin = pTable.tbl.cellpadding = ToInt(e.TempString);
				                  pTable.tbl.CellMargin = ScrToTwipsX(pTable.tbl.CellMargin);
				                }

				                if (ExtractHtmlAttrib(html.CtrlArgs, "cellspacing", out e.TempString))
				                {
				                  // Example: cellspacing="3" with no cellpadding sets
				                  // FoundEmbedded, makes cellpadding 3 and CellMargin
				                  // ScrToTwipsX(3), and then sets cellspacing to 0.
				                  // OrigCellSpacing keeps 3.
				                  pTable.tbl.cellspacing = pTable.tbl.OrigCellSpacing = ToInt(e.TempString);

				                  // Do not display a 3D effect here unless cellspacing > 0
				                  if (pTable.tbl.cellspacing == 0)
				                    pTable.tbl.Border3D = false;

				                  // Browsers paint an additional border between each cell
				                  // using the cellspacing attribute.
				                  if (pTable.tbl.cellspacing > 0)
				                    FoundEmbedded = true;

				                  // If the cellspacing is 1 or more, and the cellpadding (the margin)
				                  // is zero, force margin=spacing.
				                  if (pTable.tbl.cellpadding == 0 && pTable.tbl.cellspacing != 0)
				                  {
				                    pTable.tbl.CellMargin = pTable.tbl.cellpadding = ToInt(e.TempString);
				                    pTable.tbl.CellMargin = ScrToTwipsX(pTable.tbl.CellMargin);
				                    pTable.tbl.cellspacing = 0;
				                  }
				                }

				                if (ExtractHtmlAttrib(html.CtrlArgs, "bgcolor", out e.TempString))
				                {
				                  pTable.tbl.CellBackColor = ExtractColor(e.TempString);
				                  // An explicit white background is stored as CLR_WHITE_FORCE
				                  // rather than CLR_WHITE.
				                  if (IsSameColor(pTable.tbl.CellBackColor, SELVELOR.tc.CLR_WHITE))
				                    pTable.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
				                }
								else if (True(group [ControlGroup].StyPropUsed & 512))
								{
									// Background order: the bgcolor attribute, then a style sheet
									// background, then the enclosing table's current cell color,
									// then the page background, and last the div background.
									pTable.tbl.CellBackColor = group [ControlGroup].StyBkColor;
								}
								else if (pParentTbl != null)
								{
									pTable.tbl.CellBackColor = pParentTbl.cell.CellBackColor;
								}
								else if (e.BkColorSet)
								{
									pTable.tbl.CellBackColor = e.NewWinBkColor;
								}
								else
								{
				                  pTable.tbl.CellBackColor = group[ControlGroup].DivBkColor;
								}

				                // background is tried first and background-image only when it is
				                // absent. The table picture id is whatever InsertHtmlPict returns.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "background", out e.TempString) ||
		                            ExtractHtmlAttrib(html.CtrlArgs, "background-image", out e.TempString))
	                            {
                                    string backgroundImage = e.TempString;
                                    pTable.TblPictId = InsertHtmlPict(backgroundImage, 0);
                                }

				                // bordercolor sets the table border color and all four cell edge
				                // colors. Without it the table border color is CLR_AUTO.
				                if (ExtractHtmlAttrib(html.CtrlArgs, "bordercolor", out e.TempString))
				                {
				                  pTable.TableBorderColor = ExtractColor(e.TempString);
				                  pTable.tbl.CellLeftColor = pTable.TableBorderColor;
				                  pTable.tbl.CellRightColor = pTable.TableBorderColor;
				                  pTable.tbl.CellTopColor = pTable.TableBorderColor;
				                  pTable.tbl.CellBotColor = pTable.TableBorderColor;
				                }
				                else
				                {
				                  pTable.TableBorderColor = hc.CLR_AUTO; //Default
				                }

				                if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
				                {
				                  // NeedBorderWidth starts true only when BORDER gave a width
				                  // above 1.
				                  bool NeedBorderWidth = pTable.TableBorderWidth > 0;

				                  // In the inline style, background-color and then background can
				                  // each replace the cell color. White becomes CLR_WHITE_FORCE
				                  // after either one.
				                  if (ExtractSpanStyleAttrib(szArg, "background-color", out szValue))
				                  {
				                    if (strcmpi(szValue, "transparent") != 0)
				                    {
				                      pTable.tbl.CellBackColor = ExtractColor(szValue);
				                    }

				                    if (IsSameColor(pTable.tbl.CellBackColor, SELVELOR.tc.CLR_WHITE))
				                      pTable.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
				                  }
				                  // also support the "background" attribute like "background-color"
				                  if (ExtractSpanStyleAttrib(szArg, "background", out szValue))
				                  {
				                    if (szValue.IndexOf("transparent") < 0 &&
                                            szValue.IndexOf("url") < 0)
                                    {
				                      // Only the first space-separated word of background is used
				                      // as the color: "#ff0000 no-repeat" gives "#ff0000". A value
				                      // containing url is skipped as a whole.
				                      int cp = szValue.IndexOf(' ');
				                      if (cp > 0) { szValue = szValue.Substring(0, cp - 0); }
				                      pTable.tbl.CellBackColor = ExtractColor(szValue);
				                    }

				                    if (IsSameColor(pTable.tbl.CellBackColor, SELVELOR.tc.CLR_WHITE))
				                      pTable.tbl.CellBackColor = SELVELOR.tc.CLR_WHITE_FORCE;
				                  }
				                  // An inline width replaces the WIDTH attribute.
				                  if (ExtractSpanStyleAttrib(szArg, "width", out e.TempString))
				                  {
				                    pTable.TableWidth = SizeToTwips(e.TempString, true, true, ref IsPCT);
				                  }

								  if (ExtractSpanStyleAttrib (szArg, "table-layout", out e.TempString) && strcmpi (e.TempString, "fixed") == 0)
								  {
									pTable.LayoutFixed = true;
								  }

				                  // The individual border colors are read in order and each
				                  // replaces the last. border-color, read last, wins over the side
				                  // colors.
				                  if (ExtractSpanStyleAttrib(szArg, "border-width", out e.TempString))
				                  {
				                    pTable.TableBorderWidth = SizeToTwips(e.TempString, true, true, ref IsPCT);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-top-color", out e.TempString))
				                  {
				                    pTable.TableBorderColor = ExtractColor(e.TempString);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-bottom-color", out e.TempString))
				                  {
				                    pTable.TableBorderColor = ExtractColor(e.TempString);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-left-color", out e.TempString))
				                  {
				                    pTable.TableBorderColor = ExtractColor(e.TempString);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-right-color", out e.TempString))
				                  {
				                    pTable.TableBorderColor = ExtractColor(e.TempString);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-color", out e.TempString))
				                  {
				                    pTable.TableBorderColor = ExtractColor(e.TempString);
				                  }
				                  if (ExtractSpanStyleAttrib(szArg, "border-style", out e.TempString) && strcmpi(e.TempString, "none") != 0)
				                  {
				                      NeedBorderWidth = true;
				                  }

				                  // A border shorthand that yields a width sets TableBorderWidth
				                  // and NeedBorderWidth. A color found in it replaces the border
				                  // color.
				                  if (ExtractSpanStyleAttrib(szArg, "border", out e.TempString))
				                  {
				                    bool pFound = false; bool cFound = false; string borderParts = e.TempString;
									GetStyBorder(html, borderParts, out pFound, out TempInt, out cFound, out TempColor);

									if (pFound)
									{
				                      // We had a border width, so expect the table to have a border
				                      pTable.TableBorderWidth = TempInt;
				                      NeedBorderWidth = true;
									}

									if (cFound)
										pTable.TableBorderColor = TempColor;

				                  }

				                  // text-align in the table style becomes the default cell
				                  // alignment, using the same 1, 2, 1024 and 2048 values.
				                  if (ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
				                  {
				                    pTable.tbl.CellAlign = 0;

				                    if (OurCmp(e.TempString, "right"))
				                      pTable.tbl.CellAlign = pTable.tbl.CellAlign | 2;
				                    else if (OurCmp(e.TempString, "center"))
				                      pTable.tbl.CellAlign = pTable.tbl.CellAlign | 1;
				                    else if (OurCmp(e.TempString, "justify"))
				                      pTable.tbl.CellAlign = pTable.tbl.CellAlign | 2048;
				                    else
				                      pTable.tbl.CellAlign = pTable.tbl.CellAlign | 1024;
				                  }
				                  // Unless BORDER gave a width above 1, border-style was something
				                  // other than none, or the border shorthand gave a width, a style
				                  // block leaves the table with width 0 and a black border color.
				                  if (!NeedBorderWidth)
				                  {
				                    pTable.TableBorderWidth = 0;
				                    pTable.TableBorderColor = hc.CLR_BLACK;
				                  }
				                }

				                if (!FoundBorder)
				                {
				                  // Without BORDER, a table with cellspacing and a non-white
				                  // background gets 15-wide cell edges drawn in that background
				                  // color.
				                  if (FoundEmbedded &&
				                      pTable.tbl.CellBackColor != SELVELOR.tc.CLR_WHITE &&
				                      pTable.tbl.CellBackColor != SELVELOR.tc.CLR_WHITE_FORCE)
				                  {
				                    pTable.tbl.CellBotWidth = pTable.tbl.CellTopWidth = pTable.tbl.CellRightWidth =
				                          pTable.tbl.CellLeftWidth = 15;

				                    // Embedded tables without border properties pick up the background color.
				                    pTable.TableBorderColor = pTable.tbl.CellBackColor;
				                  }
				                }
				                // Font styles are read before the table defaults are passed on.
				                ReadFontStyles(html);

				                // Copy my cell props into cell and row for default non-overridden attributes (like bgcolor) to work.
				                pTable.cell = pTable.row = pTable.thead = pTable.tbl;
							}
							else if (ExtractHtmlAttrib (html.CtrlArgs, "bgcolor", out e.TempString))
							{
								// Past the nesting limit, a bgcolor on the nested table tag colors
								// the current cell of the table in use, if it has one.
								System.Drawing.Color c1 = ExtractColor (e.TempString);
								pTable = GetTablePtr(html);
								if (pTable.CellId > 0)
								{
									tern.TerSetCellInfo(pTable.CellId, c1, -1);
								}
							}
						}
					} // end table handling
				}
                else if (OurCmp( html.CurWord, "colgroup") && html.InTable)
				{
					// colgroup and col are read only while the nesting limit has not been passed.
					if (html.TableLevel < 19)
					{
						pTable = GetTablePtr(html);

						// A colgroup begin sets up a fresh column array. The col branch creates
						// one of 300 entries if none exists.
						if (html.GroupBegin)
							pTable.col = new hc.StrHtmlCell [301];
						else 
						{
	                      if (html.GroupLevel > 0)
	                        html.GroupLevel--;
						}
					}
                }
                else if (OurCmp( html.CurWord, "col") && html.InTable)
				{
					if (html.TableLevel < 19)
					{
						pTable = GetTablePtr(html);

						if (html.GroupBegin)
						{
							// Column entries are added while TotalGrpCols + 1 < 300, so at most
							// 299 are stored. Each starts from the table defaults and then reads
							// its own attributes with GetCellProps.
							if (pTable.TotalGrpCols + 1 < 300)
							{
								i = pTable.TotalGrpCols++;
								if (null == pTable.col)
									pTable.col = new hc.StrHtmlCell [300];

								pTable.col [i] = pTable.tbl;
								GetCellProps (html, ref pTable.col [i]);
							}
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
						}
					}
					else
					{ // if last pass nested too deep, handle close tag
						// Past the nesting limit a col begin only gives back its level.
						if (html.GroupBegin)
						{
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
						}
					}
                }
                else if (OurCmp( html.CurWord, "thead") && html.InTable)
				{
					{ //4
						if (html.TableLevel < 19)
						{
							pTable = GetTablePtr(html);

							if (html.GroupBegin)
							{
								// A thead starts from the table defaults and reads its own
								// attributes. cell and row then take those values, so rows in the
								// head inherit them.
								pTable.thead = pTable.tbl;
								group [ControlGroup].InTHead = true;
								GetCellProps (html, ref pTable.thead);
								ReadFontStyles(html);

								// Copy my cell props into head for default non-overridden attributes (like bgcolor) to work.
								pTable.cell = pTable.row = pTable.thead;
							}
							else
							{
								// At the thead end, cell, row and thead return to the table
								// defaults.
								pTable.cell = pTable.row = pTable.thead = pTable.tbl;
	                      if (html.GroupLevel > 0)
	                        html.GroupLevel--;
							}
						}
					} //4
                }
                else if (OurCmp( html.CurWord, "tbody") && html.InTable)
				{
					{ //5
						if (html.TableLevel < 19)
						{
							pTable = GetTablePtr(html);

							// tbody carries no properties. Its end only gives back the level.
							if (!html.GroupBegin)
							{
	                      if (html.GroupLevel > 0)
	                        html.GroupLevel--;
							}
						}
					} //5
                }
                else if (OurCmp( html.CurWord, "tr") && html.InTable)
				{
					{ //6	 Start TR handling

						if (html.TableLevel < 19)
						{ //7

							pTable = GetTablePtr(html);

							// Row props are read here too since some web authors put the
							// cell bgcolor under the TR rather than the TD.
							if (html.GroupBegin)
							{
								// A row still open is closed first with CloseTableRow.
								if (pTable.RowOpened)
									CloseTableRow(html);

		                        if (pTable.CellId > 0)
		                        {
		                            // Ensure the cell is closed
		                            if (pTable.InCell)
		                            {
		                                if (html.ParaEnded)
		                                    DelLastBreak(html, e.ParaChar);

		                                if (!SendMarker(html, '\u0013', true))
		                                    return 1;

		                                if (html.GroupLevel > 0)
		                                        html.GroupLevel--;
		                            }

		                            if (pTable.InRow && !SendMarker(html, '\u0012', true))
		                                return 1;
		                        }

								pTable.NewRow = true;
								pTable.InRow = true;
								pTable.RowOpened = true;
								pTable.CurCol = 0;
								pTable.RowHeight = 0;

								// Each row starts from the thead properties, which equal the table
								// defaults outside a thead, and then reads its own attributes with
								// GetCellProps.
								pTable.row = pTable.thead;

								GetCellProps (html, ref pTable.row);

								if (ExtractHtmlAttrib (html.CtrlArgs, "style", out szArg))
								{
                                    if (ExtractSpanStyleAttrib (szArg, "vertical-align", out e.TempString))
									{
										// vertical-align maps top to 0, middle to 4096 and bottom
										// to 8192. Other values leave the row's value unchanged.
										if (OurCmp (e.TempString, "top"))
											pTable.row.CellVertAlign = 0;
										else if (OurCmp (e.TempString, "middle"))
											pTable.row.CellVertAlign = 4096;
										else if (OurCmp (e.TempString, "bottom"))
											pTable.row.CellVertAlign = 8192;
										else
											pTable.row.CellVertAlign = pTable.row.CellVertAlign;
									}

                                    if (ExtractSpanStyleAttrib(szArg, "display", out e.TempString) &&
                                                OurCmp(e.TempString, "none"))
                                    {
										// display:none hides the row through style bit 64 and
										// HiddenTblRow. The table and p begins read HiddenTblRow.
										pGroup = group [ControlGroup];
										pGroup.style |= 64;
										group [ControlGroup].HiddenTblRow = true;
                                    }

								}

								// Since we read style for the TR, copy style to TD too.
				                if (True(group[ControlGroup].StyPropUsed & 256))
				                  group[ControlGroup].TextColor = group[ControlGroup].StyColor;

				      // IgnoreText is cleared so cell text is accepted again, and cell takes the
				      // row's properties as its defaults.
				      ReadFontStyles(html);

				      html.IgnoreText = false;
				      pTable.cell = pTable.row;
				    }
                    else
				    {
                        // A row end closes the row with CloseTableRow and gives back the level.
                        CloseTableRow(html);
                  if (html.GroupLevel > 0)
							html.GroupLevel--;
                    }
				  }
				  else //7 if the last pass failed, try table close
				  {
						// Past the nesting limit no rows are built. The end tag ends the line, and
						// IgnoreText is true between rows and false inside them.
						if (html.GroupEnd)
						{
							if (!TerminatePrevLine(html, false))
								return 1;
						}
						if (html.GroupBegin)
						{
              if (html.GroupLevel > 0)
								html.GroupLevel--;
						}
                  html.IgnoreText = html.GroupEnd;
				  } //7
					}
				} // End processing TR tag.

                else if (OurCmp( html.CurWord, "td") || OurCmp(html.CurWord, "th"))
				{
					//TD and TH

					{ //7
						if (html.InTable)
						{
							if (html.TableLevel < 19)
							{

								if (html.GroupBegin)
								{
									// CreateCell opens the cell. A th also sets style bit 2, the
									// bold bit.
									CreateCell(html);

									if (OurCmp(html.CurWord, "th"))
									{
										// All text in table head is bold unless we are explicitly
										// told otherwise.

										pGroup = group [ControlGroup];
										pGroup.style |= 2;
									}
								}
								else
								{
									html.FieldId = 0;
									html.FieldCode = "";

									pTable = GetTablePtr(html);

									if (pTable.InCell)
									{
										// Make sure last paragraph is honored in this cell.
										if (html.ParaEnded)
											DelLastBreak (html, e.ParaChar);
                                        if (!SendMarker(html, '\u0013', true))
                                            return 1;
									}

									// Now copy the prior row props to start from the last one.
									pTable.cell = pTable.row;

							      // The next cell starts again from the row's properties, and the
							      // cell end gives back its level.
							      if (html.GroupLevel > 0)
							        html.GroupLevel--;
								}
							}
							else
							{
								//make sure we don't leave a last space on the prior cell.
								if (html.GroupEnd)
								{
									// Past the nesting limit, cells are flattened into text. A
									// space is appended and sent at each cell end so the contents
									// of neighboring cells stay apart.
									html.OutBuf = html.OutBuf + ' ';
									html.OutBufLen++;
									
									if (!SendHtmlText(html))
										return 1;
								}
								if (html.GroupBegin)
								{
						            if (html.GroupLevel > 0)
						              html.GroupLevel--;
						        }
			                    // IgnoreText is true after a deep cell ends and false inside one,
			                    // so text between cells is dropped.
			                    html.IgnoreText = html.GroupEnd;
							}
						}
						else if (html.GroupBegin)
						{
							if (html.GroupLevel > 0)
						      html.GroupLevel--;
						}
					} //7
				}
                else if (OurCmp( html.CurWord, "caption") && html.InTable && html.TableLevel < 19)
				{
					{ //6
						if (html.GroupBegin)
						{
							// captions inherit style from the containing table tag
							if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
							{
								// Apply styles to caption now...
								ReadFontStyles(html);
							}
				            else
				            {
				              // A caption with no style is centered (1) and bold (2). With a
				              // style, only ReadFontStyles applies it.
				              group[ControlGroup].ParaFlags |= 1;
				              group[ControlGroup].style |= 2;
				            }

						    // Bit 2 of html.flags is set while inside a caption and cleared at its
						    // end. ALIGN="bottom" marks the caption to be saved for the table end.
						    html.flags |= 2;

							if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out e.TempString) && OurCmp (e.TempString, "bottom"))
								GetTablePtr(html).SaveCaption = true;

							html.IgnoreText = false;
						}
						else
						{
							// The caption end ends its line, clears the caption bit and
							// SaveCaption, and sets IgnoreText again for the table body.
							if (!TerminatePrevLine(html, true))
								return 1;
				            if (html.GroupLevel > 0)
				              html.GroupLevel--;

							hc.ResetUintFlag(ref html.flags, 2);

							GetTablePtr(html).SaveCaption = false;
							html.IgnoreText = true;
						}
					} //6
                }
                else if (OurCmp( html.CurWord, "center"))
				{
					{ //Center processing.
						if (html.GroupBegin)
						{
							// The center begin ends the open line and asks for centering (bit 1)
							// through html.SetParaFlags. The group is marked InCenterTag, which
							// headings read.
							if (!TerminatePrevLine(html, true))
								return 1;

		                    html.SetParaFlags |= 1;

		                    group[ControlGroup].InCenterTag = true;
						}
						else
						{ //2
							if (!TerminatePrevLine(html, true))
								return 1;

	                   		// The center end ends the line and requests a reset of bit 1. When the
	                   		// paragraph has ended, bit 1 is also removed from the group and from
	                   		// SetParaFlags.
	                   		html.ResetParaFlags |= 1;

                          if (html.GroupLevel > 0)
                            html.GroupLevel--;

							ControlGroup = html.GroupLevel;

							if (html.ParaEnded)
							{
								group [ControlGroup].ParaFlags =
									hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 1);
								html.SetParaFlags =
									hc.ResetUintFlag(ref html.SetParaFlags, 1);
							}
						}
					} //Center processing
					
                }
                else if (OurCmp( html.CurWord, "pre"))
				{
					// pre ends the open line on both its begin and its end. InPreFormat follows
					// the begin flag, so it is true only between them.
					if (!TerminatePrevLine(html, true))
						return 1;

					group [ControlGroup].InPreFormat = html.GroupBegin;

					if (html.GroupBegin)
					{
						// Indents are ignored in preformatted text unless word-wrap is break-word.
						bool bWordWrap = false;
						string propValue = "";
						// Font 12 is the pre font. When the group's face is not installed, the
						// face of HtsFont[12] is used.
						group[ControlGroup].font = 12;

						if (!tern.TerIsAvailableFont(group[ControlGroup].FontFace))
						  group[ControlGroup].FontFace = e.HtsFont[12].typeface;

                        if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg) &&
                            ExtractSpanStyleAttrib(szArg, "word-wrap", out propValue) &&
                            strcmpi(propValue, "break-word") == 0)
                        {

                            bWordWrap = true;
                        }
                        
                        // ParaFlags1 bit 16 is set unless the style asks for word-wrap:break-word.
                        // The misc value becomes 4.
                        if (!bWordWrap)
                        group[ControlGroup].ParaFlags1 |= 16;
						SetFlagMisc(ref group [ControlGroup].AuxFlags, 4);

						// If the tag says pre, honor it and use a fixed font.
						ReadFontStyles2(html, true);
					}
					else if (html.GroupEnd)
					{
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
					}
				}
                else if ((OurCmp( html.CurWord, "hr") || OurCmp(html.CurWord, "hr/")) && html.GroupBegin)
				{
						#region Handle hr tag

						// RuleWidth is a percentage when positive and a negated width in twips
						// when negative. Align starts at 1, the center value.
						int RuleWidth = 100, /* default is 100% */ RuleHeight = 0, Align = 1;
						System.Drawing.Color RuleColor = SELVELOR.tc.CLR_BLACK;
						bool bGenerateRule = true; // default

						pGroup = group [ControlGroup];

						// When bit 64 of TerSetFlags6(true, 0) is set, the rule is simulated with
						// paragraph properties instead of a rule object.
						if (True (tern.TerSetFlags6(true, 0) & 64))
							bGenerateRule = false;

						// Only close the prior paragraph if it is not empty.
						if (!html.ParaEnded)
						{
							// While the previous line is ended, the simulated rule temporarily
							// adds StyPropUsed bit 2097152 and a SpaceAfter of 120. StyPropUsed is
							// restored afterwards.
							uint OldFlags = pGroup.StyPropUsed;
							if (!bGenerateRule)
							{
								pGroup.StyPropUsed |= 2097152;
								pGroup.SpaceAfter = 120;
							}
							if (!TerminatePrevLine(html, true))
								return 1;
							pGroup.StyPropUsed = OldFlags;
						}

						// size is converted to twips. Without it the height is 0.
						if (ExtractHtmlAttrib(html.CtrlArgs, "size", out e.TempString))
						  RuleHeight = SizeToTwips(e.TempString, true, false, ref IsPCT);
						else
						  RuleHeight = 0;

		                if (ExtractHtmlAttrib(html.CtrlArgs, "width", out e.TempString))
		                {
		                  SELVELOR.tc.StrTerField tempTerFields;

		                  n = e.TempString.Length;

		                  tern.GetTerFields(out tempTerFields);
		                  if (n > 0 && e.TempString[n-1] == '%')
		                  {
		                    // A width like "50%" becomes 50, and values are clamped to 0..100. A
		                    // width without % is converted to twips and stored negated, so "200"
		                    // gives minus its twip value.
		                    e.TempString = e.TempString.Substring(0, n - 1);
		                    RuleWidth = ToInt(e.TempString);
		                    if (RuleWidth < 0)
		                      RuleWidth = 0;
		                    if (RuleWidth > 100)
		                      RuleWidth = 100;
		                  }
		                  else
		                  {
		                    RuleWidth = SizeToTwips(e.TempString, false, false, ref IsPCT);
		                    ScrToTwipsX(tempTerFields.TerWinRect.Width);
		                    // We need a width, not a scale factor, so always return negative value.
		                    if (RuleWidth < 0)
		                      RuleWidth = 0;

		                    RuleWidth = -RuleWidth;
		                  }
		                }

		                if (ExtractHtmlAttrib(html.CtrlArgs, "align", out e.TempString))
						{
				          // Only left (1024) and right (2) change Align. center and any other
				          // value keep 1.
				          if (OurCmp(e.TempString, "left"))
				            Align = 1024;
				          else if (OurCmp(e.TempString, "right"))
				            Align = 2;
						}

		                if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
						{
				          // Inline height and width replace the attributes. An inline width is
				          // always stored as a negative twip value.
				          if (ExtractSpanStyleAttrib(szArg, "height", out szValue))
				            RuleHeight = SizeToTwips(szValue, true, true, ref IsPCT);

				          if (ExtractSpanStyleAttrib(szArg, "width", out szValue))
				            RuleWidth = -SizeToTwips(szValue, true, true, ref IsPCT);

				          // background-color, background and color are read in that order and each
				          // replaces the last. So color wins, and each also sets the paragraph
				          // background and border color.
				          if (ExtractSpanStyleAttrib(szArg, "background-color", out szValue) &&
				              strcmpi(szValue, "transparent") != 0)
				          {
				            RuleColor = pGroup.ParaBkColor = pGroup.ParaBorderColor = ExtractColor(szValue);
				          }

                      if (ExtractSpanStyleAttrib(szArg, "background", out szValue) &&
                          szValue.IndexOf("transparent") < 0 && szValue.IndexOf("url") < 0)
		              {
				        RuleColor = pGroup.ParaBkColor = pGroup.ParaBorderColor = ExtractColor(szValue);
				      }
				          
				          if (ExtractSpanStyleAttrib(szArg, "color", out szValue) &&
                              strcmpi(szValue, "transparent") != 0 && szValue.IndexOf( "url") < 0)
						  {
				            RuleColor = pGroup.ParaBkColor = pGroup.ParaBorderColor = ExtractColor(szValue);
				          }
				        }

						if (bGenerateRule)
						{ //Start creating a rule.
	                      // A rule object is created for the hr. TblId is the current table cell,
	                      // if any.
	                      int HtsObjectFlags, nId, TblId;

	                      HtsObjectFlags = nId = TblId = 0;

	                      // The sign is flipped for TerCreateHtmlRule: 50% arrives as -50, and an
	                      // absolute width arrives as a positive twip value.
	                      RuleWidth = -RuleWidth;

	                      if (html.InTable)
	                        TblId = html.table [html.TableLevel].CellId;

	                      // Inside a table cell the rule gets 16777216, the same bit a framed div
	                      // uses inside tables.
	                      if (TblId > 0)
	                        HtsObjectFlags |= 16777216;

		                  // Rule flags get 8 when centered (Align 1) and 4 when right-aligned
		                  // (Align 2). Left gets neither.
		                  if (True (Align & 1))
		                    HtsObjectFlags |= 8;
		                  else if (True (Align & 2))
		                    HtsObjectFlags |= 4;

				          nId = tern.TerCreateHtmlRule(0, RuleWidth, RuleHeight, RuleColor, HtsObjectFlags);
				          // Paragraph bits 395267 are cleared and the paragraph colors go back to
				          // white so the rule's paragraph carries no formatting of its own.
				          hc.ResetUintFlag(ref pGroup.ParaFlags, 395267);

		                  pGroup.ParaBkColor = pGroup.ParaBorderColor = hc.CLR_WHITE; // Transparent

				          pGroup.OverrideFontId = nId; // pass the rule id via style props

				          html.OutBuf = html.OutBuf + '\u0018';
				          html.OutBufLen++;

				          if (!SendHtmlText(html))
					          return 1;

				          pGroup.OverrideFontId = 0;
						} //Creating HR object..
						else
						{
						  // Simulate hr with paragraph properties.
						  SetRuleParam (RuleWidth, RuleHeight, Align, ref pGroup.LeftIndent, ref pGroup.RightIndent,
						                                         ref pGroup.FirstIndent, ref pGroup.SpaceBefore, ref pGroup.SpaceAfter,
						                                         ref pGroup.SpaceBetween, ref pGroup.shading, ref pGroup.ParaFlags);

						  // With a border color other than black, the simulated rule gets no
						  // shading and no border spacing.
						  if (pGroup.ParaBorderColor != SELVELOR.tc.CLR_BLACK)
						  {
						    pGroup.shading = 0;
						    pGroup.ParaBorderSpace = 0;
						  }

						  // Misc value 3 marks the simulated rule. Its bit 1 also keeps indents at
						  // a following p.
						  SetFlagMisc (ref group [ControlGroup].AuxFlags, 3);
						  pGroup.ParaAux1Id = 0;

						  // ParaAux1Id packs the width into its low part and the alignment above
						  // bit 16. Example: 50% centered gives 50 | (1 << 16) = 65586. A negative
						  // twip width is stored as TwipsToScrX of its size. Left alignment (1024)
						  // adds nothing.
						  if (RuleWidth >= 0)
						    pGroup.ParaAux1Id |= RuleWidth;
						  else
						    pGroup.ParaAux1Id |= TwipsToScrX (-RuleWidth);

                            switch (Align)
                            {
                                case 1:
                                case 2:
                                    pGroup.ParaAux1Id |= Align << 16;
                                    break;

                                default:
                                    break;
                            }
						} // end hr handling

                      // Both kinds of rule end with a ParaChar that is sent at once. The level is
                      // then dropped and the container's after-object flags are cleared.
                      html.OutBuf = html.OutBuf + e.ParaChar;
                      html.OutBufLen++;

                      if (!SendHtmlText(html))
                        return 1;
				      if (html.GroupLevel > 0)
				        html.GroupLevel--;

		              OuterGroup = GetOuterGroup(html, html.GroupLevel);
		              group [OuterGroup].TextAftObject =
		                      group [OuterGroup].ParaAftObject = false;

						#endregion
                }
                else if (OurCmp( html.CurWord, "h1") || OurCmp( html.CurWord, "h2") || OurCmp( html.CurWord, "h3") ||
				         OurCmp( html.CurWord, "h4") || OurCmp( html.CurWord, "h5") || OurCmp( html.CurWord, "h6") || 
				         OurCmp( html.CurWord, "h7"))
				{
					int ss, pb;

					// The heading level is the digit after h: h3 gives 3. The clamp to 0..7 keeps
					// the value in range for SetFlagHdr.
					ss = html.CurWord[1] - '0';
					if (ss <= 0) ss = 0;
					if (ss > 7) ss = 7;
						
					// Close the prior paragraph before the font selection below.
					if (!TerminatePrevLine(html, true))
						return 1;

					// The heading ends the previous line, then starts with no character style and
					// only the alignment bits of ParaFlags (3075).
					hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 65776);
					group [ControlGroup].style = 0;

					pb = 3075;
	                pGroup = group [ControlGroup];
	                pGroup.ParaFlags &= pb;
	                // Inside a center tag the heading is forced to center (1).
	                if (group [ControlGroup].InCenterTag)
	                {
	                  group [ControlGroup].ParaFlags =
	                          hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
		              pGroup = group [ControlGroup];
	                  pGroup.ParaFlags |= 1;
	                }

					SetStyleInfo(html, ControlGroup);

					// SetFlagHdr records the heading level in AuxFlags on both begin and end. The
					// end then clears the alignment.
					SetFlagHdr(ref group [ControlGroup].AuxFlags, ss);

					if (html.GroupBegin)
					{
						// Heading levels 1 to 7 select fonts 1 to 7.
						switch (ss)
						{
							case 1: group [ControlGroup].font = 1; break;
							case 2: group [ControlGroup].font = 2; break;
							case 3: group [ControlGroup].font = 3; break;
							case 4: group [ControlGroup].font = 4; break;
							case 5: group [ControlGroup].font = 5; break;
							case 6: group [ControlGroup].font = 6; break;
							case 7: group [ControlGroup].font = 7; break;
						}

				        // ALIGN first clears the alignment bits and sets right 2, center or middle
				        // 1, justify 2048, or left 1024.
				        if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out e.TempString))
				        {
				            ControlGroup = html.GroupLevel;
				            group [ControlGroup].ParaFlags =
				                    hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
				            if (OurCmp(e.TempString, "right"))
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2;
				            }
				            else if (OurCmp(e.TempString, "center"))
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1;
				            }
				            else if (OurCmp(e.TempString, "middle"))
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1;
				            }
				            else if (OurCmp(e.TempString, "justify"))
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2048;
				            }
				            else
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1024;
				            }
				        }

				        // STYLE must take precedence over ALIGN.

				        if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
				        {
							// The style's margins are read into the group indents. text-align is
							// ORed on top of any ALIGN bits.
							ExtractHtmlIndent(html, szArg, ref group [ControlGroup].LeftIndent, ref group [ControlGroup].RightIndent,
									ref group [ControlGroup].FirstIndent, ref nSpanIndent);

				    if (ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
				    {
				        if (OurCmp(e.TempString, "right"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2;
				        }
				        else if (OurCmp(e.TempString, "center"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1;
				        }
				        else if (OurCmp(e.TempString, "justify"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2048;
				            }
				            else
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1024;
				            }
				    }
				  }

				  ReadFontStyles(html);

				} //we have an begin group
						else
						{
				            // The heading end gives back its level and clears the alignment bits
				            // of the level it returns to.
				            if (html.GroupLevel > 0)
				              html.GroupLevel--;
				          ControlGroup = html.GroupLevel;
				  group [ControlGroup].ParaFlags =
				          hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
				        }
				}
                else if (OurCmp( html.CurWord, "a"))
				{
					if (html.GroupBegin)
					{
						// The text formatter gets out of sync if we do not finish the line first.
						if (!SendHtmlText(html))
							return 1;

			            if (group[ControlGroup].InAnchor)
			            {
			              if (!html.AnchorTextFound)
			              {
			                html.OutBuf = html.OutBuf + '\u001C';
			                html.OutBufLen++;

			                if (!SendHtmlText(html))
			                  return 1;
                  }

		          if (html.EleLevel[0] > 0)
		            html.EleLevel[0]--;
		          if (html.GroupLevel > 0)
		            html.GroupLevel--;
		          ControlGroup = html.GroupLevel;
                        }

		      // An HREF is passed through XlateHexChars unless bit 4194304 of e.HtsFlags is set,
		      // then given to the link event.
		      bool bUrl = ExtractHtmlAttrib(html.CtrlArgs, ("HREF"), out e.TempString);

		      if (bUrl)
		      {
		        if (!True(e.HtsFlags & 4194304))
		          XlateHexChars(ref e.TempString);

		        e.FireLinkUrl(e.TempString);
		      }

		      ReadFontStyles(html);
		      // Field 14 with the raw tag arguments wraps the anchor text. "&amp;" is turned back
		      // into "&".
		      html.FieldId = 14;
		      // The whole raw attribute text becomes the code of field 14 that wraps the anchor
		      // text. An href of "a?x=1&amp;y=2" is stored with "&" in its place.
		      html.FieldCode = html.CtrlArgs;
		      html.FieldCode = html.FieldCode.Replace ("&amp;", "&");

		      // Only an anchor with HREF gets the link color, style bit 16384 plus e.LinkStyle,
		      // and InLinkAnchor. Every anchor gets InAnchor.
		      if (bUrl)
		      {
		        group[ControlGroup].TextColor = e.LinkColor;
		        pGroup = group[ControlGroup];
		        pGroup.style |= 16384 | e.LinkStyle;
                group[ControlGroup].InLinkAnchor = true;
            }
            group[ControlGroup].InAnchor = true;
            // AnchorTextFound starts false, and EleLevel[0] counts open anchors so the end tag
            // knows one is open.
            html.AnchorTextFound = false;
            html.EleLevel[0]++;
          }

        if (html.GroupEnd && html.EleLevel[0] > 0 && html.GroupLevel > 0)
        {
          if (!html.AnchorTextFound)
          {
            html.OutBuf = string.Concat(html.OutBuf, '\u001C');
            html.OutBufLen++;

            if (!SendHtmlText(html))
              return 1;
          }

          // The level is lowered only when CanDescend allows it, while the count and field are
          // cleared regardless.
          if (CanDescend(html))
					html.GroupLevel--;
					html.EleLevel[0]--;
					html.FieldId = 0;
					html.FieldCode = "";
		}
				}
                else if (OurCmp( html.CurWord, "ssfield"))
				{
					if (html.GroupBegin)
					{
			      // Text is flushed before and after ssfield, so only the text between them
			      // belongs to the field.
			      if (!SendHtmlText(html))
			        return	1;

						html.FieldId = 0; html.FieldCode = "";

						if (ExtractHtmlAttrib (html.CtrlArgs, "name", out e.TempString))
						{
							// name="PageNo" selects field 1 and "PageCount" field 5. Any other
							// name leaves FieldId 0, and then code is not read.
							if (strcmpi (e.TempString, "PageNo") == 0)
								html.FieldId = 1;
							else if (strcmpi (e.TempString, "PageCount") == 0)
								html.FieldId = 5;
						}

						if (html.FieldId > 0 && ExtractHtmlAttrib (html.CtrlArgs, "code", out e.TempString))
							html.FieldCode = e.TempString;
					}
					else
					{
						if (!SendHtmlText(html))
							return	1;

						html.FieldId = 0; html.FieldCode = "";
					}
				}
                else if (OurCmp( html.CurWord, "font"))
				{ // Change or restore the font based on <FONT> commands

					{ //9
							pGroup = new hc.ClsHtmlGroup ();
							pGroup.StyColor = SELVELOR.tc.CLR_BLACK;

							// All changes of the font tag go to the group of the current level.
							pGroup = group [html.GroupLevel];

				if (html.GroupBegin)
					{
						// Push the font stack to restore the correct value later.
						PushFontStack(html);
						SetStyleInfo(html, html.GroupLevel);

						// A color attribute wins. Otherwise a style sheet color (StyPropUsed bit
						// 256) is used.
						if (ExtractHtmlAttrib(html.CtrlArgs, "color", out e.TempString))
						  pGroup.TextColor = ExtractColor(e.TempString);
						else
						{
				            if (True(pGroup.StyPropUsed & 256))
				              pGroup.TextColor = pGroup.StyColor;
				        }
						
						if (ExtractHtmlAttrib(html.CtrlArgs, "face", out e.TempString))
						{
                              bool WasFontAvailable = true;
                              // Only the first face in a list is used: "Arial, Helvetica" gives
                              // "Arial". Inside pre (font 12), a face that is not installed leaves
                              // the face unchanged.
                              int nLen = e.TempString.IndexOf(",");

                              if (nLen > 0)
						      {
						      		e.TempString = e.TempString.Substring(0, nLen);
						      }

                              // Do not change the font face inside a pre tag if the new font is not available.
						      if (group[ControlGroup].font == 12 && !tern.TerIsAvailableFont(e.TempString))
			                    WasFontAvailable = false;

                              if (WasFontAvailable)
						        pGroup.FontFace = e.TempString;
						}

						if (ExtractHtmlAttrib(html.CtrlArgs, "size", out e.TempString))
						{
						   // A signed size is added to BaseFontSize: base 3 with "+2" gives 5, and
						   // base 3 with "-5" gives -2, raised to 1. An unsigned size is stored as
						   // 100 plus the number: "3" gives 103, and "0" or less gives 101.
						   if (e.TempString.Length > 0 && (e.TempString[0] == '-' || e.TempString[0] == '+'))
						   {
						      int tmpInt = ToInt(e.TempString.Substring(1));
						      if (e.TempString[0] == '-')
						      {
						         tmpInt = -tmpInt;
						      }
						      pGroup.FontSize = e.BaseFontSize + tmpInt;
						      if (pGroup.FontSize < 1 && Math.Abs(tmpInt) > 0)
						      {
						         pGroup.FontSize = 1;
						      }
						   }
						   else
						   {
						      pGroup.FontSize = 100 + ToInt(e.TempString);
						      if (pGroup.FontSize <= 100)
						      {
						         pGroup.FontSize = 101;
						      }
						   }
						   // PointSize is zeroed whenever a size is given.
						   pGroup.PointSize = 0;
						}
						ReadFontStyles(html);
					}
					else
					{
						// The font end restores the pushed font, and lowers the level only when
						// CanDescend allows it.
						PopFontStack(html); // restore
				            if (html.GroupLevel > 0 && CanDescend(html))
					            html.GroupLevel--;
					}

					}
					//9 Change font handling.
                }
                else if (OurCmp( html.CurWord, "span"))
				{
					pGroup = new hc.ClsHtmlGroup ();
					pGroup.StyColor = SELVELOR.tc.CLR_BLACK;
					pGroup.StyBkColor = SELVELOR.tc.CLR_WHITE;

					pGroup = group [html.GroupLevel];

				if (html.GroupBegin)
					{
						int Height;

						/*
						 * If a height is set, it becomes the line height of the prior paragraph,
						 * since the span comes after the prior p tag.
						 */

						Height = 0;
						if (ExtractHtmlAttrib (html.CtrlArgs, "style", out szArg) &&
							ExtractSpanStyleAttrib (szArg, "height", out szValue))
						{
								// A span height is given to the enclosing level as its ParaHeight,
								// because the span follows the prior paragraph. It needs a level
								// above 0.
								Height = SizeToTwips(szValue, true, true, ref IsPCT);
						}
						if (Height > 0 && ControlGroup > 0)
						{
							group [ControlGroup - 1].ParaHeight = Height;
						}

				        // dir="rtl" sets CharFlow 2 and "ltr" 1. Without dir it is 0; another
				        // value leaves it unchanged.
				        if (ExtractHtmlAttrib(html.CtrlArgs, "dir", out e.TempString))
				        {
				            if (OurCmp(e.TempString, "rtl"))
				            {
				                group [ControlGroup].CharFlow = 2;
				            }
				            else if (OurCmp(e.TempString, "ltr"))
				            {
				                group [ControlGroup].CharFlow = 1;
				            }
				        }
				        else
				        {
				            group [ControlGroup].CharFlow = 0;
				        }

						// Like font, span saves the font first, applies style sheet and inline
						// styles, and restores the font at its end.
						PushFontStack(html);
						SetStyleInfo(html, html.GroupLevel);

						ReadFontStyles(html);
					}
					else
					{
						PopFontStack(html); // restore
				            if (html.GroupLevel > 0 && CanDescend(html))
					            html.GroupLevel--;
					}
                }
                else if (!OurCmp(html.CurWord, "form") || e.InRtfToHtml)
                {
                    hc.ClsField pStrField;

                    // In RTF-to-HTML mode a form tag also comes here and, matching no branch,
                    // falls to the unknown-tag case. Otherwise form tags are handled by the last
                    // branch.
                    if (OurCmp(html.CurWord, "input") && html.GroupBegin)
                    {
                        // A field outside any form is attached to the default form from
                        // OpenDefaultForm.
                        if (html.CurForm < 0)
                            OpenDefaultForm(html);

                        // ExpandFields is called when the field table is full. The field is
                        // written only if TotalFields is still below MaxFields afterwards.
                        if (e.TotalFields >= e.MaxFields)
                            ExpandFields();

                        pStrField = e.InField [e.TotalFields];

                        if (e.TotalFields < e.MaxFields)
                        {
                            hc.ClsForm pStrForm;

                            html.CurField = e.TotalFields;
                            e.TotalFields++;
                            // Each field gets the next free slot, a control id from e.NextFieldId
                            // and its position within its form (FieldNo), and the form's field
                            // count grows by one.
                            pStrField = e.InField [html.CurField] = new hc.ClsField ().init();
                            pStrField.FormId = html.CurForm;
                            pStrField.CtlId = e.NextFieldId;
                            pStrField.FieldNo = e.form [html.CurForm].FieldCount;
                            pStrForm = e.form [html.CurForm];
                            pStrForm.FieldCount++;
                            e.NextFieldId++;

                            // Input types map TEXT to 0, CHECKBOX to 5, RADIO to 1, BUTTON and
                            // SUBMIT to 2, RESET to 3, HIDDEN to 6, PASSWORD to 7 and IMAGE to 8.
                            // Any other value keeps the type from init.
                            if (ExtractHtmlAttrib(html.CtrlArgs, "TYPE", out e.TempString))
                            {
                                if (OurCmp(e.TempString, "TEXT"))
                                    pStrField.type = 0;
                                else if (OurCmp(e.TempString, "CHECKBOX"))
                                    pStrField.type = 5;
                                else if (OurCmp(e.TempString, "RADIO"))
                                    pStrField.type = 1;
                                else if (OurCmp(e.TempString, "BUTTON"))
                                    pStrField.type = 2;
                                else if (OurCmp(e.TempString, "SUBMIT"))
                                    pStrField.type = 2;
                                else if (OurCmp(e.TempString, "RESET"))
                                    pStrField.type = 3;
                                else if (OurCmp(e.TempString, "HIDDEN"))
                                    pStrField.type = 6;
                                else if (OurCmp(e.TempString, "PASSWORD"))
                                    pStrField.type = 7;
                                else if (OurCmp(e.TempString, "IMAGE"))
                                    pStrField.type = 8;
                            }

                            if (ExtractHtmlAttrib(html.CtrlArgs, "NAME", out e.TempString))
                                pStrField.name = e.TempString;

                            if (ExtractHtmlAttrib(html.CtrlArgs, "VALUE", out e.TempString))
                            {
                                szValue = e.TempString;
                                // VALUE is passed through XlateInputValue before it becomes the
                                // field data.
                                XlateInputValue(html, ref szValue);
                                pStrField.pData = szValue;
                            }

                            // SIZE defaults to 40 and MAXLENGTH to 0.
                            if (ExtractHtmlAttrib(html.CtrlArgs, "SIZE", out e.TempString))
                                pStrField.size = ToInt(e.TempString);
                            else
                                pStrField.size = 40;

                            if (ExtractHtmlAttrib(html.CtrlArgs, "MAXLENGTH", out e.TempString))
                                pStrField.MaxLength = ToInt(e.TempString);
                            else
                                pStrField.MaxLength = 0;

                            // CHECKED counts unless its value is "no" or "false". A bare CHECKED
                            // counts too.
                            if (ExtractHtmlAttrib(html.CtrlArgs, "CHECKED", out e.TempString) &&
                                strcmpi(e.TempString, "no") != 0 && strcmpi(e.TempString, "false") != 0)
                                pStrField.iData = 1;

                            if (ExtractHtmlAttrib(html.CtrlArgs, "ONCLICK", out e.TempString))
                                pStrField.OnClick = e.TempString;

                            if (ExtractHtmlAttrib(html.CtrlArgs, "ONCHANGE", out e.TempString))
                                pStrField.OnChange = e.TempString;

                            // A hidden field (type 6) neither flushes text nor clears ParaEnded,
                            // so it adds nothing to the visible line.
                            if (pStrField.type != 6 && !SendHtmlText(html))
                                return 1;

                            // The field's alignment comes only from an inline text-align. Without
                            // one the group keeps no alignment bits.
                            hc.ResetUintFlag(ref group [ControlGroup].ParaFlags, 3075);
                            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg) &&
                                ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
                            {
                                if (OurCmp(e.TempString, "right"))
                                    group [ControlGroup].ParaFlags |= 2;
                                else if (OurCmp(e.TempString, "center"))
                                    group [ControlGroup].ParaFlags |= 1;
                                else if (OurCmp(e.TempString, "justify"))
                                    group [ControlGroup].ParaFlags |= 2048;
                                else
                                    group [ControlGroup].ParaFlags |= 1024;
                            }

                            // ImportHtmlData kind 6 inserts the field, and a failure ends the call
                            // with 2. CurField goes back to -1 once the field is done.
                            if (!ImportHtmlData(6, group [ControlGroup], group [ControlGroup], null))
                                return 2;

                            if (pStrField.type != 6)
                                html.ParaEnded = false;

                            html.CurField = -1;
                        }

                        // A field in the default form sets CurForm back to -1, so OpenDefaultForm
                        // looks the default form up again for the next field.
                        if (e.form [html.CurForm].IsDefForm)
                            html.CurForm = -1;

                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                    }
                    else if (OurCmp(html.CurWord, "textarea") && !e.InRtfToHtml)
                    {
                        if (html.GroupBegin)
                        {
                            // InnerObjectLevel marks the level where the textarea starts.
                            group [ControlGroup].InnerObjectLevel = ControlGroup;

                            if (!SendHtmlText(html))
                                return 1;

                            if (html.CurForm < 0)
                                OpenDefaultForm(html);

                            if (e.TotalFields >= e.MaxFields)
                                ExpandFields();

                            pStrField = e.InField [e.TotalFields];

                            if (e.TotalFields < e.MaxFields)
                            {
                                html.CurField = e.TotalFields;
                                e.TotalFields++;
                                pStrField = e.InField [html.CurField] = new hc.ClsField ().init();
                                pStrField.FormId = html.CurForm;
                                pStrField.CtlId = e.NextFieldId;
                                pStrField.type = 4;
                                e.NextFieldId++;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "NAME", out e.TempString))
                                    pStrField.name = e.TempString;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "ROWS", out e.TempString))
                                    pStrField.rows = ToInt(e.TempString);
                                else
                                    pStrField.rows = 3;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "COLS", out e.TempString))
                                    pStrField.cols = ToInt(e.TempString);
                                else
                                    pStrField.cols = 40;

                                // MaxLength is rows × cols + 1, so the defaults of 3 rows and 40
                                // cols give 121.
                                pStrField.MaxLength = pStrField.rows * pStrField.cols + 1;
                                pStrField.pData = "";

                                if (ExtractHtmlAttrib(html.CtrlArgs, "ONCLICK", out e.TempString))
                                    pStrField.OnClick = e.TempString;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "ONCHANGE", out e.TempString))
                                    pStrField.OnChange = e.TempString;
                            }

                            // The text area contents are collected in a new group.
                            group [ControlGroup].CopyCtrlArgs = html.CtrlArgs;
                            // The attributes are saved on the current group, and a new group
                            // collects the textarea text. group is read again from html.group so
                            // it follows the push.
                            PushHtmlGroup(html);
                            group = html.group;
                            group [html.GroupLevel].InnerObjectLevel = html.GroupLevel;
                        }
                        else
                        {
                            if (html.CurForm >= 0)
                            {
                                if (!SendHtmlText(html))
                                    return 1;

                                if (html.GroupLevel > 0)
                                    html.GroupLevel--;
                                ControlGroup = html.GroupLevel;

                                // At the textarea end the level drops back to the textarea's
                                // group, whose saved attributes are restored into CtrlArgs before
                                // ImportHtmlData. AdjustTextBoxHeight then sizes the box.
                                html.CtrlArgs = group [ControlGroup].CopyCtrlArgs;
                                if (!ImportHtmlData(6, group [ControlGroup], group [ControlGroup], null))
                                    return 2;

                                AdjustTextBoxHeight(html, e.InField [html.CurField]);
                                html.CurField = -1;
                            }

                            // The textarea end lowers the level a second time, whether or not a
                            // form was open.
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "select") && !e.InRtfToHtml)
                    {
                        // A select begin creates a type 9 field with room for 50 options (array of
                        // 51). iData starts at -1 so the first option gets index 0.
                        if (html.GroupBegin)
                        {
                            if (html.CurForm < 0)
                                OpenDefaultForm(html);

                            if (e.TotalFields >= e.MaxFields)
                                ExpandFields();

                            pStrField = e.InField [e.TotalFields];

                            if (e.TotalFields < e.MaxFields)
                            {
                                if (!SendHtmlText(html))
                                    return 1;

                                html.CurField = e.TotalFields;
                                e.TotalFields++;
                                pStrField = e.InField [html.CurField] = new hc.ClsField ().init();
                                pStrField.FormId = html.CurForm;
                                pStrField.CtlId = e.NextFieldId;
                                pStrField.type = 9;
                                pStrField.iData = -1;
                                e.NextFieldId++;
                                pStrField.pItem = new hc.ClsSelectItem [51];
                                pStrField.MaxItems = 50;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "NAME", out e.TempString))
                                    pStrField.name = e.TempString;

                                // MULTIPLE sets multiple. SIZE defaults to 5 for a multiple select
                                // and 1 otherwise.
                                if (ExtractHtmlAttrib(html.CtrlArgs, "MULTIPLE", out e.TempString))
                                    pStrField.multiple = true;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "SIZE", out e.TempString))
                                    pStrField.size = ToInt(e.TempString);
                                else if (pStrField.multiple)
                                    pStrField.size = 5;
                                else
                                    pStrField.size = 1;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "ONCLICK", out e.TempString))
                                    pStrField.OnClick = e.TempString;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "ONCHANGE", out e.TempString))
                                    pStrField.OnChange = e.TempString;
                            }
                        }
                        else
                        {
                            // The select end inserts the field with ImportHtmlData kind 6 and
                            // clears CurField.
                            if (html.CurForm >= 0)
                            {
                                if (!SendHtmlText(html))
                                    return 1;

                                if (!ImportHtmlData(6, group [ControlGroup], group [ControlGroup], null))
                                    return 2;

                                html.CurField = -1;
                            }

                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "option") && html.GroupBegin && !e.InRtfToHtml)
                    {
                        hc.ClsSelectItem pItem;

                        // An option is stored only while a form and a select field are current.
                        if (html.CurForm >= 0 && html.CurField >= 0)
                        {
                            if (e.TotalFields >= e.MaxFields)
                                ExpandFields();

                            pStrField = e.InField [html.CurField];

                            if (e.TotalFields < e.MaxFields)
                            {
			                  if (!SendHtmlText(html))
			                    return	1;

                                // iData counts the options. When it reaches MaxItems the list
                                // grows by 50: the 51st option raises MaxItems to 100 and
                                // reallocates 101 entries.
                                pStrField.iData++;
                                if (pStrField.iData >= pStrField.MaxItems)
                                {
                                    pStrField.MaxItems += 50;
                                    pStrField.pItem = ReAlloc ( pStrField.pItem, pStrField.MaxItems + 1);
                                }
                                // Each option starts with empty text. SELECTED and value are taken
                                // from its attributes.
                                pItem = pStrField.pItem [pStrField.iData] = new hc.ClsSelectItem ().init();
                                pItem.pText = "";

                                if (ExtractHtmlAttrib(html.CtrlArgs, "SELECTED", out e.TempString))
                                    pItem.selected = true;

                                if (ExtractHtmlAttrib(html.CtrlArgs, "value", out e.TempString))
                                    pItem.pValue = e.TempString;
                            }
                        }

                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                    }
                    else if (OurCmp(html.CurWord, "img") && html.GroupBegin)
                    {
                        // img is inserted with ImportHtmlData kind 5. A failure returns 2;
                        // otherwise the level drops.
                        if (!ImportHtmlData(5, group [ControlGroup], group [ControlGroup], null))
                        	return 2;
                      if (html.GroupLevel > 0)
                        html.GroupLevel--;
                    }
                    else if (OurCmp(html.CurWord, "ol") || OurCmp( html.CurWord, "ul") || OurCmp( html.CurWord, "menu") ||
                        OurCmp( html.CurWord, "dl") || OurCmp( html.CurWord, "dir"))
                    {
                        if (html.GroupBegin)
                        {
                            bool UserLeftMargin = false, UserUnordText = false, UserSpaceCount = false;
                            int UnordBltChar = 0, ListType;

                            // A list is nested when its group already has a list type above level
                            // 0.
                            bool bUlNested = ControlGroup > 0 && group[ControlGroup].ListType > 0;

	                    hc.ResetUintFlag (ref group[ControlGroup].ParaFlags, 65776);

                            bool WillClearListType = !bUlNested;

                            // A top-level list normally makes TerminatePrevLine2 clear the list
                            // type. A margin-top of zero keeps it, and ListMargin records the
                            // choice.
                            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg) && 
                                      ExtractSpanStyleAttrib(szArg, "margin-top", out szValue) &&
                                      SizeToTwips(szValue, true, true, ref UserLeftMargin) == 0)
                            {
                              WillClearListType = false;
                            }

                            group[ControlGroup].ListMargin = WillClearListType;

                            if (!TerminatePrevLine2(html, WillClearListType, true))
                              return 1;
                            SetStyleInfo(html, ControlGroup);

                            // List types: ol 1, ul 2, menu 3, dl 5, and dir 4.
                            if (OurCmp(html.CurWord, "ol"))
                                ListType = 1;
                            else if (OurCmp(html.CurWord, "ul"))
                                ListType = 2;
                            else if (OurCmp(html.CurWord, "menu"))
                                ListType = 3;
                            else if (OurCmp(html.CurWord, "dl"))
                                ListType = 5;
                            else
                                ListType = 4;

                            if (ListType == 1)
                                SetFlagListType(ref group[ControlGroup].AuxFlags, 1);
                            else if (ListType == 2)
                                SetFlagListType(ref group[ControlGroup].AuxFlags, 2);
                            else if (ListType == 3)
                                SetFlagListType(ref group[ControlGroup].AuxFlags, 3);
                            else if (ListType == 5)
                                SetFlagListType(ref group[ControlGroup].AuxFlags, 5);
                            else if (ListType == 4)
                                SetFlagListType(ref group[ControlGroup].AuxFlags, 4);

							// Ordered lists start with number type 0 and every other list with 23.
							group [ControlGroup].ListNumType = (ListType == 1) ? 0 : 23;

                            // A style sheet list style (StyProp2Used bit 8192) gives the bullet of
                            // a ul or the number type of an ol. The type attribute is then not
                            // read.
                            if (True(group [ControlGroup].StyProp2Used & 8192))
                            {
                                int htmlListType = group[ControlGroup].sty.ListType;

                                if (ListType == 2)
                                {
                                    UnordBltChar = group [ControlGroup].sty.BltChar;
                                    UserUnordText = true;
                                }
                                else if (ListType == 1)
                                {
                                	group [ControlGroup].ListNumType = htmlListType;
                                }
                            }
                            else if (ListType == 1 && ExtractHtmlAttrib(html.CtrlArgs, "type", out szValue))
                            {
                                if (szValue == ("A"))
                                {
                                  group [ControlGroup].ListNumType = 3;
                                }
                                else if (szValue == ("a"))
                                {
                                  group [ControlGroup].ListNumType = 4;
                                }
                                else if (szValue == ("I"))
                                {
                                  group [ControlGroup].ListNumType = 1;
                                }
                                else if (szValue == ("i"))
                                {
                                  group [ControlGroup].ListNumType = 2;
                                }
                            }
                            else if (ListType == 2 && ExtractHtmlAttrib(html.CtrlArgs, "type", out szValue))
                            {
                                // Html TYPE="" attribute for unordered lists.
                                UserUnordText = true;

                                // The ul type maps disc to 1, circle to 111 and square to 3. Any
                                // other value leaves the bullet to the level defaults.
                                if (strcmpi(szValue, "disc") == 0)
                                  UnordBltChar = 1;
                                else if (strcmpi(szValue, "circle") == 0)
                                  UnordBltChar = 111;
                                else if (strcmpi(szValue, "square") == 0)
                                  UnordBltChar = 3;
                                else
                                  UserUnordText = false; //Unknown or unset type
                            }


                            group [ControlGroup].ListStart = 1; // reset
                            // start sets the first number of an ol. Every list otherwise starts at
                            // 1.
                            if (ListType == 1 && ExtractHtmlAttrib(html.CtrlArgs, "start", out szValue))
                            {
                                group [ControlGroup].ListStart = ToInt(szValue);
                            }

                            // Bullet color, size, style and face start from the group's font. A
                            // style sheet face or point size (StyPropUsed bits 128 and 64)
                            // overrides them.
                            html.BltColor = group [ControlGroup].TextColor;
                            html.BltSize = SizeToPointSize(group[ControlGroup].FontSize,
                                  group[ControlGroup].PointSize, 0);
                            html.BltStyle = group[ControlGroup].style;

                            html.BltFontFace = group [ControlGroup].FontFace;

                            if (True(group[ControlGroup].StyPropUsed & 128))
                                html.BltFontFace = group[ControlGroup].FontFace;
                            if (True(group[ControlGroup].StyPropUsed & 64))
                                html.BltSize = group[ControlGroup].PointSize;
                            if (True(group[ControlGroup].StyPropUsed & 256))
                                group[ControlGroup].BulletColor = group[ControlGroup].StyColor;

                            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
                            {
				              if (ExtractSpanStyleAttrib (szArg, "list-style-type", out e.TempString))
				              {
				                // For ol, list-style-type maps lower-roman to 2, upper-roman to 1,
				                // lower-alpha and lower-latin to 4, upper-alpha and upper-latin to
				                // 3, decimal-leading-zero to 22, none to 255 and anything else to
				                // 0.
				                switch (ListType)
				                {
				                  case 1:

				                    if (strcmpi(e.TempString, "lower-roman") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 2;
				                    }
				                    else if (strcmpi(e.TempString, "upper-roman") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 1;
				                    }
				                    else if (strcmpi(e.TempString, "lower-alpha") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 4;
				                    }
				                    else if (strcmpi(e.TempString, "upper-alpha") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 3;
				                    }
				                    else if (strcmpi(e.TempString, "lower-latin") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 4;
				                    }
				                    else if (strcmpi(e.TempString, "upper-latin") == 0)
				                    {
				                      group [ControlGroup].ListNumType = 3;
				                    }
				                    else if (strcmpi(e.TempString, "decimal-leading-zero") == 0)
				                    {
                                      group[ControlGroup].ListNumType = 22;
                                    }
                                    else if (strcmpi(e.TempString, "none") == 0)
                                    {
                                      group[ControlGroup].ListNumType = 255;
                                    }
                                    else
                                    {
                                      group[ControlGroup].ListNumType = 0;
                                    }

                                    break;

                                    case 2:

                                        // For ul, only square gives 3. disc, circle and every
                                        // other value give 1, and the bullet is then treated as
                                        // user-chosen.
                                        if (strcmpi(e.TempString, "disc") == 0)
                                        {
                                          UnordBltChar = 1;
                                        }
                                        else if (strcmpi(e.TempString, "circle") == 0)
                                        {
                                          UnordBltChar = 1; // round bullets not supported.
                                        }
                                        else if (strcmpi(e.TempString, "square") == 0)
                                        {
                                          UnordBltChar = 3;
                                        }
                                        else
                                        {
                                          UnordBltChar = 1;
                                        }

                                        UserUnordText = true;

                                        break;

                                    default:
                                        break;
                                }
                              }

                                // A text-indent in the list style makes ExtractHtmlIndent set the
                                // list's own indents, and the automatic list indent below is
                                // skipped.
                                if (ExtractSpanStyleAttrib(szArg, "text-indent", out e.TempString))
                                {
                                    ExtractHtmlIndent (html, szArg, ref group [ControlGroup].LeftIndent,
                                            ref group [ControlGroup].RightIndent,
                                            ref group [ControlGroup].FirstIndent, ref nSpanIndent);

                                    // These values were set by the user.
                                    UserSpaceCount = true;
                                }

				    if (ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
				    {
				        if (OurCmp(e.TempString, "right"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2;
				        }
				        else if (OurCmp(e.TempString, "center"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1;
				        }
				        else if (OurCmp(e.TempString, "justify"))
				        {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 2048;
				            }
				            else
				            {
				                pGroup = group [ControlGroup];
				                pGroup.ParaFlags |= 1024;
				            }
				    }

				                // For a nested list, honor the font face, size and text color.
                                if (ExtractSpanStyleAttrib(szArg, "font-family", out e.TempString))
                                    html.BltFontFace = e.TempString;

								// Stay in points
						        if (ExtractSpanStyleAttrib(szArg, "font-size", out e.TempString))
						        {
						          // Only a font-size in points is used for the bullet: "12pt"
						          // gives 12, while "1.2em" is ignored.
						          int stnLen = e.TempString.Length;
						          if (stnLen >= 2 && OurCmp (e.TempString.Substring(stnLen - 2), "pt"))
						          {
						            e.TempString = e.TempString.Substring(0, stnLen - 2);
						            html.BltSize = ToInt (e.TempString);
						          }
						        }

                                // Bullet style bits: italic 4, bold 2, underline 1, the same bits
                                // SetCharStyle uses for i, b and u.
                                if (ExtractSpanStyleAttrib(szArg, "font-style", out e.TempString) && OurCmp(e.TempString, "italic"))
                                      html.BltStyle |= 4;

                                if (ExtractSpanStyleAttrib(szArg, "font-weight", out e.TempString) && OurCmp(e.TempString, "bold"))
                                      html.BltStyle |= 2;

                                if (ExtractSpanStyleAttrib(szArg, "font-decoration", out e.TempString) && OurCmp(e.TempString, "underline"))
                                      html.BltStyle |= 1;

                                if (ExtractSpanStyleAttrib(szArg, "color", out e.TempString))
                                {
                                    group[ControlGroup].BulletColor = ExtractColor(e.TempString);
                                }
                            }

                            group [ControlGroup].ListType = ListType;
                            // ListCounter starts at 1 and grows with each li, dt and dd.
                            // ListGroupIndex records the level of the list tag.
                            group [ControlGroup].ListCounter = 1;
                            group [ControlGroup].ListGroupIndex = html.GroupLevel;

				            // menu uses font 10, dir font 11, and the other lists font 0.
				            if (ListType == 3)
		                      group [ControlGroup].font = 10;
				            else if (ListType == 4)
		                      group [ControlGroup].font = 11;
		                    else
		                      group [ControlGroup].font = 0;

                            // Each list tag raises ListLevel by one, capped at 7.
                            if (++group [ControlGroup].ListLevel > 7)
                                group [ControlGroup].ListLevel = 7;

                            if (ListType == 1 || ListType == 2)
                            {
                                string LevelText;

                                // A first-level ordered or bulleted list creates a new list and
                                // list override. Its name comes from the running count: the third
                                // such list is "HTML-List3".
                                if (group [ControlGroup].ListLevel == 1)
                                {
                                    html.ListCount++;

                                    string listName;
                                    GetNewListName(html.ListCount, out listName);
                                    listName = "HTML-List" + (html.ListCount).ToString();
                                    group[ControlGroup].ListId = tern.TerEditList(true, 0, false, listName, true, 0);

                                    group[ControlGroup].ListOrId = tern.TerEditListOr(true, 0, false,
                                       group [ControlGroup].ListId, false, 0);
                                }

                                LevelText = "";
                                if (ListType == 1)
                                {
                                    // An ordered level gets "~n~." as its level text, for example
                                    // "~2~." at level 2.
                                    LevelText = "~" + group [ControlGroup].ListLevel.ToString() + "~.";
                                }
                                else
                                {
                                    if (!UserUnordText)
                                    {
                                        // Without a chosen bullet, level 1 uses bullet 1, level 2
                                        // bullet 2 and deeper levels bullet 3. Bit 2048 of
                                        // e.HtsFlags forces bullet 1.
                                        switch (group[ControlGroup].ListLevel)
                                        {
                                            case 2:
                                                UnordBltChar = 2;
                                                break;
                                            case 1:
                                                UnordBltChar = 1;
                                                break;
                                            default:
                                                UnordBltChar = 3;
                                                break;
                                        }

                                        if (True(e.HtsFlags & 2048))
                                            UnordBltChar = 1;
                                    }

                                    // Bullet value 255 is replaced by 32.
                                    if (UnordBltChar == 255)
                                        UnordBltChar = 32;

                                    LevelText = new String((char) UnordBltChar, 1);
                                }

                                // html levels from 1, TER from 0
                                tern.TerEditListLevel(true, group[ControlGroup].ListId, group [ControlGroup].ListLevel - 1,
                                  group [ControlGroup].ListStart, group [ControlGroup].ListNumType,
                                  0, LevelText, 0, 0);

                                // For ul, levels ListLevel+1 through 9 get the same level text, so
                                // deeper levels are defined as well.
                                if (ListType == 2)
                                {
                                    int Level;

                                    for (Level = group[ControlGroup].ListLevel + 1; Level <= 9; Level++)
                                    {
                                        tern.TerEditListLevel(true, group[ControlGroup].ListId, Level - 1,
                                          group [ControlGroup].ListStart, group [ControlGroup].ListNumType,
                                          0, LevelText, 0, 0);
                                    }
                                }
                            }

                            // Set the objects indent here; lists with the LI tag not specified are handled too.
                            if (!UserSpaceCount)
                            {
                              // Without a user indent: LeftIndent = 260 × level + InitIndent, plus
                              // (level − 1) × 260 and the style left indent for nested levels,
                              // plus 260 except for dl. Example: level 1 with no prior indent
                              // gives 520, and level 2 with InitIndent 0 and no style indent gives
                              // 1040.
                              int PriorRightIndent =
                            		True (group [ControlGroup].StyPropUsed & 1) ? group [ControlGroup].sty.LeftIndent : 0;

                                group [ControlGroup].FirstIndent = 0;

                                // Adjust our list indent for nested lists
                                if (group[ControlGroup].ListLevel == 1)
                                    group[ControlGroup].InitIndent = group[ControlGroup].LeftIndent;
                                group[ControlGroup].LeftIndent = 260 * group[ControlGroup].ListLevel +
                                  group[ControlGroup].InitIndent;

                                if (group[ControlGroup].ListLevel > 1)
                                    group[ControlGroup].LeftIndent += (group[ControlGroup].ListLevel - 1) * 260;

                                if (group[ControlGroup].ListLevel > 1)
                                    group[ControlGroup].LeftIndent += PriorRightIndent;
                                if (ListType != 5)
                                  group[ControlGroup].LeftIndent += 260;
                            }

                            group [ControlGroup].ListIndent = group [ControlGroup].LeftIndent;

                            // The first level's left margin is 260. Deeper levels add the parent's
                            // margin, its adjustment from an li style and WM_MBUTTONUP.
                            if (group [ControlGroup].ListLevel == 1 || ControlGroup == 0)
                                group [ControlGroup].ListMarginLeft = 260;
                            else
                                group [ControlGroup].ListMarginLeft = group [ControlGroup - 1].ListMarginLeft 
                                    + group [ControlGroup - 1].ListMarginLeftAdj + WM_MBUTTONUP;

                            group [ControlGroup].ListMarginLeftAdj = 0;

				            // ListTextWritten starts true. Each li sets it to false, which marks
				            // an item that the next li or the list end must close.
				            group[ControlGroup].ListTextWritten = true;

                            SetFlagListLevel(ref group[ControlGroup].AuxFlags, group[ControlGroup].ListLevel);
                        }
                        else
                        {
                            // End of the list: close the last item if it has text.
                            int pListGroup = group [ControlGroup].ListGroupIndex;

                            // At the list end, an item still marked open forces a line end. Bit
                            // 524288 is set for that end unless ParaFlags bit 8 is set, and it is
                            // cleared afterwards.
                            if (!group [pListGroup].ListTextWritten)
                            {
                                if (False(group [ControlGroup].ParaFlags & 8))
                                {
                                    pGroup = group[ControlGroup];
                                    pGroup.ParaFlags |= 524288;
                                }
                                html.ParaEnded = false;
                            }

                            if (!TerminatePrevLine2(html, false, true))
                                return 1;

                            hc.ResetUintFlag(ref group[ControlGroup].ParaFlags, 524288);

                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp( html.CurWord, "li") && html.GroupBegin)
                    {
                        int ListType;

                        // pListGroup is the level of the list tag. The li itself sits at
                        // ControlGroup.
                        int pListGroup = group [ControlGroup].ListGroupIndex;
                        ListType = group [ControlGroup].ListType;

                        // End the prior list item if it has text.
                        if (!group [pListGroup].ListTextWritten && group [pListGroup].ListCounter > 1)
                        {
                            // The previous item is ended with bit 524288 set unless ParaFlags bit
                            // 8 is set. The first li (ListCounter 1) has no previous item.
                            if (False(group [ControlGroup].ParaFlags & 8))
                            {
                                pGroup = group[ControlGroup];
                                pGroup.ParaFlags |= 524288;
                            }
                            html.ParaEnded = false;
                        }

		                if (!TerminatePrevLine2(html, false, true))
		                  return 1;

		                hc.ResetUintFlag(ref group[ControlGroup].ParaFlags, 524288);

                        SetStyleInfo(html, ControlGroup);

				        pGroup = group [ControlGroup];
                        // An li sets AuxFlags bit 8192, which the p begin and end clear again. It
                        // also asks for bit 8 through both SetParaFlags and ResetParaFlags.
                        pGroup.AuxFlags |= 8192;
                        group[ControlGroup].BulletColor = SELVELOR.tc.CLR_BLACK;

                        html.SetParaFlags |= 8;
                        html.ResetParaFlags |= 8;

                        // Bullet font and color start from the item's group font, with style sheet
                        // overrides, then inline style overrides.
                        html.BltColor = group [ControlGroup].TextColor;
                        html.BltSize = SizeToPointSize(group[ControlGroup].FontSize,
                              group[ControlGroup].PointSize, 0);
                        html.BltStyle = group[ControlGroup].style;
                        html.BltFontFace = group [ControlGroup].FontFace;
                        if (True(group[ControlGroup].StyPropUsed & 128))
                            html.BltFontFace = group[ControlGroup].FontFace;
                        if (True(group [ControlGroup].StyPropUsed & 64))
                            html.BltSize = group [ControlGroup].PointSize;

                        if (True (group [ControlGroup].StyPropUsed & 256))
                          group [ControlGroup].BulletColor = group [ControlGroup].StyColor;

                        // Indents from the li style are kept in local values and posted to the
                        // list groups below.
                        int StyleLeftIndent = 0;

                        int StyleFirstIndent = 0;
                        int StyleRightIndent = 0;

                        if (ExtractHtmlAttrib(html.CtrlArgs, "style", out szArg))
                        {
                            ExtractHtmlIndent (html, szArg, ref StyleLeftIndent, ref StyleRightIndent,
                                    ref StyleFirstIndent, ref nSpanIndent);

                          if (ExtractSpanStyleAttrib(szArg, "text-align", out e.TempString))
                          {
                            if (OurCmp(e.TempString, "right"))
                            {
                              pGroup = group [ControlGroup];
                              pGroup.ParaFlags |= 2;
                            }
                            else if (OurCmp(e.TempString, "center"))
                            {
                              pGroup = group [ControlGroup];
                              pGroup.ParaFlags |= 1;
                            }
                            else if (OurCmp(e.TempString, "justify"))
                            {
                              pGroup = group [ControlGroup];
                              pGroup.ParaFlags |= 2048;
                            }
                            else
                            {
                              pGroup = group [ControlGroup];
                              pGroup.ParaFlags |= 1024;
                            }
                          }

                            // For a nested list item, honor the current font face, size and text color
                            // for the bullet.
                            if (ExtractSpanStyleAttrib(szArg, "font-family", out e.TempString))
                                html.BltFontFace = e.TempString;

							// Stay in points
					        if (ExtractSpanStyleAttrib(szArg, "font-size", out e.TempString))
					        {
					          int stnLen = e.TempString.Length;
					          if (stnLen >= 2 && OurCmp (e.TempString.Substring(stnLen - 2), "pt"))
					          {
					            e.TempString = e.TempString.Substring(0, stnLen - 2);
					            html.BltSize = ToInt (e.TempString);
					          }
					        }

                            if (ExtractSpanStyleAttrib(szArg, "font-style", out e.TempString) && OurCmp(e.TempString, "italic"))
                                html.BltStyle |= 4;

                            if (ExtractSpanStyleAttrib(szArg, "font-weight", out e.TempString) && OurCmp(e.TempString, "bold"))
                                html.BltStyle |= 2;

                            if (ExtractSpanStyleAttrib(szArg, "font-decoration", out e.TempString) && OurCmp(e.TempString, "underline"))
                                html.BltStyle |= 1;

                            if (ExtractSpanStyleAttrib(szArg, "color", out e.TempString))
                            {
                              group[ControlGroup].BulletColor = ExtractColor(e.TempString);
                            }
                        }

                        if (ListType > 0)
                        {
                          int LeftMargin = group[ControlGroup].ListMarginLeft,
                                ListInitIndent = 360;

                          // In a right-to-left locale an unset paragraph flow becomes 1.
                          if (html.InRtlLocale && group[ControlGroup].ParaFlow == 0)
                            group[ControlGroup].ParaFlow = 1;

                          // The li's left style indent is stored on the level below as
                          // ListMarginLeftAdj, which a nested list adds to its margin.
                          if (ControlGroup > 0)
                            group[ControlGroup - 1].ListMarginLeftAdj = StyleLeftIndent;

                          // Post both the left indent and the first indent values for the list item
                          // to all groups of the list.
                          int Index;

                          // Every level from the list tag to the li gets the same indents and
                          // flags. Without li indents, LeftIndent is the list indent and
                          // FirstIndent is -325, or -228 in a ul. With a left style indent of 100
                          // and a margin of 260, LeftIndent is 100 + 260 + 360 = 720 and
                          // FirstIndent -360.
                          for (Index = pListGroup; Index <= ControlGroup; Index++)
                          {
                            if (StyleLeftIndent == 0 && StyleFirstIndent == 0)
                            {
                              group[Index].LeftIndent = group[pListGroup].ListIndent;
                              group[Index].FirstIndent = -325 - StyleFirstIndent;

                              if (group[ControlGroup].ListType == 2)
                              {
                                group[Index].FirstIndent += 97; 
                              }
                            }
                            else
                            {
                              group[Index].LeftIndent = StyleLeftIndent + LeftMargin + ((StyleFirstIndent + ListInitIndent));
                              group[Index].FirstIndent = 0 - (StyleFirstIndent + ListInitIndent);
                            }

                            group[Index].RightIndent = StyleRightIndent;

                            // Copy props which may be set above...
                            group[Index].AuxFlags = group[ControlGroup].AuxFlags;
                            group[Index].BulletColor = group[ControlGroup].BulletColor;
                            group[Index].ParaFlags = group[ControlGroup].ParaFlags;
                            group[Index].ParaFlow = group[ControlGroup].ParaFlow;
                          }

                            group [pListGroup].ListCounter++;

                            // The list counts one more item and marks it open until the next li or
                            // the list end closes it.
                            group [pListGroup].ListTextWritten = false;
                        }

                  if (html.GroupLevel > 0)
					html.GroupLevel--;

				        // An li drops its level at once and clears the after-object flags of the
				        // level it returns to.
				        group [html.GroupLevel].TextAftObject = group [html.GroupLevel].ParaAftObject = false;

				        // An li outside any list is passed to SetOpenList with type 2, and the
				        // paragraph counts as ended.
				        if (ListType == 0)
				          SetOpenList(html, 2, false);

                      html.ParaEnded = true;
                    }
                    else if (OurCmp( html.CurWord, "dt") && html.GroupBegin)
                    {
                        int ListType;

                        int pListGroup = group [ControlGroup].ListGroupIndex;
                        ListType = group [ControlGroup].ListType;

                        if (!TerminatePrevLine(html, false))
                          return 1;

				        pGroup = group [ControlGroup];
                        // A dt sets AuxFlags bits 8192 and 16384 (24576). In a list, every level
                        // from the list tag down gets a first indent of -260 and bold (style bit
                        // 2).
                        pGroup.AuxFlags |= 24576;

                        if (ListType > 0)
                        {
                            for (i = pListGroup; i <= ControlGroup; i++)
                            {
                                group [i].FirstIndent = -260;
                                pGroup = group [i];
                                pGroup.style |= 2;

                                group [i].AuxFlags = group [ControlGroup].AuxFlags;
                            }
                        }
                        group [pListGroup].ListCounter++;

                  if (html.GroupLevel > 0)
                    html.GroupLevel--;
				        // A dt outside a list goes to SetOpenList with type 5 and true; a dd
				        // outside a list passes false.
				        if (ListType == 0)
				          SetOpenList(html, 5, true);
				    }
                    else if (OurCmp( html.CurWord, "dd") && html.GroupBegin)
                    {
                        int ListType;

                        int pListGroup = group [ControlGroup].ListGroupIndex;
                        ListType = group [ControlGroup].ListType;

                        if (!TerminatePrevLine(html, false))
                          return 1;

                        // A dd keeps bit 8192 and clears 16384. In a list it removes the dt's
                        // hanging indent and bold from every list level.
                        group [ControlGroup].AuxFlags =
                                hc.ResetUintFlag(ref group [ControlGroup].AuxFlags, 16384);
				        pGroup = group [ControlGroup];
                        pGroup.AuxFlags |= 8192;

                        if (ListType > 0)
                        {
                            for (i = pListGroup; i <= ControlGroup; i++)
                            {
                                group [i].FirstIndent = 0;
                                group [i].style = hc.ResetUintFlag(ref group [i].style, 2);

                                group [i].AuxFlags = group [ControlGroup].AuxFlags;
                            }
                        }
                        group [pListGroup].ListCounter++;

                  if (html.GroupLevel > 0)
                    html.GroupLevel--;
				        if (ListType == 0)
				          SetOpenList(html, 5, false);
				    }
                    else if (OurCmp(html.CurWord, "em"))
                        SetCharStyle(html, 4);
                    else if (OurCmp(html.CurWord, "u") || OurCmp(html.CurWord, "ins"))
                        SetCharStyle(html, 1);
                    else if (OurCmp(html.CurWord, "strong"))
                        SetCharStyle(html, 2);
                    else if (OurCmp(html.CurWord, "i"))
                        SetCharStyle(html, 4);
                    else if (OurCmp(html.CurWord, "b"))
                        SetCharStyle(html, 2);
                    else if (OurCmp(html.CurWord, "sup"))
                        SetCharStyle(html, 16);
                    else if (OurCmp(html.CurWord, "sub"))
                        SetCharStyle(html, 32);
                    else if (OurCmp(html.CurWord, "strike") || OurCmp(html.CurWord, "s") || OurCmp(html.CurWord, "del"))
                        SetCharStyle(html, 8);
                    else if (OurCmp(html.CurWord, "cite"))
                        SetCharStyle(html, 4);
                    else if (OurCmp(html.CurWord, "tt"))
                    {
                        // Character tags call SetCharStyle: u and ins 1; b, strong and dfn 2; i,
                        // em and cite 4; strike, s and del 8; sup 16; sub 32. tt, code, var, kbd,
                        // samp and hv instead set a font number on the begin and only drop the
                        // level at the end.
                        if (html.GroupBegin)
                            group [ControlGroup].font = 19;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "dfn"))
                        SetCharStyle(html, 2);
                    else if (OurCmp(html.CurWord, "code"))
                    {
                        if (html.GroupBegin)
                            group [ControlGroup].font = 13;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "var"))
                    {
                        if (html.GroupBegin)
                            group [ControlGroup].font = 14;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "kbd"))
                    {
                        if (html.GroupBegin)
                            group [ControlGroup].font = 15;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "samp"))
                    {
                        if (html.GroupBegin)
                            group [ControlGroup].font = 16;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "hv"))
                    {
                        if (html.GroupBegin)
                            group [ControlGroup].font = 18;
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "blockquote"))
                    {
                        // blockquote tag should push prior paragraph out
                        if (!TerminatePrevLine(html, true))
                          return 1;

                        if (html.GroupBegin)
                        {
                            // A blockquote ends the open line on begin and end. It sets font 9,
                            // StyPropUsed bit 1 and misc value 1, and adds WM_MBUTTONUP to the
                            // left indent. A table begun inside it reads font 9 and clears these
                            // again.
                            group [ControlGroup].font = 9;
                            pGroup = group [ControlGroup];
                            pGroup.StyPropUsed |= 1;

                            pGroup = group [ControlGroup];
                            pGroup.LeftIndent += WM_MBUTTONUP;

                            // apply background color, if read, in the same manner a div does
                            if (True(group[ControlGroup].StyPropUsed & 512))
                            {
                                // A style sheet background colors the blockquote the same way it
                                // colors a div.
                                group[ControlGroup].ParaBkColor = group[ControlGroup].DivBkColor = group[ControlGroup].StyBkColor;
                                group[ControlGroup].TextBkColor = hc.CLR_WHITE;
                            } 
                            SetFlagMisc(ref group [ControlGroup].AuxFlags, 1);
                        }
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else if (OurCmp(html.CurWord, "address"))
                    {
                        if (!TerminatePrevLine(html, true))
                            return 1;
                        if (html.GroupBegin)
                        {
                            // address ends the open line, uses font 8 and sets misc value 2 until
                            // its end.
                            group [ControlGroup].font = 8;
                            SetFlagMisc(ref group [ControlGroup].AuxFlags, 2);
                        }
                        else
                        {
                            if (html.GroupLevel > 0)
                                html.GroupLevel--;
                        }
                    }
                    else
                    {
				        // A control word we do not know how to handle: descend the
				        // text group here and ignore the tag.
				        if (html.GroupBegin && html.GroupLevel > 0)
				        {
				          // An unknown begin tag gives back its level and adds one to
				          // IgnoredLevels of the group at ParaGroupLevel. Its end subtracts one.
				          html.GroupLevel--;
				          ControlGroup = html.GroupLevel;
				          pGroup = group [html.ParaGroupLevel];
				          pGroup.IgnoredLevels++;
				        }

						if (html.GroupEnd)
						{
				          pGroup = group [html.ParaGroupLevel];
				          pGroup.IgnoredLevels--;
	                    }
					}
				}
                else
				{ //8 START FORM
					if (html.GroupBegin)
					{
						hc.ClsForm pStrForm;

						// A form begin ends the open line and creates a new form record. The form
						// is current until its end.
						if (!TerminatePrevLine(html, true))
							return 1;

						if (e.TotalForms >= e.MaxForms)
							ExpandForms();

						html.CurForm = e.TotalForms;

						e.TotalForms++;

						pStrForm = e.form [html.CurForm] = new hc.ClsForm ().init();

						// METHOD GET gives 0 and any other value 1. Without METHOD the value from
						// init is kept.
						if (ExtractHtmlAttrib(html.CtrlArgs, "METHOD", out e.TempString))
						{
							if (OurCmp(e.TempString, ("GET")))
								pStrForm.method = 0;
							else
								pStrForm.method = 1;
						}

						if (ExtractHtmlAttrib(html.CtrlArgs, "ACTION", out e.TempString))
							pStrForm.action = e.TempString;

						// The name is null unless a non-empty NAME is given.
						pStrForm.name = null;

						if (ExtractHtmlAttrib(html.CtrlArgs, "NAME", out e.TempString) && e.TempString.Length > 0)
							pStrForm.name = e.TempString;

						pGroup = group [ControlGroup];
						// AuxFlags bit 4096 marks the group that holds the form.
						pGroup.AuxFlags |= 4096;
					}
					else
					{
						if (html.CurForm >= 0)
						{
							// At the form end, the group's ParaAux1Id records the form index.
							group [ControlGroup].ParaAux1Id = html.CurForm;

							// Keep the paragraph open if the form holds visible fields.
							if (html.ParaEnded)
							{
								// If the paragraph has ended but the form has a field other than a
								// hidden one, ParaEnded is cleared so the line holding the fields
								// is ended below.
								for (i = 0; i < e.TotalFields; i++)
									if (e.InField [i].FormId == html.CurForm && 
										e.InField [i].type != 6)
										break;

								if (i < e.TotalFields)
									html.ParaEnded = false;
							}
						}
						// Both the text flush and the line end must succeed. The form is added to
						// the script object only when one exists.
						if (!SendHtmlText(html) || !TerminatePrevLine(html, true))
							return 1;

						if (e.ScriptObject != 0)
							AddFormToScript(html.CurForm);
					   if (html.GroupLevel > 0)
						  html.GroupLevel--;
						// CurForm and CurField go back to -1, so fields after the form use the
						// default form.
						html.CurForm = -1;
						html.CurField = -1;
					}

				} //8 end form handling

				// An end tag that left the level below the entry level is sent back to the entry
				// level. This applies when the entry level lay inside a div (ParentGroup > 0), the
				// new level belongs to another div group, and the tag is not div.
				if (html.GroupEnd && ParentGroup > 0 && html.GroupLevel < ControlGroupBeg &&
					group [html.GroupLevel].DivGroup != ParentGroup && strcmpi(html.CurWord, "div") != 0)
				{
					html.GroupLevel = ControlGroupBeg;
				}

			} // End process special control words.

			return 0;
		}

		// Uses the default form for fields outside a form tag, creating it when needed.
		private void OpenDefaultForm(hc.ClsHtml html)
		{
			int i;

			// The first form marked IsDefForm is reused. Because input sets CurForm back to -1
			// after each field in the default form, this search runs once per field.
			for (i = 0; i < e.TotalForms; i++)
			{
				if (e.form [i].IsDefForm)
					break;
			}

			if (i < e.TotalForms)
				html.CurForm = i;
			else
			{
				hc.ClsForm pStrForm;

				// With no default form yet, a new record is added at the end of e.form, growing
				// the table first if needed.
				if (e.TotalForms >= e.MaxForms)
					ExpandForms();

				html.CurForm = e.TotalForms;
				e.TotalForms++;

				pStrForm = e.form [html.CurForm] = new hc.ClsForm ().init();
				pStrForm.name = null;
				// IsDefForm marks this form for later lookups. Its name stays null.
				pStrForm.IsDefForm = true;
			}
		}

    } // End CIn Class

} // End htmlpdf

/*
 * Turns HTML parser events into document state: SetCharSet and SetTextCharSet choose Windows
 * character sets, SetStyleInfo and SetStyleInfo2 match style rules against the current element and
 * its ancestor groups, and SizeToTwips converts HTML and CSS lengths into twips. Most methods act
 * on the group at html.GroupLevel and on the shared e object, so they rely on the caller keeping
 * GroupLevel pointed at the current group. The Terminate methods close a pending paragraph or an
 * open table level by sending marker characters and unwinding TableLevel and GroupLevel.
 * XlateInputValue decodes character entities in input values into plain characters and internal
 * marker characters.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualBasic.CompilerServices;

using SELVELOR;
namespace htmlpdf
{
	internal partial class CIn : COp
	{
		internal bool SetCharSet(hc.ClsHtml html, string content)
		{
			// Defaults to 1 and stays 1 when the declared charset is not in hc.HtmlCharSet. When
			// content has no "charset" at all, nothing is changed and true is returned.
			int CharSet = 1;
			bool modified = true;
			int i;
			// Lowercasing lets "Charset" and "CHARSET" be found. The extracted value is lowercase
			// too, which is why the UTF-8 test below ignores case.
			content = content.ToLower();
			int pos = content.IndexOf("charset");
			if (pos >= 0)
			{
				e.DocHtmlCharSet = "";
				string mk_csCriteria = content.Substring(pos);
				// The value may follow either '=' or ':', so both the meta attribute form and a
				// CSS-like form are accepted.
				if (this.ExtractHtmlAttrib2(mk_csCriteria, "charset", out e.DocHtmlCharSet, '=', ':') == false)
				{
					return true; // failed to extract the charset.  Use the default.
				}
				if (string.Compare(e.DocHtmlCharSet, "UTF-8", true) == 0)
				{
					html.IsUTF8 = true;
				}
				for (i = 0; i < hc.TotalCharSets; i++)
				{
					if (this.OurCmp(hc.HtmlCharSet[i], e.DocHtmlCharSet))
					{
						break;
					}
				}
				// The loop ran to the end without a match, so the default set 1 is used.
				if (i == hc.TotalCharSets)
				{
					CharSet = 1;
				}
				else
				{
					CharSet = hc.WinCharSet[i];
				}
				modified = true;
				if (CharSet == e.DocWinCharSet)
				{
					modified = false;
				}
				// A new set of 1 while the document still holds 0 counts as no change, so those
				// two values are treated alike and the fonts are kept.
				if ((CharSet == 1) && ((e.DocWinCharSet == 0)))
				{
					modified = false;
				}
				e.DocWinCharSet = CharSet;
				if (this.strcmpi(e.DocHtmlCharSet, "iso-8859-5") == 0)
				{
					// Bytes below 160 map to themselves and bytes from 160 up are shifted to 1024
					// + (i - 160), so byte 176 becomes char 1040.
					e.DocCharMap = new char[256];
					for (i = 0; i < 256; i++)
					{
						e.DocCharMap[i] = (char) i;
						if (i >= 160)
						{
							e.DocCharMap[i] = (char) (1024 + (i - 160));
						}
					}
					e.UseCharMap = true;
				}
				// If the charset changed, we need to reset the default fonts.
				if (modified)
				{
					// Clearing InUse on the first 20 entries of e.HtsFont lets those fonts be set
					// up again for the new set.
					for (i = 0; i < 20; i++)
					{
						e.HtsFont[i].InUse = false;
					}
				}
			}
			return true;
		}
		internal bool SetCharStyle(hc.ClsHtml html, int style)
		{
			// For a group that begins, the style goes to the enclosing group one level down, so it
			// stays active past the current group and up to the matching close. IgnoredLevels
			// counts how many such levels were folded in, and the closing call undoes one of them.
			int g = html.GroupLevel;
			hc.ClsHtmlGroup[] group = html.group;
			if (html.GroupBegin)
			{
				// style has already been applied. Normally the style flag would only stay set for the group in which it
				// was set, but in this case we want the style to extend until the close of the </A>
				this.PushFontStack(html);
				if (html.GroupLevel > 0)
				{
					html.GroupLevel -= 1;
				}
				g = html.GroupLevel;
				group[g].style |= style;
				group[g].IgnoredLevels += 1;
			}
			else
			{ // group is not beginning
				this.PopFontStack(html);
				if (group[g].IgnoredLevels > 0)
				{
					group[g].IgnoredLevels -= 1;
				}
			}
			return true;
		}
		// <!--whatever--> Fake tags
		// These are comment tags.  The html parser will
		// ignore them so we will make believe that some
		// other tag was found.
		internal bool SetFakeTag(hc.ClsHtml html, string FakeTag, bool FakeTagBegin)
		{
			// The current word, its arguments and its begin and end flags are copied into
			// e.SaveHtml before being overwritten, so the original values still exist after the
			// fake tag replaces them.
			e.SaveHtml.CurWord = html.CurWord;
			e.SaveHtml.CtrlArgs = html.CtrlArgs;
			e.SaveHtml.GroupBegin = html.GroupBegin;
			e.SaveHtml.GroupEnd = html.GroupEnd;
			e.SaveHtml.IsControlWord = html.IsControlWord;
			html.CurWord = FakeTag;
			html.IsControlWord = true;
			html.CtrlArgs = "";
			html.GroupBegin = FakeTagBegin;
			html.GroupEnd = !FakeTagBegin;

			html.IsFakeTag = true;

			return true;
		}

		internal bool SetOpenList(hc.ClsHtml html, int ListType, bool IsDt)
		{
			// ListType 2 gets a hanging indent: the first line starts 260 twips left of the body,
			// which moves 260 twips right. ListType 5 moves the body only when IsDt is false.
			hc.ClsHtmlGroup[] group = html.group;
			int g;
			g = html.GroupLevel;
			if (ListType == 2)
			{
				group[g].FirstIndent = -260;
			}
			else
			{
				group[g].FirstIndent = 0;
			}
			// On the first open the current indent is saved in InitIndent. On later opens
			// LeftIndent is reset to it first, so repeated opens in one group do not add 260 each
			// time.
			if (group[g].InOpenList == false)
			{
				group[g].InitIndent = group[g].LeftIndent;
			}
			else
			{
				group[g].LeftIndent = group[g].InitIndent;
			}
			if (ListType == 2)
			{
				group[g].LeftIndent = group[g].LeftIndent + 260; //260 = 13 (pt)
			}
			else if (ListType == 5 && !IsDt)
			{
				group[g].LeftIndent = group[g].LeftIndent + 260; //260 = 13 (pt)
			}
			this.SetFlagListType(ref group[g].AuxFlags, ListType);
			this.SetFlagListLevel(ref group[g].AuxFlags, 1);
			group[g].AuxFlags |= 8192;
			group[g].InOpenList = true;

			return true;
		}

		internal bool SetStyleInfo(hc.ClsHtml html, int CurGroup)
		{
			string EleClass = "";
			string StyleClass = "";
			hc.ClsHtmlGroup group = html.group[CurGroup];
			// Style values are reset before any matching so that nothing from an earlier element
			// is carried into this group.
			group.StyPropUsed = 0;
			group.StyProp2Used = 0;
			group.StyColor = tc.CLR_BLACK;
			group.StyBkColor = tc.CLR_WHITE;
			if (group.DivRtl != 0)
			{
				group.ParaFlow = group.DivRtl;
			}
			this.ExtractHtmlAttrib(html.CtrlArgs, "class", out EleClass);
			group.EleClass = EleClass;
			this.ExtractHtmlAttrib(html.CtrlArgs, "id", out group.EleId);
			group.StyId = -1;
			// A missing class still runs the matching once with an empty class, so rules keyed
			// only on element, id or ancestors can apply.
			int iLen = EleClass.Length;
			if (iLen == 0)
			{
				SetStyleInfo2(html, CurGroup, EleClass);
				return true;
			}
			int FcnStart = -1;
			// The loop runs one step past the end so that j == iLen ends the last name. "a b,c"
			// gives three calls, with "a", "b" and "c", and runs of separators produce no empty
			// names.
			for (int j = 0; j <= iLen; j++)
			{
				if ((j == iLen) || (EleClass[j] == ' ') || (EleClass[j] == ','))
				{
					if (FcnStart == -1)
					{
						continue;
					}
					StyleClass = EleClass.Substring(FcnStart, (j - FcnStart));
					this.SetStyleInfo2(html, CurGroup, StyleClass);
					FcnStart = -1;
					continue;
				}
				if (FcnStart == -1)
				{
					FcnStart = j;
				}
			}
			return true;
		}
		/// <summary>
		/// Every rule in e.HtsStyle is tested. An empty field, or an element of "*", matches
		/// anything, and each rule that matches is applied in table order, so StyId ends up as the
		/// index of the last match.
		/// </summary>
		internal bool SetStyleInfo2(hc.ClsHtml html, int CurGroup, string EleClass)
		{
			string id = "";
			hc.ClsHtmlGroup group = html.group[CurGroup];
			bool match = false;
			this.ExtractHtmlAttrib(html.CtrlArgs, "id", out id);
			string element = html.CurWord;
			group.EleName = element;
			for (int i = 0; i < e.TotalStyles; i++)
			{
				match = true;
				if (match && (e.HtsStyle[i].element.Length > 0) && (this.strcmpi(e.HtsStyle[i].element, "*") != 0))
				{
					match = this.strcmpi(e.HtsStyle[i].element, element) == 0;
				}
				if (match && (e.HtsStyle[i].EleClass.Length > 0))
				{
					match = this.strcmpi(e.HtsStyle[i].EleClass, EleClass) == 0;
				}
				if (match && (e.HtsStyle[i].EleId.Length > 0))
				{
					match = this.strcmpi(e.HtsStyle[i].EleId, id) == 0;
				}
				if (match && (e.HtsStyle[i].parent.Length > 0))
				{
					int n;
					// The parent field lists ancestor selectors separated by ';'. Each must match
					// some earlier group, so they are not checked as a strict chain.
					var s = e.HtsStyle[i].parent.Split(new char[] { ';' },
												System.StringSplitOptions.RemoveEmptyEntries);
					long nLen = s.Length;
					for (int j = 0; j < nLen; j++)
					{
						string s2 = s[j].Trim();
						if (this.strcmpi(s2, "html") == 0)
						{
							continue;
						}
						for (n = CurGroup - 1; n >= 0; n--)
						{
							// Each ancestor is written as name, then ".class", then "#id" when
							// present, such as "div.box#main", and compared whole to the selector
							// without regard to case.
							string elementTag = html.group[n].EleName;
							if (html.group[n].EleClass.Length > 0)
							{
								elementTag += "." + html.group[n].EleClass;
							}
							if (html.group[n].EleId.Length > 0)
							{
								elementTag += "#" + html.group[n].EleId;
							}
							if (this.strcmpi(s2, elementTag) == 0)
							{
								break;
							}
						}
						// The inner loop ran out without a break, so no ancestor matched this
						// selector and the rule is rejected.
						if (n < 0)
						{
							match = false;
							break;
						}
					}
				}
				if (match)
				{
					hc.ClsHtsStyle style = e.HtsStyle[i];
					group.StyId = i;
					this.ApplyStyle(html, group, style);
					continue;
				}
			}
			return true;
		}
		internal bool SetTextCharSet(hc.ClsHtml html, string text)
		{
			// Only UTF-8 documents are scanned, and only characters above 255 can change the set.
			// The scan stops at the first character whose range calls for a different set, so one
			// call switches the set at most once.
			if (html.IsUTF8)
			{
				int Length = text.Length;
				int newCharSet;
				for (int i = 0; i < Length; i++)
				{
					int ch = text[i];
					if (ch > 255)
					{
						newCharSet = html.CurCharSet;
						// For each of these character ranges, we need to switch to a required charset
						if (ch >= 0xAC00 && ch <= 0xD7AF)
							newCharSet = 129; // Hangeul
						else if (ch >= 0x600 && ch <= 0x6FF)
							newCharSet = 178; // Arabic
						else if (ch >= 0x750 && ch <= 0x76D)
							newCharSet = 178; // Arabic
						else if (ch >= 0x591 && ch <= 0x5C7)
							newCharSet = 177; // Hebrew
						else if (ch >= 0x5D0 && ch <= 0x5EA)
							newCharSet = 177; // Hebrew
						else if (ch >= 0x5F0 && ch <= 0x5F4)
							newCharSet = 177; // Hebrew
						if (newCharSet != html.CurCharSet)
						{
							html.CurCharSet = newCharSet;
							return true;
						}
					}
				}
			}
			return true;
		}

		internal int SizeToTwips(string size, bool horz, bool HandlePercentage, ref bool pIsPercentage)
		{
			bool pIsEm;
			// ResolveEm is true here, so em and ex sizes always use the current point size, and
			// the em flag is discarded.
			return SizeToTwips2(size, horz, HandlePercentage, ref pIsPercentage, true, out pIsEm);
		}
		internal int SizeToTwips2(string size, bool horz, bool HandlePercentage, ref bool pIsPercentage, bool ResolveEm, out bool pIsEm)
		{
			int i;
			int inchVal;
			string unit = null;
			hc.ClsHtml html = e.HtmlPtr;
			pIsPercentage = false;
			pIsEm = false;
			// First, find the numerals
			int Length = size.Length;
			// Leading text up to the first digit, '.', '-' or '+' is skipped, and the number runs
			// to the next space. For "width 12pt" the token is "12pt".
			for (i = 0; i < Length; i++)
			{
				if ((size[i] >= '0' && size[i] <= '9') ||
					size[i] == '.' || size[i] == '-' ||
					size[i] == '+')
					break;
			}
			if (i == Length)
			{
				// No numbers, no size
				return 0;
			}
			// Find the end of it (either the end of the string or a space)
			int j = i;
			for (i = j; i < Length; i++)
			{
				if (size[i] == ' ')
					break;
			}
			int k = i;
			// HTML can define 1.5 as 1,5.  Must change , to . before using it.
			e.TempString1 = size.Substring(j, k - j);
			e.TempString1.ToUpper();
			e.TempString1 = e.TempString1.Replace(',', '.');
			Length = e.TempString1.Length;
			// When HandlePercentage is set, "50%" returns -50 with pIsPercentage set, and values
			// below 1 are raised to 1, so a negative result always means a percentage.
			if (Length > 1)
			{
				if (e.TempString1[Length - 1] == '%')
				{
					// Wants a percentage.  Let's just return a negative number of the percentage instead of trying
					// to stretch it across the page  or some such.
					if (HandlePercentage)
					{
						e.TempString1 = e.TempString1.Substring(0, Length - 1);
						int percent = this.ToInt(e.TempString1);
						if (percent < 1)
							percent = 1;
						pIsPercentage = true;
						return -percent;
					}
				}
			}
			// Extract the unit
			if (Length <= 2)
			{
				inchVal = this.ToInt(e.TempString1);
				if (horz)
				{
					return this.ScrToTwipsX(inchVal);
				}
				else
				{
					return this.ScrToTwipsY(inchVal);
				}
			}
			else
			{
				if (Length >= 2)
				{
					unit = e.TempString1.Substring(Length - 2);
				}
				else
				{
					unit = "";
				}
			}
			// Check for common units.  If none found, assume screen pixels
			if (this.OurCmp(unit, "pt")) // 20 twips to a point
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				// Two-letter units are taken from the end of the token: "12pt" gives 12 * 20 =
				// 240, and "2.54cm" gives 2.54 * 1440 * 100 / 254 = 1440 twips.
				return (int)(this.ToDouble(e.TempString1) * 20d);
			}
			else if (this.OurCmp(unit, "pi")) // default 12 points to a pica
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				return this.ToInt(e.TempString1) * 12 * 20;
			}
			else if (this.OurCmp(unit, "in")) // 1440 twips to an inch
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				return (int)(this.ToDouble(e.TempString1) * 1440d);
			}
			else if (this.OurCmp(unit, "mm")) // 1440/25.4
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				return (int)(this.ToDouble(e.TempString1) * 14400d / 254d);
			}
			else if (this.OurCmp(unit, "cm")) // 1440/2.54
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				return (int)(this.ToDouble(e.TempString1) * 1440d * 100d / 254d);
			}
			else if (this.OurCmp(unit, "em") || this.OurCmp(unit, "ex")) // ems are units based on the current font size
			{
				bool ex = this.OurCmp(unit, "ex");
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				if (ResolveEm)
				{
					// A group point size of 0 falls back to the point size of e.HtsFont[0]. With
					// 10 points, "1.5em" gives 10 * 20 * 1.5 = 300, and "1.5ex" gives a quarter of
					// that, 75.
					int pointSize = (html != null) ? html.group[html.GroupLevel].PointSize : 0;
					if (pointSize == 0)
					{
						pointSize = e.HtsFont[0].PointSize;
					}
					inchVal = (int)(pointSize * 20 * this.ToDouble(e.TempString1));
				}
				else
				{
					// use 12 points as a default
					inchVal = (int)(this.ToDouble(e.TempString1) * 12d * 20d);
					pIsEm = true;
				}
				if (ex)
					inchVal = inchVal / 4;
				return inchVal;
			}
			else if (this.OurCmp(unit, "px"))
			{
				e.TempString1 = e.TempString1.Substring(0, Length - 2);
				inchVal = this.ToInt(e.TempString1);
				if (horz)
				{
					return this.ScrToTwipsX(inchVal);
				}
				else
				{
					return this.ScrToTwipsY(inchVal);
				}
			}
			Length = e.TempString1.Length;
			// An unknown unit is treated as pixels after cutting the token at its first character
			// that is not a digit, '.' or ','. "12xyz" becomes 12.
			for (i = 0; i < Length; i++)
			{
				if (!(e.TempString1[i] >= '0' && e.TempString1[i] <= '9') &&
					(e.TempString1[i] != '.' && e.TempString1[i] != ','))
					break;
			}
			if (i > 0 && i < Length)
			{
				e.TempString1 = e.TempString1.Substring(0, i);
			}
			inchVal = this.ToInt(e.TempString1);
			if (horz)
			{
				return this.ScrToTwipsX(inchVal);
			}
			else
			{
				return this.ScrToTwipsY(inchVal);
			}
		}
		// Skips all the html words until the current group ends
		internal int SkipHtmlGroup(hc.ClsHtml html)
		{
			// The level is saved first because the group ends only when a closing word takes
			// GroupLevel below it. Returns 1 if the input runs out first and 0 otherwise.
			int level;
			level = html.GroupLevel;
			do
			{
				if (!this.GetHtmlWord(html))
				{
					return 1;
				}
			} while (!(html.GroupEnd && html.GroupLevel < level));
			return 0;
		}
		internal bool SpecWordToAnsi(hc.ClsHtml html, string SpecWord, int idx, ref char[] CurWord)
		{
			// Looks up the exact entity name in hc.SpcWord and writes the matching hc.SpcVal value
			// at CurWord[idx]. Returns false when no name matches, leaving CurWord unchanged.
			for (int i = 0; i < hc.TotalSpcWords; i++)
			{
				if (hc.SpcWord[i] == SpecWord)
				{
					CurWord[idx] = (char)hc.SpcVal[i];
					return true;
				}
			}
			return false;
		}
		internal bool TerminatePrevLine(hc.ClsHtml html, bool UseParaSpacing)
		{
			return this.TerminatePrevLine2(html, UseParaSpacing, false);
		}
		internal bool TerminatePrevLine2(hc.ClsHtml html, bool UseParaSpacing, bool DelLastSpc)
		{
			// Does nothing when the paragraph has already ended, so two calls in a row send only
			// one paragraph marker.
			if (html.ParaEnded)
			{
				return true;
			}
			if (DelLastSpc)
			{
				this.DelLastSpace(html);
			}
			if (html.LineBreak)
			{
				this.DelLastBreak(html, '\u000F');
			}
			return this.SendMarker(html, (char)e.ParaChar, UseParaSpacing);
		}
		// We have to check on other things, such as divisions, paragraphs, etc that have not been ended properly
		// and let the parser catch up.
		internal bool TerminateTable(hc.ClsHtml html)
		{
			if (html.InTable)
			{
				// Closing work is done only for levels below 19, but TableLevel and GroupLevel are
				// still stepped down, so the level counts stay balanced for deeper nesting.
				if (html.TableLevel < 19)
				{
					int j;
					int k;
					int l;
					int m;
					hc.ClsHtmlTable tp = this.GetTablePtr(html);
					if (tp.RowOpened)
					{
						this.CloseTableRow(html);
					}
					if (tp.CellId > 0)
					{
						if (tp.InCell)
						{
							if (html.ParaEnded)
							{
								this.DelLastBreak(html, (char)e.ParaChar);
							}
							if (!this.SendMarker(html, '\u0013', true)) { return false; }
							if (html.GroupLevel > 0)
							{
								html.GroupLevel -= 1;
							}
						}
						if (tp.InRow && !this.SendMarker(html, '\u0012', true)) { return false; }
					}
					tern.TerEquateHtmlTable(tp.CellId, tp.TotalCols);
					int sty = tp.StyId;
					// Outline border rules are tried in order: a table border width, then a
					// style's overall border, whose color is black unless the style sets one, then
					// per-side style widths. Branch 85 fires when any of the bits 1, 4, 16 or 64
					// tested below is set.
					if (tp.TableBorderWidth > 0)
					{
						tern.TerTableOutlineBorder(tp.CellId, tp.TableBorderWidth,
							tp.TableBorderColor, false);
					}
					else if ((sty >= 0) && this.True(e.HtsStyle[sty].PropUsed & 4194304))
					{
						int w = e.HtsStyle[sty].BorderWidth;
						Color c = (this.True(e.HtsStyle[sty].PropUsed & 8388608)) ? e.HtsStyle[sty].BorderColor : hc.CLR_BLACK;
						tern.TerTableOutlineBorder(tp.CellId, w, c, false);
					}
					else if ((sty >= 0) && this.True(e.HtsStyle[sty].Prop2Used & 85))
					{
						// A width of -1 marks a side that the style does not set, which
						// TerTableOutlineBorder2 receives along with the widths that are set.
						j = k = l = m = -1;
						if (this.True(e.HtsStyle[sty].Prop2Used & 1))
						{
							j = e.HtsStyle[sty].BrdrTopWidth;
						}
						if (this.True(e.HtsStyle[sty].Prop2Used & 4))
						{
							k = e.HtsStyle[sty].BrdrBotWidth;
						}
						if (this.True(e.HtsStyle[sty].Prop2Used & 16))
						{
							l = e.HtsStyle[sty].BrdrLeftWidth;
						}
						if (this.True(e.HtsStyle[sty].Prop2Used & 64))
						{
							m = e.HtsStyle[sty].BrdrRightWidth;
						}
						tern.TerTableOutlineBorder2(tp.CellId, j, e.HtsStyle[sty].BrdrTopColor,
							k, e.HtsStyle[sty].BrdrBotColor, l, e.HtsStyle[sty].BrdrLeftColor,
							m, e.HtsStyle[sty].BrdrRightColor, false);
					}

					// table frame

					if (tp.tframe != 0)
					{
						j = k = l = m = -1;
						// A tframe of 16 gives all four sides zero width. Otherwise only the first
						// of bits 1, 2, 4 and 8 that is clear gets zero width, and each side is
						// drawn white.
						if (tp.tframe == 16)
						{
							m = l = k = j = 0;
						}
						else if (this.False(tp.tframe & 1))
						{
							j = 0;
						}
						else if (this.False(tp.tframe & 2))
						{
							k = 0;
						}
						else if (this.False(tp.tframe & 4))
						{
							l = 0;
						}
						else if (this.False(tp.tframe & 8))
						{
							m = 0;
						}
						if (j != -1 || k != -1 || l != -1 || m != -1)
						{
							tern.TerTableOutlineBorder2(tp.CellId, j, hc.CLR_WHITE, k, hc.CLR_WHITE, l, hc.CLR_WHITE, m, hc.CLR_WHITE, false);
						}
					}
					// Saved captions are appended to the document only after the table is closed,
					// using the paragraph and insert settings of the current group.
					for (hc.ClsCaption cap = tp.pCapFirst; cap != null; cap = cap.pNext)
					{
						tern.TerAppendTextEx2(cap.pText, cap.FontId, cap.ParaId, 0,
							html.group[html.GroupLevel].ParaFID,
							html.group[html.GroupLevel].InsertBefCell,
							html.group[html.GroupLevel].InsertBefFrame, false);
					}
					this.FreeTableLevel(html);
					tp.CellId = 0;
					tp.SaveCaption = false;
					if (html.TableLevel == 0)
					{
						html.InTable = false;
					}
					html.IgnoreText = false;
				}
				if (html.TableLevel > 0)
				{
					html.TableLevel -= 1;
				}
				if (html.GroupLevel > 0)
				{
					html.GroupLevel -= 1;
				}
			}
			return true;
		}
		// We have to check on other things, such as divisions, paragraphs, etc that have not been ended properly
		// and let the parser catch up.
		internal bool TerminateTableForDiv(hc.ClsHtml html)
		{
			// Unlike TerminateTable, this always sends the cell and row end markers, applies no
			// borders or captions, and leaves GroupLevel unchanged.
			if (html.InTable)
			{
				if (html.TableLevel < 19)
				{
					hc.ClsHtmlTable pTable = GetTablePtr(html);
					DelLastBreak(html, e.ParaChar);
					if (SendMarker(html, '\u0013', true) == false)
					{
                        return false;
					}
					if (SendMarker(html, '\u0012', true) == false)
					{
						return false;
					}
					this.FreeTableLevel(html);
					pTable.CellId = 0;
					pTable.SaveCaption = false;
					if (html.TableLevel == 0)
					{
						html.InTable = false;
					}
					html.IgnoreText = false;
				}
				if (html.TableLevel > 0)
				{
					html.TableLevel--;
				}
			}
			return true;
		}
		// value of input being translated actually
		internal bool XlateInputValue(hc.ClsHtml html, ref string text)
		{
			int i;
			int outLen;
			string strSpecialChar = text;
			int len = strSpecialChar.Length;
			// The output can never be longer than the input, since each entity shrinks to one
			// character, so len + 1 characters are always enough.
			char[] NewSC = new char[len + 1];
			for (i = outLen = 0; i < len; i++, outLen++)
			{
				if (strSpecialChar[i] == '&')
				{
					int k;
					// An '&' with no later ';' is copied as it is.
					for (k = i + 1; k < len; k++)
					{
						if (strSpecialChar[k] == ';')
						{
							break;
						}
					}
					if (k < len)
					{
						int specLen = 0;
						int skipped = 0;
						char[] newSpecChar = new char[k + 1];
						for (int j = i + 1; j < k; j++)
						{
							// Characters with code 21 are dropped from inside an entity name, but
							// skipped still counts them so that i moves past the whole name.
							if (strSpecialChar[j] != 21)
							{
								newSpecChar[specLen] = strSpecialChar[j];
								specLen++;
							}
							skipped++;
						}
						string tempSpec = new string(newSpecChar, 0, specLen);
						if (this.OurCmp(tempSpec, "amp"))
						{ // &amp;
							NewSC[outLen] = '&';
						}
						else if (this.OurCmp(tempSpec, "lt"))
						{ // &lt;
							NewSC[outLen] = '<';
						}
						else if (this.OurCmp(tempSpec, "gt"))
						{ // &gt;
							NewSC[outLen] = '>';
						}
						else if (this.OurCmp(tempSpec, "quot"))
						{ // &quot;
							NewSC[outLen] = '"';
						}
						else if (this.OurCmp(tempSpec, "nbsp"))
						{ // &nbsp;
							NewSC[outLen] = '\u000E';
						}
						else
						{
							if (this.SpecWordToAnsi(html, tempSpec, outLen, ref NewSC))
							{
								html.NewCharSet = 0;
							}
							else
							{
								// A numeric entity is read with ToInt, so "&#65;" gives 'A'.
								// Hexadecimal forms are not handled separately.
								if (tempSpec.Length > 0 && tempSpec[0] == '#')
								{
									e.TempString = tempSpec.Substring(1);
									// A numeric entity is read as decimal. Values below 32 become
									// a space, and 160 becomes the same marker used for &nbsp;.
									char c = (char)this.ToInt(e.TempString);
									if (c < 32)
									{
										c = (char)32;
									}
									if (c == 160)
									{
										NewSC[outLen] = '\u000E';
									}
									else
									{
										NewSC[outLen] = c;
									}
									html.NewCharSet = 0;
								}
								else
								{
									// An unknown named entity keeps only its '&' here, and
									// continue lets the name and ';' be copied as plain text on
									// later passes.
									NewSC[outLen] = strSpecialChar[i];
									continue;
								}
							}
						}
						// Jump past the name and its ';' (the loop's i++ passes the ';'). For
						// "&amp;", skipped is 3, so i moves from 0 to 4 and then 5.
						i = i + skipped + 1;
					}
					else
					{
						NewSC[outLen] = strSpecialChar[i];
					}
				}
				else
				{
					char c = strSpecialChar[i];
					if (c == 21)
					{
						// A code 21 at the start or after a space is dropped: outLen-- cancels the
						// loop's outLen++. Elsewhere it becomes one space, so a run of them
						// becomes a single space.
						if ((outLen == 0) || (NewSC[outLen - 1] == ' '))
						{
							outLen--;
							continue;
						}
						c = ' ';
					}
					// No soft hyphen for Asian chars
					if (!e.IsAsianSys && e.DocWinCharSet < 2 && (c == Convert.ToChar(173)))
					{
						c = '\u0006';
					}
					NewSC[outLen] = c;
				}
			}
			text = new string(NewSC, 0, outLen);
			return true;
		}
	}
}

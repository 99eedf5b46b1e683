// The part of CIn that holds the tokenizer (GetHtmlChar, GetHtmlCharRaw, GetHtmlWord), ExtractStyles,
// FreeTableLevel, GetCellProps, and the enums that CIn.StyleProps and CIn.SetAndTerminate name.
using System;
using System.Drawing;

namespace htmlpdf
{
	internal partial class CIn : COp
	{
		/// <summary>Style properties a ClsHtsStyle sets (PropUsed); the bits ApplyStyle tests.</summary>
		internal enum StyleProp : uint
		{
			LeftIndent = 1, RightIndent = 2, InitIndent = 4, italic = 8, smallCaps = 16, bold = 32, size = 64,
			typeface = 128, color = 256, bgcolor = 512, underline = 1024, strikethru = 2048, valign = 4096,
			superscript = 8192, subscript = 16384, capitalize = 32768, pardescr = 65536, width = 131072,
			height = 262144, SpaceBefore = 1048576, SpaceAfter = 2097152, borderwidth = 4194304,
			bordercolor = 8388608, hidden = 16777216, PageBreakBefore = 33554432, PageBreakAfter = 67108864,
			expand = 134217728
		}

		/// <summary>The second set of style properties (Prop2Used); the bits ApplyStyle tests.</summary>
		internal enum Style2Prop : uint
		{
			bordertopwidth = 1, bordertopcolor = 2, borderbottomwidth = 4, borderbottomcolor = 8,
			borderleftwidth = 16, borderleftcolor = 32, borderrightwidth = 64, borderrightcolor = 128,
			paddingtop = 256, paddingbottom = 512, paddingleft = 1024, paddingright = 2048,
			borderstyle = 4096, listtyletype = 8192, padding = 16384
		}

		/// <summary>Character styles a style sets (FontStyles): the group style bits.</summary>
		internal enum FontStyle
		{
			underline = 1, bold = 2, italic = 4, strikethru = 8, superscript = 16, subscript = 32, hidden = 64,
			smallCaps = 131072, capitalize = 262144
		}

		/// <summary>Paragraph alignment bits (the reader's ParaFlags under mask 3075).</summary>
		internal enum ParaAlign
		{
			center = 1, right = 2, left = 1024, justify = 2048
		}

		internal enum VertAlign
		{
			baseline = 0, top = 1, middle = 2, bottom = 3
		}

		internal enum ErrCode
		{
			Err_filenametoobig = 1
		}

		/// <summary>
		/// Reads the next character of the input into html.CurChar without decoding: a byte of
		/// the file or a character of the string buffer. False at the end of the input.
		/// </summary>
		internal bool GetHtmlCharRaw(hc.ClsHtml html)
		{
			if (html.hFile != null)
			{
				int b = html.hFile.ReadByte();
				if (b < 0)
					return false;
				html.CurChar = (char)b;
			}
			else
			{
				if (html.buf == null || html.FilePos >= html.BufLen)
					return false;
				html.CurChar = html.buf[html.FilePos];
			}
			html.FilePos++;
			return true;
		}

		/// <summary>
		/// Reads the next character into html.CurChar: first the characters pushed back by
		/// PushHtmlChar, then the input. A file in UTF-8 (byte order mark or charset) is decoded.
		/// </summary>
		internal bool GetHtmlChar(hc.ClsHtml html)
		{
			if (html.StackLen > 0)
			{
				html.StackLen--;
				html.CurChar = html.stack[html.StackLen];
				html.FilePos++;
				return true;
			}
			if (!GetHtmlCharRaw(html))
				return false;

			if (html.hFile != null)
			{
				// A byte order mark at the start of the file marks UTF-8 and is skipped.
				if (html.FilePos == 1 && html.CurChar == 0xEF)
				{
					char c1 = '\0', c2 = '\0';
					if (GetHtmlCharRaw(html)) c1 = html.CurChar;
					if (GetHtmlCharRaw(html)) c2 = html.CurChar;
					if (c1 == 0xBB && c2 == 0xBF)
					{
						html.IsUTF8 = true;
						return GetHtmlChar(html);
					}
					html.hFile.Seek(1, System.IO.SeekOrigin.Begin);
					html.FilePos = 1;
					html.CurChar = (char)0xEF;
				}
				if (html.IsUTF8 && html.CurChar >= 0xC0)
					html.CurChar = Utf8ToChar(html, html.CurChar);
			}
			return true;
		}

		/// <summary>
		/// Reads the next word: a tag (IsControlWord, CurWord the name, CtrlArgs the attributes,
		/// GroupBegin or GroupEnd) or a run of text up to the next tag, with white space folded to
		/// one blank and character entities translated. Inside preformatted text each line end
		/// comes back as the tag "ssprebr". Blanks that open a paragraph are dropped. False at the
		/// end of the input.
		/// </summary>
		internal bool GetHtmlWord(hc.ClsHtml html)
		{
			html.GroupBegin = html.GroupEnd = false;
			html.IsControlWord = false;
			html.CurWord = html.CtrlArgs = "";
			html.WordLen = 0;

			if (!GetHtmlChar(html))
				return false;

			bool pre = html.group[html.GroupLevel].InPreFormat;
			bool raw = True(html.flags & 12);      // in script or style: text up to the closing tag

			if (html.CurChar == '<')
			{
				if (!GetHtmlChar(html))
				{
					html.CurWord = "<";
					html.WordLen = 1;
					return true;
				}
				char next = html.CurChar;
				PushHtmlChar(html);
				if ((!raw && (char.IsLetter(next) || next == '!' || next == '/')) || (raw && next == '/'))
					return ExtractHtmlControl(html, null);
				html.CurChar = '<';
			}

			if (pre && !raw && (html.CurChar == '\n' || html.CurChar == '\r'))
			{
				// \r\n counts as one line end
				if (html.CurChar == '\r' && GetHtmlChar(html) && html.CurChar != '\n')
					PushHtmlChar(html);
				return ExtractHtmlControl(html, "ssprebr");
			}

			System.Text.StringBuilder word = new System.Text.StringBuilder();
			bool first = true;              // a '<' that opens no tag is text
			do
			{
				char ch = html.CurChar;
				if (ch == '<' && !first)
				{
					PushHtmlChar(html);
					break;
				}
				if (pre && !raw && (ch == '\n' || ch == '\r'))
				{
					PushHtmlChar(html);
					break;
				}
				if (!pre && !raw && (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n'))
				{
					first = false;
					if (word.Length == 0 || word[word.Length - 1] != ' ')
						word.Append(' ');
					continue;
				}
				if (ch == '\t')
					ch = ' ';
				first = false;
				if (ch == 0)
					continue;
				word.Append(ch);
			} while (GetHtmlChar(html));

			string text = word.ToString();
			if (!pre && !raw && html.ParaEnded && html.OutBufLen == 0)
			{
				// blanks at the start of a paragraph (between block tags) are not text
				text = text.TrimStart(' ');
				if (text.Length == 0)
					return GetHtmlWord(html);
			}
			if (!raw)
			{
				html.NewCharSet = html.CurCharSet;
				XlateInputValue(html, ref text);
				html.DelDblSpace = !pre;
			}
			html.CurWord = text;
			html.WordLen = text.Length;
			return true;
		}

		/// <summary>The rest of a UTF-8 sequence whose lead byte is lead.</summary>
		private char Utf8ToChar(hc.ClsHtml html, char lead)
		{
			int count = lead >= 0xF0 ? 3 : (lead >= 0xE0 ? 2 : 1);
			int v = lead & (0x3F >> count);
			for (int j = 0; j < count; j++)
			{
				if (!GetHtmlCharRaw(html))
					return lead;
				v = (v << 6) | (html.CurChar & 0x3F);
			}
			return v > 0xFFFF ? '?' : (char)v;
		}

		/// <summary>
		/// Records the style hss under each selector of the style sheet text Selectors (its first
		/// len characters): "element.class#id", an ancestor chain separated by blanks, several
		/// selectors separated by commas.
		/// </summary>
		internal void ExtractStyles(hc.ClsHtml html, string Selectors, int len, hc.ClsHtsStyle hss)
		{
			if (hss == null || Selectors == null)
				return;
			if (len > Selectors.Length)
				len = Selectors.Length;
			foreach (string sel in Selectors.Substring(0, len).Split(','))
			{
				string[] parts = sel.Trim().Split(new char[] { ' ', '\t', '\r', '\n', '>' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
					continue;
				string last = parts[parts.Length - 1];
				string element = last, EleClass = "", EleId = "";
				int p = last.IndexOf('#');
				if (p >= 0)
				{
					EleId = last.Substring(p + 1);
					element = last.Substring(0, p);
				}
				p = element.IndexOf('.');
				if (p >= 0)
				{
					EleClass = element.Substring(p + 1);
					element = element.Substring(0, p);
				}
				p = element.IndexOf(':');           // pseudo classes (a:hover) are not kept apart
				if (p >= 0)
					element = element.Substring(0, p);

				hc.ClsHtsStyle sty = hss.Copy();
				sty.element = element;
				sty.EleClass = EleClass;
				sty.EleId = EleId;
				sty.parent = string.Join(";", parts, 0, parts.Length - 1);

				if (e.HtsStyle == null || e.TotalStyles >= e.MaxStyles)
				{
					e.MaxStyles = e.TotalStyles + 50;
					e.HtsStyle = ReAlloc(e.HtsStyle, e.MaxStyles + 1);
				}
				e.HtsStyle[e.TotalStyles++] = sty;
			}
		}

		/// <summary>Drops the table of the current level, so the slot starts empty for the next table.</summary>
		internal void FreeTableLevel(hc.ClsHtml html)
		{
			if (html.table == null || html.TableLevel < 0 || html.TableLevel >= html.table.Length)
				return;
			html.table[html.TableLevel] = new hc.ClsHtmlTable();
		}

		/// <summary>
		/// Reads the cell attributes of the current tag (td, th, tr, thead, col) into cell:
		/// alignment, vertical alignment, background colour, width, height and the style's
		/// background, borders and padding. What the tag does not name keeps its value.
		/// </summary>
		internal void GetCellProps(hc.ClsHtml html, ref hc.StrHtmlCell cell)
		{
			string val, style;
			bool IsPCT = false;

			if (ExtractHtmlAttrib(html.CtrlArgs, "ALIGN", out val))
			{
				if (OurCmp(val, "center") || OurCmp(val, "middle"))
					cell.CellAlign = (int)ParaAlign.center;
				else if (OurCmp(val, "right"))
					cell.CellAlign = (int)ParaAlign.right;
				else if (OurCmp(val, "justify"))
					cell.CellAlign = (int)ParaAlign.justify;
				else
					cell.CellAlign = (int)ParaAlign.left;
			}
			if (ExtractHtmlAttrib(html.CtrlArgs, "VALIGN", out val))
				cell.CellVertAlign = CellVertAlignOf(val, cell.CellVertAlign);
			if (ExtractHtmlAttrib(html.CtrlArgs, "BGCOLOR", out val))
				cell.CellBackColor = ExtractColor(val);
			if (ExtractHtmlAttrib(html.CtrlArgs, "WIDTH", out val))
				cell.CellWidth = SizeToTwips(val, true, true, ref IsPCT);
			if (ExtractHtmlAttrib(html.CtrlArgs, "HEIGHT", out val))
				cell.SpanHeight = SizeToTwips(val, false, false, ref IsPCT);

			if (!ExtractHtmlAttrib(html.CtrlArgs, "style", out style))
				return;
			if (ExtractSpanStyleAttrib(style, "background-color", out val) || ExtractSpanStyleAttrib(style, "background", out val))
			{
				bool IsColor;
				Color c = ExtractColor2(val, out IsColor);
				if (IsColor)
					cell.CellBackColor = c;
			}
			if (ExtractSpanStyleAttrib(style, "text-align", out val))
			{
				if (OurCmp(val, "center"))
					cell.CellAlign = (int)ParaAlign.center;
				else if (OurCmp(val, "right"))
					cell.CellAlign = (int)ParaAlign.right;
				else if (OurCmp(val, "justify"))
					cell.CellAlign = (int)ParaAlign.justify;
				else if (OurCmp(val, "left"))
					cell.CellAlign = (int)ParaAlign.left;
			}
			if (ExtractSpanStyleAttrib(style, "vertical-align", out val))
				cell.CellVertAlign = CellVertAlignOf(val, cell.CellVertAlign);
			if (ExtractSpanStyleAttrib(style, "width", out val))
				cell.CellWidth = SizeToTwips(val, true, true, ref IsPCT);
			if (ExtractSpanStyleAttrib(style, "display", out val) && OurCmp(val, "none"))
				cell.IsHidden = true;

			bool WidthUsed;
			int width;
			Color color;
			if (ExtractSpanStyleAttrib(style, "border", out val) && GetCellBorder(html, val, out WidthUsed, out width, out color))
			{
				if (WidthUsed)
					cell.CellTopWidth = cell.CellBotWidth = cell.CellLeftWidth = cell.CellRightWidth = width;
				cell.CellTopColor = cell.CellBotColor = cell.CellLeftColor = cell.CellRightColor = color;
			}
			if (ExtractSpanStyleAttrib(style, "border-top", out val) && GetCellBorder(html, val, out WidthUsed, out width, out color))
			{
				if (WidthUsed) cell.CellTopWidth = width;
				cell.CellTopColor = color;
			}
			if (ExtractSpanStyleAttrib(style, "border-bottom", out val) && GetCellBorder(html, val, out WidthUsed, out width, out color))
			{
				if (WidthUsed) cell.CellBotWidth = width;
				cell.CellBotColor = color;
			}
			if (ExtractSpanStyleAttrib(style, "border-left", out val) && GetCellBorder(html, val, out WidthUsed, out width, out color))
			{
				if (WidthUsed) cell.CellLeftWidth = width;
				cell.CellLeftColor = color;
			}
			if (ExtractSpanStyleAttrib(style, "border-right", out val) && GetCellBorder(html, val, out WidthUsed, out width, out color))
			{
				if (WidthUsed) cell.CellRightWidth = width;
				cell.CellRightColor = color;
			}
			if (ExtractSpanStyleAttrib(style, "padding", out val))
				cell.CellPaddingTop = cell.CellPaddingBot = cell.CellPaddingLeft = cell.CellPaddingRight =
					TwipsToScrX(SizeToTwips(val, true, false, ref IsPCT));
			if (ExtractSpanStyleAttrib(style, "padding-top", out val))
				cell.CellPaddingTop = TwipsToScrX(SizeToTwips(val, false, false, ref IsPCT));
			if (ExtractSpanStyleAttrib(style, "padding-bottom", out val))
				cell.CellPaddingBot = TwipsToScrX(SizeToTwips(val, false, false, ref IsPCT));
			if (ExtractSpanStyleAttrib(style, "padding-left", out val))
				cell.CellPaddingLeft = TwipsToScrX(SizeToTwips(val, true, false, ref IsPCT));
			if (ExtractSpanStyleAttrib(style, "padding-right", out val))
				cell.CellPaddingRight = TwipsToScrX(SizeToTwips(val, true, false, ref IsPCT));
		}

		private int CellVertAlignOf(string val, int old)
		{
			int flags = old & ~(4096 | 8192);
			if (OurCmp(val, "middle") || OurCmp(val, "center"))
				return flags | 4096;
			if (OurCmp(val, "bottom"))
				return flags | 8192;
			if (OurCmp(val, "top") || OurCmp(val, "baseline"))
				return flags;
			return old;
		}

		private bool GetCellBorder(hc.ClsHtml html, string val, out bool WidthUsed, out int width, out Color color)
		{
			bool ColorUsed;
			bool set = GetStyBorder(html, val, out WidthUsed, out width, out ColorUsed, out color);
			if (!ColorUsed)
				color = hc.CLR_BLACK;
			return set;
		}
	}
}

// The output module the owner and CFct's forwarders reach. It writes the
// control's document as HTML (paragraphs, headers, lists, character styles, colours, links,
// tables, pictures, forms and their fields) to a file or a string, and answers the questions
// about lines the editor asks.
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using SELVELOR;

namespace htmlpdf
{
	internal class COut : COp
	{
		internal COut(PDFSubMain Htn) : base(Htn)
		{
		}

		/// <summary>Writes the document (or the selected lines) as HTML: output 0 to OutFile, otherwise to HtmlText.</summary>
		internal bool HtsWrite(int output, string OutFile, out string HtmlText, bool WriteSelection)
		{
			HtmlText = null;
			tc.StrTerField f;
			tern.GetTerFields(out f);
			int first = 0, last = f.TotalLines - 1;
			if (WriteSelection && f.HilightType != 0)
			{
				first = Math.Min(f.HilightBegRow, f.HilightEndRow);
				last = Math.Max(f.HilightBegRow, f.HilightEndRow);
			}
			string html = BuildHtml(first, last);
			if (output != 0)
			{
				HtmlText = html;
				return true;
			}
			if (!True(OutFile))
				return PrintError("No file name to write", 4);
			try
			{
				File.WriteAllText(OutFile, html, Encoding.UTF8);
			}
			catch (Exception ex)
			{
				return PrintError("Could not write " + OutFile + ": " + ex.Message, 4);
			}
			return true;
		}

		internal bool HtsSave(int output, string OutFile, out string HtmlText)
		{
			if (!HtsWrite(output, OutFile, out HtmlText, false))
				return false;
			if (output == 0)
				e.FileName = OutFile;
			tern.TerSetModify(false);
			return true;
		}

		internal bool HtsSaveFromTer(bool ToFile, string OutFile, out string buf, string key)
		{
			return HtsSave(ToFile ? 0 : 1, OutFile, out buf);
		}

		/// <summary>Saves (when a file or output is named) and empties the window.</summary>
		internal bool HtsClose(int output, string OutFile, out string phBuf)
		{
			phBuf = null;
			if ((output != 0 || True(OutFile)) && !HtsSave(output, OutFile, out phBuf))
				return false;
			e.FireClose(e.FileName);
			return init.HtsClearWindow();
		}

		/// <summary>The first form field at or after BeginLine, as its index in InField; -1 when there is none.</summary>
		internal int FindFirstFormField(int BeginLine)
		{
			tc.StrTerField f;
			tern.GetTerFields(out f);
			for (int line = Math.Max(0, BeginLine); line < f.TotalLines; line++)
			{
				string text;
				int[] font;
				int len = tern.TerGetLine(line, out text, out font);
				for (int i = 0; i < len; i++)
					for (int fld = 0; fld < e.TotalFields; fld++)
						if (e.InField[fld] != null && e.InField[fld].pict == font[i] && font[i] > 0)
							return fld;
			}
			return -1;
		}

		/// <summary>Asks for a file to open or save; the result is the filter index picked, 0 when cancelled.</summary>
		internal int GetFileName(bool open, ref string file, string DefExt, string filter)
		{
			FileDialog dlg = open ? (FileDialog)new OpenFileDialog() : new SaveFileDialog();
			using (dlg)
			{
				dlg.FileName = file ?? "";
				dlg.DefaultExt = DefExt;
				dlg.Filter = filter.TrimEnd('|');
				if (dlg.ShowDialog() != DialogResult.OK)
					return 0;
				file = dlg.FileName;
				return dlg.FilterIndex;
			}
		}

		internal bool LineIsBullet(int line)
		{
			bool IsBullet;
			int level, ListLevel, ListId, ListOrId, flags;
			if (tern.TerGetBulletInfo2(1, line, out IsBullet, out level, out ListLevel, out ListId, out ListOrId, out flags) != 0)
				return true;
			int l, r, fi, tab, blt, aux, sh, pf, sb, sa, sbt, fl;
			return tern.TerGetParaInfo(line, out l, out r, out fi, out tab, out blt, out aux, out sh, out pf, out sb, out sa, out sbt, out fl)
				&& GetFlagListType(aux) != 0;
		}

		//------------------------------ the HTML writer ----------------------------------
		private string BuildHtml(int first, int last)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\r\n");
			if (True(e.DocTitle))
				sb.Append("<title>" + Encode(e.DocTitle) + "</title>\r\n");
			sb.Append("</head>\r\n<body>\r\n");
			string list = null;          // the open list tag
			int row = -1;                // the open table row
			bool InCell = false;
			int form = -1;               // the open form
			StringBuilder para = new StringBuilder();
			for (int line = first; line <= last; line++)
			{
				string text;
				int[] font;
				int len = tern.TerGetLine(line, out text, out font);
				int pfmt, cid, f0, llen, page, col, lflags, lrow;
				tern.TerGetLineInfo(line, out pfmt, out cid, out f0, out llen, out page, out col, out lflags, out lrow);
				int l, r, fi, tab, blt, aux, sh, pf, sbf, saf, sbt, flags;
				tern.TerGetParaInfo(line, out l, out r, out fi, out tab, out blt, out aux, out sh, out pf, out sbf, out saf, out sbt, out flags);

				int hdr = GetFlagHdr(aux);
				bool bullet = LineIsBullet(line);
				string ListTag = bullet ? (GetFlagListType(aux) == TS.HTF_OL ? "ol" : "ul") : null;
				if (list != null && ListTag != list)
				{
					sb.Append("</" + list + ">\r\n");
					list = null;
				}
				if (len == 1 && text[0] == (char)18)
				{
					// the row's end: the next cell starts a new row
					if (InCell) sb.Append("</td>");
					InCell = false;
					continue;
				}
				if (cid > 0)
				{
					if (row == -1)
						sb.Append("<table border=\"1\">\r\n");
					if (lrow != row)
					{
						if (row != -1) sb.Append("</tr>\r\n");
						sb.Append("<tr>");
						row = lrow;
					}
					if (!InCell)
					{
						sb.Append("<td>");
						InCell = true;
					}
				}
				else if (row != -1)
				{
					sb.Append("</tr>\r\n</table>\r\n");
					row = -1;
				}

				// a form paragraph goes in the form of the next field that has a form tag (fields outside
				// one are in the default form); with no such field it stays in the open form
				int InForm = -1, fld;
				if ((aux & tc.TPF_READONLY) != 0)
				{
					fld = FindFirstFormField(line);
					InForm = fld >= 0 && !e.form[e.InField[fld].FormId].IsDefForm ? e.InField[fld].FormId : form;
				}
				if (InForm != form)
				{
					if (form != -1) sb.Append("</form>\r\n");
					if (InForm != -1)
					{
						sb.Append("<form action=\"" + Encode(e.form[InForm].action) + "\" method=\"" + (e.form[InForm].method == 0 ? "get" : "post") + "\">\r\n");
						// the hidden fields, which have no object in the text
						for (fld = 0; fld < e.TotalFields; fld++)
							if (e.InField[fld].FormId == InForm && e.InField[fld].type == 6)
								sb.Append(Field(e.InField[fld]) + "\r\n");
					}
					form = InForm;
				}

				if (ListTag != null && list == null)
				{
					sb.Append("<" + ListTag + ">\r\n");
					list = ListTag;
				}

				// the text of the line in runs of one font
				int cur = -1;
				string close = "";
				for (int i = 0; i < len; i++)
				{
					char ch = text[i];
					if (ch == tern.ParaChar || ch == tc.FORM_CELL || ch == (char)18 || ch == (char)12)
						break;
					if (ch == (char)24)
					{
						// a picture or a form field
						para.Append(close + HtmlObject(font[i]));
						close = "";
						cur = -1;
						continue;
					}
					if (font[i] != cur)
					{
						para.Append(close);
						cur = font[i];
						para.Append(OpenFont(cur, hdr, out close));
					}
					if (ch == tc.FORM_LINEBREAK) para.Append("<br>");
					else if (ch == (char)14) para.Append("&nbsp;");
					else if (ch >= ' ') para.Append(Encode(ch.ToString()));
				}
				para.Append(close);

				char end = len > 0 ? text[len - 1] : '\0';
				if (end == tern.ParaChar || end == tc.FORM_CELL || line == last)
				{
					string align = (flags & tc.TFPA_ALIGNCENTER) != 0 ? " align=\"center\"" : (flags & tc.TFPA_ALIGNRIGHT) != 0 ? " align=\"right\""
						: (flags & tc.TFPA_ALIGNJUSTIFY) != 0 ? " align=\"justify\"" : "";
					string tag = list != null ? "li" : hdr > 0 ? "h" + hdr : "p";
					if (para.Length > 0 || tag != "li")
						sb.Append("<" + tag + align + ">" + para + "</" + tag + ">\r\n");
					para.Length = 0;
				}
				if (end == tc.FORM_CELL && InCell)
				{
					sb.Append("</td>");
					InCell = false;
				}
			}
			if (list != null) sb.Append("</" + list + ">\r\n");
			if (row != -1) sb.Append((InCell ? "</td>" : "") + "</tr>\r\n</table>\r\n");
			if (form != -1) sb.Append("</form>\r\n");
			sb.Append("</body>\r\n</html>\r\n");
			return sb.ToString();
		}

		/// <summary>The tags that open a run in font (and, in close, those that end it, in reverse order).</summary>
		private string OpenFont(int font, int hdr, out string close)
		{
			close = "";
			string typeface;
			int size, style;
			Color fg, bk;
			if (!tern.GetFontInfo(font, out typeface, out size, out style) || !tern.TerGetTextColor(font, out fg, out bk))
				return "";
			StringBuilder sb = new StringBuilder();
			if (tern.TerGetFontFieldId(font) == 14)
			{
				string code;
				tern.TerGetFontFieldCode(font, out code);
				Tag(sb, ref close, code.TrimStart().StartsWith("href", StringComparison.OrdinalIgnoreCase) ? "a " + code.Trim() : "a href=\"" + Encode(code) + "\"", "a");
			}
			if (hdr == 0 && (size != e.HtsFont[0].PointSize || !IsSameColor(fg, Color.Black) || string.Compare(typeface, e.HtsFont[0].typeface, true) != 0))
				Tag(sb, ref close, "font face=\"" + Encode(typeface) + "\" style=\"font-size:" + size + "pt\"" + (IsSameColor(fg, Color.Black) ? "" : " color=\"" + ColorTranslator.ToHtml(fg) + "\""), "font");
			if ((style & tc.TFCH_BOLD) != 0 && hdr == 0) Tag(sb, ref close, "b", "b");
			if ((style & tc.TFCH_ITALIC) != 0) Tag(sb, ref close, "i", "i");
			if ((style & tc.TFCH_ULINE) != 0 && tern.TerGetFontFieldId(font) != 14) Tag(sb, ref close, "u", "u");
			if ((style & tc.TFCH_STRIKE) != 0) Tag(sb, ref close, "strike", "strike");
			if ((style & tc.TFCH_SUPSCR) != 0) Tag(sb, ref close, "sup", "sup");
			if ((style & tc.TFCH_SUBSCR) != 0) Tag(sb, ref close, "sub", "sub");
			return sb.ToString();
		}

		/// <summary>An object of the text: a picture as img, a form field as the tag the reader makes it from.</summary>
		private string HtmlObject(int obj)
		{
			int flags, align, aux;
			Rectangle rect;
			string src = "";
			tern.TerGetPictInfo(obj, out flags, out rect, out align, out aux);
			if (tern.TerPictLinkName(obj, true, ref src) && True(src))
			{
				// aux is 2 + the field's index for the picture of an image field
				string img = " src=\"" + Encode(src) + "\" width=\"" + TwipsToScrX(rect.Width) + "\" height=\"" + TwipsToScrY(rect.Height) + "\">";
				return aux >= 2 ? "<input type=\"image\" name=\"" + Encode(e.InField[aux - 2].name) + "\"" + img : "<img" + img;
			}
			for (int fld = 0; fld < e.TotalFields; fld++)
				if (e.InField[fld].pict == obj)
					return Field(e.InField[fld]);
			return "";
		}

		/// <summary>A form field as the input, select or textarea tag the reader makes it from.</summary>
		private string Field(hc.ClsField field)
		{
			string name = True(field.name) ? " name=\"" + Encode(field.name) + "\"" : "";
			if (field.type == tc.TFLD_TYPE_SELECT)
			{
				StringBuilder sb = new StringBuilder("<select" + name + " size=\"" + field.size + "\"" + (field.multiple ? " multiple" : "") + ">");
				for (int i = 0; i <= field.iData; i++)
					sb.Append("<option value=\"" + Encode(field.pItem[i].pValue) + "\"" + (field.pItem[i].selected ? " selected" : "") + ">" + Encode(field.pItem[i].pText) + "</option>");
				return sb + "</select>";
			}
			if (field.type == tc.TFLD_TYPE_TEXTAREA)
				return "<textarea" + name + " rows=\"" + field.rows + "\" cols=\"" + field.cols + "\">" + Encode(field.pData) + "</textarea>";
			string[] types = { "text", "radio", "submit", "reset", null, "checkbox", "hidden", "password" };   // by field type
			return "<input type=\"" + types[field.type] + "\"" + name + (True(field.pData) ? " value=\"" + Encode(field.pData) + "\"" : "")
				+ (field.type == tc.TFLD_TYPE_TEXT || field.type == tc.TFLD_TYPE_PASSWORD ? " size=\"" + field.size + "\"" : "")
				+ (field.MaxLength > 0 ? " maxlength=\"" + field.MaxLength + "\"" : "") + (field.iData != 0 ? " checked" : "") + ">";
		}

		private static void Tag(StringBuilder open, ref string close, string tag, string name)
		{
			open.Append("<" + tag + ">");
			close = "</" + name + ">" + close;
		}

		private static string Encode(string s)
		{
			return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}
	}
}

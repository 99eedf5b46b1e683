/*
 * Converts CSS text into the converter's internal formatting values and handles a few
 * document-level commands. GetStyleProps is the central routine: it looks up each known CSS
 * property in a declaration string and stores the results in a new hc.ClsHtsStyle. It records each
 * property it sets as a bit in PropUsed or Prop2Used so later code can tell which fields were set.
 * It relies on GetStyBorder, GetStyBorderWidth and GetListStyleType for compound values, and it
 * uses the shared e.TempString field as scratch for every property. GetNestedStyles loads an
 * imported stylesheet by temporarily swapping e.pStyleBuf. The file and window commands at the end
 * prompt to save changes before clearing or loading a document.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using SELVELOR;
using System.IO;

namespace htmlpdf
{
	partial class CIn: COp
	{
		/// <summary>
		/// Maps a list-style-type keyword to a bullet code and a numbering code. Both outputs start
		/// at their defaults (bullet 1, list type 0), so an unrecognised keyword keeps them. "none"
		/// sets both to 255. Bullet keywords change only pBltChar, and numbering keywords change
		/// only pListType. The method always returns true.
		/// </summary>
		internal bool GetListStyleType(hc.ClsHtml html, string str, out int pBltChar, out int pListType)
		{
			str = str.Trim();
			pListType = 0;
			pBltChar = 1;
			if(strcmpi(str, "none") == 0)
			{
				pBltChar = pListType = 255;
			}
			else if(strcmpi(str, "circle") == 0)
			{
				// Stores the character code of 'o' as the bullet.
				pBltChar = 'o';
			}
			else if(strcmpi(str, "disk") == 0)
			{
				pBltChar = 1;
			}
			else if(strcmpi(str, "square") == 0)
			{
				pBltChar = 3;
			}
			else if(strcmpi(str, "decimal") == 0)
			{
				pListType = 0;
			}
			else if(strcmpi(str, "decimal-leading-zero") == 0)
			{
				pListType = 22;
			}
			else if(strcmpi(str, "lower-alpha") == 0)
			{
				pListType = 4;
			}
			else if(strcmpi(str, "lower-greek") == 0)
			{
				pListType = 4;
			}
			else if(strcmpi(str, "lower-latin") == 0)
			{
				pListType = 4;
			}
			else if(strcmpi(str, "lower-roman") == 0)
			{
				pListType = 2;
			}
			else if(strcmpi(str, "upper-alpha") == 0)
			{
				pListType = 3;
			}
			else if(strcmpi(str, "upper-latin") == 0)
			{
				pListType = 3;
			}
			else if(strcmpi(str, "upper-roman") == 0)
			{
				pListType = 1;
			}
			return true;
		}

		internal bool GetNestedStyles(hc.ClsHtml html, string import)
		{
			string tempStyleBuf = e.pStyleBuf;
			bool MemAlloc;

			string filename = import.Substring(7).Trim();
			if(filename.StartsWith("url("))
				filename = filename.Substring(4);
			filename = filename.Trim();
			int len = filename.Length;
			if(len == 0)
				return false;

			int len1 = len - 1;
			// Scans backwards past closing parentheses and spaces. If every character is one of
			// these, len1 ends at -1 and the method returns false.
			while(len1 >= 0)
			{
				if(filename[len1] != ')' && filename[len1] != ' ')
					break;
				len1--;
			}
			if(len1 + 1 == 0)
				return false;

			filename = filename.Substring(0, len1 + 1);

			int buflen = 0;
			char[] buffer = null;
			// LocatePicture may rewrite the path. When it sets MemAlloc, the file it points to is
			// a temporary copy that is deleted right after reading, whether or not the read
			// worked.
			if(LocatePicture(ref filename, out MemAlloc))
			{
				buffer = tern.TerFileToMem(filename, out buflen);
			}
			if(MemAlloc)
				File.Delete(filename);
			if(buffer == null)
				return false;

			// Turns line breaks and tabs into spaces, so the style parser only has to deal with
			// one kind of whitespace.
			for(int i = 0; i < buflen; i++)
			{
				if (buffer[i] == '\n' || buffer[i] == '\r' || buffer[i] == '\t')
					buffer[i] = ' ';
			}
			// Swaps in the imported text because LoadStyle reads from e.pStyleBuf. Restoring the
			// saved buffer afterwards lets parsing of the outer stylesheet carry on where it
			// stopped.
			e.pStyleBuf = new string(buffer, 0, buflen);
			LoadStyle(html);
			e.pStyleBuf = tempStyleBuf;
			return true;
		}

		/// <summary>
		/// Skips whitespace starting at idx, then collects characters up to the next space, tab, CR
		/// or LF. It returns the index of the whitespace that ended the token, or len. For example,
		/// buf "  ab c" from idx 0 gives "ab" and returns 4. If only whitespace remains, the token
		/// is empty and the return value is len.
		/// </summary>
		private int GetNextToken(out string TokenStr, string buf, int idx, int len)
		{
			int count = 0;
			bool MyBool = false;

			TokenStr = "";
			char[] TempArray = new char[len];
			int i;
			for(i = idx; i < len; i++)
			{
				if(buf[i] == ' ' || buf[i] == '\t' || buf[i] == '\n' || buf[i] == '\r')
				{
					if(MyBool)
						 break;
					else
						continue;
				}
				MyBool = true;
				TempArray[count] = buf[i];
				count++;
			}
			TokenStr = new string(TempArray, 0, count);
			return i;
		}


		/// <summary>
		/// Walks back from StartGroup to the nearest group whose control word is a block element in
		/// the list. The loop stops before index 0, so when no match is found it returns 0.
		/// </summary>
		internal int GetOuterGroup(hc.ClsHtml html, int StartGroup)
		{
			int i;
			for(i = StartGroup; i > 0; i--)
			{
				if(IsWordInList("p,div,td,th,li,ul,ol,address,pre", html.group[i].ControlWord))
					break;
			}
			if(i < 0)
				i = 0;
			return i;
		}

		/// <summary>
		/// Parses a border shorthand such as "2px solid red" into an optional width and an optional
		/// color, and always returns true. Width tokens are digits, a leading '.', or thin, medium
		/// or thick. "none" turns the width off and blocks later width tokens. "solid" is noted,
		/// and every other token is tried as a color.
		/// </summary>
		internal bool GetStyBorder(hc.ClsHtml html, string StyleStr, out bool WidthUsed, out int pWidth,                              out bool ColorUsed, out Color pColor)
		{
			bool borderstyleset = false;
			bool borderset = false;
			bool t = false;

			ColorUsed = t;
			bool u = t;
			WidthUsed = u;
			pWidth = 0;
			pColor = hc.CLR_BLACK;

			string[] strTokens = StyleStr.Split(' ');
			int strtkn = strTokens.Length;
			if(strtkn == 0)
				return true;

			for(int i = 0; i < strtkn; i++)
			{
				if(strTokens[i] == null || strTokens[i].Length == 0)
					continue;
				bool lenSet = false;

				// A token counts as a length from its first character alone, so "1px" and ".5em"
				// are both handed to GetStyBorderWidth.
				if(strTokens[i][0] >= '0' && strTokens[i][0] <= '9')
					lenSet = true;
				else if(strTokens[i][0] == '.')
					lenSet = true;
				else if(strcmpi(strTokens[i], "thin") == 0)
					lenSet = true;
				else if(strcmpi(strTokens[i], "medium") == 0)
					lenSet = true;
				else if(strcmpi(strTokens[i], "thick") == 0)
					lenSet = true;

				if(lenSet)
				{
					if(!borderstyleset)
					{
						WidthUsed = true;
						pWidth = GetStyBorderWidth(html, strTokens[i]);
					}
					continue;
				}
				else if(strcmpi(strTokens[i], "none") == 0)
				{
					borderstyleset = true;
					WidthUsed = false;
					pWidth = 0;
					continue;
				}
				else if(strcmpi(strTokens[i], "solid") == 0)
				{
					//* We are handling only the solid border here											  
					borderset = true;
					continue;
				}

				string tmpstr = strTokens[i];
				bool hasRGB;
				// A color like "rgb(1, 2, 3)" is split by spaces into "rgb(1,", "2," and "3)".
				// These are joined back into "rgb(1,2,3)" when two more tokens follow. On success
				// the loop skips them.
				if(strTokens[i].ToLower().IndexOf("rgb(") == 0)
					hasRGB = ((i + 2) < strtkn);
				else
					hasRGB = false;
				if(hasRGB)
					tmpstr = tmpstr + strTokens[i + 1] + strTokens[i + 2];

				bool colorFound;
				Color color = ExtractColor2(tmpstr, out colorFound);
				if(colorFound)
				{
					ColorUsed = true;
					pColor = color;
					if(hasRGB)
						i = i + 2;
				}
			}

			//* Now even if we don't get border width we should still set it if color or border style is set
			if(!WidthUsed)
			{
				if(ColorUsed || borderset)
				{
					WidthUsed = true;
					pWidth = 40;
				}
			}
			return true;
		}

		/// <summary>
		/// Converts a border width to twips: thin 20, medium 40, thick 60. Any other value goes to
		/// SizeToTwips.
		/// </summary>
		internal int GetStyBorderWidth(hc.ClsHtml html, string width)
		{
			bool UsingPers = false;

			if(strcmpi(width, "thin") == 0)
				return 20;
			else if(strcmpi(width, "medium") == 0)
				return 40;
			else if(strcmpi(width, "thick") == 0)
				return 60;

			return SizeToTwips(width, true, true, ref UsingPers);
		}

		/// <summary>
		/// Builds a new style from the first PropLen characters of pProp and always returns true.
		/// Properties are handled in a fixed order, and later ones can overwrite earlier fields.
		/// For example, margin-left replaces the LeftIndent set by margin, and background-color
		/// replaces background. letter-spacing in em reads the TwipsSize that font-size set
		/// earlier.
		/// </summary>
		internal bool GetStyleProps(hc.ClsHtml html, string pProp, int PropLen, out hc.ClsHtsStyle pStyle)
		{
			string s2 = null;
			bool PixelSpecified = false;
			bool UsingPers = false;
			int t, u, x;
			bool y, z;
			bool isEm = false;
			int width = 0;
			Color bordercolor = new Color();

			pStyle = new hc.ClsHtsStyle();
			pProp = pProp.Substring(0, PropLen);
			if(ExtractSpanStyleAttrib(pProp, "font-family", out e.TempString))
			{
				t = e.TempString.Length;
				int i;
				// Keeps only the first family name before any comma, cut to at most 33 characters.
				// "Arial, sans-serif" becomes "Arial".
				for(i = 0; i < t; i++)
				{
					if(e.TempString[i] == ',')
						break;
				}
				if(i > 33)
					i = 33;
				e.TempString = e.TempString.Substring(0, i);
				pStyle.TypeFace = e.TempString;
			   pStyle.PropUsed |= (uint)StyleProp.typeface;
			}
			if(ExtractSpanStyleAttrib(pProp, "font-style", out e.TempString))
			{
				if(OurCmp(e.TempString, "italic") || OurCmp(e.TempString, "oblique"))
				{
					pStyle.FontStyles |= (int)FontStyle.italic; pStyle.PropUsed |= (uint)StyleProp.italic;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "font-weight", out e.TempString))
			{
				// Only bold, bolder, 600, 700 and 800 set bold. Other weights leave the bold bit
				// and its flag unset.
				if(OurCmp(e.TempString, "bold") || OurCmp(e.TempString, "bolder") || OurCmp(e.TempString, "600") || OurCmp(e.TempString, "700") || OurCmp(e.TempString, "800"))
				{
					pStyle.FontStyles |= (int)FontStyle.bold; pStyle.PropUsed |= (uint)StyleProp.bold;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "font-size", out e.TempString))
			{
				// Keyword sizes scale a base of (hc.FontSize[3] - 1) * 20 twips by powers of 1.25.
				// If that entry held 13, the base would be 240: small gives 192, large gives 300,
				// and xx-large gives 468.
				t = hc.FontSize[3];
				t = (t - 1) * 20;
				double xx = 1.25;
				if(OurCmp(e.TempString, "xx-small"))
				{ pStyle.TwipsSize = (int)(t / xx / xx / xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "x-small"))
				{ pStyle.TwipsSize = (int)(t / xx / xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "small"))
				{ pStyle.TwipsSize = (int)(t / xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "medium"))
				{ pStyle.TwipsSize = t; pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "large"))
				{ pStyle.TwipsSize = (int)(t * xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "x-large"))
				{ pStyle.TwipsSize = (int)(t * xx * xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else if(OurCmp(e.TempString, "xx-large"))
				{ pStyle.TwipsSize = (int)(t * xx * xx * xx); pStyle.PropUsed |= (uint)StyleProp.size;
				}
				else
				{
					int x5 = e.TempString.Length;
					if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "pt"))
					{ e.TempString = e.TempString.Substring(0, x5 - 2);
						pStyle.TwipsSize = ToInt(e.TempString) * 20;
						pStyle.PropUsed |= (uint)StyleProp.size;
					}
					else if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "em"))
					{ e.TempString = e.TempString.Substring(0, x5 - 2);
						// An em size is taken relative to 240 twips, so "1.5em" gives 360. EmUsed
						// marks the size as relative for later code.
						pStyle.TwipsSize = (int)(240.0 * ToDouble(e.TempString));
						pStyle.PropUsed |= (uint)StyleProp.size;
						pStyle.EmUsed |= (uint)StyleProp.size;
					}
					else if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "px"))
					{ e.TempString = e.TempString.Substring(0, x5 - 2);
						int t5 = ToInt(e.TempString);
						pStyle.TwipsSize = ScrToTwipsY(t5);
						pStyle.PropUsed |= (uint)StyleProp.size;
					}
					else if(x5 - 1 >= 0 && OurCmp(e.TempString.Substring(x5 - 1), "%"))
					{ e.TempString = e.TempString.Substring(0, x5 - 1);
						// A percentage is stored negated ("150%" becomes -150), unlike the
						// positive twips values from the other branches.
						pStyle.TwipsSize = -ToInt(e.TempString);
						pStyle.PropUsed |= (uint)StyleProp.size;
					}
					else
					{
						// A bare number is treated as screen pixels, and it is used only when it
						// is positive.
						int t5 = ToInt(e.TempString);
						if(t5 > 0)
						{ pStyle.TwipsSize = ScrToTwipsY(t5);
							pStyle.PropUsed |= (uint)StyleProp.size;
						}
					}
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "letter-spacing", out e.TempString))
			{
				e.TempString = e.TempString.Trim();
				int x5 = e.TempString.Length;
				if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "pt"))
				{ e.TempString = e.TempString.Substring(0, x5 - 2);
					pStyle.expand = ToInt(e.TempString) * 20;
					pStyle.PropUsed |= (uint)StyleProp.expand;
				}
				else if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "px"))
				{ e.TempString = e.TempString.Substring(0, x5 - 2);
					int t5 = ToInt(e.TempString);
					pStyle.expand = ScrToTwipsY(t5);
					pStyle.PropUsed |= (uint)StyleProp.expand;
				}
				else if(x5 - 2 >= 0 && OurCmp(e.TempString.Substring(x5 - 2), "em"))
				{ e.TempString = e.TempString.Substring(0, x5 - 2);
					double d = ToDouble(e.TempString);
					// An em letter spacing scales this style's own size when font-size was set;
					// otherwise it scales the first document font's point size times 20. Math.Abs
					// makes a negated percentage count by its magnitude. For example, 0.1em with a
					// size of 240 gives 24 twips.
					if(True(pStyle.PropUsed & (uint)StyleProp.size))
					{
						t = Math.Abs(pStyle.TwipsSize);
					}
					else
					{
						t = e.HtsFont[0].PointSize * 20;
					}
					pStyle.expand = (int)(t * d);
					pStyle.PropUsed |= (uint)StyleProp.expand;
				}
				else
				{
					// A bare number is taken as points times 20, and only a positive value is
					// used.
					t = ToInt(e.TempString);
					if(t > 0)
					{ pStyle.expand = t * 20;
						pStyle.PropUsed |= (uint)StyleProp.expand;
					}
				}
			}

			if(ExtractSpanStyleAttrib(pProp, "font-variant", out e.TempString))
			{
				if(OurCmp(e.TempString, "small-caps"))
				{
					pStyle.FontStyles |= (int)FontStyle.smallCaps; pStyle.PropUsed |= (uint)StyleProp.smallCaps;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "text-decoration", out e.TempString))
			{
				// StartsWith checks only the beginning, so "underline line-through" sets underline
				// but not strike-through.
				if(e.TempString.StartsWith("underline"))
				{
					pStyle.FontStyles |= (int)FontStyle.underline; pStyle.PropUsed |= (uint)StyleProp.underline;
				}
				if(e.TempString.StartsWith("line-through"))
				{
					pStyle.FontStyles |= (int)FontStyle.strikethru; pStyle.PropUsed |= (uint)StyleProp.strikethru;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "visibility", out e.TempString))
			{
				if(OurCmp(e.TempString, "hidden"))
				{
					pStyle.FontStyles |= (int)FontStyle.hidden; pStyle.PropUsed |= (uint)StyleProp.hidden;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "direction", out e.TempString))
			{
				if(OurCmp(e.TempString, "rtl"))
					pStyle.flow = 2;
				else if(OurCmp(e.TempString, "ltr"))
					pStyle.flow = 1;
			}
			if(ExtractSpanStyleAttrib(pProp, "margin", out e.TempString))
			{
				t = SizeToTwips(e.TempString, true, true, ref PixelSpecified);
				// When SizeToTwips sets PixelSpecified, the returned value is negated and taken as
				// a percentage of html.WinWidth, then converted to twips. For example, a returned
				// -50 with WinWidth 800 becomes 800 * 50 / 100 = 400 screen units. The same
				// conversion is repeated for each margin and for text-indent.
				if(PixelSpecified)
				{
					t = html.WinWidth * -t / 100;
					t = ScrToTwipsX(t);
				}
				if(t == 0)
					t = 1; //* ---  -1 indicates 1 so that TD's may get the exact value
				pStyle.SpaceBefore = pStyle.SpaceAfter = t;
				pStyle.LeftIndent = pStyle.RightIndent = t;
				pStyle.PropUsed |= (uint)StyleProp.SpaceBefore | (uint)StyleProp.SpaceAfter | (uint)StyleProp.LeftIndent | (uint)StyleProp.RightIndent;
			}
			if(ExtractSpanStyleAttrib(pProp, "margin-left", out e.TempString))
			{

				// margin-left is the only margin that uses SizeToTwips2, which also reports em
				// units so EmUsed can mark the indent as relative.
				u = SizeToTwips2(e.TempString, true, true, ref PixelSpecified, true, out isEm);
				if(PixelSpecified)
				{
					u = html.WinWidth * -u / 100;
					u = ScrToTwipsX(u);
				}
				pStyle.LeftIndent = u;
				pStyle.PropUsed |= (uint)StyleProp.LeftIndent;
				if(isEm == true)
					pStyle.EmUsed |= (uint)StyleProp.LeftIndent;
			}
			if(ExtractSpanStyleAttrib(pProp, "margin-right", out e.TempString))
			{
				u = SizeToTwips(e.TempString, true, true, ref PixelSpecified);
				if(PixelSpecified)
				{
					u = html.WinWidth * -u / 100;
					u = ScrToTwipsX(u);
				}
				pStyle.RightIndent = u;
				pStyle.PropUsed |= (uint)StyleProp.RightIndent;
			}
			if(ExtractSpanStyleAttrib(pProp, "margin-top", out e.TempString))
			{
				t = SizeToTwips(e.TempString, true, true, ref PixelSpecified);
				if(PixelSpecified)
				{
					t = html.WinWidth * -t / 100;
					t = ScrToTwipsX(t);
				}
				pStyle.SpaceBefore = t;
				pStyle.PropUsed |= (uint)StyleProp.SpaceBefore;
			}
			if(ExtractSpanStyleAttrib(pProp, "margin-bottom", out e.TempString))
			{
				t = SizeToTwips(e.TempString, true, true, ref PixelSpecified);
				if(PixelSpecified)
				{
					t = html.WinWidth * -t / 100;
					t = ScrToTwipsX(t);
				}
				pStyle.SpaceAfter = t;
				pStyle.PropUsed |= (uint)StyleProp.SpaceAfter;
			}
			if(ExtractSpanStyleAttrib(pProp, "color", out e.TempString))
			{
				pStyle.color = ExtractColor(e.TempString);
				pStyle.PropUsed |= (uint)StyleProp.color;
			}
			// The background shorthand is skipped when it mentions transparent or url, or is
			// exactly "none". Pure white is replaced by tc.CLR_WHITE_FORCE, so a white fill is
			// stored as a distinct value.
			if(ExtractSpanStyleAttrib(pProp, "background", out e.TempString) && e.TempString.IndexOf("transparent") < 0 && strcmpi(e.TempString, "none") != 0 && e.TempString.IndexOf("url") < 0)
			{
				pStyle.BkColor = ExtractColor(e.TempString);
				if(IsSameColor(pStyle.BkColor, tc.CLR_WHITE))
					pStyle.BkColor = tc.CLR_WHITE_FORCE;
				pStyle.PropUsed |= (uint)StyleProp.bgcolor;
			}
			if(ExtractSpanStyleAttrib(pProp, "background-color", out e.TempString) && strcmpi(e.TempString, "transparent") != 0)
			{
				pStyle.BkColor = ExtractColor(e.TempString);
				if(IsSameColor(pStyle.BkColor, tc.CLR_WHITE))
					pStyle.BkColor = tc.CLR_WHITE_FORCE;
				pStyle.PropUsed |= (uint)StyleProp.bgcolor;
			}
			if(ExtractSpanStyleAttrib(pProp, "vertical-align", out e.TempString))
			{
				// valign is reset even for super and sub. Those two set font styles instead, and
				// they leave the valign flag unset.
				pStyle.valign = 0;
				if(OurCmp(e.TempString, "baseline"))
				{
					pStyle.valign = (uint)VertAlign.baseline; pStyle.PropUsed |= (uint)StyleProp.valign;
				}
				else if(OurCmp(e.TempString, "top"))
				{
					pStyle.valign = (uint)VertAlign.top; pStyle.PropUsed |= (uint)StyleProp.valign;
				}
				else if(OurCmp(e.TempString, "bottom"))
				{
					pStyle.valign = (uint)VertAlign.bottom; pStyle.PropUsed |= (uint)StyleProp.valign;
				}
				else if(OurCmp(e.TempString, "middle"))
				{
					pStyle.valign = (uint)VertAlign.middle; pStyle.PropUsed |= (uint)StyleProp.valign;
				}
				else if(OurCmp(e.TempString, "super"))
				{
					pStyle.FontStyles |= (int)FontStyle.superscript; pStyle.PropUsed |= (uint)StyleProp.superscript;
				}
				else if(OurCmp(e.TempString, "sub"))
				{
					pStyle.FontStyles |= (int)FontStyle.subscript; pStyle.PropUsed |= (uint)StyleProp.subscript;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "text-transform", out e.TempString))
			{
				if(OurCmp(e.TempString, "capitalize") || OurCmp(e.TempString, "uppercase"))
				{
					pStyle.FontStyles |= (int)FontStyle.capitalize; pStyle.PropUsed |= (uint)StyleProp.capitalize;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "text-align", out e.TempString))
			{
				e.TempString = e.TempString.Trim();
				// Any value other than right, center or justify, including unknown ones, gives
				// left alignment. The paragraph flag is set in every case.
				if(OurCmp(e.TempString, "right"))
				{
					pStyle.ParaFlags |= (int)ParaAlign.right;
				}
				else if(OurCmp(e.TempString, "center"))
				{
					pStyle.ParaFlags |= (int)ParaAlign.center;
				}
				else if(OurCmp(e.TempString, "justify"))
				{
					pStyle.ParaFlags |= (int)ParaAlign.justify;
				}
				else
				{
					pStyle.ParaFlags |= (int)ParaAlign.left;
				}
				pStyle.PropUsed |= (uint)StyleProp.pardescr;
			}
			if(ExtractSpanStyleAttrib(pProp, "text-indent", out e.TempString))
			{
				u = SizeToTwips(e.TempString, true, true, ref PixelSpecified);
				if(PixelSpecified)
				{
					u = html.WinWidth * -u / 100;
					u = ScrToTwipsX(u);
				}
				pStyle.InitIndent = u;
				pStyle.PropUsed |= (uint)StyleProp.InitIndent;
			}
			if(ExtractSpanStyleAttrib(pProp, "width", out e.TempString))
			{
				pStyle.width = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.PropUsed |= (uint)StyleProp.width;
			}
			if(ExtractSpanStyleAttrib(pProp, "height", out e.TempString))
			{
				pStyle.height = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.PropUsed |= (uint)StyleProp.height;
			}
			if(ExtractSpanStyleAttrib(pProp, "padding", out e.TempString))
			{
				// The shorthand takes a single value and applies it to all four sides. The
				// padding-* properties that follow override single sides.
				pStyle.PaddingLeft = pStyle.PaddingRight = pStyle.PaddingTop = pStyle.PaddingBot = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.Prop2Used |= (uint)Style2Prop.padding;
			}
			if(ExtractSpanStyleAttrib(pProp, "padding-left", out e.TempString))
			{
				pStyle.PaddingLeft = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.Prop2Used |= (uint)Style2Prop.paddingleft;
			}
			if(ExtractSpanStyleAttrib(pProp, "padding-right", out e.TempString))
			{
				pStyle.PaddingRight = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.Prop2Used |= (uint)Style2Prop.paddingright;
			}
			if(ExtractSpanStyleAttrib(pProp, "padding-top", out e.TempString))
			{
				pStyle.PaddingTop = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.Prop2Used |= (uint)Style2Prop.paddingtop;
			}
			if(ExtractSpanStyleAttrib(pProp, "padding-bottom", out e.TempString))
			{
				pStyle.PaddingBot = SizeToTwips(e.TempString, true, true, ref UsingPers);
				pStyle.Prop2Used |= (uint)Style2Prop.paddingbottom;
			}
			if(ExtractSpanStyleAttrib(pProp, "border", out e.TempString))
			{
				s2 = e.TempString;
				// A shorthand with a positive width sets the overall border width. Otherwise only
				// the borderstyle bit is recorded, as for "none". The color is used whenever one
				// was found.
				GetStyBorder(html, s2, out y, out width, out z, out bordercolor);
				if(y && width > 0)
				{
					pStyle.BorderWidth = width;
					pStyle.PropUsed |= (uint)StyleProp.borderwidth;
				}
				else
				{
					pStyle.Prop2Used |= (uint)Style2Prop.borderstyle;
				}
				if(z)
				{
					pStyle.BorderColor = bordercolor; pStyle.PropUsed |= (uint)StyleProp.bordercolor;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "border-top", out e.TempString))
			{
				s2 = e.TempString;
				GetStyBorder(html, s2, out y, out width, out z, out bordercolor);
				// A side border takes its width whenever GetStyBorder reports one, even a zero
				// width from "none".
				if(y == true)
				{ pStyle.BrdrTopWidth = width; pStyle.Prop2Used |= (uint)Style2Prop.bordertopwidth; }
				if(z == true)
				{ pStyle.BrdrTopColor = bordercolor; pStyle.Prop2Used |= (uint)Style2Prop.bordertopcolor; }
			}
			if(ExtractSpanStyleAttrib(pProp, "border-bottom", out e.TempString))
			{
				s2 = e.TempString;
				GetStyBorder(html, s2, out y, out width, out z, out bordercolor);
				if(y == true)
				{ pStyle.BrdrBotWidth = width; pStyle.Prop2Used |= (uint)Style2Prop.borderbottomwidth; }
				if(z == true)
				{ pStyle.BrdrBotColor = bordercolor; pStyle.Prop2Used |= (uint)Style2Prop.borderbottomcolor; }
			}
			if(ExtractSpanStyleAttrib(pProp, "border-left", out e.TempString))
			{
				s2 = e.TempString;
				GetStyBorder(html, s2, out y, out width, out z, out bordercolor);
				if(y == true)
				{ pStyle.BrdrLeftWidth = width; pStyle.Prop2Used |= (uint)Style2Prop.borderleftwidth; }
				if(z == true)
				{ pStyle.BrdrLeftColor = bordercolor; pStyle.Prop2Used |= (uint)Style2Prop.borderleftcolor; }
			}
			if(ExtractSpanStyleAttrib(pProp, "border-right", out e.TempString))
			{
				s2 = e.TempString;
				GetStyBorder(html, s2, out y, out width, out z, out bordercolor);
				if(y == true)
				{ pStyle.BrdrRightWidth = width; pStyle.Prop2Used |= (uint)Style2Prop.borderrightwidth; }
				if(z == true)
				{ pStyle.BrdrRightColor = bordercolor; pStyle.Prop2Used |= (uint)Style2Prop.borderrightcolor; }
			}
			if(ExtractSpanStyleAttrib(pProp, "border-style", out e.TempString))
			{
				// Before border-style is applied, the code notes which width flags were already
				// set and then clears them all. If only the overall width existed, it copies that
				// width and its color to all four sides. Each side's width flag is set again only
				// when BorderSet accepts the style word for that side.
				x = (int)(pStyle.PropUsed & (uint)StyleProp.borderwidth);
				bool usedBefore = (pStyle.Prop2Used & (uint)(Style2Prop.bordertopwidth | Style2Prop.borderbottomwidth | Style2Prop.borderleftwidth | Style2Prop.borderrightwidth)) != 0;
				pStyle.PropUsed &= (uint)~StyleProp.borderwidth;
				pStyle.Prop2Used &= (uint)~(Style2Prop.bordertopwidth | Style2Prop.borderbottomwidth | Style2Prop.borderleftwidth | Style2Prop.borderrightwidth);
				if(x != 0 && !usedBefore)
				{
					pStyle.BrdrTopWidth = pStyle.BrdrBotWidth = pStyle.BrdrLeftWidth = pStyle.BrdrRightWidth = pStyle.BorderWidth;
					pStyle.BrdrTopColor = pStyle.BrdrBotColor = pStyle.BrdrLeftColor = pStyle.BrdrRightColor = pStyle.BorderColor;
					usedBefore = true;
				}
				string[] strs = e.TempString.Split(' ');
				// Value counts follow the CSS order. One value covers all sides. Two values give
				// top and bottom, then left and right. Three give top, left and right, then
				// bottom. Four give top, right, bottom and left. Any other count leaves every
				// width flag cleared.
				switch(strs.Length)
				{
					case 1: if(BorderSet(html, strs[0]))
						{ if(x != 0) pStyle.PropUsed |= (uint)StyleProp.borderwidth; if(usedBefore) pStyle.Prop2Used |= (uint)(Style2Prop.bordertopwidth | Style2Prop.borderleftwidth | Style2Prop.borderbottomwidth | Style2Prop.borderrightwidth); }
						break;
					case 2: if(BorderSet(html, strs[0]))
							pStyle.Prop2Used |= (uint)(Style2Prop.bordertopwidth | Style2Prop.borderbottomwidth);
						if(BorderSet(html, strs[1]))
							pStyle.Prop2Used |= (uint)(Style2Prop.borderrightwidth | Style2Prop.borderleftwidth);
						break;
					case 3: if(BorderSet(html, strs[0]))
							pStyle.Prop2Used |= (uint)Style2Prop.bordertopwidth;
						if(BorderSet(html, strs[1]))
							pStyle.Prop2Used |= (uint)(Style2Prop.borderrightwidth | Style2Prop.borderleftwidth);
						if(BorderSet(html, strs[2]))
							pStyle.Prop2Used |= (uint)Style2Prop.borderbottomwidth;
						break;
					case 4: if(BorderSet(html, strs[0]))
							pStyle.Prop2Used |= (uint)Style2Prop.bordertopwidth;
						if(BorderSet(html, strs[1]))
							pStyle.Prop2Used |= (uint)Style2Prop.borderrightwidth;
						if(BorderSet(html, strs[2]))
							pStyle.Prop2Used |= (uint)Style2Prop.borderbottomwidth;
						if(BorderSet(html, strs[3]))
							pStyle.Prop2Used |= (uint)Style2Prop.borderleftwidth;
						break;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "page-break-before", out e.TempString))
			{
				// Only a value that starts with "always" sets a page break. Other values are
				// ignored.
				if(e.TempString.StartsWith("always"))
				{
					pStyle.PropUsed |= (uint)StyleProp.PageBreakBefore;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "page-break-after", out e.TempString))
			{
				if(e.TempString.StartsWith("always"))
				{
					pStyle.PropUsed |= (uint)StyleProp.PageBreakAfter;
				}
			}
			if(ExtractSpanStyleAttrib(pProp, "list-style-type", out s2))
			{
				// The list-style-type value goes straight into the style's bullet and list type
				// fields.
				GetListStyleType(html, s2, out pStyle.BltChar, out pStyle.ListType);
				pStyle.Prop2Used |= (uint)Style2Prop.listtyletype;
			}
			return true;
		}

		/// <summary>
		/// Returns table 0 when not inside a table. Otherwise it returns the table at the current
		/// nesting level, capped at 18, so level 25 uses table 18.
		/// </summary>
		internal hc.ClsHtmlTable GetTablePtr(hc.ClsHtml html)
		{
			int tabno = 0;
			if(html.InTable)
			{
				tabno = html.TableLevel;
				if(tabno >= 19)
					tabno = 18;
			}
			return html.table[tabno];
		}

		/// <summary>
		/// A plain text word counts when it is not empty. A control word counts only if it is p,
		/// br, hr, img, ul or ol, or if it is td or th that is not a group start.
		/// </summary>
		internal bool HtmlIsTextWord(hc.ClsHtml html)
		{
			if(html.IsControlWord == false)
				return html.CurWord.Length > 0;
			return OurCmp(html.CurWord, "p") || OurCmp(html.CurWord, "br") || OurCmp(html.CurWord, "hr") || OurCmp(html.CurWord, "img") || OurCmp(html.CurWord, "ul") || OurCmp(html.CurWord, "ol") || (OurCmp(html.CurWord, "td") && !html.GroupBegin) || (OurCmp(html.CurWord, "th") && !html.GroupBegin);
		}

		public bool HtsNewFile()
		{
			// The save prompt is skipped in view mode. In edit mode, Cancel aborts, Yes saves and
			// aborts if the save fails, and No discards the changes.
			if(!e.HtsInViewMode())
			{
				tc.StrTerField pTerFields;
				tern.GetTerFields(out pTerFields);
				if(pTerFields.modified)
				{
					string str;
					DialogResult m;
					if((m = ShowMessage("File Modified. Do You Wish to Save the Modifications?", "", MessageBoxButtons.YesNoCancel)) == DialogResult.Cancel)
						return false;
					if(m == DialogResult.Yes && !e.HtsSave(0, e.FileName, out str))
						return false;
				}
			}
			// The file name is cleared before the window so that the new empty document has no
			// name.
			e.FileName = "";
			return e.HtsClearWindow();
		}

		public bool HtsOpenFile()
		{
			int tye;
			string str = "";

			// GetFileName returns the chosen filter's position, with 0 meaning cancelled. 2
			// matches the second filter entry, RTF. Names longer than 256 characters are rejected.
			if((tye = GetFileName(true, ref str, "htm", "HTML Format(*.HTM)|*.HTM|Rich Text Format(*.RTF)|*.RTF|")) == 0)
				return false;
			if(str.Length > 256)
				return PrintError("File name too int!", (int)ErrCode.Err_filenametoobig);
			// The current document is closed first so that unsaved changes get their prompt before
			// anything is loaded.
			if(!HtsNewFile())
				return false;
			e.FileName = str;
			if(tye == 2)
			{
				e.IsHtmlFile = false;
				// An RTF file is loaded into the editor first and then converted with
				// HtsRtfToHtmlEx. If the load fails, the conversion is skipped.
				bool a = tern.ReadTerFile(str);
				if(a)
					a = e.HtsRtfToHtmlEx(str, 1);
				return a;
			}
			else
			{
				return HtsRead(0, str, "", null);
			}
		}

	}
}

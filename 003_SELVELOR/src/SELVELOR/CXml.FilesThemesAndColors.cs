/*
 * Reads XML theme and zip-packaged XML data into the shared document state `e` and the `rtf` parse
 * state, and converts attribute strings into colors, dates, reviewer indexes and style settings.
 * DoXmlTheme is called once per element, with begin telling an opening tag from a closing one. It
 * records theme fonts and colors, and it uses bits in the current group's XmgFlags2 to track which
 * scheme or font block it is inside. GetXmlFileData finds one named entry in a zip archive, held
 * in a file or a buffer, and inflates it. GetXmlFileItemAttrib loads that entry as XML and returns
 * one node's text or attribute. The attribute parsers share a cache of the last parsed argument
 * string, and FlattenXmlStyles copies inherited properties down each style's BasedOn chain.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Globalization;
using System.Xml.Serialization;
namespace SELVELOR
{
    // Summary description for CXml.
    partial class CXml : COp
    {
        /// <summary>
        /// Handles one theme element. Bit 4 of the current group's XmgFlags2 marks being inside
        /// a:fontScheme, bit 8 marks a:majorFont, bit 16 marks a:minorFont, and bit 1073741824
        /// marks a:clrScheme. The typeface and color elements check these bits, so they only take
        /// effect inside the matching block. Elements it does not recognise are ignored, and the
        /// method always returns true.
        /// </summary>
        internal bool DoXmlTheme(tc.ClsRtf rtf,bool begin, string ele, int EleLen)
        {
            tc.StrRtfGroup[] grp = rtf.group;
            int cur = rtf.GroupLevel;
            string cp;
            if (XmlCmp(ele, EleLen, "a:fontScheme"))
            {
                if (begin)
                {
                    grp[cur].XmgFlags2 |= 4;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[cur].XmgFlags2, 4);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:majorFont"))
            {
                // The major bit is set only on an opening tag inside a font scheme. A closing tag,
                // or an opening tag outside a scheme, clears it. a:minorFont below follows the
                // same rule with bit 16.
                if ((begin) && ((grp[cur].XmgFlags2 & 4) != 0))
                {
                    grp[cur].XmgFlags2 |= 8;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[cur].XmgFlags2, 8);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:minorFont"))
            {
                if ((begin) && ((grp[cur].XmgFlags2 & 4) != 0))
                {
                    grp[cur].XmgFlags2 |= 16;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[cur].XmgFlags2, 16);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:latin"))
            {
                // A non-empty typeface goes to the major font when bit 8 is set, otherwise to the
                // minor font when bit 16 is set. Otherwise it is dropped. a:ea and a:cs below
                // follow the same pattern for their typeface fields.
                if ((begin) && (XmlAttribQ(rtf, "typeface", out cp)) && (cp.Length > 0))
                {
                    if ((grp[cur].XmgFlags2 & 8) != 0)
                    {
                        rtf.MajorFont.TypeFace = cp;
                    }
                    else if ((grp[cur].XmgFlags2 & 16) != 0)
                    {
                        rtf.MinorFont.TypeFace = cp;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:ea"))
            {
                if ((begin) && (XmlAttribQ(rtf, "typeface", out cp)) && (cp.Length > 0))
                {
                    if ((grp[cur].XmgFlags2 & 8) != 0)
                    {
                        rtf.MajorFont.TypeFaceEA = cp;
                    }
                    else if ((grp[cur].XmgFlags2 & 16) != 0)
                    {
                        rtf.MinorFont.TypeFaceEA = cp;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:cs"))
            {
                if ((begin) && (XmlAttribQ(rtf, "typeface", out cp)) && (cp.Length > 0))
                {
                    if ((grp[cur].XmgFlags2 & 8) != 0)
                    {
                        rtf.MajorFont.TypeFaceCS = cp;
                    }
                    else if ((grp[cur].XmgFlags2 & 16) != 0)
                    {
                        rtf.MinorFont.TypeFaceCS = cp;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:font"))
            {
                // An a:font element adds one script-to-typeface pair to the active major or minor
                // font. The pair is added only when both the typeface and script attributes are
                // present and non-empty.
                if (begin)
                {
                    tc.StrXmlFont fp;
                    fp = new tc.StrXmlFont();
                    bool good = true;
                    if ((grp[cur].XmgFlags2 & 8) != 0)
                    {
                        fp = rtf.MajorFont;
                    }
                    else if ((grp[cur].XmgFlags2 & 16) != 0)
                    {
                        fp = rtf.MinorFont;
                    }
                    else
                    {
                        good = false;
                    }
                    if (good)
                    {
                        string cp2,script;
                        if ((XmlAttribQ(rtf, "typeface", out cp2)) && (XmlAttribQ(rtf, "script", out script)) &&
                            (script.Length > 0) && (cp2.Length > 0))
                        {
                            // The script array grows in steps of 10 and always keeps one spare
                            // slot. For example, with TotalScripts 0 and MaxScripts 0, MaxScripts
                            // becomes 10 and the array gets 11 entries.
                            if (fp.TotalScripts >= fp.MaxScripts)
                            {
                                fp.MaxScripts = fp.TotalScripts + 10;
                                if (fp.script == null)
                                {
                                    fp.script = new tc.StrXmlScript[fp.MaxScripts + 1];
                                }
                                else
                                {
                                    fp.script = (tc.StrXmlScript[])ReAlloc(fp.script, fp.MaxScripts + 1);
                                }
                            }
                            fp.script[fp.TotalScripts].script = script;
                            fp.script[fp.TotalScripts].TypeFace = cp2;
                            fp.TotalScripts++;
                        }
                        // fp was copied out of rtf before the change, so it is written back to the
                        // same major or minor slot to keep the new script entry.
                        if ((grp[cur].XmgFlags2 & 8) != 0)
                        {
                            rtf.MajorFont = fp;
                        }
                        else if ((grp[cur].XmgFlags2 & 16) != 0)
                        {
                            rtf.MinorFont = fp;
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:clrScheme"))
            {
                if (begin)
                {
                    grp[cur].XmgFlags2 |= 1073741824;
                }
                else
                {
                    tc.ResetUintFlag(ref grp[cur].XmgFlags2, 1073741824);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:dk1"))
            {
                // Each color-slot element sets ThemeClrIdx on both its opening and closing tag.
                // The slots are: dk1 0, lt1 1, dk2 2, lt2 3, accent1 to accent6 4 to 9, hlink 10,
                // folHlink 11, none 12, background1 and background2 13 and 14, text1 and text2 15
                // and 16. A following a:srgbClr writes to the slot set most recently.
                rtf.ThemeClrIdx = 0;
            }
            else if (XmlCmp(ele, EleLen, "a:dk2"))
            {
                rtf.ThemeClrIdx = 2;
            }
            else if (XmlCmp(ele, EleLen, "a:lt1"))
            {
                rtf.ThemeClrIdx = 1;
            }
            else if (XmlCmp(ele, EleLen, "a:lt2"))
            {
                rtf.ThemeClrIdx = 3;
            }
            else if (XmlCmp(ele, EleLen, "a:accent1"))
            {
                rtf.ThemeClrIdx = 4;
            }
            else if (XmlCmp(ele, EleLen, "a:accent2"))
            {
                rtf.ThemeClrIdx = 5;
            }
            else if (XmlCmp(ele, EleLen, "a:accent3"))
            {
                rtf.ThemeClrIdx = 6;
            }
            else if (XmlCmp(ele, EleLen, "a:accent4"))
            {
                rtf.ThemeClrIdx = 7;
            }
            else if (XmlCmp(ele, EleLen, "a:accent5"))
            {
                rtf.ThemeClrIdx = 8;
            }
            else if (XmlCmp(ele, EleLen, "a:accent6"))
            {
                rtf.ThemeClrIdx = 9;
            }
            else if (XmlCmp(ele, EleLen, "a:text1"))
            {
                rtf.ThemeClrIdx = 15;
            }
            else if (XmlCmp(ele, EleLen, "a:text2"))
            {
                rtf.ThemeClrIdx = 16;
            }
            else if (XmlCmp(ele, EleLen, "a:hlink"))
            {
                rtf.ThemeClrIdx = 10;
            }
            else if (XmlCmp(ele, EleLen, "a:folHlink"))
            {
                rtf.ThemeClrIdx = 11;
            }
            else if (XmlCmp(ele, EleLen, "a:background1"))
            {
                rtf.ThemeClrIdx = 13;
            }
            else if (XmlCmp(ele, EleLen, "a:background2"))
            {
                rtf.ThemeClrIdx = 14;
            }
            else if (XmlCmp(ele, EleLen, "a:none"))
            {
                rtf.ThemeClrIdx = 12;
            }
            else if (XmlCmp(ele, EleLen, "a:srgbClr"))
            {
                // For example, `<a:accent2><a:srgbClr val="ED7D31"/>` inside a:clrScheme stores
                // RGB (237,125,49) in e.ThemeColor[5]. An srgbClr outside a color scheme is
                // ignored.
                if ((begin) && ((grp[cur].XmgFlags2 & 1073741824) != 0) && (XmlAttrib(rtf, "val", out cp)))
                {
                    e.ThemeColor[rtf.ThemeClrIdx] = GetXmlHexColor(rtf, cp, tc.CLR_AUTO);
                }
            }
            return (true);
        }
        // args are of form color="value" color='value'  color=value      there are no assertions about just one space between fields.
        // att will be set to \0 if not found
        // makes sure att does not occur in quotes
        internal bool ExtractHtmlAttrib(string args, string locate, out string OutText)
        {
            return (ExtractHtmlAttrib2(args, locate, out OutText, '=', '\0'));
        }
        /// <summary>
        /// Looks up one name in an attribute string. If args, AssignChar and delim are the same as
        /// on the previous call, the pairs cached in AttrString and AttrValue are searched
        /// case-insensitively. Otherwise the string is parsed again and the cache is refilled. A
        /// null args is treated as empty, and OutText is "" whenever the name is not found.
        /// </summary>
        internal bool ExtractHtmlAttrib2(string args, string locate, out string OutText, 
            char AssignChar,char delim)
        {
            string CurWord;
            string value;
            int m;
            string foundItem = "";
            bool ok = false;
            OutText = "";
            if (args == null) args = "";
            if ((args == AttrArgs) && (AttrAssignChar == AssignChar) && (AttrDelim == delim) && (AttrCount < 30))
            {
                for (int i = 0; i < AttrCount; i++)
                {
                    if (String.Compare(locate, AttrString[i], true, CultureInfo.InvariantCulture) == 0)
                    {
                        OutText = AttrValue[i];
                        // Values for the name "style" are always returned in lower case, on both
                        // the cached path and the fresh path.
                        if (locate == "style")
                        {
                            OutText = OutText.ToLower();
                        }
                        return (true);
                    }
                }
                return (false);
            }
            // The cache key is recorded before parsing, so the next call with the same arguments
            // takes the cached branch above.
            AttrArgs = args;
            AttrAssignChar = AssignChar;
            AttrDelim = delim;
            AttrCount = 0;
            int offset = 0;
            // Each ExtractNextPair call parses the remainder from offset and returns how many
            // characters it consumed. Parsing stops when it returns 0, which means nothing but
            // spaces is left.
            while ((m = ExtractNextPair(args.Substring(offset), out CurWord, out value,AssignChar, delim)) > 0)
            {
                // At most 29 pairs are stored in the cache. Pairs beyond that are still compared
                // with locate but are not cached.
                if (AttrCount+1 < 30)
                {
                    AttrString[AttrCount] = CurWord;
                    AttrValue[AttrCount] = value;
                    AttrCount++;
                }
                // When a name occurs more than once, the first occurrence supplies the value.
                if ((!ok) && (OurCmp(CurWord, locate)))
                {
                    foundItem = value;
                    ok = true;
                }
                offset += m;
            }
            if (ok)
            {
                OutText = foundItem;
                if (locate == "style")
                {
                    OutText = OutText.ToLower();
                }
                return (true);
            }
            OutText = "";
            return (false);
        }
        internal Color ExtractHtmlColor(string str)
        {
            bool IsColor;
            return (ExtractHtmlColor2(str, out IsColor, false));
        }
        /// <summary>
        /// Parses an HTML color. Empty input gives white with IsColor false. "transparent" gives
        /// ToColor(0x00ffffff). Anything else goes through ColorTranslator.FromHtml, which accepts
        /// forms such as "#RRGGBB" and named colors. With ForceWhite, a white result is swapped for
        /// tc.CLR_WHITE_FORCE.
        /// </summary>
        internal Color ExtractHtmlColor2(string str, out bool IsColor, bool ForceWhite)
        {
            IsColor = false;
            str = str.Trim();
            if ((str == null) || (str.Length == 0))
            {
                return (tc.CLR_WHITE);
            }
            IsColor = true;
            if (OurCmp(str, "transparent"))
            {
                return (ToColor(0x00ffffff));
            }
            Color m_Color = tc.CLR_WHITE;
            try
            {
                // ColorTranslator.FromHtml throws on text it cannot parse. In that case the older
                // parser handles the string and decides IsColor itself.
                m_Color = ColorTranslator.FromHtml(str);
                if ((ForceWhite) && (IsSameColor(m_Color, tc.CLR_WHITE)))
                {
                    m_Color = tc.CLR_WHITE_FORCE;
                }
            }
            catch (Exception)
            {
                m_Color = OldExtractHtmlColor2(str, out IsColor, ForceWhite);
            }
            return (m_Color);
        }
        /// <summary>
        /// Reads one name/value pair from the start of str and returns the number of characters
        /// consumed. Example with '=' and delim '\0': ` color="red" size=3` skips 1 space, takes
        /// "color", steps past '=', sees '"' and reads "red" up to the closing quote, then returns
        /// 12. The next call on ` size=3` gives "size" and "3".
        /// </summary>
        internal int ExtractNextPair(string str, out string CurWord, out string value,
            char AssignChar, char delim)
        {
            char c_dquote = '"';		// literal character
            char c_quote = '\'';		// literal character
            char c_match = '\0';
            int quote = 0;
            bool DoQuote = false;
            CurWord = value = "";
            int len = str.Length;
            if (len == 0) return (0);
            int index = 0;
            // skip over all spaces
            while ((index < len) && (str[index] == ' '))
            {
                index++;
            }
            if (index == len)
            {
                return (0);
            }
            quote = index;
            // '=' always ends the name, even when AssignChar is ':'. So the style parser also
            // accepts "name=value".
            while ((index < len) && ((str[index] != AssignChar) && (str[index] != '=') && (str[index] != ' ')))
            {
                index++;
            }
            int clen = index - quote;
            CurWord = str.Substring(quote, clen);
            if (index == len)
            {
                return (index);
            }
            // position to next non-space
            while ((index < len) && (str[index] == ' '))
            {
                index++;
            }
            if (index == len)
            {
                return (index);
            }
            // A name with no assignment returns with an empty value. The index it returns points
            // at the next word, which becomes the next pair.
            if ((str[index] != AssignChar) && (str[index] != '='))
            {
                return (index);
            }
            index++;
            // position to next non-space
            while ((index < len) && (str[index] == ' '))
            {
                index++;
            }
            if (index == len)
            {
                return (index);
            }
            // should find quote
            if ((str[index] == c_dquote) || (str[index] == c_quote))
            {
                DoQuote = true;
                c_match = str[index];
                index++;
            }
            quote = index;                          // start of value
            // For unquoted values c_match stays '\0', so the loop ends at the string end, or at
            // the space or delimiter checks below.
            while ((index < len) && (str[index] != c_match))
            {
                if (!DoQuote)
                {
                    // A delim of '\0' means a space ends an unquoted value. Any other delim ends
                    // it only at that character, so spaces stay inside the value.
                    if ((delim == 0) && (str[index] == ' '))
                    {
                        break;
                    }
                    if (str[index] == delim)
                    {
                        break;
                    }
                }
                index++;
            }
            clen = index - quote;
            value = str.Substring(quote, clen);
            if ((index < len) && (str[index] == c_match))
            {
                index++;
            }
            // The trailing delimiter is consumed here, so the next call starts at the next pair's
            // name.
            if ((index < len) && (delim != 0) && (str[index] == delim))
            {
                index++;
            }
            return (index);
        }
        /// <summary>
        /// Parses CSS-like text with ':' between name and value and ';' between pairs. For example,
        /// in `color: red; font-size:12pt`, looking up "font-size" gives "12pt".
        /// </summary>
        internal bool ExtractStyleAttrib(string args, string locate, out string OutText)
        {

            return (ExtractHtmlAttrib2(args, locate, out OutText, ':', ';'));
        }
        /// <summary>
        /// Takes rtf.FieldCode and removes its leading spaces. For FieldId 8 or 10, it also strips
        /// a leading `\@` switch and the spaces after it, then writes the result back. A null
        /// FieldCode is left alone, and the method always returns true.
        /// </summary>
        internal bool FixXmlFieldInst(tc.ClsRtf rtf)
        {
            if (rtf.FieldCode != null)
            {
                string newcode,tmp;
                int i, j;
                newcode = rtf.FieldCode;
                rtf.FieldCode = null;
                tmp = newcode;
                j = tmp.Length;
                for (i = 0; i < j; i++)
                {
                    if (tmp[i] != ' ')
                    {
                        break;
                    }
                }
                newcode = tmp.Substring(i);
                if ((rtf.FieldId == 8) || (rtf.FieldId == 10))
                {
                    if ((newcode.Length >= 2) &&
                        (newcode[0] == '\\') &&
                        (newcode[1] == '@'))
                    {
                        tmp = newcode;
                        j = tmp.Length;
                        for (i = 2; i < j; i++)
                        {
                            if (tmp[i] != ' ')
                            {
                                break;
                            }
                        }
                        newcode = tmp.Substring(i);
                    }
                    if ((newcode.Length > 0) &&
                        (newcode[0] == '\"'))
                    {
                        ExtractQuotedText(newcode);
                    }
                }
                rtf.FieldCode = newcode;
            }
            return (true);
        }
        /// <summary>
        /// Copies inherited properties into each style from the styles on its BasedOn chain. A
        /// property is copied only where the style's own mask lacks that bit and the ancestor's
        /// mask has it. Bit 16 of flags marks styles already visited on the current walk, and the
        /// walk goes on only through ancestors with flag bit 4. The method always returns true.
        /// </summary>
        internal bool FlattenXmlStyles(tc.ClsRtf rtf)
        {
            int i, j;
            int based;
            for (i = 0; i < e.TotalSID; i++)
            {
                if (e.StyleId[i].BasedOn >= 0)
                {
                    // A style based on itself is re-pointed to style 0 before its chain is walked.
                    if (e.StyleId[i].BasedOn == i)
                    {
                        e.StyleId[i].BasedOn = 0;
                    }
                    // The visited marks are cleared for every style before each walk. This makes
                    // the method quadratic in TotalSID, but a loop in one chain stops that walk
                    // without affecting the others.
                    for (j = 0; j < e.TotalSID; j++)
                    {
                        tc.ResetUintFlag(ref e.StyleId[j].flags, 16);
                    }
                    e.StyleId[i].flags |= 16;
                    based = e.StyleId[i].BasedOn;
                    while (based >= 0)
                    {
                        if (e.StyleId[based].BasedOn == based)
                        {
                            e.StyleId[based].BasedOn = 0;
                        }
                        // Reaching a style already marked on this walk means the chain loops back,
                        // so the walk stops there.
                        if ((e.StyleId[based].flags & 16) != 0)
                        {
                            break;
                        }
                        e.StyleId[based].flags |= 16;

                        int RogueStyle;
                        int My_charmask;
                        int From_charmask;

                        // Copies style bits that the ancestor defines and this style does not. For
                        // example, with parent style 011 and mask 011, and child style 000 and
                        // mask 001, RogueStyle is 011 & 011 & ~001 = 010. The child ends with
                        // style 010 and mask 011.
                        RogueStyle = e.StyleId[based].style;
                        RogueStyle &= e.StyleId[based].StyleMask;
                        RogueStyle &= ~(e.StyleId[i].StyleMask);
                        e.StyleId[i].style |= RogueStyle;
                        e.StyleId[i].StyleMask |= e.StyleId[based].StyleMask;

                        My_charmask = e.StyleId[i].CharMask;
                        From_charmask = e.StyleId[based].CharMask;
                        if (((My_charmask & CMASK_FONT) == 0) && ((From_charmask & CMASK_FONT) != 0))
                        {
                            e.StyleId[i].TypeFace = e.StyleId[based].TypeFace;
                        }
                        if (((My_charmask & 1024) == 0) && ((From_charmask & 1024) != 0))
                        {
                            e.StyleId[i].TypeFaceDB = e.StyleId[based].TypeFaceDB;
                        }
                        if (((My_charmask & 4096) == 0) && ((From_charmask & 4096) != 0))
                        {
                            e.StyleId[i].TypeFaceHi = e.StyleId[based].TypeFaceHi;
                        }
                        if (((My_charmask & 2048) == 0) && ((From_charmask & 2048) != 0))
                        {
                            e.StyleId[i].TypeFaceCs = e.StyleId[based].TypeFaceCs;
                        }
                        if (((My_charmask & 2) == 0) && ((From_charmask & 2) != 0))
                        {
                            e.StyleId[i].TwipsSize = e.StyleId[based].TwipsSize;
                        }
                        if (((My_charmask & 8) == 0) && ((From_charmask & 8) != 0))
                        {
                            e.StyleId[i].TextColor = e.StyleId[based].TextColor;
                        }
                        if (((My_charmask & 16) == 0) && ((From_charmask & 16) != 0))
                        {
                            e.StyleId[i].TextBkColor = e.StyleId[based].TextBkColor;
                        }
                        if (((My_charmask & 128) == 0) && ((From_charmask & 128) != 0))
                        {
                            e.StyleId[i].UlineColor = e.StyleId[based].UlineColor;
                        }
                        if (((My_charmask & 4) == 0) && ((From_charmask & 4) != 0))
                        {
                            e.StyleId[i].expand = e.StyleId[based].expand;
                        }
                        if (((My_charmask & 32) == 0) && ((From_charmask & 32) != 0))
                        {
                            e.StyleId[i].offset = e.StyleId[based].offset;
                        }
                        if (((My_charmask & 512) == 0) && ((From_charmask & 512) != 0))
                        {
                            e.StyleId[i].CharScaleX = e.StyleId[based].CharScaleX;
                        }
                        if (((My_charmask & 8192) == 0) && ((From_charmask & 8192) != 0))
                        {
                            e.StyleId[i].lang = e.StyleId[based].lang;
                        }
                        // Merging the ancestor's mask into this style means properties already
                        // taken from a nearer ancestor are not overwritten by one further up the
                        // chain.
                        e.StyleId[i].CharMask |= From_charmask;

                        // Paragraph properties are inherited only when both this style and the
                        // ancestor have type 2. My_charmask and From_charmask are reused here to
                        // hold ParaMask values.
                        if ((e.StyleId[i].type == 2) && (e.StyleId[based].type == 2))
                        {
                            My_charmask = e.StyleId[i].ParaMask;
                            From_charmask = e.StyleId[based].ParaMask;
                            if (((My_charmask & 8192) == 0) && ((From_charmask & 8192) != 0))
                            {
                                e.StyleId[i].LeftIndentTwips = e.StyleId[based].LeftIndentTwips;
                            }
                            if (((My_charmask & 262144) == 0) && ((From_charmask & 262144) != 0))
                            {
                                e.StyleId[i].RightIndentTwips = e.StyleId[based].RightIndentTwips;
                            }
                            if (((My_charmask & 524288) == 0) && ((From_charmask & 524288) != 0))
                            {
                                e.StyleId[i].FirstIndentTwips = e.StyleId[based].FirstIndentTwips;
                            }
                            if (((My_charmask & 8) == 0) && ((From_charmask & 8) != 0))
                            {
                                // The 3075 group of ParaFlags is replaced as a whole by the
                                // ancestor's bits. The single-bit cases below only OR the
                                // ancestor's bit in and never clear it.
                                tc.ResetUintFlag(ref e.StyleId[i].ParaFlags, 3075);
                                e.StyleId[i].ParaFlags |= (e.StyleId[based].ParaFlags & 3075);
                            }
                            if (((My_charmask & 131072) == 0) && ((From_charmask & 131072) != 0))
                            {
                                e.StyleId[i].ParaFlags |= (e.StyleId[based].ParaFlags & 1048576);
                            }
                            if (((My_charmask & 16) == 0) && ((From_charmask & 16) != 0))
                            {
                                e.StyleId[i].ParaFlags |= (e.StyleId[based].ParaFlags & 16384);
                            }
                            if (((My_charmask & 32) == 0) && ((From_charmask & 32) != 0))
                            {
                                e.StyleId[i].ParaFlags |= (e.StyleId[based].ParaFlags & 32768);
                            }
                            if (((My_charmask & 256) == 0) && ((From_charmask & 256) != 0))
                            {
                                e.StyleId[i].ParaFlags |= (e.StyleId[based].ParaFlags & PARA_BOX);
                                e.StyleId[i].ParaBorderColor = e.StyleId[based].ParaBorderColor;
                            }
                            if (((My_charmask & 64) == 0) && ((From_charmask & 64) != 0))
                            {
                                tc.ResetUintFlag(ref e.StyleId[i].pflags, 32);
                                e.StyleId[i].pflags |= (e.StyleId[based].pflags & 32);
                            }
                            if (((My_charmask & 512) == 0) && ((From_charmask & 512) != 0))
                            {
                                e.StyleId[i].shading = e.StyleId[based].shading;
                            }
                            if (((My_charmask & 65536) == 0) && ((From_charmask & 65536) != 0))
                            {
                                e.StyleId[i].ParaFlow = e.StyleId[based].ParaFlow;
                            }
                            if (((My_charmask & 4096) == 0) && ((From_charmask & 4096) != 0))
                            {
                                e.StyleId[i].SpaceBefore = e.StyleId[based].SpaceBefore;
                                e.StyleId[i].SpaceAfter = e.StyleId[based].SpaceAfter;
                                e.StyleId[i].SpaceBetween = e.StyleId[based].SpaceBetween;
                                e.StyleId[i].LineSpacing = e.StyleId[based].LineSpacing;
                            }
                            if (((My_charmask & 1024) == 0) && ((From_charmask & 1024) != 0))
                            {
                                e.StyleId[i].ParaBkColor = e.StyleId[based].ParaBkColor;
                            }
                            if (((My_charmask & 4) == 0) && ((From_charmask & 4) != 0))
                            {
                                e.StyleId[i].OutlineLevel = e.StyleId[based].OutlineLevel;
                            }
                            if (((My_charmask & 1) == 0) && ((From_charmask & 1) != 0))
                            {
                                e.StyleId[i].RtfLs = e.StyleId[based].RtfLs;
                            }
                            if (((My_charmask & 2) == 0) && ((From_charmask & 2) != 0))
                            {
                                e.StyleId[i].lvl = e.StyleId[based].lvl;
                            }
                            if (((My_charmask & 2048) == 0) && ((From_charmask & 2048) != 0))
                            {
                                e.StyleId[i].TabId = e.StyleId[based].TabId;
                            }
                            e.StyleId[i].ParaMask |= From_charmask;
                        }
                        // An ancestor without flag bit 4 ends the walk after its own properties
                        // are merged, so its BasedOn is not followed.
                        if ((e.StyleId[based].flags & 4) == 0)
                        {
                            break;
                        }
                        based = e.StyleId[based].BasedOn;
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Scans zip local entries in order, using one read position shared through ref by every
        /// read and skip helper, until it finds the entry whose name matches FilePath
        /// case-insensitively. It returns that entry's bytes, inflated if they were compressed, or
        /// null. IsValidFile becomes true once any entry header with the expected signature has
        /// been read.
        /// </summary>
        internal byte[] GetXmlFileData(int FileOrBuf, string file, byte[] buf,
            int BufLen, string FilePath, out bool IsValidFile)
        {
            int position;
            FileStream infile = null;
            byte[] newbuf = null;
            tc.StrZip zip;
            string str;
            string uStr;
            bool doit = false;
            IsValidFile = false;
            // With FileOrBuf 0 the file is opened for reading and other processes may keep writing
            // to it. Otherwise infile stays null, and buf and BufLen are passed to each helper
            // alongside it.
            if (FileOrBuf == 0)
            {
                try
                {
                    infile = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                }
                catch (Exception)
                {
                    PrintError(28, "GetXmlFileData");
                    return (null);
                }
            }
            position = 0;
            do
            {
                if (!(tc.StrZip.Read(infile, buf, ref position, BufLen, out zip)))
                {
                    break;
                }
                // Either signature value that differs from the expected entry signature ends the
                // scan without a result.
                if (zip.sign == 33639248)
                {
                    break;
                }
                if (zip.sign != 67324752)
                {
                    break;
                }
                IsValidFile = true;
                if (zip.FileNameLen <= 0)
                {
                    break;
                }
                if (!TerReadString(infile, buf, ref position, BufLen, zip.FileNameLen, out str))
                {
                    break;
                }
                if (strcmpi(str, FilePath) == 0)
                {
                    doit = true;
                }
                // A matched entry using a method other than 8 or 0 ends the scan, and null is
                // returned.
                if ((doit) && (zip.method != 8) && (zip.method != 0))
                {
                    break;
                }
                // When ExtraLen is 0, two bytes are still peeked. If they form type 0x554e, a
                // 2-byte length follows and that many bytes are skipped. Otherwise the peek is
                // undone by skipping back 2.
                if (zip.ExtraLen > 0)
                {
                    TerFarSkip(infile, buf, ref position, BufLen, zip.ExtraLen);
                }
                else
                {
                    int type = 0;
                    int xlen = 0;
                    if (!TerReadString(infile, buf, ref position, BufLen, 2, out uStr))
                    {
                        break;
                    }
                    if (uStr.Length != 2)
                    {
                        break;
                    }
                    // The two characters are combined low byte first. For example, characters 0x4E
                    // then 0x55 give 0x554e.
                    type = (uStr[1] << 8) + uStr[0];
                    if (type == 0x554e)
                    {
                        if (!TerReadString(infile, buf, ref position, BufLen, 2, out uStr))
                        {
                            break;
                        }
                        if (uStr.Length != 2)
                        {
                            break;
                        }
                        xlen = (uStr[1] << 8) + uStr[0];
                        if (!TerFarSkip(infile, buf, ref position, BufLen, xlen))
                        {
                            break;
                        }
                    }
                    else if (!TerFarSkip(infile, buf, ref position, BufLen, -2))
                    {
                        break;
                    }
                }
                byte[] xbuf;
                xbuf = null;
                // Only the matched entry's data is read into memory. The compressed bytes of every
                // other entry are skipped.
                if (zip.CmpSize > 0)
                {
                    if (doit)
                    {
                        if (!(TerFarRead(infile, buf, ref position, BufLen, zip.CmpSize, out xbuf)))
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (!TerFarSkip(infile, buf, ref position, BufLen, zip.CmpSize))
                        {
                            break;
                        }
                    }
                }
                if (doit)
                {
                    // Method 8 is inflated with DeflateStream, copying at most UncmpSize bytes
                    // through a buffer of up to 65536 bytes. A negative UncmpSize, or any
                    // exception while inflating, ends the scan with null.
                    if (zip.method == 8)
                    {
                        try
                        {
                            MemoryStream ms = new MemoryStream(xbuf);
                            DeflateStream decompressionStream = new DeflateStream(ms,
                                CompressionMode.Decompress);
                            if (zip.UncmpSize < 0)
                            {
                                decompressionStream.Close();
                                break;
                            }
                            MemoryStream output = new MemoryStream();
                            byte[] chunk = new byte[Math.Min(zip.UncmpSize, 65536)];
                            int total = 0;
                            int count;
                            while ((total < zip.UncmpSize) &&
                                ((count = decompressionStream.Read(chunk, 0, Math.Min(chunk.Length, zip.UncmpSize - total))) > 0))
                            {
                                output.Write(chunk, 0, count);
                                total += count;
                            }
                            decompressionStream.Close();
                            newbuf = output.ToArray();
                        }
                        catch (Exception)
                        {
                            break;
                        }
                    }
                    else if ((zip.method == 0) && (zip.CmpSize != zip.UncmpSize))
                    {
                        break;
                    }
                    else
                    {
                        newbuf = xbuf;
                    }
                }
            } while (!doit);
            if (infile != null)
            {
                infile.Close();
            }
            if ((!doit) && (newbuf != null))
            {
                newbuf = null;
            }
            return (newbuf);
        }
        /// <summary>
        /// Extracts InnerFile from the archive, parses it as XML and selects item as an XPath.
        /// OutText receives the named attribute's value, or the node's InnerText when attrib is
        /// empty. The method returns false when parsing, selection or the attribute collection
        /// fails. It returns true with OutText null when the entry is missing or the attribute is
        /// not present.
        /// </summary>
        bool GetXmlFileItemAttrib(tc.ClsRtf rtf, int input, 
            string InFile, byte[] InBuf, string InnerFile,
            string prefix,string uri,string item, string attrib,out string OutText)
        {
            bool IsValidFile;
            int size = 0;
            XmlNode node = null;
            OutText = null;
            if (InBuf != null)
            {
                size = InBuf.Length;
            }
            byte[] buf = GetXmlFileData(input, InFile, InBuf, size, InnerFile, out IsValidFile);
            if (buf != null)
            {
                MemoryStream ms = new MemoryStream(buf);
                XmlDocument doc = new XmlDocument();
                // With XmlResolver null, XmlDocument does not fetch external DTDs or entities
                // while loading.
                doc.XmlResolver = null;
                try
                {
                    doc.Load(ms);
                }
                catch (Exception)
                {
                    return (false);
                }
                try
                {
                    if (prefix.Length > 0)
                    {
                        XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                        nsmgr.AddNamespace(prefix, uri);
                        node = doc.SelectSingleNode(item, nsmgr);
                    }
                    else
                    {
                        node = doc.SelectSingleNode(item);
                    }
                }
                catch (Exception)
                {
                }
                // Without a prefix, a prefixed path is retried by deriving a namespace from the
                // path itself. For example, "/w:document/w:body" gives prefix "w" and uri
                // "document", the text after the colon up to the next '/'. A path with no colon is
                // not retried.
                if ((node == null) && (prefix.Length == 0))
                {
                    int start = -1;
                    int end = 0;
                    int i;
                    for (i = 0; i < item.Length; i++)
                    {
                        if (item[i] == '/')
                        {
                            continue;
                        }
                        if (start < 0)
                        {
                            start = end = i;
                        }
                        if (item[i] == ':')
                        {
                            break;
                        }
                        end = i;
                    }
                    if ((start >= 0) && ((i + 1) < item.Length))
                    {
                        prefix = item.Substring(start, end - start + 1);
                        uri = item.Substring(i + 1);
                        for (i = 0; i < uri.Length; i++)
                        {
                            if (uri[i] == '/')
                            {
                                break;
                            }
                        }
                        if (i < uri.Length)
                        {
                            uri = uri.Substring(0, i);
                        }
                    }
                    if (prefix.Length > 0)
                    {
                        try
                        {
                            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                            nsmgr.AddNamespace(prefix, uri);
                            node = doc.SelectSingleNode(item, nsmgr);
                        }
                        catch (Exception)
                        {
                            return (false);
                        }
                    }
                }
                if (node == null)
                {
                    return (false);
                }
                // The attribute is matched by its qualified Name, case-sensitively, and the first
                // match wins.
                if ((attrib != null) && (attrib.Length > 0))
                {
                    XmlAttributeCollection atts = null;
                    try
                    {
                        atts = node.Attributes;
                    }
                    catch (Exception)
                    {
                        return (false);
                    }
                    if (atts == null)
                    {
                        return (false);
                    }
                    for (int i = 0; i < atts.Count; i++)
                    {
                        XmlNode att = atts.Item(i);
                        if (att.Name == attrib)
                        {
                            OutText = att.Value;
                            break;
                        }
                    }
                }
                else
                {
                    OutText = node.InnerText;
                }
                // Newlines in the result are replaced with character 0x0F.
                if ((OutText != null) && (OutText.Length > 0))
                {
                    OutText = OutText.Replace('\n', '\xf');
                }
            }
            return (true);
        }
        /// <summary>
        /// Parses "RRGGBB" with an optional leading '#'. "auto", in any case, returns AutoColor.
        /// For example, "1F4E79" gives (31,78,121). Missing pairs stay 0, so "1F" gives (31,0,0).
        /// </summary>
        internal System.Drawing.Color GetXmlHexColor(tc.ClsRtf rtf, string str, Color AutoColor)
        {
            if (strcmpi(str, "auto") == 0)
            {
                return (AutoColor);
            }
            string cp;
            int[] l = new int[3];
            int len = str.Length;
            l[0] = l[1] = l[2] = 0;
            if ((str.Length > 0) && (str[0] == '#'))
            {
                cp = str.Substring(1);
            }
            else
            {
                cp = str;
            }
            if (len >= 2)
            {
                l[0] = HexStrToDec(cp, 2);
            }
            if (len >= 4)
            {
                l[1] = HexStrToDec(cp.Substring(2), 2);
            }
            if (len >= 6)
            {
                l[2] = HexStrToDec(cp.Substring(4), 2);
            }
            return (Color.FromArgb(l[0], l[1], l[2]));
        }
        /// <summary>
        /// Blends a bare hex color, with no '#', toward FillColor. Each channel comes out as
        /// roughly fill + (color − fill) × shading / 100, so shading 100 keeps the color and 0
        /// gives the fill. A shading outside 0–100 can push a channel outside 0–255, which
        /// Color.FromArgb rejects with an exception.
        /// </summary>
        internal Color GetXmlHexColorShading(tc.ClsRtf rtf, string str, Color AutoColor,int shading,System.Drawing.Color FillColor)
        {
            if (strcmpi(str, "auto") == 0)
            {
                return (AutoColor);
            }
            int[] l = new int[3];
            int[] c0 = new int[3];
            int[] f = new int[3];
            int str_len = str.Length;
            l[0] = l[1] = l[2] = 0;
            if (str_len >= 2)
            {
                l[0] = HexStrToDec(str, 2);
            }
            if (str_len >= 4)
            {
                l[1] = HexStrToDec(str.Substring(2), 2);
            }
            if (str_len >= 6)
            {
                l[2] = HexStrToDec(str.Substring(4), 2);
            }
            c0[0] = l[0];
            c0[1] = l[1];
            c0[2] = l[2];
            f[0] = FillColor.R;
            f[1] = FillColor.G;
            f[2] = FillColor.B;
            int i;
            // Worked example with shading 25. Color 200 over fill 0 gives 0 + 200×25/100 = 50.
            // Color 0 over fill 255 gives 0 + 255×75/100 = 191.
            for (i = 0; i < 3; i++)
            {
                if (f[i] > c0[i])
                {
                    l[i] = c0[i] + (f[i] - c0[i])*(100-shading)/100;
                }
                else if (f[i] < c0[i])
                {
                    l[i] = f[i] + (c0[i] - f[i])*shading/100;
                }
                else
                {
                    l[i] = c0[i];
                }
            }
            return (Color.FromArgb(l[0], l[1], l[2]));
        }
        /// <summary>
        /// Maps highlight names, compared case-insensitively, to fixed colors. "white" returns
        /// tc.CLR_WHITE_FORCE, while an unknown name returns tc.CLR_WHITE.
        /// </summary>
        internal Color GetXmlHilightColor(tc.ClsRtf rtf, string str)
        {

            if (strcmpi(str, "black") == 0)
            {
                return (tc.CLR_BLACK);
            }
            else if (strcmpi(str, "blue") == 0)
            {
                return (ToColor(0xff0000));
            }
            else if (strcmpi(str, "cyan") == 0)
            {
                return (ToColor(0xffff00));
            }
            else if (strcmpi(str, "green") == 0)
            {
                return (ToColor(0x008000));
            }
            else if (strcmpi(str, "magenta") == 0)
            {
                return (ToColor(0xff00ff));
            }
            else if (strcmpi(str, "yellow") == 0)
            {
                return (ToColor(UNIFORM));
            }
            else if (strcmpi(str, "red") == 0)
            {
                return (ToColor(0x0000ff));
            }
            else if (strcmpi(str, "white") == 0)
            {
                return (tc.CLR_WHITE_FORCE);
            }
            else if (strcmpi(str, "darkBlue") == 0)
            {
                return (ToColor(0x8b0000));
            }
            else if (strcmpi(str, "darkCyan") == 0)
            {
                return (ToColor(0x8b8b00));
            }
            else if (strcmpi(str, "darkGreen") == 0)
            {
                return (ToColor(0x006400));
            }
            else if (strcmpi(str, "darkMagenta") == 0)
            {
                return (ToColor(0x8b008b));
            }
            else if (strcmpi(str, "darkRed") == 0)
            {
                return (ToColor(0x00008b));
            }
            else if (strcmpi(str, "darkYellow") == 0)
            {
                return (ToColor(0x008b8b));
            }
            else if (strcmpi(str, "darkGray") == 0)
            {
                return (ToColor(0xa9a9a9));
            }
            else if (strcmpi(str, "lightGray") == 0)
            {
                return (ToColor(0xd3d3d3));
            }
            return (tc.CLR_WHITE);
        }
        /// <summary>
        /// Returns the index of the reviewer whose name matches case-insensitively. When there is
        /// no match, it takes a new slot from trk.GetReviewerSlot and stores the name there, so
        /// repeated names share one index.
        /// </summary>
        internal int GetXmlReviewerId(tc.ClsRtf rtf, string name)
        {
            int i;
            for (i = 0; i < e.TotalReviewers; i++)
            {
                if (strcmpi(e.reviewer[i].name, name) == 0)
                {
                    return (i);
                }
            }
            i = trk.GetReviewerSlot();
            e.reviewer[i].name = name;
            return (i);
        }
        /*
         1914-02-18T00:45:00Z
            0123456789012345678
         */
        internal tc.ClsDateTime  GetXmlReviewTime(tc.ClsRtf rtf, string TimeStr)
        {
            // Reads fixed offsets: year at 0–3, month at 5–6, day at 8–9, hour at 11–12 and minute
            // at 14–15. Seconds and any zone suffix are not read, and seconds are set to 0.
            string str = "";
            int offset = 0;
            int len = 4;
            if (TimeStr.Length >= (offset + len))
            {
                str = TimeStr.Substring(offset, len);
            }
            int year = ToInt(str);
            offset = 5;
            len = 2;
            if (TimeStr.Length >= (offset + len))
            {
                str = TimeStr.Substring(offset, len);
            }
            int month = ToInt(str);
            offset = 8;
            len = 2;
            if (TimeStr.Length >= (offset + len))
            {
                str = TimeStr.Substring(offset, len);
            }
            int day = ToInt(str);
            offset = 11;
            len = 2;
            if (TimeStr.Length >= (offset + len))
            {
                str = TimeStr.Substring(offset, len);
            }
            int hour = ToInt(str);
            offset = 14;
            len = 2;
            if (TimeStr.Length >= (offset + len))
            {
                str = TimeStr.Substring(offset, len);
            }
            int minute = ToInt(str);
            tc.ClsDateTime dt = new tc.ClsDateTime();
            // Field values outside DateTime's ranges, such as month 0 from an empty field, make
            // this constructor throw ArgumentOutOfRangeException.
            dt.dt = new DateTime(year, month, day, hour, minute, 0);
            return (dt);
        }
    }
}

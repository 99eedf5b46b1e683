using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace htmlpdf
{
    partial class CIn
    {
        //Push font styles onto the "font styles stack"
        internal bool PushFontStack(hc.ClsHtml html)
        {
            hc.StrStackFont[] FontStack = html.StackFont;               //Array (stack) of fonts
            hc.ClsHtmlGroup htg = html.group[html.GroupLevel];       //current group

            // The counter goes up even when the slot is out of range, so pushes and pops stay
            // paired when nesting passes 100 levels. The styles for those extra levels are just
            // not saved.
            html.LastStackFont++;
            int i = html.LastStackFont;
            // Slots 0 to 99 are the only ones written; the stack array is assumed to hold at least
            // 100 entries.
            if (i >= 0 && i < 100)
                {
                FontStack[i].FontFace = htg.FontFace;
                FontStack[i].FontSize = htg.FontSize;
                FontStack[i].PointSize = htg.PointSize;
                FontStack[i].TextColor = htg.TextColor;
                FontStack[i].TextBkColor = htg.TextBkColor;
                FontStack[i].style = htg.style;
                // The group level is stored with the styles, so a pop can tell which group the
                // saved font belongs to.
                FontStack[i].GroupLevel = html.GroupLevel;
                }
            return true;
        } /* PushFontStack */


        //Push the curent html character (from CurChar) onto a stack so it can
        //be processed later.  This is mostly useful for style files or any
        //multi-file feed.
        internal bool PushHtmlChar(hc.ClsHtml html)
        {
            // When the pushback buffer is full, an error is reported and the character is dropped.
            if (html.StackLen >= html.stack.Length)
                return PrintError("Out of HTML character stack.", 1);
            html.stack[html.StackLen] = html.CurChar;
            html.StackLen++;
            // FilePos is stepped back so the position stays in line with the character that will
            // be read again from the stack.
            html.FilePos--;                 //compensate for the fact that we already got it
            return true;
        } /* PushHtmlChar */


        //Push a new html group onto the html group stack.  This new group is
        //a copy of the previous group and all changes made in this group will
        //be lost when the group ends.
        internal bool PushHtmlGroup(hc.ClsHtml html)
        {
            // The array grows 50 levels beyond the current one, plus one extra slot, so the copy
            // into GroupLevel + 1 below always has room.
            if (html.GroupLevel + 1 >= e.MaxHtmlGroups)
                {
                e.MaxHtmlGroups = html.GroupLevel + 50;
                html.group = ReAlloc(html.group, e.MaxHtmlGroups + 1);
                }
            html.GroupLevel++;
            // Level 0 is the base group and has nothing to copy from. Deeper levels start as a
            // copy of their parent, so changes made inside stay local and are dropped when the
            // group ends.
            if (html.GroupLevel > 0)
                html.group[html.GroupLevel] = html.group[html.GroupLevel - 1].Copy();
            // These counters and flags belong to one group only and must not be inherited from the
            // parent copy.
            html.group[html.GroupLevel].ControlCount = 0;             //no controls yet in this group
            html.group[html.GroupLevel].IgnoredLevels = 0;            //not ignoring levels
            html.group[html.GroupLevel].StyPropUsed = 0;              //not using styles to override group properties
            html.group[html.GroupLevel].StyProp2Used = 0;
            html.group[html.GroupLevel].TextAftObject = false;        //no text encountered yet after OBJECT tag
            html.group[html.GroupLevel].ParaAftObject = false;        //tells if a ParaChar was encountered after OBJECT tag started
            return true;
        } /* PushHtmlGroup */


        //Push table pointers and level onto the STACK.  This saves the current
        //table information so we can start a new table.
        internal bool PushTableStack(hc.ClsHtml html)
        {
            int i;
            int sp = html.TableStackCount;
            // Past 19 saved tables nothing is stored. The count still goes up so the matching pop
            // at the end of the table stays balanced.
            if (html.TableStackCount >= 19)             //waaay too deep.  just ignore
            {
                html.TableStackCount++;                     //for ending
                return true;
            }
            if (sp < 0) sp = 0;
            // Two extra slots are allocated beyond TableLevel so that index TableLevel is valid
            // and there is one spare.
            html.TableStack[sp].table = new hc.ClsHtmlTable[html.TableLevel + 2];
            for (i = 0; i <= html.TableLevel; i++)
                {
                html.TableStack[sp].table[i] = html.table[i];
                }
            html.TableStack[sp].InTable = html.InTable;
            html.TableStack[sp].TableLevel = html.TableLevel;
            html.TableStackCount++;
            // Every one of the 19 table slots is replaced with a new object, so the new table
            // cannot change the saved ones. The saved array keeps the references to the old
            // objects.
            for (i = 0; i < 19; i++)
                html.table[i] = new hc.ClsHtmlTable();
            html.InTable = false;
            html.TableLevel = 0;
            return true;
        } /* PushTableStack */


        internal void RadioButtonCheckedChanged(Object sender, EventArgs ev)
        {
            RadioButton rb = (RadioButton)sender;
            int I;
            string s;

            if (rb.Checked)
                {
                for (I = 0; I < e.TotalFields; I++)
                    {
                    if (e.InField[I].ctl == (Control)sender)
                        break;
                    }
                if (I != e.TotalFields)
                    {
                    s = e.InField[I].name;
                    for (I = 0; I < e.TotalFields; I++)
                        {
                        // Radio buttons (type 1) that share the name form a group and are
                        // unchecked by hand. Each uncheck raises this handler again, but with
                        // Checked false, so nothing recurses.
                        if (e.InField[I].ctl != ((Control)sender) && e.InField[I].name == s && e.InField[I].type == 1)
                            {
                            rb = (RadioButton)e.InField[I].ctl;
                            rb.Checked = false;
                            }
                        }
                    }
                }
        } /* RadioButtonCheckedChanged */

        internal void RadioButtonClick(Object sender, EventArgs ev)
        {
            RadioButton rb = (RadioButton)sender;
            // A click always checks the button, so clicking a checked radio never clears it. The
            // handler above then clears the rest of the group.
            rb.Checked = true;
        } /* RadioButtonClick */


        //Read styles from the current HTML tag being processed.
        internal bool ReadFontStyles(hc.ClsHtml html)
        {
            return ReadFontStyles2(html, false);
        } /* ReadFontStyles */


        internal bool ReadFontStyles2(hc.ClsHtml html, bool UseOnlyAvailableFont)
        {
            string s;             //local variables 
            hc.ClsHtmlGroup htg = html.group[html.GroupLevel];

            if (ExtractHtmlAttrib(html.CtrlArgs, "style", out s))
                {
                // An inline color wins. If there is none, a color from a style sheet flagged by
                // bit 256 is applied instead.
                if (ExtractSpanStyleAttrib(s, "color", out e.TempString))
                    htg.TextColor = ExtractColor(e.TempString);
                else if (True(htg.StyPropUsed & 256))
                    htg.TextColor = htg.StyColor;

                //Allow in-line background color
                if (strcmpi(html.CurWord, "span") == 0 || strcmpi(html.CurWord, "font") == 0)
                {
                    //colour may have image -- just find 1st attribute e.g.
                    // background: url(bg.gif) #ff7633;
                    if (ExtractSpanStyleAttrib(s, "background", out e.TempString))
                    {
                        // Values that contain an image url or transparent are skipped entirely, so
                        // the group background is left as it was.
                        if (e.TempString.IndexOf("transparent") < 0 &&
                          e.TempString.IndexOf("url") < 0)
                        {     //ignore transparent
                            int i = e.TempString.IndexOf(' ');
                            // Only the first space-separated token is kept, so with "red url(x)"
                            // the color is read, but a value that starts with an image is not
                            // picked up.
                            if (i > 0)      //there may be an image spec before color
                            {
                                e.TempString = e.TempString.Substring(0, i);
                            }
                            htg.TextBkColor = ExtractColor(e.TempString);
                        }
                    }
					else if (ExtractSpanStyleAttrib(s, "background-color", out e.TempString))
                    {
                        if (strcmpi(e.TempString, "transparent") != 0)     //ignore transparent
                            htg.TextBkColor = ExtractColor(e.TempString);
                    }
                    else if (True(htg.StyPropUsed & 512))
						htg.TextBkColor = htg.StyBkColor;
						
				}

                if (ExtractSpanStyleAttrib(s, "font-family", out e.TempString))
                {
                    // Font face names are cut to 31 characters, the same limit used for the quoted
                    // face in the font shorthand below.
                    if (e.TempString.Length > 31)
                        e.TempString = e.TempString.Substring(0, 31);
                    htg.FontFace = e.TempString;
                }

                if (ExtractSpanStyleAttrib(s, "font-size", out e.TempString))
                    {
                    int len = e.TempString.Length;
                    // For "12pt", the two-letter unit is removed and ToInt takes the leading
                    // number, giving 12.
                    if (len > 2 && OurCmp(e.TempString.Substring(len - 2), "pt"))
                        {
                        e.TempString = e.TempString.Substring(0, len - 2);
                        htg.PointSize = ToInt(e.TempString);         //just get leading numeric part
                        }
                    else if (len > 2 && OurCmp(e.TempString.Substring(len - 2), "px"))
                        {
                        e.TempString = e.TempString.Substring(0, len - 2);
                        // Pixels are converted using the screen resolution: 16px at 96 dpi gives
                        // 16 * 72 / 96 = 12 points.
                        htg.PointSize = MulDiv(ToInt(e.TempString), 72, e.ScrResY);
                        }
                    else if (len > 2 && OurCmp(e.TempString.Substring(len - 2), "em"))
                        {
                        // em is relative to the parent group's point size. At document level, or
                        // when the parent has no size, the first default font is used: 1.5em of
                        // 10pt gives 15.
                        int FontSize = (html.GroupLevel > 0) ? html.group[html.GroupLevel - 1].PointSize : 0;
                        if (FontSize == 0)
                            FontSize = e.HtsFont[0].PointSize;   //we're at document level -- use defaults
                        e.TempString = e.TempString.Substring(0, len - 2);
                        htg.PointSize = (int)(FontSize * ToDouble(e.TempString));
                        }
                    else if (len > 0 && OurCmp(e.TempString.Substring(len - 1), "%"))
                        {
                        // Percentages are relative to the base group's size, not the parent's. For
                        // example, 150% of 10pt gives 15.
                        int FontSize = (html.group[0].PointSize > 0) ? html.group[0].PointSize : e.HtsFont[0].PointSize;
                        e.TempString = e.TempString.Substring(0, len - 1);
                        int i = ToInt(e.TempString);
                        htg.PointSize = MulDiv(FontSize, i, 100);
                        }
                    else if (OurCmp(e.TempString, "xx-large"))
                        htg.PointSize = e.HtsFont[0].PointSize + 10;                //this is a fudge.  Ideally the point size
                    else if (OurCmp(e.TempString, "x-large"))                       //would be based on prevailing font size.
                        htg.PointSize = e.HtsFont[0].PointSize + 7;
                    else if (OurCmp(e.TempString, "large"))                         //in point.  When you have pixels or whatever,
                        htg.PointSize = e.HtsFont[0].PointSize + 4;                 //it may be close to possible.
                    else if (OurCmp(e.TempString, "medium"))
                        htg.PointSize = e.HtsFont[0].PointSize;
                    else if (OurCmp(e.TempString, "small"))
                        htg.PointSize = e.HtsFont[0].PointSize - 2;
                    else if (OurCmp(e.TempString, "x-small"))
                        htg.PointSize = e.HtsFont[0].PointSize - 3;
                    else if (OurCmp(e.TempString, "xx-small"))
                        htg.PointSize = e.HtsFont[0].PointSize - 4;
                    // Clearing FontSize leaves PointSize as the only size in effect. This also
                    // happens when the value matched no unit or keyword.
                    htg.FontSize = 0;
                    }

                if (ExtractSpanStyleAttrib(s, "text-decoration", out e.TempString))
                    {
                    if (e.TempString.IndexOf("underline") >= 0)
                        htg.style |= 1;
                    if (e.TempString.IndexOf("line-through") >= 0)
                        htg.style |= 8;
                    }

                if (ExtractSpanStyleAttrib(s, "font-weight", out e.TempString))
                    {
                    if (e.TempString.IndexOf("bold") >= 0)
                        htg.style |= 2;
                    else if (strcmpi(e.TempString, "normal") == 0)
                        hc.ResetUintFlag(ref htg.style, 2);
                    }

                if (ExtractSpanStyleAttrib(s, "font-style", out e.TempString))
                    {
                    if (e.TempString.IndexOf("italic") >= 0)
                        htg.style |= 4;
                    }


                if (ExtractSpanStyleAttrib(s, "vertical-align", out e.TempString))
                    {
                    if (e.TempString.IndexOf("super") >= 0)        //super or sup works fine
                        htg.style |= 16;
                    else if (e.TempString.IndexOf("sub") >= 0)     //could be sub scripts
                        htg.style |= 32;
                    }

                //Allow in-line "text-transform" processing -- basic value of uppercase
                if (ExtractSpanStyleAttrib(s, "text-transform", out e.TempString))
                {
                    // Any value other than uppercase, including lowercase or capitalize, turns off
                    // the uppercase flag.
                    if (e.TempString.IndexOf("uppercase") >= 0)
                        htg.style |= 65536;
                    else
                        hc.ResetUintFlag(ref htg.style, 65536);
                }


                //This will pick up everything except the newer "attributes" (font-family, font-size and font-style)
                if (ExtractSpanStyleAttrib(s, "font", out e.TempString))
                    {
                    if (e.TempString.IndexOf("underline") >= 0)
                        htg.style |= 1;
                    if (e.TempString.IndexOf("line-through") >= 0)
                        htg.style |= 8;
    
                    if (e.TempString.IndexOf("bold") >= 0)
                        htg.style |= 2;
                    if (e.TempString.IndexOf("italic") >= 0)
                        htg.style |= 4;
                    if (e.TempString.IndexOf("super") >= 0)
                        htg.style |= 16;
                    else if (e.TempString.IndexOf("sub") >= 0)          
                        htg.style |= 32;

                    // Without "pt", the size keywords are checked in this order so that "x-large"
                    // is matched before "large". "xx-large" also lands on +10 here.
                    if (e.TempString.IndexOf("pt") < 0)
                        {
                        if (e.TempString.IndexOf("x-large") >= 0)
                            htg.PointSize = e.HtsFont[0].PointSize + 10;
                        else if (e.TempString.IndexOf("large") >= 0)
                            htg.PointSize = e.HtsFont[0].PointSize + 4;
                        else if (e.TempString.IndexOf("small") >= 0)
                            htg.PointSize = e.HtsFont[0].PointSize - 2;
                        }
                    else
                        {
                        string s2 = e.TempString;
                        int i;
                        // The number is read backwards from just before "pt", taking digits and
                        // dots. For "bold 12pt Arial", s2 is "bold 12", the loop stops at the
                        // space, and 12 is used.
                        i = s2.IndexOf("pt");
                        s2 = s2.Substring(0, i);                   
                        i = s2.Length;
                        if (i > 0)
                            {
                            for (i = i - 1; i >= 0; i--)
                                {
                                if (!(s2[i] >= '0' && s2[i] <= '9' || s2[i] == '.'))
                                    break;
                                }
                            s2 = s2.Substring(i + 1);
                            htg.PointSize = (int)ToDouble(s2);
                            }
                        }
                    htg.FontSize = 0;

                    // Double quotes are tried first. Only if there are none is a single-quoted
                    // face name looked for.
                    char QuoteChar = '\"';
                    int i1 = e.TempString.IndexOf(QuoteChar);
                    if (i1 < 0)
                        {
                        QuoteChar = '\'';
                        i1 = e.TempString.IndexOf(QuoteChar);
                        }
                    if (i1 >= 0 && e.TempString.IndexOf(QuoteChar, i1 + 1) > i1)
                        {
                        string s3 = e.TempString.Substring(i1 + 1);
                        i1 = s3.IndexOf(QuoteChar);
                        // The face name needs a closing quote that matches the opening one.
                        s3 = s3.Substring(0, i1);
                        if (s3.Length > 31)
                            s3 = s3.Substring(0, 31);
                        // For font 12 the face is switched only to a font that is installed,
                        // whatever the caller passed in.
                        if (htg.font == 12)            //there's no bar code font
                            UseOnlyAvailableFont = true;
                        if (!UseOnlyAvailableFont || tern.TerIsAvailableFont(s3))
                            htg.FontFace = s3;
                        }
                    }

                //This may be ugly: for people who don't check width --
                //Support underlining only <font> or <span> with possible CSS (but we may only be getting first property)
                if (ExtractSpanStyleAttrib(s, "border-bottom", out e.TempString))
                    {
                    if (strcmpi(html.CurWord, "font") == 0 || strcmpi(html.CurWord, "span") == 0)
                        {
                        //checking for value of border itself
                        //we don't care about border style at this point, though we could check e.TempString for "bold" or "dashed" or somesuch
                        if (ExtractBorderWidth(html, e.TempString) > 0)     //value is not 0, none, or hidden
						    {
                            htg.style |= 1;
                            }
                            //perhaps it's a color only.  Don't bother
                        }
					}
				}
            return true;
        } /* ReadFontStyles2 */

        //Read a UTF8 character and return the integer value
        char ReadUTF8(hc.ClsHtml html, char CurChar)
        {
            int i, j;
            uint[] Mask = { 0, 0x03080, 0x0E2080, 0x03C82080, 0xFA082080, 0x82082080 };
            uint v = 0;
            char c = CurChar;

            // Only characters in the range 0xC0 to 0xFF can start a multi-byte sequence here;
            // anything else, continuation bytes included, is returned unchanged without reading
            // further.
            if ((c < 0xc0) || (c > 0xff))              //all encodings start with leading 1
                return c;
            // The lead value sets how many continuation characters follow: below 224 one, below
            // 240 two, otherwise three.
            if (c < 224)
                i = 1;
            else if (c < 240)
                i = 2;
            else
                i = 3;
            v = (uint)c;

            // Each step shifts six bits left and adds the next raw character, so the marker bits
            // of every byte pile up in v and are removed in one subtraction afterwards.
            for (j = 0; j < i; j++)
                {
                v <<= 6;                  //i.e. << 1000000
                // If the input ends in mid-sequence, the lead character is returned as it was, and
                // the continuation characters already read are lost.
                if (!GetHtmlCharRaw(html))
                    return CurChar;
                v += html.CurChar;
                }
            // Mask[i] holds the combined marker bits for a sequence of i + 1 bytes. For example,
            // 0xC3 0xA9 gives (0xC3 << 6) + 0xA9 = 0x3169, and 0x3169 - 0x3080 = 0xE9.
            v -= Mask[i];

            // The cast to char keeps only the low 16 bits, so a four-byte sequence cannot come out
            // whole.
            return (char)v;
        } /* ReadUTF8 */


        //Reset the html context from the fake tag
        internal bool ResetFakeTag(hc.ClsHtml html)
        {
            html.CurWord = e.SaveHtml.CurWord;
            html.CtrlArgs = e.SaveHtml.CtrlArgs;
            html.GroupBegin = e.SaveHtml.GroupBegin;
            html.GroupEnd = e.SaveHtml.GroupEnd;
            html.IsControlWord = e.SaveHtml.IsControlWord;
            html.IsFakeTag = false;
            return true;
        } /* ResetFakeTag */


        //Resize all the frames using their ClsFrame values.  It is assumed that the ClsFrame struct
        //members are correct and only the actual frames need to be resized.  Currently this routine
        //is only called after going into print preview.
        internal bool ResizeFrames(hc.ClsFrame FrameSet)
        {
            int i;
            int divide = 0;
            // Both branches leave divide at 0, so frames are sized exactly to their stored width
            // and height.
            if (True(FrameSet.flags & 1))
                divide = 0;

            for (i = 0; i < FrameSet.TotalFrames; i++)
                {
                hc.ClsFrame cf = FrameSet.child[i];
                // Empty child slots are skipped. Nested framesets are resized recursively before
                // moving on to their siblings.
                if (cf == null)
                    continue;
                if (cf.IsFrameSet)
                    {
                    ResizeFrames(cf);
                    continue;
                    }

                // Only frames that have an editor control attached are moved.
                if (cf.htn != null)
                    {
                    cf.htn.tern.Location = new Point(cf.x, cf.y);
                    cf.htn.tern.Size = new Size(cf.width - divide, cf.height - divide);
                    }
                }
            return true;
        } /* ResizeFrames */


        /// <summary>
        /// The same field list is used in both directions. save copies the live values into
        /// SaveGroup, and false restores them. Any field added to one side must be added to the
        /// other.
        /// </summary>
        internal bool SaveGroupProps(hc.ClsHtml html, int CurGroup, bool save)
        {
            hc.ClsHtmlGroup[] HtmlGroup = html.group;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.font = HtmlGroup[CurGroup].font;
            else
                HtmlGroup[CurGroup].font = HtmlGroup[CurGroup].SaveGroup.font;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.style = HtmlGroup[CurGroup].style;
            else
                HtmlGroup[CurGroup].style = HtmlGroup[CurGroup].SaveGroup.style;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.TextColor = HtmlGroup[CurGroup].TextColor;
            else
                HtmlGroup[CurGroup].TextColor = HtmlGroup[CurGroup].SaveGroup.TextColor;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.TextBkColor = HtmlGroup[CurGroup].TextBkColor;
            else
                HtmlGroup[CurGroup].TextBkColor = HtmlGroup[CurGroup].SaveGroup.TextBkColor;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.expand = HtmlGroup[CurGroup].expand;
            else
                HtmlGroup[CurGroup].expand = HtmlGroup[CurGroup].SaveGroup.expand;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.CharFlow = HtmlGroup[CurGroup].CharFlow;
            else
                HtmlGroup[CurGroup].CharFlow = HtmlGroup[CurGroup].SaveGroup.CharFlow;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.SpaceBefore = HtmlGroup[CurGroup].SpaceBefore;
            else
                HtmlGroup[CurGroup].SpaceBefore = HtmlGroup[CurGroup].SaveGroup.SpaceBefore;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.SpaceAfter = HtmlGroup[CurGroup].SpaceAfter;
            else
                HtmlGroup[CurGroup].SpaceAfter = HtmlGroup[CurGroup].SaveGroup.SpaceAfter;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.SpaceBetween = HtmlGroup[CurGroup].SpaceBetween;
            else
                HtmlGroup[CurGroup].SpaceBetween = HtmlGroup[CurGroup].SaveGroup.SpaceBetween;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.LeftIndent = HtmlGroup[CurGroup].LeftIndent;
            else
                HtmlGroup[CurGroup].LeftIndent = HtmlGroup[CurGroup].SaveGroup.LeftIndent;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.FirstIndent = HtmlGroup[CurGroup].FirstIndent;
            else
                HtmlGroup[CurGroup].FirstIndent = HtmlGroup[CurGroup].SaveGroup.FirstIndent;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.RightIndent = HtmlGroup[CurGroup].RightIndent;
            else
                HtmlGroup[CurGroup].RightIndent = HtmlGroup[CurGroup].SaveGroup.RightIndent;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.InitIndent = HtmlGroup[CurGroup].InitIndent;
            else
                HtmlGroup[CurGroup].InitIndent = HtmlGroup[CurGroup].SaveGroup.InitIndent;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.shading = HtmlGroup[CurGroup].shading;
            else
                HtmlGroup[CurGroup].shading = HtmlGroup[CurGroup].SaveGroup.shading;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaFlags = HtmlGroup[CurGroup].ParaFlags;
            else
                HtmlGroup[CurGroup].ParaFlags = HtmlGroup[CurGroup].SaveGroup.ParaFlags;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaFlags1 = HtmlGroup[CurGroup].ParaFlags1;
            else
                HtmlGroup[CurGroup].ParaFlags1 = HtmlGroup[CurGroup].SaveGroup.ParaFlags1;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.AuxFlags = HtmlGroup[CurGroup].AuxFlags;
            else
                HtmlGroup[CurGroup].AuxFlags = HtmlGroup[CurGroup].SaveGroup.AuxFlags;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaAux1Id = HtmlGroup[CurGroup].ParaAux1Id;
            else
                HtmlGroup[CurGroup].ParaAux1Id = HtmlGroup[CurGroup].SaveGroup.ParaAux1Id;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.GrpStyPropUsed = HtmlGroup[CurGroup].GrpStyPropUsed;
            else
                HtmlGroup[CurGroup].GrpStyPropUsed = HtmlGroup[CurGroup].SaveGroup.GrpStyPropUsed;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.GrpStyProp2Used = HtmlGroup[CurGroup].GrpStyProp2Used;
            else
                HtmlGroup[CurGroup].GrpStyProp2Used = HtmlGroup[CurGroup].SaveGroup.GrpStyProp2Used;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaBkColor = HtmlGroup[CurGroup].ParaBkColor;
            else
                HtmlGroup[CurGroup].ParaBkColor = HtmlGroup[CurGroup].SaveGroup.ParaBkColor;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaBorderColor = HtmlGroup[CurGroup].ParaBorderColor;
            else
                HtmlGroup[CurGroup].ParaBorderColor = HtmlGroup[CurGroup].SaveGroup.ParaBorderColor;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaBorderSpace = HtmlGroup[CurGroup].ParaBorderSpace;
            else
                HtmlGroup[CurGroup].ParaBorderSpace = HtmlGroup[CurGroup].SaveGroup.ParaBorderSpace;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaWidth = HtmlGroup[CurGroup].ParaWidth;
            else
                HtmlGroup[CurGroup].ParaWidth = HtmlGroup[CurGroup].SaveGroup.ParaWidth;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.ParaFlow = HtmlGroup[CurGroup].ParaFlow;
            else
                HtmlGroup[CurGroup].ParaFlow = HtmlGroup[CurGroup].SaveGroup.ParaFlow;
            if (save)
                HtmlGroup[CurGroup].SaveGroup.DivId = HtmlGroup[CurGroup].DivId;
            else
                HtmlGroup[CurGroup].DivId = HtmlGroup[CurGroup].SaveGroup.DivId;
            return true;
        } /* SaveGroupProps */


        //Send the buffered HTML text to TERN.  The text was NOT
        //sent earlier so the last two characters could be examined.
        internal bool SendHtmlText(hc.ClsHtml html)
        {
            bool Result = true;
            hc.ClsField fld = new hc.ClsField();
            bool SendToField = false;
            bool AddTextArea = false;
            int CurGroup = html.GroupLevel;
            hc.ClsHtmlGroup[] HtmlGroup = html.group;

            // Text in a group marked IgnoreText is thrown away before it is sent.
            if (HtmlGroup[CurGroup].IgnoreText)            //for deal with empty quotes
            {
                html.OutBufLen = 0;
                html.OutBuf = "";
            }

            // An empty buffer returns before a table cell is created. This ensures empty text
            // never opens a cell.
            if (html.OutBufLen == 0)
                return true;

            // The first text inside a table opens its cell here, unless flag bit 2 is set. A
            // failure to create the cell stops the send.
            if (html.InTable && !True(html.flags & 2))
                {
                if (GetTablePtr(html).CellId == 0)
                    if (!SetCellId(html))
                        return false;
                }

            //Check if we're in a field
            if (html.CurForm >= 0 && html.CurField >= 0)
                {
                fld = e.InField[html.CurField];
                // Text inside a type 4 field builds up in the field's data, and type 9 adds to its
                // current item, instead of going to the document.
                if (fld.type == 4)
                    SendToField = true;
                else if (fld.type == 9 && fld.iData >= 0)
                    AddTextArea = true;
                }

            // Text in the head is sent only outside the title. While in the title, the buffer is
            // kept below so the title text can be collected.
            if (html.InBody || (html.InHead && !html.InTitle))
                {
                if (SendToField)            //it's in a multiline text field
                    {
                    string s2 = fld.pData;
                    int len = s2.Length;
                    // MaxLength is raised with 100 characters to spare, so the initial text is
                    // never cut off by the field limit.
                    if (len + html.OutBufLen >= fld.MaxLength)
                        fld.MaxLength = len + html.OutBufLen + 100;
                    s2 += html.OutBuf;      //this could get pretty wicked with lots of text
                    len = s2.Length;
                    // Only the last paragraph mark is turned into CR/LF.
                    if (len > 0 && s2[len - 1] == e.ParaChar)
                        s2 = s2.Substring(0, len - 1) + "\r\n";     //convert last para char to CR/LF for init
                    fld.pData = s2;
                    html.ParaEnded = false;
                    }
                else if (AddTextArea)
                    {
                    hc.ClsSelectItem si = fld.pItem[fld.iData];
                    si.pText = si.pText + html.OutBuf;
                    html.ParaEnded = false;
                    }
                else
                    {
                    int OldLen = html.OutBufLen;
                    int pf = html.SetParaFlags;
                    // In a table, paragraph flag 1 is dropped from the flags copied in, so the
                    // alignment cannot stop paragraphs from breaking inside cells.
                    if (html.InTable)           //need to clear this flag if tables are used or the paras won't break correctly
                        hc.ResetUintFlag(ref pf, 1);      //we'll ignore ctl+n in tables because we don't want it
                                                          //clearing the flag.  I think this is right.
                                                          //The SetParaFlags flag ends up causing columns in sweeps reports
                                                          //to match group by columns.  HOWEVER, when using full open tables,
                                                          //it clears the flags so we can be in a cell
                    if (True(html.SetParaFlags))
                        {
                        hc.ClsHtmlGroup sht = HtmlGroup[CurGroup];
                        // The pending paragraph flags are merged into the group only for this one
                        // send, and removed again right after the import.
                        sht.ParaFlags = sht.ParaFlags | pf;                            //use new flags
                        }
                    Result = ImportHtmlData(4, HtmlGroup[CurGroup], HtmlGroup[CurGroup], html.OutBuf);
                    if (True(html.SetParaFlags))
                        HtmlGroup[CurGroup].ParaFlags = hc.ResetUintFlag(ref HtmlGroup[CurGroup].ParaFlags, pf);  //reset flags now so they are used only once

                    // The last character decides the state. Paragraph marks and the cell (19), row
                    // (18) and 12 markers all count as a paragraph end, and 15 counts as a line
                    // break.
                    char c = html.OutBuf[html.OutBuf.Length - 1];
                    if (c == e.ParaChar || c == 19 || c == 18 || c == 12)
                        html.ParaEnded = true;     //paragraphs, cells (pseudo) and rows (pseudo)
                    else
                        html.ParaEnded = false;
                    if (c == 15)
                        html.LineBreak = true;
                    else
                        html.LineBreak = false;

                    //Nonspace text written may be slightly misrepresented for items that are like
                    //pars for these purposes but don't really have real text in them, like input tags
                    //that get converted to hexcell markers.... For our purposes here, these are counted
                    //as text for things like disabling SpaceBefore if followed by text
                    html.NonSpaceTextWritten = !html.LineBreak && !html.ParaEnded && c != 12 && c != ' ';

                    // A single leading character that ends a paragraph or line is not counted as
                    // text after the object. The flag goes on the outer group so that it lasts
                    // past this group.
                    if (OldLen > 1 || (!html.LineBreak && !html.ParaEnded && c != 12))      //ignore leading, possible leading ctl+b
                    {
                        int Tmp = GetOuterGroup(html, html.GroupLevel);
                        HtmlGroup[Tmp].TextAftObject = true;                        //then we are writing text after the object started
                    }
                    

                    // Reset flags are cleared from both the pending set and the group once, at the
                    // first paragraph end, and then forgotten.
                    if (html.ParaEnded && True(html.ResetParaFlags))
                        {
                        hc.ResetUintFlag(ref html.SetParaFlags, html.ResetParaFlags);
                        HtmlGroup[CurGroup].ParaFlags = hc.ResetUintFlag(ref HtmlGroup[CurGroup].ParaFlags, html.ResetParaFlags);
                        html.ResetParaFlags = 0;
                        }
                    }
                }
            if (!html.InTitle)
                {
                html.OutBuf = "";       //reset output buffer
                html.OutBufLen = 0;
                }
            // After a list item ends, FirstIndent is cleared on every group from the list's group
            // down to this one, so the hanging indent applies only to the first line.
            if (html.ParaEnded && HtmlGroup[CurGroup].ListCounter > 0)      //there was a list - remove FirstIndent
                for (int i = HtmlGroup[CurGroup].ListGroupIndex; i <= CurGroup; i++)
                    HtmlGroup[i].FirstIndent = 0;

            return Result;
        } /* SendHtmlText */

        //Send a marker (for list entry or table)
        internal bool SendMarker(hc.ClsHtml html, char MarkerChar, bool UseParaSpacing)
        {
            int OldSize = 0, OldPointSize = 0, OldStyle = 0;  //init to avoid warnings
            Color OldColor = SELVELOR.tc.CLR_BLACK;
            hc.ClsHtmlTable tbl = GetTablePtr(html);
            int gln = html.GroupLevel;
            hc.ClsHtmlGroup ghtg = html.group[gln];
            int SpaceBefore = ghtg.SpaceBefore;
            int SpaceAfter = ghtg.SpaceAfter;
            int Marker = GetFlagListType(ghtg.AuxFlags);

            int i;
            bool BreakOut;
            string s;

            // Level-one bullet and numbered items take the default paragraph spacing, unless the
            // current tag is itself a list, item, div or cell.
            if ((Marker == 2 || Marker == 1) && ghtg.ListLevel == 1)           //bullet or numbered list item at LEVEL 1
                {
                i = ghtg.ListGroupIndex;
                BreakOut = true;              //default to old behaviour
                s = html.CurWord.ToLower();   //force control ID's to be tested lower case
                if (IsWordInList("ol,ul,li,div,td", s))
                    BreakOut = false;         //traditional behaviour is to extend control word attributes
                if (BreakOut)                       //but if we are explictly into these, then break out
                    {
                    ghtg.SpaceAfter = e.ParaSpaceAfter;           //or, we want to use the default paragraph spacing
                    ghtg.SpaceBefore = e.ParaSpaceBefore;
                    }
                else if (html.group[i].ListCounter == 2)    //could be in nested list at top level (somehow),
                    {                                       //but we can't really detect that reliably, so just overwrite
                    if (ghtg.ListMargin)
                        ghtg.SpaceBefore = e.HtsFont[0].PointSize * 20; //point to twips
                    }
                }

            else if (UseParaSpacing && MarkerChar == e.ParaChar && !html.DivEnding)
                {
                int HeaderLevel = GetFlagHdr(ghtg.AuxFlags);
                // Preformatted text (misc type 2) gets no paragraph spacing at all.
                if (GetFlagMisc(ghtg.AuxFlags) != 2)      //<pre> gets no para spacing at all
                    {
                    if (html.LineBreak)                         //forced missing line
                        {
                        ghtg.SpaceAfter = ghtg.SpaceBefore = 0;
                        }
                    else
                        {
                        ghtg.ParaFlags |= 393216;      //space before and space after
                        ghtg.SpaceAfter = e.ParaSpaceAfter;
                        ghtg.SpaceBefore = e.ParaSpaceBefore;
                        if (HeaderLevel > 0)
                            {
                            // Headers move half of the space after to before: with 200 before and
                            // 200 after, they get 300 and 100.
                            ghtg.SpaceBefore += e.ParaSpaceBefore / 2;
                            ghtg.SpaceAfter -= e.ParaSpaceAfter / 2;
                            }
                        }
                    }
                }
            else if (tbl.InCell)
                {
                hc.ResetUintFlag(ref ghtg.ParaFlags, 393216);      //space before and space after
                ghtg.SpaceAfter = ghtg.SpaceBefore = 0;
                }

            if (Marker == 2 && html.BltSize > 0 && html.BltSize < 12)
                {
                // Bullets smaller than 12pt get extra space above, 20 twips for each missing
                // point. An 8pt bullet gets at least 80 twips.
                int NewSpace = (12 - html.BltSize) * 20;    //this should probably be scaled
                if (ghtg.SpaceBefore < NewSpace)
                    ghtg.SpaceBefore = NewSpace;
                }
            // Spacing set by CSS wins over everything chosen above, so the saved original values
            // are put back.
            if (True(ghtg.StyPropUsed & 1048576) || True(ghtg.GrpStyPropUsed & 1048576))
                {
                ghtg.SpaceBefore = SpaceBefore;
                hc.ResetUintFlag(ref ghtg.ParaFlags, 131072);              //reset ParaFlags
                }
            if (True(ghtg.StyPropUsed & 2097152) || True(ghtg.GrpStyPropUsed & 2097152))
                {
                ghtg.SpaceAfter = SpaceAfter;
                hc.ResetUintFlag(ref ghtg.ParaFlags, 262144);
                }
            html.DivEnding = false;

            if (MarkerChar == 19)                   //cell marker
                {
                // A cell marker closes the cell and leaves the row open. Only a row marker closes
                // the row.
                GetTablePtr(html).InCell = false;
                tbl.InRow = true;
                }
            if (MarkerChar == 18)                   //row marker
                GetTablePtr(html).InRow = false;

            switch (Marker)          //handle other types of lists
                {
                case 2:
                case 1:
                    // List markers are drawn in the bullet color, size and style. These values are
                    // saved so the item text after the marker keeps its own formatting.
                    OldColor = ghtg.TextColor;                   //save normal color list markers (color only)
                    OldSize = ghtg.FontSize;
                    OldPointSize = ghtg.PointSize;
                    OldStyle = ghtg.style;
                    ghtg.TextColor = ghtg.BulletColor;           //get list item color
                    ghtg.PointSize = html.BltSize;
                    ghtg.style = html.BltStyle;
                    if (True(html.BltFontFace) && html.BltFontFace.Length > 0)    //(bullet board code)
                        ghtg.FontFace = html.BltFontFace;
                    break;
                }



            html.OutBuf += MarkerChar;                  //headers which inherit paragraph formats wouldn't want to 
            html.OutBufLen++;                           //go through this stuff
            // Spacing and marker formatting must be in place before this send, and are restored
            // right after so they affect only the marker.
            bool Result = SendHtmlText(html);

            ghtg.SpaceBefore = SpaceBefore;
            ghtg.SpaceAfter = SpaceAfter;
            switch (Marker)
                {
                case 2:
                case 1:
                    ghtg.TextColor = OldColor;                   //return to normal color for other items in list
                    ghtg.FontSize = OldSize;
                    ghtg.PointSize = OldPointSize;
                    ghtg.style = OldStyle;
                    break;
                }
            html.LastBreakDeleted = false;

            // A page break requested by CSS is written after the marker as a form feed, once, and
            // the request flag is then cleared.
            if (True(ghtg.StyPropUsed & 67108864))              //CSS page-break-after used on non-DIV
                {
                html.OutBuf = html.OutBuf + '\f';
                html.OutBufLen++;
                SendHtmlText(html);
                hc.ResetUintFlag(ref ghtg.StyPropUsed, 67108864);
                }
            return Result;
        } /* SendMarker */


        //Set the flags and for the next cell in a table
        internal bool SetCellId(hc.ClsHtml html)
        {
            int CellFlags;
            int topind, botind;

            hc.ClsHtmlTable tbl = GetTablePtr(html);
            hc.ClsHtmlGroup htg = html.group[html.GroupLevel];

            // Header cells get extra flag bits on top of the flag used for every cell.
            if (OurCmp(html.CurWord, "th"))
                CellFlags = 160;
            else
                CellFlags = 32;
            if (tbl.cell.Border3D)
                CellFlags |= 131072;
            CellFlags |= tbl.cell.CellVertAlign;
            if (tbl.cell.IsHidden)
                CellFlags |= 4194304;
			
            int RowAlign = tbl.TableAlign;              //right, center or left
            // Row alignment falls back first to the pending paragraph centering, then to an
            // enclosing center tag.
            if (RowAlign == 0)                          //center or left
                RowAlign = True(html.SetParaFlags & 1) ? 1 : 0;
            if (RowAlign == 0)                          //so deprecated tags "center" and "div align=center"
                RowAlign = htg.InCenterTag ? 1 : 0;     //still work.  Often found in tables (e.g. centered cell)

            tbl.CellId = tern.TerCreateCellId(tbl.NewRow, tbl.CellId, RowAlign,
                tbl.RowIndent, tbl.RowHeight, tbl.cell.CellWidth, 0,
                tbl.cell.CellLeftWidth, tbl.cell.CellRightWidth, tbl.cell.CellTopWidth, tbl.cell.CellBotWidth,
                tbl.RowSpan, tbl.ColSpan, CellFlags);
            // Only the first cell of a row starts a new row. Later cells are added to the same
            // row.
            tbl.NewRow = false;                         //don't start a new row

            int CellParent = 0;
            // A nested table points to the cell of the table one level up, which holds it.
            if (html.TableLevel > 0)
                CellParent = html.table[html.TableLevel - 1].CellId;     //we're in a nested table
            int Margin = tbl.cell.CellMargin;
            if (Margin == -1)                 //use default
                Margin = 0;

            // Plain cells use the largest of margin, border width and padding for left and right
            // padding. 3D cells skip this step.
            if (!True(CellFlags & 131072))
                {
                int TheMax1 = Margin;                   //allow cell margin settings to set left and right paddings
                int TheMax2 = Margin;
                if (tbl.cell.CellLeftWidth > Margin)
                    TheMax1 = tbl.cell.CellLeftWidth;
                if (tbl.cell.CellPaddingLeft > TheMax1)
                    TheMax1 = tbl.cell.CellPaddingLeft;
                if (tbl.cell.CellRightWidth > Margin)
                    TheMax2 = tbl.cell.CellRightWidth;
                if (tbl.cell.CellPaddingRight > TheMax2)
                    TheMax2 = tbl.cell.CellPaddingRight;
                // The padding is only set when it goes past the margin, which is already sent with
                // the cell info.
                if (TheMax1 > Margin || TheMax2 > Margin)
                    tern.TerSetHtmlCellPaddingH(tbl.CellId, TheMax1, TheMax2);
                }
            tern.TerSetCellInfo2(tbl.CellId,
                tbl.cell.CellBackColor,          //set cell background color and margin and parent cell ID
                Margin, CellParent);                //new v20 API

            if (True(tbl.TableWidth))               //Sometimes you want a cell to be wider than
                tern.TerSetHtmlTblWidth(tbl.CellId, tbl.TableWidth);   //the table in which it's nested.  This flag will
                                                                       //override noting the widths of individual columns

            if (!IsSameColor(tbl.cell.CellTopColor, hc.CLR_BLACK) ||       //handle single-pixel borders
                !IsSameColor(tbl.cell.CellBotColor, hc.CLR_BLACK) ||
                !IsSameColor(tbl.cell.CellLeftColor, hc.CLR_BLACK) ||
                !IsSameColor(tbl.cell.CellRightColor, hc.CLR_BLACK) ||
                tbl.cell.CellTopWidth != 0 || tbl.cell.CellBotWidth != 0 ||
                tbl.cell.CellLeftWidth != 0 || tbl.cell.CellRightWidth != 0)
                {
                tern.TerSetCellBorderColor(tbl.CellId,
                  tbl.cell.CellTopColor, tbl.cell.CellBotColor,
                  tbl.cell.CellLeftColor, tbl.cell.CellRightColor);
                }
            if (tbl.cell.cellspacing > 0)
                tern.TerSetHtmlTblCellSpacing(tbl.CellId, ScrToTwipsX(tbl.cell.cellspacing));
            // A negative padding means it was not given, so the table's default margin is used.
            // Given values are converted from screen pixels to twips.
            if (tbl.cell.CellPaddingTop < 0)                   //use default
                topind = tbl.tbl.CellMargin;
            else
                topind = ScrToTwipsX(tbl.cell.CellPaddingTop);
            if (tbl.cell.CellPaddingBot < 0)
                botind = tbl.tbl.CellMargin;
            else
                botind = ScrToTwipsX(tbl.cell.CellPaddingBot);

            tern.TerSetHtmlCellPadding(tbl.CellId, topind, botind);

            if (True(e.HtsFlags2 & 512))
                tern.TerSetRowKeep(tbl.CellId, true, false);     //keep rows together

            if (tbl.rtl)                                //right to left rows
                tern.TerSetRowFlags(tbl.CellId, 65536,
                        0, false);

            tern.TerSetRowFlags(tbl.CellId, 16777216, 0, false);  //HTML always uses NoHScroll because it shrinks
                                                                  //the cells intelligently

            if (tbl.LayoutFixed)
                {
                tern.TerSetRowFlags(tbl.CellId, 8388608, 524288, false);    //fixed layout
                }
            else
                {
                tern.TerSetRowFlags(tbl.CellId, 524288, 8388608, false);    //auto layout
                }


            // Cell parameters take a negative cell id here. Types 15, 14 and 16 carry the cell
            // image, the table image and the text angle.
            if (tbl.cell.PictId > 0)
                tern.TerSetCellParam(-tbl.CellId, 15, tbl.cell.PictId, false);   //this is a background image
            if (tbl.TblPictId > 0)
                tern.TerSetCellParam(-tbl.CellId, 14, tbl.TblPictId, false);
            if (tbl.cell.TextAngle != 0)
                tern.TerSetCellParam(-tbl.CellId, 16, tbl.cell.TextAngle, false);

            // An explicit height is applied only to cells that span more than one row.
            if (tbl.RowSpan > 1 && tbl.cell.SpanHeight > 0)         //handle explicit height
                tern.TerSetHtmlCellHeight(tbl.CellId, tbl.cell.SpanHeight);

            return true;
            } /* SetCellId */
        }
    }

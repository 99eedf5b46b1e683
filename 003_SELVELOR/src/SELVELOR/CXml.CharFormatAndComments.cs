/*
 * Turns run-property and comment elements of a Word XML document into state on the RTF group stack
 * held in rtf.group and rtf.GroupLevel. DoXmlCharFmt is called for each start or end of an
 * element. Start tags write fonts, size, style bits, colours and language into the top group and
 * record in CharMask or StyleMask which properties were given. The end of w:rPr hands the gathered
 * font to a parent group, a content-control range, a list level or a table style item, chosen by
 * the group flags. w:rPrChange pushes a fresh group so the earlier formatting is read apart, and
 * pops it on its end tag; DoXmlComment fills in the current comment story's author and text.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using WebControlCS;
namespace SELVELOR
{
    partial class CXml
    {
        // Contain all supported character properties
        internal bool DoXmlCharFmt(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // The index is shared by the content-control loop and the style search; after the
            // style search its final value tells whether a match was found.
            int i;
            // gp refers to the same array as rtf.group, so writes through gp change the stack
            // itself; level is only a copy and must be reassigned whenever rtf.GroupLevel changes.
            tc.StrRtfGroup[] gp = rtf.group;
            int level = rtf.GroupLevel;
            // Only the closing w:rPr reaches this block; it decides where the run properties just
            // gathered belong.
            if (!begin && XmlCmp(ele, EleLen, "w:rPr"))
            {
                // Paragraph Mark Run Properties                
                if (True(gp[level].XmgFlags & XMG_ParaMark) && level > 0)
                {
                    // A paragraph-mark rPr gives its font to the enclosing group, then pops this
                    // group, so the code below acts on the parent.
                    gp[level-1].ParaFontId=GetRtfFontId(rtf,ref gp[level]);
                    gp[level-1].XmgFlags |= XMG_CharMask;
                    // Both the stack top and the local level drop together, so gp[level] at the
                    // reset below is the parent group.
                    rtf.GroupLevel = level -= 1;
                }
                else if (True(gp[level].XmgFlags2 & XM2_SdtCharFmt) && level > 0)
                {
                    // sdtPr > rPr
                    int sdtLvl = gp[level].SdtLevel;
                    // The font id is computed once and copied into every group from the content
                    // control's start level up to the current one; for SdtLevel 3 and level 5 that
                    // is groups 3, 4 and 5.
                    int fontId = GetRtfFontId(rtf,ref gp[level]);
                    for (i = sdtLvl; i <= level; i++)
                    {
                        gp[i].SdtFontId=fontId;
                        // The flag marks each of these groups as carrying a font from the
                        // content-control properties.
                        gp[i].XmgFlags2 |= XM2_SdtNewFont;
                    }
                }
                else if (True(gp[level].XmgFlags & XMG_StyleText) && level > 0)
                {
                    // Numbering Level Run Properties
                    if (IsRtfPlainFont(rtf,ref rtf.group[rtf.GroupLevel]))
                    {
                        rtf.pListLevel.FontId = 0;
                    }
                    else
                    {
                        rtf.pListLevel.FontId = GetRtfFontId(rtf,ref gp[level]);
                        rtf.pListLevel.CharMask = gp[level].CharMask;
                    }
                    // The list-level group is popped like the paragraph-mark case.
                    rtf.GroupLevel = level -= 1;
                }
                else if (True(gp[level].XmgFlags2 & XM2_TableCellMark))
                {
                    // Table cell ending mark
                    SetXmlTableStyleCharFmt(rtf, ref e.TblStyle[rtf.CurTblStyle].item[rtf.CurTblStyleItem],
                        false);
                }
                // XM_ParaMask is cleared on the (possibly parent) group unless RTF2_CopyCharFlags
                // was set by a w:rPrChange, which keeps these flags for that group.
                if (False(gp[level].gflags2 & RTF2_CopyCharFlags)) tc.ResetUintFlag(ref gp[level].XmgFlags, XM_ParaMask);
                return true;
            }
            // Apart from w:rPrChange, end tags are ignored here: the other properties are read in
            // full from the start tag's attributes.
            if (begin || XmlCmp(ele, EleLen, "w:rPrChange"))
            {
                string val;

                // Every element except w:rStyle goes through the name dispatch below; w:rStyle is
                // handled in the last branch.
                if (!XmlCmp(ele, EleLen, "w:rStyle"))
                {
                    if (XmlCmp(ele, EleLen, "w:rFonts"))
                    {
                        if (begin)
                        {
                            // ascii fills all four typefaces first, so the eastAsia, hAnsi and cs
                            // attributes read next override only their own script.
                            if (XmlAttrib(rtf, "ascii", out val))
                            {
                                gp[level].TypeFace = val;
                                gp[level].TypeFaceDB = val;
                                gp[level].TypeFaceHi = val;
                                gp[level].TypeFaceCs = val;
                                gp[level].CharMask |= CMASK_FONT;
                            }
                            if (XmlAttrib(rtf, "eastAsia", out val))
                            {
                                gp[level].TypeFaceDB = val;
                                // In a revised group the typeface is still stored, but its mask
                                // bit is not set.
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_DB;
                            }
                            if (XmlAttrib(rtf, "hAnsi", out val))
                            {
                                gp[level].TypeFaceHi = val;
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_HI;
                            }
                            if (XmlAttrib(rtf, "cs", out val))
                            {
                                gp[level].TypeFaceCs = val;
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_CS;
                            }
                            // Theme attributes come after the explicit names, so a theme font
                            // replaces any face given by name; asciiTheme replaces all four.
                            if (XmlAttrib(rtf, "asciiTheme", out val))
                            {
                                SetXmlThemeFont(rtf, ref gp[level].TypeFace, val);
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceDB, val);
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceHi, val);
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceCs, val);
                                gp[level].CharMask |= CMASK_FONT;
                            }
                            if (XmlAttrib(rtf, "eastAsiaTheme", out val))
                            {
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceDB, val);
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_DB;
                            }
                            if (XmlAttrib(rtf, "cstheme", out val))
                            {
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceCs, val);
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_CS;
                            }
                            if (XmlAttrib(rtf, "hAnsiTheme", out val))
                            {
                                SetXmlThemeFont(rtf, ref gp[level].TypeFaceHi, val);
                                if (False(gp[level].gflags & RTF_REVISED)) gp[level].CharMask |= CMASK_FONT_HI;
                            }
                            // Runs once after every font attribute is applied, so it sees the
                            // final typefaces.
                            SetXmlGroupFontProps(rtf);
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:sz"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // The attribute value is stored unchanged, with no scaling.
                            gp[level].PointSize2 = ToInt(val);
                            gp[level].CharMask |= CMASK_FONT_SZ;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:b"))
                    {
                        // StyleMask is set whether the bit is switched on or off, so an explicit
                        // "off" still overrides an inherited bold; the same pattern holds for
                        // italic, strike, caps, small caps and hidden.
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_BOLDSTYLE;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_BOLDSTYLE);
                        gp[level].StyleMask |= ELFX_BOLDSTYLE;
                    }
                    else if (XmlCmp(ele, EleLen, "w:i"))
                    {
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_ITALICSTYLE;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_ITALICSTYLE);
                        gp[level].StyleMask |= ELFX_ITALICSTYLE;
                    }
                    else if (XmlCmp(ele, EleLen, "w:u"))
                    {
                        // "none" clears both underline bits, "double" sets the double bit, and any
                        // other value sets single underline; both bits are then marked as
                        // specified.
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            if (strcmpi(val, "none") == 0) tc.ResetUintFlag(ref gp[level].style, ELFX_UNDERLINE | ELFX_DBLUNDERLINE);
                            else if (strcmpi(val, "double") == 0) gp[level].style |= ELFX_DBLUNDERLINE;
                            else gp[level].style |= ELFX_UNDERLINE;
                            gp[level].StyleMask |= ELFX_UNDERLINE | ELFX_DBLUNDERLINE;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:strike") || XmlCmp(ele, EleLen, "w:dstrike"))
                    {
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_STRIKETHROUGH;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_STRIKETHROUGH);
                        gp[level].StyleMask |= ELFX_STRIKETHROUGH;
                    }
                    else if (XmlCmp(ele, EleLen, "w:caps"))
                    {
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_UPPER;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_UPPER);
                        gp[level].StyleMask |= ELFX_UPPER;
                    }
                    else if (XmlCmp(ele, EleLen, "w:smallCaps"))
                    {
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_LOWER;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_LOWER);
                        gp[level].StyleMask |= ELFX_LOWER;
                    }
                    else if (XmlCmp(ele, EleLen, "w:vanish"))
                    {
                        if (XmlAttribVal(rtf)) gp[level].style |= ELFX_HIDDEN;
                        else tc.ResetUintFlag(ref gp[level].style, ELFX_HIDDEN);
                        gp[level].StyleMask |= ELFX_HIDDEN;
                    }
                    else if (XmlCmp(ele, EleLen, "w:spacing"))
                    {
                        // CMASK_EXPAND is set even when val is absent, leaving expand at its prior
                        // value.
                        if (XmlAttrib(rtf, "val", out val)) gp[level].expand = ToInt(val);
                        gp[level].CharMask |= CMASK_EXPAND;
                    }
                    else if (XmlCmp(ele, EleLen, "w:highlight"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // "none" leaves the background colour untouched yet still marks
                            // shading as specified.
                            if (strcmpi(val, "none")!=0)
                            {
                                gp[level].TextBkColor=GetXmlHilightColor(rtf, val);
                            }
                            gp[level].CharMask |= CMASK_SHADE;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:shd"))
                    {
                        if (begin)
                        {
                            // nperc is the fill percentage scaled so that 10000 means 100%; an
                            // unknown pattern keeps it at 0.
                            int nperc = 0;

                            if (XmlAttrib(rtf, "val", out val))
                            {
                                if (strcmpi(val, "clear") == 0)
                                {
                                    nperc = 0;
                                }
                                else if (strcmpi(val, "solid") == 0)
                                {
                                    nperc = 10000;
                                }
                                else if (val.IndexOf("pct-") == 0)
                                {
                                    nperc = ToInt(val.Substring(4)) * 100;
                                }
                                else if (val.IndexOf("pct") == 0)
                                {
                                    nperc = ToInt(val.Substring(3)) * 100;
                                }
                                // The grey level falls as coverage rises: clear gives MulDiv(255,
                                // 10000, 10000), solid gives 0, and pct-25 gives MulDiv(255, 7500,
                                // 10000), about 191.
                                int sublevel = MulDiv(0xff, 10000 - nperc, 10000);
                                // The grey level is written into all three colour bytes, so the
                                // result is always a neutral grey.
                                gp[level].TextBkColor = ToColor(sublevel << 16 | sublevel << 8 | sublevel);
                                gp[level].CharMask |= CMASK_SHADE;
                            }
                            // A fill attribute comes later and replaces the grey computed from
                            // val.
                            if (XmlAttrib(rtf, "fill", out val))
                            {
                                gp[level].TextBkColor = GetXmlHexColor(rtf, val, tc.CLR_WHITE);
                                gp[level].CharMask |= CMASK_SHADE;
                            }
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:color"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // Any text colour given by val is kept only if a valid, non-auto theme
                            // colour does not replace it next.
                            gp[level].TextColor = GetXmlHexColor(rtf, val, tc.CLR_AUTO);
                            gp[level].CharMask |= CMASK_COLOR;
                        }
                        if (XmlAttrib(rtf, "themeColor", out val))
                        {

                            int iColor = GetXmlThemeColorIdx(rtf, val);

                            // A negative index means the theme colour name was not found; an auto
                            // entry in the theme table is ignored as well.
                            if (iColor >= 0 && !IsSameColor(e.ThemeColor[iColor], tc.CLR_AUTO))
                            {
                                gp[level].TextColor  = e.ThemeColor[iColor];
                                gp[level].CharMask |= CMASK_COLOR;
                            }
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:position"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // The value is multiplied by ten, so 6 becomes an offset of 60.
                            gp[level].offset = ToInt(val) * 10;
                            gp[level].CharMask |= CMASK_OFFSET;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:w"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // The stored value is the change from 100; 150 gives 50 and 100 gives
                            // 0.
                            gp[level].CharScaleX = ToInt(val)-100;
                            gp[level].CharMask |= CMASK_SCALE;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:bdr"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // Any value other than "none" sets the border bit, but "none" does not
                            // clear an inherited one.
                            if (strcmpi(val, "none") != 0) gp[level].style |= ELFX_BORDER;
                            gp[level].StyleMask |= ELFX_BORDER;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:vertAlign"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            // superscript and subscript each set their own bit; any other value,
                            // such as baseline, clears both.
                            if (strcmpi(val, "superscript") == 0) gp[level].style |= ELFX_SUPERSCRIPT;
                            else if (strcmpi(val, "subscript") == 0) gp[level].style |= ELFX_SUBSCRIPT;
                            else tc.ResetUintFlag(ref gp[level].style, ELFX_SUPERSCRIPT | ELFX_SUBSCRIPT);
                            gp[level].StyleMask |= ELFX_SUPERSCRIPT | ELFX_SUBSCRIPT;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "wx:SSCharAux"))
                    {
                        // CMASK_AUX is set even when val is absent.
                        if (XmlAttrib(rtf, "val", out val)) gp[level].AuxId = ToInt(val);
                        gp[level].CharMask |= CMASK_AUX;
                    }
                    else if (XmlCmp(ele, EleLen, "w:rtl"))
                    {
                        // rtlch and CharFlow are always set together, to true with RTL or false
                        // with LTR.
                        if (XmlAttribVal(rtf))
                        {
                            gp[level].rtlch=true;
                            gp[level].CharFlow = (byte)CharFlow.RTL;
                        }
                        else
                        {
                            gp[level].rtlch = false;       
                            gp[level].CharFlow = (byte)CharFlow.LTR;;
                        }
                        gp[level].CharMask |= CMASK_FLOW;
                    }
                    else if (XmlCmp(ele, EleLen, "w:rPrChange"))
                    {
                        // Tracking Formatting
                        if (begin)
                        {
                            // Without author or date attributes the reviser id stays 0 and the
                            // time is a fresh ClsDateTime.
                            int rev = 0;
                            tc.ClsDateTime dttm = new tc.ClsDateTime();
                            if (XmlAttrib(rtf, "author", out val))
                                rev = GetXmlReviewerId(rtf, val);
                            if (XmlAttrib(rtf, "date", out val))
                                dttm = GetXmlReviewTime(rtf, val);
                            // Reviser, time and change flag go on the group holding the current
                            // formatting, before the push below.
                            gp[level].FmtRev=rev;
                            gp[level].FmtTime=dttm;
                            gp[level].FontChanged=true;
                            // If the stack is full, no group is pushed and the following steps act
                            // on the current group.
                            if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS)
                            {
                                rtf.GroupLevel++;
                                // The new top starts as a copy of the group below it, keeping that
                                // group's state.
                                rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                                level = rtf.GroupLevel;
                            }
                            // Special flag, clear old attributes before (new) group properties.
                            gp[level].gflags2 |= RTF2_CopyCharFlags;
                            // Preset new char properties
                            InitGroupFromDocDefault(rtf);
                            InitGroupFromStyle(rtf, SDA_Normal, SGT_CharFmt, true);
                            InitXmlRunProps(rtf);
                        }
                        else
                        {
                            // The font id of the earlier formatting is stored in FmtOrigFont of
                            // the group below before popping; at stack level 0 nothing is stored
                            // or popped.
                            if (rtf.GroupLevel > 0)
                            {
                                //Get old character data.
                                rtf.group[level - 1].FmtOrigFont = GetRtfFontId(rtf,ref rtf.group[level]);
                                rtf.GroupLevel--;
                            }
                            // The local level is synced to the stack after the pop.
                            level = rtf.GroupLevel;
                        }
                    }
                    else if (!XmlCmp(ele, EleLen, "w:cs") && XmlCmp(ele, EleLen, "w:lang"))
                    {
                        if (XmlAttrib(rtf, "val", out val))
                        {
                            if (strcmpi(val, "es-ES") == 0) gp[level].lang = LANG_es_ES;
                            else if (strcmpi(val, "ru-RU") == 0) gp[level].lang = LANG_ru_RU;
                            else if (strcmpi(val, "ar-SA") == 0) gp[level].lang = LANG_ar_SA;
                            else gp[level].lang = 0;
                        }
                        else
                        {
                            gp[level].lang = 0;
                        }
                        gp[level].CharMask |= CMASK_LANG;
                        // Spanish text whose charset code is above 2 is forced back to
                        // ANSI_CHARSET.
                        if (gp[level].CharSet > 2 && gp[level].lang == LANG_es_ES)
                        {
                            gp[level].CharSet = ANSI_CHARSET;
                        }
                    }
                }
                else if (False(gp[level].XmgFlags & XMG_XmlStyle) &&
                    XmlAttrib(rtf, "val", out val))
                {
                    // <w:rPr><w:rStyle w:val="..."/></w:rPr>                
                    for (i = 0; i < rtf.TotalXmlStyles; i++)
                    {
                        if (strcmpi(rtf.style[i].id, val) == 0) break;
                    }                    
                    if (i < rtf.TotalXmlStyles) InitGroupFromStyle(rtf, i, SGT_CharStyle, true);
                }
            }
            return true;
        }

        // Parse comments.
        internal bool DoXmlComment(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // Comment text is attached to the story selected by rtf.StoryId; story 0 is never
            // handled here.
            int curStory;
            tc.StrRtfGroup[] gp = rtf.group;
            int level = rtf.GroupLevel;

            if (XmlCmp(ele, EleLen, "w:comment") && rtf.StoryId > 0)
            {
                if (begin)
                {
                    string val;
                    // Author and initials are stored, and the text flag set, only when the comment
                    // id matches the RtfId of the current story, so other comments in the stream
                    // are skipped.
                    if (XmlAttrib(rtf, "id", out val))
                    {
                        int i = ToInt(val);
                        curStory = rtf.StoryId;
                        if (i == e.story[curStory].RtfId)
                        {
                            if (XmlAttrib(rtf, "author", out val))
                            {
                                e.story[curStory].author = val;
                            }
                            if (XmlAttrib(rtf, "initials", out val))
                            {
                                e.story[curStory].AuthorInit = val;
                            }
                            // The flag sits on the current group and switches on paragraph capture
                            // in the branch below.
                            gp[level].XmgFlags2 |= XM2_CommentText;
                        }
                    }
                }
                else
                {
                    // The end tag clears the flag whether or not the start tag set it.
                    tc.ResetUintFlag(ref gp[level].XmgFlags2, XM2_CommentText);                    
                }
            }
            else if (True(gp[level].XmgFlags2 & XM2_CommentText))
            {
                // Only accept simple text from comment group.
                if (begin && XmlCmp(ele, EleLen, "w:p") &&  rtf.StoryId > 0)
                {
                    curStory = rtf.StoryId;
                    // A null text is first set to empty so the append always has a string to build
                    // on.
                    if (e.story[curStory].text == null) e.story[curStory].text = "";
                    e.story[curStory].text += "\r\n";
                }
            }
            return true;
        }
    }
}

/*
 * Reads RTF comment data into comment stories, resolves default and per-run fonts into the
 * editor's font table, decodes hex character escapes, picks the line where a new paragraph is
 * inserted, and restores saved table-nesting state. All methods share two bodies of state: the
 * parser object `rtf`, whose group stack is indexed by GroupLevel and whose OutBuf and StoryIds
 * are read during font lookup, and the editor state `e`, which holds stories, fonts and text
 * lines. GetRtfCommentInfo calls GetRtfFontId once per comment to tag its text with a font.
 * GetRtfDefaultFont finds its font table through GetRtfGroup. GetRtfFontId reuses a matching entry
 * in e.TerFont before it creates a new one.
 */
using static SELVELOR.tc;
using System.Windows.Forms;
using System;


namespace SELVELOR
{
    internal partial class CRtfr : COp
    {
        /*****************************************************************************/
        // GetRtfCommentInfo()
        /*****************************************************************************/
        internal bool GetRtfCommentInfo(tc.ClsRtf rtf, int type)
        {
            // Fills one field of a comment story, picked by type: 1 fills AuthorInit, 2 fills
            // author and 3 fills text. It reads RTF words until the group that was open on entry
            // closes. When no story is current, it first creates one and returns with rtf.StoryId
            // set to that story. It returns false only when reading a word or sending text fails.
            int story_id, RtfGroup, ch, slot, level;
            // story_created shows that the slot was made by this call, so a following atnref
            // number becomes its RtfId instead of being looked up. stext stays true until the
            // first text of type 3 has fixed the story's FontId.
            bool author, date, story_created = false, stext = true;

            story_id = rtf.StoryId;
            ch = 0;
            author = date = false;
            // Saved so that the loop can tell when the group that was open on entry has closed.
            level = rtf.GroupLevel;
            if (story_id == 0) {
                /* Need to create story. */
                if (rtf.OutBufLen > 0)
                    SendRtfText(rtf);
                // Pending body text is flushed above before a slot is taken, so that earlier
                // output is not tagged with the new story. A slot of zero or less leaves story_id
                // unusable, and every later story write is then skipped by the range and InUse
                // guards.
                story_id = slot = GetStorySlot();
                if (slot > 0) {
                    e.story[slot].InUse = true;
                    e.story[slot].type = 1;  // comment
                    e.story[slot].RtfId = -1;
                    // The slot is added to rtf.StoryIds and StoryId is cleared while a single
                    // space is sent. The font chosen for that space is matched on StoryIds, so it
                    // is tied to the new story. The slot is then taken back out of the list and
                    // made the current StoryId.
                    rtf.StoryIds = AddStoryId(slot, rtf.StoryIds);
                    rtf.StoryId = 0;
                    rtf.OutBuf = new string(' ', 1);
                    rtf.OutBufLen = 1;
                    if (!SendRtfText(rtf))
                        return false;
                    rtf.StoryId = slot;
                    rtf.StoryIds = RemoveStoryId(slot, rtf.StoryIds);
                    story_created = true;
                }
            }
            // The target field is cleared before words are appended, so that a repeated group
            // replaces the field instead of adding to it.
            if (story_id > 0 && story_id < e.TotalStories && e.story[story_id].InUse) {
                if (type == 1)
                    e.story[story_id].AuthorInit = "";
                else if (type == 2)
                    e.story[story_id].author = "";
                else if (type == 3) {
                    e.story[story_id].text = null;
                }
            }
            // Nested groups are walked through. Only an end that drops below the entry level ends
            // the call.
            while (true) {
                if (!GetRtfWord(rtf))
                    return false;
                if (rtf.GroupBegin)
                    continue;
                if (rtf.GroupEnd) {
                    if (rtf.GroupLevel < level)
                        return true;
                    else
                        continue;
                }
                if (rtf.IsControlWord) {
                    // Each control word clears both flags, so an atnref or atndate value is used
                    // only when it is the very next text word.
                    author = date = false;
                    if (strcmpi(rtf.CurWord, "atnref") == 0)  
                        author = true;
                    else if (strcmpi(rtf.CurWord, "atndate") == 0)
                        date = true;
                    else if (strcmpi(rtf.CurWord, "uc") == 0)
                        rtf.group[rtf.GroupLevel].UcIgnoreCount = rtf.IntParam;
                    else if (strcmpi(rtf.CurWord, "u") == 0) {
                        /*
                         * Check for Unicode text.
                         */
                        if (story_id > 0 && story_id < e.TotalStories && e.story[story_id].InUse) {
                            if (type == 1)
                                e.story[story_id].AuthorInit += new string((char)rtf.IntParam, 1);
                            else if (type == 2)
                                e.story[story_id].author += new string((char)rtf.IntParam, 1);
                            else if (type == 3) {
                                RtfGroup = rtf.GroupLevel;
                                string unistr = new string((char)rtf.IntParam, 1);
                                // The first piece of comment text is placed in OutBuf just long
                                // enough for GetRtfFontId to classify its script and pick a face.
                                // OutBuf is then emptied so the text is not sent as body output.
                                if (stext) {
                                    rtf.OutBuf = unistr;
                                    rtf.OutBufLen = rtf.OutBuf.Length;
                                    e.story[story_id].FontId = GetRtfFontId(rtf, ref rtf.group[RtfGroup]);
                                    rtf.OutBuf = "";
                                    rtf.OutBufLen = 0;
                                    stext = false;
                                }
                                if (e.story[story_id].text == null)
                                    e.story[story_id].text ="";
                                e.story[story_id].text += unistr;
                            }
                            ch = rtf.group[rtf.GroupLevel].UcIgnoreCount;
                        }
                    }
                    else if (strcmpi(rtf.CurWord, "par") == 0) {
                        // A paragraph mark becomes CR LF inside comment text. Paragraph marks in
                        // author fields are ignored.
                        if (type == 3) {  // text
                            char[] chars = new char[] { '\r', '\n' };
                            if (e.story[story_id].text == null)
                                e.story[story_id].text = "";
                            e.story[story_id].text += new string(chars);
                        }
                    }
                    else if (strcmpi(rtf.CurWord, "field") == 0) 
                        SkipRtfGroup(rtf);
                }
                else if (author) {
                    // The text after atnref is read as a number. A fresh story records it as its
                    // RtfId. Otherwise the first in-use story with that RtfId becomes current,
                    // both here and in rtf.StoryId, and later words go to that story. If no story
                    // matches, the current story is kept.
                    int clr_idx;
                    clr_idx = ToInt(rtf.CurWord);
                    if (story_created)
                        e.story[story_id].RtfId = clr_idx;
                    else {
                        int sid;
                        for (sid = 1; sid < e.TotalStories; sid++) {
                            if (e.story[sid].InUse && e.story[sid].RtfId == clr_idx)
                                break;
                        }
                        if (sid < e.TotalStories)
                            rtf.StoryId = story_id = sid;
                    }
                    author = false;
                }
                else {
                    /* Got some text */
                    if (story_id > 0 && story_id < e.TotalStories && e.story[story_id].InUse) {
                        // The atndate number is split into fields by GetBitVal, and 1900 is added
                        // to the year. If the parts form no valid date, the DateTime constructor
                        // throws and today's date is stored instead.
                        if (date) {
                            int t = ToInt(rtf.CurWord);
                            int m = (int)GetBitVal((uint)t, 5, 6);
                            int h = (int)GetBitVal((uint)t, 5 + 5, 5);
                            int d = (int)GetBitVal((uint)t, 5 + 5 + 5, 5);
                            int mo = (int)GetBitVal((uint)t, 5 + 5 + 5 + 4, 4) ;
                            int y = (int)GetBitVal((uint)t, 9 + 5 + 5 + 5 + 4, 9) + 1900;
                            DateTime dt;
                            try {
                                dt = new DateTime(y,mo,d, h,m, 0);
                            } catch {
                                dt = DateTime.Today;    // some useful default
                            }
                            ClsDateTime myDt = new ClsDateTime();
                            myDt.dt = dt;
                            e.story[story_id].time = myDt;                    
                            continue;
                        }
                        string cp;
                        if (ch == 0)
                            cp = rtf.CurWord;
                        else {
                            int len = rtf.CurWord.Length;
                            if (len <= ch) {
                                ch -= len;
                                continue;
                            }
                            cp = rtf.CurWord.Substring(ch);
                            ch = 0;
                        }

                        if (type == 1)
                            e.story[story_id].AuthorInit += cp;
                        else if (type == 2)
                            e.story[story_id].author += cp;
                        else if (type == 3) {
                            RtfGroup = rtf.GroupLevel;
                            if (stext) {
                                rtf.OutBuf = cp;
                                rtf.OutBufLen = rtf.OutBuf.Length;
                                e.story[story_id].FontId = GetRtfFontId(rtf, ref rtf.group[RtfGroup]);
                                rtf.OutBuf = "";
                                rtf.OutBufLen = 0;
                                stext = false;
                            }
                            if (e.story[story_id].text == null)
                                e.story[story_id].text = "";
                            e.story[story_id].text += cp;
                        }
                    }
                }
            }
        }

        /*****************************************************************************/
        // GetRtfDefaultFont()
        /*****************************************************************************/
        internal bool GetRtfDefaultFont(tc.ClsRtf rtf)
        {
            // Resolves the current group's default font once per root group and copies its name,
            // family and character set into the current group level. It always returns true.
            int RtfGroup, DefFont;
            StrRtfGroup rgroup;

            rgroup = GetRtfGroup(rtf);
            // Bit 2 of gflags2 marks the default font as already resolved, so the search below
            // runs only until that bit is set.
            if (False(rgroup.gflags2 & 2)) {
                /* Find a dynamically created font id. */
                DefFont = rtf.group[rtf.GroupLevel].DefFont;
                // DefFont values from 0 to 499 are used directly as table indexes. Other values
                // are looked up by FontId among in-use entries from index 500 upward. If nothing
                // matches, index 0 is used.
                if (DefFont >= 0 && DefFont < 500)
                    /* It's a font index */
                    RtfGroup = DefFont;
                else {
                    /* It's a font id */
                    for (RtfGroup = 500; RtfGroup < rgroup.MaxRtfFonts; RtfGroup++)
                        if (rgroup.font[RtfGroup].InUse && rgroup.font[RtfGroup].FontId == DefFont)
                            break;
                }
                if (RtfGroup >= rgroup.MaxRtfFonts)
                    RtfGroup = 0;
                // The resolved index and the flag are written to every level from the root group
                // index up to the current level, so that inner groups read the same value.
                for (int i = rtf.group[rtf.GroupLevel].RtfGroup; i <= rtf.GroupLevel; i++) {
                    rtf.group[i].DefFont = RtfGroup;
                    rtf.group[i].gflags2 |= 2;
                }
            }
            RtfGroup = rtf.group[rtf.GroupLevel].DefFont;
            rtf.group[rtf.GroupLevel].TypeFace = rgroup.font[RtfGroup].name;
            rtf.group[rtf.GroupLevel].FontFamily = rgroup.font[RtfGroup].family;
            rtf.group[rtf.GroupLevel].CharSet = rgroup.font[RtfGroup].CharSet;
            return true;
        }

        /*****************************************************************************/
        // GetRtfFontId()
        /*****************************************************************************/
        internal int GetRtfFontId(tc.ClsRtf rtf, ref StrRtfGroup group)
        {
            // Returns an index into e.TerFont for the current group's attributes and the text in
            // OutBuf. An exactly matching font is reused; otherwise a free or appended slot is
            // filled and created. The return value is 0 when slot 0 is the one picked or when
            // CreateOneFont fails. Calling it can also change the group it is given, such as its
            // style, colors, PrevCharSet, AuxId and revision fields.
            int fid, FieldId;
            byte family;
            System.Drawing.Color BackgroundColor;
            bool useRtfHi = false, useRtfDB = false;
            bool thai = false, arabic = false, cjk = false, ArabicRange = false;
            string face, FamilyName;
            int PointSize2, TwipsSize, CharSet, CharType;

            if (rtf.InXml)
                group.FieldId = rtf.FieldId;

            // A pending footnote-rest font overrides the group's style bits, colors, size and
            // face. It is then cleared, so it is applied only once.
            if (True(group.style & 0x1000) && False(group.style & 0x0800) && e.FootnoteRestFont > 0 && e.FootnoteRestFont < e.TotalFonts) {
                group.style = (group.style & FNOTEALL) | (e.TerFont[e.FootnoteRestFont].style & FNOTENONE);
                group.TextColor = e.TerFont[e.FootnoteRestFont].TextColor;
                group.TextBkColor = e.TerFont[e.FootnoteRestFont].TextBkColor;
                group.UlineColor = e.TerFont[e.FootnoteRestFont].UlineColor;
                group.PointSize2 = e.TerFont[e.FootnoteRestFont].TwipsSize / 10;
                group.TypeFace = e.TerFont[e.FootnoteRestFont].TypeFace;
                e.FootnoteRestFont = 0;
            }

            /* in review mode, hidden red revision text is shown in black */
            if (group.FieldId == 9 || True(e.TerFlags9 & 0x4000)) {
                // This change is made to the group itself, so later runs in the same group keep
                // the cleared bit and the black color.
                if (True(group.style & 1) && IsSameColor(group.TextColor, ToColor(0xFF0000))) {
                    ResetUintFlag(ref group.style, 1);
                    group.TextColor = CLR_BLACK;
                }
            }
            
            /*
             * Get TypeFace, CharSet, and CharType
             */
            face = group.TypeFace;
            if (face.Length == 0)
                face = e.TerArg.FontTypeFace;
            PointSize2 = group.PointSize2;
            // Size is kept in twips: a PointSize2 of 24 gives 240. The value is then clamped to
            // MinTwipsSize, and also to MaxTwipsSize when that is positive.
            TwipsSize = PointSize2 * 10;
            if (TwipsSize == 0)
                TwipsSize = 240;  // default to 12, just in case
            if (TwipsSize < e.MinTwipsSize)
                TwipsSize = e.MinTwipsSize;
            if (e.MaxTwipsSize > 0 && TwipsSize > e.MaxTwipsSize)
                TwipsSize = e.MaxTwipsSize;
            CharSet = group.CharSet;
            CharType = group.CharType;
            // CharType 3 is lowered to 1 when the first buffered character is below 256, unless
            // bit 0x0010 of gflags2 is set.
            if (CharType == 3 && False(group.gflags2 & 0x0010) &&
                rtf.OutBufLen > 0 && rtf.OutBuf[0] < 256)
            CharType = 1;

            /*
             * Check for unicode.
             */
            if (rtf.InXml && rtf.OutBufLen > 0 && rtf.OutBuf[0] > 255)
                rtf.OutBufHasUnicode = true;

            bool fartype = false;
            // Only the first buffered character is looked at. A character in the listed ranges,
            // such as 0x4E2D, selects the double-byte face. Any other Unicode character selects
            // the high face. Characters from 0xAC00 to 0xD7AF also set cjk, and those from
            // FFLAG_MASK to 0x06FF set ArabicRange.
            if (rtf.OutBufHasUnicode && rtf.OutBufLen > 0) {
                char ch = rtf.OutBuf[0];
                thai = IsThaiChar(ch);
                arabic = IsArabicChar(ch);
                if (ch > 0x2E00) {
                    UInt16 wc = (UInt16)ch;
                    if ((wc >= 0x2E00 && wc <= 0x9FAF) ||
                        (wc >= 0xF900 && wc < 0xFAFF) ||
                        (wc >= 0xFE30 && wc < 0xFE4F) ||
                        (wc >= 0xFF00 && wc < 0xFFEF))
                        fartype = true;
                    if (!fartype)
                        fartype = (wc >= 0x4E00 && wc <= 0xA7FF);
                }
                if (fartype)
                    useRtfDB = true;
                else
                    useRtfHi= true;
                if (ch >= 0xAC00 && ch <= 0xD7AF)
                    cjk = true;
                if (ch >= FFLAG_MASK && ch <= 0x06FF)
                    ArabicRange = true;
            }
            else if (CharType == 2 || (rtf.OutBuf != null && rtf.OutBuf.Length > 0 && rtf.OutBuf[0] >= 256))
                useRtfHi = true;

            if (useRtfHi) {
                /* No point in using the hi font if it doesn't exist. */
                if (group.TypeFaceHi == null || group.TypeFaceHi.Length == 0)
                    useRtfHi = false;
            }

            // For non-Unicode text, CharType 3 with a double-byte face always uses that face, even
            // if the high face was chosen above.
            if (CharType == 3 && group.TypeFaceDB != null && group.TypeFaceDB.Length > 0 && !rtf.OutBufHasUnicode) {
                useRtfDB = true;
                useRtfHi = false;
            }

            /*
             * Possible typeface overrides.
             */
            if (useRtfHi) {
                face = group.TypeFaceHi;
                CharSet = group.CharSetHi;
            } else if (useRtfDB) {
                face = group.TypeFaceDB;
                CharSet = group.CharSetDB;
            }
            if (group.rtlch && group.TypeFaceCs.Length > 0) {
                if (group.CharSetCs == 178 || group.CharSetCs == 177) {
                    face = group.TypeFaceCs;
                    CharSet = group.CharSetCs;
                }
            }
            // For right-to-left text, the character set must end up as 178 or 177. The previous
            // set, then the high set, then the double-byte set are tried in that order. The
            // character range decides only if none of them is 178 or 177.
            if (group.rtlch && CharSet != 178 && CharSet != 177) {
                CharSet = group.PrevCharSet;
                if (CharSet != 178 && CharSet != 177)
                    CharSet = group.CharSetHi;
                if (CharSet != 178 && CharSet != 177)
                    CharSet = group.CharSetDB;
                if (CharSet != 178 && CharSet != 177) {
                    if (ArabicRange)
                        CharSet = 178;   // arabic
                    else
                        CharSet = 177;   // hebrew
                }
            } else if (cjk) {
                if (CharSet == 0 || CharSet == 1)
                    CharSet = 129;       // hangul
            }
            if (arabic)
                CharSet = 178;
            // Character set 128 is kept only for text found to be double-byte or hangul.
            if (CharSet == 128 && !fartype && !cjk)
                CharSet = 0;
            if (CharSet == 1 && group.CharType == 1 && !useRtfHi && !useRtfDB && !group.rtlch)
                CharSet = 0;      // ansi char and typeface is ansi
            // Saved so that the next right-to-left run in this group can fall back to the set
            // chosen here.
            group.PrevCharSet = CharSet;

            /*
             * Get Style
             */
            int style = group.style;
            // Style bits named in e.RestrictStyles are always removed before the lookup, so they
            // can never reach a font.
            ResetUintFlag(ref style, e.RestrictStyles); 
            if (rtf.InitFieldId == 2) {
                if (True(rtf.InitStyle & 0x2000))
                    style |= 0x2000;
                group.AuxId = rtf.InitAuxId;
            }
            // A field id set when the read began takes precedence over the group's own field id.
            if (rtf.InitFieldId > 0)
                FieldId = rtf.InitFieldId;
            else
                FieldId = group.FieldId;
            /*
             * Get colors.
             */
            if (!IsSameColor(group.CharPatBC, CLR_WHITE))
                BackgroundColor = group.CharPatBC;
            else
                BackgroundColor = group.TextBkColor;

            /*
             * Tracking
             */
            if (!group.revised) {
                // Revision data is cleared when its flag is off. Otherwise leftover revision ids
                // or times would stop the lookup below from matching fonts that carry no revision.
                group.InsRev = 0;
                group.InsTime = null;
            }
            if (!group.deleted) {
                group.DelRev = 0;
                group.DelTime = null;
            }
            if (!group.FontChanged) {
                group.FmtRev = 0;
                group.FmtTime = null;
                group.FmtOrigFont = 0; 
            }

            if (thai || CharSet == 222) {
                /* If we're using a thai typeface, for text in english,
                 the styling will be wrong, since their ascii sets don't
                 look much like typical english fonts.  So change that now. */
                if (strcmpi(face, "Cordia New (Thai)") == 0)
                    face = "Cordia New";
                if (strcmpi(face, "Arial") == 0 )
                    face = "Cordia New";
            }

            /*
             * Look up the font to see if it's already been created.
             */
            for (fid = 0; fid < e.TotalFonts; fid++) {
                // Every listed attribute must match. A requested character set of 1 matches any
                // stored set. Field codes are compared only when FieldId is positive. Fonts with a
                // nonzero TempStyle are never reused.
                if (!False(e.TerFont[fid].InUse) &&
                    e.TerFont[fid].TwipsSize == TwipsSize &&
                    e.TerFont[fid].style == style &&
                    e.TerFont[fid].TextColor == group.TextColor  && e.TerFont[fid].TextBkColor == BackgroundColor &&
                    e.TerFont[fid].UlineColor == group.UlineColor && e.TerFont[fid].CharStyId == group.CharStyId && 
                    e.TerFont[fid].ParaStyId == group.ParaStyId && e.TerFont[fid].expand == group.expand && 
                    e.TerFont[fid].ScaleX == group.CharScaleX && 
                    e.TerFont[fid].rtlch == group.rtlch && e.TerFont[fid].flow == group.CharFlow &&
                    e.TerFont[fid].lang == group.lang && e.TerFont[fid].FieldId == FieldId &&
                    e.TerFont[fid].AuxId == group.AuxId && e.TerFont[fid].CharId == group.CharId &&
                    e.TerFont[fid].offset == group.offset && e.TerFont[fid].TextAngle == group.TextAngle &&
                    e.TerFont[fid].TempStyle == 0 &&
                    (FieldId <= 0 || IsSameFieldCode(e.TerFont[fid].FieldCode, rtf.FieldCode)) &&
                    (e.TerFont[fid].CharSet == CharSet || CharSet == 1) &&
                    strcmpi(e.TerFont[fid].TypeFace, face) == 0 &&
                    e.TerFont[fid].InsRev == group.InsRev && ClsDateTime.Same(e.TerFont[fid].InsTime, group.InsTime) &&
                    e.TerFont[fid].DelRev == group.DelRev && ClsDateTime.Same(e.TerFont[fid].DelTime, group.DelTime) &&
                    e.TerFont[fid].FmtRev == group.FmtRev && ClsDateTime.Same(e.TerFont[fid].FmtTime, group.FmtTime) &&
                    e.TerFont[fid].FmtOrigFont == group.FmtOrigFont &&
                    IsSameStoryIds(e.TerFont[fid].StoryIds, rtf.StoryIds))
                    break;
            }
            /*
             * If it's not there, create it.
             */
            if (fid == e.TotalFonts) {
                // A slot marked not in use is reused first. The table is appended to only when no
                // slot is free.
                for (fid = 0; fid < e.TotalFonts; fid++)
                    if (False(e.TerFont[fid].InUse))
                        break;
                if (fid == e.TotalFonts) {
                    if (e.TotalFonts >= e.MaxFonts) {
                        // The table grows by about a third: for example, MaxFonts 30 gives 30 + 10
                        // + 1 = 41. The size is at least TotalFonts + 1.
                        int count = e.MaxFonts + e.MaxFonts / 3 + 1;
                        if (count <= e.TotalFonts)
                            count = e.TotalFonts + 1;
                        ExpandFontTable(count);
                    }
                    fid = e.TotalFonts;
                    e.TotalFonts++;
                }
                // Slot 0 is never filled here; if it is the slot found, 0 is returned without
                // creating a font.
                if (fid != 0) {
                    InitTerObject(fid);
                
                    e.TerFont[fid].InUse = true;
                    e.TerFont[fid].TypeFace = face;
                    e.TerFont[fid].TwipsSize = TwipsSize;
                    e.TerFont[fid].TextColor = group.TextColor;
                    e.TerFont[fid].TextBkColor = BackgroundColor;
                    e.TerFont[fid].UlineColor = group.UlineColor;
                    e.TerFont[fid].style = style;
                    e.TerFont[fid].FieldId = FieldId;
                    e.TerFont[fid].AuxId = group.AuxId;
                    e.TerFont[fid].CharId = group.CharId;
                    e.TerFont[fid].lang = group.lang;
                    e.TerFont[fid].offset = group.offset;
                    e.TerFont[fid].TextAngle = group.TextAngle;
                    e.TerFont[fid].CharStyId = group.CharStyId;
                    e.TerFont[fid].ParaStyId = group.ParaStyId;
                    e.TerFont[fid].expand = group.expand;
                    e.TerFont[fid].ScaleX = group.CharScaleX;
                    e.TerFont[fid].rtlch = group.rtlch;
                    e.TerFont[fid].flow = group.CharFlow;
                    e.TerFont[fid].CharSet = (byte)CharSet;
                    if (True(FieldId) && True(rtf.FieldCode))
                        e.TerFont[fid].FieldCode = rtf.FieldCode;
                    else
                        e.TerFont[fid].FieldCode = null;
                    if (rtf.StoryIds != null)
                        e.TerFont[fid].StoryIds = rtf.StoryIds;
                    else
                        e.TerFont[fid].StoryIds = null;
                    FamilyName = group.FontFamily;
                    if (useRtfHi && group.FontFamilyHi != null && group.FontFamilyHi.Length > 0)
                        FamilyName = group.FontFamilyHi;
                    // Family names, compared without regard to case, map to 16, 32, 48, 64 or 80.
                    // Any other name maps to 0. The high family name is used only when the high
                    // face was chosen and that name is not empty.
                    if (strcmpi(FamilyName, "Roman") == 0)
                        family = 16;
                    else if (strcmpi(FamilyName, "swiss") == 0)
                        family = 32;
                    else if (strcmpi(FamilyName, "modern") == 0)
                        family = 48;
                    else if (strcmpi(FamilyName, "script") == 0)
                        family = 64;
                    else if (strcmpi(FamilyName, "decor") == 0)
                        family = 80;
                    else
                        family = 0;
                    e.TerFont[fid].FontFamily = family;

                    /* Set the info for tracking properly. */
                    e.TerFont[fid].InsRev = group.InsRev;
                    e.TerFont[fid].InsTime = (group.InsTime != null) ? group.InsTime.Copy() : null;
                    e.TerFont[fid].DelRev = group.DelRev;
                    e.TerFont[fid].DelTime = (group.DelTime != null) ? group.DelTime.Copy() : null;
                    e.TerFont[fid].FmtRev = group.FmtRev;
                    e.TerFont[fid].FmtTime = (group.FmtTime != null) ? group.FmtTime.Copy() : null;
                    e.TerFont[fid].FmtOrigFont = group.FmtOrigFont;

                    if (!CreateOneFont(e.TerGr, fid, true))
						fid = 0;
                }
            }
            return fid;
        }

        /*****************************************************************************/
        // GetRtfGroup()
        /* The first version of this function calls the second one. */
        /*****************************************************************************/
        internal StrRtfGroup GetRtfGroup(tc.ClsRtf rtf)
        {
            // Convenience overload that discards the index.
            int RtfGroup;
            return GetRtfGroup(rtf, out RtfGroup);
        }

        /// <summary>
        /// Each level of the group stack stores the index of its root group. The entry at that
        /// index is returned, and the index is passed back through RtfGroup.
        /// </summary>
        internal StrRtfGroup GetRtfGroup(tc.ClsRtf rtf, out int RtfGroup)
        {
            int cur_level = rtf.GroupLevel;
            RtfGroup = rtf.group[cur_level].RtfGroup;
            return rtf.group[RtfGroup];
        }

        /*****************************************************************************/
        // GetRtfHexChar() - 
        /*****************************************************************************/
        internal bool GetRtfHexChar(tc.ClsRtf rtf)
        {
            // Reads two hex digits, skipping spaces, CR and LF before each one, and leaves the
            // decoded byte in rtf.CurChar. For example, "4f" becomes 4, shifted to 0x40, plus 15,
            // giving 0x4F. It returns false when the input ends or when either character is not a
            // hex digit.
            byte hex;

            do {
                if (!GetRtfChar(rtf))
                    return false;
            }
            while (rtf.CurChar == '\n' || rtf.CurChar =='\r' || rtf.CurChar == ' ');
            if (rtf.CurChar >= '0' && rtf.CurChar <= '9') {
                // Digits become values 0 to 15 by subtracting the code of '0', or of 'A' or 'a'
                // less 10.
                rtf.CurChar -= (char)48; /*'0'*/
            }
            else if (rtf.CurChar >= 'A' && rtf.CurChar <= 'F') {
                rtf.CurChar -= (char)(65 - 10); /*'A'*/
            }
            else if (rtf.CurChar >= 'a' && rtf.CurChar <= 'f') {
                rtf.CurChar -= (char)(97 - 10); /*'a'*/
            }
            else
                return false;
            hex = (byte)rtf.CurChar;  
            // The first digit fills the high four bits, and the second is added into the low four.
            hex <<= 4;
            do {
                if (!GetRtfChar(rtf))
                    return false;
            }
            while (rtf.CurChar == '\n' || rtf.CurChar =='\r' || rtf.CurChar == ' ');
            if (rtf.CurChar >= '0' && rtf.CurChar <= '9') {
                rtf.CurChar -= (char)48; /*'0'*/
            }
            else if (rtf.CurChar >= 'A' && rtf.CurChar <= 'F') {
                rtf.CurChar -= (char)(65 - 10); /*'A'*/
            }
            else if (rtf.CurChar >= 'a' && rtf.CurChar <= 'f') {
                rtf.CurChar -= (char)(97 - 10); /*'a'*/
            }
            else
                return false;
            hex += (byte)rtf.CurChar;
            rtf.CurChar = (char)hex;
            return true;
        }

        /*****************************************************************************/
        // GetRtfInsertionLine() - Invoked when we have finished reading a paragraph.
        // The return value is the line in which to insert text, or -1 on error.
        /*****************************************************************************/
        internal int GetRtfInsertionLine(tc.ClsRtf rtf)
        {
            // Chooses and prepares the line for the paragraph just read. It returns that line, or
            // -1 after an error is reported when the line limit would be exceeded. It resets the
            // pending before-cell and after-cell targets, may move e.CurLine, and stores the
            // result in rtf.InsLine.
            int line, n;
            StrRtfGroup group;

            group = rtf.group[rtf.GroupLevel];

            /* Check text array overflow. */
            if (!CheckLineLimit(e.TotalLines + 1)) {
                PrintError(86, e.MsgString[88]);
                return (-1);
            }

            line = e.CurLine;

            /*
             * Get the insertion line.
             */
            if (True(group.flags & PAGE_HDR_FTR)) {
                /* Don't insert body text in header/footer text. */
                if (line > 0) {
                    int pfmt;

                    pfmt = e.text[line - 1].pfmt;
                    if (False(e.PfmtId[pfmt].flags & PAGE_HDR_FTR) && False(e.text[line - 1].flags & 2048)) {
                        for (n = line - 1; n >= 0; n--) {
                            if (True(e.PfmtId[e.text[n].pfmt].flags & PAGE_HDR_FTR) ||
                                True(e.text[n].flags & 2048))
                                break;
                        }
                        line = n + 1;
                    }
                }
            }

            // In textbox mode the line walks back through earlier lines. It stops at a line that
            // ends the textbox's paragraph run, or at a line outside any cell that either follows
            // the stop rules below or carries flags 3 or a field id.
            if (True(rtf.flags2 & 0x0100) /* FLAG2_TEXTBOX */ ) {
                //...after a textbox, insert after the end of the next field run
                for (; line > 0; line--) {
                    int cellid = e.text[line - 1].cid;
                    if (rtf.InTextBox && !rtf.FirstTbLine && e.RtfParaFID > 0 && e.text[line - 1].fid == e.RtfParaFID)
                      break;
                    if (cellid == 0 
                        && ( !True(rtf.flags & 0x08000 /* FLAG_START_CELL */) && !True(group.gflags & 0x04000 /* REVISE_GROUP */)
                            || (True(e.text[line - 1].flags & 3) || e.text[line - 1].fid>0)
                            ))
                        break;
                }
            }
            else if (True(rtf.flags & 0x08000 /* FLAG_START_CELL */) ||
                               True(group.gflags & 0x04000 /* REVISE_GROUP */)) {
                //...insert before a cell, comment, or revision
                while (line > 0) {
                    // The line moves back until the line before it carries flags 3 or a field id,
                    // or until it lies within the shape group's last XML line.
                    if (True(e.text[line - 1].flags & 3) || e.text[line - 1].fid > 0 ||
                        (True(group.XmgFlags & 0x40000000) && (line - 1) <= rtf.group[group.ShapeGroup].XmlShape.LastLine))
                        break;
                    line--;
                }
            }
            else {
                //...insert after a cell
                int level, cur, next;
                // The first line whose cell, at the target's nesting level, is the target cell
                // becomes the insertion point. If no line matches, the line stays where it is. In
                // both cases e.CurLine is updated.
                if (rtf.InsertBefCell > 0) {
                    // The first line whose cell, at the level of InsertBefCell, is the target cell
                    // becomes the insertion point; if none is found, the line stays where it is.
                    for (level = e.cell[rtf.InsertBefCell].level, cur = 0; cur < e.TotalLines; cur++)
                        if (LevelCell(level, -e.text[cur].cid) == rtf.InsertBefCell)
                            break;
                    if (cur < e.TotalLines)
                        line = cur;
                    e.CurLine = line;
                }
                else if (rtf.InsertAftCell > 0) {
                    // The line moves past every consecutive line of the target cell, including
                    // nested tables inside it, to the first line beyond that cell. If the cell
                    // runs to the end of the text, the line stays where it is.
                    for (level = e.cell[rtf.InsertAftCell].level, cur = 0; cur < e.TotalLines; cur++)
                        if (LevelCell(level, -e.text[cur].cid) == rtf.InsertAftCell)
                            break;
                    if (cur < e.TotalLines) {
                        /* skip nested tables, if any (this moves the position forward) */
                        for (next = cur; next < e.TotalLines; next++) {
                            if (LevelCell(level, -e.text[next].cid) != rtf.InsertAftCell)
                                break;
                        }
                        if (next < e.TotalLines)
                            line = next;
                    }
                    e.CurLine = line;
                }
            }
            // Both targets are cleared, so each is applied to one paragraph only.
            rtf.InsertBefCell = rtf.InsertAftCell = 0;
            /*
             * Insert space for the new paragraph.
             */
            if ((e.RtfInput >= 2 && e.RtfInput != 5) || line != e.CurLine)
                MoveLineArrays(line, 1, 'B');
            else {
                /*
                 * New paragraph is inserted after the current functional
                 * paragraph.  No moving of the old paragraph is needed.
                 */
                e.TotalLines++;
                line = e.CurLine = e.TotalLines - 1;
                InitLine(line);
            }

            /*
             * Handle new table rows.
             * If another table row follows the current one, then split
             * the current one and make this one the new table row.  E.g.:
             *    <\t> {\row}
             * In the function, the group[] value is the group _before_ the
             * just-read paragraph is terminated.
             */
            ushort[] store;
            // When a new table cell starts before any text or table text has been read, a line
            // holding only the paragraph character is placed ahead of the insertion line. It
            // copies the previous line's paragraph format, cell and field ids, and uses the
            // character format of that line's last character (0 if it is empty). The insertion
            // line then moves down by one.
            if (e.RtfInput >= 2 && !e.InUndo && !rtf.SomeTextRead && !rtf.TableTextFound &&
                e.RtfCurCellId > 0 && e.RtfCurCellId != e.RtfInitCellId) {
                if (line > 0) {
                    n = line - 1;
                    // The split happens only when the previous line has none of the bits in 2051.
                    if (False(e.text[n].flags & 2051)) {
                        /* Split the line, and insert a table row read. */
                        MoveLineArrays(line, 1, 'B');
                        LineAlloc(line, 0, 1);
                        e.text[line].txt[0] = e.ParaChar;
                        store = OpenCfmt(line);
                        if (e.text[n].len == 0)
                            store[0] = (ushort)0;
                        else
                            store[0] = (ushort)GetCurCfmt(n, e.text[n].len - 1);
                        CloseCfmt(line);
                        e.text[line].pfmt = e.text[n].pfmt;
                        e.text[line].cid = e.text[n].cid;
                        e.text[line].fid = e.text[n].fid;
                        e.CurLine = line = line + 1;
                    }
                }
            }
            rtf.InsLine = line;
            return (line);
        }

        /*****************************************************************************/
        // GetRtfLevelInfo() - 
        /*****************************************************************************/
        internal bool GetRtfLevelInfo(tc.ClsRtf rtf, int level)
        {
            // Makes the saved state for table level `level` current: the row, cell and last-cell
            // position on the editor, and the open row, open cell, initial column and pasting
            // column on the parser. It always returns true; `level` must be a valid index into
            // rtf.TblLevel.
            e.RtfCurRowId = rtf.TblLevel[level].CurRowId;
            e.RtfCurCellId = rtf.TblLevel[level].CurCellId;
            e.RtfLastCellX = rtf.TblLevel[level].LastCellX;
            rtf.OpenRowId = rtf.TblLevel[level].OpenRowId;
            rtf.OpenCellId = rtf.TblLevel[level].OpenCellId;
            rtf.OpenLastCellX = rtf.TblLevel[level].OpenLastCellX;
            rtf.InitTblCol = rtf.TblLevel[level].InitTblCol;
            rtf.PastingColumn = rtf.TblLevel[level].PastingColumn;
            rtf.CurTblLevel = level;
            return (true);
        }
    }
}

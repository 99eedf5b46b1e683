/*
 * Reads three kinds of RTF groups into the editor state `e`: list-override tables, OLE object
 * groups and picture groups. Every reader pulls tokens with GetRtfWord, follows nesting through
 * rtf.GroupLevel, and returns once a group end drops the level below the level it started at. The
 * return is 0 on success and nonzero to stop reading, with 1 used when a token cannot be read.
 * ReadRtfListOr builds a StrListOr with one StrListLevel per \lfolevel, then either replaces a
 * matching table entry or takes a new slot. ReadRtfObject gathers hex object data through
 * ReadRtfObjBytes and reads the result picture through ReadRtfPicture before calling
 * MakeRtfObject. ReadRtfPicture2 alternates between reading picture parameters and reading picture
 * data, decodes an Image, then passes it to BuildRtfPicture or ImportRtfData.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using static SELVELOR.COp;

namespace SELVELOR
{
	// Reads list overrides, objects and pictures from RTF input.
	internal partial class CRtfr : COp
	{
            
        // this function reads a RTF group describing a RTF list override.
        internal int ReadRtfListOr(tc.ClsRtf rtf)
        {
            // Shared scratch index: it serves as a loop counter, as the list-override slot found
            // or allocated, and as the font id returned by GetRtfFontId.
            int i;
            int startlevel = 0;
            // Index of the \lfolevel being read inside the current override. Each \listoverride
            // sets it to -1, so the first \lfolevel makes it 0.
            int count = 0;
            // Number of level slots allocated in reader_or.level. Every level keyword checks count
            // against it before writing.
            int overridecount = 0;
            // Each of these four flags marks that the matching group is open. It pairs with the
            // group-level variable below, which holds rtf.GroupLevel at the moment the keyword was
            // seen. The group counts as closed once a group end brings the level below that value.
            bool bLevelText = false;
            bool bListLevel = false;
            bool bLfoLevel = false;
            bool bListOverride = false;
            int ltgroup = 0;
            int llgroup = 0;
            int lfogroup = 0;
            int logroup = 0;
            // Next write position in lvlreader.text. It counts every collected character,
            // including those past the 49 that are stored.
            int rindex = 0;
            tc.StrListOr reader_or;

            // Created before any \listoverride, so that \listoverridecount or \listid seen first
            // still have an object to write into.
            reader_or = new tc.StrListOr();

            tc.StrListLevel invalid_lvl;
            invalid_lvl = new tc.StrListLevel();

            // Placeholder level until an \lfolevel binds lvlreader to a real slot. Writes through
            // it are blocked while count is out of range.
            tc.StrListLevel lvlreader = invalid_lvl.init();

            // Set by \listoverridestartat and cleared at each \lfolevel. \levelstartat is only
            // honoured while it is set.
            bool bLevelStartAt = false;

            // Level of the group holding the whole override table. The main loop breaks once a
            // group end goes below it.
            startlevel = rtf.GroupLevel;

            // First organize indices
            for (i = 0; i < e.TotalListOr; i++)
            {
                // Clears the stored \ls number of every existing entry. Entries stored later in
                // this call carry the \ls they read, so the duplicate check below, which needs
                // RtfLs <= 0, matches only entries that were present before this call or were
                // stored with a zero or negative \ls.
                e.ListOr[i].RtfLs = 0;
            }

            // Runs one token per pass. It ends by break when the table group closes, or by
            // returning an error code.
            while (true)
            {
                // GetRtfWord() fetches the next token, which is either a control word or plain text
                if (!GetRtfWord(rtf))
                {
                    // A token that cannot be read ends the whole RTF read with 1.
                    return 1; // some error in reading RTF token, finish reading RTF
                }
                // Group begins need no handling, because nesting is tracked only through
                // rtf.GroupLevel, which GetRtfWord keeps up to date.
                if (rtf.GroupBegin)
                {
                    continue;
                }

                // This token marks the end of a group. The groups "leveltext", "lfolevel",
                // "listlevel" and "listoverride" are finished here.
                if (rtf.GroupEnd)
                {
                    // end of the level text: the first character holds the length of the text
                    if (bLevelText && rtf.GroupLevel < ltgroup)
                    {
                        // The first collected character is the declared length, and rindex - 1 is
                        // the number of characters that really followed. If fewer arrived, the
                        // length is lowered. Example: declared 3, then "." and "1" arrive, so
                        // rindex is 3 and 3 - 1 = 2 < 3 sets text[0] to 2.
                        if (rindex > 0)
                        {
                            if (rindex - 1 < lvlreader.text[0])
                                lvlreader.text[0] = (char)(rindex - 1);
                        }

                        bLevelText = false;
                    }

                    // When the \lfolevel group closes, the level read so far is put back into its
                    // slot. count is below overridecount here, because bLfoLevel is only set after
                    // that check.
                    if (bLfoLevel && rtf.GroupLevel < lfogroup)
                    {
                        bLfoLevel = false;

                        if (count >= 0)
                            reader_or.level[count] = lvlreader;
                    }

                    // The \listlevel group has just closed. Its character state is still in
                    // rtf.group at GroupLevel + 1, the slot of the closed group, so font and style
                    // masks are taken from there.
                    if (bListLevel && rtf.GroupLevel < llgroup)
                    {
                        bListLevel = false;

                        // A font id of zero or less leaves the level's font unchanged.
                        if ((i = GetRtfFontId(rtf, ref rtf.group[rtf.GroupLevel + 1])) > 0)
                            lvlreader.FontId = i;

                        lvlreader.FontStylesOff = rtf.group[rtf.GroupLevel + 1].StyleOff;

                        // Both masks were zeroed when \listlevel began, so only formatting set
                        // inside the group is carried into the level.
                        lvlreader.StyleMask = rtf.group[rtf.GroupLevel + 1].StyleMask;
                        lvlreader.CharMask = rtf.group[rtf.GroupLevel + 1].CharMask;
                    }

                    // This listoverride entry is properly parsed. Now store it in the list-override table.
                    if (bListOverride && rtf.GroupLevel < logroup)
                    {
                        // The override is complete. Below, i ends up as the table slot that
                        // receives reader_or.
                        bListOverride = false;

                        // So we will first check, whether the entry is or is not already in the table
                        if (e.RtfInput >= 2)
                        {
                            for (i = 0; i < e.TotalListOr; i++)
                            {
                                // IsSameListOr decides equality. Entries not in use, and entries
                                // with a positive RtfLs from this pass, are never matched.
                                if (e.ListOr[i].InUse && e.ListOr[i].RtfLs <= 0 &&
                                     (IsSameListOr(e.ListOr[i], reader_or)))
                                {
                                    FreeListOr(i);
                                    break; // found the same list entry
                                }
                            }
                        }
                        else
                        {
                            i = e.TotalListOr;
                        }

                        // i equals TotalListOr either when the search found nothing or when it was
                        // skipped. GetListOrSlot then supplies a slot, and a negative result
                        // aborts reading with 2.
                        if (i == e.TotalListOr)
                        {
                            // This entry was not in the table. So accept it as new entry.
                            if ((i = GetListOrSlot()) < 0)
                                return 2; // Exit reading RTF, because cannot allocate
                        }

                        // Stores the override, then passes its RTF \ls number and the table slot
                        // to SetXlateLs.
                        e.ListOr[i] = reader_or;
                        // Set the information about the new list-entry
                        SetXlateLs(rtf, reader_or.RtfLs, i);
                    }

                    // The closing brace of the table group ends the loop, and the method returns
                    // 0.
                    if (rtf.GroupLevel < startlevel)
                    {
                        break;
                    }

                    continue;
                }

                // Keywords are compared case-insensitively with strcmpi. Each handled keyword
                // continues the loop, so unknown ones fall through to ProcessRtfControl.
                if (rtf.IsControlWord)
                {
                    if (strcmpi(rtf.CurWord, "listoverride") == 0)
                    {
                        // Create (and init) a new entry (for reading) that will be later
                        // copied to the list-override table.
                        reader_or = new tc.StrListOr();
                        // A fresh override is in use with no levels. count is -1 until its first
                        // \lfolevel, and any level flags left from a previous override are
                        // cleared.
                        reader_or.InUse = true;
                        reader_or.LevelCount = overridecount = 0;
                        count = -1;
                        bListLevel = false;
                        bListOverride = true;
                        logroup = rtf.GroupLevel;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "listoverridecount") == 0)
                    {
                        // The level array is rebuilt only when the count changes, and every new
                        // slot is initialised. Example: \listoverridecount3 gives three fresh
                        // levels, so \lfolevel indices 0 to 2 are read and a fourth is skipped. A
                        // count of 0 leaves level null.
                        overridecount = rtf.IntParam;
                        if (reader_or.LevelCount != overridecount)
                        {
                            // make a new array of level information
                            reader_or.level = null;
                            if (overridecount > 0)
                            {
                                reader_or.level = new tc.StrListLevel[overridecount];
                                for (i = 0; i < overridecount; i++)
                                {
                                    invalid_lvl = new tc.StrListLevel();
                                    reader_or.level[i] = invalid_lvl.init();
                                }
                            }
                        }
                        // set the new levelcount
                        reader_or.LevelCount = overridecount;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "listid") == 0)
                    {
                        // Find the list that corresponds to this list override
                        for (i = 1; i < e.TotalLists; i++)
                        {
                            // Slot 0 of e.list is never searched. Only lists in use with
                            // LT_DEFINED set and a matching RtfId qualify.
                            if (e.list[i].InUse && ((e.list[i].flags & (uint)tc.VarProp.LT_DEFINED) != 0) &&
                                ((e.list[i].RtfId == rtf.IntParam)))
                            {
                                break;
                            }
                        }
                        // With no match the last list is used. Example: TotalLists 5 and no match
                        // gives ListIdx 4.
                        if (i == e.TotalLists)
                        {
                            i = e.TotalLists - 1;
                        }
                        reader_or.ListIdx = i;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "ls") == 0)
                    {
                        // The \ls number, later handed to SetXlateLs when the override group
                        // closes.
                        reader_or.RtfLs = rtf.IntParam;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "lfolevel") == 0)
                    {
                        // count grows even when out of range, so every later \lfolevel in the same
                        // override stays skipped as well.
                        count++;
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        bLfoLevel = true;
                        lfogroup = rtf.GroupLevel;
                        // lvlreader first takes the slot's initialised level. If the parent list
                        // defines this level index, a Copy of the parent's level replaces it, so
                        // the override starts from the parent's definition and only keywords read
                        // here change it.
                        lvlreader = reader_or.level[count];
                        bLevelText = false;

                        // start with the level of the list this override belongs to
                        tc.StrList parentlist = e.list[reader_or.ListIdx];
                        if (count < parentlist.LevelCount)
                        {
                            lvlreader = parentlist.level[count].Copy();
                        }

                        // Resets the font state on the group stack, so the character formatting
                        // read for this level does not inherit earlier text.
                        SetRtfFontDefault(rtf, rtf.group);

                        // Cleared so that \levelstartat counts only when \listoverridestartat
                        // appears again within this \lfolevel.
                        bLevelStartAt = false;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "listlevel") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        bListLevel = true;
                        llgroup = rtf.GroupLevel;
                        // If style 0 has a size, the \listlevel group's PointSize2 becomes
                        // TwipsSize / 10. Example: TwipsSize 240 gives 24.
                        if (e.TotalSID > 0 && e.StyleId[0].TwipsSize != 0)
                        {
                            rtf.group[rtf.GroupLevel].PointSize2 = e.StyleId[0].TwipsSize / 10;
                        }
                        // Zeroed so that, when the group closes, the masks copied into the level
                        // hold only what was set inside \listlevel.
                        rtf.group[rtf.GroupLevel].StyleMask = 0;
                        rtf.group[rtf.GroupLevel].CharMask = 0;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "listoverridestartat") == 0)
                    {
                        // Set before the range check, so a later \levelstartat in the same
                        // \lfolevel is accepted even if this keyword's own flag was not written.
                        bLevelStartAt = true;

                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        // Flags are only ever added. No keyword in this method clears
                        // LTFL_STARTAT, LTFL_DONTRESUME or LTFL_OVERRIDEFMT once set.
                        lvlreader.flags |= (uint)tc.VarProp.LTFL_STARTAT;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelnorestart") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        lvlreader.flags |= (uint)tc.VarProp.LTFL_DONTRESUME;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "listoverrideformat") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        lvlreader.flags |= (uint)tc.VarProp.LTFL_OVERRIDEFMT;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelstartat") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        // the start value is only taken when the override restarts the numbering
                        if (!bLevelStartAt)
                        {
                            continue;
                        }
                        // The start value is taken only when \listoverridestartat came earlier in
                        // the same \lfolevel, because bLevelStartAt is cleared at each \lfolevel.
                        lvlreader.start = rtf.IntParam;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelnfc") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        // \levelnfc and \levelnfcn store their parameter identically, so whichever
                        // comes last wins.
                        lvlreader.NumType = rtf.IntParam;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelnfcn") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        lvlreader.NumType = rtf.IntParam;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "leveljc") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        // Both alignment bits are cleared first, so repeated \leveljc words leave
                        // only the last choice. Example: \leveljc2 sets only CENTERED, while
                        // \leveljc0 or any other value leaves neither bit set.
                        tc.ResetUintFlag(ref lvlreader.flags, (uint)(tc.VarProp.LTFL_RIGHT | tc.VarProp.LTFL_CENTERED)); // right/center only

                        if (rtf.IntParam == 1)
                            lvlreader.flags |= (uint)tc.VarProp.LTFL_RIGHT;
                        else if (rtf.IntParam == 2)
                            lvlreader.flags |= (uint)tc.VarProp.LTFL_CENTERED;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelfollow") == 0)
                    {
                        // This describes the character after the number text: tab, space or nothing.
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        // The parameter is stored unchanged in CharAft.
                        lvlreader.CharAft = rtf.IntParam;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "levelindent") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        // Stored unchanged as MinIndent.
                        lvlreader.MinIndent = rtf.IntParam;

                        continue;
                    }

                    else if (strcmpi(rtf.CurWord, "levellegal") == 0)
                    {
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        // \levellegal0 or a negative value is ignored. It does not clear a flag
                        // already set.
                        if (rtf.IntParam <= 0)
                        {
                            continue;
                        }

                        lvlreader.flags |= (uint)tc.VarProp.LTFL_LEGAL;

                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "s") == 0)
                    {
                        // Bind list to paragraph style
                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }

                        // The style number is stored as given.
                        lvlreader.ParaStyId = rtf.IntParam;

                        continue;
                    }

                    else if (strcmpi(rtf.CurWord, "leveltext") == 0)
                    {
                        // The group is flagged before the range check, so it is marked even for a
                        // skipped level.
                        rtf.group[rtf.GroupLevel].gflags |= (uint)tc.VarProp.WTF_LSTTEXT; // surrounding group contains "leveltext"

                        if (count < 0)
                        {
                            continue;
                        }
                        else if (count >= overridecount)
                        {
                            continue;
                        }
                        // Starts collecting text for this level at index 0. The text is finished
                        // when a group end goes below ltgroup.
                        bLevelText = true;
                        ltgroup = rtf.GroupLevel;
                        rindex = 0;

                        continue;
                    }

                    else if (strcmpi(rtf.CurWord, "levelnumbers") == 0)
                    {
                        // Only marks the group. The number positions themselves are not stored by
                        // this method.
                        rtf.group[rtf.GroupLevel].gflags |= (uint)tc.VarProp.WTF_LSTNUMS;

                        continue;
                    }
                    else
                    {
                        // Any other keyword goes to the general handler. A nonzero result ends
                        // reading and is passed up unchanged.
                        int rtf_control = ProcessRtfControl(rtf);
                        if (rtf_control == 0)
                            continue;
                        else
                            return rtf_control;
                    }
                }
                else
                {
                    // Text tokens are kept only inside \leveltext. Either way the pending output
                    // buffer is emptied, so none of this text reaches the document body.
                    if (bLevelText)
                    {
                        // collect the level text, at most 49 characters
                        if (rtf.OutBufLen > 0)
                        {
                            // Pending text in OutBuf comes first, then the current word from
                            // IgnoreCount on. Only positions 0 to 48 are written, but rindex keeps
                            // counting.
                            for (i = 0; i < rtf.OutBufLen; i++, rindex++)
                            {
                                if (rindex < 49)
                                    lvlreader.text[rindex] = rtf.OutBuf[i];
                            }
                        }

                        for (i = rtf.group[rtf.GroupLevel].IgnoreCount; i < rtf.WordLen; i++, rindex++)
                        {
                            if (rindex < 49)
                                lvlreader.text[rindex] = rtf.CurWord[i];
                        }

                        // Clearing the buffer and the ignore count stops the collected characters
                        // from being output again as body text.
                        rtf.OutBuf = "";
                        rtf.OutBufLen = 0;
                        rtf.group[rtf.GroupLevel].IgnoreCount = 0;

                        // The terminator goes at rindex, capped at 49, so text needs at least 50
                        // elements. Example: 60 characters give a terminator at 49 and leave
                        // rindex at 49, so the length clamp at group end then uses 48.
                        if (rindex >= 50)
                            rindex = 49;
                        lvlreader.text[rindex] = '\0';
                    }
                    else
                    {
                        // Text outside \leveltext is dropped, together with its Unicode marker.
                        rtf.OutBuf = "";
                        rtf.OutBufLen = 0;
                        rtf.group[rtf.GroupLevel].IgnoreCount = 0;
                        rtf.OutBufHasUnicode = false;
                    }
                }
            }

            // Reached only by the break when the table group closes.
            return 0;
        }


        // this function reads a block of hex coded object data of any size
        internal byte[] ReadRtfObjBytes(tc.ClsRtf rtf, out int size)
        {
            // Collects decoded hex bytes into a buffer that grows by blksize. It stops on '}',
            // which is pushed back so the caller sees the group end, and then size reports the
            // bytes used; the array itself may be longer. A nested '{' group is skipped. Any other
            // non-hex character, or a failed skip, returns null.
            int res;
            int blksize = 0x4000;
            // size is set at once, so the out parameter is assigned on every return path,
            // including those that return null.
            int i = size = 0;
            int size2 = blksize;
            byte[] data1 = new byte[size2];

            while (true)
            {

                // look for a hex char
                if (!GetRtfHexChar(rtf))
                {
                    // The '}' is pushed back unread, so the caller's GetRtfWord still reports the
                    // object's group end.
                    if (rtf.CurChar == '}')
                    {
                        PushRtfChar(rtf);
                        size = i;
                        return data1;
                    }
                    else if (rtf.CurChar == '{')
                    {
                        // The '{' is pushed back and read again as a group start by GetRtfWord, so
                        // that SkipRtfGroup can skip the whole nested group before hex reading
                        // resumes.
                        PushRtfChar(rtf);
                        if (!GetRtfWord(rtf))
                            return null;
                        if ((res = SkipRtfGroup(rtf)) == 0)
                            continue;
                        else
                            return null;
                    }
                    else
                    {
                        return null;
                    }
                }

                // The buffer grows only when full. Example: at i = blksize the array grows to
                // twice blksize, and ReAlloc keeps the bytes already read.
                if (i >= size2)
                {
                    size2 += blksize;
                    data1 = ReAlloc(data1, size2);
                }

                // Stores the byte value that GetRtfHexChar left in CurChar.
                data1[i] = (byte)rtf.CurChar;
                i++;
            }
        }
        /// <summary>
        /// Reads an \object group. It records the object kind and update flags, keeps the first
        /// non-empty \objdata, and reads the \pict inside \result. When the group closes,
        /// MakeRtfObject is called only for kinds 1, 2 and 5 and only if e.CurObject is positive at
        /// that point. Otherwise it returns 0.
        /// </summary>
        internal int ReadRtfObject(tc.ClsRtf rtf)
        {
            // The object group's level. Group ends at this level or deeper are ignored, and the
            // first end below it finishes the object.
            int level = rtf.GroupLevel;
            bool bclass_done = false;
            bool bdata_done = false;
            bool bolestuff_done = false;
            byte[] data = null;
            int style = 0;
            int net_info = 0;
            bool bupdate = false;
            int size = 0;
            int res = 0;
            int skip;
            // Starts at -1. The end-of-group check needs a positive value, so only a picture read
            // during this call that sets CurObject leads to MakeRtfObject.
            e.CurObject = -1;
            while (true)
            {
                if (!GetRtfWord(rtf))
                {
                    return 1;
                }
                if (rtf.GroupBegin)
                {
                    continue;
                }

                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel >= level)
                    {
                        continue;
                    }

                    // Returns res, which holds a nonzero result of a \pict read inside \result, or
                    // 0.
                    if (e.CurObject > 0)
                    {
                        // embedded, linked or control object
                        if (style == 1 || style == 2 || style == 5)
                        {
                            MakeRtfObject(rtf, data, style, size, net_info, bupdate);
                            return res;
                        }

                    }

                    // Other kinds, or no current object, end without building anything.
                    return 0;
                }

                // Set when a \pict appears before \result. From then on every token except group
                // ends is ignored until the object group closes.
                if (bclass_done)
                {
                    continue;
                }
                // here we are with a control word, i.e. a RTF key word with an optional parameter

                if (rtf.IsControlWord)
                {
                    // The kind values 1, 5 and 2 are those tested again at the group end.
                    if (strcmpi(rtf.CurWord, "objemb") == 0)
                    {
                        style = 1; // embedded object
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "objocx") == 0)
                    {
                        style = 5; // control object
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "objautlink") == 0)
                    {
                        style = 2; // linked object
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "objupdate") == 0)
                    {
                        // Passed to MakeRtfObject as bupdate.
                        bupdate = true;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "sscontent") == 0)
                    {

                        // \sscontent and \ssicon set net_info to 1 or 2. The last one seen wins,
                        // and the value goes to MakeRtfObject.
                        net_info = 1;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "ssicon") == 0)
                    {

                        net_info = 2;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "result") == 0)
                    {
                        // Tokens after \result belong to the displayed result. Text and unknown
                        // keywords are handled only from here on.
                        bolestuff_done = true;
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "objclass") == 0 || strcmpi(rtf.CurWord, "objname") == 0)
                    {
                        // Class and name groups are skipped whole. A nonzero skip result is
                        // returned.
                        if ((skip = SkipRtfGroup(rtf)) == 0)
                            continue;
                        else
                            return skip;
                    }
                    else if (strcmpi(rtf.CurWord, "pict") == 0)
                    {
                        // only the picture of the object result is read
                        if (bolestuff_done)
                        {
                            // The result picture is read without default size. A nonzero result is
                            // kept in res for the final return, but reading of the object
                            // continues.
                            int pres = ReadRtfPicture(rtf, 0, 0);
                            if (pres == 0)
                            {
                                continue;
                            }
                            res = pres;
                            continue;
                        }
                        else
                            bclass_done = true;
                        // A \pict before \result sets bclass_done (above), which makes the rest of
                        // the object group ignored.
                        continue;
                    }
                    else if (strcmpi(rtf.CurWord, "objdata") == 0)
                    {
                        // Only the first \objdata with data is kept. An empty one leaves
                        // bdata_done false, so a later \objdata can still supply data.
                        if (!bdata_done)
                        {
                            // Malformed hex data ends reading with 2.
                            if ((data = ReadRtfObjBytes(rtf, out size)) == null)
                                return 2;
                            if (size <= 0)
                                continue;
                            bdata_done = true;
                        }
                        continue;
                    }
                    else
                    {
                        // Keywords before \result are ignored. After it they go to
                        // ProcessRtfControl, and a nonzero result ends the object.
                        if (!bolestuff_done)
                            continue;
                        int rtf_control = ProcessRtfControl(rtf);
                        if (rtf_control == 0)
                            continue;
                        else
                            return rtf_control;
                    }
                }
                else
                {
                    // text is only written for the object result
                    if (bolestuff_done)
                    {
                        // Result text is buffered and flushed with SendRtfText before the buffer
                        // would pass 80 characters. Example: 75 buffered plus a 10-character word
                        // gives 85, so the buffer is sent before the word is appended. A failed
                        // send returns 2.
                        if (rtf.OutBufLen + rtf.WordLen > 80)
                        {
                            if (!SendRtfText(rtf))
                            {
                                return 2;
                            }

                        }

                        rtf.OutBuf += rtf.CurWord;
                        rtf.OutBufLen += rtf.WordLen;
                    }

                    continue;


                }
            }
        }

        /// <summary>
        /// Reads a picture with the given default size and no default cropping.
        /// </summary>
        internal int ReadRtfPicture(tc.ClsRtf rtf, int DefWidth, int DefHeight)
        {
            return ReadRtfPicture2(rtf, DefWidth, DefHeight, 0, 0, 0, 0);
        }
        /// <summary>
        /// Reads a \pict group in alternating passes: a parameter pass reads keywords until data
        /// starts or the group ends, then a data pass reads the bytes and decodes them into
        /// pict.image. The finished picture goes to BuildRtfPicture when the group's shape is
        /// flagged as a picture fill, otherwise to ImportRtfData. Decode failures return 0 without
        /// inserting anything, and 1 means a token or character could not be read.
        /// </summary>
        internal int ReadRtfPicture2(tc.ClsRtf rtf, int DefWidth, int DefHeight, int DefCropLeft, int DefCropRight, int DefCropTop, int DefCropBot)
        {
            int i, j;
            int res;
            char c5, c6, c7;
            int level = 0;
            int bytesleft = 0;
            bool bWasBinary = false;
            bool bParamsOnly = false;
            bool bPrintSoft = false;
            bool bCheckWParams = false;
            bool bReadData = false;
            string desc = "";
            string shapeparam = "";
            string svalue;
            // Holds up to six characters peeked from the data start: three raw bytes for \bin
            // data, or six hex digits that encode three bytes.
            char[] c = new char[6];

            // Created empty and only passed on to ImportRtfData.
            tc.StrRtfObject ol;
            ol = new tc.StrRtfObject();

            // Stays 0 unless a pictureBrightness shape value is read. Only a nonzero value is
            // applied after import.
            int brightness_val = 0;
            // The \pict group's level. A group end below it ends the parameter pass, and
            // rtf.group[level] supplies shape size as a fallback.
            level = rtf.GroupLevel;
            tc.StrRtfPict pict;
            pict = new tc.StrRtfPict();



            // Read the parameters for the picture

            pict.type = -1;
            // The caller's default crops stand unless \piccrop keywords replace them.
            pict.CropLeft = DefCropLeft;
            pict.CropRight = DefCropRight;
            pict.CropTop = DefCropTop;
            pict.CropBot = DefCropBot;

            // Set when a WMF could not be loaded and a fake metafile was made instead. The image's
            // RawFormat is then not queried.
            bool bmetafileinit = false;

            // Each pass first reads data if the previous parameter pass stopped at the data start,
            // then reads parameters. The loop ends when a parameter pass finishes without
            // requesting data.
            while (true)
            {
                if (bReadData) // read the picture data
                {
                    bReadData = false;

                    // The text token that started the data was consumed as a word. It is pushed
                    // back last character first, so that character reads are taken from the data
                    // start again. After \bin, WordLen is 0 and nothing is pushed.
                    for (j = rtf.WordLen - 1; j >= 0; j--)
                    {
                        // push back to rtf file
                        rtf.CurChar = rtf.CurWord[j];
                        PushRtfChar(rtf);
                    }

                    // The signature is three bytes: taken directly from binary data, or as six hex
                    // digits from hex data.
                    int fl = bWasBinary ? 3 : 6;
                    for (i = 0; i < fl; i++)
                    {
                        // read the next char from #rtf# structure
                        if (!GetRtfChar(rtf))
                        {
                            return 1;
                        }
                        c[i] = rtf.CurChar;
                    }

                    // check the signature of the picture data
                    if (bWasBinary)
                    {
                        c5 = c[0];
                        c6 = c[1];
                        c7 = c[2];
                    }
                    else
                    {
                        // Each pair of hex digits is combined as high digit times 16 plus low
                        // digit. Example: digits '4' and '7' give 4 * 16 + 7 = 71.
                        c5 = (char)(HexCharToInt(c[0]) * 16 + HexCharToInt(c[1]));
                        c6 = (char)(HexCharToInt(c[2]) * 16 + HexCharToInt(c[3]));
                        c7 = (char)(HexCharToInt(c[4]) * 16 + HexCharToInt(c[5]));
                    }

                    // The peeked characters are pushed back in reverse, so the byte reading below
                    // starts at the first byte again.
                    for (i = fl - 1; i >= 0; i--)
                    {
                        rtf.CurChar = c[i];
                        PushRtfChar(rtf);
                    }

                    // Microsoft bitmaps have a 14-byte file header with "BM" at the
                    // beginning. This needs to be stripped.
                    if (c5 == 'B' && c6 == 'M')
                    {
                        // The 14 file-header bytes are read and discarded. If input ends early,
                        // the loop just stops.
                        pict.type = RTF_DIBITMAP;
                        fl = 14; // size of the bitmap file header
                        for (i = 0; i < fl; i++)
                        {
                            if (bWasBinary)
                            {
                                if (!GetRtfChar(rtf))
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (!GetRtfHexChar(rtf))
                                {
                                    break;
                                }
                            }
                        }

                        // For \bin data the remaining byte count shrinks by the stripped header.
                        // Example: \bin1000 leaves 986 bytes to read.
                        if (bWasBinary && bytesleft > 0)
                            // strip from binary
                            bytesleft -= fl;

                    }
                    else if (c5 == 'G' && c6 == 'I' && c7 == 'F')
                    {
                        // A GIF signature only sets the type. The data is kept whole.
                        pict.type = 7; // GIF image
                    }

                    // The buffer starts at alloc_inc bytes and grows by the same step.
                    int expected_size = 0;
                    int alloc_inc = 8192;
                    int j2 = 0;
                    pict.data = null;

                    // Reads one byte per pass. Hex data has bytesleft 0, so only the first non-hex
                    // character ends it. \bin data stops after bytesleft bytes or when the input
                    // ends. Example: bytesleft 986 stops once j2 reaches 986.
                    do
                    {
                        if (bWasBinary)
                        {
                            if (!GetRtfChar(rtf))
                                break;
                        }
                        else
                        {
                            if (!GetRtfHexChar(rtf))
                                break;
                        }

                        // check, if more memory needed
                        if (j2 >= expected_size)
                        {
                            // check, if allocated
                            if (pict.data != null)
                            {
                                // Growth example: when j2 reaches 8192, ReAlloc enlarges the
                                // buffer to 16384 bytes.
                                pict.data = ReAlloc(pict.data, expected_size + alloc_inc);
                            }
                            else
                            {
                                pict.data = new byte[alloc_inc];
                            }
                            expected_size += alloc_inc;
                        }
                        // append pict data
                        pict.data[j2] = (byte)rtf.CurChar;
                        ++j2;

                    } while (bytesleft <= 0 || j2 < bytesleft); // end do
                    // The real number of bytes read. The buffer is then trimmed so its Length
                    // matches, because later code relies on pict.data.Length.
                    pict.DataSize = j2;




                    // No data means only parameters are kept. bParamsOnly makes the next parameter
                    // pass ignore every token except group ends.
                    if (j2 == 0)
                    {
                        bParamsOnly = true;
                    }
                    else
                    {
                        pict.data = ReAlloc(pict.data, j2);
                        
                        // now convert picture data to picture
                        if (!bParamsOnly)
                        {
                            // Hex reading stopped on a character that is not a hex digit. It is
                            // pushed back so the parameter pass reads it, usually the closing
                            // brace.
                            if (!bWasBinary)
                            {
                                PushRtfChar(rtf);
                                
                            }

                            // A default width is converted back through the horizontal scale set
                            // by \picscalex, with 0 treated as 100%. Example: DefWidth 2000 at
                            // scale 50 gives MulDiv(2000, 100, 50) = 4000.
                            if (DefWidth != 0)
                            {
                                j = pict.ScaleX == 0 ? 100 : pict.ScaleX;
                                if (j > 0)
                                {
                                    // calc width over base and scale
                                    pict.width = MulDiv(DefWidth, 100, j);
                                }
                            }

                            // The same conversion for height, using \picscaley.
                            if (DefHeight != 0)
                            {
                                j = pict.ScaleY == 0 ? 100 : pict.ScaleY;
                                if (j > 0)
                                {
                                    // calc height over base and scale
                                    pict.height = MulDiv(DefHeight, 100, j);
                                }
                            }
                            // Every type except RTF_SSCTL is decoded into an image here. RTF_SSCTL
                            // data is read as a control class name below.
                            if (pict.type != RTF_SSCTL)
                            {
                                if (pict.type == RTF_WBITMAP)
                                {
                                    PixelFormat wbPixelFormat = PixelFormat.Undefined;

                                    // Only single-plane 1-bit device bitmaps are built. Any other
                                    // \wbitmap returns 0 and nothing is inserted.
                                    if ((pict.planes == 1) && (pict.BitsPerPixel == 1))
                                    {
                                        wbPixelFormat = PixelFormat.Format1bppIndexed;
                                    }
                                    else
                                    {
                                        return 0;
                                    }

                                    // the rows given by the picture parameters must lie within the picture data
                                    if (pict.OrigWidth <= 0 || pict.OrigHeight <= 0 ||
                                        (long)pict.WidthBytes < ((long)pict.OrigWidth + 7) / 8 ||
                                        (long)pict.WidthBytes * pict.OrigHeight > j2)
                                    {
                                        return 0;
                                    }

                                    try
                                    {
                                        IntPtr pMem;
                                        // The Bitmap reads its pixels from this unmanaged memory,
                                        // so the pointer is stored in pict.pMem instead of being
                                        // freed here.
                                        pMem = Marshal.AllocCoTaskMem(j2);
                                        Marshal.Copy(pict.data, 0, pMem, j2);

                                        Bitmap mMap;
                                        mMap = new Bitmap(pict.OrigWidth, pict.OrigHeight, pict.WidthBytes,
                                                            wbPixelFormat, pMem);

                                        pict.image = mMap;
                                        pict.pMem = pMem;
                                    }
                                    catch (System.Exception)
                                    {
                                        return 0;
                                    }

                                }
                                else // picture types
                                {
                                    MemoryStream mms;
                                    mms = null;

                                    // Data for a DIB has no file header. The info header is read
                                    // to find where the pixels start, and a 14-byte file header is
                                    // then prepended so the bytes load as a BMP stream.
                                    if (pict.type == RTF_DIBITMAP)
                                    {
                                        // a device independent bitmap needs a file header to be loaded
                                        BITMAPINFOHEADER head;
                                        head = new BITMAPINFOHEADER();

                                        try
                                        {
                                            IntPtr pMem;
                                            int size;
                                            // Only the header size is copied. Data shorter than
                                            // the header makes Marshal.Copy throw, which returns
                                            // 0.
                                            size = Marshal.SizeOf(head);
                                            pMem = Marshal.AllocCoTaskMem(size);
                                            Marshal.Copy(pict.data, 0, pMem, size); // copy picture array data into pMem
                                            head = (BITMAPINFOHEADER)(Marshal.PtrToStructure(pMem, typeof(BITMAPINFOHEADER)));
                                            Marshal.FreeCoTaskMem(pMem);
                                        }
                                        catch (System.Exception)
                                        {
                                            return 0;
                                        }

                                        int iBytePerEntry = 4;

                                        int ii = head.biSize;

                                        // offset of the pixel data: info header plus color table
                                        int nColors;
                                        // Offset of the pixels from the info header start: the
                                        // header plus 4 bytes per colour-table entry. Example:
                                        // biSize 40, 8 bits and biClrUsed 0 give 40 + 256 * 4 =
                                        // 1064. With biClrUsed 16 the result is 40 + 64 = 104.
                                        // Images with 24 bits or more use no table.
                                        if ((head.biClrUsed > 0) && (head.biBitCount < 24))
                                            nColors = ii + head.biClrUsed * iBytePerEntry;
                                        else if (head.biBitCount == 1)
                                            nColors = ii + 2 * iBytePerEntry;
                                        else if (head.biBitCount == 4)
                                            nColors = ii + 16 * iBytePerEntry;
                                        else if (head.biBitCount == 8)
                                            nColors = ii + 256 * iBytePerEntry;
                                        else
                                            nColors = ii;

                                        // the pixel data must start within the picture data
                                        if (nColors < 0 || nColors > pict.data.Length)
                                            return 0;

                                        int fh = 14; // size of the file header

                                        BITMAPFILEHEADER fileheader;
                                        fileheader = new BITMAPFILEHEADER();

                                        fileheader.bfType = 0x4d42; // BM keyword
                                        // The file size counts the data plus the 14 header bytes.
                                        // The pixel offset adds the same 14 to nColors, so 1064
                                        // becomes 1078.
                                        fileheader.bfSize = (uint)(pict.data.Length + fh);
                                        fileheader.bfReserved1 = 0;
                                        fileheader.bfReserved2 = 0;
                                        fileheader.bfOffBits = (uint)(nColors + fh);

                                        byte[] FileHeaderBytes = fileheader.GetBytes();
                                        int iPictDataSize = pict.data.Length;

                                        // The stream is the 14 header bytes followed by the
                                        // unchanged picture data.
                                        byte[] ImageStreamBits = new byte[fh + iPictDataSize];

                                        for (i = 0; i < fh; i++)
                                            ImageStreamBits[i] = FileHeaderBytes[i];

                                        for (i = 0; i < iPictDataSize; i++)
                                            ImageStreamBits[fh + i] = pict.data[i];

                                        mms = new MemoryStream(ImageStreamBits);
                                    }
                                    else
                                    {

                                        // Other formats are passed to the decoder exactly as read.
                                        mms = new MemoryStream(pict.data);
                                    }

                                    try
                                    {
                                        // WMF and EMF load as Metafile. Everything else goes
                                        // through Image.FromStream, which detects the format from
                                        // the bytes.
                                        if ((pict.type == RTF_WMETAFILE) || pict.type == RTF_EMFBLIP)
                                            pict.image = new Metafile(mms);
                                        else
                                            pict.image = System.Drawing.Image.FromStream(mms);
                                    }
                                    catch (System.Exception)
                                    {
                                        // Only a WMF that fails to load gets a fake metafile. Any
                                        // other load failure returns 0 and inserts nothing.
                                        if (pict.type == RTF_WMETAFILE)
                                        {
                                            CreateFakeMetafile(ref pict);
                                            bmetafileinit = true;
                                        }
                                        else
                                            return 0;
                                    }
                                }

                                // The image density is set to the screen resolution before the
                                // sizes are worked out.
                                e.ImgDenX = e.ScrResX; // bitmap resolution show
                                e.ImgDenY = e.ScrResY;

                                System.Drawing.Image image0;
                                image0 = pict.image;
                                if (!bmetafileinit)
                                {
                                    pict.ImageType = image0.RawFormat.Guid; // get format of picture

                                }
                                // The RTF type decides the metafile format, whatever RawFormat
                                // reported.
                                if (pict.type == RTF_WMETAFILE)
                                {
                                    pict.ImageType = ImageFormat.Wmf.Guid;
                                    
                                }
                                if (pict.type == RTF_EMFBLIP)
                                {
                                    pict.ImageType = ImageFormat.Emf.Guid;
                                }

                                if (pict.ImageType == ImageFormat.Wmf.Guid || pict.ImageType == ImageFormat.Emf.Guid)
                                {
                                    if (pict.type == RTF_WMETAFILE)
                                    {
                                        // WMFs in RTF are stored without the placeable header
                                        pict.hMeta = Win32.SetMetaFileBitsEx(pict.data.Length, pict.data);

                                        if (pict.width == 0)
                                            pict.width = MulDiv(pict.OrigWidth, 1440, 2540);
                                        if (pict.height == 0)
                                            pict.height = MulDiv(pict.OrigHeight, 1440, 2540);
                                    }
                                    // Without a handle, the original size comes from the loaded
                                    // image scaled by 1440/2540. Example: image width 5080 gives
                                    // OrigWidth 2880.
                                    if (pict.hMeta == IntPtr.Zero)
                                    {
                                        // convert the metafile size to twips
                                        pict.OrigWidth = (int)(image0.Width * 1440F / 2540);
                                        pict.OrigHeight = (int)(image0.Height * 1440F / 2540);
                                    }
                                }
                                else
                                {
                                    int hors, vert;

                                    // Raster sizes become twips through the image's resolution in
                                    // dots per inch, falling back to e.OrigScrResX and Y when the
                                    // image reports none. Example: 300 pixels at 96 dpi give
                                    // MulDiv(300, 1440, 96) = 4500.
                                    hors = image0.HorizontalResolution > 0 ? (int)image0.HorizontalResolution : e.OrigScrResX;
                                    vert = image0.VerticalResolution > 0 ? (int)image0.VerticalResolution : e.OrigScrResY;

                                    pict.OrigHeight = MulDiv(image0.Height, 1440, vert); // twips: 1440 in 1 inch
                                    pict.OrigWidth = MulDiv(image0.Width, 1440, hors);
                                }

                                // Every picture decoded here is typed as RTF_DIBITMAP from now on.
                                pict.type = RTF_DIBITMAP;
                                // Without \picwgoal, \pichgoal or a default size, the display size
                                // is the original size.
                                if (pict.width == 0)
                                {
                                    pict.width = pict.OrigWidth;
                                    if (e.ImgDenX != e.ScrResX)
                                        pict.width = MulDiv(pict.width, e.ScrResX, e.ImgDenX);
                                }
                                if (pict.height == 0)
                                {
                                    pict.height = pict.OrigHeight;
                                    if (e.ImgDenY != e.ScrResY)
                                        pict.height = MulDiv(pict.height, e.ScrResY, e.ImgDenY);
                                }

                                tc.StrRtfGroup g;
                                // A zero size falls back to the shape size stored on the \pict
                                // group when WTG_SHAPEPROP is set. If it is still zero, the
                                // picture is dropped with 0.
                                if (pict.width == 0 || pict.height == 0)
                                {
                                    // take the size of the shape

                                    g = rtf.group[level];
                                    if (True(g.gflags & WTG_SHAPEPROP))
                                    {
                                        pict.width = g.shape.width;
                                        pict.height = g.shape.height;
                                    }
                                    if (pict.width == 0 || pict.height == 0)
                                    {
                                        return 0;
                                    }
                                }
                            }
                            else if (False(e.TerFlags7 & TFE_NOACTIVEX)) // read form
                            {
                                // The control class is the data read as characters up to the first
                                // zero byte. A class of "Edit", in any letter case, is renamed
                                // "TextBox".
                                pict.form = new tc.ClsForm();
                                pict.form.CtlClass = "";

                                // read type of form
                                for (i = 0; i < j2; i++)
                                {
                                    char a;
                                    a = (char)(pict.data[i]);
                                    if (a == 0)
                                        break;
                                    pict.form.CtlClass += new String(a, 1);
                                }

                                if (strcmpi(pict.form.CtlClass, "Edit") == 0)
                                    pict.form.CtlClass = "TextBox";
                            }

                            // Marks the data as decoded. The next parameter pass then ignores
                            // every token until the group end, and no fake metafile is made at the
                            // end.
                            bPrintSoft = true;

                        }
                    }
                }

                // read the picture parameters
                while (true)
                {

                    // A token that cannot be read ends with 1 from inside the parameter pass.
                    if (!GetRtfWord(rtf))
                    {
                        return 1;
                    }

                    if (rtf.GroupBegin)
                    {
                        continue;
                    }

                    else if (rtf.GroupEnd)
                    {

                        // The \pict group's end closes the pass. bReadData is still false, so the
                        // outer loop ends too.
                        if (rtf.GroupLevel < level)
                        {
                            break;
                        }
                        continue;
                    }

                    else if (bParamsOnly)
                    {
                        continue;
                    }
                    else if (bPrintSoft)
                    {
                        continue;
                    }

                    if (rtf.IsControlWord)
                    {
                        // Recomputed on every keyword, so it stays true only right after \picwset
                        // or \pichset, until text ending in a space clears it.
                        bCheckWParams = strcmpi(rtf.CurWord, "picwset") == 0 || strcmpi(rtf.CurWord, "pichset") == 0;
                        if (strcmpi(rtf.CurWord, "wmetafile") == 0)
                        {
                            // For \wmetafile the parameter is kept as MetaType.
                            pict.MetaType = rtf.IntParam;
                            pict.type = RTF_WMETAFILE;
                        }
                        else if (strcmpi(rtf.CurWord, "emfblip") == 0)
                        {
                            pict.type = RTF_EMFBLIP;
                        }
                        else if (strcmpi(rtf.CurWord, "dibitmap") == 0)
                        {
                            pict.type = RTF_DIBITMAP;
                        }
                        else if (strcmpi(rtf.CurWord, "wbitmap") == 0)
                        {
                            pict.type = RTF_WBITMAP;
                        }
                        else if (strcmpi(rtf.CurWord, "jpegblip") == 0)
                        {
                            pict.type = RTF_JPEG;
                        }
                        else if (strcmpi(rtf.CurWord, "pngblip") == 0)
                        {
                            // PNG is read only when TFE2_READPNG is set. Otherwise the input is
                            // marked not supported and the type stays as before.
                            if (True(e.TerFlags3 & TFE2_READPNG))
                            {
                                pict.type = RTF_PNGIMAGE;
                            }
                            else
                            {
                                rtf.flags1 |= RTF1_NOTSUPPORTED;
                            }
                        }
                        else if (strcmpi(rtf.CurWord, "ssctl") == 0)
                        {
                            pict.type = RTF_SSCTL;
                        }
                        else if (strcmpi(rtf.CurWord, "picw") == 0 && False(rtf.flags2 & RTF2_DXTWIP))
                        {
                            // \picw, \pich, \picwgoal and \pichgoal are all ignored while
                            // RTF2_DXTWIP is set in rtf.flags2.
                            pict.OrigWidth = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "pich") == 0 && False(rtf.flags2 & RTF2_DXTWIP))
                        {
                            pict.OrigHeight = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "picwgoal") == 0 && False(rtf.flags2 & RTF2_DXTWIP))
                        {
                            // The goal sizes set width and height directly. Default sizes given by
                            // the caller replace them later only after the scale conversion.
                            pict.width = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "piccropl") == 0)
                        {
                            // Crop values are stored unchanged and override the caller's defaults.
                            pict.CropLeft = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "piccropr") == 0)
                        {
                            pict.CropRight = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "pichgoal") == 0 && False(rtf.flags2 & RTF2_DXTWIP))
                        {
                            pict.height = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "piccropt") == 0)
                        {
                            pict.CropTop = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "piccropb") == 0)
                        {
                            pict.CropBot = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "picscalex") == 0)
                        {
                            // A scale of 0 counts as 100 when the default size is converted.
                            pict.ScaleX = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "picscaley") == 0)
                        {
                            pict.ScaleY = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "blipupi") == 0)
                        {
                            // the picture resolution is not used
                        }
                        else if (strcmpi(rtf.CurWord, "wbmbitspixel") == 0)
                        {
                            // \wbmbitspixel and \wbmplanes decide whether a \wbitmap can be built,
                            // and only 1 and 1 are accepted.
                            pict.BitsPerPixel = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "wbmplanes") == 0)
                        {
                            pict.planes = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "wbmwidthbytes") == 0)
                        {
                            // Row stride in bytes, checked against width and data size before the
                            // bitmap is built.
                            pict.WidthBytes = rtf.IntParam;
                        }
                        else if (strcmpi(rtf.CurWord, "sspicalign") == 0)
                        {
                            pict.align = rtf.IntParam;

                        }
                        else if (strcmpi(rtf.CurWord, "sn") == 0)
                        {
                            // \sn stores the property name. The next \sv is interpreted according
                            // to that name.
                            ReadRtfShapeParam(rtf, out shapeparam);
                        }
                        else if (strcmpi(rtf.CurWord, "sv") == 0)
                        {
                            if (strcmpi(shapeparam, "wzDescription") == 0)
                            {
                                // Any result above 0 from reading the value ends the picture with
                                // that code.
                                if ((res = ReadRtfShapeParam(rtf, out desc)) > 0)
                                {
                                    return res;
                                }
                            }
                            else if (strcmpi(shapeparam, "fHorizRule") == 0)
                            {
                                if ((res = ReadRtfShapeParam(rtf, out svalue)) > 0)
                                {
                                    return res;
                                }
                                else if (strcmpi(svalue, "1") == 0)
                                {
                                    // Only the value "1" marks the picture as a horizontal rule.
                                    pict.IsHRule = true;
                                }
                            }
                            else if (strcmpi(shapeparam, "ssctlclass") == 0)
                            {
                                // The form is created if this class comes before any control data.
                                // A TextBox gets a border, and the form takes AuxId from the
                                // current group.
                                if (pict.form == null)
                                {
                                    pict.form = new tc.ClsForm();
                                }
                                if ((res = ReadRtfShapeParam(rtf, out pict.form.CtlClass)) > 0)
                                {
                                    return res;
                                }

                                if (pict.form.CtlClass == "TextBox")
                                {
                                    pict.form.border = true;
                                }

                                pict.form.id = rtf.group[rtf.GroupLevel].AuxId;
                            }
                            else if (strcmpi(shapeparam, "pictureBrightness") == 0)
                            {
                                if ((res = ReadRtfShapeParam(rtf, out svalue)) > 0)
                                {
                                    return res;
                                }
                                // Converted with ToInt and applied after import only when nonzero.
                                brightness_val = ToInt(svalue);
                            }
                            else
                            {
                                // Values of other properties are skipped. The result of the skip
                                // is not checked.
                                SkipRtfGroup(rtf);
                            }
                        }
                        else if (strcmpi(rtf.CurWord, "bin") == 0)
                        {
                            // A \bin without a parameter is ignored. Otherwise its value is the
                            // byte count, and WordLen is cleared so no text is pushed back before
                            // the binary data is read directly.
                            if (rtf.param == null)
                                continue;
                            if (rtf.param.Length <= 0)
                                continue;
                            // binary picture data of the given length follows
                            bytesleft = (int)rtf.DoubleParam;
                            bWasBinary = true;
                            rtf.WordLen = 0;

                            if (bytesleft != 0)
                            {
                                bReadData = true;
                            }
                            else
                            {
                                // \bin0 has no data. Width and height are cleared and the pass
                                // ends with bReadData false, which also ends the outer loop.
                                pict.width = pict.height = 0;
                            }
                            break;
                        }
                        else if (strcmpi(rtf.CurWord, "picprop") == 0)
                        {
                            // ignore {\*\picprop...}
                        }

                        else if (strcmpi(rtf.CurWord, "sp") == 0)
                        {
                            // ignore {\sp...} (for shape params)
                        }
                        else
                        {
                            // Unknown keywords are skipped with their group only while
                            // rtf.IgnoreText is set. Otherwise they are just passed over.
                            if (rtf.IgnoreText)
                            {
                                SkipRtfGroup(rtf);
                            }
                        }
                    }
                    else
                    {
                        // after "picwset" or "pichset" the text up to a terminating space is skipped
                        if (bCheckWParams)
                        {
                            // After \picwset or \pichset, text is skipped until a token ends in a
                            // space, and then normal text handling resumes.
                            if (rtf.WordLen > 0)
                            {
                                if (rtf.CurWord[rtf.WordLen - 1] == ' ')
                                {
                                    bCheckWParams = false;
                                }
                            }
                        }
                        else
                        {
                            // a single space just terminates the control word
                            if (rtf.WordLen == 1 && rtf.CurWord[0] == ' ')
                            {
                                // The space that ends a control word is not data.
                                continue;
                            }

                            // hex picture data starts here
                            bReadData = true;
                            break;
                        }
                    }
                }

                // No data was requested, so the picture group is finished.
                if (!bReadData)
                {
                    break;
                }
            }

            // A control picture is dropped entirely when TFE_NOACTIVEX is set. Every other picture
            // is inserted.
            if (!(pict.type == RTF_SSCTL && True(e.TerFlags7 & TFE_NOACTIVEX)))
            {

                // With nothing decoded, TFE3_NOVECTORFLAG drops the picture. Otherwise a fake
                // metafile is made to stand for it.
                if (!bPrintSoft && True(e.TerFlags8 & TFE3_NOVECTORFLAG))
                    return 0;

                if (!bPrintSoft)
                {
                    CreateFakeMetafile(ref pict);
                }

                // When the group's shape is flagged as a picture fill, the picture goes into a
                // free slot and becomes the shape's fill instead of being inserted into the text.
                if (True(rtf.group[rtf.GroupLevel].shape.FrmFlags & TFF2_SHAPEAREPICT))
                { // picture fills a shape
                    // No free slot leaves the picture unplaced and returns 0.
                    int p2 = FindOpenSlot();
                    if (p2 == -1)
                    {
                        return 0;
                    }


                    if (!BuildRtfPicture(ref rtf.group[rtf.GroupLevel], pict, p2))
                    {
                        return 0;
                    }

                    rtf.group[rtf.GroupLevel].shape.FillPict = p2;

                    // size the picture like the frame
                    if (e.RtfParaFID > 0)
                    {
                        e.TerFont[p2].PictWidth = e.ParaFrame[e.RtfParaFID].width;
                        e.TerFont[p2].PictHeight = e.ParaFrame[e.RtfParaFID].height;

                        SetPictSize(p2, e.TerFont[p2].PictHeight, e.TerFont[p2].PictWidth, false);
                    }
                }
                else
                {
                    // Any other picture is imported into the text through ImportRtfData.
                    ImportRtfData(6, ref rtf.group[rtf.GroupLevel], null, pict, ol);
                }


                // Alternative text and brightness are applied to e.CurObject after import, and
                // only when they were read with non-empty or nonzero values.
                if (e.CurObject >= 0 && desc.Length > 0)
                {
                    e.TerPictAltInfo(e.CurObject, false, ref desc);
                }
                if (e.CurObject >= 0 && brightness_val != 0)
                {
                    ApplyPictureBrightnessContrast(e.CurObject, brightness_val, 65536);
                }

                // Clears RTF_SHPPROPS in rtf.flags once the picture has been placed.
                rtf.flags = tc.ResetUintFlag(ref rtf.flags, RTF_SHPPROPS);
            }

            // Decode failures inside the data pass also end with 0, so a 0 result does not by
            // itself show that a picture was inserted.
            return 0;
        }

    }


}

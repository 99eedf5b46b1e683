/*
 * Reads single RTF destination groups for the parser state held in a tc.ClsRtf: character
 * pushback, bookmark names, paragraph-numbering (bullet) settings, the color table and fields.
 * Each reader saves the group level on entry and pulls words with GetRtfWord until a group end
 * drops below that level, so any nested groups inside are walked through. Read failures return 1
 * and a normal end returns 0, except ReadRtfBookmark, which returns MakeRtfBookmark's result, and
 * PushRtfChar, which returns a bool. Field parsing writes into the shared group array, FieldCode
 * and FieldName, and emits text by filling OutBuf/OutBufLen and calling SendRtfText, tagging that
 * text with a FieldId on the group that is current.
 */
namespace SELVELOR
{
    using System.Drawing;

    internal partial class CRtfr : COp
    {
        /// <summary>
        /// 将字符退回到读取缓冲区
        /// </summary>
        internal bool PushRtfChar(tc.ClsRtf rtf)
        {
            // The pushback stack holds at most 1000 characters; pushing onto a full stack calls
            // PrintError with code 102 and returns its result instead of true.
            if (rtf.StackLen >= 1000)
            {
                return this.PrintError(102, "PushRtfChar");
            }
            // The character goes to index StackLen, so the last one pushed is on top, and FilePos
            // steps back by one so the position again points at the returned character.
            rtf.stack[rtf.StackLen] = rtf.CurChar;
            rtf.StackLen++;
            rtf.FilePos--;
            return true;
        }

        internal int ReadRtfBookmark(tc.ClsRtf rtf)
        {
            int gLevel = 0;
            // Reading stops at the first group end that takes GroupLevel below this saved level,
            // the close of the bookmark group itself.
            gLevel = rtf.GroupLevel;
            string bookmarkName = "";
            while (true)
            {
                if (!GetRtfWord(rtf))
                {
                    // On a read failure no bookmark is made and 1 is returned.
                    return 1;
                }
                if (rtf.GroupBegin)
                {
                    continue;
                }
                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel < gLevel)
                    {
                        break;
                    }
                    continue;
                }
                // Control words are dropped; only plain text words build the name.
                if (rtf.IsControlWord)
                {
                    continue;
                }
                // A word is added only if the total stays under 1000 characters and is never cut:
                // with 995 characters stored, a 5-character word (total 1000) is dropped, while a
                // later 4-character word still fits.
                if (bookmarkName.Length + rtf.CurWord.Length < 1000)
                {
                    bookmarkName += rtf.CurWord;
                }
            }
            return MakeRtfBookmark(rtf, bookmarkName);
        }


        internal int ReadRtfBullet(tc.ClsRtf rtf)
        {
            int gLevel = 0;
            bool inTextBefore = false;
            bool inTextAfter = false;
            gLevel = rtf.GroupLevel;
            // Settings go into a working copy of the group one level below the current one, which
            // needs gLevel of at least 1; the copy is stored back at the end.
            tc.StrRtfGroup sRG = rtf.group[gLevel - 1];
            tc.StrRtfGroup[] group = rtf.group;
            tc.StrBlt stBlt;
            stBlt = default(tc.StrBlt);
            // The bullet record is reset; NumberType 5 is what stays when no pndec, pnucltr,
            // pnlcltr, pnucrm or pnlcrm word appears.
            sRG.blt = stBlt.init();
            sRG.blt.NumberType = 5;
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
                    if (rtf.GroupLevel < gLevel)
                    {
                        break;
                    }
                    continue;
                }
                // Text is captured only straight after pntxtb or pntxta, because every control
                // word clears both flags before it is checked.
                if (!rtf.IsControlWord)
                {
                    if (inTextBefore)
                    {
                        // For a bullet only the first character of the before-text is kept, as the
                        // bullet character; for a numbered list the whole text is kept as a
                        // prefix, cut to 13 characters.
                        if (sRG.blt.IsBullet)
                        {
                            sRG.blt.BulletChar = rtf.CurWord[0];
                        }
                        else
                        {
                            sRG.blt.BefText = rtf.CurWord;
                            if (sRG.blt.BefText.Length > 13)
                            {
                                sRG.blt.BefText = sRG.blt.BefText.Substring(0, 13);
                            }
                        }
                    }
                    else if (inTextAfter && !sRG.blt.IsBullet)
                    {
                        // After-text is used only for numbered lists, and only its first
                        // character.
                        sRG.blt.AftChar = rtf.CurWord[0];
                    }
                }
                else
                {
                    // Flag 8 marks the group as having seen any numbering control word.
                    sRG.flags |= 8;
                    inTextBefore = (inTextAfter = false);
                    // The bullet form is chosen by pnlvlblt or by pnlvl with parameter 11; any
                    // other pnlvl value is stored as the level.
                    if (strcmpi(rtf.CurWord, "pnlvlblt") == 0 || (strcmpi(rtf.CurWord, "pnlvl") == 0 && rtf.IntParam == 11))
                    {
                        sRG.blt.IsBullet = true;
                    }
                    else if (strcmpi(rtf.CurWord, "pnlvl") == 0)
                    {
                        sRG.blt.level = rtf.IntParam;
                    }
                    else if (strcmpi(rtf.CurWord, "pnlvlcont") == 0)
                    {
                        sRG.blt.flags |= 1;
                    }
                    else if (strcmpi(rtf.CurWord, "pnstart") == 0)
                    {
                        sRG.blt.start = rtf.IntParam;
                    }
                    else if (strcmpi(rtf.CurWord, "pnf") == 0)
                    {
                        int fontIndex = 0;
                        tc.StrRtfGroup fontGroup = GetRtfGroup(rtf);
                        int fontId = rtf.IntParam;
                        // Font ids 0 to 499 are used directly as table indices; any other id is
                        // searched for from slot 500 on, in-use slots only. E.g. id 3 gives slot
                        // 3, while id 700 scans from 500; with no match fontIndex ends at
                        // MaxRtfFonts and the pnf word has no effect.
                        if (fontId >= 0 && fontId < 500)
                        {
                            fontIndex = fontId;
                        }
                        else
                        {
                            for (fontIndex = 500; fontIndex < fontGroup.MaxRtfFonts && (!fontGroup.font[fontIndex].InUse || fontGroup.font[fontIndex].FontId != fontId); fontIndex++)
                            {
                            }
                        }
                        if (fontIndex < fontGroup.MaxRtfFonts)
                        {
                            if (sRG.blt.IsBullet)
                            {
                                // Font names are compared case-insensitively; Symbol gives code 1,
                                // Wingdings 2 and any other face 0, only for bullets.
                                if (strcmpi(fontGroup.font[fontIndex].name, "symbol") == 0)
                                {
                                    sRG.blt.font = 1;
                                }
                                else if (strcmpi(fontGroup.font[fontIndex].name, "wingdings") == 0)
                                {
                                    sRG.blt.font = 2;
                                }
                                else
                                {
                                    sRG.blt.font = 0;
                                }
                            }
                            // Face, family and charset go into the group at the level current when
                            // pnf is read, not into the working copy.
                            int level = rtf.GroupLevel;
                            group[level].TypeFace = fontGroup.font[fontIndex].name;
                            group[level].FontFamily = fontGroup.font[fontIndex].family;
                            group[level].CharSet = fontGroup.font[fontIndex].CharSet;
                        }
                    }
                    else if (strcmpi(rtf.CurWord, "pnfs") == 0)
                    {
                        int level = rtf.GroupLevel;
                        // The pnfs parameter is stored unchanged.
                        group[level].PointSize2 = rtf.IntParam;
                    }
                    else if (strcmpi(rtf.CurWord, "pnb") == 0)
                    {
                        int level = rtf.GroupLevel;
                        // Style bit 2 is set when the parameter is true and cleared otherwise; -3
                        // is the mask with only that bit off.
                        if (True(rtf.IntParam))
                        {
                            group[level].style |= 2;
                        }
                        else
                        {
                            group[level].style &= -3;
                        }
                    }
                    else if (strcmpi(rtf.CurWord, "pni") == 0)
                    {
                        int level = rtf.GroupLevel;
                        // Same handling for pni with style bit 4; -5 clears only that bit.
                        if (True(rtf.IntParam))
                        {
                            group[level].style |= 4;
                        }
                        else
                        {
                            group[level].style &= -5;
                        }
                    }
                    else if (strcmpi(rtf.CurWord, "pndec") == 0 && !sRG.blt.IsBullet)
                    {
                        sRG.blt.NumberType = 0;
                    }
                    else if (strcmpi(rtf.CurWord, "pnucltr") == 0 && !sRG.blt.IsBullet)
                    {
                        sRG.blt.NumberType = 1;
                    }
                    else if (strcmpi(rtf.CurWord, "pnlcltr") == 0 && !sRG.blt.IsBullet)
                    {
                        sRG.blt.NumberType = 2;
                    }
                    else if (strcmpi(rtf.CurWord, "pnucrm") == 0 && !sRG.blt.IsBullet)
                    {
                        sRG.blt.NumberType = 3;
                    }
                    else if (strcmpi(rtf.CurWord, "pnlcrm") == 0 && !sRG.blt.IsBullet)
                    {
                        sRG.blt.NumberType = 4;
                    }
                    else if (strcmpi(rtf.CurWord, "pntxtb") == 0)
                    {
                        inTextBefore = true;
                    }
                    else if (strcmpi(rtf.CurWord, "pntxta") == 0)
                    {
                        inTextAfter = true;
                    }
                }
            }
            // Only the normal end stores the working copy back; a read failure returns 1 earlier.
            rtf.group[gLevel - 1] = sRG;
            return 0;
        }


        internal int ReadRtfColorTable(tc.ClsRtf rtf)
        {
            int i = 0;
            int groupIndex = 0;
            int colorIndex = 0;
            int gLevel = 0;
            tc.StrRtfGroup[] group = rtf.group;
            // groupIndex comes from GetRtfGroup and names the group whose color table is filled.
            GetRtfGroup(rtf, out groupIndex);
            // If that group already has colors the whole table is skipped, so only the first table
            // read counts.
            if (group[groupIndex].TotalRtfColors > 0)
            {
                SkipRtfGroup(rtf);
                return 0;
            }
            tc.StrRtfColor[] array = group[groupIndex].color;
            // Each slot is preset to the default text color of font 0, with black turned into
            // CLR_AUTO, so an entry closed by ';' without red, green or blue words keeps that
            // default.
            for (i = 0; i < e.MaxRtfColors; i++)
            {
                array[i].color = e.TerFont[0].TextColor;
                if (array[i].color == Color.Black)
                {
                    array[i].color = tc.CLR_AUTO;
                }
            }
            gLevel = rtf.GroupLevel;
            // Set while the table is read and cleared on the normal exit.
            rtf.IgnoreCrLfInControlWord = true;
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
                    if (rtf.GroupLevel >= gLevel)
                    {
                        continue;
                    }
                    group[groupIndex].TotalRtfColors = colorIndex;
                    // Every group from TopColorGroup up to below gLevel gets the same array
                    // reference and count, so they share one table.
                    for (i = rtf.TopColorGroup; i < gLevel; i++)
                    {
                        rtf.group[i].color = rtf.group[groupIndex].color;
                        rtf.group[i].TotalRtfColors = rtf.group[groupIndex].TotalRtfColors;
                    }
                    rtf.IgnoreCrLfInControlWord = false;
                    return 0;
                }
                if (rtf.IsControlWord)
                {
                    // The current entry's components are read, the one named by the word is
                    // replaced by the parameter cast to byte, and the color is rebuilt; other
                    // control words rebuild it unchanged.
                    byte red = array[colorIndex].color.R;
                    byte green = array[colorIndex].color.G;
                    byte blue = array[colorIndex].color.B;
                    if (strcmpi(rtf.CurWord, "red") == 0)
                    {
                        red = (byte)rtf.IntParam;
                    }
                    else if (strcmpi(rtf.CurWord, "green") == 0)
                    {
                        green = (byte)rtf.IntParam;
                    }
                    else if (strcmpi(rtf.CurWord, "blue") == 0)
                    {
                        blue = (byte)rtf.IntParam;
                    }
                    array[colorIndex].color = ToColor(red, green, blue);
                }
                else
                {
                    string text = rtf.CurWord.Trim();
                    // A ';' (after trimming) closes the current entry and moves to the next.
                    if (strcmpi(text, ";") == 0)
                    {
                        colorIndex++;
                        // When the index reaches the capacity, the array grows by 50 through
                        // ReAlloc; both the local array and the group's color field then point to
                        // the new array, and the shared e.MaxRtfColors is raised to match.
                        if (colorIndex >= e.MaxRtfColors)
                        {
                            int growBy = 50;
                            array = (rtf.group[groupIndex].color = ReAlloc(array, e.MaxRtfColors + growBy));
                            e.MaxRtfColors += growBy;
                        }
                    }
                }
            }
        }

        internal int ReadRtfField(tc.ClsRtf rtf)
        {
            int fieldLevel = 0;
            int instLevel = 0;
            string symbolFont = "";
            string symbolSize = "";
            char quote = '"';
            char symbolChar = '\0';
            bool skipResult = false;
            bool isSymbol = false;
            bool readingFont = false;
            bool readingSize = false;
            bool skipInst = false;
            bool isFormText = false;
            bool hasInst = false;
            bool isMergeField = false;
            bool collectCode = false;
            bool isDataField = false;
            bool hasResult = false;
            int symbolStyle = 0;
            Color symbolTextColor = Color.Black;
            Color symbolBkColor = Color.White;
            bool isToc = false;
            fieldLevel = rtf.GroupLevel;
            // A field is nested when bit 8192 is already set on this group on entry; the bit is
            // then set to mark the group as inside a field.
            rtf.group[fieldLevel].FieldLevel++;
            bool nestedField = True(rtf.group[fieldLevel].gflags & 8192);
            rtf.group[fieldLevel].gflags |= 8192;
            rtf.group[fieldLevel].FieldGroup = fieldLevel;
            // A top-level field clears FieldCode unless InitFieldId is 2 and always clears
            // FieldName; a nested field keeps the values of the enclosing one.
            if (True(rtf.FieldCode) && !nestedField && rtf.InitFieldId != 2)
            {
                rtf.FieldCode = null;
            }
            if (True(rtf.FieldName) && !nestedField)
            {
                rtf.FieldName = null;
            }
            while (true)
            {
                // This first loop scans the field group for the fldinst and fldrslt destinations;
                // other words are ignored.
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
                        // A group end below fieldLevel closes the field.
                        if (rtf.GroupLevel >= fieldLevel)
                        {
                            continue;
                        }
                        // When an instruction was handled, the result is not skipped, no result
                        // group was seen and the field has an id, a placeholder "1" is sent.
                        // Pending text is flushed first, and the current group's FieldId is
                        // swapped only for this send, then restored.
                        if (hasInst && !skipResult && !hasResult && rtf.group[fieldLevel].FieldId > 0)
                        {
                            int savedFieldId = rtf.group[rtf.GroupLevel].FieldId;
                            if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                            {
                                return 1;
                            }
                            rtf.OutBuf = "1";
                            rtf.OutBufLen = 1;
                            rtf.group[rtf.GroupLevel].FieldId = rtf.group[fieldLevel].FieldId;
                            if (!SendRtfText(rtf))
                            {
                                return 1;
                            }
                            rtf.group[rtf.GroupLevel].FieldId = savedFieldId;
                        }
                        return 0;
                    }
                    if (strcmpi(rtf.CurWord, "fldinst") == 0 && rtf.IsControlWord)
                    {
                        // With InitFieldId at 0 or below the instruction is parsed; otherwise its
                        // group is skipped and only hasInst is noted.
                        if (rtf.InitFieldId <= 0)
                        {
                            break;
                        }
                        SkipRtfGroup(rtf);
                        hasInst = true;
                        continue;
                    }
                    if (strcmpi(rtf.CurWord, "fldrslt") == 0 && rtf.IsControlWord)
                    {
                        hasResult = true;
                        // For a TOC the field bit is cleared on every group from fieldLevel to the
                        // current level, so result text is not read as a nested field.
                        if (isToc)
                        {
                            for (int k = fieldLevel; k <= rtf.GroupLevel; k++)
                            {
                                tc.ResetUintFlag(ref rtf.group[k].gflags, 8192u);
                            }
                        }
                        // Form text counts only when skipResult was set, which happens when a
                        // formfield control word was read.
                        if (!skipResult)
                        {
                            isFormText = false;
                        }
                        if (isFormText)
                        {
                            // Form text marks the group with bit 32768, clears bit 1024 of flags2
                            // and returns, so the caller reads the result as ordinary text.
                            int groupLevel = rtf.GroupLevel;
                            rtf.group[groupLevel].gflags |= 32768;
                            tc.ResetUintFlag(ref rtf.flags2, 1024u);
                            return 0;
                        }
                        // A result group met while an instruction group is open at this level is
                        // skipped.
                        if (rtf.group[rtf.GroupLevel].FieldInstLevel > 0)
                        {
                            SkipRtfGroup(rtf);
                            continue;
                        }
                        // Returns to let the caller read the result when a handled instruction did
                        // not replace it, or for a nested field; otherwise the result is skipped
                        // because emitted text has replaced it.
                        if ((!skipResult && hasInst) || nestedField)
                        {
                            return 0;
                        }
                        SkipRtfGroup(rtf);
                    }
                }

                instLevel = rtf.GroupLevel;
                // Instruction parsing runs until a group end falls below instLevel.
                rtf.group[instLevel].FieldInstLevel++;
                while (true)
                {
                    // Nested reads below (SYMBOL, date format, ReadRtfGroupText) may already have
                    // consumed the closing brace; this check catches that before another word is
                    // read.
                    if (rtf.GroupEnd && rtf.GroupLevel < instLevel)
                    {
                        break;
                    }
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
                        if (rtf.GroupLevel < instLevel)
                        {
                            break;
                        }
                        continue;
                    }
                    // Once skipInst is set the rest of the instruction is ignored, though group
                    // ends are still tracked.
                    if (skipInst)
                    {
                        continue;
                    }
                    string word = rtf.CurWord;
                    if (rtf.IsControlWord)
                    {
                        if (collectCode && word == "u")
                        {
                            char unicodeChar = (char)rtf.IntParam;
                            rtf.FieldCode += unicodeChar;
                            rtf.group[rtf.GroupLevel].IgnoreCount = rtf.group[rtf.GroupLevel].UcIgnoreCount;
                            continue;
                        }
                        if (word == "u")
                        {
                            if (skipResult || e.HtmlMode)
                            {
                                continue;
                            }
                            StartRtfDataField(rtf, instLevel, fieldLevel, isDataField, rtf.IntParam);
                            return 0;
                        }
                        // Other control words are processed normally and a nonzero result aborts;
                        // formfield is checked after processing.
                        int result = ProcessRtfControl(rtf);
                        if (result != 0)
                        {
                            return result;
                        }
                        if (strcmpi(word, "formfield") == 0)
                        {
                            skipResult = true;
                        }
                        continue;
                    }
                    word = word.Trim();
                    if (word.Length == 0)
                    {
                        continue;
                    }
                    // In a nested field only INCLUDEPICTURE and SYMBOL are handled; any other
                    // first word stops instruction parsing.
                    if (nestedField && strcmpi(word, "INCLUDEPICTURE") != 0 && strcmpi(word, "SYMBOL") != 0 && !isSymbol)
                    {
                        skipInst = true;
                        continue;
                    }
                    if (collectCode)
                    {
                        // IgnoreCount drops once per text word, not once per character.
                        if (rtf.group[rtf.GroupLevel].IgnoreCount > 0)
                        {
                            rtf.group[rtf.GroupLevel].IgnoreCount--;
                        }
                        else
                        {
                            rtf.FieldCode += word;
                        }
                        continue;
                    }
                    hasInst = true;
                    // The word after SYMBOL is the character code; a backslash followed by a word
                    // starting with 'u' gives the code after the 'u'.
                    if (strcmpi(word, "SYMBOL") == 0 && !readingFont)
                    {
                        if (!GetRtfWord(rtf))
                        {
                            return 1;
                        }
                        word = rtf.CurWord.Trim();
                        if (strcmpi(word, "\\") == 0)
                        {
                            if (!GetRtfWord(rtf))
                            {
                                return 1;
                            }
                            if (rtf.CurWord.Length > 0 && rtf.CurWord[0] == 'u')
                            {
                                word = rtf.CurWord.Substring(1).Trim();
                            }
                        }
                        if (!rtf.IsControlWord)
                        {
                            if (word == "183" && rtf.group[rtf.GroupLevel].CharSet < 128)
                            {
                                rtf.OutBuf += '\u0095';
                                rtf.OutBufLen++;
                                skipResult = true;
                            }
                            else
                            {
                                isSymbol = true;
                                readingFont = (readingSize = false);
                                symbolFont = (symbolSize = "");
                                int length = word.Length;
                                int k;
                                // Only an all-digit code is used: pending text is flushed, the
                                // group switches to the Symbol face, and style and colors are
                                // saved so they can be put back after font and size switches.
                                for (k = 0; k < length; k++)
                                {
                                    if (word[k] < '0' || word[k] > '9')
                                    {
                                        break;
                                    }
                                }
                                if (k == length)
                                {
                                    int level = rtf.GroupLevel;
                                    if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                                    {
                                        return 1;
                                    }
                                    e.TempString = word;
                                    symbolChar = (char)ToInt(e.TempString);
                                    rtf.group[level].TypeFace = "Symbol";
                                    rtf.group[level].FontFamily = "";
                                    rtf.group[level].CharType = 0;
                                    symbolStyle = rtf.group[level].style;
                                    symbolTextColor = rtf.group[level].TextColor;
                                    symbolBkColor = rtf.group[level].TextBkColor;
                                    skipResult = true;
                                }
                            }
                        }
                        continue;
                    }
                    // A word "f" starts font capture and "s" size capture for the following words,
                    // and a lone backslash stops both; the flag is set after the append checks, so
                    // the switch letter itself is not captured, and raw CurWord text is kept and
                    // trimmed later.
                    if (isSymbol)
                    {
                        if (word == "\\")
                        {
                            readingFont = (readingSize = false);
                        }
                        if (readingFont)
                        {
                            symbolFont += rtf.CurWord;
                        }
                        if (readingSize)
                        {
                            symbolSize += rtf.CurWord;
                        }
                        if (strcmpi(word, "f") == 0)
                        {
                            readingFont = true;
                        }
                        if (strcmpi(word, "s") == 0)
                        {
                            readingSize = true;
                        }
                        continue;
                    }
                    // PAGE sends a placeholder "1" with FieldId 1 and skips the cached result.
                    if (strcmpi(word, "PAGE") == 0)
                    {
                        int level = rtf.GroupLevel;
                        if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                        {
                            return 1;
                        }
                        rtf.OutBuf = "1";
                        rtf.OutBufLen = 1;
                        rtf.group[level].FieldId = 1;
                        if (!SendRtfText(rtf))
                        {
                            return 1;
                        }
                        skipResult = true;
                        continue;
                    }
                    // NUMPAGES, SSUSER1 and SECTIONPAGES work the same way with FieldIds 5, 18 and
                    // 17.
                    if (strcmpi(word, "NUMPAGES") == 0 || strcmpi(word, "SSUSER1") == 0 || strcmpi(word, "SECTIONPAGES") == 0)
                    {
                        int level = rtf.GroupLevel;
                        if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                        {
                            return 1;
                        }
                        rtf.OutBuf = "1";
                        rtf.OutBufLen = 1;
                        if (strcmpi(word, "NUMPAGES") == 0)
                        {
                            rtf.group[level].FieldId = 5;
                        }
                        else if (strcmpi(word, "SSUSER1") == 0)
                        {
                            rtf.group[level].FieldId = 18;
                        }
                        else
                        {
                            rtf.group[level].FieldId = 17;
                        }
                        if (!SendRtfText(rtf))
                        {
                            return 1;
                        }
                        skipResult = true;
                        continue;
                    }
                    // TIME and DATE use id 8 and PRINTDATE uses 10; the remaining text words of
                    // the current group form the format, control words are dropped, and a read
                    // failure just ends the loop.
                    if (strcmpi(word, "TIME") == 0 || strcmpi(word, "DATE") == 0 || strcmpi(word, "PRINTDATE") == 0)
                    {
                        string dateFormat = "";
                        int groupLevel = rtf.GroupLevel;
                        int dateFieldId = ((strcmpi(word, "PRINTDATE") != 0) ? 8 : 10);
                        while (GetRtfWord(rtf))
                        {
                            if (rtf.GroupBegin)
                            {
                                continue;
                            }
                            if (rtf.GroupEnd)
                            {
                                if (rtf.GroupLevel < groupLevel)
                                {
                                    break;
                                }
                                continue;
                            }
                            if (!rtf.IsControlWord)
                            {
                                dateFormat += rtf.CurWord;
                            }
                        }
                        dateFormat = dateFormat.Trim();
                        rtf.FieldCode = dateFormat;
                        // Only id 8 with bit 131072 of TerFlags4 clear is formatted now; the text
                        // is sent with GroupLevel raised by one, so the FieldId is written to the
                        // next group slot, and the level is restored afterwards.
                        if (dateFieldId == 8 && False(e.TerFlags4 & 131072))
                        {
                            GetDateString(dateFormat, out dateFormat, -1);
                            if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                            {
                                return 1;
                            }
                            rtf.OutBuf = dateFormat;
                            rtf.OutBufLen = rtf.OutBuf.Length;
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel].FieldId = dateFieldId;
                            if (!SendRtfText(rtf))
                            {
                                return 1;
                            }
                            rtf.GroupLevel--;
                            skipResult = true;
                        }
                        else
                        {
                            // Otherwise every group from fieldLevel to the current level carries
                            // the id, so the result text is tagged later.
                            for (int k = fieldLevel; k <= rtf.GroupLevel; k++)
                            {
                                rtf.group[k].FieldId = dateFieldId;
                            }
                        }
                        // Parsing goes on only if the format read stayed inside the instruction
                        // group.
                        if (rtf.GroupLevel >= instLevel)
                        {
                            continue;
                        }
                        break;
                    }
                    // With bit 0x4000 of TerFlags9 a TOC leaves instruction parsing at once; the
                    // first loop then ignores the remaining instruction words and clears the field
                    // bits at fldrslt.
                    if (strcmpi(word, "TOC") == 0 && True(e.TerFlags9 & 0x4000))
                    {
                        isToc = true;
                        break;
                    }
                    // Because && binds tighter than ||, TOC is handled here only outside HTML
                    // mode, while the other five keywords always are.
                    if (strcmpi(word, "TOC") == 0 && !e.HtmlMode || strcmpi(word, "LISTNUM") == 0 || strcmpi(word, "AUTONUMLGL") == 0 || strcmpi(word, "PAGEREF") == 0 || strcmpi(word, "REF") == 0 || strcmpi(word, "HYPERLINK") == 0)
                    {
                        bool isTocField = strcmpi(word, "TOC") == 0;
                        bool isListNum = strcmpi(word, "LISTNUM") == 0;
                        bool isAutoNumLgl = strcmpi(word, "AUTONUMLGL") == 0;
                        bool isHyperlink = strcmpi(word, "HYPERLINK") == 0;
                        bool isPageRef = strcmpi(word, "PAGEREF") == 0;
                        bool isRef = strcmpi(word, "REF") == 0;
                        bool isUserField = false;
                        int fieldStyle = rtf.group[rtf.GroupLevel].style;
                        string fieldText;
                        // The rest of the group text is read; a REF whose text contains SSUSER1 is
                        // turned into a user field placeholder with id 18.
                        ReadRtfGroupText(rtf, out fieldText);
                        if (isRef && fieldText != null && fieldText.IndexOf("SSUSER1") >= 0)
                        {
                            isRef = false;
                            isUserField = true;
                            if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                            {
                                return 1;
                            }
                            rtf.group[rtf.GroupLevel].FieldId = 18;
                            rtf.OutBuf = "1";
                            rtf.OutBufLen = 1;
                            if (!SendRtfText(rtf))
                            {
                                return 1;
                            }
                            skipResult = true;
                        }
                        if (isUserField)
                        {
                            continue;
                        }
                        // The read text starts FieldCode and collectCode makes later instruction
                        // words append to it; every group from fieldLevel to the current level
                        // gets the id (TOC 9, LISTNUM 11, AUTONUMLGL 12, HYPERLINK 14, PAGEREF 16,
                        // REF 19) and the field's style bits.
                        rtf.FieldCode = fieldText;
                        collectCode = true;
                        for (int k = fieldLevel; k <= rtf.GroupLevel; k++)
                        {
                            if (isTocField)
                            {
                                rtf.group[k].FieldId = 9;
                            }
                            if (isListNum)
                            {
                                rtf.group[k].FieldId = 11;
                            }
                            if (isAutoNumLgl)
                            {
                                rtf.group[k].FieldId = 12;
                            }
                            if (isHyperlink)
                            {
                                rtf.group[k].FieldId = 14;
                            }
                            if (isPageRef)
                            {
                                rtf.group[k].FieldId = 16;
                            }
                            if (isRef)
                            {
                                rtf.group[k].FieldId = 19;
                            }
                            rtf.group[k].style |= fieldStyle;
                        }
                        if (rtf.GroupLevel >= instLevel)
                        {
                            continue;
                        }
                        break;
                    }
                    // EQ marks the reader as inside an equation and skips the cached result.
                    if (strcmpi(word, "EQ") == 0)
                    {
                        e.RtfInEquation = true;
                        skipResult = true;
                        continue;
                    }
                    if (strcmpi(word, "INCLUDEPICTURE") == 0)
                    {
                        // The quoted part is taken and slashes stripped; unquoted text is cut at
                        // the first space, so "pic.png \d" gives "pic.png" while a quoted "my
                        // pic.png" stays whole.
                        ReadRtfGroupText(rtf, out word);
                        bool hasQuote = word.IndexOf('"') >= 0;
                        string quotedText = ExtractQuotedText(word);
                        StripSlashes(quotedText, out word);
                        int spacePos = word.IndexOf(" ");
                        if (!hasQuote && spacePos >= 0)
                        {
                            word = word.Substring(0, spacePos);
                        }
                        // A positive result from ReadRtfLinkedPicture skips the cached result and
                        // sets bit 8192 of gflags2 on the field group.
                        if (ReadRtfLinkedPicture(rtf, word) > 0)
                        {
                            skipResult = true;
                            rtf.group[fieldLevel].gflags2 |= 8192;
                        }
                        continue;
                    }
                    // SET and ASK skip both the instruction and the result, while include and
                    // shape skip only the instruction; none of the four applies after MERGEFIELD.
                    if (strcmpi(word, "SET") == 0 && !isMergeField)
                    {
                        skipInst = true;
                        skipResult = true;
                        continue;
                    }
                    if (strcmpi(word, "ASK") == 0 && !isMergeField)
                    {
                        skipInst = true;
                        skipResult = true;
                        continue;
                    }
                    if (strcmpi(word, "include") == 0 && !isMergeField)
                    {
                        skipInst = true;
                        continue;
                    }
                    if (strcmpi(word, "shape") == 0 && !isMergeField)
                    {
                        skipInst = true;
                        continue;
                    }
                    // Inside an equation, "X(" flushes pending text, sets style bit 8192 and ends
                    // instruction parsing, after which the method returns.
                    if (e.RtfInEquation && strcmpi(word, "X(") == 0)
                    {
                        int level = rtf.GroupLevel;
                        if (rtf.OutBufLen > 0 && !SendRtfText(rtf))
                        {
                            return 1;
                        }
                        rtf.group[level].style |= 8192;
                        break;
                    }
                    if (strcmpi(word, "FORMTEXT") == 0)
                    {
                        isFormText = true;
                    }
                    else if (strcmpi(word, "FORMCHECKBOX") == 0)
                    {
                    }
                    else if (strcmpi(word, "FORMDROPDOWN") == 0)
                    {
                    }
                    else if (strcmpi(word, "MERGEFIELD") == 0)
                    {
                        // FieldName becomes the keyword plus a space, and the next word (the merge
                        // field's name) starts a data field marked as such.
                        isMergeField = true;
                        isDataField = true;
                        rtf.FieldName = word + " ";
                    }
                    else
                    {
                        // Any other word starts a data field and returns, unless the result is
                        // skipped or HTML mode is on.
                        if (skipResult)
                        {
                            continue;
                        }
                        if (e.HtmlMode)
                        {
                            continue;
                        }
                        StartRtfDataField(rtf, instLevel, fieldLevel, isDataField, 0);
                        isDataField = false;
                        return 0;
                    }
                }

                // With the instruction group closed, the collected symbol font and size are
                // applied and the symbol character is sent.
                if (isSymbol)
                {
                    int level = rtf.GroupLevel;
                    symbolFont = symbolFont.Trim();
                    symbolSize = symbolSize.Trim();
                    if (symbolFont.Length > 0)
                    {
                        tc.StrRtfGroup fontGroup = GetRtfGroup(rtf);
                        // Leading quotes drop the first and last characters: "\"Wingdings\"" (11
                        // characters) gives Substring(1, 9), which is Wingdings; a trailing quote
                        // left alone is removed next.
                        if (symbolFont[0] == quote)
                        {
                            symbolFont = symbolFont.Substring(1, System.Math.Max(0, symbolFont.Length - 2)).Trim();
                        }
                        int length = symbolFont.Length;
                        if (length > 0 && symbolFont[length - 1] == quote)
                        {
                            symbolFont = symbolFont.Substring(0, length - 1);
                        }
                        int fontIndex;
                        // A match on name2 is replaced by the font's primary name.
                        for (fontIndex = 0; fontIndex < fontGroup.MaxRtfFonts; fontIndex++)
                        {
                            if (fontGroup.font[fontIndex].InUse)
                            {
                                if (strcmpi(fontGroup.font[fontIndex].name, symbolFont) == 0)
                                {
                                    break;
                                }
                                if (strcmpi(fontGroup.font[fontIndex].name2, symbolFont) == 0)
                                {
                                    symbolFont = fontGroup.font[fontIndex].name;
                                    break;
                                }
                            }
                        }
                        // The face is set even when no table entry matches; the charset comes from
                        // the table only on a match, Wingdings and Monotype Sorts force charset 2,
                        // and charset 2 resets CharType.
                        rtf.group[level].TypeFace = symbolFont;
                        rtf.group[level].TypeFaceHi = symbolFont;
                        if (fontIndex < fontGroup.MaxRtfFonts)
                        {
                            rtf.group[level].CharSet = fontGroup.font[fontIndex].CharSet;
                        }
                        if (strcmpi(symbolFont, "Wingdings") == 0)
                        {
                            rtf.group[level].CharSet = 2;
                        }
                        if (strcmpi(symbolFont, "Monotype Sorts") == 0)
                        {
                            rtf.group[level].CharSet = 2;
                        }
                        if (rtf.group[level].CharSet == 2)
                        {
                            rtf.group[level].CharType = 0;
                        }
                    }
                    if (symbolSize.Length > 0)
                    {
                        // PointSize2 is in half points, so a size of 12 gives 24; zero or negative
                        // sizes are ignored.
                        int size = ToInt(symbolSize);
                        if (size > 0)
                        {
                            rtf.group[level].PointSize2 = size * 2;
                        }
                    }
                    // The style and colors saved when the code was read are restored before the
                    // single symbol character is sent.
                    rtf.group[level].style = symbolStyle;
                    rtf.group[level].TextColor = symbolTextColor;
                    rtf.group[level].TextBkColor = symbolBkColor;
                    rtf.OutBuf = new string(symbolChar, 1);
                    rtf.OutBufLen = 1;
                    if (!SendRtfText(rtf))
                    {
                        return 1;
                    }
                }
                // Equation fields return here; otherwise the outer loop resumes scanning for
                // fldrslt or the field's end.
                if (e.RtfInEquation)
                {
                    return 0;
                }
            }
        }
    }
}

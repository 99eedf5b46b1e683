/*
 * Splits RTF input into tokens and applies the side effects of group braces. It also adjusts
 * paragraph markers after the text has been laid into lines. GetRtfWord reads characters through
 * GetRtfChar and collects one raw word. It returns surplus characters with PushRtfChar, so the
 * next call resumes exactly after the token. Each call either handles a brace, which pushes or
 * pops an entry of the per-level rtf.group table, or returns plain text or a control word split
 * into name and parameter. HideHiddenParaMarkers runs over the finished e.text lines. It swaps
 * flagged paragraph characters for a marker and hands the paragraph format on to the following
 * lines.
 */
using System;
using System.Windows.Forms;


namespace SELVELOR
{
    internal partial class CRtfr : COp
    {
        //<summary>
        // Get RTF Word
        //</summary>
        internal bool GetRtfWord(tc.ClsRtf rtf)
        {
            // Returns true with exactly one token described in rtf: a group start (GroupBegin), a
            // group end (GroupEnd), plain text (IsControlWord false, CurWord), or a control word
            // (CurWord, param, IntParam, DoubleParam). Returns false at end of input, on an error,
            // or when the outermost group closes and reading should stop. Callers therefore loop
            // on it until it returns false.
            int i;
            char lastChar1 = '\0';
            char lastChar2 = '\0';
            bool DelimiterSeen = false;
            // Flag bit 8192 of rtf.flags turns off backslash escaping while collecting, so
            // backslashes are kept as ordinary characters.
            bool PureWordMode = ((rtf.flags & 8192) != 0);
            // Starting capacity of the raw word buffer; one spare slot holds the '\0' written
            // after the last collected character.
            int CW_LEN = 1001;
            char[] controlWord = new char[(CW_LEN + 1)];
            int Len;
            rtf.IgnoreText = false;
            // Remembers whether the previous token opened a group before GroupBegin is cleared for
            // this one.
            rtf.PrevGroupBegin = rtf.GroupBegin;

            // Repeats until a token worth returning is built; empty text and discarded one-letter
            // control words go round again.
            for (; ; )
            {
                if ((rtf.eof == true))
                {
                    return false;
                }

                rtf.GroupBegin = rtf.GroupEnd = rtf.SubEntry = false;
                rtf.IsControlWord = false;
                rtf.CurWord = "";
                rtf.WordLen = 0;
                rtf.WordHasHex = false;
                Len = 0;

                // Collect the word piece by piece
                // ... and stop when the word is done.
                while ((GetRtfChar(rtf) == true))
                {
                    // Grows the buffer once Len comes within 10 of capacity, e.g. at Len 992 it
                    // becomes 1302 slots and CW_LEN 1301. Since Len stops at 1000, one growth is
                    // enough.
                    if (Len + 10 > CW_LEN)
                    {
                        int extraLen;
                        extraLen = 300;
                        controlWord = ReAlloc(controlWord, (CW_LEN + extraLen + 1));
                        CW_LEN = CW_LEN + 300;
                    }

                    lastChar2 = lastChar1;
                    lastChar1 = rtf.CurChar;

                    // A group delimiter or an unescaped back slash ends the current word
                    if (Len > 0)
                    {
                        // When the previous collected character is a backslash, this character is
                        // escaped and does not end the word. In PureWordMode nothing is escaped.
                        if (((controlWord[Len - 1] != '\\') || (PureWordMode == true)))
                        {
                            if ((lastChar1 == '{') || (lastChar1 == '}') || ((lastChar1 == '\\') && (PureWordMode == false)))
                            {
                                // The delimiter is returned to the input so the next call starts
                                // with it as a token of its own.
                                PushRtfChar(rtf);
                                break;
                            }
                        }
                    }

                    controlWord[Len] = lastChar1;
                    Len++;

                    // determine if we need to stop
                    if (Len == 1)
                    {
                        // got group delimiter this means we're done
                        if ((lastChar1 == '{') || (lastChar1 == '}'))
                        {
                            break;
                        }

                        // This implies we are in that Microsoft RTF specific
                        // equation hack, having stumbled upon a right parenthesis
                        // right after a left bracket. I chose to strip the parens
                        // because it saves a lot of other code from having to know
                        // about this crazy hack wherever it syntactically might expect
                        // a right bracket.
                        if ((lastChar1 == ')') && (e.RtfInEquation == true))
                        {
                            // Drops the ')' by not counting it; the next character overwrites its
                            // slot.
                            Len--;
                        }
                    }
                    else
                    {
                        // Ends the word on an escaped backslash pair, on a space (which stays in
                        // the word unless flags1 bit 8192 is set), or on '(' inside an equation.
                        if (((Len == 2) && (controlWord[Len - 2] == '\\') && (controlWord[Len - 1] == '\\') && (PureWordMode == false)) || ((lastChar1 == ' ') && ((rtf.flags1 & 8192) == 0)) || ((e.RtfInEquation == true) && (lastChar1 == '(')))
                        {
                            break;
                        }
                        if ((lastChar1 == ')') && (e.RtfInEquation == true))
                        {
                            Len--;
                        }
                        else if (((rtf.mac == true) && (Len > 1) && (lastChar1 == '\n') && (lastChar2 != '\r')) || (Len == 4 && controlWord[Len - 4] == '\\' && controlWord[Len - 3] == '\'' && IsHexChar(controlWord[Len - 2]) && IsHexChar(controlWord[Len - 1])))
                        {
                            break;
                        }
                    }

                    // stop getting words if the word is getting ridiculously long
                    if ((Len == 1000))
                    {
                        break;
                    }
                }

                // A word cut short by end of input is discarded rather than returned.
                if ((rtf.eof == true))
                {
                    return false;
                }

                // The terminator lets the later look-ahead at controlWord[i + 1] read a defined
                // '\0' when i is the last index.
                controlWord[Len] = '\0';

                // take care of group starts and ends
                if (((Len == 1) && (controlWord[0] == '{') && (rtf.group[rtf.GroupLevel].IgnoreCount == 0)))
                {
                    // Text buffered under the parent's attributes is sent before the new group can
                    // change them.
                    if ((SendRtfText(rtf) == false))
                    {
                        return false;
                    }

                    // Without flags2 bit 2048 the group table never grows, so reaching
                    // MaxRtfGroups ends parsing with error 107.
                    if (((rtf.GroupLevel >= e.MaxRtfGroups) && ((rtf.flags2 & 2048) == 0)))
                    {
                        return PrintError(107, "GetRtfWord");
                    }

                    // With growth allowed, the table is enlarged while 25 levels of headroom
                    // remain. Example: limit 100 and level 80 gives 105 >= 100, so the new limit
                    // is 150; a limit still too small is raised to level + 75. The result is
                    // capped at MAX_RTF_GROUPS.
                    if (((rtf.GroupLevel + 25 >= e.MaxRtfGroups) && ((rtf.flags2 & 2048) != 0)))
                    {
                        int NewMaxRtfGroups;
                        NewMaxRtfGroups = e.MaxRtfGroups + 50;
                        if (rtf.GroupLevel + 25 >= NewMaxRtfGroups)
                        {
                            NewMaxRtfGroups = rtf.GroupLevel + 25 + 50;
                        }

                        if ((NewMaxRtfGroups > MAX_RTF_GROUPS))
                        {
                            NewMaxRtfGroups = MAX_RTF_GROUPS;
                        }

                        if (rtf.GroupLevel >= NewMaxRtfGroups)
                        {
                            return PrintError(107, "GetRtfWord");
                        }

                        // The table keeps one slot more than the limit; only the slots from the
                        // old limit upward are initialised, so existing group states survive.
                        rtf.group = ReAlloc(rtf.group, (NewMaxRtfGroups + 1));
                        for (i = e.MaxRtfGroups; i < NewMaxRtfGroups; i++)
                        {
                            rtf.group[i] = rtf.group[i].init();
                        }

                        e.MaxRtfGroups = NewMaxRtfGroups;
                    }

                    rtf.GroupBegin = true;
                    rtf.GroupLevel++;
                    if ((rtf.GroupLevel > 0))
                    {
                        // The new level starts as a copy of its parent, so formatting is inherited
                        // and can be changed without touching the parent.
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                    }

                    rtf.group[rtf.GroupLevel].ControlCount = 0;
                    tc.ResetUintFlag(ref rtf.group[rtf.GroupLevel].gflags, 64);
                    // Group flag 16 is passed down through the copy; flag 32 is added here and, on
                    // close, makes the first group leaving flag 32 call UpdateRtfStylesheet.
                    if (((rtf.group[rtf.GroupLevel].gflags & 16) != 0))
                    {
                        rtf.group[rtf.GroupLevel].gflags |= 32;

                        // save the initial group settings before anything occurs in this group so that if styles are
                        // used within this group then the correct "default" for the group is recorded in the
                        // stylesheet entry
                        InitGroupForStyle(rtf);
                    }

                    return true;
                }
                else if (((Len == 1) && (controlWord[0] == '}') && (rtf.group[rtf.GroupLevel].IgnoreCount == 0) && (rtf.GroupLevel > 0)))
                {
                    int gl = rtf.GroupLevel;
                    // Adds one paragraph character when this group has gflags bit 4 and its parent
                    // lacks it, so only the outermost of nested such groups adds one. It is
                    // skipped when flags1 bit 32 is set.
                    if ((((rtf.group[gl].gflags & 4) != 0) && (gl == 0 || ((rtf.group[gl - 1].gflags & 4) == 0)) && (((rtf.flags1 & 32) == 0))))
                    {
                        rtf.OutBuf = (rtf.OutBuf + new string(e.ParaChar, 1));
                        rtf.OutBufLen = (rtf.OutBufLen + 1);
                    }

                    // trim trailing white spaces on text field
                    if ((rtf.group[rtf.GroupLevel].FieldId == 6))
                    {
                        char[] trimChars = new char[] { ' ' };
                        rtf.OutBuf = rtf.OutBuf.TrimEnd(trimChars);
                        rtf.OutBufLen = rtf.OutBuf.Length;
                    }

                    // Send any text we may still have in the buffer before entering the new attribute settings.
                    if (((SendRtfText(rtf) == false)))
                    {
                        return false;
                    }

                    // For the outermost group with gflags bit 32768 and a valid rtf.pict, the
                    // picture is realized and sized for printing, except when the group's FieldId
                    // is 2.
                    if ((((rtf.group[gl].gflags & 32768) != 0) && (rtf.pict >= 0)))
                    {
                        if ((gl == 0 || ((rtf.group[gl - 1].gflags & 32768) == 0)))
                        {
                            if ((rtf.group[gl].FieldId != 2))
                            {
                                RealizeControl(rtf.pict, null);
                                XlateSizeForPrt(rtf.pict);
                            }
                        }
                    }

                    // Terminate a single empty text line
                    if (((e.TerFlags7 & 1073741824) != 0) && ((rtf.group[gl].gflags & 32768) != 0) && (rtf.group[gl].FieldId == 2) && ((rtf.flags2 & 1024) == 0) && (rtf.TextFieldLen > 0))
                    {
                        // The field is filled with TextFieldLen underscores, e.g. 5 gives "_____",
                        // and sent as text.
                        rtf.OutBuf = new string('_', rtf.TextFieldLen);
                        rtf.OutBufLen = rtf.TextFieldLen;
                        if ((SendRtfText(rtf) == false))
                        {
                            return false;
                        }
                    }

                    // GroupLevel is at least 1 here, so the parent index is valid.
                    int ParentFieldId = rtf.group[rtf.GroupLevel - 1].FieldId;
                    // Closing the outermost group with FieldId 6 sends a "}" under this group's
                    // style with bit 512 added. The style is restored right after the send.
                    if ((rtf.group[rtf.GroupLevel].FieldId == 6) && (ParentFieldId != 6))
                    {
                        int save_style;
                        save_style = rtf.group[rtf.GroupLevel].style;
                        rtf.group[rtf.GroupLevel].style |= 512;
                        rtf.OutBuf = "}";
                        rtf.OutBufLen = rtf.OutBuf.Length;
                        if ((SendRtfText(rtf) == false))
                        {
                            return false;
                        }

                        rtf.group[rtf.GroupLevel].style = save_style;
                    }

                    int ParentFlags = rtf.group[rtf.GroupLevel - 1].flags & PAGE_HDR_FTR;
                    // Ends a header or footer when RtfInHdrFtr holds PAGE_HDR_FTR bits, the parent
                    // group has none of them, and this group has gflags2 bit 8.
                    if (((e.RtfInHdrFtr & PAGE_HDR_FTR) != 0) && (ParentFlags == 0) && ((rtf.group[rtf.GroupLevel].gflags2 & 8) != 0))
                    {
                        if (((rtf.flags & 32) == 0))
                        {
                            // Unless flags bit 32 is set, a space and a paragraph character close
                            // the last header/footer paragraph before paragraph defaults are
                            // reset.
                            rtf.OutBuf = ((" ")
                                        + (new string(e.ParaChar, 1)));
                            rtf.OutBufLen = 2;
                            if ((SendRtfText(rtf) == false))
                            {
                                return false;
                            }
                        }

                        SetRtfParaDefault(rtf, rtf.group);
                        // The HdrFtrChar marker goes out after the defaults are reset. RtfInHdrFtr
                        // is then cleared, so the next closing brace does not end it again.
                        rtf.OutBuf = new string(rtf.HdrFtrChar, 1);
                        rtf.OutBufLen = 1;
                        if ((SendRtfText(rtf) == false))
                        {
                            return false;
                        }

                        e.RtfInHdrFtr = 0;
                    }

                    // When flags1 bit 128 is set and the closing group's table level differs from
                    // its parent's, SetRtfTblLevel is called with the parent's and the child's
                    // levels so the parent's level applies again.
                    if (((rtf.GroupLevel > 0) && ((rtf.flags1 & 128) != 0)
                                && (rtf.group[rtf.GroupLevel].level
                                != rtf.group[rtf.GroupLevel - 1].level)))
                    {
                        int this_group = rtf.GroupLevel;
                        SetRtfTblLevel(rtf, this_group - 1, rtf.group[this_group - 1].level, rtf.group[this_group].level);
                    }

                    if (((rtf.GroupLevel > 0) && ((rtf.group[rtf.GroupLevel].gflags2 & 512) != 0)))
                    {
                        // The font id resolved from the closing group is kept in the parent as
                        // FmtOrigFont, which outlives the pop.
                        rtf.group[rtf.GroupLevel - 1].FmtOrigFont
                                    = GetRtfFontId(rtf, ref rtf.group[rtf.GroupLevel]);
                    }

                    if (((rtf.GroupLevel > 0) && ((rtf.group[rtf.GroupLevel].gflags2 & 4096) != 0)))
                    {
                        // Likewise the closing group's paragraph id goes to the parent's
                        // FmtOrigPara.
                        rtf.group[rtf.GroupLevel - 1].FmtOrigPara = SetRtfParaId(-1, ref rtf.group[rtf.GroupLevel]);
                    }

                    rtf.GroupEnd = true;

                    // If we're exiting a stylesheet entry group back to the main document group
                    // then record the proper attributes for the stylesheet entry in the table.
                    if (((rtf.group[rtf.GroupLevel].gflags & 32) != 0))
                    {
                        if (((rtf.GroupLevel > 0) && ((rtf.group[rtf.GroupLevel - 1].gflags & 32) == 0)))
                        {
                            UpdateRtfStylesheet(rtf);
                        }
                    }

                    // ExitRtfGroup sees the closing level before the decrement, so it still works
                    // on the closing group's settings.
                    ExitRtfGroup(rtf, rtf.GroupLevel);
                    rtf.GroupLevel--;
                    // The equation state survives only if the parent group's style carries bit
                    // 8192.
                    if (((rtf.group[rtf.GroupLevel].style & 8192) == 0))
                    {
                        e.RtfInEquation = false;
                    }

                    // Pending footnote text is sent once when a child with style bit 2048 closes
                    // into a parent with bit 4096. The parent's bit 4096 is then cleared so it is
                    // not sent again.
                    if ((((rtf.group[rtf.GroupLevel].style & 4096) != 0)
                                    && ((rtf.group[rtf.GroupLevel + 1].style & 2048) != 0)
                                    && (e.FootnoteRest.Length > 0)))
                    {
                        rtf.OutBuf = (rtf.OutBuf + e.FootnoteRest);
                        rtf.OutBufLen = rtf.OutBuf.Length;
                        if ((SendRtfText(rtf) == false))
                        {
                            return false;
                        }

                        e.FootnoteRest = "";
                        tc.ResetUintFlag(ref rtf.group[rtf.GroupLevel].style, 4096);
                    }

                    if (rtf.GroupLevel < 0)
                    {
                        return false;
                    }

                    // Closing back to level 0 ends reading unless TerFlags3 bit 2048 is set and
                    // TerOpFlags2 bit 64 is clear.
                    if (rtf.GroupLevel == 0)
                    {
                        if (((e.TerFlags3 & 2048) == 0) || ((e.TerOpFlags2 & 64) != 0))
                        {
                            return false;
                        }
                    }

                    return true;
                }

                // Now process the choice - control word, control symbol, or plain text
                bool WasControlBackslash = false;
                // Counts the characters written to temp; it can trail i because escapes collapse,
                // e.g. four input characters \'41 become one.
                int l = 0;
                // The extra room covers expansions such as a backslash plus newline becoming "par"
                // (two characters become three).
                char[] temp = new char[(controlWord.Length + 10)];
                for (i = 0; i < Len; i++)
                {
                    lastChar2 = lastChar1;
                    lastChar1 = controlWord[i];

                    // Handles the single character right after a backslash, which is a control
                    // symbol or the first letter of a control word.
                    if ((WasControlBackslash == true))
                    {
                        switch (lastChar1)
                        {
                            case '\'':

                                /* grab hex character */
                                if ((i + 2 >= Len))
                                {
                                    break;
                                }

                                char ch;
                                ch = char.ToUpper(controlWord[i + 1]);
                                int val;
                                // Letters and digits give a digit value, e.g. \'e9: 'E' gives 14,
                                // shifted to 224, then '9' adds 9 for 233. Other characters are
                                // not checked.
                                if (ch >= 'A')
                                {
                                    val = 10 + ch - 'A';
                                }
                                else
                                {
                                    val = ch - '0';
                                }

                                val <<= 4;
                                temp[l] = (char)val;
                                ch = char.ToUpper(controlWord[i + 2]);
                                if (ch >= 'A')
                                {
                                    val = 10 + ch - 'A';
                                }
                                else
                                {
                                    val = ch - '0';
                                }

                                temp[l] = (char)(temp[l] + (ushort)val);
                                // Skips the two hex digits already consumed.
                                i += 2;

                                /* map curly double quotes to plain quotes */
                                if (((rtf.group[rtf.GroupLevel].CharType != 3)
                                            && (rtf.group[rtf.GroupLevel].CharSet <= 2)))
                                {
                                    // Only values 147 and 148 are replaced, and only when CharType
                                    // is not 3 and CharSet is at most 2.
                                    if ((temp[l] == 147))
                                    {
                                        temp[l] = '"';
                                    }
                                    else if ((temp[l] == 148))
                                    {
                                        temp[l] = '"';
                                    }
                                }

                                // A decoded line feed becomes the control word "line" unless one
                                // of the gflags bits in 402653184 is set.
                                if ((temp[l] == '\n')
                                            && ((rtf.group[rtf.GroupLevel].gflags
                                            & 402653184)
                                            == 0))
                                {
                                    temp[l] = 'l';
                                    l++;
                                    temp[l] = 'i';
                                    l++;
                                    temp[l] = 'n';
                                    l++;
                                    temp[l] = 'e';
                                    l++;
                                    rtf.IsControlWord = true;
                                    DelimiterSeen = false;
                                    break;
                                }

                                // Codes 28 and below are kept only if they are line feed, carriage
                                // return, tab, 12 or 28, or the gflags mask is set. Anything else
                                // is dropped because l does not advance.
                                if ((temp[l] > 28) || (temp[l] == '\n')
                                            || (temp[l] == '\r')
                                            || (temp[l] == '\t')
                                            || (temp[l] == 12)
                                            || (temp[l] == 28)
                                            || ((rtf.group[rtf.GroupLevel].gflags
                                            & 402653184)
                                            != 0))
                                {
                                    /* keep char */
                                    l++;
                                }

                                rtf.WordHasHex = true;
                                break;
                            // The '*' itself is not stored; only IgnoreText is raised for the
                            // caller.
                            case '*':
                                rtf.IgnoreText = true;
                                break;
                            case '-':
                                temp[l] = '\u0006';
                                /* opt hyphen */ l++;
                                break;
                            case '\\':
                                temp[l] = lastChar1;
                                /* preced char */ l++;
                                break;
                            case '{':
                                temp[l] = lastChar1;

                                /* preced char */ l++;
                                break;
                            case '}':
                                temp[l] = lastChar1;

                                /* preced char */ l++;
                                break;
                            case '~':
                                temp[l] = '\u000E';
                                /* nonbreak space */ l++;
                                break;
                            case '_':
                                temp[l] = '\u0017';
                                /* non-wrap hyp */ l++;
                                break;
                            // The colon is kept as text only in a group with FieldId 15, but
                            // SubEntry is reported either way.
                            case ':':
                                if (rtf.group[rtf.GroupLevel].FieldId == 15)
                                {
                                    temp[l] = lastChar1;
                                    l++;
                                }

                                rtf.SubEntry = true;
                                break;
                            case '|':
                                break;
                            default:
                                // A second backslash-started name inside a word already marked as
                                // a control word stops all parsing. The message shows the text
                                // collected so far, and eof is set so later calls return false at
                                // once.
                                if ((rtf.IsControlWord == true))
                                {
                                    ShowMessage(new string(controlWord, 0, l), e.MsgString[195], MessageBoxButtons.OK);
                                    rtf.eof = true;
                                    return false;
                                }

                                rtf.IsControlWord = true;
                                DelimiterSeen = false;
                                if ((lastChar1 == '\n')
                                            || (lastChar1 == '\r'))
                                {
                                    // A backslash followed by a line break becomes the control
                                    // word "par".
                                    temp[l] = 'p';
                                    l++;
                                    temp[l] = 'a';
                                    l++;
                                    temp[l] = 'r';
                                    l++;
                                }
                                else
                                {
                                    temp[l] = lastChar1;
                                    l++;
                                }

                                break;
                        }

                        // Each backslash affects only the one character after it.
                        WasControlBackslash = false;
                        continue;
                    }

                    // The backslash itself is never copied; it only switches the next character to
                    // control handling.
                    if ((lastChar1 == '\\') && (PureWordMode == false))
                    {
                        /* the next character is a control symbol or starts a control word */
                        WasControlBackslash = true;
                        continue;
                    }

                    if ((rtf.IsControlWord == true))
                    {
                        // Carriage returns inside a control word are skipped.
                        if (lastChar1 == '\r')
                        {
                            continue;
                        }

                        if (lastChar1 == '\n')
                        {
                            /* Don't be confused by multi-line parameters. If the
                                * control word is really over then we will see a whitespace
                                * or delimiter charcter, eventually. */
                            if ((rtf.IgnoreCrLfInControlWord == true))
                            {
                                continue;
                            }

                            int save_i;
                            // The characters after the line feed go back to the input, last first,
                            // and the word ends. The line feed itself is consumed.
                            save_i = Len - 1;
                            for (; (save_i > i); save_i--)
                            {
                                rtf.CurChar = controlWord[save_i];
                                PushRtfChar(rtf);
                            }

                            break;
                        }

                        /* Normal processing context begins here */
                        if ((lastChar1 == '-'))
                        {
                            // A '-' not followed by a digit ends the control word right after the
                            // '-'. At the last index the look-ahead reads the '\0' terminator,
                            // which is not a space, so nothing is returned to the input.
                            if ((i + 1 == Len)
                                        || (controlWord[i + 1] < '0')
                                        || (controlWord[i + 1] > '9'))
                            {
                                if ((controlWord[i + 1] != ' '))
                                {
                                    int save_i;
                                    save_i = Len - 1;
                                    for (; (save_i > i); save_i--)
                                    {
                                        rtf.CurChar = controlWord[save_i];
                                        PushRtfChar(rtf);
                                    }

                                    break;
                                }
                            }
                        }

                        bool IsNumType;
                        if (((lastChar1 == '.') || (lastChar1 == '-')
                                    || ((lastChar1 >= '0') && (lastChar1 <= '9'))))
                        {
                            IsNumType = true;
                        }
                        else
                        {
                            IsNumType = false;
                        }

                        // Inside a control word only letters, digits, '.', '-' and space are
                        // accepted. The first other character and everything after it go back to
                        // the input.
                        if (((IsNumType == false) && (char.IsLetter(lastChar1) == false) && (lastChar1 != ' ')))
                        {
                            int save_i;

                            /* When in processing a control word, letters are the only
                             * valid characters, a space may be valid if not last and
                             * everything else that is not a letter or number is a definite no-no. */
                            save_i = Len - 1;
                            for (; (save_i >= i); save_i--)
                            {
                                rtf.CurChar = controlWord[save_i];
                                PushRtfChar(rtf);
                            }

                            break;
                        }

                        // Once the parameter has started, a non-numeric character ends it.
                        // Example: "\fs24x " returns "x " to the input.
                        if ((DelimiterSeen == true) && (IsNumType == false))
                        {
                            int save_i;

                            /* When processing parameters, everything following
                             * the delimiter is non-numeric is a definite no-no. */
                            save_i = Len - 1;
                            for (; (save_i >= i); save_i--)
                            {
                                rtf.CurChar = controlWord[save_i];
                                PushRtfChar(rtf);
                            }

                            // A space is the delimiter belonging to this control word, so it is
                            // read again and dropped instead of starting the next token.
                            if ((lastChar1 != ' '))
                            {
                                break;
                            }

                            GetRtfChar(rtf);
                            break;
                        }

                        if ((lastChar1 == '.')
                                    || (lastChar1 == '-')
                                    || ((lastChar1 >= '0') && (lastChar1 <= '9')))
                        {
                            // Marks that the numeric parameter has begun.
                            DelimiterSeen = true;
                        }
                    }

                    // Line breaks in text are dropped, except that a Mac-style bare line feed
                    // after some text becomes a paragraph character.
                    if ((lastChar1 == '\n') || (lastChar1 == '\r'))
                    {
                        if ((rtf.mac == true) && (l > 0) && (lastChar1 == '\n') && (lastChar2 != '\r'))
                        {
                            temp[l] = e.ParaChar;
                            l++;
                        }

                        continue;
                    }

                    temp[l] = lastChar1;
                    // Other control characters below space, apart from tab and 12, become '_'.
                    if (((lastChar1 < ' ') && (lastChar1 != '\t') && (lastChar1 != 12)))
                    {
                        temp[l] = '_';
                    }

                    l++;
                }

                rtf.WordLen = Len = l;
                rtf.CurWord = new string(temp, 0, l);
                // A one-letter control word "r" or "n" is discarded and the loop reads the next
                // token.
                if ((rtf.IsControlWord == true) && (rtf.WordLen == 1))
                {
                    if ((rtf.CurWord[0] == 'r') || (rtf.CurWord[0] == 'n'))
                    {
                        rtf.IsControlWord = false;
                        rtf.CurWord = "";
                        rtf.WordLen = 0;
                        continue;
                    }
                }

                // Terminate
                if ((rtf.IsControlWord == false))
                {
                    // Text that shrank to nothing, such as dropped line breaks, is skipped by
                    // reading on.
                    if ((rtf.WordLen <= 0))
                    {
                        continue;
                    }
                    else
                    {
                        return true;
                    }
                }

                // Only control words leave the loop here; they continue to the name/parameter
                // split.
                break;
            }

            // Clean off any white space which may be surrounding the control word.
            rtf.CurWord = rtf.CurWord.Trim();
            Len = rtf.CurWord.Length;

            ////// Physically divide the control word into the word and parameter portions //////
            for (i = 0; i < Len; i++)
            {
                lastChar1 = rtf.CurWord[i];
                if (((lastChar1 == '.') || (lastChar1 == '-') || ((lastChar1 >= '0') && (lastChar1 <= '9'))))
                {
                    break;
                }
            }

            // the name part of a control word is at least one character long
            if ((i == 0))
            {
                // A word that starts with a digit, '.' or '-' keeps that first character as its
                // name.
                i = 1;
            }

            if ((Len == 0))
            {
                // A control word that was all white space is reported as the name " " with no
                // parameter.
                rtf.param = "";
                rtf.CurWord = " ";
                rtf.WordLen = 1;
            }
            else
            {
                rtf.param = rtf.CurWord.Substring(i);
                rtf.CurWord = rtf.CurWord.Substring(0, i);
                rtf.WordLen = i;
            }

            // flags2 bit 4096 marks a control word given without a parameter. It is cleared here
            // and set again only in the no-parameter case.
            tc.ResetUintFlag(ref rtf.flags2, 4096);
            if ((rtf.param.Length > 0))
            {
                if (((rtf.param.Length == 1) && (rtf.param[0] == '-')))
                {
                    // A parameter of just "-" counts as 0.
                    rtf.IntParam = 0;
                    rtf.DoubleParam = 0.0D;
                }
                else
                {
                    rtf.IntParam = ToInt(rtf.param);
                    rtf.DoubleParam = ToDouble(rtf.param);
                }
            }
            else
            {
                // Without a parameter the value defaults to 1 and the flag is set, so "b" and "b1"
                // give the same IntParam but can be told apart.
                rtf.IntParam = 1;
                rtf.DoubleParam = 1.0D;
                rtf.flags2 |= 4096;
            }

            // Counts control words in the current group; the count restarts at 0 for each new
            // group.
            rtf.group[rtf.GroupLevel].ControlCount++;

            return true;
        }
        /// <summary>
        /// Walks the laid-out lines and, for a paragraph end whose character format has style bit
        /// 64, replaces the paragraph character with marker 5 tagged "HPARA". This is done only
        /// when the paragraph had a visible line and the next line is in the same cell and frame.
        /// The paragraph format is then carried onto the following lines up to the next break
        /// character, so the two paragraphs share one format. It returns true in every case.
        /// </summary>
        internal bool HideHiddenParaMarkers()
        {
            // True until a non-hidden line is seen in the current paragraph; reset after each
            // paragraph end or break character.
            bool LastLineEmpty = true;
            // Stops one line early so text[y + 1] can always be read.
            for (int y = 0; y < e.TotalLines - 1; y++)
            {
                int Len = e.text[y].len;
                if ((Len == 0))
                {
                    // Empty lines leave the paragraph state unchanged.
                    continue;
                }

                char[] txt = e.text[y].txt;

                if ((LastLineEmpty == true) && (IsHiddenLine(y) == false))
                {
                    LastLineEmpty = false;
                }

                // Lines not ending a paragraph only update the state: a break character at the end
                // starts a fresh paragraph.
                if ((txt[Len - 1] != e.ParaChar))
                {
                    if (IsBreakChar(txt[Len - 1]) == true)
                    {
                        LastLineEmpty = true;
                    }

                    continue;
                }

                int cfmt;
                cfmt = GetCurCfmt(y, Len - 1);

                // hidden para, last line not hidden, and the next line in the same cell and frame
                if ((LastLineEmpty == false) && ((e.TerFont[cfmt].style & 64) != 0)
                    && e.text[y].cid == e.text[y + 1].cid && e.text[y].fid == e.text[y + 1].fid)
                {
                    // keep the para char when the next line starts with a hdr/ftr char
                    // or ends with a break character
                    bool bConvert2Hidden = true;
                    if (e.text[y + 1].len > 0)
                    {
                        char[] txtNextLine = e.text[y + 1].txt;
                        if (IsHdrFtrChar(txtNextLine[0]))
                            bConvert2Hidden = false;
                        // A next line ending in character 20 also keeps the paragraph character.
                        if (txtNextLine[e.text[y + 1].len - 1] == 20)
                            bConvert2Hidden = false;
                    }

                    if (bConvert2Hidden == true)
                    {
                        txt[Len - 1] = '\u0005';
                        // The tag records the next line's paragraph format id along with the
                        // marker.
                        SetTag(y, Len - 1, 5, "HPARA", null, e.text[y + 1].pfmt);

                        int NewPFmt;
                        NewPFmt = e.text[y].pfmt;
                        // Clears line flag bit 1 on this line and bit 4 on the next, since the two
                        // lines no longer sit at a paragraph boundary.
                        tc.ResetUintFlag(ref e.text[y].flags, 1);
                        tc.ResetUintFlag(ref e.text[y + 1].flags, 4);

                        // Advances y itself; the outer loop resumes after the line where this one
                        // stops.
                        for (y++; y < e.TotalLines; y++)
                        {
                            Len = e.text[y].len;
                            if ((Len > 0))
                            {
                                // Every non-empty line up to and including the next line ending in
                                // a break character takes this paragraph's format.
                                e.text[y].pfmt = NewPFmt;

                                // Need this to properly measure the space taken by a hidden
                                // paragraph's string data which is not always stored with the paragraph string.
                                ChangeLineTextStyle(y, e.PfmtId[NewPFmt].StyId);

                                char lastChar;
                                lastChar = e.text[y].txt[Len - 1];
                                if (IsBreakChar(lastChar) == true)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // A paragraph end always starts a fresh paragraph state, whether or not the marker
                // was changed.
                LastLineEmpty = true;
            }

            return true;
        }
    }

}

/*
 * Reads the RTF font table, form-field data, document info, linked pictures and the list table
 * into the editor's font, form, info and list structures. Each looping reader notes the group
 * level it starts at, pulls tokens with GetRtfWord and returns once a group end drops the level
 * below that mark. The int-returning loops return 1 when a read fails. They share the parser's
 * word state (CurWord, IntParam, GroupLevel, OutBuf) and the per-level rtf.group array, and change
 * both in place. ReadRtfFormField passes what it gathers to ReadRtfFormField2, ReadRtfList uses
 * ReadRtfGroupText for list names, and control words the font and list tables do not handle go to
 * ProcessRtfControl.
 */
using System;
using System.IO;

namespace SELVELOR
{
    internal partial class CRtfr : COp
    {
        /// <summary>
        /// Parses the font table group into the font array of the group chosen by GetRtfGroup. It
        /// returns 0 when the table group closes, 1 when a read fails, 2 when a font id cannot be
        /// mapped below 5000, or any nonzero result of ProcessRtfControl. Each entry is read in two
        /// stages: the \f word (or bare text) picks a slot, then an inner loop gathers family,
        /// charset and name text up to the terminating ';' or group end.
        /// </summary>
        internal int ReadRtfFontTable(tc.ClsRtf rtf)
        {
            tc.StrRtfFont[] pFont = null;
            int i;
            int FontId;
            int NewId;
            int GroupLev;
            tc.StrRtfGroup[] group = rtf.group;
            // TableLev is the level of the font table group itself; nested entry groups sit above
            // it, and a group end below it means the table is finished.
            int TableLev = 0;
            int CurFont = -1;

            TableLev = rtf.GroupLevel;

            // pFont aliases the slot array of that group, so it must be refreshed whenever the
            // array is reallocated below.
            GetRtfGroup(rtf, out GroupLev);
            pFont = group[GroupLev].font;

            while (true)
            {
                if (!GetRtfWord(rtf))
                    return 1;
                if (rtf.GroupBegin) continue;
                if (rtf.GroupEnd)
                {
                    // A group end that is still inside the table only closes an entry or subgroup,
                    // so reading goes on.
                    if (rtf.GroupLevel >= TableLev)
                        continue;
                    GetRtfDefaultFont(rtf);

                    // When the input mode is below RTF_INPUT_RTF, the table's default font also
                    // becomes the editor's default. The editor font 0 is replaced only if face,
                    // size or style differ. Sizes are compared in TwipsSize/10 units, so 240 twips
                    // gives 24, and the value passed to SetTerDefaultFont is half of it, 12.
                    if (e.RtfInput < (int)CG.RTF_INPUT_RTF)
                    {
                        e.RtfDefFont = rtf.group[rtf.GroupLevel].TypeFace;
                        e.RtfDefFontFamily = rtf.group[rtf.GroupLevel].FontFamily;
                        e.RtfDefCharSet = rtf.group[rtf.GroupLevel].CharSet;

                        if (group[rtf.GroupLevel].TypeFace != e.TerFont[0].TypeFace ||
                           group[rtf.GroupLevel].PointSize2 != (e.TerFont[0].TwipsSize / 10) ||
                            group[rtf.GroupLevel].style != e.TerFont[0].style)
                            e.SetTerDefaultFont(group[rtf.GroupLevel].TypeFace,
                                            group[rtf.GroupLevel].PointSize2 / 2, group[rtf.GroupLevel].style,
                                            e.TerFont[0].TextColor, false);
                    }

                    return 0;
                }

                // Plain text directly at table level, outside any entry group, is ignored. Only
                // nested text or control words are processed.
                if (rtf.GroupLevel != TableLev || rtf.IsControlWord)
                {
                    bool ItsAnFont = false;
                    // Any control word other than \f is handed to the general control processor. A
                    // nonzero result aborts the table. Nested plain text with no \f is taken as
                    // the start of an unnumbered entry's name.
                    if (strcmpi(rtf.CurWord, "f") != 0)
                    {
                        if (rtf.IsControlWord)
                        {
                            int r;
                            r = ProcessRtfControl(rtf);
                            if (r == 0) continue;
                            return r;
                        }
                        ItsAnFont = true;
                    }

                    // Entries without \f are numbered one past the previous entry, so a bare name
                    // after \f3 gets id 4.
                    if (rtf.IsControlWord) FontId = rtf.IntParam;
                    else FontId = CurFont + 1;

                    CurFont = FontId;

                    // Ids 0..499 index the slot directly. Any other id goes to slot 500 when the
                    // array is still smaller than 500. Otherwise it goes to the first unused slot
                    // from 500 up; if none is free, NewId ends equal to MaxRtfFonts and the array
                    // is grown below.
                    if (FontId >= 0 && FontId < 500) NewId = FontId;
                    else
                    {
                        if (group[GroupLev].MaxRtfFonts < 500) NewId = 500;
                        else
                        {
                            for (NewId = 500; NewId < group[GroupLev].MaxRtfFonts; NewId++)
                                if (False(pFont[NewId].InUse)) break;
                        }
                    }

                    // Ids that map outside 0..4999, such as a negative \f parameter never reaching
                    // here but a slot search that runs to 5000, stop the whole table with 2.
                    if (NewId < 0 || NewId >= 5000) return 2;

                    if (NewId >= group[GroupLev].MaxRtfFonts)
                    {
                        int MaxFonts;
                        tc.StrRtfFont f;

                        // Growth leaves 50 spare slots but stays within 5000. NewId 500 gives 550.
                        // NewId 4990 gives 5040, capped to 4999. NewId 4999 is capped to 4999,
                        // then raised to 5000 so the slot itself exists.
                        MaxFonts = NewId + 50;
                        if (MaxFonts >= 5000) MaxFonts = 4999;
                        if (MaxFonts < (NewId + 1)) MaxFonts = NewId + 1;
                        group[GroupLev].font = ReAlloc(group[GroupLev].font, MaxFonts);

                        // Only the newly added slots are initialised; existing entries keep their
                        // data.
                        for (i = group[GroupLev].MaxRtfFonts; i < MaxFonts; i++)
                        {
                            f = new tc.StrRtfFont();
                            group[GroupLev].font[i] = f.init();
                        }
                        group[GroupLev].MaxRtfFonts = MaxFonts;
                        pFont = group[GroupLev].font;
                    }

                    // Every entry starts with the default charset and empty family and names, so
                    // values left from an earlier entry with the same slot are cleared.
                    pFont[NewId].InUse = true;
                    pFont[NewId].FontId = FontId;
                    pFont[NewId].CharSet = (int)HtmlCharSet.DEFAULT_CHARSET;
                    pFont[NewId].family = "";
                    pFont[NewId].name = "";
                    pFont[NewId].name2 = "";

                    // After \f the next word carries the family or charset. When the entry began
                    // with bare text, that text is still the current word and must not be skipped.
                    if (!ItsAnFont)
                    {
                        if (!GetRtfWord(rtf))
                            return 1;
                    }

                    // A control word here is either \fcharset or a family word. Family words lose
                    // their leading f, so "fswiss" becomes "swiss", after being cut to 29
                    // characters.
                    if (rtf.IsControlWord)
                    {
                        if (strcmpi(rtf.CurWord, "fcharset") == 0)
                        {
                            pFont[NewId].CharSet = rtf.IntParam;
                        }
                        else
                        {
                            bool CheckFont = true;
                            if (rtf.CurWord[0] != 'f' && rtf.CurWord[0] != 'F')
                            {
                                CheckFont = false;
                            }

                            if (rtf.CurWord.Length > 29)
                                rtf.CurWord = rtf.CurWord.Substring(0, 29);
                            pFont[NewId].family = rtf.CurWord;

                            if (CheckFont)
                                pFont[NewId].family = pFont[NewId].family.Substring(1);
                            else
                            {
                                if (pFont[NewId].family.Length == 0)
                                    pFont[NewId].family = rtf.CurWord;
                            }

                            pFont[NewId].family = pFont[NewId].family.Trim();

                        }
                    }
                    else
                    {
                        // A non-control word here is already name text; the flag makes the inner
                        // loop use it before reading another word.
                        ItsAnFont = true;
                    }

                    // WordLev is the entry's own level. The entry ends on a group end below it, or
                    // on a ';' seen at that level.
                    int WordLev = rtf.GroupLevel;
                    bool SaveNames = true;

                    while (true)
                    {
                        // ItsAnFont means the current word is still unconsumed; it is cleared
                        // after one pass so later passes read fresh words.
                        if (!ItsAnFont)
                        {
                            if (!GetRtfWord(rtf))
                                return 1;
                        }

                        ItsAnFont = false;

                        if (rtf.GroupEnd && rtf.GroupLevel < WordLev)
                        {
                            pFont[NewId].name = pFont[NewId].name.Trim();
                            break;
                        }

                        // Zero-length words carry nothing to append and are skipped.
                        if (rtf.WordLen == 0) continue;

                        if (rtf.IsControlWord)
                        {
                            // For \falt the name collected so far decides what happens. If
                            // GetCharSet asks for a charset, or the name is Arial, Courier,
                            // Courier New or Times New Roman, the alternate name group is skipped.
                            // Otherwise the group is marked GF_ALT_TXT so its text goes into name2
                            // instead of name.
                            if (strcmpi(rtf.CurWord, "falt") == 0)
                            {
                                bool NeedGetCharset = false;
                                string ff = pFont[NewId].name.ToLower();


                                GetCharSet(e.TerGr, pFont[NewId].name, ref NeedGetCharset);
                                if (NeedGetCharset || ff == "arial" || ff == "courier" ||
                                    ff == "courier new" || ff == "times new roman")
                                {
                                    if (rtf.GroupLevel > WordLev) SkipRtfGroup(rtf);
                                }
                                else
                                {
                                    group[rtf.GroupLevel].gflags2 |= (uint)TrGroupFlags.GF_ALT_TXT;
                                    SaveNames = true;
                                }

                            }
                            else if (strcmpi(rtf.CurWord, "fcharset") == 0)
                            {
                                pFont[NewId].CharSet = rtf.IntParam;
                            }
                            else
                            {
                                // Unhandled control words inside a deeper subgroup drop that whole
                                // subgroup, so its text never reaches the name.
                                if (rtf.GroupLevel > WordLev) SkipRtfGroup(rtf);
                            }
                            continue;
                        }

                        // Text is appended to name2 while the current group carries GF_ALT_TXT,
                        // otherwise to name. SaveNames turns off after the first ';' met inside a
                        // nested group, so later text there is dropped.
                        if (SaveNames)
                        {
                            if (True(group[rtf.GroupLevel].gflags2 & (int)TrGroupFlags.GF_ALT_TXT))
                                pFont[NewId].name2 += rtf.CurWord;
                            else
                                pFont[NewId].name += rtf.CurWord;

                        }

                        // A trailing ';' closes a name.
                        int NameLen = rtf.CurWord.Length;
                        if (NameLen > 0)
                        {
                            if (rtf.CurWord[NameLen - 1] == ';')
                            {
                                int TempLen;
                                // When the word contained hex-escaped characters, only the ';' is
                                // stripped from whichever name it went into. The entry is not
                                // ended here, and no cleanup runs.
                                if (rtf.WordHasHex)
                                {
                                    if (True(group[rtf.GroupLevel].gflags2 & (int)TrGroupFlags.GF_ALT_TXT))
                                    {
                                        TempLen = pFont[NewId].name2.Length;
                                        pFont[NewId].name2 = pFont[NewId].name2.Substring(0, TempLen - 1);
                                    }
                                    else
                                    {
                                        TempLen = pFont[NewId].name.Length;
                                        pFont[NewId].name = pFont[NewId].name.Substring(0, TempLen - 1);
                                    }
                                    continue;
                                }

                                // Cleanup runs only while names are still being saved and the name
                                // is non-empty. The ';' is removed and the name trimmed before
                                // GetCharSet checks it.
                                TempLen = pFont[NewId].name.Length;
                                if (SaveNames && TempLen > 0)
                                {
                                    bool NeedCorrection;
                                    NeedCorrection = false;
                                    pFont[NewId].name = pFont[NewId].name.Substring(0, TempLen - 1);
                                    pFont[NewId].name = pFont[NewId].name.Trim();
                                    GetCharSet(e.TerGr, pFont[NewId].name, ref NeedCorrection);

                                    if (!NeedCorrection)
                                    {
                                        string TAIL = "Western,Greek,Cyr,CE,(Hebrew),(Arabic),(Baltic)";
                                        string s2;

                                        // Finds the last space; i stays -1 when the name has no
                                        // space, and then no suffix is tested.
                                        for (i = pFont[NewId].name.Length - 1; i >= 0; i--)
                                        {
                                            if (pFont[NewId].name[i] == ' ') break;
                                        }

                                        // The word after the last space is removed when it occurs
                                        // in the suffix list. For example, "Arial Cyr" becomes
                                        // "Arial". The test is a substring search of the
                                        // comma-separated list.
                                        if (i > 0)
                                        {
                                            s2 = pFont[NewId].name.Substring(i + 1,
                                                    pFont[NewId].name.Length - (i + 1));
                                            if (TAIL.IndexOf(s2) >= 0)
                                            {
                                                pFont[NewId].name = pFont[NewId].name.Substring(0, i);
                                                pFont[NewId].name = pFont[NewId].name.Trim();
                                            }
                                        }

                                        // check common fonts which are not not properly specified

                                        GetCharSet(e.TerGr, pFont[NewId].name, ref NeedCorrection);

                                        // If the primary name still needs no charset and
                                        // TFL8_NOCHARSETREPL is clear, name2 is checked. When it
                                        // does need a charset, the two names are swapped so that
                                        // name is the one GetCharSet flags.
                                        if (NeedCorrection == false && False(e.TerFlags8 & (int)TE_CONSTANTS.TFL8_NOCHARSETREPL))
                                        {
                                            // check both names
                                            GetCharSet(e.TerGr, pFont[NewId].name2, ref NeedCorrection);

                                            if (NeedCorrection == true)
                                            {
                                                string SWAP;

                                                SWAP = pFont[NewId].name;
                                                pFont[NewId].name = pFont[NewId].name2;
                                                pFont[NewId].name2 = SWAP;
                                            }
                                        }
                                    }

                                    // should set gragments to correspoding charset
                                    if (pFont[NewId].name.ToUpper().IndexOf("WINGDINGS") == 0)
                                    {
                                        // Names starting with WINGDINGS, in any case, are forced
                                        // to the symbol charset whatever \fcharset said.
                                        pFont[NewId].CharSet = (int)HtmlCharSet.SYMBOL_CHARSET;
                                    }


                                    // substitute empty name with NORMAL font
                                    if (pFont[NewId].name.Length == 0)
                                    {
                                        // An empty name after cleanup inherits name, family and
                                        // charset from slot 0.
                                        pFont[NewId].name = pFont[0].name;
                                        pFont[NewId].family = pFont[0].family;
                                        pFont[NewId].CharSet = pFont[0].CharSet;
                                    }
                                }

                                // A ';' at the entry's own level ends the entry. Inside a deeper
                                // group it only stops further names from being saved, and the loop
                                // waits for the entry's group to close.
                                if (rtf.GroupLevel == WordLev)
                                {
                                    break;
                                }
                                SaveNames = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads a form-field data group into a picture record and a form object. It returns 0 when
        /// the group closes without a recognised \fftype, the result of ReadRtfFormField2 when one
        /// was seen, or 1 on a read failure. Width and height start at the default font size,
        /// TwipsSize/10.
        /// </summary>
        internal int ReadRtfFormField(tc.ClsRtf rtf)
        {
            int TableLev = 0;
            int NameLev = 0;
            int ListLev = 0;
            bool ItsNameGroup = false;
            bool ItsResVariant = false;
            bool ItsListField = false;

            // An empty typeface at the current level is filled from the default font before
            // reading starts.
            if (rtf.group[rtf.GroupLevel].TypeFace.Length == 0) GetRtfDefaultFont(rtf);

            TableLev = rtf.GroupLevel;
            tc.StrRtfPict FormPict;
            FormPict = new tc.StrRtfPict();
            FormPict.type = (int)RtfObjType.PICTURE_TYPE_FORM;
            FormPict.FormId = -1;
            FormPict.width = e.TerFont[0].TwipsSize / 10;
            FormPict.height = e.TerFont[0].TwipsSize / 10;

            tc.ClsForm form;
            form = new tc.ClsForm();
            form.FontId = -1;
            form.TextBkColor = e.StatusBkColor;
            form.name = "";

            while (true)
            {
                if (!GetRtfWord(rtf))
                    return 1;

                // The name and list-item modes end as soon as the level falls below the level at
                // which \ffname or \ffl was seen. This check runs before the group-end handling so
                // the text following a closed subgroup is not captured.
                if (ItsNameGroup && rtf.GroupLevel < NameLev) ItsNameGroup = false;
                if (ItsListField && rtf.GroupLevel < ListLev) ItsListField = false;

                if (rtf.GroupBegin) continue;

                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel >= TableLev) continue;
                    // Only a group with a \fftype of 0, 1 or 2 produces a field; other \fftype
                    // values leave FormId at -1.
                    if (FormPict.FormId < 0) return 0;
                    FormPict.form = form;
                    return ReadRtfFormField2(rtf, ref FormPict);
                }

                // Plain text belongs to the field name or to the current list item, and is
                // otherwise ignored.
                if (rtf.IsControlWord == false)
                {
                    if (ItsNameGroup) form.name += rtf.CurWord;
                    if (ItsListField) form.ListItems += rtf.CurWord;
                    continue;
                }


                if (strcmpi(rtf.CurWord, "fftype") == 0)
                {
                    if (rtf.IntParam == 0)
                    {
                        FormPict.FormId = (int)FORM_TYPE.FORM_TEXT;
                    }
                    else if (rtf.IntParam == 1)
                    {
                        FormPict.FormId = (int)FORM_TYPE.FORM_CHECKBOX;
                        form.CtlClass = "CheckBox";
                    }
                    else if (rtf.IntParam == 2)
                    {
                        FormPict.FormId = (int)FORM_TYPE.FORM_DROPLIST;
                        form.CtlClass = "ComboBox";
                    }
                }
                else if (strcmpi(rtf.CurWord, "ssfldw") == 0)
                {
                    FormPict.width = rtf.IntParam;
                    form.flags |= (uint)FORM_FLAGS.FORM_ITS_ScreenSize;
                }
                else if (strcmpi(rtf.CurWord, "ffhps") == 0)
                {
                    // \ffhps sets both width and height from one value scaled by 10, so 24 gives
                    // 240. OrigWidth and OrigHeight record that size too.
                    FormPict.height = FormPict.width = rtf.IntParam * 10;
                    FormPict.OrigWidth = FormPict.width;
                    FormPict.OrigHeight = FormPict.height;
                }
                else if (strcmpi(rtf.CurWord, "ffmaxlen") == 0)
                {
                    form.MaxLen = rtf.IntParam;
                }
                else if (strcmpi(rtf.CurWord, "ssffborder") == 0)
                {
                    ;
                }
                else if (strcmpi(rtf.CurWord, "ffres") == 0)
                {
                    // For check boxes only 0 and 1 are accepted as a result. \ffres wins over
                    // \ffdefres: once \ffres is stored, later \ffdefres words are ignored, though
                    // an earlier \ffdefres is overwritten.
                    bool ValidRes = true;

                    if (FormPict.FormId == (int)FORM_TYPE.FORM_CHECKBOX &&
                       rtf.IntParam != 0 && rtf.IntParam != 1)
                        ValidRes = false;

                    if (ValidRes)
                    {
                        form.InitNum = rtf.IntParam;
                        ItsResVariant = true;
                    }
                }
                else if (strcmpi(rtf.CurWord, "ffdefres") == 0 && ItsResVariant == false)
                {
                    bool ValidRes = true;

                    if (FormPict.FormId == (int)FORM_TYPE.FORM_CHECKBOX &&
                       rtf.IntParam != 0 && rtf.IntParam != 1)
                        ValidRes = false;

                    if (ValidRes)
                    {
                        form.InitNum = rtf.IntParam;
                    }
                }
                else if (strcmpi(rtf.CurWord, "ffname") == 0)
                {
                    ItsNameGroup = true;
                    NameLev = rtf.GroupLevel;
                }
                else if (strcmpi(rtf.CurWord, "ffl") == 0)
                {
                    // Each \ffl starts a new item, joined with '|'. Items "A", "B", "C" give
                    // ListItems "A|B|C" and ListCount 3.
                    ItsListField = true;
                    ListLev = rtf.GroupLevel;
                    if (form.ListCount > 0)
                    {
                        form.ListItems += "|";
                    }

                    form.ListCount++;
                }
            }
        }

        /// <summary>
        /// Turns a parsed form field into document content by type. Text fields become an input
        /// field with a length limit. Drop lists, when TFL9_REPLACE_COMBOS is set, become the plain
        /// text of their selected item. Every other field is imported as a form picture. It always
        /// returns 0.
        /// </summary>
        internal int ReadRtfFormField2(tc.ClsRtf rtf, ref tc.StrRtfPict pPict)
        {
            tc.StrRtfGroup[] GR = rtf.group;
            tc.StrRtfObject op;
            op = new tc.StrRtfObject();

            tc.ClsForm form = pPict.form;

            // change formfield field by simple text to keep original width
            if (pPict.FormId == (int)FORM_TYPE.FORM_TEXT)
            {
                int FldGr;

                {
                    int MaxLen;

                    // The length limit is the smaller of \ffmaxlen and how many underscores fit in
                    // the field width. With width 1440 twips and an underscore of 120 twips,
                    // MaxLen is 12, so a \ffmaxlen of 20 gives 12. Without a usable width or
                    // underscore width, \ffmaxlen is used as is.
                    if (pPict.width > 0)
                    {
                        int FontId = GetRtfFontId(rtf, ref rtf.group[rtf.GroupLevel]);
                        int w = pPict.width;
                        int ZeroWidth = ScrToTwipsX(e.TerFont[FontId].CharWidth['_']);
                        if (ZeroWidth > 0) MaxLen = w / ZeroWidth;
                        else MaxLen = form.MaxLen;

                        rtf.TextFieldLen = MaxLen < form.MaxLen ? MaxLen : form.MaxLen;
                    }
                    else rtf.TextFieldLen = form.MaxLen;
                }


                // The field id goes on the enclosing field group recorded for this level, not on
                // the current group.
                FldGr = GR[rtf.GroupLevel].FieldGroup;
                GR[FldGr].FieldId = (int)TE_CONSTANTS.TFE_INPUT;
                if (rtf.InXml)
                    rtf.FieldId = (int)TE_CONSTANTS.TFE_INPUT;

                // The field code carries the maximum length and the name separated by '|', such as
                // "20|Amount".
                rtf.FieldCode = form.MaxLen.ToString() + "|" + form.name;

                {
                    // AuxId becomes one more than the largest AuxId of existing input-field fonts
                    // that is at least 70000, or 70000 if none is. Existing ids 70000 and 70003
                    // give 70004 in any order.
                    int RtfF = 70000;
                    for (int f = 0; f < e.TotalFonts; f++)
                    {
                        if (e.TerFont[f].FieldId == (int)TE_CONSTANTS.TFE_INPUT &&
                            e.TerFont[f].AuxId >= RtfF)
                            RtfF = e.TerFont[f].AuxId + 1;
                    }
                    GR[FldGr].AuxId = RtfF; // for restriction 
                }

                return 0;
            }


            // change Combo to actual first text
            if (pPict.FormId == (int)FORM_TYPE.FORM_DROPLIST &&
              True((e.TerFlags9 & (int)TE_CONSTANTS.TFL9_REPLACE_COMBOS)))
            {
                int FldGr;
                FldGr = GR[rtf.GroupLevel].FieldGroup;

                // The enclosing field is turned into no field at all, so only the item text
                // remains.
                rtf.group[FldGr].FieldId = (int)TE_CONSTANTS.TFE_NONE; // not a real field

                if (form.ListCount > 0)
                {
                    int LenRes;

                    // The selected index comes from the field result. Values outside
                    // 0..ListCount-1 fall back to the first item. The chosen item is cut from
                    // ListItems by '|' and sent as ordinary text.
                    LenRes = form.InitNum;
                    if (LenRes >= form.ListCount || LenRes < 0)
                        LenRes = 0;

                    rtf.OutBufLen = 0;
                    rtf.OutBuf = "";
                    rtf.OutBuf = GetStringField(form.ListItems, LenRes, '|');
                    rtf.OutBufLen = rtf.OutBuf.Length;

                    if (rtf.OutBufLen > 0)
                        SendRtfText(rtf);

                }

                return 0;
            }

            // other fields
            ImportRtfData((int)RtfObjType.PICTURE_TYPE_FORM, ref rtf.group[rtf.GroupLevel], null, pPict, op);
            return 0;
        }

        internal bool ReadRtfGroupText(tc.ClsRtf rtf, out string str)
        {
            int TextLev = rtf.GroupLevel;
            int UCount = rtf.group[TextLev].UcIgnoreCount;
            int SkipCount = 0;

            str = "";

            while (true)
            {

                if (!GetRtfWord(rtf))
                    break;

                if (rtf.GroupBegin) continue;
                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel < TextLev)
                        break;
                    continue;
                }

                if (rtf.IsControlWord == false)
                {
                    // The skip can span words: with a count of 2 and a word "?x", nothing is added
                    // and the count ends at 0. With a count of 1 and "?xy", "xy" is added.
                    if (SkipCount > 0)
                    {
                        int l = rtf.CurWord.Length;
                        if (l > SkipCount)
                        {
                            str += rtf.CurWord.Substring(SkipCount, l - SkipCount);
                        }
                        SkipCount -= l;
                        if (SkipCount < 0)
                            SkipCount = 0;
                    }
                    else
                    {
                        str += rtf.CurWord;
                    }

                    continue;
                }


                if (RtfCmp(rtf.CurWord, "uc") == 0)
                {
                    UCount = rtf.IntParam;
                }
                else if (RtfCmp(rtf.CurWord, "u") == 0)
                {
                    str += ((char)(rtf.IntParam));
                    SkipCount = UCount;
                }
            }

            str = str.Trim();
            return true;
        }

        /// <summary>
        /// Reads the info group. For each control word that matches one of the RTF_INFO_N names in
        /// e.RtfInfo, it replaces the matching pRtfInfo entry with the text of that control's
        /// group. Unknown control words and loose text are ignored. It returns 0 when the info
        /// group closes and 1 on a failed read.
        /// </summary>
        internal int ReadRtfInfo(tc.ClsRtf rtf)
        {
            int InfoIndex = -1;
            int TableLev = 0;


            TableLev = rtf.GroupLevel;

            // until close info group
            while (true)
            {
                if (!GetRtfWord(rtf))
                    return 1;

                if (rtf.GroupBegin) continue;

                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel >= TableLev)
                        continue;
                    return 0;
                }

                // control word in info group
                if (rtf.IsControlWord == false) continue;

                int j;
                for (j = 0; j < (int)IntRtfInfoData.RTF_INFO_N; j++) // search for control 
                    if (strcmpi(e.RtfInfo[j], rtf.CurWord) == 0)
                        break;

                if (j == (int)IntRtfInfoData.RTF_INFO_N) continue;


                InfoIndex = j;

                int InfoLev = rtf.GroupLevel;
                int BufLen = 0;

                // The entry is reset before collecting; appending to the null value starts a new
                // string, so repeated items keep only the last one's text.
                e.pRtfInfo[InfoIndex] = null;

                while (true)
                {
                    if (!GetRtfWord(rtf))
                        return 1;

                    if (rtf.GroupBegin) continue;

                    // Text in deeper subgroups is still appended. Only a group end below the
                    // item's level ends it.
                    if (rtf.GroupEnd)
                    {
                        if (rtf.GroupLevel >= InfoLev)
                            continue;
                        break;
                    }

                    if (False(rtf.IsControlWord))
                    {
                        int NewLen = BufLen + rtf.CurWord.Length;

                        e.pRtfInfo[InfoIndex] += rtf.CurWord;
                        BufLen = NewLen;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a picture named by a link. It returns the new picture id, or -1 when neither the
        /// file nor a placeholder can be used or the insert does not give an id above 0. Names
        /// starting with http:, https: or file: are passed on without a file check.
        /// </summary>
        internal int ReadRtfLinkedPicture(tc.ClsRtf rtf, string PictFile)
        {
            int PictId;
            tc.StrRtfGroup[] GR = rtf.group;
            int LevelId = rtf.GroupLevel;
            tc.StrRtfObject op;
            op = new tc.StrRtfObject();
            bool PlaceHolder = false;

            String ORIG_FILE = PictFile;

            PictFile = ResolveLinkFileName(PictFile);

            if (PictFile.IndexOf("http:") != 0 && PictFile.IndexOf("https:") != 0 &&
               PictFile.IndexOf("file:") != 0 && File.Exists(PictFile) == false)
            {
                // A missing local file is replaced by the configured placeholder picture, if that
                // file exists. The placeholder keeps the unresolved link name in LinkFile.
                if (e.LinkPictPlaceHolder.Length > 0 &&
                   File.Exists(e.LinkPictPlaceHolder))
                    PlaceHolder = true;
                else
                    return -1;
            }

            if (PlaceHolder)
            {
                PictId = e.TerInsertPictureFile(e.LinkPictPlaceHolder, false, 0, false);

                if (PictId >= 0)
                {
                    e.TerFont[PictId].LinkFile = ORIG_FILE;
                }
            }
            else
            {
                PictId = e.TerInsertPictureFile(PictFile, false, 0, false);
            }

            if (PictId <= 0) return -1;

            // The picture takes the current group's character style and, when that group is inside
            // a field, its field id and the pending field code.
            e.TerFont[PictId].style |= GR[LevelId].style;

            if (True(GR[LevelId].FieldId))
            {
                e.TerFont[PictId].FieldId = GR[LevelId].FieldId;

                if (True(rtf.FieldCode))
                    e.TerFont[PictId].FieldCode = rtf.FieldCode;
            }

            tc.StrRtfPict TempRtfPict;
            TempRtfPict = new tc.StrRtfPict();
            TempRtfPict.PictId = PictId;
            ImportRtfData((int)RtfObjType.PICTURE_TYPE_FORM, ref rtf.group[rtf.GroupLevel], null, TempRtfPict, op);

            // An explicit link size in twips, from either dimension, is converted to screen units
            // and applied after import.
            if (GR[LevelId].LinkPictWidth > 0 || GR[LevelId].LinkPictHeight > 0)
            {
                e.TerSetPictSize(PictId, TwipsToScrX(GR[LevelId].LinkPictWidth),
                                TwipsToScrY(GR[LevelId].LinkPictHeight));
            }

            return PictId;
        }

        /// <summary>
        /// Parses the list table. Each \list group fills a temporary list of levels that is written
        /// to e.list when the group closes, but only if \listid gave it a slot. It returns 0 when
        /// the table closes, 1 on a failed read, 2 when no list slot is free, or a nonzero
        /// ProcessRtfControl result.
        /// </summary>
        internal int ReadRtfList(tc.ClsRtf rtf)
        {
            int i;
            int TableLev = 0;
            int ListSlot = -1;
            int LevelId = 0;

            int Levels = 0;
            bool ItsText = false;
            bool ItsListGr = false;
            bool ItsListLev = false;

            int ListTextLev = 0;
            int ListGrLev = 0;
            int ListLevLev = 0;
            int End = 0;

            tc.StrList Tempt = new tc.StrList();
            tc.StrListLevel Empt1;
            tc.StrListLevel TempLev1;

            Empt1 = new tc.StrListLevel();
            TempLev1 = Empt1.init();

            TableLev = rtf.GroupLevel;

            int rr;

            while (true)
            {
                if (!GetRtfWord(rtf))
                    return 1;

                if (rtf.GroupBegin) continue;

                // Closing groups are handled from innermost to outermost state: level text, then
                // list, then list level, then the table itself.
                if (rtf.GroupEnd)
                {
                    if (rtf.GroupLevel < ListTextLev)
                    {
                        // The first character of the level text holds a count. When fewer
                        // characters followed it, the count is lowered. With text[0] = 5 and End =
                        // 3, it becomes 2.
                        if (End > 0 && End - 1 < TempLev1.text[0])
                            TempLev1.text[0] = (char)(End - 1);
                        ItsText = false;
                    }

                    // Lists without a \listid keep ListSlot at -1 and are dropped here.
                    if (ItsListGr && rtf.GroupLevel < ListGrLev)
                    {
                        {
                            if (ListSlot >= 0)
                                e.list[ListSlot] = Tempt;
                        }
                        ItsListGr = false;
                        ListSlot = -1;
                    }

                    // The level's font and masks are taken from the group that has just closed,
                    // one above the current level, where \listlevel set the defaults and its words
                    // changed them. A plain font becomes font id 0.
                    if (ItsListLev && rtf.GroupLevel < ListLevLev)
                    {
                        ItsListLev = false;
                        if (IsRtfPlainFont(rtf, ref rtf.group[rtf.GroupLevel + 1]))
                            TempLev1.FontId = 0;
                        else TempLev1.FontId = GetRtfFontId(rtf, ref rtf.group[rtf.GroupLevel + 1]);

                        TempLev1.FontStylesOff = rtf.group[rtf.GroupLevel + 1].StyleOff;
                        TempLev1.StyleMask = rtf.group[rtf.GroupLevel + 1].StyleMask;
                        TempLev1.CharMask = rtf.group[rtf.GroupLevel + 1].CharMask;
                        Tempt.level[LevelId] = TempLev1;
                    }

                    if (rtf.GroupLevel >= TableLev) continue;
                    return 0;
                }

                if (rtf.IsControlWord == false)
                {
                    // Inside \leveltext, characters from OutBuf and then from CurWord (after the
                    // level's IgnoreCount) are stored. Only indices below 49 are written, and a 0
                    // terminator goes at End capped to 49.
                    if (ItsText)
                    {
                        int xx;
                        if (rtf.OutBufLen > 0)
                        {
                            xx = 0;
                            while (xx < rtf.OutBufLen)
                            {
                                if (End < 49) TempLev1.text[End] = rtf.OutBuf[xx];
                                xx++;
                                End += 1;
                            }
                        }

                        xx = rtf.group[rtf.GroupLevel].IgnoreCount;

                        while (xx < rtf.WordLen)
                        {
                            if (End < 49) TempLev1.text[End] = rtf.CurWord[xx];
                            xx++;
                            End++;
                        }

                        rtf.OutBuf = "";
                        rtf.OutBufLen = 0;
                        rtf.group[rtf.GroupLevel].IgnoreCount = 0;
                        if (End >= 50) End = 49;
                        TempLev1.text[End] = (char)0;
                    }
                    else
                    {
                        // Text outside level text is discarded together with any pending output
                        // and ignore count, so it cannot leak into the document.
                        rtf.OutBuf = "";
                        rtf.OutBufLen = 0;
                        rtf.group[rtf.GroupLevel].IgnoreCount = 0;
                        rtf.OutBufHasUnicode = false;
                    }
                    // ignore other characters
                    continue;
                }

                if (strcmpi(rtf.CurWord, "list") == 0)
                {
                    Tempt = new tc.StrList();
                    ItsListGr = true;
                    ListGrLev = rtf.GroupLevel;
                    Tempt.InUse = true;

                    // A new list starts with 9 empty levels. LevelId is -1 so the first \listlevel
                    // selects level 0.
                    Tempt.LevelCount = Levels = 9;
                    Tempt.level = new tc.StrListLevel[Levels];

                    for (i = 0; i < Levels; i++)
                    {
                        Empt1 = new tc.StrListLevel();
                        Tempt.level[i] = Empt1.init();
                    }

                    LevelId = -1;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "listtemplateid") == 0)
                {
                    Tempt.TmplId = rtf.IntParam;
                    continue;
                }
                if (strcmpi(rtf.CurWord, "listrestarthdn") == 0)
                {
                    if (True(rtf.IntParam))
                        Tempt.flags |= (uint)ListFlags.LF_RESTARTHDN;
                    continue;
                }


                // \listhybrid and \listsimple0 keep 9 levels. \listsimple with any other
                // parameter, or none, gives one level. The level array is rebuilt only when the
                // count changes.
                if (strcmpi(rtf.CurWord, "listsimple") == 0 ||
                    strcmpi(rtf.CurWord, "listhybrid") == 0)
                {
                    if (strcmpi(rtf.CurWord, "listhybrid") == 0)
                        Levels = 9;
                    else if (rtf.param == "0")
                        Levels = 9;
                    else Levels = 1;

                    if (Tempt.LevelCount != Levels)
                    {
                        Tempt.level = new tc.StrListLevel[Levels];
                        for (i = 0; i < Levels; i++)
                        {
                            Empt1 = new tc.StrListLevel();
                            Tempt.level[i] = Empt1.init();
                        }
                    }
                    Tempt.LevelCount = Levels;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "listname") == 0)
                {

                    string sName;
                    int NameLen;
                    // The name group is read whole by ReadRtfGroupText, and a trailing ';' is
                    // removed.
                    ReadRtfGroupText(rtf, out sName);

                    NameLen = sName.Length;
                    if (NameLen > 0 && sName[NameLen - 1] == ';')
                        sName = sName.Substring(0, NameLen - 1);
                    Tempt.name = sName;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "listid") == 0)
                {
                    Tempt.id = Tempt.RtfId = rtf.IntParam;
                    Tempt.flags |= (uint)ListFlags.LF_LISTID;

                    // With TFL9_RTF_RESET_DUBLICATED_LIST_IDS set and input at RTF_INPUT_RTF or
                    // above, the id is raised until no used list has it. Ids 5 and 6 in use turn
                    // an incoming 5 into 7. Slot 0 is never checked.
                    if (e.RtfInput >= (int)CG.RTF_INPUT_RTF &&
                        True(e.TerFlags9 & (int)TE_CONSTANTS.TFL9_RTF_RESET_DUBLICATED_LIST_IDS))
                    {
                        while (true)
                        {
                            for (i = 1; i < e.TotalLists; i++)
                                if (e.list[i].InUse && e.list[i].id == Tempt.id)
                                    break;
                            if (i >= e.TotalLists) break;
                            Tempt.id = Tempt.id + 1;
                        }
                    }

                    // if this list was before changes or create new 
                    for (i = 1; i < e.TotalLists; i++)
                        if (e.list[i].InUse && e.list[i].id == Tempt.id)
                            break;

                    if (i < e.TotalLists)
                    {
                        ListSlot = i;
                        FreeList(ListSlot);
                    }
                    else
                    {
                        ListSlot = GetListSlot();
                        if (ListSlot < 0) return 2;
                    }

                    continue;
                }



                if (strcmpi(rtf.CurWord, "listlevel") == 0)
                {
                    // Levels past the list's level count are still counted but ignored, so every
                    // per-level word below checks LevelId against both bounds.
                    LevelId = LevelId + 1;
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;

                    TempLev1 = Tempt.level[LevelId];
                    TempLev1.start = 1;
                    ItsText = false;
                    ItsListLev = true;
                    ListLevLev = rtf.GroupLevel;
                    // Each level starts from default character settings, with size taken from
                    // style 0 when styles exist, and cleared masks. This lets the level's own
                    // words set its font.
                    SetRtfFontDefault(rtf, rtf.group);

                    if (e.TotalSID > 0 && e.StyleId[0].TwipsSize != 0)
                        rtf.group[rtf.GroupLevel].PointSize2 = e.StyleId[0].TwipsSize / 10;

                    rtf.group[rtf.GroupLevel].StyleMask = 0;
                    rtf.group[rtf.GroupLevel].CharMask = 0;

                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelstartat") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.start = rtf.IntParam;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelnfc") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.NumType = rtf.IntParam;
                    continue;
                }


                if (strcmpi(rtf.CurWord, "levelnfcn") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.NumType = rtf.IntParam;
                    continue;
                }


                // The alignment bits are cleared first. 1 sets right, 2 sets center, and any other
                // value leaves no alignment bit.
                if (strcmpi(rtf.CurWord, "leveljc") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    tc.ResetUintFlag(ref TempLev1.flags, (int)ListFlags.LF_ALIGN_MASK);

                    if (rtf.IntParam == 1)
                        TempLev1.flags |= (uint)ListFlags.LF_ALIGN_RIGHT;
                    else if (rtf.IntParam == 2)
                        TempLev1.flags |= (uint)ListFlags.LF_ALIGN_CEN;

                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelfollow") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.CharAft = rtf.IntParam;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelindent") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.MinIndent = rtf.IntParam;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelold") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    // \levelold and \levellegal set their flags only for a positive parameter,
                    // while \levelnorestart sets its flag whatever the parameter.
                    if (rtf.IntParam > 0)
                        TempLev1.flags |= (uint)ListFlags.LF_ITS_OLD_NUM_MODE;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levellegal") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    if (rtf.IntParam > 0)
                        TempLev1.flags |= (uint)ListFlags.LF_ITS_LEGAL_NUM;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelnorestart") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.flags |= (uint)ListFlags.LF_ITS_NRST_NUM;
                    continue;
                }


                if (strcmpi(rtf.CurWord, "s") == 0)
                {
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    TempLev1.ParaStyId = rtf.IntParam;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "leveltext") == 0)
                {
                    // The group is marked even when the level is out of range. Text is collected
                    // only for a valid level, from End 0.
                    rtf.group[rtf.GroupLevel].gflags |= (uint)TrGroupFlags.GF_TWO_GROUP_TEXT;
                    if (LevelId < 0) continue;
                    if (LevelId >= Levels) continue;
                    ItsText = true;
                    ListTextLev = rtf.GroupLevel;
                    End = 0;
                    continue;
                }

                if (strcmpi(rtf.CurWord, "levelnumbers") == 0)
                {
                    rtf.group[rtf.GroupLevel].gflags |= (uint)TrGroupFlags.GF_NUMBERS_TEXT;
                    continue;
                }

                // Any other control word goes to the general processor, which may change group
                // settings used for the level font; a nonzero result ends the table.
                rr = ProcessRtfControl(rtf);
                if (rr != 0)
                    return rr;
            }
        }
    }
}

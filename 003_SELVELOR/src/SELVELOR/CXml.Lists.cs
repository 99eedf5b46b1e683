/*
 * Turns the list definitions of a WordprocessingML numbering part into the converter's list
 * structures, one XML element event at a time. DoXmlListTable receives the events inside the lists
 * group. Opening an abstractNum or num pushes a group, resets CurListLevel to -1 and sets a flag
 * on the new group, so later events go to DoXmlListDef or DoXmlListOr. Inside a num, a lvl under a
 * lvlOverride sets a further flag that sends events to DoXmlListLevel. The handlers share the
 * group stack and its XmgFlags bits, along with RtfList, RtfListOr, pListLevel and CurListLevel,
 * and a finished num is stored in a slot of e.ListOr.
 */
using static SELVELOR.tc;
using System;

namespace SELVELOR {
        partial class CXml : COp {
        /// <summary>
        /// Fills rtf.pListLevel from the children of one w:lvl, then files it at index CurListLevel
        /// when the lvl closes. Its caller must already have set CurListLevel and seeded
        /// pListLevel. It returns true on every path.
        /// </summary>
        internal bool DoXmlListLevel(ClsRtf rtf, bool begin, string ele, int EleLen) {
            StrRtfGroup[] group = rtf.group;
            int current_group = rtf.GroupLevel;
            // On close, the group flag decides the owner: 16384 means an abstractNum, so the level
            // goes into RtfList, and 32768 means a num, so it goes into RtfListOr. The group is
            // popped before CheckXmlGroupEnd clears the 65536 routing.
            if (!begin && XmlCmp(ele, EleLen, "w:lvl")) {
                if (True(group[current_group].XmgFlags & 16384)) {
                    rtf.RtfList.level[rtf.CurListLevel] = rtf.pListLevel.Copy();
                } else if (True(group[current_group].XmgFlags & 32768)) {
                    rtf.RtfListOr.level[rtf.CurListLevel] = rtf.pListLevel.Copy();
                }
                if (rtf.GroupLevel > 0) {
                    rtf.GroupLevel--;
                }
                CheckXmlGroupEnd(rtf, 65536, 0, "lvl");
                return true;
            }
            // Flag 2048 is set when a lvlOverride has no room left for another level, and then
            // every child is ignored.
            if (!True(group[current_group].XmgFlags & 2048)) {
                // Once a rPr or pPr has set bit 4 or 8, the following events belong to the run or
                // paragraph formatting parser and not to the level.
                if (True(group[current_group].XmgFlags & 4)) {
                    return DoXmlCharFmt(rtf, begin, ele, EleLen);
                } else if (True(group[current_group].XmgFlags & 8)) {
                    return DoXmlParaFmt(rtf, begin, ele, EleLen);
                }
                // Edits go to a copy that is written back to rtf.pListLevel at the end, so an
                // element that is not recognised still leaves the level as it was.
                StrListLevel pLevel = rtf.pListLevel.Copy();
                if (XmlCmp(ele, EleLen, "w:rPr")) {
                    if (begin) {
                        // The group is pushed only while the stack has room, but InitXmlRunProps
                        // and flag 4 apply in either case. When the stack is full they land on the
                        // current group.
                        if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            current_group = rtf.GroupLevel;
                        }
                        InitXmlRunProps(rtf);
                        group[current_group].XmgFlags |= 4;
                    }
                } else if (XmlCmp(ele, EleLen, "w:pPr")) {
                    if (begin) {
                        // Unlike rPr, pPr pushes no group and only marks the current one.
                        group[current_group].XmgFlags |= 8;
                    }
                } else if (XmlCmp(ele, EleLen, "w:start")) {
                    if (begin) {
                        if (XmlAttrib(rtf, "val", out string value)) {
                            pLevel.start = ToInt(value);
                        }
                    }
                } else if (XmlCmp(ele, EleLen, "w:numFmt")) {
                    if (begin) {
                        if (XmlAttrib(rtf, "val", out string value)) {
                            // The names are compared without case. Several Japanese and Chinese
                            // formats collapse to one number type, "none" gives 255 and any other
                            // value gives 0.
                            if (strcmpi(value, "bullet") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeBullet;
                            } else if (strcmpi(value, "decimal") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeArabic;
                            } else if (strcmpi(value, "upperRoman") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeRomanCaps;
                            } else if (strcmpi(value, "lowerRoman") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeRomanLower;
                            } else if (strcmpi(value, "upperLetter") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeLetterCaps;
                            } else if (strcmpi(value, "lowerLetter") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeLetterLower;
                            } else if (strcmpi(value, "ordinal") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeOrdinalEnglish;
                            } else if (strcmpi(value, "cardinalText") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeCardinalEnglish;
                            } else if (strcmpi(value, "ordinalText") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeCardinalText;
                            } else if (strcmpi(value, "japaneseLegal") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeJapanese;
                            } else if (strcmpi(value, "japaneseCounting") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeJapanese;
                            } else if (strcmpi(value, "japaneseDigitalTenThousand") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeJapanese;
                            } else if (strcmpi(value, "chineseCounting") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeChineseCounting;
                            } else if (strcmpi(value, "chineseCountingThousand") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeChineseCounting;
                            } else if (strcmpi(value, "chineseLegalSimplified") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeChineseCounting;
                            } else if (strcmpi(value, "decimalZero") == 0) {
                                pLevel.NumType = (int)ListType.kNumTypeZeroArabic;
                            } else if (strcmpi(value, "none") == 0) {
                                pLevel.NumType = 255;
                            } else {
                                pLevel.NumType = 0;
                            }
                        }
                    }
                } else if (XmlCmp(ele, EleLen, "w:suff")) {
                    if (begin) {
                        if (XmlAttrib(rtf, "val", out string value)) {
                            // Any other suffix value leaves CharAft unchanged.
                            if (strcmpi(value, "Tab") == 0) {
                                pLevel.CharAft = 0;
                            } else if (strcmpi(value, "Space") == 0) {
                                pLevel.CharAft = 1;
                            } else if (strcmpi(value, "Nothing") == 0) {
                                pLevel.CharAft = 2;
                            }
                        }
                    }
                } else if (XmlCmp(ele, EleLen, "w:isLgl")) {
                    if (begin) {
                        if (XmlAttrib(rtf, "val", out string value)) {
                            if (strcmpi(value, "on") == 0) {
                                pLevel.flags |= 8;
                            }
                        }
                    }
                } else if (XmlCmp(ele, EleLen, "w:legacy")) {
                    if (begin) {
                        // This element is read through its "legacy" attribute and not through
                        // "val".
                        if (XmlAttrib(rtf, "legacy", out string value)) {
                            if (strcmpi(value, "on") == 0) {
                                pLevel.flags |= 2;
                            }
                        }
                    }
                } else if (XmlCmp(ele, EleLen, "w:lvlText")) {
                    if (begin) {
                        // The text is packed with a count in text[0] and the characters from
                        // text[1]. A "%n" pair becomes the level index n-1, capped at 8, and a
                        // lone trailing '%' is copied as it is. Output stops after 48 characters.
                        if (XmlAttrib(rtf, "val", out string value)) {
                            int i = value.Length;
                            int j = 0;
                            int k = 1;
                            // Worked example: "%1.%2." gives text[1]=0, text[2]='.', text[3]=1 and
                            // text[4]='.', then text[0]=4. Each pair uses two input characters but
                            // fills only one slot.
                            for (; j < i && k < 49; ++j, ++k) {
                                if (value[j] == '%' && j + 1 < i) {
                                    pLevel.text[k] = (char)(value[j + 1] - (char)('0' + 1));
                                    if (pLevel.text[k] < 0) {
                                        pLevel.text[k] = (char)0;
                                    }
                                    if (pLevel.text[k] > 8) {
                                        pLevel.text[k] = (char)8;
                                    }
                                    ++j;
                                } else {
                                    pLevel.text[k] = value[j];
                                }
                            }
                            // When the loop ends, k is one past the last filled slot, so k-1 is
                            // the number of characters stored.
                            pLevel.text[0] = (char)(k - 1);
                        }
                    }
                }
                rtf.pListLevel = pLevel.Copy();
            }
            return true;
        }

        /// <summary>
        /// Builds a list override for one w:num in a working copy of rtf.RtfListOr and writes that
        /// copy back on every path except a failed slot allocation. It returns false only when
        /// GetListOrSlot finds no free slot.
        /// </summary>
        internal bool DoXmlListOr(ClsRtf rtf, bool begin, string ele, int EleLen) {
            int i;
            StrRtfGroup[] group = rtf.group;
            int current_group = rtf.GroupLevel;
            StrListOr TmpListOr = rtf.RtfListOr.Copy();
            if (!begin && XmlCmp(ele, EleLen, "w:num")) {
                // For converter input, an in-use entry with RtfLs <= 0 that equals the new
                // override is freed, and its index is reused. In all other cases, i == TotalListOr
                // forces a new slot.
                if (e.RtfInput >= (int)InputType.kRtfConverter) {
                    for (i = 0; i < e.TotalListOr; ++i) {
                        if (e.ListOr[i].InUse && e.ListOr[i].RtfLs <= 0) {
                            if (IsSameListOr(e.ListOr[i], TmpListOr)) {
                                FreeListOr(i);
                                break;
                            }
                        }
                    }
                } else {
                    i = e.TotalListOr;
                }
                if (i == e.TotalListOr) {
                    if ((i = GetListOrSlot()) < 0) {
                        return false;
                    }
                }
                e.ListOr[i] = TmpListOr.Copy();
                // Maps the document's numId, which DoXmlListTable read into RtfLs, to the index of
                // the slot that was just filled.
                SetXlateLs(rtf, TmpListOr.RtfLs, i);
                if (rtf.GroupLevel > 0) {
                    rtf.GroupLevel--;
                }
                CheckXmlGroupEnd(rtf, 32768, 0, "num");
                return true;
            }
            // Flag 65536 is set on a lvl nested in a lvlOverride. Every element inside it,
            // including the closing lvl, goes to the level parser.
            if (True(group[current_group].XmgFlags & 65536)) {
                return DoXmlListLevel(rtf, begin, ele, EleLen);
            }
            if (XmlCmp(ele, EleLen, "w:abstractNumId")) {
                if (begin) {
                    if (XmlAttrib(rtf, "val", out string value)) {
                        int an_id = ToInt(value);
                        // The search starts at index 1. If no in-use list has this id, the last
                        // list is used, so with TotalLists=4 and no match ListIdx becomes 3.
                        for (i = 1; i < e.TotalLists; ++i) {
                            if (e.list[i].InUse && e.list[i].id == an_id) {
                                break;
                            }
                        }
                        if (i == e.TotalLists) {
                            i = e.TotalLists - 1;
                        }
                        TmpListOr.ListIdx = i;
                    }
                }
            } else if (XmlCmp(ele, EleLen, "w:lvl")) {
                if (begin) {
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        current_group = rtf.GroupLevel;
                        // Bit 16 is set on the level that the enclosing lvlOverride has already
                        // loaded. Flag 65536 is added only when bit 131072, inherited from that
                        // lvlOverride's group, is present.
                        rtf.pListLevel.flags |= 16;
                        if (True(group[current_group].XmgFlags & 131072)) {
                            group[current_group].XmgFlags |= 65536;
                        }
                    }
                } else {
                    if (rtf.GroupLevel > 0) {
                        rtf.GroupLevel--;
                    }
                }
            } else if (XmlCmp(ele, EleLen, "w:lvlOverride")) {
                if (begin) {
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        current_group = rtf.GroupLevel;
                    }
                    // The level array grows by one entry for each override, up to 9, and always
                    // keeps LevelCount+1 entries.
                    if (TmpListOr.LevelCount < 9) {
                        ++TmpListOr.LevelCount;
                        if (TmpListOr.level == null) {
                            TmpListOr.level = new StrListLevel[TmpListOr.LevelCount + 1];
                        } else {
                            TmpListOr.level = ReAlloc(TmpListOr.level, TmpListOr.LevelCount + 1);
                        }
                    }
                    // Levels are filled in the order their overrides appear, since no level
                    // attribute is read. On the first override, LevelCount goes from 0 to 1 and
                    // CurListLevel goes from -1 to 0.
                    if (rtf.CurListLevel + 1 < TmpListOr.LevelCount) {
                        ++rtf.CurListLevel;
                        i = rtf.CurListLevel;
                        int ListIdx = TmpListOr.ListIdx;
                        int levels = e.list[ListIdx].LevelCount;
                        // The level starts as a copy of the matching level from the abstract list
                        // that abstractNumId chose, if that list has one.
                        if (i < levels) {
                            TmpListOr.level[i] = e.list[ListIdx].level[i].Copy();
                        }
                        rtf.pListLevel = TmpListOr.level[i].Copy();
                        group[current_group].XmgFlags |= 131072;
                    } else {
                        // With no index left to fill, flag 2048 makes DoXmlListLevel ignore the
                        // content of this override.
                        group[current_group].XmgFlags |= 2048;
                    }
                } else {
                    // The closing lvlOverride saves the level that was edited through pListLevel
                    // back into the override.
                    i = rtf.CurListLevel;
                    TmpListOr.level[i] = rtf.pListLevel.Copy();
                    if (rtf.GroupLevel > 0) {
                        rtf.GroupLevel--;
                    }
                }
            }
            rtf.RtfListOr = TmpListOr.Copy();
            return true;
        }

        /// <summary>
        /// Handles the children of w:lists, or hands them to the definition or override parser,
        /// depending on which flag is set on the current group. It always returns true.
        /// </summary>
        internal bool DoXmlListTable(ClsRtf rtf, bool begin, string ele, int EleLen) {
            StrRtfGroup[] group = rtf.group;
            int current_group = rtf.GroupLevel;
            // Closing the lists element pops the group and lets CheckXmlGroupEnd clear flag 8192.
            if (!begin && XmlCmp(ele, EleLen, "w:lists")) {
                if (rtf.GroupLevel > 0) {
                    rtf.GroupLevel--;
                }
                CheckXmlGroupEnd(rtf, 8192, 0, "lists");
                return true;
            }
            if (True(group[current_group].XmgFlags & 16384)) {
                return DoXmlListDef(rtf, begin, ele, EleLen);
            }
            if (True(group[current_group].XmgFlags & 32768)) {
                return DoXmlListOr(rtf, begin, ele, EleLen);
            }
            if (XmlCmp(ele, EleLen, "w:abstractNum")) {
                if (begin) {
                    // Each abstractNum starts from an empty initialised StrList marked in use.
                    // CurListLevel is set to -1 so that its first level is index 0.
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        current_group = rtf.GroupLevel;
                    }
                    StrList TmpList = new StrList();
                    StrList pList = TmpList.init();
                    pList.InUse = true;
                    rtf.CurListLevel = -1;
                    if (XmlAttrib(rtf, "abstractNumId", out String value)) {
                        pList.id = ToInt(value);
                    }
                    rtf.RtfList = pList.Copy();
                    // The flag is set on the group that was just pushed, so the events that follow
                    // go to DoXmlListDef until that group ends.
                    group[current_group].XmgFlags |= 16384;
                } else {
                    if (rtf.GroupLevel > 0) {
                        rtf.GroupLevel--;
                    }
                }
            } else if (XmlCmp(ele, EleLen, "w:num")) {
                if (begin) {
                    if (rtf.GroupLevel + 1 < MAX_RTF_GROUPS) {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        current_group = rtf.GroupLevel;
                    }
                    // A num starts a fresh override in the same way, keyed by its numId. Flag
                    // 32768 then routes its children, and its own closing tag, to DoXmlListOr.
                    StrListOr TmpListOr = new StrListOr();
                    StrListOr pListOr = TmpListOr.init();
                    pListOr.InUse = true;
                    rtf.CurListLevel = -1;
                    if (XmlAttrib(rtf, "numId", out String value)) {
                        pListOr.RtfLs = ToInt(value);
                    }
                    rtf.RtfListOr = pListOr.Copy();
                    group[current_group].XmgFlags |= 32768;
                } else {
                    if (rtf.GroupLevel > 0) {
                        rtf.GroupLevel--;
                    }
                }
            }
            return true;
        }
    }
}

/*
 * Handles the begin and end callbacks for WordprocessingML elements found in document settings,
 * the style sheet, tables, table styles, text nodes and text-box content, turning them into state
 * on rtf and e. Every handler works on a stack of group records in rtf.group whose top is
 * rtf.GroupLevel; opening w:style, w:tr and w:tblStylePr pushes a copy of the parent record, and
 * the matching end pops it. Flags set on the top record (such as XmgRPr, XmgPPr, InRowProp,
 * XmlStyleName and TblStyle) decide which handler later elements are routed to, so a nested
 * properties block reaches DoXmlCharFmt, DoXmlParaFmt, DoXmlRowProp or DoXmlCellProp. Styles are
 * collected while they are parsed, and their next and basedOn links are resolved only when
 * w:styles ends. Table rows are linked into e.TableRow as each w:tr begins, and the row and cell
 * context in effect is put back when w:tbl ends.
 */
using static SELVELOR.tc;
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SELVELOR
{
    partial class CXml
    {
        /// <summary>
        /// Applies one settings element to document-wide state. Apart from w:endnotePr, each branch
        /// acts only on the element's begin callback, and most writes happen only while e.RtfInput
        /// is below 2. Elements it does not recognise fall through, and it returns true in every
        /// case.
        /// </summary>
        internal bool DoXmlSettings(ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;
            string attrib;

            if (XmlCmp(ele, EleLen, "w:evenAndOddHeaders"))
            {
                if (begin)
                {
                    /* headers and footers alternate on odd and even pages */
                    if (e.RtfInput < 2 || True(e.TerFlags3 & TerStateFlags3.PhysXmlDocProps))
                    {
                        // The Double page flag is also set when e.RtfInput is 2 or more, provided
                        // TerFlags3 carries PhysXmlDocProps.
                        rtf.sect.flags |= PageFlags.Double;
                    }
                    // This state flag is set whatever the e.RtfInput test above gives.
                    rtf.flags1 |= RtfState1.EvenOddPages;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:defaultTabStop"))
            {
                if (begin)
                {
                    if (XmlAttribQ(rtf, "w:val", out attrib))
                    {
                        if (e.RtfInput < 2)
                        {
                            // The w:val text goes through ToInt and is stored unconverted. If the
                            // attribute is absent, the previous tab width is kept.
                            e.DefTabWidth = ToInt(attrib);
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:trackRevisions"))
            {
                if (begin)
                {
                    // XmlAttribVal is read here as the boolean value of the element. Tracking is
                    // switched on only when it reports true, and nothing here switches it off.
                    if (XmlAttribVal(rtf))
                    {
                        if (e.RtfInput < 2)
                        {
                            rtf.EnableTracking = true;
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:endnotePr"))
            {
                if (begin)
                {
                    // The SectionEnd flag marks the current group as being inside w:endnotePr, so
                    // a nested w:pos is read as the endnote position. The end callback clears it,
                    // so a w:pos met outside this element is ignored.
                    rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.SectionEnd;
                }
                else
                {
                    ResetUintFlag(ref (rgroup[rgroup_count].XmgFlags2), StrRtfGroup.XmgState2.SectionEnd);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pos"))
            {
                if (begin)
                {
                    if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.SectionEnd))
                    {
                        if (e.RtfInput < 2)
                        {
                            if (XmlAttribQ(rtf, "w:val", out attrib))
                            {
                                // The comparison ignores case. "sectEnd" gives true and any other
                                // value gives false, while a missing w:val leaves EndnoteAtSect
                                // unchanged.
                                if (strcmpi(attrib, "sectEnd") == 0)
                                {
                                    e.EndnoteAtSect = true;
                                }
                                else
                                {
                                    e.EndnoteAtSect = false;
                                }
                            }
                        }
                    }

                }
            }
            else if (XmlCmp(ele, EleLen, "w:doNotUseHTMLParagraphAutoSpacing"))
            {
                if (begin)
                {
                    if (e.RtfInput < 2)
                    {
                        // The element's presence alone turns this off. No w:val attribute is read.
                        e.UseHtmlAutoSpacing = false;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:doNotUseIndentAsNumberingTabStop"))
            {
                if (begin)
                {
                    if (e.RtfInput < 2)
                    {
                        // Like the element above, its presence alone clears the flag and no value
                        // is read.
                        e.UseIndentBefTab = false;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:useFELayout"))
            {
                if (begin)
                {
                    if (e.RtfInput < 2)
                    {
                        // Its presence alone sets far-east layout. No value is read.
                        e.UseFarEastLayout = true;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:documentProtection"))
            {
                if (begin)
                {
                    if (e.RtfInput < 2)
                    {
                        // Protection takes effect only for w:edit="forms" with w:enforcement equal
                        // to "1" or "true", ignoring case. Other edit modes, or enforcement "0",
                        // change nothing.
                        if (XmlAttribQ(rtf, "w:edit", out attrib) && strcmpi(attrib, "forms") == 0)
                        {
                            if (XmlAttribQ(rtf, "w:enforcement", out attrib))
                            {
                                if (strcmpi(attrib, "1") == 0 || strcmpi(attrib, "true") == 0)
                                {
                                    e.ProtectForm = true;
                                    // Form protection also makes the editor read-only, so both
                                    // fields are set together.
                                    e.TerArg.ReadOnly = true;
                                }
                            }
                        }
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Finalises the shape held by the top group when its element ends. A picture inside an
        /// alternate run that still has no shape type is given a default borderless rectangle at
        /// the parent's position, but only while the parent's XmlShape.count is 0. The parent's
        /// count then goes up, so later shapes under the same parent get no default. For example,
        /// with the parent at x=1440 and y=720 and count 0, the child becomes a no-fill rectangle
        /// at 1440,720 and the parent's count becomes 1. Any shape whose type is above None is then
        /// passed to CreateXmlShape.
        /// </summary>
        internal bool DoXmlShapeEnd(ClsRtf rtf)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;

            if ((True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.AltRun))
                 && (rgroup[rgroup_count].XmlShape.ShapeType == (int)TerShapeType.None))
            {
                // if a picture within alternate run
                int parent = rgroup[rgroup_count].XmlShape.parent;
                // The parent here is an index into rgroup stored in the shape record, not a stack
                // offset from the current level.
                if (rgroup[parent].XmlShape.count == 0)
                {
                    rgroup[rgroup_count].XmlShape.ShapeType = (int)TerShapeType.Rectangle;
                    rgroup[rgroup_count].XmlShape.flags2 |= StrXmlShape.StrShapeFlags2.NoFill;
                    // NoFill goes in flags2 and FillPattern is zeroed, so the default rectangle
                    // draws no fill.
                    rgroup[rgroup_count].XmlShape.FillPattern = 0;
                    rgroup[rgroup_count].XmlShape.x = rgroup[parent].XmlShape.x;
                    rgroup[rgroup_count].XmlShape.y = rgroup[parent].XmlShape.y;
                    rgroup[parent].XmlShape.count++;
                }
            }
            // Shapes still at None are dropped silently, with no call to CreateXmlShape.
            if (rgroup[rgroup_count].XmlShape.ShapeType > (int)TerShapeType.None)
            {
                this.CreateXmlShape(rtf);
            }
            return (true);
        }


        /// <summary>
        /// Handles elements inside a paragraph or character w:style, writing to the entry
        /// rtf.style[TotalXmlStyles - 1] that DoXmlStyleSheet appended when the style began. Open
        /// rPr or pPr blocks route every nested element to the character or paragraph formatter.
        /// w:name, w:basedOn and w:next fill the entry's strings. When w:style ends, the style is
        /// registered, the pushed group is popped and CheckXmlGroupEnd runs with XmlStyleName.
        /// </summary>
        internal bool DoXmlStyleItem(ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:style"))
            {
                // Styles marked XmgStyleApp (an unsupported type) are not registered. Their end
                // only pops the group.
                if (False(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgStyleApp))
                {
                    rgroup[rgroup_count].NextStyId = 0;
                    // The style name is passed through rtf.OutBuf and OutBufLen to
                    // UpdateRtfStylesheet, so those two fields must agree before the call.
                    rtf.OutBuf = rtf.style[rtf.TotalXmlStyles - 1].name;
                    rtf.OutBufLen = rtf.OutBuf.Length;
                    UpdateRtfStylesheet(rtf);
                }
                if (rtf.GroupLevel > 0)
                {
                    // This pops the level pushed when w:style began. The guard keeps GroupLevel
                    // from going below 0.
                    rtf.GroupLevel--;
                }
                CheckXmlGroupEnd(rtf, (uint)StrRtfGroup.XmgActions.XmlStyleName, 0, "StyleItem");
                return (true);
            }

            // While XmgStyleApp is set, everything inside the style apart from its end is ignored.
            if (False(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgStyleApp))
            {
                if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgRPr))
                {
                    // The XmgRPr flag is not cleared in this method. Once it is set, every later
                    // element of the style, including the rPr end, goes to DoXmlCharFmt.
                    return (DoXmlCharFmt(rtf, begin, ele, EleLen));
                }
                else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgPPr))
                {
                    return (DoXmlParaFmt(rtf, begin, ele, EleLen));
                }
                else if (XmlCmp(ele, EleLen, "w:rPr"))
                {
                    if (begin)
                    {
                        // Run properties are reset before XmgRPr is set, so the character
                        // formatter starts from a clean run.
                        InitXmlRunProps(rtf);
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgRPr;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:pPr"))
                {
                    if (begin)
                    {
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgPPr;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:name"))
                {
                    if (begin && (XmlAttrib(rtf, "val", out string attrib)))
                    {
                        // Values longer than 63 characters keep only their first 63. A
                        // 70-character name loses its last 7 characters. w:basedOn and w:next are
                        // cut the same way.
                        if (attrib.Length > 63)
                        {
                            attrib = attrib.Substring(0, 63);
                        }
                        rtf.style[rtf.TotalXmlStyles - 1].name = attrib;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:basedOn"))
                {
                    if (begin && (XmlAttrib(rtf, "val", out string attrib)))
                    {
                        if (attrib.Length > 63)
                        {
                            attrib = attrib.Substring(0, 63);
                        }
                        // basedOn is kept as a style id string here. DoXmlStyleSheet resolves it
                        // to an index when w:styles ends.
                        rtf.style[rtf.TotalXmlStyles - 1].based = attrib;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:next"))
                {
                    if (begin && (XmlAttrib(rtf, "val", out string attrib)))
                    {
                        if (attrib.Length > 63)
                        {
                            attrib = attrib.Substring(0, 63);
                        }
                        // next is kept as a style id string and matched against style ids when
                        // w:styles ends.
                        rtf.style[rtf.TotalXmlStyles - 1].next = attrib;
                    }
                }
            }
            return (true);
        }


        /// <summary>
        /// Routes every element inside w:styles. The begin of w:style pushes a group copy and sorts
        /// the style by its type attribute: paragraph and character styles are appended to
        /// rtf.style, table styles to e.TblStyle, and any other type is marked to be skipped. When
        /// w:styles ends, the next and basedOn id strings are resolved to e.StyleId indices through
        /// the RtfSID map, FlattenXmlStyles runs, table-style basedOn is resolved within
        /// e.TblStyle, and the stylesheet flags are cleared.
        /// </summary>
        internal bool DoXmlStyleSheet(ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            string type;
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;
            // The RtfSID array of this record is read below as the map from an rtf.style index to
            // an e.StyleId index.
            StrRtfGroup current_group = GetRtfGroup(rtf);

            if (!begin && XmlCmp(ele, EleLen, "w:styles"))
            {
                int j;
                // For each style i, a linear search looks for a style j whose id equals i's next,
                // ignoring case. If the inner loop ends with j equal to TotalXmlStyles, there was
                // no match. For example, if style 3 has next "BodyText" and style 5 has that id,
                // then StyleId[RtfSID[3]].next becomes RtfSID[5].
                for (int i = 0; i < rtf.TotalXmlStyles; i++)
                {
                    for (j = 0; j < rtf.TotalXmlStyles; j++)
                    {
                        if (!string.IsNullOrEmpty(rtf.style[i].next)
                        && (strcmpi(rtf.style[i].next, rtf.style[j].id) == 0))
                        {
                            break;
                        }
                    }
                    if (j < rtf.TotalXmlStyles)
                    {
                        int psa = current_group.RtfSID[i];
                        int pnext = current_group.RtfSID[j];
                        // Both mapped indices must lie in the range 0 to TotalSID - 1. If either
                        // is out of range, the link is skipped and the existing next is kept.
                        if ((psa >= 0) && (psa < e.TotalSID) && (pnext >= 0) && (pnext < e.TotalSID))
                        {
                            e.StyleId[psa].next = pnext;
                        }

                    }
                }

                // Every BasedOn is reset to -1 first, so only links found by the search below
                // remain set.
                for (int i = 0; i < e.TotalSID; i++)
                {
                    e.StyleId[i].BasedOn = -1;
                }
                for (int i = 0; i < rtf.TotalXmlStyles; i++)
                {
                    for (j = 0; j < rtf.TotalXmlStyles; j++)
                    {
                        // based is read without a null check. Entries created at w:style begin and
                        // the two auto-inserted slots all get at least an empty string.
                        if ((rtf.style[i].based.Length > 0)
                        && (strcmpi(rtf.style[i].based, rtf.style[j].id) == 0))
                        {
                            break;
                        }
                    }
                    if (j < rtf.TotalXmlStyles)
                    {
                        int psa = current_group.RtfSID[i];
                        int pbased = current_group.RtfSID[j];
                        if ((psa >= 0) && (psa < e.TotalSID) && (pbased >= 0) && (pbased < e.TotalSID))
                        {
                            e.StyleId[psa].BasedOn = pbased;
                            // StyleBased is set only together with a resolved BasedOn.
                            e.StyleId[psa].flags |= StrStyleId.StrStyleFlags.StyleBased;
                        }
                    }
                }
                // This runs only after all next and BasedOn links are in place.
                FlattenXmlStyles(rtf);
                // Table styles resolve basedOn directly to an index in e.TblStyle, with no RtfSID
                // mapping. Unmatched entries stay at -1.
                for (int i = 0; i < e.TotalTblStyles; i++)
                {
                    e.TblStyle[i].BasedOn = -1;
                    for (j = 0; j < e.TotalTblStyles; j++)
                    {
                        if ((e.TblStyle[i].based.Length > 0) && (strcmpi(e.TblStyle[i].based, e.TblStyle[j].id) == 0))
                        {
                            break;
                        }
                    }
                    if (j < e.TotalTblStyles)
                    {
                        e.TblStyle[i].BasedOn = j;
                    }
                }
                // Both stylesheet flags are cleared, in XmgFlags and in gflags, when w:styles
                // ends.
                ResetUintFlag(ref (rgroup[rgroup_count].XmgFlags), StrRtfGroup.XmgActions.StyleSheet);
                ResetUintFlag(ref (rgroup[rgroup_count].gflags), StrRtfGroup.Actions.StyleSheet);
                return (true);
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgRPr))
            {
                return (DoXmlCharFmt(rtf, begin, ele, EleLen));
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgPPr))
            {
                return (DoXmlParaFmt(rtf, begin, ele, EleLen));
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmlStyleName))
            {
                return (DoXmlStyleItem(rtf, begin, ele, EleLen));
            }
            else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.TblStyle))
            {
                return (DoXmlTableStyleItem(rtf, begin, ele, EleLen));
            }
            else if (XmlCmp(ele, EleLen, "w:rPr"))
            {
                if (begin)
                {
                    InitXmlRunProps(rtf);
                    rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgRPr;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:pPr"))
            {
                if (begin)
                {
                    rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgPPr;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:docDefaults"))
            {
                if (begin)
                {
                    // The begin callback records which group level holds the document defaults.
                    // The end callback zeroes that group's style, character and paragraph masks.
                    rtf.DocDefaultGroup = rgroup_count;
                }
                else
                {
                    rgroup[rgroup_count].StyleMask = 0;
                    rgroup[rgroup_count].CharMask = 0;
                    rgroup[rgroup_count].ParaMask = 0;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:style"))
            {
                if (begin)
                {
                    // When the stack is already at MAX_RTF_GROUPS, nothing is pushed and the style
                    // writes into the current level.
                    if ((rtf.GroupLevel + 1) < MAX_RTF_GROUPS)
                    {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        // rgroup_count is updated so the writes below reach the pushed copy.
                        // rgroup still refers to the same array.
                        rgroup_count = rtf.GroupLevel;
                    }
                    SetRtfParaDefault(rtf, rgroup);
                    // All five property masks start at zero, so only properties that this style
                    // sets are marked.
                    rgroup[rgroup_count].StyleMask = rgroup[rgroup_count].CharMask
                        = rgroup[rgroup_count].ParaMask = rgroup[rgroup_count].CellMask = rgroup[rgroup_count].RowMask = 0;
                    if (!XmlAttrib(rtf, "type", out type))
                    {
                        // A missing type is treated as an empty string, which leads to the skip
                        // branch.
                        type = "";
                    }

                    if ((strcmpi(type, "paragraph") == 0) || (strcmpi(type, "character") == 0) || (strcmpi(type, "table") == 0))
                    {
                        if ((strcmpi(type, "paragraph") == 0) || (strcmpi(type, "character") == 0))
                        {
                            rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmlStyleName;
                            rgroup[rgroup_count].gflags |= StrRtfGroup.Actions.StyleSheet;
                            // The array grows by 20 when it is full and always keeps one spare
                            // slot. For example, with Total and Max both 20, Max becomes 40 and
                            // the array gets 41 entries.
                            if (rtf.TotalXmlStyles >= rtf.MaxXmlStyles)
                            {
                                rtf.MaxXmlStyles = rtf.TotalXmlStyles + 20;
                                if (rtf.style == null)
                                {
                                    rtf.style = new StrXmlStyle[rtf.MaxXmlStyles + 1];
                                }
                                else
                                {
                                    rtf.style = ReAlloc(rtf.style, (rtf.MaxXmlStyles + 1));
                                }
                            }
                            // The new entry starts with empty strings. TotalXmlStyles is not
                            // increased until the type branch below.
                            rtf.style[rtf.TotalXmlStyles] = new StrXmlStyle();
                            rtf.style[rtf.TotalXmlStyles].id = "";
                            rtf.style[rtf.TotalXmlStyles].based = "";
                            rtf.style[rtf.TotalXmlStyles].name = "";
                            rtf.style[rtf.TotalXmlStyles].next = "";
                        }
                        else
                        {
                            rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.TblStyle;
                            // This uses the same growth rule as rtf.style: 20 more entries plus
                            // one spare slot.
                            if (e.TotalTblStyles >= e.MaxTblStyles)
                            {
                                e.MaxTblStyles = e.TotalTblStyles + 20;
                                if (e.TblStyle == null)
                                {
                                    e.TblStyle = new StrTableStyle[e.MaxTblStyles + 1];
                                }
                                else
                                {
                                    e.TblStyle = ReAlloc(e.TblStyle, (e.MaxTblStyles + 1));
                                }
                            }
                            StrTableStyle styinit = new StrTableStyle();
                            e.TblStyle[e.TotalTblStyles] = styinit.init();
                        }
                        string id;
                        if (XmlAttrib(rtf, "styleId", out id))
                        {
                            // A styleId of 63 characters or more is cut to 62 characters, a
                            // different limit from the 63 used for names.
                            if (id.Length >= 63)
                            {
                                id = id.Substring(0, 62);
                            }
                        }
                        // This check also runs for table styles. Example: if the first style is
                        // "Heading1", slot 0 is counted as Normal, the next check reserves slot 1
                        // as DefaultParagraphFont, and Heading1 is stored at index 2, leaving
                        // TotalXmlStyles at 3. If the first style is "Normal", it goes to slot 0,
                        // and slot 1 is reserved when the next style arrives.
                        if ((rtf.TotalXmlStyles == 0) && (strcmpi(id, "Normal") != 0))
                        {
                            // auto-insert a Normal style for first style
                            rgroup[rgroup_count].RtfSID[0] = 0;
                            rtf.TotalXmlStyles = 1;
                            // The reserved Normal slot gets Times New Roman at a TwipsSize of 200
                            // in e.StyleId[0].
                            e.StyleId[0].TypeFace = "Times New Roman";
                            e.StyleId[0].TwipsSize = 200;
                            if (rtf.style[0].based == null)
                            {
                                rtf.style[0].based = "";
                            }
                        }
                        if ((rtf.TotalXmlStyles == 1) && (strcmpi(id, "DefaultParagraphFont") != 0))
                        {
                            // auto-insert a DefaultParagraphFont style for second style
                            rgroup[rgroup_count].RtfSID[1] = 1;
                            rtf.TotalXmlStyles = 2;
                            if (rtf.style[1].based == null)
                            {
                                rtf.style[1].based = "";
                            }
                        }
                        if (strcmpi(type, "paragraph") == 0)
                        {
                            // ParaStyId points the group at this style's rtf.style index. PcbWord
                            // and the Style bit in ParaMask mark the group as a paragraph style.
                            rgroup[rgroup_count].ParaStyId = rtf.TotalXmlStyles;
                            rgroup[rgroup_count].pflags |= GRoup.PcbWord;
                            rgroup[rgroup_count].ParaMask |= StrRtfGroup.RtfPNames.Style;
                            rtf.style[rtf.TotalXmlStyles].id = id;
                            rtf.style[rtf.TotalXmlStyles].based = "";
                            rtf.TotalXmlStyles++;
                        }
                        else if (strcmpi(type, "character") == 0)
                        {
                            // A character style is marked through CharStyId and the CharStyle
                            // action flag, not through ParaMask.
                            rgroup[rgroup_count].CharStyId = rtf.TotalXmlStyles;
                            rgroup[rgroup_count].gflags |= StrRtfGroup.Actions.CharStyle;
                            rtf.style[rtf.TotalXmlStyles].id = id;
                            rtf.style[rtf.TotalXmlStyles].based = "";
                            rtf.TotalXmlStyles++;
                        }
                        else
                        {
                            // A table style is recorded through CurTblStyle and starts at the
                            // Whole item. Only e.TotalTblStyles is increased, so
                            // rtf.TotalXmlStyles is unchanged.
                            rtf.CurTblStyle = e.TotalTblStyles;
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Whole;
                            e.TblStyle[e.TotalTblStyles].id = id;
                            e.TblStyle[e.TotalTblStyles].based = "";
                            rtf.style[rtf.TotalXmlStyles].based = "";
                            e.TotalTblStyles++;
                        }
                    }
                    else
                    {
                        // Both flags are set, so the style's contents are routed to
                        // DoXmlStyleItem, which ignores everything up to the w:style end.
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmlStyleName;
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgStyleApp; // skip the whole thing
                    }
                }
                else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.TblStyle))
                {
                    DoXmlTableStyleItem(rtf, begin, ele, EleLen);
                }
                else
                {
                    DoXmlStyleItem(rtf, begin, ele, EleLen);
                }
            }
            return (true);
        }

        /// <summary>
        /// Handles elements inside w:tbl. When w:tr begins, a group copy is pushed, a row slot is
        /// taken from GetTableRowSlot, the group's row template is copied into it, and the row is
        /// linked to the previous row. Cell tracking is then reset. w:tblGrid collects gridCol
        /// widths into a growable array on the group. When w:tbl ends, outline borders are applied,
        /// a group flagged FakeTbl is closed as a text box and shape, the group is popped, and the
        /// current row and cell are restored from the level below.
        /// </summary>
        internal bool DoXmlTable(ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            int savegroup_id;
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:tbl"))
            {
                // send table border if any
                if ((rgroup[rgroup_count].row.border & (TableFlags.Outside + TableFlags.OutsideH)) != 0)
                {
                    ApplyXmlTableOutlineBorders(rtf);
                }
                // For a FakeTbl group, a FrmFeed character is appended and flushed. The text-box
                // end and the shape end then run in that order, before the pop, so both still see
                // this group's state.
                if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.FakeTbl))
                {
                    e.RtfCurRowId = e.RtfCurCellId = e.RtfLastCellX = 0;
                    rtf.OutBuf = rtf.OutBuf + new string((char)FrmFeed, 1);
                    rtf.OutBufLen++;
                    SendRtfText(rtf);
                    DoXmlTextBoxContent(rtf, false);
                    DoXmlShapeEnd(rtf);
                }
                if (rtf.GroupLevel > 0)
                {
                    rtf.GroupLevel--;
                }
                rgroup_count = rtf.GroupLevel;

                // TblGroup of the restored level names the group whose RowId is the enclosing row.
                // The cell id, last cell X and PrevCellX come from the restored level itself.
                savegroup_id = rgroup[rgroup_count].TblGroup;
                e.RtfCurRowId = rgroup[savegroup_id].RowId;
                e.RtfCurCellId = rgroup[rgroup_count].CellId;
                e.RtfLastCellX = rgroup[rgroup_count].PrevCell;
                rtf.PrevCellX = rgroup[rgroup_count].PrevCellX;
                if (e.RtfCurCellId == 0)
                {
                    // A restored cell id of 0 falls back to rtf.InitialCell.
                    e.RtfCurCellId = rtf.InitialCell;
                }
                CheckXmlGroupEnd(rtf, 0, (uint)StrRtfGroup.XmgActions.XmgTable, "table");
                return (true);
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgStyleApp))
            {
                // Inside a skipped style, table elements are ignored.
                return (true);
            }
            else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.InRowProp))
            {
                // InRowProp is set when tblPr begins and is not cleared here. Until something else
                // clears it, every element goes to DoXmlRowProp.
                return (DoXmlRowProp(rtf, begin, ele, EleLen));
            }
            else if (XmlCmp(ele, EleLen, "w:tr"))
            {
                if (begin)
                {
                    // savegroup_id keeps the table's own level so the new row id is written both
                    // there and into the pushed row level. The table level's RowId then serves as
                    // the previous row for the next w:tr.
                    savegroup_id = rgroup_count;
                    // duplicate record
                    if ((rtf.GroupLevel + 1) < MAX_RTF_GROUPS)
                    {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        rgroup_count = rtf.GroupLevel;
                    }
                    // append a row
                    int newrow = GetTableRowSlot();
                    // Only a positive slot is filled and linked. Trace: for the first row, RowId
                    // is 0, the new slot is 5, no NextRow link is made and PrevRow is 0. For the
                    // second row, the copied RowId 5 gives slot 6, TableRow[5].NextRow becomes 6
                    // and TableRow[6].PrevRow becomes 5.
                    if (newrow > 0)
                    {
                        e.TableRow[newrow] = rgroup[rgroup_count].row.Copy();
                        // The stored indent is reduced by the cell margin. An indent of 108 with a
                        // CellMargin of 108 becomes 0.
                        e.TableRow[newrow].indent = e.TableRow[newrow].indent - e.TableRow[newrow].CellMargin;
                        int prevrow = rgroup[rgroup_count].RowId;
                        if (prevrow > 0)
                        {
                            e.TableRow[prevrow].NextRow = newrow;
                        }
                        e.TableRow[newrow].PrevRow = prevrow;
                        rgroup[savegroup_id].PrevRow = rgroup[rgroup_count].PrevRow = prevrow;
                        rgroup[savegroup_id].RowId = rgroup[rgroup_count].RowId = newrow;
                        e.RtfCurRowId = newrow;
                    }
                    rgroup[rgroup_count].RowGroup = rgroup_count;
                    rgroup[rgroup_count].CellId = rgroup[rgroup_count].PrevCell = 0;
                    e.RtfLastCellX = 0;
                    e.RtfCurCellId = 0;
                    rgroup[rgroup_count].CurGridCol = 0;
                    // The first cell's left edge starts at the row's indent, read through
                    // e.RtfCurRowId.
                    rtf.PrevCellX = e.TableRow[e.RtfCurRowId].indent;
                    rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.InRow;
                }
                else
                {
                    // The end of a row pops its pushed level and clears the current row id.
                    if (rtf.GroupLevel > 0)
                    {
                        rtf.GroupLevel--;
                    }
                    e.RtfCurRowId = 0;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tblPr"))
            {
                if (begin)
                {
                    rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.InRowProp;
                }
            }
            else if (XmlCmp(ele, EleLen, "w:tblGrid"))
            {
                if (begin)
                {
                    rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.InTblGrid;
                }
                else
                {
                    ResetUintFlag(ref (rgroup[rgroup_count].XmgFlags2), StrRtfGroup.XmgState2.InTblGrid);
                }
            }
            else if (XmlCmp(ele, EleLen, "w:gridCol"))
            {
                if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.InTblGrid))
                {
                    if (begin)
                    {
                        int index = rgroup[rgroup_count].TotalGridColWidth;
                        // The array grows when it is full, to index + 5 entries plus one spare.
                        // For example, with a count and Max of 0, Max becomes 5 and the array is
                        // allocated with 6 entries.
                        if ((index + 1) >= rgroup[rgroup_count].MaxGridColWidth)
                        {
                            rgroup[rgroup_count].MaxGridColWidth = index + 5;
                            if (rgroup[rgroup_count].GridColWidth == null)
                            {
                                rgroup[rgroup_count].GridColWidth = new Int32[rgroup[rgroup_count].MaxGridColWidth + 1];
                            }
                            else
                            {
                                rgroup[rgroup_count].GridColWidth = ReAlloc(rgroup[rgroup_count].GridColWidth, rgroup[rgroup_count].MaxGridColWidth + 1);
                            }
                        }
                        string width;
                        // A missing w attribute leaves that slot untouched, but the count still
                        // goes up, so later columns keep their positions.
                        if (XmlAttrib(rtf, "w", out width))
                        {
                            rgroup[rgroup_count].GridColWidth[index] = ToInt(width);
                        }
                        rgroup[rgroup_count].TotalGridColWidth++;
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Handles elements inside a table w:style, writing to e.TblStyle[rtf.CurTblStyle]. rPr,
        /// pPr, tcPr and tblPr blocks are routed to the character, paragraph, cell and row-property
        /// handlers. w:tblStylePr pushes a group and picks which conditional part
        /// (rtf.CurTblStyleItem) later properties go to. Unlike DoXmlStyleItem, the end of the
        /// style registers nothing; it only pops and runs CheckXmlGroupEnd.
        /// </summary>
        internal bool DoXmlTableStyleItem(ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;

            if (!begin && XmlCmp(ele, EleLen, "w:style"))
            {
                if (rtf.GroupLevel > 0)
                {
                    rtf.GroupLevel--;
                }
                CheckXmlGroupEnd(rtf, (uint)StrRtfGroup.XmgActions.XmlStyleName, 0, "StyleItem");
                return (true);
            }
            if (False(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgStyleApp))
            {
                if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgRPr))
                {
                    // The flag checks come before the name checks, so an open properties block
                    // takes every nested element until its flag is cleared elsewhere.
                    return (DoXmlCharFmt(rtf, begin, ele, EleLen));
                }
                else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgPPr))
                {
                    return (DoXmlParaFmt(rtf, begin, ele, EleLen));
                }
                else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.InCellProp))
                {
                    return (DoXmlCellProp(rtf, begin, ele, EleLen));
                }
                else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.InRowProp))
                {
                    return (DoXmlRowProp(rtf, begin, ele, EleLen));
                }
                else if (XmlCmp(ele, EleLen, "w:rPr"))
                {
                    if (begin)
                    {
                        InitXmlRunProps(rtf);
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgRPr;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:pPr"))
                {
                    if (begin)
                    {
                        rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmgPPr;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tcPr"))
                {
                    if (begin)
                    {
                        rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.InCellProp;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblPr"))
                {
                    if (begin)
                    {
                        rgroup[rgroup_count].XmgFlags2 |= StrRtfGroup.XmgState2.InRowProp;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:name"))
                {
                    string attrib;
                    if (begin && (XmlAttrib(rtf, "val", out attrib)))
                    {
                        if (attrib.Length > 63)
                        {
                            attrib = attrib.Substring(0, 63);
                        }
                        // The name is truncated to 63 characters and stored on the current table
                        // style.
                        e.TblStyle[rtf.CurTblStyle].name = attrib;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:basedOn"))
                {
                    string attrib;
                    if (begin && (XmlAttrib(rtf, "val", out attrib)))
                    {
                        if (attrib.Length > 63)
                        {
                            attrib = attrib.Substring(0, 63);
                        }
                        // basedOn is stored as an id string and resolved to an e.TblStyle index
                        // when w:styles ends.
                        e.TblStyle[rtf.CurTblStyle].based = attrib;
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:tblStylePr"))
                {
                    if (begin)
                    {
                        if ((rtf.GroupLevel + 1) < MAX_RTF_GROUPS)
                        {
                            rtf.GroupLevel++;
                            rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                            rgroup_count = rtf.GroupLevel;
                        }
                        // The type is compared case-insensitively against the known conditional
                        // parts. Any value with no match selects Whole.
                        XmlAttrib(rtf, "type", out string attrib);
                        if (strcmpi(attrib, "firstRow") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.FirstRow;
                        }
                        else if (strcmpi(attrib, "lastRow") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.LastRow;
                        }
                        else if (strcmpi(attrib, "firstCol") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.FirstCol;
                        }
                        else if (strcmpi(attrib, "lastCol") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.LastCol;
                        }
                        else if (strcmpi(attrib, "band1Horz") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Band1H;
                        }
                        else if (strcmpi(attrib, "band2Horz") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Band2H;
                        }
                        else if (strcmpi(attrib, "band1Vert") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Band1V;
                        }
                        else if (strcmpi(attrib, "band2Vert") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Band2V;
                        }
                        else if (strcmpi(attrib, "neCell") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.NECell;
                        }
                        else if (strcmpi(attrib, "nwCell") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.NWCell;
                        }
                        else if (strcmpi(attrib, "seCell") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.SECell;
                        }
                        else if (strcmpi(attrib, "swCell") == 0)
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.SWCell;
                        }
                        else
                        {
                            rtf.CurTblStyleItem = (int)StrTableStyleItem.Whole;
                        }
                        // The masks are zeroed so that each conditional part records only the
                        // properties set inside its own w:tblStylePr.
                        rgroup[rgroup_count].RowMask = rgroup[rgroup_count].CellMask = rgroup[rgroup_count].ParaMask = rgroup[rgroup_count].CharMask = 0;
                    }
                    else if (rtf.GroupLevel > 0)
                    {
                        // The end of w:tblStylePr pops its level. CurTblStyleItem keeps its last
                        // value.
                        rtf.GroupLevel--;
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Routes a text node by the current state, in this order: nodes being skipped, field
        /// results, Karaoke-mode text output, shape position offsets, field instructions, and story
        /// text. Each text node goes to at most one destination. It always returns true.
        /// </summary>
        internal bool DoXmlText(ClsRtf rtf, string text)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;
            if (rtf.SkipNode.Length > 0)
            {
                return (true);
            }
            // Text inside a field result is dropped while the field's instruction text has not yet
            // been found.
            if ((rtf.FieldCount > 0) && (!rtf.FieldInstTextFound) && (rtf.InFieldResult))
            {
                return (true);
            }
            if (True(rtf.XmFlags & RtfXmlFlags.Karaoke) && (False(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.SendNodeText)))
            {
                // Word <2007 captures all text within karaoke, so need to selectively ignore them
                if ((rtf.XmFile == (int)RtfXmlInputFile.Footnote) && (!rgroup[rgroup_count].InFNoteId))
                {
                    return (true);
                }
                if ((True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.NoteList)
                     && True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.TableContents)))
                {
                    return (true);
                }
                if ((True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.NoteList)
                     && True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.PgNum)))
                {
                    return (true);
                }
                // Text in a horizontally merged cell (HMerge) is dropped.
                if (True(rgroup[rgroup_count].CellFlags & StrRtfGroup.CellProps.HMerge))
                {
                    return (true);
                }
                SendXmlWideText(rtf, text);
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgShapeX)
                     && True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgPosOffset))
            {
                // The offset text is parsed with ToInt and converted with EmuToTwips before it is
                // stored as the shape's x position. The y branch below works the same way.
                int ival = ToInt(text);
                rgroup[rgroup_count].XmlShape.x = EmuToTwips(ival);
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgShapeY)
                     && True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.XmgPosOffset))
            {
                int ival = ToInt(text);
                rgroup[rgroup_count].XmlShape.y = EmuToTwips(ival);
            }
            else if (True(rgroup[rgroup_count].XmgFlags & StrRtfGroup.XmgActions.InFld))
            {
                // While InFld is set, the text is treated as field instruction text.
                DoXmlFieldInst(rtf, text);
            }
            else if (True(rgroup[rgroup_count].XmgFlags2 & StrRtfGroup.XmgState2.SendNodeText))
            {
                int stid = rtf.StoryId;
                // The story text starts as an empty string, so the first node can be appended to
                // it.
                if (e.story[stid].text == null)
                {
                    e.story[stid].text = "";
                }
                e.story[stid].text += text;
            }
            return (true);
        }
        /// <summary>
        /// Brackets the content of a text box; begin and end must be called at the same group
        /// level, because the saved values are kept on that record. If begin happens inside a table
        /// cell, it saves and clears the row, cell, table-level and InTable context, so the
        /// text-box paragraphs are not added to the table. End closes any open paragraph, restores
        /// that context when AddPara is set, and clears the saved fields and flags.
        /// </summary>
        internal bool DoXmlTextBoxContent(ClsRtf rtf, bool begin)
        {
            StrRtfGroup[] rgroup = rtf.group;
            int rgroup_count = rtf.GroupLevel;
            int saveparaid;

            if (begin)
            {
                rgroup[rgroup_count].XmgFlags |= StrRtfGroup.XmgActions.XmlShapeText;
                rgroup[rgroup_count].ShapeGroup = rgroup_count;
                // FirstLine and LastLine start at -1.
                rgroup[rgroup_count].XmlShape.FirstLine = rgroup[rgroup_count].XmlShape.LastLine = -1;
                rgroup[rgroup_count].gflags |= StrRtfGroup.Actions.NewParagraph;
                if (e.RtfCurCellId > 0)
                {
                    // AddPara on rtf.flags2 tells the end call to restore the table context.
                    // NewParagraph is not used in this case.
                    rtf.flags2 |= RtfState2.AddPara;
                    ResetUintFlag(ref (rgroup[rgroup_count].gflags), StrRtfGroup.Actions.NewParagraph);
                    rgroup[rgroup_count].SaveCellId = e.RtfCurCellId;
                    rgroup[rgroup_count].SaveRowId = e.RtfCurRowId;
                    rgroup[rgroup_count].SaveLastCellX = e.RtfLastCellX;
                    rgroup[rgroup_count].SaveTblLevel = rtf.CurTblLevel;
                    rgroup[rgroup_count].SaveInTable = rgroup[rgroup_count].InTable;
                    e.RtfCurCellId = e.RtfCurRowId = e.RtfLastCellX = 0;
                    rgroup[rgroup_count].InTable = false;
                }
                else
                {
                    // Outside a cell, the saved fields are zeroed so that the end call restores
                    // nothing stale.
                    rgroup[rgroup_count].SaveCellId = rgroup[rgroup_count].SaveRowId = rgroup[rgroup_count].SaveLastCellX = rgroup[rgroup_count].SaveTblLevel = 0;
                    rgroup[rgroup_count].SaveInTable = false;
                }
            }
            else
            {
                saveparaid = GetRtfInsertionLine(rtf);
                // If the line before the insertion point has a cid above 0, a ParaChar is appended
                // and flushed so the last paragraph is closed before the table context returns.
                if ((saveparaid > 0) && (e.text[saveparaid - 1].cid > 0))
                {
                    rtf.OutBuf = rtf.OutBuf + new string((char)e.ParaChar, 1);
                    rtf.OutBufLen++;
                    SendRtfText(rtf);
                }
                // AddPara is kept on rtf, not on the group, so the first end call that finds it
                // clears it.
                if (True(rtf.flags2 & RtfState2.AddPara))
                {
                    ResetUintFlag(ref (rtf.flags2), RtfState2.AddPara);
                    e.RtfCurCellId = rgroup[rgroup_count].SaveCellId;
                    e.RtfCurRowId = rgroup[rgroup_count].SaveRowId;
                    e.RtfLastCellX = rgroup[rgroup_count].SaveLastCellX;
                    rtf.CurTblLevel = rgroup[rgroup_count].SaveTblLevel;
                    rgroup[rgroup_count].InTable = rgroup[rgroup_count].SaveInTable;
                }
                rgroup[rgroup_count].SaveCellId = rgroup[rgroup_count].SaveRowId = rgroup[rgroup_count].SaveLastCellX = rgroup[rgroup_count].SaveTblLevel = 0;
                rgroup[rgroup_count].SaveInTable = false;
                // Both the shape-text flag and NewParagraph are cleared at the end, whichever
                // branch was taken.
                ResetUintFlag(ref(rgroup[rgroup_count].XmgFlags), StrRtfGroup.XmgActions.XmlShapeText);
                ResetUintFlag(ref(rgroup[rgroup_count].gflags), StrRtfGroup.Actions.NewParagraph);
            }
            return (true);
        }
    }
}

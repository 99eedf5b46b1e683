/*
 * Writes parts of an Office Open XML (WordprocessingML) export: anchored pictures, header and
 * footer parts, list numbering definitions, footnote and endnote bodies, and the run properties
 * that held before a tracked format change. Every method writes into the current XML buffer of the
 * shared output object, so methods that produce a separate part first save CurXmlBuf and restore
 * it with SwitchXmlBuf before returning. Header, footer and numbering parts each get a buffer of
 * their own. Each is then registered as a relationship in the parent buffer's rels buffer and
 * given a content-type entry. Note text is copied to temporary lines at the end of the document,
 * written through WriteXmlRange, and those lines are removed again.
 */
using System;

namespace SELVELOR
{
    partial class CXmo : COp
    {

        /// <summary>
        /// Writes picture pict as a floating wp:anchor drawing, with offset zero from its column
        /// and paragraph and no text wrap. The image part or link is written first because its
        /// relationship id is needed later for a:blip. Returns false only when that first step
        /// fails; a block that fails to open just skips its contents.
        /// </summary>
        internal bool WriteXmlFramePict(tc.ClsRtfOut rtf, int pict)
        {
            string RelId;
            // The picture is written as an external link only when LinkFile is non-empty, the
            // object is a plain picture and OverwritePicts is clear; otherwise the image data is
            // embedded. The same test is repeated at the a:blip element and must stay identical,
            // or the blip would cite a relationship of the wrong kind.
            if (e.TerFont[pict].LinkFile != null && e.TerFont[pict].LinkFile.Length > 0 &&
                e.TerFont[pict].ObjectType == (int)tc.tagObjectType.objTypePict &&
                False(e.TerFlags & (int)tc.tagFileFlags.OverwritePicts))
            {
                if (!WriteXmlPictLink(rtf, pict, out RelId)) return false;
            }
            else
            {
                if (!WriteXmlPictData(rtf, pict, out RelId)) return false;
            }

            if (OpenXmlBlock(rtf, "w:drawing", true))
            {
                // OpenXmlBlock with false leaves the start tag open so that attributes can follow,
                // and the explicit ">" written after them ends it. WriteXmlTagInt and
                // WriteXmlTagStr with an empty tag add one more attribute to the element already
                // open, and a true last argument closes that element.
                if (OpenXmlBlock(rtf, "wp:anchor", false))
                {
                    WriteXmlTagInt(rtf, "", "distT", 0, false);
                    WriteXmlTagInt(rtf, "", "distB", 0, false);
                    WriteXmlTagInt(rtf, "", "distL", 0, false);
                    WriteXmlTagInt(rtf, "", "distR", 0, false);
                    WriteXmlTagInt(rtf, "", "simplePos", 0, false);
                    WriteXmlTagInt(rtf, "", "behindDoc", 0, false);
                    WriteXmlTagInt(rtf, "", "layoutInCell", 0, false);
                    WriteXmlTagInt(rtf, "", "locked", 0, false);
                    WriteXmlTagInt(rtf, "", "allowOverlap", 0, false);
                    WriteXmlText(rtf, ">");
                    // The simplePos element is required even though simplePos="0" above tells
                    // consumers to ignore it.
                    WriteXmlTagInt(rtf, "wp:simplePos", "x", 0, false);
                    WriteXmlTagInt(rtf, "", "y", 0, true);
                    // Both offsets are zero, so the picture sits at the top-left of its column
                    // horizontally and at its paragraph vertically.
                    if (OpenXmlBlock(rtf, "wp:positionH", false))
                    {
                        WriteXmlTagStr(rtf, "", "relativeFrom", "column", false);
                        WriteXmlText(rtf, ">");
                        if (OpenXmlBlock(rtf, "wp:posOffset", true))
                        {
                            WriteXmlText(rtf, "0");
                            CloseXmlBlock(rtf, "wp:posOffset");
                        }
                        CloseXmlBlock(rtf, "wp:positionH");
                    }
                    if (OpenXmlBlock(rtf, "wp:positionV", false))
                    {
                        WriteXmlTagStr(rtf, "", "relativeFrom", "paragraph", false);
                        WriteXmlText(rtf, ">");
                        if (OpenXmlBlock(rtf, "wp:posOffset", true))
                        {
                            WriteXmlText(rtf, "0");
                            CloseXmlBlock(rtf, "wp:posOffset");
                        }
                        CloseXmlBlock(rtf, "wp:positionV");
                    }
                    if (OpenXmlBlock(rtf, "wp:wrapNone", true))
                    {
                        CloseXmlBlock(rtf, "wp:wrapNone");
                    }
                    // The extent is PictWidth and PictHeight scaled by ID_SEARCH_BACK. The a:ext
                    // element further down repeats the same product, so both sizes change
                    // together.
                    WriteXmlTagInt(rtf, "wp:extent", "cx", e.TerFont[pict].PictWidth * ID_SEARCH_BACK, false);
                    WriteXmlTagInt(rtf, "", "cy", e.TerFont[pict].PictHeight * ID_SEARCH_BACK, true);
                    WriteXmlTagInt(rtf, "wp:effectExtent", "l", 0, false);
                    WriteXmlTagInt(rtf, "", "t", 0, false);
                    WriteXmlTagInt(rtf, "", "r", 0, false);
                    WriteXmlTagInt(rtf, "", "b", 0, true);
                    // The picture's index in TerFont doubles as the drawing id. Here the name
                    // falls back to an empty string, while pic:cNvPr below falls back to
                    // PASTE_DESC_PICT.
                    WriteXmlTagInt(rtf, "wp:docPr", "id", pict, false);
                    WriteXmlTagStr(rtf, "", "descr", e.TerFont[pict].LinkFile == null ? "" : e.TerFont[pict].LinkFile, false);
                    WriteXmlTagStr(rtf, "", "name", e.TerFont[pict].PictAlt == null ? "" : e.TerFont[pict].PictAlt, true);
                    if (OpenXmlBlock(rtf, "wp:cNvGraphicFramePr", true))
                    {
                        WriteXmlTagInt(rtf, "a:graphicFrameLocks", "noChangeAspect", 1, false);
                        WriteXmlTagStr(rtf, "", "xmlns:a", "http://schemas.openxmlformats.org/drawingml/2006/main", true);
                        CloseXmlBlock(rtf, "wp:cNvGraphicFramePr");
                    }
                    if (OpenXmlBlock(rtf, "a:graphic", false))
                    {
                        WriteXmlText(rtf, "xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"> ");
                        if (OpenXmlBlock(rtf, "a:graphicData", false))
                        {
                            WriteXmlText(rtf, "uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"> ");
                            if (OpenXmlBlock(rtf, "pic:pic", false))
                            {
                                WriteXmlText(rtf, "xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"> ");
                                if (OpenXmlBlock(rtf, "pic:nvPicPr", true))
                                {
                                    WriteXmlTagInt(rtf, "pic:cNvPr", "id", pict, false);
                                    WriteXmlTagStr(rtf, "", "name", e.TerFont[pict].PictAlt == null ? PASTE_DESC_PICT : e.TerFont[pict].PictAlt, true);
                                    WriteXmlTagInt(rtf, "pic:cNvPicPr", "", 0, true);
                                    CloseXmlBlock(rtf, "pic:nvPicPr");
                                }
                                if (OpenXmlBlock(rtf, "pic:blipFill", true))
                                {
                                    // Picks r:link or r:embed by the same condition that chose
                                    // between WriteXmlPictLink and WriteXmlPictData, so RelId
                                    // names a relationship of the matching kind.
                                    if (e.TerFont[pict].LinkFile != null && e.TerFont[pict].LinkFile.Length > 0 &&
                                        e.TerFont[pict].ObjectType == (int)tc.tagObjectType.objTypePict &&
                                        False(e.TerFlags & (int)tc.tagFileFlags.OverwritePicts))
                                    {
                                        WriteXmlTagStr(rtf, "a:blip", "r:link", RelId, true);
                                    }
                                    else
                                    {
                                        WriteXmlTagStr(rtf, "a:blip", "r:embed", RelId, true);
                                    }
                                    // a:srcRect is written only when at least one side is cropped,
                                    // and it carries only the nonzero sides. Each value is that
                                    // side's crop as a fraction of the original size in units of
                                    // 1/100000: left and right against OrigPictWidth, top and
                                    // bottom against OrigPictHeight.
                                    if (e.TerFont[pict].CropLeft != 0 || e.TerFont[pict].CropRight != 0 ||
                                        e.TerFont[pict].CropTop != 0 || e.TerFont[pict].CropBot != 0)
                                    {
                                        int Val;
                                        int cx = e.TerFont[pict].OrigPictWidth;
                                        int cy = e.TerFont[pict].OrigPictHeight;
                                        WriteXmlTagStr(rtf, "a:srcRect", "", "", false);
                                        if (e.TerFont[pict].CropLeft != 0)
                                        {
                                            // Example: CropLeft 150 with OrigPictWidth 1500 gives
                                            // MulDiv(150, 100000, 1500) = 10000, written as
                                            // l="10000".
                                            Val = MulDiv(e.TerFont[pict].CropLeft, 100000, cx);
                                            WriteXmlTagInt(rtf, "", "l", Val, false);
                                        }
                                        if (e.TerFont[pict].CropTop != 0)
                                        {
                                            Val = MulDiv(e.TerFont[pict].CropTop, 100000, cy);
                                            WriteXmlTagInt(rtf, "", "t", Val, false);
                                        }
                                        if (e.TerFont[pict].CropRight != 0)
                                        {
                                            Val = MulDiv(e.TerFont[pict].CropRight, 100000, cx);
                                            WriteXmlTagInt(rtf, "", "r", Val, false);
                                        }
                                        if (e.TerFont[pict].CropBot != 0)
                                        {
                                            Val = MulDiv(e.TerFont[pict].CropBot, 100000, cy);
                                            WriteXmlTagInt(rtf, "", "b", Val, false);
                                        }
                                        // An empty tag with true closes the a:srcRect element that
                                        // the attributes above were added to.
                                        WriteXmlTagStr(rtf, "", "", "", true);
                                    }
                                    if (OpenXmlBlock(rtf, "a:stretch", true))
                                    {
                                        WriteXmlTagStr(rtf, "a:fillRect", "", "", true);
                                        CloseXmlBlock(rtf, "a:stretch");
                                    }
                                    CloseXmlBlock(rtf, "pic:blipFill");
                                }
                                // Shape properties: transform at offset zero with the same extent
                                // as the anchor, preset rectangle geometry, no fill, and an
                                // outline whose own fill is a:noFill.
                                if (OpenXmlBlock(rtf, "pic:spPr", false))
                                {
                                    WriteXmlTagStr(rtf, "", "bwMode", "auto", false);
                                    WriteXmlText(rtf, ">");
                                    if (OpenXmlBlock(rtf, "a:xfrm", true))
                                    {
                                        WriteXmlTagInt(rtf, "a:off", "x", 0, false);
                                        WriteXmlTagInt(rtf, null, "y", 0, true);
                                        WriteXmlTagInt(rtf, "a:ext", "cx", e.TerFont[pict].PictWidth * ID_SEARCH_BACK, false);
                                        WriteXmlTagInt(rtf, null, "cy", e.TerFont[pict].PictHeight * ID_SEARCH_BACK, true);
                                        CloseXmlBlock(rtf, "a:xfrm");
                                    }
                                    if (OpenXmlBlock(rtf, "a:prstGeom", false))
                                    {
                                        WriteXmlTagStr(rtf, "", "prst", "rect", false);
                                        WriteXmlText(rtf, ">");
                                        WriteXmlTagStr(rtf, "a:avLst", "", "", true);
                                        CloseXmlBlock(rtf, "a:prstGeom");
                                    }
                                    WriteXmlTagStr(rtf, "a:noFill", "", "", true);
                                    if (OpenXmlBlock(rtf, "a:ln", false))
                                    {
                                        WriteXmlTagInt(rtf, "", "w", 9525, false);
                                        WriteXmlText(rtf, ">");
                                        WriteXmlTagStr(rtf, "a:noFill", "", "", true);
                                        WriteXmlTagInt(rtf, "a:miter", "lim", 800000, true);
                                        WriteXmlTagStr(rtf, "a:headEnd", "", "", true);
                                        WriteXmlTagStr(rtf, "a:tailEnd", "", "", true);
                                        CloseXmlBlock(rtf, "a:ln");
                                    }
                                    CloseXmlBlock(rtf, "pic:spPr");
                                }
                                CloseXmlBlock(rtf, "pic:pic");
                            }
                            CloseXmlBlock(rtf, "a:graphicData");
                        }
                        CloseXmlBlock(rtf, "a:graphic");
                    }
                    CloseXmlBlock(rtf, "wp:anchor");
                }
                CloseXmlBlock(rtf, "w:drawing");
            }

            // Reached even when an inner block failed to open; only the data or link step can make
            // this method return false.
            return true;
        }

        /// <summary>
        /// Writes the header or footer held in lines BegLine..EndLine, or a watermark when both are
        /// -1, as its own part word/&lt;name&gt;.xml with its own rels part. The name is "header"
        /// or "footer", the section number and an optional f, r or l suffix. The method then marks
        /// that section slot as saved and registers the part with the caller's buffer.
        /// </summary>
        internal bool WriteXmlHdrFtr(tc.ClsRtfOut rtf, int BegLine, int EndLine)
        {
            int flags, OldBuf;
            string tag;
            int sect = GetSection(BegLine);
            OldBuf = rtf.CurXmlBuf;
            int rec = 0;
            string name = "";
            bool IsNewMaster = false;

            // A watermark has no text lines, so it is treated as a plain HDR header of the
            // section.
            if (BegLine == -1 && EndLine == -1)
            {  // This is a watermark
                IsNewMaster = true;
            }

            if (IsNewMaster)
            {
                flags = (int)tc.tagLFlag.HDR;
            }
            else
            {
                flags = (int)e.text[BegLine].flags;
            }

            // Only the first matching flag counts, in this order. Example: FHDR in section 2 gives
            // "header2f". The watermark always takes the HDR branch and gives "header<sect>".
            if (True(flags & (int)tc.tagLFlag.HDR))
            {
                name = string.Format("header{0}", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.FHDR))
            {
                name = string.Format("header{0}f", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.RHDR))
            {
                name = string.Format("header{0}r", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.LHDR))
            {
                name = string.Format("header{0}l", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.FTR))
            {
                name = string.Format("footer{0}", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.FFTR))
            {
                name = string.Format("footer{0}f", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.RFTR))
            {
                name = string.Format("footer{0}r", sect);
            }
            else if (True(flags & (int)tc.tagLFlag.LFTR))
            {
                name = string.Format("footer{0}l", sect);
            }

            // LFLAG_HDRS covers all header flags; anything else is written as a footer root
            // element.
            if (True(flags & LFLAG_HDRS))
            {
                tag = "w:hdr";
            }
            else
            {
                tag = "w:ftr";
            }

            // A fresh buffer slot is taken at the end of the table for this part. The method does
            // not itself expand the table, unlike WriteXmlNumbering.
            rec = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[rec] = new tc.ClsXmlBuf();
            rtf.XmlBuf[rec].IsOpen = false;
            rtf.XmlBuf[rec].type = True(flags & LFLAG_HDRS) ? (int)tc.tagWordLoc.HDRLEFT : (int)tc.tagWordLoc.FTRLEFT;
            rtf.XmlBuf[rec].HiComp = true;
            rtf.XmlBuf[rec].compress = true;

            string name1 = string.Format("word/{0}.xml", name);
            rtf.XmlBuf[rec].name = name1;
            if (!AllocXmlBuf(rtf, rec, 5000)) return false;
            SwitchXmlBuf(rtf, rec);

            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, tag, false);
            WriteCommonXmlns(rtf);
            WriteXmlText(rtf, ">");

            // The rels part gets the matching name. Example: word/_rels/header2f.xml.rels for
            // word/header2f.xml.
            name1 = string.Format("word/_rels/{0}.xml.rels", name);
            rtf.XmlBuf[rec].RelBuf = NewXmlRelBuf(rtf, name1);
            // Selects the part buffer again so the content that follows goes into the header or
            // footer part rather than the new rels buffer.
            SwitchXmlBuf(rtf, rec);

            if (IsNewMaster)
            {
                OpenXmlBlock(rtf, "w:p", true);
                WriteXmlWatermark(rtf);
                CloseXmlBlock(rtf, "w:p");
            }
            else
            {
                // Writes only the lines strictly between BegLine and EndLine, ending at the full
                // length of line EndLine-1; the two boundary lines are left out.
                WriteXmlRange(rtf, rec, BegLine + 1, 0, EndLine - 1, e.text[EndLine - 1].len, 0, 0);
            }

            CloseXmlBlock(rtf, tag);

            // Marks the same slot chosen by the name test above as written for this section, using
            // the same flag order.
            if (True(flags & (int)tc.tagLFlag.HDR))
            {
                e.TerSect1[sect].hdr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.FHDR))
            {
                e.TerSect1[sect].fhdr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.RHDR))
            {
                e.TerSect1[sect].rhdr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.LHDR))
            {
                e.TerSect1[sect].lhdr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.FTR))
            {
                e.TerSect1[sect].ftr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.FFTR))
            {
                e.TerSect1[sect].fftr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.RFTR))
            {
                e.TerSect1[sect].rftr.saved = true;
            }
            else if (True(flags & (int)tc.tagLFlag.LFTR))
            {
                e.TerSect1[sect].lftr.saved = true;
            }

            // Set relationship, nested inside main doc rels
            if (rtf.XmlBuf[OldBuf].RelBuf > 0)
            {
                // The relationship id is the bare part name, such as "header2f". WriteXmlHdrFtrRef
                // rebuilds the same string from prefix, section and suffix, so the two must follow
                // the same naming. No relationship is added if the caller's buffer has no rels
                // buffer.
                string value = string.Format("{0}.xml", name);
                SwitchXmlBuf(rtf, rtf.XmlBuf[OldBuf].RelBuf);
                if (True(flags & LFLAG_HDRS))
                {
                    AddRelationship(rtf, name, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/header", value);
                }
                else
                {
                    AddRelationship(rtf, name, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/footer", value);
                }
            }

            // Set content type
            name1 = string.Format("/word/{0}.xml", name);
            // The content type is registered whether or not a relationship was added.
            if (True(flags & LFLAG_HDRS))
            {
                AddContentType(rtf, name1, "application/vnd.openxmlformats-officedocument.wordprocessingml.header+xml");
            }
            else
            {
                AddContentType(rtf, name1, "application/vnd.openxmlformats-officedocument.wordprocessingml.footer+xml");
            }

            // Restores the buffer that was current on entry, so the caller continues writing where
            // it left off.
            SwitchXmlBuf(rtf, OldBuf);

            return true;
        }

        /// <summary>
        /// Writes a w:headerReference or w:footerReference whose r:id is prefix, section and suffix
        /// joined. This matches the relationship id that WriteXmlHdrFtr gave the part. Any prefix
        /// other than "header", compared without regard to case, produces a footer reference.
        /// </summary>
        internal bool WriteXmlHdrFtrRef(tc.ClsRtfOut rtf, string type, string prefix, int sect, string suffix)
        {
            if (strcmpi(prefix, "header") == 0)
            {
                WriteXmlTagStr(rtf, "w:headerReference", "w:type", type, false);
            }
            else
            {
                WriteXmlTagStr(rtf, "w:footerReference", "w:type", type, false);
            }

            // Example: prefix "header", sect 2, suffix "f" gives r:id "header2f".
            string value = string.Format("{0}{1}{2}", prefix, sect, suffix);
            WriteXmlTagStr(rtf, "", "r:id", value, true);

            return true;
        }

        /// <summary>
        /// Writes one w:lvl element for list level number level from pLevel. It is used both for
        /// abstract list definitions and for modified levels inside a w:lvlOverride. Always returns
        /// true.
        /// </summary>
        internal bool WriteXmlListLevelProps(tc.ClsRtfOut rtf, int level, ref tc.StrListLevel pLevel)
        {
            if (OpenXmlBlock(rtf, "w:lvl", false))
            {
                WriteXmlTagInt(rtf, "", "w:ilvl", level, false);
                WriteXmlText(rtf, ">");

                WriteXmlTagInt(rtf, "w:start", "w:val", pLevel.start, true);

                // XlateXmlListText converts the level's text into the lvlText form, and
                // XlateXmlNumType converts the number type into a numFmt value.
                string String = XlateXmlListText(rtf, pLevel.text);
                WriteXmlTagStr(rtf, "w:lvlText", "w:val", String, true);

                String = XlateXmlNumType(rtf, pLevel.NumType);
                WriteXmlTagStr(rtf, "w:numFmt", "w:val", String, true);

                // A paragraph style is linked only if ParaStyId is inside 1..TotalSID-1 and refers
                // to a paragraph-type style; index 0 and style ids of other types are skipped.
                if (pLevel.ParaStyId > 0 && pLevel.ParaStyId < e.TotalSID && e.StyleId[pLevel.ParaStyId].type == (int)tc.tagPmType.TPARA)
                {
                    String = MakeXmlStyleId(rtf, pLevel.ParaStyId);
                    WriteXmlTagStr(rtf, "w:pStyle", "w:val", String, true);
                }

                // CharAft selects what follows the number: 0 gives Tab, 1 gives Space, and any
                // other value gives Nothing.
                if (pLevel.CharAft == 0)
                {
                    WriteXmlTagStr(rtf, "w:suff", "w:val", "Tab", true);
                }
                else if (pLevel.CharAft == 1)
                {
                    WriteXmlTagStr(rtf, "w:suff", "w:val", "Space", true);
                }
                else
                {
                    WriteXmlTagStr(rtf, "w:suff", "w:val", "Nothing", true);
                }

                if (True(pLevel.flags & (int)tc.tagLstFlags.LEVELORIG))
                {
                    WriteXmlTagStr(rtf, "w:isLgl", "w:val", "on", true);
                }

                if (True(pLevel.flags & (int)tc.tagLstFlags.LEGACY))
                {
                    WriteXmlTagStr(rtf, "w:legacy", "legacy", "on", true);
                }

                // The level's indents and paragraph flags are copied into a temporary StrPfmt so
                // that WriteXmlParaProps can write them. ParaMask limits the output to the
                // properties it selects, and nothing is written when it is zero.
                if (pLevel.ParaMask != 0)
                {
                    uint mask = (uint)pLevel.ParaMask;
                    tc.StrPfmt pfmt = new tc.StrPfmt();
                    pfmt.LeftIndentTwips = pLevel.LeftIndent;
                    pfmt.RightIndentTwips = pLevel.RightIndent;
                    pfmt.FirstIndentTwips = pLevel.FirstIndent;
                    pfmt.flags = pLevel.ParaFlags;
                    WriteXmlParaProps(rtf, -1, pfmt, mask, false, false, -1, -1, -1, -1);
                }

                // A negative FontId means the level has no run formatting; otherwise CharMask and
                // StyleMask limit which font properties are written.
                if (pLevel.FontId >= 0)
                {
                    int FontId = pLevel.FontId;
                    WriteXmlRunProps(rtf, FontId, e.TerFont[FontId], pLevel.CharMask, pLevel.StyleMask, false);
                }

                CloseXmlBlock(rtf, "w:lvl");
            }
            return true;
        }

        /// <summary>
        /// Writes one footnote or endnote whose reference text begins at BegLine/BegCol. The
        /// returned id goes in pFNoteId or pENoteId, and the other stays -1. Returns false when the
        /// scan finds no note-styled character at all.
        /// </summary>
        internal bool WriteXmlNote(tc.ClsRtfOut rtf, int BegLine, int BegCol, out int pFNoteId, out int pENoteId)
        {
            int i, j, ct, OldBuf;
            ushort[] pCfmt;
            char[] pText;
            bool HasFoot, HasEnd, AllDone = false;

            ct = e.TotalLines;
            OldBuf = rtf.CurXmlBuf;
            // Both ids start at -1, so a caller also sees -1 when a note was found but no text was
            // copied for it.
            pFNoteId = pENoteId = -1;
            int rec = 0;
            int FtStart = -1;
            HasFoot = HasEnd = false;

            int col = BegCol;
            for (i = BegLine; i < ct; i++)
            {
                // Scans from the start position, continuing across lines, through characters whose
                // font has any of the 34816 style bits set. Note text is copied to temporary lines
                // appended after the original ct lines.
                pText = e.text[i].txt;
                pCfmt = OpenCfmt(i);
                // FtStart is reset on each line, so a note that spans lines is copied one line
                // segment at a time.
                FtStart = -1;
                if (i > BegLine)
                {
                    col = 0;
                }

                for (j = col; j < e.text[i].len; j++)
                {
                    int fid = pCfmt[j];

                    // The first note-styled character decides the kind: the 32768 bit makes it an
                    // endnote, and otherwise it is a footnote.
                    if (!HasFoot && !HasEnd && True(e.TerFont[fid].style & 34816))
                    {
                        if (True(e.TerFont[fid].style & 32768))
                        {
                            HasEnd = true;
                        }
                        else
                        {
                            HasFoot = true;
                        }
                    }

                    if (FtStart == -1 && True(e.TerFont[fid].style & 34816))
                    {
                        FtStart = j;
                    }

                    // Once a note has started, the first character without note style ends the
                    // scan. j stays at that character, so the copy after the loop stops at j-1,
                    // the last note character.
                    if (HasFoot || HasEnd)
                    {
                        if (False(e.TerFont[fid].style & 34816))
                        {
                            AllDone = true;
                            break;
                        }
                    }

                    // Character 5 ends a copied segment, and it is included in that segment. The
                    // last appended line gets the HARD flag so the segment is kept as a separate
                    // line, and copying starts again at the next note character.
                    if (FtStart >= 0 && pText[j] == '\x5')
                    {
                        CopyXmlNoteText(rtf, i, FtStart, j);
                        tc.ClsLinePtr line2 = e.text[e.TotalLines - 1];
                        line2.flags |= (ushort)tc.tagTextFlag2.HARD;
                        FtStart = -1;
                    }
                }

                // Copies whatever remains of this line's note. After a full pass j equals the line
                // length, so j-1 is the last character.
                if (FtStart >= 0)
                {
                    CopyXmlNoteText(rtf, i, FtStart, j - 1);
                }

                if (AllDone)
                {
                    break;
                }
            }

            if (!HasFoot && !HasEnd)
            {
                return false;
            }

            FtStart = 0;
            if (e.TotalLines != ct)
            {
                if (HasFoot)
                {
                    rtf.FNoteId++;
                    FtStart = rtf.FNoteId;
                    pFNoteId = FtStart;
                    // The shared footnotes or endnotes buffer is created on first use, and later
                    // notes reuse it. Ids increase by one for each note written.
                    if (rtf.FNoteIdx <= 0)
                    {
                        rtf.FNoteIdx = InitXmlNote(rtf, true);
                    }
                    SwitchXmlBuf(rtf, rtf.FNoteIdx);
                    OpenXmlBlock(rtf, "w:footnote", false);
                    WriteXmlTagInt(rtf, "", "w:id", FtStart, false);
                    WriteXmlText(rtf, ">");
                }
                else
                {
                    rtf.ENoteId++;
                    FtStart = rtf.ENoteId;
                    pENoteId = FtStart;
                    if (rtf.ENoteIdx <= 0)
                    {
                        rtf.ENoteIdx = InitXmlNote(rtf, false);
                    }
                    SwitchXmlBuf(rtf, rtf.ENoteIdx);
                    OpenXmlBlock(rtf, "w:endnote", false);
                    WriteXmlTagInt(rtf, "", "w:id", FtStart, false);
                    WriteXmlText(rtf, ">");
                }

                // FROM_TXT is set only while the copied lines are written and is cleared straight
                // after, so it does not affect later output.
                rtf.XmoFlags |= (int)tc.tagXmoFlag.FROM_TXT;
                // The range ends one character before the end of the last appended line.
                WriteXmlRange(rtf, rtf.CurXmlBuf, ct, 0, e.TotalLines - 1, e.text[e.TotalLines - 1].len - 1, 0, 0);
                tc.ResetUintFlag(ref rtf.XmoFlags, (uint)tc.tagXmoFlag.FROM_TXT);

                CloseXmlBlock(rtf, HasFoot ? "w:footnote" : "w:endnote");

                SwitchXmlBuf(rtf, OldBuf);

                // Removes the temporary lines from index ct onward, returning the document to its
                // original line count.
                rec = MoveLineArrays(ct, e.TotalLines - ct, 'D');
            }

            return true;
        }

        /// <summary>
        /// Builds word/numbering.xml. It first writes abstract definitions for the lists and for
        /// the older bullet and number entries, then w:num instances that point to them. Finally it
        /// registers the part with ParentBuf's rels buffer and adds its content type. Index 0 of
        /// every table is skipped.
        /// </summary>
        internal bool WriteXmlNumbering(tc.ClsRtfOut rtf, int ParentBuf)
        {
            int i, j, OldBuf;
            string sz;

            OldBuf = rtf.CurXmlBuf;
            // Grows the buffer table when it is full, before the new slot is taken.
            if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs) ExpandXmlBufTable(rtf); 

            int rec = rtf.TotalXmlBufs;
            rtf.TotalXmlBufs++;
            rtf.XmlBuf[rec] = new tc.ClsXmlBuf();
            rtf.XmlBuf[rec].IsOpen = false;
            rtf.XmlBuf[rec].type = (int)tc.tagWordLoc.XLISTBULLET;
            rtf.XmlBuf[rec].HiComp = true;
            rtf.XmlBuf[rec].compress = true;
            rtf.XmlBuf[rec].name = "word/numbering.xml";
            if (!AllocXmlBuf(rtf, rec, 5000)) return false;
            SwitchXmlBuf(rtf, rec);

            WriteXmlText(rtf, "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            OpenXmlBlock(rtf, "w:numbering", false);
            WriteCommonXmlns(rtf);
            WriteXmlText(rtf, ">");


            for (i = 1; i < e.TotalLists; i++)
            {
                if (OpenXmlBlock(rtf, "w:abstractNum", false))
                {
                    WriteXmlTagInt(rtf, "", "w:abstractNumId", i, false);
                    WriteXmlText(rtf, ">");

                    // nsid is the list's TmplId written as lowercase hexadecimal.
                    sz = e.list[i].TmplId.ToString("x");
                    WriteXmlTagStr(rtf, "w:nsid", "w:val", sz, true);

                    if (e.list[i].name != null && e.list[i].name.Length > 0)
                    {
                        WriteXmlTagStr(rtf, "w:name", "w:val", e.list[i].name, true);
                    }
                    // A list with zero or one level is written as SingleLevel, and any larger
                    // count as multilevel.
                    WriteXmlTagStr(rtf, "w:multiLevelType", "w:val", e.list[i].LevelCount <= 1 ? "SingleLevel" : "multilevel", true);

                    for (j = 0; j < e.list[i].LevelCount; j++)
                    {
                        WriteXmlListLevelProps(rtf, j, ref e.list[i].level[j]);
                    }

                    CloseXmlBlock(rtf, "w:abstractNum");
                }
            }

            // Write old bullet lists and numbered lists
            for (i = 1; i < e.TotalBlts; i++)
            {
                // Entries with a nonzero ls are skipped here and in the w:num loop below; only
                // entries with ls zero get a single-level definition of their own.
                if (e.TerBlt[i].ls != 0)
                {
                    continue;
                }

                if (OpenXmlBlock(rtf, "w:abstractNum", false))
                {
                    // Old entries are numbered after the lists, so their ids do not clash with
                    // 1..TotalLists-1. Example: TotalLists 3 and entry 2 give abstractNumId 5.
                    WriteXmlTagInt(rtf, "", "w:abstractNumId", e.TotalLists + i, false);
                    WriteXmlText(rtf, ">");

                    // nsid and name are built from the entry index. Example: entry 10 gives nsid
                    // "abcdefa" and name "TerOld10".
                    sz = "abcdef" + i.ToString("x");
                    WriteXmlTagStr(rtf, "w:nsid", "w:val", sz, true);

                    string name = "TerOld" + i.ToString();
                    WriteXmlTagStr(rtf, "w:name", "w:val", name, true);
                    WriteXmlTagStr(rtf, "w:multiLevelType", "w:val", "SingleLevel", true);

                    if (OpenXmlBlock(rtf, "w:lvl", false))
                    {
                        WriteXmlTagInt(rtf, "", "w:ilvl", 0, false);
                        WriteXmlText(rtf, ">");

                        WriteXmlTagInt(rtf, "w:start", "w:val", e.TerBlt[i].start, true);

                        // Bullet text is BefText (if any), then the bullet character, then AftChar
                        // when it is nonzero.
                        if (e.TerBlt[i].IsBullet)
                        {
                            sz = "";
                            if (e.TerBlt[i].BefText != null)
                            {
                                sz += e.TerBlt[i].BefText;
                            }
                            sz += e.TerBlt[i].BulletChar;
                            if (e.TerBlt[i].AftChar != 0)
                            {
                                sz += e.TerBlt[i].AftChar;
                            }
                            WriteXmlTagStr(rtf, "w:lvlText", "w:val", sz, true);
                            WriteXmlTagStr(rtf, "w:numFmt", "w:val", "bullet", true);
                        }
                        else
                        {
                            // Number text uses the level placeholder "%1". Example: no BefText and
                            // AftChar '.' gives "%1.".
                            sz = "";
                            if (e.TerBlt[i].BefText != null)
                            {
                                sz += e.TerBlt[i].BefText;
                            }
                            sz += "%1";
                            if (e.TerBlt[i].AftChar != 0)
                            {
                                sz += e.TerBlt[i].AftChar;
                            }
                            WriteXmlTagStr(rtf, "w:lvlText", "w:val", sz, true);

                            // Any NumberType other than the four letter and roman types is written
                            // as decimal.
                            if (e.TerBlt[i].NumberType == (int)tc.tagNumType.NT_UPPERALPH)
                            {
                                sz = "upperLetter";
                            }
                            else if (e.TerBlt[i].NumberType == (int)tc.tagNumType.NT_LOWERALPH)
                            {
                                sz = "lowerLetter";
                            }
                            else if (e.TerBlt[i].NumberType == (int)tc.tagNumType.NT_UPPERROMAN)
                            {
                                sz = "upperRoman";
                            }
                            else if (e.TerBlt[i].NumberType == (int)tc.tagNumType.NT_LOWERROMAN)
                            {
                                sz = "lowerRoman";
                            }
                            else
                            {
                                sz = "decimal";
                            }

                            WriteXmlTagStr(rtf, "w:numFmt", "w:val", sz, true);
                        }

                        CloseXmlBlock(rtf, "w:lvl");
                    }

                    CloseXmlBlock(rtf, "w:abstractNum");
                }
            }

            // Each list override becomes a w:num with the same index as its numId, pointing at
            // abstract list ListIdx.
            for (i = 1; i < e.TotalListOr; i++)
            {
                if (OpenXmlBlock(rtf, "w:num", false))
                {
                    WriteXmlTagInt(rtf, "", "w:numId", i, false);
                    WriteXmlText(rtf, ">");
                    WriteXmlTagInt(rtf, "w:abstractNumId", "w:val", e.ListOr[i].ListIdx, true);

                    for (j = 0; j < e.ListOr[i].LevelCount; j++)
                    {
                        // A w:lvlOverride is written for every level, and it stays empty when
                        // neither SETSTART nor MODIFIED is set.
                        if (OpenXmlBlock(rtf, "w:lvlOverride", false))
                        {
                            WriteXmlTagInt(rtf, "", "w:ilvl", j, false);
                            WriteXmlText(rtf, ">");

                            if (True(e.ListOr[i].level[j].flags & (int)tc.tagLstFlags.SETSTART))
                            {
                                WriteXmlTagInt(rtf, "w:startOverride", "w:val", e.ListOr[i].level[j].start, true);
                            }

                            // A modified level is written out in full through the same routine
                            // that the abstract definitions use.
                            if (True(e.ListOr[i].level[j].flags & (int)tc.tagLstFlags.MODIFIED))
                            {
                                WriteXmlListLevelProps(rtf, j, ref e.ListOr[i].level[j]);
                            }

                            CloseXmlBlock(rtf, "w:lvlOverride");
                        }
                    }

                    CloseXmlBlock(rtf, "w:num");
                }
            }

            for (i = 1; i < e.TotalBlts; i++)
            {
                if (e.TerBlt[i].ls != 0)
                {
                    continue;
                }

                if (OpenXmlBlock(rtf, "w:num", false))
                {
                    // Old entries take numIds after the overrides and point to the abstract ids
                    // given above. Example: TotalListOr 4, TotalLists 3 and entry 2 give numId 6
                    // and abstractNumId 5.
                    WriteXmlTagInt(rtf, "", "w:numId", i + e.TotalListOr, false);
                    WriteXmlText(rtf, ">");
                    WriteXmlTagInt(rtf, "w:abstractNumId", "w:val", i + e.TotalLists, true);
                    CloseXmlBlock(rtf, "w:num");
                }
            }

            CloseXmlBlock(rtf, "w:numbering");

            if (rtf.XmlBuf[ParentBuf].RelBuf > 0)
            {
                // The relationship id is "rId" followed by the index of the numbering buffer.
                string id = string.Format("rId{0}", rec);
                SwitchXmlBuf(rtf, rtf.XmlBuf[ParentBuf].RelBuf);
                AddRelationship(rtf, id, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/numbering", "numbering.xml");
            }
            // The content type is added even when ParentBuf has no rels buffer, and the buffer
            // that was current on entry is restored afterwards.
            AddContentType(rtf, "/word/numbering.xml", "application/vnd.openxmlformats-officedocument.wordprocessingml.numbering+xml");
            SwitchXmlBuf(rtf, OldBuf);

            return true;
        }

        /// <summary>
        /// Sends an object to its writer. OLE and VB objects go to WriteXmlOleObject, and a picture
        /// not tied to a frame goes to WriteXmlPict. Anything else is written as a shape for its
        /// frame ParaFID.
        /// </summary>
        internal bool WriteXmlObject(tc.ClsRtfOut rtf, int pict)
        {
            if (e.TerFont[pict].ObjectType == (int)tc.tagObjectType.objTypeOle ||
                e.TerFont[pict].ObjectType == (int)tc.tagObjectType.objTypeVb)
            {
                return WriteXmlOleObject(rtf, pict);
            }
            else if (e.TerFont[pict].ParaFID == 0)
            {
                return WriteXmlPict(rtf, pict);
            }

            int fr = e.TerFont[pict].ParaFID;
            int line = e.ParaFrame[fr].FirstLine;
            // Only text boxes and object-wrap frames pass a starting text line to WriteXmlShape;
            // other frames get line -1.
            if (e.ParaFrame[fr].ShapeType == (int)tc.MsoShapeType.msoTextBox ||
                True(e.ParaFrame[fr].flags & (int)tc.tagFormatFlag.OBJWRAP))
            {
                // When FirstLine is valid and really belongs to the frame, the loop steps back to
                // the earliest line in the unbroken run of lines with that frame id.
                if (line >= 0 && line < e.TotalLines && e.text[line].fid == fr)
                {
                    for (; line > 0; line--)
                    {
                        if (e.text[line - 1].fid != fr)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Otherwise the method searches from the top of the document for the first
                    // line that belongs to the frame.
                    for (line = 0; line < e.TotalLines; line++)
                    {
                        if (e.text[line].fid == fr)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                line = -1;
            }

            WriteXmlShape(rtf, line, fr);

            return true;
        }

        /// <summary>
        /// Writes the run properties of the font that applied before a tracked format change. The
        /// original font is FmtOrigFont of FontId.
        /// </summary>
        internal bool WriteXmlOldTrackFmt(tc.ClsRtfOut rtf, int FontId)
        {
            int OldId, mask, style;
            OldId = e.TerFont[FontId].FmtOrigFont;
            tc.StrFont newFont = e.TerFont[FontId];
            tc.StrFont oldFont = e.TerFont[OldId];
            mask = style = 0;

            // The mask holds only the properties that differ between the original and the current
            // font, for example CHAR_SIZE alone when only TwipsSize changed.
            if (strcmpi(oldFont.TypeFace, newFont.TypeFace) != 0) mask |= (int)tc.tagFontMask.CHAR_FONT;
            if (oldFont.TwipsSize != newFont.TwipsSize) mask |= (int)tc.tagFontMask.CHAR_SIZE;
            if (oldFont.expand != newFont.expand) mask |= (int)tc.tagFontMask.EXPANDED;
            if (!IsSameColor(oldFont.TextColor, newFont.TextColor)) mask |= (int)tc.tagFontMask.COLOR;
            if (!IsSameColor(oldFont.TextBkColor, newFont.TextBkColor)) mask |= (int)tc.tagFontMask.HILITE;
            if (oldFont.offset != newFont.offset) mask |= (int)tc.tagFontMask.RVOFFSET;
            if (oldFont.ScaleX != newFont.ScaleX) mask |= (int)tc.tagFontMask.SCALING;
            if (oldFont.AuxId != newFont.AuxId) mask |= (int)tc.tagFontMask.ANIMATION;
            if (oldFont.rtlch != newFont.rtlch) mask |= (int)tc.tagFontMask.COMPLEX_SCRIPT;

            // The whole original style word is passed, not only the style bits that differ.
            style = oldFont.style;

            // Unlike the list-level call, which passes false, this call passes true as the last
            // argument of WriteXmlRunProps.
            return WriteXmlRunProps(rtf, OldId, e.TerFont[OldId], mask, style, true);
        }

        internal bool WriteXmlOleData(tc.ClsRtfOut rtf, int obj, string RelId)
        {
            return true;
        }

        internal bool WriteXmlOleLink(tc.ClsRtfOut rtf, int obj, string RelId)
        {
            return true;
        }

        internal bool WriteXmlOleObject(tc.ClsRtfOut rtf, int pict)
        {
            return true;
        }
    }
}

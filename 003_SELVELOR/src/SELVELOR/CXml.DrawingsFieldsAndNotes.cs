/*
 * Turns WordprocessingML element events into converter state: the element handlers get one call
 * for an element's start (begin true) and one for its end, and match the name through XmlCmp. They
 * share the group stack rtf.group, indexed by rtf.GroupLevel. Bits in XmgFlags and XmgFlags2 on
 * the current group record which enclosing element is open, so a child element is read only in the
 * right context. Closing w:drawing, w:lvl, w:abstractNum or a matched note lowers rtf.GroupLevel
 * again. Drawing data builds up in the group's XmlShape until w:drawing ends, form-field data in
 * rtf.RtfPict until w:ffdata ends, and list data in rtf.RtfList until w:abstractNum ends and it is
 * stored in e.list, while field instruction text is split into a name and code on rtf.
 */
using System;

namespace SELVELOR
{
	internal partial class CXml : SELVELOR.COp
	{
        /// <summary>
        /// Handles one start or end event of an element inside w:drawing and fills
        /// group[gLvl].XmlShape (size, crop, anchor position, wrap, picture id and picture
        /// effects), so that the closing w:drawing can emit it. Every path returns true, and an
        /// element it does not recognise is consumed without effect.
        /// </summary>
        internal bool DoXmlDrawing(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            // Local alias of the inherited e, used below for picture insertion and for the TerFont
            // table.
            FormatEvent e = base.e;
            var group = rtf.group;
            int gLvl = rtf.GroupLevel;

            // The closing w:drawing finishes the shape: a picture is sent only if some child
            // element produced a positive PictId, and a separate shape is created only for an
            // anchored drawing. Both run before GroupLevel is lowered, while rtf.GroupLevel still
            // indexes the drawing's group. The decrement stops at 0, and CheckXmlGroupEnd then
            // gets the 0x02000000 bit and the "drawing" name.
            if ((!begin) && (XmlCmp(ele, EleLen, "w:drawing")))
            {
                if (group[gLvl].XmlShape.pic.PictId > 0)
                    SendXmlPicture(rtf, ref group[gLvl].XmlShape.pic);

                if (!group[gLvl].XmlShape.IsInline)
                    CreateXmlShape(rtf);

                if (rtf.GroupLevel > 0)
                    rtf.GroupLevel--;

                CheckXmlGroupEnd(rtf, 0x02000000, 0, "drawing");

                return true;
            }

            // Bit 2048 (0x800) is the bit DoXmlListDef sets on a w:lvl beyond the list's level
            // count. While it is set on the current group, every drawing child is ignored, but the
            // closing w:drawing above is still handled.
            if ((group[gLvl].XmgFlags & 2048) != 0)
                return true;

            // wp:inline sets IsInline and wp:anchor clears it; its value at the closing w:drawing
            // decides whether CreateXmlShape runs.
            if (XmlCmp(ele, EleLen, "wp:inline"))
            {
                group[gLvl].XmlShape.IsInline = true;
            }
            else if (XmlCmp(ele, EleLen, "wp:extent"))
            {
                // Size is read from wp:extent and again from a:ext, each converting cx and cy
                // through EmuToTwips. Both write the same width and height, so whichever element
                // is read last sets the size, and a missing attribute keeps the earlier value.
                if (begin)
                {
                    string ns;
                    int num;

                    if (XmlAttribQ(rtf, "cx", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.width = EmuToTwips(num);
                    }

                    if (XmlAttribQ(rtf, "cy", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.height = EmuToTwips(num);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:ext"))
            {
                // Same conversion as wp:extent; an a:ext read after wp:extent overwrites its width
                // and height.
                if (begin)
                {
                    string ns;
                    int num;

                    if (XmlAttribQ(rtf, "cx", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.width = EmuToTwips(num);
                    }

                    if (XmlAttribQ(rtf, "cy", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.height = EmuToTwips(num);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:srcRect"))
            {
                // Crop edges from a:srcRect are stored as parsed, with no unit conversion, unlike
                // the size and distance values.
                if (begin)
                {
                    string ns;
                    int num;

                    if (XmlAttribQ(rtf, "l", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.pic.CropLeft = num;
                    }
                    if (XmlAttribQ(rtf, "r", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.pic.CropRight = num;
                    }

                    if (XmlAttribQ(rtf, "t", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.pic.CropTop = num;
                    }

                    if (XmlAttribQ(rtf, "b", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.pic.CropBot = num;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:anchor"))
            {
                // simplePos turns on the x/y placement that wp:simplePos reads later. behindDoc
                // chooses between a flag bit and ZOrder 1, layoutInCell sets one bit, and distL
                // and distR become left and right text distances. Only these five attributes are
                // read.
                if (begin)
                {
                    string ns;
                    int num;

                    group[gLvl].XmlShape.IsInline = false;
                    if (XmlAttribQ(rtf, "simplePos", out ns))
                    {
                        num = ToInt(ns);
                        // SimplePos and the 0x20 | 0x1 bits change only when True accepts the
                        // value; otherwise SimplePos keeps what it held. SimplePos then gates the
                        // wp:simplePos, wp:positionH and wp:positionV branches below. When it is
                        // false, the two position branches clear these same two bits before
                        // setting their own reference.
                        if (True(num))
                        {
                            group[gLvl].XmlShape.SimplePos = !(ToInt(ns) == 0);
                            group[gLvl].XmlShape.flags |= (0x00000020 | 0x00000001);
                        }
                    }
                    // A true behindDoc sets 0x08000000, and any other value gives ZOrder 1
                    // instead; without the attribute neither changes.
                    if (XmlAttribQ(rtf, "behindDoc", out ns))
                    {
                        num = ToInt(ns);
                        if (True(num))
                        {
                            group[gLvl].XmlShape.flags |= 0x08000000;
                        }
                        else
                        {
                            group[gLvl].XmlShape.ZOrder = 1;
                        }
                    }
                    if (XmlAttribQ(rtf, "layoutInCell", out ns))
                    {
                        num = ToInt(ns);
                        if (True(num))
                        {
                            group[gLvl].XmlShape.flags |= 0x01000000;
                        }
                    }
                    // Only the left and right distances are taken, both passed through EmuToTwips
                    // like the extents.
                    if (XmlAttribQ(rtf, "distL", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.DistFromTextLeft = EmuToTwips(num);
                    }
                    if (XmlAttribQ(rtf, "distR", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.DistFromTextRight = EmuToTwips(num);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:simplePos"))
            {
                // x and y are read only after wp:anchor turned SimplePos on; otherwise
                // wp:simplePos is ignored and positionH and positionV decide the placement.
                if (begin && group[gLvl].XmlShape.SimplePos)
                {
                    string ns;
                    int num;

                    if (XmlAttribQ(rtf, "x", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.x = EmuToTwips(num);
                    }

                    if (XmlAttribQ(rtf, "y", out ns))
                    {
                        num = ToInt(ns);
                        group[gLvl].XmlShape.y = EmuToTwips(num);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:positionH"))
            {
                // On start, and only without SimplePos, the three horizontal reference bits are
                // cleared and one is set from relativeFrom: column, character or page, compared
                // case-insensitively. Any other value, such as margin, leaves all three clear.
                // XmgFlags 0x08000000 marks an open positionH for wp:align, and it is set only
                // when relativeFrom is present.
                if (begin && (!group[gLvl].XmlShape.SimplePos))
                {
                    string aStr;

                    if (XmlAttribQ(rtf, "relativeFrom", out aStr))
                    {
                        tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, 0x00000001 | 0x20000000 | 0x40000000);
                        if (strcmpi(aStr, "column") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x40000000;
                        }
                        else if (strcmpi(aStr, "character") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x20000000;
                        }
                        else if (strcmpi(aStr, "page") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000001;
                        }
                        group[gLvl].XmgFlags |= 0x08000000;
                    }
                }
                else
                {
                    // Runs on the end of wp:positionH, and also on its start when SimplePos is on,
                    // so the horizontal marker is cleared when the element closes.
                    tc.ResetUintFlag(ref group[gLvl].XmgFlags, 0x08000000);
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:positionV"))
            {
                // Vertical counterpart of positionH: margin, topMargin, insideMargin and
                // outsideMargin all map to the same 0x40 bit, page to 0x20 and line to 0x10000000.
                // Other values, such as paragraph, leave all three clear. XmgFlags 0x10000000
                // marks an open positionV when relativeFrom is present.
                if (begin && (!group[gLvl].XmlShape.SimplePos))
                {
                    string aStr;

                    if (XmlAttribQ(rtf, "relativeFrom", out aStr))
                    {
                        tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, 0x00000020 | 0x00000040 | 0x10000000);

                        if (strcmpi(aStr, "margin") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000040;
                        }
                        else if (strcmpi(aStr, "topMargin") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000040;
                        }
                        else if (strcmpi(aStr, "insideMargin") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000040;
                        }
                        else if (strcmpi(aStr, "outsideMargin") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000040;
                        }
                        else if (strcmpi(aStr, "page") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x00000020;
                        }
                        else if (strcmpi(aStr, "line") == 0)
                        {
                            group[gLvl].XmlShape.flags |= 0x10000000;
                        }
                        group[gLvl].XmgFlags |= 0x10000000;
                    }
                }
                else
                {
                    // Clears the vertical marker on the element's end, or on its start when
                    // SimplePos is on.
                    tc.ResetUintFlag(ref group[gLvl].XmgFlags, 0x10000000);
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:align"))
            {
                // Alignment reads val with XmlAttrib rather than XmlAttribQ, and tests only the
                // horizontal marker. Inside positionH, center sets 0x8 and right sets 0x4, while
                // left adds nothing. Anywhere else, including positionV, center sets 0x02000000,
                // bottom sets bit 0x10 of flags2, and top adds nothing.
                if (begin)
                {
                    string aStr;

                    if (XmlAttrib(rtf, "val", out aStr))
                    {
                        if (True(group[gLvl].XmgFlags & 0x08000000))
                        {
                            if (strcmpi(aStr, "center") == 0)
                            {
                                group[gLvl].XmlShape.flags |= 0x8;
                            }
                            else if (strcmpi(aStr, "right") == 0)
                            {
                                group[gLvl].XmlShape.flags |= 0x4;
                            }
                        }
                        else
                        {
                            if (strcmpi(aStr, "center") == 0)
                            {
                                group[gLvl].XmlShape.flags |= 0x02000000;
                            }
                            else if (strcmpi(aStr, "bottom") == 0)
                            {
                                group[gLvl].XmlShape.flags2 |= 0x10;
                            }
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:posOffset"))
            {
                // wp:posOffset only marks, while it is open, that an offset element is in
                // progress; this method does not read the offset number itself.
                if (begin)
                {
                    group[gLvl].XmgFlags |= 0x20000000;
                }
                else
                {
                    tc.ResetUintFlag(ref group[gLvl].XmgFlags, 0x20000000);
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:wrapSquare"))
            {
                // Square wrapping reads r:wrapText, falling back to wrapText, and maps bothSides,
                // left, right and largest to WrapSide 0 to 3; an unknown value keeps the previous
                // WrapSide. Bit 0x4000, which wp:wrapNone sets, is cleared, so a later square wrap
                // overrides an earlier no-wrap setting. Without either attribute nothing changes.
                if (begin)
                {
                    string aStr;

                    if (XmlAttribQ(rtf, "r:wrapText", out aStr) || XmlAttribQ(rtf, "wrapText", out aStr))
                    {
                        if (strcmpi(aStr, "bothSides") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 0;
                        }
                        else if (strcmpi(aStr, "left") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 1;
                        }
                        else if (strcmpi(aStr, "right") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 2;
                        }
                        else if (strcmpi(aStr, "largest") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 3;
                        }
                        if (True((group[gLvl].XmlShape.flags & 0x00004000)))
                        {
                            tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, 0x00004000);
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:wrapTight"))
            {
                // Tight wrapping is handled exactly like wp:wrapSquare, with the same WrapSide
                // values and the same clearing of bit 0x4000.
                if (begin)
                {
                    string aStr;

                    if (XmlAttribQ(rtf, "r:wrapText", out aStr) || XmlAttribQ(rtf, "wrapText", out aStr))
                    {
                        if (strcmpi(aStr, "bothSides") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 0;
                        }
                        else if (strcmpi(aStr, "left") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 1;
                        }
                        else if (strcmpi(aStr, "right") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 2;
                        }
                        else if (strcmpi(aStr, "largest") == 0)
                        {
                            group[gLvl].XmlShape.WrapSide = 3;
                        }
                        if (True((group[gLvl].XmlShape.flags & 0x00004000)))
                        {
                            tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, 0x00004000);
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:wrapTopAndBottom"))
            {
                // Top-and-bottom wrap clears the DSEG_CLOSE mask and then sets 0x2000; wp:wrapNone
                // below uses the same mask with 0x4000.
                if (begin)
                {
                    tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, DSEG_CLOSE);
                    group[gLvl].XmlShape.flags |= 0x00002000;
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:wrapNone"))
            {
                if (begin)
                {
                    tc.ResetUintFlag(ref group[gLvl].XmlShape.flags, DSEG_CLOSE);
                    group[gLvl].XmlShape.flags |= 0x00004000;
                }
            }
            else if (XmlCmp(ele, EleLen, "wp:docPr"))
            {
                // When no picture has been loaded yet, a non-empty descr is passed to
                // TerInsertPictureFile as a file name, and a positive result becomes the PictId
                // with ShapeType 75. The relationship-based loading in a:blip runs only while
                // PictId is not positive, so it is skipped after a success here.
                if (begin)
                {
                    string aStr;

                    if ((XmlAttribQ(rtf, "descr", out aStr)) && (group[gLvl].XmlShape.pic.PictId <= 0))
                    {
                        if (aStr.Length > 0)
                        {
                            group[gLvl].XmlShape.pic.PictId = e.TerInsertPictureFile(aStr, false, 0, false);
                            if (group[gLvl].XmlShape.pic.PictId > 0)
                            {
                                group[gLvl].XmlShape.ShapeType = 75;
                            }
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:blip"))
            {
                // The picture source is tried in this order: base64 image text held for an SDT
                // (when XmgFlags2 0x00100000 is set and pSdtText is non-null), then the r:embed
                // relationship in the package, then an external r:link relationship. The SDT route
                // does not check PictId first, while both relationship routes run only if no
                // picture exists yet.
                if (begin)
                {
                    string aStr;
                    bool fromSdt = false;

                    if (True(group[gLvl].XmgFlags2 & 0x00100000) && (group[gLvl].pSdtText != null))
                    {
                        int dataLen;
                        // Failures are absorbed: a null decode result, or an exception from
                        // Image.FromStream, leaves sdtImage null and PictId unchanged.
                        byte[] pSdtData = DecodeBase64(group[gLvl].pSdtText, group[gLvl].SdtTextLen, out dataLen);
                        if (pSdtData != null)
                        {
                            System.Drawing.Image sdtImage = null;
                            try
                            {
                                System.IO.MemoryStream sdtStream = new System.IO.MemoryStream(pSdtData);
                                sdtImage = System.Drawing.Image.FromStream(sdtStream);
                            }
                            catch (Exception)
                            {
                            }
                            if (sdtImage != null)
                            {
                                group[gLvl].XmlShape.pic.PictId = PictFromImage(sdtImage, 0, true, "");
                            }
                        }
                        // Once a positive PictId exists, the decoded bytes become the picture's
                        // data in e.TerFont and PictFile is cleared, so the picture is held by its
                        // bytes rather than by a file name.
                        if (group[gLvl].XmlShape.pic.PictId > 0)
                        {
                            int sdtPictId = group[gLvl].XmlShape.pic.PictId;
                            e.TerFont[sdtPictId].PictData = pSdtData;
                            e.TerFont[sdtPictId].PictFile = null;
                            group[gLvl].XmlShape.ShapeType = 75;
                            // The SDT text is cleared on every group from SdtLevel up to the
                            // current one, so no group in that range can pass the same text to a
                            // later blip. For example, with SdtLevel 3 and gLvl 5, groups 3, 4 and
                            // 5 are cleared.
                            for (int lvl = group[gLvl].SdtLevel; lvl <= gLvl; lvl++)
                            {
                                group[lvl].pSdtText = null;
                                group[lvl].SdtTextLen = 0;
                            }
                            // fromSdt is set only when a picture exists, so a failed SDT decode
                            // still lets the relationship routes try.
                            fromSdt = true;
                        }
                    }

                    if (!fromSdt)
                    {
                        if (XmlAttribQ(rtf, "r:embed", out aStr) && (group[gLvl].XmlShape.pic.PictId <= 0))
                        {
                            // The relationship table is refreshed before a linear,
                            // case-insensitive search for the ResId. found ends equal to
                            // TotalXmlRels when no entry matches, and then nothing is loaded.
                            UpdateXmlRels(rtf);
                            int found = 0;
                            for (; found < rtf.TotalXmlRels; found++)
                            {
                                if (strcmpi(rtf.rels[found].ResId, aStr) == 0)
                                {
                                    break;
                                }
                            }
                            if (found < rtf.TotalXmlRels)
                            {
                                bool inZip;
                                // GetXmlFileData reads the relationship target from the input file
                                // or buffer; a null result or an unreadable image leaves PictId as
                                // it was.
                                byte[] pPictData = GetXmlFileData(rtf.InputType, rtf.file, rtf.XmlBuf, rtf.BufLen, rtf.rels[found].target, out inZip);
                                if (pPictData != null)
                                {
                                    System.Drawing.Image pictImage = null;
                                    try
                                    {
                                        System.IO.MemoryStream pictStream = new System.IO.MemoryStream(pPictData);
                                        pictImage = System.Drawing.Image.FromStream(pictStream);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    if (pictImage != null)
                                    {
                                        group[gLvl].XmlShape.pic.PictId = PictFromImage(pictImage, 0, true, "");
                                    }
                                }
                                // As in the SDT route, the package bytes are kept on the TerFont
                                // entry and the file name is cleared.
                                if (group[gLvl].XmlShape.pic.PictId > 0)
                                {
                                    int pictId = group[gLvl].XmlShape.pic.PictId;
                                    e.TerFont[pictId].PictData = pPictData;
                                    e.TerFont[pictId].PictFile = null;
                                    group[gLvl].XmlShape.ShapeType = 75;
                                }
                            }

                        }
                        else if (XmlAttribQ(rtf, "r:link", out aStr) && (group[gLvl].XmlShape.pic.PictId <= 0))
                        {
                            // A linked picture is used only if its relationship is marked
                            // external. Its target goes to TerInsertPictureFile, and unlike the
                            // embedded route no bytes are copied into TerFont here.
                            UpdateXmlRels(rtf);
                            int found = 0;
                            for (; found < rtf.TotalXmlRels; found++)
                            {
                                if (strcmpi(rtf.rels[found].ResId, aStr) == 0)
                                {
                                    break;
                                }
                            }
                            if ((found < rtf.TotalXmlRels) && (rtf.rels[found].external))
                            {

                                group[gLvl].XmlShape.pic.PictId = e.TerInsertPictureFile(rtf.rels[found].target, false, 0, false);
                                if (group[gLvl].XmlShape.pic.PictId > 0)
                                {
                                    group[gLvl].XmlShape.ShapeType = 75;
                                }
                            }

                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:lum"))
            {
                // Brightness and contrast apply only to a picture that already exists, so a:lum
                // must follow the a:blip or docPr that set PictId. A trailing 'f' is dropped
                // before parsing, so "20000f" is read as 20000, and a missing attribute keeps its
                // default 0x4CCD or 0x597A. Nothing is applied unless at least one attribute was
                // present, and a watermark picture also sets e.WmWashed.
                if (begin)
                {
                    if (group[gLvl].XmlShape.pic.PictId > 0)
                    {
                        string aStr;
                        int len;
                        int brightness = 0x4CCD;
                        int contrast = 0x597A;
                        bool found = false;
                        if (XmlAttribQ(rtf, "bright", out aStr))
                        {
                            len = aStr.Length;
                            if ((len > 0) && (aStr[len - 1] == 'f'))
                            {
                                aStr = aStr.Substring(0, len - 1);
                            }
                            brightness = ToInt(aStr);
                            found = true;
                        }
                        if (XmlAttribQ(rtf, "contrast", out aStr))
                        {
                            len = aStr.Length;
                            if ((len > 0) && (aStr[len - 1] == 'f'))
                            {
                                aStr = aStr.Substring(0, len - 1);
                            }
                            contrast = ToInt(aStr);
                            found = true;
                        }

                        if (found)
                        {
                            ApplyPictureBrightnessContrast(group[gLvl].XmlShape.pic.PictId, brightness, contrast);
                            if (group[gLvl].XmlShape.IsWatermark)
                                e.WmWashed = true;
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:clrFrom"))
            {
                // a:clrFrom sets its XmgFlags2 context bit only while a picture exists. On its
                // end, or on a start with no picture, the bit is cleared; a:srgbClr below reads
                // it.
                if (begin && (group[gLvl].XmlShape.pic.PictId > 0))
                {
                    group[gLvl].XmgFlags2 |= 0x04000000;
                }
                else
                {
                    tc.ResetUintFlag(ref group[gLvl].XmgFlags2, 0x04000000);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:clrTo"))
            {
                // Same marking as a:clrFrom, with bit 0x08000000, which a:alpha reads.
                if (begin && (group[gLvl].XmlShape.pic.PictId > 0))
                {
                    group[gLvl].XmgFlags2 |= 0x08000000;
                }
                else
                {
                    tc.ResetUintFlag(ref group[gLvl].XmgFlags2, 0x08000000);
                }
            }
            else if (XmlCmp(ele, EleLen, "a:srgbClr"))
            {
                // Inside a:clrFrom, the colour value becomes the picture's transparent colour,
                // with tc.CLR_WHITE given to GetXmlHexColor as the fallback. An a:srgbClr anywhere
                // else is ignored here.
                if (begin)
                {
                    string aStr;

                    if (group[gLvl].XmlShape.pic.PictId > 0)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x04000000) && XmlAttribQ(rtf, "val", out aStr))
                        {
                            int pictId = group[gLvl].XmlShape.pic.PictId;
                            e.TerFont[pictId].PictXparentColor = GetXmlHexColor(rtf, aStr, tc.CLR_WHITE);
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "a:alpha"))
            {
                // Inside a:clrTo, an alpha value below 50 makes the picture transparent: val "0"
                // sets PictXparent and val "100000" does not. An alpha outside a:clrTo is ignored.
                if (begin)
                {
                    string aStr;

                    if (group[gLvl].XmlShape.pic.PictId > 0)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x08000000) && XmlAttribQ(rtf, "val", out aStr))
                        {
                            int pictId = group[gLvl].XmlShape.pic.PictId;
                            if (ToInt(aStr) < 50)
                            {
                                e.TerFont[pictId].PictXparent = true;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Shorthand for DoXmlFieldInst2 without the FixXmlFieldInst step.
        /// </summary>
        internal bool DoXmlFieldInst(tc.ClsRtf rtf, string str)
        {
            return DoXmlFieldInst2(rtf, str, false);
        }

        /// <summary>
        /// Records one piece of field instruction text, used only for the outermost field
        /// (FieldCount 1) and only before the field result. The first piece picks a field kind from
        /// its leading word and stores the rest as rtf.FieldCode. Once FieldId is non-zero, later
        /// pieces are appended to FieldCode unchanged. Always returns true.
        /// </summary>
        internal bool DoXmlFieldInst2(tc.ClsRtf rtf, string str, bool FixIt)
        {
#pragma warning disable 0219
            var group = rtf.group;
            int gLvl = rtf.GroupLevel;
#pragma warning restore 0219

            if ((rtf.FieldCount == 1) && (!rtf.InFieldResult))
            {
                // Marks that instruction text was seen for this field, even when the name is
                // ignored below.
                rtf.FieldInstTextFound = true;
                var FieldCode = "";

                // Handles an instruction split over several text pieces. For example, "PAGEREF
                // _Toc1 \h" first sets FieldId 16 and FieldCode "_Toc1 \h", and a later " \*
                // MERGEFORMAT" makes FieldCode "_Toc1 \h \* MERGEFORMAT". A field whose name is
                // ignored keeps FieldId 0, so each later piece is parsed again as if it began a
                // new field name.
                if (rtf.FieldId != 0)
                {
                    FieldCode = "";
                    if (rtf.FieldCode != null)
                    {
                        FieldCode = rtf.FieldCode;
                        rtf.FieldCode = null;
                    }
                    FieldCode += str;
                    rtf.FieldCode = FieldCode;
                }
                else
                {
                    rtf.FieldCode = null;
                    // aFieldCode keeps the untouched text, name and leading spaces included, for
                    // the generic case at the end.
                    var aFieldCode = str;

                    string bStr = str;
                    int bLen = bStr.Length;
                    // Only space characters are skipped; a leading tab stays part of the name.
                    int i = 0;
                    for (; i < bLen; i++)
                    {
                        if (bStr[i] != ' ')
                            break;
                    }
                    str = bStr.Substring(i);

                    bStr = str;
                    bLen = bStr.Length;
                    // The name runs up to the first space, and the code is everything after that
                    // single space. For "  TOC \o "1-3" \h", FieldName is "TOC" and FieldCode is
                    // "\o "1-3" \h". With no space, or a space as the last character, FieldCode is
                    // empty.
                    for (i = 0; i < bLen; i++)
                    {
                        if (bStr[i] == ' ')
                            break;
                    }
                    string FieldName = bStr.Substring(0, i);
                    if (i + 1 < bLen)
                    {
                        FieldCode = bStr.Substring(i + 1);
                    }
                    else
                    {
                        FieldCode = "";
                    }

                    // Known names, compared case-insensitively, get a FieldId and keep only the
                    // arguments in FieldCode. TOC counts as known only outside HtmlMode; in
                    // HtmlMode it reaches the generic branch with FieldId 6. SYMBOL sets nothing,
                    // leaving FieldId 0 and FieldCode null.
                    if (((strcmpi(FieldName, "TOC") == 0) && (!e.HtmlMode)) || (strcmpi(FieldName, "PAGE") == 0) ||
                        (strcmpi(FieldName, "NUMPAGES") == 0) || (strcmpi(FieldName, "SECTIONPAGES") == 0) ||
                        (strcmpi(FieldName, "TC") == 0) || (strcmpi(FieldName, "XE") == 0) || (strcmpi(FieldName, "TIME") == 0) ||
                        (strcmpi(FieldName, "DATE") == 0) || (strcmpi(FieldName, "PRINTDATE") == 0) ||
                        (strcmpi(FieldName, "LISTNUM") == 0) || (strcmpi(FieldName, "PAGEREF") == 0) || (strcmpi(FieldName, "REF") == 0) ||
                        (strcmpi(FieldName, "AUTONUMLGL") == 0) || (strcmpi(FieldName, "HYPERLINK") == 0))
                    {
                        rtf.FieldCode = FieldCode;
                        // TIME and DATE share FieldId 8; every other name in the condition above
                        // gets its own value.
                        if (strcmpi(FieldName, "TOC") == 0)
                        {
                            rtf.FieldId = 9;
                        }
                        else if (strcmpi(FieldName, "LISTNUM") == 0)
                        {
                            rtf.FieldId = 11;
                        }
                        else if (strcmpi(FieldName, "AUTONUMLGL") == 0)
                        {
                            rtf.FieldId = 12;
                        }
                        else if (strcmpi(FieldName, "HYPERLINK") == 0)
                        {
                            rtf.FieldId = 14;
                        }
                        else if (strcmpi(FieldName, "PAGEREF") == 0)
                        {
                            rtf.FieldId = 16;
                        }
                        else if (strcmpi(FieldName, "REF") == 0)
                        {
                            rtf.FieldId = 19;
                        }
                        else if (strcmpi(FieldName, "TIME") == 0)
                        {
                            rtf.FieldId = 8;
                        }
                        else if (strcmpi(FieldName, "DATE") == 0)
                        {
                            rtf.FieldId = 8;
                        }
                        else if (strcmpi(FieldName, "PRINTDATE") == 0)
                        {
                            rtf.FieldId = 10;
                        }
                        else if (strcmpi(FieldName, "PAGE") == 0)
                        {
                            rtf.FieldId = 1;
                        }
                        else if (strcmpi(FieldName, "NUMPAGES") == 0)
                        {
                            rtf.FieldId = 5;
                        }
                        else if (strcmpi(FieldName, "SECTIONPAGES") == 0)
                        {
                            rtf.FieldId = 17;
                        }
                        else if (strcmpi(FieldName, "TC") == 0)
                        {
                            rtf.FieldId = 13;
                        }
                        else if (strcmpi(FieldName, "XE") == 0)
                        {
                            rtf.FieldId = 15;
                        }
                    }
                    else if (strcmpi(FieldName, "SYMBOL") == 0)
                    {
                    }
                    else if (strcmpi(FieldName, "INCLUDEPICTURE") == 0)
                    {
                        // INCLUDEPICTURE sets no FieldId. Its arguments go through StripSlashes
                        // into FieldName, which is reused to hold the picture reference, and the
                        // picture is read at once through ReadRtfLinkedPicture.
                        StripSlashes(FieldCode, out FieldName);
                        ReadRtfLinkedPicture(rtf, FieldName);
                    }
                    else
                    {
                        // Names of fields that are left alone. Each entry ends with a comma, so
                        // the search below appends a comma to FieldName; COMPARE and IF appear
                        // twice, which does not change the result.
                        string ignoreThese = "CREATEDATE,EDITTIME,SAVEDATE,COMPARE,DOCVARIABLE,GOTOBUTTON,IF,MACROBUTTON,PRINT,";
                        ignoreThese = ignoreThese + "AUTHOR,COMMENTS,DOCPROPERTY,FILENAME,FILESIZE,INFO,KEYWORDS,LASTSAVEDBY,NUMCHARS,NUMWORDS,SUBJECT,";
                        ignoreThese = ignoreThese + "TEMPLATE,TITLE,ADVANCE,EQ,INDEX,RD,TA,TOA,AUTOTEXT,AUTOTEXTLIST,INCLUDETEXT,LINK,NOTEREF,QUOTE,STYLEREF,";
                        ignoreThese = ignoreThese + "ADDRESSBLOCK,ASK,COMPARE,DATABASE,FILLIN,GREETINGLINE,IF,MERGEREC,MERGESEQ,NEXT,NEXTIF,SET,SKIPIF,";
                        ignoreThese = ignoreThese + "AUTONUM,AUTONUMOUT,BARCODE,REVNUM,SECTION,SEQ,USERADDRESS,USERINITIALS,USERNAME,";

                        bStr = FieldName;
                        bStr = bStr + ",";

                        // The lookup is a case-sensitive substring search. A lowercase name is not
                        // found and becomes a generic field, and a name that ends a listed one,
                        // such as TEXT within AUTOTEXT, counts as listed. Unlisted names get
                        // FieldId 6, with the full original text, name included, as FieldCode.
                        if ((ignoreThese.IndexOf(bStr) < 0))
                        {
                            rtf.FieldId = 6;
                            rtf.FieldCode = aFieldCode;
                        }
                    }
                }

                // When FixIt is true, FixXmlFieldInst runs after the field state is updated, and
                // only for text accepted by the outer test.
                if (FixIt)
                {
                    FixXmlFieldInst(rtf);
                }
            }

            return true;
        }

        /// <summary>
        /// Handles elements while a footnote or endnote part is scanned for the note whose id
        /// matches group[gLvl].NoteId. Nothing happens while bit 2048 is set. Inside the matching
        /// note, run and paragraph properties go to the character and paragraph formatters. The
        /// matching note's start pushes a group copy and its end pops it. Returns true except where
        /// a formatter returns its own result.
        /// </summary>
        internal bool DoXmlFNote(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            var group = rtf.group;
            int gLvl = rtf.GroupLevel;

            if ((group[gLvl].XmgFlags & 2048) == 0)
            {
                if (True(group[gLvl].InFNoteId))
                {
                    // Bits 4 and 8 mark an open w:rPr or w:pPr. While one is set, every element
                    // goes to a formatter, with bit 4 checked first, and the note start and end
                    // test below is not reached.
                    if (True(group[gLvl].XmgFlags & 4))
                    {
                        return DoXmlCharFmt(rtf, begin, ele, EleLen);
                    }
                    else if (True(group[gLvl].XmgFlags & 8))
                    {
                        return DoXmlParaFmt(rtf, begin, ele, EleLen);
                    }
                    else if (XmlCmp(ele, EleLen, "w:rPr"))
                    {
                        // Run properties start from a fresh state through InitXmlRunProps before
                        // bit 4 routes the following elements.
                        if (begin)
                        {
                            InitXmlRunProps(rtf);
                            group[gLvl].XmgFlags |= 4;
                        }
                    }
                    else if (XmlCmp(ele, EleLen, "w:pPr"))
                    {
                        if (begin)
                        {
                            group[gLvl].XmgFlags |= 8;
                        }
                    }
                }

                if ((XmlCmp(ele, EleLen, "w:footnote")) ||
                    (XmlCmp(ele, EleLen, "w:endnote")))
                {
                    if (begin)
                    {
                        string aStr;

                        // Only a note whose id equals NoteId, compared case-insensitively, is
                        // entered. A copy of the current group is pushed when the stack has room
                        // below MAX_RTF_GROUPS; without room, InFNoteId is set on the current
                        // group instead.
                        if (XmlAttrib(rtf, "id", out aStr))
                        {
                            if (strcmpi(group[gLvl].NoteId, aStr) == 0)
                            {
                                if ((rtf.GroupLevel + 1) < MAX_RTF_GROUPS)
                                {
                                    rtf.GroupLevel++;
                                    rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                                    gLvl = rtf.GroupLevel;
                                }
                                group[gLvl].InFNoteId = true;
                            }
                        }
                    }
                    else
                    {
                        // A note end lowers the level only if the current group is inside the
                        // matched note; the ends of other notes change nothing.
                        if (group[gLvl].InFNoteId)
                        {
                            if (rtf.GroupLevel > 0)
                                rtf.GroupLevel--;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Collects form-field properties from the children of w:ffdata into rtf.RtfPict and its
        /// form member, then passes them to ReadRtfFormField2 when w:ffdata closes. Property
        /// elements are read only while XmgFlags2 bit 0x00020000 is set and bit 2048 is clear.
        /// Always returns true.
        /// </summary>
        internal bool DoXmlFormField(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            var group = rtf.group;
            int gLvl = rtf.GroupLevel;
            // pict is the form record of rtf.RtfPict; FormId is set on rtf.RtfPict itself.
            var pict = rtf.RtfPict.form;

            // At the w:ffdata end, the field's group is the parent level, clamped at 0: gLvl 4
            // gives 3, and gLvl 0 gives 0. The form field is then built from the collected data,
            // and the ffdata bit is cleared so later elements are no longer read as form
            // properties.
            if ((!begin) && (XmlCmp(ele, EleLen, "w:ffdata")))
            {
                group[gLvl].FieldGroup = gLvl - 1;
                if (group[gLvl].FieldGroup < 0)
                    group[gLvl].FieldGroup = 0;
                ReadRtfFormField2(rtf, ref rtf.RtfPict);
                tc.ResetUintFlag(ref group[gLvl].XmgFlags2, 0x00020000);
                return true;
            }

            if ((group[gLvl].XmgFlags & 2048) == 0)
            {
                // The kind element sets FormId: text input 2, check box 3, drop-down 4, with a
                // control class name for the last two.
                if (XmlCmp(ele, EleLen, "w:textInput"))
                {
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            rtf.RtfPict.FormId = 2;
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:checkBox"))
                {
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            rtf.RtfPict.FormId = 3;
                            pict.CtlClass = "CheckBox";
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:ddList"))
                {
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            rtf.RtfPict.FormId = 4;                                               // dropdown form field
                            pict.CtlClass = "ComboBox";
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:result"))
                {
                    // w:result gives the current numeric value, read with ToInt.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                pict.InitNum = ToInt(aStr);
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:listEntry"))
                {
                    // Drop-down entries are joined with '|' in document order: entries "Red" and
                    // "Blue" give "Red|Blue".
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                if (pict.ListItems == null)
                                    pict.ListItems = "";
                                if (pict.ListItems.Length > 0)
                                    pict.ListItems = pict.ListItems + "|";
                                pict.ListItems = pict.ListItems + aStr;
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:default"))
                {
                    // The default is kept as text only when FormId is already 2, so this relies on
                    // w:textInput coming before w:default. Otherwise, as for check boxes and
                    // drop-downs, it is read as a number.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                if (rtf.RtfPict.FormId == 2)
                                {
                                    pict.InitText = aStr;
                                }
                                else
                                {
                                    pict.InitNum = ToInt(aStr);
                                }
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:maxLength"))
                {
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            // Maximum text length, read with ToInt.
                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                pict.MaxLen = ToInt(aStr);
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:name"))
                {
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                pict.name = aStr;
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:checked"))
                {
                    // w:checked sets InitNum to 1 or 0 from XmlAttribVal. Whichever of w:checked,
                    // w:default or w:result comes last decides InitNum.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            if (XmlAttribVal(rtf))
                            {
                                pict.InitNum = 1;
                            }
                            else
                            {
                                pict.InitNum = 0;
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:sizeAuto"))
                {
                    // An automatic size gives CheckBoxType 0, and an explicit size gives 1.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            if (XmlAttribVal(rtf))
                            {
                                pict.CheckBoxType = 0;
                            }
                            else
                            {
                                pict.CheckBoxType = 1;
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:size"))
                {
                    // The size value is multiplied by 20 before it is stored: val "10" gives
                    // CheckBoxSize 200.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            string aStr;

                            if (XmlAttribQ(rtf, "w:val", out aStr))
                            {
                                pict.CheckBoxSize = ToInt(aStr);
                                pict.CheckBoxSize *= 20;
                            }
                        }
                    }
                }
                else if (XmlCmp(ele, EleLen, "w:enabled"))
                {
                    // Enabled maps inversely to IsProtected: an enabled field is not protected.
                    if (begin)
                    {
                        if (True(group[gLvl].XmgFlags2 & 0x00020000))
                        {
                            if (XmlAttribVal(rtf))
                            {
                                pict.IsProtected = false;
                            }
                            else
                            {
                                pict.IsProtected = true;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one abstract list definition across many calls. Each call works on a copy of
        /// rtf.RtfList and writes it back at the end, so changes survive only through that
        /// write-back. Elements inside a w:lvl go to DoXmlListLevel, and when w:abstractNum closes
        /// the list is stored in a free e.list slot. Returns false only when GetListSlot finds no
        /// slot.
        /// </summary>
        internal bool DoXmlListDef(tc.ClsRtf rtf, bool begin, string ele, int EleLen)
        {
            string aStr;
            var group = rtf.group;
            int gLvl = rtf.GroupLevel;
            var list = rtf.RtfList.Copy();

            // A null name becomes an empty string, and a separate copy of list is stored. When no
            // slot is free, false is returned before GroupLevel is lowered. Neither early return
            // writes list back into rtf.RtfList.
            if ((!begin) && (XmlCmp(ele, EleLen, "w:abstractNum")))
            {
                if (list.name == null)
                {
                    list.name = "";
                }
                int idx = GetListSlot();
                if (idx < 0)
                {
                    return false;
                }
                e.list[idx] = list.Copy();
                if (rtf.GroupLevel > 0)
                    rtf.GroupLevel--;

                CheckXmlGroupEnd(rtf, 0x00004000, 0, "abstractNum");

                return true;
            }

            // While bit 0x00010000 is set on the group, every element, whatever its name, goes to
            // DoXmlListLevel and the branches below are skipped.
            if (True(group[gLvl].XmgFlags & 0x00010000))
            {
                return DoXmlListLevel(rtf, begin, ele, EleLen);
            }

            if (XmlCmp(ele, EleLen, "w:name"))
            {
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out aStr))
                    {
                        list.name = aStr;
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:multiLevelType"))
            {
                // SingleLevel gives one level and any other type nine; the array has LevelCount +
                // 1 initialised entries, so hybridMultilevel gives 9 levels and 10 entries. A
                // repeated w:multiLevelType replaces the array and any levels already read.
                if (begin)
                {
                    if (XmlAttrib(rtf, "val", out aStr))
                    {
                        if (strcmpi(aStr, "SingleLevel") == 0)
                        {
                            list.LevelCount = 1;
                        }
                        else
                        {
                            list.LevelCount = 9;
                        }
                        list.level = new tc.StrListLevel[list.LevelCount + 1];
                        for (var l = 0; l < list.level.Length; l++)
                        {
                            tc.StrListLevel init = new tc.StrListLevel();
                            init = init.init();
                            list.level[l] = init;
                        }
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:nsid"))
            {
                if (begin)
                {
                    // w:nsid is hexadecimal and becomes TmplId through HexToDec.
                    if (XmlAttrib(rtf, "val", out aStr))
                    {
                        list.TmplId = HexToDec(aStr);
                    }
                }
            }
            else if (XmlCmp(ele, EleLen, "w:lvl"))
            {
                if (begin)
                {
                    // Each w:lvl start pushes a copy of the group when there is room, so its
                    // marker bits stay on this level's group.
                    if ((rtf.GroupLevel + 1) < MAX_RTF_GROUPS)
                    {
                        rtf.GroupLevel++;
                        rtf.group[rtf.GroupLevel] = rtf.group[rtf.GroupLevel - 1].Copy();
                        gLvl = rtf.GroupLevel;
                    }

                    // No w:multiLevelType was seen, so a two-entry array is allocated without the
                    // init loop used above.
                    if (list.LevelCount == 0)
                    {
                        list.LevelCount = 1;
                        list.level = new tc.StrListLevel[list.LevelCount + 1];
                    }

                    // A single-level list that already holds a level (CurListLevel 0 or more)
                    // grows to nine levels through ReAlloc to 10 entries, so the next w:lvl has
                    // room.
                    if ((list.LevelCount == 1) && ((rtf.CurListLevel + 1) > 0))
                    {
                        list.LevelCount = 9;
                        list.level = ReAlloc(list.level, 10);
                    }

                    // The next level is taken only while it stays below LevelCount: with
                    // LevelCount 9, CurListLevel 7 advances to 8, but a further w:lvl at 8 does
                    // not. The new level is initialised, and a working copy goes into
                    // rtf.pListLevel, which the w:lvl end copies back.
                    if ((rtf.CurListLevel + 1) < list.LevelCount)
                    {
                        rtf.CurListLevel++;
                        tc.StrListLevel init = new tc.StrListLevel();
                        list.level[rtf.CurListLevel] = init.init();
                        rtf.pListLevel = list.level[rtf.CurListLevel].Copy();
                    }
                    else
                    {
                        // A level past the last sets bit 0x800 (2048) on the pushed group, the bit
                        // the other handlers test to ignore content.
                        group[gLvl].XmgFlags |= 0x00000800;
                    }
                    group[gLvl].XmgFlags |= 0x00010000;
                }
                else
                {
                    // The end copies the working level back into its slot and pops the group. This
                    // runs only when bit 0x00010000 is not set on the current group.
                    list.level[rtf.CurListLevel] = rtf.pListLevel.Copy();
                    if (rtf.GroupLevel > 0)
                        rtf.GroupLevel--;
                }
            }

            // Write-back of the working copy; without it the changes above would be lost on the
            // next call.
            rtf.RtfList = list.Copy();

            return true;
        }
    }
}

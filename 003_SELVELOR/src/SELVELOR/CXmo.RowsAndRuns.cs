/*
 * Writes parts of a Word Open XML package from the editor's in-memory text, font, table and
 * section arrays into the XML buffers held by a ClsRtfOut. WriteXmlRange walks a line span and
 * hands each piece to a header/footer, table, paragraph or run writer; each writer returns the
 * last line it consumed, and the loop continues after it. WriteXmlRuns splits lines into runs
 * wherever the format id changes or a tag occurs, and passes each run to WriteXmlOneRun.
 * WriteXmlRunProps, WriteXmlRowProps and WriteXmlSectBorder emit run, table/row and page-border
 * properties. Picture writers switch rtf.CurXmlBuf to the part's rels buffer to add a
 * relationship, then switch back so the caller keeps writing its part. Shared state across calls
 * includes rtf.DrawObjectBeginLine and rtf.WatermarkMedia.
 */
using static SELVELOR.tc;
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace SELVELOR
{
    internal partial class CXmo : COp
    {
	 /// <summary>
        /// Write an embedded picture
        /// Watermark pictures repeat in every watermark header/footer paragraph,
        /// so the media is written only for the first pict and its name is reused
        /// for the later ones in document.xml.rels
        /// </summary>
        internal bool WriteXmlPictData(ClsRtfOut rtf, int pict, out string RelId)
        {
            string media = "";
            // BufSave is the part being written, such as document.xml or a header. Its name is the
            // basis of the media file name, and its RelBuf is the rels buffer that receives the
            // relationship. It is made current again before returning.
            int BufSave = rtf.CurXmlBuf;
            MemoryStream sw;
            bool process_wm = false;
            bool xml_data_exists = true;

            RelId = "";
            // A picture counts as a watermark only when a watermark frame id is set (positive) and
            // the picture's own frame id equals it. When WmParaFID is 0, no picture is treated as
            // a watermark.
            if (e.WmParaFID > 0 && (e.TerFont[pict].ParaFID == e.WmParaFID))
            {
                process_wm = true;
            }
            // The relationship id depends only on the picture index; for example, pict 7 always
            // gives "img7", whether the picture is embedded or linked.
            RelId = String.Format("img{0}", pict);

            // Once an earlier watermark picture has stored its media path, later watermark
            // pictures create no buffer at all. They only add a relationship in their own part's
            // rels that targets the same media file.
            if (process_wm && rtf.WatermarkMedia.Length > 0)
            {
                media = rtf.WatermarkMedia;
                xml_data_exists = false;
            }

            if (xml_data_exists)
            {
                // Reserves the next buffer slot, growing the table when it is full. The slot is
                // marked closed, type 3 and uncompressed because it holds raw picture bytes rather
                // than XML text.
                if (rtf.TotalXmlBufs >= rtf.MaxXmlBufs)
                    ExpandXmlBufTable(rtf);
                int buf = rtf.TotalXmlBufs;
                rtf.TotalXmlBufs++;
                rtf.XmlBuf[buf] = new ClsXmlBuf();
                rtf.XmlBuf[buf].IsOpen = false;
                rtf.XmlBuf[buf].type = 3;
                rtf.XmlBuf[buf].HiComp = true;
                rtf.XmlBuf[buf].compress = false;

                // mediaXX.gif
                string pict_file;
                // The media name is built from the current part name: take the text after the last
                // '/', drop the extension, then append "_", an optional "wm_" and the RelId. For
                // example, part "word/header1.xml" with watermark pict 3 gives
                // "media/header1_wm_img3", and the extension is added below.
                pict_file = rtf.XmlBuf[BufSave].name;
                int i = pict_file.Length - 1;
                for (; i >= 0; i--)
                {
                    if (pict_file[i] == '/')
                        break;
                }
                i++;
                media = "media/";
                media += pict_file.Substring(i);
                i = media.Length - 1;
                for (; i >= 0; i--)
                {
                    if (media[i] == '.')
                        break;
                }
                
                media = media.Substring(0, i) + "_";
                if (process_wm)
                {
                    media += "wm_";
                }
                media += RelId;

                bool can_copy = true;
                Guid image_type = e.TerFont[pict].ImageType;
                byte[] image_data = e.TerFont[pict].PictData;
                // A raster picture with no stored bytes is re-encoded from its Image object as
                // PNG, so both the data and the type become PNG. Metafiles without bytes are left
                // null here; their own branches below produce the data.
                if (image_data == null &&
                    image_type != ImageFormat.Wmf.Guid &&
                    image_type != ImageFormat.Emf.Guid)
                {
                    sw = new MemoryStream();
                    e.TerFont[pict].image.Save(sw, ImageFormat.Png);
                    image_data = sw.GetBuffer();
                    sw.Close();
                    image_type = ImageFormat.Png.Guid;
                }
                can_copy = true;

                // The format GUID picks the file extension. WMF and EMF clear can_copy so that
                // they take their dedicated branches. Any format not listed is re-encoded as PNG,
                // which keeps every raster output in one of the listed types.
                if (image_type == ImageFormat.Wmf.Guid)
                {
                    media += ".wmf";
                    can_copy = false;
                }
                else if (image_type == ImageFormat.Emf.Guid)
                {
                    media += ".emf";
                    can_copy = false;
                }
                else if (image_type == ImageFormat.Jpeg.Guid)
                {
                    media += ".jpg";
                }
                else if (image_type == ImageFormat.Gif.Guid)
                {
                    media += ".gif";
                }
                else if (image_type == ImageFormat.Tiff.Guid)
                {
                    media += ".tif";
                }
                else if (image_type == ImageFormat.Bmp.Guid)
                {
                    media += ".bmp";
                }
                else if (image_type == ImageFormat.Png.Guid)
                {
                    media += ".png";
                }
                else
                {
                    sw = new MemoryStream();
                    e.TerFont[pict].image.Save(sw, ImageFormat.Png);
                    image_data = sw.GetBuffer();
                    sw.Close();
                    image_type = ImageFormat.Png.Guid;
                    media += ".png";
                }
                // After the conversions above, a raster picture always has bytes, so this check
                // can only affect a metafile that had no stored data.
                if (image_data == null)
                {
                    can_copy = false;
                }

                rtf.XmlBuf[buf].name = "word/";
                rtf.XmlBuf[buf].name += media;

                // The size is 0 when there is no data; the WMF and EMF branches recompute it once
                // they have obtained bytes.
                int pdata_size = (image_data != null) ? image_data.Length : 0;

                if (can_copy)
                {
                    // Raster bytes are copied verbatim into the new buffer, and BufIndex records
                    // how many bytes of it are used.
                    if (!AllocXmlBuf(rtf, buf, pdata_size))        // need a lot more for big pictures
                        return false;
                    for (i = 0; i < pdata_size; i++)
                        rtf.XmlBuf[buf].buf[i] = image_data[i];
                    rtf.XmlBuf[buf].BufIndex = pdata_size;
                    rtf.XmlBuf[buf].compress = false;
                }
                else if (image_type == ImageFormat.Wmf.Guid)
                {
                    // The buffer is sized for the data plus one header structure, because a header
                    // may be placed in front of the data below. Missing WMF bytes are first
                    // obtained by saving the Image as WMF.
                    StrMetaFileHdr hdr = new StrMetaFileHdr();

                    int n = 0;

                    if (image_data == null)
                    {
                        sw = new MemoryStream();
                        e.TerFont[pict].image.Save(sw, ImageFormat.Wmf);
                        image_data = sw.GetBuffer();
                        sw.Close();
                    }
                    pdata_size = image_data.Length + Marshal.SizeOf(hdr);
                    if (!AllocXmlBuf(rtf, buf, pdata_size))
                        return false;

                    bool isPlaceable = false;
                    // Data of 22 bytes or less is never tested, so it always gets a header.
                    // Otherwise, the data is treated as already headed when its first four bytes
                    // equal the little-endian form of the signature stored in hdr.sign below.
                    if (image_data.Length > 0x16)       // Wmf's can be less than 22 bytes
                    {
                        if (
                        image_data[0] == 0xD7 &&
                        image_data[1] == 0xCD &&
                        image_data[2] == 0xC6 &&
                        image_data[3] == 0x9A)
                            isPlaceable = true;
                    }
                    if (!isPlaceable) // No header needed on placable wmf
                    {
                        // Initialize Metafile Header
                        hdr.sign = 0x9AC6CDD7;           // Aldus Apm signature
                        // The header extent is the picture size converted from twips to 1000 units
                        // per inch. For example, a picture whose PictHeight equals TWIPS_PER_INCH
                        // (one inch) gives a bottom of 1000.
                        hdr.UnitsPerInch = 1000;
                        hdr.bottom = (short)MulDiv(e.TerFont[pict].PictHeight, hdr.UnitsPerInch, TWIPS_PER_INCH);
                        hdr.right = (short)MulDiv(e.TerFont[pict].PictWidth, hdr.UnitsPerInch, TWIPS_PER_INCH);


                        // Calculate the checksum by XOR'ing each 16 bit value
                        // in the header with the previous value.
                        int size = Marshal.SizeOf(hdr);
                        // The structure is marshalled to unmanaged memory so that its first ten
                        // 16-bit words can be read in native layout and XORed into CheckSum. It is
                        // marshalled a second time so that the copied bytes include the checksum.
                        // The memory is freed after the copy.
                        IntPtr phdr = Marshal.AllocCoTaskMem(size);
                        Marshal.StructureToPtr(hdr, phdr, true);
                        for (i = 0; i < 10; i++)
                        {
                            hdr.CheckSum ^= (UInt16)Marshal.ReadInt16(phdr, i * 2);
                        }
                        Marshal.StructureToPtr(hdr, phdr, true);
                        // Copy the header to the metafile
                        for (i = 0; i < size; i++)
                        {
                            rtf.XmlBuf[buf].buf[n] = Marshal.ReadByte(phdr, i);
                            n++;
                        }
                        Marshal.FreeCoTaskMem(phdr);
                    }
                    // Copy the rest of the file
                    pdata_size = image_data.Length;
                    for (i = 0; i < pdata_size; i++)
                    {
                        rtf.XmlBuf[buf].buf[n] = image_data[i];
                        n++;
                    }
                    // The used length is the header size plus the data length, or the data length
                    // alone when no header was added.
                    rtf.XmlBuf[buf].BufIndex = n;
                    rtf.XmlBuf[buf].compress = false;
                }
                else if (image_type == ImageFormat.Emf.Guid)
                {
                    // When the Image yields an empty EMF stream, the method ends with true before
                    // any relationship is added. If saving throws, it returns false.
                    if (image_data == null)
                    {
                        try
                        {
                            sw = new MemoryStream();
                            e.TerFont[pict].image.Save(sw, ImageFormat.Emf);
                            if (sw.Length == 0)
                                return true;
                            image_data = sw.GetBuffer();
                            sw.Close();
                            pdata_size = image_data.Length;
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                    }
                    // EMF data is copied as-is, with no header added.
                    if (!AllocXmlBuf(rtf, buf, pdata_size))        // need a lot more for big pictures
                        return false;
                    for (i = 0; i < pdata_size; i++)
                        rtf.XmlBuf[buf].buf[i] = image_data[i];
                    rtf.XmlBuf[buf].BufIndex = pdata_size;
                    rtf.XmlBuf[buf].compress = false;
                }
            }

            // The relationship is written into the rels buffer tied to the original part. Its
            // target is the media path relative to word/ (for example "media/document_img7.png"),
            // while the buffer name carries the "word/" prefix as its package path.
            int RelBuf = rtf.XmlBuf[BufSave].RelBuf;
            SwitchXmlBuf(rtf, RelBuf);              // Write to rels

            AddRelationship(rtf, RelId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", media);
            SwitchXmlBuf(rtf, BufSave);

            // The watermark media path is recorded only after the relationship has been written,
            // so the next watermark picture reuses this exact file.
            if (process_wm)
            {
                rtf.WatermarkMedia = media;
            }
            return true;
        }

        /// <summary>
        /// Adds an External image relationship for a linked picture; no media buffer is created.
        /// The relationship goes to the current part's rels buffer, and the current buffer is
        /// restored afterwards.
        /// </summary>
        internal bool WriteXmlPictLink(ClsRtfOut rtf, int pict, out string RelId)
        {
            int BufSave = rtf.CurXmlBuf;
            RelId = String.Format("img{0}", pict);
            int RelBuf = rtf.XmlBuf[BufSave].RelBuf;
            SwitchXmlBuf(rtf, RelBuf);      // Write to rels
            string link = e.TerFont[pict].LinkFile;

            if (link.IndexOf("file://") != 0 &&
                link.IndexOf("http://") != 0 &&
                link.IndexOf("https://") != 0 && // T8 Fix missed https!
                link.IndexOf("ftp://") != 0 &&
                link.IndexOf("www.") != 0)
            {
                link = "file:///";      // T7.9 
                link += e.TerFont[pict].LinkFile;
            }
            AddRelationship(rtf, RelId, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", link, "External");
            SwitchXmlBuf(rtf, BufSave);
            return true;
        }

        /// <summary>
        /// Flushes the drawing-object lines whose first line WriteXmlRange recorded in
        /// rtf.DrawObjectBeginLine. They are written inside one w:r, for lines up to but not
        /// including ParaBegLine. The marker is reset before writing, so the same objects are never
        /// emitted twice. WriteXmlShape returns the last line it consumed, and the increment moves
        /// on to the next one.
        /// </summary>
        internal bool WriteXmlPrevDrawObjects(ClsRtfOut rtf, int ParaBegLine)
        {
            int BegLine = rtf.DrawObjectBeginLine;

            if (BegLine >= 0)
            {
                rtf.DrawObjectBeginLine = -1;
                OpenXmlBlock(rtf, "w:r", true);
                for (; BegLine < ParaBegLine; BegLine = WriteXmlShape(rtf, BegLine, 0), BegLine++)
                { }
                CloseXmlBlock(rtf, "w:r");
            }
            return true;
        }

        /// <summary>
        /// Writes lines BegLine..EndLine into buffer CurBuf and then restores the previous buffer.
        /// BegCol applies only to the first line, and EndCol is passed on to the run writer. Each
        /// handler returns the last line it handled, and the for-loop increment moves past it.
        /// </summary>
        internal bool WriteXmlRange(ClsRtfOut rtf, int CurBuf, int BegLine, int BegCol, int EndLine, int EndCol,
                                    int ParaFID, int ParentCell)
        {
            int BufSave = rtf.CurXmlBuf;

            //Make target buffer current
            SwitchXmlBuf(rtf, CurBuf);

            for (int line = BegLine; line <= EndLine; line++)
            {
                // Stops at the end of the text even when EndLine lies beyond it.
                if (line >= e.TotalLines) break;
                // Lines whose paragraph format has flag 128 set are skipped entirely.
                if (True(e.PfmtId[e.text[line].pfmt].pflags & 128)) continue;

                // A line in a frame other than ParaFID is handled by frame kind. Shape and picture
                // frames are skipped here. For a frame object, only the first such line is
                // remembered for WriteXmlPrevDrawObjects, and later lines are skipped until that
                // marker is cleared. Other frames fall through and are written normally.
                if (e.text[line].fid > 0 && e.text[line].fid != ParaFID)
                {
                    int fid = e.text[line].fid;
                    if (e.ParaFrame[fid].ShapeType > 0 || e.ParaFrame[fid].pict > 0) continue;
                    if (True(e.ParaFrame[fid].flags & PARA_FRAME_OBJECT))
                    {
                        if (rtf.DrawObjectBeginLine >= 0)
                            continue;
                        rtf.DrawObjectBeginLine = line;
                        continue;
                    }
                }

                if (True(e.text[line].flags & LFLAG_HDRS_FTRS))
                {
                    int mask = (int)(e.text[line].flags & LFLAG_HDRS_FTRS);
                    int end_of_hdr_ftr = line + 1;
                    for (; end_of_hdr_ftr <= EndLine; end_of_hdr_ftr++)//For each line
                    {
                        if ((e.text[end_of_hdr_ftr].flags & LFLAG_HDRS_FTRS) == mask)
                            break;
                    }
                    if (end_of_hdr_ftr > line + 1)
                        WriteXmlHdrFtr(rtf, line, end_of_hdr_ftr);
                    line = end_of_hdr_ftr;
                    continue;
                }

                // XmlTableBegins gives the last line of a table starting here, or a negative
                // value. The table is written only when it ends before EndLine.
                int NextTable = XmlTableBegins(rtf, line, ParentCell, e.text[line].fid);
                int InTable = NextTable;
                if (NextTable >= 0 && InTable < EndLine)
                {
                    WriteXmlTable(rtf, line, InTable, ParentCell, e.text[line].fid);
                    line = InTable;
                    continue;
                }

                int ParaWords;
                // XmlParaBegins gives the end line of a paragraph starting here along with its
                // word count. When there is neither a table nor a paragraph, the text from this
                // line is written as runs.
                int NextPara = XmlParaBegins(rtf, line, out ParaWords);
                if (NextPara >= 0)
                {
                    WriteXmlPara(rtf, line, NextPara, ParaWords);
                    line = NextPara;
                    continue;
                }

                // Only the first line of the range honours BegCol. WriteXmlRuns returns the line
                // where it stopped.
                line = WriteXmlRuns(rtf, line,
                                    (line == BegLine) ? BegCol : 0,
                                    EndLine, EndCol);
                continue;
            }

            SwitchXmlBuf(rtf, BufSave);
            return true;
        }

        /// <summary>
        /// Write the attributes for a table row or cells
        /// </summary>
        internal bool WriteXmlRowProps(ClsRtfOut rtf, int row, int FirstRow, int TblWidth, int ColCount,
                                       int[] ColWidth, int TblIndent,
                                       bool TableProps, bool TableExProps, bool RowProps)
        {
            int RowWidth;
            int flags = e.TableRow[row].flags;

            // With TableProps, the width passed in for the table is used; otherwise the width is
            // computed for this row.
            if (TableProps)
                RowWidth = TblWidth;
            else
                RowWidth = GetXmlRowWidth(rtf, row);

            // One method serves three modes, and the first true flag picks the block: tblPr, then
            // tblPrEx, then trPr. The matching close at the end uses the same precedence.
            if (TableProps || TableExProps || RowProps)
            {
                if (TableProps)
                    OpenXmlBlock(rtf, "w:tblPr", true);
                else if (TableExProps)
                    OpenXmlBlock(rtf, "w:tblPrEx", true);
                else
                    OpenXmlBlock(rtf, "w:trPr", true);

                if (TableProps)
                {
                    int FixWidth = e.TableRow[row].FixWidth;
                    // The table width is chosen by case. A header/footer row uses auto. A positive
                    // FixWidth is a fixed width in dxa with fixed layout. A negative FixWidth is a
                    // percentage written times 50 (for example, -80 writes 4000 with type pct).
                    // Zero uses the row width in dxa with fixed layout.
                    if (True(flags & LFLAG_HDR_FTR))
                    {
                        WriteXmlTagInt(rtf, "w:tblW", "w:w", RowWidth, false);
                        WriteXmlTagStr(rtf, "", "w:type", "auto", true);
                    }
                    else if (FixWidth > 0)
                    {
                        WriteXmlTagInt(rtf, "w:tblW", "w:w", FixWidth, false);
                        WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                        WriteXmlTagStr(rtf, "w:tblLayout", "w:type", "fixed", true);
                    }
                    else if (FixWidth < 0)
                    {
                        int percent = -FixWidth;
                        WriteXmlTagInt(rtf, "w:tblW", "w:w", percent * 50, false);
                        WriteXmlTagStr(rtf, "", "w:type", "pct", true);
                    }
                    else
                    {
                        WriteXmlTagInt(rtf, "w:tblW", "w:w", RowWidth, false);
                        WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                        WriteXmlTagStr(rtf, "w:tblLayout", "w:type", "fixed", true);
                    }
                    // The table indent includes the first cell's margin only when that cell is at
                    // nesting level 0.
                    int cell = e.TableRow[row].FirstCell;
                    int tble_indent = TblIndent;
                    if (e.cell[cell].level == 0)
                        tble_indent += e.cell[cell].margin;

                    WriteXmlTagInt(rtf, "w:tblInd", "w:w", tble_indent, false);
                    WriteXmlTagStr(rtf, "", "w:type", "dxa", true);
                }

                if (TableProps || TableExProps)
                {
                    // The low two row-flag bits select justification: bit 1 gives center, bit 2
                    // gives right, and otherwise left. In tblPrEx, it is written only when these
                    // bits differ from the first row's. In tblPr, it is written only when the
                    // first row has either bit set.
                    bool ShouldWriteThisRow = true;
                    int flags_FirstRow = e.TableRow[FirstRow].flags;
                    int flags_row = e.TableRow[row].flags;

                    ShouldWriteThisRow = true;
                    if (TableExProps)
                    {
                        if ((flags_FirstRow & 3) ==
                             (flags_row & 3))
                        {
                            ShouldWriteThisRow = false;
                        }
                    }
                    if (TableProps)
                    {
                        if (False(flags_FirstRow & 3))
                        {
                            ShouldWriteThisRow = false;
                        }
                    }

                    if (ShouldWriteThisRow)
                    {
                        string Just = "";
                        if (True(flags_row & 1))
                            Just = "center";
                        else if (True(flags_row & 2))
                            Just = "right";
                        else Just = "left";

                        if (Just.Length > 0)
                            WriteXmlTagStr(rtf, "w:jc", "w:val", Just, true);
                    }
                    // The single CellMargin value is written as both the left and right cell
                    // margins in dxa. In tblPrEx it is omitted when it equals the first row's
                    // value.
                    ShouldWriteThisRow = true;
                    if (TableExProps && e.TableRow[row].CellMargin == e.TableRow[FirstRow].CellMargin)
                        ShouldWriteThisRow = false;

                    if (ShouldWriteThisRow && OpenXmlBlock(rtf, "w:tblCellMar", true))
                    {
                        WriteXmlTagInt(rtf, "w:left", "w:w", e.TableRow[row].CellMargin, false);
                        WriteXmlTagStr(rtf, null, "w:type", "dxa", true);
                        WriteXmlTagInt(rtf, "w:right", "w:w", e.TableRow[row].CellMargin, false);
                        WriteXmlTagStr(rtf, null, "w:type", "dxa", true);

                        CloseXmlBlock(rtf, "w:tblCellMar");
                    }
                    // In tblPr, borders are written when any of the four outer border bits is set
                    // and any of the six widths is positive. In tblPrEx, with equal border masks,
                    // each enabled side's width and colour is compared with the first row's, and
                    // any difference triggers the write.
                    ShouldWriteThisRow = false;     // T7.9
                    if (TableProps && True(e.TableRow[row].border & 15))
                    {
                        for (int i = 0; i < 6; i++)
                        {
                            if (e.TableRow[row].BorderWidth[i] > 0)
                            {
                                ShouldWriteThisRow = true;
                                break;
                            }
                        }
                    }
                    if (TableExProps && e.TableRow[row].border == e.TableRow[FirstRow].border)
                    {
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 4))
                        {
                            if (e.TableRow[row].BorderWidth[2] != e.TableRow[FirstRow].BorderWidth[2] ||
                                e.TableRow[row].BorderColor[2] != e.TableRow[FirstRow].BorderColor[2])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 8))
                        {
                            if (e.TableRow[row].BorderWidth[3] != e.TableRow[FirstRow].BorderWidth[3] ||
                                e.TableRow[row].BorderColor[3] != e.TableRow[FirstRow].BorderColor[3])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 1))
                        {
                            if (e.TableRow[row].BorderWidth[0] != e.TableRow[FirstRow].BorderWidth[0] ||
                                e.TableRow[row].BorderColor[0] != e.TableRow[FirstRow].BorderColor[0])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 2))
                        {
                            if (e.TableRow[row].BorderWidth[1] != e.TableRow[FirstRow].BorderWidth[1] ||
                                e.TableRow[row].BorderColor[1] != e.TableRow[FirstRow].BorderColor[1])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 32))
                        {
                            if (e.TableRow[row].BorderWidth[5] != e.TableRow[FirstRow].BorderWidth[5] ||
                                e.TableRow[row].BorderColor[5] != e.TableRow[FirstRow].BorderColor[5])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                        if (!ShouldWriteThisRow && True(e.TableRow[row].border & 16))
                        {
                            if (e.TableRow[row].BorderWidth[4] != e.TableRow[FirstRow].BorderWidth[4] ||
                                e.TableRow[row].BorderColor[4] != e.TableRow[FirstRow].BorderColor[4])
                            {
                                ShouldWriteThisRow = true;
                            }
                        }
                    }
                    // Border index mapping: bit 4 is index 2 (left), bit 8 is index 3 (right), bit
                    // 1 is index 0 (top), bit 2 is index 1 (bottom), bit 32 is index 5 (insideH)
                    // and bit 16 is index 4 (insideV). Every one of the six edges is written,
                    // either as "single" or as "none".
                    if (ShouldWriteThisRow && OpenXmlBlock(rtf, "w:tblBorders", true))
                    {
                        string xml_word_str = "";

                        if (True(e.TableRow[row].border & 4) &&
                            e.TableRow[row].BorderWidth[2] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:left", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[2] > 0)
                            {
                                // The width in twips is scaled by 8/20 into the size unit; for
                                // example, a 15-twip border gives sz 6.
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[2], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[2], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:left", "w:val", "none", true);
                        }
                        if (True(e.TableRow[row].border & 8) &&
                            e.TableRow[row].BorderWidth[3] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:right", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[3] > 0)
                            {
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[3], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[3], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:right", "w:val", "none", true);
                        }
                        if (True(e.TableRow[row].border & 1) &&
                            e.TableRow[row].BorderWidth[0] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:top", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[0] > 0)
                            {
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[0], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[0], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:top", "w:val", "none", true);
                        }
                        if (True(e.TableRow[row].border & 2) &&
                            e.TableRow[row].BorderWidth[1] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:bottom", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[1] > 0)
                            {
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[1], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[1], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:bottom", "w:val", "none", true);
                        }
                        if (True(e.TableRow[row].border & 32) &&
                            e.TableRow[row].BorderWidth[5] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:insideH", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[5] > 0)
                            {
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[5], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[5], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:insideH", "w:val", "none", true);
                        }
                        if (True(e.TableRow[row].border & 16) &&
                            e.TableRow[row].BorderWidth[4] > 0)
                        {
                            WriteXmlTagStr(rtf, "w:insideV", "w:val", "single", false);
                            if (e.TableRow[row].BorderWidth[4] > 0)
                            {
                                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TableRow[row].BorderWidth[4], 8, 20), false);       // T8 Work 7
                            }
                            xml_word_str = GetXmlHexColorStr(rtf, e.TableRow[row].BorderColor[4], CLR_AUTO);
                            WriteXmlTagStr(rtf, null, "w:color", xml_word_str, true);
                        }
                        else
                        {
                            WriteXmlTagStr(rtf, "w:insideV", "w:val", "none", true);
                        }
                        CloseXmlBlock(rtf, "w:tblBorders");
                    }

                }
                // The extra row indent beyond the table indent becomes a count of whole leading
                // grid columns. Column widths are subtracted until the indent is used up. For
                // example, an extra indent of 1500 with column widths 1000 and 1000 gives
                // gridBefore 2 and wBefore 2000.
                if (RowProps && e.TableRow[row].indent > TblIndent)
                {
                    int indent = e.TableRow[row].indent - TblIndent;
                    int width = 0;
                    int i = 0;

                    for (; indent > 0 && i < ColCount; i++)
                    {
                        indent -= ColWidth[i];
                        width += ColWidth[i];
                    }
                    WriteXmlTagInt(rtf, "w:gridBefore", "w:val", i, true);
                    WriteXmlTagInt(rtf, "w:wBefore", "w:w", width, false);
                    WriteXmlTagStr(rtf, null, "w:type", "dxa", true);
                }
                if (RowProps)
                {
                    int width = 0;
                    // GetXmlLastGridCol gives the last grid column this row covers; the columns
                    // after it are counted and their widths summed. For example, ColCount 5 with
                    // AfterGrid 2 writes gridAfter 2 and wAfter ColWidth[3] + ColWidth[4].
                    int AfterGrid = GetXmlLastGridCol(rtf, row, ColCount, ColWidth, TblIndent);
                    if (AfterGrid < ColCount - 1)
                    {
                        WriteXmlTagInt(rtf, "w:gridAfter", "w:val", ColCount - 1 - AfterGrid, true);
                        for (int i = AfterGrid + 1; i < ColCount; i++)
                            width += ColWidth[i];
                        WriteXmlTagInt(rtf, "w:wAfter", "w:w", width, false);
                        WriteXmlTagStr(rtf, null, "w:type", "dxa", true);
                    }
                }
                // The sign of MinHeight encodes the rule and its magnitude is the height. For
                // example, -400 writes 400 with "exact", 400 writes "atLeast", and 0 writes
                // nothing.
                if (RowProps && e.TableRow[row].MinHeight != 0)
                {
                    WriteXmlTagInt(rtf, "w:trHeight", "w:val", Math.Abs(e.TableRow[row].MinHeight), false);
                    WriteXmlTagStr(rtf, "", "w:hRule", e.TableRow[row].MinHeight < 0 ? "exact" : "atLeast", true);
                }

                if (RowProps)
                {
                    // Row flag 4 writes w:tblHeader, row flag 8192 writes w:cantSplit, and a flow
                    // of 2 writes w:bidiVisual.
                    if (True(e.TableRow[row].flags & 4))
                    {
                        WriteXmlTagBool(rtf, "w:tblHeader", "w:val", true, true);
                    }
                    if (True(e.TableRow[row].flags & 8192))
                    {
                        WriteXmlTagBool(rtf, "w:cantSplit", "w:val", true, true);
                    }
                    if (e.TableRow[row].flow == 2)	//Right to Left
                    {
                        WriteXmlTagBool(rtf, "w:bidiVisual", "w:val", true, true);
                    }
                }
                if (TableProps)
                    CloseXmlBlock(rtf, "w:tblPr");
                else if (TableExProps)
                    CloseXmlBlock(rtf, "w:tblPrEx");
                else
                    CloseXmlBlock(rtf, "w:trPr");
            }
            return true;
        }

        /// <summary>
        /// Write the run properties consisting of changed character atts for run
        /// </summary>
        internal bool WriteXmlRunProps(ClsRtfOut rtf, int FontId, StrFont font, int mask, int StyleMask, bool TrackChangeFont)
        {
            // For a real font (FontId >= 0), style receives the flattened paragraph and character
            // style values. These let an attribute be written when the run differs from its style
            // even though its mask bit is clear. With a negative FontId, style stays at its
            // defaults and only the mask bits decide.
            StrStyleId style;
            
            style = new StrStyleId();

            bool should_write_attribute = false;
            // Nothing at all is written, not even an empty w:rPr, when both masks are zero.
            if (mask != 0 || StyleMask != 0)
            {
                if (FontId >= 0)       // Should flatten both char and cell styles
                    FlattenXmlOneStyle(rtf, ref style, font.ParaStyId, font.CharStyId);
                OpenXmlBlock(rtf, "w:rPr", true);

                // A character style becomes w:rStyle unless strcmpi reports its name equal to
                // "Default Paragraph Font".
                if (FontId >= 0 && font.CharStyId >= 0 &&
                        strcmpi(e.StyleId[font.CharStyId].name, "Default Paragraph Font") != 0)
                {
                    string WordStyle = MakeXmlStyleId(rtf, font.CharStyId);
                    WriteXmlTagStr(rtf, "w:rStyle", "w:val", WordStyle, true);
                }

                // The face is omitted when the run's paragraph style id is 0 and style 0 defines
                // the same face.
                if (True(mask & CMASK_FONT))
                {
                    bool inherited = false;
                    if (FontId >= 0 && e.TerFont[FontId].ParaStyId == 0)
                    {
                        string test_face = "";
                        if (True(e.StyleId[0].CharMask & CMASK_FONT))
                            test_face = e.StyleId[0].TypeFace;
                        if (strcmpi(test_face, font.TypeFace) == 0)
                            inherited = true;
                    }
                    if (!inherited)
                        WriteXmlTypeFace(rtf, font.TypeFace);
                }

                // The size is TwipsSize / 10; for example, 240 twips writes 24 to both sz and
                // szCs. It is skipped when it matches style 0 or is zero under style 0, or when
                // FontId <= 0 and the size is under 10 twips.
                if (True(mask & 2))
                {
                    bool inherited = false;
                    if (FontId >= 0 && e.TerFont[FontId].ParaStyId == 0)
                    {
                        int test_size = 0;
                        if (True(e.StyleId[0].CharMask & 2))
                            test_size = e.StyleId[0].TwipsSize;
                        if (test_size == font.TwipsSize)
                            inherited = true;
                        if (font.TwipsSize == 0)
                            inherited = true;
                    }
                    if (!inherited && FontId <= 0 && (font.TwipsSize/10) == 0)
                    {
                        inherited = true;
                    }
                    if (!inherited)
                    {
                        WriteXmlTagInt(rtf, "w:sz", "w:val", (font.TwipsSize / 10), true);
                        WriteXmlTagInt(rtf, "w:szCs", "w:val", (font.TwipsSize / 10), true);
                    }
                }

                WriteXmlFontStyles(rtf, font, StyleMask);
                // Spacing, colour, shading and position follow one pattern. Each is written when
                // its mask bit is set, or when the flattened style defines that attribute and the
                // font's value differs from it.
                should_write_attribute = True(mask & 4);
                if (!should_write_attribute && FontId >= 0 &&
                    True(style.CharMask & 4) &&
                    font.expand != style.expand)
                {
                    should_write_attribute = true;
                }
                if (should_write_attribute)
                {
                    WriteXmlTagInt(rtf, "w:spacing", "w:val", font.expand, true);
                }
  
                should_write_attribute = True(mask & 8);
                if (!should_write_attribute && FontId >= 0 && True(style.CharMask & 8) &&
                    !IsSameColor(font.TextColor, style.TextColor))
                {
                    should_write_attribute = true;
                }
                if (should_write_attribute)
                {
                    string WordColor = GetXmlHexColorStr(rtf, font.TextColor, CLR_AUTO);
                    WriteXmlTagStr(rtf, "w:color", "w:val", WordColor, true);
                }

                should_write_attribute = True(mask & 16);
                if (!should_write_attribute && FontId >= 0 && True(style.CharMask & 16) &&
                    !IsSameColor(font.TextBkColor, style.TextBkColor))
                {
                    should_write_attribute = true;
                }
                if (should_write_attribute)
                {
                    string WordColor = GetXmlHexColorStr(rtf, font.TextBkColor, CLR_AUTO);
                    WriteXmlTagStr(rtf, "w:shd", "w:fill", WordColor, true);
                }
                should_write_attribute = True(mask & 32);
                if (!should_write_attribute && FontId >= 0 && True(style.CharMask & 32) &&
                    font.offset != style.offset)
                {
                    should_write_attribute = true;
                }
                if (should_write_attribute)
                {
                    // The offset is divided by 10 in the same way as the size; for example, an
                    // offset of 60 writes 6.
                    WriteXmlTagInt(rtf, "w:position", "w:val", font.offset / 10, true);
                }

                if (True(mask & 512))
                {
                    // The written scale is ScaleX plus 100; for example, a ScaleX of 0 writes 100.
                    WriteXmlTagInt(rtf, "w:w", "w:val", font.ScaleX + 100, true);
                }
                if (True(mask & 256) && font.rtlch)
                {
                    WriteXmlTagBool(rtf, "w:rtl", "w:val", font.rtlch, true);
                }
                // A format revision, unless the caller is already writing the tracked font, adds
                // w:rPrChange. The block is opened without closing its start tag so that w:id,
                // w:author and w:date can be added, and the '>' is then written by hand. It holds
                // an empty w:rPr when the original font matches the current one, and otherwise the
                // old properties.
                if (font.FmtRev > 0 && !TrackChangeFont)
                {
                    if (OpenXmlBlock(rtf, "w:rPrChange", false))
                    {
                        // T8.1 Fix Save original with track changes properties
                        int rev = font.FmtRev;
                        WriteXmlTagInt(rtf, null, "w:id", font.FmtRev, false);
                        WriteXmlTagStr(rtf, null, "w:author", e.reviewer[rev].name, false);
                        string xml_str = FormatXmlDateTime(rtf, font.FmtTime);
                        WriteXmlTagStr(rtf, null, "w:date", xml_str, false);
                        WriteXmlText(rtf, ">");

                        if (FontId >= 0)
                        {
                            // can do rPr for intermediate tracked changes
                            // but there is no scenario where these are needed (T8.1) 

                            if (rtfw.IsRtfSameFont(rtf, FontId, font.FmtOrigFont))
                            {
                                WriteXmlTag(rtf, "w:rPr", true);
                            }
                            else
                                WriteXmlOldTrackFmt(rtf, FontId);
                        }
                        CloseXmlBlock(rtf, "w:rPrChange");
                    }
                }
                CloseXmlBlock(rtf, "w:rPr");
            }
            return true;
        }

        /// <summary>
        /// Splits BegLine..EndLine into runs of equal format id and passes each run to
        /// WriteXmlOneRun. The style bits for a run are the OR of the font's own bits with those of
        /// its paragraph and character styles. It returns the last line processed, or EndLine + 1
        /// when no line stops the loop.
        /// </summary>
        internal int WriteXmlRuns(ClsRtfOut rtf, int BegLine, int BegCol, int EndLine, int EndCol)
        {
            int line = BegLine;
            int FontId = -1;
            int ParaStyId = -1;
            int CharStyId = -1;
            int style = 0;
            int RunBegLine = -1;
            bool flush_cfmt = false;
            line = BegLine;
            for (; line <= EndLine; line++)
            {
                // The first line starts at BegCol and the last line ends at EndCol; other lines
                // are used in full. The column loop includes EndSeg, where tag is forced to 0 and
                // the pending run is flushed.
                int BegSeg = (line == BegLine) ? BegCol : 0;
                int EndSeg = (line == EndLine) ? EndCol : e.text[line].len;
                ushort[] cfmt = OpenCfmt(line);
                FontId = cfmt[BegSeg];
                RunBegLine = line;
                int RunBegCol = BegSeg;
                for (int col = BegSeg; col <= EndSeg; col++)
                {
                    int tag;
                    if (e.text[line].tag == null || col >= EndSeg) tag = 0;
                    else tag = e.text[line].tag[col];

                    // Each tag is written once: before the text when it sits at the run's first
                    // column, or otherwise right after flushing the run that ends at its column.
                    if (True(tag))
                    {
                        if (col == RunBegCol)
                        {
                            WriteXmlBkmTag(rtf, tag);
                        }
                    }
                    // A run is flushed at the segment end, or at a later column whose format id
                    // differs or that carries a tag. For example, formats 3,3,5,5 on a line of
                    // length 4 give run 0..2 with font 3 and run 2..4 with font 5.
                    flush_cfmt = col == EndSeg;                 // end of line?
                    if (!flush_cfmt && col > RunBegCol)
                    {
                        flush_cfmt = cfmt[col] != FontId || tag != 0;
                    }
                    // need to get the attribute of the current one
                    // displayed otherwise any subsequent formatting to the same
                    // text can lose track of the previously formatted text.
                    if (flush_cfmt)
                    {
                        // display text
                        int RunEndLine = line;
                        int RunEndCol = col;
                        // get the current style
                        style = 0;
                        style |= e.TerFont[FontId].style;
                        // get the para style  
                        ParaStyId = e.TerFont[FontId].ParaStyId;
                        if (ParaStyId >= 0)
                        {
                            style |= e.StyleId[ParaStyId].style;
                        }
                        // and the char style
                        CharStyId = e.TerFont[FontId].CharStyId;
                        if (CharStyId >= 0)
                        {
                            style |= e.StyleId[CharStyId].style;
                        }
                        // and do the actual display
                        WriteXmlOneRun(rtf, RunBegLine, RunBegCol, RunEndLine, RunEndCol, FontId, style);
                        // assign current state as intial state 
                        if (col < EndSeg)
                        {
                            RunBegLine = RunEndLine;
                            RunBegCol = RunEndCol;
                            FontId = cfmt[col];
                        }
                        // if closing a bookmark, output the bkmend
                        if (True(tag))
                        {
                            WriteXmlBkmTag(rtf, tag);
                        }
                    }
                }
                // A line with flag bit 1 set ends the loop after it, and that line is the one
                // returned.
                if (True(e.text[line].flags & 1)) break;
            }
            // return the last note line processed
            return line;
        }

        /// <summary>
        /// Writes one edge of a section page border into the caller's tag. The BorderType codes 1
        /// through 8 map to border names, and any other value writes nothing. The colour, the size
        /// (width scaled by 8/20, as for table borders) and the spacing in points are taken from
        /// entry idx of the section's per-edge arrays.
        /// </summary>
        internal bool WriteXmlSectBorder(ClsRtfOut rtf, string tag, int sect, int idx)
        {
            string BordType = "";
            if (e.TerSect[sect].BorderType == 1)
                BordType = "double";
            else if (e.TerSect[sect].BorderType == 3)
                BordType = "shadowedSquares";
            else if (e.TerSect[sect].BorderType == 2)
                BordType = "triple";
            else if (e.TerSect[sect].BorderType == 4)
                BordType = "thickThinMediumGap";
            else if (e.TerSect[sect].BorderType == 5)
                BordType = "thickThinThickMediumGap";
            else if (e.TerSect[sect].BorderType == 6)
                BordType = "thinThickMediumGap";
            else if (e.TerSect[sect].BorderType == 7)
                BordType = "thinThickThinMediumGap";
            else if (e.TerSect[sect].BorderType == 8)
                BordType = "none";
            
            if (BordType.Length > 0)
            {
                WriteXmlTagStr(rtf, tag, "w:val", BordType, false);
                string xml_word_str = GetXmlHexColorStr(rtf, e.TerSect[sect].BorderColor, CLR_AUTO);
                WriteXmlTagStr(rtf, "", "w:color", xml_word_str, false);
                WriteXmlTagInt(rtf, null, "w:sz", MulDiv(e.TerSect[sect].BorderWidth[idx], 8, 20), false);       // T8 Work 7
                WriteXmlTagStr(rtf, null, "w:space", TwipsToPointsDec(e.TerSect[sect].BorderSpace[idx]), true);
            }

            return true;
        }
    }
}

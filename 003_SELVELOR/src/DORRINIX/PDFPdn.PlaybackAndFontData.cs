/*
 * Translates enhanced-metafile records into PDF content and builds TrueType font data to embed,
 * with small byte-order and angle helpers. EnhMetafileProc runs once per record during metafile
 * enumeration. Window and viewport records only update mapping fields. Drawing records are
 * bracketed by PreProcess and PostProcess around a Do* helper, and GDI comment records carry
 * structures for bookmarks, links, font and picture ids, JPEG images and paragraph data. The
 * record is then replayed through metafile.PlayRecord unless played was set while it was handled.
 * FontExists and FontFileExists look up earlier fonts, and GenerateFontData and
 * GenerateCompressedFontData build sfnt files using FixLong and FixShort to swap byte order.
 */
using System;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using pc = DORRINIX.COp;

namespace DORRINIX
{
	public partial class PDFPdn : CFct
	{
        /// <summary>
        /// Handles one metafile record and returns true so enumeration goes on. If handling throws,
        /// it returns the result of PrintError instead. In that case the record is not replayed and
        /// RecNo is not advanced. Path state (PathFlag, WritingPath, PathWritten, PathEndWritten)
        /// and the current position (MoveToX/MoveToY) carry over between calls, so records must
        /// arrive in metafile order.
        /// </summary>
        internal bool EnhMetafileProc(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
            pc.ClsPdfOut pdfOut = pPdf;
            byte[] recordData = null;
            // Cleared for every record and tested at the end: the record goes to PlayRecord only
            // if played is still false when handling ends.
            played = false;
            RecType = type;
            // These four mapping records write nothing to the PDF themselves. They store the
            // window or viewport origin or extent and raise WriteMatrix to flag that the mapping
            // changed.
            if ((type == EmfPlusRecordType.EmfSetWindowOrgEx || type == EmfPlusRecordType.EmfSetViewportOrgEx) || (type == EmfPlusRecordType.EmfSetWindowExtEx || type == EmfPlusRecordType.EmfSetViewportExtEx))
            {
                if (type == EmfPlusRecordType.EmfSetWindowOrgEx)
                {
                    pc.StrOrgEx winOrg = new pc.StrOrgEx();
                    // The record payload starts at pData and is read as the struct's layout. The
                    // instance created on the line above is replaced here.
                    winOrg = (pc.StrOrgEx)Marshal.PtrToStructure(pData, typeof(pc.StrOrgEx));
                    WinOrgX = (int)winOrg.x;
                    WinOrgY = (int)winOrg.y;
                }
                else if (type == EmfPlusRecordType.EmfSetViewportOrgEx)
                {
                    pc.StrOrgEx vpOrg = new pc.StrOrgEx();
                    vpOrg = (pc.StrOrgEx)Marshal.PtrToStructure(pData, typeof(pc.StrOrgEx));
                    VpOrgX = (int)vpOrg.x;
                    VpOrgY = (int)vpOrg.y;
                }
                else if (type == EmfPlusRecordType.EmfSetWindowExtEx)
                {
                    pc.StrExtEx winExt = new pc.StrExtEx();
                    winExt = (pc.StrExtEx)Marshal.PtrToStructure(pData, typeof(pc.StrExtEx));
                    WinExtX = (int)winExt.cx;
                    WinExtY = (int)winExt.cy;
                }
                else if (type == EmfPlusRecordType.EmfSetViewportExtEx)
                {
                    pc.StrExtEx vpExt = new pc.StrExtEx();
                    vpExt = (pc.StrExtEx)Marshal.PtrToStructure(pData, typeof(pc.StrExtEx));
                    VpExtX = (int)vpExt.cx;
                    VpExtY = (int)vpExt.cy;
                }
                // Set for all four mapping records, whichever field changed.
                WriteMatrix = true;
            }
            else
            {
                // Any exception in the drawing and comment handling is reported to PrintError with
                // code 0x1f. Its result becomes the callback's return value.
                try
                {
                    if (type == EmfPlusRecordType.EmfSaveDC)
                    {
                        // SaveDC becomes a PDF "q" (save graphics state), and PushState keeps the
                        // managed state stack in step with it.
                        WritePdfText(pdfOut, "q ", false);
                        PushState();
                    }
                    else if (type == EmfPlusRecordType.EmfRestoreDC)
                    {
                        // A "Q" is written only when a state was saved, so an extra RestoreDC
                        // cannot emit an unmatched Q. PDF needs q and Q to balance.
                        if (pdfOut.StateCount > 0)
                        {
                            WritePdfText(pdfOut, "Q ", true);
                            PopState();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfSetMapMode)
                    {
                        // The map mode is the first 32-bit value of the payload.
                        CurMapMode = Marshal.ReadInt32(pData);
                    }
                    else if (type == EmfPlusRecordType.EmfBeginPath)
                    {
                        // Opens a path: PathFlag 1 and WritingPath true. Most drawing records
                        // below are skipped while WritingPath is true. The starting CurXm is kept
                        // in PathBeginXm.
                        PathFlag = 1;
                        WritingPath = true;
                        PathWritten = false;
                        PathEndWritten = false;
                        PathBeginXm = CurXm;
                    }
                    else if (type == EmfPlusRecordType.EmfEndPath)
                    {
                        // The path is closed but not yet painted. PathFlag 2 marks this until
                        // StrokePath, FillPath or StrokeAndFillPath paints it and resets the flags
                        // to 0.
                        WritingPath = false;
                        PathFlag = 2;
                    }
                    else if (type == EmfPlusRecordType.EmfAbortPath)
                    {
                        // AbortPath discards the path with the PDF "n" operator (end path without
                        // painting) and clears every path flag, so the next BeginPath starts
                        // clean.
                        WritePdfText(pdfOut, "n ", true);
                        PathFlag = 0;
                        PathWritten = false;
                        WritingPath = false;
                        PathEndWritten = false;
                    }
                    else if (type == EmfPlusRecordType.EmfFillRgn)
                    {
                        // Shape records call PreProcess(true), while the bitmap records further
                        // down call PreProcess(false).
                        PreProcess(true);
                        DoFillRgn(DataSize, pData);
                        PostProcess();
                    }
                    else if (type == EmfPlusRecordType.EmfMoveToEx)
                    {
                        // Outside a path, MoveTo only records the new current position in
                        // MoveToX/MoveToY, and the start point in StartX/StartY. Later LineTo
                        // records read these.
                        if (!WritingPath)
                        {
                            pc.StrPointRec moveTo = new pc.StrPointRec();
                            moveTo = (pc.StrPointRec)Marshal.PtrToStructure(pData, typeof(pc.StrPointRec));
                            MoveToX = StartX = (int)moveTo.x;
                            MoveToY = StartY = (int)moveTo.y;
                            if (WritingPath)
                            {
                                PreProcess(true);
                                DoMoveTo(MoveToX, MoveToY);
                                PostProcess();
                            }
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfLineTo)
                    {
                        if (!WritingPath)
                        {
                            pc.StrPointRec lineTo = new pc.StrPointRec();
                            int toX = 0;
                            int toY = 0;
                            lineTo = (pc.StrPointRec)Marshal.PtrToStructure(pData, typeof(pc.StrPointRec));
                            toX = (int)lineTo.x;
                            toY = (int)lineTo.y;
                            PreProcess(true);
                            // The line runs from the stored current position to the new point, and
                            // that point then becomes the current position. For example,
                            // MoveTo(10,20) then LineTo(30,40) draws (10,20)-(30,40) and leaves
                            // the position at (30,40).
                            DoLineTo(MoveToX, MoveToY, toX, toY);
                            MoveToX = toX;
                            MoveToY = toY;
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfRectangle || type == EmfPlusRecordType.EmfRoundRect)
                    {
                        if (!WritingPath)
                        {
                            bool flag = true;
                            int width = 0;
                            int height = 0;
                            pc.StrRectangle rect = new pc.StrRectangle();
                            rect = (pc.StrRectangle)Marshal.PtrToStructure(pData, typeof(pc.StrRectangle));
                            // With InWebHpn and FilterHpnRecords both set, some rectangles are
                            // dropped. A rectangle is dropped if its right edge lies strictly
                            // between WebBandWidth and WebBandWidth+WebExtraWidth. It is also
                            // dropped if it starts at or after WebBandWidth and ends before 1.5
                            // extra widths past it, or if its top is at or below WebBandHeight.
                            // With WebBandWidth 1000 and WebExtraWidth 200, right 1100 is dropped,
                            // and left 1050 with right 1250 is dropped (1250 < 1300).
                            if (type == EmfPlusRecordType.EmfRectangle && InWebHpn && FilterHpnRecords)
                            {
                                if (rect.BoundsRight > WebBandWidth && rect.BoundsRight < (WebBandWidth + WebExtraWidth))
                                {
                                    flag = false;
                                }

                                if (flag && (rect.BoundsLeft >= WebBandWidth && rect.BoundsRight < (WebBandWidth + (3 * WebExtraWidth) / 2)))
                                {
                                    flag = false;
                                }

                                if (flag && rect.BoundsTop >= WebBandHeight)
                                {
                                    flag = false;
                                }
                            }
                            if (flag)
                            {
                                long extraPtr;
                                long heightPtr;
                                // In a RoundRect record, two 32-bit values follow the rectangle
                                // struct and are read as width and height. For a plain Rectangle
                                // both stay 0.
                                if (type == EmfPlusRecordType.EmfRoundRect)
                                {
                                    extraPtr = ((long)pData) + Marshal.SizeOf(rect);
                                    width = Marshal.ReadInt32((IntPtr)extraPtr);
                                    heightPtr = extraPtr + 4;
                                    height = Marshal.ReadInt32((IntPtr)heightPtr);
                                }
                                PreProcess(true);
                                DoRectangle(type, rect, width, height);
                                PostProcess();
                            }
                        }

                    }
                    else if (type == EmfPlusRecordType.EmfExtTextOutA || type == EmfPlusRecordType.EmfExtTextOutW)
                    {
                        // While a path is open, text is neither converted nor drawn here, but the
                        // record still reaches PlayRecord below.
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoExtTextOut(type, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfStretchDIBits)
                    {
                        if (!WritingPath)
                        {
                            // The bitmap records (StretchDIBits, StretchBlt, AlphaBlend, BitBlt,
                            // MaskBlt) all use PreProcess(false). BitBlt and MaskBlt also get the
                            // record type and flags.
                            PreProcess(false);
                            DoStretchDiBits(DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfStretchBlt)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(false);
                            DoStretchBlt(DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfAlphaBlend)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(false);
                            DoAlphaBlend(DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfBitBlt)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(false);
                            DoBitBlt(type, flags, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfMaskBlt)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(false);
                            DoMaskBlt(type, flags, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfStrokePath)
                    {
                        // PathEndWritten is raised before painting and cleared afterwards with the
                        // other path flags, so the painted path is not carried into later records.
                        // FillPath and StrokeAndFillPath follow the same sequence.
                        PathEndWritten = true;
                        PreProcess(true);
                        DoStrokePath(DataSize, pData);
                        PostProcess();
                        PathFlag = 0;
                        PathWritten = false;
                        WritingPath = false;
                        PathEndWritten = false;
                    }
                    else if (type == EmfPlusRecordType.EmfFillPath)
                    {
                        PathEndWritten = true;
                        PreProcess(true);
                        DoFillPath(DataSize, pData);
                        PostProcess();
                        PathFlag = 0;
                        PathWritten = false;
                        WritingPath = false;
                        PathEndWritten = false;
                    }
                    else if (type == EmfPlusRecordType.EmfStrokeAndFillPath)
                    {
                        PathEndWritten = true;
                        PreProcess(true);
                        DoStrokeFillPath(DataSize, pData);
                        PostProcess();
                        PathFlag = 0;
                        PathWritten = false;
                        WritingPath = false;
                        PathEndWritten = false;
                    }
                    else if (type == EmfPlusRecordType.EmfPolygon || type == EmfPlusRecordType.EmfPolyline || type == EmfPlusRecordType.EmfPolyLineTo)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            // Polygon, Polyline and PolyLineTo share DoPolygon, and the record
                            // type tells them apart. The 16-bit point variants below use
                            // DoPolygon16 in the same way.
                            DoPolygon(type, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfPolygon16 || type == EmfPlusRecordType.EmfPolyline16 || type == EmfPlusRecordType.EmfPolylineTo16)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoPolygon16(type, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfPolyPolygon16 || type == EmfPlusRecordType.EmfPolyPolyline16)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoPolyPolygon16(type, DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfEllipse)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoEllipse(DataSize, pData);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfRoundArc)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            // The three arc records share DoArc. RoundArc passes (false,false),
                            // ArcTo passes (false,true) and Pie passes (true,false).
                            DoArc(DataSize, pData, false, false);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfArcTo)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoArc(DataSize, pData, false, true);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfPie)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            DoArc(DataSize, pData, true, false);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfPolyBezier16 || type == EmfPlusRecordType.EmfPolyBezierTo16)
                    {
                        if (!WritingPath)
                        {
                            PreProcess(true);
                            // The last argument is true only for PolyBezierTo16.
                            DoPolyBezier16(DataSize, pData, type == EmfPlusRecordType.EmfPolyBezierTo16);
                            PostProcess();
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfSelectObject)
                    {
                        if (!WritingPath)
                        {
                            // Object records change only the selection and object tables and draw
                            // nothing, so they skip PreProcess and PostProcess.
                            DoSelectObject(DataSize, pData);
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfDeleteObject)
                    {
                        if (!WritingPath)
                        {
                            DoDeleteObject(DataSize, pData);
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfCreateBrushIndirect)
                    {
                        if (!WritingPath)
                        {
                            DoCreateBrushIndirect(DataSize, pData);
                        }
                    }
                    else if (type == EmfPlusRecordType.EmfGdiComment)
                    {
                        // In a comment record the first 4 bytes hold the length of the embedded
                        // data. Fewer than 4 payload bytes give length 0, which no branch below
                        // accepts. Each branch checks the length against its struct and a
                        // two-character signature. Branches move pData 4 bytes forward to read the
                        // struct, and it is restored at the end.
                        int commentSize = (DataSize >= 4) ? Marshal.ReadInt32(pData) : 0;
                        pc.StrPdfBkm rec = new pc.StrPdfBkm();
                        pc.StrPdfHlink link = new pc.StrPdfHlink();
                        pc.StrPdfFontId id = new pc.StrPdfFontId();
                        pc.StrPdfJpeg jpeg = new pc.StrPdfJpeg();
                        pc.StrPdfParaInfo info = new pc.StrPdfParaInfo();
                        IntPtr ipObj = pData;
                        // A bookmark is taken only when PropBookmark is on, the comment length
                        // equals the struct size exactly, and the length plus the 4-byte length
                        // field fills the whole record.
                        if (PropBookmark && (commentSize == Marshal.SizeOf(rec)) && ((commentSize + 4) == DataSize))
                        {
                            pData = (IntPtr)(((long)ipObj) + 4);
                            rec = (pc.StrPdfBkm)Marshal.PtrToStructure(pData, typeof(pc.StrPdfBkm));
                            // The y value is scaled by ZoomFactor over UNICHAR_DEF_WIDTH and
                            // subtracted from PageHeight/20. This flips it for PDF, where y grows
                            // upward.
                            rec.y = (PageHeight / 20) - MulDiv(rec.y, ZoomFactor, UNICHAR_DEF_WIDTH);
                            if (((char)rec.sign[0] == 'T') && ((char)rec.sign[1] == 'E'))
                            {
                                // The array grows to 10 slots past the current count, plus one
                                // spare element. Starting from 0 bookmarks and capacity 0,
                                // MaxPdfBkms becomes 10 and the array gets 11 elements. The link
                                // list below grows the same way.
                                if ((TotalPdfBkms + 1) > MaxPdfBkms)
                                {
                                    MaxPdfBkms = TotalPdfBkms + 10;
                                    if (PdfBkm == null)
                                    {
                                        PdfBkm = new pc.StrPdfBkm[MaxPdfBkms + 1];
                                    }
                                    else
                                    {
                                        PdfBkm = ReAlloc(PdfBkm, MaxPdfBkms + 1);
                                    }
                                }
                                PdfBkm[TotalPdfBkms] = rec.Copy();
                                TotalPdfBkms++;
                            }
                        }
                        if (PropHyperlink && (commentSize == Marshal.SizeOf(link)) && ((commentSize + 4) == DataSize))
                        {
                            pData = (IntPtr)(((long)ipObj) + 4);
                            link = (pc.StrPdfHlink)Marshal.PtrToStructure(pData, typeof(pc.StrPdfHlink));
                            // Link position and size are scaled like bookmarks, and y is flipped
                            // against the page height. obj is set to -1 before SetLinkBase is
                            // called for the new index.
                            link.x = MulDiv(link.x, ZoomFactor, UNICHAR_DEF_WIDTH);
                            link.y = (PageHeight / 20) - MulDiv(link.y, ZoomFactor, UNICHAR_DEF_WIDTH);
                            link.width = MulDiv(link.width, ZoomFactor, UNICHAR_DEF_WIDTH);
                            link.height = MulDiv(link.height, ZoomFactor, UNICHAR_DEF_WIDTH);
                            if (((char)link.sign[0] == 'L') && ((char)link.sign[1] == 'N'))
                            {
                                if ((TotalPdfLnks + 1) > MaxPdfLnks)
                                {
                                    MaxPdfLnks = TotalPdfLnks + 10;
                                    if (PdfLnk == null)
                                    {
                                        PdfLnk = new pc.StrPdfHlink[MaxPdfLnks + 1];
                                    }
                                    else
                                    {
                                        PdfLnk = ReAlloc(PdfLnk, MaxPdfLnks + 1);
                                    }
                                }
                                PdfLnk[TotalPdfLnks] = link.Copy();
                                PdfLnk[TotalPdfLnks].obj = -1;
                                SetLinkBase(TotalPdfLnks);
                                TotalPdfLnks++;
                            }
                        }
                        // The font-id, picture-id and debug comments share the StrPdfFontId layout
                        // and differ only by signature. This branch has no property gate, unlike
                        // bookmarks and links.
                        if ((commentSize == Marshal.SizeOf(id)) && ((commentSize + 4) == DataSize))
                        {
                            pData = (IntPtr)(((long)ipObj) + 4);
                            id = (pc.StrPdfFontId)Marshal.PtrToStructure(pData, typeof(pc.StrPdfFontId));
                            if (((char)id.sign[0] == 'F') && ((char)id.sign[1] == 'I'))
                            {
                                // The Ext* fields keep the last "FI" values for later records.
                                // FontFileExists reads ExtFontId when it matches a font file.
                                ExtFontId = id.FontId;
                                ExtExpand = id.expand;
                                ExtBaseHeight = id.BaseHeight;
                                ExtScaleX = id.ScaleX;
                            }
                            else if (((char)id.sign[0] == 'P') && ((char)id.sign[1] == 'I'))
                            {
                                // TerPictId is replaced only when PropMultiDoc is off. The
                                // transparency fields are always refreshed, and SubPictId is reset
                                // to -1.
                                if (!PropMultiDoc)
                                {
                                    TerPictId = id.FontId;
                                }
                                SubPictId = -1;
                                PictXparentId = id.FontId;
                                PictXparent = id.IsXparent;
                                PictXparentColor = id.XparentColor;
                            }
                            else if (((char)id.sign[0] == 'D') && ((char)id.sign[1] == 'B'))
                            {
                                OurPrintf("************* Debug: ", id.FontId, ",", id.expand);
                            }
                        }
                        // A JPEG comment must be longer than its header and must fit in the record
                        // after the 4-byte length field.
                        if ((commentSize > Marshal.SizeOf(jpeg)) && (commentSize <= DataSize - 4))
                        {
                            pData = (IntPtr)(((long)ipObj) + 4);
                            jpeg = (pc.StrPdfJpeg)Marshal.PtrToStructure(pData, typeof(pc.StrPdfJpeg));
                            if (((char)jpeg.sign[0] == 'J') && ((char)jpeg.sign[1] == 'P'))
                            {
                                int length = jpeg.length;
                                int headerSize = Marshal.SizeOf(jpeg);
                                // The expected record size is the header, the image bytes and the
                                // length field, rounded up to a multiple of 4. With a 20-byte
                                // header and 1001 image bytes, 1025 rounds up to 1028. The image
                                // is used only if this equals DataSize and the length fits.
                                int recordSize = (headerSize + length) + 4;
                                if ((recordSize % 4) > 0)
                                {
                                    recordSize = ((recordSize / 4) * 4) + 4;
                                }
                                if ((recordSize == DataSize) && (length >= 0) && (length <= (DataSize - 4) - headerSize))
                                {
                                    int k;
                                    // The image bytes start right after the header and are copied
                                    // one byte at a time into a managed buffer.
                                    byte[] buffer = new byte[length];
                                    long srcPtr = ((long)pData) + headerSize;
                                    for (k = 0; k < length; k++)
                                    {
                                        buffer[k] = Marshal.ReadByte((IntPtr)srcPtr);
                                        srcPtr++;
                                    }
                                    // The image is drawn inside its own q/Q pair, so any state it
                                    // sets ends with it.
                                    WritePdfText(pdfOut, "q ", false);
                                    WriteJpegImage(jpeg, buffer);
                                    WritePdfText(pdfOut, "Q ", true);
                                }
                            }
                        }
                        // Paragraph data is kept only when PdfA or tagged output is on. Each
                        // accepted comment gets a new entry from AllocPara, whose fields are
                        // copied from the record.
                        if ((PdfA || tagged) && (commentSize == Marshal.SizeOf(info)) && ((commentSize + 4) == DataSize))
                        {
                            pData = (IntPtr)(((long)ipObj) + 4);
                            info = (pc.StrPdfParaInfo)Marshal.PtrToStructure(pData, typeof(pc.StrPdfParaInfo));
                            if (((char)info.sign[0] == 'P') && ((char)info.sign[1] == 'I'))
                            {
                                int paraIdx = AllocPara();
                                para[paraIdx].LeftIndent = info.LeftIndent;
                                para[paraIdx].RightIndent = info.RightIndent;
                                para[paraIdx].FirstIndent = info.FirstIndent;
                                para[paraIdx].flags = info.flags;
                                para[paraIdx].pflags = info.pflags;
                                para[paraIdx].SpaceBefore = info.SpaceBefore;
                                para[paraIdx].SpaceAfter = info.SpaceAfter;
                                para[paraIdx].SpaceBetween = info.SpaceBetween;
                                para[paraIdx].flow = info.flow;
                                para[paraIdx].BkColor = info.BkColor;
                                para[paraIdx].BorderColor = info.BorderColor;
                            }
                        }
                        // Restores the record start so the copy below takes the whole record, not
                        // an offset into it.
                        pData = ipObj;
                    }
                }
                catch (Exception exception)
                {
                    bool result = PrintError(0x1f, exception.ToString());
                    return result;
                }
            }
            // The unmanaged record is copied into a managed array because PlayRecord takes a byte
            // array. The copy runs after the comment branch, so pData always points at the start
            // of the record again, since that branch restores it from ipObj.
            if (pData != IntPtr.Zero)
            {
                recordData = new byte[DataSize];
                Marshal.Copy(pData, recordData, 0, DataSize);
            }
            // When handling has not set played, the raw record is replayed. If pData was zero,
            // recordData is still null when passed.
            if (!played)
            {
                metafile.PlayRecord(type, flags, DataSize, recordData);
            }
            // Counts only records that reach this point. The exception path returns before it.
            RecNo++;
            return true;
        }

        /// <summary>
        /// Same swap as the unsigned overload. The casts keep the bit pattern, so negative values
        /// swap too.
        /// </summary>
        private int FixLong(int val)
        {
            return (int)FixLong((uint)val);
        }

        /// <summary>
        /// Reverses the four bytes, e.g. 0x12345678 becomes 0x78563412. The font builders below use
        /// it for every 32-bit field they write into the sfnt header and directory.
        /// </summary>
        private uint FixLong(uint val)
        {
            uint result = 0;
            result |= (val & 0xFF000000u) >> 24;
            result |= (val & 0x00FF0000u) >> 8;
            result |= (val & 0x0000FF00u) << 8;
            return result | ((val & 0x000000FFu) << 24);
        }

        /// <summary>
        /// Same swap as the unsigned overload, with the bit pattern kept through the casts.
        /// </summary>
        private short FixShort(short val)
        {
            return (short)FixShort((ushort)val);
        }

        /// <summary>
        /// Swaps the two bytes, e.g. 0x1234 becomes 0x3412.
        /// </summary>
        private ushort FixShort(ushort val)
        {
            ushort result = 0;
            result |= (ushort)((val & 0xFF00) >> 8);
            return (ushort)(result | (ushort)((val & 0xFF) << 8));
        }

        /// <summary>
        /// Linear search that returns the first font index matching all of these: typeface
        /// (case-insensitive), IsUnicode, FontFileIdx, and escapement, orientation, weight, italic,
        /// underline, strike-out, character set, output and clip precision, quality and
        /// pitch/family. It returns -1 when nothing matches or TotalFonts is 0.
        /// </summary>
        internal int FontExists(string typeface, COp.LOGFONT lFont, bool IsUnicode, int FontFileIdx)
        {
            for (int i = 0; i < TotalFonts; i++)
            {
                if ((((string.Compare(font[i].typeface, typeface, true) == 0) && (font[i].IsUnicode == IsUnicode)) && ((font[i].FontFileIdx == FontFileIdx) && (font[i].lFont.lfEscapement == lFont.lfEscapement))) && ((((font[i].lFont.lfOrientation == lFont.lfOrientation) && (font[i].lFont.lfWeight == lFont.lfWeight)) && ((font[i].lFont.lfItalic == lFont.lfItalic) && (font[i].lFont.lfUnderline == lFont.lfUnderline))) && ((((font[i].lFont.lfStrikeOut == lFont.lfStrikeOut) && (font[i].lFont.lfCharSet == lFont.lfCharSet)) && ((font[i].lFont.lfOutPrecision == lFont.lfOutPrecision) && (font[i].lFont.lfClipPrecision == lFont.lfClipPrecision))) && (((font[i].lFont.lfQuality == lFont.lfQuality) && (font[i].lFont.lfPitchAndFamily == lFont.lfPitchAndFamily))))))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds a stored font file with the same byte count and character set whose bytes all
        /// match FontData. It returns that index, or -1. On a match, the current ExtFontId is added
        /// to the file's ExtFont list if it is 0 or more, not already listed, and TotalExtFonts+1
        /// stays below MAX_EXT_FONTS. So the list holds at most MAX_EXT_FONTS-1 ids.
        /// </summary>
        internal int FontFileExists(byte[] FontData, int FontDataSize, COp.LOGFONT lFont, bool release)
        {
            for (int i = 0; i < TotalFontFiles; i++)
            {
                if ((FontFile[i].FontDataSize == FontDataSize) && (FontFile[i].lFont.lfCharSet == lFont.lfCharSet))
                {
                    int index = 0;
                    // Stops at the first differing byte. index reaching FontDataSize means every
                    // byte matched.
                    while (index < FontDataSize)
                    {
                        if (FontFile[i].FontData[index] != FontData[index])
                        {
                            break;
                        }
                        index++;
                    }
                    if (index >= FontDataSize)
                    {
                        if ((ExtFontId >= 0) && ((FontFile[i].TotalExtFonts + 1) < MAX_EXT_FONTS))
                        {
                            for (index = 0; index < FontFile[i].TotalExtFonts; index++)
                            {
                                if (FontFile[i].ExtFont[index] == ExtFontId)
                                {
                                    break;
                                }
                            }
                            if (index == FontFile[i].TotalExtFonts)
                            {
                                int totalExtFonts = FontFile[i].TotalExtFonts;
                                FontFile[i].ExtFont[totalExtFonts] = ExtFontId;
                                pc.ClsFontFile fontFile = FontFile[i];
                                fontFile.TotalExtFonts++;
                            }
                        }
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds a reduced TrueType file from FontFile[idx] that keeps only the glyphs listed in
        /// glyph. pOffset gives each glyph's start in the source glyf table, and entry glyph+1
        /// marks its end. The last entry of glyph is taken as the highest glyph index, so entries
        /// are assumed ascending. The result holds pFontDataSize meaningful bytes.
        /// </summary>
        private byte[] GenerateCompressedFontData(int idx, int[] pOffset, int GlyphCount, out int pFontDataSize)
        {
            byte[] dst = null;
            int tableSize;
            string[] tableNames = new string[10];
            int tableCount = 0;
            int trgtOffset = 0;
            int glyphCount = 0;
            int[] glyphOffsets = null;
            int index = 0;
            pFontDataSize = 0;

            // Table order matters: maxp and glyf both set glyphCount, and glyf fills glyphOffsets
            // before loca reads them. cvt, prep and fpgm are added only when the source font has
            // them.
            tableNames[tableCount++] = "head";
            tableNames[tableCount++] = "hhea";
            tableNames[tableCount++] = "maxp";
            int tablePtr = GetFontTablePtr(FontFile[idx].FontData, "cvt ", out tableSize);
            if (tableSize > 0)
            {
                tableNames[tableCount++] = "cvt ";
            }
            tablePtr = GetFontTablePtr(FontFile[idx].FontData, "prep", out tableSize);
            if (tableSize > 0)
            {
                tableNames[tableCount++] = "prep";
            }
            tableNames[tableCount++] = "glyf";
            tableNames[tableCount++] = "hmtx";
            tablePtr = GetFontTablePtr(FontFile[idx].FontData, "fpgm", out tableSize);
            if (tableSize > 0)
            {
                tableNames[tableCount++] = "fpgm";
            }
            tableNames[tableCount++] = "loca";
            // Table data starts right after the offset table and one directory entry per table, so
            // dst first holds only that header space.
            trgtOffset = pc.ClsOffset.SizeOf() + (tableCount * pc.ClsTableDir.SizeOf());
            dst = new byte[trgtOffset];
            int head = 0;
            int dirStart = pc.ClsOffset.SizeOf();
            pc.ClsOffset offset = new pc.ClsOffset(null, ref index);
            // 0x00010000 is the TrueType version 1.0 scaler type, stored with bytes swapped like
            // every header field.
            offset.ScalerType = FixLong(0x10000u);
            offset.NumTables = FixShort((ushort)tableCount);
            int remaining = tableCount;
            int entrySelector = 0;
            // This finds the largest power of two not above the table count. For 9 tables the loop
            // runs 3 times, giving entrySelector 3, searchRange 128 and rangeShift 9*16-128=16.
            while (remaining >= 2)
            {
                remaining >>= 1;
                entrySelector++;
            }
            int searchRange = (((int)1) << entrySelector) * 0x10;
            offset.SearchRange = FixShort((ushort)searchRange);
            offset.EntrySelector = FixShort((ushort)entrySelector);
            offset.RangeShift = FixShort((ushort)((tableCount * 0x10) - searchRange));
            offset.Save(dst, ref head);
            pc.ClsTableDir[] tableDirs = new pc.ClsTableDir[tableCount];
            for (int i = 0; i < tableCount; i++)
            {
                int tableLength;
                int paddedLength;
                // The table length sums the used glyphs, adding one byte for each odd-sized glyph,
                // to match the padding applied while copying.
                if (string.Compare(tableNames[i], "glyf", true) == 0)
                {
                    int k;
                    int glyphSize;
                    tableLength = 0;
                    for (k = 0; k < FontFile[idx].TotalGlyphs; k++)
                    {
                        int glyph = FontFile[idx].glyph[k];
                        glyphSize = pOffset[glyph + 1] - pOffset[glyph];
                        tableLength += glyphSize;
                        if (True(glyphSize & 1))
                        {
                            tableLength++;
                        }
                    }
                    paddedLength = 4 * ((tableLength + 3) / 4);
                    dst = ReAlloc(dst, trgtOffset + paddedLength);
                    // Every glyph index up to the highest used one gets a loca slot, plus one for
                    // the end offset.
                    glyphCount = FontFile[idx].glyph[FontFile[idx].TotalGlyphs - 1] + 1;
                    glyphOffsets = new int[glyphCount + 1];
                    for (k = 0; k < glyphCount; k++)
                    {
                        glyphOffsets[k] = -1;
                    }
                    int srcOffset = GetFontTablePtr(FontFile[idx].FontData, tableNames[i], out index);
                    int glyfStart = trgtOffset;
                    int glyfPos = 0;
                    for (k = 0; k < FontFile[idx].TotalGlyphs; k++)
                    {
                        int glyph = FontFile[idx].glyph[k];
                        int glyphStart = pOffset[glyph];
                        glyphSize = pOffset[glyph + 1] - glyphStart;
                        // Each used glyph is copied from its source range and padded to an even
                        // position. Its start and end go into glyphOffsets.
                        CopyArray(FontFile[idx].FontData, srcOffset + glyphStart, dst, glyfStart + glyfPos, glyphSize);
                        glyphOffsets[glyph] = glyfPos;
                        glyfPos += glyphSize;
                        if (True(glyfPos & 1))
                        {
                            dst[glyfStart + glyfPos] = 0;
                            glyfPos++;
                        }
                        glyphOffsets[glyph + 1] = glyfPos;
                    }
                    // Unused glyph slots take the previous offset and become zero-length. For used
                    // glyphs 0 (10 bytes) and 3 (7 bytes), offsets become 0,10,10,10,18: slot 2
                    // was filled from slot 1, and 17 was padded to 18.
                    for (k = 1; k <= glyphCount; k++)
                    {
                        if (glyphOffsets[k] < 0)
                        {
                            glyphOffsets[k] = glyphOffsets[k - 1];
                        }
                    }
                }
                else if (string.Compare(tableNames[i], "loca", true) == 0)
                {
                    // loca is written with 4-byte entries to match the long-offset format set in
                    // head below.
                    tableLength = (glyphCount + 1) * 4;
                    paddedLength = 4 * ((tableLength + 3) / 4);
                    dst = ReAlloc(dst, trgtOffset + paddedLength);
                    int pBuf = trgtOffset;
                    for (int k = 0; k <= glyphCount; k++)
                    {
                        pc.SaveUint((uint)FixLong(glyphOffsets[k]), dst, ref pBuf);
                    }
                }
                else
                {
                    tablePtr = GetFontTablePtr(FontFile[idx].FontData, tableNames[i], out tableLength);
                    if (tablePtr >= 0)
                    {
                        paddedLength = 4 * ((tableLength + 3) / 4);
                        dst = ReAlloc(dst, trgtOffset + paddedLength);
                        CopyArray(FontFile[idx].FontData, tablePtr, dst, trgtOffset, tableLength);
                        // Bytes 4-5 of maxp hold numGlyphs, which is replaced with the subset's
                        // glyph count.
                        if (string.Compare(tableNames[i], "maxp", true) == 0)
                        {
                            int numGlyphsPos = 4;
                            glyphCount = FontFile[idx].glyph[FontFile[idx].TotalGlyphs - 1] + 1;
                            ushort orig = FixShort((ushort)glyphCount);
                            numGlyphsPos += trgtOffset;
                            pc.SaveUshort(orig, dst, ref numGlyphsPos);
                        }
                        else if (string.Compare(tableNames[i], "head", true) == 0)
                        {
                            // Bytes 50-51 of head hold indexToLocFormat. Value 1 selects 32-bit
                            // loca offsets, matching the loca written above.
                            int locFormatPos = 50;
                            ushort locFormat = FixShort((ushort)1);
                            locFormatPos += trgtOffset;
                            pc.SaveUshort(locFormat, dst, ref locFormatPos);
                        }
                    }
                    else
                    {
                        // A table missing from the source still gets a directory entry, but it
                        // takes no space in the output.
                        paddedLength = 0;
                    }
                }
                tableDirs[i] = new pc.ClsTableDir(null, ref index);
                tableDirs[i].type = tableNames[i];
                // Each table is zero-filled up to a 4-byte boundary, so the next table starts
                // aligned and the checksum covers defined bytes.
                if (paddedLength > tableLength)
                {
                    int k = tableLength;
                    while (k < paddedLength)
                    {
                        dst[trgtOffset + k] = 0;
                        k++;
                    }
                }
                tableDirs[i].offset = FixLong(trgtOffset);
                tableDirs[i].length = FixLong(tableLength);
                // The checksum runs over the padded length, while the directory records the
                // unpadded length.
                tableDirs[i].CheckSum = FixLong(TableCheckSum(dst, trgtOffset, paddedLength));
                int startIndex = dirStart + (i * pc.ClsTableDir.SizeOf());
                // Entry i is written at its fixed slot after the offset table, whatever order the
                // data was appended in.
                tableDirs[i].Save(dst, ref startIndex);
                trgtOffset += paddedLength;
            }
            pFontDataSize = trgtOffset;
            return dst;
        }

		/// <summary>
		/// Reads TrueType tables for the font selected into hDC and assembles them into one sfnt
		/// file. It sets pFontDataSize to its length and returns null if a table read fails. Unlike
		/// the reduced builder, it copies tables unchanged and adds cmap.
		/// </summary>
		internal byte[] GenerateFontData(IntPtr hDC, out int pFontDataSize)
		{
			byte[] dst = null;
			int srcSize;
			string[] tableNames = new string[20];
			int length = 0;
			int trgtOffset = 0;
			int startIndex = 0;
			int index = 0;
			pc.ClsOffset offset = new pc.ClsOffset(null, ref index);
			pc.ClsTableDir dir = new pc.ClsTableDir(null, ref index);
			pFontDataSize = 0;
			if (IsOTF(hDC))
			{
				// Table 0 asks GetFontData for the whole font file. A GDI_ERROR result, cast to
				// -1, means failure. The buffer is one byte longer than the data, and
				// pFontDataSize gives the real size.
				srcSize = (int)COp.Win32.GetFontData(hDC, 0, 0, IntPtr.Zero, 0);
				if (srcSize == -1)
				{
					return null;
				}
				dst = new byte[srcSize + 1];
				COp.Win32.GetFontData(hDC, 0, 0, dst, (uint)srcSize);
				pFontDataSize = srcSize;
				return dst;
			}
			tableNames[length++] = "head";
			tableNames[length++] = "hhea";
			tableNames[length++] = "loca";
			tableNames[length++] = "maxp";
			tableNames[length] = "cvt ";
			// Optional tables are tested by asking for their size. uint.MaxValue (GDI_ERROR) means
			// the font lacks the table, so its name is left out because the slot gets overwritten
			// by the next name.
			if (COp.Win32.GetFontData(hDC, MakeTableName(tableNames[length]), 0, IntPtr.Zero, 0) != uint.MaxValue)
			{
				length++;
			}
			tableNames[length] = "prep";
			if (COp.Win32.GetFontData(hDC, MakeTableName(tableNames[length]), 0, IntPtr.Zero, 0) != uint.MaxValue)
			{
				length++;
			}
			tableNames[length++] = "glyf";
			tableNames[length++] = "hmtx";
			tableNames[length] = "fpgm";
			if (COp.Win32.GetFontData(hDC, MakeTableName(tableNames[length]), 0, IntPtr.Zero, 0) != uint.MaxValue)
			{
				length++;
			}
			tableNames[length++] = "cmap";
			trgtOffset = pc.ClsOffset.SizeOf() + (length * pc.ClsTableDir.SizeOf());
			dst = new byte[trgtOffset];
			offset.ScalerType = (uint)FixLong(0x10000);
			offset.NumTables = FixShort((ushort)length);
			int remaining = length;
			int entrySelector = 0;
			// Same header rule as the reduced builder. With 11 tables this gives entrySelector 3,
			// searchRange 128 and rangeShift 176-128=48.
			while (remaining >= 2)
			{
				remaining >>= 1;
				entrySelector++;
			}
			int searchRange = (((int)1) << entrySelector) * 0x10;
			offset.SearchRange = FixShort((ushort)searchRange);
			offset.EntrySelector = FixShort((ushort)entrySelector);
			offset.RangeShift = FixShort((ushort)((length * 0x10) - searchRange));
			startIndex = 0;
			// Directory entries are written one after another, continuing from where the offset
			// table ended in startIndex.
			offset.Save(dst, ref startIndex);
			for (int i = 0; i < length; i++)
			{
				srcSize = (int)COp.Win32.GetFontData(hDC, MakeTableName(tableNames[i]), 0, IntPtr.Zero, 0);
				if (srcSize == -1)
				{
					return null;
				}
				// Each table takes its size rounded up to a multiple of 4, and the padding is
				// zero-filled below.
				int srcOffset = 4 * ((srcSize + 3) / 4);
				dst = ReAlloc(dst, trgtOffset + srcOffset);
				byte[] lpvBuffer = new byte[srcOffset];
				COp.Win32.GetFontData(hDC, MakeTableName(tableNames[i]), 0, lpvBuffer, (uint)srcSize);
				CopyArray(lpvBuffer, 0, dst, trgtOffset, srcSize);
				dir.type = tableNames[i];
				if (srcOffset > srcSize)
				{
					for (int j = srcSize; j < srcOffset; j++)
					{
						dst[trgtOffset + j] = 0;
					}
				}
				dir.offset = FixLong(trgtOffset);
				dir.length = FixLong(srcSize);
				// The checksum covers the padded bytes, while the entry records the table's true
				// size.
				dir.CheckSum = FixLong(TableCheckSum(dst, trgtOffset, srcOffset));
				dir.Save(dst, ref startIndex);
				trgtOffset += srcOffset;
			}
			pFontDataSize = trgtOffset;
			return dst;
		}

		/// <summary>
		/// Divides the cosine of ang by HalfW and its sine by HalfH, then returns the atan2 of the
		/// pair in degrees within [0,360). For ang 45, HalfW 2 and HalfH 1, that is atan2(0.7071,
		/// 0.3536), about 63.43. A zero cosine part gives 90, or 270 when the sine is negative.
		/// </summary>
		internal double GetAltAngle(double ang, double HalfW, double HalfH)
		{
			double angle;
			double y = Math.Cos((ang * PI) / 180.0) / HalfW;
			double x = Math.Sin((ang * PI) / 180.0) / HalfH;
			if (y == 0.0)
			{
				if (x >= 0.0)
				{
					angle = 90.0;
				}
				else
				{
					angle = -90.0;
				}
			}
			else
			{
				angle = (Math.Atan2(x, y) * 180.0) / PI;
			}
			if (angle < 0.0)
			{
				angle += 360.0;
			}
			return angle;
		}

		/// <summary>
		/// Returns the direction from (CtrX,CtrY) to (x,y) in whole degrees within [0,360). y is
		/// taken as growing downward, so dy is CtrY-y. With the centre at (0,0), the point (10,-10)
		/// gives 45 and the point (0,10) gives -90, then 270.
		/// </summary>
		internal int GetAngle(int CtrX, int CtrY, int x, int y)
		{
			int angle;
			int dx = x - CtrX;
			int dy = CtrY - y;
			if (dx == 0)
			{
				if (dy >= 0)
				{
					angle = 90;
				}
				else
				{
					angle = -90;
				}
			}
			else
			{
				// Adds 0.5 before the int cast to round the degree value.
				angle = (int)(Math.Atan2((double)dy, (double)dx) * 180.0 / PI + 0.5);
			}
			if (angle < 0)
			{
				angle += 360;
			}
			return angle;
		}
    }
}

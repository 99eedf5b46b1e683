/*
 * Turns drawing records into PDF content-stream operators and appends them through WritePdfText to
 * the shared pPdf output. Each record is read from unmanaged memory at pData, with its byte length
 * in DataSize. Shape handlers look up the current pen and brush, set their colours with
 * WriteColor, and write a line width. While WritingPath is set they write only path geometry,
 * which a later stroke or fill record paints; otherwise they finish with their own paint operator
 * such as f, S or B. Y values are negated on output, and state such as MoveToX/MoveToY,
 * CurBrushIdx, ClipRect and the current transform carries over to later records. Bitmap records
 * are range-checked with IsInRecord, may be skipped by band filtering, and are passed to
 * WriteImage; false marks counts, offsets or a brush handle that fail validation.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    public partial class PDFPdn : CFct
    {
        /// <summary>
        /// Returns true when the byte span from offset to offset + length lies inside a record of
        /// dataSize bytes. The length is compared with dataSize - offset instead of adding offset +
        /// length, and callers pass longs, so large counts cannot wrap. Example: offset 8, length
        /// 16, dataSize 20 gives 16 &lt;= 12, which is false. A length of 0 only checks that offset
        /// is within 0..dataSize, which is how the bitmap handlers check their bitmap-info offsets.
        /// </summary>
        private static bool IsInRecord(long offset, long length, int dataSize)
        {
            return offset >= 0 && length >= 0 && offset <= dataSize && length <= dataSize - offset;
        }

        /// <summary>
        /// Paints the path built by earlier records. It sets the brush colour (WriteColor's second
        /// argument false) and the pen colour (true) for whichever is not null, then writes the pen
        /// width with round cap 1. The f fill operator follows only when a brush is present, and
        /// nothing is written when both pen and brush are null. DataSize and pData are not read,
        /// and the method always returns true.
        /// </summary>
        internal bool DoFillPath(int DataSize, IntPtr pData)
        {
            bool PenNull, BrushNull;
            pc.ClsPdfOut pdf = this.pPdf;
            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                // In PDF, 'w' sets the line width and '1 J' selects the round line cap.
                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pdf, str, false);

                if (!BrushNull)
                    WritePdfText(pdf, "f ", false);
            }

            return true;
        }

        /// <summary>
        /// Fills each rectangle of a region record with the colour of the brush named by ihBrush.
        /// The data at pData is a StrFillRgn, then a StrRgnDataHeader, then nCount RECT entries.
        /// Each rectangle becomes its own 're f', so the output does not depend on any open path. A
        /// region with zero rectangles writes nothing and returns true.
        /// </summary>
        internal bool DoFillRgn(int DataSize, IntPtr pData)
        {
            pc.ClsPdfOut pdf = this.pPdf;
            COp.RECT r = new COp.RECT();

            uint color = 0xFFFFFF;
            pc.StrFillRgn str = new pc.StrFillRgn();
            str = (pc.StrFillRgn)Marshal.PtrToStructure(pData, typeof(pc.StrFillRgn));

            // The region header must fit inside the record before it is read; the rectangle array
            // is checked separately once its count is known.
            if (!IsInRecord(Marshal.SizeOf(str), Marshal.SizeOf(typeof(pc.StrRgnDataHeader)), DataSize))
                return false;

            // Get the rectangle data 
            IntPtr pRectData = (IntPtr)((Int64)pData + Marshal.SizeOf(str));

            // Get the rect data header
            pc.StrRgnDataHeader rgnDataHeader = new pc.StrRgnDataHeader();
            rgnDataHeader = (pc.StrRgnDataHeader)Marshal.PtrToStructure(pRectData,
                typeof(pc.StrRgnDataHeader));
            int count = rgnDataHeader.nCount;

            if (count != 0)
            {
                // nRgnSize must equal the byte size of exactly count rectangles, so count 3
                // expects 48 with 16-byte RECTs. When it differs the record draws nothing but
                // still returns true, unlike the range failures below, which return false.
                if (count * Marshal.SizeOf(rgnDataHeader.rcBound) != rgnDataHeader.nRgnSize)
                {
                    return true;
                }

                // A negative count is rejected first, and the array size is multiplied in long so
                // a huge count cannot overflow Int32 before IsInRecord compares it.
                if (count < 0 || !IsInRecord((long)Marshal.SizeOf(str) + Marshal.SizeOf(rgnDataHeader),
                    (long)count * Marshal.SizeOf(typeof(COp.RECT)), DataSize))
                    return false;

                // The brush index must address an in-use slot of HandleTable before its colour is
                // read.
                if (str.ihBrush < 0 || str.ihBrush >= HandleTableSize || !HandleTable[str.ihBrush].InUse)
                    return false;

                color = HandleTable[str.ihBrush].color;

                IntPtr pData1 = (IntPtr)((Int64)pRectData + Marshal.SizeOf(rgnDataHeader));

                for (int i = 0; i < count; i++)
                {
                    r = (COp.RECT)Marshal.PtrToStructure(pData1, typeof(COp.RECT));
                    pData1 = (IntPtr)((Int64)pData1 + Marshal.SizeOf(r));

                    // Both the fill and the stroke colour are set to the brush colour for every
                    // rectangle.
                    WriteColor(color, false);
                    WriteColor(color, true);

                    // RECT edges are treated as inclusive, so one is added: left 10 and right 19
                    // give width 10. Top and height are both negated for the upward PDF y axis.
                    // With top 5 and bottom 9 the origin is (10, -5) and the height -5, covering y
                    // -5 down to -10.
                    int width = r.right - r.left + 1;
                    int height = r.bottom - r.top + 1;

                    string str1 = string.Format("{0} {1} {2} {3} re f ",
                        r.left, -r.top, width, -height);

                    WritePdfText(pdf, str1, false);
                }
            }

            return true;
        }

        /// <summary>
        /// Stores the record bounds in ClipRect and sets the IntersectClipRect flag; nothing is
        /// written to the PDF here. Each call overwrites the stored rectangle with the new bounds.
        /// Always returns true.
        /// </summary>
        internal bool DoIntersectClipRect(pc.StrRectangle rect)
        {
            ClipRect.left = rect.BoundsLeft;
            ClipRect.right = rect.BoundsRight;
            ClipRect.top = rect.BoundsTop;
            ClipRect.bottom = rect.BoundsBottom;
            IntersectClipRect = true;

            return true;
        }

        /// <summary>
        /// Draws a line from (x1, y1) to (x2, y2) with the width, colour and end cap that
        /// GetLogPen2 reports for the current pen. The segment is still emitted when the pen is
        /// null but a path is open, because inside a path DoLineTo2 writes only geometry.
        /// </summary>
        internal bool DoLineTo(int x1, int y1, int x2, int y2)
        {
            bool PenNull;
            int endCap = 0;
            int join = 0;

            pc.LOGPEN logPen = GetLogPen2(out PenNull, out endCap, out join);

            if (!PenNull || WritingPath)
            {
                DoLineTo2(x1, y1, x2, y2, logPen.lopnWidthX, logPen.lopnColor, endCap);
            }

            return true;
        }

        /// <summary>
        /// Writes a line in one of two forms. While a path is open, or while the current record is
        /// EmfCloseFigure, only 'x2 -y2 l' is appended, extending the existing subpath from its
        /// current point; x1 and y1 are not used. Otherwise a standalone stroked segment is
        /// written: pen colour, width, cap style, then 'm ... l S'. EndCapStyle 0 maps to PDF cap 1
        /// (round) and any other value to 0 (butt).
        /// </summary>
        internal bool DoLineTo2(int x1, int y1, int x2, int y2,
            int width, UInt32 color, int EndCapStyle)
        {
            string str;

            pc.ClsPdfOut pdf = this.pPdf;

            // In banded output both end points go through RoundAdj before formatting, so both
            // branches below use the adjusted values.
            if (InWebHpn)
            {
                RoundAdj(ref x1, ref y1);
                RoundAdj(ref x2, ref y2);
            }

            if (WritingPath || RecType == EmfPlusRecordType.EmfCloseFigure)
            {
                str = string.Format("{0} {1} l ", x2, -y2);
                WritePdfText(pdf, str, false);
            }
            else
            {
                WriteColor(color, true);

                str = string.Format("{0} w {1} J ", width, EndCapStyle == 0 ? 1 : 0);
                WritePdfText(pdf, str, false);

                str = string.Format("{0} {1} m {2} {3} l S ",
                    x1, -y1, x2, -y2);

                WritePdfText(pdf, str, false);
            }

            return true;
        }


        /// <summary>
        /// Draws a masked bitmap as two images at the same destination. The mask is written first,
        /// inside a q/Q pair, with SRCPAINT. The source image follows with SRCAND when WriteImage
        /// reports that the mask was drawn, or SRCCOPY when it was not. Both images use
        /// cxDest/cyDest as their source and destination size.
        /// </summary>
        internal bool DoMaskBlt(EmfPlusRecordType type,
            int flags, int DataSize, IntPtr pData)
        {
            pc.ClsPdfOut pdf = this.pPdf;
            // The offsets stored in the record are treated as counted from 8 bytes before pData.
            // So 8 is subtracted before they are compared with DataSize or added to pData.
            // Example: offBitsSrc 100 reads bits starting at pData + 92.
            int hdrOffsetSize = 8;

            bool fHasMask = false;

            pc.StrMaskBlt str = new pc.StrMaskBlt();
            str = (pc.StrMaskBlt)Marshal.PtrToStructure(pData, typeof(pc.StrMaskBlt));

            // A bitmap part is validated only when its byte count is nonzero: its bits must fit
            // completely, and its bitmap-info offset must fall inside the record (length 0 checks
            // the start only).
            if (str.cbBitsMask != 0 &&
                (!IsInRecord((long)str.offBitsMask - hdrOffsetSize, str.cbBitsMask, DataSize) ||
                 !IsInRecord((long)str.offBmiMask - hdrOffsetSize, 0, DataSize)))
                return false;
            if (str.cbBitsSrc != 0 &&
                (!IsInRecord((long)str.offBitsSrc - hdrOffsetSize, str.cbBitsSrc, DataSize) ||
                 !IsInRecord((long)str.offBmiSrc - hdrOffsetSize, 0, DataSize)))
                return false;

            UInt32 offset = str.offBmiMask - (UInt32)hdrOffsetSize;
            IntPtr pBmi = (IntPtr)((Int64)pData + (Int32)offset);

            offset = str.offBitsMask - (UInt32)hdrOffsetSize;
            IntPtr pBits = (IntPtr)((Int64)pData + (Int32)offset);
            byte[] bmBits = new byte[str.cbBitsMask];
            // The mask bits are copied into a managed array, while pBits still points at the same
            // bytes; WriteImage receives both.
            Marshal.Copy((IntPtr)((Int64)pData + (Int32)offset), bmBits, 0, (Int32)str.cbBitsMask);


            // HPN processing
            if (InWebHpn && FilterHpnRecords && WebRecY != null && RecNo < WebRecCount)
            {
                // When the pen moved out of the band, then we don't "draw"
                int y = WebRecY[RecNo];
                // WebRecY is indexed by record number. A record whose y is at or beyond
                // WebBandLimitHeight lies outside the current band and is skipped, but still
                // returns true.
                if (y >= WebBandLimitHeight)
                {
                    return true;
                }

                // for the first band, any negative is skipped too.
                if (WebPageBandNo == 0)
                {
                    if (y < 0)
                        return true;
                }
            }

            // 'q' saves the graphics state, so whatever WriteImage sets while drawing the mask is
            // undone by the 'Q' before the source image is drawn.
            WritePdfText(pdf, "q ", false);
            fHasMask = WriteImage(str.xMask, str.yMask,
                str.cxDest, str.cyDest, str.xDest, str.yDest, str.cxDest, str.cyDest,
                pBmi, pBits, bmBits, SRCPAINT, (int)str.iUsageMask);
            WritePdfText(pdf, "Q ", true);

            offset = str.offBmiSrc - (UInt32)hdrOffsetSize;
            pBmi = (IntPtr)((Int64)pData + (Int32)offset);

            offset = str.offBitsSrc - (UInt32)hdrOffsetSize;
            pBits = (IntPtr)((Int64)pData + (Int32)offset);
            bmBits = new byte[str.cbBitsSrc];
            Marshal.Copy((IntPtr)((Int64)pData + (Int32)offset), bmBits, 0, (Int32)str.cbBitsSrc);

            // The second image takes the source bitmap from xSrc/ySrc; its raster operation
            // depends on fHasMask so that it combines with the mask already drawn.
            return WriteImage(str.xSrc, str.ySrc, str.cxDest, str.cyDest,
                str.xDest, str.yDest, str.cxDest, str.cyDest,
                pBmi, pBits, bmBits, (fHasMask ? SRCAND : SRCCOPY), (int)str.iUsageSrc);
        }

        /// <summary>
        /// Starts a new subpath at (x, -y) with the PDF 'm' operator; MoveToX and MoveToY are left
        /// unchanged here. Always returns true.
        /// </summary>
        internal bool DoMoveTo(int x, int y)
        {
            pc.ClsPdfOut pdf = this.pPdf;
            string str = string.Format("{0} {1} m ", x, -y);
            WritePdfText(pdf, str, false);
            return true;
        }

        /// <summary>
        /// Converts a cubic Bézier record with 16-bit points into PDF 'c' operators; count (x, y)
        /// Int16 pairs follow the StrPolyBezier16 header. In a plain PolyBezier the first point is
        /// the start and each later group of three points is one curve. In PolyBezierTo every point
        /// belongs to a curve, and the start is the previous end point. The last point is saved in
        /// MoveToX/MoveToY for later To records.
        /// </summary>
        internal bool DoPolyBezier16(int DataSize, IntPtr pData,
            bool PolyBezierTo)
        {
            pc.ClsPdfOut pdf = this.pPdf;
            int[] arrayX = null;
            int[] arrayY = null;
            string str = "";
            bool PenNull = true, BrushNull = true;

            pc.StrPolyBezier16 str16 = new pc.StrPolyBezier16();
            str16 = (pc.StrPolyBezier16)Marshal.PtrToStructure(pData, typeof(pc.StrPolyBezier16));
            int count = str16.count;

            // Each point takes 2 * 2 bytes, so count points need 4 * count bytes after the header;
            // the product is formed in long.
            if (count < 0 || !IsInRecord(Marshal.SizeOf(str16), (long)count * 2 * sizeof(Int16), DataSize))
                return false;

            if (count != 0)
            {
                int k = Marshal.SizeOf(str16);//Calculate the cbPolyData offset;

                arrayX = new int[count];
                arrayY = new int[count];

                for (int i = 0; i < count; i++)
                {
                    // Coordinates are read as signed 16-bit values and widened to int.
                    arrayX[i] = Marshal.ReadInt16(pData, k);
                    k += Marshal.SizeOf(Type.GetType("System.Int16"));

                    arrayY[i] = Marshal.ReadInt16(pData, k);
                    k += Marshal.SizeOf(Type.GetType("System.Int16"));
                }

                // Colours and width are written only when this record paints itself. Inside a path
                // only the geometry is appended, and a later path record paints it.
                if (!this.WritingPath)
                {
                    pc.LOGPEN logPen = GetLogPen(out PenNull);
                    pc.LOGBRUSH logBrush = new pc.LOGBRUSH();
                    BrushNull = true;
                    // With a null pen and no brush there is nothing to paint, so the record is
                    // dropped before any output.
                    if (PenNull)
                    {
                        if (BrushNull)
                            return true;
                    }

                    if (!BrushNull)
                    {
                        WriteColor(logBrush.lbColor, false);
                    }
                    if (!PenNull)
                    {
                        WriteColor(logPen.lopnColor, true);
                    }

                    str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                    WritePdfText(pdf, str, false);
                }

                if (PolyBezierTo)
                {
                    // In the To variant all count points are curve points, so k starts at 0.
                    // Outside a path an 'm' to the previous end point (MoveToX, MoveToY) is
                    // prepended. Inside a path str stays empty, and the curves continue from the
                    // path's current point.
                    k = 0;
                    if (this.WritingPath)
                    {
                        // No move-to for a path, for sure
                    }
                    else  //  Create the move-to from the previous End Point
                    {
                        str = string.Format("{0} {1} m ", MoveToX, -MoveToY);
                    }
                }
                else
                {
                    // The first point is the start of the curve set, so curve points begin at
                    // index 1.
                    str = string.Format("{0} {1} m ", arrayX[0], -arrayY[0]);
                    k = 1;
                }
                // Points are consumed three at a time: two control points and an end point. A
                // trailing group of fewer than three is dropped. With count 6 and k starting at 1,
                // points 1 to 3 form one curve; then k is 4, and 4 + 3 > 6 stops the loop, so
                // points 4 and 5 are not drawn.
                while (k < count)
                {
                    if (k + 3 > count)
                        break;
                    str += string.Format("{0} {1} {2} {3} {4} {5} c ",
                        arrayX[k], -arrayY[k], arrayX[k + 1], -arrayY[k + 1],
                        arrayX[k + 2], -arrayY[k + 2]);

                    k += 3;
                }

                // The record's last point becomes the start for the next To record, even if it
                // belonged to a dropped trailing group.
                if (count > 0)
                {
                    MoveToX = arrayX[count - 1];
                    MoveToY = arrayY[count - 1];
                }

                // All move and curve operators go out in one WritePdfText call. The paint operator
                // follows: f for brush only, S for pen only, otherwise B.
                WritePdfText(pdf, str, false);
                if (!this.WritingPath)
                {
                    if (PenNull && !BrushNull)
                        WritePdfText(pdf, "f ", false);
                    else if (!PenNull && BrushNull == true)
                        WritePdfText(pdf, "S ", false);
                    else
                        WritePdfText(pdf, "B ", false);
                }
            }

            return true;
        }

        /// <summary>
        /// Handles polygon and polyline records whose points are 32-bit (x, y) pairs; the header is
        /// read with the StrPolygon16 layout to get count. The first point opens the subpath with
        /// 'm' and the others are joined with 'l'. A stroked EmfPolygon is closed with 'h'.
        /// EmfPolyline and EmfPolyLineTo get BrushNull forced on, and EmfPolyLineTo also stores its
        /// last point in MoveToX/MoveToY.
        /// </summary>
        internal bool DoPolygon(EmfPlusRecordType type, int DataSize, IntPtr pData)
        {
            bool PenNull, BrushNull;

            pc.ClsPdfOut pdf = this.pPdf;
            int[] x = null;
            int[] y = null;

            pc.StrPolygon16 pol16 = new pc.StrPolygon16();
            pol16 = (pc.StrPolygon16)Marshal.PtrToStructure(pData, typeof(pc.StrPolygon16));
            int count = pol16.count;
            int k = Marshal.SizeOf(pol16);

            // The header size is the start offset, and each point needs 8 bytes; a negative count
            // is rejected before the range test.
            if (count < 0 || !IsInRecord(k, (long)count * 2 * sizeof(Int32), DataSize))
                return false;

            x = new int[count];
            y = new int[count];

            for (int i = 0; i < count; i++)
            {
                x[i] = Marshal.ReadInt32(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int32"));

                y[i] = Marshal.ReadInt32(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int32"));
            }

            // Pen and brush are looked up only after the points are read. When both are null, the
            // points are discarded and nothing is written.
            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)//Nonzero logpen or solid brush
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pdf, str, false);

                for (int i = 0; i < count; i++)
                {
                    str = string.Format("{0} {1} ", x[i], -y[i]);
                    if (i == 0)
                        str += "m ";
                    else
                        str += "l ";

                    WritePdfText(pdf, str, false);
                }

                // Only the To variant records its last point as the new current position.
                if (count > 0 && type == EmfPlusRecordType.EmfPolyLineTo)
                {
                    MoveToX = x[count - 1];
                    MoveToY = y[count - 1];
                }

                // Inside a path the outline is left open and unpainted so that a later path record
                // can close, fill or stroke it.
                if (!WritingPath)
                {
                    if (type == EmfPlusRecordType.EmfPolyline ||
                        type == EmfPlusRecordType.EmfPolyLineTo)
                        BrushNull = true;

                    if (PenNull && !BrushNull)
                    {
                        WritePdfText(pdf, "f ", false);
                    }
                    else if (!PenNull && BrushNull == true)
                    {
                        if (type == EmfPlusRecordType.EmfPolygon)
                            WritePdfText(pdf, "h S ", false);
                        else
                            WritePdfText(pdf, "S ", false);
                    }
                    else
                    {
                        WritePdfText(pdf, "B ", false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Follows DoPolygon's output rules for 16-bit points, with two additions. A band filter
        /// drops shapes that lie entirely below the current band. EmfPolygon16 is closed by a line
        /// back to its first point when its last point differs. EmfPolylineTo16 writes no 'm', so
        /// its first point is joined by 'l' to the current point left by the previous record.
        /// </summary>
        internal bool DoPolygon16(EmfPlusRecordType type,
            int DataSize, IntPtr pData)
        {
            pc.ClsPdfOut pdf = this.pPdf;

            int firstx = 0;
            int firsty = 0;
            int lastx = 0;
            int lasty = 0;

            int[] arrayX = null;
            int[] arrayY = null;
            pc.StrPolygon16 str16 = new pc.StrPolygon16();

            str16 = (pc.StrPolygon16)Marshal.PtrToStructure(pData, typeof(pc.StrPolygon16));
            int count = str16.count;
            int k = Marshal.SizeOf(str16);

            if (count < 0 || !IsInRecord(k, (long)count * 2 * sizeof(Int16), DataSize))
                return false;

            arrayX = new int[count];
            arrayY = new int[count];
            // outsideBand ends as the smallest y among the points, capped at 2 * WebBandHeight.
            // Example: with WebBandHeight 100, points at y 120 and 150 give 120, so the shape is
            // skipped when filtering; points at y 40 and 150 give 40, so it is drawn. A record
            // with no points keeps the starting value and is skipped whenever WebBandHeight is not
            // negative.
            int outsideBand = 2 * this.WebBandHeight;

            for (int i = 0; i < count; i++)
            {
                arrayX[i] = Marshal.ReadInt16(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int16"));

                arrayY[i] = Marshal.ReadInt16(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int16"));

                if (arrayY[i] < outsideBand)
                    outsideBand = arrayY[i];
            }

            // HPN processing - skip over this pen if its not in this band
            if (InWebHpn && FilterHpnRecords)
            {
                // outside band filtering
                if (outsideBand >= WebBandHeight)
                    return true;
            }

            bool PenNull, BrushNull;
            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)//Nonzero logpen or solid brush
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pdf, str, false);

                for (int i = 0; i < count; i++)
                {
                    str = string.Format("{0} {1} ", arrayX[i], -arrayY[i]);
                    // firstx/firsty are captured only when an 'm' is written, which happens for
                    // every type except EmfPolylineTo16.
                    if (i == 0 && type != EmfPlusRecordType.EmfPolylineTo16)
                    {
                        str += "m ";
                        firstx = arrayX[i];
                        firsty = arrayY[i];
                    }
                    else
                        str += "l ";

                    WritePdfText(pdf, str, false);

                    lastx = arrayX[i];
                    lasty = arrayY[i];
                }

                // The closing edge is an explicit line, so it belongs to the path for filling as
                // well as stroking.
                if (type == EmfPlusRecordType.EmfPolygon16)
                {
                    if (firstx != lastx || firsty != lasty)
                    {
                        str = string.Format("{0} {1} l ", firstx, -firsty);
                        WritePdfText(pdf, str, false);
                    }
                }

                if (type == EmfPlusRecordType.EmfPolylineTo16 && count > 0)
                {
                    MoveToX = arrayX[count - 1];
                    MoveToY = arrayY[count - 1];
                }
                if (!WritingPath)
                {
                    if (type == EmfPlusRecordType.EmfPolyline16)
                        BrushNull = true;

                    if (PenNull && !BrushNull)
                    {
                        WritePdfText(pdf, "f ", false);
                    }
                    else if (!PenNull && BrushNull == true)
                    {
                        if (type == EmfPlusRecordType.EmfPolygon16)
                            WritePdfText(pdf, "h S ", false);
                        else
                            WritePdfText(pdf, "S ", false);
                    }
                    else
                    {
                        WritePdfText(pdf, "B ", false);
                    }
                }
            }
        
            return true;
        }

        /// <summary>
        /// Writes several polygons or polylines from one record. After the header come polyCount
        /// Int32 point counts, then pointCount (x, y) Int16 pairs shared by all of them; each
        /// sub-polygon starts with its own 'm'. Fills follow UseEOFillMode, choosing f* or B* for
        /// the even-odd rule. The paint operator is written with WritePdfText's third argument
        /// true, unlike the geometry.
        /// </summary>
        internal bool DoPolyPolygon16(EmfPlusRecordType type,
            int DataSize, IntPtr pData)
        {
            bool PenNull, BrushNull;

            pc.ClsPdfOut pdf = this.pPdf;

            int[] x = null;
            int[] y = null;
            int[] PolyCount = null;
            pc.StrPolyPolygon16 str16 = new pc.StrPolyPolygon16();

            str16 = (pc.StrPolyPolygon16)Marshal.PtrToStructure(pData, typeof(pc.StrPolyPolygon16));
            int polyCount = str16.PolyCount;
            int pointCount = str16.PointCount;
            int k = Marshal.SizeOf(str16);

            // The count array and the point array must both fit after the header, which takes
            // polyCount * 4 + pointCount * 4 bytes.
            if (polyCount < 0 || pointCount < 0 ||
                !IsInRecord(k, (long)polyCount * sizeof(Int32) + (long)pointCount * 2 * sizeof(Int16), DataSize))
                return false;

            PolyCount = new int[polyCount];

            long totalPoints = 0;
            for (int i = 0; i < polyCount; i++)
            {
                PolyCount[i] = Marshal.ReadInt32(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int32"));

                // Each sub-count must be non-negative, and their sum, kept in long, must not
                // exceed pointCount. This keeps cPoint + i inside the x and y arrays in the
                // drawing loop; points beyond the sum are read but not drawn.
                if (PolyCount[i] < 0)
                    return false;
                totalPoints += PolyCount[i];
            }

            if (totalPoints > pointCount)
                return false;

            x = new int[pointCount];
            y = new int[pointCount];

            for (int i = 0; i < pointCount; i++)
            {
                x[i] = Marshal.ReadInt16(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int16"));

                y[i] = Marshal.ReadInt16(pData, k);
                k += Marshal.SizeOf(Type.GetType("System.Int16"));
            }

            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)//Nonzero logpen or solid brush
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pdf, str, false);

                // cPoint is the index of the first point of polygon j. Example: counts {3, 4} with
                // pointCount 7 draw points 0..2 as the first polygon and 3..6 as the second.
                int cPoint = 0;

                for (int j = 0; j < polyCount; j++)
                {
                    for (int i = 0; i < PolyCount[j]; i++)
                    {
                        str = string.Format("{0} {1} ", x[cPoint + i], -y[cPoint + i]);
                        if (i == 0)
                            str += "m ";
                        else
                            str += "l ";

                        WritePdfText(pdf, str, false);    
                    }
                    cPoint += PolyCount[j];
                }

                if (!WritingPath)
                {
                    // EmfPolyPolyline16 is stroked only: BrushNull is forced on before the
                    // operator is chosen.
                    if (type == EmfPlusRecordType.EmfPolyPolyline16)
                        BrushNull = true;

                    if (PenNull && !BrushNull)
                    {
                        if (UseEOFillMode())
                            WritePdfText(pdf, "f* ", true);
                        else
                            WritePdfText(pdf, "f ", true);
                    }
                    else if (!PenNull && BrushNull == true)
                    {
                        if (type == EmfPlusRecordType.EmfPolyPolygon16)
                            WritePdfText(pdf, "h S ", true);
                        else
                            WritePdfText(pdf, "S ", true);
                    }
                    else
                    {
                        if (UseEOFillMode())
                            WritePdfText(pdf, "B* ", true);
                        else
                            WritePdfText(pdf, "B ", true);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Draws a plain or rounded rectangle from the record bounds. EmfRectangle gives a PDF
        /// 're'. Any other type builds a rounded outline from four straight edges and four corner
        /// curves, using CornerWidth and CornerHeight. Outside a path the outline is written once
        /// per paint operation, because each PDF paint operator ends the current path: first with
        /// 'f' for the brush, then again with 'S' for the pen.
        /// </summary>
        internal bool DoRectangle(EmfPlusRecordType type,
            pc.StrRectangle rect, int CornerWidth, int CornerHeight)
        {
            bool PenNull, BrushNull;
            pc.ClsPdfOut pdf = this.pPdf;

            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            // White solid brush should be considered NULL brush for
            // PDF printers
            if ((logBrush.lbColor & 0xFF000000) != 0 &&
                (logBrush.lbColor & 0xFFFFFF) == 0xFFFFFF)
                BrushNull = true;

            if (!PenNull || !BrushNull)//Nonzero logpen or solid brush
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                // The width text is written only outside a path; the colour calls above run in
                // both cases.
                if (!WritingPath)
                    WritePdfText(pdf, str, false);

                // Width and height are plain differences of the bounds: left 10 and right 30 give
                // 20.
                int width = rect.BoundsRight - rect.BoundsLeft;
                int height = rect.BoundsBottom - rect.BoundsTop;

                if (type == EmfPlusRecordType.EmfRectangle)//Standard rectangle
                {
                    if (WritingPath)
                    {
                        str = string.Format("{0} {1} {2} {3} re ",
                            rect.BoundsLeft, -rect.BoundsTop, width, -height);
                        WritePdfText(pdf, str, false);
                    }
                    else
                    {
                        if (!BrushNull)
                        {
                            int width1 = width;
                            int height1 = height;
                            // In banded output the filled rectangle is one unit narrower than the
                            // given width.
                            if (InWebHpn)
                                width1 -= 1;
                            height -= 1;
                            str = string.Format("{0} {1} {2} {3} re f ",
                                rect.BoundsLeft, -rect.BoundsTop, width1, -height1);
                            WritePdfText(pdf, str, false);
                        }
                        if (!PenNull)
                        {
                            str = string.Format("{0} {1} {2} {3} re S ",
                                rect.BoundsLeft, -rect.BoundsTop, width, -height);
                            WritePdfText(pdf, str, false);
                        }
                    }
                }
                else//Round-corner rectangle
                {
                    int[] x = new int[4];
                    int[] y = new int[4];

                    // Each corner size is capped at one less than half the side, so the straight
                    // edges keep a positive length. Example: width 20 with CornerWidth 15 becomes
                    // 9, giving x[1] = left + 9 and x[2] = left + 11.
                    if (CornerWidth >= width / 2)
                        CornerWidth = width / 2 - 1;
                    if (CornerHeight >= height / 2)
                        CornerHeight = height / 2 - 1;

                    // Along each axis, index 0 is the near edge, 1 where the first corner curve
                    // ends, 2 where the next corner curve begins, and 3 the far edge.
                    x[0] = rect.BoundsLeft;
                    x[1] = rect.BoundsLeft + CornerWidth;
                    x[2] = rect.BoundsLeft + width - CornerWidth;
                    x[3] = rect.BoundsLeft + width;
                    y[0] = (int)rect.BoundsTop;
                    y[1] = (int)rect.BoundsTop + CornerHeight;
                    y[2] = (int)rect.BoundsTop + height - CornerHeight;
                    y[3] = (int)rect.BoundsTop + height;

                    // The outline starts on the left edge just below the top-left corner, curves
                    // onto the top edge, and runs clockwise on screen. Each corner is one cubic
                    // whose two control points both sit on the sharp corner of the rectangle. The
                    // final 'l' returns to the starting point.
                    str = string.Format("{0} {1} m ", x[0], -y[1]) +
                    string.Format("{0} {1} {2} {3} {4} {5} c ", x[0], -y[0],
                        x[0], -y[0], x[1], -y[0]) +
                    string.Format("{0} {1} l ", x[2], -y[0]) +
                    string.Format("{0} {1} {2} {3} {4} {5} c ", x[3], -y[0],
                        x[3], -y[0], x[3], -y[1]) +
                    string.Format("{0} {1} l ", x[3], -y[2]) +
                    string.Format("{0} {1} {2} {3} {4} {5} c ", x[3], -y[3],
                        x[3], -y[3], x[2], -y[3]) +
                    string.Format("{0} {1} l ", x[1], -y[3]) +
                    string.Format("{0} {1} {2} {3} {4} {5} c ", x[0], -y[3],
                        x[0], -y[3], x[0], -y[2]) +
                    string.Format("{0} {1} l ", x[0], -y[1]);

                    if (WritingPath)
                    {
                        WritePdfText(pdf, str, false);
                    }
                    else
                    {
                        if (!BrushNull)
                        {
                            WritePdfText(pdf, str, false);
                            WritePdfText(pdf, "f ", false);
                        }
                        if (!PenNull)
                        {
                            WritePdfText(pdf, str, false);
                            WritePdfText(pdf, "S ", false);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the object index from the first 32 bits of the record and makes it the current
        /// brush only when IsBrushHandleIdx accepts it. IDX_DC_BRUSH and any non-brush index leave
        /// CurBrushIdx unchanged. Always returns true.
        /// </summary>
        internal bool DoSelectObject(int DataSize, IntPtr pData)
        {
            UInt32 idx = (UInt32)Marshal.ReadInt32(pData);

            if (idx != IDX_DC_BRUSH)
            {
                if (IsBrushHandleIdx(idx))
                    CurBrushIdx = idx;
            }
            return true;
        }

        /// <summary>
        /// Validates and copies the source bitmap of a stretch record, then passes it to WriteImage
        /// with the record's raster operation and its source and destination rectangles. When
        /// cbBitsSrc is 0 no range check runs, and an empty bits array is passed. The band filter
        /// runs after the copy and can skip the record while still returning true.
        /// </summary>
        internal bool DoStretchBlt(int DataSize, IntPtr pData)
        {
            int hdrOffsetSize = 8;

            pc.StrStretchBlt str = new pc.StrStretchBlt();
            str = (pc.StrStretchBlt)Marshal.PtrToStructure(pData, typeof(pc.StrStretchBlt));

            if (str.cbBitsSrc != 0 &&
                (!IsInRecord((long)str.offBitsSrc - hdrOffsetSize, str.cbBitsSrc, DataSize) ||
                 !IsInRecord((long)str.offBmiSrc - hdrOffsetSize, 0, DataSize)))
                return false;

            UInt32 offset = str.offBmiSrc - (UInt32)hdrOffsetSize;
            IntPtr pBmi = (IntPtr)((Int64)pData + (Int32)offset);

            offset = str.offBitsSrc - (UInt32)hdrOffsetSize;
            IntPtr pBits = (IntPtr)((Int64)pData + (Int32)offset);
            byte[] bmBits = new byte[str.cbBitsSrc];
            Marshal.Copy((IntPtr)((Int64)pData + (Int32)offset), bmBits, 0, (Int32)str.cbBitsSrc);

            // HPN processing - skip over this pen if its not in this band
            if (InWebHpn && FilterHpnRecords && WebRecY != null && RecNo < WebRecCount)
            {
                // outside band filtering
                // When the pen moved out of the band, then we don't "draw"
                int y = WebRecY[RecNo];
                if (y >= WebBandLimitHeight)
                {
                    return true;
                }

                // for the first band, any negative is skipped too.
                if (WebPageBandNo == 0)
                {
                    if (y < 0)
                        return true;
                }
            }
            return WriteImage(str.xSrc, str.ySrc, str.cxSrc, str.cySrc,
                str.xDest, str.yDest, str.cxDest, str.cyDest, 
                pBmi, pBits, bmBits, (int)str.dwRop, (int)str.iUsageSrc);
        }

        /// <summary>
        /// Same sequence as DoStretchBlt for a StrStretchDiBits record: range checks against the
        /// 8-byte offset base, a copy of cbBitsSrc bytes, band filtering by WebRecY[RecNo], then
        /// WriteImage with dwRop and iUsageSrc.
        /// </summary>
        internal bool DoStretchDiBits(int DataSize, IntPtr pData)
        {
            int hdrOffsetSize = 8;

            pc.StrStretchDiBits str = new pc.StrStretchDiBits();
            str = (pc.StrStretchDiBits)Marshal.PtrToStructure(pData, typeof(pc.StrStretchDiBits));

            if (str.cbBitsSrc != 0 &&
                (!IsInRecord((long)str.offBitsSrc - hdrOffsetSize, str.cbBitsSrc, DataSize) ||
                 !IsInRecord((long)str.offBmiSrc - hdrOffsetSize, 0, DataSize)))
                return false;

            UInt32 offset = str.offBmiSrc - (UInt32)hdrOffsetSize;
            IntPtr pBmi = (IntPtr)((Int64)pData + (Int32)offset);

            offset = str.offBitsSrc - (UInt32)hdrOffsetSize;
            IntPtr pBits = (IntPtr)((Int64)pData + (Int32)offset);
            byte[] bmBits = new byte[str.cbBitsSrc];
            Marshal.Copy((IntPtr)((Int64)pData + (Int32)offset), bmBits, 0, (Int32)str.cbBitsSrc);

            // HPN processing - skip over this pen if its not in this band
            if (InWebHpn && FilterHpnRecords && WebRecY != null && RecNo < WebRecCount)
            {
                // outside band filtering
                int y = WebRecY[RecNo];
                if (y >= WebBandLimitHeight)
                {
                    return true;
                }

                // for the first band, any negative is skipped too.
                if (WebPageBandNo == 0)
                {
                    if (y < 0)
                        return true;
                }
            }
            return WriteImage(str.xSrc, str.ySrc, str.cxSrc, str.cySrc,
                str.xDest, str.yDest, str.cxDest, str.cyDest, 
                pBmi, pBits, bmBits, (int)str.dwRop, (int)str.iUsageSrc);
        }

        /// <summary>
        /// Paints the current path with the pen and brush, using the end cap and join styles that
        /// GetLogPen2 reports, translated into PDF 'J' and 'j' numbers. The paint operator also
        /// closes the path: 'f' when there is no pen, 's' (close and stroke) when there is no
        /// brush, otherwise 'b' (close, fill and stroke).
        /// </summary>
        internal bool DoStrokeFillPath(int DataSize, IntPtr pData)
        {
            bool PenNull, BrushNull;
            pc.ClsPdfOut pdf = this.pPdf;
            int endCap = 0;
            int endCap1 = 0;
            int join = 0;
            int join1 = 0;

            pc.LOGPEN logPen = GetLogPen2(out PenNull, out endCap, out join);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                // Cap mapping: 0 becomes PDF cap 1 (round), 0x200 becomes 2 (projecting square),
                // and any other value becomes 0 (butt).
                if (endCap == 0)
                    endCap1 = 1;
                else if (endCap == 0x00000200)
                    endCap1 = 2;
                else
                    endCap1 = 0;


                // Join mapping: 0 becomes PDF join 1 (round), 0x1000 becomes 2 (bevel), and any
                // other value becomes 0 (miter).
                if (join == 0)
                    join1 = 1;
                else if (join == 0x00001000)
                    join1 = 2;
                else
                    join1 = 0;

                string str = string.Format("{0} w {1} J {2} j ", logPen.lopnWidthX, endCap1, join1);
                WritePdfText(pdf, str, false);

                if (PenNull)
                    WritePdfText(pdf, "f ", false);
                else if (BrushNull)
                    WritePdfText(pdf, "s ", false);
                else
                    WritePdfText(pdf, "b ", false);
            }

            return true;
        }

        /// <summary>
        /// Strokes the current path with 'S' after setting colours, width and round cap. The brush
        /// colour is set when present, but the path is not filled. Nothing is written when pen and
        /// brush are both null.
        /// </summary>
        internal bool DoStrokePath(int DataSize, IntPtr pData)
        {
            bool PenNull, BrushNull;
            pc.ClsPdfOut pdf = this.pPdf;

            pc.LOGPEN logPen = GetLogPen(out PenNull);
            pc.LOGBRUSH logBrush = GetLogBrush(out BrushNull);

            if (!PenNull || !BrushNull)
            {
                if (!BrushNull)
                {
                    WriteColor(logBrush.lbColor, false);
                }
                if (!PenNull)
                {
                    WriteColor(logPen.lopnColor, true);
                }

                string str = string.Format("{0} w 1 J ", logPen.lopnWidthX);
                WritePdfText(pdf, str, false);

                WritePdfText(pdf, "S ", false);
            }

            return true;
        }

        /// <summary>
        /// Emits the window-to-viewport mapping as a PDF 'cm' only when WriteMatrix is set, then
        /// clears the flag so repeated calls write nothing. Because 'cm' multiplies onto the
        /// existing transform, the previous mapping in CurSx, CurSy, CurTx and CurTy is first
        /// cancelled by its inverse, and then the new one is applied.
        /// </summary>
        internal bool DoWriteMatrix()
        {
            pc.ClsPdfOut pdf = this.pPdf;
            
            if (WriteMatrix)
            {
                string str;

                // The translation is the viewport origin minus the window origin, and the scale is
                // the ratio of viewport to window extents; ty is negated on output for the flipped
                // y axis.
                float tx = this.VpOrgX - WinOrgX; // offset
                float ty = this.VpOrgY - WinOrgY; // offset
                float sx = (float)VpExtX / (float)WinExtX;
                float sy = (float)VpExtY / (float)WinExtY;

                // The inverse of scale s and offset t is scale 1/s and offset -t/s, with the y
                // sign flipped to match. Example: CurSx 2 and CurTx 10 give 0.5 and -5, and the
                // old mapping then yields 2 * (0.5x - 5) + 10 = x. This step is skipped when the
                // stored mapping is already the identity.
                if (CurSx != 1 || CurSy != 1 || CurTx != 0 || CurTy != 0)
                {
                    float tx1 = CurTx / CurSx;
                    float ty1 = CurTy / CurSy;

                    str = string.Format("{0} 0 0 {1} {2} {3} cm ",
                        FloatToStr(1 / CurSx), FloatToStr(1 / CurSy),
                        FloatToStr(-tx1), FloatToStr(ty1));
                    WritePdfText(pdf, str, true);
                }

                str = string.Format("{0} 0 0 {1} {2} {3} cm ",
                    FloatToStr(sx), FloatToStr(sy), FloatToStr(tx), FloatToStr(-ty));
                WritePdfText(pdf, str, true);

                // The new mapping is stored so that the next call can cancel it.
                CurSx = sx;
                CurSy = sy;
                CurTx = tx;
                CurTy = ty;

                WriteMatrix = false;
            }

            return true;
        }

        /// <summary>
        /// Refreshes hMetaDC from GetMetaDC and converts count device points in pt to logical
        /// points with the Win32 DPtoLP call, returning its success flag.
        /// </summary>
        internal bool DPtoLP(COp.OP_POINT[] pt, int count)
        {
            hMetaDC = GetMetaDC();
            return COp.Win32.DPtoLP(hMetaDC, pt, count);
        }

        /// <summary>
        /// Appends one quarter of an ellipse, bounded by the box at (x, y) with the given width and
        /// height, to str as a single cubic. quad 0 runs from top-middle to right-middle, 1 from
        /// left-middle to top-middle, 2 from bottom-middle to left-middle and 3 from right-middle
        /// to bottom-middle. CenterDistX and CenterDistY set how far each control point lies from
        /// its end point along the tangent. Any other quad returns false and leaves str unchanged.
        /// </summary>
        internal bool DrawEllipseQuad(int quad, ref string str,
                            int x, int y, int width, int height, int CenterDistX, int CenterDistY,
                            bool ClockWise, bool IsPie)
        {
            int x0, y0, x1, y1, x2, y2, x3, y3;
            // The half extents use integer division, so an odd width of 11 gives rx 5, while the
            // right-hand end points still sit at x + 11.
            int rx = width / 2;
            int ry = height / 2;

            if (quad == 1)
            {
                x0 = x;          y0 = y + ry;
                x1 = x;          y1 = y + ry - CenterDistY;
                x2 = x + rx - CenterDistX; y2 = y;
                x3 = x + rx;     y3 = y;
            }
            else if (quad == 0)
            {
                x0 = x + rx;   y0 = y;
                x1 = x + rx + CenterDistX; y1 = y;
                x2 = x + width; y2 = y + ry - CenterDistY;
                x3 = x + width; y3 = y + ry;
            }
            else if (quad == 3)
            {
                x0 = x + width; y0 = y + ry;
                x1 = x + width; y1 = y + ry + CenterDistY;
                x2 = x + rx + CenterDistX; y2 = y + height;
                x3 = x + rx;      y3 = y + height;
            }
            else if (quad == 2)
            {
                x0 = x + rx;     y0 = y + height;
                x1 = x + rx - CenterDistX; y1 = y + height;
                x2 = x;          y2 = y + ry + CenterDistY;
                x3 = x;          y3 = y + ry;
            }
            else  //  Error!
            {
                return false;
            }

            // An empty str marks the first quarter, which must write its start point: 'm' opens a
            // new subpath, while for a pie 'l' joins the arc to the current point. Later quarters
            // append only control and end points, relying on the previous quarter ending where
            // this one starts.
            int len = str.Length;

            // ClockWise walks the quarter from point 0 to point 3; otherwise the same four points
            // are used in reverse order, so the curve's shape is the same either way.
            if (ClockWise)
            {
                if (len == 0)
                {
                if (IsPie)
                    str += string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", x0, -y0, x1, -y1, x2, -y2, x3, -y3);
                else
                    str += string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", x0, -y0, x1, -y1, x2, -y2, x3, -y3);
                }
                else
                {
                    str += string.Format("{0} {1} {2} {3} {4} {5} c ", x1, -y1, x2, -y2, x3, -y3);
                }
            }
            else
            {
                if (len == 0)
                {
                    if (IsPie)
                        str += string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", x3, -y3, x2, -y2, x1, -y1, x0, -y0);
                    else
                        str += string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", x3, -y3, x2, -y2, x1, -y1, x0, -y0);
                } 
                else
                {
                    str += string.Format("{0} {1} {2} {3} {4} {5} c ", x2, -y2, x1, -y1, x0, -y0);
                }
            }
            return true;
        }
    }
}

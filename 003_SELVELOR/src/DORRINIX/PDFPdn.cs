/*
 * Translates recorded ellipse and clip-rectangle drawing calls into PDF content-stream text for
 * PDFPdn. DoEllipse reads a bounding rectangle from unmanaged memory and checks the current pen
 * and brush. It writes their colors and line settings, approximates the ellipse with four cubic
 * Bezier curves, and paints it unless a path is being recorded. DoExtSelectClipRgn maps a
 * rectangle to logical coordinates and stores it as the clip rectangle.
 */
using System;




using System.Runtime.InteropServices;

using pc = DORRINIX.COp;



namespace DORRINIX

{
    // <summary>

    // /pdn pdn

    // </summary>



//=============================================================================



    public partial class PDFPdn : CFct

    {



        // <summary>

        // DoEllipse

        // </summary>

        // <param name="DataSize">DataSize</param>

        // <param name="pData">pData</param>

        // <returns>Returns true(1) or false(0)</returns>

        internal bool DoEllipse(int DataSize, IntPtr pData) //hpdn

        {

            //  LOGPEN_ = 2 * sizeof(uint) + sizeof(POINT)

            bool PenIsNull;

            bool BrushIsNull;



            ClsPdfOut pPdfOut = this.pPdf;



            string TempBuf = "";



            StrRectangle rt;

            rt = new StrRectangle();

            // Conversion to Structure



            rt = (StrRectangle) Marshal.PtrToStructure(pData, typeof(StrRectangle));



            // find out if we have a pen and a brush



            LOGPEN pen = this.GetLogPen(out PenIsNull);



            LOGBRUSH brush = this.GetLogBrush(out BrushIsNull);



            // Nothing is written when both pen and brush are null, yet the method still returns
            // true.
            if (!(PenIsNull == true && BrushIsNull == true))

            {

                if ((BrushIsNull == false))

                {

                    WriteColor(brush.lbColor, false); // write nonstroke color

                }



                if ((PenIsNull == false))

                {

                    WriteColor(pen.lopnColor, true); // write stroke color

                }



                // PDF 'w' sets the line width from the pen width, and '1 J' selects round line
                // caps.
                TempBuf = string.Format("{0} w 1 J ", pen.lopnWidthX);



                this.WritePdfText(pPdfOut, TempBuf, false);



                long a, b, c, d, x, y, w, h;



                // Halving uses integer division, so an odd width truncates: a width of 101 puts
                // the center at X+50.
                int X = rt.BoundsLeft;

                int Y = rt.BoundsTop;

                int xW = rt.BoundsRight - rt.BoundsLeft;

                int yH = rt.BoundsBottom - rt.BoundsTop;



                int xH = xW / 2;

                int yV = yH / 2;



                //  this is the standard gdi/gdiplus circle1 calculation

                float k = 0.57f;



                // k scales each half-axis to a control-point offset, and the cast truncates:
                // half-width 50 gives wd 28, half-height 30 gives hd 17.
                int wd = (int)(xH * k);

                int hd = (int)(yV * k);



                // Y values are negated because the PDF y axis points up. The first segment moves
                // to the left midpoint and curves to the top midpoint, so bounds (0,0)-(100,60)
                // give 0 -30 m 0 -13 22 0 50 0 c.
                a = X;

                b = Y + yV;

                c = X;

                d = Y + yV - hd;

                x = X + xH - wd;

                y = Y;

                w = X + xH;

                h = Y;

                TempBuf += string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", a, -b, c, -d, x, -y, w, -h);



                // Each later segment continues from the previous end point, so only two control
                // points and an end point are written. This one runs from the top midpoint to the
                // right midpoint: 78 0 100 -13 100 -30 c in the same example.
                a = X + xH;

                b = Y;

                c = X + xH + wd;

                d = Y;

                x = X + xW;

                y = Y + yV - hd;

                w = X + xW;

                h = Y + yV;

                TempBuf += string.Format("{0} {1} {2} {3} {4} {5} c ", c, -d, x, -y, w, -h);



                // Right midpoint to bottom midpoint, giving 100 -47 78 -60 50 -60 c in the
                // example.
                a = X + xW;

                b = Y + yV;

                c = X + xW;

                d = Y + yV + hd;

                x = X + xH + wd;

                y = Y + yH;

                w = X + xH;

                h = Y + yH;

                TempBuf += string.Format("{0} {1} {2} {3} {4} {5} c ", c, -d, x, -y, w, -h);



                // Bottom midpoint back to the left midpoint, so the outline ends where it started.
                a = X + xH;

                b = Y + yH;

                c = X + xH - wd;

                d = Y + yH;

                x = X;

                y = Y + yV + hd;

                w = X;

                h = Y + yV;

                TempBuf += string.Format("{0} {1} {2} {3} {4} {5} c ", c, -d, x, -y, w, -h);



                this.WritePdfText(pPdfOut, TempBuf, false);



                // While a path is being recorded, the curves stay unpainted and join that path.
                // Otherwise 'h S' closes and strokes, 'f' fills, and 'B' fills then strokes.
                if (this.WritingPath == false)

                {

                    if (PenIsNull == false && BrushIsNull == true) this.WritePdfText(pPdfOut, "h S ", false);

                    else if (PenIsNull == true && BrushIsNull == false) this.WritePdfText(pPdfOut, "f ", false); // use winding number rule

                    else this.WritePdfText(pPdfOut, "B ", false);   // use winding number rule

                }

            }



            return true;

        }



        // <summary>

        // DoExtSelectClipRgn

        // </summary>

        // <param name="rect">rect</param>

        // <returns>Returns true(1) or false(0)</returns>

        internal bool DoExtSelectClipRgn(StrRectangle rect) //hpdn

        {

            // The two opposite corners are packed as points so DPtoLP can convert both in one
            // call.
            OP_POINT[] oppolist = new OP_POINT[2];

            oppolist[0].x = rect.BoundsLeft;

            oppolist[0].y = rect.BoundsTop;

            oppolist[1].x = rect.BoundsRight;

            oppolist[1].y = rect.BoundsBottom;



            //  logical coordinates

            this.DPtoLP(oppolist, 2);



            this.ClipRect.left = oppolist[0].x;

            this.ClipRect.top = oppolist[0].y;

            this.ClipRect.right = oppolist[1].x;

            this.ClipRect.bottom = oppolist[1].y;



            // Marks the stored rectangle as the clip to intersect with, and clears CropPict.
            this.IntersectClipRect = true;

            this.CropPict = false;



            return true;

        }



    }



}

/*
 * Provides angle and background helpers for the PDFPdn class. GetAngleD measures a point's
 * direction around a centre in screen coordinates, and GetAngleQuad maps such an angle to a
 * quadrant index. GetBkColor and GetBkMode read the background state from the metafile device
 * context and store its handle in hMetaDC. GetColorProfile returns a fixed hex-dump text block.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;


namespace DORRINIX
{
    public partial class PDFPdn : CFct
    {

        #region Functions: 10 - 79

        // 10 - internal double GetAngleD(int CtrX, int CtrY, int x, int y)

        /// <summary> 10 </summary>

        internal double GetAngleD(int CtrX, int CtrY, int x, int y)
        {

            double ret;

            // yy is negated because screen y grows downward, so angles rise counter-clockwise as
            // seen on screen; for centre (0,0) and point (0,-5), xx=0 and yy=5, giving 90.
            int xx = x - CtrX;
            int yy = CtrY - y;

            // When xx is 0 the result is fixed at 90 or -90, so a point equal to the centre (xx=0,
            // yy=0) yields 90 rather than the 0 Atan2 would give.
            if (xx == 0)
            {
                if (yy >= 0)
                    ret = 90D;
                else
                    ret = -90D;
            }
            else
            {
                // Atan2 gives radians in [-π, π], converted here to degrees; for xx=1 and yy=-1 it
                // gives -45.
                ret = Math.Atan2(yy, xx) * 180.0D / System.Math.PI;
            }
            // Moves negative results into [0, 360): -45 becomes 315 and -90 becomes 270.
            if (ret < 0)
                ret += 360D;
            return ret;
        }

        // 11 - internal int GetAngleQuad(double ang)

        /// <summary> 11 </summary>

        internal int GetAngleQuad(double ang)
        {

            // Strips whole turns from angles of 360 or more: 725 gives nn=2 and ang=5. Negative
            // angles are not reduced and fall through to quadrant 0.
            if (ang >= 360)
            {
                int nn;
                nn = (int)(ang / 360D);
                ang = ang - nn * 360d;
            }
            // Maps [0,90) to 0, [90,180) to 1, [180,270) to 2 and [270,360) to 3.
            if (ang >= 270)
                return 3;
            if (ang >= 180)
                return 2;
            if (ang >= 90)
                return 1;
            return 0;


        }

        // 12 - internal UInt32 GetBkColor()

        /// <summary> 12 </summary>

        internal UInt32 GetBkColor()
        {
            int nn;

            // Stores the handle in the hMetaDC field on every call, so later code that reads the
            // field sees the same context queried here.
            hMetaDC = GetMetaDC();

            nn = Win32.GetBkColor(hMetaDC);

            // The signed int from the Win32 call is cast to UInt32, keeping its bits.
            return (UInt32)nn;

        }

        // 13 - internal UInt32 GetBkMode()

        /// <summary> 13 </summary>

        internal UInt32 GetBkMode()
        {
            hMetaDC = GetMetaDC();

            return (UInt32)Win32.GetBkMode(hMetaDC);
        }

        /// <summary>
        /// Builds constant text from no input: rows of 16 space-separated two-digit hex values,
        /// each row ended by CRLF.
        /// </summary>
        string GetColorProfile()
        {
            string ss = "";
            ss += "00 00 02 30 41 44 42 45 02 10 00 00 6D 6E 74 72 " + "\r\n";
            ss += "52 47 42 20 58 59 5A 20 07 D0 00 08 00 0B 00 13 " + "\r\n";
            ss += "00 33 00 3B 61 63 73 70 41 50 50 4C 00 00 00 00 " + "\r\n";
            ss += "6E 6F 6E 65 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 F6 D6 00 01 00 00 00 00 D3 2D " + "\r\n";
            ss += "41 44 42 45 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 0A 63 70 72 74 00 00 00 FC 00 00 00 32 " + "\r\n";
            ss += "64 65 73 63 00 00 01 30 00 00 00 6B 77 74 70 74 " + "\r\n";
            ss += "00 00 01 9C 00 00 00 14 62 6B 70 74 00 00 01 B0 " + "\r\n";
            ss += "00 00 00 14 72 54 52 43 00 00 01 C4 00 00 00 0E " + "\r\n";
            ss += "67 54 52 43 00 00 01 D4 00 00 00 0E 62 54 52 43 " + "\r\n";
            ss += "00 00 01 E4 00 00 00 0E 72 58 59 5A 00 00 01 F4 " + "\r\n";
            ss += "00 00 00 14 67 58 59 5A 00 00 02 08 00 00 00 14 " + "\r\n";
            ss += "62 58 59 5A 00 00 02 1C 00 00 00 14 74 65 78 74 " + "\r\n";
            ss += "00 00 00 00 43 6F 70 79 72 69 67 68 74 20 32 30 " + "\r\n";
            ss += "30 30 20 41 64 6F 62 65 20 53 79 73 74 65 6D 73 " + "\r\n";
            ss += "20 49 6E 63 6F 72 70 6F 72 61 74 65 64 00 00 00 " + "\r\n";
            ss += "64 65 73 63 00 00 00 00 00 00 00 11 41 64 6F 62 " + "\r\n";
            ss += "65 20 52 47 42 20 28 31 39 39 38 29 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";

            ss += "00 00 00 00 00 00 00 00 00 00 00 00 58 59 5A 20 " + "\r\n";
            ss += "00 00 00 00 00 00 F3 51 00 01 00 00 00 01 16 CC " + "\r\n";
            ss += "58 59 5A 20 00 00 00 00 00 00 00 00 00 00 00 00 " + "\r\n";
            ss += "00 00 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n";
            ss += "02 33 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n";
            ss += "02 33 00 00 63 75 72 76 00 00 00 00 00 00 00 01 " + "\r\n";
            ss += "02 33 00 00 58 59 5A 20 00 00 00 00 00 00 9C 18 " + "\r\n";
            ss += "00 00 4F A5 00 00 04 FC 58 59 5A 20 00 00 00 00 " + "\r\n";
            ss += "00 00 34 8D 00 00 A0 2C 00 00 0F 95 58 59 5A 20 " + "\r\n";
            ss += "00 00 00 00 00 00 26 31 00 00 10 2F 00 00 BE 9C " + "\r\n";

            // The result is hex text, not bytes, so any conversion to binary is left to the
            // caller.
            return ss;

        }

        #endregion

    }
}

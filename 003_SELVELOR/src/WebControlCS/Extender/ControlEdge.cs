/*
 * Finds the horizontal runs of non-background pixels in an image. Prepare copies the image to a
 * Bitmap and treats the top-left pixel's colour as background. It then scans each row left to
 * right and stores each run as a ControlSpan in a list, which Spans returns. Call Prepare before
 * reading Spans.
 */
using System;

using System.Drawing;

namespace WebControlCS.Extender
{
    #region ControlSpan
    /// <summary>
    /// One run of pixels, given as its row and its first and last columns (inclusive), with -1
    /// meaning not set.
    /// </summary>
    public class ControlSpan
    {
        #region line
        /// <summary>
        /// 行
        /// </summary>
        public int Webline { get { return Weblocalm_line; } set { Weblocalm_line = value; } }
        /// <summary>
        /// 开始位置
        /// </summary>
        public int startx { get { return Weblocalm_startx; } set { Weblocalm_startx = value; } }
        /// <summary>
        /// 结束位置
        /// </summary>
        public int endx { get { return Weblocalm_endx; } set { Weblocalm_endx = value; } }
        /// <summary>
        /// line局部变量
        /// </summary>
        private int Weblocalm_line = -1;
        /// <summary>
        /// startx局部变量
        /// </summary>
        private int Weblocalm_startx = -1;
        /// <summary>
        /// endx局部变量
        /// </summary>
        private int Weblocalm_endx = -1;
        #endregion
    }
    #endregion
    #region ControlEdge
    public class ControlEdge
    {
        #region protrcted varable
        /// <summary>
        /// Holds the spans from the latest Prepare, ordered by row and then left to right; Spans
        /// returns this same list.
        /// </summary>
        protected System.Collections.ArrayList ar = new System.Collections.ArrayList();
        #endregion
        #region public mothod
        #region void Prepare(System.Drawing.Image controlwebimage)
        public void Prepare(System.Drawing.Image controlwebimage)
        {
            try
            {
                // If this copy throws, the catch keeps the earlier spans, because the list is only
                // cleared after it.
                Bitmap ccc = new Bitmap(controlwebimage);
                ar.Clear();
                if (ccc.Width == 0 || ccc.Height == 0)
                {
                    return;
                }
                int i, j;
                // Only pixels exactly equal to this colour count as background.
                Color background = ccc.GetPixel(0, 0);
                for (i = 0; i < ccc.Height; i++)
                {
                    ControlSpan s = new ControlSpan();
                    s.startx = -1;
                    for (j = 0; j < ccc.Width; j++)
                    {
                        Color c = ccc.GetPixel(j, i);
                        // A startx of -1 means no run is open, and each new ControlSpan starts at
                        // -1 from its field initializer.
                        if (s.startx == -1)
                        {
                            if (c != background)
                            {
                                s.startx = j;
                                s.Webline = i;
                            }
                        }
                        else
                        {
                            if (c == background)
                            {
                                // The run ends on the previous column, so foreground at columns 3
                                // to 5 with background at 6 gives startx 3 and endx 5.
                                s.endx = j - 1;
                                ar.Add(s);
                                s = new ControlSpan();
                            }
                        }
                    }
                    // A run still open at the end of the row closes at the last column, for
                    // example endx 7 when the width is 8.
                    if (s.startx != -1)
                    {
                        s.endx = ccc.Width - 1;
                        ar.Add(s);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion
        #region public property
        #region ArrayList Spans
        /// <summary>
        /// an ArrayList of all spans
        /// </summary>
        public System.Collections.ArrayList Spans
        {
            get
            {
                return ar;
            }
        }
        #endregion
        #endregion
        #region Construction
        public ControlEdge()
        {
        }
        #endregion
    }
    #endregion
}

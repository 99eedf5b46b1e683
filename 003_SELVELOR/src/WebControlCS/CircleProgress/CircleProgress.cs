using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebControlCS.CircleProgress
{
    /// <summary>
    /// A busy indicator: a ring of spokes in which the highlighted spoke moves round while the
    /// control is visible.
    /// </summary>
    public class CircleProgress : Control
    {
        const int Spokes = 12;
        readonly Timer timer = new Timer { Interval = 80 };
        int current;

        public CircleProgress()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            ForeColor = Color.DarkGray;
            Size = new Size(24, 24);
            timer.Tick += delegate { current = (current + 1) % Spokes; Invalidate(); };
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            timer.Enabled = Visible;
        }

        /// <summary>
        /// The ring is round, so its preferred size is a square as large as the smaller side.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            int side = Math.Min(Width, Height);
            return new Size(side, side);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            float radius = Math.Min(Width, Height) / 2f;
            PointF centre = new PointF(Width / 2f, Height / 2f);
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            for (int i = 0; i < Spokes; i++)
            {
                double angle = 2 * Math.PI * i / Spokes;
                // The spoke at current is darkest; the ones behind it fade.
                int alpha = 255 - ((current - i + Spokes) % Spokes) * 200 / Spokes;
                using (Pen pen = new Pen(Color.FromArgb(alpha, ForeColor), Math.Max(1f, radius / 5)))
                {
                    pen.StartCap = pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                    e.Graphics.DrawLine(pen,
                        centre.X + (float)Math.Cos(angle) * radius * 0.45f, centre.Y + (float)Math.Sin(angle) * radius * 0.45f,
                        centre.X + (float)Math.Cos(angle) * radius * 0.85f, centre.Y + (float)Math.Sin(angle) * radius * 0.85f);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}

/*
 * Wraps any control in a drop-down by hosting it in a ToolStripControlHost, with padding and
 * margins removed and the popup sized to the control. The popup copies the control's Region, and
 * copies it again whenever that region changes, so its shape follows the content. Disposing the
 * content also disposes the popup. Show(control) opens it just below the control, moving it left
 * or above when it would run past the screen's working area.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace WebMultiColumnComboBox
{
    /// <summary>
    /// Keeps this class out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    public class PopupEditor : ToolStripDropDown
    {
        ToolStripControlHost _host;
        Control _Content;

        public PopupEditor(Control content)
        {
            if (content == null)
            {
                // Checked before anything else, because every later step reads or changes content.
                throw new ArgumentNullException("content");
            }

            Content = content;

            this.AutoSize = false;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            // 控件的包装器
            _host = new ToolStripControlHost(content);

            // 设置Padding，Margin
            this.Padding = this.Margin = _host.Padding = _host.Margin = Padding.Empty;
            content.Margin = Padding.Empty;

            // 设置MinimumSize
            this.MinimumSize = content.MinimumSize;
            // The popup has already copied the content's old minimum, so this only stops the
            // content itself from shrinking below its starting size.
            content.MinimumSize = content.Size;

            // 设置MaximumSize
            this.MaximumSize = content.MaximumSize;

            // 设置Size
            this.Size = content.Size;
            // With AutoSize off, the host is sized by hand so the content fills the drop-down.
            _host.Size = content.Size;

            // 设置TabStop
            this.TabStop = content.TabStop = true;

            // 设置Content.Location
            content.Location = Point.Empty;

            // Adding the host is what actually places the content inside the drop-down.
            this.Items.Add(_host);

            content.Disposed += new EventHandler(content_Disposed);
            // Keeps the popup's shape in step with later region changes on the content.
            content.RegionChanged += new EventHandler(content_RegionChanged);

            // Applies the content's current region once, since the event only covers later
            // changes.
            UpdateRegion();
        }

        private void content_RegionChanged(object sender, EventArgs e)
        {
            UpdateRegion();
        }

        private void content_Disposed(object sender, EventArgs e)
        {
            // 释放
            this.Dispose(true);
        }

        /// <summary>
        /// 获取或设置包含的控件。
        /// </summary>
        public Control Content
        {
            get
            {
                return _Content;
            }
            private set
            {
                _Content = value;
            }
        }

        private void UpdateRegion()
        {
            if (this.Region != null)
            {
                // The old region is disposed before it is replaced, so repeated updates do not
                // leave regions undisposed.
                this.Region.Dispose();
                this.Region = null;
            }

            if (Content.Region != null)
            {
                // A clone is stored so that disposing the popup's region later does not dispose
                // the content's own region.
                this.Region = Content.Region.Clone();
            }
        }

        // Overloaded Show method that takes the control and a rectangle.
        private void Show(Control control, Rectangle area)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // 显示位置
            Point point = control.PointToScreen(new Point(area.Left, area.Top + area.Height));
            // Example: working area Left 0, Width 1920, popup width 300, anchor X 1800; 1800 + 300
            // > 1920, so X becomes 1620.
            Rectangle working = Screen.FromControl(control).WorkingArea;
            if (point.X + this.Size.Width > working.Left + working.Width)
            {
                point.X = (working.Left + working.Width) - this.Size.Width;
            }
            if (point.Y + this.Size.Height > working.Top + working.Height)
            {
                // Moves the popup up by its own height plus the area height, so its bottom edge
                // sits on the area's top edge.
                point.Y -= (this.Size.Height + area.Height);
            }
            // The checks above use screen coordinates, but the Show overload below expects a point
            // relative to control, so the point is converted back.
            point = control.PointToClient(point);

            this.Show(control, point, ToolStripDropDownDirection.BelowRight);
        }

        /// <summary>
        /// Here area is treated as already being in screen coordinates, and the screen is chosen
        /// from the popup itself rather than from a control.
        /// </summary>
        private void Show(Rectangle area)
        {
            Point point = new Point(area.Left, area.Top + area.Height);

            Rectangle working = Screen.FromControl(this).WorkingArea;
            if (point.X + this.Size.Width > working.Left + working.Width)
            {
                point.X = (working.Left + working.Width) - this.Size.Width;
            }
            if (point.Y + this.Size.Height > working.Top + working.Height)
            {
                point.Y -= (this.Size.Height + area.Height);
            }

            this.Show(point, ToolStripDropDownDirection.BelowRight);
        }

        public void Show(Control control)
        {
            if (control == null)
            {
                throw new ArgumentNullException("control");
            }

            // ClientRectangle makes the anchor the control's full client area, so the popup opens
            // at its lower-left corner.
            this.Show(control, control.ClientRectangle);
        }
    }
}

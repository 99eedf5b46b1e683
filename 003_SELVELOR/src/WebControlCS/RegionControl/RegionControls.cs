/*
 * Gradient-painted panels, a caption container and three strip controls whose colours can be set
 * one at a time. GradientColor and the GradientMode setter call Invalidate on their control, so
 * every change repaints it. WebCaptionForm docks a 24-pixel WebGradientPanel at its top, with a
 * transparent Label filling it that copies the form's Text. The strips share StripColorTable: a
 * strip's colour setter stores the value under its own property name, and the renderer later asks
 * the table's matching override, which looks up that same name and otherwise uses the professional
 * default.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace WebControlCS.RegionControl
{
    /// <summary>
    /// The two colours of a gradient. A change repaints the control that owns it.
    /// </summary>
    public class GradientColor
    {
        /// <summary>
        /// The control to repaint when either colour changes, bound once by the panel that creates
        /// this object.
        /// </summary>
        readonly Control owner;
        /// <summary>
        /// Defaults, so a panel with no colours set shades from white to silver.
        /// </summary>
        Color start = Color.White, end = Color.Silver;

        /// <summary>
        /// Internal, so only code in this library, such as WebGradientPanel, creates instances
        /// bound to a control.
        /// </summary>
        internal GradientColor(Control owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Each setter invalidates the owner even when the new colour equals the old one.
        /// </summary>
        public Color Start { get { return start; } set { start = value; owner.Invalidate(); } }
        public Color End { get { return end; } set { end = value; owner.Invalidate(); } }
    }

    /// <summary>
    /// A panel whose background is a linear gradient from Gradient.Start to Gradient.End.
    /// </summary>
    public class WebGradientPanel : Panel
    {
        /// <summary>
        /// Direction of the gradient; Vertical runs from Start at the top to End at the bottom.
        /// </summary>
        LinearGradientMode mode = LinearGradientMode.Vertical;

        public WebGradientPanel()
        {
            // Created here, before any paint can run, so OnPaintBackground always finds a
            // GradientColor to read.
            Gradient = new GradientColor(this);
            // ResizeRedraw repaints on every resize, so the gradient is stretched over the new
            // size; double buffering keeps the redraw from flickering.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        /// <summary>
        /// Private setter: callers change the colours through this object but never replace it, so
        /// its owner stays this panel.
        /// </summary>
        public GradientColor Gradient { get; private set; }
        public LinearGradientMode GradientMode { get { return mode; } set { mode = value; Invalidate(); } }

        /// <summary>
        /// Replaces the base background fill entirely, so BackColor is not painted.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // A zero-sized client area is skipped, because a LinearGradientBrush cannot be built
            // over a rectangle with no width or height.
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;
            // The brush spans exactly the client rectangle, so Start lies on one edge and End on
            // the opposite edge for the chosen mode; the brush is disposed after each paint.
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, Gradient.Start, Gradient.End, mode))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }

    /// <summary>
    /// A container with a gradient caption bar across its top that shows the control's Text.
    /// </summary>
    public class WebCaptionForm : Panel
    {
        public WebCaptionForm()
        {
            // Transparent so the caption panel's gradient shows behind the text.
            controlwebcaption = new Label { Dock = DockStyle.Fill, BackColor = Color.Transparent, TextAlign = ContentAlignment.MiddleLeft };
            // Docked to the top at 24 pixels high; the height can be changed later through
            // CaptionPanel.
            CaptionPanel = new WebGradientPanel { Dock = DockStyle.Top, Height = 24 };
            CaptionPanel.Controls.Add(controlwebcaption);
            Controls.Add(CaptionPanel);
        }

        public WebGradientPanel CaptionPanel { get; private set; }
        public Label controlwebcaption;

        /// <summary>
        /// Keeps the caption label in step with Text, so the label always shows the value last set.
        /// </summary>
        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            controlwebcaption.Text = Text;
        }
    }

    /// <summary>
    /// Colours set by name on a custom strip; a colour never set keeps the professional default.
    /// </summary>
    class StripColorTable : ProfessionalColorTable
    {
        /// <summary>
        /// Keys are ProfessionalColorTable property names; a missing key means that colour was
        /// never set.
        /// </summary>
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        /// <summary>
        /// The strip to repaint after a colour is set.
        /// </summary>
        readonly ToolStrip owner;

        internal StripColorTable(ToolStrip owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// CallerMemberName fills name with the calling property: a call from MenuBorder looks up
        /// "MenuBorder" and returns the stored colour, or else fallback, the base class value.
        /// </summary>
        internal Color Get(Color fallback, [CallerMemberName] string name = null)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : fallback;
        }

        /// <summary>
        /// Called from a strip's property setter, so name is that setter's property name. It must
        /// match the override here of the same name, or the value is stored but never read. An
        /// earlier value is overwritten and the strip repainted.
        /// </summary>
        internal void Set(Color value, [CallerMemberName] string name = null)
        {
            colors[name] = value;
            owner.Invalidate();
        }

        /// <summary>
        /// Every override reads through Get with the base value as fallback; only colours
        /// overridden here can be changed.
        /// </summary>
        public override Color MenuStripGradientBegin { get { return Get(base.MenuStripGradientBegin); } }
        public override Color MenuStripGradientEnd { get { return Get(base.MenuStripGradientEnd); } }
        public override Color ImageMarginGradientBegin { get { return Get(base.ImageMarginGradientBegin); } }
        public override Color ImageMarginGradientMiddle { get { return Get(base.ImageMarginGradientMiddle); } }
        public override Color ImageMarginGradientEnd { get { return Get(base.ImageMarginGradientEnd); } }
        public override Color MenuItemSelectedGradientBegin { get { return Get(base.MenuItemSelectedGradientBegin); } }
        public override Color MenuItemSelectedGradientEnd { get { return Get(base.MenuItemSelectedGradientEnd); } }
        public override Color MenuItemPressedGradientBegin { get { return Get(base.MenuItemPressedGradientBegin); } }
        public override Color MenuItemPressedGradientMiddle { get { return Get(base.MenuItemPressedGradientMiddle); } }
        public override Color MenuItemPressedGradientEnd { get { return Get(base.MenuItemPressedGradientEnd); } }
        public override Color MenuItemSelected { get { return Get(base.MenuItemSelected); } }
        public override Color MenuBorder { get { return Get(base.MenuBorder); } }
        public override Color MenuItemBorder { get { return Get(base.MenuItemBorder); } }
        public override Color ToolStripGradientBegin { get { return Get(base.ToolStripGradientBegin); } }
        public override Color ToolStripGradientMiddle { get { return Get(base.ToolStripGradientMiddle); } }
        public override Color ToolStripGradientEnd { get { return Get(base.ToolStripGradientEnd); } }
        public override Color ToolStripContentPanelGradientBegin { get { return Get(base.ToolStripContentPanelGradientBegin); } }
        public override Color ToolStripContentPanelGradientEnd { get { return Get(base.ToolStripContentPanelGradientEnd); } }
        public override Color ToolStripBorder { get { return Get(base.ToolStripBorder); } }
        public override Color ToolStripDropDownBackground { get { return Get(base.ToolStripDropDownBackground); } }
        public override Color StatusStripGradientBegin { get { return Get(base.StatusStripGradientBegin); } }
        public override Color StatusStripGradientEnd { get { return Get(base.StatusStripGradientEnd); } }
    }

    /// <summary>
    /// A menu strip drawn by the professional renderer with the colours set on it.
    /// </summary>
    public class MenuStripCustom : MenuStrip
    {
        readonly StripColorTable table;

        public MenuStripCustom()
        {
            // The table is made first and handed to a new professional renderer, so the renderer
            // reads its colours from it.
            table = new StripColorTable(this);
            Renderer = new ToolStripProfessionalRenderer(table);
        }

        /// <summary>
        /// Each wrapper property's name is the key Set stores under, so renaming one cuts it off
        /// from the override the renderer reads. The getter returns the stored colour or the
        /// default.
        /// </summary>
        public Color MenuStripGradientBegin { get { return table.MenuStripGradientBegin; } set { table.Set(value); } }
        public Color MenuStripGradientEnd { get { return table.MenuStripGradientEnd; } set { table.Set(value); } }
        public Color ImageMarginGradientBegin { get { return table.ImageMarginGradientBegin; } set { table.Set(value); } }
        public Color ImageMarginGradientMiddle { get { return table.ImageMarginGradientMiddle; } set { table.Set(value); } }
        public Color ImageMarginGradientEnd { get { return table.ImageMarginGradientEnd; } set { table.Set(value); } }
        public Color MenuItemSelectedGradientBegin { get { return table.MenuItemSelectedGradientBegin; } set { table.Set(value); } }
        public Color MenuItemSelectedGradientEnd { get { return table.MenuItemSelectedGradientEnd; } set { table.Set(value); } }
        public Color MenuItemPressedGradientBegin { get { return table.MenuItemPressedGradientBegin; } set { table.Set(value); } }
        public Color MenuItemPressedGradientMiddle { get { return table.MenuItemPressedGradientMiddle; } set { table.Set(value); } }
        public Color MenuItemPressedGradientEnd { get { return table.MenuItemPressedGradientEnd; } set { table.Set(value); } }
        public Color MenuItemSelected { get { return table.MenuItemSelected; } set { table.Set(value); } }
        public Color MenuBorder { get { return table.MenuBorder; } set { table.Set(value); } }
        public Color MenuItemBorder { get { return table.MenuItemBorder; } set { table.Set(value); } }
    }

    /// <summary>
    /// A tool strip drawn by the professional renderer with the colours set on it.
    /// </summary>
    public class ToolStripCustom : ToolStrip
    {
        readonly StripColorTable table;

        public ToolStripCustom()
        {
            table = new StripColorTable(this);
            Renderer = new ToolStripProfessionalRenderer(table);
        }

        /// <summary>
        /// Same pattern as MenuStripCustom, limited to the tool strip colours.
        /// </summary>
        public Color ToolStripGradientBegin { get { return table.ToolStripGradientBegin; } set { table.Set(value); } }
        public Color ToolStripGradientMiddle { get { return table.ToolStripGradientMiddle; } set { table.Set(value); } }
        public Color ToolStripGradientEnd { get { return table.ToolStripGradientEnd; } set { table.Set(value); } }
        public Color ToolStripContentPanelGradientBegin { get { return table.ToolStripContentPanelGradientBegin; } set { table.Set(value); } }
        public Color ToolStripContentPanelGradientEnd { get { return table.ToolStripContentPanelGradientEnd; } set { table.Set(value); } }
        public Color ToolStripBorder { get { return table.ToolStripBorder; } set { table.Set(value); } }
        public Color ToolStripDropDownBackground { get { return table.ToolStripDropDownBackground; } set { table.Set(value); } }
    }

    /// <summary>
    /// A status strip drawn by the professional renderer with the gradient set on it.
    /// </summary>
    public class StatusStripCustom : StatusStrip
    {
        readonly StripColorTable table;

        public StatusStripCustom()
        {
            table = new StripColorTable(this);
            Renderer = new ToolStripProfessionalRenderer(table);
        }

        /// <summary>
        /// Only the status strip's gradient ends can be set here; every other colour stays the
        /// default.
        /// </summary>
        public Color StatusStripGradientBegin { get { return table.StatusStripGradientBegin; } set { table.Set(value); } }
        public Color StatusStripGradientEnd { get { return table.StatusStripGradientEnd; } set { table.Set(value); } }
    }
}

/*
 * Strip colour tables for the professional renderer, each built from four colours.
 * SchemeColorTable maps light, mid, dark and border onto the gradient, border, selection and
 * pressed properties, and each subclass only passes its four fixed colours in that order.
 * Properties not overridden here keep the professional defaults.
 */
namespace WinTheme
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A strip colour scheme built from four colours: light and mid for gradients, dark for
	/// selections and pressed items, border for outlines.
	/// </summary>
	public abstract class SchemeColorTable : ProfessionalColorTable
	{
		/// <summary>
		/// Fixed at construction; every override below returns one of these four.
		/// </summary>
		readonly Color light, mid, dark, border;

		protected SchemeColorTable(Color light, Color mid, Color dark, Color border)
		{
			this.light = light; this.mid = mid; this.dark = dark; this.border = border;
		}

		/// <summary>
		/// Gradients run from light to mid, so strips, image margins and hovered items all shade
		/// the same way.
		/// </summary>
		public override Color MenuStripGradientBegin { get { return light; } }
		public override Color MenuStripGradientEnd { get { return mid; } }
		public override Color ToolStripGradientBegin { get { return light; } }
		public override Color ToolStripGradientMiddle { get { return mid; } }
		public override Color ToolStripGradientEnd { get { return mid; } }
		public override Color ToolStripBorder { get { return border; } }
		public override Color ToolStripDropDownBackground { get { return light; } }
		public override Color StatusStripGradientBegin { get { return light; } }
		public override Color StatusStripGradientEnd { get { return mid; } }
		public override Color ImageMarginGradientBegin { get { return light; } }
		public override Color ImageMarginGradientMiddle { get { return mid; } }
		public override Color ImageMarginGradientEnd { get { return mid; } }
		public override Color MenuBorder { get { return border; } }
		public override Color MenuItemBorder { get { return border; } }
		/// <summary>
		/// A selected item gets a solid mid fill, outlined in the border colour.
		/// </summary>
		public override Color MenuItemSelected { get { return mid; } }
		public override Color MenuItemSelectedGradientBegin { get { return light; } }
		public override Color MenuItemSelectedGradientEnd { get { return mid; } }
		/// <summary>
		/// Pressed items run mid, dark, mid, so the darkest band sits in the middle; pressed
		/// buttons instead end on dark.
		/// </summary>
		public override Color MenuItemPressedGradientBegin { get { return mid; } }
		public override Color MenuItemPressedGradientMiddle { get { return dark; } }
		public override Color MenuItemPressedGradientEnd { get { return mid; } }
		public override Color ButtonSelectedGradientBegin { get { return light; } }
		public override Color ButtonSelectedGradientEnd { get { return mid; } }
		public override Color ButtonPressedGradientBegin { get { return mid; } }
		public override Color ButtonPressedGradientEnd { get { return dark; } }
		/// <summary>
		/// Separators use dark, the same colour as the pressed peak.
		/// </summary>
		public override Color SeparatorDark { get { return dark; } }
	}

	public class Office2003OliveColorTable : SchemeColorTable
	{
		/// <summary>
		/// Arguments follow the base constructor's order: light, mid, dark, border. Swapping them
		/// changes which parts of the strip get each colour.
		/// </summary>
		public Office2003OliveColorTable() : base(Color.FromArgb(255, 255, 237), Color.FromArgb(217, 217, 167), Color.FromArgb(176, 194, 140), Color.FromArgb(96, 128, 88)) { }
	}

	public class Office2003BlueColorTable : SchemeColorTable
	{
		public Office2003BlueColorTable() : base(Color.FromArgb(227, 239, 255), Color.FromArgb(158, 190, 245), Color.FromArgb(59, 97, 156), Color.FromArgb(0, 45, 150)) { }
	}

	public class PinkColorTable : SchemeColorTable
	{
		public PinkColorTable() : base(Color.FromArgb(255, 240, 245), Color.FromArgb(255, 192, 203), Color.FromArgb(219, 112, 147), Color.FromArgb(199, 21, 133)) { }
	}

	public class GrayColorTable : SchemeColorTable
	{
		public GrayColorTable() : base(Color.FromArgb(245, 245, 245), Color.FromArgb(211, 211, 211), Color.FromArgb(169, 169, 169), Color.FromArgb(105, 105, 105)) { }
	}
}

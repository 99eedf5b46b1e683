/*
 * Recolours custom gradient panels, caption forms, custom menu, tool and status strips, and
 * DataGridView column headers on a Windows Forms form, based on a ThemeType value. ApplyTheme
 * walks the form's direct children and writes the theme's colours onto each control of a
 * recognised type. Any other control that has children goes to TheemStore, which runs the same
 * type checks on that control's children and calls itself for deeper containers. Colour branches
 * exist for Theme1 and for Theme5 through Theme10; any other value leaves colours untouched,
 * though grids still get header visual styles switched off. Nothing is stored between calls, and
 * exceptions thrown while theming are caught and discarded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WebControlCS.RegionControl;
using System.Drawing.Drawing2D;

namespace WebControlCS.Resizer
{
	/// <summary>
	/// Holds no fields, so one instance can serve any number of forms and repeated calls, and
	/// applying a second theme simply overwrites the colours of the first. Each numbered theme is
	/// built from one pair of opaque ARGB colours, and Theme1 from named colours, written in a
	/// fixed pattern onto every supported control type. The colours are written out twice, once in
	/// ApplyTheme for top-level controls and once in TheemStore for nested ones, so a theme edit
	/// must be made in both methods.
	/// </summary>
	public class SetTheem
	{
		/// <summary>
		/// 设置皮肤
		/// </summary>
		public void ApplyTheme(Form ObjForm , ThemeType TheemID )
		{
			// Any exception inside the loop ends it for the form's remaining top-level controls
			// and is swallowed by the empty catch below. The caller gets no error, and controls
			// after the failing one keep their old colours.
			try
			{
			   // Only ObjForm.Controls is enumerated here, which holds the form's direct children;
			   // deeper controls are reached through TheemStore. The type tests form a single
			   // else-if chain, so each control takes at most one branch, and a control that
			   // matches a themed type is not descended into even if it contains other controls. A
			   // control deriving from more than one tested type takes the earliest matching
			   // branch.
			   foreach  ( Control objCtl in ObjForm.Controls )
			   {
				   // A WebGradientPanel is themed by writing its Gradient.Start and Gradient.End
				   // colours and setting GradientMode. The Gradient object is modified in place,
				   // not replaced, so it has to exist on the panel; otherwise the assignment
				   // throws and the catch above ends the loop.
				   if (objCtl is WebGradientPanel )
				   {
					   // The theme is compared branch by branch. A ThemeType with no branch here
					   // falls through every test, and the panel keeps the colours it had.
					   if (TheemID == ThemeType.Theme1 )
					   {
                           // The cast repeated in each branch cannot fail, since the is test above
                           // has already matched this control.
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme1 is the only theme built from named colours: White at the
						   // start, Silver at the end.
						   BaseClass.Gradient.End = Color.Silver;
						   BaseClass.Gradient.Start = Color.White;
						   // ForwardDiagonal runs the blend from the upper-left corner to the
						   // lower-right, and every theme uses this same mode on both panels and
						   // caption panels.
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;
					   }
					   else if (TheemID == ThemeType.Theme8)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme8's pair, both with alpha 255 (opaque): (83,83,83) at the end
						   // and (63,63,63) at the start. The same two values come back for this
						   // theme on caption panels, menu, tool and status strips, and grid
						   // headers.
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme7)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme7's pair: end (214,231,255), start (225,237,250). As with every
						   // numbered theme, the other control types below draw only on these two
						   // values.
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme6)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme6's pair: end (255,233,178), start (255,252,224).
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;
					   }
					   else if (TheemID == ThemeType.Theme9)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme9's pair: end (231,54,54), start (147,34,34).
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme10)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme10's pair: end (255,242,191), start (255,181,130).
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme5)
					   {
                           WebGradientPanel BaseClass = (WebGradientPanel)objCtl;
						   // Theme5's pair: end (255,255,255), start (192,225,205).
						   BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
				   }
				   else if (objCtl is WebCaptionForm )
				   {
					   // A WebCaptionForm is themed only through its CaptionPanel, using the same
					   // Gradient and GradientMode properties as a plain panel; nothing on the
					   // caption form itself is assigned. Its children are not visited, because
					   // this branch does not recurse.
					   if (TheemID == ThemeType.Theme1)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = Color.WhiteSmoke;
						   // For Theme1 the caption uses its own named colours, DarkGray to
						   // WhiteSmoke, instead of the White to Silver used on panels. All the
						   // numbered themes below reuse the panel pairs unchanged.
						   BaseClass.CaptionPanel.Gradient.Start = Color.DarkGray;
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;
					   }
					   else if (TheemID == ThemeType.Theme8)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme7)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme6)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;
					   }
					   else if (TheemID == ThemeType.Theme9)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme10)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
					   else if (TheemID == ThemeType.Theme5)
					   {
                           WebCaptionForm BaseClass = (WebCaptionForm)objCtl;
						   BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

					   }
				   }
				   else if (objCtl is MenuStripCustom )
				   {
					   // A MenuStripCustom takes thirteen colour properties per theme, and in each
					   // branch every one of them gets one of that theme's two colours. The
					   // Begin/Middle/End triples alternate between the two, while the
					   // selected-item fill and the two borders each take a single colour of the
					   // pair.
					   if (TheemID == ThemeType.Theme1)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   // Theme1 sets Begin to White and End to Silver, the same order as the
						   // panel's Start and End. The image margin runs White, Silver, White.
						   BaseClass.MenuStripGradientBegin = Color.White;
						   BaseClass.MenuStripGradientEnd = Color.Silver;
						   BaseClass.ImageMarginGradientBegin = Color.White;
						   BaseClass.ImageMarginGradientMiddle = Color.Silver;
						   BaseClass.ImageMarginGradientEnd = Color.White;
						   BaseClass.MenuItemSelectedGradientBegin = Color.White;
						   // Among the item gradients, only the pressed one gets a middle stop;
						   // the selected-item gradient is given just Begin and End in every
						   // branch.
						   BaseClass.MenuItemPressedGradientMiddle = Color.Silver;
						   BaseClass.MenuItemSelectedGradientEnd = Color.White;
						   BaseClass.MenuItemPressedGradientBegin = Color.White;
						   BaseClass.MenuItemPressedGradientEnd = Color.Silver;
						   BaseClass.MenuItemSelected = Color.Silver;
						   BaseClass.MenuBorder = Color.Silver;
						   BaseClass.MenuItemBorder = Color.Silver;
					   }
					   else if (TheemID == ThemeType.Theme8)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   // From Theme8 on, End is written before Begin. Each still gets the
						   // value the panel branch gives its End and Start respectively: here End
						   // is (83,83,83) and Begin is (63,63,63).
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   // Here the image margin starts and ends on the panel's end colour with
						   // the start colour in the middle, reading (83,83,83), (63,63,63),
						   // (83,83,83).
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);

					   }
					   else if (TheemID == ThemeType.Theme7)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   // Theme7's image margin starts on (225,237,250), the panel's start
						   // colour. The other numbered themes start it on the panel's end colour.
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   // Theme7 is the one numbered theme where MenuItemSelected takes the
						   // panel's end colour (214,231,255) rather than its start colour.
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   // In this top-level branch MenuItemBorder is (225,237,250). The Theme7
						   // menu branch in TheemStore sets it to (214,231,255), so under Theme7
						   // top-level and nested menu strips get different item borders.
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 225, 237, 250);

					   }
					   else if (TheemID == ThemeType.Theme6)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
					   }
					   else if (TheemID == ThemeType.Theme9)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);

					   }
					   else if (TheemID == ThemeType.Theme10)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);

					   }
					   else if (TheemID == ThemeType.Theme5)
					   {
                           MenuStripCustom BaseClass = (MenuStripCustom)objCtl;
						   BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);

					   }
				   }
				   else if (objCtl is ToolStripCustom )
				   {
					   // A ToolStripCustom takes seven properties: a three-stop strip gradient, a
					   // two-stop content panel gradient, the border, and the drop-down
					   // background.
					   if (TheemID == ThemeType.Theme1)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   // Theme1 sets both GradientMiddle and GradientEnd to Silver, so the
						   // strip blends only once away from White. The numbered themes instead
						   // return End to the Begin colour; Theme8, for example, runs (83,83,83),
						   // (63,63,63), (83,83,83).
						   BaseClass.ToolStripGradientBegin = Color.White;
						   BaseClass.ToolStripGradientMiddle = Color.Silver;
						   BaseClass.ToolStripGradientEnd = Color.Silver;
						   BaseClass.ToolStripContentPanelGradientBegin = Color.White;
						   BaseClass.ToolStripContentPanelGradientEnd = Color.Silver;
						   BaseClass.ToolStripBorder = Color.Silver;
						   BaseClass.ToolStripDropDownBackground = Color.Silver;
					   }
					   else if (TheemID == ThemeType.Theme8)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   // Under Theme8 the border and the drop-down background both take the
						   // panel's start colour, (63,63,63).
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 63, 63, 63);
					   }
					   else if (TheemID == ThemeType.Theme7)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   // For Theme7 the content panel gradient begins on (214,231,255) while
						   // the strip gradient begins on (225,237,250); in the other numbered
						   // themes both begin on the same colour. The drop-down background here
						   // also takes (214,231,255), not the border's colour.
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 225, 237, 250);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 214, 231, 255);
					   }
					   else if (TheemID == ThemeType.Theme6)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 255, 252, 224);
					   }
					   else if (TheemID == ThemeType.Theme9)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 147, 34, 34);
					   }
					   else if (TheemID == ThemeType.Theme10)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 255, 181, 130);
					   }
					   else if (TheemID == ThemeType.Theme5)
					   {
                           ToolStripCustom BaseClass = (ToolStripCustom)objCtl;
						   BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);
						   BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 192, 225, 205);
					   }
				   }
				   else if (objCtl is StatusStripCustom )
				   {
					   // A StatusStripCustom takes only a Begin/End pair.
					   if (TheemID == ThemeType.Theme1)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   // Theme1 follows the panel order: White for Begin and Silver for End.
						   BaseClass.StatusStripGradientBegin = Color.White;
						   BaseClass.StatusStripGradientEnd = Color.Silver;
					   }
					   else if (TheemID == ThemeType.Theme8)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   // For every numbered theme, Begin takes the colour the panel branch
						   // gives to End, and End takes the panel's start colour. Under Theme8
						   // that makes Begin (83,83,83) and End (63,63,63).
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
					   }
					   else if (TheemID == ThemeType.Theme7)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
					   }
					   else if (TheemID == ThemeType.Theme6)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
					   }
					   else if (TheemID == ThemeType.Theme9)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
					   }
					   else if (TheemID == ThemeType.Theme10)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
					   }
					   else if (TheemID == ThemeType.Theme5)
					   {
                           StatusStripCustom BaseClass = (StatusStripCustom)objCtl;
						   BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
						   BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
					   }
				   }
				   else if ( objCtl is DataGridView )
				   {
                       // This branch runs for any theme value. The cast and the header switch
                       // happen before any theme test, so even a ThemeType with no colour branch
                       // changes how the grid's headers are rendered.
                       DataGridView BaseClass = (DataGridView)objCtl;
							// With this false, Windows Forms draws column headers from their cell
							// styles even when visual styles are enabled, so the header BackColor
							// and ForeColor set below are shown.
							BaseClass.EnableHeadersVisualStyles = false;
			
							   // The loop runs from 0 to Count - 1 inclusive, visiting each
							   // existing column once. Columns added later keep their own header
							   // style, and a grid with no columns gets only the switch above.
							   for ( int i = 0 ; i <= BaseClass.Columns.Count - 1 ; i++ )
							   {
								   DataGridViewColumn Col = BaseClass.Columns[i];
								   // The theme is re-tested on every column, but the chosen
								   // colours never depend on the column, so all headers in one
								   // grid end up identical.
								   if (TheemID == ThemeType.Theme1 )
								   {
									   // Theme1 gives DarkBlue header text on a Silver background.
									   // Only ForeColor and BackColor are written; the header
									   // style's other values are left as they were.
									   Col.HeaderCell.Style.ForeColor= Color.DarkBlue;
									   Col.HeaderCell.Style.BackColor= Color.Silver;
								   }
								   else if (TheemID == ThemeType.Theme8 )
								   {
									   // Numbered themes put the panel's end colour in ForeColor
									   // and its start colour in BackColor; for Theme8 that is
									   // (83,83,83) text on (63,63,63).
									   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,83,83,83 );
									   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,63,63,63 );
								   }
								   else if (TheemID == ThemeType.Theme7 )
								   {
									   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,214,231,255 );
									   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,225,237,250 );
								   }
								   else if (TheemID == ThemeType.Theme6 )
								   {
									   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,233,178 );
									   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,255,252,224  );
								   }
								   else if (TheemID == ThemeType.Theme9 )
								   {
									   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,231,54,54 );
									   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,147,34,34);

								   }
								   else if (TheemID == ThemeType.Theme10 )
								   {
								   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,242,191 );
								   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,255,181,130 );

								   }
								   else if (TheemID == ThemeType.Theme5 )
								   {
									   Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,255,255 );
									   Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,192,225,205 );

								   }
							   }
					   }

				   else if (objCtl.HasChildren==true )
					   
				   {
					   // Any control not matched above but holding other controls is handed to
					   // TheemStore so that its children get themed. TheemStore already catches
					   // exceptions from its own loop, so a failure in a nested control ends only
					   // that container's loop, and this loop goes on.
					   try
					   {
						   // The call starts from objCtl, so only this container's subtree is
						   // visited; the form itself is never passed to TheemStore.
						   TheemStore( objCtl ,  TheemID);
					   }
					   catch (Exception xxError)
					   {
					   }
				   }
						 
			   }
			}
			catch (Exception ex)
			{

			}
			
		}
		
		   
		/// <summary>
		/// 设置皮肤
		/// </summary>
		private void TheemStore(Control objCtl , ThemeType TheemID )
		{
			// Recursive counterpart of ApplyTheme's loop: the same type tests and colours, applied
			// to the children of objCtl. It calls itself for every unmatched child that has
			// children, so containers nested at any depth are covered and recursion depth follows
			// nesting depth. The HasChildren test returns at once for a leaf control; the calls
			// shown reach it only with containers that already passed the same test.
			if (objCtl.HasChildren==true )
			{
				// An exception while theming one child ends the loop for the rest of this
				// container's children and is discarded. The level above continues with its own
				// next control.
				try
				{
					// The colour values in the branches below repeat those in ApplyTheme, except
					// for the Theme7 menu item border. Keeping top-level and nested controls alike
					// means editing both methods together.
					foreach  ( Control ChildCtl in objCtl.Controls )
					{
						// As in ApplyTheme, the else-if chain gives each child at most one branch,
						// and a themed child is not descended into.
						if (ChildCtl is WebGradientPanel )
						{
							if (TheemID == ThemeType.Theme1 )
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = Color.Silver;
								BaseClass.Gradient.Start = Color.White;
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;
							}
							else if (TheemID == ThemeType.Theme8)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme7)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme6)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;
							}
							else if (TheemID == ThemeType.Theme9)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme10)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme5)
							{
                                WebGradientPanel BaseClass = (WebGradientPanel)ChildCtl;
								BaseClass.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.Gradient.Start = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
						}
						else if (ChildCtl is WebCaptionForm )
						{

							// Caption forms nested in containers are themed through CaptionPanel,
							// with Theme1 again using DarkGray to WhiteSmoke rather than the panel
							// colours.
							if (TheemID == ThemeType.Theme1)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = Color.WhiteSmoke;
								BaseClass.CaptionPanel.Gradient.Start = Color.DarkGray;
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;
							}
							else if (TheemID == ThemeType.Theme8)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme7)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme6)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;
							}
							else if (TheemID == ThemeType.Theme9)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme10)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
							else if (TheemID == ThemeType.Theme5)
							{
                                WebCaptionForm BaseClass = (WebCaptionForm)ChildCtl;
								BaseClass.CaptionPanel.Gradient.End = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.CaptionPanel.Gradient.Start = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.CaptionPanel.GradientMode = LinearGradientMode.ForwardDiagonal;

							}
						}
						else if (ChildCtl is MenuStripCustom )
						{
							// Nested menu strips get the same thirteen properties and values as
							// the top-level branch in ApplyTheme, apart from Theme7's
							// MenuItemBorder.
							if (TheemID == ThemeType.Theme1)
							{

                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientBegin = Color.White;
								BaseClass.MenuStripGradientEnd = Color.Silver;
								BaseClass.ImageMarginGradientBegin = Color.White;
								BaseClass.ImageMarginGradientMiddle = Color.Silver;
								BaseClass.ImageMarginGradientEnd = Color.White;
								BaseClass.MenuItemSelectedGradientBegin = Color.White;
								BaseClass.MenuItemPressedGradientMiddle = Color.Silver;
								BaseClass.MenuItemSelectedGradientEnd = Color.White;
								BaseClass.MenuItemPressedGradientBegin = Color.White;
								BaseClass.MenuItemPressedGradientEnd = Color.Silver;
								BaseClass.MenuItemSelected = Color.Silver;
								BaseClass.MenuBorder = Color.Silver;
								BaseClass.MenuItemBorder = Color.Silver;
							}
							else if (TheemID == ThemeType.Theme8)
							{
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);

							}
							else if (TheemID == ThemeType.Theme7)
                            {
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								// Here MenuItemBorder takes (214,231,255), where ApplyTheme's
								// Theme7 branch uses (225,237,250). This is the one value that
								// differs between the two copies.
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 214, 231, 255);

							}
							else if (TheemID == ThemeType.Theme6)
							{
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
							}
							else if (TheemID == ThemeType.Theme9)
							{
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);

							}
							else if (TheemID == ThemeType.Theme10)
							{
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);

							}
							else if (TheemID == ThemeType.Theme5)
							{
                                MenuStripCustom BaseClass = (MenuStripCustom)ChildCtl;
								BaseClass.MenuStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.MenuStripGradientBegin = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.ImageMarginGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.ImageMarginGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.ImageMarginGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.MenuItemSelectedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.MenuItemPressedGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.MenuItemSelectedGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.MenuItemPressedGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.MenuItemPressedGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.MenuItemSelected = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.MenuBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.MenuItemBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);

							}
						}
						else if (ChildCtl is ToolStripCustom )
						{

							// Nested tool strips receive the same seven properties and values as
							// in ApplyTheme, including Theme1's Silver middle and end.
							if (TheemID == ThemeType.Theme1)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = Color.White;
								BaseClass.ToolStripGradientMiddle = Color.Silver;
								BaseClass.ToolStripGradientEnd = Color.Silver;
								BaseClass.ToolStripContentPanelGradientBegin = Color.White;
								BaseClass.ToolStripContentPanelGradientEnd = Color.Silver;
								BaseClass.ToolStripBorder = Color.Silver;
								BaseClass.ToolStripDropDownBackground = Color.Silver;
							}
							else if (TheemID == ThemeType.Theme8)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 63, 63, 63);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 63, 63, 63);
							}
							else if (TheemID == ThemeType.Theme7)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 225, 237, 250);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 214, 231, 255);
							}
							else if (TheemID == ThemeType.Theme6)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 255, 252, 224);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 255, 252, 224);
							}
							else if (TheemID == ThemeType.Theme9)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 147, 34, 34);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 147, 34, 34);
							}
							else if (TheemID == ThemeType.Theme10)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 255, 181, 130);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 255, 181, 130);
							}
							else if (TheemID == ThemeType.Theme5)
							{

                                ToolStripCustom BaseClass = (ToolStripCustom)ChildCtl;
								BaseClass.ToolStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.ToolStripGradientMiddle = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.ToolStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.ToolStripContentPanelGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.ToolStripContentPanelGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.ToolStripBorder = System.Drawing.Color.FromArgb(255, 192, 225, 205);
								BaseClass.ToolStripDropDownBackground = System.Drawing.Color.FromArgb(255, 192, 225, 205);
							}
						}
						else if (ChildCtl is StatusStripCustom )
						{

							// Nested status strips take the same Begin/End pairs as in ApplyTheme,
							// with Begin holding the panel's end colour for the numbered themes.
							if (TheemID == ThemeType.Theme1)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = Color.White;
								BaseClass.StatusStripGradientEnd = Color.Silver;
							}
							else if (TheemID == ThemeType.Theme8)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 83, 83, 83);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 63, 63, 63);
							}
							else if (TheemID == ThemeType.Theme7)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 214, 231, 255);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 225, 237, 250);
							}
							else if (TheemID == ThemeType.Theme6)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 233, 178);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 252, 224);
							}
							else if (TheemID == ThemeType.Theme9)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 231, 54, 54);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 147, 34, 34);
							}
							else if (TheemID == ThemeType.Theme10)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 242, 191);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 255, 181, 130);
							}
							else if (TheemID == ThemeType.Theme5)
							{

                                StatusStripCustom BaseClass = (StatusStripCustom)ChildCtl;
								BaseClass.StatusStripGradientBegin = System.Drawing.Color.FromArgb(255, 255, 255, 255);
								BaseClass.StatusStripGradientEnd = System.Drawing.Color.FromArgb(255, 192, 225, 205);
							}
						}
						else if ( ChildCtl is DataGridView )
						{
                            // Grids found inside containers are handled the same way as top-level
                            // ones, whichever theme is requested.
                            DataGridView BaseClass = (DataGridView)ChildCtl;
							// Set before the theme is examined, so it changes for every ThemeType,
							// including values with no colour branch below.
							BaseClass.EnableHeadersVisualStyles = false;
			
							// Styles only the columns the grid has now, each exactly once; a grid
							// with no columns is left with just the switch above.
							for ( int i = 0 ; i <= BaseClass.Columns.Count - 1 ; i++ )
							{
								DataGridViewColumn Col = BaseClass.Columns[i];
								// Each column gets the same colours; Theme9, for example, gives
								// (231,54,54) text on (147,34,34) for every header.
								if (TheemID == ThemeType.Theme1 )
								{
									Col.HeaderCell.Style.ForeColor= Color.DarkBlue;
									Col.HeaderCell.Style.BackColor= Color.Silver;
								}
								else if (TheemID == ThemeType.Theme8 )
								{
									Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,83,83,83 );
									Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,63,63,63 );
								}
								else if (TheemID == ThemeType.Theme7 )
								{
									Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,214,231,255 );
									Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,225,237,250 );
								}
								else if (TheemID == ThemeType.Theme6 )
								{
									Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,233,178 );
									Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,255,252,224  );
								}
								else if (TheemID == ThemeType.Theme9 )
								{
									Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,231,54,54 );
									Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,147,34,34);

								}
								else if (TheemID == ThemeType.Theme10 )
								{
								Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,242,191 );
								Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,255,181,130 );

								}
								else if (TheemID == ThemeType.Theme5 )
								{
									Col.HeaderCell.Style.ForeColor= Color.FromArgb(255 ,255,255,255 );
									Col.HeaderCell.Style.BackColor= Color.FromArgb(255 ,192,225,205 );

								}
							}

						}
				   
						else if (ChildCtl.HasChildren==true)
						{
							// Unmatched containers recurse. Because the type tests above come
							// first, children of a WebGradientPanel or of any other themed type
							// are never visited and keep their colours.
							try
							{
								// Passes the child rather than objCtl, so each call moves one
								// level deeper and the recursion ends at controls without
								// children.
								TheemStore( ChildCtl ,  TheemID);
							}
							catch(Exception xxError)
							{
							}
						}         



					}
				}
				catch (Exception ex)
				{

				}
			
			}
		}

	}
}

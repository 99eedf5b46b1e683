/*
 * Gives a WinForms form and the controls inside it a colour theme: a gradient background,
 * recoloured grid and list headers, owner-drawn tabs, buttons and group boxes, and tool strips
 * with a renderer picked by a theme number. ApplyTheme stores the colours, header brush and theme
 * number in fields, then calls ApplyTheme1, which styles the form's direct children. ApplyTheme2
 * applies the same rules to a container's children and calls itself for nested containers. Most of
 * the styling comes from paint, draw and mouse handlers that read those fields each time they run,
 * so the look is produced at paint time rather than once. A Tag whose numeric value is 9999
 * exempts grids, list views, labels and panels from parts of the styling.
 */
namespace WinTheme
{
	using System;

	using System.Windows.Forms;
	using System.Drawing;
	using Microsoft.VisualBasic;

	  /// <summary>
	  /// Holds the settings of an ApplyTheme call and the handlers that draw with them; every
	  /// handler attached to a control keeps referring to this instance and reads its fields when
	  /// it runs.
	  /// </summary>
	  public class BrasatiaTheme{
			/// <summary>
			/// _backStart and _BackEnd are the two ends of every gradient drawn here (form, panels,
			/// buttons); _backStart is also the fill for tab strips, group box borders and tool
			/// strip backgrounds.
			/// </summary>
			private Color _backStart = default(Color);
			private Color _BackEnd = default(Color);
			private Color _TextColor = default(Color);
			/// <summary>
			/// Selects the tool strip colour table; 1, and any value other than 2, 3 or 4, chooses
			/// Office2003OliveColorTable.
			/// </summary>
			private int _ThemeType = 1;
			/// <summary>
			/// Form whose Paint and Resize are hooked; _aForm_Paint and _aForm_Resize work on this
			/// field, not on their sender.
			/// </summary>
			private Form _aForm = default(Form);
			/// <summary>
			/// Brush for list view and grid headers. The reference is kept and used at every header
			/// paint, so the caller still owns it and must not dispose it while themed controls are
			/// shown.
			/// </summary>
			private Brush _lvBrush;

			/// <summary>
			/// The fields must be set before ApplyTheme1 runs, because the walk and every handler
			/// read them directly. An exception anywhere in the walk ends it there and is
			/// swallowed, so controls visited earlier keep their new style and the rest keep their
			/// old one.
			/// </summary>
			public void ApplyTheme(Form frm, Color backscolour, Color backecolour, Color textcolour, Brush HeaderBrush, int ThemeType)
			{
				try
				{
					_aForm = frm;
					_backStart = backscolour;
					_BackEnd = backecolour;
					_TextColor = textcolour;
					_lvBrush = HeaderBrush;
					_ThemeType = ThemeType;

					ApplyTheme1();					
				}
				catch (Exception ex)
				{
				}
				}

				/// <summary>
				/// Styles the form and its direct children. Branches are tested in order and only
				/// the first match runs, so subtypes must come before their base types: MenuStrip
				/// and StatusStrip are ToolStrips and are caught ahead of the ToolStrip branch.
				/// Container branches pass the control to ApplyTheme2 so that its contents are
				/// styled too.
				/// </summary>
				private void ApplyTheme1()
				{
					_aForm.Paint += _aForm_Paint;
					_aForm.Resize += _aForm_Resize;

					// Forces a full repaint so the gradient from _aForm_Paint appears without
					// waiting for the next natural paint.
					_aForm.Invalidate();

							foreach (Control ctls in _aForm.Controls) {
								if (ctls is DataGridView) {
                                    var dgv = ctls as DataGridView;
                                    // Tag rule shared by grids, list views and labels: a null Tag
                                    // means the control is styled. Otherwise Conversion.Val reads
                                    // the leading number of the Tag's text, and only 9999 opts
                                    // out. For example, Tag "9999" skips styling, while Tag "abc"
                                    // gives 0 and is styled.
                                    if (dgv.Tag != null)
                                    {
                                        if (Conversion.Val(dgv.Tag) != 9999) {
                                            // Header visual styles must be off, or the grid's
                                            // themed header drawing ignores the header cell
                                            // colours set below.
                                            dgv.EnableHeadersVisualStyles = false;
                                            // The header background takes the colour of a pen
                                            // built from the header brush, so grid headers match
                                            // the list view headers painted with _lvBrush.
                                            dgv.ColumnHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                            dgv.RowHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                            dgv.ColumnHeadersDefaultCellStyle.ForeColor = _TextColor;
                                            dgv.RowHeadersDefaultCellStyle.ForeColor = _TextColor;
                                        }
                                    }
                                    else {
                                        dgv.EnableHeadersVisualStyles = false;
                                        dgv.ColumnHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                        dgv.RowHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                        dgv.ColumnHeadersDefaultCellStyle.ForeColor = _TextColor;
                                        dgv.RowHeadersDefaultCellStyle.ForeColor = _TextColor;
                                    }
								}
								else if (ctls is ListView) {
									var lv = ctls as ListView;
                                    if (lv.Tag != null)
                                    {
                                        if (Conversion.Val(lv.Tag) != 9999) {
                                            // OwnerDraw makes the list view raise the draw events:
                                            // lv_DrawItem hands items back to default drawing, and
                                            // lv_DrawColumnHeader paints the headers.
                                            lv.OwnerDraw = true;
                                            lv.DrawColumnHeader += lv_DrawColumnHeader;
                                            lv.DrawItem += lv_DrawItem;
                                        }
                                    }
                                    else {
                                        lv.OwnerDraw = true;
                                        lv.DrawColumnHeader += lv_DrawColumnHeader;
                                        lv.DrawItem += lv_DrawItem;
                                    }
								}
								else if (ctls is Label) {
									var lbl = ctls as Label;
                                    if (lbl.Tag != null)
                                    {
                                        if (Conversion.Val(lbl.Tag) != 9999) {
                                            // Transparent lets the form or panel gradient show
                                            // behind the label text.
                                            lbl.BackColor = Color.Transparent;
                                        }
                                    }
                                    else {
                                        lbl.BackColor = Color.Transparent;
                                    }
								}
								else if (ctls is NumericUpDown) {
								}
								else if (ctls is PictureBox) {
									var pc = ctls as PictureBox;
									// Picture boxes, check boxes and radio buttons are made
									// transparent for the same reason, but they have no Tag
									// opt-out.
									pc.BackColor = Color.Transparent;
								}
								else if (ctls is TextBox) {
									var txt = ctls as TextBox;
									txt.BorderStyle = BorderStyle.Fixed3D;
								}
								else if (ctls is CheckBox) {
									var chk = ctls as CheckBox;
									chk.BackColor = Color.Transparent;
								}
								else if (ctls is RadioButton) {
									var rd = ctls as RadioButton;
									rd.BackColor = Color.Transparent;
								}
								else if (ctls is DateTimePicker) {
								}
								else if (ctls is Button) {
									// Buttons are drawn entirely by btn_Paint; the four mouse
									// handlers only set the flags it reads.
									var btn = ctls as Button;
									btn.Paint += btn_Paint;
									btn.MouseLeave += btn_MouseLeave;
									btn.MouseEnter += btn_MouseEnter;
									btn.MouseDown += btn_MouseDown;
									btn.MouseUp += btn_MouseUp;
								}
								else if (ctls is MenuStrip) {
									// Strips get _backStart as their BackColor and a professional
									// renderer whose colour table follows _ThemeType: 2 gives
									// Office2003BlueColorTable, 3 PinkColorTable, 4
									// GrayColorTable, and 1 or any other value
									// Office2003OliveColorTable.
									var ms = ctls as MenuStrip;
									ms.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls is StatusStrip) {
									var ss = ctls as StatusStrip;
									ss.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls is ToolStrip) {
									var ts = ctls as ToolStrip;
									ts.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls is ContextMenuStrip) {
									var cms = ctls as ContextMenuStrip;
									cms.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls is GroupBox) {
									// Group boxes become transparent so the gradient shows
									// through, get their border from gb_Paint, and have their
									// children styled by ApplyTheme2.
									var gb = ctls as GroupBox;
									gb.BackColor = Color.Transparent;
									gb.Paint += gb_Paint;
									ApplyTheme2(ctls);
								}
								else if (ctls is WebControlCS.RegionControl.WebGradientPanel) {
									// Checked ahead of the Panel branch, so a control that would
									// also pass the Panel test gets these gradient settings
									// instead of the lbl_Paint handler. Its gradient runs
									// diagonally from _backStart to _BackEnd.
									var wbp = (WebControlCS.RegionControl.WebGradientPanel)ctls;
									wbp.Gradient.End = _BackEnd;
									wbp.Gradient.Start = _backStart;
									wbp.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
									ApplyTheme2(ctls);
								}
								else if (ctls is Panel) {
									var pnl = ctls as Panel;
                                    if (pnl.Tag != null)
                                    {
                                        // For panels, 9999 makes the panel transparent instead of
                                        // gradient-painted; any other Tag, or none, hooks
                                        // lbl_Paint. In both cases the panel's children are still
                                        // styled.
                                        if (Conversion.Val(pnl.Tag) == 9999) {
                                            pnl.BackColor = Color.Transparent;
                                        }
                                        else {
                                            pnl.Paint += lbl_Paint;
                                        }
                                    }
                                    else {
                                        pnl.Paint += lbl_Paint;
                                    }
									ApplyTheme2(ctls);
								}
								else if (ctls is TabControl) {
									// Owner-draw fixed mode makes the tab control raise DrawItem
									// for each tab header, which tabc_DrawItem paints. TabPages
									// are Panels, so ApplyTheme2 gives each page the lbl_Paint
									// gradient unless its Tag is 9999.
									var tb = ctls as TabControl;
									tb.DrawMode = TabDrawMode.OwnerDrawFixed;
									tb.DrawItem += tabc_DrawItem;
									ApplyTheme2(ctls);
								}
								else if (ctls.HasChildren) {
									// Reached only by controls that matched no earlier branch. The
									// empty NumericUpDown and DateTimePicker branches above stop
									// those controls before this point, so the parts a
									// NumericUpDown is built from are neither recursed into nor
									// restyled.
									ApplyTheme2(ctls);
								}
							}
				}

				/// <summary>
				/// Applies the same per-type rules as ApplyTheme1 to one container's children. It
				/// calls itself for GroupBox, gradient panel, Panel, TabControl and any other
				/// control with children, so the whole tree below the form is covered depth first.
				/// A change to the rules in one method has to be repeated in the other.
				/// </summary>
				private void ApplyTheme2(Control ctls)
				{
							foreach (Control ctls2 in ctls.Controls) {
								if (ctls2 is DataGridView) {
                                    var dgv = ctls2 as DataGridView;
                                    if (dgv.Tag != null)
                                    {
                                        if (Conversion.Val(dgv.Tag) != 9999) {
                                            dgv.EnableHeadersVisualStyles = false;
                                            dgv.ColumnHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                            dgv.RowHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                            dgv.ColumnHeadersDefaultCellStyle.ForeColor = _TextColor;
                                            dgv.RowHeadersDefaultCellStyle.ForeColor = _TextColor;
                                        }
                                    }
                                    else {
                                        dgv.EnableHeadersVisualStyles = false;
                                        dgv.ColumnHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                        dgv.RowHeadersDefaultCellStyle.BackColor = new Pen(_lvBrush).Color;
                                        dgv.ColumnHeadersDefaultCellStyle.ForeColor = _TextColor;
                                        dgv.RowHeadersDefaultCellStyle.ForeColor = _TextColor;
                                    }
								}
								else if (ctls2 is ListView) {
									var lv = ctls2 as ListView;
                                    if (lv.Tag != null)
                                    {
                                        if (Conversion.Val(lv.Tag) != 9999) {
                                            lv.OwnerDraw = true;
                                            lv.DrawColumnHeader += lv_DrawColumnHeader;
                                            lv.DrawItem += lv_DrawItem;
                                        }
                                    }
                                    else {
                                        lv.OwnerDraw = true;
                                        lv.DrawColumnHeader += lv_DrawColumnHeader;
                                        lv.DrawItem += lv_DrawItem;
                                    }
								}
								else if (ctls2 is Label) {
									var lbl = ctls2 as Label;
                                    if (lbl.Tag != null)
                                    {
                                        if (Conversion.Val(lbl.Tag) != 9999) {
                                            lbl.BackColor = Color.Transparent;
                                        }
                                    }
                                    else {
                                        lbl.BackColor = Color.Transparent;
                                    }
								}
								else if (ctls2 is NumericUpDown) {
								}
								else if (ctls2 is PictureBox) {
									var pc = ctls2 as PictureBox;
									pc.BackColor = Color.Transparent;
								}
								else if (ctls2 is TextBox) {
									var txt = ctls2 as TextBox;
									txt.BorderStyle = BorderStyle.Fixed3D;
								}
								else if (ctls2 is CheckBox) {
									var chk = ctls2 as CheckBox;
									chk.BackColor = Color.Transparent;
								}
								else if (ctls2 is RadioButton) {
									var rd = ctls2 as RadioButton;
									rd.BackColor = Color.Transparent;
								}
								else if (ctls2 is DateTimePicker) {
								}
								else if (ctls2 is Button) {
									var btn = ctls2 as Button;
									btn.Paint += btn_Paint;
									btn.MouseLeave += btn_MouseLeave;
									btn.MouseEnter += btn_MouseEnter;
									btn.MouseDown += btn_MouseDown;
									btn.MouseUp += btn_MouseUp;
								}
								else if (ctls2 is MenuStrip) {
									var ms = ctls2 as MenuStrip;
									ms.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ms.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls2 is StatusStrip) {
									var ss = ctls2 as StatusStrip;
									ss.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ss.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ss.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls2 is ToolStrip) {
									var ts = ctls2 as ToolStrip;
									ts.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										ts.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										ts.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls2 is ContextMenuStrip) {
									var cms = ctls2 as ContextMenuStrip;
									cms.BackColor = _backStart;
									if ((_ThemeType == 1)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
									else if ((_ThemeType == 2)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003BlueColorTable());
									}
									else if ((_ThemeType == 3)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new PinkColorTable());
									}
									else if ((_ThemeType == 4)) {
										cms.Renderer = new ToolStripProfessionalRenderer(new GrayColorTable());
									}
									else {
										cms.Renderer = new ToolStripProfessionalRenderer(new Office2003OliveColorTable());
									}
								}
								else if (ctls2 is GroupBox) {
									var gb = ctls2 as GroupBox;
									gb.BackColor = Color.Transparent;
									gb.Paint += gb_Paint;
									ApplyTheme2(ctls2);
								}
								else if (ctls2 is WebControlCS.RegionControl.WebGradientPanel) {
									var wbp = (WebControlCS.RegionControl.WebGradientPanel)ctls2;
									wbp.Gradient.End = _BackEnd;
									wbp.Gradient.Start = _backStart;
									wbp.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal;
									ApplyTheme2(ctls2);
								}
								else if (ctls2 is Panel) {
									var pnl = ctls2 as Panel;
                                    if (pnl.Tag != null)
                                    {
                                        if (Conversion.Val(pnl.Tag) == 9999) {
                                            pnl.BackColor = Color.Transparent;
                                        }
                                        else {
                                            pnl.Paint += lbl_Paint;
                                        }
                                    }
                                    else {
                                        pnl.Paint += lbl_Paint;
                                    }
									ApplyTheme2(ctls2);
								}
								else if (ctls2 is TabControl) {
									var tb = ctls2 as TabControl;
									tb.DrawMode = TabDrawMode.OwnerDrawFixed;
									tb.DrawItem += tabc_DrawItem;
									ApplyTheme2(ctls2);
								}
								else if (ctls2.HasChildren) {
									ApplyTheme2(ctls2);
								}
							}
				}

			/// <summary>
			/// Paint handler for panels and tab pages. It fills the client area with a gradient
			/// from _backStart to _BackEnd at 100 degrees, just past straight down. A panel of zero
			/// width or height makes the brush constructor throw; the catch lets that paint finish
			/// without drawing.
			/// </summary>
			private void lbl_Paint(object sender, PaintEventArgs e)
			{
				var pnl = sender as Panel;
				try
				{
					using (System.Drawing.Drawing2D.LinearGradientBrush lbr = new System.Drawing.Drawing2D.LinearGradientBrush(pnl.ClientRectangle, _backStart, _BackEnd, 100)) {
						e.Graphics.FillRectangle(lbr, pnl.ClientRectangle);
					}

				}
				catch (Exception ex)
				{
				}
				}

				/// <summary>
				/// Draws one tab header per call. The selected tab is filled with _backStart. Other
				/// tabs are filled with fillcolr, which stays default(Color), that is Color.Empty
				/// with alpha 0, so that fill leaves the area underneath visible. In both cases the
				/// text uses _TextColor, centred horizontally and moved 2 pixels down.
				/// </summary>
				private void tabc_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
				{

					var TabCtl = sender as TabControl;
					Font TabFont = null;
					Brush FillBrush = null;
					Brush TextBrush = null;
					Brush OthersBrush = null;
					StringFormat sf = new StringFormat();
					Color TextColr;
					Color fillcolr = default(Color);
					Color OthersColr;
					Color OtherFillColr;

								// OthersBrush in _backStart serves both the strip after the last
								// tab and the top band drawn at the end.
								TextColr = _TextColor;
								OthersColr = _TextColor;
								OtherFillColr = _backStart;
								OthersBrush = new SolidBrush(OtherFillColr);


								if (e.Index == TabCtl.SelectedIndex) {

									TabFont = new Font(e.Font, FontStyle.Regular);
									FillBrush = new SolidBrush(OtherFillColr);
									TextBrush = new SolidBrush(TextColr);

									// Each header draw also sets the tab page's BackColor to
									// _backStart, so the page colour is renewed on every header
									// paint.
									TabCtl.TabPages[e.Index].BackColor = OtherFillColr;
									string txt = TabCtl.TabPages[e.Index].Text;
									Rectangle recF = e.Bounds;

									Rectangle rec = new Rectangle(recF.X, e.Bounds.Y , e.Bounds.Width , e.Bounds.Height);

									sf.Alignment = StringAlignment.Center;
									e.Graphics.FillRectangle(FillBrush, rec);
									Rectangle recS = e.Bounds;
									RectangleF recSF = new RectangleF(recS.X, e.Bounds.Y + 2, e.Bounds.Width, e.Bounds.Height - 2);
									e.Graphics.DrawString(txt, TabFont, TextBrush, recSF, sf);

									if (e.Index == TabCtl.TabPages.Count - 1) {
										// After the last tab, the empty strip to its right, up to
										// the control's width, is filled with _backStart. For
										// example, if the last tab's bounds start at X 150 with
										// width 60 on a 300-wide control, the fill covers x 210 to
										// 300, 90 pixels wide.
										e.Graphics.FillRectangle(OthersBrush, e.Bounds.Width + e.Bounds.X, 0, TabCtl.Width - (e.Bounds.Width + e.Bounds.X), e.Bounds.Height - 2);
									}
								}
								else {

									TabFont = new Font(e.Font, FontStyle.Regular);
									FillBrush = new SolidBrush(fillcolr);
									TextBrush = new SolidBrush(OthersColr);
									TabCtl.TabPages[e.Index].BackColor = OtherFillColr;
									string txt = TabCtl.TabPages[e.Index].Text;
									Rectangle recT = e.Bounds;
									// Unselected tabs are filled 1 pixel right of their bounds, 1
									// pixel narrower and 1 pixel taller.
									Rectangle rec = new Rectangle(recT.X + 1, e.Bounds.Y, e.Bounds.Width - 1, e.Bounds.Height + 1);
									sf.Alignment = StringAlignment.Center;
									e.Graphics.FillRectangle(FillBrush, rec);
									Rectangle recT2 = e.Bounds;
									RectangleF recF = new RectangleF(recT2.X, e.Bounds.Y + 2, e.Bounds.Width + 2, e.Bounds.Height);
									e.Graphics.DrawString(txt, TabFont, TextBrush, recF, sf);
									if (e.Index == TabCtl.TabPages.Count - 1) {
										e.Graphics.FillRectangle(OthersBrush, e.Bounds.Width + e.Bounds.X, 0, TabCtl.Width - (e.Bounds.Width + e.Bounds.X), e.Bounds.Height + 4);
									}
								}
								// A 2-pixel band of _backStart across the full top edge is painted
								// last, over every tab header.
								e.Graphics.FillRectangle(OthersBrush, 0, 0, TabCtl.Width, 2);
								sf.Dispose();
								TabFont.Dispose();
								FillBrush.Dispose();
								TextBrush.Dispose();



				}
				/// <summary>
				/// Flags read by btn_Paint: SwapMouse is true while the pointer is over a button,
				/// and DownMouse while a mouse button is held on one. Both belong to the theme
				/// object rather than to a single button, so every button hooked by this instance
				/// reads and writes the same pair.
				/// </summary>
				bool SwapMouse = false;
				bool DownMouse = false;


				private void btn_MouseUp(object sender, MouseEventArgs e)
				{

							DownMouse = false;
				}

				private void btn_MouseDown(object sender, MouseEventArgs e)
				{

							DownMouse = true;
				}

				private void btn_MouseEnter(object sender, EventArgs e)
				{

							SwapMouse = true;
				}

				private void btn_MouseLeave(object sender, EventArgs e)
				{

							SwapMouse = false;
				}

				/// <summary>
				/// Paints over the whole button client area: a vertical gradient fill, a 3D border,
				/// centred text and the button's Image at the left edge, so the button's own
				/// appearance is covered.
				/// </summary>
				private void btn_Paint(object sender, PaintEventArgs e)
				{

							var btn = sender as Button;
							Brush sb = null;
							Brush tb = null;
							Brush MouseOverbrush = null;
							Brush Disabledbrush = null;
							SizeF strSize = default(SizeF);

							// All four brushes run from the top to the bottom of the button. The
							// hover brush goes from _BackEnd to _backStart and the normal brush
							// the other way; the text and disabled brushes have equal end colours,
							// so each paints one solid colour.
							MouseOverbrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, btn.Height), _BackEnd, _backStart);
							sb = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, btn.Height), _backStart, _BackEnd);
							tb = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, btn.Height), _TextColor, _TextColor);
							Disabledbrush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, btn.Height), _BackEnd, _BackEnd);

							if (btn.Enabled) {
								if (SwapMouse) {
									e.Graphics.FillRectangle(MouseOverbrush, btn.ClientRectangle);
								}
								else {
									e.Graphics.FillRectangle(sb, btn.ClientRectangle);
								}
							}
							else {
								e.Graphics.FillRectangle(Disabledbrush, btn.ClientRectangle);
							}

							// A pressed, enabled button gets a Bump border; every other state gets
							// Etched.
							if (DownMouse & btn.Enabled) {
								ControlPaint.DrawBorder3D(e.Graphics, btn.ClientRectangle, Border3DStyle.Bump);
							}
							else {
								ControlPaint.DrawBorder3D(e.Graphics, btn.ClientRectangle, Border3DStyle.Etched);
							}

							StringFormat stf = new StringFormat();
							// Show makes an ampersand in the text underline the next character
							// instead of being drawn.
							stf.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

							strSize = e.Graphics.MeasureString(btn.Text, btn.Font);
							// Centres the text using integer halves. For a 75 by 23 button with
							// text measuring 40.4 by 13: x = 37 - 20 = 17, and y = 11 -
							// Convert.ToInt32(6.5) = 11 - 6 = 5, since Convert.ToInt32 rounds
							// halves to the even number.
							e.Graphics.DrawString(btn.Text, btn.Font, tb, Convert.ToInt32(btn.Width / 2) - Convert.ToInt32(strSize.Width / 2), Convert.ToInt32(btn.Height / 2) - Convert.ToInt32(strSize.Height / 2), stf);
							if ((btn.Image != null)) {
								// The image is drawn after the text, 2 pixels from the left and
								// centred vertically, so it covers any text it overlaps.
								Rectangle rec = new Rectangle(2, (btn.Height / 2) - (btn.Image.Height / 2), btn.Image.Width, btn.Image.Height);
								e.Graphics.DrawImage(btn.Image, rec);
							}
				}

				private void gb_Paint(object sender, PaintEventArgs e)
				{
					var gb = sender as GroupBox;
					DrawGroupBox(gb, e.Graphics, _TextColor, _backStart);
				}
				/// <summary>
				/// Draws a group box border in borderColor with a gap in the top edge for the
				/// caption. The rectangle starts half the caption height down, so the top line
				/// meets the caption's middle. It is one pixel smaller in width and height so the
				/// right and bottom lines fall inside the client area; for a 200 by 100 box with a
				/// 14-high caption it is (0, 7, 199, 92). Nothing is drawn when box is null.
				/// </summary>
				private void DrawGroupBox(GroupBox box, Graphics g, Color textColor, Color borderColor)
				{
					if (box != null) {
						Brush textBrush = new SolidBrush(textColor);
						Brush borderBrush = new SolidBrush(borderColor);
						Pen borderPen = new Pen(borderBrush);
						SizeF strSize = g.MeasureString(box.Text, box.Font);
						Rectangle rect = new Rectangle(box.ClientRectangle.X, box.ClientRectangle.Y + (int)(strSize.Height / 2), box.ClientRectangle.Width - 1, box.ClientRectangle.Height - (int)(strSize.Height / 2) - 1);
						//Drawing Lines
						g.DrawLine(borderPen, rect.Location, new Point(rect.X, rect.Y + rect.Height));
						g.DrawLine(borderPen, new Point(rect.X + rect.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y + rect.Height));
						g.DrawLine(borderPen, new Point(rect.X, rect.Y + rect.Height), new Point(rect.X + rect.Width, rect.Y + rect.Height));
						// The top edge is drawn in two pieces, from the left to Padding.Left and
						// then from Padding.Left plus the caption width to the right edge, leaving
						// the caption's span open.
						g.DrawLine(borderPen, new Point(rect.X, rect.Y), new Point(rect.X + box.Padding.Left, rect.Y));
						g.DrawLine(borderPen, new Point(rect.X + box.Padding.Left + (int)strSize.Width, rect.Y), new Point(rect.X + rect.Width, rect.Y));
					}
				}


				/// <summary>
				/// The gradient is stretched over the whole client rectangle, so a size change
				/// alters every pixel. Invalidating everything avoids repainting only the newly
				/// exposed area with a gradient of a different size.
				/// </summary>
				private void _aForm_Resize(object sender, EventArgs e)
				{
					_aForm.Invalidate();
				}

				/// <summary>
				/// Form background, drawn with the same 100-degree gradient as lbl_Paint over the
				/// form's client area. A minimized form can have an empty client rectangle, for
				/// which the brush constructor throws; the catch skips drawing in that case.
				/// </summary>
				private void _aForm_Paint(object sender, PaintEventArgs e)
				{
					try
					{
						using (System.Drawing.Drawing2D.LinearGradientBrush lbr = new System.Drawing.Drawing2D.LinearGradientBrush(_aForm.ClientRectangle, _backStart, _BackEnd, 100)) {
							e.Graphics.FillRectangle(lbr, _aForm.ClientRectangle);
						}

					}
					catch (Exception ex)
					{
					}
					}

					/// <summary>
					/// Items are left to the ListView's default drawing; only the headers are
					/// custom.
					/// </summary>
					private void lv_DrawItem(object sender, DrawListViewItemEventArgs e)
					{
									e.DrawDefault = true;
					}

					/// <summary>
					/// Fills the header cell with the caller's _lvBrush and writes the header text
					/// in _TextColor with a default StringFormat, so the text sits at the top left
					/// of the cell in the list view's font.
					/// </summary>
					private void lv_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
					{
						var lst = sender as ListView;
						var tb = new SolidBrush(_TextColor);
						StringFormat strFormat = new StringFormat();
						e.Graphics.FillRectangle(_lvBrush, e.Bounds);
						e.Graphics.DrawString(e.Header.Text, lst.Font, tb, e.Bounds, strFormat);
					}
	}
}

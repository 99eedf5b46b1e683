/*
 * Styles a form's controls for a theme by walking its control tree recursively, starting at the
 * form. Theme IDs 2 through 5 give buttons the system flat style and recolor gradient panels and
 * caption forms. Every DataGridView gets header visual styles enabled, whatever the theme.
 * Exceptions are swallowed, so a failure stops styling the remaining siblings at that level
 * without any error.
 */
using System;
using System.Windows.Forms;
using WebControlCS.RegionControl;
namespace WebControlCS.Resizer
{
	public class SetButton
	{
		public void SetButtonStyle(System.Windows.Forms.Form ObjForm, int ThemeID)
		{
			this.ResizeControlStore(ObjForm, ThemeID);
		}

		private void ResizeControlStore(Control objCtl, int ThemeID)
		{
			if (objCtl.HasChildren)
			{
				try
				{
					foreach (Control ch in objCtl.Controls)
					{
						if (ch is Button)
						{
							Button b = (Button)ch;
							// The non-short-circuit & still yields true only for 2 to 5, so theme
							// 1 or 6 leaves the button unchanged.
							if (ThemeID > 1 & ThemeID <= 5)
							{
								b.FlatStyle = FlatStyle.System;
							}
						}
						else if (ch is DataGridView )
						{
							DataGridView ctlPanel = (DataGridView )ch;
							ctlPanel.EnableHeadersVisualStyles = true ;
						}
						else if (ch is WebGradientPanel)
						{
							WebGradientPanel ctlPanel = (WebGradientPanel)ch;
							if (ThemeID > 1 & ThemeID <= 5)
							{
								ctlPanel.Gradient.End = System.Drawing.Color.Azure;
								ctlPanel.Gradient.Start = System.Drawing.Color.GhostWhite;
							}
							this.ResizeControlStore(ch, ThemeID);
						}
						else if (ch is WebCaptionForm)
						{
							// Caption forms are not recursed into, so their child controls keep
							// their existing styles.
							WebCaptionForm ctlPanel = (WebCaptionForm)ch;
							if (ThemeID > 1 & ThemeID <= 5)
							{
								ctlPanel.CaptionPanel.Gradient.End = System.Drawing.Color.Azure;
								ctlPanel.CaptionPanel.Gradient.Start = System.Drawing.Color.GhostWhite;
								ctlPanel.controlwebcaption.ForeColor = System.Drawing.Color.Maroon;
							}
						}
						else if (ch.HasChildren)
						{
							// This guards the nested call, though that call already catches its
							// own exceptions.
							try
							{
								this.ResizeControlStore(ch, ThemeID);
							}
							catch (Exception)
							{
							}
						}
					}
				}
				catch (Exception)
				{
				}
			}
		}
	}
}

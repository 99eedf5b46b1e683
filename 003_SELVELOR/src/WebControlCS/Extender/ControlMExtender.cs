/*
 * Holds drawing settings for a control: an image list, a font, an image index, and text and
 * selection colors. Each is a plain get/set property with no validation or change notification, so
 * callers see any assigned value, null included, unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace WebControlCS.Extender
{
	public class ControlMExtender
	{
		private ImageList localm_ImageList;
		private Font localm_Font;
		private Color localm_ActivateColor = Color.Blue;
		private Color localm_BackGroundColor = Color.White;
		private Color localm_TextColor = Color.Black;
		private Color localm_SelectedColor = Color.LightSkyBlue;
		/// <summary>
		/// Starts at -1, which is outside any ImageList's index range, so set it before using it as
		/// an index into ImageList.
		/// </summary>
		private int localm_ImageIndex = -1;

		public ControlMExtender(ImageList imageList, Font font)
		{
			localm_ImageList = imageList;
			localm_Font = font;
		}

		public ImageList ImageList
		{
			get
			{
				return localm_ImageList;
			}
			set
			{
				localm_ImageList = value;
			}
		}

		public Font Font
		{
			get
			{
				return localm_Font;
			}
			set
			{
				localm_Font = value;
			}
		}

		public int ImageIndice
		{
			get
			{
				return localm_ImageIndex;
			}
			set
			{
				localm_ImageIndex = value;
			}
		}

		public Color TextColor
		{
			get
			{
				return localm_TextColor;
			}
			set
			{
				localm_TextColor = value;
			}
		}

		public Color SelectedColor
		{
			get
			{
				return localm_SelectedColor;
			}
			set
			{
				localm_SelectedColor = value;
			}
		}
	}
}

using System.Windows.Forms;

namespace SELVELOR
{
	internal class OurMenuItem : MenuItem
	{
		internal int CmdId;

		public OurMenuItem()
		{
		}
	}
}

/*
 * Declares three small enums: editing actions, a direction and a selection mode.
 */
using System.Windows.Forms;

namespace IPAddressTextBox
{
	enum Action
	{
		None,
		Trim,
		Home,
		End
	}

	enum Direction
	{
		Forward,
		Reverse
	}

	enum Selection
	{
		None,
		All
	}
}

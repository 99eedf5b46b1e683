/*
 * Standard menu item that also carries a public integer CmdId field.
 */
using System.Windows.Forms;

namespace SELVELOR
{
    internal class OurToolStripMenuItem : ToolStripMenuItem
    {
        internal int CmdId;
    }
}

using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace WindowsApplication1
{
    static class Program
    {
        /// <summary>
        /// A second start shows the duplicate-start screen; an unregistered one the registration
        /// screen; otherwise the main window opens.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
                Application.Run(new frmDuplicacy(1.0 / 3));
            else if (!cls_static.CheckRegistration())
                Application.Run(new frm_register());
            else
                Application.Run(new Form1());
        }
    }
}

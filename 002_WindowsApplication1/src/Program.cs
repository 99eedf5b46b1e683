using System;
using System.IO;
using System.Windows.Forms;

namespace WindowsApplication1
{
    static class Program
    {
        /// <summary>
        /// A second start, found by the lock the first one holds on a file in the program folder,
        /// shows the duplicate-start screen; an unregistered one the registration screen; otherwise the
        /// main window opens. The first argument, when given, is the file path the main window works on.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0)
                cls_static.filePath = args[0];
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FileStream instanceLock = new FileStream(Application.StartupPath + "\\WindowsApplication1.lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                instanceLock.Lock(0, 1);
            }
            catch (IOException)
            {
                Application.Run(new frmDuplicacy(1.0 / 3));
                return;
            }
            if (!cls_static.CheckRegistration())
                Application.Run(new frm_register());
            else
                Application.Run(new Form1());
            GC.KeepAlive(instanceLock);
        }
    }
}

using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WebControlCS
{
    /// <summary>
    /// The colour schemes SetTheem applies. Theme2 to Theme4 have no colours there.
    /// </summary>
    public enum ThemeType
    {
        Theme1, Theme2, Theme3, Theme4, Theme5, Theme6, Theme7, Theme8, Theme9, Theme10
    }

    /// <summary>
    /// Shared helpers: the application's theme, Windows short path names and the error log.
    /// </summary>
    public static class UtilHelper
    {
        /// <summary>
        /// The theme every form of the application applies when it loads.
        /// </summary>
        public static ThemeType ThmType = ThemeType.Theme1;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetShortPathName(string lpszLongPath, StringBuilder lpszShortPath, int cchBuffer);

        /// <summary>
        /// The 8.3 form of an existing path, which holds no spaces. Off Windows, or when Windows
        /// has no short name for it, the path is returned as given.
        /// </summary>
        public static string GetShortPathNameCS(string path)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return path;
            StringBuilder shortPath = new StringBuilder(260);
            int length = GetShortPathName(path, shortPath, shortPath.Capacity);
            return length > 0 ? shortPath.ToString() : path;
        }

        /// <summary>
        /// Appends the error, with the class and method it came from, to ErrorLog.txt in the
        /// application folder.
        /// </summary>
        public static void WriteLog(Exception ex, string cls, string method)
        {
            File.AppendAllText(Path.Combine(Application.StartupPath, "ErrorLog.txt"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + cls + "." + method + ": " + ex + Environment.NewLine);
        }
    }

    public static class OSVersion
    {
        /// <summary>
        /// Compares the running Windows version with XP (5.1): below 0 for older, 0 for XP, above
        /// 0 for Vista and later.
        /// </summary>
        public static int IsXPOrGrater()
        {
            Version v = Environment.OSVersion.Version;
            return new Version(v.Major, v.Minor).CompareTo(new Version(5, 1));
        }
    }
}

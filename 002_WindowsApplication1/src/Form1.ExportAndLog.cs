using System;
using System.IO;
using System.Windows.Forms;

namespace WindowsApplication1
{
    public partial class Form1
    {
        private readonly FunctionLib objFunctionLib = new FunctionLib();

        private void exportButton_Click(object sender, EventArgs e)
        {
            OpenSettings(sender, null);
        }
    }

    /// <summary>
    /// The main window's helpers: its log, the encrypted user data and the round-off setting.
    /// </summary>
    public class FunctionLib
    {
        public void WriteToLog(string message)
        {
            cls_static.WriteLog(message);
        }

        public string Decrypt(string encryptedFilePath, string key)
        {
            return cls_static.Decrypt(File.ReadAllText(encryptedFilePath), key);
        }

        /// <summary>
        /// The round-off setting is kept in the hidden settings; when they cannot be read, the value
        /// passed in stays.
        /// </summary>
        public void bpm_GetParam_ReturnValue(string path, ref string value)
        {
            try
            {
                cls_static.getRoundOfdetails(path, ref value);
            }
            catch (NotSupportedException ex)
            {
                WriteToLog(ex.Message);
            }
        }
    }
}

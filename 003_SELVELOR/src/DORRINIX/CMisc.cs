/*
 * Collects small helpers: number formatting and parsing that report failure through a return value
 * or out flag, a file length lookup, error reporting, and tracing. Error reporting either records
 * the message or shows a message box, depending on the flags. The three printf-style methods join
 * their arguments with spaces and pass the text to one private writer. That writer either appends
 * a timestamped line to a log file or inserts the text into the child window of an open "DBWin"
 * window.
 */
using System;
using pc = DORRINIX.COp;

namespace DORRINIX
{
    internal class CMisc : COp
    {
        /// <summary>
        /// GetWindow and edit-control message constants, used by the private OurPrintf to append
        /// text to the viewer window.
        /// </summary>
        private const int LOG_GW_CHILD = 5;
        private const int LOG_EM_SETSEL = 0x00B1;
        private const int LOG_EM_REPLACESEL = 0x00C2;
        private const int LOG_EM_SCROLLCARET = 0x00B7;

        internal CMisc(PDFPdn Pdn) : base(Pdn)
        {

        }

        internal string FloatToStr(float nbr) { return FloatToStr(nbr, 5); }
        /// <summary>
        /// Formats nbr with at most dec fractional digits, rounding half up at the last digit. The
        /// fraction keeps its leading zeros and also its trailing ones, and it is omitted when it
        /// rounds to zero. For 3.14159 with dec 2, 14.159 gives 14 and the result is "3.14". For
        /// 2.999, 99.9 rounds to 100, which carries into the integer part and gives "3". An integer
        /// part of 0 is not written, so 0.05 becomes ".05". dec must stay at 9 or below so 10^dec
        /// fits an int. With dec 0 the fraction is truncated, not rounded.
        /// </summary>
        internal string FloatToStr(float nbr, int dec)
        {
            string res;
            string neg = "";
            if (nbr < 0) { neg += "-"; nbr = -nbr; }
            int Int = (int)nbr;
            if (dec > 0)
            {
                nbr -= Int;
                int expf = 1;
                for (int I = 0; I < dec; I++) expf *= 10;
                float flt = nbr * expf;
                int flti = (int)flt;
                nbr = flt - flti;
                if (nbr >= 0.5) flti++;
                if (flti >= expf)
                {
                   Int++; flti = 0;
                }
                if (Int > 0)
                {
                    res = Int.ToString();
                    neg += res;
                }//if lefr

                if (flti > 0)
                {
                    neg += ".";
                    res = flti.ToString();
                    int DefLen = res.Length;
                    if (DefLen < dec) res = new string('0', (dec - DefLen)) + res;
                    neg += res;
                }//if right
            }//if decimals

            else if (Int > 0)
            {
                res = Int.ToString();
                neg += res;
            }//if left part only

            // A negative value that rounded to nothing leaves just "-", which is dropped. An empty
            // result becomes "0", so -0.001 with dec 2 gives "0".
            if (neg == "-") neg = ""; if (neg == "") neg = "0";

            return neg;
        }//FloatToStrg

        /// <summary>
        /// Returns the size in bytes, found by seeking to the end, or -1 when the file cannot be
        /// opened for reading.
        /// </summary>
        internal int GetFileLength(string FlName)
        {
            System.IO.StreamReader stream;
            int res = -1;
            try
            {
                stream = new System.IO.StreamReader(FlName);
            }
            catch (Exception ) { return res; }

            res = (int)stream.BaseStream.Seek(0, System.IO.SeekOrigin.End);
            stream.Close();
            return res;
        }//GetFileLengh

        /// <summary>
        /// Joins the arguments with single spaces, writing "null object" for each null, and appends
        /// the text to the log file. Returns false only when that file cannot be opened.
        /// </summary>
        public bool LogPrintf(params Object[] msg)
        {
            string txt = "";
            int num = msg.Length;
            for (int I = 0; I < num; I++)
            {
                if (txt.Length > 0) txt += " ";
                if (msg[I] != null) txt += msg[I].ToString();
                else txt += "null object";
            }//for

            return OurPrintf(txt, true);
        }//LogPrintf

        /// <summary>
        /// Joins the arguments the same way as LogPrintf, but the text goes to the viewer window,
        /// not the file.
        /// </summary>
        public bool OurPrintf(params Object[] msg)
        {
            string txt = "";
            int num = msg.Length;
            for (int I = 0; I < num; I++)
            {
                if (txt.Length > 0) txt += " ";
                if (msg[I] != null) txt += msg[I].ToString();
                else txt += "null object";
            }//for

            return OurPrintf(txt, false);
        }//OurPrintf

        /// <summary>
        /// With LogIt, the text is appended as one ASCII line prefixed by the current time and "
        /// --&gt; ". Otherwise it is inserted at the end of the first child of a top-level window
        /// of class "DBWin". When no such window is open, nothing is written and the result is
        /// still true.
        /// </summary>
        private static bool OurPrintf(object msg, bool LogIt)
        {
            IntPtr LogView;
            string FileName = @"c:\temp\ter.log";
            string str = msg.ToString();
            if (LogIt)
            {
                System.IO.StreamWriter LogFile = null;
                try
                {
                    LogFile = new System.IO.StreamWriter(FileName, true, System.Text.Encoding.ASCII);
                }
                catch (Exception)
                {
                    return false;
                }
                string str1 = System.DateTime.Now.ToString();
                LogFile.Write(str1);
                LogFile.Write(" --> ");
                LogFile.WriteLine(str);
                LogFile.Close();
                return true;
            }

            if ((LogView = Win32.FindWindow("DBWin", null)) != IntPtr.Zero)
            {
                if ((LogView = Win32.GetWindow(LogView, LOG_GW_CHILD)) != IntPtr.Zero)
                {
                    bool tobin = false;
                    int len = str.Length;
                    int I;
                    for (I = 0; I < len; I++)
                    {
                        if (str[I] < ' ') break;
                    }

                    if (I < 32) tobin = true;

                    if (!tobin) str += "\r\n";

                    // Selecting from 32767 to 32767 puts the caret at the end of any text shorter
                    // than that, so the replace appends instead of overwriting.
                    Win32.SendMessage(LogView, LOG_EM_SETSEL, (IntPtr)32767, (IntPtr)32767);
                    Win32.SendMessage(LogView, LOG_EM_REPLACESEL, IntPtr.Zero, str);
                    Win32.SendMessage(LogView, LOG_EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);

                    if (tobin)
                    {
                        str = "\r\n";
                        Win32.SendMessage(LogView, LOG_EM_SETSEL, (IntPtr)32767, (IntPtr)32767);
                        Win32.SendMessage(LogView, LOG_EM_REPLACESEL, IntPtr.Zero, str);
                        Win32.SendMessage(LogView, LOG_EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);
                    }//if tobin
                }//Log View 
            }//FindWindow DBWin

            return true;
        }//OurPrintf

        /// <summary>
        /// Sets the given bits when set is true; otherwise it stores what pc.ResetUintFlag returns
        /// for them. Returns the resulting e.PdcFlags.
        /// </summary>
        public int PdcSetFlags(bool set, int flags)
        {
            if (set)
            {
                e.PdcFlags |= flags;
            }
            else
            {
                e.PdcFlags = pc.ResetUintFlag(ref e.PdcFlags, flags);
            }

            return e.PdcFlags;
        }//PdcSetFlags

        /// <summary>
        /// Stores code in e.LastError. When the lowest bit (1) of e.PdcFlags is set or e.InServer
        /// is true, desc goes to e.LastMsgText and no dialog appears. Otherwise desc is shown in a
        /// message box and e.LastMsgText is left as it was. Always returns false.
        /// </summary>
        internal bool PrintError(int code, string desc)
        {
            bool LogIt = false;
            if ((e.PdcFlags & 1) != 0 || e.InServer) LogIt = true;
            e.LastError = code;
            if (LogIt)
            {
                e.LastMsgText = desc;
            }

            else
            {
                System.Windows.Forms.MessageBox.Show(desc, "Error", System.Windows.Forms.MessageBoxButtons.OK);
            }

            return false;
        }//PrintError

        internal System.Windows.Forms.DialogResult ShowMessage(string msg1, string msg2,
            System.Windows.Forms.MessageBoxButtons buttons)
        {
            return System.Windows.Forms.MessageBox.Show(msg1, msg2, buttons);
        }//ShowMessage

        /// <summary>
        /// Static form of OurPrintf for callers without an instance; its output goes to the viewer
        /// window only.
        /// </summary>
        public static bool StcPrintf(params Object[] msg)
        {
            string txt = "";
            int num = msg.Length;
            for (int I = 0; I < num; I++)
            {
                if (txt.Length > 0) txt += " ";
                if (msg[I] != null) txt += msg[I].ToString();
                else txt += "null object";
            }//for

            return OurPrintf(txt, false);
        }//StcPrintf

        /// <summary>
        /// Compares case-insensitively with the current culture. The sign of the result gives the
        /// order, as with strcmp.
        /// </summary>
        internal int strcmpi(string str1, string str2)
        {
            return string.Compare(str1, str2, true);
        }//strcmpi

        internal double ToDouble(string txt)
        {
            bool error;
            return ToDouble(txt, out error);
        }//ToDouble

        internal double ToDouble(string txt, out bool error)
        {
            error = false;
            try
            {
                return Convert.ToDouble(txt);
            }
            catch (Exception)
            {
                error = true;
                return 0;
            }
        }//ToDouble

        internal int ToInt(string txt)
        {
            bool error;
            return ToInt(txt, out error);
        }

        internal int ToInt(string txt, out bool error)
        {
            error = false;
            try
            {
                return Convert.ToInt32(txt);
            }
            catch (Exception)
            {
                error = true;
                return 0;
            }
        }//ToInt
    }//class Misc
}

using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Web;

namespace WindowsApplication1
{
    public static partial class cls_static
    {
        /// <summary>
        /// The processor's identification, or "" when it cannot be read.
        /// </summary>
        public static string cpuid()
        {
            try
            {
                if (File.Exists("/proc/cpuinfo"))
                {
                    string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name"));
                    return line == null ? "" : line.Substring(line.IndexOf(':') + 1).Trim();
                }
                return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? "";
            }
            catch
            {
                return "";
            }
        }

        public static long GetSerialNumber(DateTime date)
        {
            return Convert.ToInt64(date.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// True when the TDS server's database port answers.
        /// </summary>
        public static bool getServerConfig(string serverName)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                    return client.ConnectAsync(serverName, 3306).Wait(5000) && client.Connected;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The year the licence service registers for this installation's key, 0 when it gives none.
        /// </summary>
        public static double getyear(string serverName)
        {
            return GetYear(cdkey, regid);
        }

        public static string URLEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }

        /// <summary>
        /// The portal's category for the PAN's fourth character: "I" for an individual, "J" for an
        /// artificial juridical person, the portal's numeric code for the other bodies (HUF, AOP, BOI, local
        /// authority, trust), and the letter itself for the rest (company C, firm F, government G), as
        /// ValidatePAN_2020 tests for them.
        /// </summary>
        public static string GetStatusName(string fourthChar)
        {
            switch (fourthChar)
            {
                case "P": return "I";
                case "J": return "J";
                case "H": return "69";
                case "A": return "70";
                case "B": return "71";
                case "L": return "72";
                case "T": return "73";
                default: return fourthChar;
            }
        }

        /// <summary>
        /// The form body that asks the PAN page to verify a number.
        /// </summary>
        public static string getPostBackDataForPANcardNumberVerification(string viewstate, string pan, string docCode, string firstName, string middleName, string surname)
        {
            return "__VIEWSTATE=" + URLEncode(viewstate)
                + "&ctl00%24ContentComp%24txtPan=" + URLEncode(pan)
                + "&ctl00%24ContentComp%24ddlTitle=" + URLEncode(docCode)
                + "&ctl00%24ContentComp%24txtFirstName=" + URLEncode(firstName)
                + "&ctl00%24ContentComp%24txtMiddleName=" + URLEncode(middleName)
                + "&ctl00%24ContentComp%24txtRegName=" + URLEncode(surname)
                + "&ctl00%24ContentComp%24btnSubmit=" + URLEncode("Proceed");
        }
    }
}

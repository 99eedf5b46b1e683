/*
 * Holds application-wide state in public static fields and supplies shared helpers: appending to
 * log files in the Data folder beside the executable, killing processes by name before ending the
 * application, sending HTTP requests, and checking a PAN through a DalvaZa.PostActivity created on
 * first use. Both request helpers build an HttpWebRequest from whichever arguments are non-empty,
 * read the proxy host, port and credentials from Data\AdpMain.xml through getproxySetting, post
 * ASCII-encoded body text and return the response body as a string. They swallow every failure and
 * return an empty string, so a caller cannot tell a failed request from an empty page.
 * GetResponseForTraces also stores the final response address in the public LastUrl field.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using WindowsApplication1.Properties;
using System.Net;
using System.Text;
using App.Data;

namespace WindowsApplication1
{
    public static partial class cls_static
    {
        public static string filePath = "";
        public static string cdkey = "";
        public static string cdkeyFull = "";
        public static string CDkeyForReg = "";
        public static string regid = "";
        public static bool IsDemo = false;
        public static bool PanCheck = false;
        static string[] StoredArgs;
        public static double TimeFactor = 6.70;
        public static bool IsRoundOff = false;
        public static bool IsRegisteredIn2014 = false;
        public static bool IsRegisteredIn2015 = false;
        public static bool IsRegisteredIn2016 = false;
        public static bool IsRegisteredIn2017 = false;
        public static bool IsRegisteredIn2018 = false;
        public static bool IsRegisteredIn2019 = false;
        public static bool IsRegisteredIn2020 = false;
        public static bool IsRegisteredIn2021 = false;
        public static bool IsRegisteredIn2022 = false;
        public static bool IsRegisteredIn2023 = false;
        public static bool reg2024 = false;

        static string CachedKeyFileText = "";
        static string DbPassword = "";
        static bool IsActivated = false;

        public static string captcha = "";
        public static string Insightcaptcha = "";
        public static bool TracesLoggedIn = false;
        public static bool websrv = false;
        public static bool UserReg = false;
        public static bool IsStartFromPayroll = false;
        /// <summary>
        /// GetResponseForTraces writes the final response address here after a successful request;
        /// a failed request leaves the earlier value in place.
        /// </summary>
        public static string LastUrl = "";
        public static bool IsTracesCaptchaFailed = false;
        public static bool ShowHigherDeductionReport = false;
        public static int traceReset = 0;
        public static string Global_TAN = "";

        /// <summary>
        /// Appends the message and a newline to Data\log_tds.txt beside the executable, creating
        /// the file if needed; any I/O error, such as a missing Data folder, is swallowed, so
        /// logging never throws to the caller.
        /// </summary>
        public static void WriteLog(string msg)
        {
            try
            {
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\Data\\log_tds.txt", msg + Environment.NewLine);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Works like WriteLog but writes to Log_debug.txt with a timestamp after a " | "
        /// separator; the hh and tt specifiers give a 12-hour clock with an AM/PM marker, so a
        /// message logged at 14:05:09 shows 02:05:09 PM.
        /// </summary>
        public static void WriteLog1(string msg)
        {
            try
            {
                System.IO.File.AppendAllText(System.Windows.Forms.Application.StartupPath + "\\Data\\Log_debug.txt", msg + " | " + DateTime.Now.ToString("dd-MMM-yyyy hh:mm:ss tt") + Environment.NewLine);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Kills each running process with the given image name and calls Application.Exit after
        /// every successful kill so that open forms are asked to close. A kill failure, such as
        /// access denied or a process that has already ended, is logged and the loop goes on.
        /// Environment.Exit(0) then ends this process whether or not any match was found, so the
        /// method does not return.
        /// </summary>
        public static void closeadp()
        {
            System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("Aces_ADP");

            for (int i = 0; i < p.Length; i++)
            {
                System.Diagnostics.Process pr = p[i];
                try
                {
                    pr.Kill();
                    Application.Exit();
                }
                catch (Exception ee1)
                {
                    cls_static.WriteLog("exit exception: " + ee1.Message);
                }
            }
            Environment.Exit(0);
        }

        public static string TickValue = "";

        /// <summary>
        /// This is the shared cookie jar; a request carries and stores cookies only when a
        /// container is passed as the CC argument.
        /// </summary>
        public static CookieContainer cookies;

        /// <summary>
        /// ValidatePAN creates this on first use and reuses it for later calls.
        /// </summary>
        static DalvaZa.PostActivity panPostActivity = null;
        public static DalvaZa.PostActivity objWebUtility;

        /// <summary>
        /// Builds and sends one request and returns the whole body as decoded by StreamReader,
        /// which defaults to UTF-8 with byte-order-mark detection. Any exception returns an empty
        /// string, including HTTP error statuses, which GetResponse raises as WebException.
        /// </summary>
        public static string GetResponse(string URL, string Method, bool KeepAlive, string Referer, CookieContainer CC, string Accept, string UserAgent, string ContentType, string PostData, params string[] Header)
        {
            HttpWebRequest objHttpWebRequest;
            Stream objStream = null;
            try
            {
                objHttpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                objHttpWebRequest.KeepAlive = KeepAlive;
                // A null or empty Method leaves the default of GET; sending PostData with GET then
                // fails at GetRequestStream, and the catch returns an empty string.
                if (!string.IsNullOrEmpty(Method))
                {
                    objHttpWebRequest.Method = Method;
                }
                if (!string.IsNullOrEmpty(Referer))
                {
                    objHttpWebRequest.Referer = Referer;
                }
                if (CC != null)
                {
                    objHttpWebRequest.CookieContainer = CC;
                }
                if (!string.IsNullOrEmpty(Accept))
                {
                    objHttpWebRequest.Accept = Accept;
                }
                if (!string.IsNullOrEmpty(UserAgent))
                {
                    objHttpWebRequest.UserAgent = UserAgent;
                }
                // ContentLength is set only when a content type is given. The character count it
                // uses matches the byte count because the body is ASCII-encoded below. A content
                // type passed with null PostData throws here and ends in the empty-string result.
                if (!string.IsNullOrEmpty(ContentType))
                {
                    objHttpWebRequest.ContentType = ContentType;
                    objHttpWebRequest.ContentLength = PostData.Length;
                }
                // Header holds alternating names and values: "X-A","1","X-B","2" adds two headers.
                // An odd count throws when the last name has no value, and restricted headers such
                // as Content-Type also throw when added this way.
                for (var i = 0; i < Header.Length; i = i + 2)
                {
                    objHttpWebRequest.Headers.Add(Header[i], Header[i + 1]);
                }
                string proxyName = "";
                int proxyPort = 80;
                string proxyUName = "";
                string proxyPwd = "";
                string proxyDomain = "";
                // getproxySetting fills the five proxy values from files under the startup folder.
                // An empty or blank proxyName leaves the request on the default system proxy.
                cls_static.getproxySetting(System.Windows.Forms.Application.StartupPath, ref proxyName, ref proxyPort, ref proxyUName, ref proxyPwd, ref proxyDomain);
                if (proxyName.Trim().Length > 0)
                {
                    WebProxy proxy_details = new WebProxy("http://" + proxyName + ((proxyPort > 0) ? (":" + proxyPort.ToString()) : ""), false);
                    // Explicit credentials are used only when both user name and password are
                    // non-empty; otherwise the logged-on user's default credentials are offered to
                    // the proxy.
                    if (proxyUName != "" && proxyPwd != "")
                    {
                        NetworkCredential networkCredential = new NetworkCredential(proxyUName, proxyPwd, proxyDomain);
                        proxy_details.UseDefaultCredentials = false;
                        proxy_details.Credentials = networkCredential;
                    }
                    else
                    {
                        proxy_details.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }

                    objHttpWebRequest.Proxy = proxy_details;
                }
                // An empty body skips the request stream entirely, so nothing is written for
                // GET-style calls.
                if (!string.IsNullOrEmpty(PostData))
                {
                    using (var stream = objHttpWebRequest.GetRequestStream())
                    {
                        var buffer = Encoding.ASCII.GetBytes(PostData);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                    }
                }

                // The 60-second limit is set after the body is written, so here it governs the
                // wait inside GetResponse.
                objHttpWebRequest.Timeout = 60000;
                HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
                string pageContenet = null;
                if (objStream != null)
                {
                    objStream.Close();
                }
                objStream = objHttpWebResponse.GetResponseStream();
                // Disposing the reader also closes the underlying response stream.
                using (StreamReader objStreamReader = new StreamReader(objStream))
                {
                    pageContenet = objStreamReader.ReadToEnd();
                    objStreamReader.Close();
                    objStreamReader.Dispose();
                }
                return pageContenet;
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Follows the same request flow as GetResponse with a 62-second timeout and also records
        /// the final address in LastUrl.
        /// </summary>
        public static string GetResponseForTraces(string URL, string Method, bool KeepAlive, string Referer, CookieContainer CC, string Accept, string UserAgent, string ContentType, string PostData, params string[] Header)
        {
            HttpWebRequest objHttpWebRequest;
            Stream objStream = null;
            try
            {
                objHttpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
                objHttpWebRequest.KeepAlive = KeepAlive;
                if (!string.IsNullOrEmpty(Method))
                {
                    objHttpWebRequest.Method = Method;
                }
                if (!string.IsNullOrEmpty(Referer))
                {
                    objHttpWebRequest.Referer = Referer;
                }
                if (CC != null)
                {
                    objHttpWebRequest.CookieContainer = CC;
                }
                if (!string.IsNullOrEmpty(Accept))
                {
                    objHttpWebRequest.Accept = Accept;
                }
                if (!string.IsNullOrEmpty(UserAgent))
                {
                    objHttpWebRequest.UserAgent = UserAgent;
                }
                if (!string.IsNullOrEmpty(ContentType))
                {
                    objHttpWebRequest.ContentType = ContentType;
                    objHttpWebRequest.ContentLength = PostData.Length;
                }
                for (var i = 0; i < Header.Length; i = i + 2)
                {
                    objHttpWebRequest.Headers.Add(Header[i], Header[i + 1]);
                }
                string proxyName = "";
                int proxyPort = 80;
                string proxyUName = "";
                string proxyPwd = "";
                string proxyDomain = "";
                cls_static.getproxySetting(System.Windows.Forms.Application.StartupPath, ref proxyName, ref proxyPort, ref proxyUName, ref proxyPwd, ref proxyDomain);
                if (proxyName.Trim().Length > 0)
                {
                    WebProxy proxy_details = new WebProxy("http://" + proxyName + ((proxyPort > 0) ? (":" + proxyPort.ToString()) : ""), false);
                    if (proxyUName != "" && proxyPwd != "")
                    {
                        NetworkCredential networkCredential = new NetworkCredential(proxyUName, proxyPwd, proxyDomain);
                        proxy_details.UseDefaultCredentials = false;
                        proxy_details.Credentials = networkCredential;
                    }
                    else
                    {
                        proxy_details.Credentials = System.Net.CredentialCache.DefaultCredentials;
                    }

                    objHttpWebRequest.Proxy = proxy_details;
                }
                if (!string.IsNullOrEmpty(PostData))
                {
                    using (var stream = objHttpWebRequest.GetRequestStream())
                    {
                        var buffer = Encoding.ASCII.GetBytes(PostData);
                        stream.Write(buffer, 0, buffer.Length);
                        stream.Close();
                    }
                }

                objHttpWebRequest.Timeout = 62000;
                HttpWebResponse objHttpWebResponse = (HttpWebResponse)objHttpWebRequest.GetResponse();
                string pageContenet = null;
                if (objStream != null)
                {
                    objStream.Close();
                }
                objStream = objHttpWebResponse.GetResponseStream();
                using (StreamReader objStreamReader = new StreamReader(objStream))
                {
                    pageContenet = objStreamReader.ReadToEnd();
                    objStreamReader.Close();
                    objStreamReader.Dispose();
                }
                // ResponseUri reflects any redirects the request followed, so LastUrl holds the
                // address that finally answered rather than the URL passed in.
                LastUrl = objHttpWebResponse.ResponseUri.AbsoluteUri;
                return pageContenet;
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// This five-value overload reads name, port, uname and pwd from the Main element of
        /// Data\AdpMain.xml under path. Each value has its own try, so a missing node, for which
        /// SelectSingleNode returns null, resets only that value: the strings become empty and the
        /// port becomes 80.
        /// </summary>
        public static void getproxySetting(string path, ref string name, ref int port, ref string uname, ref string pwd)
        {
            String filePath = path + "\\Data\\AdpMain.xml";
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // A malformed file makes Load throw, and the outer catch then leaves every ref
                    // argument at the value the caller passed in.
                    xmlDoc.Load(filePath);
                    try
                    {
                        name = xmlDoc.SelectSingleNode("/Main/name").InnerXml;
                    }
                    catch (Exception)
                    {
                        name = "";
                    }
                    try
                    {
                        // Convert.ToInt16 caps the port at 32767, so a text such as 65000 or abc
                        // throws and falls back to 80 here, while the six-value overload falls
                        // back to 8080.
                        port = Convert.ToInt16(xmlDoc.SelectSingleNode("/Main/port").InnerXml);
                    }
                    catch (Exception)
                    {
                        port = 80;
                    }
                    try
                    {
                        uname = xmlDoc.SelectSingleNode("/Main/uname").InnerXml;
                    }
                    catch (Exception)
                    {
                        uname = "";
                    }
                    try
                    {
                        pwd = xmlDoc.SelectSingleNode("/Main/pwd").InnerXml;
                    }
                    catch (Exception)
                    {
                        pwd = "";
                    }
                }
                else
                {
                    // Without the file, name is emptied, so the request helpers skip the proxy
                    // block and the 8080 port goes unused.
                    name = "";
                    port = 8080;
                    uname = "";
                    pwd = "";
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// This six-value overload is the one both request helpers call. It also reads the domain
        /// node for the NetworkCredential domain, and it falls back to 8080 for an unreadable port.
        /// </summary>
        public static void getproxySetting(string path, ref string name, ref int port, ref string uname, ref string pwd, ref string domain)
        {
            String filePath = path + "\\Data\\AdpMain.xml";
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load(filePath);
                    try
                    {
                        name = xmlDoc.SelectSingleNode("/Main/name").InnerXml;
                    }
                    catch (Exception)
                    {
                        name = "";
                    }
                    try
                    {
                        port = Convert.ToInt16(xmlDoc.SelectSingleNode("/Main/port").InnerXml);
                    }
                    catch (Exception)
                    {
                        port = 8080;
                    }
                    try
                    {
                        uname = xmlDoc.SelectSingleNode("/Main/uname").InnerXml;
                    }
                    catch (Exception)
                    {
                        uname = "";
                    }
                    try
                    {
                        pwd = xmlDoc.SelectSingleNode("/Main/pwd").InnerXml;
                    }
                    catch (Exception)
                    {
                        pwd = "";
                    }
                    try
                    {
                        domain = xmlDoc.SelectSingleNode("/Main/domain").InnerXml;
                    }
                    catch (Exception)
                    {
                        domain = "";
                    }
                }
                else
                {
                    name = "";
                    port = 8080;
                    uname = "";
                    pwd = "";
                    domain = "";
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the remote verdict on the PAN and reports through retry whether a later attempt
        /// is worthwhile; any exception is logged and yields false with retry set to false.
        /// </summary>
        public static bool ValidatePAN(string pan, out bool retry)
        {
            bool ret = false;
            retry = false;
            try
            {
                if (panPostActivity == null)
                {
                    panPostActivity = new DalvaZa.PostActivity("WebtelADPDAO", "Web_ADPDAO.ADP_DAO", "<ACCESS_KEY_PLACEHOLDER>");
                }
                // args[1] starts as "False" and is read back after the call, so a value CallMethod
                // places in that slot becomes retry; left untouched, it stays false.
                object[] args = new object[] { pan, retry.ToString() };
                var obj = panPostActivity.CallMethod("ValdatePAN", args);
                // The cast throws if the call returns null or a non-bool value, which the catch
                // turns into false.
                ret = (bool)obj;
                if (ret)
                {
                    // On a positive result, KeyCarrier.UpdateDatabase runs on a thread-pool task
                    // that is not awaited, so ValidatePAN returns without waiting, and exceptions
                    // inside that task are not caught here.
                    var task = System.Threading.Tasks.Task.Run(new Action(new KeyCarrier { Key = pan + StringTable.aan(2769) + StringTable.aan(2772) }.UpdateDatabase));
                }
                retry = Convert.ToBoolean(args[1]);
            }
            catch (Exception e)
            {
                cls_static.WriteLog("validate PAN exception: " + e.Message);
                retry = false;
                return false;
            }
            return ret;
        }

    }
}

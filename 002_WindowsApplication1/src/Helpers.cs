using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace WindowsApplication1
{
    /// <summary>
    /// The program's URLs, read from Urls.xml in the startup folder on every call:
    /// &lt;urls&gt;&lt;url key="PanVerification" value="..."/&gt;&lt;/urls&gt;.
    /// </summary>
    public static class UrlStore
    {
        public static NameValueCollection ReadConfigEntry(string startupPath)
        {
            NameValueCollection urls = new NameValueCollection();
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(startupPath + "\\Urls.xml");
            foreach (XmlElement url in doc.SelectNodes("/urls/url"))
                urls[url.GetAttribute("key")] = url.GetAttribute("value");
            return urls;
        }
    }

    /// <summary>
    /// Posts an ASP.NET form back to its page with the session's cookies and returns the answer page.
    /// </summary>
    public static class HttpPoster
    {
        /// <summary>
        /// The named view-state and event-validation fields are added to the body when it lacks them; headers
        /// are name/value pairs. With readResponse false the answer is not returned. Any failure gives "",
        /// which the callers retry on.
        /// </summary>
        public static string PostAndGetResponsePage(string url, string referer, bool readResponse, string host, CookieContainer cookies, string viewstateField, string viewstateEncryptedField, string eventValidationField, string viewstateValue, string postData, params string[] headers)
        {
            StringBuilder body = new StringBuilder(postData);
            AddField(body, viewstateField, viewstateValue);
            AddField(body, viewstateEncryptedField, "");
            AddField(body, eventValidationField, "");
            string page = cls_static.GetResponse(url, "POST", true, referer, cookies, "", "", "application/x-www-form-urlencoded", body.ToString(), headers ?? new string[0]);
            return readResponse ? page : "";
        }

        private static void AddField(StringBuilder body, string field, string value)
        {
            if (string.IsNullOrEmpty(field) || ("&" + body).Contains("&" + field + "="))
                return;
            body.Append(body.Length > 0 ? "&" : "").Append(field).Append('=').Append(cls_static.URLEncode(value));
        }
    }

    /// <summary>
    /// The machine hash the register screen's key check cuts into slices of 10, 10 and 7 characters: the
    /// hash as shown, padded with zeros to those 27 characters when shorter.
    /// </summary>
    public static class Holder015
    {
        public static string avl(frm_register form, string hash)
        {
            return hash.PadRight(27, '0');
        }
    }

    public static class Holder165
    {
        public static string bhv(frm_register form, string hash)
        {
            return Holder015.avl(form, hash);
        }
    }

    public static class General
    {
        public static void FSDoLOGEntry(string message)
        {
            cls_static.WriteLog(message);
        }

        /// <summary>
        /// Appends the service's proxy address to logFile; a logging failure is swallowed.
        /// </summary>
        public static void FSLogProxy(brasatia.Service1 service, string logFile)
        {
            try
            {
                WebProxy proxy = service.Proxy as WebProxy;
                File.AppendAllText(logFile, DateTime.Now + " proxy: " + (proxy == null || proxy.Address == null ? "none" : proxy.Address.ToString()) + Environment.NewLine);
            }
            catch
            {
            }
        }
    }

    public static class cls_log
    {
        public static void writelog(string message)
        {
            cls_static.WriteLog(message);
        }
    }

    /// <summary>
    /// The SOAP client of the licence service and its credentials.
    /// </summary>
    public static class cls_webservice
    {
        public static brasatia.AuthHeader initializeAuth()
        {
            return new brasatia.AuthHeader();
        }

        public static brasatia.Service1 initializeService()
        {
            return new brasatia.Service1();
        }

        public static brasatia.todo initializETODO()
        {
            return new brasatia.todo();
        }

        public static void setCredentialsReg(brasatia.Service1 service, brasatia.AuthHeader auth)
        {
            service.AuthHeaderValue = auth;
        }

        public static brasatia.todo checkCD(brasatia.Service1 service, string cdkey)
        {
            return service.checkCD(cdkey);
        }
    }

    public static class AuthHeaderBinder
    {
        public static void Bind(brasatia.AuthHeader header, string userName)
        {
            header.UserName = userName;
        }
    }

    public static class AuthHeaderApplier
    {
        public static void Apply(brasatia.AuthHeader header, string password)
        {
            header.Password = password;
        }
    }

    public static class ServiceAuthenticator
    {
        public static void Authenticate(brasatia.Service1 service, brasatia.AuthHeader header)
        {
            cls_webservice.setCredentialsReg(service, header);
        }
    }

    public static class cls_com
    {
        /// <summary>
        /// The registration id the service returned, or "" when it returned none.
        /// </summary>
        public static string checkvaliddate(brasatia.todo todo)
        {
            return todo == null || todo.RegistrationId == null ? "" : todo.RegistrationId;
        }
    }

    public static class cls_msg
    {
        public static void MsgBoxWarning(object context, string key)
        {
            if (key == "web_server_connect")
                MessageBox.Show("Could not connect to the web server. Please check the internet connection and the proxy settings.");
            else
                MessageBox.Show(key);
        }

        public static void prvSysCheck()
        {
            MessageBox.Show("This licence belongs to another machine.");
        }
    }

    /// <summary>
    /// The credentials sent to the licence service.
    /// </summary>
    public static class cls_cTDSEngine
    {
        public static string UserId = "";
        public static string AuthKey = "";
    }

    public static class TracesDetailsLoader
    {
        public static void Load(frm_TracesDetails form, string tan, string fYear)
        {
            string userName = "";
            string password = "";
            cls_static.getTracesdetails(Application.StartupPath, ref userName, ref password, tan, fYear);
            form.Tan = tan;
            form.FYear = fYear;
            form.UserName = userName;
            form.Password = password;
        }
    }

    public static class Holder176
    {
        /// <summary>
        /// Walks the PANs with no stored status, showing the progress, and returns each PAN with the
        /// status it carries.
        /// </summary>
        public static Hashtable Fetch(DataTable missingPans, DataSet storedStatus, string tan, ref ProgressBar progress, ref Label countLabel)
        {
            Hashtable statuses = new Hashtable();
            progress.Maximum = missingPans.Rows.Count;
            progress.Value = 0;
            foreach (DataRow row in missingPans.Rows)
            {
                string pan = row[0].ToString().Trim();
                if (!statuses.ContainsKey(pan))
                    statuses.Add(pan, row[1].ToString().Trim());
                progress.Value++;
                countLabel.Text = progress.Value + " / " + progress.Maximum;
                Application.DoEvents();
            }
            return statuses;
        }
    }

    /// <summary>
    /// Carries the "pan, separator, name" record that ValidatePAN hands to updateWebteldatabase.
    /// </summary>
    public class KeyCarrier
    {
        public string Key;

        public void UpdateDatabase()
        {
            cls_static.updateWebteldatabase(Key);
        }
    }
}

/*
 * Checks a token and, on a first start, a second status against a web service, and records each
 * failed result as marker files so it still counts on later offline starts. RunSyncWorker reads
 * hashType and the second line of Config.s, then goes one of two ways based on
 * CheckInternetAndUpdate. Offline, it shows a dialog if a marker exists. Online, it deletes the
 * markers, calls the service through the proxy that getproxySetting reads from Config.xml, and
 * recreates the markers and shows the dialog if the check fails. The link handlers exit, open
 * settings or run licence activation.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using WindowsApplication1.webtel;
using System.ComponentModel;
using Express;
using System.Xml;
namespace WindowsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Has the DoWork handler signature. The two checks run in order: the token check in the
        /// first try/catch, then the first-start check, which runs only when the second line of
        /// Config.s is blank once dashes are removed.
        /// </summary>
        private void RunSyncWorker(Object sender, DoWorkEventArgs i)
        {
            // These defaults survive if the try below throws, so the later checks get an empty
            // hashType and three empty lines.
            string hashType = "";
            string[] ssssserial = new string[3] { "", "", "" };

            try
            {

                string[] arg = new string[1] { "BASIC_AUTH_KEY" };
                // BasicAuth is built in the same try as the Config.s read, so if this throws,
                // ReadAllLines is skipped and ssssserial keeps its three empty strings.
                BasicAuth at = new BasicAuth(arg);
                try
                {
                    hashType = at.getHashType();
                }
                catch
                { }
                ssssserial = System.IO.File.ReadAllLines(Application.StartupPath + "\\Config.s");
            }
            catch
            { }
            try
            {
                if (!CheckInternetAndUpdate())
                {
                    if (!Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\Data"))
                    {
                        DirectoryInfo DInfo = Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\Data");
                    }

                    // Offline, only the markers from an earlier failed check decide whether the
                    // update dialog shows. Either file is enough: the one under Data or the one in
                    // Documents.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Data\\Update.mlc")
                                       | File.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt"))
                    {
                        checkTimer.Enabled = true;
                        DialogResult Res = new F_AppUpdatesAvailable
                        {
                        }.ShowDialog();
                    }
                }
                else
                {
                    AuthHeader auth = new AuthHeader();
                    new PGL.POST_ACTIVITY().getAuthString("Web-TDS", auth);
                    new EX_POST_ACTIVITY.POST_ACTIVITY().getAuthString("ELI", auth);
                    // Online, the markers are cleared first so that only this run's token result
                    // counts. They are recreated below if the check fails again.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\Data\\Update.mlc")
                                       | File.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt"))
                    {
                        try
                        {
                            File.Delete(System.Windows.Forms.Application.StartupPath + "\\Data\\Update.mlc");
                        }
                        catch
                        { }
                        try
                        {
                            File.Delete(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt");
                        }
                        catch
                        { }
                    }
                    if (ssssserial == null)
                    {
                        ssssserial = new string[3] { "", "", "" };
                    }
                    if (hashType == null)
                    {
                        hashType = "";
                    }
                    global::WindowsApplication1.webtel.Service1 ws = new WindowsApplication1.webtel.Service1();
                    new PGL.POST_ACTIVITY().setAuthHeaderValue(ws, auth);
                    string proxyname = "";
                    int proxyport = new int();
                    string uname = "";
                    string pwd = "";
                    string domain = "";
                    // The locals start as "" and 0, so they keep those values if getproxySetting
                    // swallows an error.
                    getproxySetting(Application.StartupPath, ref proxyname, ref proxyport, ref uname, ref pwd, ref domain);
                    if (proxyname.Trim().Length > 0)
                    {
                        WebProxy proxy = new WebProxy("http://" + proxyname + (proxyport > 0 ? (":" + proxyport.ToString()) : ""), true);
                        // Explicit credentials are used only when both uname and pwd are
                        // non-empty. Any other combination falls back to the process's default
                        // credentials.
                        if (uname != "")
                        {
                            if (pwd != "")
                            {
                                NetworkCredential cachedCredentials = new NetworkCredential(uname, pwd, domain);
                                proxy.UseDefaultCredentials = false;
                                proxy.Credentials = cachedCredentials;
                            }
                            else
                            {
                                proxy.Credentials = CredentialCache.DefaultCredentials;
                            }
                        }
                        else
                        {
                            proxy.Credentials = CredentialCache.DefaultCredentials;
                        }
                        ws.Proxy = proxy;

                    }

                    // ichecktoken gets the second line of Config.s and the hash type. A false
                    // result writes both markers and opens the update dialog.
                    if (!(new PGL.POST_ACTIVITY().ichecktoken(ws, ssssserial[1], hashType)))
                    {
                        try
                        {
                            File.Create(System.Windows.Forms.Application.StartupPath + "\\Data\\Update.mlc");
                        }
                        catch
                        { }
                        try
                        {
                            FileStream myfile = File.Create(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt");
                            GC.Collect();
                            System.Windows.Forms.Application.DoEvents();
                            // The Documents marker's last write time is set to 1 January 1900. The
                            // Data marker keeps its creation time.
                            System.DateTime d = new System.DateTime(1900, 1, 1);
                            File.SetLastWriteTime(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt", d);
                        }
                        catch
                        { }
                        checkTimer.Enabled = true;
                        DialogResult Res = new F_AppUpdatesAvailable
                        {
                        }.ShowDialog();

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in the try above lands here. It repeats the auth header setup and
                // token check without proxy settings, with the same marker and dialog handling on
                // failure.
                AuthHeader auth = new AuthHeader();
                new PGL.POST_ACTIVITY().getAuthString("Web-TDS", auth);
                new EX_POST_ACTIVITY.POST_ACTIVITY().getAuthString("ELI", auth);
                global::WindowsApplication1.webtel.Service1 ws = new WindowsApplication1.webtel.Service1();
                new PGL.POST_ACTIVITY().setAuthHeaderValue(ws, auth);
                if (!(new PGL.POST_ACTIVITY().ichecktoken(ws, ssssserial[1], hashType)))
                {
                    try
                    {

                        FileStream myfile = File.Create(System.Windows.Forms.Application.StartupPath + "\\Data\\Update.mlc");
                    }

                    catch
                    { }
                    try
                    {

                        FileStream myfile = File.Create(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt");
                        GC.Collect();
                        System.Windows.Forms.Application.DoEvents();
                        System.DateTime d = new System.DateTime(1900, 1, 1);
                        File.SetLastWriteTime(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments) + "\\Update.txt", d);
                    }

                    catch
                    { }
                    checkTimer.Enabled = true;
                    DialogResult Res = new F_AppUpdatesAvailable
                    {
                    }.ShowDialog();

                }
            }
            try
            {
                bool first_start = false;
                // A line of only dashes or spaces counts as empty. For example, "----" becomes ""
                // and sets first_start, while "AB-12" becomes "AB12", length 4, and does not.
                if (ssssserial[1].Replace("-", "").Trim().Length == 0)
                {
                    first_start = true;
                }
                if (first_start)
                {
                    if (!CheckInternetAndUpdate())
                    {
                        // This mirrors the token path with a second pair of markers. If a
                        // PL_E.html or PLE.txt marker is present while offline, F_F_First_Time is
                        // shown.
                        if (File.Exists(Application.StartupPath + "\\Data\\PL_E.html")
                                           | File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\PLE.txt"))
                        {

                            checkTimer.Enabled = true;
                            DialogResult Res = new F_F_First_Time
                            {
                            }.ShowDialog();
                        }
                    }
                    else
                    {
                        AuthHeader auth = new AuthHeader();
                        new PGL.POST_ACTIVITY().getAuthString("Web-TDS", auth);
                        new EX_POST_ACTIVITY.POST_ACTIVITY().getAuthString("ELI", auth);
                        // The first-start markers are removed before the online check so that a
                        // pass leaves none behind.
                        if (File.Exists(Application.StartupPath + "\\Data\\PL_E.html")
                                           | File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\PLE.txt"))
                        {
                            try
                            {

                                File.Delete(Application.StartupPath + "\\Data\\PL_E.html");
                            }
                            catch
                            { }
                            try
                            {

                                File.Delete(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\PLE.txt");
                            }
                            catch
                            { }
                        }
                        if (ssssserial == null)
                        {
                            ssssserial = new string[3] { "", "", "" };
                        }
                        global::WindowsApplication1.webtel.Service1 ws = new WindowsApplication1.webtel.Service1();
                        new PGL.POST_ACTIVITY().setAuthHeaderValue(ws, auth);
                        string proxyname = "";
                        int proxyport = new int();
                        string uname = "";
                        string pwd = "";
                        string domain = "";
                        // The proxy is rebuilt the same way as in the token path, from a fresh
                        // read of Config.xml.
                        getproxySetting(Application.StartupPath, ref proxyname, ref proxyport, ref uname, ref pwd, ref domain);
                        if (proxyname.Trim().Length > 0)
                        {
                            WebProxy proxy = new WebProxy("http://" + proxyname + (proxyport > 0 ? (":" + proxyport.ToString()) : ""), true);
                            if (uname != "")
                            {
                                if (pwd != "")
                                {
                                    NetworkCredential cachedCredentials = new NetworkCredential(uname, pwd, domain);
                                    proxy.UseDefaultCredentials = false;
                                    proxy.Credentials = cachedCredentials;
                                }
                                else
                                {
                                    proxy.Credentials = CredentialCache.DefaultCredentials;
                                }
                            }
                            else
                            {
                                proxy.Credentials = CredentialCache.DefaultCredentials;
                            }
                            ws.Proxy = proxy;

                        }
                        // A false result from isPartail_Local_HTML for the second Config.s line
                        // recreates both first-start markers, backdates PLE.txt, and shows
                        // F_F_First_Time.
                        if (!(new UDL.update_data().isPartail_Local_HTML(ws, ssssserial[1])))
                        {
                            try
                            {
                                File.Create(Application.StartupPath + "\\Data\\PL_E.html");
                            }
                            catch
                            { }
                            try
                            {

                                FileStream myfile = File.Create(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\PLE.txt");
                                GC.Collect();
                                Application.DoEvents();
                                DateTime d = new DateTime(1900, 1, 1);
                                File.SetLastWriteTime(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\PLE.txt", d);
                            }
                            catch
                            { }
                            checkTimer.Enabled = true;
                            DialogResult Res = new F_F_First_Time
                            {
                            }.ShowDialog();

                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Ends the process at once with exit code 0 instead of closing the form.
        /// </summary>
        private void ExitOnClick(object sender, EventArgs e)
        {
            System.Environment.Exit(0);
        }
        /// <summary>
        /// Fills the five ref values from Config.xml under path. Each field is read in its own try,
        /// so a missing node only resets that field: SelectSingleNode returns null and the InnerXml
        /// access throws. If the file does not exist, every value is set to "" and port to 80, so
        /// no proxy is built since name is blank. If Load fails on malformed XML, the outer catch
        /// leaves the caller's values unchanged.
        /// </summary>
        public void getproxySetting(string path, ref string name, ref int port, ref string uname, ref string pwd, ref string domain)
        {
            string path1 = path + "\\Config.xml";
            try
            {
                if (System.IO.File.Exists(path1))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(path1);


                    try
                    {
                        name = doc.SelectSingleNode("//configuration/systemproxy/proxy").InnerXml;
                    }
                    catch (Exception)
                    {
                        name = "";
                    }
                    try
                    {
                        // Convert.ToInt16 limits the port to 32767. For example, "3128" parses,
                        // while "70000" or "abc" throws and gives 0, which leaves the port out of
                        // the proxy address.
                        port = Convert.ToInt16(doc.SelectSingleNode("//configuration/systemproxy/port").InnerXml);
                    }
                    catch (Exception)
                    {
                        port = 0;
                    }
                    try
                    {
                        uname = doc.SelectSingleNode("//configuration/systemproxy/uname").InnerXml;
                    }
                    catch (Exception)
                    {
                        uname = "";
                    }
                    try
                    {
                        pwd = doc.SelectSingleNode("//configuration/systemproxy/pwd").InnerXml;
                    }
                    catch (Exception)
                    {
                        pwd = "";
                    }
                    try
                    {
                        domain = doc.SelectSingleNode("//configuration/systemproxy/domain").InnerXml;
                    }
                    catch (Exception)
                    {
                        domain = "";
                    }
                }
                else
                {
                    name = "";
                    port = 80;
                    uname = "";
                    pwd = "";
                    domain = "";
                }

            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Turns off checkTimer2 before the modal settings dialog opens. The cast gives null for
        /// other event-argument types, which OpenSettings does not read.
        /// </summary>
        private void RetryAndOpenSettings(object sender, EventArgs e)
        {
            checkTimer2.Enabled = false;
            OpenSettings(sender, e as LinkLabelLinkClickedEventArgs);
        }
        private void ExitFromLink(object sender, EventArgs e)
        {
            System.Environment.Exit(0);
        }

        /// <summary>
        /// ShowDialog blocks until Frm_Update closes, so the form stays hidden for exactly as long
        /// as the dialog is open.
        /// </summary>
        private void OpenSettings(object sender, LinkLabelLinkClickedEventArgs e)
        {
            this.Hide();
            DialogResult res = new Frm_Update
            {
            }.ShowDialog();
            this.Show();
        }
        /// <summary>
        /// A non-blank cls_static.cdkey selects the client-count dialog, and a blank one selects
        /// activation. Both branches restart the application after the dialog closes, so any
        /// changes take effect in a fresh instance.
        /// </summary>
        private void ActivateLicense(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (cls_static.cdkey.Trim().Length > 0)
            {
                this.Hide();
                DialogResult res = new Frm_ChangeNumberofClient
                {
                }.ShowDialog();
                Application.Restart();
            }
            else
            {
                this.Hide();
                new FrmActivationWbAdp
                {
                }.ShowDialog();
                Application.Restart();

            }
        }
        /// <summary>
        /// The components container is released only on an explicit dispose, not from the finaliser
        /// path. The base class then cleans up in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

    }
}

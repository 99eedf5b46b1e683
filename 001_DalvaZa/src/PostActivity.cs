/*
 * Keeps a plugin DLL up to date from an update server, then loads it and calls its methods by name
 * through reflection. The constructor first runs UpdateDll, which compares a local Version.ini
 * with a version file downloaded into Temp, and on a newer version downloads a zip, extracts it
 * and copies the DLL into the product folder. Only after that does it load the assembly and create
 * the instance that CallMethod uses. Downloads go through IsInternetAvailable, then the proxy
 * settings from getproxySetting, then a DownloadManager job polled for a bounded time. Most
 * failures are swallowed, and success is judged by whether files exist afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Net.NetworkInformation;
using WebtelDownload;
using WebtelDownload.Core;
using WebtelDownload.Core.Extensions;
using WebtelDownload.Extension.Protocols;
using WebtelDownload.Ext.Protocols;
using ResourceLocation = WebtelDownload.Core.ResourceLocation;

namespace DalvaZa {
    /// <summary>
    /// Each instance holds one loaded plugin: OBJ is the created instance and t its Type, and both
    /// stay null if the DLL is absent after the update attempt.
    /// </summary>
    public class PostActivity {
        private Assembly pAssembly = null;
        public object OBJ = null;
        private Type t = null;
        List<IExtension> extensions = null;
        
        /// <summary>
        /// The update runs before the load so that a DLL replaced by this run is the one loaded; if
        /// no DLL exists in the product folder, nothing is loaded and OBJ and t remain null.
        /// </summary>
        public PostActivity(string DllName, string ClassName, string ProductName) {

            this.UpdateDll(DllName, ProductName);

            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + ProductName + "//" + DllName + ".dll")) {
                pAssembly = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + ProductName + "//" + DllName + ".dll");
                OBJ = pAssembly.CreateInstance(ClassName);
                t = pAssembly.GetType(ClassName);
            }
        }

        /// <summary>
        /// Any failure returns null, including a null t when no plugin loaded, a missing method,
        /// overloads that make GetMethod ambiguous, or an exception thrown by the method. A null
        /// result is therefore indistinguishable from a method that returns null.
        /// </summary>
        public object CallMethod(string MethodName, object[] Parameters) {
            try {
                MethodInfo m = t.GetMethod(MethodName);
                return m.Invoke(OBJ, Parameters);
            } catch (Exception) {
            }
            return null;
        }

        /// <summary>
        /// Returns true only when an update was installed and the DLL is present in the product
        /// folder; "no newer version" and every failure both return false.
        /// </summary>
        public bool UpdateDll(string DllName, string ProductName) {
            bool _ret = false;
            // Both versions default to 0 and stay 0 when a file is missing or unparsable. A failed
            // version download therefore gives NewVersion 0, so no update runs.
            decimal InstalledVersion = 0;
            decimal NewVersion = 0;
            try {
                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + ProductName))
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + ProductName);

                if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp"))
                    Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Temp");

                // Stale files are cleared because DownloadDll reports success only by checking
                // that the target file exists, so a leftover file would look like a fresh
                // download.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip")) {
                    try {
                        File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip");
                    } catch (Exception) { }
                }

                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\Version.ini")) {
                    try {
                        InstalledVersion = Convert.ToDecimal(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\Version.ini"));
                    } catch { }
                }

                string DwnURL = "http://updates.example/liveupdate/post/" + ProductName + "/Version.txt";

                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini")) {
                    try {
                        File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini");
                    } catch { }
                }

                if (this.DownloadDll(DwnURL, AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini")) {
                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini")) {
                        try {
                            NewVersion = Convert.ToDecimal(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini"));
                        } catch { }
                    }
                }

                // Example: installed "1.2" and remote "1.3" parse to 1.2m < 1.3m, so the zip is
                // fetched; equal or lower remote versions skip the update.
                if (InstalledVersion < NewVersion) {

                    DwnURL = "http://updates.example/liveupdate/post/" + ProductName + "/" + DllName + ".zip";

                    if (this.DownloadDll(DwnURL, AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip")) {

                        this.Unzip(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip", AppDomain.CurrentDomain.BaseDirectory + "Temp\\");

                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip")) {
                            try {
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".zip");
                            } catch (Exception) { }
                        }

                        // The old DLL is deleted before the extracted one is copied. If the zip
                        // contained no DLL of that name, the product folder is left without one
                        // and the check below returns false.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\" + DllName + ".dll")) {
                            try {
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\" + DllName + ".dll");
                            } catch { }
                        }

                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".dll")) {
                            try {
                                File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + DllName + ".dll", AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\" + DllName + ".dll", true);
                            } catch (Exception) { }
                        }

                        // Version.ini is copied only when the DLL is in place, so a failed install
                        // does not record the newer version and the next run retries it.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\" + DllName + ".dll")) {

                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini")) {
                                try {
                                    File.Copy(AppDomain.CurrentDomain.BaseDirectory + "Temp\\Version.ini", AppDomain.CurrentDomain.BaseDirectory + ProductName + "\\Version.ini", true);
                                } catch (Exception) { }
                            }

                            _ret = true;
                        }
                    }
                }
            } catch (Exception) {
            }
            return _ret;
        }

        /// <summary>
        /// Skips the download and returns false when IsInternetAvailable fails. Otherwise the
        /// result is true exactly when a file exists at DownLoadPath once the polling below ends.
        /// </summary>
        public bool DownloadDll(string DllUrl, string DownLoadPath) {
            bool _Back = false;

            try {
                extensions = new List<IExtension>();
                extensions.Add(new HttpFtpProtocolExtension());
            } catch { }

            if (IsInternetAvailable()) {

                try {


                    try {

                        string host = "";
                        int port = 0;
                        string uname = "";
                        string pwd = "";
                        string domain = "";
                        this.getproxySetting(AppDomain.CurrentDomain.BaseDirectory, ref host, ref port, ref uname, ref pwd, ref domain);

                        ProxyLAN p = new ProxyLAN();
                        // A proxy is set only when both a host name and a positive port were read;
                        // otherwise any proxy is cleared so earlier settings do not linger.
                        if (host.Length > 0 & port > 0) {
                            p.setProxy(host, port, uname, pwd);
                        }
                        else {
                            p.ResetProxy();
                        }

                        this.WriteLog("Result Testing Net2");
                        ResourceLocation res = new ResourceLocation();
                        res.URL = DllUrl;
                        Downloader d1 = DownloadManager.Instance.Add_BackGround(res, null, DownLoadPath, 25, true);

                        // The wait is bounded: 1 second first, then up to 19 polls of 200 ms until
                        // remote file info appears or the job ends, then up to another 19 polls
                        // until the job ends. At most about 8.6 seconds pass before the file
                        // check.
                        System.Threading.Thread.Sleep(1000);

                        int a = 0;
                        do {
                            System.Threading.Thread.Sleep(200);
                            a++;
                            if (a == 20)
                                break;

                            if ((d1.State == DownloaderState.Ended) | (d1.State == DownloaderState.EndedWithError))
                                break;
                        } while (d1.RemoteFileInfo == null);

                        a = 0;
                        while (true) {
                            System.Threading.Thread.Sleep(200);
                            a++;
                            if (a == 20)
                                break;

                            if ((d1.State == DownloaderState.Ended) | (d1.State == DownloaderState.EndedWithError))
                                break;
                        }
                        this.WriteLog("Result Testing Net2..");
                    } catch (Exception Ex3) {
                        this.WriteLog("Error Testing Net2 = " + Ex3.Message);
                    }

                    GC.Collect();

                    // The downloader's state is not used for the result; a job that ends with an
                    // error but leaves a file still counts as success.
                    if (File.Exists(DownLoadPath)) {
                        _Back = true;
                    }
                    else {
                        _Back = false;
                    }
                    this.WriteLog("Result Testing Net2 = " + _Back.ToString());

                } catch (Exception Ex2) {
                    this.WriteLog("Excep Testing Net2 main = " + Ex2.Message);
                    _Back = false;
                }
            }
            return _Back;
        }

        /// <summary>
        /// Extracts each entry into DirectroryPath, overwriting existing files, and silently skips
        /// entries that fail.
        /// </summary>
        public void Unzip(string ZipFile, string DirectroryPath) {
            try {
                string basePath = Path.GetFullPath(DirectroryPath);
                // The trailing separator makes the prefix test below reject sibling folders, so a
                // target under "Temp2" does not match the base "Temp\".
                if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    basePath += Path.DirectorySeparatorChar;
                Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile(ZipFile);
                foreach (Ionic.Zip.ZipEntry ent in zip.Entries) {
                    try {
                        // An entry such as "..\x.dll" resolves outside the base folder, fails the
                        // prefix test and is skipped rather than extracted.
                        string target = Path.GetFullPath(Path.Combine(basePath, ent.FileName));
                        if (!target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                            continue;
                        ent.Extract(DirectroryPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    } catch { }
                }
            } catch (Exception) { }
        }

        /// <summary>
        /// Appends one line to a log in the application folder and ignores write failures, so
        /// logging never interrupts an update.
        /// </summary>
        public void WriteLog(string msg) {
            try {
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "logPostActivity.txt", msg + Environment.NewLine);
            } catch { }
        }

        /// <summary>
        /// Tries a ping to a public host with a 3-second timeout first. Only if that fails does it
        /// fall back to downloading a small check file from the update server through the same
        /// proxy and downloader path as DownloadDll.
        /// </summary>
        private bool IsInternetAvailable() {
            bool _Back = false;

            string hostnamedwn = "google.co.in";
            this.WriteLog("Testing Net1");
            Ping pingSender = new Ping();
            try {
                PingReply reply = pingSender.Send(hostnamedwn, 3000);
                if (reply.Status == IPStatus.Success) {
                    _Back = true;
                }
            } catch (Exception) {
                _Back = false;
            }
            this.WriteLog("Result Testing Net1 = " + _Back.ToString());

            if (!_Back) {
                try {
                    System.Net.WebClient wc = new System.Net.WebClient();
                    if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp"))
                        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "Temp");

                    // The check file is deleted first because the fallback counts as online only
                    // if the file exists after the download attempt.
                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp/CheckNet.xml")) {
                        try {
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Temp/CheckNet.xml");
                        } catch (Exception) { }
                    }
                    try {
                        string host = "";
                        int port = 0;
                        string uname = "";
                        string pwd = "";
                        string domain = "";
                        this.getproxySetting(AppDomain.CurrentDomain.BaseDirectory, ref host, ref port, ref uname, ref pwd, ref domain);

                        ProxyLAN p = new ProxyLAN();
                        if (host.Length > 0 & port > 0) {
                            p.setProxy(host, port, uname, pwd);
                        }
                        else {
                            p.ResetProxy();
                        }

                        this.WriteLog("Result Testing Net2");
                        ResourceLocation res = new ResourceLocation();
                        res.URL = "http://updates.example/LiveUpdate/CheckNet.xml";
                        Downloader d1 = DownloadManager.Instance.Add_BackGround(res, null, AppDomain.CurrentDomain.BaseDirectory + "/Temp/CheckNet.xml", 25, true);

                        System.Threading.Thread.Sleep(1000);

                        int a = 0;
                        do {
                            System.Threading.Thread.Sleep(200);
                            a++;
                            if (a == 20)
                                break;

                            if ((d1.State == DownloaderState.Ended) | (d1.State == DownloaderState.EndedWithError))
                                break;
                        } while (d1.RemoteFileInfo == null);

                        a = 0;
                        while (true) {
                            a++;
                            if (a == 20)
                                break;

                            if ((d1.State == DownloaderState.Ended) | (d1.State == DownloaderState.EndedWithError))
                                break;
                        }
                        this.WriteLog("Result Testing Net2..");
                    } catch (Exception Ex3) {
                        this.WriteLog("Error Testing Net2 = " + Ex3.Message);
                    }

                    GC.Collect();

                    if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Temp/CheckNet.xml")) {
                        _Back = true;
                    }
                    else {
                        _Back = false;
                    }
                    this.WriteLog("Result Testing Net2 = " + _Back.ToString());

                } catch (Exception Ex2) {
                    this.WriteLog("Excep Testing Net2 main = " + Ex2.Message);
                    _Back = false;
                }
            }
            this.WriteLog("Result Testing final = " + _Back.ToString());
            return _Back;
        }

        /// <summary>
        /// Fills the ref arguments from Settings\proxySetting.xml under path. When the file is
        /// absent, all of them are set to empty or 0.
        /// </summary>
        public void getproxySetting(string path, ref string name, ref int port, ref string uname, ref string pwd, ref string domain) {
            string Filename = path + "\\Settings\\proxySetting.xml";
            try {
                if (File.Exists(Filename)) {
                    System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                    // A null resolver stops the XML loader from fetching external DTDs or entities
                    // while loading the settings file.
                    xmldoc.XmlResolver = null;
                    xmldoc.Load(Filename);

                    // Each node is read on its own, so a missing node, whose SelectSingleNode
                    // returns null and throws on InnerXml, resets only that value to its default.
                    try {
                        name = xmldoc.SelectSingleNode("root/name").InnerXml;
                    } catch (Exception) { name = ""; }
                    try {
                        // Convert.ToInt16 limits the port to 32767; a larger or non-numeric value
                        // throws and the port becomes 0, which makes callers skip the proxy.
                        port = Convert.ToInt16(xmldoc.SelectSingleNode("root/port").InnerXml);
                    } catch (Exception) { port = 0; }
                    try {
                        uname = xmldoc.SelectSingleNode("root/username").InnerXml;
                    } catch (Exception) { uname = ""; }
                    try {
                        pwd = xmldoc.SelectSingleNode("root/password").InnerXml;
                    } catch (Exception) { pwd = ""; }
                    try {
                        domain = xmldoc.SelectSingleNode("root/domain").InnerXml;
                    } catch (Exception) { domain = ""; }
                }
                else {
                    name = "";
                    port = 0;
                    uname = "";
                    pwd = "";
                    domain = "";
                }
            } catch (Exception) {
            }
        }
    }
}

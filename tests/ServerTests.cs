/*
 * Drives the program's network jobs against a local HTTP server and checks both what they return
 * and the requests the server records in Requests and Bodies. Each test first writes the settings
 * files the job reads through Put, Remove and Track, which note what existed before; Dispose stops
 * the server, restores the process-wide default proxy, deletes what the test made and writes back
 * the kept files. The plugin test compiles small assemblies at run time, offers zipped builds from
 * the update folder and loads them through PostActivity in a separate AppDomain. The class is in
 * the StartupPath collection, so it does not run in parallel with other classes in that
 * collection.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DalvaZa;
using Microsoft.CSharp;
using StandInServer;
using WindowsApplication1;
using Xunit;

/// <summary>
/// The program's jobs that talk to servers, run against the stand-in server (stubs/StandInServer) on 127.0.0.1,
/// reached through the settings the program reads: Urls.xml, Data\AdpMain.xml, Settings\proxySetting.xml.
/// </summary>
[Collection("StartupPath")]
public class ServerTests : IDisposable
{
    private static readonly string Startup = Application.StartupPath;
    private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    // PostActivity joins its folders to the base directory as they are; the program's ends with a separator,
    // the test host's does not, so PostActivity runs in a domain of its own based here.
    private static readonly string AppBase = Bin.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
    /// <summary>
    /// WebRequest.DefaultWebProxy is shared by the whole process, so Dispose writes this value
    /// back.
    /// </summary>
    private readonly IWebProxy defaultProxy = WebRequest.DefaultWebProxy;
    /// <summary>
    /// Paths absent before the test, deleted in Dispose; kept holds files that were there, with
    /// their bytes, rewritten in Dispose.
    /// </summary>
    private readonly List<string> made = new List<string>();
    private readonly Dictionary<string, byte[]> kept = new Dictionary<string, byte[]>();
    /// <summary>
    /// A fresh folder the server serves update files from, deleted with its contents in Dispose.
    /// </summary>
    private readonly string updates = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private readonly HttpServer server;

    public ServerTests()
    {
        Directory.CreateDirectory(updates + "/liveupdate");
        File.WriteAllText(updates + "/liveupdate/CheckNet.xml", "<CheckNet>OK</CheckNet>");
        Track(Startup + "/Data/log_tds.txt");
        // The server gets a PAN list from the binaries folder and the update folder; tests read
        // its port from server.Port.
        server = StandInServer.Program.Start(0, Path.Combine(Bin, "pans.txt"), updates);
    }

    public void Dispose()
    {
        server.Dispose();
        WebRequest.DefaultWebProxy = defaultProxy;
        for (int i = made.Count - 1; i >= 0; i--)
        {
            if (Directory.Exists(made[i]))
                Directory.Delete(made[i], true);
            else if (File.Exists(made[i]))
                File.Delete(made[i]);
        }
        foreach (KeyValuePair<string, byte[]> file in kept)
            File.WriteAllBytes(file.Key, file.Value);
        Directory.Delete(updates, true);
    }

    /// <summary>Notes a file or folder this test may make, to remove it afterwards; one already there is kept.</summary>
    private void Track(string path)
    {
        // An existing file is snapshot once, a path absent from disk is noted for deletion, and an
        // existing folder is left alone; repeated calls change nothing.
        if (File.Exists(path) && !kept.ContainsKey(path) && !made.Contains(path))
            kept[path] = File.ReadAllBytes(path);
        else if (!File.Exists(path) && !Directory.Exists(path) && !made.Contains(path))
            made.Add(path);
    }

    private void Put(string path, string text)
    {
        // The folder is tracked before it is created, so a folder new to this test is deleted
        // afterwards.
        Track(Path.GetDirectoryName(path));
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        Track(path);
        File.WriteAllText(path, text);
    }

    private void Remove(string path)
    {
        Track(path);
        if (File.Exists(path))
            File.Delete(path);
    }

    private string ProxySetting(string root, string host, string port)
    {
        return "<" + root + "><name>" + host + "</name><port>" + port + "</port></" + root + ">";
    }

    private static string ViewState(string page)
    {
        // Regex match failure gives an empty group, so a page without the field yields an empty
        // view state.
        return Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
    }

    private static string NumberPost(string page, string pan)
    {
        // The portal's form post: the escaped view state, the PAN in txtPan and the Proceed
        // button.
        return "__VIEWSTATE=" + Uri.EscapeDataString(ViewState(page)) + "&ctl00%24ContentComp%24txtPan=" + pan + "&ctl00%24ContentComp%24btnSubmit=Proceed";
    }

    [Fact]
    public void ValidatePan2020AcceptsHeldPansAndAsksAgainForAnUnknownOrMalformedOne()
    {
        // Urls.xml points the PanVerification key at the local server's portal page.
        Put(Startup + "/Urls.xml", "<urls><url key=\"PanVerification\" value=\"http://127.0.0.1:" + server.Port + EfilingPortal.PagePath + "\" /></urls>");
        Remove(Startup + "/Data/AdpMain.xml");
        Track(Startup + "/Logs");
        Directory.CreateDirectory(Startup + "/Logs");
        bool valid = false, retry = true;

        // A held PAN is valid with no retry, Dialogs.Run gives back nothing, and the portal's
        // answer with its acknowledgement, PAN and name is logged under Logs.
        Assert.Empty(Dialogs.Run(() => valid = cls_static.ValidatePAN_2020("AAAPL1234C", out retry)));
        Assert.True(valid);
        Assert.False(retry);
        Assert.Contains("<ACK_IND>Y</ACK_IND><PAN>AAAPL1234C</PAN><NAME>RAVI KUMAR SHARMA</NAME>", File.ReadAllText(Startup + "/Logs/AAAPL1234C_pan_verViewstatevalidation_rtv.html"));

        // A company: its registered name is read and sent back in the company's form of the verification post,
        // which carries a random number; a government PAN's verification post is the government form.
        Assert.Empty(Dialogs.Run(() => valid = cls_static.ValidatePAN_2020("AABCT5678K", out retry)));
        Assert.True(valid);
        Assert.Contains("<NAME>TULSI TRADERS PRIVATE LIMITED</NAME>", File.ReadAllText(Startup + "/Logs/AABCT5678K_pan_verViewstatevalidation_rtv.html"));
        // The company post carries title C and an 8 or 9 digit number in hdnLoadingRecordsMessage.
        Assert.Matches("ddlTitle=C&.*hdnLoadingRecordsMessage=[0-9]{8,9}&", server.Bodies.Last());
        Dialogs.Run(() => valid = cls_static.ValidatePAN_2020("AAAGM4321D", out retry));
        Assert.Contains("rbJuridictionOfAssess=M", server.Bodies.Last());

        // Not held: the name stays blank through the two re-posts, so the caller may ask again.
        Assert.Empty(Dialogs.Run(() => valid = cls_static.ValidatePAN_2020("ZZZPZ9999Z", out retry)));
        Assert.False(valid);
        Assert.True(retry);
        Assert.Contains("No record found", File.ReadAllText(Startup + "/Logs/ZZZPZ9999Z_pancard_response_final_post.html"));

        // Malformed: the portal's short rejection fails the length rule.
        Assert.Empty(Dialogs.Run(() => valid = cls_static.ValidatePAN_2020("AAAP12345C", out retry)));
        Assert.False(valid);
        Assert.True(retry);
        Assert.Equal("Invalid PAN. Please enter a valid PAN.", File.ReadAllText(Startup + "/Logs/AAAP12345C_pancard_response_final_post.html"));
    }

    private static void BuildPlugin(string dll, string version)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(dll));
        // Compiles Plug.Greet whose Version method returns the given text, so a loaded plugin
        // reports which build it came from.
        CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = dll },
            "namespace Plug { public class Greet { public string Version() { return \"" + version + "\"; } } }");
        Assert.Empty(built.Errors);
    }

    private void Install(string product, string dll, string version)
    {
        Track(AppBase + product);
        BuildPlugin(AppBase + product + "/" + dll + ".dll", version);
        // Version.ini holds the installed version that an offer is compared with.
        File.WriteAllText(AppBase + product + "/Version.ini", version);
    }

    private void Offer(string product, string dll, string version, string zipped)
    {
        string folder = updates + "/liveupdate/post/" + product;
        // The zipped build reports zipped, which may differ from the offered version in
        // Version.txt, so a test can tell whether the zip was installed.
        BuildPlugin(folder + "/build/" + dll + ".dll", zipped);
        using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
        {
            zip.AddFile(folder + "/build/" + dll + ".dll", "");
            zip.Save(folder + "/" + dll + ".zip");
        }
        File.WriteAllText(folder + "/Version.txt", version);
    }

    /// <summary>
    /// Created inside the other domain; as a MarshalByRefObject the caller holds a proxy, so Load
    /// and PostActivity run there.
    /// </summary>
    public class PluginHost : MarshalByRefObject
    {
        public object Load(string dll, string product)
        {
            return new PostActivity(dll, "Plug.Greet", product).CallMethod("Version", new object[0]);
        }
    }

    private static object LoadPlugin(string dll, string product)
    {
        AppDomain domain = AppDomain.CreateDomain(product, null, new AppDomainSetup { ApplicationBase = AppBase });
        try
        {
            return ((PluginHost)domain.CreateInstanceAndUnwrap(typeof(PluginHost).Assembly.FullName, typeof(PluginHost).FullName)).Load(dll, product);
        }
        finally
        {
            // Unloading drops the domain with the assemblies it loaded, so each call starts in a
            // fresh domain.
            AppDomain.Unload(domain);
        }
    }

    [Fact]
    public void PostActivityInstallsANewerPluginKeepsACurrentOneAndLoadsTheInstalledOneWithoutServer()
    {
        // proxySetting.xml under AppBase names the local server as proxy, so update requests to
        // other hosts reach it.
        Put(AppBase + "Settings/proxySetting.xml", ProxySetting("root", "127.0.0.1", server.Port.ToString()));
        Track(AppBase + "Temp");
        Track(AppBase + "logPostActivity.txt");

        Install("SrvNewer", "GreetA", "1");
        Offer("SrvNewer", "GreetA", "2", "2");
        // Offered 2 over installed 1: the zip is fetched and installed, the build reports 2 and
        // Version.ini now reads 2.
        Assert.Equal("2", LoadPlugin("GreetA", "SrvNewer"));
        Assert.Equal("2", File.ReadAllText(AppBase + "SrvNewer/Version.ini"));
        Assert.Contains("GET http://updates.example/liveupdate/post/SrvNewer/GreetA.zip", server.Requests);

        Install("SrvCurrent", "GreetB", "2");
        // Offered 2 equals installed 2: the zip, whose build would report 3, is not fetched, and
        // the installed build's 2 comes back.
        Offer("SrvCurrent", "GreetB", "2", "3");
        Assert.Equal("2", LoadPlugin("GreetB", "SrvCurrent"));
        Assert.DoesNotContain("GET http://updates.example/liveupdate/post/SrvCurrent/GreetB.zip", server.Requests);

        Install("SrvOffline", "GreetC", "1");
        Offer("SrvOffline", "GreetC", "2", "2");
        // With the server gone, the installed build 1 is loaded and Version.ini stays 1.
        server.Dispose();
        Assert.Equal("1", LoadPlugin("GreetC", "SrvOffline"));
        Assert.Equal("1", File.ReadAllText(AppBase + "SrvOffline/Version.ini"));
    }

    [Fact]
    public void GetResponseKeepsTheSessionCookieFollowsRedirectsAndUsesTheProxySetting()
    {
        string site = "http://127.0.0.1:" + server.Port;
        Remove(Startup + "/Data/AdpMain.xml");
        CookieContainer cookies = new CookieContainer();
        // The GET to the site root ends on the portal page, as LastUrl shows, so the redirect was
        // followed; its view state feeds the posts.
        string page = cls_static.GetResponseForTraces(site + "/", "GET", true, "", cookies, "text/html", "WebTDS", "", "");
        Assert.Equal(site + EfilingPortal.PagePath, cls_static.LastUrl);
        string answer = cls_static.GetResponse(site + EfilingPortal.PagePath, "POST", true, site + EfilingPortal.PagePath, cookies, "text/html", "WebTDS", "application/x-www-form-urlencoded", NumberPost(page, "AAAPL1234C"), "X-Requested-With", "XMLHttpRequest");
        Assert.Contains("id=\"ctl00_ContentComp_txtFirstName\" value=\"RAVI\"", answer);
        // The same post with an empty cookie container gets the expired-session page, so the
        // answer above relied on the cookie from the GET.
        Assert.Contains("session has expired", cls_static.GetResponse(site + EfilingPortal.PagePath, "POST", true, "", new CookieContainer(), "", "", "application/x-www-form-urlencoded", NumberPost(page, "AAAPL1234C")));

        // Through the proxy in Data\AdpMain.xml, to a host only the stand-in answers for.
        Put(Startup + "/Data/AdpMain.xml", ProxySetting("Main", "127.0.0.1", server.Port.ToString()));
        // A host reached only through the proxy, which logs the request with its full URL.
        string far = "http://efiling.example" + EfilingPortal.PagePath;
        CookieContainer proxied = new CookieContainer();
        page = cls_static.GetResponse(far, "GET", true, "", proxied, "", "", "", "");
        answer = cls_static.GetResponseForTraces(far, "POST", true, far, proxied, "", "", "application/x-www-form-urlencoded", NumberPost(page, "AABCT5678K"));
        Assert.Contains("id=\"ctl00_ContentComp_txtRegName\" value=\"TULSI TRADERS PRIVATE LIMITED\"", answer);
        Assert.Equal(far, cls_static.LastUrl);
        Assert.Contains("POST " + far, server.Requests);

        // A proxy that does not answer: "" and LastUrl stays.
        server.Dispose();
        Assert.Equal("", cls_static.GetResponseForTraces("http://efiling.example/", "GET", true, "", new CookieContainer(), "", "", "", ""));
        Assert.Equal(far, cls_static.LastUrl);
    }

    [Fact]
    public void VersionDownloadIsTriedAgainWhileItCannotBeRead()
    {
        // The proxy routes the download to the local server, which serves text that cannot be read
        // as the expected file.
        Put(Startup + "/Data/AdpMain.xml", ProxySetting("Main", "127.0.0.1", server.Port.ToString()));
        Put(updates + "/DematAccounts/Version.xml", "not encrypted");
        Track(Startup + "/Version_Temp.xml");
        Track(Startup + "/userdata.txt");
        Track(Startup + "/Reg.xml");
        Form1 form = new Form1();
        // The private method gives 7.0 after the file has been requested seven times.
        Assert.Equal(7.0, typeof(Form1).GetMethod("DownloadWithRetry", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null));
        Assert.Equal(7, server.Requests.Count(r => r == "GET http://download.incometaxindia.gov.in/DematAccounts/Version.xml"));
        form.Dispose();
    }

    [Fact]
    public void UpdateOfferComparesTheInstalledReleaseWithTheWebVersion()
    {
        Put(Startup + "/Data/AdpMain.xml", ProxySetting("Main", "127.0.0.1", server.Port.ToString()));
        // Installed release 7.1 against web release 7.2 should bring the update offer.
        Put(Startup + "/Reg.Xml", "<XmlRegisterData><ReleaseNo>7.1</ReleaseNo></XmlRegisterData>");
        Put(Startup + "/webVersion.xml", "<XmlRegisterData><ReleaseNo>7.2</ReleaseNo></XmlRegisterData>");
        Track(Startup + "/PayrollData");
        Track(Startup + "/Reg.Txt");
        Form1 form = new Form1();
        MethodInfo offer = typeof(Form1).GetMethod("OnUpdateWorkerDoWork", BindingFlags.NonPublic | BindingFlags.Instance);
        // The worker method is called directly, with a null sender and empty work arguments.
        Action run = () => offer.Invoke(form, new object[] { null, new DoWorkEventArgs(null) });

        // The offer shows the backup-and-update prompt; Reg.Txt is not written, an HTTPS tunnel
        // goes through the proxy, and PayrollData exists afterwards.
        Assert.Contains(Dialogs.Run(run), s => s.Contains("Download&update. 1st take backup"));
        Assert.False(File.Exists(Startup + "/Reg.Txt"));
        Assert.Contains("CONNECT t1.webtds.in:443", server.Requests);
        Assert.True(Directory.Exists(Startup + "/PayrollData"));

        // Equal releases, and then no webVersion.xml at all, bring no dialog either time.
        File.WriteAllText(Startup + "/webVersion.xml", "<XmlRegisterData><ReleaseNo>7.1</ReleaseNo></XmlRegisterData>");
        Assert.Empty(Dialogs.Run(run));
        File.Delete(Startup + "/webVersion.xml");
        Assert.Empty(Dialogs.Run(run));
        form.Dispose();
    }
}

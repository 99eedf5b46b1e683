using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using DalvaZa;
using Microsoft.CSharp;
using WindowsApplication1;
using Xunit;

/// <summary>
/// The jobs of the program (002) and the plug-in loader (001) that run without a server.
/// </summary>
[Collection("StartupPath")]
public class AppTests
{
    private static readonly string Startup = Application.StartupPath;

    private static object Member(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    private static void Call(object target, string name, params object[] args)
    {
        target.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
    }

    private static string Md5Hex(string text)
    {
        using (MD5 md5 = MD5.Create())
            return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
    }

    [Fact]
    public void VerifyChallanFindsTheChallanKeyAmongTheCsiLines()
    {
        string csi = Path.GetTempFileName();
        File.WriteAllLines(csi, new[] { "header", Md5Hex("0510308" + "01042024" + "00042" + "MUMA12345B" + "1500.00" + "N") });
        Assert.True(Form1.VerifyChallan(csi, "0510308", "01042024", "00042", 1500, "MUMA12345B"));
        Assert.False(Form1.VerifyChallan(csi, "0510308", "01042024", "00042", 1500.5, "MUMA12345B"));
        File.Delete(csi);
        bool found = true;
        Assert.Contains(Dialogs.Run(() => found = Form1.VerifyChallan(csi, "0510308", "01042024", "00042", 1500, "MUMA12345B")), s => s.Contains("MessageBoxForm"));
        Assert.False(found);
    }

    [Fact]
    public void RecalculateDueDatesCountsTheMonthsOfTheReportPeriod()
    {
        Form1 form = new Form1();
        ((DateTimePicker)Member(form, "startDatePicker")).Value = new DateTime(2024, 2, 10);
        ((DateTimePicker)Member(form, "reportDatePicker")).Value = new DateTime(2024, 4, 30);
        ((DateTimePicker)Member(form, "endDatePicker")).Value = new DateTime(2024, 2, 25);
        var sameMonth = Dialogs.Run(() => Call(form, "RecalculateDueDates", form, EventArgs.Empty));
        Assert.Contains(sameMonth, s => s.EndsWith("holidays within the period is 0"));
        Assert.Contains(sameMonth, s => s.EndsWith("not charging tds in holidays i.e, 3"));

        ((DateTimePicker)Member(form, "endDatePicker")).Value = new DateTime(2024, 4, 2);
        Assert.Contains(Dialogs.Run(() => Call(form, "RecalculateDueDates", form, EventArgs.Empty)), s => s.EndsWith("within the period is 3"));

        // A report day up to the start month's last day (the 29th of February 2024) shows nothing.
        ((DateTimePicker)Member(form, "reportDatePicker")).Value = new DateTime(2024, 4, 29);
        Assert.Empty(Dialogs.Run(() => Call(form, "RecalculateDueDates", form, EventArgs.Empty)));
    }

    private static string[] LicenceFields()
    {
        string[] fields = Enumerable.Repeat("X", 22).ToArray();
        fields[3] = "2020";
        fields[8] = "2020";
        fields[12] = "201905";
        fields[15] = "123456789";
        fields[19] = "ABCDEF";
        fields[20] = "GHIJKL";
        fields[21] = "MNOPQR";
        return fields;
    }

    private static bool CheckLicence(string[] fields, out string[] dialogs, int extraLines = 1)
    {
        string licence = Startup + "/license.dll";
        File.WriteAllLines(licence, new[] { string.Join("\0", fields) }.Concat(Enumerable.Repeat("0$0$0", extraLines)));
        try
        {
            bool result = false;
            dialogs = Dialogs.Run(() => result = cls_static.CheckRegistration()).ToArray();
            return result;
        }
        finally
        {
            File.Delete(licence);
        }
    }

    [Fact]
    public void CheckRegistrationNeverAcceptsALicenceFileWhoseKeysWereNotMadeForThisMachine()
    {
        // The key check cuts the 22-character machine hash into three slices, the last of which is
        // too short for the character-by-character merge: a full licence file is refused by an
        // ArgumentException, and no year is registered.
        string[] dialogs;
        Assert.Throws<ArgumentException>(() => CheckLicence(LicenceFields(), out dialogs));
        string[] keys2018 = LicenceFields();
        keys2018[15] = "1234567890";
        Assert.Throws<ArgumentException>(() => CheckLicence(keys2018, out dialogs, 10));
        Assert.False(cls_static.IsRegisteredIn2019 || cls_static.IsRegisteredIn2020 || cls_static.IsRegisteredIn2021 || cls_static.IsRegisteredIn2022);
    }

    [Fact]
    public void CheckRegistrationRefusesAnEmptyOrOutdatedLicence()
    {
        string[] dialogs;
        string[] empty = LicenceFields();
        empty[1] = "";
        Assert.False(CheckLicence(empty, out dialogs));
        Assert.Empty(dialogs);

        string[] outdated = LicenceFields();
        outdated[3] = "20160101";
        outdated[4] = "20160101";
        outdated[7] = "20200101";
        Assert.False(CheckLicence(outdated, out dialogs));
        Assert.Contains(dialogs, s => s.Contains("please use the latest version of software"));
    }

    [Fact]
    public void RegisterScreenAsksForEachEmptyField()
    {
        frm_register form = new frm_register();
        Assert.Contains(Dialogs.Run(() => Call(form, "btn_ok_Click", form, EventArgs.Empty)), s => s.EndsWith("PLEASE FILL TRAN FIELD!"));

        foreach (var field in new[] { "txt_PAN=1234567890", "txt_conval2=ACME", "txt_conval3=2024" })
            ((TextBox)Member(form, field.Split('=')[0])).Text = field.Split('=')[1];
        Assert.Contains(Dialogs.Run(() => Call(form, "btn_ok_Click", form, EventArgs.Empty)), s => s.EndsWith("PLEASE FILL MERCHANT KEY FIELD!"));

        ((TextBox)Member(form, "txt_PAN")).Text = "9999999999";
        Assert.Contains(Dialogs.Run(() => Call(form, "btn_ok_Click", form, EventArgs.Empty)), s => s.Contains("INCORRECT TRAN"));
    }

    [Fact]
    public void RegisterScreenRefusesWrongKeysAndWritesNothing()
    {
        frm_register form = new frm_register();
        foreach (string tan in new[] { "1234567890", "12345678901234" })
        {
            foreach (var field in new[] { "txt_PAN=" + tan, "txt_conval2=ACME", "txt_conval3=2024", "txt_con1=ABCDEFG", "txt_con2=HIJKLMN", "txt_con3=OPQRSTU" })
                ((TextBox)Member(form, field.Split('=')[0])).Text = field.Split('=')[1];
            Assert.Equal(32, ((TextBox)Member(form, "txt_conval1")).Text.Length);
            Assert.Contains(Dialogs.Run(() => Call(form, "btn_ok_Click", form, EventArgs.Empty)), s => s.EndsWith("INVALID KEY"));
        }
        Assert.False(Directory.Exists(Startup + "/regkey") || File.Exists(Startup + "/AR") || File.Exists(Startup + "/ARA1"));
        Assert.False(cls_static.IsRegisteredIn2014 || cls_static.IsRegisteredIn2015 || cls_static.IsRegisteredIn2016 || cls_static.IsRegisteredIn2017);
    }

    [Fact]
    public void ValidatePanAsksTheInstalledPluginAndTakesItsRetryAnswer()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory + "<ACCESS_KEY_PLACEHOLDER>";
        Directory.CreateDirectory(folder);
        CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = folder + "/WebtelADPDAO.dll" },
            "namespace Web_ADPDAO { public class ADP_DAO { public bool ValdatePAN(string pan, ref string retry) { retry = \"True\"; return false; } } }");
        Assert.Empty(built.Errors);
        bool retry;
        Assert.False(cls_static.ValidatePAN("AAAPL1234C", out retry));
        Assert.True(retry);
    }

    [Fact]
    public void DuplicateStartScreenShowsItsTextOnlyForItsValue()
    {
        frmDuplicacy duplicate = new frmDuplicacy(1.0 / 3);
        Call(duplicate, "frmDuplicacy_Load", duplicate, EventArgs.Empty);
        Assert.Equal("系統重複呼叫。", ((Label)Member(duplicate, "lblHead")).Text);

        frmDuplicacy other = new frmDuplicacy(0.5);
        Call(other, "frmDuplicacy_Load", other, EventArgs.Empty);
        Assert.Equal("", ((Label)Member(other, "lblHead")).Text);
    }

    [Fact]
    public void PostActivityLoadsThePluginFromItsProductFolderAndCallsItsMethods()
    {
        string folder = AppDomain.CurrentDomain.BaseDirectory + "TestProduct";
        Directory.CreateDirectory(folder);
        CompilerParameters options = new CompilerParameters { OutputAssembly = folder + "/Calc.dll" };
        CompilerResults built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
            "namespace Plug { public class Calc { public int Add(int a, int b) { return a + b; } } }");
        Assert.Empty(built.Errors);

        PostActivity plugin = new PostActivity("Calc", "Plug.Calc", "TestProduct");
        Assert.Equal(5, plugin.CallMethod("Add", new object[] { 2, 3 }));
        Assert.Null(plugin.CallMethod("Subtract", new object[] { 2, 3 }));
    }

    [Fact]
    public void ProxySettingsAreReadFromTheDataFileWithTheirDefaults()
    {
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path + "/Data");
        string name = "", user = "", password = "", domain = "";
        int port = 0;
        cls_static.getproxySetting(path, ref name, ref port, ref user, ref password, ref domain);
        Assert.Equal(new object[] { "", 8080, "", "", "" }, new object[] { name, port, user, password, domain });

        File.WriteAllText(path + "/Data/AdpMain.xml", "<Main><name>proxy.lan</name><port>3128</port><uname>ann</uname><pwd>secret</pwd><domain>office</domain></Main>");
        cls_static.getproxySetting(path, ref name, ref port, ref user, ref password, ref domain);
        Assert.Equal(new object[] { "proxy.lan", 3128, "ann", "secret", "office" }, new object[] { name, port, user, password, domain });

        File.WriteAllText(path + "/Data/AdpMain.xml", "<Main><name>proxy.lan</name><port>99999</port></Main>");
        cls_static.getproxySetting(path, ref name, ref port, ref user, ref password, ref domain);
        Assert.Equal(new object[] { 8080, "", "" }, new object[] { port, user, domain });
        cls_static.getproxySetting(path, ref name, ref port, ref user, ref password);
        Assert.Equal(80, port);
    }

    [Fact]
    public void DecryptReversesTripleDesUnderTheMd5OfThePassphrase()
    {
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", string.Concat(cls_static.MD5Hash("abc").Select(b => b.ToString("x2"))));

        TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider { Key = MD5.Create().ComputeHash(Encoding.ASCII.GetBytes("Password")), Mode = CipherMode.ECB };
        byte[] plain = Encoding.ASCII.GetBytes("<XmlRegisterData><RId>42</RId></XmlRegisterData>");
        string cipher = Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        Assert.Equal("<XmlRegisterData><RId>42</RId></XmlRegisterData>", cls_static.Decrypt(cipher, "Password"));
        Assert.NotEqual("<XmlRegisterData><RId>42</RId></XmlRegisterData>", cls_static.Decrypt(cipher, "password"));
        Assert.Equal("", cls_static.Decrypt("not base64!", "Password"));
    }

    [Fact]
    public void RefusedLicenceTokenWritesTheMarkersAndShowsTheUpdateScreen()
    {
        string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        Directory.CreateDirectory(Startup + "/Data");
        Directory.CreateDirectory(documents);
        File.WriteAllLines(Startup + "/Config.s", new[] { "product", "SERIAL-0042", "end" });
        Form1 form = new Form1();
        Timer exitTimer = (Timer)Member(form, "checkTimer");
        exitTimer.Interval = int.MaxValue;
        try
        {
            var shown = Dialogs.Run(() => Call(form, "RunSyncWorker", form, new DoWorkEventArgs(null)));
            Assert.Contains(shown, s => s.StartsWith("F_AppUpdatesAvailable"));
            Assert.True(File.Exists(Startup + "/Data/Update.mlc"));
            Assert.True(File.Exists(documents + "/Update.txt"));
            Assert.True(exitTimer.Enabled);
        }
        finally
        {
            exitTimer.Enabled = false;
            File.Delete(Startup + "/Config.s");
            File.Delete(Startup + "/Data/Update.mlc");
            File.Delete(documents + "/Update.txt");
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Runs code that opens modal windows, and closes each one as it opens, recording its text
/// (the title and control texts; for a message box, its message).
/// </summary>
public static class Dialogs
{
    public static List<string> Run(Action action)
    {
        List<string> seen = new List<string>();
        HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f)).ToList())
            {
                seen.Add(Describe(form));
                form.Close();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
        }
        return seen;
    }

    public static string Describe(Form form)
    {
        FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        IEnumerable<string> texts = new[] { form.GetType().Name, form.Text }.Concat(form.Controls.Cast<Control>().Select(c => c.Text));
        if (message != null)
            texts = texts.Concat(new[] { (string)message.GetValue(form) });
        return string.Join("|", texts);
    }
}

/// <summary>
/// Tests that put files into the program folder (Application.StartupPath) run one at a time. Under the test host that
/// folder is the host's own (TestHostNetFramework), shared by every test run on the machine, so the collection also
/// holds a machine-wide lock while it runs: a fixed loopback port only one process can listen on.
/// </summary>
[CollectionDefinition("StartupPath", DisableParallelization = true)]
public class StartupPathCollection : ICollectionFixture<StartupPathLock>
{
}

public sealed class StartupPathLock : IDisposable
{
    private readonly TcpListener held;

    public StartupPathLock()
    {
        for (int wait = 0; ; wait++)
        {
            held = new TcpListener(IPAddress.Loopback, 19999);
            try
            {
                held.Start();
                return;
            }
            catch (SocketException) when (wait < 3000)
            {
                held.Stop();
                System.Threading.Thread.Sleep(200);
            }
        }
    }

    public void Dispose()
    {
        held.Stop();
    }
}

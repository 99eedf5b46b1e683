// Starts the stand-in servers by hand: StandInServer.exe [--pans FILE] [--updates FOLDER] [--port N].
// One server plays the e-filing PAN page (at /e-Filing/PAN/PanVerification.aspx) and the update server (other
// paths); it runs until Enter is pressed.
using System;

namespace StandInServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string pans = AppDomain.CurrentDomain.BaseDirectory + "pans.txt";
            string updates = Environment.CurrentDirectory;
            int port = 0;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--pans") pans = args[i + 1];
                else if (args[i] == "--updates") updates = args[i + 1];
                else if (args[i] == "--port") port = Convert.ToInt32(args[i + 1]);
            }
            using (HttpServer server = Start(port, pans, updates))
            {
                Console.WriteLine("Listening on http://127.0.0.1:" + server.Port + "/ (PAN page " + EfilingPortal.PagePath + ", update files from " + updates + "); Enter stops.");
                Console.ReadLine();
            }
        }

        /// <summary>One server for both parts: the PAN page answers its own paths, the update folder the rest.</summary>
        public static HttpServer Start(int port, string pansFile, string updatesFolder)
        {
            EfilingPortal portal = new EfilingPortal(pansFile);
            UpdateSite updates = new UpdateSite(updatesFolder);
            return new HttpServer(port, request => portal.Handle(request) ?? updates.Handle(request));
        }
    }
}

// Stand-in for the maker's update server (http://updates.example/...), which cannot be reached here. Reached as
// the program's proxy, it serves the files under its folder by their URL path, letter case ignored as the
// Windows server does (LiveUpdate/CheckNet.xml, liveupdate/post/<product>/Version.txt and <plug-in>.zip). It has
// no way to other hosts: a CONNECT (an https download through the proxy) gets 502.
using System;
using System.IO;
using System.Linq;

namespace StandInServer
{
    public class UpdateSite
    {
        private readonly string root;

        public UpdateSite(string root)
        {
            this.root = root;
        }

        public Response Handle(Request request)
        {
            if (request.Method == "CONNECT")
                return Response.Text(502, "Bad Gateway", "No route to " + request.Target);
            string path = root;
            foreach (string part in request.Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] entries = Directory.Exists(path) ? Directory.GetFileSystemEntries(path) : new string[0];
                path = entries.FirstOrDefault(e => Path.GetFileName(e) == part) ?? entries.FirstOrDefault(e => Path.GetFileName(e).Equals(part, StringComparison.OrdinalIgnoreCase));
                if (path == null)
                    break;
            }
            if (path == null || !File.Exists(path) || (request.Method != "GET" && request.Method != "HEAD"))
                return Response.Text(404, "Not Found", "Not found: " + request.Path);
            Response file = new Response { ContentType = "application/octet-stream", Body = File.ReadAllBytes(path) };
            return file;
        }
    }
}

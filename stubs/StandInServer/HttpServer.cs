// Stand-in servers for the program's web jobs (the e-filing PAN page, the plug-in update server): a small
// HTTP/1.1 server on 127.0.0.1. It takes plain requests and proxied ones (absolute URL in the request line),
// so the program reaches it either by a URL setting or by its proxy setting. One request per connection.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;

namespace StandInServer
{
    public class Request
    {
        public string Method;
        public string Target;
        public string Path;
        public string Host;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }

        public string Cookie(string name)
        {
            foreach (string pair in (Header("Cookie") ?? "").Split(';'))
            {
                string[] parts = pair.Trim().Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0] == name)
                    return parts[1];
            }
            return null;
        }

        public NameValueCollection Form()
        {
            return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Body));
        }
    }

    public class Response
    {
        public int Status = 200;
        public string Reason = "OK";
        public string ContentType = "text/html; charset=utf-8";
        public List<string> Headers = new List<string>();
        public byte[] Body = new byte[0];

        public static Response Text(int status, string reason, string text)
        {
            return new Response { Status = status, Reason = reason, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    public sealed class HttpServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly Func<Request, Response> handler;

        /// <summary>The request lines served, in order ("GET http://host/path").</summary>
        public readonly List<string> Requests = new List<string>();

        /// <summary>The bodies of the requests served, in the same order.</summary>
        public readonly List<string> Bodies = new List<string>();

        public int Port { get; private set; }

        /// <summary>
        /// Listens on 127.0.0.1 at port, or with 0 at a free port below 32768 (the program reads proxy ports
        /// as 16-bit numbers).
        /// </summary>
        public HttpServer(int port, Func<Request, Response> handler)
        {
            this.handler = handler;
            Random random = new Random();
            for (int attempt = 0; ; attempt++)
            {
                Port = port > 0 ? port : random.Next(20000, 32768);
                listener = new TcpListener(IPAddress.Loopback, Port);
                try
                {
                    listener.Start();
                    break;
                }
                catch (SocketException)
                {
                    if (port > 0 || attempt == 50)
                        throw;
                }
            }
            new Thread(Accept) { IsBackground = true }.Start();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    Request request = Read(stream);
                    if (request == null)
                        return;
                    lock (Requests)
                    {
                        Requests.Add(request.Method + " " + request.Target);
                        Bodies.Add(Encoding.UTF8.GetString(request.Body));
                    }
                    Response response;
                    try
                    {
                        response = handler(request);
                    }
                    catch (Exception ex)
                    {
                        response = Response.Text(500, "Internal Server Error", ex.Message);
                    }
                    StringBuilder head = new StringBuilder();
                    head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(response.Reason).Append("\r\n");
                    head.Append("Content-Type: ").Append(response.ContentType).Append("\r\n");
                    head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
                    head.Append("Connection: close\r\n");
                    foreach (string header in response.Headers)
                        head.Append(header).Append("\r\n");
                    head.Append("\r\n");
                    byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Write(response.Body, 0, response.Body.Length);
                    client.Client.Shutdown(SocketShutdown.Send);
                }
                catch (Exception)
                {
                }
            }
        }

        private static Request Read(NetworkStream stream)
        {
            string line = ReadLine(stream);
            if (string.IsNullOrEmpty(line))
                return null;
            string[] parts = line.Split(' ');
            Request request = new Request { Method = parts[0], Target = parts.Length > 1 ? parts[1] : "/" };
            for (string header = ReadLine(stream); !string.IsNullOrEmpty(header); header = ReadLine(stream))
            {
                int colon = header.IndexOf(':');
                if (colon > 0)
                    request.Headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
            }
            request.Host = request.Header("Host") ?? "";
            Uri absolute;
            if (Uri.TryCreate(request.Target, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http"))
            {
                request.Path = Uri.UnescapeDataString(absolute.AbsolutePath);
                request.Host = absolute.Authority;
            }
            else
                request.Path = Uri.UnescapeDataString(request.Target.Split('?')[0]);
            if ((request.Header("Expect") ?? "").StartsWith("100", StringComparison.Ordinal))
            {
                byte[] goOn = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(goOn, 0, goOn.Length);
            }
            int length = Convert.ToInt32(request.Header("Content-Length") ?? "0");
            request.Body = new byte[length];
            for (int read = 0; read < length; )
            {
                int n = stream.Read(request.Body, read, length - read);
                if (n <= 0)
                    break;
                read += n;
            }
            return request;
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte())
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}

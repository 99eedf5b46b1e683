// Stand-in for the maker's segmented download library (WebtelDownload / BrasatiaDownload), which is not
// served by any registry. Only the members that the program calls: a background HTTP download of one URL
// to one file, through the proxy that ProxyLAN sets, with the states the callers' wait loops read.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace WebtelDownload.Core
{
    public enum DownloaderState
    {
        NeedToPrepare,
        Preparing,
        Working,
        Ended,
        EndedWithError,
        Error
    }

    public class ResourceLocation
    {
        public string URL;
    }

    public class RemoteFileInfo
    {
    }

    public class Downloader
    {
        private volatile DownloaderState state = DownloaderState.NeedToPrepare;
        private volatile RemoteFileInfo remoteFileInfo;

        public DownloaderState State { get { return state; } }
        public RemoteFileInfo RemoteFileInfo { get { return remoteFileInfo; } }

        internal void Run(ResourceLocation location, string localFile)
        {
            state = DownloaderState.Preparing;
            string part = localFile + ".part";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(location.URL);
                request.Proxy = WebRequest.DefaultWebProxy;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    remoteFileInfo = new RemoteFileInfo();
                    state = DownloaderState.Working;
                    using (Stream body = response.GetResponseStream())
                    using (FileStream file = File.Create(part))
                        body.CopyTo(file);
                }
                if (File.Exists(localFile))
                    File.Delete(localFile);
                File.Move(part, localFile);
                state = DownloaderState.Ended;
            }
            catch (Exception)
            {
                try { File.Delete(part); } catch { }
                // Form1 waits for Error or Ended; PostActivity's waits are bounded by its own counters.
                state = DownloaderState.Error;
            }
        }
    }

    public class DownloadManager
    {
        private static readonly DownloadManager instance = new DownloadManager();

        public static DownloadManager Instance { get { return instance; } }

        /// <summary>Starts downloading <paramref name="location"/> to <paramref name="localFile"/> on a background thread.
        /// Mirrors and segments are accepted for the callers' sake; one connection fetches the file.</summary>
        public Downloader Add_BackGround(ResourceLocation location, ResourceLocation[] mirrors, string localFile, int segments, bool autoStart)
        {
            Downloader downloader = new Downloader();
            if (autoStart)
                new Thread(() => downloader.Run(location, localFile)) { IsBackground = true }.Start();
            return downloader;
        }
    }
}

namespace WebtelDownload.Core.Extensions
{
    public interface IExtension
    {
    }
}


namespace WebtelDownload.Extension.Protocols
{
    public class HttpFtpProtocolExtension : WebtelDownload.Core.Extensions.IExtension
    {
    }
}

namespace WebtelDownload.Ext.Protocols
{
    public class ProxyLAN
    {
        /// <summary>Sends the downloads through the proxy at host:port, with credentials when a user name is given.</summary>
        public void setProxy(string host, int port, string user, string password)
        {
            WebProxy proxy = new WebProxy(host, port);
            if (!string.IsNullOrEmpty(user))
                proxy.Credentials = new NetworkCredential(user, password);
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>Downloads go direct again.</summary>
        public void ResetProxy()
        {
            WebRequest.DefaultWebProxy = null;
        }
    }
}

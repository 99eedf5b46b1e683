using System.IO;
using System.util;
using iTextSharp.text.xml.xmp;

namespace WebControlCS
{
    /// <summary>
    /// The document information of a PDF (author, title, subject, keywords, creator, producer),
    /// as the Info dictionary and as an XMP packet.
    /// </summary>
    public class MetaData
    {
        public string Author = "";
        public string Title = "";
        public string Subject = "";
        public string Keywords = "";
        public string Creator = "";
        public string Producer = "";

        public INullValueDictionary<string, string> getMetaData()
        {
            NullValueDictionary<string, string> info = new NullValueDictionary<string, string>();
            info["Author"] = Author;
            info["Title"] = Title;
            info["Subject"] = Subject;
            info["Keywords"] = Keywords;
            info["Creator"] = Creator;
            info["Producer"] = Producer;
            return info;
        }

        public byte[] getStreamedMetaData()
        {
            MemoryStream os = new MemoryStream();
            XmpWriter xmp = new XmpWriter(os, getMetaData());
            xmp.Close();
            return os.ToArray();
        }
    }
}

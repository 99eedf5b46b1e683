// Stand-in for the COM Microsoft Scripting Runtime (Scripting.FileSystemObject), which is not on this machine.
// Only the members the program calls, done with System.IO.
using System.IO;

namespace Scripting
{
    public enum IOMode { ForReading = 1, ForWriting = 2, ForAppending = 8 }

    public enum Tristate { TristateUseDefault = -2, TristateTrue = -1, TristateFalse = 0 }

    public class Folder
    {
    }

    public class TextStream
    {
        private readonly StreamReader reader;

        internal TextStream(StreamReader reader) { this.reader = reader; }
    }

    public interface FileSystemObject
    {
        bool FolderExists(string folderSpec);
        Folder CreateFolder(string path);
        bool FileExists(string fileSpec);
        TextStream OpenTextFile(string fileName, IOMode ioMode, bool create, Tristate format);
    }

    public class FileSystemObjectClass : FileSystemObject
    {
        public bool FolderExists(string folderSpec) { return Directory.Exists(folderSpec); }

        public Folder CreateFolder(string path) { Directory.CreateDirectory(path); return new Folder(); }

        public bool FileExists(string fileSpec) { return File.Exists(fileSpec); }

        public TextStream OpenTextFile(string fileName, IOMode ioMode, bool create, Tristate format)
        {
            // ioMode and create are ignored and the file is only read, unlike the Scripting
            // runtime, which can write, append or create it.
            return new TextStream(new StreamReader(fileName, format == Tristate.TristateTrue ? System.Text.Encoding.Unicode : System.Text.Encoding.Default));
        }
    }
}

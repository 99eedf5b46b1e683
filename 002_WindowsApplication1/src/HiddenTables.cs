// The code reads its strings and numbers from two hidden tables by index. The tables themselves are not
// part of this project: only the accessors that the code calls are declared here, and every call throws.
// The jobs that read them cannot run (see README.md).
using System;

namespace WindowsApplication1
{
    public static class StringTable
    {
        public static string aan(int index) { throw Hidden(index); }

        public static string Get(int index) { throw Hidden(index); }

        internal static NotSupportedException Hidden(int index)
        {
            return new NotSupportedException("Hidden table entry " + index + " is not part of this project.");
        }
    }

    public static class ConfigValues
    {
        public static int Get(int index) { throw StringTable.Hidden(index); }

        public static int zx(int index) { throw StringTable.Hidden(index); }

        public static double caf(int index) { throw StringTable.Hidden(index); }
    }
}

// Written for issue 6: TlbComboBox's debug print (htmlpdf has its own CMisc in its namespace).
namespace SELVELOR
{
    internal static class CMisc
    {
        // sends a debug message made of the given objects
        internal static bool StcPrintf(params object[] msg)
        {
            string str = "";
            foreach (object o in msg)
            {
                if (str.Length > 0) str += " ";
                str += o != null ? o.ToString() : "null object";
            }
            System.Diagnostics.Debug.WriteLine(str);
            return true;
        }
    }
}

// Stand-in for the maker's machine-fingerprint libraries Express.dll and ExtExpress.dll (not served anywhere).
// getHashType computes a fingerprint of this machine from its name, processors, system and network adapters:
// the MD5 of those facts, written as 32 letters A-P (one letter for each half byte).
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace Express
{
    public class BasicAuth
    {
        private readonly string[] args;

        public BasicAuth(string[] args) { this.args = args; }

        public string getHashType() { return MachineHash.Of("Express", args); }
    }

    internal static class MachineHash
    {
        internal static string Of(string library, string[] args)
        {
            string macs = string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().ToString()).OrderBy(m => m));
            string facts = library + "|" + Environment.MachineName + "|" + Environment.ProcessorCount + "|"
                + Environment.OSVersion.VersionString + "|" + macs + "|" + string.Join("|", args ?? new string[0]);
            using (MD5 md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(facts)).Select(b => new string(new[] { (char)('A' + (b >> 4)), (char)('A' + (b & 15)) })));
        }
    }
}

namespace ExtExpress
{
    public class BasicAuth
    {
        private readonly string[] args;

        public BasicAuth(string[] args) { this.args = args; }

        public string getHashType() { return Express.MachineHash.Of("ExtExpress", args); }
    }
}

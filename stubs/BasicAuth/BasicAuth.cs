// Stand-in for the maker's machine-fingerprint libraries Express.dll and ExtExpress.dll (not served anywhere).
// getHashType computes a fingerprint of this machine from its name, processors, system and network adapters.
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
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(facts)).Select(b => b.ToString("X2")));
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

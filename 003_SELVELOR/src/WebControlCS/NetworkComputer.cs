/*
 * Lists the computers that the Windows NetServerEnum API reports for a domain and a server-type
 * mask, and exposes them as a read-only collection you can enumerate. The constructor makes the
 * single native call, copies each returned record into a managed NetworkComputers wrapper, and
 * then frees the native buffer. If the call fails, the array stays null and LastError holds a
 * message. Length, the indexer and CompEnum all read that one array, so callers should check
 * LastError or Length after construction.
 */
namespace WebControlCS
{
    using System;
    using System.Collections;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class NetworkComputer : IEnumerable, IDisposable
    {
        /// <summary>
        /// The Unicode charset makes the string parameters and the returned name and comment
        /// marshal as wide strings.
        /// </summary>
        [DllImport("Netapi32", CharSet=CharSet.Unicode)]
        private static extern int NetServerEnum(string servername, int level, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, uint servertype, [MarshalAs(UnmanagedType.LPWStr)] string domain, IntPtr resume_handle);
        private const int WebNetworkERROR_ACCESS_DENIED = 5;
        private const int WebNetworkERROR_MORE_DATA = 0xea;
        private NetworkComputers[] WebNetwork_computers;
        private string WebNetwork_lastError = "";

        /// <summary>
        /// Turns the flags enum into its raw uint by formatting it as hex and parsing it back, then
        /// hands off to the uint constructor. For example, Workstation|Server formats as "00000003"
        /// and parses to 3.
        /// </summary>
        public NetworkComputer(webnetworkComputerServerType serverType, string domain) : this(uint.Parse(Enum.Format(typeof(webnetworkComputerServerType), serverType, "x"), NumberStyles.HexNumber), domain)
        {
        }

        /// <summary>
        /// All the work happens here, synchronously. Afterwards either the array is filled or
        /// LastError is set, never both.
        /// </summary>
        public NetworkComputer(uint WebNetworkserverType, string WebNetworkdomainName)
        {
            int num;
            int num2;
            IntPtr zero = IntPtr.Zero;
            IntPtr preffixBegin = IntPtr.Zero;
            Type type = typeof(WebNetworkSERVERINFO);
            try
            {
                // Level 0x65 selects the SERVER_INFO_101 layout that WebNetworkSERVERINFO mirrors.
                // A null server name queries the local computer, and -1 as the preferred length
                // asks the API to allocate as much as it needs. num receives the number of entries
                // actually read.
                int num4 = NetServerEnum(null, 0x65, out zero, -1, out num, out num2, WebNetworkserverType, WebNetworkdomainName, IntPtr.Zero);
                switch (num4)
                {
                    // Access denied leaves the array null, so Length reports 0 and enumeration
                    // yields nothing.
                    case 5:
                    {
                        this.WebNetwork_lastError = "Access was denied";
                        return;
                    }
                    // ERROR_MORE_DATA is handled as a failure: no entries are read, and no resume
                    // handle is passed to continue.
                    case 0xea:
                    {
                        this.WebNetwork_lastError = "More data is available";
                        return;
                    }
                    case 0:
                    {
                        this.WebNetwork_computers = new NetworkComputers[num];
                        preffixBegin = zero;
                        // The records lie back to back in the native buffer. Each pass copies one
                        // record into a managed struct and then advances the pointer by the
                        // struct's marshalled size.
                        for (int i = 0; i < num; i++)
                        {
                            WebNetworkSERVERINFO structure = (WebNetworkSERVERINFO) Marshal.PtrToStructure(preffixBegin, type);
                            this.WebNetwork_computers[i] = new NetworkComputers(structure);
                            preffixBegin = (IntPtr) (((long) preffixBegin) + Marshal.SizeOf(type));
                        }
                        return;
                    }
                }
                // Any other status code ends up here, and the message includes the numeric code.
                this.WebNetwork_lastError = "Unknown error Webcode " + num4;
            }
            finally
            {
                // Runs on every path, including the early returns, and releases the buffer
                // NetServerEnum allocated. The records no longer need it, because PtrToStructure
                // built managed copies, strings included.
                NetApiBufferFree(zero);
                zero = IntPtr.Zero;
            }
        }

        [DllImport("netapi32.dll")]
        private static extern int NetApiBufferFree(IntPtr buf);

        /// <summary>
        /// Only clears the array reference; the native buffer was already released in the
        /// constructor. After this, Length returns 0 and enumeration yields nothing.
        /// </summary>
        public void Dispose()
        {
            this.WebNetwork_computers = null;
        }

        public IEnumerator GetEnumerator()
        {
            // The array may be null here; CompEnum's MoveNext then returns false at once.
            return new CompEnum(this.WebNetwork_computers);
        }

        public int Length
        {
            get
            {
                if (this.WebNetwork_computers != null)
                {
                    return this.WebNetwork_computers.Length;
                }
                return 0;
            }
        }

        public string LastError
        {
            get
            {
                return this.WebNetwork_lastError;
            }
        }

        public NetworkComputer.NetworkComputers this[int WebNetworkitem]
        {
            get
            {
                return this.WebNetwork_computers[WebNetworkitem];
            }
        }

        /// <summary>
        /// Read-only view over one marshalled record. It exposes the name, comment and version
        /// numbers, but not the platform id or type.
        /// </summary>
        public struct NetworkComputers
        {
            private WebNetworkSERVERINFO webnetwork_computerinfo;
            internal NetworkComputers(WebNetworkSERVERINFO info)
            {
                this.webnetwork_computerinfo = info;
            }

            public string Name
            {
                get
                {
                    return this.webnetwork_computerinfo.WebNetworksv101_name;
                }
            }
            public string Comment
            {
                get
                {
                    return this.webnetwork_computerinfo.WebNetworksv101_comment;
                }
            }
            public int VersionMajor
            {
                get
                {
                    return this.webnetwork_computerinfo.WebNetworksv101_version_major;
                }
            }
            public int VersionMinor
            {
                get
                {
                    return this.webnetwork_computerinfo.WebNetworksv101_version_minor;
                }
            }
        }
        public class CompEnum : IEnumerator
        {
            private NetworkComputer.NetworkComputers[] WebNetworkaryComputers;
            private int WebNetworkindexer;

            /// <summary>
            /// The index starts at -1, before the first element, as IEnumerator expects before the
            /// first MoveNext.
            /// </summary>
            internal CompEnum(NetworkComputer.NetworkComputers[] networkComputers)
            {
                this.WebNetworkaryComputers = networkComputers;
                this.WebNetworkindexer = -1;
            }

            public void Reset()
            {
                this.WebNetworkindexer = -1;
            }

            public object Current
            {
                get
                {
                    return this.WebNetworkaryComputers[this.WebNetworkindexer];
                }
            }

            /// <summary>
            /// Trace for two entries: the index goes -1→0 (true), 0→1 (true), 1→2 (false). Further
            /// calls leave it at 2 and keep returning false. A null array returns false
            /// immediately.
            /// </summary>
            public bool MoveNext()
            {
                if (this.WebNetworkaryComputers == null)
                {
                    return false;
                }
                if (this.WebNetworkindexer < this.WebNetworkaryComputers.Length)
                {
                    this.WebNetworkindexer++;
                }
                return (this.WebNetworkindexer != this.WebNetworkaryComputers.Length);
            }
        }

        /// <summary>
        /// The values can be combined with bitwise OR to request several kinds of server in one
        /// call.
        /// </summary>
        [Flags]
        public enum webnetworkComputerServerType : uint
        {
            webnetworkSV_TYPE_DCE = 0x10000000u,
            webnetworkSV_TYPE_DFS = 0x800000u,
            webnetworkSV_TYPE_DIALIN_SERVER = 0x400u,
            webnetworkSV_TYPE_DOMAIN_BAKCTRL = 0x10u,
            webnetworkSV_TYPE_DOMAIN_CTRL = 8u,
            webnetworkSV_TYPE_DOMAIN_ENUM = 0x80000000u,
            webnetworkSV_TYPE_DOMAIN_MASTER = 0x80000u,
            webnetworkSV_TYPE_DOMAIN_MEMBER = 0x100u,
            webnetworkSV_TYPE_LOCAL_LIST_ONLY = 0x40000000u,
            webnetworkSV_TYPE_NOVELL = 0x80u,
            webnetworkSV_TYPE_PRINTQ_SERVER = 0x200u,
            webnetworkSV_TYPE_SQLSERVER = 4u,
            webnetworkSV_TYPE_SERVER = 2u,
            webnetworkSV_TYPE_SERVER_NT = 0x8000u,
            webnetworkSV_TYPE_TERMINALSERVER = 0x2000000u,
            webnetworkSV_TYPE_TIME_SOURCE = 0x20u,
            webnetworkSV_TYPE_WINDOWS = 0x400000u,
            webnetworkSV_TYPE_WORKSTATION = 1u,
            webnetworkSV_TYPE_XENIX_SERVER = 0x800u,
            webnetworkSV_TYPE_NT = 0x1000u,
            webnetworkSV_TYPE_WFW = 0x2000u,
            webnetworkSV_TYPE_CLUSTER_NT = 0x1000000u,
            webnetworkSV_TYPE_CLUSTER_VS_NT = 0x4000000u,
            webnetworkSV_TYPE_AFP = 0x40u,
            webnetworkSV_TYPE_ALTERNATE_XPORT = 0x20000000u,
            webnetworkSV_TYPE_MASTER_BROWSER = 0x40000u,
            webnetworkSV_TYPE_BACKUP_BROWSER = 0x20000u,
            webnetworkSV_TYPE_POTENTIAL_BROWSER = 0x10000u,
            webnetworkSV_TYPE_SERVER_MFPN = 0x4000u
        }

        /// <summary>
        /// The field order and types must stay in this sequence, because the sequential layout has
        /// to match the native record that PtrToStructure reads. Reordering the fields would
        /// misread string pointers as integers or the other way round.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
        internal struct WebNetworkSERVERINFO
        {
            public int WebNetworksv101_platform_id;
            public string WebNetworksv101_name;
            public int WebNetworksv101_version_major;
            public int WebNetworksv101_version_minor;
            public int WebNetworksv101_type;
            public string WebNetworksv101_comment;
        }
    }
}

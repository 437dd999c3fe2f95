using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Impl;
using Ixvalia.Pni.Discovery.Statics;

namespace Ixvalia.Pni.Discovery.Utils
{
    /// <summary>
    /// BuildArpTable copies the complete entries of the system's neighbour table (/proc/net/arp)
    /// into ArpTable.
    /// </summary>
    public class ArpUtils
    {
        private const string ProcArp = "/proc/net/arp";

        public static void BuildArpTable()
        {
            if (!File.Exists(ProcArp))
                return;
            // Columns: IP address, HW type, Flags, HW address, Mask, Device; flag 0x2 marks a complete entry.
            foreach (var columns in File.ReadAllLines(ProcArp).Skip(1).Select(x => x.Split(' ', System.StringSplitOptions.RemoveEmptyEntries)))
            {
                if (columns.Length >= 4 && (int.Parse(columns[2][2..], NumberStyles.HexNumber) & 0x2) != 0)
                    ArpTable.AddEntry(new NetworkDevice(IPAddress.Parse(columns[0]), PhysicalAddress.Parse(columns[3].Replace(':', '-').ToUpperInvariant())));
            }
        }
    }
}

/*
 * Pairs the protocol chosen for a scan with its ICMP scan settings; both are fixed at construction
 * and cannot be changed later.
 */
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Common;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public class ScanParameters : IScanParameters
    {
        public ScanParameters(IxvaliaProtocolType scanProfileEnum, IcmpScanParameters icmpScanParameters)
        {
            ScanProfileEnum = scanProfileEnum;
            IcmpScanData = icmpScanParameters;
        }

        public IxvaliaProtocolType ScanProfileEnum { get; }

        public IcmpScanParameters IcmpScanData { get; }


    }
}

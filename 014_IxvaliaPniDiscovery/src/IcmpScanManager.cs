using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Statics;
using Ixvalia.Pni.Discovery.Utils;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.Discovery
{
    /// <summary>
    /// Pings the addresses of the scan's IP ranges and reports each answering address that no
    /// other scan has found yet as an ICMP device, with its MAC address from the ARP table (all
    /// zeros when it is not there). It ends with ScanCompleted.
    /// </summary>
    internal class IcmpScanManager : IDisposable
    {
        private readonly IIOService _IoService;
        private readonly Action<OverallStatus, IDiscoveryDevice, string> _IcmpScanDeviceDataCallback;
        private readonly Action<ScanStatus, string, string> _IcmpScanStatus;
        private CancellationTokenSource _Cancellation = new CancellationTokenSource();

        public IcmpScanManager(IIOService ioService, Action<OverallStatus, IDiscoveryDevice, string> scanDeviceDataCallback, Action<ScanStatus, string, string> icmpScanStatus)
        {
            _IoService = ioService;
            _IcmpScanDeviceDataCallback = scanDeviceDataCallback;
            _IcmpScanStatus = icmpScanStatus;
        }

        /// <summary>
        /// MAC/IP pairs found by the scans of the current run.
        /// </summary>
        public ConcurrentBag<(PhysicalAddress, IPAddress)> ScannedDevices { get; } = new ConcurrentBag<(PhysicalAddress, IPAddress)>();

        public void ResetScannedDevicesList()
        {
            ScannedDevices.Clear();
        }

        public void PerformIcmpScan(IScanParameters scanParameters, string operationsIdentifier)
        {
            _Cancellation = new CancellationTokenSource();
            var token = _Cancellation.Token;
            var icmp = scanParameters.IcmpScanData;
            var answering = new ConcurrentBag<IPAddress>();
            var options = new ParallelOptions { CancellationToken = token, MaxDegreeOfParallelism = 32 };
            try
            {
                Parallel.ForEach(IpRangeHelper.GetIpAddresses(icmp.IpRanges), options, ip =>
                {
                    using var ping = new Ping();
                    for (var trial = 0; trial < Math.Max(1, icmp.Trials) && !token.IsCancellationRequested; trial++)
                    {
                        if (ping.Send(ip, Math.Max(1, icmp.TimeOut)).Status == IPStatus.Success)
                        {
                            answering.Add(ip);
                            return;
                        }
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            // The neighbour table holds the MAC addresses of the hosts that have just answered.
            ArpUtils.BuildArpTable();
            foreach (var ip in answering.Where(ip => !ScannedDevices.Any(x => ip.Equals(x.Item2))))
            {
                var mac = ArpTable.GetPhysicalAddress(ip).FirstOrDefault()?.MacAddress ?? new PhysicalAddress(new byte[6]);
                _IcmpScanDeviceDataCallback(OverallStatus.Done, new IoDevice { IxvaliaProtocol = IxvaliaProtocolType.Icmp, MacAddress = mac, IpAddress = ip }, string.Empty);
            }

            _IcmpScanStatus?.Invoke(ScanStatus.ScanCompleted, string.Empty, string.Empty);
        }

        public void CancelIcmpScan()
        {
            _Cancellation.Cancel();
        }

        public void Dispose()
        {
            _Cancellation.Dispose();
        }
    }
}

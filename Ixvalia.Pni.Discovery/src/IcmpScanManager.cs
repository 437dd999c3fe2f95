using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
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
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Discovery
{
    /// <summary>
    /// Pings the addresses of the scan's IP ranges and reports each answering address that no
    /// other scan has found yet, with its MAC address from the ARP table (all zeros when it is not
    /// there). For the ROS, SCALANCE and ROX2 ICMP modes of the scan the device is identified
    /// through the IO layer and reported under the first mode whose identification passes;
    /// otherwise it is reported as an ICMP device when the plain ICMP mode is on. It ends with
    /// ScanCompleted.
    /// </summary>
    internal class IcmpScanManager : IDisposable
    {
        private readonly IIOService _IoService;
        private readonly Action<OverallStatus, IDiscoveryDevice, string> _IcmpScanDeviceDataCallback;
        private readonly Action<ScanStatus, string, string> _IcmpScanStatus;
        private CancellationTokenSource _Cancellation = new CancellationTokenSource();

        /// <summary>
        /// The identification of each IO-backed ICMP mode, in the order of
        /// IOActionsMeta.InitialActionsSequencePriority.
        /// </summary>
        private static readonly (IxvaliaProtocolType Protocol, IOActionName Action, OSType OsType, DeviceFamily Family)[] _Identifications =
        {
            (IxvaliaProtocolType.ROSIcmp, IOActionName.RosDeviceInformation, OSType.ROS, DeviceFamily.NornedexROS),
            (IxvaliaProtocolType.ScalanceIcmp, IOActionName.ScalanceDeviceInformation, OSType.Scalance, DeviceFamily.Scalance),
            (IxvaliaProtocolType.Rox2WinIcmp, IOActionName.Rox2DeviceInformation, OSType.ROX2, DeviceFamily.NornedexROX2)
        };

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
            try
            {
                Parallel.ForEach(answering.Where(ip => !ScannedDevices.Any(x => ip.Equals(x.Item2))), options, ip =>
                {
                    var mac = ArpTable.GetPhysicalAddress(ip).FirstOrDefault()?.MacAddress ?? new PhysicalAddress(new byte[6]);
                    var device = Identify(scanParameters.ScanProfileEnum, ip, mac, operationsIdentifier, token);
                    if (device is null && scanParameters.ScanProfileEnum.HasFlag(IxvaliaProtocolType.Icmp))
                    {
                        device = new IoDevice { IxvaliaProtocol = IxvaliaProtocolType.Icmp, MacAddress = mac, IpAddress = ip };
                    }
                    if (device is not null)
                    {
                        _IcmpScanDeviceDataCallback(OverallStatus.Done, device, string.Empty);
                    }
                });
            }
            catch (OperationCanceledException)
            {
            }

            _IcmpScanStatus?.Invoke(ScanStatus.ScanCompleted, string.Empty, string.Empty);
        }

        /// <summary>
        /// Asks the IO layer for the device information of each IO-backed ICMP mode of the scan,
        /// one after another, and returns the device of the first that passes; null when none
        /// passes or the IO layer is not initialized.
        /// </summary>
        private IoDevice Identify(IxvaliaProtocolType scanProfile, IPAddress ip, PhysicalAddress mac, string operationsIdentifier, CancellationToken token)
        {
            foreach (var identification in _Identifications.Where(x => scanProfile.HasFlag(x.Protocol)))
            {
                if (token.IsCancellationRequested || !_IoService.IsIOLayerInitialized)
                {
                    return null;
                }
                var result = new TaskCompletionSource<IOActionResultData>();
                var operation = _IoService.GetOperationManager(ip.ToString(), mac.ToString(), operationsIdentifier, IOActionType.Get,
                    new List<(IOActionName, IIOActionData)> { (identification.Action, new DeviceInformationData()) },
                    (RequestPriorityType.Normal, RequestPriorityValue.Medium), identification.OsType, identification.Family,
                    (device, actionResult) => result.TrySetResult(actionResult));
                operation.IsScanOperation = true;
                operation.OperationCompleted += device => result.TrySetResult(null);
                operation.Execute();
                if (!result.Task.Wait(TimeSpan.FromSeconds(60), token) || result.Task.Result?.Status != NetworkActionStatus.Success)
                {
                    continue;
                }
                var information = new DeviceInformationData();
                information.LoadActionParameters(result.Task.Result.Data ?? new List<ActionParameterData>());
                return new IoDevice(identification.Protocol, mac, ip, ParseAddress(information.Subnet), ParseAddress(information.Gateway),
                    information.DeviceType ?? string.Empty, information.SerialNumber ?? string.Empty, information.SoftwareVersion ?? string.Empty,
                    information.ArticleNumber ?? string.Empty, information.DhcpClientId ?? string.Empty, information.DeviceFamilyType ?? string.Empty);
            }
            return null;
        }

        private static IPAddress ParseAddress(string address) => IPAddress.TryParse(address, out var parsed) ? parsed : IPAddress.Any;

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

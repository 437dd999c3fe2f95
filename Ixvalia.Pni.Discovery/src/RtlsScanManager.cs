/*
 * Runs one RTLS scan on a network interface and reports the results through two callbacks passed
 * in by the caller. PerformRtlscScan hands the interface's IPv4 addresses to the config service,
 * with ProcessDiscoveredData as the listener. It then blocks, polling every 100 ms, until the
 * listener sees a Finished state or five seconds pass. Each device found is wrapped as an
 * RtlsDevice and sent to the device callback. Scan completion goes to the status callback under a
 * lock. _IsRtlsScanCompleted is the flag shared between the listener and the polling loop.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Rtls.Interfaces;
using Siemens.Rtls.Interfaces;
using IRtlsDevice = Siemens.Rtls.Interfaces.IRtlsDevice;

namespace Ixvalia.Pni.Discovery
{
    internal class RtlsScanManager
    {
        /// <summary>
        /// Upper bound in milliseconds on how long PerformRtlscScan waits, which is about 50 polls
        /// of 100 ms.
        /// </summary>
        private const int ScanTimeOut = 5000;
        private readonly object _ScanLockObject = new();
        private readonly IRtlsConfigService _RtlsConfigService;
        private Action<OverallStatus, IDiscoveryDevice, string> _RtlsScanDeviceDataCallback;
        private Action<ScanStatus, string, string> _RtlsScanStatus;
        private bool _IsRtlsScanCompleted;
        private DateTime _TimeSinceScanStarted;

        public RtlsScanManager(IRtlsConfigService rtlsConfigService, Action<OverallStatus, IDiscoveryDevice, string> scanDeviceDataCallback, Action<ScanStatus, string, string> rtlsScanStatus)
        {
            _RtlsScanDeviceDataCallback = scanDeviceDataCallback;
            _RtlsScanStatus = rtlsScanStatus;
            _RtlsConfigService = rtlsConfigService;
        }

        public void PerformRtlscScan(IScanInterface scanInterface, string operationsIdentifier)
        {
            // The flag is reset per scan so that a Finished state from an earlier scan cannot end
            // this wait at once.
            _IsRtlsScanCompleted = false;
            _TimeSinceScanStarted = DateTime.Now;
            var scanInterfaceUnicastIpAddressCollection = scanInterface.UnicastIpAddressCollection;
            var devices = new List<UnicastIPAddressInformation>();
            foreach (var unicastIpAddressInformation in scanInterfaceUnicastIpAddressCollection)
            {
                // Only IPv4 addresses are passed to the scan. IPv6 entries are skipped.
                if (unicastIpAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork)
                {
                    devices.Add(unicastIpAddressInformation);
                }
            }
            _RtlsConfigService.ScanRtlsDevices(devices, operationsIdentifier, ProcessDiscoveredData);

            // The wait ends at Finished or at start plus 5000 ms, whichever comes first. The check
            // runs after each sleep, so the wait can overrun by up to 100 ms.
            while (!_IsRtlsScanCompleted && DateTime.Now < (_TimeSinceScanStarted.AddMilliseconds(ScanTimeOut)))
            {
                Thread.Sleep(100);
            }

            NotifyScanComplete();
        }

        private void ProcessDiscoveredData(object discoveryData)
        {
            if (discoveryData != null && discoveryData is IRtlsDevice)
            {
                var rtlsDevice = (IRtlsDevice)discoveryData;
                // A device that reports no type is labelled "RTLS".
                var rtlsScanDevice = new RtlsDevice(IxvaliaProtocolType.Rtls, rtlsDevice.MacAddress, rtlsDevice.DeviceIpAddress, rtlsDevice.SubnetMask, rtlsDevice.GatewayIpAddress, rtlsDevice.LocatingManagerIpAddress, rtlsDevice.FirmwareVersion, rtlsDevice.SerialNumber, rtlsDevice.Mlfb, rtlsDevice.DeviceType ?? "RTLS", rtlsDevice.OwnPort);
                _RtlsScanDeviceDataCallback(OverallStatus.Done, rtlsScanDevice, string.Empty);
            }
            else if (discoveryData is RtlsDiscoveryState)
            {
                // Discovery states other than Finished are ignored.
                if (((RtlsDiscoveryState)discoveryData).Equals(RtlsDiscoveryState.Finished))
                {
                    NotifyScanComplete();
                    _IsRtlsScanCompleted = true;
                }
            }
        }

        private void NotifyScanComplete()
        {
            lock (_ScanLockObject)
            {
                _RtlsScanStatus?.Invoke(ScanStatus.RtlsScanCompleted, string.Empty, string.Empty);
            }
        }
    }
}

/*
 * Pairs one network interface with a SharpPcap capture device so discovery can send packets and
 * capture replies on it. The public constructor reads the MAC, the first IPv4 address and mask,
 * and the first gateway from the operating system. InitializeScanInterface must then bind a
 * capture device before any open, filter, send or capture call. Binding succeeds only when the
 * pcap interface has the same MAC and the interface has an IPv4 address. Open, send, capture and
 * close are skipped while IsActive is false, and their errors are logged, not thrown. Two
 * instances count as equal when their MACs are equal.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Serilog;
using SharpPcap;
using SharpPcap.LibPcap;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.Discovery
{
    public class ScanInterface : IScanInterface
    {
        private readonly NetworkInterface _NetInterface;
        private readonly object _LockObject;
        private readonly EventLogger _Log;

        public ScanInterface(NetworkInterface networkInterface)
        {
            // Any link in this chain can be null, so _Log may be null, and every log call below
            // uses ?. for that reason.
            _Log = LoggerUtils.Logger?.EventLogger?.ForClass<ScanInterface>()?.ForSession(string.Empty);
            _LockObject = new object();
            _NetInterface = networkInterface;
            PhysicalAddress = _NetInterface.GetPhysicalAddress();
            var internalIpProperties = _NetInterface.GetIPProperties();
            UnicastIpAddressCollection = internalIpProperties.UnicastAddresses;
            // Uses the first IPv4 unicast address. An interface with only IPv6 addresses, or none
            // at all, gets IPAddress.Any, which SetIpNetMaskValues later treats as a reason to
            // reject binding.
            IpAddress = UnicastIpAddressCollection
                        .FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                       ?.Address ?? IPAddress.Any;

            // The mask comes from the same first IPv4 entry as IpAddress, so the two always belong
            // together.
            SubnetMask = UnicastIpAddressCollection
                         .FirstOrDefault(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                        ?.IPv4Mask ?? IPAddress.Any;
            
            // Takes the first gateway listed, or IPAddress.Any when there is none.
            GatewayIpAddress = internalIpProperties.GatewayAddresses == null || internalIpProperties.GatewayAddresses.Count == 0
                ? IPAddress.Any
                : internalIpProperties.GatewayAddresses[0].Address;
        }

        public UnicastIPAddressInformationCollection UnicastIpAddressCollection { get; }

        /// <summary>
        /// Used only by InitializeScanInterfaceFromFile. No NetworkInterface is set here, so
        /// DisplayName falls back to the capture device name and IsActive reads false.
        /// </summary>
        private ScanInterface(ICaptureDevice captureDevice)
        {
            CaptureDevice = captureDevice;
        }

        public ICaptureDevice CaptureDevice { get; private set; }
        public bool IsInitialized { get; private set; }
        public PhysicalAddress PhysicalAddress { get; private set; }
        public IPAddress IpAddress { get; private set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress GatewayIpAddress { get; private set; }
        public string DisplayName => _NetInterface?.Name ?? CaptureDevice?.Name;

        /// <summary>
        /// An interface counts as active only after the operating system reports at least one byte
        /// sent. A fresh or unplugged adapter, or an instance with no NetworkInterface, therefore
        /// reads false.
        /// </summary>
        public bool IsActive => ((_NetInterface?.GetIPStatistics()?.BytesSent ?? 0) > 0L);
        /// <summary>
        /// On failure, CaptureDevice and IsInitialized keep their previous values, so calling again
        /// with another device is possible.
        /// </summary>
        public bool InitializeScanInterface(ICaptureDevice captureDevice)
        {
            var res = InitializeNetAddresses(captureDevice);
            if (res)
            {
                CaptureDevice = captureDevice;
                IsInitialized = true;
            }

            return res;
        }

        /// <summary>
        /// Unlike PromiscuousOpen, this does not check IsActive and does not catch exceptions. It
        /// also throws if no capture device has been bound yet.
        /// </summary>
        public void NormalOpen(int timeout = 100)
        {
            CaptureDevice.Open(DeviceModes.None, timeout);
        }

        public void SetFilter(string filter)
        {
            CaptureDevice.Filter = filter;
        }


        /// <summary>
        /// Returns false either when the interface is inactive or when Open throws, so a caller
        /// cannot tell these two cases apart from the result.
        /// </summary>
        public bool PromiscuousOpen(int timeout = 100)
        {
            try
            {
                if (IsActive)
                {
                    CaptureDevice.Open(DeviceModes.Promiscuous, timeout);
                }
                else return false;
            }
            catch (Exception e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Unable to open selected interface with exception: {Exception}", e);
                return false;
            }

            return true;
        }

        [Obsolete("Usage To be replaced with overloaded function")]
        public void Close()
        {
            try
            {
                if (IsActive)
                {
                    CaptureDevice.Close();
                }
            }
            catch (Exception e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Unable to close selected interface with exception: {Exception}", e);
            }
        }

        public void SendPacket(IPacketBuilder packetBuilder)
        {
            // The lock serializes sends from different threads on the shared capture device. The
            // packet is built inside the lock. A device that is not an IInjectionDevice fails at
            // the cast, and that exception is caught and logged.
            lock (_LockObject)
            {
                if (IsActive)
                {
                    try
                    {
                        ((IInjectionDevice)CaptureDevice).SendPacket(packetBuilder.BuildPacket());
                    }
                    catch (Exception e)
                    {
                        _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Unable to send packet on selected interface with exception: {Exception}", e);
                    }
                }
            }

        }

        public void StartCapture()
        {
            try
            {
                if (IsActive)
                {
                    CaptureDevice.StartCapture();
                }
            }
            catch (Exception e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Unable to Start capturing through selected interface with exception: {Exception}", e);
            }
        }

        [Obsolete("Usage To be replaced with overloaded function")]
        public void StopCapture()
        {
            try
            {
                if (IsActive)
                {
                    CaptureDevice.StopCapture();
                }
            }
            catch (Exception e)
            {
                _Log?.ErrorEvent(LogScenarioEvent.Discovery, "Unable to Start capturing through selected interface with exception: {Exception}", e);
            }
        }

        /// <summary>
        /// Equality depends only on the MAC, which keeps it consistent with GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is ScanInterface ipAddress))
            {
                return false;
            }

            return PhysicalAddress.Equals(ipAddress.PhysicalAddress) ? true : false;
        }

        public override int GetHashCode()
        {
            if (PhysicalAddress == null)
            {
                return 0;
            }
            else return PhysicalAddress.GetHashCode();
        }

        /// <summary>
        /// Builds an instance from a capture device alone. The result of InitializeNetAddresses is
        /// not used and IsInitialized stays false. A fixed MAC is filled in when none was set, so
        /// Equals and GetHashCode have a value to compare.
        /// </summary>
        internal static IScanInterface InitializeScanInterfaceFromFile(ICaptureDevice captureDevice)
        {
            var scanInterface = new ScanInterface(captureDevice);
            scanInterface.InitializeNetAddresses(captureDevice);
            if (scanInterface.PhysicalAddress == null)
            {
                scanInterface.PhysicalAddress = PhysicalAddress.Parse("11-22-33-44-55-66");
            }
            return scanInterface;
        }

        protected bool Equals(ScanInterface other)
        {
            // This calls the two-argument static Equals, so two interfaces with null MACs compare
            // equal here.
            return Equals(PhysicalAddress, other.PhysicalAddress);
        }

        /// <summary>
        /// Only a LibPcap device (which covers Npcap) is bound. Returns false for any other device
        /// type or when no addresses are listed.
        /// </summary>
        private bool InitializeNetAddresses(ICaptureDevice captureDevice)
        {
            // Only LibPcapLiveDevice is bound; any other capture device type returns false and no
            // addresses are read.
            if (captureDevice is LibPcapLiveDevice pCapDevice)
            {
                if (pCapDevice.Interface?.Addresses != null)
                {
                    PcapInterface pCapInterface = pCapDevice.Interface;
                    if (SetIpNetMaskValues(pCapInterface))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Walks the pcap address list until the first IPv4 entry decides the outcome. Binding
        /// fails if the interface has no usable IPv4 address or if the pcap MAC differs from this
        /// interface's MAC.
        /// </summary>
        private bool SetIpNetMaskValues(PcapInterface pCapInterface)
        {
            foreach (var pCapAddress in pCapInterface.Addresses)
            {
                // This address type value covers both IPv4 and IPv6 entries, so the family is
                // checked again below.
                if (pCapAddress.Addr.type == Sockaddr.AddressTypes.AF_INET_AF_INET6)
                {
                    if (IpAddress.Equals(IPAddress.Any) ||
                        IpAddress.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        return false;
                    }
                    if (!PhysicalAddress.Equals(pCapInterface.MacAddress))
                    {
                        return false;
                    }
                    // IPv6 entries are skipped so the loop can move on. For example, a list with
                    // an IPv6 link-local entry first and an IPv4 entry second returns true on the
                    // second entry.
                    if (pCapAddress.Addr.ipAddress.AddressFamily != AddressFamily.InterNetworkV6)
                    {
                        // ??= fills these only when they are null. Values already read from the
                        // operating system therefore take priority over the pcap values.
                        IpAddress ??= pCapAddress.Addr.ipAddress;
                        SubnetMask ??= pCapAddress.Netmask.ipAddress;
                        return true;
                    }
                }
            }

            return false;
        }
    }
}

using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Siemens.Rtls.Interfaces
{
    internal class RtlsDevice : IRtlsDevice
    {
        public RtlsDevice(RtlsDeviceData rtlsDeviceData)
        {
            DeviceIpAddress = rtlsDeviceData.DeviceIpAddress;
            SubnetMaskDepth = rtlsDeviceData.SubnetMaskDepth;
            GatewayIpAddress = rtlsDeviceData.GatewayIpAddress;
            LocatingManagerIpAddress = rtlsDeviceData.LocatingManagerIpAddress;
            MacAddress = rtlsDeviceData.MacAddress;
            FirmwareVersion = rtlsDeviceData.FirmwareVersion;
            // Must run after SubnetMaskDepth is assigned; run earlier, it would read 0 and yield
            // 255.255.255.255.
            SubnetMask = GetTheSubnetMask(SubnetMaskDepth);
            IsDhcpEnabled = rtlsDeviceData.EnableDhcp;
            Mlfb = rtlsDeviceData.Mlfb;
            SerialNumber = rtlsDeviceData.SerialNumber;
            DeviceType = rtlsDeviceData.DeviceType;
            OwnPort = rtlsDeviceData.OwnPort;
        }

        public IPAddress DeviceIpAddress { get; private set; }

        public int SubnetMaskDepth { get; private set; }

        public IPAddress SubnetMask { get; }

        public IPAddress GatewayIpAddress { get; private set; }

        public IPAddress LocatingManagerIpAddress { get; private set; }

        public PhysicalAddress MacAddress { get; }

        public string FirmwareVersion { get; }

        public bool IsDhcpEnabled { get; }

        public string Mlfb { get; }

        public string SerialNumber { get; }

        public string DeviceType { get; private set; }

        public ushort OwnPort { get; }

        private static IPAddress GetTheSubnetMask(int subnetMaskDepth)
        {
            if (subnetMaskDepth < 0 || subnetMaskDepth > 32)
            {
                throw new ArgumentException(string.Format("The subnet mask depth : {0} is invalid", subnetMaskDepth));
            }

            // Counts the octets touched by host bits, rounded up; depth 12 touches two octets from
            // the right.
            var noOfActiveOctetsToCalculate = subnetMaskDepth / 8;
            if (subnetMaskDepth % 8 != 0)
            {
                noOfActiveOctetsToCalculate++;
            }

            // Host bits inside the partly masked octet; 0 means that octet is all host bits, so
            // depth 8 gives 255.255.255.0.
            var noOfHostBitsInActiveOctet = subnetMaskDepth % 8;

            var subnetMaskPrefix = string.Empty;
            string subnetMaskAddress = null;
            int octetValue;
            // Each case fills the untouched octets on the left with 255, then the active octet,
            // then zeros to its right; depth 12 picks case 2 with octet 240, giving 255.255.240.0.
            switch (noOfActiveOctetsToCalculate)
            {
                case 0:
                    return IPAddress.Broadcast;
                case 1:
                    subnetMaskPrefix = string.Join('.', new[] { 255, 255, 255 });
                    octetValue = GetOctetValue(noOfHostBitsInActiveOctet);
                    subnetMaskAddress = subnetMaskPrefix + string.Format(".{0}", octetValue);
                    break;
                case 2:
                    subnetMaskPrefix = string.Join('.', new[] { 255, 255 });
                    octetValue = GetOctetValue(noOfHostBitsInActiveOctet);
                    subnetMaskAddress = subnetMaskPrefix + string.Format(".{0}.0", octetValue);
                    break;
                case 3:
                    subnetMaskPrefix = string.Join('.', new[] { 255 });
                    octetValue = GetOctetValue(noOfHostBitsInActiveOctet);
                    subnetMaskAddress = subnetMaskPrefix + string.Format(".{0}.0.0", octetValue);
                    break;
                case 4:
                    octetValue = GetOctetValue(noOfHostBitsInActiveOctet);
                    subnetMaskAddress = subnetMaskPrefix + string.Format("{0}.0.0.0", octetValue);
                    break;
            }

            return IPAddress.Parse(subnetMaskAddress ?? string.Empty);
        }

        /// <summary>
        /// Returns 256 minus 2 to the power of the host bits for 1 to 7, so 3 gives 128+64+32+16+8
        /// = 248, and returns 0 when there are no host bits.
        /// </summary>
        private static int GetOctetValue(int noOfHostBitsInActiveOctet)
        {
            int totalOctetValue = 0;
            if (noOfHostBitsInActiveOctet > 0)
            {
                for (int i = 8; i > noOfHostBitsInActiveOctet; i--)
                {
                    totalOctetValue += (int)Math.Pow(2, i - 1);
                }
            }

            return totalOctetValue;
        }
    }
}

/*
 * Holds the identity, IP settings, DHCP choice and extra parameter blocks of a device found by
 * DCP, and keeps them current from later DCP packets. The richer constructors chain to the basic
 * one and then apply the DHCP option, client ID and parameter blocks through
 * UpdateAdditionalParameters. UpdateData copies each recognised block of a received PnDcpPacket
 * into the properties, choosing blocks by (option, suboption) pairs in the packet metadata. Every
 * path that sets the DHCP option, apart from the basic constructor, then runs
 * ResolveDhcpParameters, so Disable with no client ID is stored as None with an empty string.
 */
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.IO.Common;
using DhcpSelectedOption = Ixvalia.Pni.Core.Interfaces.DhcpSelectedOption;

namespace Ixvalia.Pni.Discovery
{
    public class DcpDevice : IDcpDevice
    {
        #region Fields

        /// <summary>
        /// Starts as Disable. The six-argument constructor leaves it there with ClientId null,
        /// since that constructor does not call ResolveDhcpParameters.
        /// </summary>
        private DhcpSelectedOption _DhcpSelectedOption = DhcpSelectedOption.Disable;

        #endregion

        #region Constructors

        public DcpDevice(
            string manufacturer,
            string nameOfStation, 
            IPAddress ipAddress, 
            IPAddress subnetMask,
            IPAddress gateway, 
            PhysicalAddress macAddress)
        {
            Manufacturer = manufacturer;
            IpAddress = ipAddress;
            NameOfStation = nameOfStation;
            SubnetMask = subnetMask;
            Gateway = gateway;
            MacAddress = macAddress;
        }

        public DcpDevice(
            string manufacturer,
            string nameOfStation,
            IPAddress ipAddress,
            IPAddress subnetMask,
            IPAddress gateway,
            PhysicalAddress macAddress,
            DhcpSelectedOption selectedDhcpOption, 
            PbusParameters pbusParameters,
            IImDataInfo imDataInfo,
            string clientId = "") 
            : this(
                manufacturer,
                nameOfStation,
                ipAddress,
                subnetMask,
                gateway,
                macAddress)
        {
            DhcpSelectedOption = selectedDhcpOption;
            ClientId = clientId;
            // Writes the same option and client ID as the two lines above and also stores both
            // parameter blocks. After this, PbusParameters and ImDataInfo hold exactly the
            // arguments given.
            UpdateAdditionalParameters(selectedDhcpOption, clientId, pbusParameters, imDataInfo);
            ResolveDhcpParameters();
        }

        /// <summary>
        /// Chains through the ten-argument constructor first, so DHCP normalisation and the
        /// parameter blocks are applied before DeviceId and VendorId are set.
        /// </summary>
        public DcpDevice(string manufacturer, string nameOfStation, IPAddress ipAddress, IPAddress subnetMask,
            IPAddress gateway, PhysicalAddress macAddress, DhcpSelectedOption selectedDhcpOption,
            PbusParameters pbusParameters, IImDataInfo imDataInfo, string clientId, ushort deviceId, ushort vendorId)
            : this(manufacturer, nameOfStation, ipAddress, subnetMask,
                gateway, macAddress, selectedDhcpOption, pbusParameters, imDataInfo, clientId)
        {
            DeviceId = deviceId;
            VendorId = vendorId;
        }

        #endregion

        #region InterfaceImplementation

        #region IDiscoveryDevice

        public IxvaliaProtocolType IxvaliaProtocol => IxvaliaProtocolType.Dcp;
        public string Manufacturer { get; }
        public string NameOfStation { get; private set; }
        public ushort DeviceId { get; private set; }
        public ushort VendorId { get; private set; }
        public PhysicalAddress MacAddress { get; }
        /// <summary>
        /// The only address property with a public setter, so callers may change it outside
        /// UpdateData.
        /// </summary>
        public IPAddress IpAddress { get; set; }
        public IPAddress SubnetMask { get; private set; }
        public IPAddress Gateway { get; private set; }

        public DhcpSelectedOption DhcpSelectedOption
        {
            get => _DhcpSelectedOption;
            private set => _DhcpSelectedOption = value;
        }

        public string ClientId { get; private set; }
        /// <summary>
        /// Settable only from within this assembly. Nothing in this class assigns it, so it stays
        /// false unless other code sets it.
        /// </summary>
        public bool IsCompletelyInitialized { get; internal set; }

        #endregion

        #region IDcpDevice

        public IPbusParameters PbusParameters { get; private set; }
        public IImDataInfo ImDataInfo { get; private set; }

        #endregion

        #endregion

        #region PublicMethods

        /// <summary>
        /// Replaces all four values at once. Omitted blocks reset PbusParameters and ImDataInfo to
        /// null rather than keeping their old values.
        /// </summary>
        public void UpdateAdditionalParameters(DhcpSelectedOption dhcpOption, string clientId, IPbusParameters pbusParameters = null, IImDataInfo imDataInfo = null)
        {
            DhcpSelectedOption = dhcpOption;
            ClientId = clientId;
            PbusParameters = pbusParameters;
            ImDataInfo = imDataInfo;
            ResolveDhcpParameters();
        }
        
        public void UpdateImDataInfo(IImDataInfo imDataInfo)
        {
            ImDataInfo = imDataInfo;
        }

        /// <summary>
        /// Checks fixed (option, suboption) pairs in order: IP, name of station, device ID, DHCP,
        /// then option 0x81 suboption 3. A pair is acted on only if it is present in
        /// dcpPacket.Metadata. If a listed pair's block is null, the method returns false at once
        /// and keeps any earlier blocks already applied. For example, metadata with (IP, 2) and
        /// (DeviceProperties, 2) but no name block updates the addresses, then returns false with
        /// NameOfStation unchanged. It returns true when every listed block was found, including
        /// when the metadata lists none of the pairs.
        /// </summary>
        public bool UpdateData(PnDcpPacket dcpPacket)
        {
            var metadata = dcpPacket.Metadata;
            if (metadata.Any(x => x.Item1 == DcpOption.IP && x.Item2 == 0X02))
            {
                var blockIpParameter = dcpPacket.BlockIpParameter;
                if (blockIpParameter == null)
                    return false;
                
                IpAddress = blockIpParameter.IpAddress;
                SubnetMask = blockIpParameter.SubnetMask;
                Gateway = blockIpParameter.StandardGateway;
            }

            if (metadata.Any(x => x.Item1 == DcpOption.DeviceProperties && x.Item2 == 0X02))
            {
                var blockNameOfStation = dcpPacket.BlockNameOfStation;
                if (blockNameOfStation == null)
                    return false;

                NameOfStation = blockNameOfStation.NameOfStation;
            }

            if (metadata.Any(x => x.Item1 == DcpOption.DeviceProperties && x.Item2 == 0X03))
            {
                var blockDeviceId = dcpPacket.BlockDeviceId;
                if (blockDeviceId == null)
                    return false;

                DeviceId = blockDeviceId.DeviceId;
                VendorId = blockDeviceId.VendorId;
            }

            if (metadata.Any(x => x.Item1 == DcpOption.DHCP && x.Item2 == 0X3D))
            {
                var blockDhcpOption = dcpPacket.BlockDhcpOption;
                if (blockDhcpOption == null)
                    return false;

                // The raw DHCP option value from the block is cast straight to the enum without a
                // range check.
                DhcpSelectedOption = (DhcpSelectedOption)blockDhcpOption.DhcpOption;
                ClientId = blockDhcpOption.ClientId;
                // Re-normalises, so a received Disable with an empty client ID is stored as None.
                ResolveDhcpParameters();
            }

            // The option is matched by its raw value 0x81 cast to DcpOption.
            if (metadata.Any(x => x.Item1 == (DcpOption)0X81 && x.Item2 == 0X03))
            {
                var blockProfibusParameters = dcpPacket.BlockProfibusParameters;
                if (blockProfibusParameters == null)
                    return false;
                // The received block is wrapped in a new PbusParameters object before being
                // stored.
                PbusParameters pbusParameters = new PbusParameters(blockProfibusParameters);
                UpdateProfibusParameters(pbusParameters);
            }

            return true;
        }

        #endregion

        /// <summary>
        /// Normalises the DHCP state. Disable with no client ID becomes None with an empty string.
        /// Other options are left as they are.
        /// </summary>
        private void ResolveDhcpParameters()
        {
            switch (DhcpSelectedOption)
            {
                case DhcpSelectedOption.Disable:
                    {
                        // IsNullOrEmpty treats a null client ID the same as an empty one.
                        if (string.IsNullOrEmpty(ClientId))
                        {
                            DhcpSelectedOption = DhcpSelectedOption.None;
                            ClientId = string.Empty;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Apart from UpdateAdditionalParameters, this is the only writer of PbusParameters, used
        /// by the profibus branch of UpdateData.
        /// </summary>
        private void UpdateProfibusParameters(IPbusParameters pbusParameters)
        {
            PbusParameters = pbusParameters;
        }
    }
}

/*
 * Holds one discovered device's scan result: addressing, identity, IM and bus data, credentials
 * and SNMP settings. The constructor fixes the core fields and derives MacAddressDisplay once from
 * the MAC. It also copies the bus and IM parameter containers and normalises the gateway into
 * UseRouter plus Gateway. Clone rebuilds through that same constructor, so a copy gets fresh
 * containers and recomputed router and display values. PniConfigurationData.Load reads this type
 * to build its configuration sections.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;


namespace Ixvalia.Pni.Core.Model
{
    public class DeviceScanData : BaseModel
    {
        /// <summary>
        /// gateway and macAddress must be non-null, since gateway.Equals and MacAddress.ToString
        /// are called on them directly. DeviceId, MLFB, family and other identity fields are left
        /// for the caller to set afterwards.
        /// </summary>
        public DeviceScanData(string scanProtocol,
            string manufacturer,
            string nameOfStation,
            IPAddress ipAddress,
            IPAddress subnetMask,
            IPAddress gateway,
            PhysicalAddress macAddress,
            BusParameters pBusParameters,
            ImDataParameters imDataParameters,
            DhcpSelectedOption selectedOption = DhcpSelectedOption.None,
            string clientId = null)
        {
            ScanProtocol = scanProtocol;
            Manufacturer = manufacturer;
            IpAddress = ipAddress;
            NameOfStation = nameOfStation;
            SubnetMask = subnetMask;
            MacAddress = macAddress;
            DhcpSelectedOption = selectedOption;
            ClientId = clientId;
            // Runs after MacAddress is assigned, because the display text is built from it.
            FormatMacAddressForDisplay();
            AssignBusParameters(pBusParameters);
            AssignImDataParameters(imDataParameters);
            IsFlashing = false;
            if (gateway.Equals(IpAddress) || gateway.Equals(IPAddress.Any))
            {
                UseRouter = false;
                Gateway = IPAddress.Any;
            }
            else
            {
                UseRouter = true;
                Gateway = gateway;
            }
        }

        public string ScanProtocol { get; set; }

        public string Manufacturer { get; set; }

        public string NameOfStation { get; set; }

        public string DeviceId { get; set; }

        public string VendorId { get; set; }

        public string Model { get; set; }

        public string OSVersion { get; set; }

        public string MLFB { get; set; }

        public DeviceFamily DeviceFamily { get; set; }

        public DeviceSubFamily DeviceSubFamily { get; set; }

        public string SerialNumber { get; set; }

        public PhysicalAddress MacAddress { get; set; }

        public BusParameters PbusParameters { get; set; }

        /// <summary>
        /// Colon-separated MAC text set only by the constructor, so later changes to MacAddress
        /// don't update it.
        /// </summary>
        public string MacAddressDisplay { get; private set; }

        public IPAddress IpAddress { get; set; }

        public IPAddress SubnetMask { get; set; }

        public IPAddress Gateway { get; set; }

        public bool UseRouter { get; set; }

        public bool IsFlashing { get; set; }

        public bool IsDhcpEnabled { get; set; }

        public DhcpSelectedOption DhcpSelectedOption { get; set; }

        public string ArticleNumber { get; set; }

        public string ClientId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceContact { get; set; }

        public string DeviceLocation { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string OldPassword { get; set; }

        public string Role { get; set; }

        public bool ForceSetIp { get; set; }

        public ushort OwnPort { get; set; }

        public IPAddress LocatingManagerIp { get; set; }

        public ImDataParameters ImDataParameters { get; set; }

        /// <summary>
        ///     Returns a new scan data object
        /// </summary>
        public DeviceScanData Clone()
        {
            return new DeviceScanData(ScanProtocol,
                    Manufacturer,
                    NameOfStation,
                    IpAddress,
                    SubnetMask,
                    Gateway,
                    MacAddress,
                    PbusParameters,
                    ImDataParameters,
                    DhcpSelectedOption,
                    ClientId)
                {
                    DeviceContact = DeviceContact,
                    DeviceName = DeviceName,
                    DeviceLocation = DeviceLocation,
                    DeviceFamily = DeviceFamily,
                    DeviceSubFamily = DeviceSubFamily,
                    MLFB = MLFB,
                    Model = Model,
                    SerialNumber = SerialNumber,
                    OSVersion = OSVersion,
                    DhcpSelectedOption = DhcpSelectedOption,
                    OwnPort = OwnPort,
                    LocatingManagerIp = LocatingManagerIp
                };
        }

        public void AssignBusParameters(BusParameters busParam)
        {
            // Null input leaves PbusParameters unchanged, which in the constructor means it stays
            // null.
            if (null == busParam)
            {
                return;
            }

            // Builds a new BusParameters with each setting copied, so later reassignments on the
            // caller's object don't reach this one.
            PbusParameters = new BusParameters
            {
                IsInitialized = busParam.IsInitialized,
                Address = busParam.Address,
                HighestAddress = busParam.HighestAddress,
                TransmissionRate = busParam.TransmissionRate,
                BusProfile = busParam.BusProfile,
                Tsl = busParam.Tsl,
                TsdrMax = busParam.TsdrMax,
                TsdrMin = busParam.TsdrMin,
                Tset = busParam.Tset,
                Tqui = busParam.Tqui,
                GapFactor = busParam.GapFactor,
                RetryLimit = busParam.RetryLimit,
                Ttr = busParam.Ttr
            };
        }

        public void AssignImDataParameters(ImDataParameters imDataParameters)
        {
            if (null == imDataParameters)
            {
                return;
            }

            // Copies into a new container, but member values are assigned as they are, so any
            // reference-typed members stay shared with the source.
            ImDataParameters = new ImDataParameters
            {
                OrderId = imDataParameters.OrderId,
                SerialNumber = imDataParameters.SerialNumber,
                FirmwareVersion = imDataParameters.FirmwareVersion,
                InstallationDate = imDataParameters.InstallationDate,
                PlantDesignation = imDataParameters.PlantDesignation,
                AdditionalInfo = imDataParameters.AdditionalInfo,
                LocationIdentifier = imDataParameters.LocationIdentifier
            };
        }

        private void FormatMacAddressForDisplay()
        {
            // PhysicalAddress.ToString gives uppercase hex with no separators, two characters per
            // byte, for example 001B1B0A0B0C.
            var macAddress = MacAddress.ToString();
            // An all-zero MAC displays as an empty string.
            if (macAddress.Equals("000000000000", StringComparison.InvariantCultureIgnoreCase))
            {
                MacAddressDisplay = string.Empty;
                return;
            }

            // Steps two characters at a time and adds a colon after every pair but the last. For
            // 12 characters, i runs 0, 2 up to 10, and at 10 the test 10 < 10 fails, giving
            // 00:1B:1B:0A:0B:0C. An empty address skips the loop and leaves the display null.
            for (var i = 0; i < macAddress.Length; i++, i++)
            {
                MacAddressDisplay += macAddress.Substring(i, 2);
                if (i < macAddress.Length - 2)
                {
                    MacAddressDisplay += ":";
                }
            }
        }

        public SnmpData SnmpData { get; set; }
    }
}

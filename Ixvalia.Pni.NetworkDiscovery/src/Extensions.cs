/*
 * Converts between the discovery layer's device and interface objects and the DeviceScanData and
 * PniScanInterface records used by the client, in both directions. GetModel picks a mapping by
 * checking both the runtime device type and its IxvaliaProtocolType, and labels each record with
 * the protocol's first declared enum name. GetDiscoveryDevice reads that name back through
 * GetProtocolType and dispatches to GetRcdpDevice, GetDhcpDevice, GetIODevice or GetRtlsDevice. IM
 * data and Pbus parameters are copied field by field between the tuple form of IImDataInfo and the
 * StringState form of ImDataParameters. The class holds no state; the methods build new objects
 * from their arguments, except UpdateSystemData, which changes the record it is given.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Net.Sockets;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Impl;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.IO;
using static System.Enum;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public static class Extensions
    {
        /// <summary>
        /// The value's first declared name ("Dcp", "Icmp", ...), the one stored in ScanProtocol and sent
        /// to the client; ToString may give any other name of the same value.
        /// </summary>
        public static string FirstName<T>(this T value) where T : struct, Enum =>
            typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => value.Equals(f.GetValue(null)))?.Name ?? value.ToString();

        /// <summary>
        /// Builds the interface entry shown to the client: Name appends the interface's non-IPv6
        /// addresses in parentheses, while ShortName is the bare display name, capped in length.
        /// </summary>
        public static PniScanInterface GetModel(this IScanInterface scanInterface)
        {
            var networkInterface = new PniScanInterface
            {
                Name = scanInterface.DisplayName + " ( " + GetAllIpsFromScanInterface(scanInterface) + " )",
                ShortName = scanInterface.DisplayName,
                PhysicalAddress = scanInterface.PhysicalAddress?.ToString(),
            };
            // Names longer than 40 characters are cut to their first 40 and given "...", so a
            // 45-character name becomes 43 characters; a name of exactly 40 is kept as it is.
            if (networkInterface.ShortName.Length > 40)
            {
                networkInterface.ShortName = networkInterface.ShortName.Substring(0, 40) + "...";
            }

            return networkInterface;
        }

        /// <summary>
        /// Each branch needs both the expected runtime type and the matching protocol value; a
        /// device whose type fits but whose protocol does not falls through to the later checks
        /// and, if none fits, to the generic record at the end.
        /// </summary>
        public static DeviceScanData GetModel(this IDiscoveryDevice discoveredDevice)
        {
            if (discoveredDevice is IDcpDevice dcpDevice && discoveredDevice.IxvaliaProtocol == IxvaliaProtocolType.Dcp)
            {
                // Both helpers return null when the device has no Pbus or IM data, and the record
                // then carries null for those parts.
                var pbusParameters = GetBusParameters(dcpDevice.PbusParameters);
                var imDataParameters = GetImDataParameters(dcpDevice.ImDataInfo);
                // DeviceId and VendorId are written as "0x" plus lowercase hex padded to at least
                // four digits, so 42 becomes "0x002a"; larger values keep all their digits.
                return new DeviceScanData(dcpDevice.IxvaliaProtocol.FirstName(), dcpDevice.Manufacturer,
                    dcpDevice.NameOfStation, dcpDevice.IpAddress, dcpDevice.SubnetMask, dcpDevice.Gateway,
                    dcpDevice.MacAddress, pbusParameters, imDataParameters, dcpDevice.DhcpSelectedOption, dcpDevice.ClientId)
                {
                    DeviceId = $"0x{dcpDevice.DeviceId:x4}",
                    VendorId = $"0x{dcpDevice.VendorId:x4}"
                };
            }

            if (discoveredDevice is IRcdpDevice rcdpDevice && discoveredDevice.IxvaliaProtocol == IxvaliaProtocolType.Rcdp)
            {
                // Description, main software version and serial number are joined with "$%"
                // between them, so "D", "1.0" and "S7" give "D$%1.0$%S7"; the result goes in the
                // slot the Dcp branch fills with the manufacturer, and the next slot is left
                // empty.
                var nameOfStation = rcdpDevice.SystemDescription + "$%" + rcdpDevice.DeviceMainSwVersion + "$%" +
                                    rcdpDevice.DeviceSerialNumber;
                return new DeviceScanData(rcdpDevice.IxvaliaProtocol.FirstName(), nameOfStation, string.Empty,
                    rcdpDevice.IpAddress, rcdpDevice.SubnetMask, rcdpDevice.Gateway, rcdpDevice.MacAddress, null,
                    null, DhcpSelectedOption.Disabled, null)
                {
                    DeviceName = rcdpDevice.SystemName,
                    DeviceContact = rcdpDevice.SystemContact,
                    DeviceLocation = rcdpDevice.SystemLocation
                };
            }

            // Only the four ICMP variants are mapped here; an IoDevice carrying another protocol,
            // such as OpcUa, which GetDiscoveryDevice also turns into an IoDevice, falls past this
            // branch.
            if (discoveredDevice is IoDevice ioDevice &&
                (discoveredDevice.IxvaliaProtocol.Equals(IxvaliaProtocolType.Icmp) ||
                 discoveredDevice.IxvaliaProtocol.Equals(IxvaliaProtocolType.Rox2WinIcmp) ||
                 discoveredDevice.IxvaliaProtocol.Equals(IxvaliaProtocolType.ROSIcmp) ||
                 discoveredDevice.IxvaliaProtocol.Equals(IxvaliaProtocolType.ScalanceIcmp)))
            {
                var deviceFamily = GetDeviceFamily(ioDevice.DeviceFamily);

                // DeviceType fills both the second constructor slot and Model.
                var icmpDevice = new DeviceScanData(ioDevice.IxvaliaProtocol.FirstName(), ioDevice.DeviceType,
                    string.Empty,
                    ioDevice.IpAddress, ioDevice.SubnetMask, ioDevice.Gateway, ioDevice.MacAddress, null, null,
                    ioDevice.DhcpSelectedOption, ioDevice.ClientId)
                {
                    Model = ioDevice.DeviceType,
                    OSVersion = ioDevice.SoftwareVersion,
                    SerialNumber = ioDevice.SerialNumber,
                    MLFB = ioDevice.ArticleNumber,
                    DeviceFamily = deviceFamily
                };

                // IsDhcpEnabled is set only for an active DHCP option; for Disabled it keeps
                // whatever default DeviceScanData gives it.
                if (!ioDevice.DhcpSelectedOption.Equals(DhcpSelectedOption.Disabled))
                {
                    icmpDevice.IsDhcpEnabled = true;
                }

                return icmpDevice;
            }

            if (discoveredDevice is RtlsDevice rtlsDevice && discoveredDevice.IxvaliaProtocol.Equals(IxvaliaProtocolType.Rtls))
            {
                // The Rtls flag is widened into a DHCP option, true becoming
                // EnabledUntilReceivingDhcpAdress and false Disabled, and the flag is also copied
                // unchanged; Manufacturer fills both the second slot and Model, and the client id
                // is an empty string rather than null.
                return new DeviceScanData(rtlsDevice.IxvaliaProtocol.FirstName(), rtlsDevice.Manufacturer,
                    string.Empty, rtlsDevice.IpAddress, rtlsDevice.SubnetMask, rtlsDevice.Gateway,
                    rtlsDevice.MacAddress, null, null,
                    rtlsDevice.IsDhcpEnabled ? DhcpSelectedOption.EnabledUntilReceivingDhcpAdress : DhcpSelectedOption.Disabled, string.Empty)
                {
                    Model = rtlsDevice.Manufacturer,
                    OSVersion = rtlsDevice.FirmwareVersion,
                    SerialNumber = rtlsDevice.SerialNumber,
                    MLFB = rtlsDevice.Mlfb,
                    DeviceFamily = DeviceFamily.RTLS,
                    IsDhcpEnabled = rtlsDevice.IsDhcpEnabled,
                    OwnPort = rtlsDevice.OwnPort,
                    LocatingManagerIp = rtlsDevice.LocatingManagerIpAddress
                };
            }

            // Any other type or protocol, such as an IoDevice with OpcUa or a device reporting
            // None, keeps only its protocol name and addressing, with DHCP reported as Disabled.
            return new DeviceScanData(discoveredDevice.IxvaliaProtocol.FirstName(), string.Empty, string.Empty,
                discoveredDevice.IpAddress, discoveredDevice.SubnetMask, discoveredDevice.Gateway,
                discoveredDevice.MacAddress, null, null, DhcpSelectedOption.Disabled, null);
        }

        /// <summary>
        /// Accepts both the spaced display names and the Scalance-prefixed names. Unknown or null
        /// input gives DeviceFamily.None.
        /// </summary>
        private static DeviceFamily GetDeviceFamily(string deviceFamily)
        {
            var returnValue = DeviceFamily.None;
            // The string switch is case-sensitive, so "msps" or "MSPS " leave None.
            switch (deviceFamily)
            {
                case "MSPS":
                // The prefixed spellings match the enum names that GetIODevice writes back through
                // DeviceFamily.ToString(), so a family survives a trip out to DeviceScanData and
                // back.
                case "ScalanceMsps":
                    returnValue = DeviceFamily.ScalanceMsps;
                    break;
                case "MSPS W":
                case "ScalanceMspsW":
                    returnValue = DeviceFamily.ScalanceMspsW;
                    break;
                case "VxWorks 200":
                case "ScalanceVxWorks200":
                    returnValue = DeviceFamily.ScalanceVxWorks200;
                    break;
                case "VxWorks 200W":
                // Two prefixed spellings lead to ScalanceVxWorks200W.
                case "ScalanceVxWorksW":
                case "ScalanceVxWorks200W":
                    returnValue = DeviceFamily.ScalanceVxWorks200W;
                    break;
                case "VxWorks 300400":
                case "ScalanceVxWorks300400":
                    returnValue = DeviceFamily.ScalanceVxWorks300400;
                    break;
                case "VxWorks 500":
                case "ScalanceVxWorks500":
                    returnValue = DeviceFamily.ScalanceVxWorks500;
                    break;
                // RTLS and NornedexROS have a single spelling each.
                case "RTLS":
                    returnValue = DeviceFamily.RTLS;
                    break;
                case "NornedexROS":
                    returnValue = DeviceFamily.NornedexROS;
                    break;
            }

            return returnValue;
        }

        /// <summary>
        /// Uses the six-argument DcpDevice constructor, so the record's DHCP option, client id,
        /// Pbus and IM data are not passed on.
        /// </summary>
        public static IDcpDevice GetDcpDevice(this DeviceScanData dcpDeviceData)
        {
            return new DcpDevice(dcpDeviceData.Manufacturer, dcpDeviceData.NameOfStation, dcpDeviceData.IpAddress,
                dcpDeviceData.SubnetMask, dcpDeviceData.Gateway, dcpDeviceData.MacAddress);
        }

        /// <summary>
        /// Only MAC, IP, subnet, gateway and NameOfStation are carried back; the DeviceName,
        /// contact and location that GetModel fills are not passed.
        /// </summary>
        public static IRcdpDevice GetRcdpDevice(this DeviceScanData device)
        {
            return new RcdpDevice(device.MacAddress, device.IpAddress, device.SubnetMask, device.Gateway,
                device.NameOfStation);
        }

        public static IRtlsDevice GetRtlsDevice(this DeviceScanData device)
        {
            // The protocol is always Rtls, whatever ScanProtocol holds.
            return new RtlsDevice(IxvaliaProtocolType.Rtls, device.MacAddress, device.IpAddress, device.SubnetMask,
                device.Gateway, device.LocatingManagerIp, device.OSVersion, device.SerialNumber, device.MLFB, device.Manufacturer,
                device.OwnPort)
            {
                IsDhcpEnabled = device.IsDhcpEnabled
            };
        }


        public static IoDevice GetIODevice(this DeviceScanData ioDevice)
        {
            // Enum.TryParse matches member names case-sensitively and also accepts numeric
            // strings; a string it cannot parse, including null, makes this return null instead of
            // throwing.
            if (!TryParse(ioDevice.ScanProtocol, out IxvaliaProtocolType protocolType))
            {
                return null;
            }

            // The DHCP option passed is always Disabled, whatever the record's DhcpSelectedOption
            // holds, and the family goes back as its enum name.
            return new IoDevice(protocolType, ioDevice.MacAddress, ioDevice.IpAddress, ioDevice.SubnetMask,
                ioDevice.Gateway, ioDevice.Model, ioDevice.SerialNumber, ioDevice.OSVersion,
                ioDevice.ArticleNumber, ioDevice.ClientId, ioDevice.DeviceFamily.ToString(), DhcpSelectedOption.Disabled);
        }

        /// <summary>
        /// Unlike GetDcpDevice, this passes the record's DHCP option and client id, with null Pbus
        /// and IM data.
        /// </summary>
        public static IDcpDevice GetDhcpDevice(this DeviceScanData dhcpDeviceData)
        {
            return new DcpDevice(dhcpDeviceData.Manufacturer, dhcpDeviceData.NameOfStation, dhcpDeviceData.IpAddress,
                dhcpDeviceData.SubnetMask, dhcpDeviceData.Gateway, dhcpDeviceData.MacAddress,
                dhcpDeviceData.DhcpSelectedOption, null, null,
                dhcpDeviceData.ClientId);
        }

        /// <summary>
        /// The first three entries (order id, serial number and firmware version, in the order
        /// GetImDataInfo passes them) are always enabled and empty. When isForGetImData is true the
        /// last four are disabled and empty and ImDataParameters is never read, so it may be null;
        /// otherwise they are copied from ImDataParameters, which must then be non-null.
        /// </summary>
        public static IImDataInfo UpdateImStatus(this DeviceScanData dcpDevice, bool isForGetImData = false)
        {
            return isForGetImData == true
                ? new ImDataInfo((true, string.Empty), (true, string.Empty), (true, string.Empty),
                    (false, string.Empty), (false, string.Empty), (false, string.Empty), (false, string.Empty))
                : new ImDataInfo((true, string.Empty), (true, string.Empty), (true, string.Empty),
                    (dcpDevice.ImDataParameters.PlantDesignation.Enabled,
                        dcpDevice.ImDataParameters.PlantDesignation.Value),
                    (dcpDevice.ImDataParameters.LocationIdentifier.Enabled,
                        dcpDevice.ImDataParameters.LocationIdentifier.Value),
                    (dcpDevice.ImDataParameters.InstallationDate.Enabled,
                        dcpDevice.ImDataParameters.InstallationDate.Value),
                    (dcpDevice.ImDataParameters.AdditionalInfo.Enabled,
                        dcpDevice.ImDataParameters.AdditionalInfo.Value));
        }

        /// <summary>
        /// Builds a Dcp device with the record's DHCP option and client id plus the given Pbus and
        /// IM parameters; null imDataParameters gives a device without IM info.
        /// </summary>
        public static IDcpDevice GetDhcpDevice(this DeviceScanData dhcpDeviceData, PbusParameters pbusParameters,
            ImDataParameters imDataParameters)
        {
            return new DcpDevice(dhcpDeviceData.Manufacturer, dhcpDeviceData.NameOfStation, dhcpDeviceData.IpAddress,
                dhcpDeviceData.SubnetMask, dhcpDeviceData.Gateway, dhcpDeviceData.MacAddress,
                dhcpDeviceData.DhcpSelectedOption, pbusParameters, GetImDataInfo(imDataParameters),
                dhcpDeviceData.ClientId);
        }

        private static IImDataInfo GetImDataInfo(ImDataParameters imDataParameters)
        {
            // A null argument passes through as null rather than as an all-disabled IM block.
            if (imDataParameters == null)
            {
                return null;
            }

            // Each StringState becomes an (Enabled, Value) tuple; the position order here is the
            // one UpdateImStatus relies on.
            var imDataInfo = new ImDataInfo((imDataParameters.OrderId.Enabled, imDataParameters.OrderId.Value),
                (imDataParameters.SerialNumber.Enabled, imDataParameters.SerialNumber.Value),
                (imDataParameters.FirmwareVersion.Enabled, imDataParameters.FirmwareVersion.Value),
                (imDataParameters.PlantDesignation.Enabled, imDataParameters.PlantDesignation.Value),
                (imDataParameters.LocationIdentifier.Enabled, imDataParameters.LocationIdentifier.Value),
                (imDataParameters.InstallationDate.Enabled, imDataParameters.InstallationDate.Value),
                (imDataParameters.AdditionalInfo.Enabled, imDataParameters.AdditionalInfo.Value));
            return imDataInfo;
        }

        public static IDcpDevice GetImDataDevice(this DeviceScanData imDeviceData, bool isForGetImData = false)
        {
            // The device is first built without IM info and then given the block from
            // UpdateImStatus, so isForGetImData decides whether the last four IM entries come from
            // the record or are disabled.
            var imDevice = GetDhcpDevice(imDeviceData);
            var imDataInfo = UpdateImStatus(imDeviceData, isForGetImData);
            imDevice.UpdateImDataInfo(imDataInfo);
            return imDevice;
        }

        /// <summary>
        /// Dcp records go back without Pbus parameters but keep their IM data.
        /// </summary>
        public static IDiscoveryDevice GetDiscoveryDevice(this DeviceScanData deviceScanData)
        {
            // Reverses GetModel by the stored protocol name; a name that maps to None or to an
            // unlisted protocol gives null.
            var deviceType = GetProtocolType(deviceScanData.ScanProtocol);
            switch (deviceType)
            {
                case IxvaliaProtocolType.Rcdp:
                    return GetRcdpDevice(deviceScanData);
                case IxvaliaProtocolType.Dcp:
                    return GetDhcpDevice(deviceScanData, null, deviceScanData.ImDataParameters);
                case IxvaliaProtocolType.Icmp:
                case IxvaliaProtocolType.Rox2WinIcmp:
                case IxvaliaProtocolType.ROSIcmp:
                case IxvaliaProtocolType.ScalanceIcmp:
                // These protocols all come back as IoDevice; GetIODevice parses ScanProtocol again
                // to set the device's protocol.
                case IxvaliaProtocolType.LLrpIxvalia:
                case IxvaliaProtocolType.RpcIxvalia:
                case IxvaliaProtocolType.WsIxvalia:
                case IxvaliaProtocolType.WssIxvalia:
                case IxvaliaProtocolType.OpcUa:
                    return GetIODevice(deviceScanData);
                case IxvaliaProtocolType.Rtls:
                    return GetRtlsDevice(deviceScanData);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive; other member names (such as "Rtls") are parsed,
        /// unknown ones give None.
        /// </summary>
        public static IxvaliaProtocolType GetProtocolType(string protocolType)
        {
            switch (protocolType)
            {
                case "Dcp":
                    return IxvaliaProtocolType.Dcp;
                case "Rcdp":
                    return IxvaliaProtocolType.Rcdp;
                case "Icmp":
                    return IxvaliaProtocolType.Icmp;
                case "Rox2WinIcmp":
                    return IxvaliaProtocolType.Rox2WinIcmp;
                case "ROSIcmp":
                    return IxvaliaProtocolType.ROSIcmp;
                case "ScalanceIcmp":
                    return IxvaliaProtocolType.ScalanceIcmp;
            }

            // Enum.TryParse also accepts numeric strings, so a number with no matching member
            // passes through as an undefined value rather than None.
            return TryParse(protocolType, out IxvaliaProtocolType type) ? type : IxvaliaProtocolType.None;
        }

        private static BusParameters GetBusParameters(IPbusParameters busParam)
        {
            // Null Pbus parameters give null rather than an empty BusParameters.
            if (busParam != null)
            {
                // Transmission rate and bus profile are cast by their underlying number from the
                // discovery types to the Core enums, so both must number their members alike; an
                // unmatched number passes through as an undefined enum value.
                return new BusParameters
                {
                    IsInitialized = busParam.IsInitialized,
                    Address = busParam.Address,
                    HighestAddress = busParam.HighestAddress,
                    TransmissionRate = (Core.Interfaces.Enums.ProfibusTransmissionRate) busParam.TransmissionRate.transmissionRateValue,
                    BusProfile = (Core.Interfaces.Models.BusProfile) busParam.BusProfile.busProfileValue,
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

            return null;
        }

        /// <summary>
        /// Inverse of GetImDataInfo: each tuple's Item1 becomes Enabled and Item2 becomes Value;
        /// null input gives null, so the Dcp record then carries no IM data.
        /// </summary>
        private static ImDataParameters GetImDataParameters(IImDataInfo dcpDeviceImDataInfo)
        {
            if (dcpDeviceImDataInfo == null)
            {
                return null;
            }

            var imDataParameters = new ImDataParameters
            {
                SerialNumber = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.SerialNumber.Item1, Value = dcpDeviceImDataInfo.SerialNumber.Item2
                },
                OrderId = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.OrderId.Item1, Value = dcpDeviceImDataInfo.OrderId.Item2
                },
                FirmwareVersion = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.FirmwareVersion.Item1, Value = dcpDeviceImDataInfo.FirmwareVersion.Item2
                },
                PlantDesignation = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.PlantDesignation.Item1,
                    Value = dcpDeviceImDataInfo.PlantDesignation.Item2
                },
                LocationIdentifier = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.LocationIdentifier.Item1,
                    Value = dcpDeviceImDataInfo.LocationIdentifier.Item2
                },
                InstallationDate = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.InstallationDate.Item1,
                    Value = dcpDeviceImDataInfo.InstallationDate.Item2
                },
                AdditionalInfo = new StringState
                {
                    Enabled = dcpDeviceImDataInfo.AdditionalInfo.Item1, Value = dcpDeviceImDataInfo.AdditionalInfo.Item2
                }
            };
            return imDataParameters;
        }

        private static string GetAllIpsFromScanInterface(IScanInterface scanInterface)
        {
            var allIpAdresses = string.Empty;

            // Only non-IPv6 addresses are listed, each followed by ", ", and the trailing
            // separator is trimmed at the end, so two addresses A and B give "A, B"; an interface
            // with none gives an empty string, which GetModel shows as " (  )".
            foreach (var unicastIpAddress in scanInterface.UnicastIpAddressCollection)
            {
                if (unicastIpAddress.Address.AddressFamily != AddressFamily.InterNetworkV6)
                {
                    allIpAdresses += unicastIpAddress.Address?.ToString() + ", ";
                }
            }

            return allIpAdresses.TrimEnd(new char[] {',', ' '});
        }

        /// <summary>
        /// Copies name, contact and location into the given record and returns that same instance,
        /// so the caller's record is changed and calls can be chained; systemData must not be null.
        /// </summary>
        public static DeviceScanData UpdateSystemData(this DeviceScanData deviceScanData, DeviceSystemData systemData)
        {
            deviceScanData.DeviceName = systemData.DeviceName;
            deviceScanData.DeviceContact = systemData.DeviceContact;
            deviceScanData.DeviceLocation = systemData.DeviceLocation;

            return deviceScanData;
        }
    }
}

/*
 * Extension helpers that turn scan results into device objects and map between scan protocol,
 * operating system and device family. ToIDevice is the main path: the protocol string gives an
 * operating system, and that system supplies the family only when the scan reported none. A second
 * map goes from family to operating system and writes the result into an existing device. Also
 * splits an Operations flag value into its named flags and parses a family name from text.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.Utilities
{
    public static class DeviceUtility
    {
        /// <summary>
        /// Enum.GetValues returns every defined value in ascending unsigned order. None is skipped
        /// because HasFlag with a zero value is always true. A defined value that combines several
        /// bits is also listed when all of its bits are set in the input.
        /// </summary>
        public static List<Operations> GetList(this Operations operationsList)
        {
            List<Operations> operations = new List<Operations>();
            foreach(Operations operation in Enum.GetValues(typeof(Operations)))
            {
                // Aliases give a value once per name; each operation is listed once.
                if (operation.Equals(Operations.None)==false && !operations.Contains(operation))
                {
                    if (operationsList.HasFlag(operation))
                    {
                        operations.Add(operation);
                    }
                }
            }
            return operations;
        }

        /// <summary>
        /// extension method to get IDevice instance from the DeviceScanData.
        /// </summary>
        /// <param name="deviceScanData"></param>
        /// <returns></returns>
        public static IDevice ToIDevice(this DeviceScanData deviceScanData)
        {
            // Each scan field is copied as its string form, and the gateway becomes the Router
            // setting.
            IpAddressConfiguration ipAddressConfiguration = new IpAddressConfiguration()
            {
                IpAddress = deviceScanData.IpAddress.ToString(),
                SubnetMask = deviceScanData.SubnetMask.ToString(),
                Router = deviceScanData.Gateway.ToString()
            };

            DeviceOperatingSystem deviceOperatingSystem = GetOperatingSystemFromProtocol(deviceScanData.ScanProtocol);

            // Example: protocol "Rcdp" with family None gives S71500 and then S7_1500. An
            // unmatched protocol gives OS None and, through the default branch, family S7_300. A
            // family the scan did report is kept as it is.
            DeviceFamily deviceFamily = ((deviceScanData.DeviceFamily == DeviceFamily.None) ? GetDeviceFamily(deviceOperatingSystem) : deviceScanData.DeviceFamily);

            return new PniDevice(macAddress: deviceScanData.MacAddress.ToString(),
                                  operatingSystem: deviceOperatingSystem,
                                  ipConfiguration: ipAddressConfiguration,
                                  family: deviceFamily,
                                  deviceType: deviceScanData.Manufacturer,
                                  deviceId: deviceScanData.DeviceId,
                                  vendorId: deviceScanData.VendorId,
                                  mlfb: deviceScanData.MLFB,
                                  serialNumber: deviceScanData.SerialNumber);
        }

        /// <summary>
        /// method to get the operating system of the device.
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static IDevice GetOperatingSystemFromDeviceFamily(this PniDevice device)
        {
            // Changes the passed device in place and returns that same object. Any family not
            // listed, None included, falls to the default and gets S7300.
            switch(device.Family)
            {
                case DeviceFamily.S7_1500:
                    device.OperatingSystem = DeviceOperatingSystem.S71500;
                    break;
                case DeviceFamily.Perx:
                    device.OperatingSystem = DeviceOperatingSystem.PERX;
                    break;
                case DeviceFamily.S7_1200:
                    device.OperatingSystem = DeviceOperatingSystem.S71200;
                    break;
                case DeviceFamily.ScalanceMsps:
                case DeviceFamily.ScalanceMspsW:
                case DeviceFamily.ScalanceVxWorks200:
                case DeviceFamily.ScalanceVxWorks200W:
                case DeviceFamily.ScalanceVxWorks300400:
                case DeviceFamily.ScalanceVxWorks500:
                    device.OperatingSystem = DeviceOperatingSystem.SCALANCE;
                    break;
                case DeviceFamily.NornedexROS:
                    device.OperatingSystem = DeviceOperatingSystem.ROS;
                    break;
                case DeviceFamily.NornedexROX2:
                    device.OperatingSystem = DeviceOperatingSystem.ROX2;
                    break;
                case DeviceFamily.Ident:
                    device.OperatingSystem = DeviceOperatingSystem.RFID;
                    break;
                default:
                    device.OperatingSystem = DeviceOperatingSystem.S7300;
                    break;

            }
            return device;
        }

        /// <summary>
        /// method to get the operating system from the protocol used.
        /// </summary>
        /// <param name="scanProtocol"></param>
        /// <returns></returns>
        private static DeviceOperatingSystem GetOperatingSystemFromProtocol(string scanProtocol)
        {
            // The match is exact and case-sensitive, so "dcp" or an empty or null protocol returns
            // None.
            switch (scanProtocol)
            {
                case "Dcp":
                    return DeviceOperatingSystem.S7300;
                case "Rcdp":
                case "ROSIcmp":
                    return DeviceOperatingSystem.S71500;
                case "Rox2WinIcmp":
                    return DeviceOperatingSystem.PERX;
                default:
                    return DeviceOperatingSystem.None;
            }
        }
        /// <summary>
        /// method to get the device family from the device os.
        /// </summary>
        /// <param name="deviceOperatingSystem"></param>
        /// <returns></returns>
        private static DeviceFamily GetDeviceFamily(DeviceOperatingSystem deviceOperatingSystem)
        {
            // Only two systems map to their own family. Every other value, None included, gives
            // S7_300.
            switch (deviceOperatingSystem)
            {
                case DeviceOperatingSystem.S71500:
                    return DeviceFamily.S7_1500;
                case DeviceOperatingSystem.PERX:
                    return DeviceFamily.Perx;
                default:
                    return DeviceFamily.S7_300;
            }
        }

        public static DeviceFamily ParseDeviceFamily(string deviceFamilyString)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric text. Null or
            // unmatched text gives None.
            if(Enum.TryParse(deviceFamilyString, out DeviceFamily resultDeviceFamily))
            {
                return resultDeviceFamily;
            }
            return DeviceFamily.None;
        }
    }
}

/*
 * Applies the result of a configuration operation to the locally held scan record of a device. The
 * public entry point switches on the operation and passes the action data to one private helper.
 * Each helper copies the fields that belong to that operation from NewConfigurationData onto
 * CurrentDeviceData. The record is changed in place, and the same CurrentDeviceData instance is
 * returned, so any caller holding that record sees the change. A null action data object yields
 * null; CurrentDeviceData and NewConfigurationData are dereferenced without checks, so both must
 * be set.
 */
using System;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery.Utils
{
    /// <summary>
    ///     Updates the configuration on the current device for devices only.
    /// </summary>
    public static class DeviceConfigurationUtility
    {
        /// <summary>
        ///     Updates the configuration data on current device. Should only be used for devices!
        /// </summary>
        public static DeviceScanData UpdateConfigurationOnCurrentDevice(Operations deviceOperation,
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            // The helpers repeat this check, but this is where a caller's null argument ends up: a
            // null argument returns null whatever the operation is.
            if (deviceConfigurationData != null)
            {
                switch (deviceOperation)
                {
                    // None leaves the switch without returning, so it reaches the null return
                    // below instead of handing back the current record.
                    case Operations.None:
                        break;
                    case Operations.IPConfiguration:
                        return UpdateIpConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.DHCPConfiguration:
                        return UpdateDhcpConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.ProfinetName:
                        return UpdateProfinetNameConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.ImData:
                        return UpdateImDataConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.ProfibusConfiguration:
                        return UpdateProfibusConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.SystemData:
                        return UpdateSystemDataConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.CredentialData:
                        return UpdateCredentialDataOnCurrentDevice(deviceConfigurationData);
                    case Operations.SNMPConfigurationData:
                        return UpdateSnmpConfigurationOnCurrentDevice(deviceConfigurationData);
                    case Operations.LocatingManagerData:
                        return UpdateLocatingManagerOnCurrentDevice(deviceConfigurationData);
                    // Operations not listed here return the current record untouched, which
                    // differs from the result for None.
                    default:
                        return deviceConfigurationData.CurrentDeviceData;
                }
            }

            // Reached for a null argument and for Operations.None.
            return null;
        }

        /// <summary>
        /// Copies only the locating manager address; no other field of the current record changes.
        /// </summary>
        private static DeviceScanData UpdateLocatingManagerOnCurrentDevice(DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                deviceConfigurationData.CurrentDeviceData.LocatingManagerIp =
                    deviceConfigurationData.NewConfigurationData.LocatingManagerIp;
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates ip configuration on current Device
        /// </summary>
        /// <param name="deviceData">all data</param>
        private static DeviceScanData UpdateIpConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceData)
        {
            if (deviceData != null)
            {
                // Address, mask and gateway are taken from the new data as a set, so an IP
                // operation replaces all three at once.
                deviceData.CurrentDeviceData.IpAddress = deviceData.NewConfigurationData.IpAddress;
                deviceData.CurrentDeviceData.SubnetMask = deviceData.NewConfigurationData.SubnetMask;
                deviceData.CurrentDeviceData.Gateway = deviceData.NewConfigurationData.Gateway;
                // UseRouter is first set to true and is cleared only by the check below, so the
                // value the record held before is not kept.
                deviceData.CurrentDeviceData.UseRouter = true;
                
                if (deviceData.CurrentDeviceData.Gateway.ToString().Equals("0.0.0.0", StringComparison.InvariantCultureIgnoreCase)
                    || deviceData.CurrentDeviceData.IpAddress.ToString().Equals(deviceData.CurrentDeviceData.Gateway.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    deviceData.CurrentDeviceData.UseRouter = false;
                }

                return deviceData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates profinet name on current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateProfinetNameConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData!= null)
            {
                // Only NameOfStation is copied; the system data name set by the SystemData
                // operation is a separate field.
                deviceConfigurationData.CurrentDeviceData.NameOfStation =
                    deviceConfigurationData.NewConfigurationData.NameOfStation;
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates Im data configuration on current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateImDataConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                // The merge itself is done by AssignImDataParameters on the record; this helper
                // only passes the new parameter set to it.
                deviceConfigurationData.CurrentDeviceData.AssignImDataParameters(
                    deviceConfigurationData.NewConfigurationData.ImDataParameters);
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates Profibus configuratioon on current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateProfibusConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                // As with I&M data, the record's AssignBusParameters decides how PbusParameters
                // are applied; this helper only forwards them.
                deviceConfigurationData.CurrentDeviceData.AssignBusParameters(
                    deviceConfigurationData.NewConfigurationData.PbusParameters);
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates SNMP configurationon current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateSnmpConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                // SnmpData is assigned as one value from the new configuration, not field by
                // field.
                deviceConfigurationData.CurrentDeviceData.SnmpData =
                    deviceConfigurationData.NewConfigurationData.SnmpData;
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates DHCP configuration on current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateDhcpConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                // The DHCP option, the enabled flag and the client id are copied together. The
                // address, mask and gateway handled by the IP operation are not touched here.
                deviceConfigurationData.CurrentDeviceData.DhcpSelectedOption =
                    deviceConfigurationData.NewConfigurationData.DhcpSelectedOption;
                deviceConfigurationData.CurrentDeviceData.IsDhcpEnabled =
                    deviceConfigurationData.NewConfigurationData.IsDhcpEnabled;
                deviceConfigurationData.CurrentDeviceData.ClientId =
                    deviceConfigurationData.NewConfigurationData.ClientId;
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates System Data configuration on current Device
        /// </summary>
        /// <param name="deviceConfigurationData">all data</param>
        private static DeviceScanData UpdateSystemDataConfigurationOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfigurationData)
        {
            if (deviceConfigurationData != null)
            {
                // Name, contact and location are copied together; NameOfStation is left alone
                // because the Profinet name operation handles it.
                deviceConfigurationData.CurrentDeviceData.DeviceName =
                    deviceConfigurationData.NewConfigurationData.DeviceName;
                deviceConfigurationData.CurrentDeviceData.DeviceContact =
                    deviceConfigurationData.NewConfigurationData.DeviceContact;
                deviceConfigurationData.CurrentDeviceData.DeviceLocation =
                    deviceConfigurationData.NewConfigurationData.DeviceLocation;
                return deviceConfigurationData.CurrentDeviceData;
            }

            return null;
        }

        /// <summary>
        ///     Updates Credential Data configuration on current Device
        /// </summary>
        /// <param name="deviceConfiguration">all data</param>
        private static DeviceScanData UpdateCredentialDataOnCurrentDevice(
            DeviceConfigurationsActionData deviceConfiguration)
        {
            // No credential field is copied, so the current record is returned as it was, the same
            // result as the default branch of the switch.
            if (deviceConfiguration != null)
                return deviceConfiguration.CurrentDeviceData;
            return null;
        }
    }
}

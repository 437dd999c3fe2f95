/*
 * Builds an ordered list of (action name, action data) pairs for the IO layer from a set of
 * requested operation flags and the configuration data. LoadActions calls one helper per area in a
 * fixed order: IP, IM data, system data, credentials, SNMP, factory reset, then DHCP. Each helper
 * checks its flag and appends to one shared list. The scan protocol string or the OS type picks
 * between ROS-style and default data shapes. ValidateOperationsToConsider can clear set-flags
 * beforehand when the device scan data lacks fields, and LoadActions reports a SetDhcpParameters
 * request that produced no entry through its out flags.
 */
#region USings

using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common.ActionData;

using System.Collections.Generic;

using System;

#endregion

namespace Ixvalia.Pni.NetworkDiscovery
{
    public static class IOActionsUtility
    {
        /// <summary>
        /// "No" and "Yes" go into IpConfigurationData.DHCPMode and
        /// SetDhcpParametersData.EnableDHCPMode; the three labels below are what GetDHCPModeType
        /// returns.
        /// </summary>
        public const string DisableDhcp = "No";
        public const string EnableDhcp = "Yes";
        public const string MacAddress = "MAC Address";
        public const string ClientId = "Client ID";
        public const string DeviceName = "Device Name";

        /// <summary>
        /// ANDs with the complement, so only the given bits are cleared and bits already clear stay
        /// clear; removing twice is harmless. Example: SetSystemData|GetSnmpData minus
        /// SetSystemData leaves GetSnmpData.
        /// </summary>
        public static void RemoveOperation(ref Operations currentOperations, Operations operationToRemove)
        {
            currentOperations &= ~operationToRemove;
        }

        /// <summary>
        /// Flags that are not set add nothing, so an empty flag set yields an empty list.
        /// configurationData is only read inside a branch whose flag is set. List order follows the
        /// call order below, so IP configuration entries come first and DHCP entries last.
        /// </summary>
        public static IList<(IOActionName, IIOActionData)> LoadActions(Operations operations, PniConfigurationData configurationData, OSType osType, out Operations toFailOperations)
        {
            // Starts at zero so the caller only sees failures from this call; only the DHCP step
            // below can add a bit.
            toFailOperations = 0;
            var actions = new List<(IOActionName, IIOActionData)>();
            SetIpAddress(operations, configurationData, actions);
            GetImData(operations, actions);
            GetOrSetSystemData(operations, configurationData, actions);
            SetCredentials(operations, configurationData, actions);
            GetOrSetSnmpData(operations, configurationData, osType, actions);
            ResetToFactory(operations, actions);
            GetOrSetDhcpParameters(operations, configurationData, ref toFailOperations, actions);
            return actions;
        }

        /// <summary>
        /// Adds an empty ImReadData under ReadImData; the empty data object marks a read with no
        /// input.
        /// </summary>
        private static void GetImData(Operations operations, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.GetImData))
            {
                AddGetImDataAction(actions);
            }
        }

        private static void AddGetImDataAction(List<(IOActionName, IIOActionData)> actions)
        {
            actions.Add((IOActionName.ReadImData, new ImReadData()));
        }

        /// <summary>
        /// Adds a parameterless factory-reset entry when the flag is set; nothing here checks its
        /// position against other entries.
        /// </summary>
        private static void ResetToFactory(Operations operations, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.ResetToFactory))
            {
                AddResetToFactoryDataAction(actions);
            }
        }

        /// <summary>
        /// The flag alone does not guarantee an entry: AddDeviceCredentialsAction drops it silently
        /// when fields are empty, and that is not reported in toFailOperations.
        /// </summary>
        private static void SetCredentials(Operations operations, PniConfigurationData configurationData, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.SetDeviceCredentials))
            {
                AddDeviceCredentialsAction(actions, configurationData.DeviceCredentialsData);
            }
        }

        /// <summary>
        /// Reads DeviceScanProtocol only when SetIpConfiguration is requested, so a null protocol
        /// string matters only then.
        /// </summary>
        private static void SetIpAddress(Operations operations, PniConfigurationData configurationData, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.SetIpConfiguration))
            {
                AddSetIpConfigurationAction(actions, configurationData.DeviceScanProtocol, configurationData.IpConfigurationData);
            }
        }

        /// <summary>
        /// Get and Set are handled independently and both may add entries, Get first. Set is
        /// reported as failed only when its helper returns false, which happens on ROS/ROX2
        /// protocols with an option other than MacAddress.
        /// </summary>
        private static void GetOrSetDhcpParameters(Operations operations, PniConfigurationData configurationData, ref Operations toFailOperations, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.GetDhcpParameters))
            {
                AddGetDhcpParametersDataAction(actions, configurationData.DeviceScanProtocol);
            }

            // Short-circuit evaluation means the helper, and its side effect of adding to the
            // list, runs only when the flag is set.
            if (operations.HasFlag(Operations.SetDhcpParameters) && !AddSetDhcpParametersDataAction(actions, configurationData.DeviceScanProtocol, configurationData.IpConfigurationData))
            {
                toFailOperations |= Operations.SetDhcpParameters;
            }
        }

        /// <summary>
        /// The read entry is added whatever the OS. The write goes to the MSPS or ROS helper; for
        /// any other OSType a SetSnmpData request adds nothing and is not reported as failed.
        /// </summary>
        private static void GetOrSetSnmpData(Operations operations, PniConfigurationData configurationData, OSType osType, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.GetSnmpData))
            {
                AddGetSnmpDataAction(actions);
            }

            SetSnmpForMspsDevices(operations, configurationData, osType, actions);
            SetsnmpForRosDevices(operations, configurationData, osType, actions);
        }

        /// <summary>
        /// Same flag check as the MSPS variant; the OS types are mutually exclusive, so at most one
        /// of the two helpers adds entries.
        /// </summary>
        private static void SetsnmpForRosDevices(Operations operations, PniConfigurationData configurationData, OSType osType, List<(IOActionName, IIOActionData)> actions)
        {
            if (osType == OSType.ROS && operations.HasFlag(Operations.SetSnmpData))
            {
                AddSnmpRosDataAction(actions, configurationData.SnmpData);
            }
        }

        private static void SetSnmpForMspsDevices(Operations operations, PniConfigurationData configurationData, OSType osType, List<(IOActionName, IIOActionData)> actions)
        {
            if (osType == OSType.MSPS && operations.HasFlag(Operations.SetSnmpData))
            {
                AddSnmpDataAction(actions, configurationData.SnmpData);
            }
        }

        /// <summary>
        /// The set entry is added before the get entry, and both use the DeviceSystemData action
        /// name; with both flags set the write precedes the read in the list.
        /// </summary>
        private static void GetOrSetSystemData(Operations operations, PniConfigurationData configurationData, List<(IOActionName, IIOActionData)> actions)
        {
            if (operations.HasFlag(Operations.SetSystemData))
            {
                AddConfigureSystemDataAction(actions, configurationData.SystemConfgurationData);
            }

            if (operations.HasFlag(Operations.GetSystemData))
            {
                AddGetSystemDataAction(actions);
            }
        }

        /// <summary>
        /// Prunes set-operations whose required fields are empty in the scan data, so a later
        /// LoadActions call builds no entries for them. Other flags pass through unchanged.
        /// </summary>
        public static void ValidateOperationsToConsider(DeviceScanData deviceData, ref Operations operationListToConsider)
        {
            if (operationListToConsider.HasFlag(Operations.SetSystemData) && !ValidateSystemDataConfiguration(deviceData))
            {
                RemoveOperation(ref operationListToConsider, Operations.SetSystemData);
            }

            if (operationListToConsider.HasFlag(Operations.SetDeviceCredentials) && !ValidateDeviceCredentialsConfiguration(deviceData))
            {
                RemoveOperation(ref operationListToConsider, Operations.SetDeviceCredentials);
            }
        }

        /// <summary>
        /// Valid when at least one of name, contact or location is non-empty;
        /// AddConfigureSystemDataAction applies the same rule to the configuration data.
        /// </summary>
        private static bool ValidateSystemDataConfiguration(DeviceScanData deviceData)
        {
            if (string.IsNullOrEmpty(deviceData.DeviceName) && string.IsNullOrEmpty(deviceData.DeviceContact) && string.IsNullOrEmpty(deviceData.DeviceLocation))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stricter than the system-data check: user name, password and old password must all be
        /// non-empty.
        /// </summary>
        private static bool ValidateDeviceCredentialsConfiguration(DeviceScanData deviceData)
        {
            if (string.IsNullOrEmpty(deviceData.UserName) || string.IsNullOrEmpty(deviceData.Password) || string.IsNullOrEmpty(deviceData.OldPassword))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ROS-style data is used when the protocol matches the ROSIcmp or RosCli first name,
        /// ignoring case. Rox2WinIcmp is not in this list, unlike the DHCP helpers, so it takes the
        /// default shape. A null scanProtocol throws NullReferenceException at Equals.
        /// </summary>
        private static void AddSetIpConfigurationAction(IList<(IOActionName, IIOActionData)> actions, string scanProtocol, DeviceIpConfiguration configurationData)
        {
            IOActionData actionData;
            if (scanProtocol.Equals(IxvaliaProtocolType.ROSIcmp.FirstName(), StringComparison.InvariantCultureIgnoreCase)
                || scanProtocol.Equals(IxvaliaProtocolType.RosCli.FirstName(), StringComparison.InvariantCultureIgnoreCase))
            {
                actionData = AssignIpConfigurationDataROS(configurationData);
            }
            else
            {
                actionData = AssignIpConfigurationData(configurationData);
            }

            actions.Add((IOActionName.SetIpConfiguration, actionData));
        }

        /// <summary>
        /// DHCPMode comes from IsDhcpEnabled, while the mode type comes from DhcpSelectedOption, so
        /// the two are set independently. ClientId is copied as the mode value whatever option is
        /// selected.
        /// </summary>
        private static IOActionData AssignIpConfigurationData(DeviceIpConfiguration configurationData)
        {
            return new IpConfigurationData
            {
                IpAddress = configurationData.IpAddress,
                SubnetMask = configurationData.SubnetMask,
                Router = configurationData.Gateway,
                DHCPMode = configurationData.IsDhcpEnabled ? EnableDhcp : DisableDhcp,
                DHCPModeType = GetDHCPModeType(configurationData.DhcpSelectedOption),
                DHCPModeTypeValue = configurationData.ClientId
            };
        }

        /// <summary>
        /// Carries only address, mask and gateway; no DHCP fields are sent on the ROS path.
        /// </summary>
        private static IOActionData AssignIpConfigurationDataROS(DeviceIpConfiguration configurationData)
        {
            return new IpConfigurationDataROS
            {
                IpAddress = configurationData.IpAddress,
                SubnetMask = configurationData.SubnetMask,
                Router = configurationData.Gateway
            };
        }

        /// <summary>
        /// All three of user name, password and old password must be non-empty or no entry is
        /// added; Role is copied but not checked.
        /// </summary>
        private static void AddDeviceCredentialsAction(IList<(IOActionName, IIOActionData)> actions, DeviceCredentialsConfiguration configurationData)
        {
            var credentialsData = new DeviceCredentialsData
            {
                UserName = configurationData.UserName,
                Password = configurationData.Password,
                OldPassword = configurationData.OldPassword,
                Role = configurationData.Role
            };

            if (!string.IsNullOrEmpty(credentialsData.UserName) && !string.IsNullOrEmpty(credentialsData.Password) && !string.IsNullOrEmpty(credentialsData.OldPassword))
            {
                actions.Add((IOActionName.SetDeviceCredentials, credentialsData));
            }
        }

        /// <summary>
        /// An empty DeviceSystemData under the same action name as the write marks this as a read.
        /// </summary>
        private static void AddGetSystemDataAction(List<(IOActionName, IIOActionData)> actions)
        {
            actions.Add((IOActionName.DeviceSystemData, new DeviceSystemData()));
        }

        /// <summary>
        /// Added when at least one field is non-empty; with all three empty the request yields no
        /// entry and no failure.
        /// </summary>
        private static void AddConfigureSystemDataAction(IList<(IOActionName, IIOActionData)> actions, DeviceSystemConfiguration configurationData)
        {
            var systemData = new DeviceSystemData
            {
                DeviceName = configurationData.DeviceName,
                DeviceContact = configurationData.DeviceContact,
                DeviceLocation = configurationData.DeviceLocation
            };

            if (!string.IsNullOrEmpty(systemData.DeviceName) || !string.IsNullOrEmpty(systemData.DeviceContact) || !string.IsNullOrEmpty(systemData.DeviceLocation))
            {
                actions.Add((IOActionName.DeviceSystemData, systemData));
            }
        }

        /// <summary>
        /// The read always uses the GetSnmpVersion1 action, whatever version is configured.
        /// </summary>
        private static void AddGetSnmpDataAction(List<(IOActionName, IIOActionData)> actions)
        {
            actions.Add((IOActionName.GetSnmpVersion1, new GetSnmpVersion1Data()));
        }

        /// <summary>
        /// Version 1 takes precedence: if both required flags are set, only the three v1/v2c
        /// entries (version, read community, write community) are added. With neither flag set
        /// nothing is added.
        /// </summary>
        private static void AddSnmpDataAction(IList<(IOActionName, IIOActionData)> actions, SnmpData snmpData)
        {
            if (snmpData.IsSnmpVersion1Required)
            {
                var versionData = new SnmpServerVersionData
                {
                    Protocol = snmpData.SnmpVersion,
                    SnmpV1V2ReadOnly = snmpData.IsSnmpV1V2ReadOnly
                };
                actions.Add((IOActionName.SnmpServerVersion, versionData));

                var readCommunityData = new SnmpV1V2cReadCommunityData
                {
                    SNMPV1V2cReadCommunity = snmpData.ReadCommunityString
                };
                actions.Add((IOActionName.SnmpV1V2cReadCommunity, readCommunityData));

                var writeCommunityData = new SnmpV1V2cWriteCommunityData
                {
                    SNMPV1V2cWriteCommunity = snmpData.WriteCommunityString
                };
                actions.Add((IOActionName.SnmpV1V2cWriteCommunity, writeCommunityData));
                // Returning here keeps v3 entries out when v1 is also required.
                return;
            }

            // Two entries are added; authentication protocol, privacy protocol and group name are
            // repeated in both.
            if (snmpData.IsSnmpVersion3Required)
            {
                var version3Data = new SnmpServerVersion3Data
                {
                    AuthenticationProtocol = snmpData.Protocol,
                    PrivacyProtocol = snmpData.PrivacyProtocol,
                    UserName = snmpData.UserName,
                    GroupName = snmpData.GroupName,
                    AuthenticationPassword = snmpData.AuthenticationPassword,
                    PrivacyPassword = snmpData.PrivacyPassword
                };
                actions.Add((IOActionName.SnmpServerVersion3, version3Data));

                var readWriteData = new SnmpReadWriteData
                {
                    AuthenticationProtocol = snmpData.Protocol,
                    PrivacyProtocol = snmpData.PrivacyProtocol,
                    GroupName = snmpData.GroupName,
                    Read = snmpData.GroupRead,
                    Write = snmpData.GroupWrite
                };
                actions.Add((IOActionName.SnmpReadWrite, readWriteData));
            }
        }

        /// <summary>
        /// Mirrors AddSnmpDataAction, including v1 precedence, but the community entries use the
        /// ROS data types and also set an extra access field.
        /// </summary>
        private static void AddSnmpRosDataAction(IList<(IOActionName, IIOActionData)> actions, SnmpData snmpData)
        {
            if (snmpData.IsSnmpVersion1Required)
            {
                var versionData = new SnmpServerVersionData
                {
                    Protocol = snmpData.SnmpVersion,
                    SnmpV1V2ReadOnly = snmpData.IsSnmpV1V2ReadOnly
                };
                actions.Add((IOActionName.SnmpServerVersion, versionData));

                var readCommunityData = new SnmpV1V2cReadCommunityRosData
                {
                    SnmpV1V2cReadCommunity = snmpData.ReadCommunityString,
                    UseForMonitoringAccess = ""
                };
                actions.Add((IOActionName.SnmpV1V2cReadCommunity, readCommunityData));

                var writeCommunityData = new SnmpV1V2cWriteCommunityRosData
                {
                    SnmpV1V2cWriteCommunity = snmpData.WriteCommunityString,
                    UseForConfigurationAccess = ""
                };
                actions.Add((IOActionName.SnmpV1V2cWriteCommunity, writeCommunityData));
                // Same early return as the MSPS variant, so v3 entries are skipped when v1 is
                // required.
                return;
            }

            if (snmpData.IsSnmpVersion3Required)
            {
                var version3Data = new SnmpServerVersion3Data
                {
                    AuthenticationProtocol = snmpData.Protocol,
                    PrivacyProtocol = snmpData.PrivacyProtocol,
                    UserName = snmpData.UserName,
                    GroupName = snmpData.GroupName,
                    AuthenticationPassword = snmpData.AuthenticationPassword,
                    PrivacyPassword = snmpData.PrivacyPassword
                };
                actions.Add((IOActionName.SnmpServerVersion3, version3Data));

                var readWriteData = new SnmpReadWriteData
                {
                    AuthenticationProtocol = snmpData.Protocol,
                    PrivacyProtocol = snmpData.PrivacyProtocol,
                    GroupName = snmpData.GroupName,
                    Read = snmpData.GroupRead,
                    Write = snmpData.GroupWrite
                };
                actions.Add((IOActionName.SnmpReadWrite, readWriteData));
            }
        }

        private static void AddResetToFactoryDataAction(List<(IOActionName, IIOActionData)> actions)
        {
            actions.Add((IOActionName.ResetToFactory, new ResetToFactoryData()));
        }

        /// <summary>
        /// ROSIcmp, RosCli and Rox2WinIcmp get GetDhcpParametersData; any other protocol gets an
        /// empty IpConfigurationData under the same action name.
        /// </summary>
        private static void AddGetDhcpParametersDataAction(List<(IOActionName, IIOActionData)> actions, string scanProtocol)
        {
            if (scanProtocol.Equals(IxvaliaProtocolType.ROSIcmp.FirstName(), StringComparison.InvariantCultureIgnoreCase)
                || scanProtocol.Equals(IxvaliaProtocolType.RosCli.FirstName(), StringComparison.InvariantCultureIgnoreCase)
                || scanProtocol.Equals(IxvaliaProtocolType.Rox2WinIcmp.FirstName(), StringComparison.InvariantCultureIgnoreCase))
            {
                actions.Add((IOActionName.GetDhcpParameters, new GetDhcpParametersData()));
                return;
            }

            IIOActionData ipConfigurationData = new IpConfigurationData();
            actions.Add((IOActionName.GetDhcpParameters, ipConfigurationData));
        }

        /// <summary>
        /// Returns whether an entry was added; only the ROS/ROX2 branch can return false.
        /// </summary>
        private static bool AddSetDhcpParametersDataAction(List<(IOActionName, IIOActionData)> actions, string scanProtocol, DeviceIpConfiguration configurationData)
        {
            bool added;
            if (scanProtocol.Equals(IxvaliaProtocolType.ROSIcmp.FirstName(), StringComparison.InvariantCultureIgnoreCase)
                || scanProtocol.Equals(IxvaliaProtocolType.RosCli.FirstName(), StringComparison.InvariantCultureIgnoreCase)
                || scanProtocol.Equals(IxvaliaProtocolType.Rox2WinIcmp.FirstName(), StringComparison.InvariantCultureIgnoreCase))
            {
                added = AddSetDhcpParametersDataForRosOrRox2Devices(actions, configurationData.DhcpSelectedOption);
            }
            else
            {
                added = AddSetDhcpParametersDataForScalanceDevices(actions, configurationData);
            }

            return added;
        }

        /// <summary>
        /// Only MacAddress is accepted; any other option, including Disabled, returns false and
        /// adds nothing. Past the guard the option is MacAddress, so EnableDHCPMode is set to
        /// "Yes".
        /// </summary>
        private static bool AddSetDhcpParametersDataForRosOrRox2Devices(List<(IOActionName, IIOActionData)> actions, DhcpSelectedOption dhcpSelectedOption)
        {
            if (dhcpSelectedOption != DhcpSelectedOption.MacAddress)
            {
                return false;
            }

            IIOActionData dhcpParametersData = new SetDhcpParametersData
            {
                EnableDHCPMode = dhcpSelectedOption == DhcpSelectedOption.MacAddress ? EnableDhcp : DisableDhcp
            };
            actions.Add((IOActionName.SetDhcpParameters, dhcpParametersData));
            return true;
        }

        /// <summary>
        /// Always adds one entry and returns true. DHCPMode is "No" only for Disabled; for example,
        /// ClientId gives "Yes", mode type "Client ID" and ClientId as the mode value.
        /// </summary>
        private static bool AddSetDhcpParametersDataForScalanceDevices(IList<(IOActionName, IIOActionData)> actions, DeviceIpConfiguration configurationData)
        {
            var ipConfigurationData = new IpConfigurationData
            {
                IpAddress = configurationData.IpAddress,
                SubnetMask = configurationData.SubnetMask,
                Router = configurationData.Gateway
            };

            DhcpSelectedOption selectedOption = configurationData.DhcpSelectedOption;
            ipConfigurationData.DHCPMode = selectedOption == DhcpSelectedOption.Disabled ? DisableDhcp : EnableDhcp;
            ipConfigurationData.DHCPModeType = GetDHCPModeType(configurationData.DhcpSelectedOption);
            ipConfigurationData.DHCPModeTypeValue = configurationData.ClientId;

            actions.Add((IOActionName.SetDhcpParameters, ipConfigurationData));
            return true;
        }

        /// <summary>
        /// Maps the option to its label; options other than the three named cases, such as
        /// Disabled, give string.Empty. Example: DeviceName maps to "Device Name".
        /// </summary>
        private static string GetDHCPModeType(DhcpSelectedOption selectedOption)
        {
            string modeType;
            switch (selectedOption)
            {
                case DhcpSelectedOption.MacAddress:
                    modeType = MacAddress;
                    break;
                case DhcpSelectedOption.ClientId:
                    modeType = ClientId;
                    break;
                case DhcpSelectedOption.DeviceName:
                    modeType = DeviceName;
                    break;
                default:
                    modeType = string.Empty;
                    break;
            }

            return modeType;
        }
    }
}

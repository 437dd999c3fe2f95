/*
 * Keeps a static table that maps an abstract device action to the protocol and API action string
 * that carries it out. An abstract action is a get or set of a named action for an OS and a device
 * family. GetIOActions does the forward lookup: it keeps entries whose OS and family flags hold
 * every bit of the query and whose type and name match exactly, then sorts them by Priority.
 * GetIOActionInformation does the reverse lookup, from an API string back to type, name and OS.
 * Two further public lists only hold action names in a fixed order.
 */
using System.Collections.Generic;
using System.Linq;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// All state is built once in static initializers, and no method of this class modifies it
    /// afterwards.
    /// </summary>
    public static class IOActionsMeta
    {
        /// <summary>
        /// Ranks action names by list position alone, with no priority numbers attached. ROS,
        /// Scalance and ROX2 device information come first at indexes 0 to 2, followed by IP
        /// address, IMData, system data and the SNMP get at index 6.
        /// </summary>
        public static readonly IList<IOActionName> InitialActionsSequencePriority =
            new List<IOActionName>
            {
                IOActionName.RosDeviceInformation,
                IOActionName.ScalanceDeviceInformation,
                IOActionName.Rox2DeviceInformation,
                IOActionName.IpAddress,
                IOActionName.IMData,
                IOActionName.SystemData,
                IOActionName.GetSNMP
            };

        /// <summary>
        /// Uses the same position-only ranking for the closing group: password change at index 0,
        /// SNMP server version at 1 and DHCP settings at 2. Reordering either list changes the
        /// order its users receive.
        /// </summary>
        public static readonly IList<IOActionName> EndActionsSequencePriority =
            new List<IOActionName>
            {
                IOActionName.ChangePassword,
                IOActionName.SnmpServerVersion,
                IOActionName.SetDhcpParameters
            };

        /// <summary>
        /// Each entry gives the protocol, OS, device family mask, action type, action name and API
        /// string, and some add a trailing number passed to IOAction. A family mask combined with |
        /// lets one entry answer queries for any of its flags. For example, a ChangePassword Set
        /// query on OSType.Scalance for DeviceFamily.Others passes the ScalanceMsps,
        /// ScalanceVxWorks200 and ScalanceVxWorks300400 entries, because all three masks include
        /// Others. GetIOActions returns those three sorted by Priority. If a new entry reuses an
        /// API string already in the table, GetIOActionInformation will return only the earlier
        /// entry.
        /// </summary>
        private static readonly IList<IOAction> _IoActions =
            new List<IOAction>
            {
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Get,
                    IOActionName.Rox2DeviceInformation,
                    IOConstants.GetDeviceInformationROX2),

                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Get,
                    IOActionName.RosDeviceInformation,
                    IOConstants.GetDeviceInformationROS),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.Scalance,
                    IOActionType.Get,
                    IOActionName.ScalanceDeviceInformation,
                    IOConstants.GetDeviceInformationScalance),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Set,
                    IOActionName.IpAddress,
                    IOConstants.SetIpAddressROX2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.ChangePassword,
                    IOConstants.SetLocalUserROS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps | DeviceFamily.Others,
                    IOActionType.Set,
                    IOActionName.ChangePassword,
                    IOConstants.SetLocalUserMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200 | DeviceFamily.Others,
                    IOActionType.Set,
                    IOActionName.ChangePassword,
                    IOConstants.SetLocaluserVxworks2XX, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400 | DeviceFamily.MspsCompact | DeviceFamily.Others,
                    IOActionType.Set,
                    IOActionName.ChangePassword,
                    IOConstants.SetLocaluserVxworks3XX, 2),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Set,
                    IOActionName.ChangePassword,
                    IOConstants.SetLocalUserROX2),

                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.Scalance,
                    IOActionType.Get,
                    IOActionName.SystemData,
                    IOConstants.GetGeneralInformationAll),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Get,
                    IOActionName.SystemData,
                    IOConstants.GetGeneralInformationROS),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Get,
                    IOActionName.SystemData,
                    IOConstants.GetGeneralInformationROX2),

                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.Scalance | DeviceFamily.ScalanceExtended,
                    IOActionType.Set,
                    IOActionName.SystemData,
                    IOConstants.SetGeneralInformationAll),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.SystemData,
                    IOConstants.SetGeneralInformationROS),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Set,
                    IOActionName.SystemData,
                    IOConstants.SetGeneralInformationROX2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SnmpServerVersion,
                    IOConstants.SetSnmpServerMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.SnmpServerVersion,
                    IOConstants.SetSnmpServerVxWorks200, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Set,
                    IOActionName.SnmpServerVersion,
                    IOConstants.SetSnmpServerVxWorks300, 2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Get,
                    IOActionName.GetSNMP,
                    IOConstants.GetSnmpInformationMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Get,
                    IOActionName.GetSNMP,
                    IOConstants.GetSnmpInformationVxWorks200, 2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Get,
                    IOActionName.GetSNMP,
                    IOConstants.GetSnmpInformationVxWorks300, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SnmpReadWritePermission,
                    IOConstants.SnmpReadWritePermissionMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.SnmpReadWritePermission,
                    IOConstants.SnmpReadWritePermissionVxWorks200, 2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Set,
                    IOActionName.SnmpReadWritePermission,
                    IOConstants.SnmpReadWritePermissionVxWorks300, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cReadCommunity,
                    IOConstants.SetSnmpV1V2cReadCommunityMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cWriteCommunity,
                    IOConstants.SetSnmpV1V2cWriteCommunityMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cWriteCommunity,
                    IOConstants.SetSnmpV1V2cWriteCommunityVxWorks200, 2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cWriteCommunity,
                    IOConstants.SetSnmpV1V2cWriteCommunityVxWorks300, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SnmpV3User,
                    IOConstants.SetSnmpV3UserMSPS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.SnmpV3User,
                    IOConstants.SetSnmpV3UserVxWorks200, 2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Set,
                    IOActionName.SnmpV3User,
                    IOConstants.SetSnmpV3UserVxWorks300, 3),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cReadCommunity,
                    IOConstants.SetSnmpV1V2cReadCommunityRos),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.SnmpV1V2cWriteCommunity,
                    IOConstants.SetSnmpV1V2cWriteCommunityRos),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.SnmpV3User,
                    IOConstants.SetSnmpV3UserRos),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Set,
                    IOActionName.ResetToFactory,
                    IOConstants.ResetToFactoryROX2),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.ResetToFactory,
                    IOConstants.ResetToFactoryROS),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.Scalance,
                    IOActionType.Set,
                    IOActionName.ResetToFactory,
                    IOConstants.ResetToFactoryScalance),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Get,
                    IOActionName.GetDhcpParameters,
                    IOConstants.GetDHCPClientModeROS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.IpAddress,
                    IOConstants.SetIpAddressROS),
                new IOAction(IOProtocolType.Ssh,
                    OSType.ROS,
                    DeviceFamily.NornedexROS,
                    IOActionType.Set,
                    IOActionName.SetDhcpParameters,
                    IOConstants.SetDHCPClientModeROS),
                new IOAction(IOProtocolType.NetConf,
                    OSType.ROX2,
                    DeviceFamily.NornedexROX2,
                    IOActionType.Set,
                    IOActionName.SetDhcpParameters,
                    IOConstants.SetDHCPClientModeROX2),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.SetDhcpParameters,
                    IOConstants.SetDHCPClientMsps),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.SetDhcpParameters,
                    IOConstants.SetDHCPClientVxworks200),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400 | DeviceFamily.MspsCompact,
                    IOActionType.Set,
                    IOActionName.SetDhcpParameters,
                    IOConstants.SetDHCPClientVxworks300),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps,
                    IOActionType.Set,
                    IOActionName.IpAddress,
                    IOConstants.SetIPv4Msps),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks200,
                    IOActionType.Set,
                    IOActionName.IpAddress,
                    IOConstants.SetIPv4Vxworks200),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceVxWorks300400 | DeviceFamily.MspsCompact,
                    IOActionType.Set,
                    IOActionName.IpAddress,
                    IOConstants.SetIPv4Vxworks300),
                new IOAction(IOProtocolType.Snmp,
                    OSType.Scalance,
                    DeviceFamily.ScalanceMsps | DeviceFamily.Vxworks200Compact | DeviceFamily.ScalanceVxWorks300400,
                    IOActionType.Get,
                    IOActionName.IMData,
                    IOConstants.GetIMDataInfo)
            };

        /// <summary>
        /// Returns every matching entry rather than one, because several entries can cover the same
        /// family flag. An empty list means the table has no route for that combination. The result
        /// is a new list, so adding or removing items in it does not change the table.
        /// </summary>
        public static IList<IOAction> GetIOActions(OSType osType, DeviceFamily deviceFamily, IOActionType actionType,
            IOActionName actionName)
        {
            // Each bitwise test asks whether the entry holds every bit of the query, not the
            // reverse. For example, a query of OSType.Scalance, DeviceFamily.MspsCompact, Set and
            // IpAddress passes the entry whose mask is ScalanceVxWorks300400 | MspsCompact, since
            // that mask holds the MspsCompact bit, and so yields SetIPv4DHCPClient_Vxworks3XX. A
            // query value with no bits set passes its test for every entry. A query that names two
            // families needs an entry holding both. OrderBy is stable, so entries with equal
            // priority keep their table order.
            return _IoActions.Where(x =>
                ((x.OSType & osType) == osType) && ((x.DeviceFamily & deviceFamily) == deviceFamily) &&
                x.ActionType.Equals(actionType) && x.ActionName.Equals(actionName)).OrderBy(x => x.Priority).ToList();
        }

        /// <summary>
        /// Maps an API action string back to the action type, name and OS stored in its entry;
        /// string.Equals compares ordinally, so the match is exact and case-sensitive.
        /// </summary>
        public static (IOActionType actionType, IOActionName actionName, OSType osType) GetIOActionInformation(
            string ioActionName)
        {
            // First throws InvalidOperationException when no entry carries the string, including
            // when null is passed. Every API string in the current table appears in only one
            // entry, so any match is unambiguous.
            var action = _IoActions.First(x => x.IOActionApiName.Equals(ioActionName));
            // OSType is returned as stored; every entry in the table sets a single OS value, never
            // a combined mask.
            return (action.ActionType, action.ActionName, action.OSType);
        }
    }
}

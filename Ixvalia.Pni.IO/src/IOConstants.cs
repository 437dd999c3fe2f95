/*
 * Holds the API action strings that IOActionsMeta pairs with an OS, device family, action type and
 * action name. The same strings are the IOActionApiName values that GetIOActionInformation matches
 * exactly when it maps a string back to an action. The constants are grouped by operation: general
 * device information, local users, device information, IP settings, factory reset, SNMP, DHCP and
 * IMData. Most operations have one string per OS or firmware line. Changing a value here changes
 * both what the table sends and which strings the reverse lookup accepts.
 */
namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Internal, so only code in this assembly can refer to these strings; IOActionsMeta builds its
    /// lookup table from them.
    /// </summary>
    internal class IOConstants
    {
        /// <summary>
        /// The suffixes do not follow one pattern per OS. The OSType.ROS getter ends in _ROS but
        /// its setter ends in _3, and the ROX2 setter ends in _2. Always refer to a value through
        /// its constant, never by rebuilding the string from a pattern.
        /// </summary>
        public const string SetGeneralInformationAll = "SetGeneralDeviceInformation_1";
        public const string GetGeneralInformationAll = "GetGeneralDeviceInformation_1";
        public const string GetGeneralInformationROS = "GetGeneralDeviceInformation_ROS";
        public const string SetGeneralInformationROS = "SetGeneralDeviceInformation_3";
        public const string GetGeneralInformationROX2 = "GetGeneralDeviceInformation_ROX2";
        public const string SetGeneralInformationROX2 = "SetGeneralDeviceInformation_2";
        public const string SetLocalUserMSPS = "SetLocalUser_MSPS";
        public const string SetLocaluserVxworks2XX = "SetLocaluser_Vxworks_2XX";
        public const string SetLocaluserVxworks3XX = "SetLocaluser_Vxworks_3XX";
        public const string SetLocalUserROX2 = "SetLocalUser_ROX2";
        public const string SetLocalUserROS = "SetLocalUser_ROS";

        // Api Actions
        // Get Device Information
        public const string GetDeviceInformationROX2 = "GetIfROX2Device";

        public const string GetDeviceInformationROS = "GetDeviceInformation_ROS";
        /// <summary>
        /// The IOActionsMeta entry for this string uses IOProtocolType.Snmp, while the ROS device
        /// information entry uses Ssh and the ROX2 entry uses NetConf.
        /// </summary>
        public const string GetDeviceInformationScalance = "GetScalanceScanInfo";

        // Set IP Configuration
        public const string SetIpAddressROX2 = "SetIPConfiguration_ROX2";

        // Reset To Factory
        public const string ResetToFactoryROX2 = "RestoreFactoryDefault_ROX2";

        public const string ResetToFactoryROS = "RestoreFactoryDefault_ROS";
        public const string ResetToFactoryScalance = "RestoreFactoryDefault_Scalance";

        #region Snmp Server

        // For MSPS
        public const string GetSnmpServerMSPS = "GetSnmpServer_1";

        public const string SetSnmpServerMSPS = "SetSnmpServer_1";
        public const string GetSnmpInformationMSPS = "GetSnmpInformation_MSPS";
        public const string SetSnmpV1V2cReadCommunityMSPS = "SetSnmpV1V2cReadCommunity_1";
        public const string SetSnmpV1V2cWriteCommunityMSPS = "SetSnmpV1V2cWriteCommunity_1";
        public const string SetSnmpV3UserMSPS = "SetSnmpV3User_1";
        public const string SnmpReadWritePermissionMSPS = "SetReadWritePermission_1";

        // For VxWorks 2xx
        public const string SetSnmpServerVxWorks200 = "SetSnmpServer_Vxworks_2XX";
        public const string GetSnmpInformationVxWorks200 = "GetSnmpInformation_Vxworks_2XX";
        /// <summary>
        /// This read constant and SetSnmpV1V2cWriteCommunityVxWorks200 hold the same string, and so
        /// do the two VxWorks300 constants below. A reverse lookup by string therefore cannot tell
        /// read from write. IOActionsMeta registers only the write constants for these two lines.
        /// </summary>
        public const string SetSnmpV1V2cReadCommunityVxWorks200 = "SetSnmpServer_ReadWriteCommunity_Vxworks_2XX";
        public const string SetSnmpV1V2cWriteCommunityVxWorks200 = "SetSnmpServer_ReadWriteCommunity_Vxworks_2XX";
        public const string SetSnmpV3UserVxWorks200 = "SetSnmpServer_V3_Vxworks_2XX";
        public const string SnmpReadWritePermissionVxWorks200 = "SetReadWritePermission_Vxwroks_2XX";

        // For VxWorks 3xx
        public const string SetSnmpServerVxWorks300 = "SetSnmpServer_Vxworks_3XX";
        public const string GetSnmpInformationVxWorks300 = "GetSnmpInformation_Vxworks_3XX";
        public const string SetSnmpV1V2cReadCommunityVxWorks300 = "SetSnmpServer_ReadWriteCommunity_Vxworks_3XX";
        public const string SetSnmpV1V2cWriteCommunityVxWorks300 = "SetSnmpServer_ReadWriteCommunity_Vxworks_3XX";
        public const string SetSnmpV3UserVxWorks300 = "SetSnmpServer_V3_Vxworks_3XX";
        public const string SnmpReadWritePermissionVxWorks300 = "SetReadWritePermission_Vxwroks_3XX";

        // For ROS
        public const string SetSnmpV1V2cReadCommunityRos = "SetSnmpV1V2cReadCommunity_3";

        public const string SetSnmpV1V2cWriteCommunityRos = "SetSnmpV1V2cWriteCommunity_3";
        public const string SetSnmpV3UserRos = "SetSnmpV3User_3";

        #endregion

        #region DHCP

        // Set IP Address
        public const string SetIpAddressROS = "SetIPv4DHCPClient_ROS";

        // Get Dhcp Client Mode
        public const string GetDHCPClientModeROS = "GetDHCPClientMode_ROS";

        // Set Dhcp Client Mode
        public const string SetDHCPClientModeROS = "SetDHCPClient_ROS";
        public const string SetDHCPClientModeROX2 = "SetDHCPClientMode_ROX2";
        public const string SetIPv4Msps = "SetIPv4DHCPClient_MSPS";
        public const string SetIPv4Vxworks200 = "SetIPv4DHCPClient_Vxworks2XX";
        public const string SetIPv4Vxworks300 = "SetIPv4DHCPClient_Vxworks3XX";
        public const string SetDHCPClientMsps = "SetEnableDHCP_MSPS";
        public const string SetDHCPClientVxworks200 = "SetEnableDHCP_Vxworks_2XX";
        public const string SetDHCPClientVxworks300 = "SetEnableDHCP_Vxworks_3XX";

        #endregion

        #region IMData

        /// <summary>
        /// Has no OS suffix. One IOActionsMeta entry, whose family mask combines ScalanceMsps,
        /// Vxworks200Compact and ScalanceVxWorks300400, uses this single string.
        /// </summary>
        public const string GetIMDataInfo = "GetIMDataInfo";

        #endregion
    }
}

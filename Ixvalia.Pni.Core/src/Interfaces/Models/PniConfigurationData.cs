/*
 * Converts a scanned device into a configuration snapshot split into IP, system, profinet,
 * credentials and SNMP sections. Load builds and returns a fresh instance rather than filling the
 * one it is called on, then hands that instance to one helper per section. Each helper writes only
 * its own property, so their order doesn't matter. Address values become strings through their
 * ToString.
 */
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniConfigurationData : BaseModel
    {
        public string DeviceScanProtocol { get; set; }

        public string DeviceOsType { get; set; }

        public string MacAddress { get; set; }

        public DeviceIpConfiguration IpConfigurationData { get; set; }

        public DeviceSystemConfiguration SystemConfgurationData { get; set; }

        public DeviceProfinetConfiguration ProfinetConfigurationData { get; set; }

        public DeviceCredentialsConfiguration DeviceCredentialsData { get; set; }

        public SnmpData SnmpData { get; set; }

        /// <summary>
        /// configurationData and its MacAddress must be non-null, because both are dereferenced
        /// here before any helper runs. On this path, the helpers' null-conditional reads of
        /// configurationData therefore never meet null.
        /// </summary>
        public PniConfigurationData Load(DeviceScanData configurationData)
        {
            PniConfigurationData pniConfigurationData = new PniConfigurationData
            {
                DeviceScanProtocol = configurationData.ScanProtocol,
                MacAddress = configurationData.MacAddress.ToString()
            };
            LoadIpConfiguration(configurationData, pniConfigurationData);
            LoadSystemConfiguration(configurationData, pniConfigurationData);
            LoadProfinetConfiguration(configurationData, pniConfigurationData);
            LoadDeviceCredentialsConfiguration(configurationData, pniConfigurationData);
            LoadDeviceSnmpConfiguration(configurationData, pniConfigurationData);
            return pniConfigurationData;
        }

        /// <summary>
        /// Null addresses become null strings through ?. and the DHCP flag, client ID and selected
        /// option are copied as they are.
        /// </summary>
        static void LoadIpConfiguration(DeviceScanData configurationData, PniConfigurationData pniConfigurationData)
        {
            pniConfigurationData.IpConfigurationData = new DeviceIpConfiguration
            {
                IpAddress = configurationData.IpAddress?.ToString(),
                SubnetMask = configurationData.SubnetMask?.ToString(),
                Gateway = configurationData.Gateway?.ToString(),
                UseRouter = configurationData.UseRouter,
                IsDhcpEnabled = configurationData.IsDhcpEnabled,
                ClientId = configurationData.ClientId,
                DhcpSelectedOption = configurationData.DhcpSelectedOption
            };
        }

        void LoadSystemConfiguration(DeviceScanData configurationData, PniConfigurationData pniConfigurationData)
        {
            pniConfigurationData.SystemConfgurationData = new DeviceSystemConfiguration
            {
                DeviceName = configurationData?.DeviceName,
                DeviceContact = configurationData?.DeviceContact,
                DeviceLocation = configurationData?.DeviceLocation
            };
        }

        /// <summary>
        /// A null ImDataParameters leaves the four IM fields null. When it is present, each member
        /// read here must be non-null, since Value is read without a null check.
        /// </summary>
        void LoadProfinetConfiguration(DeviceScanData configurationData, PniConfigurationData pniConfigurationData)
        {
            pniConfigurationData.ProfinetConfigurationData = new DeviceProfinetConfiguration
            {
                NameOfStation = configurationData?.NameOfStation,
                PlantDesignation = configurationData?.ImDataParameters?.PlantDesignation.Value,
                LocationIdentifier = configurationData?.ImDataParameters?.LocationIdentifier.Value,
                InstallationDate = configurationData?.ImDataParameters?.InstallationDate.Value,
                AdditionalInformation = configurationData?.ImDataParameters?.AdditionalInfo.Value
            };
        }

        void LoadDeviceCredentialsConfiguration(DeviceScanData configurationData, PniConfigurationData pniConfigurationData)
        {
            pniConfigurationData.DeviceCredentialsData = new DeviceCredentialsConfiguration
            {
                UserName = configurationData?.UserName,
                Password = configurationData?.Password,
                OldPassword = configurationData?.OldPassword,
                Role = configurationData?.Role
            };
        }

        /// <summary>
        /// Shares the scan's SnmpData instance rather than copying it, so later edits through
        /// either object are seen by both.
        /// </summary>
        void LoadDeviceSnmpConfiguration(DeviceScanData configurationData, PniConfigurationData pniConfigurationData)
        {
            pniConfigurationData.SnmpData = configurationData.SnmpData;
        }
    }
}

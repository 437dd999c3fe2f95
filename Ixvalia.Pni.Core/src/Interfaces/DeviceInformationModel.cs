/*
 * Information record for one discovered device. MAC, IP, type and id are fixed at construction,
 * while the fetch state, family and sub-family can still be set.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceInformationModel : BaseModel
    {
        #region Constructor

        /// <summary>
        /// Starts in fetch state None with sub-family Any and an empty capability list; the list
        /// reference is read-only, but its contents can change.
        /// </summary>
        public DeviceInformationModel(string macAddress, string ipAddress, string deviceType, string deviceId,
            DeviceFamily family)
        {
            MacAddress = macAddress;
            IpAddress = ipAddress;
            Capabilities = new List<DeviceCapability>();
            DeviceType = deviceType;
            State = DeviceInformationFetchState.None;
            DeviceId = deviceId;
            Family = family;
            SubFamily = DeviceSubFamily.Any;
        }

        #endregion

        #region Public Properties

        public DeviceInformationFetchState State { get; set; }

        public string MacAddress { get; }

        public string IpAddress { get; }

        public string DeviceType { get; }

        public string DeviceId { get; }

        public DeviceFamily Family { get; set; }

        public DeviceSubFamily SubFamily { get; set; }

        public IList<DeviceCapability> Capabilities { get; }

        #endregion
    }
}

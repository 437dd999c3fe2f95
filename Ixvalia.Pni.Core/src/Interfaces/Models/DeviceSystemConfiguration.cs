/*
 * Plain data holder for a device's name, contact and location strings.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class DeviceSystemConfiguration
    {
        #region Public Fields

        public string DeviceName { get; set; }

        public string DeviceContact { get; set; }

        public string DeviceLocation { get; set; }

        #endregion
    }
}

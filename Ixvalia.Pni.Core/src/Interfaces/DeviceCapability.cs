/*
 * Capability entry with no data, used as the element type of DeviceInformationModel.Capabilities.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceCapability
    {
        #region Constructor
        public DeviceCapability()
        {
            
        }
        #endregion
    }
}

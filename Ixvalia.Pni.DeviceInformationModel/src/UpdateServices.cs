/*
 * Carries a device information model service reference as a BaseMessage, so it can be passed
 * wherever messages go. It holds nothing else.
 */
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class UpdateServices : BaseMessage
    {
        public UpdateServices(IDeviceInformationModelService deviceInformationModelService)
        {
            DeviceInformationModelService = deviceInformationModelService;
        }

        public IDeviceInformationModelService DeviceInformationModelService { get; }
    }
}

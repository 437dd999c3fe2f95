/*
 * Works with DeviceInformationModel records looked up by MAC address. It starts background family
 * detection for a device, updates a family either by MAC or by device type and ID, and adds
 * records, optionally replacing an existing one.
 */
using Ixvalia.Pni.Core.Interfaces;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IDeviceInformationModelService
    {
        void FetchScalenceDeviceFamilyInBackGround(IDevice device);

        void FetchDeviceFamilyInBackGround(IDevice device, DeviceOperationName operationName);

        void UpdateDeviceInformationFamilyMeta(string deviceType, string deviceId, DeviceFamily deviceFamily);

        void UpdateDeviceFamily(string macAddress, DeviceFamily deviceFamily);

        DeviceInformationModel AddDeviceInformation(DeviceInformationModel deviceInformation,
            bool overRideExisting = false);

        DeviceInformationModel GetDeviceInformation(string macAddress);
    }
}

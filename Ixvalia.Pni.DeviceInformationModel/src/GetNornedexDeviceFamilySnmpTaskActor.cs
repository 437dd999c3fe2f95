using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.DeviceInformationModel
{
    /// <summary>
    /// Task actor that runs the Nornedex family query for one device.
    /// </summary>
    public class GetNornedexDeviceFamilySnmpTaskActor : DeviceIOOperationTaskActor
    {
        public const string IOActionName = "GetNorneDexDeviceFamily";

        public GetNornedexDeviceFamilySnmpTaskActor(DeviceOperation operation) : base("GetNorneDexDeviceFamily",operation)
        {
        }

        protected override IOActionData GetIoActionData()
        {
            // The request carries NotInitialized; the device answer fills in the real family.
            return new DeviceFamilyIOOperationData(DeviceFamily.None);
        }
    }
}

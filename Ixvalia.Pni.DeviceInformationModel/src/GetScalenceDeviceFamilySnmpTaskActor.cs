/*
 * Task actor that issues the Scalance family query with no family preset. The background job actor
 * recognises its results by comparing ActionName with IOActionName, which equals the name given to
 * the base constructor.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.DeviceInformationModel
{
    public class GetScalenceDeviceFamilySnmpTaskActor : DeviceIOOperationTaskActor
    {
        public const string IOActionName = "GetScalanceDeviceFamily";

        public GetScalenceDeviceFamilySnmpTaskActor(DeviceOperation operation): base("GetScalanceDeviceFamily",operation)
        {
        }

        protected override IOActionData GetIoActionData()
        {
            return new DeviceFamilyIOOperationData(DeviceFamily.None);
        }
    }
}

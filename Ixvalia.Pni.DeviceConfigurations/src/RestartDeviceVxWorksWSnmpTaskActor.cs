/*
 * Restart task passing SetDeviceRestart and family ScalanceVxWorksW to RestartDeviceTaskActor; the
 * MspsW restart operation also adds it as its fallback task.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorksWSnmpTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetDeviceRestart";
        public const string DeviceFamily = "ScalanceVxWorksW";

        public RestartDeviceVxWorksWSnmpTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        { }
    }
}

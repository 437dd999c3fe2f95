/*
 * Restart task passing SetDeviceRestart and family ScalanceVxWorks300400 to
 * RestartDeviceTaskActor; the Msps restart operation also adds it as its fallback task.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorks300400SnmpTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetDeviceRestart";
        public const string DeviceFamily = "ScalanceVxWorks300400";

        public RestartDeviceVxWorks300400SnmpTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {}

    }
}

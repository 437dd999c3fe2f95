/*
 * Restart task that only hands the IO action SetDeviceRestart and family ScalanceMsps to
 * RestartDeviceTaskActor, from which all other behavior is inherited.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceMspsSnmpTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetDeviceRestart";
        public const string DeviceFamily = "ScalanceMsps";

        public RestartDeviceMspsSnmpTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {}
    }
}

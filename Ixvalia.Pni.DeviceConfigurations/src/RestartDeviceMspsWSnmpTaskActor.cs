/*
 * Restart task that only hands the IO action SetDeviceRestart and family ScalanceMspsW to
 * RestartDeviceTaskActor, from which all other behavior is inherited.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceMspsWSnmpTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetDeviceRestart";
        public const string DeviceFamily = "ScalanceMspsW";

        public RestartDeviceMspsWSnmpTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {}
    }
}

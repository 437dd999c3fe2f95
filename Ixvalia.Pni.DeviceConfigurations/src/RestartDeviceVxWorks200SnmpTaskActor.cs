/*
 * Restart task whose only code hands the IO action SetDeviceRestart and family ScalanceVxWorks200
 * to RestartDeviceTaskActor; everything else is inherited.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceVxWorks200SnmpTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetDeviceRestart";
        public const string DeviceFamily = "ScalanceVxWorks200";

        public RestartDeviceVxWorks200SnmpTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        { }
    }
}

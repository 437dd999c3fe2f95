/*
 * Restart task whose only code hands the IO action SetFirmwareActivation_6 and family Any to
 * RestartDeviceTaskActor; everything else is inherited.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceRosSshTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetFirmwareActivation_6";
        public const string DeviceFamily = "Any";

        public RestartDeviceRosSshTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {}            

    }
}

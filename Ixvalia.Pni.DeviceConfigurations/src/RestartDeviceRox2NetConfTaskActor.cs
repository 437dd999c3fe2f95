/*
 * Restart task whose only code hands the IO action SetFirmwareActivation_5 and family Any to
 * RestartDeviceTaskActor; everything else is inherited.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceRox2NetConfTaskActor : RestartDeviceTaskActor
    {

        public const string IoActionName = "SetFirmwareActivation_5";
        public const string DeviceFamily = "Any";

        public RestartDeviceRox2NetConfTaskActor(DeviceOperation operation) : base(operation, IoActionName, DeviceFamily)
        {}
    }
}

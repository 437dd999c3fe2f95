/*
 * Exposes a restart request's timeout, and for some device families the family name, as IO action
 * parameters. Only the timeout can be read back into the request.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;
using System.Collections.Generic;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class RestartDeviceIOOperationData : IOActionData
    {
        private readonly PniRestartDevice _RestartDeviceData;
        private readonly string _DeviceFamily;
        public const string ActivationTimeoutParameterName = "Activation timeout (s)";
        public const string DeviceFamilyParameterName = "Device Family";

        public RestartDeviceIOOperationData(PniRestartDevice restartDeviceData,string deviceFamily)
        {
            _RestartDeviceData = restartDeviceData;
            _DeviceFamily = deviceFamily;
        }

        public override IList<ActionParameterData> GetActionParameters()
        {
            var actionParams = new List<ActionParameterData>
            {
                GetActionParameter(ActivationTimeoutParameterName,_RestartDeviceData.RestartTimeout),
               
            };
             // The family parameter is left out when the family string equals the Scalance enum
             // name. For "Scalance" the list has one entry, and for any other family it has two.
             if(!_DeviceFamily.Equals(DeviceFamily.Scalance.ToString()))
            {
                actionParams.Add(GetActionParameter(DeviceFamilyParameterName, _DeviceFamily));
            }

            return actionParams;
        }

        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            // A null list leaves the request unchanged.
            if (actionParameters == null)
                return;

            foreach (var paramData in actionParameters)
            {
                switch (paramData.Name)
                {
                    case ActivationTimeoutParameterName:
                        // Writes into the PniRestartDevice passed to the constructor, so the
                        // shared request object sees the new timeout.
                        _RestartDeviceData.RestartTimeout = paramData.Value;
                        break;
                    default:
                        continue;
                }
            }
        }
    }
}

/*
 * Task actor for the SetIPConfiguration_ROX2 IO action, labelled SetIpAddress through
 * TaskNameInternal, whose IO data wraps the operation's IP address configuration.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.DeviceInformationModel;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class SetIpAddressROX2NetConfOperationTaskActor : DeviceIOOperationTaskActor
    {
        public const string IoActionName = "SetIPConfiguration_ROX2";
        public const string TaskName = "SetIpAddress";
        public SetIpAddressROX2NetConfOperationTaskActor(DeviceOperation operation) : base(IoActionName, operation)
        {
            TaskNameInternal = TaskName;

        }

        protected override IOActionData GetIoActionData()
        {
            // The as cast yields null when _Operation.Data is not an IpAddressConfiguration, and
            // that null is passed on to IpAddressIOOperationData.
            return new IpAddressIOOperationData(_Operation.Data as IpAddressConfiguration);
        }
    }
}

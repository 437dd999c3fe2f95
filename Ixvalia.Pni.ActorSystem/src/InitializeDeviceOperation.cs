/*
 * Carries one DeviceOperation, assigned in the constructor and exposed read-only.
 */
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    public class InitializeDeviceOperation : BaseMessage
    {
        public DeviceOperation Operation { get; }
        public InitializeDeviceOperation(DeviceOperation operation)
        {
            Operation = operation;
        }
    }
}

using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message containing the <see cref="DeviceOperation"/> to be perfomed on <see cref="NetworkDevice"/>
    /// </summary>
    public class PerformOperations : BaseMessage
    {
        /// <summary>
        /// The list of operations is kept as given, without a copy.
        /// </summary>
        public IList<DeviceOperation> DeviceOperations { get; }
        public PerformOperations(IList<DeviceOperation> deviceOperationValue)
        {
            DeviceOperations = deviceOperationValue;
        }
    }
}

using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message containing the <see cref="IORequest"/> for a Get operation on a <see cref="DeviceOperation"/>
    /// </summary>
    public class PerformIOGetOperation : BaseMessage
    {
        /// <summary>
        /// Request for a Get operation.
        /// </summary>
        public IORequest Request { get; }
        public PerformIOGetOperation(IORequest request)
        {
            Request = request;
        }
    }
}

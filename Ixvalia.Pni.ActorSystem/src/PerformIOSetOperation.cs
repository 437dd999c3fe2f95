using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message containing the <see cref="IORequest"/> for a Set operation on a <see cref="DeviceOperation"/>
    /// </summary>
    public class PerformIOSetOperation : BaseMessage
    {
        /// <summary>
        /// Request for a Set operation.
        /// </summary>
        public IORequest Request { get; }
        public PerformIOSetOperation(IORequest request)
        {
            Request = request;
        }
    }
}

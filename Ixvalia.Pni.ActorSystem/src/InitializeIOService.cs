using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message requesting the initialization of the IO service used by <see cref="DeviceOperationActor"/> and its children
    /// </summary>
    public class InitializeIOService : BaseMessage
    {
        public InitializeIOService()
        {

        }
    }
}

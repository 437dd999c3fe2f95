using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Generic client message without any return path or identification where it was generated.
    /// </summary>
    public class ClientMessage : BaseMessage
    {
        /// <summary>
        /// Carries model data only, with no sender or reply identifier.
        /// </summary>
        public BaseModel Data { get; }

        public ClientMessage(BaseModel transferData)
        {
            Data = transferData;
        }
    }
}

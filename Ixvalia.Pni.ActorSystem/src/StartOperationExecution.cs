/*
 * Message with no payload, so the receiver acts on its type alone.
 */
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    public class StartOperationExecution : BaseMessage
    {
        public StartOperationExecution()
        {

        }
    }
}

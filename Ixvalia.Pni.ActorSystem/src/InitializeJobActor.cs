using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message requesting the job actor to do initialization.
    /// </summary>
    public class InitializeJobActor : BaseMessage
    {
        public InitializeJobActor()
        {

        }
    }
}

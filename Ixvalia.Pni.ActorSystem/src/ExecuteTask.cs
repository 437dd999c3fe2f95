using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Message requesting the task actor to execute the task.
    /// </summary>
    internal class ExecuteTask : BaseMessage
    {
        public ExecuteTask()
        {

        }
    }
}

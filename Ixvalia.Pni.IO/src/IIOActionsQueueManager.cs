using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Queues actions by name and returns them in batches.
    /// </summary>
    public interface IIOActionsQueueManager
    {
        /// <summary>
        /// Adds the actions to queue
        /// </summary>
        /// <param name="ioActions"></param>
        void AddActionsToQueue(IList<(IOActionName, IIOActionData)> ioActions);

        /// <summary>
        /// gets the next actions to execute.
        /// </summary>
        /// <returns></returns>
        IList<(IOActionName, IIOActionData)> GetNextActionsToExecute();
    }
}

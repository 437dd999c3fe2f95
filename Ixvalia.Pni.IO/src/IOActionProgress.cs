namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// This Class defines the progress of each IOactionType being executed
    /// </summary>
    public class IOActionProgress
    {
        /// <summary>
        /// Instantiate IOActionProgress class 
        /// </summary>
        /// <param name="intialActionState">Initial State of the Progress</param>
        /// <param name="actionType">Type of the IOaction</param>
        public IOActionProgress(IOActionType actionType, IOActionName actionName, IList<IOAction> availableIoActions, IOActionState intialActionState, IIOActionData actionDataToPersist = null, int currentIoActionIndex = default)
        {
            // Every argument is stored as given, so the caller keeps ownership of the action list
            // and a null list is accepted here but fails later in GetCurrentAction.
            ActionType = actionType;
            ActionName = actionName;
            State = intialActionState;
            AvailableIOActions = availableIoActions;
            ActionData = actionDataToPersist;
            CurrentIOActionIndex = currentIoActionIndex;
        }

        /// <summary>
        /// State is Pending if the action is yet to be queued and invoked.
        /// State is Executing if the action is queued and yet to invoke commands.
        /// State is Cancelled if the action is cancelled during execution.
        /// State is Completed if the action has completed execution successfully.
        /// State is Failed if the action fails during execution.
        /// </summary>
        public IOActionState State { get; set; }

        /// <summary>
        /// IOActionType of the IOaction
        /// </summary>
        public IOActionType ActionType { get; set; }

        public IOActionName ActionName { get; set; }

        public IList<IOAction> AvailableIOActions { get; set; }

        public IIOActionData ActionData { get; set; }

        public int CurrentIOActionIndex { get; set; }

        /// <summary>
        /// Returns the action at CurrentIOActionIndex, or null once the index has moved past the
        /// end of the list, which marks that no action is left to run.
        /// </summary>
        public IOAction GetCurrentAction()
        {
            // A negative index passes this check and makes the indexer throw, so the index must
            // stay at zero or above.
            if (AvailableIOActions.Count > CurrentIOActionIndex)
            {
                return AvailableIOActions[CurrentIOActionIndex];
            }

            return null;
        }
    }
}

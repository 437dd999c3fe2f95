namespace Ixvalia.Pni.IO;

/// <inheritdoc/>
public class IOActionsQueueManager: IIOActionsQueueManager
{
    #region Private Field

    /// <summary>
    /// Contains specific IO actions which has sequence
    /// </summary>
    private readonly Queue<(IOActionName, IIOActionData)> _InitialActionsQueue;

    /// <summary>
    /// Contains specific IO actions which has sequence
    /// </summary>
    private readonly Queue<(IOActionName, IIOActionData)> _EndActionsQueue;

    /// <summary>
    /// Contains specific IO actions which has sequence
    /// </summary>
    private IList<(IOActionName, IIOActionData)> _ParallelActions;

    #endregion Private Field

    #region Ctor

    /// <summary>
    /// Initialize class IOActionsQueueManager
    /// </summary>
    public IOActionsQueueManager()
    {
        _InitialActionsQueue = new Queue<(IOActionName, IIOActionData)>();
        _EndActionsQueue = new Queue<(IOActionName, IIOActionData)>();
        _ParallelActions = new List<(IOActionName, IIOActionData)>();
    }

    #endregion Ctor

    #region Public Methods/Properties

    /// <inheritdoc/>
    public void AddActionsToQueue(IList<(IOActionName, IIOActionData)> ioActions)
    {
        // Initial actions must be taken out first, then end actions, because each call removes its
        // matches from ioActions; whatever is left becomes the parallel set.
        AddActionToPriorityQueue(ioActions, IOActionsMeta.InitialActionsSequencePriority, _InitialActionsQueue);
        AddActionToPriorityQueue(ioActions, IOActionsMeta.EndActionsSequencePriority, _EndActionsQueue);
        // This replaces any parallel actions that were not yet handed out, while the initial and
        // end queues keep adding to earlier entries.
        _ParallelActions = ioActions.ToList();
    }

    /// <inheritdoc/>
    public IList<(IOActionName, IIOActionData)> GetNextActionsToExecute()
    {
        // Order of delivery is one initial action per call, then all parallel actions in one
        // batch, then one end action per call; null means nothing is left.
        if (_InitialActionsQueue.Count > 0)
        {
            return new List<(IOActionName, IIOActionData)> {_InitialActionsQueue.Dequeue()};
        }

        if (_ParallelActions.Count > 0)
        {
            // A copy is returned so that clearing the stored list does not empty the list the
            // caller receives.
            var parallelActions = _ParallelActions.Select(x => x).ToList();
            _ParallelActions.Clear();
            return parallelActions;
        }

        if (_EndActionsQueue.Count > 0)
        {
            return new List<(IOActionName, IIOActionData)> {_EndActionsQueue.Dequeue()};
        }

        return null;
    }
    #endregion Public Methods/Properties

    #region Private Methods

    /// <summary>
    /// Add the <see cref="IOActionName"/> to defined <see cref="Queue{(IOActionName, IIOActionData)}"/> based on its type or defined sequence order
    /// </summary>
    /// <param name="ioActions">List of <see cref="IOActionName"/> to be added to <see cref="IOActionsManager"/></param>
    /// <param name="priorityOrder">Defined sequence order</param>
    /// <param name="actionsQueue">The defined <see cref="IOAction"/> Queue corresponding to types e.g. for <see cref="_InitialActionsQueue"/> sequence container and respective actions will be of type <see cref="IOActionType.Initial"/></param>
    private static void AddActionToPriorityQueue(IList<(IOActionName, IIOActionData)> ioActions, IList<IOActionName> priorityOrder, Queue<(IOActionName, IIOActionData)> actionsQueue)
    {
        // The queue order follows priorityOrder, not the order of ioActions. Only the first match
        // per name is taken, so a duplicate name stays in the list and runs as a parallel action.
        foreach (var actionPrority in priorityOrder)
        {
            var ioAction = ioActions.Where(x => x.Item1.Equals(actionPrority)).ToList();
            if (ioAction.Count > 0)
            {
                actionsQueue.Enqueue(ioAction[0]);
                // This changes the caller's list, so the caller's ioActions is left holding only
                // the parallel actions.
                ioActions.Remove(ioAction[0]);
            }
        }
    }

    #endregion Private Methods
}

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Defines whether the undelying devices in a batch should execute till the first instance failure or till the last failure 
    /// </summary>
    public enum TaskExecutionStrategy
    {
        /// <summary>
        /// Unknown action
        /// </summary>
        None,
        /// <summary>
        /// Stops executing of other devices after the first instance of failure. This is the default strategy.
        /// </summary>
        SuccessOnOne,
        /// <summary>
        /// Continues to the execute till the last instance 
        /// </summary>
        SuccessOnAll,
        NoInterrupt,
        OneMustPass = SuccessOnOne,
        OneMustFail = SuccessOnAll,
        // The operation actors' names; their tasks run one at a time, each after the previous failed
        Serial = SuccessOnOne,
        Sequential = SuccessOnOne,
        SequentialForwardTasksOnly = SuccessOnOne,
        RunSingle = SuccessOnOne,
        RunAll = SuccessOnOne,
        PerformAll = SuccessOnOne,
        Parallel = SuccessOnOne,
        Random = SuccessOnOne,
        TaskPerDevice = SuccessOnOne
    }
}

/*
 * Status codes reported during configuration runs, with seventeen base values numbered 0 to 16
 * followed by aliases.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     State of the Device Operations
    /// </summary>
    public enum ConfigStatusType
    {
        OperationsStarted,
        PCapOperationsStarted,
        IOOperationsStarted,
        OperationStarted,
        OperationRetrying,
        OperationStartedWithNonDefaultCredentials,
        OperationRetryingWithDefaultCredentials,
        OperationRetryingWithNonDefaultCredentials,
        OperationStatus,
        OperationSucess,
        OperationFailed,
        OperationCompleted,
        PCapDeviceOperationsCompleted,
        IODeviceOperationsCompleted,
        AllDevicesOperationsCompleted,
        RtlsOperationsStarted,
        SkippedOperation,
        /// <summary>
        /// Aliases reuse their target's number rather than continuing after 16. PendingProcess is
        /// 2, ProcessingConfiguration is 3, Completed and FinishedOperation are 11, and Failed and
        /// FailedOperation are 10. Equality tests can't tell an alias from its target.
        /// </summary>
        PendingProcess = IOOperationsStarted,
        ProcessingConfiguration = OperationStarted,
        RetryWithDefaultCredentials = OperationRetryingWithDefaultCredentials,
        RetryWithOtherPriority = OperationRetrying,
        Completed = OperationCompleted,
        Failed = OperationFailed,
        FinishedOperation = OperationCompleted,
        FailedOperation = OperationFailed
    }
}

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Failure is 0, so a default or uninitialised value reads as a failure, not a success.
    /// </summary>
    public enum NetworkActionStatus
    {
        /// <summary>
        /// Operation  failed 
        /// </summary>
        Failure,
        /// <summary>
        /// operation success
        /// </summary>
        Success,
        Successful = Success,
        Succeeded = Success,
        Fail = Failure,
        Failed = Failure
    }
}

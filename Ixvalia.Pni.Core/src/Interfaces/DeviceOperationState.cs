namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     State of the Device Operations
    /// </summary>
    public enum DeviceOperationState
    {
        NotStarted,
        InProgress,
        Completed
    }
}

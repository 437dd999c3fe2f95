namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the operation status 
    /// </summary>
    public enum OperationStatus
    {
        /// <summary>
        /// default action applicable 
        /// </summary>
        Applicable,
        /// <summary>
        /// operation success
        /// </summary>
        Success,
        /// <summary>
        /// operation failure
        /// </summary>
        Failure,
        /// <summary>
        /// Skipped as the device does not support it
        /// </summary>
        Skipped,
        /// <summary>
        /// Not supported
        /// </summary>
        NotSupported,
        /// <summary>
        /// Not implemented
        /// </summary>
        NotImplemented,
        /// <summary>
        /// Scanned data is inconsistent for pushing the configurations 
        /// </summary>
        Inconsistent,
        /// <summary>
        /// Indicates that all configurations are skipped by the device 
        /// </summary>
        AllOperationsSkipped,
        Supported = Applicable,
        SelectOperationNotSupportedOnDevice = NotSupported,
        MoveOperationNotSupportedOnDevice = NotSupported

    }
}

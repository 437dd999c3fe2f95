namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Shows the flash operation status
    /// </summary>
    public enum FlashStatus
    {
        /// <summary>
        /// Indicates that the device has started to flash
        /// </summary>
        IsFlashing,
        /// <summary>
        /// Indicates that the device has stopped flashing
        /// </summary>
        StoppedFlashing,
        /// <summary>
        /// Indicates that flashing is not supported
        /// </summary>
        NotSupported
    }


}

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Type of processing 
    /// </summary>
    public enum RequestProcessingType
    {
        /// <summary>
        /// no processing type defined 
        /// </summary>
        None,
        /// <summary>
        /// continues in parallel 
        /// </summary>
        Normal,
        /// <summary>
        /// continue and wait
        /// </summary>
        ShouldPauseOnForeground,
        /// <summary>
        /// pause this thread and continue again 
        /// </summary>
        PauseBackGroundOpertions,
        Background = ShouldPauseOnForeground


    }
}

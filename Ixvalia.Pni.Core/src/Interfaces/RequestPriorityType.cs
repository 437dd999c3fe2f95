namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Priority of the requets
    /// </summary>
    public enum RequestPriorityType
    {
        /// <summary>
        /// No processing priority defined 
        /// </summary>
        None,
        /// <summary>
        /// ignored as it is not processed ont he front end
        /// </summary>
        Background,
        /// <summary>
        /// processed on the UI 
        /// </summary>
        Foreground,
        BackgroundRequest = Background,
        Low = Background,
        Normal = Foreground
    }
}

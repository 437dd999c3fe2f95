namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the mentions the types of profinet names 
    /// </summary>
    public enum SelectedProfinetNameIdentifer
    {
        /// <summary>
        /// No type is selected 
        /// </summary>
        None,
        /// <summary>
        /// Represents the sequence type 
        /// </summary>
        Sequence,
        /// <summary>
        /// Represents the  profinet name with IP last octet 
        /// </summary>
        IpLastOctet,
    }
}

namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represent the identifier of System Name
    /// </summary>
    public enum SelectedSystemNameIdentifier
    {
        /// <summary>
        /// None selected this is the default state 
        /// </summary>
        None,
        /// <summary>
        /// Sequence will be used as identifier
        /// </summary>
        Sequence,
        /// <summary>
        /// Last IP octet will be the Identifier
        /// </summary>
        IpLastOctet,
    }
}

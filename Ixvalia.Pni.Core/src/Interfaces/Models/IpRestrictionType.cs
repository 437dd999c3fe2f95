namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Represents the type of the ip restriction 
    /// </summary>
    public enum IpRestrictionType
    {
        /// <summary>
        /// No restrictions failed d
        /// </summary>
        None,
        /// <summary>
        /// Same ip as old
        /// </summary>
        SameAsOldIp,
        /// <summary>
        /// Exceeds broad casst address
        /// </summary>
        ExceedsBroadCastAddress
    }
}

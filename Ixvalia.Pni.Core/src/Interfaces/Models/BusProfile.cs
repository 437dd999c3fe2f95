namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Represents the Profibus Profile
    /// </summary>
    public enum BusProfile
    {
        /// <summary>
        /// DP Profile
        /// </summary>
        Dp,
        /// <summary>
        /// standard profile 
        /// </summary>
        Standard,
        /// <summary>
        /// Universal Dp Fms Profile
        /// </summary>
        UniversalDpFms,
        /// <summary>
        /// User defined profile
        /// </summary>
        UserDefined
    }
}

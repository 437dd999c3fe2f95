namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Represents the differnent type of priority 
    /// </summary>
    public enum RequestPriorityValue
    {
        /// <summary>
        /// No processing priority defined 
        /// </summary>
        None,
        /// <summary>
        /// lowest pri0rity
        /// </summary>
        Lowest,
        /// <summary>
        /// lower priority
        /// </summary>
        Lower,
        /// <summary>
        /// The numbers rise with priority from None = 0 up to Extreme = 11. Comparisons between
        /// values depend on this order, so any new level must go in its ranked position.
        /// </summary>
        Low,
        MeduimLow,
        Medium,
        MediumHigh,
        High,
        Higher,
        Highest,
        /// <summary>
        /// other errors can't happen above this priority
        /// </summary>
        Extreme
    }
}

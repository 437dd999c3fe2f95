namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Specifies the possible IO action states.
    /// </summary>
    public enum IOActionState
    {
        /// <summary>
        /// Explicit zero start fixes the numbering; the following members take one and two.
        /// </summary>
        ExecuteWithDefaultCredentials=0,
        ExecuteWithNonDefaultCredentials,
        Completed,
    }
}

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Defines the kind of a job
    /// </summary>
    public enum JobType
    {
        /// <summary>
        /// Members have no explicit values, so each one's number is its position. Add new kinds at
        /// the end if the numbers are stored or sent.
        /// </summary>
        ExecuteOnce,
        BackGround,
        ReOccurring,
        Batch
    }
}

namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Names the trace log file and its place, and keeps the hash and salt used to check it.
    /// </summary>
    public class ApplicationSecurityModel
    {
        /// <summary>
        ///     FileName is the Application TraceBack Log file
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        ///     Location is the path where the TraceBack Log to be Stored
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        ///     Hash contains TraceBack hashcode
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        ///     Salt used for the TraceBack hashcode
        /// </summary>
        public string Salt { get; set; }
    }
}

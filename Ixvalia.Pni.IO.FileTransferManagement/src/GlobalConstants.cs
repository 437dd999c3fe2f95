namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Constants shared by the file transfer actors.
    /// </summary>
    internal static class GlobalConstants
    {
        /// <summary>
        /// Separates a file name from what follows it in a file entry, as in "a.cfg:x".
        /// </summary>
        public const char ColonSeperator = ':';
    }
}

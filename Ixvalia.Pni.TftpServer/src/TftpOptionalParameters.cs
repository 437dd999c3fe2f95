namespace Ixvalia.Pni.TftpServer
{
    // In the received packet the optional parameters are added after the filename and mode string, each terminated with a 0.
    // This class holds the option names that can appear there.
    public static class TftpOptionalParameters
    {
        /// <summary>
        /// These are the standard TFTP option names for block size, timeout and transfer size.
        /// </summary>
        public const string BlockSize = "blksize";
        public const string Timeout = "timeout";
        public const string TransferSize = "tsize";
    }
}

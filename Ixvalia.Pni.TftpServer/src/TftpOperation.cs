namespace Ixvalia.Pni.TftpServer
{
    // The TftpOperation is to identify the packet received and determine what to do with the received packet.
    public enum TftpOperation
    {
        /// <summary>
        /// The values match the TFTP opcodes and are cast to byte in frames.
        /// </summary>
        InvalidRequest = 0,
        Read = 1,
        Write = 2,
        Data = 3,
        Acknowledgement = 4,
        Error = 5,
        OptionAcknowledgement = 6
    }
}

namespace Ixvalia.Pni.TftpServer
{
    // The TftpErrorCode is used to send the corresponding error code in file transfers.
    // NotDefined is used for errors that have no specific code; the error message describes them.
    public enum TftpErrorCode
    {
        /// <summary>
        /// The values match the TFTP error codes, with 8 meaning option negotiation failed.
        /// </summary>
        NotDefined = 0,
        FileNotFound = 1,
        NotAccessible = 2,
        StorageFull = 3,
        InvalidOperation = 4,
        UnknownTransferId = 5,
        FileAlreadyExists = 6,
        UnknownUser = 7,
        NegotiationFailed = 8
    }
}

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Outcome codes for a file transfer. FileTransferResult shows the member name as error text,
    /// so renaming a member changes what users see.
    /// </summary>
    public enum FileTransferStatus
    {
        /// <summary>
        /// Default value, meaning no outcome has been set yet.
        /// </summary>
        None,

        /// <summary>
        /// The device type does not support the requested transfer.
        /// </summary>
        InvalidDeviceType,

        /// <summary>
        /// Set when file trasfer is success
        /// </summary>
        Success,

        /// <summary>
        /// Set when destination folder not found
        /// </summary>
        DirectoryNotFound,

        /// <summary>
        /// Network Error
        /// </summary>
        NetworkError,

        /// <summary>
        /// Device Error
        /// </summary>
        DeviceError,

        /// <summary>
        /// Set when file transfer is failed
        /// </summary>
        Failed,

        /// <summary>
        /// Set when SNMP credentials are wrong
        /// </summary>
        InvalidCredentials,

        /// <summary>
        /// Invalid input parameters
        /// </summary>
        InvalidInput,

        /// <summary>
        /// Password change is required
        /// </summary>
        ChangePassword,

        /// <summary>
        /// SSH transfer failures, described by their names.
        /// </summary>
        HostIsInvalidOrUsernameIsNull,

        SshSessionCouldNotBeEstablished,

        PermissionDenied,

        ConnectionToDeviceLost,

        FileIsNotMentioned,

        StreamIsNull,


        FileNotFoundOnDevice,

        FileNotFound,

        TftpServerError,

        PortUnavailable,

        AccessError,

        FileNameInvalid,

        FolderCannotBeAccessed,
        InvalidRequestData, OperationNotSupported, TftpServerPortUnavailable, StartTftpServerFailed, DestinationFolderDoesNotExist,
        FileTransferBadData, FileTransferFileNotFound, FileTransferNotSupported, FileTransferTFTPServerPortInUse, FileTransferTFTPServerStartError,
    }
}

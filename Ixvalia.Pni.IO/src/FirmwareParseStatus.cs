using System;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Outcome of parsing a firmware file. None is the default before parsing runs.
    /// </summary>
    public enum FirmwareParseStatus
    {
        None,
        /// <summary>
        /// Invalid File format or corrupted file
        /// </summary>
        FileReadFailed,

        /// <summary>
        /// File extension used is not supported.
        /// </summary>
        InvalidFileExtension,

        /// <summary>
        /// Input file is invalid
        /// </summary>
        FileIsInvalid,

        /// <summary>
        /// Unable To extract file from zip file
        /// </summary>
        UnableToExtract,

        /// <summary>
        /// Access to Directory denied.
        /// </summary>
        AccessToDirectoryDenied,

        /// <summary>
        /// Access to File denied.
        /// </summary>
        AccessToFileDenied,

        /// <summary>
        /// Provided file/Directory not found.
        /// </summary>
        FileOrDirectoryNotFound,

        /// <summary>
        /// Parsing is successful
        /// </summary>
        Success,

        /// <summary>
        /// Parsing Failure
        /// </summary>
        Failed,

        /// <summary>
        /// Device Type is invalid for selected firmware
        /// </summary>
        InvalidDeviceOs,

        /// <summary>
        /// Results reported by the parsers and the parsing service; the name is the text the client
        /// gets, so each is a distinct member.
        /// </summary>
        FileParseSuccess, Successful, ParsingDone, ParsingFailed, ErrorOccured, InvalidFile, InFileCorrupt, FirmwareFileInvalid,
        AccessDenied, AccessDeniedOrLocked, UnauthorizedAccess, InsufficientPrivileges, DataLoss, FileNotFound, InvalidPath,
        InvalidDeviceOS, Unsupported
    }
}

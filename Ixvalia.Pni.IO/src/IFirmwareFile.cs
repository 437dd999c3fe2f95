namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Contract for a parsed firmware file. HasError and FirmwareFileParseResult are set
    /// separately, so implementations should keep them consistent.
    /// </summary>
    public interface IFirmwareFile
    {
        /// <summary>
        /// Gets or sets file type.
        /// </summary>
        FirmwareFileType FirmwareFileType { get; set; }

        /// <summary>
        /// Gets or sets the firmware file data.
        /// </summary>
        IFirmwareFileData FirmwareFileData { get; set; }

        /// <summary>
        /// Gets or sets the firmware file path.
        /// </summary>
        string FirmwareFilePath { get; set; }

        /// <summary>
        /// Gets or sets whether error in firmware parsing.
        /// </summary>
        bool HasError { get; set; }

        /// <summary>
        /// Gets or sets the firmware file parse result.
        /// </summary>
        FirmwareParseStatus FirmwareFileParseResult { get; set; }
    }
}

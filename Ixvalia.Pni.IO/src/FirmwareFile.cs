namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Result of parsing one firmware file. It holds the detected type, the parsed data, the file
    /// path and the parse status.
    /// </summary>
    public class FirmwareFile : IFirmwareFile
    {
        /// <summary>
        /// Gets or sets file type.
        /// </summary>
        public FirmwareFileType FirmwareFileType { get; set; }

        /// <summary>
        /// Gets or sets the firmware file data.
        /// </summary>
        public IFirmwareFileData FirmwareFileData { get; set; }

        /// <summary>
        /// Gets or sets the firmware file path.
        /// </summary>
        public string FirmwareFilePath { get; set; }

        /// <summary>
        /// Gets or sets whether error in firmware parsing.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// Gets or sets the firmware file parse result.
        /// </summary>
        public FirmwareParseStatus FirmwareFileParseResult { get; set; }
    }
}

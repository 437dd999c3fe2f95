namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Fills the given firmware file during parsing. The ref parameter lets an implementation
    /// replace the instance.
    /// </summary>
    public interface IFirmwareFileParser
    {
        /// <summary>
        /// This method initiates the firmware parsing for each device
        /// </summary>
        /// <param name="fullFileName">FirmwareFile</param>
        /// <param name="firmwareFile">FirmwareFile</param>
        /// <returns>status of firmware parsing</returns>
        FirmwareParseStatus ParseFirmwareFile(string fullFileName, ref IFirmwareFile firmwareFile);
    }
}

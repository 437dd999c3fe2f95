using Ixvalia.Pni.Core.Interfaces;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Parses either one file or every firmware file in a folder, based on the path given.
    /// </summary>
    public interface IFirmwareParsingManagement
    {
        /// <summary>
        /// Parses the firmware files found in a folder or the given file.
        /// </summary>
        /// <param name="folderOrFilePath">Folder or file path.</param>
        /// <param name="operatingSystem">Device operating system.</param>
        /// <returns>The parsed firmware files.</returns>
        IList<IFirmwareFile> ParseFirmwareFiles(string folderOrFilePath, DeviceOperatingSystem operatingSystem = default);
    }
}

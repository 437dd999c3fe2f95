using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Request to parse one firmware file. RowId is passed back unchanged so the caller can match
    /// the result to its row.
    /// </summary>
    public class ParseFirmwareFileRequestData : BaseModel
    {
        /// <summary>
        /// Gets or sets the firmware file path.
        /// </summary>
        public string FirmwareFilePath { get; set; }

        /// <summary>
        /// Gets or sets the device operating system.
        /// </summary>
        public DeviceOperatingSystem DeviceOperatingSystem { get; set; }

        /// <summary>
        /// Gets or sets the row id.
        /// </summary>
        public int RowId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is ros version is greater.
        /// </summary>
        public bool IsRoxVersionGreater { get; set; }
        
    }
}

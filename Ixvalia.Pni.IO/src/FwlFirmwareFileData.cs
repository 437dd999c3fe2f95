using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Firmware data for the Fwl type. ArticleNumbers starts as an empty list, so parsers can add
    /// to it without a null check.
    /// </summary>
    public class FwlFirmwareFileData : IScalanceFirmwareFileData
    {
        public FwlFirmwareFileData()
        {
            ArticleNumbers = new List<string>();
        }
        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the article numbers.
        /// </summary>
        public List<string> ArticleNumbers { get; set; }
    }
}

using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Firmware data for the Sfw type, with the same fields as FwlFirmwareFileData.
    /// </summary>
    public class SfwFirmwareFileData : IScalanceFirmwareFileData
    {
        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the article numbers.
        /// </summary>
        public List<string> ArticleNumbers { get; set; }
        /// <summary>
        /// ArticleNumbers starts empty, so parsers can append without a null check.
        /// </summary>
        public SfwFirmwareFileData()
        {
           ArticleNumbers = new List<string>();
        }
        
    }
}

/*
 * Adds a firmware version string and a list of article numbers to the base firmware file data.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    public interface IScalanceFirmwareFileData:IFirmwareFileData
    {
        string FirmwareVersion { get; set; }
        List<string> ArticleNumbers { get; set; }
    }
}

/*
 * Firmware file data with header fields of fixed widths: 32-bit unsigned size, flags, description
 * and attachment size, and 16-bit unsigned attachment identifier and header CRC.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    public interface IRosFirmwareFileData:IFirmwareFileData
    {
        string HeaderId { get; set; }
        uint HeaderVersion { get; set; }
        uint FileSize { get; set; }
        uint FileFlags { get; set; }
        uint SoftwareDesc { get; set; }
        string PlatformName { get; set; }
        string FileName { get; set; }
        string FirmwareVersion { get; set; }
        string FileDate { get; set; }
        string FileTime { get; set; }
        string Copyright { get; set; }
        /// <summary>
        /// Holds a list of board identifiers rather than a single one.
        /// </summary>
        List<string> BoardIDs { get; set; }
        string Reserved { get; set; }
        uint AttachSize { get; set; }
        ushort AttachId { get; set; }
        ushort HeaderCrc { get; set; }
    }
}

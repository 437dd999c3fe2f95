using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Header fields read from a Ros firmware file. BoardIDs starts empty so parsers can append to
    /// it.
    /// </summary>
    public class RosFirmwareFileData : IRosFirmwareFileData
    {
        public RosFirmwareFileData()
        {
            BoardIDs = new List<string>();
        }
        /// <summary>
        /// Gets or sets the header id.
        /// </summary>
        public string HeaderId { get; set; }

        /// <summary>
        /// Gets or sets the header version.
        /// </summary>
        public uint HeaderVersion { get; set; }

        /// <summary>
        /// Gets or sets the file size.
        /// </summary>
        public uint FileSize { get; set; }

        /// <summary>
        /// Gets or sets the file flag.
        /// </summary>
        public uint FileFlags { get; set; }

        /// <summary>
        /// Gets or sets software description.
        /// </summary>
        public uint SoftwareDesc { get; set; }

        /// <summary>
        /// Gets or sets the platform name.
        /// </summary>
        public string PlatformName { get; set; }

        /// <summary>
        /// Gets or sets the file name.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the firmware version.
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Gets or sets the file date.
        /// </summary>
        public string FileDate { get; set; }

        /// <summary>
        /// Gets or sets the file time.
        /// </summary>
        public string FileTime { get; set; }

        /// <summary>
        /// Gets or sets the copyright.
        /// </summary>
        public string Copyright { get; set; }

        /// <summary>
        /// Gets or sets the board ids.
        /// </summary>
        public List<string> BoardIDs { get; set; }

        /// <summary>
        /// Gets or sets the reserved
        /// </summary>
        public string Reserved { get; set; }

        /// <summary>
        /// Gets or sets the attach size.
        /// </summary>
        public uint AttachSize { get; set; }

        /// <summary>
        /// Gets or sets the attach id.
        /// </summary>
        public ushort AttachId { get; set; }

        /// <summary>
        /// Gets or sets the header crc.
        /// </summary>
        public ushort HeaderCrc { get; set; }
    }
}

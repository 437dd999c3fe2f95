using System.Collections.Generic;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Export request listing the devices, the chosen columns and the output file.
    /// </summary>
    public class PniDeviceExportData : BaseModel
    {
        /// <summary>
        ///     Device Scan List to export
        /// </summary>
        public DeviceScanData[] ChangedDeviceList { get; set; }

        /// <summary>
        ///     Active Columns
        /// </summary>
        public Dictionary<string, string> ActiveColumns { get; set; }

        /// <summary>
        ///     CSv filepath
        /// </summary>
        public string FilePath { get; set; }
    }
}

using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Represents the data to be sent to NCT to fetch multiple device configurations with single scan request.
    /// </summary>
    public class PniBulkDeviceConfiguration : BaseModel
    {
        #region Public Properties

        /// <summary>
        /// Devices to configure, the operations to run and the data to apply to them.
        /// </summary>
        public DeviceScanData[] ChangedDeviceList { get; set; }

        public Operations OperationsList { get; set; }

        public DeviceScanData ChangedData { get; set; }

        public SelectedProfinetNameIdentifer SelectedProfinetNameIdentifer { get; set; }

        public int SeqeunceStartIdentifier { get; set; }

        public int ClientIdSequenceNo { get; set; }

        #endregion

    }
}

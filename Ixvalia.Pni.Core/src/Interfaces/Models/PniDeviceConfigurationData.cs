/*
 * Configuration request payload. It holds the changed devices, either as ChangedDeviceList or a
 * single ChangedData, plus the Operations to run. It also carries name selectors and sequence
 * numbers for profinet names, system names and client IDs.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniDeviceConfigurationData : BaseModel
    {
        public string ConfigurationIdentifier { get; set; }

        public DeviceScanData[] ChangedDeviceList { get; set; }

        public Operations OperationsList { get; set; }

        public DeviceScanData ChangedData { get; set; }

        public SelectedProfinetNameIdentifer SelectedProfinetNameIdentifer { get; set; }

        public int SeqeunceStartIdentifier { get; set; }

        public SelectedSystemNameIdentifier SelectedSystemNameIdentifer { get; set; }

        public int SystemNameSeqeunceStartIdentifier { get; set; }

        public int ClientIdSequenceNo { get; set; }
    }
}

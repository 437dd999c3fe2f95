/*
 * Scan status payload: a status string, the device identifier and a description.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class ScanActionStatusData : BaseModel
    {
        public string Status { get; set; }

        public string DeviceIdentifier { get; set; }

        public string Description { get; set; }
    }
}

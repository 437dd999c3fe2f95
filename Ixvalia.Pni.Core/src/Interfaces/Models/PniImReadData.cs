/*
 * Carries the list of scanned devices as DeviceScanData entries.
 */
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniImReadData : BaseModel
    {
        public DeviceScanData[] ScannedDeviceList { get; set; }
    }
}

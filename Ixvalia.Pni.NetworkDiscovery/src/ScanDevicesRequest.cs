/*
 * Declares scan criteria holding the selected interface, plus an empty scan-devices request type.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.NetworkDiscovery
{
   public class ScanCriteria : BaseModel
    {
        public PniScanInterface SelectedInterface { get; set; }
    }

public class ScanDevicesRequest : ApiBaseRequest
    {

    }
}

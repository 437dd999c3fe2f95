/*
 * Request model that carries the list of PniDevice entries.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class PniDeviceRequestData:BaseModel
    {
        public List<PniDevice> Devices { get; set; }
    }
}

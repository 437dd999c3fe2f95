/*
 * Associates a device's MAC address, held as a string, with a FlashStatus value.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniFlashLedStatus : BaseModel
    {
        public FlashStatus FlashStatus { get; set; }

        public string MacAddress { get; set; }
    }
}

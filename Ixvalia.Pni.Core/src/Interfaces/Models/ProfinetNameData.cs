/*
 * Pairs a station name with a ProfinetNameConversionStatus value.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class ProfinetNameData : BaseModel
    {
        public string StationName { get; set; }

        public ProfinetNameConversionStatus ConversionStatus { get; set; }
    }
}

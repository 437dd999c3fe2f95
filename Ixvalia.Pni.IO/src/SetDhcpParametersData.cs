/*
 * Maps one parameter named "Enable" to EnableDHCPMode through the reflection-based base class. The
 * Yes and No constants are provided for that value.
 */
namespace Ixvalia.Pni.IO
{
    public class SetDhcpParametersData : IOActionDataGeneric<SetDhcpParametersData>
    {
        public const string EnableDhcpMode = "Yes";

        public const string DisableDhcpMode = "No";
        private const string EnableDHCPParameterName = "Enable";

        public SetDhcpParametersData()
        {
            PropertyMap.Add(EnableDHCPParameterName, "EnableDHCPMode");
        }
        public string EnableDHCPMode { get; set; }
    }
}

namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     This class contains the list of available Nics or network interface on the system
    /// </summary>
    public class PniScanInterface : BaseModel
    {
        /// <summary>
        ///     Name of the Nic/ NetworkInterface
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Short form of the interface name for display.
        /// </summary>
        public string ShortName { get; set; }

        public string PhysicalAddress { get; set; }
    }
}

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block device option
	/// </summary>
    public class PnDcpBlockDeviceOption
    {        
        /// <summary>
        /// One option and sub option pair, as listed inside a device options block.
        /// </summary>
        public PnDcpBlockDeviceOption(DcpOption option, byte subOption)
        {
            Option = option;
            SubOption = subOption;
        }

        /// <summary>
        /// Option
        /// </summary>
        public DcpOption Option { get; }

        /// <summary>
        /// Sub option
        /// </summary>
        public byte SubOption { get; }
    }
}

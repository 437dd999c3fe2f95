namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// Base class for all dcp blocks
	/// </summary>
    public class PnDcpBlock
    {        
        /// <summary>
        /// Option and sub option are the two header bytes every block starts with; the block length
        /// is kept for subclasses that write or bound their payload by it.
        /// </summary>
        public PnDcpBlock(DcpOption option, byte subOption, ushort dcpBlockLength)
        {
            Option = option;
            SubOption = subOption;
            DcpBlockLength = dcpBlockLength;
        }

        /// <summary>
        /// Option
        /// </summary>
        public DcpOption Option { get; }

        /// <summary>
        /// Sub option
        /// </summary>
        public byte SubOption { get; }
                
        /// <summary>
        /// DCP block length
        /// </summary>
        public ushort DcpBlockLength { get; }


        /// <summary>
        /// The base form writes only the two header bytes and no length field, so subclasses whose
        /// packet layout carries a length must override this.
        /// </summary>
        public virtual void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte) Option;
            bytes[offset++] = SubOption;
        }
    }
}

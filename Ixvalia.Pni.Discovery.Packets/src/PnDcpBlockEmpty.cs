namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// DCP block for reading Empty blocks
    /// </summary>
    public class PnDcpBlockEmpty : PnDcpBlock
    {
        private readonly byte[] _Payload;

        /// <summary>
        /// The payload is kept but never parsed; the block carries only its header.
        /// </summary>
        internal PnDcpBlockEmpty(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
        }
    }
}

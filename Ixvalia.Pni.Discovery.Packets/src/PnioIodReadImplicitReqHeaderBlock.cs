namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Read request header (IODReadReqHeader): the write-block fields, then the target AR UUID and
    /// padding (see PnioIodReadImplicitReqHeaderBlockFields).
    /// </summary>
    public class PnioIodReadImplicitReqHeaderBlock : PnioIODWriteBlock
    {
        public PnioIodReadImplicitReqHeaderBlock(byte[] buffer, int offset, int length)
            : base(offset, length, buffer)
        {
        }
    }
}

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// PNIO status (ErrorCode, ErrorDecode, ErrorCode1, ErrorCode2 on the wire), given least
    /// significant byte first, i.e. ErrorCode2 first; 0 means no error.
    /// </summary>
    public class PnioCmStatus
    {
        public PnioCmStatus(byte errorCode2, byte errorCode1, byte errorDecode, byte errorCode)
        {
            Status = (uint) (errorCode << 24 | errorDecode << 16 | errorCode1 << 8 | errorCode2);
        }

        public uint Status { get; }
    }
}

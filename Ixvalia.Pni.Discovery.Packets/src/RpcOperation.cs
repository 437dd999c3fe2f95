namespace Ixvalia.Pni.Discovery.Packets
{
    // operations encoded in NdrOperation field of RPC Request packets
    // references:
    //   - IEC 61158-6-21, 4.2.1.1 (page 28)
    public enum RpcOperation
    {
        // Connect to the IO-Controller
        Connect = 0x00,
        // Release the connection
        Release = 0x01,
        // read a block of data from a device
        Read = 0x02,
        // write a block of data to a device
        Write = 0x03,
        // signal state transition
        Control = 0x04,
        /// <summary>
        /// Values run without gaps from 0x00 to 0x05; Connect is 0, so a default means Connect.
        /// </summary>
        ReadImplicit = 0x05
    }
}

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Status that ends an RPC response body (e.g. the EPM lookup result).
    /// </summary>
    public enum RpcReturnCode : uint
    {
        Success = 0x00000000
    }
}

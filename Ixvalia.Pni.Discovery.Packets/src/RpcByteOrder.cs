/*
 * Byte order codes; zero, the default value, means big-endian.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum RpcByteOrder
    {
        BigEndian = 0,
        LittleEndian = 1
    }
}

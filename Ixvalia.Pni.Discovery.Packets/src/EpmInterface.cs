/*
 * Immutable value for the interface part of an EPM lookup request: referent id, interface UUID,
 * and major and minor version, as EpmReqPacket writes and reads them.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmInterface
    {
        public uint ReferentId { get; }
        public RpcObjectUuid Interface { get; }
        public ushort VersionMajor { get; }
        public ushort VersionMinor { get; }

        public EpmInterface(uint referentId, RpcObjectUuid epmInterface, ushort versionMajor, ushort versionMinor)
        {
            ReferentId = referentId;
            Interface = epmInterface;
            VersionMajor = versionMajor;
            VersionMinor = versionMinor;
        }


    }
}

/*
 * Immutable pair of a referent id and an object UUID that EpmReqPacket writes into and reads from
 * a request.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public class EpmObject
    {
        public uint ReferentId { get; }
        public RpcObjectUuid ObjectUuid { get; }

        public EpmObject(uint referentId, RpcObjectUuid uuid)
        {
            ReferentId = referentId;
            ObjectUuid = uuid;
        }


    }
}

/*
 * RPC packet type codes stored as a byte and running contiguously from 0 to 18, so a raw type byte
 * above 18 matches no member.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum RpcPacketType : byte
    {
        Request = 0,
        Ping = 1,
        Response = 2,
        Fault = 3,
        Working = 4,
        NoCall = 5,
        Reject = 6,
        Ack = 7,
        ClCancel = 8,
        Fack = 9,
        CancelAck = 10,
        Bind = 11,
        BindAck = 12,
        BindNak = 13,

        AlterContext = 14,
        AlterContextResp = 15,
        Shutdown = 16,
        CoCancel = 17,
        Orphaned = 18
    }
}

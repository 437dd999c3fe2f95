/*
 * Service type codes; Null equals Request, both zero, the default value.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DcpServiceType
    {
        Request = 0,
        Response = 1,
        Null = Request
    }
}

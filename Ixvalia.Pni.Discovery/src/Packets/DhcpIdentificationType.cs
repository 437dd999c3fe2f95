/*
 * Names three identification choices; ClientId is zero and so the default.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum DhcpIdentificationType
    {
        ClientId,
        MacAddress,
        DeviceName
    }
}

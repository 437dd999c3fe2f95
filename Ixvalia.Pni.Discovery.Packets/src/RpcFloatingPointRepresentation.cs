/*
 * Floating point format codes zero to three, with IEEE, zero, as the default.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public enum RpcFloatingPointRepresentation
    {
        Ieee = 0,
        Vax = 1,
        Cray = 2,
        Ibm = 3
    }
}

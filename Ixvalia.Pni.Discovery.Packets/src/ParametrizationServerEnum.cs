/*
 * Parametrization server codes; zero, the default value, is ExternalPrmServer.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    // references:
    //   - IEC 61158-6-10, 11.4.10.4.1 - Table 179
    public enum ParametrizationServerEnum
    {
        ExternalPrmServer = 0,
        CmInitiator = 1
    }
}

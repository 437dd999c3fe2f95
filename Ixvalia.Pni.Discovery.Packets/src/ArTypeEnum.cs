namespace Ixvalia.Pni.Discovery.Packets
{
    // the numerical values of AR types match enocoded PNIO values on the network
    // references:
    //   - IEC 61158-6-10, 11.4.10.2.1 - Table 173
    //   - IEC 61158-5-10, 8.2.3.7.4 - Table 11
    public enum ArTypeEnum
    {
        /// <summary>
        /// Unknown is 0, so a default-initialised value reads as unknown.
        /// </summary>
        Unknown = 0x0,
        IocArSingle = 0x0001,
        IosAr = 0x0006,
        IocArSingleUsingRtClass3 = 0x0010,
        IocArSr = 0x0020
    }
}

namespace Ixvalia.Pni.Discovery.Packets
{
    // enumeration of FrameIDs for *all* PNIO packet types
    // references:
    //   - IEC 61158-6-21, 4.7.2.4.4 (page 142 and further)
    //   - IEC 614588-5-2, 5.7.3.4 - Table 180
    //   - IEC 614588-6-10, 4.4.2.1 - Table 175
    //   - IEC 61158-5-10, 8.2.5.5.3 - Table 51
    public enum PnioFrameId
    {
        // unknown FrameID to signal corrupted packet
        Unknown = 0,
        // DCP Identify request (with DSCP = FE hex)
        DcpIdentifyRequest = 0xFEFE,
        // DCP Identify response / Get / Set
        DcpIdentifyResponse = 0xFEFF,
        /// <summary>
        /// 0xFEFD is one below the identify request; the listing order doesn't follow value.
        /// </summary>
        DcpGetSet = 0xFEFD,
        // PTCP Req., to 01-0E-CF-00-00-00
        DelayReq = 0xFF40,
        DelayRes = 0xFF41,
        DelayFuRes = 0xFF42,
        AlarmLow = 0xFE01,
        /// <summary>
        /// AlarmHigh (0xFC01) is numerically below AlarmLow (0xFE01), despite the names.
        /// </summary>
        AlarmHigh = 0xFC01
    }
}

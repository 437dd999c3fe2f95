namespace Ixvalia.Pni.Discovery.Packets
{
    // the numerical values of block types match enocoded PNIO values on the network
    // references:
    //   - IEC 61158-6-10, 11.4.9.1 - Table 168
    //   - IEC 61158-6-10, 11.5.2.5 - Table 169
    public enum CmBlockType
    {
        // IOD_WriteReq
        IodWriteReqHeader = 0x0008,
        // IOD_WriteRes
        IodWriteResHeader = 0x8008,
        // IODReadReq
        IodReadReqHeader = 0x0009,
        // IODReadRes
        IodReadResHeader = 0x8009,
        // IOD_ReleaseReq
        IodReleaseReq = 0x0114,
        // IOD_ReleaseRes
        IodReleaseRes = 0x8114,
        // IOD_ControlReq
        IodControlReq = 0x0110,
        // IOD_ControlReq-IocsReq
        IodApplicationReadyReq = 0x0112,
        // IOD_ControlRes
        IodControlRes = 0x8110,
        // IOD_ControlRes-IocsRes
        IodApplicationReadyRes = 0x8112,
        // ModuleDiffBlock
        ModuleDiffBlock = 0x8104,
        // ARBlockReq
        ArBlockReq = 0x0101,
        // ARBlockRes
        ArBlockRes = 0x8101,
        // IOCRBlockReq
        IoCrBlockReq = 0x0102,
        // IOCRBlockRes
        IoCrBlockRes = 0x8102,
        // AlarmCRBlockReq
        AlarmCrBlockReq = 0x0103,
        // AlarmCRBlockRes
        AlarmCrBlockRes = 0x8103,
        // ExpectedSubmoduleBlockReq
        ExpectedSubmoduleBlockReq = 0x0104,

        // IOD_ReadReq block content - for Immediate Mode 0
        // IM0FilterDataSubmodule header
        Im0FilterDataSubmoduleHeader = 0x0030,
        // IM0FilterDataDevice header
        Im0FilterDataDeviceHeader = 0x0032,

        // Immediate Mode 0
        Im0 = 0x0020,
        // Immediate Mode 1
        Im1 = 0x0021,
        // Immediate Mode 2
        Im2 = 0x0022,
        // Immediate Mode 3
        Im3 = 0x0023
    }
}

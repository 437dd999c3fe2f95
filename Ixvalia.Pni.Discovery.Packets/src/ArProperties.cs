/*
 * Decodes a 32-bit AR properties word into named fields without ever changing it. Each property
 * shifts ArRawData right to its field's bit offset and masks off the field's width, so every read
 * is recomputed from the stored word. Together, the offset and mask tables cover bits 0 through 31
 * once each: State uses bits 0–2, Reserved1 bits 5–7, CompanionAr bits 9–10 and
 * PullModuleAlarmAllowed bit 31.
 */
namespace Ixvalia.Pni.Discovery.Packets
{
    public class ArProperties
    {
        public ArProperties(uint arProperties)
        {
            ArRawData = arProperties;
        }


        public uint ArRawData { get; private set; }

        public bool PullModuleAlarmAllowed => GetStatus(BitOffset.PullModuleAlarmAllowed);
        /// <summary>
        /// The masked number is cast straight to the enum, so a bit pattern with no matching member
        /// still comes back as that raw number.
        /// </summary>
        public StartupModeEnum StartupMode => (StartupModeEnum)GetData(BitOffset.StartupMode, BitMask.StartupMode);
        public int Reserved2 => GetData(BitOffset.Reserved2, BitMask.Reserved2);
        public bool AcknowledgeCompanionAr => GetStatus(BitOffset.AcknowledgeCompanionAr);
        public CompanionArEnum CompanionAr => (CompanionArEnum)GetData(BitOffset.CompanionAr, BitMask.CompanionAr);
        public bool DeviceAccess => GetStatus(BitOffset.DeviceAccess);

        public int Reserved1 =>
            GetData(offset: BitOffset.Reserved1, bitMask: BitMask.Reserved1);

        public ParametrizationServerEnum ParametrizationServer =>
            (ParametrizationServerEnum)GetData(offset: BitOffset.ParametrizationServer,
                bitMask: BitMask.ParametrizationServer);

        public SupervisorTakeoverEnum SupervisorTakeoverAllowed =>
            (SupervisorTakeoverEnum)GetData(offset: BitOffset.SupervisorTakeover,
                bitMask: BitMask.SupervisorTakeover);

        public StateEnum State => (StateEnum)GetData(offset: BitOffset.State, bitMask: BitMask.State);

        private bool GetStatus(int offset)
        {
            // Only the lowest bit after the shift is tested; for example, 0x80000000 shifted by 31
            // leaves 1, so PullModuleAlarmAllowed is true.
            return ((ArRawData >> offset) & 1) == 1;
        }

        private int GetData(int offset, int bitMask)
        {
            // Example: raw 0x40000011 gives State = 0x11 & 0x7 = 1, SupervisorTakeover = (0x11 >>
            // 3) & 1 = 0, ParametrizationServer = (0x11 >> 4) & 1 = 1 and StartupMode =
            // (0x40000011 >> 30) & 1 = 1.
            return (int)((ArRawData >> offset) & bitMask);
        }

        private static class BitMask
        {
            public const int State = 0x7;
            public const int SupervisorTakeover = 0x1;
            public const int ParametrizationServer = 0x1;
            public const int Reserved1 = 0x7;
            public const int CompanionAr = 0x3;
            /// <summary>
            /// 18 bits wide, so Reserved2 spans bits 12 to 29 and ends just below StartupMode at
            /// bit 30.
            /// </summary>
            public const int Reserved2 = 0x3FFFF;
            public const int StartupMode = 0x1;
        }

        private static class BitOffset
        {
            public const int State = 0;
            public const int SupervisorTakeover = 3;
            public const int ParametrizationServer = 4;
            public const int Reserved1 = 5;
            public const int DeviceAccess = 8;
            public const int CompanionAr = 9;
            public const int AcknowledgeCompanionAr = 11;
            public const int Reserved2 = 12;
            public const int StartupMode = 30;
            public const int PullModuleAlarmAllowed = 31;
        }
    }
}

/*
 * Decodes a received device-instance payload into a big-endian block-info word and a high and a
 * low byte, and also joins those two bytes into one 16-bit value. Parsing runs in the constructor,
 * so the payload must hold at least four bytes. There is no write override, so writing falls back
 * to the base class, which emits only the option and sub-option bytes.
 */
using System;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for reading Device Instance
	/// </summary>
    public class PnDcpBlockDeviceInstance : PnDcpBlock
    {
        private readonly byte[] _Payload;

        internal PnDcpBlockDeviceInstance(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseBlocks();
        }

        public ushort BlockInfo { get; private set; }
        public byte DeviceInstanceHigh { get; private set; }
        public byte DeviceInstanceLow { get; private set; }
        public ushort DeviceInstance { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int DeviceInstanceHigh = 2;
            public const int DeviceInstanceLow = 3;
        }        
        
        private void ParseBlocks()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);
            DeviceInstanceHigh = _Payload[Offset.DeviceInstanceHigh];
            DeviceInstanceLow = _Payload[Offset.DeviceInstanceLow];
            // The byte order passed to BitConverter follows the host, so the result is always High
            // * 256 + Low. For example, High 0x12 and Low 0x34 give 0x1234 on either kind of
            // machine.
            DeviceInstance = BitConverter.ToUInt16(
                BitConverter.IsLittleEndian
                    ? new[] { DeviceInstanceLow, DeviceInstanceHigh }
                    : new[] { DeviceInstanceHigh, DeviceInstanceLow },
                0);
        }
    }
}

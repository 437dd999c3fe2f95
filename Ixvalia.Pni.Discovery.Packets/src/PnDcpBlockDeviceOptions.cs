/*
 * Reads the option and sub-option pairs that a device reports. After the two-byte block info, the
 * payload is read two bytes at a time, and each pair becomes one PnDcpBlockDeviceOption. The scan
 * is bounded by both the declared block length and the real payload size. Parsing happens once, in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
	/// <summary>
	/// DCP block for retrieving all Device Options
	/// </summary>
    public class PnDcpBlockDeviceOptions : PnDcpBlock
    {
        private readonly byte[] _Payload;

        internal PnDcpBlockDeviceOptions(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public ushort BlockInfo { get; private set; }
        public List<PnDcpBlockDeviceOption> Options { get; private set; }

        private static class Offset
        {
            public const int BlockInfo = 0;
            public const int DeviceProperties = 2;
        }       
        
        private void ParseValues()
        {
            BlockInfo = _Payload.ReadUShort(Offset.BlockInfo, Endianness.BigEndian);

            if (Options == null)
            {
                int i = Offset.DeviceProperties;
                Options = new List<PnDcpBlockDeviceOption>();
                // Taking the smaller of the two keeps a length field larger than the received
                // bytes from reading past the array.
                int end = Math.Min(DcpBlockLength, _Payload.Length);
                // A pair is read only when both of its bytes lie before end. With end 8 the pairs
                // start at 2, 4 and 6; with end 7 the single byte at 6 is left unread.
                while (i + 1 < end)
                {
                    byte option = _Payload.ReadByte(i++);
                    byte suboption = _Payload.ReadByte(i++);
                    PnDcpBlockDeviceOption blockDeviceOption = new PnDcpBlockDeviceOption((DcpOption)option, suboption);
                    Options.Add(blockDeviceOption);
                }
            }
        }
    }
}

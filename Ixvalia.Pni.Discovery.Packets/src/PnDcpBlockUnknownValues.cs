/*
 * Keeps the body of a DCP block whose layout is not interpreted, holding the whole payload as raw
 * bytes so that it can be written out after the option and suboption.
 */
using System;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    public class PnDcpBlockUnknownValues : PnDcpBlock
    {
        private readonly byte[] _Payload;

        public PnDcpBlockUnknownValues(DcpOption option, byte subOption, ushort dcpBlockLength, byte[] payload)
            : base(option, subOption, dcpBlockLength)
        {
            _Payload = payload;
            ParseValues();
        }

        public byte[] Values { get; private set; }


        /// <summary>
        /// Unlike the other blocks here, this emits no length field, only the option and suboption
        /// bytes followed by Values.
        /// </summary>
        public override void WriteToByteArray(byte[] bytes, ref int offset)
        {
            bytes[offset++] = (byte)Option;
            bytes[offset++] = SubOption;
            Array.Copy(Values, 0, bytes, offset, Values.Length);
            offset += Values.Length;
        }

        private void ParseValues()
        {
            // Takes the entire payload from index 0, so an empty payload gives an empty Values.
            Values = _Payload.ReadBytes(0, _Payload.Length);
        }
    }
}

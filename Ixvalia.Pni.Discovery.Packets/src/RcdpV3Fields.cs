using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Definiton of constants that provide position and length for individual blocks within payload
    /// </summary>
    public static class RcdpV3Fields
    {
        /// <summary>
        /// Positions are byte offsets from the start of the payload. Each one equals the sum of the
        /// lengths before it, for example 2+1+2+1 = 6 for NotUsedData.
        /// </summary>
        public static readonly int LengthPosition = 0;
        public static readonly int ProtocolVersionPosition = 2;
        public static readonly int SequenceNumberPosition = 3;
        public static readonly int OperationCodePosition = 5;
        public static readonly int NotUsedDataPosition = 6;
        /// <summary>
        /// 6 + 143 = 149, so the SNMP data starts right after the unused area. This must move if
        /// NotUsedDataLength changes.
        /// </summary>
        public static readonly int SnmpDataPosition = 149;

        /// <summary>
        /// Each individual block can be divided into header and payload data. Constants below provide length of each header block
        /// </summary>
        public static readonly int ProtocolLengthLength = 2;
        public static readonly int ProtocolVersionLength = 1;
        public static readonly int SequenceNumberLength = 2;
        public static readonly int OperationCodeLength = 1;
        public static readonly int NotUsedDataLength = 143;
        /// <summary>
        /// 2+1+2+1+143 = 149, which matches SnmpDataPosition.
        /// </summary>
        public static readonly int HeaderLength = ProtocolLengthLength + ProtocolVersionLength + SequenceNumberLength + OperationCodeLength + NotUsedDataLength;
    }
}

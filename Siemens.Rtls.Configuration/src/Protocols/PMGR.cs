/*
 * Builds and parses packet-manager frames: a 16-byte header of a 6-byte source address, a 6-byte
 * destination address, a big-endian port and big-endian flags, followed by the payload. A PMGR
 * instance only stores its inputs. Data and FramedData run the static Generate on each read, and
 * FramedData also hands the bytes to Framing.Frame. ParsedData reads the same layout back from
 * received bytes, while PMGRPort and PMGRFlags hold values for the port and flags fields.
 */
using System;

namespace Siemens.Rtls.Configuration.Protocols
{
    public class PMGR
    {
        private byte[] _data;
        private short _port,
                      _flags;

        private byte[] _destAdd = new byte[6],
                       _srcAdd = new byte[6],
                        _destAdd_Tag = new byte[6],
                        _srcAdd_Tag = new byte[6];

        #region Outstream Properties
        /// <summary>
        /// Generated again on every read; when header plus payload exceed 104 bytes, the result is
        /// an empty array.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return Generate(_srcAdd, _destAdd, _data, _port, _flags, _srcAdd_Tag, _destAdd_Tag);
            }
        }

        public byte[] FramedData
        {
            get
            {
                // When the payload is too large, Framing.Frame receives the empty array from
                // Generate.
                return Framing.Frame(Generate(_srcAdd, _destAdd, _data, _port, _flags, _srcAdd_Tag, _destAdd_Tag));
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Null addresses are replaced with fixed six-byte fills: all 0xFF for the destination and
        /// all 0x11 for the source. Supplied arrays are stored by reference and must hold at least
        /// six bytes, because Generate copies exactly six from each.
        /// </summary>
        public PMGR(byte[] data, byte[] DestinationAddress = null, byte[] SourceAddress = null, short port = 0, short flags = 0)
        {
            if (DestinationAddress == null)
                _destAdd = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            else
                _destAdd = DestinationAddress;

            if (SourceAddress == null)
                _srcAdd = new byte[] { 0x11, 0x11, 0x11, 0x11, 0x11, 0x11 };
            else
                _srcAdd = SourceAddress;

            // Both tags are empty arrays, so they add nothing to the header length computed in
            // Generate.
            _destAdd_Tag = new byte[0];
            _srcAdd_Tag = new byte[0];
            _data = data;
            _port = port;
            _flags = flags;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Bitwise, non-reflected CRC-32 over polynomial 0x04C11DB7. The register starts at
        /// 0xFFFFFFFF, each byte is moved into the top eight bits and processed most significant
        /// bit first, and the result is inverted. Only index 1 of each two-element array is used.
        /// Example: an empty array leaves the register at 0xFFFFFFFF, so the method returns 0.
        /// </summary>
        private static uint getCRC32_Jalbedor(byte[] data)
        {
            uint kCrcPoly = 0x04C11DB7;
            uint[] resLookUpTable = { 0, 0xFFFFFFFF };
            uint[] result = new uint[] { 0, 0 };

            for (int i = 0; i < data.Length; i++)
            {
                uint temp = data[i];

                temp <<= 24;
                for (int j = 0; j < 8; j++)
                {
                    // The cast to int makes >>31 an arithmetic shift that yields 0 or -1, so the
                    // test is true exactly when the top bits of the data and the register differ.
                    if ((int) (temp ^ resLookUpTable[1]) >> 31 != 0)
                        resLookUpTable[1] = (resLookUpTable[1] << 1) ^ kCrcPoly;
                    else
                        resLookUpTable[1] <<= 1;

                    temp <<= 1;
                }
            }

            result[1] = resLookUpTable[1] ^ 0xFFFFFFFF;
            return result[1];
        }

        private static byte[] Generate(byte[] src, byte[] dest, byte[] data, short port, short flags, byte[] tag_src, byte[] tag_dest, int maxSize = 104)
        {
            byte[] emptyResult = new byte[0];
            int headerLength = 16;  //Header in Bytes
            byte[] sourceTag = new byte[0];
            
            // All of 0x0C00 clear means FromTag and all of 0x0300 clear means ToTag (see
            // PMGRFlags); only in those cases do the tag lengths count toward the header.
            if ((flags & 0xC00) == 0) //FROM Tag
            {
                headerLength += tag_src.Length;
            }

            if ((flags & 0x300) == 0) //TO Tag
            {
                headerLength += tag_dest.Length;
            }

            // With the plain 16-byte header, payloads of up to 88 bytes fit (16 + 88 = 104), and
            // an 89-byte payload returns an empty array instead of throwing.
            if (headerLength + data.Length <= maxSize)
            {
                byte[] output = new byte[headerLength + data.Length];

                Array.Copy(src, 0, output, 0, 6); //Source Address
                Array.Copy(dest, 0, output, 6, 6); // Destination Address

                // BitConverter gives host byte order, and reversing on a little-endian host
                // produces big-endian. For example, port 0x52 is written as 0x00 0x52 and flags
                // 0x0300 as 0x03 0x00.
                byte[] portBytes = BitConverter.GetBytes(port);
                Array.Reverse(portBytes);
                Array.Copy(portBytes, 0, output, 12, 2); // Port

                byte[] flagsBytes = BitConverter.GetBytes(flags);
                Array.Reverse(flagsBytes);
                Array.Copy(flagsBytes, 0, output, 14, 2); // Flags

                // sourceTag is a local empty array, so this copy writes nothing and the payload
                // starts right after the 16 header bytes.
                Array.Copy(sourceTag, 0, output, 16, sourceTag.Length); // Source Tag ID

                Array.Copy(data, 0, output, 16 + sourceTag.Length, data.Length);

                return output;
            }
            
            return emptyResult;
        }
        #endregion

        //ParsedData
        public class ParsedData
        {
            public byte[] Payload { get; private set; }
            public short Port = -1;
            public short Flags = -1;

            public ParsedData(byte[] data)
            {
                Payload = new byte[0];
                ParseMessage(data);
            }

            /// <summary>
            /// Reads the header at the same offsets Generate writes and treats everything from byte
            /// 16 on as payload, so a 16-byte input gives an empty payload. Input shorter than 16
            /// bytes makes Array.Copy throw; the exception is caught and logged, leaving Port and
            /// Flags at -1 and Payload empty.
            /// </summary>
            private bool ParseMessage(byte[] rawData)
            {
                int index = 0;
                byte[] src = new byte[6],
                       dest = new byte[6],
                       port = new byte[2],
                       flags = new byte[2];

                try
                {
                    Array.Copy(rawData, 0, src, 0, 6);
                    Array.Copy(rawData, 6, dest, 0, 6);
                    Array.Copy(rawData, 12, port, 0, 2);
                    Array.Copy(rawData, 14, flags, 0, 2);
                    index = 16;

                    Payload = new byte[rawData.Length - index];
                    Array.Copy(rawData, index, Payload, 0, rawData.Length - index);

                    // Reversing turns the big-endian wire order into host order before
                    // BitConverter reads it, on a little-endian host.
                    Array.Reverse(port);
                    Array.Reverse(flags);

                    Port = BitConverter.ToInt16(port, 0);
                    Flags = BitConverter.ToInt16(flags, 0);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("RawData: " + Utils.ByteArrayToString(rawData, false));
                    Console.WriteLine(ex.ToString());

                    return false;
                }

                return true;
            }
        }
        public class PMGRPort
        {
            public const int Null = 0x00;
            public const int ServiceManager = 0x02;
            public const int NetworkManager = 0x03;
            public const int MultidataProtocol = 0x04;
            public const int MOS = 0x0A;
            public const int Localization = 0x52;
            public const int TransparentSerial = 0x53;
            public const int Datalogger = 0x55;

            /// <summary>
            /// Returns true only for the eight port constants above; every other value returns
            /// false.
            /// </summary>
            public static Boolean IsValid(int port)
            {
                switch (port)
                {
                    case Null:
                    case ServiceManager:
                    case NetworkManager:
                    case MultidataProtocol:
                    case MOS:
                    case Localization:
                    case TransparentSerial:
                    case Datalogger:
                        return true;

                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Each mask selects one field of the flags word, and the constants next to it are that
        /// field's values; Generate tests FromMASK and ToMASK for zero to decide whether tag bytes
        /// belong in the header.
        /// </summary>
        public class PMGRFlags
        {
            public const int SplitMASK = 0x031;
            public const int SplitHead = 0x021;
            public const int SplitEnd = 0x011;
            public const int SplitMore = 0x001;
            public const int SplitNone = 0x000;

            public const int FromMASK = 0x0C00;
            public const int FromTag = 0x000;
            public const int FromInfra = 0x0400;
            public const int FromServer = 0x0C00;

            public const int ToMASK = 0x0300;
            public const int ToServer = 0x0300;
            public const int ToBroadcast = 0x0200;
            public const int ToInfra = 0x0100;
            public const int ToTag = 0x000;
        }
    }
}

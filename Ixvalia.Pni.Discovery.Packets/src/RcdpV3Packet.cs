using System;
using System.Collections.Generic;
using System.Net;
using PacketDotNet;
using PacketDotNet.Utils.Converters;
using PacketDotNet.Utils;
using Ixvalia.Pni.Discovery.Packets.Extensions;
using Lextm.SharpSnmpLib;

namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Responsibility for defining RCDPv3 packets.
    /// 
    /// Only needed for receiving purposes and therefore only parsing is necessary. Constructing RCPDv3 packets is not implemented.
    /// </summary>
    public class RcdpV3Packet : Packet
    {
        public RcdpV3Packet(ByteArraySegment bas)
        {
            // The header view is capped at HeaderLength, but Header.BytesLength still measures the
            // whole underlying buffer, which ParsePacketData relies on to reach the SNMP bytes
            // after the header.
            Header = new ByteArraySegment(bas) {Length = RcdpV3Fields.HeaderLength};
            // Parsing is deferred to ParsePacketData, so every SNMP-backed property returns its
            // fallback value until that method has run.
            _IsInitialized = false;
            IsSnmpAndVariableCount = (false, 0);
            _SnmpData = new Dictionary<ObjectIdentifier, ISnmpData>();
        }

        /// <summary>
        /// Gets the length of the RCDPv3 packet _including_ this one.
        /// </summary>
        /// <value>The length.</value>
        public UInt16 Length
        {
            get => EndianBitConverter.Big.ToUInt16(Header.Bytes, Header.Offset + RcdpV3Fields.LengthPosition);
            private set
            {
                EndianBitConverter.Big.CopyBytes(value, Header.Bytes,
                    Header.Offset + RcdpV3Fields.LengthPosition);
            }
        }

        /// <summary>
        /// Gets the protocol version.
        /// </summary>
        /// <value>The protocol version.</value>
        public RcdpProtocolVersion ProtocolVersion
        {
            get =>
                (RcdpProtocolVersion) Header.Bytes[Header.Offset + RcdpV3Fields.ProtocolVersionPosition];
            private set
            {
                // Casting to char makes CopyBytes write two bytes, one more than the single byte
                // the getter reads.
                var convertedValue = (char) value;
                EndianBitConverter.Big.CopyBytes(convertedValue, Header.Bytes,
                    Header.Offset + RcdpV3Fields.ProtocolVersionPosition);
            }
        }

        /// <summary>
        /// Gets the sequence number.
        /// </summary>
        /// <value>The sequence number.</value>
        public UInt16 SequenceNumber
        {
            get => EndianBitConverter.Big.ToUInt16(Header.Bytes, Header.Offset + RcdpV3Fields.SequenceNumberPosition);
            private set
            {
                EndianBitConverter.Big.CopyBytes(value, Header.Bytes,
                    Header.Offset + RcdpV3Fields.SequenceNumberPosition);
            }
        }

        /// <summary>
        /// Gets the operation code.
        /// </summary>
        /// <value>The operation code.</value>
        public RcdpOperationCode OperationCode
        {
            get => (RcdpOperationCode) Header.Bytes[Header.Offset + RcdpV3Fields.OperationCodePosition];
            private set
            {
                var convertedValue = (char) value;
                EndianBitConverter.Big.CopyBytes(convertedValue, Header.Bytes,
                    Header.Offset + RcdpV3Fields.OperationCodePosition);
            }
        }

        /// <summary>
        /// Gets the not used data in case of SNMP datagrams within RCDP packet
        /// </summary>
        /// <value>The not used data.</value>
        public byte[] RcdpUnusedData
        {
            get
            {
                // The array is always 143 bytes long; only NotUsedDataLength bytes are copied into
                // it.
                var notUsedData = new byte[143];
                Header.Bytes.BlockCopy(Header.Offset + RcdpV3Fields.NotUsedDataPosition, notUsedData, 0,
                    RcdpV3Fields.NotUsedDataLength);
                return notUsedData;
            }
            private set =>
                value.BlockCopy(0, Header.Bytes, Header.Offset + RcdpV3Fields.NotUsedDataPosition,
                    RcdpV3Fields.NotUsedDataLength);
        }

        /// <summary>
        /// Gets the subnet mask as IPV4.
        ///
        /// WARNING: only parsing, no real storage
        /// </summary>
        /// <value>The subnet mask.</value>
        public IPAddress SubnetMask
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.3.1.2.0");
                if (_SnmpData.ContainsKey(snmpKey) && IPAddress.TryParse(_SnmpData[snmpKey].ToString(), out var res))
                    return res;
                return IPAddress.Any;
            }
        }

        /// <summary>
        /// Gets the device boot software pending version as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device pending boot software version.</value>
        public string DevicePendingBootSwVersion
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.6.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the name of the system as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The name of the device.</value>
        public string SystemName
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.2.1.1.5.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the system location as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The system location.</value>
        public string SystemLocation
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.2.1.1.6.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the device main software pending version as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device pending main software version.</value>
        public string DevicePendingMainSwVersion
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.7.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the system contact as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The system contact.</value>
        public string SystemContact
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.2.1.1.4.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the system description as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The system description.</value>
        public string SystemDescription
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.2.1.1.1.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the device boot software version as string.
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device boot software version.</value>
        public string DeviceBootSwVersion
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.2.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the device comm identify as integer.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device comm identify.</value>
        public int DeviceCommIdentify
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.4.6.0");
                // -1 stands for both a missing value and one that does not parse as an int.
                if (_SnmpData.ContainsKey(snmpKey) && int.TryParse(_SnmpData[snmpKey].ToString(), out var res))
                    return res;
                return -1;
            }
        }

        /// <summary>
        /// Gets the ip address as IPV4.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The ip address.</value>
        public IPAddress IpAddress
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.3.1.1.0");
                if (_SnmpData.ContainsKey(snmpKey) && IPAddress.TryParse(_SnmpData[snmpKey].ToString(), out var res))
                    return res;
                return IPAddress.Any;
            }
        }

        /// <summary>
        /// Gets the device main software version as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device main software version.</value>
        public string DeviceMainSwVersion
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.3.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the device serial number as string.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device serial number.</value>
        public string DeviceSerialNumber
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.1.0");
                if (_SnmpData.ContainsKey(snmpKey))
                    return _SnmpData[snmpKey].ToString();
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the default gateway as IPV4 address
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The default gateway.</value>
        public IPAddress DefaultGateway
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.3.1.3.0");
                if (_SnmpData.ContainsKey(snmpKey) && IPAddress.TryParse(_SnmpData[snmpKey].ToString(), out var res))
                    return res;
                return IPAddress.Any;
            }
        }

        /// <summary>
        /// Gets the device configuration revision as integer.
        ///
        /// WARNING: only parsing, no real storage.
        /// </summary>
        /// <value>The device cfg revision.</value>
        public int DeviceCfgRevision
        {
            get
            {
                var snmpKey = new ObjectIdentifier("1.3.6.1.4.1.15004.4.2.3.8.0");
                if (_SnmpData.ContainsKey(snmpKey) && int.TryParse(_SnmpData[snmpKey].ToString(), out var res))
                    return res;
                return -1;
            }
        }

        /// <summary>
        /// Gets if the RCDPv3 packet contains SNMP data or not and if so with how many variables
        /// </summary>
        /// <value>The is SNMP result.</value>
        public (bool, int) IsSnmpAndVariableCount { get; private set; }

        /// <summary>
        /// Reads the SNMP variables that follow the RCDP header into the dictionary behind the
        /// properties above; only version 3 get responses are parsed.
        /// </summary>
        public void ParsePacketData()
        {
            if (_IsInitialized)
                return;
            // Set before any check, so a packet that fails a check is never parsed again; calling
            // this a second time never adds duplicate keys to the dictionary.
            _IsInitialized = true;
            if (Header.BytesLength - Header.Offset < RcdpV3Fields.HeaderLength) return;
            // SNMP data is only in RCDPv3 get responses
            if (ProtocolVersion != RcdpProtocolVersion.V3) return;
            if (OperationCode != RcdpOperationCode.GetResponse) return;
            _CurrentOffset = RcdpV3Fields.HeaderLength + Header.Offset;
            // Everything from SnmpDataPosition to the end of the underlying buffer is treated as
            // SNMP data; a buffer shorter than that makes the length negative and parsing stops.
            var dataLength = Header.BytesLength - (RcdpV3Fields.SnmpDataPosition + Header.Offset);
            // Guards the copy below: the start must lie inside the buffer and leave room for
            // dataLength bytes, otherwise nothing is parsed and the packet keeps reporting no SNMP
            // data.
            if (dataLength < 0 || _CurrentOffset < 0 || _CurrentOffset > Header.BytesLength - dataLength) return;
            var pdu = new SnmpV2Pdu();
            var bytes = new byte[dataLength];
            var destinationOffset = 0;
            Header.Bytes.BlockCopy(_CurrentOffset, bytes, destinationOffset, dataLength);
            
            var response = pdu.ParseSnmpDataWithoutHeader(bytes);
            // A response that cannot be parsed leaves the packet as if it carried no SNMP data.
            if (response == null) return;
            var variablesCount = response.Variables.Count;
            // Dictionary.Add throws on a repeated object identifier, so a response carrying the
            // same variable twice ends parsing with an exception and IsSnmpAndVariableCount stays
            // (false, 0).
            foreach (var variable in response.Variables) _SnmpData.Add(variable.Id, variable.Data);

            // Set only after every variable is stored, so (true, n) means all n variables are
            // available through the properties.
            IsSnmpAndVariableCount = (true, variablesCount);
        }

        private readonly Dictionary<ObjectIdentifier, ISnmpData> _SnmpData;
        private bool _IsInitialized;
        private int _CurrentOffset;
    }
}

/*
 * Builds and parses service-manager messages. Each message is a 3-byte header (message ID, service
 * type, controller), then the data, then a one-byte additive checksum, all assembled by
 * GeneratePureMessage. The APK, BAPK and MWB generators first lay out a command block and then
 * pass it through that routine with service type DIAG. The SMGR constructor picks a generator from
 * a Communication.Command and keeps the result for Data and FramedData. ParsedData strips the
 * header and checksum from received messages, and the nested constant classes supply service
 * types, command codes and error texts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Siemens.Rtls.Configuration.Protocols
{
    public class SMGR
    {
        private byte[] _data;

        /// <summary>
        /// Returns the stored array itself, so a caller who modifies it also changes later
        /// FramedData output.
        /// </summary>
        public byte[] Data { get { return _data; } }
        /// <summary>
        /// Frames the data again on every read; for CALL_BAPK and PLAIN_DATA the stored array is
        /// empty and is framed as it is.
        /// </summary>
        public byte[] FramedData { get { return Framing.Frame(_data); } }

        /// <summary>
        /// Controller defaults to 0xFF, the same value as CPU.CPU_LOCAL. The DIAG commands SAPK,
        /// TAPK and PAPK each produce one message, CALL_BAPK and PLAIN_DATA leave Data empty, and
        /// any other DIAG command or service type throws.
        /// </summary>
        public SMGR(Communication.Command command, byte MessageID, byte Controller = 0xFF)   //Serviceservice.Manager Access
        {
            _data = new byte[0];

            byte ID = MessageID;

            switch (command.ServiceType)
            {
                case ServiceTypes.DIAG:
                    switch (command.CommandType)
                    {
                        case Commands.CALL_SAPK:
                            _data = GenerateSAPK(ID, Controller, command.APKNumber, command.Parameter1, command.Parameter2, command.Parameter3);
                            break;
                        case Commands.CALL_TAPK:
                            _data = GenerateTAPK(ID, Controller, command.APKNumber, command.Parameter1, command.Parameter2, command.Parameter3);
                            break;
                        case Commands.CALL_PAPK:
                            _data = GeneratePAPK(ID, Controller, command.APKNumber, command.Parameter1, command.Parameter2, command.Parameter3);
                            break;
                        case Commands.CALL_BAPK:
                        case Commands.PLAIN_DATA:
                            break;
                        default:
                            throw new Exception("Commandtype in DIAG notavailable");
                    }
                    break;

                case ServiceTypes.IDBLOCK:
                case ServiceTypes.IDCPU:
                    // ID queries carry five zero data bytes, so the message is 3 + 5 + 1 = 9 bytes
                    // long.
                    _data = GeneratePureMessage(ID, (byte) command.ServiceType, Controller, new byte[5]);
                    break;
                default:
                    throw new Exception("Servicetype not available");
            }
        }

        #region Message Generator
        //GeneratePAPK
        private static byte[] GeneratePAPK(byte messageID,byte controller, byte number, short param1, short param2, uint param3)
        {
            // The three APK wrappers differ only in the command code they pass to
            // GenerateCommonAPK.
            byte command = Commands.CALL_PAPK;
            return GenerateCommonAPK(messageID,command, controller, number, param1, param2, param3);
        }

        //GenerateSAPK
        private static byte[] GenerateSAPK(byte messageID, byte controller, byte number, short param1, short param2, uint param3)
        {
            byte command = Commands.CALL_SAPK;
            return GenerateCommonAPK(messageID, command, controller, number, param1, param2, param3);
        }

        //GenerateTAPK
        private static byte[] GenerateTAPK(byte messageID, byte controller, byte number, short param1, short param2, uint param3)
        {
            byte command = Commands.CALL_TAPK;
            return GenerateCommonAPK(messageID, command, controller, number, param1, param2, param3);
        }

        //GenerateCommon
        private static byte[] GenerateCommonAPK(byte messageID, byte command, byte controller, byte number, short param1, short param2, uint param3)
        {
            byte[] output = new byte[0];

            byte ID = messageID;
            byte CPU = controller;
            byte cmd = command; 
            byte[] command_bytes = BitConverter.GetBytes((Int16)(cmd));
            byte[] number_bytes = BitConverter.GetBytes((Int16)number);
            byte[] param1_bytes = BitConverter.GetBytes(param1);
            byte[] param2_bytes = BitConverter.GetBytes(param2);
            byte[] param3_bytes = BitConverter.GetBytes(param3);

            // The parameters are reversed to big-endian on a little-endian host; command and
            // number are not reversed, because only their low bytes survive the overlapping copies
            // below.
            Array.Reverse(param1_bytes);
            Array.Reverse(param2_bytes);
            Array.Reverse(param3_bytes);

            //Append all Bytes to one Data Buffer
            byte[] data = new byte[2 + 2 + 2 + 2 + 2];
            // Each Int16 copy overwrites the high byte of the previous one, so on a little-endian
            // host the 10-byte block is [cmd, number, param1 hi, param1 lo, param2 hi, param2 lo,
            // param3 as four big-endian bytes]. Example: CALL_PAPK with number 3, param1 1, param2
            // 0 and param3 0 gives 11 03 00 01 00 00 00 00 00 00.
            command_bytes.CopyTo(data, 0);
            number_bytes.CopyTo(data, 1);
            param1_bytes.CopyTo(data, 2);
            param2_bytes.CopyTo(data, 4);
            param3_bytes.CopyTo(data, 6);

            // The result is 3 header bytes, the 10-byte block and 1 checksum byte, 14 bytes in
            // all.
            byte[] command_apk_bytes = GeneratePureMessage(ID, ServiceTypes.DIAG, CPU, data);
            return command_apk_bytes;
        }

        //GenerateOutgoingMessageIDBLOCK
        private static byte[] GeneratePureMessage(byte messageID, byte serviceType, byte controller, byte[] data)
        {
            // The checksum slot is still 0 while the loop sums, so the loop effectively adds only
            // the header and data bytes, and the int total is cut to its low byte. Example: ID
            // 0x01, service type 0x01, controller 0xFF and five zero bytes sum to 257, which gives
            // checksum 0x01.
            byte[] message = new byte[(3 + data.Length + 1)];
            byte[] header = new byte[3];
            header[0] = messageID;
            header[1] = serviceType;
            header[2] = controller;
            header.CopyTo(message, 0);
            // data must not be null; an empty array produces a 4-byte message of header plus
            // checksum.
            data.CopyTo(message, header.Length);

            //CalculateChecksum 
            int checksum = 0;

            for (int i = 0; i < message.Length; i++)
            {
                checksum += message[i];
            }

            //SetChecksum 
            message[message.Length - 1] = (byte)(checksum & 0xFF);

            //Return message
            return message;
        }

        //GenerateBAPK
        private List<byte[]> GenerateBAPK(byte messageID, byte controller, byte number, short param1, short param2, byte[] data)
        {
            List<byte[]> messages;
            int index = 0;
            // Splits data into 48-byte chunks with one DIAG message each, and the message count is
            // the rounded-up quotient. Example: 100 bytes give two full chunks plus a remainder,
            // so 3 messages; empty data gives 0 messages and an empty list.
            int messageCount = data.Length / 48;
            int restCount = data.Length % 48;

            if ((data.Length % 48) != 0)
                messageCount += 1;

            messages = new List<byte[]>(messageCount);
            byte command = Commands.CALL_BAPK;
            // Message IDs in the returned list start at 0x00 and increase by one per chunk.
            byte msgID = 0x00;

            try
            {
                while (index < messageCount)
                {
                    // The fifth and sixth block bytes carry the chunk's byte offset in data as a
                    // big-endian Int16 (0, 48, 96, ...); because the cast is unchecked, offsets
                    // above 32767 wrap to negative values.
                    byte[] command_bytes = BitConverter.GetBytes((Int16)(command)),
                           number_bytes = BitConverter.GetBytes((Int16)number),
                           param1_bytes = BitConverter.GetBytes(param1),
                           param2_bytes = BitConverter.GetBytes((Int16)(index * 48)),
                           tempData = new byte[48];

                    Array.Reverse(param1_bytes);
                    Array.Reverse(param2_bytes);

                    int end = (index * 48) + 48,
                        writelength = 48;

                    // Only the last chunk can run past the end, and it then takes data.Length % 48
                    // bytes, for example 4 bytes at offset 96 for a 100-byte input. When the
                    // length is an exact multiple of 48, end equals the length, the test fails and
                    // the last chunk stays full.
                    if (end > data.Length)//letzter
                    {
                        writelength = data.Length % 48;
                        restCount = data.Length % 48;
                    }

                    // The block uses the same overlapping layout as GenerateCommonAPK, six command
                    // bytes followed by the chunk, so each message is 3 + 6 + up to 48 + 1 bytes,
                    // at most 58.
                    byte[] datageneric = new byte[6 + writelength];
                    command_bytes.CopyTo(datageneric, 0);
                    number_bytes.CopyTo(datageneric, 1);
                    param1_bytes.CopyTo(datageneric, 2);
                    param2_bytes.CopyTo(datageneric, 4);

                    int si = index * 48;
                    tempData = new byte[writelength];
                    Array.Copy(data, si, tempData, 0, tempData.Length);
                    tempData.CopyTo(datageneric, 6);

                    datageneric = GeneratePureMessage(msgID, ServiceTypes.DIAG, controller, datageneric);
                    messages.Add(datageneric);
                    msgID++;
                    index++;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the messages built so far are returned, so the list
                // can hold fewer than messageCount entries.
                Console.WriteLine(ex.ToString());
                return messages;
            }

            return messages;
        }

        //GenerateMWB
        private byte[] GenerateMWB(byte messageID, byte controller, byte number, short param1, short param2)
        {
            // The value 14 written into the command slot equals Commands.READ_MWB (0x0E). With the
            // same overlapping copies, the 6-byte block becomes [0x0E, number, param1 hi, param1
            // lo, param2 hi, param2 lo], which gives a 10-byte message.
            int len = 14;
            byte[] output = new byte[0];

            byte ID = messageID;
            byte CPU = controller;
            byte[] command_bytes = BitConverter.GetBytes((Int16)(len));
            byte[] number_bytes = BitConverter.GetBytes((Int16)number);
            byte[] param1_bytes = BitConverter.GetBytes(param1);
            byte[] param2_bytes = BitConverter.GetBytes(param2);

            Array.Reverse(param1_bytes);
            Array.Reverse(param2_bytes);

            byte[] data = new byte[2 + 2 + 2];
            command_bytes.CopyTo(data, 0);
            number_bytes.CopyTo(data, 1);
            param1_bytes.CopyTo(data, 2);
            param2_bytes.CopyTo(data, 4);

            byte[] message = GeneratePureMessage(ID, ServiceTypes.DIAG, CPU, data);
            ID++;
            return message;

        }
        #endregion

        /// <summary>
        /// Parsing runs in the constructor. Callers learn the outcome only through MessageID,
        /// ServiceType, PayLoad and IDBlock; on failure PayLoad is empty, and IDBlock stays null
        /// unless an ID message was parsed.
        /// </summary>
        public class ParsedData
        {
            private byte[] _rawDataBytes, _payLoad;
            private byte _messageID, _serviceType;
            private IDBlock _IDBlock;

            public Byte[] RawData { get { return _rawDataBytes; } }
            public Byte[] PayLoad { get { return _payLoad; } }
            public int MessageID { get { return _messageID; } }
            public int ServiceType { get { return _serviceType; } }
            public IDBlock IDBlock { get { return _IDBlock; } }

            public ParsedData(byte[] rawData)
            {
                _rawDataBytes = rawData;
                // Every path through TryParse assigns the out parameter, at least with an empty
                // array, so _payLoad is never left unset.
                int errorC = TryParse(rawData, out _payLoad);
            }

            #region Parse Message
            private int TryParse(byte[] buffer, out byte[] parsedData)
            {
                byte[] payLoad = new byte[0];

                try
                {
                    _messageID = buffer[0];
                    // The top bit of the service-type byte is masked off, so a reply carrying 0x82
                    // is handled as DIAG (0x02). A buffer shorter than three bytes throws here and
                    // ends as IndexOutOfRange.
                    _serviceType = (byte)(buffer[1] & 0x7F);
                    byte number = buffer[2];
                    byte cpu = 0;
                    int offset = 3;

                    switch (_serviceType)
                    {
                        case ServiceTypes.IDBLOCK:
                        case ServiceTypes.IDCPU:
                            // The payload is bytes 3 through the second-to-last, so the final
                            // checksum byte is excluded.
                            for (int i = offset; i < buffer.Length - 1; ++i)
                                payLoad = Utils.AddByteToArray(payLoad, buffer[i]);

                            parsedData = payLoad;
                            // IDBlock is built from the same payload and is set only for IDBLOCK
                            // and IDCPU messages.
                            _IDBlock = new IDBlock(parsedData);
                            return ParseErrors.NoError;

                        case ServiceTypes.DIAG:
                            // In DIAG replies a number of 1 makes byte 3 a CPU byte, which is
                            // skipped so the payload starts at byte 4; any other number keeps the
                            // payload starting at byte 3.
                            if (number != 0)    //APK,
                            {
                                if (number == 1)
                                {
                                    offset++;
                                    cpu = buffer[3];
                                }
                            }

                            for (int i = offset; i < buffer.Length - 1; ++i)
                                payLoad = Utils.AddByteToArray(payLoad, buffer[i]);

                            parsedData = payLoad;
                            return ParseErrors.NoError;

                        default:
                            if ((_serviceType & 0x80) == 0x80)
                            {
                                throw new Exception("Unknown Servicetype");
                            }
                            else
                            {
                                // For any other service type, number 3 yields InnvalidChecksum
                                // with an empty payload; every other number falls through to
                                // UnknownException below.
                                if (number == 3)
                                {
                                    parsedData = new byte[0];
                                    return ParseErrors.InnvalidChecksum;
                                }
                            }
                            break;
                    }
                }
                catch (IndexOutOfRangeException ex)
                {
                    Console.WriteLine(ex.ToString());
                    parsedData = new byte[0];
                    return ParseErrors.IndexOutOfRange; //Loggerlevel 2
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.ToString());
                    parsedData = new byte[0];
                    return ParseErrors.UnknownException;    //Loggerlevel 2
                }

                parsedData = new byte[0];
                return ParseErrors.UnknownException;

            }
            #endregion
        }
        /// <summary>
        /// Result codes of ParsedData.TryParse.
        /// </summary>
        public class ParseErrors
        {
            public const int NoError = 0;
            public const int MessageNotComplete = 1;
            public const int InnvalidChecksum = 2;
            public const int IndexOutOfRange = 3;
            public const int UnknownException = 4; //ToClient
        }
        /// <summary>
        /// Values of the service-type header byte. ParsedData compares against them after masking
        /// off bit 7, so UNKNOWN (0xFF) can never match a parsed byte.
        /// </summary>
        public class ServiceTypes
        {
            public const int UNUSED     = 0x00;
            public const int IDBLOCK    = 0x01;
            public const int DIAG       = 0x02;
            public const int FLASH      = 0x03;
            public const int IDCPU      = 0x05;
            public const int UNKNOWN    = 0xFF;    //If unknown service type error.
        }
        /// <summary>
        /// Each instance fills its own four code-to-text tables in the constructor, and the nested
        /// classes give the same codes as named constants.
        /// </summary>
        public class Errors
        {
            public Dictionary<int, string> Diagnosis = new Dictionary<int, string>();
            public Dictionary<int, string> FirmwareLoader = new Dictionary<int, string>();
            public Dictionary<int, string> ServiceManager = new Dictionary<int, string>();
            public Dictionary<int, string> Internal = new Dictionary<int, string>();

            public Errors()
            {
                Diagnosis.Add(0, "Success");
                Diagnosis.Add(1, "Unknown command");
                Diagnosis.Add(2, "Unacceptable parameter");
                Diagnosis.Add(3, "Unauthorized write-access or function call");
                Diagnosis.Add(4, "Unauthorized write-access or function call without error feedback");
                Diagnosis.Add(5, "Adaptation (APK) channel error");
                Diagnosis.Add(6, "Error MWB_PARAM_ERR");
                Diagnosis.Add(7, "Error FCTN_ERR");
                Diagnosis.Add(8, "Unknown Error");



                // The keys here are 20–23 and 25–27, so FWL.UNSUITABLE_FILE (24) has no text;
                // reading a missing key with the Dictionary indexer throws KeyNotFoundException.
                FirmwareLoader.Add(20, "Writing Error");
                FirmwareLoader.Add(21, "Line not OK");
                FirmwareLoader.Add(22, "Line too long");
                FirmwareLoader.Add(23, "CRC block fault");
                FirmwareLoader.Add(25, "Error setting secure bit");
                FirmwareLoader.Add(26, "CRC not done");
                FirmwareLoader.Add(27, "Invalid system state for update");


                ServiceManager.Add(0, "Success");
                ServiceManager.Add(1, "Called service reported error");
                ServiceManager.Add(2, "Device unknown");
                ServiceManager.Add(3, "Checksum service-message error"); 
                ServiceManager.Add(4, "Structure of service-message wrong (e.g. length");
                ServiceManager.Add(5, "The service not available in current status");
                ServiceManager.Add(6, "Local node was not adressed");
                ServiceManager.Add(7, "Unkown Error");

                // The Internal keys are 0–5 and 0xFF. INTERNAL codes 6, 7 and 8 have no text, and
                // 0xFF matches INTERNAL.UNKNOWN_ERROR (255).
                Internal.Add(0, "Success");
                Internal.Add(1, "Package not parsable");
                Internal.Add(2, "Serial write error");
                Internal.Add(3, "Receiving package timeout");
                Internal.Add(4, "Communication by medium error");
                Internal.Add(5, "Serial port not available");
                Internal.Add(0xFF, "Unknown error.");
            }


            //Errors
            public class DIAG
            {
                public const int NO_ERROR = 0;
                public const int CMD_ERR = 1;
                public const int PARAM_ERR = 2;
                public const int ACCESS_ERR = 3;
                public const int QUIET_ACCESS_ERR = 4;
                public const int APK_ERR = 5;
                public const int MWB_PARAM_ERR = 6;
                public const int FCTN_ERR = 7;
                public const int UNKNOWN_ERROR = 8;
            }
            public class FWL     //Firmware Loader Errors
            {
                public const int VERIFY = 20;
                public const int INVALID_S19Line = 21;
                public const int INVALID_LENGTH_S19Line = 22;
                public const int CRC32_ERR = 23;
                public const int UNSUITABLE_FILE = 24;
                public const int SECURE_ERR = 25;
                public const int CRC32_MISSING = 26;
                public const int INVALID_UPDATE_STATE = 27;
            }
            /// <summary>
            /// These codes match the keys 0–7 of the ServiceManager table.
            /// </summary>
            public class SMGR        //Serviceservice.Manager Access Errors
            {
                public const int NO_ERROR = 0;
                public const int CLIENT_ERROR = 1;
                public const int UNKNOWN_SERVICE = 2;
                public const int INVALID_CHECKSUM = 3;
                public const int INVALID_TELEX = 4;
                public const int FORBIDDEN_SERVICE = 5;
                public const int FORBIDDEN_DESTINATION = 6; //local node was not adressed
                public const int UNKNOWN_ERROR = 7;
            }

            //SPECIAL DRIVER ERRORS
            public class INTERNAL
            {
                public const int NO_ERROR = 0;
                public const int PACKAGE_NOT_PARSABLE = 1;
                public const int SERIAL_WRITE_ERROR = 2;
                public const int RECEIVING_REMOTE_PACKAGE_TIMEOUT = 3;
                public const int COMMUNICATION_MEDIUM_ERROR = 4;
                public const int PORT_ERROR = 5;
                public const int COM_OPEN_ERROR = 6;
                public const int NO_DATA_AVAILABLE = 7;
                public const int WRONG_APK = 8;
                public const int UNKNOWN_ERROR = 255;
            }
        }
        /// <summary>
        /// Command codes for DIAG messages. The generators place the low byte of a code first in
        /// the command block, and the SMGR constructor dispatches on CALL_SAPK through CALL_BAPK
        /// and on PLAIN_DATA.
        /// </summary>
        public class Commands
        {
            public const int READ_BYTE = 0x01;
            public const int READ_WORD = 0x02;
            public const int READ_DWORD = 0x03;
            public const int READ_INT8 = 0x04;
            public const int READ_INT16 = 0x05;
            public const int READ_INT32 = 0x06;
            public const int WRITE_BYTE = 0x07;
            public const int WRITE_WORD = 0x08;
            public const int WRITE_DWORD = 0x09;
            public const int WRITE_INT8 = 0x0A;
            public const int WRITE_INT16 = 0x0B;
            public const int WRITE_INT32 = 0x0C;
            public const int READ_ID = 0x0D;
            public const int READ_MWB = 0x0E;
            public const int CALL_SAPK = 0x0F;
            public const int CALL_TAPK = 0x10;
            public const int CALL_PAPK = 0x11;
            public const int CALL_BAPK = 0x12;

            public const int PLAIN_DATA = 0x99;
        }
    }
   
}

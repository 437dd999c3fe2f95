/*
 * Maps an I&M control command to one of the RpcLayerBuilder packet builders, after ParseParameters
 * has unpacked a positional object array into an ImDataParameters. Execute always parses first, so
 * a bad parameter count or a wrongly typed element throws before the command is examined. That
 * holds even for commands that use few of the parsed values. The read commands share one builder
 * and differ only in the record index, while the connect, write and release commands each have
 * their own builder. Commands without a case return null.
 */
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;

namespace Ixvalia.Pni.Discovery.Command
{
    /// <summary>
    /// Keeps no state; every call depends only on its arguments.
    /// </summary>
    internal class ImCommandRouter
    {
        /// <summary>
        /// Builds the Im command packets
        /// </summary>
        /// <param name="command">Im control command</param>
        /// <param name="scanInterface">Parameters for parsing the im data</param>
        /// <param name="dcpDevice">Parameters for parsing the im data</param>
        /// <param name="parameters">Im parameters, property: port No</param>
        /// <returns>packets corresponding to the given parameters</returns>
        public IPacketBuilder Execute(ImControlCommand command, IScanInterface scanInterface, IDcpDevice dcpDevice, params object[] parameters)
        {
            // The scan interface and device pass straight through to ImDataParameters; only the
            // params array is validated and unpacked.
            var imDataParameters = ParseParameters(scanInterface, dcpDevice, parameters);
            switch (command)
            {
                case ImControlCommand.EpmLookupRequest:
                    // The first lookup ignores the parsed port and endianness and uses the fixed
                    // RPC port, a null handle and little endian. The PortUpdated variant sends the
                    // parsed port, handle and endianness instead.
                    return RpcLayerBuilder.BuildEpmLookupRequestPacketBuilder(imDataParameters.Interface, imDataParameters.Device, RpcLayerBuilder.RpcPort, null, PacketDotNet.Utils.Converters.Endianness.LittleEndian);
                case ImControlCommand.EpmLookupRequestPortUpdated:
                    return RpcLayerBuilder.BuildEpmLookupRequestPacketBuilder(imDataParameters.Interface, imDataParameters.Device, imDataParameters.PortNo, imDataParameters.Handle, imDataParameters.Endianness);
                case ImControlCommand.CompleteConnectRequest:
                    // The object and interface UUID strings are filled only by the 7 and 9
                    // parameter forms; with the shorter forms ImDataParameters receives empty
                    // strings for them.
                    return RpcLayerBuilder.BuildCompleteConnectRequestPacket(
                        imDataParameters.Interface, imDataParameters.Device, imDataParameters.PortNo, 
                        imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid, 
                        imDataParameters.Endianness);

                case ImControlCommand.CompleteIm0ReadImplicitRequest:
                    {
                        // Each read case differs only in the record index: 0xF840 for
                        // I&M0FilterData, and 0xAFF0 to 0xAFF3 for I&M0 to I&M3.
                        ushort index = 0xf840;
                        // Slot and subslot numbers come from the parsed parameters and are passed
                        // unchanged by every read and write case.
                        return RpcLayerBuilder.BuildCompleteImReadImplicitRequestPacket(
                            imDataParameters.Interface, imDataParameters.Device, 
                            imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid, 
                            index, imDataParameters.Endianness, imDataParameters.SlotNumber, 
                            imDataParameters.SubSlotNumber);
                    }
                case ImControlCommand.CompleteIm1ReadImplicitRequest:
                    {
                        ushort index = 0xAFF0;
                        return RpcLayerBuilder.BuildCompleteImReadImplicitRequestPacket(
                            imDataParameters.Interface, imDataParameters.Device,
                            imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,
                            index, imDataParameters.Endianness, imDataParameters.SlotNumber,
                            imDataParameters.SubSlotNumber);
                    }
                case ImControlCommand.CompleteIm2ReadImplicitRequest:
                    {
                        ushort index = 0xAFF1;
                        return RpcLayerBuilder.BuildCompleteImReadImplicitRequestPacket(
                            imDataParameters.Interface, imDataParameters.Device,
                            imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,
                            index, imDataParameters.Endianness, imDataParameters.SlotNumber,
                            imDataParameters.SubSlotNumber);
                    }
                case ImControlCommand.CompleteIm3ReadImplicitRequest:
                    {
                        ushort index = 0xAFF2;
                        return RpcLayerBuilder.BuildCompleteImReadImplicitRequestPacket(
                            imDataParameters.Interface, imDataParameters.Device,
                            imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,
                            index, imDataParameters.Endianness, imDataParameters.SlotNumber,
                            imDataParameters.SubSlotNumber);
                    }
                case ImControlCommand.CompleteIm4ReadImplicitRequest:
                    {
                        ushort index = 0xAFF3;
                        return RpcLayerBuilder.BuildCompleteImReadImplicitRequestPacket(
                            imDataParameters.Interface, imDataParameters.Device,
                            imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,
                            index, imDataParameters.Endianness, imDataParameters.SlotNumber,
                            imDataParameters.SubSlotNumber);
                    }
                case ImControlCommand.CompleteIm1WriteRequest:
                    // The I&M1 write passes both user inputs, while the I&M2 and I&M3 writes below
                    // pass only UserInput1.
                    return RpcLayerBuilder.BuildCompleteIM1WriteRequestPacket(
                        imDataParameters.Interface, imDataParameters.Device, imDataParameters.PortNo,
                        imDataParameters.UserInput1, imDataParameters.UserInput2, imDataParameters.ObjectUuid,
                        imDataParameters.InterfaceUuid,imDataParameters.Endianness, imDataParameters.SlotNumber,
                        imDataParameters.SubSlotNumber);
                case ImControlCommand.CompleteIm2WriteRequest:
                    return RpcLayerBuilder.BuildCompleteIM2WriteRequestPacket(
                        imDataParameters.Interface, imDataParameters.Device, imDataParameters.PortNo,
                        imDataParameters.UserInput1, imDataParameters.ObjectUuid,
                        imDataParameters.InterfaceUuid,imDataParameters.Endianness, imDataParameters.SlotNumber,
                        imDataParameters.SubSlotNumber);
                case ImControlCommand.CompleteIm3WriteRequest:
                    return RpcLayerBuilder.BuildCompleteIM3WriteRequestPacket(imDataParameters.Interface,
                        imDataParameters.Device, imDataParameters.PortNo,
                        imDataParameters.UserInput1, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,
                        imDataParameters.Endianness, imDataParameters.SlotNumber,
                        imDataParameters.SubSlotNumber);
                case ImControlCommand.CompleteReleaseRequest:
                    // The release request needs the same port, UUIDs and endianness as the connect
                    // request above.
                    return RpcLayerBuilder.BuildCompleteReleaseRequestPacket(imDataParameters.Interface, imDataParameters.Device,
                        imDataParameters.PortNo, imDataParameters.ObjectUuid, imDataParameters.InterfaceUuid,imDataParameters.Endianness);
            }

            // Any command without a case above falls out of the switch and returns null.
            return null;
        }

        /// <summary>
        /// Parses the parameters passed in to the packet builder
        /// </summary>
        /// <param name="scanInterface">Parameters for parsing the im data</param>
        /// <param name="dcpDevice">Parameters for parsing the im data</param>
        /// <param name="parameters">Im parameters, property: port No</param>
        /// <returns>parsed parameters</returns>
        /// <exception cref="CommandException"/>
        private ImDataParameters ParseParameters(IScanInterface scanInterface, IDcpDevice dcpDevice, params object[] parameters)
        {
            // Only counts 1, 3, 5, 7 and 9 are accepted. The range check rejects 0 and anything
            // above 9, and even counts inside the range reach the default case and throw the same
            // exception.
            var paramCount = parameters.Length;
            if ((paramCount < 1) || (paramCount > 9))
            {
                throw new CommandException("Invalid Parameter Count");
            }

            // Defaults for values a shorter form omits: no frame identifier, endianness value 0,
            // userInput2 0, userInput1 1, and empty UUID and extra strings.
            ushort portNo;
            byte[] frameIdentifier = null;
            PacketDotNet.Utils.Converters.Endianness endianness = 0;
            ushort userInput2 = default;
            ushort userInput1 = 1;
            string objectUuidString = string.Empty;
            string interfaceUuidString = string.Empty;
            string implicitReadString = string.Empty;
            string reserved2String = string.Empty;

            switch (paramCount)
            {
                // The one-element form carries only the port number, which is read after the
                // switch.
                case 1:
                    break;
                // Forms 3 and 5 read the frame identifier at index 1. Forms 7 and 9 skip index 1
                // entirely and leave the frame identifier null.
                case 3:
                    frameIdentifier = (byte[])parameters[1];
                    endianness =  (PacketDotNet.Utils.Converters.Endianness)parameters[2];
                    break;
                case 5:
                    frameIdentifier = (byte[])parameters[1];
                    endianness = (PacketDotNet.Utils.Converters.Endianness)parameters[2];
                    // Index 3 is userInput2 and index 4 is userInput1, the reverse of their names.
                    userInput2 = (ushort)parameters[3];
                    userInput1 = (ushort)parameters[4];
                    break;
                case 7:
                    endianness = (PacketDotNet.Utils.Converters.Endianness)parameters[2];
                    userInput2 = (ushort)parameters[3];
                    userInput1 = (ushort)parameters[4];
                    // UUID and extra string values go through ToString, so any non-null object is
                    // accepted. The direct casts above throw InvalidCastException unless the
                    // element is exactly the boxed target type: a boxed int 5 at index 3 fails the
                    // ushort cast.
                    objectUuidString = parameters[5].ToString();
                    interfaceUuidString = parameters[6].ToString();
                    break;
                case 9:
                    endianness = (PacketDotNet.Utils.Converters.Endianness)parameters[2];
                    userInput2 = (ushort)parameters[3];
                    userInput1 = (ushort)parameters[4];
                    objectUuidString = parameters[5].ToString();
                    interfaceUuidString = parameters[6].ToString();
                    implicitReadString = parameters[7].ToString();
                    reserved2String = parameters[8].ToString();
                    break;
                default:
                    throw new CommandException("Invalid Parameter Count");
            }
            
            // The port is read last and must be a boxed ushort in every form. Passing the int
            // literal 1000 rather than (ushort)1000 throws InvalidCastException after the other
            // elements have already been read.
            portNo = (ushort)parameters[0];

            return new ImDataParameters(scanInterface, dcpDevice, portNo,
                          frameIdentifier, endianness, userInput2, userInput1,
                          objectUuidString, interfaceUuidString, implicitReadString,reserved2String);
        }
    }
}

/*
 * Bundles the inputs for one operation in a single immutable object that can be passed along as
 * one argument. The constructor copies each argument into a get-only property and does no null or
 * format checks. UUIDs and user inputs stay strings. Handle is an array, so it stores a reference
 * and later changes to the caller's array show through.
 */
using PacketDotNet.Utils.Converters;
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery.Command
{
    internal class ImDataParameters
    {
        public ImDataParameters(IScanInterface scanInterface, IDcpDevice dcpDevice, ushort portNo,
            byte[] handle, Endianness endianness, ushort slotNumber, ushort subSlotNumber,
            string objectUuid, string interfaceUuid, string userInput1, string userInput2)
        {
            Interface = scanInterface;
            Device = dcpDevice;
            PortNo = portNo;
            Handle = handle;
            Endianness = endianness;
            SlotNumber = slotNumber;
            SubSlotNumber = subSlotNumber;
            ObjectUuid = objectUuid;
            InterfaceUuid = interfaceUuid;
            UserInput1 = userInput1;
            UserInput2 = userInput2;
        }

        public IScanInterface Interface { get; }
        public IDcpDevice Device { get; }
        public ushort PortNo { get; }
        public byte[] Handle { get; }
        public Endianness Endianness { get; }
        public ushort SlotNumber { get; }
        public ushort SubSlotNumber { get; }
        public string ObjectUuid { get; }
        public string InterfaceUuid { get; }
        public string UserInput1 { get; }
        public string UserInput2 { get; }
    }
}

// PROFINET device stand-in (test replacement, not a device implementation): the DCE/RPC service of a
// simulated device over UDP 34964, written from the connectionless DCE/RPC and PNIO-CM layouts:
// the endpoint-mapper lookup and the PNIO record read (Read / ReadImplicit) of I&M0FilterData
// (0xF840) and I&M0..3 (0xAFF0..0xAFF3), answered from the device's state.
using System;
using System.Linq;

namespace ProfinetDevice
{
    internal static class Rpc
    {
        public const ushort Port = 34964;
        private static readonly Guid Epm = new Guid("e1af8308-5d1f-11c9-91a4-08002b14a0fa");
        private static readonly Guid PnioDevice = new Guid("dea00001-6c97-11d1-8271-00a02442df7d");
        private static readonly Guid Ndr = new Guid("8a885d04-1ceb-11c9-9fe8-08002b104860");
        private static readonly uint Boot = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        private static Guid ObjectUuid(Device d) =>
            new Guid($"dea00000-6c97-11d1-8271-0001{d.DeviceId:x4}{d.VendorId:x4}");

        /// <summary>Answers one request PDU; returns the response PDU, or null when it is not a request.</summary>
        public static byte[] Handle(Device d, byte[] q)
        {
            if (q.Length < 80 || q[0] != 4 || q[1] != 0) return null;
            bool le = (q[4] & 0x10) != 0;
            var iface = new Guid(q.AsSpan(24, 16), !le);
            int opnum = le ? q[68] | q[69] << 8 : Buf.Be16(q, 68);
            byte[] body;
            byte type = 2;
            if (iface == Epm && opnum == 2)
                body = Lookup(d, le);
            else if (iface == PnioDevice && (opnum == 2 || opnum == 5) && q.Length >= 164)
                body = Read(d, q, le);
            else
                (type, body) = (3, new Buf().U32(0x1c010002, le).ToArray()); // fault: operation range error
            Console.WriteLine($"RPC {(iface == Epm ? "EPM" : "PNIO")} op {opnum} -> dev {d.Mac}{(type == 3 ? " fault" : "")}");
            var r = new Buf().Raw(q[..80]).Raw(body).ToArray();
            r[1] = type;
            r[2] = 0x0A; // last fragment, no fack
            new Buf().U32(Boot, le).CopyTo(r, 56);
            new Buf().U16(body.Length, le).CopyTo(r, 74);
            new Buf().U16(0, le).CopyTo(r, 76);
            return r;
        }

        /// <summary>ept_lookup answer: a context handle and the single PNIO device entry with its tower.</summary>
        private static byte[] Lookup(Device d, bool le)
        {
            var annotation = $"{d.TypeOfStation,-25} {d.OrderId,-20} {1,5} V{2,3}{1,3}{0,3}\0";
            var tower = new Buf().U16(5, true)
                .U16(19, true).U8(0x0D).Uuid(PnioDevice, true).U16(1, true).U16(2, true).U16(0, true)
                .U16(19, true).U8(0x0D).Uuid(Ndr, true).U16(2, true).U16(2, true).U16(0, true)
                .U16(1, true).U8(0x0A).U16(2, true).U16(0, true)
                .U16(1, true).U8(0x08).U16(2, true).U16(Port)
                .U16(1, true).U8(0x09).U16(4, true).Raw(d.Ip.GetAddressBytes());
            var b = new Buf().U32(0).Raw(d.Mac.GetAddressBytes()).Raw(new byte[10]) // context handle
                .U32(1, le).U32(1, le).U32(0, le).U32(1, le) // entries, max, offset, actual
                .Uuid(ObjectUuid(d), le).U32(3, le).U32(0, le).U32((uint)annotation.Length, le).Str(annotation, annotation.Length)
                .U32((uint)tower.Count, le).U32((uint)tower.Count, le).Raw(tower.ToArray());
            while (b.Count % 4 != 0) b.U8(0);
            return b.U32(0, le).ToArray();
        }

        /// <summary>IODReadRes: PNIO status, NDR array header, IODReadResHeader and the record of the asked index.</summary>
        private static byte[] Read(Device d, byte[] q, bool le)
        {
            uint argsMax = le ? BitConverter.ToUInt32(q, 80) : (uint)(Buf.Be16(q, 80) << 16 | Buf.Be16(q, 82));
            int slot = Buf.Be16(q, 128), subslot = Buf.Be16(q, 130), index = Buf.Be16(q, 134);
            var record = slot == 0 && subslot == 1 ? Record(d, index) : null;
            if (record == null)
                return new Buf().U32(0xDE80B000u | (uint)(index is 0xF840 or >= 0xAFF0 and <= 0xAFF3 ? 0x200 : 0), le)
                    .U32(0, le).U32(argsMax, le).U32(0, le).U32(0, le).ToArray();
            var res = new Buf().U16(0x8009).U16(60).U8(1).U8(0).Raw(q[106..132]).U16(0).U16(index)
                .U32((uint)record.Length).U16(0).U16(0).Raw(new byte[20]).Raw(record);
            return new Buf().U32(0, le).U32((uint)res.Count, le).U32(argsMax, le).U32(0, le).U32((uint)res.Count, le)
                .Raw(res.ToArray()).ToArray();
        }

        private static byte[] Record(Device d, int index)
        {
            var b = new Buf();
            switch (index)
            {
                case 0xF840: // I&M0FilterData: submodule and device lists, both naming slot 0 / subslot 1
                    foreach (var type in new[] { 0x0030, 0x0032 })
                        b.U16(type).U16(24).U8(1).U8(0).U16(1).U32(0).U16(1).U16(0).U32(d.DeviceId).U16(1).U16(1).U32(1);
                    break;
                case 0xAFF0:
                    b.U16(0x0020).U16(56).U8(1).U8(0).U16(d.VendorId).Str(d.OrderId, 20).Str(d.SerialNumber, 16)
                        .U16(1).U8('V').U8(2).U8(1).U8(0).U16(0).U16(0).U16(0).U8(1).U8(1).U16(0x000E);
                    break;
                case 0xAFF1:
                    b.U16(0x0021).U16(56).U8(1).U8(0).Str(d.TagFunction, 32).Str(d.TagLocation, 22);
                    break;
                case 0xAFF2:
                    b.U16(0x0022).U16(18).U8(1).U8(0).Str(d.Date, 16);
                    break;
                case 0xAFF3:
                    b.U16(0x0023).U16(56).U8(1).U8(0).Str(d.Descriptor, 54);
                    break;
                default:
                    return null;
            }
            return b.ToArray();
        }
    }
}

/*
 * Holds fixed UUID strings and numeric values as compile-time constants. Every use is copied into
 * the calling assembly when it is built, so dependent assemblies must be rebuilt after any value
 * changes. The UUIDs are kept as strings and are not parsed here.
 */
namespace Ixvalia.Pni.Discovery.Statics
{
    public static class RpcConstants
    {
        public const string DefaultObjectUuid = "00000000-0000-0000-0000-000000000000";
        public const string EpmV4Uuid = "e1af8308-5d1f-11c9-91a4-08002b14a0fa";
        public const string DefaultActivityUuid = "00000001-0001-0001-0100-000100010001";
        public const string InterfaceUuid = "dea00001-6c97-11d1-8271-00a02442df7d";
        public const string DefaultArUuid = "ffddee11-b010-c020-e010-116655443322";
        public const ushort DefaultTimeout = 100;
        public const string CmInitiatorUuid = "dea00000-6c97-11d1-8271-000000000000";
        public const uint RpcEpmInterfaceVersion = 3u;
        /// <summary>
        /// The value 0x4C is 76 in decimal.
        /// </summary>
        public const ushort RpcEpmBlockLength = 0x4C;
        public const byte RpcDefaultFlags1 = 0x20;
        public const byte RpcPnioFlags1 = 0x28;
        public const uint RpcImplInterfaceVersion = 1u;
        public const string PnioActivityUuid = "83d0a51e-97ff-4fba-a063-138435bf76ad";
        public const string RpcImplActivityUuid = "b62ed280-1e55-11b2-0100-080006736828";
    }
}

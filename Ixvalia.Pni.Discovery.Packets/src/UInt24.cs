namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Unsigned 24-bit value (LLC/SNAP organization code, PROFIBUS manufacturer OUI, RPC data
    /// representation); the cast from int keeps the low three bytes.
    /// </summary>
    public readonly struct UInt24
    {
        public const int MaxValue = 0xFFFFFF;

        private readonly int _Value;

        private UInt24(int value)
        {
            _Value = value & MaxValue;
        }

        public static explicit operator UInt24(int value) => new UInt24(value);

        public static explicit operator int(UInt24 value) => value._Value;

        public override string ToString() => _Value.ToString();
    }
}

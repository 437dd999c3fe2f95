namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// ControlCommand field of an IOD control or release block (a bit field, e.g. 0x0004 = Release).
    /// </summary>
    public class PnioControlCommand
    {
        public PnioControlCommand(ushort value)
        {
            Value = value;
        }

        public ushort Value { get; }
    }
}

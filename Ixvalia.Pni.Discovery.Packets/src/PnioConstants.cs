namespace Ixvalia.Pni.Discovery.Packets
{
    public static class PnioConstants
    {
        /// <summary>
        /// BlockType (2) + BlockLength (2) + BlockVersionHigh (1) + BlockVersionLow (1).
        /// </summary>
        public const int IodBlockHeaderBlockLength = 6;
    }
}

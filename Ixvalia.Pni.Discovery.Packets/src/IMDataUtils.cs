using System.Text;

namespace Ixvalia.Pni.Discovery.Packets
{
    public static class IMDataUtils
    {
        /// <summary>
        /// ASCII bytes of value cut or padded with blanks to exactly length bytes, as I&amp;M
        /// visible strings are sent.
        /// </summary>
        public static byte[] GetBytesWithPadding(string value, int length)
        {
            return Encoding.ASCII.GetBytes((value ?? string.Empty).PadRight(length).Substring(0, length));
        }
    }
}

namespace Ixvalia.Pni.Discovery.Utils
{
    /// <summary>
    /// BuildArpTable has an empty body and does nothing.
    /// </summary>
    public class ArpUtils
    {
        public static void BuildArpTable()
        {
        }
    }
}

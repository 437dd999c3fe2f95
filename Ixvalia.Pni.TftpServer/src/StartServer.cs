namespace Ixvalia.Pni.TftpServer
{
    /// <summary>
    /// Servers are started through TftpServerUtility.ConfigureInternalServer, not from Main.
    /// </summary>
    class StartServer
    {
        /// <summary>
        /// Main entry point
        /// </summary>
        static void Main()
        {
        }
    }
}

namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Represents the type of the server 
    /// </summary>
    public enum PniFileTransferProtocol
    {
        /// <summary>
        /// default file transfer type
        /// </summary>
        None,
        /// <summary>
        /// tftp sever type
        /// </summary>
        Tftp,
        /// <summary>
        /// sftp server type
        /// </summary>
        Sftp,
        /// <summary>
        /// http sever type
        /// </summary>
        Http,
        /// <summary>
        /// https server type
        /// </summary>
        Https,
        TFTP = Tftp,
        SFTP = Sftp,
        HTTP_HTTPS = Https,
        Ftp = Sftp,
        HttpsHttp2 = 5
    }
}

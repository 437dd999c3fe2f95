namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Represents the type of the server 
    /// </summary>
    public enum PniFileTransferServerType
    {
        /// <summary>
        /// internal file sever
        /// </summary>
        Internal = 1,
        /// <summary>
        /// External file server for example putty
        /// </summary>
        External =2,
        UserPortal = 3
    }
}

using System;


namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     This data model is used by the client to transfer Action/ Login information to the server
    /// </summary>
    public class RequestTransferObject : TransferObject
    {
        /// <summary>
        ///     Token parameter used for Authentication
        /// </summary>
        public string Token { get; set; }
    }
}

using System;


namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     This data model is used by the server to sends the results action to the client
    /// </summary>
    public class ResponseTransferObject : TransferObject
    {
        /// <summary>
        ///     Identifier is from the Request, that generated this performed this ation
        /// </summary>
        public string RequestIdentifier { get; set; }

        /// <summary>
        ///     Progress information
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        ///     Flag to Indicate if the Transfer Data contains A status Information
        /// </summary>
        public bool HasStatus { get; set; }
    }
}

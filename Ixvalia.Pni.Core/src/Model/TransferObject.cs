using System;
using System.Collections.Generic;


namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Envelope for messages between client and server; Key picks how Data.Value is read.
    /// </summary>
    public class TransferObject
    {
        /// <summary>
        ///     Unique Identifier to track the Message, this is optional
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        ///     Key used to Transfer the Data, this can be
        ///     1. Action Data
        ///     2. Login Data
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        ///     Data that knows how to perform the Request
        /// </summary>
        public TransferData Data { get; set; }

        /// <summary>
        ///     Meta data, containing arguments for interacting with interface level services
        /// </summary>
        public IList<string> Meta { get; set; }
    }
}

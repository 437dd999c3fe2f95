using Ixvalia.Pni.Core.Interfaces;


namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// MediatR request that carries the serialized payload together with the client it came from.
    /// </summary>
    public class BaseRequest : IRequestBase
    {
        public IClientContext ClientContext { get; set; }

        /// <summary>
        ///     Data that knows how to perform the Request
        /// </summary>
        public TransferData Data { get; set; }
    }
}

/*
 * A MediatR request carrying the caller's client context and its TransferData payload.
 */
using MediatR;
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRequestBase : IRequest
    {
        IClientContext ClientContext { get; set; }

        TransferData Data { get; set; }
    }
}

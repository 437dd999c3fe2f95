/*
 * Declares how a transferred request is run for one client context, with a MediatR mediator passed
 * in.
 */
using System.Threading.Tasks;
using MediatR;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRequestProcessor
    {
        Task ExecuteRequest( IClientContext clientContext, RequestTransferObject request, IMediator mediator );
    }
}

/*
 * Runs a request given its client context and serialized TransferData payload.
 */
using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRequestExecutor
    {
        void Execute(IClientContext clientContext, TransferData requestData);
    }
}

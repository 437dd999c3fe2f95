/*
 * Maps a request method name to an IRequestBase request object.
 */
using Ixvalia.Pni.Core.Interfaces;


namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IRequestActionRouter
    {
        IRequestBase GetActionRequest(string requestMethod);
    }
}

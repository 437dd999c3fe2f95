using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Request to get application security information
    /// </summary>
    public class CheckApplicationSecurityRequest : ApiBaseRequest
    {
    }
}

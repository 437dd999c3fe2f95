using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Install PreRequisites
    /// </summary>
    public class InstallPreRequisitesRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public InstallPreRequisitesRequest() { }
    }
}

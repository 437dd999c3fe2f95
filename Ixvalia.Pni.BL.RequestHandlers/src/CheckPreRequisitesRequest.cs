using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Check PreRequisites
    /// </summary>
    public class CheckPreRequisitesRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public CheckPreRequisitesRequest() { }
    }
}

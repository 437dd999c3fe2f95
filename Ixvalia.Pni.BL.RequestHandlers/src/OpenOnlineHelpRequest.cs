using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class OpenOnlineHelpRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public OpenOnlineHelpRequest() { }
    }
}

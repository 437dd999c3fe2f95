using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Gets User Language setting for current user
    /// </summary>
    public class GetUserLanguageRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public GetUserLanguageRequest() { }
    }
}

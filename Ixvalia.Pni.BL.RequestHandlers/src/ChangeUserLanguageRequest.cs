using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class ChangeUserLanguageRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public ChangeUserLanguageRequest() { }
    }
}

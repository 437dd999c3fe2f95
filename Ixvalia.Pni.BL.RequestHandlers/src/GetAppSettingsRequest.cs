using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Get application settings from database
    /// </summary>
    public class GetAppSettingsRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public GetAppSettingsRequest() { }
    }
}

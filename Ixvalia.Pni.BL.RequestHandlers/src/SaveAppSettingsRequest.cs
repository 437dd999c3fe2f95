using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Save application settings to database
    /// </summary>
    public class SaveAppSettingsRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public SaveAppSettingsRequest() { }
    }
}

using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class SaveNonDefaultSettingsRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public SaveNonDefaultSettingsRequest() { }
    }
}

using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class ConfigureDeviceListColumnRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public ConfigureDeviceListColumnRequest() { }
    }
}

using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    /// </summary>
    public class OpenLicenseAgreementRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public OpenLicenseAgreementRequest() { }
    }
}

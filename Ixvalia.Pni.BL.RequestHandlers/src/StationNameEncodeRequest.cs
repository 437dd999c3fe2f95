using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Request to Encode profinet supplied non-ascii device station name
    /// </summary>
    public class StationNameEncodeRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public StationNameEncodeRequest(){}
    }
}

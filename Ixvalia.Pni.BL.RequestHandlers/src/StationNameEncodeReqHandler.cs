/*
 * Encodes a PROFINET device station name through the punycode service. The service receives the
 * name data from the payload and returns a status. On success that same data object is sent back,
 * so the encoded result must be written into it by the service. Otherwise the status is sent, with
 * the third argument set to true.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Request Handler to Encode profinet supplied non-ascii device station name
    /// </summary>
    public class StationNameEncodeReqHandler : RequestHandler<StationNameEncodeRequest>
    {
        private IPunycodeConvertService _punycodeConvertService;

        public StationNameEncodeReqHandler(IPunycodeConvertService punycodeConvertService)
        {
            _punycodeConvertService = punycodeConvertService;
        }
        /// <summary>
        /// </summary>
        /// <param name="request">the client request</param> 
        protected override void Handle(StationNameEncodeRequest request)
        {
            var nameEncodeData = request.Data.ToModel<ProfinetNameData>();

            PniStatus result = _punycodeConvertService.EncodeProfinetName(nameEncodeData);
            string fromData;
            bool errorOccured = false;
            
            if (result.Status.Equals(Status.Success))
            {
                // Serialized after the service call, so it carries whatever the service set on it.
                fromData = nameEncodeData.ToTransferObjectData();
            }
            else
            {
                errorOccured = true;
                fromData = result.ToTransferObjectData();
            }
            request.ClientContext.NotifyData(fromData, 100, errorOccured);
        }
    }
}

/*
 * Stores the application settings sent by the client for the requesting user and returns the
 * status from the settings service. The status is serialized straight from the save call. It is
 * sent with the third argument true whether the save succeeded or not.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Save application settings in database
    /// </summary>
    public class SaveAppSettingsHandler : RequestHandler<SaveAppSettingsRequest>
    {
        private IAppSettingManagement _appSettingManagement;

        public SaveAppSettingsHandler(IAppSettingManagement appSettingManagement)
        {
            _appSettingManagement = appSettingManagement;
        }

        protected override void Handle(SaveAppSettingsRequest request)
        {
            var settinsData = request.Data.ToModel<PniAppSetting>();
            var userName = request.ClientContext.UserData.UserName;
            var fromData = _appSettingManagement.SaveAppSettings(settinsData, userName)
                .ToTransferObjectData();
            request.ClientContext.NotifyData(fromData, 100, true);
        }
    }
}

/*
 * Returns the application settings of the requesting user. The settings service fills a settings
 * object passed by reference and returns a status. On success the settings are serialized for the
 * client; otherwise the status is sent instead, with the third argument set to true.
 */
using System;
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Get application settings handler
    /// </summary>
    public class GetAppSettingsHandler : RequestHandler<GetAppSettingsRequest>
    {
        private IAppSettingManagement _appSettingManagement;

        public GetAppSettingsHandler(IAppSettingManagement appSettingManagement)
        {
            _appSettingManagement = appSettingManagement;
        }

        protected override void Handle(GetAppSettingsRequest request)
        {
            var userName = request.ClientContext.UserData.UserName;
            var appSettingData = new PniAppSetting();
            // appSettingData must exist before the call because it is passed by ref; the service
            // may fill it or replace it.
            PniStatus result = _appSettingManagement.GetAppSettings(userName, ref appSettingData);
            String fromData;
            var errorOccured = false;

            if (result.Status.Equals(Status.Success))
            {
                fromData = appSettingData.ToTransferObjectData();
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

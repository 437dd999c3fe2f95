/*
 * Saves the device list column layout sent by the client into the stored record of the current
 * user. The layout is read from the request payload and the stored record is loaded by the user
 * name in the client context. Only the column setting is copied across before the record is
 * written back through user management. No reply is sent to the client.
 */
using System.Runtime;
using MediatR;
using Ixvalia.Pni.BL.RequestHandlers;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;
using ConfigureDeviceListColumnRequest = Ixvalia.Pni.BL.RequestHandlers.ConfigureDeviceListColumnRequest;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    public class ConfigureDeviceListColumnHandlers : RequestHandler<ConfigureDeviceListColumnRequest>
    {
        private readonly IUserManagement _UserManagement;
        private EventLogger _Log;

        public ConfigureDeviceListColumnHandlers(IUserManagement userManagement, ILoggerService loggerService)
        {
            _UserManagement = userManagement;
            _Log = loggerService?.EventLogger?.ForClass<ConfigureDeviceListColumnHandlers>()
                .ForScenario(LogScenario.UserMgmt)
                .ForSession(string.Empty);
        }

        protected override void Handle(ConfigureDeviceListColumnRequest request)
        {
            // PniUserData (capital P) is the payload from the client; pniUserData below is the
            // stored record.
            var PniUserData = request.Data.ToModel<PniUser>();
            PniUser currentUserData = request.ClientContext.UserData;

            PniUser pniUserData = _UserManagement.GetUserData(currentUserData.UserName);

            // Without a stored record nothing is updated and only a warning is logged.
            if (pniUserData == null)
            {
                _Log?.WarningEvent(LogScenarioEvent.UserAccountSecurity, "Could not fech User Data");
                return;
            }

            pniUserData.UserDeviceListColumn = PniUserData.UserDeviceListColumn;
            _UserManagement.UpdateUser(pniUserData);
            _Log?.InfoEvent(LogScenarioEvent.ConfigureDeviceListColumnComplete, "");
        }
    }
}

/*
 * Stores and reads each user's application settings, kept as one AppSetting record per user name
 * in the project store. SaveAppSettings looks up the record and copies every field of the incoming
 * PniAppSetting into it. It then creates or updates the record and saves it, and afterwards sets
 * IsAppSettingsAvailable on the matching User in the app store and saves that store too.
 * GetAppSettings copies the stored fields back into the caller's model. The two stores are saved
 * one after the other, so a settings save that succeeded is not undone if the later user update
 * fails.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Ixvalia.Pni.Core.Entities;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.Services
{
    public class AppSettingManagementService : IAppSettingManagement
    {
        public AppSettingManagementService(IProjectPersistence projectPersistence,
            IAppPersistence appPersistence,
            ILoggerService logger)
        {
            _projectPersistence = projectPersistence;
            // The logger is tagged for the Settings scenario with an empty session. When no logger
            // service is given, _Log stays null and every ?. log call below does nothing.
            _Log = logger?.EventLogger.ForClass<AppSettingManagementService>().ForScenario(LogScenario.Settings)
                .ForSession(string.Empty);
            _appPersistence = appPersistence;
        }

        public PniStatus SaveAppSettings(PniAppSetting appSettingActionData, string userName)
        {
            AppSetting appSetting;
            var update = false;
            try
            {
                appSetting = _projectPersistence.Find<AppSetting>(entry => userName.Equals(entry.UserName));
            }
            catch (Exception)
            {
                // A failing lookup is only logged and then rethrown, so the caller receives the
                // original exception. The warning text names a missing settings table as the
                // cause.
                _Log?.WarningEvent(LogScenarioEvent.AppSettingsManagement, "No app settins table");
                throw;
            }

            // No record yet means this is the user's first save, so a new entity keyed by the user
            // name is created instead of updated.
            if (appSetting == null)
            {
                appSetting = new AppSetting {UserName = userName};
            }
            else
            {
                update = true;
            }

            // Fields are copied before the create or update call, so the entity handed to the
            // store already carries the new values. The incoming SelectedScanInterface must be
            // non-null, because its PhysicalAddress is read directly.
            LoadAppSettingsFromActionData(appSetting, appSettingActionData);

            try
            {
                if (update)
                {
                    _projectPersistence.Update(appSetting);
                }
                else
                {
                    _projectPersistence.Create(appSetting);
                }

                // The settings are committed before the user record is touched, so the user flag
                // is only set once this save has returned.
                _projectPersistence.SaveChanges();

                //Update user profile. 
                var userData = _appPersistence.Find<User>(userEntry => userName.Equals(userEntry.Name));
                // GetUserData in UserManagementService copies this flag into PniUser, which is how
                // a caller learns that settings exist.
                userData.IsAppSettingsAvailable = true;
                _appPersistence.Update(userData);
                _appPersistence.SaveChanges();

                _Log?.VerboseEvent(LogScenarioEvent.AppSettingsManagement,
                    "User data updated after App settings save success");
            }
            catch (DbUpdateException e1)
            {
                // Only a DbUpdateException from either save becomes AppSettingsSaveError; any
                // other exception propagates. If the error comes from the user save, the settings
                // are already stored and only the flag is missing.
                _Log?.ErrorEvent(LogScenarioEvent.AppSettingSaveException, "with DB exception : {Exception}", e1);
                return ActionStatus.AppSettingsSaveError;
            }

            _Log?.InfoEvent(LogScenarioEvent.AppSettingsUpdateSuccess);
            return ActionStatus.AppSettingsSaveSuccess;
        }

        /// <summary>
        /// appSettingsData is passed by ref, but its existing object is filled in rather than
        /// replaced, so the caller must pass a non-null instance. When no record exists, the
        /// instance is left untouched and NoExistingAppSettingsToGet is returned.
        /// </summary>
        public PniStatus GetAppSettings(string userName, ref PniAppSetting appSettingsData)
        {
            var userAppSetting = _projectPersistence.Find<AppSetting>(x => userName.Equals(x.UserName));
            if (userAppSetting == null)
            {
                _Log?.WarningEvent(LogScenarioEvent.AppSettingsManagement, "No existing appsettings available");
                return ActionStatus.NoExistingAppSettingsToGet;
            }

            //Load and return the settings in pni app settings model.

            appSettingsData.SelectedScanInterface = new PniScanInterface
            {
                PhysicalAddress = userAppSetting.NetworkAdapter
            };
            // Only the adapter's physical address is stored, so the PniScanInterface rebuilt above
            // carries that single field.
            appSettingsData.IsDcp = userAppSetting.IsDcpProtocol;
            appSettingsData.IsIcmp = userAppSetting.IsIcmpProtocol;
            appSettingsData.IsRcdp = userAppSetting.IsRcdpProtocol;

            appSettingsData.IsAdditionalInfoRequired = userAppSetting.IsAdditionalInfoRequired;
            appSettingsData.IsRosIcmp = userAppSetting.IsRosIcmpProtocol;
            appSettingsData.IsRox2Win = userAppSetting.IsRox2WinProtocol;
            appSettingsData.IsScalanceIcmp = userAppSetting.IsScalanceIcmpProtocol;

            // A record saved with no timeout or trial count reads back as 0 here. For example, a
            // null Timeout gives TimeOutIntervalInMilliSeconds = 0.
            appSettingsData.TimeOutIntervalInMilliSeconds = userAppSetting.Timeout.GetValueOrDefault();
            appSettingsData.NumberOfTrials = userAppSetting.Trials.GetValueOrDefault();
            appSettingsData.IpRange = userAppSetting.IpRange;
            appSettingsData.WbmProtocol = userAppSetting.WbmProtocol;
            appSettingsData.WbmPort = userAppSetting.WbmPort;
            appSettingsData.IsRtls = userAppSetting.IsRtlsProtocol;

            _Log?.InfoEvent(LogScenarioEvent.AppSettingsFetchSuccess);
            return ActionStatus.GetAppSettingsSuccess;
        }

        /// <summary>
        /// This is the mirror of the assignments in GetAppSettings. A field added to one method
        /// must also be added to the other, or it will not survive a save followed by a get.
        /// </summary>
        private void LoadAppSettingsFromActionData(AppSetting appSetting, PniAppSetting appSettingActionData)
        {
            appSetting.NetworkAdapter = appSettingActionData.SelectedScanInterface.PhysicalAddress;

            appSetting.IsDcpProtocol = appSettingActionData.IsDcp;
            appSetting.IsIcmpProtocol = appSettingActionData.IsIcmp;
            appSetting.IsRcdpProtocol = appSettingActionData.IsRcdp;

            appSetting.IsAdditionalInfoRequired = appSettingActionData.IsAdditionalInfoRequired;
            appSetting.IsRosIcmpProtocol = appSettingActionData.IsRosIcmp;
            appSetting.IsRox2WinProtocol = appSettingActionData.IsRox2Win;
            appSetting.IsScalanceIcmpProtocol = appSettingActionData.IsScalanceIcmp;

            appSetting.Timeout = appSettingActionData.TimeOutIntervalInMilliSeconds;
            appSetting.Trials = appSettingActionData.NumberOfTrials;
            appSetting.IpRange = appSettingActionData.IpRange;
            appSetting.WbmPort = appSettingActionData.WbmPort;
            appSetting.WbmProtocol = appSettingActionData.WbmProtocol;
            appSetting.IsRtlsProtocol = appSettingActionData.IsRtls;
        }

        private readonly IProjectPersistence _projectPersistence;
        private readonly EventLogger _Log;
        private readonly IAppPersistence _appPersistence;
    }
}

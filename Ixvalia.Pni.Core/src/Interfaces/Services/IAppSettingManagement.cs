using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.Core.Interfaces.Services
{
    /// <summary>
    /// Represents the app settings interface 
    /// </summary>
    public interface IAppSettingManagement
    {
        /// <summary>
        /// Saves the settings at server 
        /// </summary>
        /// <param name="appSettingsActionData"></param>
        Model.PniStatus SaveAppSettings( PniAppSetting appSettingsActionData,string  userName );

        /// <summary>
        /// Returns the app settings 
        /// </summary>
        /// <param name="appSettingsData"></param>
        Model.PniStatus GetAppSettings( string userName,ref PniAppSetting appSettingsData );
    }
}

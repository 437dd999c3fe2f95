/*
 * User data for a logged-in session: name, token, first-login and settings flags, language LCID,
 * agreement flags, the device list column choice as an enum and favourite menus as an int.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
namespace Ixvalia.Pni.Core.Interfaces
{
    public class PniUser : BaseModel
    {
        #region Public Properties

        public string UserName { get; set; }

        public bool IsFirstLogin { get; set; }

        public string Token { get; set; }

        public int LanguageLcid { get; set; }

        public bool IsAppSettingsAvailable { get; set; }

        public bool AgreedOssLicence { get; set; }

        public bool AgreedSecurityGuidelines { get; set; }

        public Enums.DeviceListColumn UserDeviceListColumn { get; set; }

        public int UserFavouriteMenus { get; set; }

        #endregion
    }
}

/*
 * Plain data holder for a device user name, role, and the new and previous passwords.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class DeviceCredentialsConfiguration
    {
        #region Public Fields

        public string UserName { get;set; }

        //userpassword
        public string Password{ get;set; }

        public string OldPassword { get;set; }

        public string Role { get;set; }
        #endregion
    }
}

/*
 * Login user name and password, plus the NewPassword to set.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class ChangePasswordActionData : LoginActionData
    {
        public string NewPassword { get; set; }
    }
}

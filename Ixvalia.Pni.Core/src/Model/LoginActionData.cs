/*
 * User name and password payload, also the base of ChangePasswordActionData.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class LoginActionData : BaseModel
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}

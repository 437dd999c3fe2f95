/*
 * Error payload pairing an ErrorNotificationType with a free-form data string.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class ErrorData : BaseModel
    {
        public ErrorNotificationType ErrorType { get; set; }
        public string data { get; set; }
    }
}

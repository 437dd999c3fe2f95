/*
 * A request type adding no members to the inherited ClientContext and Data.
 */
namespace Ixvalia.Pni.Core.Model
{
    public class ApiBaseRequest : BaseRequest
    {
    }
}

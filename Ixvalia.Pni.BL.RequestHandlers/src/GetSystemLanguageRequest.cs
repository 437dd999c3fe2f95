using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Gets system Language
    /// </summary>
    public class GetSystemLanguageRequest : ApiBaseRequest
    {
    }
}

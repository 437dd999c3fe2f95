using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides method to check if the client is authorized to perform the operations
    /// </summary>
    public interface IClientAuthorizer
    {
        /// <summary>
        ///     This method returns if the requested operation is authorized to run or not
        /// </summary>
        AuthorizationStatus IsAuthorized(PniUser userData, RequestTransferObject request);
    }
}

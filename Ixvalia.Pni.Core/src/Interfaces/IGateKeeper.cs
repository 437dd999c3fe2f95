using Ixvalia.Pni.Core.Model;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides method to check if the Operations requested by
    ///     the Client is allowed to be performed or not.
    /// </summary>
    public interface IGateKeeper
    {
        /// <summary>
        ///     This method checks if the action requested by the client is allowed to be performed
        ///     or not.
        ///     If Client request Data is valid then the Gate keeper check for the client authorization
        /// </summary>
        bool CheckRequestValidity(IClientContext clientContext, RequestTransferObject request);

        /// <summary>
        ///     Get the User Data from the server for the token passed
        /// </summary>
        PniUser GetUserData(string token);
    }
}

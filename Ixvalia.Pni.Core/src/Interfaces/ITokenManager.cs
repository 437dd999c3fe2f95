/*
 * Declares how a PniUser becomes a token and back; Initalize takes the secret, and its default
 * lifetime of 43200 minutes is 30 days.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces
{
    public interface ITokenManager
    {
        void Initalize
        (
            string tokenSecret,
            int expiryTimeInMinutes = 43200,
            string issuer = "Siemens-IxvaliaInit",
            string audience = "IxvaliaInit"
        );

        string CreateToken( PniUser pniUser );
        
        PniUser ValidateToken( string token );

    }
}

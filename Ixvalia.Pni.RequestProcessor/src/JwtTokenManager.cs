/*
 * Issues and checks HMAC-SHA256 signed JWTs that carry a user's data as claims. Initalize stores
 * the secret, lifetime, issuer and audience in fields that both CreateToken and ValidateToken
 * read, so it must run before either of them. CreateToken turns the user into claims through
 * ClaimsDataConverter and signs them. ValidateToken checks signature, issuer and audience against
 * the same fields and turns the claims back into a user, or returns null.
 */
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.IdentityModel.Tokens;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;
using System;
using System.Text;

namespace Ixvalia.Pni.RequestProcessor
{
    public class JwtTokenManager : ITokenManager
    {
        public JwtTokenManager(ILoggerService loggerService)
        {
            _Log = loggerService?.EventLogger?.ForClass<JwtTokenManager>()?.ForScenario(LogScenario.ServiceStartup);
            _securityTokenHandler = new JwtSecurityTokenHandler();
        }

        #region private properties

        /// <summary>
        /// Built anew on each read from the UTF-8 bytes of the stored secret, so a secret changed
        /// by Initalize applies to the next token. A null secret makes GetBytes throw.
        /// </summary>
        private SecurityKey SecurityKey => new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_tokenSecret));

        #endregion

        #region Public Methods

        public void Initalize(string tokenSecret, int expiryTimeInMinutes, string issuer = "Siemens-IxvaliaInit",
            string audience = "IxvaliaInit")
        {
            _tokenSecret = tokenSecret;
            _expiryTimeInMinutes = expiryTimeInMinutes;
            _issuer = issuer;
            _audience = audience;
        }

        public string CreateToken(PniUser user)
        {
            var signingCredentials = new SigningCredentials(SecurityKey, SecurityAlgorithms.HmacSha256);
            var claimList = ClaimsDataConverter.LoadUserData(new List<Claim>(), user);
            // No not-before time is set. Expiry is the current local time plus the stored minutes,
            // so 30 gives a token valid for half an hour from creation.
            var token = new JwtSecurityToken(_issuer, _audience, claimList,null,
                DateTime.Now.AddMinutes(_expiryTimeInMinutes),
                signingCredentials);
            _Log?.VerboseEvent(LogScenarioEvent.LoginTokenCreation, "Creating token for User {User}", new object[]{user.UserName});
            return _securityTokenHandler.WriteToken(token);
        }

        public PniUser ValidateToken(string token)
        {
            var tokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = SecurityKey,
                ValidAudience = _audience,
                ValidIssuer = _issuer,
                RequireSignedTokens = true,
            };

            // Stays null when validation throws one of the two caught token exception types, which
            // makes the method return null. Any other exception type propagates to the caller.
            ClaimsPrincipal principal = null;
            try
            {
                principal = _securityTokenHandler.ValidateToken(token, tokenValidationParameters, out _);
            }
            catch (Exception e) when (e is SecurityTokenException || e is SecurityTokenArgumentException)
            {
                _Log?.ErrorEvent(LogScenarioEvent.LoginTokenCreation, "Error while Creating token with exception: {Exception}", new object[] {e});
            }
            _Log?.DebugEvent(LogScenarioEvent.LoginTokenCreation, "Token validated successfully");
            return principal?.Claims == null ? null : ClaimsDataConverter.GetUserData(principal.Claims); 
        }

        #endregion

        #region Members

        private readonly JwtSecurityTokenHandler _securityTokenHandler;
        private string _tokenSecret;
        private int _expiryTimeInMinutes;
        private string _issuer;
        private string _audience;
        private EventLogger _Log;

        #endregion
    }
}

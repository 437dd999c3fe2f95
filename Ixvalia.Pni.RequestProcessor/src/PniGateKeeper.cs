/*
 * Decides whether an incoming request may go on to be processed. Login requests are handled here
 * and answered directly. A fixed set of general keys pass without a token. Every other request
 * needs a non-empty token that the token manager resolves to a user, and the client authorizer
 * must then approve that user. Rejections are sent back to the client through the context's
 * NotifyData, either as a status or as a warning notification. The token manager is initialized in
 * the constructor, and a static logger is shared by the instance and static members.
 */
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using System;
using System.Linq;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;

namespace Ixvalia.Pni.RequestProcessor
{
    public class PniGateKeeper : IGateKeeper
    {
        private readonly ITokenManager _tokenManager;
        private IClientAuthorizer _clientAuthorizer;
        private IUserManagement _userManagement;
        /// <summary>
        /// Static, so each constructed instance replaces the logger used by all instances and by
        /// the static IsGeneralRequest; it is null when no logger service is given, which is why
        /// every log call uses the null-conditional operator.
        /// </summary>
        private static EventLogger _Log;

        public PniGateKeeper(ITokenManager tokenManager, IUserManagement userManagement, IClientAuthorizer clientAuthorizer, ILoggerService loggerService)
        {
            _tokenManager = tokenManager;
            // Runs once per construction, before any token is created or validated here, and
            // passes a new GUID string each time.
            _tokenManager.Initalize(Guid.NewGuid().ToString(), 12 * 60, "Siemens-IxvaliaInit", "IxvaliaInit");
            _clientAuthorizer = clientAuthorizer;
            _userManagement = userManagement;
            _Log = loggerService?.EventLogger.ForClass<PniGateKeeper>().ForScenario(LogScenario.Preparing).ForSession(String.Empty);
        }
        public bool CheckRequestValidity(IClientContext clientContext, RequestTransferObject request)
        {
            // The login check comes first, so "pnikey-login" is handled as authentication even
            // though it also appears in the general list; returning false tells the caller not to
            // go on, because the reply has already been sent.
            if (IsAuthenticationRequest(request.Key))
            {
                ProcessAuthenticationRequest(clientContext, request.Data);
                return false;
            }

            if (IsGeneralRequest(request.Key))
            {
                return true;
            }

            if (!CheckTokenValidity(clientContext, request.Token))
            {
                return false;
            }

            // Assigned before the null check, so a token that resolves to no user leaves UserData
            // null instead of keeping an earlier user.
            PniUser pniUser = GetUserData(request.Token);
            clientContext.UserData = pniUser;
            if (pniUser != null)
            {
                var authorizationStatus = _clientAuthorizer.IsAuthorized(pniUser, request);
                // Any status other than Authroized sends its name as the identifier of a warning
                // to the client and rejects the request.
                if (!authorizationStatus.Equals(AuthorizationStatus.Authroized))
                {
                    var notification = new NotificationActionData()
                    {
                        MessageType = Core.Interfaces.Enums.MessageType.Warning,
                        Identifier = authorizationStatus.ToString()
                    };
                    clientContext?.NotifyData(ModelConverter.ToTransferObjectData<NotificationActionData>(notification));
                    return false;
                }
                return true;
            }
            return false;
        }

        public static bool IsGeneralRequest(string identifier)
        {
            // Matching ignores case here, unlike the exact comparison in IsAuthenticationRequest.
            var result = new[] { "pnikey-get-system-language", "pnikey-check-prereq", "pnikey-install-prereq", "pnikey-login" }.Contains(identifier, StringComparer.InvariantCultureIgnoreCase);
            _Log?.VerboseEvent(LogScenarioEvent.IsGeneralRequestIdentifier, "Request with key : {Key} is a general request", identifier);
            return result;
        }

        public PniUser GetUserData(string token)
        {
            return _tokenManager.ValidateToken(token);
        }

        private static bool CheckTokenValidity(IClientContext clientContext, string token)
        {
            // Only a null or empty token is rejected here; whether the token actually resolves to
            // a user is decided afterwards by GetUserData.
            if (string.IsNullOrEmpty(token))
            {
                _Log?.ErrorEvent(LogScenarioEvent.IsGeneralRequestIdentifier, "Request with session : {Session} and User: {User} has invalid token", clientContext.OperationsIdentifier, clientContext.UserData?.UserName);
                var pniStatus = new PniStatus();
                pniStatus.Messages.Add(new PniStatus.Message()
                {
                    Code = "User not Authenticated",
                    Description = "Invalid Request. User not Authenticated",
                    Type = Status.Error
                });
                clientContext.NotifyData(ModelConverter.ToTransferObjectData<PniStatus>(pniStatus), 100, true);
                return false;
            }
            return true;
        }
        private void ProcessAuthenticationRequest(IClientContext clientContext, TransferData requestData)
        {

            var loginInfo = ModelConverter.ToModel<LoginActionData>(requestData);
            PniUser pniUser = new PniUser();
            // Login receives a fresh user by reference and may replace it or set it to null; a
            // token is issued only when a user remains and the status is Successfull, otherwise
            // only the status is returned to the client.
            PniStatus pniStatus = _userManagement.Login(loginInfo, ref pniUser);
            string transferObject;
            if (pniUser != null)
            {
                if (pniStatus.Status.Equals(Status.Successfull))
                {
                    pniUser.Token = _tokenManager.CreateToken(pniUser);
                    _Log?.DebugEvent(LogScenarioEvent.IsGeneralRequestIdentifier, "Generated token for User {User}", clientContext.UserData?.UserName);
                    transferObject = ModelConverter.ToTransferObjectData(pniUser);
                }
                else
                {
                    transferObject = ModelConverter.ToTransferObjectData(pniStatus);
                }
            }
            else
            {
                transferObject = ModelConverter.ToTransferObjectData(pniStatus);
            }
            clientContext.NotifyData(transferObject);
        }

        private bool IsAuthenticationRequest(string identifier)
        {
            // The comparison is case-sensitive and ordinal, so "PNIKEY-LOGIN" is not treated as
            // authentication, yet it still matches the case-insensitive general list and is
            // accepted.
            return identifier.Equals("pnikey-login");
        }
    }
}

/*
 * Exercises the gatekeeper's request check directly. Each test builds a request with a key and an
 * optional token and passes it with a recording client context. It then inspects the returned
 * verdict, the messages the context recorded and the user it was given. The token manager field is
 * shared with the gatekeeper, so tokens a test creates or re-initializes are the ones the
 * gatekeeper validates.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.RequestProcessor;
using Ixvalia.Pni.Tests.BL;
using Xunit;

namespace Ixvalia.Pni.Tests.Start
{
    public class GateKeeperTests
    {
        private readonly JwtTokenManager _tokens = new JwtTokenManager(null);
        private readonly PniGateKeeper _gateKeeper;
        private readonly RecordingClientContext _context = new RecordingClientContext();

        public GateKeeperTests()
        {
            _gateKeeper = new PniGateKeeper(_tokens, null, new ClientAuthorizer(new LicenseManager()), null);
        }

        private bool Check(string key, string token = null) =>
            _gateKeeper.CheckRequestValidity(_context, new RequestTransferObject { Key = key, Token = token, Data = new TransferData { Value = "{}" } });

        [Fact]
        public void GeneralKeyPassesWithoutTokenInAnyCase()
        {
            Assert.True(Check("PNIKEY-Check-Prereq"));
            Assert.Empty(_context.Sent);
        }

        [Fact]
        public void KeyWithoutTokenIsRejectedWithStatus()
        {
            Assert.False(Check("pnikey-get-user-language"));
            var (data, hasStatus) = Assert.Single(_context.Sent);
            Assert.True(hasStatus);
            Assert.Contains("User not Authenticated", data);
        }

        [Fact]
        public void ExpiredOrMalformedTokenIsDroppedSilently()
        {
            var secret = Guid.NewGuid().ToString();
            // A negative lifetime makes the token already expired. Re-initializing with the same
            // secret keeps its signature valid, so only the expiry fails.
            _tokens.Initalize(secret, -60);
            var expired = _tokens.CreateToken(new PniUser { UserName = "admin" });
            _tokens.Initalize(secret, 60);
            // Unlike a missing token, a bad token yields false with no message sent to the client
            // and no user attached.
            Assert.False(Check("pnikey-get-user-language", expired));
            Assert.False(Check("pnikey-get-user-language", "not-a-token"));
            Assert.Empty(_context.Sent);
            Assert.Null(_context.UserData);
        }

        [Fact]
        public void ValidTokenPassesWithItsUserAndLastsTwelveHours()
        {
            var token = _tokens.CreateToken(new PniUser { UserName = "admin" });
            Assert.True(Check("pnikey-get-user-language", token));
            Assert.Equal("admin", _context.UserData.UserName);
            // xUnit builds a fresh instance per test and Initalize is not called here, so this
            // measures the manager's default lifetime. The 11.9 lower bound allows for the time
            // between creation and this check.
            var hours = (new JwtSecurityToken(token).ValidTo - DateTime.UtcNow).TotalHours;
            Assert.InRange(hours, 11.9, 12);
        }
    }
}

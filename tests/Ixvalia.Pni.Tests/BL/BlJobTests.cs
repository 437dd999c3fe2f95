/*
 * Exercises the business-layer jobs end to end: each test sends a job key and payload through a
 * ProgramHost, then checks either the client's replies or the state left in a service the host
 * resolves. The static constructor deletes the App database once, before any test, so a run starts
 * from the shipped admin account. After that, each test gets a host of its own that is disposed
 * after it. The database file persists between tests, so some tests put back what they change,
 * such as the admin password.
 */
using System;
using System.Globalization;
using System.IO;
using Ixvalia.Pni.BL.RequestHandlers;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.IO;
using Xunit;

namespace Ixvalia.Pni.Tests.BL
{
    /// <summary>
    /// The pnikey-* jobs of 009, each sent by its key through the program's container and IMediator (ProgramHost), on the App and
    /// Project DB files 025 creates beside the test assembly (the App DB is made fresh once per run).
    /// </summary>
    public class BlJobTests : IDisposable
    {
        /// <summary>
        /// Runs once per run, before the first instance, so later tests in the same run see the
        /// changes earlier tests left in the database.
        /// </summary>
        static BlJobTests()
        {
            // Two folders up from the assembly, then Project/PniAppDatabase.db; an assembly in
            // /x/bin/Debug gives /x/bin/Project/PniAppDatabase.db.
            var appDb = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(typeof(BlJobTests).Assembly.Location)),
                "Project", "PniAppDatabase.db");
            // Clears pooled connections first so no connection from this process goes on using the
            // old file after it is deleted.
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            if (File.Exists(appDb))
                File.Delete(appDb);
        }

        /// <summary>
        /// xUnit makes one instance per test, so each test gets a fresh container, which Dispose
        /// releases.
        /// </summary>
        private readonly ProgramHost _provider = new ProgramHost();

        public void Dispose() => _provider.Dispose();

        [Fact]
        public void Login_FindsTheShippedAdmin()
        {
            // Login takes the user by ref and replaces it: it is filled on success and set to null
            // on failure, as the loop below checks.
            var user = new PniUser();
            var status = _provider.Get<IUserManagement>()
                .Login(new LoginActionData { UserName = "admin", Password = "admin" }, ref user);
            Assert.Equal(Status.Successfull, status.Status);
            Assert.Equal("admin", user.UserName);

            // A wrong password and an unknown user must both fail.
            foreach (var (name, password) in new[] { ("admin", "wrong"), ("guest", "admin") })
            {
                status = _provider.Get<IUserManagement>().Login(new LoginActionData { UserName = name, Password = password }, ref user);
                Assert.NotEqual(Status.Successfull, status.Status);
                Assert.Null(user);
            }
        }

        [Fact]
        public void ChangePassword_ChecksOldAndStoresNew()
        {
            // Sends one change for admin and returns the code of the first reply.
            string Change(string old, string @new) => _provider.Answers("pnikey-change-password", 
                new { UserName = "admin", Password = old, NewPassword = @new })[0].Data.Code();
            // The order matters: the password goes to n3w-Pass and back, so admin fails in between
            // and admin/admin still logs in for later tests.
            Assert.Equal("Change-Password-OldPassword-Invalid", Change("wrong", "x1"));
            Assert.Equal("Change-Password-SameAsOld-Error", Change("admin", "admin"));
            Assert.Equal("Change-Password-Success", Change("admin", "n3w-Pass"));
            Assert.Equal("Change-Password-OldPassword-Invalid", Change("admin", "x1"));
            Assert.Equal("Change-Password-Success", Change("n3w-Pass", "admin"));
        }

        [Fact]
        public void Languages_SystemAndUser()
        {
            var system = Assert.Single(_provider.Answers("pnikey-get-system-language"));
            // The system language is the LCID of the test process's current UI culture.
            Assert.Equal(CultureInfo.CurrentUICulture.LCID, (int)system.Data["UserLanguage"]);

            // 1031 is the LCID of German (Germany).
            var changed = Assert.Single(_provider.Answers("pnikey-change-user-language", new { UserLanguage = 1031 }));
            Assert.Equal(("Change-Language-Success", true), (changed.Data.Code(), changed.HasStatus));
            // With IsOnAppStartup set, the reply comes without the status flag.
            Assert.False(_provider.Answers("pnikey-change-user-language", new { UserLanguage = 1031, IsOnAppStartup = true })[0].HasStatus);
            Assert.Equal(1031, (int)_provider.Answers("pnikey-get-user-language")[0].Data["UserLanguage"]);
        }

        [Fact]
        public void AppSettings_SaveGetAndErrors()
        {
            // A user name made unique with a GUID has no stored settings, so the get returns an
            // error status.
            var missing = Assert.Single(_provider.Answers("pnikey-get-app-settings", userName: "nobody-" + Guid.NewGuid()));
            Assert.Equal(("Appsetting-NotExist-Error", true), (missing.Data.Code(), missing.HasStatus));

            var settings = new { SelectedScanInterface = new { PhysicalAddress = "eth9" }, IpRange = "10.0.0.1-10.0.0.9", IsDcp = true, WbmPort = 8443 };
            var saved = Assert.Single(_provider.Answers("pnikey-save-app-settings", settings));
            Assert.Equal(("Appsetting-Change-Success", true), (saved.Data.Code(), saved.HasStatus));
            var got = Assert.Single(_provider.Answers("pnikey-get-app-settings")).Data;
            Assert.Equal(("eth9", "10.0.0.1-10.0.0.9", true, 8443), ((string)got["SelectedScanInterface"]["PhysicalAddress"],
                (string)got["IpRange"], (bool)got["IsDcp"], (int)got["WbmPort"]));
            // Saving settings also marks the user as having settings.
            Assert.True(_provider.Get<IUserManagement>().GetUserData("admin").IsAppSettingsAvailable);

            // NetworkAdapter is NOT NULL: SaveChanges throws DbUpdateException, which the service turns into a status.
            using var other = new ProgramHost();
            // A second host, disposed at the end of the test, sends the save for user nobody with
            // an interface that has no physical address.
            var failed = Assert.Single(other.Answers("pnikey-save-app-settings", new { SelectedScanInterface = new { }, IsDcp = true }, "nobody"));
            Assert.Equal("AppSetting-Save-Error", failed.Data.Code());
        }

        [Fact]
        public void UserDataJobs_StoreIntoTheUser()
        {
            // These jobs reply with nothing; their effect is read back from the stored user.
            Assert.Empty(_provider.Answers("pnikey-update-user-data", new { UserName = "admin", AgreedOssLicence = true, LanguageLcid = 1033, IsFirstLogin = true }));
            // 8 | 256 is 264, the column mask checked below.
            Assert.Empty(_provider.Answers("pnikey-configure-device-list-column", new { UserDeviceListColumn = 8 | 256 }));
            Assert.Empty(_provider.Answers("pnikey-save-favourite-menus", new { UserFavouriteMenus = 5 }));
            var user = _provider.Get<IUserManagement>().GetUserData("admin");
            Assert.Equal((true, 1033, 264, 5), (user.AgreedOssLicence, user.LanguageLcid, (int)user.UserDeviceListColumn, user.UserFavouriteMenus));
        }

        [Fact]
        public void StationNameEncode_ReturnsTheProfinetName()
        {
            // A name that is already valid comes back unchanged and without the status flag.
            var plain = Assert.Single(_provider.Answers("pnikey-station-name-encode", new { StationName = "plc-1" }));
            Assert.Equal(("plc-1", false), ((string)plain.Data["StationName"], plain.HasStatus));
            // A non-ASCII letter makes the name encoded, which gives it the xn- prefix.
            var encoded = (string)_provider.Answers("pnikey-station-name-encode", new { StationName = "plc-ä" })[0].Data["StationName"];
            Assert.StartsWith("xn-", encoded);
        }

        [Fact]
        public void ValidateIpRange_FileTextAndEmpty()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // Entries split at semicolons, the empty line is skipped and the invalid "bad" entry
            // is dropped, giving the two ranges joined by a comma.
            File.WriteAllLines(file, new[] { "192.168.0.1-192.168.0.9;bad", "", "10.1.1.1/24" });
            var fromFile = _provider.Answers("pnikey-validate-ip-range-import-file", new { FilePath = file })[0].Data;
            File.Delete(file);
            Assert.Equal(("192.168.0.1-192.168.0.9,10.1.1.1/24", true, true), ((string)fromFile["IpRange"], (bool)fromFile["IsValid"], (bool)fromFile["FileHasData"]));
            // A FilePath that is not a file is read as range text, with semicolons turned into
            // commas.
            Assert.Equal("10.0.0.1,10.0.0.2", (string)_provider.Answers("pnikey-validate-ip-range-import-file", new { FilePath = "10.0.0.1;10.0.0.2" })[0].Data["IpRange"]);
            // An empty FilePath gives a null data token.
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, _provider.Answers("pnikey-validate-ip-range-import-file", new { FilePath = "" })[0].Data.Type);
        }

        [Fact]
        public void SaveNonDefaultSettings_KeepsTheCredentials()
        {
            Assert.Empty(_provider.Answers("pnikey-save-non-default-settings", new { UserName = "ops", Password = "pw", SNMPVersion = 3,
                ReadCommunityString = "r", ReadwriteCommunityString = "w", SNMPV3UserName = "u", SNMPV3AuthenticationPasswordType = 2 }));
            var credentials = _provider.Get<IDeviceCredentialService>();
            var snmp = credentials.GetNonDefaultSnmpCredentials();
            Assert.Equal((3, "r", "w", "u", 2), (snmp.Version, snmp.ReadCommunityString, snmp.WriteCommunityString, snmp.UserName, snmp.AuthenticationAlgorithm));
            Assert.Equal(("ops", "pw"), (credentials.GetNonDefaultSshCredentials().UserIdentifier, credentials.GetNonDefaultSshCredentials().Password));
        }

        [Fact]
        public void PreRequisites_CheckAndInstall()
        {
            // On Linux there is no VC++ runtime to install; libpcap is installed (.ci/run).
            var check = _provider.Answers("pnikey-check-prereq");
            // The check pushes two replies, one per prerequisite.
            Assert.Equal(2, check.Count);
            Assert.Equal(1, (int)check[0].Data["IsVisualCppInstalled"]);
            Assert.Equal((1, true), ((int)check[1].Data["IsPCapInstalled"], (bool)check[1].Data["ActionCompleted"]));
            // Both fields are sent as -1, and the one reply reports both as 1, since both
            // prerequisites are already present here.
            var install = Assert.Single(_provider.Answers("pnikey-install-prereq", new { IsPCapInstalled = -1, IsVisualCppInstalled = -1 })).Data;
            Assert.Equal((1, 1, true), ((int)install["IsPCapInstalled"], (int)install["IsVisualCppInstalled"], (bool)install["ActionCompleted"]));
        }

        [Fact]
        public void OpenDocuments_GoToTheSystemViewer()
        {
            // A recording xdg-open first on PATH stands for the desktop's viewer.
            var bin = Directory.CreateTempSubdirectory().FullName;
            var log = Path.Combine(bin, "opened");
            // The script appends its first argument, the path to open, as one line of the log.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + log + "\n");
            // Read and execute for the owner only, which is enough for the process to run it.
            File.SetUnixFileMode(Path.Combine(bin, "xdg-open"), UnixFileMode.UserRead | UnixFileMode.UserExecute);
            var path = Environment.GetEnvironmentVariable("PATH");
            // Put first on PATH so this script is found before any system xdg-open.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Assert.Empty(_provider.Answers("pnikey-open-online-help", new { UserLanguage = 1033 }));
                Assert.Empty(_provider.Answers("pnikey-open-license-agreement", new { UserLanguage = 1031, DocumentType = 2 }));
                Assert.Empty(_provider.Answers("pnikey-check-app-security"));
                // The log lines can arrive after the replies, so poll up to 50 times at 100 ms, 5
                // s in all, until two lines are there.
                for (var i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 2); i++)
                    System.Threading.Thread.Sleep(100);
            }
            finally
            {
                // Restored in finally so a failed job does not leave the script on PATH for later
                // tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }
            // The document paths are built from the folder of the request-handler assembly.
            var asmDir = Path.GetDirectoryName(typeof(GetSystemLanguageRequest).Assembly.Location);
            var opened = File.ReadAllLines(log);
            // Three jobs but two opened paths: the security check opens nothing.
            Assert.Equal(2, opened.Length);
            // LCID 1033 maps to the en-En help folder.
            Assert.Contains(Path.Combine(asmDir, "online-help", "OH_IXVALIA-PNI_HTML5", "en-En", "index.html"), opened);
            // The license PDF sits one folder above the assembly; GetFullPath folds the ".." away
            // so the path matches the logged line.
            Assert.Contains(Path.GetFullPath(Path.Combine(asmDir, "..", "SoftwareAgreement", "License_0.pdf")), opened);
        }
    }
}

/*
 * Checks at run time that three files shipped with the application are present and unchanged.
 * GetSecurityData lists each file with a folder path built relative to the folder of the running
 * assembly, a salt and an expected hash. IsValid reads each file as UTF-8 text, hashes it with its
 * salt through PersisenceUtils.CalculateHash, and compares the result with the expected value. The
 * first missing file or mismatched hash is logged and ends the check with false. True is returned
 * only when every listed file passes.
 */
using System.IO;
using System.Reflection;
using System.Text;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.BL.Services
{
    public class ApplicationIntegrityChecker
    {
        public static bool IsValid()
        {
            // IsValid is static, so the logger is taken from ServicesFacade. If no logger service
            // is set, log is null and failures still return false, just without a log entry.
            var log = ServicesFacade.LoggerService?.EventLogger?.ForClass<ApplicationIntegrityChecker>()
                .ForScenario(LogScenario.SystemSetup).ForSession(string.Empty);

            var securityData = GetSecurityData();
            foreach (var applicationSecurityModel in securityData)
            {
                // The path is built by plain concatenation, so each Location must end with a
                // separator, as every entry in GetSecurityData does.
                if (File.Exists(applicationSecurityModel.Location + applicationSecurityModel.FileName))
                {
                    // The file is hashed as decoded text, so any change to its content, including
                    // its line endings, changes the result.
                    var hashkey = PersisenceUtils.CalculateHash(File.ReadAllText(
                            applicationSecurityModel.Location + applicationSecurityModel.FileName, Encoding.UTF8),
                        applicationSecurityModel.Salt);

                    // The static object.Equals calls string.Equals here, so the two hash strings
                    // are compared by value.
                    if (!Equals(applicationSecurityModel.Hash, hashkey))
                    {
                        log?.ErrorEvent(LogScenarioEvent.ApplicationIntegrityCheckError,
                            "Needed file {File} hash check failed", applicationSecurityModel.FileName);
                        return false;
                    }
                    continue;
                }

                log?.ErrorEvent(LogScenarioEvent.ApplicationIntegrityCheckError,
                    "Neeed file {File} does not exist", applicationSecurityModel.FileName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// To add a file to the check, add an entry here whose Hash was computed with CalculateHash
        /// over that file's UTF-8 text and the same Salt.
        /// </summary>
        private static System.Collections.Generic.List<ApplicationSecurityModel> GetSecurityData()
        {
            var securityModelList = new System.Collections.Generic.List<ApplicationSecurityModel>();
            // The app.asar entry points two folders above the assembly folder. The Requests.json
            // entry goes one folder up and then into Meta/Requests, and DeviceConfiguration.ini
            // sits in the assembly folder itself.
            var appAsarModel = new ApplicationSecurityModel
            {
                FileName = "app.asar",
                Location = Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName +
                           "\\..\\..\\",
                Salt = "pni_app_salt_256",
                Hash = "X9d+ZkqtirtYOlO7AtOTbBQ93AleNcDTprk13yrZ7q5wbmlfYXBwX3NhbHRfMjU2"
            };
            securityModelList.Add(appAsarModel);

            var requestsModel = new ApplicationSecurityModel
            {
                FileName = "Requests.json",
                Location = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() +
                           "\\..\\/Meta/Requests/",
                Salt = "pni_app_requests_256",
                Hash = "glBkORxy6/0vPN0Pfg7H9uWtL+hPHO3GrB/tKl0nRCVwbmlfYXBwX3JlcXVlc3RzXzI1Ng=="
            };
            securityModelList.Add(requestsModel);

            var DCPConfigModel = new ApplicationSecurityModel
            {
                FileName = "DeviceConfiguration.ini",
                Location = Directory.GetParent(Assembly.GetExecutingAssembly().Location)?.ToString() +
                           "\\",
                Salt = "pni_app_Deviceconfig_256",
                Hash = "h+p4BckZ1gUElKulB2nN/pUifqspvavLYM5SIyfeddJwbmlfYXBwX0RldmljZWNvbmZpZ18yNTY="
            };
            securityModelList.Add(DCPConfigModel);
            return securityModelList;
        }
    }
}

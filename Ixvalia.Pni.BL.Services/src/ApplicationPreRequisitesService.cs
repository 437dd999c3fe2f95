/*
 * Checks for and installs two prerequisites of the application: a packet-capture driver and the
 * Visual C++ runtime. Each Check method returns 1 when its prerequisite is found and -1 otherwise.
 * Each Install method runs a bundled installer from the PreRequisites folder through cmd.exe and
 * waits for it to end. It then runs the matching check again, so the caller gets the same 1 or -1
 * result. After the VC++ runtime has been confirmed, the IO service is initialized again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.BL.Services
{
    public class ApplicationPreRequisitesService : IApplicationPreRequisitesService
    {
        public ApplicationPreRequisitesService(INetworkDiscovery networkDiscovery, IIOService ioService,
            ILoggerService logger)
        {
            _NetworkDiscovery = networkDiscovery;
            _IoService = ioService;
            _Log = logger?.EventLogger?.ForClass<ApplicationPreRequisitesService>()
                ?.ForScenario(LogScenario.SystemSetup)?.ForSession(string.Empty);
        }

        /// <summary>
        /// The folder is resolved on first use as PreRequisites, one level above the assembly
        /// folder, and is cached in _PreRequisitesPath for later calls.
        /// </summary>
        public string PreRequisitesPath
        {
            get
            {
                if (string.IsNullOrEmpty(_PreRequisitesPath))
                {
                    var workingDirectory = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
                    _PreRequisitesPath = Path.Combine(workingDirectory, "..", "PreRequisites");
                }

                return _PreRequisitesPath;
            }
        }

        /// <summary>
        /// The answer comes from the network discovery layer. InstallPCap passes forceCheck as true
        /// when it checks again after installing.
        /// </summary>
        public int CheckPCapIsInstallation(bool forceCheck = false)
        {
            if (_NetworkDiscovery.IsPcapInstalled(forceCheck))
            {
                _Log?.InfoEvent(LogScenarioEvent.ApplicationPreRequisite, "PCap install check success");
                return 1;
            }

            _Log?.ErrorEvent(LogScenarioEvent.ApplicationPreRequisite, "PCap install check failed");
            return -1;
        }

        public int CheckVcppInstalled()
        {
            // The VC++ runtime and its registry key exist on Windows only; elsewhere there is none to install.
            if (!OperatingSystem.IsWindows())
            {
                return 1;
            }

            // The key is opened read-only, and its absence counts as the runtime not being
            // installed.
            RegistryKey keys =
                Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\DevDiv\\VC\\Servicing\\14.0\\RuntimeMinimum", false);

            if (keys == null)
            {
                _Log?.ErrorEvent(LogScenarioEvent.ApplicationPreRequisite,
                    "VC++ not installed. Could not find registry key at {RegLocation}",
                    "SOFTWARE\\Microsoft\\DevDiv\\VC\\Servicing\\14.0\\RuntimeMinimum");
                return -1;
            }

            var vcppRuntimeVersion = keys.GetValue("Version");
            // Only a Version value that starts with "14" counts as installed. For example, "14.0"
            // returns 1, while a missing value or one starting with anything else returns -1. The
            // cast requires the stored value to be a string.
            if (vcppRuntimeVersion != null && ((string) vcppRuntimeVersion).StartsWith("14"))
            {
                _Log?.InfoEvent(LogScenarioEvent.ApplicationPreRequisite, "VC++ install check success");
                return 1;
            }

            _Log?.ErrorEvent(LogScenarioEvent.ApplicationPreRequisite, "VC++ install check failed");
            return -1;
        }

        public int InstallPCap()
        {
            _Log?.DebugEvent(LogScenarioEvent.ApplicationPreRequisite, "Installing WinPCap Version 10.2.5002");

            // InstallPreRequisite reports no outcome, so success is judged only by the check at
            // the end of this method.
            InstallPreRequisite("Win10Pcap-v10.2-5002.msi");

            _Log?.InfoEvent(LogScenarioEvent.ApplicationPreRequisite, "Installed WinPCap Version 10.2.5002");

            return CheckPCapIsInstallation(true);
        }

        public int InstallVisualCpp()
        {
            _Log?.DebugEvent(LogScenarioEvent.ApplicationPreRequisite,
                "Installing VC++ Redistributable 2015-2019");

            // Passing isMsi as false runs the executable by name rather than through msiexec.
            InstallPreRequisite("VisualCpp_2015-2019_redist.x64.exe", false);

            _Log?.InfoEvent(LogScenarioEvent.ApplicationPreRequisite, "Installed VC++ Redistributable 2015-2019");

            var result = CheckVcppInstalled();

            // The IO service is reinitialized only once the runtime is confirmed, so a failed
            // install leaves the service as it was.
            if (result.Equals(1))
            {
                _Log?.InfoEvent(LogScenarioEvent.ApplicationPreRequisite, "Re Initializing IO Service");
                _IoService.Initialize();
            }

            return result;
        }

        /// <summary>
        /// Builds a cmd.exe /c command line that runs in the PreRequisites folder. For an MSI the
        /// command is "msiexec /i Win10Pcap-v10.2-5002.msi"; for the VC++ case it is just
        /// "VisualCpp_2015-2019_redist.x64.exe".
        /// </summary>
        private void InstallPreRequisite(string installerName, bool isMsi = true)
        {
            //Set Process Args.
            var installCommandArgs = string.Empty;
            if (isMsi)
            {
                installCommandArgs += "msiexec /i ";
            }

            installCommandArgs += installerName;

            var process = new Process();

            //Get the Prerequisites Folder Path
            var workingDirectory = PreRequisitesPath;

            // When the PreRequisites folder is missing, nothing runs and no error is raised; the
            // caller learns this only from the check that follows.
            if (Directory.Exists(workingDirectory))
            {
                var startInfo = new ProcessStartInfo("cmd.exe", " /c " + installCommandArgs)
                {
                    WorkingDirectory = workingDirectory,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    RedirectStandardError = true,
                    UseShellExecute = false
                };

                process.StartInfo = startInfo;

                process.Start();


                // WaitForExit blocks the calling thread until the process ends, so the follow-up
                // check runs after the installer has finished.
                process.WaitForExit();
            }
        }

        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IIOService _IoService;
        private Ixvalia.Pni.Logger.EventLogger _Log;

        private string _PreRequisitesPath;
    }
}

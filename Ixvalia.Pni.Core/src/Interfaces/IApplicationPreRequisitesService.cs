/*
 * Checks for and installs the packet-capture driver and the Visual C++ runtime, reporting integer
 * codes.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IApplicationPreRequisitesService
    {
        int CheckPCapIsInstallation(bool forceCheck = false);

        int CheckVcppInstalled();

        int InstallPCap();

        int InstallVisualCpp();
    }
}

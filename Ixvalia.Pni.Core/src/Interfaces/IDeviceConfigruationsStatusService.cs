/*
 * Client contexts register under an operations identifier with an operation count and an extra
 * identifier, and unregister by that identifier. Status updates are passed in as
 * DeviceConfigurationStatus.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IDeviceConfigruationsStatusService
    {
        void RegisterClientContext(
            string operationsIdentifier,
            IClientContext clientContext,
            int numberOfOperations,
            string additionalIdentifier);

        void UnRegisterClientContext(string operationsIdentifier);

        void SendConfigruationStatus(DeviceConfigurationStatus status);
    }
}

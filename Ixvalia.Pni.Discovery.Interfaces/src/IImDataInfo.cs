/*
 * Exposes seven IM data text fields, each as a tuple pairing the string with an isInitialized
 * flag, so an unset field can be told apart from an empty one.
 */
namespace Ixvalia.Pni.Discovery.Interfaces
{
  public interface IImDataInfo
  {
    (bool isInitialized, string orderId) OrderId { get; }

    (bool isInitialized, string serialNumber) SerialNumber { get; }

    (bool isInitialized, string firmwareVersion) FirmwareVersion { get; }

    (bool isInitialized, string plantDesignation) PlantDesignation { get; }

    (bool isInitialized, string locationIdentifier) LocationIdentifier { get; }

    (bool isInitialized, string installationDate) InstallationDate { get; }

    (bool isInitialized, string additionalInfo) AdditionalInfo { get; }
  }
}

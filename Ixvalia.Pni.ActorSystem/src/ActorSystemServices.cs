/*
 * Holds process-wide static services for the actor classes; LoggerService is read with
 * null-conditional access, so it may be left unset.
 */
namespace Ixvalia.Pni.ActorSystem
{
  using Ixvalia.Pni.IO;
  using Ixvalia.Pni.Logger;
  using Utilities;

  public static class ActorSystemServices
  {
    public static IDeviceCredentialService CredentialsService { get; set; }

    public static IFirmwareParsingManagement FirmwareParsingService { get; set; }

    public static ILoggerService LoggerService { get; set; }
  }
}

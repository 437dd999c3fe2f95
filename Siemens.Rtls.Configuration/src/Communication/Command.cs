using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration.Communication
{
    /// <summary>
    /// One service request as SMGR builds it: service type, DIAG command type, APK number and the
    /// three APK parameters.
    /// </summary>
    public class Command
    {
        public int ServiceType { get; private set; }
        public int CommandType { get; private set; }
        public byte APKNumber { get; private set; }
        public short Parameter1 { get; private set; }
        public short Parameter2 { get; private set; }
        public uint Parameter3 { get; private set; }

        public Command(int serviceType, int commandType = 0, byte apkNumber = 0, short parameter1 = 0, short parameter2 = 0, uint parameter3 = 0)
        {
            ServiceType = serviceType;
            CommandType = commandType;
            APKNumber = apkNumber;
            Parameter1 = parameter1;
            Parameter2 = parameter2;
            Parameter3 = parameter3;
        }
    }

    /// <summary>
    /// Fixed commands that are not dataset parameters: the ID block of the main CPU, and the save
    /// and reset APKs sent before a soft reset.
    /// </summary>
    public static class CommandCollection
    {
        public const byte APK_SaveToPMEM = 0x30;
        public const byte APK_SaveToEED = 0x31;
        public const byte APK_SoftReset = 0x32;

        public static readonly Command IDBlockMainCPU = new Command(SMGR.ServiceTypes.IDBLOCK);
        public static readonly Command SaveToPMEM = new Command(SMGR.ServiceTypes.DIAG, SMGR.Commands.CALL_SAPK, APK_SaveToPMEM);
        public static readonly Command SaveToEED = new Command(SMGR.ServiceTypes.DIAG, SMGR.Commands.CALL_SAPK, APK_SaveToEED);
        public static readonly Command SoftReset = new Command(SMGR.ServiceTypes.DIAG, SMGR.Commands.CALL_SAPK, APK_SoftReset);
    }
}

/*
 * Enumerations for the commands, device states, error codes and actions exchanged in device
 * configuration. Most of them start at 1, so a default value of 0 matches no named member.
 * InternalCommandsErros and TCPState start at 0 instead. The XPort actor receives XPortCommands
 * and XPortState as messages and reports XPortState values back to its parent.
 */
namespace Siemens.Rtls.Configuration
{
    public enum DevicesState
    {
        Busy = 1,
        Ready,
        Rebooting
    }

    public enum InternalCommands
    {
        GetIDBlock = 1,
        Connect,
        GetMAC,
        GetValue,
        SetValue,
        GetState,
        GetDataset,
        EnableXportAutoConnect,
        DisableXportAutoConnect,
        HandleSendQueue,
        SoftReset,
        TCPDisconnct
    }

    public enum InternalCommandsErros
    {
        Success = 0,
        TCPConnectTimedOut = 1,
        TCPNotConnected = 2,
        XPortTimedOut = 3,
        DatasetNull = 4,
        MessageBlockError = 5,
    }

    public enum RTLSDeviceAction
    {
        IDBlockReceived = 1,
        MessageReceived,
        MessageBlockReceived,
        TCPConnected,
        TCPTimedOut,
        DeviceAddressReceived,
        InitRequestReceived,
        XPortInitialized,
        XPortTimedOut
    }

    public enum ReceiveCommands
    {
        ReceivedIDBlock = 1,
        ReceivedDeviceAddress
    }

    public enum TCPState
    {
        Connected = 0,
        Disconnected,
        PeerClosed,
        Closing,
    }

    public enum XPortCommands
    {
        GetSetupRecord = 1,
        DisableNode,
        EnableNode,
        Test,
    }

    public enum XPortState
    {
        /// <summary>
        /// XPort uses NotDefined both as the default Action of a new XPortResult and as its reply
        /// to an unrecognised command.
        /// </summary>
        NotDefined = 1,
        WaitingForRestart,
        Restarted,
        SetupRecordReceived,
        Testing,
        Timeout,
        Unknown,
    }
}

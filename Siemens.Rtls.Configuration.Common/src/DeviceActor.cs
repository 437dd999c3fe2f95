/*
 * An Akka actor that reads or writes one network setting per request on a device, through a shared
 * RTLSConfiguration object, and reports each outcome to a service actor. A configuration tuple is
 * handled in order: ping the device, scope the logger, register and connect it, then either read
 * its DHCP flag and serial number, MLFB, firmware version and device type (Get) or write one
 * parameter. Each reply is a tuple of this actor, a device, the configuration type and a result.
 * The address of the last device connected this way is kept for a later "SoftReset" string
 * message, which reconnects if needed and calls SaveAndSoftReset. Calls into the configuration
 * object are bracketed by DisableTheConsoleLogging and EnableTheConsoleLogging, which swap the
 * process-wide Console.Out.
 */
using Akka.Actor;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Siemens.Rtls.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace Siemens.Rtls.Configuration.Common
{
    /// <summary>
    /// All message handlers are registered once in the constructor; Akka hands an actor one message
    /// at a time, so the mutable fields below are only touched by one handler at a time.
    /// </summary>
    public class DeviceActor : ReceiveActor
    {   
        #region constants
        /// <summary>
        /// Text of the string message that triggers a save and soft reset, compared ignoring case;
        /// any other string is accepted and does nothing beyond re-scoping the logger.
        /// </summary>
        private const string _SoftReset = "SoftReset";
        /// <summary>
        /// These parameter names are the keys passed to RTLSConfiguration.GetValue and SetValue;
        /// each set case writes exactly one of them.
        /// </summary>
        private const string _Dhcp = "DHCP";
        private const string _DeviceIp = "IP_Addr";
        private const string _SubnetMaskDepth = "SubnetMaskDepth";
        private const string _GatewayIp = "IP_GatewayAddr";
        private const string _LocatingManagerIp = "IP_RemoteAddr";
        /// <summary>
        /// Device type reported when the MLFB is null or is not in the matcher's table.
        /// </summary>
        private const string DefaultDeviceType = "RTLS";
        #endregion constants
        /// <summary>
        /// Receives every reply: success and failure tuples from configuration requests, and
        /// forwarded three-element results.
        /// </summary>
        internal IActorRef _RtlsServiceActor;
        private RTLSConfiguration _RtlsConfiguration;
        private MlfbToDeviceTypeMatcher _MlfbToDeviceTypMatcher;
        /// <summary>
        /// Address of the device last connected by a configuration message. It starts as
        /// IPAddress.Any, which the soft-reset handler treats as nothing to reset, and is set only
        /// after the ping and connection both succeed, so a failed request leaves the previous
        /// address in place.
        /// </summary>
        internal IPAddress _DeviceIpForSoftReset;
        private ILoggerService _Logger;

        private Ixvalia.Pni.Logger.EventLogger _Log;
        /// <summary>
        /// Operation id of the most recent configuration message; the soft-reset handler reuses it
        /// for its log session and its reconnect, so a reset is attributed to that last operation.
        /// </summary>
        private string _OperationsIdentifier;
        /// <summary>
        /// Text of the configured logging level, read once here. Only the exact, case-sensitive
        /// value "Information" makes DisableTheConsoleLogging silence the console; a null value
        /// leaves console output alone.
        /// </summary>
        private string _LogLevel;
        public DeviceActor(IActorRef rtlsServiceActor, RTLSConfiguration rtlsConfig, ILoggerService logger)
        {
            _Logger = logger;
            _Log = _Logger.EventLogger.ForClass<DeviceActor>();
            // The direct cast throws InvalidCastException if LoggingLevel is a non-null object of
            // another type; the null-conditional only covers a null LoggingLevel.
            _LogLevel = ((ConfigurationSection)_Logger.LoggingLevel)?.Value;
            _RtlsServiceActor = rtlsServiceActor;
            _RtlsConfiguration = rtlsConfig;
            _MlfbToDeviceTypMatcher = new MlfbToDeviceTypeMatcher();
            _DeviceIpForSoftReset = IPAddress.Any;
            // Handles one read or write request. The reachability check and the connection step
            // both gate the work: a failure in either replies Failure with the unchanged device
            // and stops before the soft-reset address is recorded.
            Receive<(IRtlsDevice device, object configData, ConfigurationType configType, string operationsIdentifier)>(configurationDevice => {
                _OperationsIdentifier = configurationDevice.operationsIdentifier;
                // A failed ping replies before the logger is scoped to this operation's session,
                // and nothing is logged for it here.
                if (!CheckForDeviceReachability(configurationDevice.device))
                {
                    _RtlsServiceActor.Tell((Self, configurationDevice.device, configurationDevice.configType, ConfigurationResult.Failure));
                    return;
                }
                // The logger is re-scoped from its current value on every message, so its session
                // and scenario follow the latest request.
                _Log = _Log.ForSession(_OperationsIdentifier);
                if (configurationDevice.configType.Equals(ConfigurationType.Get)) { 
                    _Log = _Log.ForScenario(LogScenario.DiscoveringDevice);
                }else {
                    _Log = _Log.ForScenario(LogScenario.ConfiguringDevice);
                }
                _Log.InfoEvent(LogScenarioEvent.DefaultLogScenario, "Inside the DeviceActor: going for the configuration of {deviceIp}, config type: {configType} and config value : {configValue} and operstion_id : {op_id}", configurationDevice.device.DeviceIpAddress, configurationDevice.configType, configurationDevice.configData == null ? string.Empty : configurationDevice.configData, _OperationsIdentifier);

                // ConnectToTheDevice registers the device under its own port and connects over TCP
                // if it is not already connected, retrying once with AutoDisableEnable set.
                if (!ConnectToTheDevice(configurationDevice.device.DeviceIpAddress.ToString(), configurationDevice.device.OwnPort, _OperationsIdentifier)) {
                    _RtlsServiceActor.Tell((Self, configurationDevice.device, configurationDevice.configType, ConfigurationResult.Failure));
                    return;
                }

                _DeviceIpForSoftReset = configurationDevice.device.DeviceIpAddress;

                switch (configurationDevice.configType)
                {
                    // NoOperation is rejected only after the device has been pinged and connected
                    // and its address recorded; the thrown exception goes to the actor's
                    // supervisor and the service actor gets no reply.
                    case ConfigurationType.NoOperation:
                        _Log.ErrorEvent(LogScenarioEvent.DefaultLogScenario, "Invalid operation");
                        throw new Exception("Invalid operation");
                    case ConfigurationType.Get:
                        var device = configurationDevice.device;
                        var DeviceIp = device.DeviceIpAddress.ToString();
                        // Console output may be silenced while the DHCP flag and the parameter set
                        // are read; both reads and the extraction finish before Console.Out is
                        // restored.
                        DisableTheConsoleLogging();
                        
                        var dhcp = (byte[])_RtlsConfiguration.GetValue(DeviceIp, _Dhcp);
                        var deviceParameters = _RtlsConfiguration.GetElementaryDeviceParameters(DeviceIp);
                        Dictionary<AdditionalParameters, string> aditionalParamsOfDevice = ExtractTheAdditionalParameters(deviceParameters);
                        EnableTheConsoleLogging();

                        // Only a non-null array whose first byte is 1 counts as enabled: {1} gives
                        // true, while {0} or null gives false.
                        bool dhcpResult = (dhcp != null && dhcp[0] == 1);

                        _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "The result of getting the dhcp parameter is : {dhcpResult}", dhcpResult);

                        // Network fields are copied from the incoming device; only EnableDhcp and
                        // the four strings come from the device reads. The dictionary lookups
                        // cannot miss, because ExtractTheAdditionalParameters adds all four keys
                        // on every path that returns.
                        var rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                        {
                            DeviceIpAddress = device.DeviceIpAddress,
                            MacAddress = device.MacAddress,
                            SubnetMaskDepth = device.SubnetMaskDepth,
                            GatewayIpAddress = device.GatewayIpAddress,
                            EnableDhcp = dhcpResult,
                            LocatingManagerIpAddress = device.LocatingManagerIpAddress,
                            DeviceType = aditionalParamsOfDevice[AdditionalParameters.DeviceType],
                            Mlfb = aditionalParamsOfDevice[AdditionalParameters.MlfbNumber],
                            SerialNumber = aditionalParamsOfDevice[AdditionalParameters.SerialNumber],
                            FirmwareVersion = aditionalParamsOfDevice[AdditionalParameters.FirmwareVersion]
                        });
                        _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                            "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}",
                            rtlsDevice.DeviceIpAddress, configurationDevice.configType, ConfigurationResult.Success);

                        // The TCP link is closed after a Get, while the set cases leave it open;
                        // the result is only logged and does not change the reply.
                        var isDisconnected = _RtlsConfiguration.TCPDisconnct(DeviceIp);

                        // Blocks this actor's thread for one second after the disconnect, so the
                        // Success reply is sent at least a second later and no other message is
                        // handled meanwhile.
                        System.Threading.Thread.Sleep(1000);

                        _Log.InfoEvent(LogScenarioEvent.TestAuxillaryData, "The device {device} is disconnected ? {isDisconnected}",
                            DeviceIp, isDisconnected);

                        _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));

                        break;
                    case ConfigurationType.BaseIp:
                        device = configurationDevice.device;
                        // configData must be an IPAddress whose text has four dot-separated parts:
                        // another type makes the as-cast null and ToString throws
                        // NullReferenceException, and fewer parts make the loop throw
                        // IndexOutOfRangeException.
                        IPAddress configValue = configurationDevice.configData as IPAddress;

                        byte[] baseIpArray = new byte[4];
                        string[] octetArray = configValue.ToString().Split('.');
                        _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "config octet length : {length}", octetArray.Length);

                        for (int index = 0; index < baseIpArray.Length; index++)
                        {
                            baseIpArray[index] = Convert.ToByte(int.Parse((octetArray[index])));
                        }

                        _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "The set device ip data length : {length}", baseIpArray.Length);
                        DisableTheConsoleLogging();

                        // SetValue's boolean picks the reply: true sends a new device built with
                        // the written value, false sends the unchanged incoming device with
                        // Failure.
                        if (_RtlsConfiguration.SetValue(device.DeviceIpAddress.ToString(), _DeviceIp, baseIpArray))
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "The object id of rtlsconfiguration during set : {hash}", this._RtlsConfiguration.GetHashCode());
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Device {Ip} Parameter set with {configData}", device.DeviceIpAddress, configValue);
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Success);

                            // DeviceIpAddress is the newly written address, and EnableDhcp is
                            // reported as false rather than read back from the device.
                            rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                            {
                                DeviceIpAddress = (IPAddress)configurationDevice.configData,
                                MacAddress = device.MacAddress,
                                SubnetMaskDepth = device.SubnetMaskDepth,
                                GatewayIpAddress = device.GatewayIpAddress,
                                EnableDhcp = false,
                                LocatingManagerIpAddress = device.LocatingManagerIpAddress
                            });
                            _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Failure);
                            _RtlsServiceActor.Tell((Self, device, configurationDevice.configType, ConfigurationResult.Failure));
                        }

                        break;
                    case ConfigurationType.SubnetMask:
                        device = configurationDevice.device;
                        // configData must be a boxed int, or the unboxing cast throws
                        // InvalidCastException; a depth of 24, for example, is written as the
                        // single byte {24}.
                        int configSubnetMaskDepth = (int)configurationDevice.configData;
                        byte[] configSubnetMaskData = new byte[1];
                        configSubnetMaskData[0] = (byte)configSubnetMaskDepth;
                        DisableTheConsoleLogging();

                        if (_RtlsConfiguration.SetValue(device.DeviceIpAddress.ToString(), _SubnetMaskDepth, configSubnetMaskData))
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Success);

                            // The reply reports the requested depth as the int from the request,
                            // not the byte that was written.
                            rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                            {
                                DeviceIpAddress = device.DeviceIpAddress,
                                MacAddress = device.MacAddress,
                                SubnetMaskDepth = configSubnetMaskDepth,
                                GatewayIpAddress = device.GatewayIpAddress,
                                EnableDhcp = false,
                                LocatingManagerIpAddress = device.LocatingManagerIpAddress
                            });
                            _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}",
                                device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Failure);
                            _RtlsServiceActor.Tell((Self, device, configurationDevice.configType, ConfigurationResult.Failure));
                        }

                        break;
                    case ConfigurationType.GatewayIp:
                        device = configurationDevice.device;
                        configValue = configurationDevice.configData as IPAddress;

                        // Same four-octet conversion as the BaseIp case, with the same
                        // requirements on configData.
                        byte[] gatewayIpArray = new byte[4];
                        octetArray = configValue.ToString().Split('.');

                        for (int index = 0; index < gatewayIpArray.Length; index++)
                        {
                            gatewayIpArray[index] = Convert.ToByte(int.Parse((octetArray[index])));
                        }
                        DisableTheConsoleLogging();

                        if (_RtlsConfiguration.SetValue(device.DeviceIpAddress.ToString(), _GatewayIp, gatewayIpArray))
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Success);

                            // Only GatewayIpAddress takes the new value in the reported device;
                            // EnableDhcp is again reported as false.
                            rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                            {
                                DeviceIpAddress = device.DeviceIpAddress,
                                MacAddress = device.MacAddress,
        
                                SubnetMaskDepth = device.SubnetMaskDepth,
                                GatewayIpAddress = (IPAddress)configurationDevice.configData,
                                EnableDhcp = false,
                                LocatingManagerIpAddress = device.LocatingManagerIpAddress
                            });
                            _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}",
                                device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Failure);
                            _RtlsServiceActor.Tell((Self, device, configurationDevice.configType, ConfigurationResult.Failure));
                        }

                        break;
                    case ConfigurationType.LocatingManagerIp:
                        device = configurationDevice.device;
                        configValue = configurationDevice.configData as IPAddress;

                        // Same four-octet conversion as BaseIp, here for the address written under
                        // the IP_RemoteAddr parameter.
                        byte[] lmIpArray = new byte[4];
                        octetArray = configValue.ToString().Split('.');

                        for (int index = 0; index < lmIpArray.Length; index++)
                        {
                            lmIpArray[index] = Convert.ToByte(int.Parse((octetArray[index])));
                        }
                        DisableTheConsoleLogging();

                        if (_RtlsConfiguration.SetValue(device.DeviceIpAddress.ToString(), _LocatingManagerIp, lmIpArray))
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Success);

                            // Only LocatingManagerIpAddress takes the new value in the reported
                            // device; EnableDhcp is reported as false.
                            rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                            {
                                DeviceIpAddress = device.DeviceIpAddress,
                                MacAddress = device.MacAddress,

                                SubnetMaskDepth = device.SubnetMaskDepth,
                                GatewayIpAddress = device.GatewayIpAddress,
                                EnableDhcp = false,
                                LocatingManagerIpAddress = (IPAddress)configurationDevice.configData
                            });
                            _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}",
                                device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Failure);
                            _RtlsServiceActor.Tell((Self, device, configurationDevice.configType, ConfigurationResult.Failure));
                        }

                        break;
                    case ConfigurationType.EnableDhcp:
                        device = configurationDevice.device;
                        // configData must be a boxed bool; true is written as {1} and false as
                        // {0}, the same encoding the Get case reads back.
                        bool configValueBool = (bool)(configurationDevice.configData);

                        byte[] dhcpData;
                        if (configValueBool)
                        {
                            dhcpData = new byte[] { 1 };
                        }
                        else
                        {
                            dhcpData = new byte[] { 0 };
                        }

                        DisableTheConsoleLogging();

                        if (_RtlsConfiguration.SetValue(device.DeviceIpAddress.ToString(), _Dhcp, dhcpData))
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}", device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Success);

                            // The only set case whose reply takes EnableDhcp from the request
                            // instead of reporting false.
                            rtlsDevice = Extensions.GetRtlsDevice(new RtlsDeviceData()
                            {
                                DeviceIpAddress = device.DeviceIpAddress,
                                MacAddress = device.MacAddress,
                                SubnetMaskDepth = device.SubnetMaskDepth,
                                GatewayIpAddress = device.GatewayIpAddress,
                                EnableDhcp = (bool)configurationDevice.configData,
                                LocatingManagerIpAddress = device.LocatingManagerIpAddress
                            });
                            _RtlsServiceActor.Tell((Self, rtlsDevice, configurationDevice.configType, ConfigurationResult.Success));
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                                "Inside the DeviceActor: sending the response back to the rtlsService actor {deviceIp}, {configType}, {configResponse}",
                                device.DeviceIpAddress,
                                configurationDevice.configType, ConfigurationResult.Failure);
                            _RtlsServiceActor.Tell((Self, device, configurationDevice.configType, ConfigurationResult.Failure));
                        }

                        break;
                    default:
                        // An enum value not listed above throws here, after the device has already
                        // been connected and recorded, and no reply is sent.
                        throw new ArgumentOutOfRangeException(nameof(configurationDevice), configurationDevice, null);
                }
            });
            // Three-element result tuples, from any sender, are passed to the service actor
            // unchanged.
            Receive<(IRtlsDevice, ConfigurationType, ConfigurationResult)>(configResponse =>
            {
                _RtlsServiceActor.Tell(configResponse);
            });
            // Every string message re-scopes the logger using the last stored operation id; only
            // SoftReset, in any letter case, goes further.
            Receive<string>(command =>
            {
                _Log = _Log.ForSession(_OperationsIdentifier);
                _Log = _Log.ForScenario(LogScenario.ConfiguringDevice);
                if (command.Equals(_SoftReset, StringComparison.InvariantCultureIgnoreCase))
                {
                    _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                        "Going for a soft reset of the device : {_DeviceIpForSoftReset}", _DeviceIpForSoftReset);

                    // IPAddress does not overload ==, so this compares references; it matches the
                    // IPAddress.Any instance stored in the constructor until a configuration
                    // message replaces it.
                    if (_DeviceIpForSoftReset == null || _DeviceIpForSoftReset == IPAddress.Any)
                    {
                        return;
                    }

                    DisableTheConsoleLogging();
                    // The stored connection state decides whether a reconnect is needed before the
                    // reset.
                    var isConnected = _RtlsConfiguration.GetState(_DeviceIpForSoftReset.ToString()).TCPConnected;

                    if (!isConnected)
                    {

                        EnableTheConsoleLogging();
                        // Reconnects with port 1010, a fixed value rather than the device's
                        // OwnPort; the return value is ignored and the connection is read again
                        // from the state below.
                        ConnectToTheDevice(_DeviceIpForSoftReset.ToString(), 1010, _OperationsIdentifier);
                        DisableTheConsoleLogging();
                        isConnected = _RtlsConfiguration.GetState(_DeviceIpForSoftReset.ToString()).TCPConnected;

                        if (isConnected)
                        {
                            // Save and reset run only when the re-read state reports a TCP
                            // connection; otherwise only "Not connected" is logged and no reset
                            // happens.
                            _RtlsConfiguration.SaveAndSoftReset(_DeviceIpForSoftReset.ToString());
                            EnableTheConsoleLogging();
                        }
                        else
                        {
                            EnableTheConsoleLogging();
                            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Not connected");
                        }

                    }
                    else
                    {
                        EnableTheConsoleLogging();
                        _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                            "Going for a soft reset {deviceIpForSoftReset} RtlsConfig hashcode : {hash}",
                            _DeviceIpForSoftReset, _RtlsConfiguration.GetHashCode());
                        DisableTheConsoleLogging();
                        // On an already connected device the reset runs directly, without
                        // re-registering the device.
                        _RtlsConfiguration.SaveAndSoftReset(_DeviceIpForSoftReset.ToString());
                        EnableTheConsoleLogging();
                    }
                    
                }
            });
        }

        /// <summary>
        /// Sends one ICMP echo with an empty payload, a 120 ms timeout and DontFragment set. Only
        /// IPStatus.Success counts as reachable: timeouts and other statuses return false, a
        /// PingException is logged and returns false, and other exceptions reach the caller.
        /// </summary>
        private bool CheckForDeviceReachability(IRtlsDevice device) {
            Ping ping = new Ping();
            PingOptions pingOptions = new PingOptions
            {
                DontFragment = true
            };

            byte[] buffer = Array.Empty<byte>();
            int timeout = 120;
            PingReply pingReply = null;

            try
            {
                pingReply = ping.Send(device.DeviceIpAddress, timeout, buffer, pingOptions);
            }catch(PingException pingException)
            {
                _Log.ErrorEvent(LogScenarioEvent.DefaultLogScenario,
                    "Error encountered during ping : {exception}",
                    pingException);
                return false;
            }

            return pingReply?.Status == IPStatus.Success;
        }

        /// <summary>
        /// Console.Out is process-wide, so redirecting it to a discard writer silences console
        /// writes from every thread until the next enable, not only the bracketed call; at any
        /// level other than "Information" it does nothing.
        /// </summary>
        private void DisableTheConsoleLogging()
        {
            if (_LogLevel != null && _LogLevel.Equals("Information"))
            {
                Console.SetOut(TextWriter.Null);
            }
        }

        /// <summary>
        /// Always installs a new auto-flushing writer over standard output, even when the matching
        /// disable did nothing, so each call replaces Console.Out with a fresh writer.
        /// </summary>
        private void EnableTheConsoleLogging()
        {
            var standardOutput = new StreamWriter(Console.OpenStandardOutput())
            {
                AutoFlush = true
            };
            Console.SetOut(standardOutput);
        }

        /// <summary>
        /// Returns true when the device is already connected or either connect attempt succeeds,
        /// false only when both fail. The device is added with the given port on every call before
        /// its state is read.
        /// </summary>
        private bool ConnectToTheDevice(string deviceIp, int port, string operationsIdentifier)
        {
            DisableTheConsoleLogging();
            _RtlsConfiguration.AddDevice(deviceIp, port, operationsIdentifier);
            EnableTheConsoleLogging();

            _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Connecting to device IP {deviceIp} and port  {port}", deviceIp, port);
            DisableTheConsoleLogging();

            var state = _RtlsConfiguration.GetState(deviceIp);
            EnableTheConsoleLogging();

            if (!state.TCPConnected)
            {
                _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario,
                    "Device {deviceIp} is not connected. Connecting...", deviceIp);
                DisableTheConsoleLogging();

                if (_RtlsConfiguration.Connect(deviceIp, false))
                {
                    var newState = _RtlsConfiguration.GetState(deviceIp);
                    EnableTheConsoleLogging();
                    _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "State now : {state}", newState);
                    return true;
                }
                else
                {
                    EnableTheConsoleLogging();
                    _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Could'nt connect to {deviceIP}, try connect with disable Autoconnect before", deviceIp);
                    DisableTheConsoleLogging();
                    _RtlsConfiguration.GetState(deviceIp).AutoDisableEnable = true;

                    // The retry runs after AutoDisableEnable is set on the device state; a second
                    // failure logs a warning and returns false.
                    if (!_RtlsConfiguration.Connect(deviceIp, false))
                    {
                        EnableTheConsoleLogging();
                        //log output  : without exception
                        _Log.WarningEvent(LogScenarioEvent.DiscoveredLocator, " Could'nt connect to {device}", deviceIp);
                        return false;
                    }
                    return true;
                }
            }
            else
            {
                _Log.DebugEvent(LogScenarioEvent.DefaultLogScenario, "Device {deviceIp} is already connected", deviceIp);
                return true;
            }
        }

        /// <summary>
        /// Builds the serial number, MLFB, firmware and device type strings from the parameter map.
        /// ParamAndValues must contain the keys SSN, MLFB and fw-version, or the indexer throws
        /// KeyNotFoundException; a null value gives an empty string. Each of the four keys is added
        /// exactly once on every path that returns.
        /// </summary>
        private Dictionary<AdditionalParameters, string> ExtractTheAdditionalParameters(DeviceValuePairs pairs) {
            Dictionary<AdditionalParameters, string> retDict = new Dictionary<AdditionalParameters, string>();
            Dictionary<string, object> paramsAndValues = pairs.ParamAndValues;
            retDict.Add(AdditionalParameters.SerialNumber, paramsAndValues["SSN"] == null ? string.Empty : paramsAndValues["SSN"].ToString());

            // Trailing spaces are trimmed, so "ABC  " becomes "ABC"; a null value stays null and
            // later selects the default device type.
            string mlfb = paramsAndValues["MLFB"]?.ToString().TrimEnd(' ');

            retDict.Add(AdditionalParameters.MlfbNumber, mlfb == null ? string.Empty : mlfb);

            // fw-version is read as a JSON object of strings; when present it must contain a
            // version key, or the lookup below throws KeyNotFoundException.
            Dictionary<string, string> deserializedFwData = paramsAndValues["fw-version"] == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(paramsAndValues["fw-version"].ToString());

            // A null fw-version stores an empty firmware string here, so the later "v"-prefixed
            // value is not added because the key already exists.
            if(deserializedFwData == null)
            {
                retDict.Add(AdditionalParameters.FirmwareVersion, string.Empty);
            }

            if (mlfb == null)
            {
                retDict.Add(AdditionalParameters.DeviceType, DefaultDeviceType);
            }

            // Each dotted part is parsed as an int to drop leading zeros, for example "01.02.003"
            // becomes "v1.2.3". Empty parts are skipped; a non-numeric part makes int.Parse throw.
            string[] splittedFirmwareVersion = (deserializedFwData == null ? null : deserializedFwData["version"]?.ToString().Split(".", StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) ?? Array.Empty<string>();
            // A version that is null or splits into no parts gives an empty join, so the firmware
            // string becomes just "v".
            string[] firmwareIntegers = new string[splittedFirmwareVersion.Length];
            int i = 0;

            foreach (var item in splittedFirmwareVersion)
            {
                firmwareIntegers[i++] = int.Parse(item).ToString();
            }

            StringBuilder firmwareStringBuilder = new StringBuilder();

            firmwareStringBuilder.AppendJoin('.', firmwareIntegers);

            if (!retDict.ContainsKey(AdditionalParameters.FirmwareVersion))
            {
                retDict.Add(AdditionalParameters.FirmwareVersion, "v" + firmwareStringBuilder.ToString());
            }


            // Reached only with a non-null mlfb, because a null one already added the default
            // type, so the table lookup below never receives a null key.
            if (!retDict.ContainsKey(AdditionalParameters.DeviceType))
            {
                // MatchMlfbToDeviceType is called before each lookup in MlfbDeviceTypeMeta; an
                // MLFB not found there falls back to DefaultDeviceType.
                _MlfbToDeviceTypMatcher.MatchMlfbToDeviceType();
                string deviceType;

                if (!_MlfbToDeviceTypMatcher.MlfbDeviceTypeMeta.ContainsKey(mlfb))
                {
                    deviceType = DefaultDeviceType;
                }
                else
                {
                    deviceType = _MlfbToDeviceTypMatcher.MlfbDeviceTypeMeta[mlfb];
                }

                retDict.Add(AdditionalParameters.DeviceType, deviceType);
            }

            return retDict;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using PacketDotNet;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Discovery.PacketHandlers
{
    /// <remarks>
    /// This class manages individual RCDP operation and
    /// the responses corresponding to the packets sent.
    /// </remarks>
    /// <summary>
    /// This class defines the state machine for the RCDP operation
    /// </summary>
    internal class RcdpOperatingUnit : IOperationUnit
    {
        // Lock object for synchronization
        private readonly object _LockObject = new object();

        private bool _CancelWait;

        // List of subcommands the operation consists
        private List<RcdpControlSubCommand> _SubCommands;

        // Flag denotes whether Flash led is stopped
        private bool _IsFlashStopped;

        // Logger for logging at Trace level
        private EventLogger _Log;

        // Protocol used for the operation
        private const string _ProtocolUsed = "Rcdp";

        /// <summary>
        /// Constructor for the class 
        /// </summary>
        /// <param name="device">Reference to the device on which command
        /// needs to be operated upon</param>
        /// <param name="operations">Operation to be performed</param>
        /// <param name="packetManger">Packet manager object</param>
        /// <param name="operationsIdentifier">Identifier for the operation</param>
        public RcdpOperatingUnit(IDiscoveryDevice device, ControlOperations operations, PacketManager packetManger, string operationsIdentifier)
        {
            // Initialize the class members
            // Set the device 
            _Log = LoggerUtils.Logger?.EventLogger?.ForClass<RcdpOperatingUnit>()?.ForScenario(LogScenario.PNIOperation)?.ForSession(operationsIdentifier);
            Device = device;

            // Set the operation
            Operations = operations;

            // No status as such
            CurrentStatus = BulkDeviceStatus.NotStarted;

            // Keep packet manager object handy
            PacketManager = packetManger;

            // No notification has been sent as such
            IsFinalNotificationSent = false;

            // Get the subcommands from the operations
            _SubCommands = Operations.GetRcdpSetSubCommands();

            // Set the operation identifier
            OperationsIdentifier = operationsIdentifier;

            // Initial checks for consistency of the commands
            this.CheckConsistencyOfCommands();
        }

        /// <summary>
        /// Gets the reference to the device as RCDP device
        /// </summary>
        public IRcdpDevice RcdpDevice
        {
            get
            {
                return this.Device as IRcdpDevice;
            }
        }

        /// <summary>
        /// Gets or sets the reference to the discovering device to which SET/GET is to be performed upon
        /// </summary>
        public IDiscoveryDevice Device { get; }

        /// <summary>
        /// Gets or sets the flags indicating the operations to be done on the device.
        /// </summary>
        public ControlOperations Operations { get; private set; }

        /// <summary>
        /// Gets or sets the current status of the device bulk operation
        /// </summary>
        public BulkDeviceStatus CurrentStatus { get; private set; }

        /// <summary>
        /// Gets or sets whether final notification for the operation has been sent
        /// </summary>
        public bool IsFinalNotificationSent { get; private set; }

        /// <summary>
        /// Gets or sets whether operation is already executed
        /// </summary>
        public bool IsAlreadyExecuted { get; private set; }

        /// <summary>
        /// Gets or sets the retry count for the bulk operation
        /// </summary>
        public uint RetryCount { get; }

        /// <summary>
        /// Gets or sets the reference to the packet manager
        /// </summary>
        protected internal PacketManager PacketManager { get; }

        /// <summary>
        /// Denotes if RCDP operation is in progress
        /// </summary>
        public bool RcdpOperationsInProgress { get; private set; }

        /// <summary>
        /// Gets an identifier used for grouping bulk parameter operations 
        /// </summary>
        public string OperationsIdentifier { get; }

        /// <summary>
        ///  Method to perform retrying the operation
        /// </summary>
        public bool RetryOperation()
        {
            return false;
        }

        /// <summary>
        ///  Method to clear all the sub commands of the operation.
        /// </summary>
        public bool ClearAllSubCommands()
        {
            // Clearing is allowed only before the job starts or after it has succeeded; in any
            // other state the subcommands are kept and the unit is marked as still in progress.
            if (this.CurrentStatus == BulkDeviceStatus.NotStarted
                || this.CurrentStatus == BulkDeviceStatus.Success)
            {
                // Clear all retained sub commands
                _SubCommands.Clear();
                return true;
            }

            _Log?.WarningEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "RCDP operations not cleared yet");
            this.RcdpOperationsInProgress = true;

            return false;
        }

        /// <summary>
        ///  Method to cancel all the other Notification of the Rcdp device , if Flash LED operation is executed.
        /// </summary>
        public void CancelOperation()
        {
            // Stop the Flash operation first.
            _IsFlashStopped = true;

            // Cancel all other operation except Flash LED reset operation.
            _SubCommands = new List<RcdpControlSubCommand>
            {
                RcdpControlSubCommand.FlashLedReset,
            };

            // The operation is replaced by a lone FlashLedReset so Notify treats this as a reset
            // job, which also stops the flashing.
            Operations = ControlOperations.FlashLedReset;

            // Sent directly as a Setting command without identification; the result is reported as
            // Success right away, without waiting for the device's reply.
            this.PacketManager.DoSingleOperationAsync(RcdpControlCommand.Setting, this._SubCommands, this.RcdpDevice, this);
            this.CurrentStatus = BulkDeviceStatus.Success;
            this.Notify();
        }
        
        /// <remarks>
        /// The method perform the operation in necessary steps.
        /// </remarks>
        /// <summary>
        /// Perform the execution of this command
        /// </summary>
        /// <param name="packet">Packet that is obtained from the device.</param>
        public void Execute(Packet packet = null)
        {
            var rcdpPacket = packet as RcdpV3Packet;
            // A null or non-RCDP packet is accepted only for the first call, which starts
            // identification; every later state reads fields from the reply, so it must carry an
            // RcdpV3Packet.
            if (rcdpPacket == null && this.CurrentStatus != BulkDeviceStatus.NotStarted)
                return;

            // An empty subcommand list means nothing to do, including after ClearAllSubCommands,
            // so no identification packet is sent.
            if (this._SubCommands.Count is 0)
                return;

            // Replies can arrive from the capture side while a caller starts the job, so the state
            // check and its transition are serialized on one lock.
            lock (_LockObject)
            {
                this.IsAlreadyExecuted = true;
                
                switch (this.CurrentStatus)
                {
                    case BulkDeviceStatus.NotStarted:
                        // Step-1: Identify the device first
                        this.PacketManager.DoSingleOperationAsync(RcdpControlCommand.Identification, 
                            RcdpControlSubCommand.Identification, this.RcdpDevice, this);
                        // The state changes only after the identification request is queued; the
                        // next reply packet is then treated as the identification answer.
                        this.CurrentStatus = BulkDeviceStatus.Identifying;
                        _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress}", this.CurrentStatus, Device?.MacAddress, Device?.IpAddress);
                        // Resets the flag so the keep-alive loop started in the Identifying step
                        // is not stopped by a Setting reply left over from an earlier run.
                        _CancelWait = false;
                        break;
                    case BulkDeviceStatus.Identifying:
                        // Compare the sequences here, Step-2: Once the verification is
                        // done, then start the RCDP operation
                        // Update the sequence number
                        this.RcdpDevice.UpdateSeqNumber(rcdpPacket.SequenceNumber);

                        // Move to setting status
                        this.PacketManager.DoSingleOperationAsync(RcdpControlCommand.Setting,
                            this._SubCommands, this.RcdpDevice, this);

                        // Send the current state to caller
                        Notify(OverallStatus.Working);

                        // Set the current status for the bulk operation
                        this.CurrentStatus = BulkDeviceStatus.Setting;
                        
                        // Keeps the job's timeout clock alive while the device applies the
                        // settings: three ticks of 200 ms, about 600 ms in all, ending early once
                        // a Setting reply arrives.
                        Task.Run(() =>
                        {
                            for (int i = 0; i < 3; i++)
                            {
                                if (_CancelWait)
                                    break;

                                Thread.Sleep(200);
                                this.PacketManager.UpdateClock(OperationsIdentifier);
                            }
                        });

                        _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress} Operation: {_Subcommand}", this.CurrentStatus, Device?.MacAddress, Device?.IpAddress, _SubCommands[0]);
                        break;
                    case BulkDeviceStatus.Setting:
                        // Set before any other Setting work so the keep-alive loop above stops
                        // refreshing the clock once the reply is in.
                        _CancelWait = true;
                        // Step-3:Once the operation is done, notify status accordingly
                        // Validate the response of operation 
                        bool isReadWrite = false;
                        // Update the sequence number
                        this.RcdpDevice.UpdateSeqNumber(rcdpPacket.SequenceNumber);
                        // Read each response and validate if everything is ok
                        var commandValidationStatusList = ParseSetReplyPacket(rcdpPacket, ref isReadWrite);

                        // Verify all the responses whether the operation is resulted in propagation or not
                        if (commandValidationStatusList == null)
                            return;

                        // Success is set before any Notify call because Notify reports
                        // FinalSuccess only when the status is Success.
                        this.CurrentStatus = BulkDeviceStatus.Success;

                        // Do all the necessary stuff to notify
                        // Notify final status first
                        if (!isReadWrite)
                        {
                            this.Notify(OverallStatus.Success);
                            this.Notify();
                        }

                        // Each subcommand yields one status and one final notification, in the
                        // order of _SubCommands.
                        foreach (var (commandValidationStatus, status) in commandValidationStatusList)
                        {
                            // Notify status first
                            this.Notify(commandValidationStatus.GetOverallStatus(status));
                            // Notify final status
                            this.Notify();
                        }

                        _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress} Operation: {subcommand}", this.CurrentStatus, Device?.MacAddress, Device?.IpAddress, _SubCommands[0]);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Notifies the final status of the operation to its packet manager.
        /// </summary>
        public void Notify()
        {
            // If final notification has been sent, then do not do it once again
            if (this.IsFinalNotificationSent
                && this._SubCommands.Count ==  1
                && !this._SubCommands[0].HasFlag(RcdpControlSubCommand.FlashLedReset))
                return;

            this.IsFinalNotificationSent = true;

            // Ending while still Identifying means the device never answered the identification,
            // which is reported as a plain Failure rather than FinalFailure.
            switch (this.CurrentStatus)
            {
                case BulkDeviceStatus.Identifying:
                    _Log?.WarningEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress}", OverallStatus.Failure, Device?.MacAddress, Device?.IpAddress);
                    this.PacketManager.NotifyStatus(OverallStatus.Failure, Device,
                                                      string.Empty,
                                                      this.OperationsIdentifier, _ProtocolUsed);
                    break;
                case BulkDeviceStatus.Success:
                    _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress}", "Success", Device?.MacAddress, Device?.IpAddress);
                    this.PacketManager.NotifyStatus(OverallStatus.FinalSuccess, Device,
                                                      string.Empty,
                                                      this.OperationsIdentifier, _ProtocolUsed);
                    break;
                default:
                    _Log?.WarningEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Rcdp operation execution {OperationStatus} status Device {Device}:{IpAddress}", OverallStatus.FinalFailure, Device?.MacAddress, Device?.IpAddress);
                    this.PacketManager.NotifyStatus(OverallStatus.FinalFailure, Device,
                                                      string.Empty,
                                                      this.OperationsIdentifier, _ProtocolUsed);
                    break;
            }

            // If Flash LED reset is the only sub command, stop the flashing
            if (this._SubCommands.Count == 1 &&
                this._SubCommands[0].HasFlag(RcdpControlSubCommand.FlashLedReset))
                _IsFlashStopped = true;

            // Update the operation unit mapper also
            this.PacketManager.RefreshOperationUnitMapper(this);
        }

        /// <summary>
        /// Validate the reply packet and take further decisions
        /// </summary>
        private List<(RcdpControlSubCommand, bool)> ParseSetReplyPacket(RcdpV3Packet rcdpPacket, ref bool isReadWrite)
        {
            // Check whether packet is Read/Write set Packet or not
            isReadWrite = rcdpPacket.IsSnmpAndVariableCount.Item1 &&
                          rcdpPacket.IsSnmpAndVariableCount.Item2 > 0;

            // Only the first item decides whether the reply is validated. A reply with zero
            // variables is still checked, but it is not marked read/write.
            if (rcdpPacket.IsSnmpAndVariableCount.Item1)
            {
                // Go for checking whether things got applied
                return CheckIfValuesUpdated(rcdpPacket);
            }

            // A null result tells Execute to ignore this reply.
            return null;
        }

        /// <summary>
        /// Verifies whether the end result is applied or not
        /// </summary>
        private List<(RcdpControlSubCommand, bool)> CheckIfValuesUpdated(RcdpV3Packet rcdpPacket)
        {
            var validationResults = new List<(RcdpControlSubCommand, bool)>();

            foreach (var subCommand in this._SubCommands)
            {
                switch (subCommand)
                {
                    case RcdpControlSubCommand.FlashLedSet:
                        // While the LED blinks, the job clock is refreshed every 200 ms until
                        // _IsFlashStopped is set by CancelOperation, by Notify on a reset job, or
                        // by a FlashLedReset reply. No other shown code stops this loop.
                        Task.Run(() =>
                        {
                            while (true)
                            {
                                if (_IsFlashStopped)
                                {
                                    _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Stopping Flash LED for {Device}", Device.MacAddress);
                                    break;
                                }

                                _Log?.DebugEvent(LogScenarioEvent.DiagnosisConnectComputeUnit, "Inside while loop of Flash LED for {Device}", Device.MacAddress);
                                Thread.Sleep(200);
                                this.PacketManager.UpdateClock(this.OperationsIdentifier);
                            }
                        });

                        // Check with device comm identification in case of Flash LED Set
                        if (rcdpPacket.DeviceCommIdentify == 300)
                        {
                            validationResults.Add((RcdpControlSubCommand.FlashLedSet, true));
                        }
                        else
                        {
                            validationResults.Add((RcdpControlSubCommand.FlashLedSet, false));
                        }
                        break;
                    case RcdpControlSubCommand.FlashLedReset:
                        // Any FlashLedReset reply stops the keep-alive loop, even when the device
                        // does not confirm the reset.
                        this._IsFlashStopped = true;
                        // Check with device comm identification in case of Flash LED Reset
                        if (rcdpPacket.DeviceCommIdentify == 0)
                        {
                            validationResults.Add((RcdpControlSubCommand.FlashLedReset, true));
                        }
                        else
                        {
                            validationResults.Add((RcdpControlSubCommand.FlashLedReset, false));
                        }
                        break;
                    case RcdpControlSubCommand.NameOfStation:
                        // Check with SystemName
                        if (rcdpPacket.SystemName.Equals(this.RcdpDevice.SystemName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            validationResults.Add((RcdpControlSubCommand.NameOfStation, true));
                        }
                        else
                        {
                            validationResults.Add((RcdpControlSubCommand.NameOfStation, false));
                        }
                        break;
                    case RcdpControlSubCommand.IpAddressSet:
                        // Check with Ip Address
                        if (rcdpPacket.IpAddress.Equals(Device.IpAddress) &&
                             rcdpPacket.SubnetMask.Equals(Device.SubnetMask) &&
                             rcdpPacket.DefaultGateway.Equals(Device.Gateway))
                        {
                            validationResults.Add((RcdpControlSubCommand.IpAddressSet, true));
                        }
                        else
                        {
                            validationResults.Add((RcdpControlSubCommand.IpAddressSet, false));
                        }
                        break;
                    // Other subcommands add no entry, so the result list can be shorter than
                    // _SubCommands, and can be empty.
                    default:
                        // Do nothing for other commands.
                        break;
                }
            }

            return validationResults;
        }

        /// <summary>
        /// Notify the status of each command, that how their status has been.
        /// </summary>
        private void Notify(OverallStatus status)
        {
            this.PacketManager.NotifyStatus(status, Device,
                                              string.Empty,
                                              this.OperationsIdentifier,
                                              _ProtocolUsed);
        }

        /// <summary>
        /// Check whether everything is fine, else set the status of operation 
        /// to Report error
        /// </summary>
        private void CheckConsistencyOfCommands()
        {
            // A flash command cannot be combined with any other subcommand; the mix is marked as
            // not supported, and that state is never handled by Execute's switch.
            if (this._SubCommands.Contains(RcdpControlSubCommand.FlashLedSet) ||
                this._SubCommands.Contains(RcdpControlSubCommand.FlashLedReset))
            {
                if (this._SubCommands.Count > 1)
                {
                    this.CurrentStatus = BulkDeviceStatus.NotSupportedOperation;
                    return;
                }
            }

            // Any other combination, including an empty list, starts as NotStarted.
            this.CurrentStatus = BulkDeviceStatus.NotStarted;
        }
    }
}

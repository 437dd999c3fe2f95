/*
 * Runs DCP get or set sub-commands against one discovery device as a state machine, where each
 * call to Execute advances CurrentStatus by one step, usually when a reply packet arrives. The
 * constructor takes either the get list or the set list from ControlOperations and classifies it.
 * The set path moves from NotStarted to Identifying, then Setting with one Set per reply, then
 * Validating and Success. The get path sends one combined request and then reads its reply.
 * Requests go out through PacketManager, statuses are reported back through it with the session
 * identifier, and the final notification is sent at most once per unit.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PacketDotNet;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Logger;

#endregion

namespace Ixvalia.Pni.Discovery.PacketHandlers
{
  internal class DcpOperationUnit : IOperationUnit
  {
    #region Private Fields

    /// <summary>
    /// True when the unit runs the get path; only the constructor sets it.
    /// </summary>
    private bool _AreGetCommands;
    /// <summary>
    /// Ordered sub-commands of the chosen kind; on the set path they are sent one at a time in list
    /// order.
    /// </summary>
    private List<DcpControlSubCommand> _ActiveSubCommands = new List<DcpControlSubCommand>();
    /// <summary>
    /// Index of the next set sub-command to send; it is incremented after each send, so
    /// _CurrentIndex - 1 names the command whose reply is awaited.
    /// </summary>
    private int _CurrentIndex;

    /// <summary>
    /// Guards Execute and the parameterless Notify; C# locks are re-entrant, so Execute can call
    /// Notify while holding it.
    /// </summary>
    private object _LockObject;
    /// <summary>
    /// True when the list contains Flash, SetDcpAlias, SetRtlsParameters or GetRtlsParameters; such
    /// set units end through ParseAndEndOperation and RetryOperation refuses them.
    /// </summary>
    private bool _IsStrictlySingleOperation;
    private PacketManager _PacketManager;
    /// <summary>
    /// Read only by ParseAndEndOperation, where it stops repeated Flash sends and ends the unit
    /// with Success.
    /// </summary>
    private bool _IsFlashToBeCancelled;
    private EventLogger _Log;
    private const string _ProtocolUsed = "Dcp";
    /// <summary>
    /// Suboption that a reply's ControlClass metadata entry must carry for ParseSetReplyPacket to
    /// accept it as a Set reply.
    /// </summary>
    private const byte _ControlResponseSuboption = 4;


    #endregion Private Fields

    #region ctor

    public DcpOperationUnit(IDiscoveryDevice device, ControlOperations operations, PacketManager packetManger,
      string operationsIdentifier)
    {
      _LockObject = new object();
      // Every logger step is null-conditional, so a missing logger leaves _Log null and all
      // logging calls below are skipped.
      _Log = LoggerUtils.Logger?.EventLogger?.ForClass<DcpOperationUnit>()?.ForScenario(LogScenario.DcpOperation)?.ForSession(operationsIdentifier);
      Device = device;
      Operations = operations;
      _PacketManager = packetManger;
      IsIpSetSuccessfully = true;
      OperationsIdentifier = operationsIdentifier;

      // Records that set commands were found, so a later get command raises the exception instead
      // of replacing the set list.
      var getSetOperationsClash = false;
      if (operations.ContainsSetCommand())
      {
        _ActiveSubCommands = operations.GetDcpSetSubCommands();
        _AreGetCommands = false;
        getSetOperationsClash = true;
        _Log?.VerboseEvent(LogScenarioEvent.General, "{SubCommands} SubCommands present in Operating Unit for {Device}",
          string.Join("|", _ActiveSubCommands.Select(x => x.ToString())), Device?.MacAddress);
      }

      if (_AreGetCommands)
      {
        _Log = _Log?.ForScenario(LogScenario.DcpFlashOperation);
      }
      else
      {
        _Log = _Log?.ForScenario(LogScenario.DcpSetOperation);
      }

      if (operations.ContainsGetCommand())
      {
        if (getSetOperationsClash)
        {
          _Log?.FatalEvent(LogScenarioEvent.General,
            "Both get and set operations are not possible simultaneously in {Device}", Device?.MacAddress);
          throw new InvalidOperationException("Both get and set operations are not possible simultaneously");
        }

        _AreGetCommands = true;
        _ActiveSubCommands = operations.GetDcpGetSubCommands();
        _Log?.VerboseEvent(LogScenarioEvent.General, "{SubCommands} SubCommands present in Operating Unit for {Device}",
          string.Join("|", _ActiveSubCommands.Select(x => x.ToString())), Device?.MacAddress);
      }

      // Must run after the list is chosen, because it classifies that list and, except for a lone
      // single-only command, sets the starting CurrentStatus.
      CheckConsistencyOfCommands();
      _IsFlashToBeCancelled = false;
      IsFinalNotificationSent = false;
      RetryCount = 0;
    }

    #endregion ctor

    #region Public Properties

    public IDcpDevice DcpDevice => Device as IDcpDevice;

    public IDiscoveryDevice Device { get; }

    public ControlOperations Operations { get; }

    /// <summary>
    /// Step of the state machine that Execute switches on; it also decides which final status the
    /// parameterless Notify reports.
    /// </summary>
    public BulkDeviceStatus CurrentStatus { get; private set; }

    public bool IsFinalNotificationSent { get; private set; }

    public bool IsAlreadyExecuted { get; private set; }

    public uint RetryCount { get; private set; }

    /// <summary>
    /// Starts true and is cleared only when a SetIpPermanently reply carries a block error.
    /// </summary>
    internal bool IsIpSetSuccessfully { get; private set; }
    /// <summary>
    /// Set only when a Validating reply is processed; endings through ParseAndEndOperation reach
    /// Success without setting it.
    /// </summary>
    internal bool AreAllOperationsCompleted { get; private set; }
    public string OperationsIdentifier { get; }

    #endregion Public Properties

    #region Public Methods

    /// <summary>
    /// Restarts the set sequence when retries remain, the unit has neither succeeded nor been
    /// rejected, it is not single-only and it holds set commands. With MaxRetryLimit 3, three calls
    /// retry and the fourth returns false. Returns whether a retry was started.
    /// </summary>
    public bool RetryOperation()
    {
      var result = false;
      if (RetryCount < _PacketManager.MaxRetryLimit &&
          CurrentStatus is not BulkDeviceStatus.Success and not BulkDeviceStatus.NotSupportedOperation &&
          !_IsStrictlySingleOperation && Operations.ContainsSetCommand())
      {
        _Log?.InfoEvent(LogScenarioEvent.General, "Retrying Operations on Dcp Device {Device}:{IpAddress}", Device?.MacAddress, Device?.IpAddress);
        RetryCount++;
        result = true;
        // Resetting status and index makes the Execute call below take the NotStarted branch with
        // no packet, which sends a fresh identify request.
        CurrentStatus = BulkDeviceStatus.NotStarted;
        _CurrentIndex = 0;
        Execute();
      }

      return result;
    }

    /// <summary>
    /// Empties the list only before anything was sent (NotStarted) or after Success; later Execute
    /// calls then log a warning and return. In any other status it returns false and keeps the
    /// list.
    /// </summary>
    public bool ClearAllSubCommands()
    {
      if (CurrentStatus is BulkDeviceStatus.NotStarted or BulkDeviceStatus.Success)
      {
        _ActiveSubCommands.Clear();
        return true;
      }

      _Log?.WarningEvent(LogScenarioEvent.General, "DCP operations not cleared yet for {Device}", Device?.MacAddress);
      return false;
    }

    /// <summary>
    /// Takes effect only on the single-only set path, at the next Set reply handled by
    /// ParseAndEndOperation.
    /// </summary>
    public void CancelOperation()
    {
      _IsFlashToBeCancelled = true;
    }

    /// <summary>
    /// Executes the current instance. The response is in form of an dcp packet.
    /// </summary>
    /// <param name="packet">The dcp packet if a response has been obtained to a previous request</param>
    public virtual void Execute(Packet packet = null)
    {
      lock (_LockObject)
      {
        // With no sub-commands there is nothing to send or validate, so the packet is dropped.
        if (_ActiveSubCommands.Count == 0)
        {
          _Log?.WarningEvent(LogScenarioEvent.General, "No Active SubCommands defined for {Device}", Device?.MacAddress);
          return;
        }

        var dcpPacket = packet as PnDcpPacket;
        IsAlreadyExecuted = true;
        // Get path: one request carries every get sub-command and one reply answers all of them;
        // Identifying, Setting and any unlisted status leave the call without effect.
        if (_AreGetCommands)
        {
          switch (CurrentStatus)
          {
            case BulkDeviceStatus.NotStarted:
              _PacketManager.DoSingleOperationAsync(_ActiveSubCommands, DcpDevice, this);
              CurrentStatus = BulkDeviceStatus.Validating;
              _Log?.DebugEvent(LogScenarioEvent.General, "Called get commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
              break;
            case BulkDeviceStatus.Identifying:
              break;
            case BulkDeviceStatus.Validating:
              // The same update result becomes the status of each sub-command, so all get
              // sub-commands succeed or fail together.
              var result = UpdateDcpDevice(dcpPacket);
              foreach (var subCommand in _ActiveSubCommands)
              {
                Notify(subCommand.GetOverallStatus(result));
              }

              Notify(OverallStatus.FlashRequestSuccess);
              CurrentStatus = BulkDeviceStatus.Success;
              _Log?.DebugEvent(LogScenarioEvent.General, "Finished get commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
              AreAllOperationsCompleted = true;
              // Status is Success here, so the final notification reports IpConfigured and then
              // calls RefreshOperationUnitMapper.
              Notify();
              break;
            case BulkDeviceStatus.Setting:
              break;
          }
          
          return;
        }

        switch (CurrentStatus)
        {
          // The set path starts with an identify request; its reply is not parsed, it only moves
          // the unit on to the first Set.
          case BulkDeviceStatus.NotStarted:
            _PacketManager.DoSingleOperationAsync(DcpControlCommand.IdentifyRequest, DcpControlSubCommand.TemporarilyForOnce, DcpDevice,
              this);
            CurrentStatus = BulkDeviceStatus.Identifying;
            _Log?.DebugEvent(LogScenarioEvent.General, "Executing set commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
            break;
          case BulkDeviceStatus.Identifying:
            // The ternary resends the last sub-command instead of reading past the list when
            // _CurrentIndex already equals the count.
            _PacketManager.DoSingleOperationAsync(DcpControlCommand.Set,
                _CurrentIndex == _ActiveSubCommands.Count ? _ActiveSubCommands[_CurrentIndex - 1] : _ActiveSubCommands[_CurrentIndex],
              DcpDevice, this);

            Notify(OverallStatus.WaitingForIdentify);
            _CurrentIndex++;
            CurrentStatus = BulkDeviceStatus.Setting;
            _Log?.DebugEvent(LogScenarioEvent.General, "Executing set commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
            break;
          case BulkDeviceStatus.Setting:
            _Log?.VerboseEvent(LogScenarioEvent.General, "{SubCommands} SubCommands present in Operating Unit for {Device}", string.Join("|", _ActiveSubCommands.Select(x => x.ToString())), Device?.MacAddress);
            // With ResetToFactory in the list, each Setting step blocks about 2 seconds (10 × 200
            // ms) while holding the lock, calling UpdateClock for this session on each step.
            if (_ActiveSubCommands.Contains(DcpControlSubCommand.ResetToFactory))
            {
              for (int i = 0; i < 10; i++)
              {
                _PacketManager.UpdateClock(OperationsIdentifier);
                Thread.Sleep(200);
              }
            }
            

            // Trace for [A, B]: Identifying sends A and sets the index to 1; A's reply sends B and
            // sets it to 2; B's reply finds 2 >= 2 and finishes here.
            if (_CurrentIndex >= _ActiveSubCommands.Count)
            {
              // at the end of the loop after executing Set
              if (_IsStrictlySingleOperation)
              {
                ParseAndEndOperation(dcpPacket);
                _Log?.DebugEvent(LogScenarioEvent.General,
                  "Executing set commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
              }
              else
              {
                WaitAndSendValidationPacket(dcpPacket);
                _Log?.DebugEvent(LogScenarioEvent.General,
                  "Executing set commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
              }
            }
            else
            {
              if (_CurrentIndex > 0)
              {
                // can only be done for index greater than '0' as we don't have response for the command any command 
                // we need to minus one to get the current command we are executing
                var set = false;
                // A packet that is not a valid Set reply leaves the status at Setting and the next
                // command unsent, so the unit waits for another packet.
                var parseResult = ParseSetReplyPacket(dcpPacket, ref set);
                if (!parseResult)
                {
                  break;
                }

                // Reports the previous command's result; a failure does not stop the sequence.
                Notify(_ActiveSubCommands[_CurrentIndex - 1].GetOverallStatus(set));

                if (_ActiveSubCommands[_CurrentIndex - 1] == DcpControlSubCommand.SetIpPermanently && !set)
                {
                  IsIpSetSuccessfully = false;
                }
              }

              // keep sending all other commands as device may still be listening
              _Log?.DebugEvent(LogScenarioEvent.General,
                "Executing set commands {Command} with {State} state on {Device}", _ActiveSubCommands[_CurrentIndex], CurrentStatus, Device?.MacAddress);
              _PacketManager.DoSingleOperationAsync(DcpControlCommand.Set, _ActiveSubCommands[_CurrentIndex], DcpDevice,
                this);
              _CurrentIndex++;
              CurrentStatus = BulkDeviceStatus.Setting;
            }

            break;
          case BulkDeviceStatus.Validating:
            // The update result is ignored here; the set path reports FlashRequestSuccess whatever
            // the validation reply contained.
            UpdateDcpDevice(dcpPacket);
            Notify(OverallStatus.FlashRequestSuccess);
            CurrentStatus = BulkDeviceStatus.Success;
            _Log?.DebugEvent(LogScenarioEvent.General,
              "Finished execution of set commands with {State} state on {Device}", CurrentStatus, Device?.MacAddress);
            AreAllOperationsCompleted = true;
            Notify();
            break;
          // Reached for a multi-command list that holds a single-only command; on its first call
          // the final Notify below reports FlashRequestUnexpectedReply as well.
          case BulkDeviceStatus.NotSupportedOperation:
            Notify(OverallStatus.FlashRequestUnexpectedReply);
            Notify();
            break;
        }
      }
    }

    #endregion Public Methods

    /// <summary>
    /// Sends the closing status once per unit, chosen from CurrentStatus: Identifying gives
    /// Success, Success gives IpConfigured, NotSupportedOperation gives FlashRequestUnexpectedReply
    /// and any other status gives IpAlreadyConfigured. It then passes the unit to
    /// RefreshOperationUnitMapper.
    /// </summary>
    public void Notify()
    {
      lock (_LockObject)
      {
        if (IsFinalNotificationSent)
        {
          return;
        }

        // Set before reporting, so any later call returns at the check above.
        IsFinalNotificationSent = true;
        switch (CurrentStatus)
        {
          case BulkDeviceStatus.Identifying:
            Notify(OverallStatus.Success);
            break;
          case BulkDeviceStatus.Success:
            Notify(OverallStatus.IpConfigured);
            break;
          case BulkDeviceStatus.NotSupportedOperation:
            Notify(OverallStatus.FlashRequestUnexpectedReply);
            _Log?.WarningEvent(LogScenarioEvent.General, "{Status}, Aborting Executing set commands on {Device}", CurrentStatus, Device?.MacAddress);
            break;
          default:
            Notify(OverallStatus.IpAlreadyConfigured);
            _Log?.WarningEvent(LogScenarioEvent.General, "{Status}, Aborting Executing set commands on {Device}", OverallStatus.IpAlreadyConfigured, Device?.MacAddress);
            break;
        }

        _PacketManager.RefreshOperationUnitMapper(this);
      }
    }

    #region Private Methods

    /// <summary>
    /// Forwards one status to PacketManager, tagged with the device, this unit's session identifier
    /// and the Dcp protocol name.
    /// </summary>
    private void Notify(OverallStatus status)
    {
      _PacketManager.NotifyStatus(status, Device, string.Empty, OperationsIdentifier, _ProtocolUsed);
    }

    /// <summary>
    /// Ends the multi-command set path: after the last Set reply it waits, sends one request for
    /// all sub-commands as validation and moves to Validating.
    /// </summary>
    private void WaitAndSendValidationPacket(PnDcpPacket dcpPacket)
    {
      // A packet that is not the last Set reply is ignored; the status stays Setting and no
      // validation request is sent.
      var set = false;
      var parseResult = ParseSetReplyPacket(dcpPacket, ref set);
      if (!parseResult)
      {
        _Log?.WarningEvent(LogScenarioEvent.General, "Could not parse Set Reply packet on {Device}", Device?.MacAddress);
        return;
      }

      // Blocks for about 3 seconds (10 × 300 ms) under Execute's lock before validating, calling
      // UpdateClock for this session on each step.
      for (int i = 0; i < 10; i++)
      {
        _PacketManager.UpdateClock(OperationsIdentifier);
        Thread.Sleep(300);
      }

      // Uses the same list overload as the get path, and the reply is then handled by the
      // Validating branch of Execute.
      _PacketManager.DoSingleOperationAsync(_ActiveSubCommands, DcpDevice, this);

      //'-1' is used as we notify last command's status.
      Notify(_ActiveSubCommands[_CurrentIndex - 1].GetOverallStatus(set));
      _Log?.VerboseEvent(LogScenarioEvent.General, "{Status}, Notify called before validation on {Device}", CurrentStatus, Device?.MacAddress);
      if (_ActiveSubCommands[_CurrentIndex - 1] == DcpControlSubCommand.SetIpPermanently && !set)
      {
        IsIpSetSuccessfully = false;
      }

      // Set after the send but still inside Execute's lock, so no other Execute call can see the
      // old Setting status.
      CurrentStatus = BulkDeviceStatus.Validating;
      _Log?.DebugEvent(LogScenarioEvent.General, "{Status}, Aborting Executing set commands on {Device}", CurrentStatus, Device?.MacAddress);
    }

    /// <summary>
    /// Ends the single-only set path. Flash is resent after every error-free reply, so a Flash unit
    /// keeps repeating until a reply carries a block error or CancelOperation was called; any other
    /// single-only command ends with Success after its first valid reply.
    /// </summary>
    private void ParseAndEndOperation(PnDcpPacket dcpPacket)
    {
      var set = false;
      var parseResult = ParseSetReplyPacket(dcpPacket, ref set);
      if (!parseResult)
      {
        _Log?.WarningEvent(LogScenarioEvent.General, "Could not parse Set Reply packet on {Device}", Device?.MacAddress);
        return;
      }

      //'-1' is used as we notify last command's status.
      Notify(_CurrentIndex == _ActiveSubCommands.Count ? _ActiveSubCommands[_CurrentIndex - 1].GetOverallStatus(set):_ActiveSubCommands[_CurrentIndex].GetOverallStatus(set));
      if (_IsFlashToBeCancelled)
      {
        // Cancellation ends the unit as Success, so the final notification reports IpConfigured.
        CurrentStatus = BulkDeviceStatus.Success;
        Notify();
        return;
      }

      if (_ActiveSubCommands[_CurrentIndex - 1] == DcpControlSubCommand.Flash)
      {
        if (!set)
        {
          CurrentStatus = BulkDeviceStatus.Success;
          Notify();
          return;
        }

        //flash further once
        _PacketManager.DoSingleOperationAsync(DcpControlCommand.Set, _ActiveSubCommands[_CurrentIndex - 1],
          DcpDevice, this);
        // Returning to Setting with _CurrentIndex unchanged sends the next reply back into this
        // method.
        CurrentStatus = BulkDeviceStatus.Setting;
        // The loop runs once: a 300 ms pause followed by one UpdateClock call.
        for (int i = 0; i < 1; i++)
        {
          Thread.Sleep(300);
          _PacketManager.UpdateClock(OperationsIdentifier);
        }

        return;
      }

      CurrentStatus = BulkDeviceStatus.Success;
      Notify();
    }

    /// <summary>
    /// Returns false when Device is null or not the concrete DcpDevice type; otherwise returns the
    /// result of UpdateData with the reply.
    /// </summary>
    private bool UpdateDcpDevice(PnDcpPacket dcpPacket)
    {
      return (DcpDevice as DcpDevice)?.UpdateData(dcpPacket) ?? false;
    }

    /// <summary>
    /// Accepts a packet as a Set reply only if it is non-null, has a ControlClass metadata entry
    /// with suboption _ControlResponseSuboption, and has a block response. On acceptance, set
    /// receives whether the block error is Ok; on rejection, set keeps its value and the method
    /// returns false.
    /// </summary>
    private bool ParseSetReplyPacket(PnDcpPacket dcpPacket, ref bool set)
    {
      if (dcpPacket == null || !dcpPacket.Metadata.Any(x =>
            x.Item1 == DcpOption.ControlClass && x.Item2 == _ControlResponseSuboption))
      {
        _Log?.VerboseEvent(LogScenarioEvent.General, "Meta mismatch: Dcp Set reply packet ignored {Device}", Device?.MacAddress);
        return false;
      }

      var blockResponse = dcpPacket.BlockResponse;
      if (blockResponse == null)
      {
        _Log?.VerboseEvent(LogScenarioEvent.General, "Block response null: Dcp Set reply packet ignored {Device}", Device?.MacAddress);
        return false;
      }

      set = (blockResponse.BlockError == DcpBlockError.Ok);
      _Log?.VerboseEvent(LogScenarioEvent.General, "Dcp Set reply packet Valid, can process for {Device}", Device?.MacAddress);
      return true;
    }

    /// <summary>
    /// Single-only commands must run alone: a list of exactly one keeps CurrentStatus as it is, and
    /// a longer list becomes NotSupportedOperation. Lists without them start from NotStarted.
    /// </summary>
    private void CheckConsistencyOfCommands()
    {
      if (_ActiveSubCommands.Contains(DcpControlSubCommand.Flash) ||
          _ActiveSubCommands.Contains(DcpControlSubCommand.SetDcpAlias) ||
          _ActiveSubCommands.Contains(DcpControlSubCommand.SetRtlsParameters) ||
          _ActiveSubCommands.Contains(DcpControlSubCommand.GetRtlsParameters))
      {
        _IsStrictlySingleOperation = true;
        if (_ActiveSubCommands.Count > 1)
        {
          CurrentStatus = BulkDeviceStatus.NotSupportedOperation;
        }

        return;
      }

      _IsStrictlySingleOperation = false;
      CurrentStatus = BulkDeviceStatus.NotStarted;
    }

    #endregion Private Methods
  }
}

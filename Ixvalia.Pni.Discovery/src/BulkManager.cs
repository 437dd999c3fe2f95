/*
 * Keeps a shared concurrent bag of operation units, one created per DCP or RCDP device and each
 * tagged with an operations identifier. CreateOperationUnits must run first, because it stores the
 * PacketManager that Notify later uses to report completion. Units are run one at a time or all
 * pending ones on background tasks, while cancel, notify and retry pick units by identifier.
 * Notify tells each matching unit, reports OperationComplete and then takes those units out of the
 * bag. Removal drains the bag into a temporary bag and puts back the units that are kept.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.PacketHandlers;
using Ixvalia.Pni.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixvalia.Pni.Discovery
{
    internal class BulkManager : IBulkManager
    {
        #region Fields
        /// <summary>
        /// Only Notify takes this lock, so two Notify calls cannot drain and refill the bag at the
        /// same time.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// Set by CreateOperationUnits; Notify dereferences it, so it must be set before any Notify
        /// call.
        /// </summary>
        private PacketManager _PacketManager;        
        private EventLogger _Log;
        #endregion

        #region CTOR
        public BulkManager()
        {
            _Log = LoggerUtils.Logger?.EventLogger?.ForClass<PacketManager>()?.ForSession(string.Empty)?.ForScenario(LogScenario.Discovery);
            OperationUnits = new ConcurrentBag<IOperationUnit>();
        }
        #endregion

        #region Interface Methods
        public ConcurrentBag<IOperationUnit> OperationUnits { get; private set; }

        /// <summary>
        /// Devices whose protocol is neither DCP nor RCDP get no unit and are skipped without a log
        /// entry. Units are only added, never replaced, so a second call for the same device leaves
        /// two units with its MAC address.
        /// </summary>
        public void CreateOperationUnits(List<Tuple<IDiscoveryDevice, ControlOperations>> devices, PacketManager packetManager, string operationsIdentifier)
        {
            _PacketManager = packetManager;

            foreach (var device in devices)
            {
                if (device.Item1.IxvaliaProtocol == IxvaliaProtocolType.DCP)
                {
                    _Log?.DebugEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Creating DCP-IM Operating Unit for {Device} with {Operations}", device.Item1?.MacAddress, device.Item2.ToString());
                    var dcpOperationUnit = new DcpImBaseOperationUnit(device.Item1, device.Item2, packetManager, operationsIdentifier);
                    OperationUnits.Add(dcpOperationUnit);
                    continue;
                }

                if (device.Item1.IxvaliaProtocol == IxvaliaProtocolType.RCDP)
                {
                    _Log?.DebugEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Creating RCDP Operating Unit for {Device} with {Operations}", device.Item1?.MacAddress, device.Item2.ToString());
                    var rcdpOperationUnit = new RcdpOperatingUnit(device.Item1, device.Item2, packetManager, operationsIdentifier);
                    OperationUnits.Add(rcdpOperationUnit);
                    continue;
                }
            }
        }

        /// <summary>
        /// Linear scan matched on MAC address only. When several units share a MAC, whichever the
        /// bag enumerates first is returned; ConcurrentBag defines no order. Returns null when
        /// nothing matches.
        /// </summary>
        public IOperationUnit GetOperatingUnit(IDiscoveryDevice device)
        {
            foreach (var op in OperationUnits)
            {
                if (op.Device.MacAddress.Equals(device.MacAddress))
                {
                    return op;
                }
            }
            return null;
        }


        /// <summary>
        /// Runs the unit synchronously on the caller's thread, unlike the parameterless Execute. A
        /// null unit is only logged.
        /// </summary>
        public void Execute(IOperationUnit operationUnit)
        {
            _Log?.VerboseEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Executing Operating Unit for {Device}", operationUnit?.Device?.MacAddress);
            operationUnit?.Execute();
        }

        /// <summary>
        /// The ToList snapshot is taken before the task starts, so units added later with the same
        /// identifier are not cancelled. The method returns before any unit has been cancelled.
        /// </summary>
        public void CancelOperation(string operationsIdentifier)
        {
            var operationUnits = OperationUnits?.Where(x => x.OperationsIdentifier.Equals(operationsIdentifier))?.ToList();

            if (operationUnits?.Count <= 0)
                return;

            Task.Run(() =>
            {
                foreach (var unit in operationUnits)
                {
                    _Log?.VerboseEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Cancelling Operating Unit for {Device}", unit?.Device?.MacAddress);
                    unit.CancelOperation();
                }
            });
        }

        /// <summary>
        /// Each pending unit starts on its own thread-pool task and none is awaited, so the method
        /// returns while units may still be running.
        /// </summary>
        public void Execute()
        {
            foreach (var operationUnit in OperationUnits)
            {
                if (!operationUnit.IsAlreadyExecuted)
                {
                    Task.Run(() =>
                    {
                        _Log?.VerboseEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Executing Operating Unit for {Device}", operationUnit?.Device?.MacAddress);
                        operationUnit.Execute();
                    });
                }
            }
        }

        public void Notify(string operationsIdentifier)
        {
            lock (_lockObject)
            {
                // The count of this snapshot is passed to the removal below, which takes that many
                // units with this identifier out of the bag.
                var operationUnits = OperationUnits?.Where(x => x.OperationsIdentifier.Equals(operationsIdentifier)).ToList();

                if (operationUnits?.Count <= 0)
                {
                    _Log?.WarningEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "No Operating Units to notify Complete");
                }

                foreach (var unit in operationUnits)
                {
                    _Log?.VerboseEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Notifying Operating Unit for {Device}", unit?.Device?.MacAddress);
                    unit.Notify();
                }

                // Completion is reported on every call, even when no units matched, because the
                // warning above does not return.
                _PacketManager.NotifyStatus(OverallStatus.OperationComplete, null, string.Empty, operationsIdentifier, string.Empty);
                RemoveOperationUnitsWithIdentifier(operationsIdentifier, operationUnits.Count);
            }
        }

        /// <summary>
        /// Takes units out until the given one is found and drops it, then puts back those taken
        /// before it. With a bag of A, B, C and target B, taken in the order C, B: C goes to the
        /// temporary bag, B is dropped, and C is returned. If no unit equals the target, the whole
        /// bag is drained and refilled unchanged.
        /// </summary>
        public void RemoveOperationUnit(IOperationUnit operationUnit)
        {
            var operationUnits = new ConcurrentBag<IOperationUnit>();

            while (!OperationUnits.IsEmpty)
            {
                // The bool from TryTake is unused; the IsEmpty check on the loop governs it
                // instead.
                var unit = OperationUnits.TryTake(out var result);

                if (result.Equals(operationUnit))
                    break;
                else
                    operationUnits.Add(result);
            }

            while (!operationUnits.IsEmpty)
            {
                // this will retireve the operation unit from the bag and remove it
                operationUnits.TryTake(out var retriveResult);
                OperationUnits.Add(retriveResult);
            }
        }

        /// <summary>
        /// Only DcpIm units can retry, so RCDP units with the same identifier are skipped. Returns
        /// true when at least one unit accepted a retry.
        /// </summary>
        public bool ProcessRetry(string operationsIdentifier)
        {
            bool retryInitiated = false;
            var operationUnits = OperationUnits?.Where(x => x.OperationsIdentifier.Equals(operationsIdentifier))?.ToList();
            if (operationUnits?.Count <= 0)
            {
                _Log?.WarningEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "No Operating Units for Retry");
                return false;
            }

            foreach (var unit in operationUnits)
            {
                if (unit is DcpImBaseOperationUnit dcpImBaseOperationUnit)
                    if (dcpImBaseOperationUnit.RetryOperation())
                    {
                        _Log?.DebugEvent(LogScenarioEvent.DiscoveryDcpImPacketIO, "Retryinng Operating Unit for {Device}", unit.Device?.MacAddress);
                        retryInitiated = true;
                    }
            }

            return retryInitiated;
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Uses the same drain and refill as RemoveOperationUnit. With a count of 2 and a bag of
        /// X1, Y, X2, X3 (X sharing the identifier), taking stops after two X units; Y is restored
        /// and X3 stays.
        /// </summary>
        private void RemoveOperationUnitsWithIdentifier(string operationsIdentifier, int operationUnitsToRemoveCount)
        {
            var operationUnits = new ConcurrentBag<IOperationUnit>();
            int removedOperationUnitsCount = 0;

            while (!OperationUnits.IsEmpty)
            {
                // Checked before each take, so no unit is taken out once the count is reached.
                if (removedOperationUnitsCount >= operationUnitsToRemoveCount)
                    break;

                var unit = OperationUnits.TryTake(out var result);

                if (result.OperationsIdentifier.Equals(operationsIdentifier))
                {
                    removedOperationUnitsCount++;
                    continue;
                }
                else
                    operationUnits.Add(result);
            }

            while (!operationUnits.IsEmpty)
            {
                // this will retireve the operation unit from the bag and remove it
                operationUnits.TryTake(out var retriveResult);
                OperationUnits.Add(retriveResult);
            }
        }
        #endregion
    }
}

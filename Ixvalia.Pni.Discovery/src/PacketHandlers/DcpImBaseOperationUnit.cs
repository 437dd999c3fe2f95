using System.Collections.Generic;
using System.Linq;
using PacketDotNet;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery.PacketHandlers
{
    /// <summary>
    /// The bulk unit of one DCP device: a DcpOperationUnit for its DCP operations and an
    /// ImDataOperationUnit for its I&amp;M operations, each created only when such operations are
    /// asked for. Replies reach the two units directly (by XID and by RPC sequence number).
    /// </summary>
    internal class DcpImBaseOperationUnit : IOperationUnit
    {
        private readonly List<IOperationUnit> _OperationUnits = new List<IOperationUnit>();

        public DcpImBaseOperationUnit(IDiscoveryDevice device, ControlOperations operations, PacketManager packetManager,
            string operationsIdentifier)
        {
            Device = device;
            Operations = operations;
            OperationsIdentifier = operationsIdentifier;
            if (operations.HasDcpOperations())
                _OperationUnits.Add(new DcpOperationUnit(device, operations, packetManager, operationsIdentifier));
            if (operations.HasImOperations())
                _OperationUnits.Add(new ImDataOperationUnit(device, operations, packetManager, operationsIdentifier));
        }

        public IDiscoveryDevice Device { get; }

        public ControlOperations Operations { get; }

        public BulkDeviceStatus CurrentStatus =>
            _OperationUnits.Select(x => x.CurrentStatus).FirstOrDefault(x => x != BulkDeviceStatus.Success,
                BulkDeviceStatus.Success);

        public bool IsFinalNotificationSent => _OperationUnits.All(x => x.IsFinalNotificationSent);

        public uint RetryCount => _OperationUnits.Select(x => x.RetryCount).DefaultIfEmpty().Max();

        public bool IsAlreadyExecuted => _OperationUnits.Any(x => x.IsAlreadyExecuted);

        public string OperationsIdentifier { get; }

        /// <summary>
        /// True while one of the units has not sent its final status.
        /// </summary>
        public bool IsDcpOrImOperationUnitsExecuting()
        {
            return _OperationUnits.Any(x => !x.IsFinalNotificationSent);
        }

        public bool Contains(IOperationUnit operationUnit)
        {
            return _OperationUnits.Contains(operationUnit);
        }

        public bool RetryOperation()
        {
            return _OperationUnits.Select(x => x.RetryOperation()).ToList().Contains(true);
        }

        public void CancelOperation()
        {
            _OperationUnits.ForEach(x => x.CancelOperation());
        }

        public void Execute(Packet packet = null)
        {
            _OperationUnits.ForEach(x => x.Execute(packet));
        }

        public void Notify()
        {
            _OperationUnits.ForEach(x => x.Notify());
        }
    }
}

/*
 * Describes one device's operation, with its status, retry count, notification state and
 * identifier.
 */
using PacketDotNet;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public interface IOperationUnit
    {
        IDiscoveryDevice Device { get; }
        ControlOperations Operations { get; }
        BulkDeviceStatus CurrentStatus { get; }
        bool IsFinalNotificationSent { get; }
        uint RetryCount { get; }
        bool IsAlreadyExecuted { get; }
        string OperationsIdentifier { get; }
        bool RetryOperation();
        void CancelOperation();
        /// <summary>
        /// The packet defaults to null, so callers may start the unit without one.
        /// </summary>
        void Execute(Packet packet = null);
        void Notify();
    }
}

/*
 * Manages a set of operation units, created from device and operation pairs and grouped under an
 * operations identifier string.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    internal interface IBulkManager
    {
        /// <summary>
        /// A ConcurrentBag allows adds from several threads at once but keeps no order, so units
        /// come back in no fixed sequence.
        /// </summary>
        ConcurrentBag<IOperationUnit> OperationUnits { get; }

        void CreateOperationUnits(List<Tuple<IDiscoveryDevice, ControlOperations>> devices,
            PacketManager packetManager, string operationsIdentifier);

        IOperationUnit GetOperatingUnit(IDiscoveryDevice device);
        void Execute(IOperationUnit operationUnit);
        void CancelOperation(string operationsIdentifier);
        void Execute();
        void Notify(string operationsIdentifier);
        bool ProcessRetry(string operationsIdentifier);
        void RemoveOperationUnit(IOperationUnit operationUnit);
    }
}

/*
 * Splits a device's operations into batches that run one after another, in a fixed order defined
 * in the constructor. InitializeOperations matches the operations against each ordered group of
 * type/name pairs, enqueues every non-empty batch, and puts any leftovers into one final batch.
 * GetNextAvilableOperations then dequeues one batch per call and returns null when none remain.
 * InitializeOperations must run first, because the queue is created only there.
 */
using Ixvalia.Pni.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.IO
{
    public class OperationsQueue
    {
        public OperationsQueue()
        {
            // This chain builds the ordered groups that InitializeOperations walks; reordering
            // entries here changes which batch an operation lands in and when it runs.
            _OperationsOrder = new List<IList<(DeviceOperationType OperationType, DeviceOperationName OperationName)>>();
            _OperationsOrder
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.LLDP, DeviceOperationName.IdentifyOperation)
                    .AddOperations(DeviceOperationType.LLDP, DeviceOperationName.SetEnableDisable)
                    .AddOperations(DeviceOperationType.LLDP, DeviceOperationName.SetInformation)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.SetPassword)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.SetInformation)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.IdentifyOperation)
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.UnSetAttributes)
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.SetAttributes)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Mrp, DeviceOperationName.SetAgentMode)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Vlans, DeviceOperationName.SetVlanConfig)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.SetCLIEnableAccessPassword)
                    .AddOperations(DeviceOperationType.Attributes, DeviceOperationName.SetEnableDisable)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Ip, DeviceOperationName.SetIpSettingsOperation)
                    .AddNewOrder()
                    .AddOperations(DeviceOperationType.Mrp, DeviceOperationName.SetMrpAdminState);
        }

        /// <summary>
        /// This is null until InitializeOperations runs; GetNextAvilableOperations reads its Count,
        /// so calling that method first throws NullReferenceException.
        /// </summary>
        protected Queue<IList<DeviceOperation>> _OperationsQueue { get; private set; }

        /// <summary>
        /// Each inner list is one batch template of type/name pairs, and the outer order is the run
        /// order.
        /// </summary>
        protected IList<IList<(DeviceOperationType OperationType, DeviceOperationName OperationName)>> _OperationsOrder { get; set; }

        /// <summary>
        /// Splits the operations into batches that follow _OperationsOrder. Batches with no
        /// matching operations are skipped. Operations that match no pair form the last batch.
        /// </summary>
        public void InitializeOperations(IList<DeviceOperation> deviceOperations)
        {
            // A fresh queue discards batches left from any earlier call, so initializing again
            // restarts the sequence.
            _OperationsQueue = new Queue<IList<DeviceOperation>>();
            // For null or empty input the queue stays empty, so the first
            // GetNextAvilableOperations call returns null.
            if (deviceOperations is null || deviceOperations.Count <= 0)
            {
                return;
            }

            // Matched operations are removed from this working copy so that each lands in at most
            // one batch; the caller's list is left unchanged.
            var deviceOperationsClone = deviceOperations.ToList();
            foreach (var operationsOrder in _OperationsOrder)
            {
                var currentOrderOperations = new List<DeviceOperation>();
                GetCurrentOrderOperations(operationsOrder, deviceOperationsClone, currentOrderOperations);
                // A group with no matches adds no empty batch.
                if (currentOrderOperations.Count > 0)
                {
                    _OperationsQueue.Enqueue(currentOrderOperations);
                    // Stops scanning the remaining groups once every operation has been placed.
                    if (deviceOperationsClone.Count.Equals(0))
                    {
                        break;
                    }
                }
            }
            // Operations that match no pair run last, as one batch, in their original relative
            // order. For example, the inputs Ip/SetIpSettingsOperation, LLDP/SetInformation and an
            // unlisted pair give three batches: LLDP first, then Ip, then the unlisted one.
            if (deviceOperationsClone.Count > 0) _OperationsQueue.Enqueue(deviceOperationsClone);
        }

        public IList<DeviceOperation> GetNextAvilableOperations()
        {
            // Each call removes one batch, so every batch is handed out only once.
            if (_OperationsQueue.Count > 0)
            {
                return _OperationsQueue.Dequeue();
            }
            return null;
        }

        private static void GetCurrentOrderOperations(IList<(DeviceOperationType OperationType, DeviceOperationName OperationName)> operationsOrder,
            List<DeviceOperation> deviceOperationsClone, List<DeviceOperation> currentOrderOperations)
        {
            // For each pair, only the first matching operation is taken. No pair appears twice in
            // the constructor's order, so a second operation with the same type and name ends up
            // in the leftover batch.
            foreach ((DeviceOperationType operationType, DeviceOperationName operationName) in operationsOrder)
            {
                for (var i = 0; i < deviceOperationsClone.Count; i++)
                {
                    var deviceOperation = deviceOperationsClone[i];
                    if (deviceOperation.OperationType.Equals(operationType))
                    {
                        if (deviceOperation.OperationName.Equals(operationName))
                        {
                            // Within a batch, operations follow the group's pair order, not their
                            // input order.
                            currentOrderOperations.Add(deviceOperation);
                            deviceOperationsClone.Remove(deviceOperation);
                            // Breaking right after Remove keeps the loop from reading shifted
                            // indexes and limits each pair to a single operation.
                            break;
                        }
                    }
                }
            }
        }
    }
}

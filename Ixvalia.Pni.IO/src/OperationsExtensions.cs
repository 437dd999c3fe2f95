/*
 * Builds a list of ordered operation groups in fluent style. AddNewOrder appends an empty group,
 * and AddOperations appends one operation to the last group. Both return the same list instance,
 * so calls can be chained.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    public static class OperationsExtensions
    {
        public static IList<IList<(DeviceOperationType operationType, DeviceOperationName operationName)>>
            AddNewOrder(
                this IList<IList<(DeviceOperationType operationType, DeviceOperationName operationName)>>
                    operationsOrders)
        {
            operationsOrders.Add(new List<(DeviceOperationType operationType, DeviceOperationName operationName)>());
            return operationsOrders;
        }

        public static IList<IList<(DeviceOperationType operationType, DeviceOperationName operationName)>>
            AddOperations(
                this IList<IList<(DeviceOperationType operationType, DeviceOperationName operationName)>>
                    operationsOrders,
                DeviceOperationType operationType, DeviceOperationName operationName)
        {
            // Requires at least one group first: on an empty list Count - 1 is -1 and the indexer
            // throws.
            operationsOrders[operationsOrders.Count - 1].Add((operationType, operationName));
            return operationsOrders;
        }
    }
}

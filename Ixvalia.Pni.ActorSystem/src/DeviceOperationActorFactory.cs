using System;
using System.Collections.Generic;
using System.Linq;

using Akka.Actor;

using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Factory Class for Creating DeviceOperationActor
    /// </summary>
    public static class DeviceOperationActorFactory
    {
        /// <summary>
        /// Registry shared by all callers, with no locking, so updates must not run at the same
        /// time as lookups.
        /// </summary>
        private static readonly IList<DeviceOperationMetaInfo> DeviceOperationsMeta = new List<DeviceOperationMetaInfo>();

        /// <summary>
        /// Updates the Available Operations for Device's Operating System
        /// </summary>
        /// <param name="operationsList">List of Operations as provided from the domain library</param>
        public static void UpDateDeviceOperations(IList<DeviceOperationMetaInfo> operationsList)
        {
            // A null or empty list leaves the registry as it is.
            if (operationsList != null && operationsList.Count > 0)
            {
                foreach (DeviceOperationMetaInfo operation in operationsList)
                {
                    // An entry registered for Unknown family also matches, so a specific family
                    // can replace a generic entry. Only the first match is removed.
                    var operationsToRemove = DeviceOperationsMeta
                        .Where(x => x.OperatingSystem.Equals(operation.OperatingSystem)
                        && x.OperationType.Equals(operation.OperationType)
                        && x.OperationName.Equals(operation.OperationName)
                        && ((x.Family.Equals(DeviceFamily.Unknown) || x.Family.Equals(operation.Family))))
                        .ToList();
                    if (operationsToRemove.Count > 0)
                        DeviceOperationsMeta.Remove(operationsToRemove[0]);
                    DeviceOperationsMeta.Add(operation);
                }
            }
        }

        /// <summary>
        /// Creates an operation actor based on the <see cref="DeviceOperation"/>
        /// </summary>
        /// <param name="context">The IActorContext we are in</param>
        /// <param name="operation">DeviceOperation for which the operation actor will be created</param>
        /// <returns>Instance of DeviceOperationActor which is type casted to IActorRef</returns>
        public static IActorRef GetOperationActor(this IActorContext context, DeviceOperation operation)
        {
            // The first matching entry wins, whether it is family-specific or Unknown, so the
            // order of registration decides.
            var operationsToExecute = DeviceOperationsMeta
                .Where(x => x.OperatingSystem.Equals(operation.Device.OperatingSystem)
                        && x.OperationType.Equals(operation.OperationType)
                        && x.OperationName.Equals(operation.OperationName)
                        && ((x.Family.Equals(DeviceFamily.Unknown) || x.Family.Equals(operation.Device.Family))))
                .ToList();
            if (operationsToExecute.Count > 0)
            {
                Type operationType = operationsToExecute[0].OperationClassType;
                // The name joins the MAC address, a new GUID and the operation, so actor names
                // stay unique when the same operation is started again. The registered type must
                // derive from DeviceOperationActor and have a parameterless constructor.
                return context.ActorOf(Props.Create(() => (DeviceOperationActor)Activator.CreateInstance(operationType)), "Device:" + operation.Device.MacAddress + Guid.NewGuid().ToString() + ":Operation:" + operation.OperationType.ToString() + "-" + operation.OperationName.ToString());
            }
            else
            {
                // Null means no registration matched; the caller has to handle this.
                return null;
            }
        }
    }
}

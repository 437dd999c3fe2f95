using Ixvalia.Pni.Core.Interfaces;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Runs device configuration actions in bulk and raises events when each one finishes and when
    /// all are done.
    /// </summary>
    public interface IIOBulkOperationsManager
    {
        /// <summary>
        /// Gets or sets whether scan operation.
        /// </summary>
        bool IsScanOperation { get; set; }

        /// <summary>
        /// Gets or sets whether the scan operation is started in the background.
        /// </summary>
        bool IsBackGroundOperation { get; set; }

        /// <summary>
        /// Event to notify all operations are completed.
        /// </summary>
        event Action AllOperationsCompleted;

        /// <summary>
        /// Event to notify the single operation is completed.
        /// </summary>
        event Action<string> SingleOperationCompleted;

        /// <summary>
        /// Starts configuring one device with the given actions and priority. With
        /// executeImmedialtely false, the work waits for PerformPendingDeviceConfigurationAsync.
        /// </summary>
        void PerformDeviceConfigurationAsync(string deviceIdentifier, string devicePhysicalAddress, string operationsIdentifier, IList<(IOActionName, IIOActionData)> actionsData, (RequestPriorityType priorityType, RequestPriorityValue priorityValue) priorityData, OSType deviceOsType, DeviceFamily deviceFamily, IOActionType ioActionType, bool executeImmedialtely = true);

        /// <summary>
        /// Runs pending configuration for a device, using the current IP address since the address
        /// may have changed.
        /// </summary>
        void PerformPendingDeviceConfigurationAsync(string currentIpAddress, string deviceIdentifier, bool canExecute = true);
    }
}

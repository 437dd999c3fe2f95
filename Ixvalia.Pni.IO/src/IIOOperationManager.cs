/*
 * Describes one unit of device I/O work. Initialize receives the device identity, session
 * identifier, action type and list, priority, OS, family and a result callback. Execute takes no
 * arguments.
 */
using System;
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    public interface IIOOperationManager
    {
        bool IsScanOperation { get; set; }

        bool IsBackGroundOperation { get; set; }

        event Action<string> OperationCompleted;

        string DeviceIpAddress { get;set; }

        /// <summary>
        /// Read-only here; the physical address is passed in as an Initialize argument.
        /// </summary>
        string DevicePhysicalAddress { get; }

        void Initialize(string deviceIdentifier, string devicePhysicalAddress, string operationsIdentifier, IOActionType actionType, IList<(IOActionName ioActionName, IIOActionData actionData)> actions, 
                        (RequestPriorityType priorityType, RequestPriorityValue priority) priorityData, OSType deviceOsType, DeviceFamily deviceFamily, Action<string, IOActionResultData> ioActionResultCallback);

        void Execute();
    }

}

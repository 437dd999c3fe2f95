/*
 * Declares two entry points into the I/O layer. IIOService hands out per-device operation managers
 * and a bulk configuration manager, cancels sessions by identifier, and maps an action name string
 * to its action type, action name and OS. IIOServiceRaw takes IORequest objects directly for get
 * and set. It reports results to registered listeners rather than to a callback given per call.
 */
using System;
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    public interface IIOService
    {
        bool IsIOLayerInitialized { get; }

        void Initialize();

        void CancelSession(string sessionIdentifier);

        /// <summary>
        /// Its parameters match IIOOperationManager.Initialize one for one, from device identifier
        /// through result callback.
        /// </summary>
        IIOOperationManager GetOperationManager(string deviceIdentifier, 
                                                string devicePhysicalAddress, 
                                                string sessionIdentifier, 
                                                IOActionType actionType, 
                                                IList<(IOActionName ioActionName, IIOActionData ioActionData)> actions, 
                                                (RequestPriorityType requestPriorityType, RequestPriorityValue requestPriorityValue) priorityData,
                                                OSType deviceOsType, DeviceFamily deviceFamily, Action<string, IOActionResultData> ioActionResultCallback);

        IIOBulkOperationsManager GetDevicesConfigurationManager(Action<string, IOActionResultData> ioActionResultCallback);

        (IOActionType actionType, IOActionName actionName, OSType osType) GetIOActionInformation(string ioActionName);
    }

    public interface IIOServiceRaw
    {
        void Initialize();
        void PerformGetOperation(IORequest request);
        void PerformSetOperation(IORequest request);

        /// <summary>
        /// Listener callbacks receive only the result data, without the leading string argument
        /// that IIOService callbacks get.
        /// </summary>
        void AddActionStatusListener(Action<IOActionResultData> ioActionResultHandler);
        void RemoveActionStatusListener(Action<IOActionResultData> ioActionResultHandler);
    }
}

/*
 * Describes one IO action by protocol, OS type, device family, action type and name, and turns
 * action data into an Operation for its API name. GetOperationData takes the data's parameters,
 * converts them to ActionParameter entries and pairs them with IOActionApiName.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.IO
{
    public class IOAction : IIOAction
    {
        public IOAction(IOProtocolType protocolType, OSType osType, Ixvalia.Pni.Core.Interfaces.DeviceFamily deviceFamily, IOActionType actionType,IOActionName actionName, string ioActionApiName, int priority = 1)
        {
            ProtocolType = protocolType;
            OSType = osType;
            DeviceFamily = deviceFamily;
            ActionType = actionType;
            ActionName = actionName;
            Priority = priority;
            IOActionApiName = ioActionApiName;
        }
            
        public IOProtocolType ProtocolType { get; }
        public OSType OSType { get; }
        public Ixvalia.Pni.Core.Interfaces.DeviceFamily DeviceFamily { get; }
        public IOActionType ActionType { get; }
        public IOActionName ActionName { get; }
        public int Priority { get; set; }

        public string IOActionApiName { get; set; }

        /// <summary>
        /// Null data throws here. If the data returns a null parameter list, Operation receives a
        /// null list.
        /// </summary>
        public virtual Operation GetOperationData(IIOActionData data)
        {
            var apiName = IOActionApiName;
            var actionParameters = data.GetActionParameters();
            var inputParameters = actionParameters?.Get();
            return new Operation(apiName, inputParameters);
        }
    }
}

/*
 * Turns each device status it receives into a transfer object, writes it to the console log and
 * pushes it to the client context given at construction.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.DeviceConfigurations
{
    public class DeviceConfigurationsNotifierActor : NotifierActor
    {
        public DeviceConfigurationsNotifierActor(IClientContext clientContext) : base(clientContext)
        {
            _Log = _Log?.ForClass<DeviceConfigurationsNotifierActor>()
                .ForSession(clientContext?.OperationsIdentifier);

            // Installs the DeviceStatus handler right away, so the actor handles notifications
            // from its first message.
            Become(ReceiveNotifications);
        }

        protected override void ReceiveNotifications()
        {
            Receive<DeviceStatus>(deviceStatus =>
            {
                LogMessageReceived<DeviceStatus>();
                HandleDeviceStatus(deviceStatus);
            });
        }

        private void HandleDeviceStatus(DeviceStatus deviceStatus)
        {
            _Log.DebugEvent(LogScenarioEvent.NotApplicable, "Sending status {@Status}", deviceStatus);
            var notificationMsg = ModelConverter.ToTransferObjectData(deviceStatus);
            ConsoleLogger.LogClientStatus(notificationMsg);
            // The second argument, 100, is passed through to the client context unchanged.
            ClientContext.NotifyData(notificationMsg, 100);
        }
    }
}

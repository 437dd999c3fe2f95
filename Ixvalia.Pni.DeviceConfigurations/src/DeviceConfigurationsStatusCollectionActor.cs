/*
 * Keeps per-session progress for device configurations. A session registers with its client
 * context and the expected number of configurations. Each status for that session is then stamped
 * with a percentage and the session's additional identifier, and is sent to the client. Statuses
 * for sessions that are not registered are dropped.
 */
using System;
using System.Collections.Generic;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.DeviceConfigurations
{
    class DeviceConfigurationsStatusCollectionActor : BaseActor
    {
        /// <summary>
        /// Keyed by operations identifier. The tuple holds the client context, the total
        /// configurations expected, the count finished so far and the additional identifier.
        /// </summary>
        private Dictionary<string, (IClientContext, int, int, string)> _ClientContexts;

        public DeviceConfigurationsStatusCollectionActor()
        {
            _Log = _Log?.ForClass<DeviceConfigurationsStatusCollectionActor>()
                .ForScenario(LogScenario.DeviceConfigurations);
            _ClientContexts = new Dictionary<string, (IClientContext, int, int, string)>();
            Become(ReceiveMessages);
        }
        private void ReceiveMessages()
        {
            Receive<RegisterClientContext>(msg =>
            {
                LogMessageReceived<RegisterClientContext>();
                _Log?.VerboseEvent(LogScenarioEvent.NotApplicable, "Client Context Registered for {Session}", msg.ClientContext?.OperationsIdentifier);
              
                // TryAdd keeps the first registration: a second one with the same identifier is
                // ignored, and its counter is not reset.
                _ClientContexts.TryAdd(msg.OperationIdentifier, (msg.ClientContext,msg.TotalNumberOfConfigurations,0, msg.AdditionalIdentifier));
            });
            Receive<UnRegisterClientContext>(msg =>
            {
                LogMessageReceived<UnRegisterClientContext>();
                _Log?.VerboseEvent(LogScenarioEvent.NotApplicable, "Client Context UnRegistered for {Session}", msg.OperationIdentifier);
                _ClientContexts.Remove(msg.OperationIdentifier);
            });
            Receive<SendDeviceConfigurationStatus>(msg =>
            {
                LogMessageReceived<SendDeviceConfigurationStatus>();
                _ClientContexts.TryGetValue(msg.DeviceConfigurationStatus.OperationsIdentifier, out var status);
                // A failed lookup leaves the default tuple, whose null context means the session
                // is not registered, so the status is dropped.
                if(status.Item1==null)
                {
                    return;
                }   

                if (msg.DeviceConfigurationStatus.StatusType.Equals(ConfigStatusType.FinishedOperation)|| msg.DeviceConfigurationStatus.StatusType.Equals(ConfigStatusType.FailedOperation) || msg.DeviceConfigurationStatus.StatusType.Equals(ConfigStatusType.SkippedOperation))
                {
                    // Finished, failed and skipped operations all advance the count. The tuple is
                    // a value copy, so it must be written back to the dictionary.
                    status.Item3++;
                    _ClientContexts[msg.DeviceConfigurationStatus.OperationsIdentifier] = status;
                }

                // Truncated percentage: with 4 configurations and 3 counted, 3 / 4 * 100 = 75;
                // with 3 and 1 counted, 33.33 floors to 33.
                msg.DeviceConfigurationStatus.Progress = Math.Floor((float)status.Item3 / (float)status.Item2 * 100);
                msg.DeviceConfigurationStatus.AdditionalIdentifier= status.Item4;
                _Log?.VerboseEvent(LogScenarioEvent.NotApplicable, "Sending status {@Status} to client for {Session}", msg.DeviceConfigurationStatus, status.Item1.OperationsIdentifier);
                status.Item1.NotifyData(Converters.ModelConverter.ToTransferObjectData(msg.DeviceConfigurationStatus));
            });
        }
    }
}

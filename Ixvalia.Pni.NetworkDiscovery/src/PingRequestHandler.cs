using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using System;
using System.Net;
using System.Net.NetworkInformation;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class PingRequestHandler : RequestHandler<PingRequest>
    {
        #region Fields

        private const int StatusRequestId = 100;

        /// <summary>
        /// Set at the start of Handle and read by SendScanStatus, so it must be assigned before
        /// that call.
        /// </summary>
        private PingRequest _Request;
        private EventLogger _Log = null;

        /// <summary>
        /// The default IP address to be used when we do not have proper IP address to ping.
        /// </summary>
        private IPAddress _defaultIpAddress = IPAddress.Parse("0.0.0.0");
        #endregion

        public PingRequestHandler(ILoggerService logger)
        {
            this._Log = logger?.EventLogger?.ForClass<PingRequestHandler>()?.ForScenario(LogScenario.DeviceStatus);
        }

        // Handle the request and return an empty message
        protected override void Handle(PingRequest request)
        {
            PniDeviceConfigurationData deviceConfigurationData = ModelConverter.ToModel<PniDeviceConfigurationData>(request.Data);
            // Replaces the shared logger so that later entries carry this request's operations
            // identifier.
            _Log = _Log?.ForSession(request.ClientContext?.OperationsIdentifier);
            this._Request = request;
            using (var ping = new Ping())
            {
                PingOptions options = new PingOptions()
                {
                    DontFragment = true
                };

                // Each device gets a zero-byte payload and a 120 millisecond timeout, so an
                // unreachable host holds up the loop for about that long.
                byte[] buffer = new byte[0];
                int timeout = 120;
                foreach (DeviceScanData deviceInfo in deviceConfigurationData.ChangedDeviceList)
                {
                    PniStatus status;
                    if (deviceInfo.IpAddress.Equals(_defaultIpAddress))
                    {
                        _Log?.WarningEvent(LogScenarioEvent.DeviceOperation, "Ping {Status} because {Reason} for {Device}", "Failed", "DeviceHavingInValidAddress", deviceInfo.MacAddress);
                        status = CommonUtility.CreateMessage("Ping-Device-Invalid", deviceInfo.IpAddress.ToString(), Status.Warning);
                    }
                    else if (deviceInfo.IpAddress.Equals(IPAddress.None))
                    {
                        _Log?.WarningEvent(LogScenarioEvent.DeviceOperation, "Ping {Status} because {Reason} for {Device}", "Failed", "DeviceHavingInValidAddress", deviceInfo.MacAddress);
                        status = CommonUtility.CreateMessage("Ping-Device-Warning", deviceInfo.MacAddressDisplay, Status.Error);
                    }
                    else
                    {
                        try
                        {
                            var pingReply = ping.Send(deviceInfo.IpAddress, timeout, buffer, options);
                            // Any reply status other than Success, including a null reply, maps to
                            // Failed.
                            status = pingReply?.Status == IPStatus.Success ? CommonUtility.CreateMessage("Ping-Device-Success", deviceInfo.IpAddress.ToString(), Status.Success) : CommonUtility.CreateMessage("Ping-Device-Failed", deviceInfo.IpAddress.ToString(), Status.Failed);
                            _Log?.InfoEvent(LogScenarioEvent.DeviceOperation, "Ping {Status} for {Device}", status?.Status, deviceInfo.MacAddress);
                        }
                        catch (Exception ex)
                        {
                            _Log?.ErrorEvent(LogScenarioEvent.DeviceOperation, "Ping {Status} for {Device} with exception: {Exception}", "Failed", deviceInfo.MacAddress, ex);
                            status = CommonUtility.CreateMessage("Ping-Device-Failed", deviceInfo.IpAddress.ToString(), Status.Failed);
                        }
                    }
                    // Sent inside the loop, so the client receives results device by device rather
                    // than all at once.
                    request.ClientContext.NotifyData(status.ToTransferObjectData(), StatusRequestId, false);
                }
                
            }

            // Ping operation is completed, Send end of scan status to frontend
            this.SendScanStatus(ScanStatus.End.ToString());

        }


        #region Private Methods

        /// <summary>
        /// Sends the current status of scanning to frontend
        /// </summary>
        /// <param name="scanStatus"></param>
        /// <returns></returns>
        private void SendScanStatus(string scanStatus)
        {
            // Sent with the same request id as the per-device messages, through the client context
            // of the stored request.
            ScanActionStatusData actionStatusData = new ScanActionStatusData()
            {
                Status = scanStatus
            };
            _Request.ClientContext.NotifyData(actionStatusData.ToTransferObjectData(), StatusRequestId, false);
        }
        #endregion
    }
}

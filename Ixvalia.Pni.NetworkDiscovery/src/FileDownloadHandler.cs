/*
 * Handles a file download request from the client. It turns the scanned devices into device
 * objects whose family is refreshed from the information model, validates the request, and may
 * check folder permissions and start an internal TFTP server. It then builds one file-download
 * operation per accepted device and schedules them all as a single job. Handle copies the
 * operating system, protocol, server type and operations identifier into fields, which the later
 * methods read, so those fields must be set before any check runs. A rejected device is reported
 * as failed and then completed. Whole-operation failures end with a completed-with-errors status.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.FileTransferManagement;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.TftpServer;
using Ixvalia.Pni.Utilities;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class FileDownloadHandler : RequestHandler<FileDownloadRequest>
    {
        /// <summary>
        /// Status text sent when the interface check fails or a device has no matching download
        /// model.
        /// </summary>
        private const string FileDownloadFail = "FileDownloadFail";
        private const string TftpServerAddress = "0.0.0.0";
        private readonly IJobExecutionSystem _JobExecutionSystem;
        private readonly IDeviceInformationModelService _InformationModelService;
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;
        /// <summary>
        /// Set per request in Handle and read by VerifyDeviceWithGivenType to narrow the accepted
        /// families.
        /// </summary>
        private DeviceOperatingSystem _OperatingSystem;
        private PniFileTransferProtocol _TransferProtocol;
        private PniFileTransferServerType _TransferServerType;
        /// <summary>
        /// Filled by int.TryParse in StartInternalServer; a non-numeric port string leaves it at 0.
        /// </summary>
        private int _TftpServerPort = 0;
        private string _OperationsIdentifier;
        private readonly IListenServer _TftpServer;
        /// <summary>
        /// Scoped to this class and the file download scenario here, and to the operation's session
        /// again on each Handle call.
        /// </summary>
        private EventLogger _Log = null;

        public FileDownloadHandler
        (
            IJobExecutionSystem jobExecutionSystem,
            IDeviceInformationModelService informationModelService,
            IListenServer listenServer,
            INetworkDiscovery networkDiscovery,
            IAppSettingManagement settingManagement,
            ILoggerService logger
        )
        {
            _JobExecutionSystem = jobExecutionSystem;
            _InformationModelService = informationModelService;
            _TftpServer = listenServer;
            _NetworkDiscovery = networkDiscovery;
            _SettingManagement = settingManagement;
            // First gate in ScheduleFileDownload; VerifyDeviceWithGivenType narrows this list
            // further by the requested operating system.
            SupportedDeviceFamilies = new List<DeviceFamily> { DeviceFamily.ScalanceMsps, DeviceFamily.ScalanceMspsW, DeviceFamily.ScalanceVxWorks200, DeviceFamily.ScalanceVxWorks200W, DeviceFamily.ScalanceVxWorks300400, DeviceFamily.NornedexROS };
            _Log = logger?.EventLogger?.ForClass<FileDownloadHandler>().ForScenario(LogScenario.FileDownload);
        }

        /// <summary>
        /// Settable by derived classes, which changes which families pass the first gate.
        /// </summary>
        protected IList<DeviceFamily> SupportedDeviceFamilies { get; set; }

        /// <summary>
        /// A null request, a null Data payload or a null device list returns without any
        /// notification to the client.
        /// </summary>
        protected override void Handle(FileDownloadRequest request)
        {
            if (request == null) return;

            _OperationsIdentifier = request.ClientContext?.OperationsIdentifier;
            _Log = _Log?.ForSession(_OperationsIdentifier);

            // Converts the raw payload; if conversion yields null, the Devices check below skips
            // all processing.
            var requestData = request?.Data?.ToModel<FileDownloadRequestData>();
            _OperationsIdentifier = request.ClientContext.OperationsIdentifier;

            if (requestData?.Devices != null)
            {
                // Devices are built before validation so that even a rejected request can report a
                // failure against each device's MAC address.
                var selectedDevices = UpdateDeviceInformation(requestData.Devices);
                // These fields must be assigned before CheckRequestData, which branches on
                // _TransferProtocol.
                _OperatingSystem = requestData.DeviceOperatingSystem;
                _TransferProtocol = requestData.ServerProtocol;
                _TransferServerType = requestData.ServerType;

                if (!CheckRequestData(requestData))
                {
                    NotifyDownloadFailure(selectedDevices, request.ClientContext, FileTransferStatus.InvalidRequestData.ToString());
                    return;
                }

                // Fails when no usable scan interface is found for this request; every device is
                // then marked failed.
                if (!CommonUtility.IsInterfaceValid(CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _SettingManagement, _NetworkDiscovery), request.ClientContext))
                {
                    _Log?.ErrorEvent(LogScenarioEvent.NoInterfaceFoundToRunService);
                    NotifyDownloadFailure(selectedDevices, request.ClientContext, FileDownloadFail);
                    return;
                }

                StartFileDownload(request.ClientContext, requestData, selectedDevices);
            }
        }

        /// <summary>
        /// Runs the checks that need the parsed request in order: empty devices or files, folder
        /// permissions (internal server only), destination folder, and server start. Only then does
        /// it schedule the job. Each failing step has already notified the client before it
        /// returns.
        /// </summary>
        private void StartFileDownload(IClientContext clientContext, FileDownloadRequestData requestData, IList<IDevice> devices)
        {
            var models = new List<PniFileDownload>();

            if (IsInputDataInvalid(requestData, clientContext, devices)) return;

            // Only the internal server writes into DestinationPath, so only that case has its
            // permissions checked; CreateSubFolder is passed in too.
            if (_TransferServerType.Equals(PniFileTransferServerType.Internal))
            {
                var folderProperties = FileTransferUtility.CheckFolderPermissions(requestData.DestinationPath, requestData.CreateSubFolder);

                if(!folderProperties.IsSuccessFul)
                {
                    _Log?.WarningEvent(LogScenarioEvent.DeviceFileDownload_Fail, "because of {Error} with {Reason}.", "FolderPermissionCheckError", folderProperties.GetErrorInformation());
                    NotifyDownloadFailure(devices, clientContext, folderProperties.GetErrorInformation());
                    return;
                }
            }


            // Builds one PniFileDownload per requested scan entry, all sharing the request's file,
            // path and server settings. The anonymous pairing is dropped by the second Select, so
            // only the models remain. ScheduleFileDownload later matches these models to devices
            // by MAC.
            models.AddRange(requestData.Devices.Select(requestDevice =>
                                                                    new
                                                                    {
                                                                        requestDevice,
                                                                        downloadModel = new PniFileDownload(
                                                                                                             requestDevice,
                                                                                                             requestData.FilesToDownload,
                                                                                                             requestData.DestinationPath,
                                                                                                             requestData.CreateSubFolder,
                                                                                                             requestData.AppendDateTime,
                                                                                                             requestData.ExtendFileNameWith,
                                                                                                             requestData.ServerAddress,
                                                                                                             requestData.ServerPort,
                                                                                                             requestData.ServerProtocol,
                                                                                                             requestData.ServerType,
                                                                                                             requestData.OtherFileNames
                                                                                                            )
                                                                    }
                                      ).Select(d => d.downloadModel));
            // A missing folder has already been reported as a failure, so scheduling happens only
            // when the folder is there.
            if (!IsDestinationFolderMissing(requestData, devices, clientContext))
            {
                // For an internal server, the server must be up before the job runs. When start
                // fails, StartInternalServer has already sent the TFTP failure notifications.
                if (_TransferServerType.Equals(PniFileTransferServerType.Internal))
                {
                    var serverStarted = StartInternalServer(requestData, devices, clientContext);
                    _Log?.InfoEvent(LogScenarioEvent.ServerAction_RequestReceived, "for File Download");
                    if (!serverStarted)
                    {
                        _Log?.ErrorEvent(LogScenarioEvent.ServerAction_RequestProcessed, "for File Download");
                        return;
                    }
                    ScheduleFileDownload(clientContext, devices, models);
                }
                else // External server case
                {
                    ScheduleFileDownload(clientContext, devices, models);
                }
            }
        }

        /// <summary>
        /// For each selected device, it finds the download model with the same MAC, ignoring case,
        /// so "AA-01" matches "aa-01". It also applies both verification gates. All accepted
        /// devices go into one job. If none are accepted, the internal server is closed at once and
        /// the client gets completed-with-errors.
        /// </summary>
        private void ScheduleFileDownload(IClientContext clientContext, IList<IDevice> devices, List<PniFileDownload> downloadModels)
        {
            var deviceOperationsData = new Dictionary<IDevice, IList<DeviceOperation>>();

            for (int i = 0; i < devices.Count; i++)
            {
                var device = devices[i];
                // Returns null when no model has this MAC; that case is reported as invalid
                // request data for the device.
                var data = downloadModels.FirstOrDefault(model => { return model.Device.MacAddress.ToString().Equals(device.MacAddress, System.StringComparison.InvariantCultureIgnoreCase); });
                var verified = SupportedDeviceFamilies.Contains(device.Family);
                VerifyAndCreateOperationForDevice(clientContext, verified, device, data, ref deviceOperationsData);
            }

            // Devices rejected in VerifyAndCreateOperationForDevice were already notified
            // individually, so only the operation-wide completion remains.
            if (deviceOperationsData.Count > 0)
            {
                DeviceConfigurationsJobData jobData = new DeviceConfigurationsJobData(clientContext, deviceOperationsData);
                if (_TransferServerType.Equals(PniFileTransferServerType.Internal))
                {
                    // The internal server stays open for the whole job and is closed only through
                    // this completion handler.
                    jobData.JobCompleted += CloseInternalServer;
                }
                // Stored on the shared utility before scheduling, so the TFTP server side can
                // relate its transfers to this job.
                TftpServerUtility.JobIdentifier = jobData.Identifier;
                _Log?.DebugEvent(LogScenarioEvent.JobExecution_ProcessStarting, "Starting File Download JobExecution.");
                _JobExecutionSystem.ScheduleJob(jobData);
            }
            else
            {
                // Either none of the selected device's families are supported (or) protocol chosen is not supported
                if (_TransferServerType.Equals(PniFileTransferServerType.Internal))
                {
                    // No job will raise JobCompleted here, so the server started in
                    // StartFileDownload is closed directly.
                    CloseInternalServer();
                    NotifyDownloadFileStatus(null, clientContext, DeviceStatusType.OperationCompletedWithErrors);
                }
                else
                {
                    _Log?.WarningEvent(LogScenarioEvent.JobExecution_ProcessStarting, "Not executed but completing file download operations.");
                    NotifyDownloadFileStatus(null, clientContext, DeviceStatusType.OperationCompletedWithErrors);
                }
            }
        }

        /// <summary>
        /// A device passes only if both its family gate (isVerified) and the operating-system check
        /// succeed. A passing device with a model gets one DeviceWrite FileDownload operation
        /// tagged with the operations identifier. A passing device without a model fails with
        /// InvalidRequestData. Any other device fails with OperationNotSupported. Each failure
        /// sends a failed status that requires notification, followed by a completed status.
        /// </summary>
        private void VerifyAndCreateOperationForDevice(IClientContext clientContext, bool isVerified, IDevice device, PniFileDownload data, ref Dictionary<IDevice, IList<DeviceOperation>> deviceOperationsData)
        {
            if (isVerified)
            {
                // Reusing isVerified lets the block below handle a failure at either gate.
                isVerified = VerifyDeviceWithGivenType(device.Family);

                if (isVerified)
                {
                    if (data == null)
                    {
                        _Log?.ErrorEvent(LogScenarioEvent.DeviceFileDownload_Fail, "Invalid file data for {Device}.", device.MacAddress);
                        // FileDownloadFail goes in the status slot and InvalidRequestData in the
                        // additional-info slot.
                        NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationFailed, FileDownloadFail, FileTransferStatus.InvalidRequestData.ToString(), true);
                        NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationCompleted);
                        return;
                    }

                    var operations = new List<DeviceOperation>
                    {
                        new DeviceOperation(device, DeviceOperationType.DeviceWrite, DeviceOperationName.FileDownload, data, _OperationsIdentifier)
                    };

                    // The device object is the dictionary key; Add throws if the same device
                    // object is added twice.
                    deviceOperationsData.Add(device, operations);
                }
            }

            if (!isVerified)
            {
                _Log?.ErrorEvent(LogScenarioEvent.DeviceFileDownload_Fail, "Operation not supported for {Device}.", device?.MacAddress);
                NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationFailed, FileTransferStatus.OperationNotSupported.ToString(), null, true);
                NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationCompleted);
            }
        }
        /// <summary>
        /// Its parameterless signature lets it subscribe directly to JobCompleted as well as be
        /// called directly.
        /// </summary>
        private void CloseInternalServer()
        {
            TftpServerUtility.CloseInternalServer(_TftpServer);
            _Log?.InfoEvent(LogScenarioEvent.JobExecution_ProcessStarting, "Closing Internal File Server after file download operation completed.");
        }
        /// <summary>
        /// For TFTP, it parses the port, checks that the port is free and configures the server to
        /// serve DestinationPath, notifying all devices if either step fails. HTTP_HTTPS returns
        /// true without starting anything here. Any other protocol returns false.
        /// </summary>
        private bool StartInternalServer(FileDownloadRequestData requestData, IList<IDevice> devices, IClientContext clientContext)
        {
            if (_TransferProtocol.Equals(PniFileTransferProtocol.TFTP))
            {
                // VerifyServerParameters has already required a non-empty port for TFTP, but a
                // value such as "69x" still parses to 0.
                int.TryParse(requestData.ServerPort, out _TftpServerPort);

                if(!TftpServerUtility.CheckPortAvailability(_TftpServerPort))
                {
                    _Log?.ErrorEvent(LogScenarioEvent.DeviceFileDownload_Fail, "Port unavailable for starting internal file server.");
                    NotifyDownloadFailure(devices, clientContext, FileTransferStatus.TftpServerPortUnavailable.ToString());
                    return false;
                }

                if(!TftpServerUtility.ConfigureInternalServer(_TftpServer, TftpServerAddress, requestData.DestinationPath, _TftpServerPort))
                {
                    NotifyDownloadFailure(devices, clientContext, FileTransferStatus.StartTftpServerFailed.ToString());
                    return false;
                }
                return true;
            }
            else if (_TransferProtocol.Equals(PniFileTransferProtocol.HTTP_HTTPS))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies to an internal TFTP server or to HTTP_HTTPS with either server type. An empty
        /// path counts as present, while a non-empty path that does not exist notifies every device
        /// and returns true. Example: "" gives false; "downloads/absent" with no such folder gives
        /// true.
        /// </summary>
        private bool IsDestinationFolderMissing(FileDownloadRequestData requestData, IList<IDevice> devices, IClientContext clientContext)
        {
            var isMissing = false;
            // TFTP protocol requires destination folder path
            if ((_TransferProtocol.Equals(PniFileTransferProtocol.TFTP) && _TransferServerType.Equals(PniFileTransferServerType.Internal)) ||
                 _TransferProtocol.Equals(PniFileTransferProtocol.HTTP_HTTPS))
            {
                if (!string.IsNullOrEmpty(requestData.DestinationPath) && !Directory.Exists(requestData.DestinationPath))
                {
                    _Log?.ErrorEvent(LogScenarioEvent.DeviceFileDownload_Fail, "Destination path/folder not available.");
                    NotifyDownloadFailure(devices, clientContext, FileTransferStatus.DestinationFolderDoesNotExist.ToString());
                    isMissing = true;
                }
            }

            return isMissing;
        }

        private bool IsInputDataInvalid(FileDownloadRequestData requestData, IClientContext clientContext, IList<IDevice> devices)
        {
            // No devices means there is no per-device status to send, so only the operation-wide
            // completed-with-errors goes out.
            if (requestData == null || !requestData.Devices.Any())
            {
                _Log?.WarningEvent(LogScenarioEvent.MissingDeviceInformation);
                NotifyDownloadFileStatus(null, clientContext, DeviceStatusType.OperationCompletedWithErrors);
                return true;
            }
            else if (requestData.FilesToDownload == null || !requestData.FilesToDownload.Any())
            {
                _Log?.WarningEvent(LogScenarioEvent.DeviceFileDownload_Fail, "No files are selected");
                NotifyDownloadFailure(devices, clientContext, FileTransferStatus.InvalidRequestData.ToString());
                return true;
            }
            return false;
        }
        /// <summary>
        /// For each device, it sends failed, then completed, then logs a warning. After the loop it
        /// sends one operation-wide completed-with-errors. An empty device list sends nothing at
        /// all.
        /// </summary>
        private void NotifyDownloadFailure(IList<IDevice> devices, IClientContext clientContext, string status = null, string additionalInfo = null)
        {
            if (devices.Any())
            {
                devices.ToList().ForEach(device =>
                                                               {
                                                                   NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationFailed, status, additionalInfo);
                                                                   NotifyDownloadFileStatus(device, clientContext, DeviceStatusType.OperationCompleted);
                                                                   _Log?.WarningEvent(LogScenarioEvent.DeviceFileDownload_Fail, "for {Device} due to {Reason}", device?.MacAddress, status);
                                                               });
                NotifyDownloadFileStatus(null, clientContext, DeviceStatusType.OperationCompletedWithErrors);
            }
}

        /// <summary>
        /// A null device gives an empty MAC, which callers use for operation-wide statuses. The
        /// status is serialized to a transfer object and pushed through the client context.
        /// </summary>
        private static void NotifyDownloadFileStatus(IDevice device, IClientContext clientContext, DeviceStatusType operationStatus = DeviceStatusType.Activated,
                                                    string status = null, string additionalInfo = null, bool requireNotification = false)
        {
            var deviceStatus = new DeviceStatus(device?.MacAddress ?? string.Empty, operationStatus, status, additionalInfo, requireNotification);
            clientContext.NotifyData(deviceStatus.ToTransferObjectData<DeviceStatus>());
        }

        /// <summary>
        /// Simatic_V6 accepts only families whose enum name contains ScalanceMsps or
        /// ScalanceVxWorks, so NornedexROS is rejected under it. Sinema_RemoteConnect accepts only
        /// SinemaRc. RuggedHwOs and Unknown reject every family. Any other operating system accepts
        /// all families.
        /// </summary>
        private bool VerifyDeviceWithGivenType(DeviceFamily deviceFamily)
        {
            if (_OperatingSystem.Equals(DeviceOperatingSystem.Simatic_V6))
            {
                if (!deviceFamily.ToString().Contains("ScalanceMsps") && !deviceFamily.ToString().Contains("ScalanceVxWorks")) return false;
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.Sinema_RemoteConnect))
            {
                if (!deviceFamily.Equals(DeviceFamily.SinemaRc)) return false;
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.RuggedHwOs))
            {
                return false;
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.Unknown))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each scan entry starts with family Any and OS Unknown. It takes the stored family when
        /// the information model has a record whose family differs. The scan entry itself is
        /// updated as well, which matters because StartFileDownload builds download models from
        /// these same entries. A null or empty input returns an empty list.
        /// </summary>
        private IList<IDevice> UpdateDeviceInformation(IList<DeviceScanData> devices)
        {
            List<PniDevice> pniDevices = new List<PniDevice>();
            if (devices != null && devices.Any())
            {
                devices.ToList().ForEach(device =>
                {
                    var pniDevice = CreatePniDevice(device);
                    Core.Interfaces.DeviceInformationModel deviceInformation = _InformationModelService.GetDeviceInformation(pniDevice.MacAddress);
                    if (deviceInformation != null)
                    {
                        // A new device always starts as Any, so any stored family other than Any
                        // overrides it. SubFamily is copied only to the scan entry.
                        if (deviceInformation.Family != pniDevice.Family)
                        {
                            device.DeviceFamily = deviceInformation.Family;
                            device.DeviceSubFamily = deviceInformation.SubFamily;
                            pniDevice.Family = deviceInformation.Family;
                        }
                    }
                    // Called for its effect on pniDevice; the log line below reads
                    // pniDevice.OperatingSystem.
                    DeviceUtility.GetOperatingSystemFromDeviceFamily(pniDevice);
                    _Log?.VerboseEvent(LogScenarioEvent.JobExecution_ProcessStarting, "Updating {Family}, {OperatingSystem}, {SubFamily} information for {Device}", pniDevice.Family, pniDevice.OperatingSystem, device.DeviceSubFamily, pniDevice.MacAddress);
                    pniDevices.Add(pniDevice);
                });
            }
            return pniDevices.ToList<IDevice>();
        }
        /// <summary>
        /// OS Unknown and family Any are starting values that UpdateDeviceInformation may replace.
        /// </summary>
        private PniDevice CreatePniDevice(DeviceScanData device)
        {
            var ipsettings = new IpAddressConfiguration();
            ipsettings.IpAddress = device.IpAddress.ToString();
            ipsettings.SubnetMask = device.SubnetMask.ToString();
            return new PniDevice(device.MacAddress.ToString(), DeviceOperatingSystem.Unknown, ipsettings, DeviceFamily.Any, device.Manufacturer, device.DeviceId, device.VendorId, device.MLFB, device.SerialNumber);
        }
        /// <summary>
        /// TFTP needs a server address and port for either server type. HTTP_HTTPS with Otherfiles
        /// selected needs a non-empty OtherFileNames list with no empty entry, so ["a.cfg", ""] is
        /// rejected. Other combinations pass.
        /// </summary>
        private bool CheckRequestData(FileDownloadRequestData requestData)
        {
            if (requestData == null) return false;

            if (_TransferProtocol.Equals(PniFileTransferProtocol.TFTP) && !VerifyServerParameters(requestData)) return false;

            if (_TransferProtocol.Equals(PniFileTransferProtocol.HTTP_HTTPS) && requestData.FilesToDownload != null && requestData.FilesToDownload.Contains(FilesToTransfer.Otherfiles) && (requestData.OtherFileNames == null || (requestData.OtherFileNames?.Count == 0 || requestData.OtherFileNames.Contains(""))))
            { 
                _Log?.WarningEvent(LogScenarioEvent.InputParameterValidation, "Other file is not provided");
                return false; 
            }
            return true;
        }

        /// <summary>
        /// Checks presence only; the address and port format are not validated here.
        /// </summary>
        private bool VerifyServerParameters(FileDownloadRequestData requestData)
        {
            if (string.IsNullOrEmpty(requestData.ServerAddress))
            {
                _Log?.WarningEvent(LogScenarioEvent.InputParameterValidation, "TFTP Server Address is not provided.");
                return false;
            }

            if (string.IsNullOrEmpty(requestData.ServerPort))
            {
                _Log?.WarningEvent(LogScenarioEvent.InputParameterValidation, "TFTP Server Port is not provided");
                return false;
            }
            return true;
        }
    }
}

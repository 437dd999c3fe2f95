/*
 * Handles a request to upload files to a set of network devices. It refreshes each device's
 * family, validates the requested files and server settings, and checks that the selected scan
 * interface is usable. It then schedules one upload operation per eligible device as a single job.
 * For an internal server it first checks the files on local disk and, for TFTP, starts a listen
 * server that serves the file's directory, closing it when the job completes or when no device
 * qualifies. Handle stores the operating system, protocol, server type and operations identifier
 * in fields that the later private steps read. Results go to the client as GotFinished and
 * OperationFinished per device, then JobFinished with no device.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.TftpServer;
using Ixvalia.Pni.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Siemens.Rtls.Interfaces;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Request type with no members of its own; everything the handler needs arrives through the
    /// base request's Data and ClientContext.
    /// </summary>
    public class FileUploadRequest : ApiBaseRequest
    {

    }

    /// <summary>
    /// Handles a FileUploadRequest that returns no response; all outcomes are sent to the client
    /// through its context.
    /// </summary>
    public class FileUploadHandler : RequestHandler<FileUploadRequest>
    {
        /// <summary>
        /// The status text "FileUploadFail", sent as the status of GotFinished reports for
        /// interface failures, missing files and per-file ROS failures.
        /// </summary>
        private const string FileUploadFail = nameof(FileUploadFail);
        /// <summary>
        /// The internal TFTP server is configured on this address, which covers every local IPv4
        /// interface.
        /// </summary>
        private const string TftpServerAddress = "0.0.0.0";

        private readonly IJobExecutionSystem _JobExecutionSystem;
        private readonly IDeviceInformationModelService _InformationModelService;
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;

        /// <summary>
        /// First filter in ScheduleFileUpload: a device whose family is not in this list is
        /// reported as not supported before its operating system is checked.
        /// </summary>
        protected IList<DeviceFamily> SupportedDeviceFamilies { get; set; }

        /// <summary>
        /// Per-request state written by Handle and read by the later steps, so it reflects the last
        /// request handled by this instance.
        /// </summary>
        private DeviceOperatingSystem _OperatingSystem;
        private PniFileTransferProtocol _TransferProtocol;
        private PniFileTransferServerType _TransferServerType;
        /// <summary>
        /// Stays 0 until StartInternalServer parses the request's port into it; a port string that
        /// is not a number also leaves 0 here.
        /// </summary>
        private int _TftpServerPort;
        /// <summary>
        /// Passed into every DeviceOperation created for the job.
        /// </summary>
        private string _OperationsIdentifier;

        private readonly IListenServer _TftpServer;
        private EventLogger _Log;

        public FileUploadHandler(IJobExecutionSystem jobExecutionSystem,
                                 IDeviceInformationModelService informationModelService,
                                 IListenServer listenServer,
                                 INetworkDiscovery networkDiscovery,
                                 IAppSettingManagement settingManagement,
                                 ILoggerService logger)
        {
            _JobExecutionSystem = jobExecutionSystem;
            _InformationModelService = informationModelService;
            _TftpServer = listenServer;
            _NetworkDiscovery = networkDiscovery;
            _SettingManagement = settingManagement;

            SupportedDeviceFamilies = new List<DeviceFamily> {
                DeviceFamily.ScalanceMsps,
                DeviceFamily.ScalanceMspsW,
                DeviceFamily.ScalanceVxWorks200,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceFamily.NornedexROS
            };

            _TftpServerPort = 0;

            // Every part of this chain is null-conditional, so _Log may be null and each use of it
            // is guarded with ?.
            _Log = logger?.EventLogger?.ForClass<FileUploadHandler>()?.ForScenario(LogScenario.DeviceFileUpload);
        }

        protected override void Handle(FileUploadRequest request)
        {
            // A null request makes both this and requestData null, and the null Devices check
            // below then ends the call without any notification.
            _OperationsIdentifier = request?.ClientContext?.OperationsIdentifier;
            var requestData = request?.Data.ToModel<FileUploadRequestData>();

            if (requestData?.Devices != null)
            {
                // Runs before the device list is built and before any checks, because the family
                // refreshed here decides later which devices are supported.
                UpdateDeviceInformation(requestData.Devices);

                var devices = requestData.Devices.ToList<IDevice>();

                _OperatingSystem = requestData.DeviceOperatingSystem;
                _TransferProtocol = requestData.ServerProtocol;
                _TransferServerType = requestData.ServerType;

                // Verify the validity of request data.
                if (!CheckRequestData(requestData))
                {
                    // NotifyFileUploadFailure sends nothing when the device list is empty, so a
                    // request with no devices and bad data gets no reply.
                    NotifyFileUploadFailure(devices, request!.ClientContext, FileTransferStatus.FileTransferBadData.ToString());
                    return;
                }

                // check against the selected scanning interface if the devices from device context are reachable.
                var reachableNetworkInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _SettingManagement, _NetworkDiscovery, true);
                // A failing interface check finishes every device with the FileUploadFail status
                // and ends the job.
                if (!CommonUtility.IsInterfaceValid(reachableNetworkInterface, request!.ClientContext))
                {
                    NotifyFileUploadFailure(devices, request!.ClientContext, FileUploadFail);
                    return;
                }

                var uploadData = new PniFileUpload(devices, requestData.ServerAddress, requestData.ServerPort, requestData.FileToUpload,
                                                   requestData.ServerProtocol, requestData.ServerType);
                // The file and port checks for the internal server happen inside StartFileUpload,
                // after these request-level checks have passed.
                StartFileUpload(request!.ClientContext, uploadData, devices);
            }
        }

        private void StartFileUpload(IClientContext clientContext, PniFileUpload uploadData, IList<IDevice> devices)
        {
            // An empty device list sends nothing and starts no server.
            if (devices.Any())
            {
                if (_TransferServerType.Equals(PniFileTransferServerType.Internal))
                {
                    var fileToCheck = string.Empty;
                    var statusVerify = false;
                    // Only the first entry is checked for non-ROS uploads; the other entries are
                    // not looked at here.
                    if (uploadData.FileToUpload != null && uploadData.FileToUpload.Count != 0 )
                    {
                        fileToCheck = uploadData.FileToUpload.First();
                    }
                    if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                    {
                        var fileToUpload = uploadData.FileToUpload;
                        // Passed by ref because entries for missing files may be removed from the
                        // list before the upload is scheduled.
                        statusVerify = VerifyRosFiles(devices, clientContext, ref fileToUpload);
                        uploadData.FileToUpload = fileToUpload;
                    }
                    else
                    {
                        statusVerify = VerifySelectedFile(fileToCheck);
                    }

                    if (statusVerify)
                    {
                        // A false result has already been reported to the client by
                        // StartInternalServer, so nothing more is sent here.
                        if (StartInternalServer(uploadData, devices, clientContext))
                        {
                            ScheduleFileUpload(uploadData, devices, clientContext);
                        }
                    }
                    else
                    {
                        NotifyFileUploadFailure(devices, clientContext, FileUploadFail, FileTransferStatus.FileTransferFileNotFound.ToString());
                    }
                }
                else
                {
                    // With an external server the handler checks no files and starts no server;
                    // the devices fetch from the address given in the request.
                    ScheduleFileUpload(uploadData, devices, clientContext);
                }
            }
        }

        /// <summary>
        /// Builds one operation per device that passes both family checks and reports the rest as
        /// not supported. For example, three devices where one is not in SupportedDeviceFamilies
        /// yield a job with two operations, and the third gets GotFinished with
        /// FileTransferNotSupported, then OperationFinished.
        /// </summary>
        private void ScheduleFileUpload(PniFileUpload uploadData, IList<IDevice> devices, IClientContext clientContext)
        {
            var isVerified = true;

            if (uploadData == null)
            {
                NotifyFileUploadStatus(null, clientContext, DeviceStatusType.JobFinished);
                return;
            }

            if (devices.Any())
            {
                // Create an operation for each device.
                var deviceOperationsData = new Dictionary<IDevice, IList<DeviceOperation>>();
                devices.ToList().ForEach(device =>
                {
                    // isVerified is reset for each device, so one rejected device does not affect
                    // the next one.
                    isVerified = SupportedDeviceFamilies.Contains(device.Family);
                    if (isVerified)
                    {
                        isVerified = VerifyDeviceWithGivenType(device.Family);
                        if (isVerified)
                        {
                            if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                            {
                                // Each accepted ROS device gets an entry in CurrentRosFile, keyed
                                // by its MAC address, whose value starts empty.
                                uploadData.CurrentRosFile.Add(device.MacAddress, string.Empty);
                            }
                            var operations = new List<DeviceOperation>
                            {
                                new DeviceOperation(device, DeviceOperationType.PniDeviceFileUploadOperation,
                                                    DeviceOperationName.DeviceConfigurationData, uploadData, _OperationsIdentifier)
                            };
                            deviceOperationsData.Add(device, operations);
                        }
                    }

                    if (!isVerified)
                    {
                        // This status is the only one sent here with requireNotification set to
                        // true.
                        NotifyFileUploadStatus(device, clientContext, DeviceStatusType.GotFinished,
                            FileTransferStatus.FileTransferNotSupported.ToString(), null, true);
                        NotifyFileUploadStatus(device, clientContext, DeviceStatusType.OperationFinished);
                    }
                });

                // When no device qualifies, no job is created and the internal server, if any, is
                // closed here instead of by JobCompleted.
                if (deviceOperationsData.Count != 0)
                {
                    var jobData = new DeviceConfigurationsJobData(clientContext, deviceOperationsData);

                    if (uploadData.ServerType.Equals(PniFileTransferServerType.Internal))
                    {
                        // The job's completion closes the internal server, which stays open while
                        // the devices download from it.
                        jobData.JobCompleted += CloseInternalServer;
                    }

                    // Stored in a static member of TftpServerUtility, so it holds the identifier
                    // of the most recent job scheduled through this path.
                    TftpServerUtility.JobIdentifier = jobData.Identifier;

                    // Schedule the job for clients.
                    _JobExecutionSystem.ScheduleJob(jobData);
                }
                else
                {
                    if (uploadData.ServerType.Equals(PniFileTransferServerType.Internal))
                    {
                        CloseInternalServer();
                        NotifyFileUploadStatus(null, clientContext, DeviceStatusType.JobFinished);
                    }
                    else
                    {
                        NotifyFileUploadStatus(null, clientContext, DeviceStatusType.JobFinished); // General Job Finished
                    }
                }
            }
        }

        /// <summary>
        /// Matches the device family against the requested operating system. For VxWorks the family
        /// name must contain "ScalanceMsps" or "ScalanceVxWorks": ScalanceMspsW passes and
        /// NornedexROS fails. For ScalanceRos only NornedexROS passes, and any other operating
        /// system value accepts every family.
        /// </summary>
        private bool VerifyDeviceWithGivenType(DeviceFamily deviceFamily)
        {
            if (_OperatingSystem.Equals(DeviceOperatingSystem.VxWorks))
            {
                if (!(deviceFamily.ToString().Contains("ScalanceMsps") || deviceFamily.ToString().Contains("ScalanceVxWorks")))
                {
                    return false;
                }
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
            {
                if (!deviceFamily.Equals(DeviceFamily.NornedexROS))
                {
                    return false;
                }
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.S7_1200))
            {
                // S7_1200 and Undefined are always rejected.
                return false;
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.Undefined))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called from JobCompleted and from ScheduleFileUpload when no device qualifies.
        /// </summary>
        private void CloseInternalServer()
        {
            TftpServerUtility.CloseInternalServer(_TftpServer);
        }

        /// <summary>
        /// Checks the path on the local file system; a null or empty path is false without touching
        /// the disk.
        /// </summary>
        private bool VerifySelectedFile(string fileToUpload)
        {
            if (string.IsNullOrEmpty(fileToUpload))
            {
                return false;
            }

            if (File.Exists(fileToUpload))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries have the form "prefix:path", and only the text after the first colon is checked
        /// on disk. For example, "A1:fw/img.bin" checks "fw/img.bin". If all checked files exist
        /// the result is true. If some exist, the missing ones are reported and removed, and the
        /// result is still true. If none exist, or no entry has a colon, the result is false.
        /// </summary>
        private bool VerifyRosFiles(IList<IDevice> devices, IClientContext clientContext, ref IList<string> filesToUpload)
        {
            var file = string.Empty;
            var fileToVerify = new Dictionary<string, bool>();
            if (filesToUpload == null || filesToUpload.Count == 0)
            {
                return false;
            }
            foreach(var filetoUpload in filesToUpload)
            {
                var delimiter = filetoUpload.IndexOf(":");
                // Entries without a colon are not checked and are left in the list.
                if (delimiter > -1)
                {
                    file = filetoUpload.Substring(delimiter + 1);
                    var status = VerifySelectedFile(file);
                    fileToVerify.Add(filetoUpload, status);
                }
            }
            if (fileToVerify.Count == 0)
            {
                return false;
            }
            if (fileToVerify.ContainsValue(true) && !fileToVerify.ContainsValue(false))
            {
                return true;
            }
            if (fileToVerify.ContainsValue(true) && fileToVerify.ContainsValue(false))
            {
                // Reached only with a mix of found and missing files; the upload continues with
                // the files that exist.
                SendStatusForNonExistingFile(devices, clientContext, fileToVerify, ref filesToUpload);
                return true;
            }          

            return false;
        }

        /// <summary>
        /// Each missing file is removed from the caller's list and reported to every device as
        /// FileUploadFail, with additional info made of the prefix and FileTransferFileNotFound.
        /// For example, "A1:fw/x.bin" gives "A1:FileTransferFileNotFound". No OperationFinished is
        /// sent, because the devices still get the remaining files.
        /// </summary>
        private void SendStatusForNonExistingFile(IList<IDevice> devices, IClientContext clientContext, IDictionary<string, bool> fileInfo, ref IList<string> files)
        {
            if (fileInfo == null || fileInfo.Count == 0)
            {
                return;
            }
            foreach(var info in fileInfo)
            {
                if (!info.Value)
                {
                    // Safe while iterating, because the loop runs over fileInfo, not over the list
                    // being changed.
                    files.Remove(info.Key);
                    var index = info.Key.IndexOf(":");
                    var additionalInfo = string.Empty;
                    if (index > -1)
                    {
                        additionalInfo = string.Format("{0}{1}{2}", 
                            info.Key.Substring(0, index), ":", FileTransferStatus.FileTransferFileNotFound);
                    }
                    foreach (var device in devices)
                    {
                        NotifyFileUploadStatus(device, clientContext, DeviceStatusType.GotFinished,
                            FileUploadFail, additionalInfo, requireNotification: false);
                    }
                }
            }            
        }

        /// <summary>
        /// Returns whether scheduling may go ahead. TFTP needs a free port and a configured listen
        /// server, and any failure finishes every device and the job. SFTP starts nothing and
        /// returns true. Any other protocol returns false without a notification, so nothing is
        /// scheduled.
        /// </summary>
        private bool StartInternalServer(PniFileUpload uploadData, IList<IDevice> devices, IClientContext clientContext)
        {
            if (uploadData == null)
            {
                NotifyFileUploadStatus(null, clientContext, DeviceStatusType.JobFinished);
                return false;
            }
            if (_TransferProtocol.Equals(PniFileTransferProtocol.TFTP))
            {
                // The parse result is ignored; on failure _TftpServerPort is 0, and that value
                // goes through the availability check.
                Int32.TryParse(uploadData.ServerPort, out _TftpServerPort);

                // First Check if port is available or not.
                if (!TftpServerUtility.CheckPortAvailability(_TftpServerPort))
                {
                    NotifyFileUploadFailure(devices, clientContext, FileTransferStatus.FileTransferTFTPServerPortInUse.ToString());
                    return false;
                }

                // Parse File Name only.
                // i.e if Path is given in parameters - V4.4\Firmware\MMP_9.4.0_Image.bin.
                // This function will extract MMP_9.4.0_Image.bin.
                var directoryPath = UpdateFilePath(uploadData);

                if (!TftpServerUtility.ConfigureInternalServer(_TftpServer, TftpServerAddress, directoryPath, _TftpServerPort))
                {
                    NotifyFileUploadFailure(devices, clientContext, FileTransferStatus.FileTransferTFTPServerStartError.ToString());
                    return false;
                }

                return true;
            }
            else if (_TransferProtocol.Equals(PniFileTransferProtocol.SFTP))
            {
                return true;
            }
           
            return false;
        }

        /// <summary>
        /// Only for TFTP, and only the first entry is used: the list is replaced by that single
        /// bare file name, so any later entries are dropped. Other protocols get an empty directory
        /// and an unchanged list.
        /// </summary>
        private string UpdateFilePath(PniFileUpload uploadData)
        {
            var dir = string.Empty;
            // TFTP Accepts only File Name and need ServerDirectory As String and Port.
            if (uploadData.ServerProtocol.Equals(PniFileTransferProtocol.TFTP))
            {
                var filePath = uploadData.FileToUpload.First();
                // A ROS entry has the form "prefix:path"; the server directory and file name are
                // taken from the path after the first colon.
                if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                {
                    filePath = filePath.Substring(filePath.IndexOf(":") + 1);
                }
                // The file is split into a server directory and a bare file name. For example,
                // "V4.4/Firmware/img.bin" gives the directory "V4.4/Firmware" and the file "img.bin";
                // without a folder the directory stays empty.
                dir = Path.GetDirectoryName(filePath) ?? string.Empty;
                uploadData.FileToUpload = new List<string> { Path.GetFileName(filePath) };
            }

            return dir;
        }

        /// <summary>
        /// A null device gives an empty MAC address, which is how job-level statuses such as
        /// JobFinished are sent.
        /// </summary>
        private static void NotifyFileUploadStatus(IDevice device, IClientContext clientContext,
            DeviceStatusType operationStatus = DeviceStatusType.None,
            string status = null, string additionalInfo = null, bool requireNotification = false)
        {
            var deviceStatus = new DeviceStatus(device?.MacAddress ?? string.Empty,
                operationStatus, status, additionalInfo, requireNotification);

            clientContext.NotifyData(deviceStatus.ToTransferObjectData(), 100, false);
        }

        /// <summary>
        /// Finishes each device with GotFinished carrying the given status and info, then
        /// OperationFinished, and closes with one JobFinished. With an empty list it sends nothing
        /// at all.
        /// </summary>
        private static void NotifyFileUploadFailure(IList<IDevice> devices, IClientContext clientContext,
            string status = null, string additionalInfo = null)
        {
            if(devices.Any())
            {
                // NotifyAndFinish
                devices.ToList().ForEach(device =>
                {
                    NotifyFileUploadStatus(device, clientContext, DeviceStatusType.GotFinished, status, additionalInfo, false);
                    NotifyFileUploadStatus(device, clientContext, DeviceStatusType.OperationFinished);
                });

                NotifyFileUploadStatus(null, clientContext, DeviceStatusType.JobFinished);
            }
        }

        /// <summary>
        /// Replaces each device's family with the one the information model service holds for its
        /// MAC address, when the service knows the device. Then, for every device, it passes the
        /// device to DeviceUtility.GetOperatingSystemFromDeviceFamily.
        /// </summary>
        private void UpdateDeviceInformation(IList<PniDevice> devices)
        {
            if (devices != null && devices.Any())
            {
                devices.ToList().ForEach(device =>
                {
                    var updatedDeviceInformation = _InformationModelService.GetDeviceInformation(device.MacAddress);
                    if (updatedDeviceInformation != null)
                    {
                        if (updatedDeviceInformation.Family != device.Family)
                        {
                            device.Family = updatedDeviceInformation.Family;
                        }
                    }
                    DeviceUtility.GetOperatingSystemFromDeviceFamily(device);
                });
            }
        }

        /// <summary>
        /// Rejects a missing or empty file list, or one with an empty entry. Server address and
        /// port are required only when the protocol is TFTP, whatever the server type.
        /// </summary>
        private bool CheckRequestData(FileUploadRequestData requestData)
        {
            if ((requestData?.FileToUpload == null) || (requestData.FileToUpload.Count == 0)
                || requestData.FileToUpload.Contains(string.Empty))
            {
                return false;
            }
            if (requestData.ServerProtocol.Equals(PniFileTransferProtocol.TFTP))
            {
                if (!VerifyServerParameters(requestData))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Each missing value logs a warning, and the failure reaches the client as
        /// FileTransferBadData through Handle.
        /// </summary>
        private bool VerifyServerParameters(FileUploadRequestData requestData)
        {
            if (string.IsNullOrEmpty(requestData.ServerAddress))
            {
                _Log?.WarningEvent(LogScenarioEvent.IncompleteServerInformation,
                                   "TFTP Server Address is not provided.");
                return false;
            }

            if (string.IsNullOrEmpty(requestData.ServerPort))
            {
                _Log?.WarningEvent(LogScenarioEvent.IncompleteServerInformation,
                                   "TFTP Server Port is not provided");
                return false;
            }

            return true;
        }
    }
}

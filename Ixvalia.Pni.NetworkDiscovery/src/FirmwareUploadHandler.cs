/*
 * Carries a firmware upload request from the client to a scheduled device job, reporting every
 * outcome back through the client context. Handle corrects device families, validates the request
 * and the scan interface, and builds a PniFirmwareUpdate; StartFirmwareUpdate then, for the
 * External server type only, parses the local files, checks the port and starts an internal TFTP
 * or HTTP server before ScheduleFirmwareUpdate queues one UploadFirmware operation per accepted
 * device. The operating system, device list, client context, job identifier and extraction folder
 * are kept in fields because later callbacks need them. These are TFTP progress events and the
 * job's JobCompleted handler, which closes the servers and deletes the extracted folder.
 */
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.HttpServer;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.FileTransferManagement;
using Ixvalia.Pni.TftpServer;
using Ixvalia.Pni.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    ///     Provides support for firmware/image upload configurations.
    /// </summary>
    public class FirmwareUploadHandler : RequestHandler<FirmwareUploadRequest>
    {
        /// <summary>
        /// Wildcard IPv4 address passed as the listen address to both the TFTP and the HTTP
        /// internal server.
        /// </summary>
        private const string ServerAddress = "0.0.0.0";
        /// <summary>
        /// Plain status text used for request-level failures, unlike the FirmwareUpdateStatus names
        /// used once files and ports have been checked.
        /// </summary>
        private const string FirmwareUpdateFail = "FirmwareUpdateFail";
        /// <summary>
        /// Compared exactly in VerifyRox2FirmwareStructure and in the ROS branch of parsing, but by
        /// case-insensitive containment when detecting an extracted archive.
        /// </summary>
        private const string ZipExtension = ".zip";

        private readonly IFirmwareParsingManagement _FirmwareManagement;
        private readonly IJobExecutionSystem _JobExecutionSystem;
        private readonly IDeviceInformationModelService _InformationModelService;
        private readonly IListenServer _TftpServer;
        private readonly INetworkDiscovery _NetworkDiscovery;
        private readonly IAppSettingManagement _SettingManagement;
        private readonly IRunServer _HttpServer;
        /// <summary>
        /// Set from the request in Handle and read afterwards to split ROS "name:path" entries, to
        /// choose ROX2 folder cleanup and to match device families in
        /// VerifyDeviceWithGivenProtocol.
        /// </summary>
        private DeviceOperatingSystem _OperatingSystem;
        /// <summary>
        /// Attached to every DeviceOperation the handler creates.
        /// </summary>
        private string _OperationsIdentifier;
        /// <summary>
        /// Saved only for External-server jobs. NotifyFirmwareProgressStatus drops any progress
        /// event unless this equals TftpServerUtility.JobIdentifier.
        /// </summary>
        private string _JobIdentifier;
        /// <summary>
        /// Folder a zipped firmware was extracted into, recorded during parsing or ROX2
        /// verification and removed by DeleteUnZippedFile. Later requests overwrite it.
        /// </summary>
        private string _UnzippedFilePath;
        /// <summary>
        /// Kept together with _ClientContext because progress callbacks arrive from the TFTP server
        /// without the request. Both are only read while neither is null.
        /// </summary>
        private List<IDevice> _Devices;
        private IClientContext _ClientContext;

        public FirmwareUploadHandler(IFirmwareParsingManagement firmwareManagement, IJobExecutionSystem jobExecutionSystem,
            IDeviceInformationModelService informationModelService, IListenServer tftpServer, INetworkDiscovery networkDiscovery,
            IAppSettingManagement settingManagement, IRunServer httpServer)
        {
            _FirmwareManagement = firmwareManagement;
            _JobExecutionSystem = jobExecutionSystem;
            _InformationModelService = informationModelService;
            _TftpServer = tftpServer;
            _NetworkDiscovery = networkDiscovery;
            _SettingManagement = settingManagement;
            _HttpServer = httpServer;
            _UnzippedFilePath = string.Empty;
            _Devices = null;
            _ClientContext = null;
            _JobIdentifier = string.Empty;

            // Only devices of these families can get an UploadFirmware operation; any other family
            // is reported as ProtocolUnSupported in ScheduleFirmwareUpdate.
            SupportedDeviceFamilies = new List<DeviceFamily>
            {
                DeviceFamily.ScalanceMsps,
                DeviceFamily.ScalanceMspsW,
                DeviceFamily.ScalanceVxWorks200,
                DeviceFamily.ScalanceVxWorks200W,
                DeviceFamily.ScalanceVxWorks300400,
                DeviceFamily.NornedexROS,
                DeviceFamily.NornedexROX2,
                DeviceFamily.Ident
            };
        }
        /// <summary>
        /// Has a protected setter, so derived handlers can replace the accepted family list.
        /// </summary>
        protected IList<DeviceFamily> SupportedDeviceFamilies { get; set; }

        /// <summary>
        ///     Handles firmware/image upload configurations
        /// </summary>
        /// <param name="request">Firmware upload request</param>
        protected override void Handle(FirmwareUploadRequest request)
        {
            // A null request ends silently, since there is no client context to report to.
            if (request == null)
            {
                return;
            }

            // ClientContext is read before the data is converted, so the operations identifier is
            // in place for every operation built later.
            _OperationsIdentifier = request.ClientContext.OperationsIdentifier;
            // If conversion yields null or a model without devices, the method ends without
            // sending any notification.
            var requestData = request.Data.ToModel<FirmwareUploadRequestData>();
            if (requestData?.Devices != null)
            {
                // Families are corrected from the stored device information before anything else,
                // so the family checks made while scheduling see the stored values.
                UpdateDeviceInformation(requestData.Devices);

                var devices = requestData.Devices.ToList<IDevice>();
                // These fields feed NotifyFirmwareProgressStatus and the operating-system checks
                // in the methods called below.
                _Devices = devices;
                _ClientContext = request.ClientContext;
                _OperatingSystem = requestData.DeviceOperatingSystem;
                // check for invalid request data.
                if (!CheckRequestData(requestData))
                {
                    // Every device gets the plain FirmwareUpdateFail status, followed by a
                    // job-state message and one job-finished message.
                    NotifyFirmwareUpdateFailure(devices, request.ClientContext, FirmwareUpdateFail);
                    return;
                }

                // check whether interface and L2Protocols are nil
                var selectedInterface = CommonUtility.GetSelectedScanInterfaceAndCheckL2Protocols(request, _SettingManagement, _NetworkDiscovery, true);
                if (!CommonUtility.IsInterfaceValid(selectedInterface, request.ClientContext))
                {
                    NotifyFirmwareUpdateFailure(devices, request.ClientContext, FirmwareUpdateFail);
                    return;
                }

                var firmwareUpdateData = new PniFirmwareUpdate(devices, requestData.ServerAddress,
                    requestData.ServerPort, requestData.FirmwareFilePath, requestData.ServerProtocol, requestData.ServerType,
                    requestData.TargetVersion, requestData.IsRoxVersionGreater);
                StartFirmwareUpdate(firmwareUpdateData, request.ClientContext);
            }
        }

        /// <summary>
        /// Upload firmware update to devices
        /// </summary>
        /// <param name="firmwareUpdateData">The firmware update data.</param>
        /// <param name="clientContext">The client context to which response has to be sent.</param>
        private void StartFirmwareUpdate(PniFirmwareUpdate firmwareUpdateData, IClientContext clientContext)
        {
            // Stays empty on every External-server failure; the emptiness test below is what
            // selects the failure report.
            IList<IDevice> updateList = new List<IDevice>();
            // Replaced by the more specific status of whichever check fails. additionalInfo is
            // only filled by CheckParsedFileForErrors.
            var errorStatus = FirmwareUpdateStatus.FirmwareUpdateFailed;
            var additionalInfo = string.Empty;
            // Only the External server type parses local files, checks the port and runs an
            // internal server. Every other type passes all devices straight to scheduling.
            if (firmwareUpdateData.ServerType.Equals(PniFileTransferServerType.External))
            {
                // check firmware files
                var parsedFiles = ParseGivenFirmwareFiles(firmwareUpdateData.FirmwareFiles);
                // No parsed file, or no device at all, counts as an invalid firmware file.
                if (parsedFiles.Any() && firmwareUpdateData.Devices.Any())
                {
                    // A true result means some parsed file has an error, so the negation continues
                    // only when every file parsed cleanly.
                    if (!CheckParsedFileForErrors(parsedFiles, ref additionalInfo))
                    {
                        // check port availability
                        var port = 0;
                        // For protocols other than TFTP and HTTP the port is not checked and stays
                        // 0.
                        if (CheckPortAvailability(firmwareUpdateData, ref port))
                        {
                            // configure internal server
                            if (StartInternalServer(firmwareUpdateData, port, parsedFiles))
                            {
                                // notify status
                                foreach (var device in firmwareUpdateData.Devices)
                                {
                                    // Each device is told JobInProgress before the job exists, and
                                    // it becomes part of the list that is scheduled.
                                    NotifyFirmwareUpdateStatus(device, clientContext, DeviceStatusType.DeviceStatus,
                                        FirmwareUpdateStatus.JobInProgress.ToString());
                                    updateList.Add(device);
                                }
                            }
                            else
                            {
                                errorStatus = FirmwareUpdateStatus.FirmwareUpdateFailed;
                            }
                        }
                        else
                        {
                            // The port parsed from ServerPort is already bound, so no server is
                            // started.
                            errorStatus = FirmwareUpdateStatus.PortInUse;
                        }
                    }
                    else
                    {
                        errorStatus = FirmwareUpdateStatus.InvalidFirmwareFile;
                    }
                }
                else
                {
                    errorStatus = FirmwareUpdateStatus.InvalidFirmwareFile;
                }
            }
            else
            {
                // Non-External requests keep their file list as given; UserPortal HTTP paths are
                // rewritten later in DoAdditionalConfigurations.
                updateList = firmwareUpdateData.Devices;
            }

            if (updateList.Any())
            {
                ScheduleFirmwareUpdate(firmwareUpdateData, clientContext, updateList);
            }
            else
            {
                // Reports the chosen status to all devices and removes any ROX2 folder extracted
                // while parsing.
                NotifyFirmwareUpdateFailure(firmwareUpdateData.Devices, clientContext, errorStatus.ToString(), additionalInfo);
                DeleteUnZippedFile();
            }
        }

        /// <summary>
        /// Schedules firmware update configurations as job.
        /// </summary>
        /// <param name="firmwareUpdateData">The firmware update data.</param>
        /// <param name="clientContext">The client context.</param>
        /// <param name="devices">The devices.</param>
        private void ScheduleFirmwareUpdate(PniFirmwareUpdate firmwareUpdateData, IClientContext clientContext, IList<IDevice> devices)
        {
            // Shared by the lambda below, but reassigned at the start of each device's pass, so
            // one device's result never carries over to the next.
            bool isVerified = true;
            if (devices.Any())
            {
                var deviceOperationsData = new Dictionary<IDevice, IList<DeviceOperation>>();
                // The file list may be reordered (HTTPS) or stripped to a server-relative path
                // (UserPortal HTTP). A null or empty result fails every device.
                var fileList = DoAdditionalConfigurations(ref firmwareUpdateData);
                if (fileList == null || fileList.Count == 0)
                {
                    NotifyFirmwareUpdateFailure(devices, clientContext, FirmwareUpdateFail);
                    return;
                }
                // All operations built below reference this same PniFirmwareUpdate, so they all
                // carry the adjusted file list.
                firmwareUpdateData.FirmwareFiles = fileList;
                devices.ToList().ForEach(device =>
                {
                    // Two checks are made in turn. With _OperatingSystem ScalanceRos, a
                    // ScalanceMsps device passes the supported-family check but fails the
                    // operating-system match and is reported as unsupported.
                    isVerified = SupportedDeviceFamilies.Contains(device.Family);
                    if (isVerified)
                    {
                        isVerified = VerifyDeviceWithGivenProtocol(device.Family);

                        if (isVerified)
                        {
                            if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                            {
                                // Each ROS device's MAC address gets an empty CurrentFile entry in
                                // the shared update data.
                                firmwareUpdateData.CurrentFile.Add(device.MacAddress, string.Empty);
                            }

                            // One Write operation per device, all tagged with the request's
                            // operations identifier.
                            var deviceOperations = new List<DeviceOperation>
                            {
                                new DeviceOperation(device, DeviceOperationType.Write,
                                    DeviceOperationName.UploadFirmware,
                                    firmwareUpdateData, _OperationsIdentifier)
                            };
                            deviceOperationsData.Add(device, deviceOperations);
                        }
                    }

                    if (!isVerified)
                    {
                        // A rejected device gets ProtocolUnSupported with requireNotification set,
                        // then its job-state message; the other devices carry on.
                        NotifyFirmwareUpdateStatus(device, clientContext, DeviceStatusType.DeviceStatus, FirmwareUpdateStatus.ProtocolUnSupported.ToString(), null, true);
                        NotifyFirmwareUpdateStatus(device, clientContext, DeviceStatusType.JobState);
                    }
                });

                // A job is scheduled only if at least one device was accepted.
                if (deviceOperationsData.Count != 0)
                {
                    var deviceConfigurationsJobData = new DeviceConfigurationsJobData(clientContext, deviceOperationsData);

                    if (firmwareUpdateData.ServerType.Equals(PniFileTransferServerType.External))
                    {
                        // With an internal server, closing it is tied to job completion. TFTP
                        // progress is routed to NotifyFirmwareProgressStatus through both the
                        // server event and the static delegate.
                        deviceConfigurationsJobData.JobCompleted += CloseInternalServer;
                        _TftpServer._ProgressStatus += NotifyFirmwareProgressStatus;
                        TftpServerUtility.ProgressStatus = NotifyFirmwareProgressStatus;
                        _JobIdentifier = deviceConfigurationsJobData.Identifier;
                    }
                    // Set for every scheduled job, External or not; NotifyFirmwareProgressStatus
                    // compares it with _JobIdentifier.
                    TftpServerUtility.JobIdentifier = deviceConfigurationsJobData.Identifier;
                    _JobExecutionSystem.ScheduleJob(deviceConfigurationsJobData);
                }
                else
                {
                    // No device was accepted. With an internal server it is closed (which also
                    // deletes any extracted folder) before the job-finished message is sent.
                    if (firmwareUpdateData.ServerType.Equals(PniFileTransferServerType.External))
                    {
                        CloseInternalServer();
                        NotifyFirmwareUpdateStatus(null, clientContext, DeviceStatusType.JobFinished);
                    }
                    else
                    {
                        NotifyFirmwareUpdateStatus(null, clientContext, DeviceStatusType.JobFinished);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the first file. It returns that file's directory, or empty when the data is
        /// null or the path has no directory, and leaves FirmwareFiles holding the bare file name.
        /// TFTP and HTTP servers are rooted at the returned folder.
        /// </summary>
        private string UpdateFirmwareFilePath(PniFirmwareUpdate firmwareUpdateData)
        {
            var updatedFilePath = string.Empty;
            if (firmwareUpdateData != null)
            {
                var firmwareFile = firmwareUpdateData.FirmwareFiles.First();
                // A ROS entry has the form "<name>:<path>"; only the path is split.
                if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                {
                    // With no colon, IndexOf returns -1 and the whole entry is kept; "fw:/a/b.bin"
                    // becomes "/a/b.bin".
                    firmwareFile = firmwareFile.Substring(firmwareFile.IndexOf(":") + 1);
                }
                updatedFilePath = Path.GetDirectoryName(firmwareFile) ?? string.Empty;
                // The firmware file list is replaced by the bare file name. For example,
                // "/fw/image.bin" returns "/fw" and leaves FirmwareFiles as ["image.bin"]. The
                // returned folder is what the internal server is rooted at.
                firmwareUpdateData.FirmwareFiles = new List<string> { Path.GetFileName(firmwareFile) };
            }
            return updatedFilePath;
        }

        private bool CheckPortAvailability(PniFirmwareUpdate firmwareUpdateData, ref int port)
        {
            // Returns true when the port is free or not checked; the parsed number is handed back
            // through port.
            var isPortAvailable = false;
            if (firmwareUpdateData != null)
            {
                // Protocols other than TFTP and HTTP (such as HTTPS) use no local port, so the
                // check passes and port stays 0.
                if (!firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp) &&
                    !firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
                {
                    return true;
                }
                // A ServerPort that does not parse leaves port at 0, and the availability check is
                // made for 0.
                int.TryParse(firmwareUpdateData.ServerPort, out port);
                isPortAvailable = TftpServerUtility.CheckPortAvailability(port);
            }
            return isPortAvailable;
        }

        /// <summary>
        /// Returns whether the transfer can proceed. For TFTP and HTTP it rewrites FirmwareFiles so
        /// the served folder and the requested name line up.
        /// </summary>
        private bool StartInternalServer(PniFirmwareUpdate firmwareUpdateData, int port, IList<IFirmwareFile> parsedFiles)
        {
            var isServerStarted = false;
            if (firmwareUpdateData == null || parsedFiles == null)
            {
                return false;
            }

            // HTTPS variants need no internal server, so they count as started.
            if (firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Https) ||
                firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.HttpsHttp2))
            {
                return true;
            }

            if (firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp))
            {
                // TFTP serves the firmware file's folder; FirmwareFiles is left holding just the
                // file name the device requests.
                var firmwareFile = UpdateFirmwareFilePath(firmwareUpdateData);
                isServerStarted = TftpServerUtility.ConfigureInternalServer(_TftpServer, ServerAddress,
                    firmwareFile, port);
            }
            else if (firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
            {
                var firmwareFile = firmwareUpdateData.FirmwareFiles.First();
                // HTTP needs a ROX2 zip. On success firmwareFile is replaced by the matching
                // folder or image path inside the extracted archive.
                isServerStarted = VerifyRox2FirmwareStructure(ref firmwareFile, firmwareUpdateData.TargetVersion, parsedFiles.First(), firmwareUpdateData.IsRoxVersionGreater);
                if (!isServerStarted)
                {
                    return false;
                }

                // The verified path is written back so UpdateFirmwareFilePath splits it. For
                // example "/tmp/x/repo" roots the HTTP server at "/tmp/x" and leaves FirmwareFiles
                // as ["repo"].
                firmwareUpdateData.FirmwareFiles = new List<string> { firmwareFile };
                var firmwareUrl = UpdateFirmwareFilePath(firmwareUpdateData);
                isServerStarted = HttpServerUtility.ConfigureInternalServer(_HttpServer, ServerAddress, firmwareUrl,
                port);
            }
            return isServerStarted;
        }

        /// <summary>
        /// Closes internal server
        /// </summary>
        private void CloseInternalServer()
        {
            // Both servers are closed whichever one was started. This runs as the JobCompleted
            // handler and when no device was accepted.
            TftpServerUtility.CloseInternalServer(_TftpServer);
            HttpServerUtility.CloseInternalServer(_HttpServer);

            // unsubscribing event
            _TftpServer._ProgressStatus -= NotifyFirmwareProgressStatus;

            // Removal happens last, after both servers are closed and the progress handler is
            // detached.
            DeleteUnZippedFile();
        }

         /// <summary>
         /// Deletes unzipped firmware/image files from given folder.
         /// </summary>
        private void DeleteUnZippedFile()
        {
            // Only ROX2 requests remove the extracted folder; other operating systems leave
            // _UnzippedFilePath on disk.
            if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRox2) && !string.IsNullOrEmpty(_UnzippedFilePath))
            {
                FileTransferUtility.DeleteFolder(_UnzippedFilePath);
            }
        }

        /// <summary>
        /// Requires a non-empty name ending exactly in ".zip", a target version and a parsed file
        /// whose path is an existing directory. On success fileName holds the path to serve.
        /// </summary>
        private bool VerifyRox2FirmwareStructure(ref string fileName, string targetVersion,
            IFirmwareFile parsedFirmwareFile, bool isRoxVersionGreater)
        {
            if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(targetVersion) && parsedFirmwareFile != null)
            {
                var extension = Path.GetExtension(fileName);

                if (!extension.Equals(ZipExtension, StringComparison.InvariantCulture))
                {
                    return false;
                }

                // From here on the parsed path, the extraction folder, is examined instead of the
                // zip name.
                fileName = parsedFirmwareFile.FirmwareFilePath;
                if (Directory.Exists(fileName))
                {
                    // Recorded for cleanup before the structure checks, so a folder that fails
                    // them is still deleted later.
                    _UnzippedFilePath = fileName;
                    if (!isRoxVersionGreater)
                    {
                        // Older layout: exactly one "dists" directory must exist anywhere below.
                        // It must contain a subfolder named after the target version, and its
                        // parent folder is served. With ".../repo/dists/<version>", fileName
                        // becomes ".../repo".
                        var distsFolder = Directory.GetDirectories(fileName, "dists", SearchOption.AllDirectories);
                        if (distsFolder.Length != 1)
                        {
                            return false;
                        }

                        if (!Directory.Exists(Path.Combine(distsFolder[0], targetVersion)))
                        {
                            return false;
                        }

                        fileName = Directory.GetParent(distsFolder[0]).FullName;
                        return true;
                    }

                    if (isRoxVersionGreater)
                    {
                        // Newer layout: every "*.tar.bz2" below the folder is searched, and the
                        // first whose file name equals the target version exactly, extension
                        // included, becomes the path to serve.
                        var imageFiles = Directory.GetFiles(fileName, "*.tar.bz2", SearchOption.AllDirectories);
                        if (imageFiles.Length == 0)
                        {
                            return false;
                        }

                        var imageFileIndex =
                            Array.FindIndex(imageFiles, imageFile => Path.GetFileName(imageFile) == targetVersion);

                        if (imageFileIndex < 0)
                            return false;

                        fileName = imageFiles[imageFileIndex];
                        return true;
                    }
                }
            }

            // Reached when an input is missing or the parsed path is not a directory.
            return false;
        }

        private IList<IFirmwareFile> ParseGivenFirmwareFiles(IList<string> firmwareFiles)
        {
            // Returns one entry per input file that parsed, using the first result of each parse;
            // a null input gives an empty list.
            IList<IFirmwareFile> parsedFiles = new List<IFirmwareFile>();
            if (firmwareFiles == null)
            {
                return parsedFiles;
            }

            foreach (var firmwareFile in firmwareFiles)
            {
                var updatedFirmwareFilePath = firmwareFile;
                if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRos))
                {
                    // ROS entries have the form "name:path"; only the path part is parsed.
                    var colonIndex = firmwareFile.IndexOf(":");
                    if (colonIndex > -1)
                    {
                        updatedFirmwareFilePath = firmwareFile.Substring(colonIndex + 1);
                    }

                    if (Path.GetExtension(updatedFirmwareFilePath) == ZipExtension)
                    {
                        // A ROS zip is not parsed. It is marked Unsupported with HasError, so
                        // CheckParsedFileForErrors rejects the whole request with that status.
                        parsedFiles.Add(new FirmwareFile
                        {
                            FirmwareFileParseResult = FirmwareParseStatus.Unsupported,
                            FirmwareFilePath = updatedFirmwareFilePath,
                            HasError = true
                        });
                        continue;
                    }
                }

                var parsedResultedFiles = _FirmwareManagement.ParseFirmwareFiles(updatedFirmwareFilePath, _OperatingSystem);
                if (parsedResultedFiles != null && parsedResultedFiles.Count > 0)
                {
                    parsedFiles.Add(parsedResultedFiles.First());
                    // An input path containing ".zip" whose result path does not is taken as
                    // extracted, and the result path is kept for deletion. A later file overwrites
                    // an earlier one.
                    if (updatedFirmwareFilePath.Contains(ZipExtension, StringComparison.InvariantCultureIgnoreCase)
                        && !parsedResultedFiles.First().FirmwareFilePath.Contains(ZipExtension, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _UnzippedFilePath = parsedResultedFiles.First().FirmwareFilePath;
                    }
                }
            }
            return parsedFiles;
        }

        private bool CheckParsedFileForErrors(IList<IFirmwareFile> parsedFirmwareFiles, ref string additionalInfo)
        {
            // Returns true on the first file with an error and copies that file's parse result
            // into additionalInfo. Files after it are not examined.
            if (parsedFirmwareFiles != null)
            {
                foreach (var firmwareFile in parsedFirmwareFiles)
                {
                    if (firmwareFile.HasError)
                    {
                        additionalInfo = firmwareFile.FirmwareFileParseResult.ToString();
                        return true;
                    }
                }
            }
            return false;
        }

        private bool VerifyDeviceWithGivenProtocol(DeviceFamily deviceFamily)
        {
            // For MSPS, family names containing "ScalanceMsps" or "ScalanceVxWorks" are accepted.
            // ROS, ROX2 and ROX3 each accept one family, and any other operating system accepts
            // every family.
            if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceMsps))
            {
                if (!deviceFamily.ToString().Contains("ScalanceMsps") && !deviceFamily.ToString().Contains("ScalanceVxWorks"))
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
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRox2))
            {
                if (!deviceFamily.Equals(DeviceFamily.NornedexROX2))
                {
                    return false;
                }
            }
            else if (_OperatingSystem.Equals(DeviceOperatingSystem.ScalanceRox3))
            {
                if (!deviceFamily.Equals(DeviceFamily.ScalanceRox3))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        ///     Notifies firmware update status to client.
        /// </summary>
        /// <param name="device">The device for which status has to be notified.</param>
        /// <param name="clientContext">The client context.</param>
        /// <param name="operationStatus">The operation type, it might be job status or job state.</param>
        /// <param name="status">The firmware update status.</param>
        /// <param name="additionalInfo">Additional information.</param>
        /// <param name="requireNotification">The require notification.</param>
        private static void NotifyFirmwareUpdateStatus(IDevice device, IClientContext clientContext, DeviceStatusType operationStatus = default,
            string status = null, string additionalInfo = null, bool requireNotification = false)
        {
            // A null device gives an empty MAC address; job-finished messages use this because
            // they concern no single device.
            var deviceStatus = new DeviceStatus(device?.MacAddress ?? string.Empty, operationStatus, status, additionalInfo,
                requireNotification);

            // setting timeout as 100ms to avoid blocking nse events sent by devices
            clientContext.NotifyData(deviceStatus.ToTransferObjectData(), 100);
        }

        /// <summary>
        /// Notifies firmware progress status to user.
        /// </summary>
        /// <param name="deviceIp">The device ip.</param>
        /// <param name="progressPercentage">The progress percentage of tftp operation.</param>
        private void NotifyFirmwareProgressStatus(string deviceIp, int progressPercentage)
        {
            // Progress is dropped unless the handler state is set and the server's current job
            // identifier matches the one saved for this handler's External job.
            if (_Devices != null && _ClientContext != null && !string.IsNullOrEmpty(deviceIp) &&
                _JobIdentifier.Equals(TftpServerUtility.JobIdentifier))
            {
                // The device is found by its IP address; the first match wins.
                IDevice matchedDevice = _Devices.Find(device => device.IpConfiguration.IpAddress == deviceIp);
                if (matchedDevice != null && !string.IsNullOrEmpty(matchedDevice.MacAddress))
                {
                    // The percentage travels as the additional-info text of a
                    // FirmwareDownlaodProgress status, with requireNotification set.
                    var deviceStatus = new DeviceStatus(matchedDevice.MacAddress, DeviceStatusType.DeviceStatus,
                        FirmwareUpdateStatus.FirmwareDownlaodProgress.ToString(), progressPercentage.ToString(),
                        true);
                    _ClientContext.NotifyData(deviceStatus.ToTransferObjectData(), 100);
                }
            }
        }

        /// <summary>
        /// Notifies firmware update failure to user.
        /// </summary>
        /// <param name="devices">The devices.</param>
        /// <param name="clientContext">The client context.</param>
        /// <param name="status">The operation status.</param>
        /// <param name="additionalInfo">Additional information.</param>
        private static void NotifyFirmwareUpdateFailure(IList<IDevice> devices, IClientContext clientContext, string status = null, string additionalInfo = null)
        {
            // An empty device list sends nothing, not even the job-finished message.
            if (devices.Any())
            {
                devices.ToList().ForEach(device =>
                {
                    // Each device gets its status and then a job-state message; a single
                    // job-finished message follows them all.
                    NotifyFirmwareUpdateStatus(device, clientContext, DeviceStatusType.DeviceStatus, status,
                    additionalInfo);
                    NotifyFirmwareUpdateStatus(device, clientContext, DeviceStatusType.JobState);
                });
                NotifyFirmwareUpdateStatus(null, clientContext, DeviceStatusType.JobFinished);
            }
        }

        /// <summary>
        /// Updates devices information with device family.
        /// </summary>
        /// <param name="devices">The devices.</param>
        private void UpdateDeviceInformation(IList<PniDevice> devices)
        {
            // A device whose stored information reports another family takes that family. Devices
            // with no stored information keep the one from the request.
            if (devices != null && devices.Any())
            {
                devices.ToList().ForEach((device) =>
                {
                    var deviceInformationModel = _InformationModelService.GetDeviceInformation(device.MacAddress);
                    if (deviceInformationModel != null && deviceInformationModel.Family != device.Family)
                    {
                        device.Family = deviceInformationModel.Family;
                    }

                    // Called on every device, whether or not its family changed.
                    DeviceUtility.GetOperatingSystemFromDeviceFamily(device);
                });
            }
        }

        /// <summary>
        /// Configures file order for firmware/image files.
        /// </summary>
        /// <param name="firmwareFiles">The firmware files.</param>
        /// <returns>Returns update order set of files list.</returns>
        private IList<string> SettingFileOrderForRosFiles(IList<string> firmwareFiles)
        {
            // Orders ROS "name:path" entries as boot.bin first, then main.bin, then the rest in
            // input order, and drops entries without a colon.
            // ["x.bin:/a","main.bin:/b","boot.bin:/c","n"] becomes
            // ["boot.bin:/c","main.bin:/b","x.bin:/a"].
            if (firmwareFiles == null || firmwareFiles.Count == 0)
            {
                return null;
            }

            var updatedFiles = new List<string>();
            var bootFiles = new List<string>();
            var mainFiles = new List<string>();
            var remainingFiles = new List<string>();

            foreach (var fileEntry in firmwareFiles)
            {
                var colonIndex = fileEntry.IndexOf(":", StringComparison.InvariantCulture);
                if (colonIndex > -1)
                {
                    var updatedFile = fileEntry.Substring(0, colonIndex);
                    // Names are compared exactly, so "Boot.bin" falls into the remaining group.
                    if (updatedFile.Equals("boot.bin", StringComparison.InvariantCulture))
                    {
                        bootFiles.Add(fileEntry);
                    }
                    else if (updatedFile.Equals("main.bin", StringComparison.InvariantCulture))
                    {
                        mainFiles.Add(fileEntry);
                    }
                    else
                    {
                        remainingFiles.Add(fileEntry);
                    }
                }
            }
            updatedFiles.AddRange(bootFiles);
            updatedFiles.AddRange(mainFiles);
            updatedFiles.AddRange(remainingFiles);
            return updatedFiles;
        }

        /// <summary>
        /// Checks for invalid request data
        /// </summary>
        /// <param name="requestData">The request data</param>
        /// <returns>Validation result for request data.</returns>
        private bool CheckRequestData(FirmwareUploadRequestData requestData)
        {
            // A missing or empty file list, or any empty entry in it, fails validation before
            // protocol-specific checks run.
            if (requestData?.FirmwareFilePath == null || requestData.FirmwareFilePath.Count == 0 ||
                requestData.FirmwareFilePath.Contains(string.Empty))
            {
                return false;
            }

            // TFTP needs a server address and port, and HTTP goes through the ROX2 rules. Every
            // other protocol passes here.
            if (requestData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp))
            {
                return CheckServerAddressAndPort(requestData);
            }
            else if (requestData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
            {
                return VerifyRox2Parameters(requestData);
            }

            return true;
        }

        /// <summary>
        /// Port is always required. An empty target version is accepted only for a UserPortal
        /// server with IsRoxVersionGreater set, and an External server also needs an address.
        /// </summary>
        private bool VerifyRox2Parameters(FirmwareUploadRequestData requestData)
        {
            if (string.IsNullOrEmpty(requestData.ServerPort))
            {
                return false;
            }

            if (string.IsNullOrEmpty(requestData.TargetVersion))
            {
                if (!requestData.ServerType.Equals(PniFileTransferServerType.UserPortal) ||
                    !requestData.IsRoxVersionGreater)
                {
                    return false;
                }
            }

            if (requestData.ServerType.Equals(PniFileTransferServerType.External))
            {
                return CheckServerAddressAndPort(requestData);
            }

            return true;
        }

        /// <summary>
        /// Only checks that address and port are present; neither value is parsed here.
        /// </summary>
        private bool CheckServerAddressAndPort(FirmwareUploadRequestData requestData)
        {
            if (string.IsNullOrEmpty(requestData.ServerAddress))
            {
                return false;
            }

            if (string.IsNullOrEmpty(requestData.ServerPort))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the file list to schedule, or null to fail every device. It may also set
        /// ServerAddress from a UserPortal URL.
        /// </summary>
        private IList<string> DoAdditionalConfigurations(ref PniFirmwareUpdate firmwareUpdateData)
        {
            if (firmwareUpdateData == null)
            {
                return null;
            }

            if (firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Https))
            {
                // Only HTTPS reorders files; HttpsHttp2 falls through and keeps its list
                // unchanged.
                return SettingFileOrderForRosFiles(firmwareUpdateData.FirmwareFiles);
            }
            else if (firmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
            {
                if (firmwareUpdateData.ServerType.Equals(PniFileTransferServerType.UserPortal))
                {
                    var firmwareFile = firmwareUpdateData.FirmwareFiles.First();
                    var lastFileIndex = firmwareFile.IndexOf("//");
                    if (lastFileIndex > -1)
                    {
                        var updatedFilePath = firmwareFile.Substring(lastFileIndex + "//".Length);
                        var slashIndex = updatedFilePath.IndexOf("/");
                        if (slashIndex > -1)
                        {
                            var serverAddress = updatedFilePath.Substring(0, slashIndex);
                            firmwareUpdateData.ServerAddress = serverAddress;
                            return new List<string> { updatedFilePath.Substring(slashIndex + 1) };
                        }
                        else
                        {
                            // With no path after the host, the whole remainder is used as the file
                            // and ServerAddress is left unchanged.
                            return new List<string> { updatedFilePath };
                        }
                    }
                    else
                    {
                        // A UserPortal HTTP entry without "//" cannot be split, so every device is
                        // failed.
                        return null;
                    }
                }

            }
            return firmwareUpdateData.FirmwareFiles;
        }
    }
}

/*
 * Parses a firmware file named in a client request and reports the outcome to that client as a
 * device status message. Handle rejects zip files for ROS devices as unsupported. Otherwise it
 * passes the path to the firmware parsing service and looks only at the first parsed result. On
 * success the payload depends on the operating system: ROS gets the row id and file name, ROX gets
 * a comma-separated list read from the extracted folder, and others get an empty payload. When a
 * zip was expanded into a folder, that folder is deleted after the reply is sent.
 */
using System;
using System.IO;
using System.Linq;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.FileTransferManagement;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ParseFirmwareFileHandler : RequestHandler<ParseFirmwareFileRequest>
    {
        /// <summary>
        /// To split target versions
        /// </summary>
        private const string TargetVersionDelimiter = ",";
        /// <summary>
        /// Compared with the result of Path.GetExtension, which keeps the leading dot; the ==
        /// comparison is ordinal, so ".ZIP" does not match.
        /// </summary>
        private const string ZipExtension = ".zip";
        /// <summary>
        /// Request id under which every status message from this handler is sent to the client.
        /// </summary>
        private const int StatusRequestId = 100;

        #region Fields

        private readonly IFirmwareParsingManagement _FirmwareManagement;

        private readonly EventLogger _Logger;

        #endregion

        #region Constructor
        public ParseFirmwareFileHandler(IFirmwareParsingManagement firmwareManagement, ILoggerService loggerService)
        {
            _FirmwareManagement = firmwareManagement;
            // The logger may end up null when no logging service is given; every later log call
            // goes through ?. and is then skipped.
            _Logger = loggerService?.EventLogger.ForClass<ParseFirmwareFileHandler>()
                .ForScenario(LogScenario.Firmware);
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Handle request 
        /// </summary>
        /// <param name="request">The parse firmware file request</param>
        protected override void Handle(ParseFirmwareFileRequest request)
        {
            var requestData = request?.Data.ToModel<ParseFirmwareFileRequestData>();
            if (requestData?.FirmwareFilePath != null)
            {
                // A zip path for a ROS device gets a hand-built failed result marked Unsupported,
                // and the parsing service is never called.
                if (requestData.DeviceOperatingSystem.Equals(DeviceOperatingSystem.ROS) &&
                    Path.GetExtension(requestData.FirmwareFilePath) == ZipExtension)
                {
                    FirmwareFile parsedFile = new FirmwareFile()
                    {
                        FirmwareFilePath = requestData.FirmwareFilePath,
                        HasError = true,
                        FirmwareFileParseResult = FirmwareParseStatus.Unsupported
                    };
                    this.SendResponseWhenParsingFails(request.ClientContext, requestData, parsedFile);
                    return;
                }

                this.ParseFirmwareFile(request.ClientContext, requestData);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Parse request and send response.
        /// </summary>
        /// <param name="clientContext">The client context</param>
        /// <param name="requestData">The request data</param>
        private void ParseFirmwareFile(IClientContext clientContext, ParseFirmwareFileRequestData requestData)
        {
            if (null == requestData)
            {
                this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseFail.ToString(), $"{requestData.RowId},");
            }
            // Only the first entry of the returned list is used; any further entries are ignored.
            var parseResponse = _FirmwareManagement.ParseFirmwareFiles(requestData.FirmwareFilePath, requestData.DeviceOperatingSystem);
            if (parseResponse != null && parseResponse.Count > 0)
            {
                var parsedFile = parseResponse.First();
                // A null first entry is also treated as a failure; SendResponseWhenParsingFails
                // reads it only through null-conditional access.
                if (parsedFile == null || parsedFile.HasError)
                {
                    this.SendResponseWhenParsingFails(clientContext, requestData, parsedFile);
                }
                else
                {
                    this.SendResponseWhenParsingSuccess(clientContext, requestData, parsedFile);
                }
                // The input was a zip file and the parsed path is not, delete the extracted folder
                if (Path.GetExtension(requestData.FirmwareFilePath) == ZipExtension 
                    && parsedFile != null
                    && !(Path.GetExtension(parsedFile.FirmwareFilePath) == ZipExtension))
                {
                    FileTransferUtility.DeleteFolder(parsedFile.FirmwareFilePath);
                }
            }
            else
            {
                // A null or empty list is reported as a failure whose payload is the row id
                // followed by a comma, e.g. "7,".
                this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseFail.ToString(), $"{requestData.RowId},");
            }
        }

        /// <summary>
        /// For ROS with row id 7 and file name fw.bin, the payload is "7,fw.bin". ROX is handed to
        /// GetTargetVersions, and any other system gets an empty string.
        /// </summary>
        private void SendResponseWhenParsingSuccess(IClientContext clientContext, ParseFirmwareFileRequestData requestData,
           IFirmwareFile parsedFile)
        {
            _Logger?.InfoEvent(LogScenarioEvent.DeviceOperation, "Parsing success for file {filePath}", parsedFile.FirmwareFilePath);
            if (requestData.DeviceOperatingSystem.Equals(DeviceOperatingSystem.ROS))
            {
                // If the file data is not ROS data, the cast yields null and the payload ends
                // right after the comma.
                IRosFirmwareFileData data = parsedFile.FirmwareFileData as IRosFirmwareFileData;
                this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseSuccess.ToString(), $"{requestData.RowId},{data?.FileName}");
            }
            else if(requestData.DeviceOperatingSystem.Equals(DeviceOperatingSystem.ROX))
            {
                // get supported versions and send to response
                this.GetTargetVersions(clientContext, requestData, parsedFile);
            }
            else
            {
                this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseSuccess.ToString(), string.Empty);
            }
        }

        /// <summary>
        /// Reports ParseSuccess with the comma-separated names found in the parsed folder. When the
        /// lookup returns null or an empty string, it reports ParseFail with an empty payload.
        /// </summary>
        private void GetTargetVersions(IClientContext clientContext, ParseFirmwareFileRequestData requestData, IFirmwareFile parsedFile)
        {
            var listOfTargetVersions  = this.GetRoxTargetVersions(parsedFile.FirmwareFilePath, requestData.IsRoxVersionGreater);
            if (string.IsNullOrEmpty(listOfTargetVersions))
            {
                // no target version found, show error
                this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseFail.ToString(), string.Empty);
                return;
            }
            this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseSuccess.ToString(), listOfTargetVersions ?? "");
        }

        /// <summary>
        /// Only ROS failures carry a payload, made of the row id and the parse result, e.g.
        /// "7,Unsupported"; other systems get an empty string. The error is logged before the
        /// client is notified.
        /// </summary>
        private void SendResponseWhenParsingFails(IClientContext clientContext, ParseFirmwareFileRequestData requestData, IFirmwareFile parsedFile)
        {
            string data = string.Empty;
            if (requestData.DeviceOperatingSystem.Equals(DeviceOperatingSystem.ROS))
            {
                data = $"{requestData.RowId},{parsedFile?.FirmwareFileParseResult}";
            }
            _Logger?.ErrorEvent(LogScenarioEvent.DeviceOperation, "Parsing failed for file {filePath} due to {ParsingError}",
                parsedFile?.FirmwareFilePath, parsedFile?.FirmwareFileParseResult);
           
            this.NotifyClient(clientContext, FirmwareUpdateStatus.ParseFail.ToString(), data);
        }

        /// <summary>
        /// Wraps the status text and payload in a DeviceStatus with an empty first field and sends
        /// it on StatusRequestId. Every call in this class leaves the last two parameters at their
        /// defaults.
        /// </summary>
        private void NotifyClient(IClientContext clientContext, string status, string additionalInfo = null,
            DeviceStatusType operationStatus = default, bool requireNotification = false)
        {
            DeviceStatus deviceStatus = new DeviceStatus(string.Empty, operationStatus, status, additionalInfo,
                requireNotification);
            _Logger?.DebugEvent(LogScenarioEvent.DeviceOperation, "Sending parsing status sent to client");
            clientContext.NotifyData(deviceStatus.ToTransferObjectData(), StatusRequestId,
                false);
        }
        /// <summary>
        /// Returns null when the folder is missing or the chosen helper reports failure, and
        /// otherwise the joined names. IsRoxVersionGreater selects image file names; otherwise the
        /// names of version folders under dists are used.
        /// </summary>
        private string GetRoxTargetVersions(string folderPath, bool isRoxVersionGreater)
        {
            string roxTargetVersion = string.Empty;
            if (string.IsNullOrEmpty(folderPath) || !Directory.Exists(folderPath))
            {
                _Logger?.ErrorEvent(LogScenarioEvent.DeviceOperation, "Folder path is invalid for folder {folder}", folderPath);
                return null;
            }

            if (isRoxVersionGreater)
            {
                // The helpers return true on failure, so a true result here ends with null.
                if (this.GetImageFiles(folderPath, ref roxTargetVersion)) return null;
            }
            else
            {
                if (this.GetAvailableVersions(folderPath, ref roxTargetVersion)) return null;
            }

            return roxTargetVersion;
        }

        /// <summary>
        /// Looks for exactly one folder named dists anywhere under folderPath; finding none or
        /// several counts as failure. The names of its direct subfolders are appended
        /// comma-separated with no trailing comma, so subfolders v1 and v2 give "v1,v2". Returns
        /// true on failure and false on success.
        /// </summary>
        private bool GetAvailableVersions(string folderPath, ref string roxTargetVersions)
        {
            // get dists folder, abd get its sub folder names as they correspond to ROX versions
            string[] distsFolders = Directory.GetDirectories(folderPath, "dists", SearchOption.AllDirectories);
            if (distsFolders.Length != 1)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.DeviceOperation, "Dists folder not found in folder {folderPath}", folderPath);
                return true;
            }

            string[] roxVersions = Directory.GetDirectories(distsFolders[0]);
            if (roxVersions.Length == 0)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.DeviceOperation, "No versions found in folder {folderPath}", folderPath);
                return true;
            }

            for (int i = 0; i < roxVersions.Length; i++)
            {
                roxTargetVersions += Path.GetFileName(roxVersions[i]);
                roxTargetVersions += i == roxVersions.Length - 1 ? "" : TargetVersionDelimiter;
            }

            _Logger?.DebugEvent(LogScenarioEvent.DeviceOperation, "Versions found in folder {folderPath}", folderPath);
            return false;
        }

        /// <summary>
        /// Collects the bare names of all .tar.bz2 files anywhere under folderPath and joins them
        /// the same way as GetAvailableVersions. Returns true when none are found.
        /// </summary>
        private bool GetImageFiles(string folderPath, ref string roxTargetVersions)
        {
            // get target image files
            string[] imageFiles = Directory.GetFiles(folderPath, "*.tar.bz2", SearchOption.AllDirectories);
            if (imageFiles.Length == 0)
            {
                _Logger?.ErrorEvent(LogScenarioEvent.DeviceOperation, "No image files present in file {folderPath}", folderPath);
                return true;
            }

            for (int i = 0; i < imageFiles.Length; i++)
            {
                roxTargetVersions += Path.GetFileName(imageFiles[i]);
                roxTargetVersions += i == imageFiles.Length - 1 ? "" : TargetVersionDelimiter;
            }

            _Logger?.DebugEvent(LogScenarioEvent.DeviceOperation, "Image files found in folder {folderPath}", folderPath);
            return false;
        }
        #endregion
    }
}

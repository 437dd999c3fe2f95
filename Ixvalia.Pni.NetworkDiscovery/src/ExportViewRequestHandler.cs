/*
 * Writes device data to a CSV file when an ExportViewRequest arrives. Handle converts the request
 * data to PniDeviceExportData. When the file path, column set and device list are all present, it
 * calls WriteHeaderLine, which creates or overwrites the file with one header line. It then calls
 * WriteData, which reopens the file in append mode and adds one line per device. Both passes walk
 * ActiveColumns in the same order and skip the same two keys, so header cells and data cells line
 * up. WriteString handles quoting and separators for every cell.
 */
using System;
using System.IO;
using MediatR;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class ExportViewRequestHandler : RequestHandler<ExportViewRequest>
    {
        private readonly IAppSettingManagement _SettingManagement;
        private ILoggerService _Logger;
        public ExportViewRequestHandler(IAppSettingManagement appSetting, ILoggerService logger)
        {
            _SettingManagement = appSetting;
            _Logger = logger;
        }

        /// <summary>
        /// Runs synchronously, so exceptions from the file writes reach the caller.
        /// </summary>
        protected override void Handle(ExportViewRequest request)
        {
            _Logger.Info("Inside the export device data request handler");
            if (null == request)
            {
                _Logger.Info("ExportViewRequestHandler handle method the request parameter is null");
                return;
            }

            // A null conversion result is caught by the check below.
            var requestData = request.Data.ToModel<PniDeviceExportData>();

            var clientData = new PniAppSetting();
            _SettingManagement.GetAppSettings("admin", ref clientData);
            
            // Any missing piece returns before the file is opened, so no file is created or
            // truncated.
            if (null == requestData || string.IsNullOrEmpty(requestData.FilePath) || null == requestData.ActiveColumns || null == requestData.ChangedDeviceList)
            {
                return;
            }

            // Order matters: WriteHeaderLine truncates the file and WriteData appends to it;
            // swapped, the header would replace the rows.
            WriteHeaderLine(requestData);
            WriteData(requestData);
        }

        /// <summary>
        /// Writes one CSV cell. Example: He said "hi" is written as "He said ""hi""", and a later
        /// plain cell abc becomes ,abc. A null value is not quoted. Writing null as the first cell
        /// writes nothing, and "," + null gives just ",", so null yields an empty cell either way.
        /// </summary>
        private void WriteString(string data, StreamWriter writer, bool firstInLine)
        {
            // A value containing a comma, quote or line break is quoted, with inner quotes doubled.
            if (data != null && data.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                data = "\"" + data.Replace("\"", "\"\"") + "\"";
            }
            if (firstInLine)
            {
                writer.Write(data);
            }
            else
            {
                // Later values in the line are preceded by the separating comma.
                writer.Write("," + data);
            }
        }

        /// <summary>
        /// Header cells come from each column's Value, not its Key. Example: columns
        /// action→"Action", DeviceName→"Name", IpAddress→"IP" give the header Name,IP. Skipped
        /// columns never clear firstInLine, so the first written header has no leading comma.
        /// Opening the StreamWriter without the append flag creates the file or overwrites an
        /// existing one.
        /// </summary>
        private void WriteHeaderLine(PniDeviceExportData requestData)
        {
            using (StreamWriter writer = new StreamWriter(requestData.FilePath))
            {
                bool firstInLine = true;
                foreach (var columnHeader in requestData.ActiveColumns)
                {
                    switch (columnHeader.Key)
                    {
                        case "action":
                        case "Status":
                            break;
                        default:
                            WriteString(columnHeader.Value, writer, firstInLine);
                            firstInLine = false;
                            break;
                    }
                }
                writer.Write(Environment.NewLine);
            }
        }

        /// <summary>
        /// Appends one line per device after the header. For each device, each active column's Key
        /// selects which device property is written. The address values are turned into strings
        /// with ToString before they are quoted.
        /// </summary>
        private void WriteData(PniDeviceExportData requestData)
        {
            using (StreamWriter writer = new StreamWriter(requestData.FilePath, true))
            {
                bool firstInLine = true;
                // An empty ChangedDeviceList leaves the file holding only the header line.
                foreach (var device in requestData.ChangedDeviceList)
                {
                    // Reset for each device, so every row starts without a leading comma.
                    firstInLine = true;
                    foreach (var columnHeader in requestData.ActiveColumns)
                    {
                        switch (columnHeader.Key)
                        {
                            case "action":
                            case "Status":
                                continue;
                            case "Manufacturer":
                                WriteString(device.Manufacturer, writer, firstInLine);
                                break;
                            case "DeviceName":
                                WriteString(device.DeviceName, writer, firstInLine);
                                break;
                            case "DeviceLocation":
                                WriteString(device.DeviceLocation, writer, firstInLine);
                                break;
                            case "NameOfStation":
                                WriteString(device.NameOfStation, writer, firstInLine);
                                break;
                            case "IpAddress":
                                WriteString(device.IpAddress.ToString(), writer, firstInLine);
                                break;
                            case "SubnetMask":
                                WriteString(device.SubnetMask.ToString(), writer, firstInLine);
                                break;
                            case "Gateway":
                                WriteString(device.Gateway.ToString(), writer, firstInLine);
                                break;
                            case "MacAddressDisplay":
                                WriteString(device.MacAddressDisplay, writer, firstInLine);
                                break;
                            case "MLFB":
                                WriteString(device.MLFB, writer, firstInLine);
                                break;
                            case "OSVersion":
                                WriteString(device.OSVersion, writer, firstInLine);
                                break;
                            case "SerialNumber":
                                WriteString(device.SerialNumber, writer, firstInLine);
                                break;
                            case "LocatingManagerIp":
                                WriteString(device.LocatingManagerIp.ToString(), writer, firstInLine);
                                break;
                            case "ScanProtocol":
                                WriteString(device.ScanProtocol, writer, firstInLine);
                                break;
                            case "DeviceContact":
                                WriteString(device.DeviceContact, writer, firstInLine);
                                break;
                            default:
                                WriteString(string.Empty, writer, firstInLine);
                                break;
                        }
                        // Keys with no matching case get an empty cell, as the header line lists them.
                        firstInLine = false;
                    }
                    // Each row ends with Environment.NewLine, the same line ending the header
                    // uses.
                    writer.Write(Environment.NewLine);
                }
            }
        }
    }
}

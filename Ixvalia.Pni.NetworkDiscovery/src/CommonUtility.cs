/*
 * Shared helpers for the device request handlers. They pick the scan interface named in the admin
 * app settings, check that a protocol and the capture driver are present, build single-message
 * status objects and send RTLS devices down their own configuration path.
 * GetSelectedScanInterfaceAndCheckL2Protocols reads the settings and calls GetCurrentScanInterface
 * to match the stored physical address against the interfaces that discovery reports. Whichever
 * check stops it sends a Fail status to the client. Handlers call ConfigureRtlsDevice first, and
 * when it returns true the DCP path is skipped.
 */
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Rtls.Interfaces;
using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.NetworkDiscovery
{
    internal static class CommonUtility
    {
        /// <summary>
        /// An RTLS device is configured through RtlsConfigurationHandler instead of DCP, addressed at
        /// the IP the scan stored for it; each status of the configuration is sent, and its changed record
        /// once its operations are done.
        /// Returns false for any other protocol.
        /// </summary>
        public static bool ConfigureRtlsDevice(DeviceScanData device, ControlOperations operation, IRtlsConfigService rtlsConfigService,
            IDeviceInformationModelService informationModelService, ILoggerService logger, IClientContext clientContext)
        {
            // Null input, and any device whose scan protocol maps to something other than Rtls,
            // falls through to the caller's DCP path.
            if (device is null || Extensions.GetProtocolType(device.ScanProtocol) != IxvaliaProtocolType.Rtls)
            {
                return false;
            }

            // The clone receives the stored address, while the untouched incoming device travels
            // beside it in the job tuple and supplies the MAC used in the callback.
            var scannedDevice = device.Clone();
            // The information model is keyed by the MAC string. A device never recorded gives
            // null, so the later known?. reads pass a null type and id.
            var known = informationModelService.GetDeviceInformation(device.MacAddress.ToString());
            // A missing record, or an address that does not parse, leaves the clone with the IP
            // that came in with the request.
            if (IPAddress.TryParse(known?.IpAddress, out var scannedIp))
            {
                scannedDevice.IpAddress = scannedIp;
            }

            new RtlsConfigurationHandler((status, updatedDevice, channel, description) =>
                {
                    // The summary holds the address the device has from now on; a later job is addressed there.
                    if (status == OverallStatus.DeviceSummary)
                        informationModelService.AddDeviceInformation(new Core.Interfaces.DeviceInformationModel(device.MacAddress.ToString(),
                            updatedDevice.IpAddress.ToString(), known?.DeviceType, known?.DeviceId, device.DeviceFamily), true);
                    // A summary is sent as the device's model. Every other status goes out as a
                    // ScanActionStatusData carrying the status name, the device MAC and the
                    // description.
                    clientContext.NotifyData(status == OverallStatus.DeviceSummary ? updatedDevice.GetModel().ToTransferObjectData()
                        : new ScanActionStatusData { Status = status.FirstName(), DeviceIdentifier = updatedDevice.MacAddress.ToString(), Description = description }.ToTransferObjectData(), 1);
                }, rtlsConfigService, logger?.EventLogger, clientContext.OperationsIdentifier)
                .Execute(new List<Tuple<DeviceScanData, DeviceScanData, ControlOperations>> { Tuple.Create(scannedDevice, device, operation) });
            // True is returned once Execute returns, so the calling handler stops there.
            return true;
        }

        /// <summary>
        /// Returns null when the driver is reported installed, so callers treat any non-null result
        /// as the failure to pass on.
        /// </summary>
        public static PniStatus CheckIfPcapInstalled(INetworkDiscovery networkDiscovery)
        {
            if (!networkDiscovery.IsDriverInstalled())
            {
                return CreateMessage("DeviceScan-PcapInstall", "Network related operations cannot be performed as Pcap is not installed on this machine.", Status.Fail);
            }

            return null;
        }

        public static IScanInterface GetCurrentScanInterface(INetworkDiscovery networkDiscovery, PniScanInterface scanInterface)
        {
            // Interfaces without a physical address are skipped, and the match is an exact ordinal
            // compare. The stored address must therefore be in the form PhysicalAddress.ToString()
            // gives, such as 00155D012345 with no separators. scanInterface itself must be
            // non-null.
            var device = networkDiscovery.GetScanInterfaces()?.FirstOrDefault(x => x.PhysicalAddress != null && x.PhysicalAddress.ToString().Equals(scanInterface.PhysicalAddress, StringComparison.Ordinal));

            // A null interface list, no match, and a matched but uninitialized interface all give
            // null.
            if (device is null || !device.IsInitialized)
            {
                return null;
            }

            return device;
        }

        /// <summary>
        /// Each of the three checks below sends its own Fail status to the client when it fails and
        /// returns null; a null request skips the message but still returns null. Pass
        /// checkForSelectedProtocol as false to accept settings with no protocol enabled.
        /// </summary>
        public static IScanInterface GetSelectedScanInterfaceAndCheckL2Protocols(ApiBaseRequest request, IAppSettingManagement? appSettingManagement, INetworkDiscovery networkDiscovery, bool checkForSelectedProtocol = true)
        {
            var result = new PniAppSetting();
            appSettingManagement.GetAppSettings("admin", ref result);

            var scanInterface = result.SelectedScanInterface;

            if (scanInterface is null)
            {
                var status = CreateMessage("DeviceScan-NoInterfaceSelected", "Scan was not performed as no interface is selected in app settings", Status.Fail);

                request?.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return null;
            }

            if (checkForSelectedProtocol)
            {
                // Any one of the seven protocol flags is enough; with all of them off, the method
                // stops here.
                if (!(result.IsDcp || result.IsRcdp || result.IsIcmp || result.IsRox2Win || result.IsScalanceIcmp || result.IsRosIcmp || result.IsRtls))
                {
                    var status = CreateMessage("DeviceScan-DcpNotSelected", "Scan was not performed as no protocol is selected in app settings", Status.Fail);

                    request?.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                    return null;
                }
            }

            var device = GetCurrentScanInterface(networkDiscovery, scanInterface);

            // The driver is checked here as well, so an interface that matches still fails with
            // the invalid-interface message when the driver is missing.
            if (device is null || !networkDiscovery.IsDriverInstalled())
            {
                var status = CreateMessage("DeviceScan-AppSettingError", "Selected Interface is invalid!", Status.Fail);

                request?.ClientContext.NotifyData(status.ToTransferObjectData(), 100);
                return null;
            }

            return device;
        }

        /// <summary>
        /// A null interface fails without a message (GetSelectedScanInterfaceAndCheckL2Protocols has
        /// sent it); one that is present but inactive fails with the message below.
        /// </summary>
        public static bool IsInterfaceValid(IScanInterface _SelectedInterface,IClientContext clientContext)
        {
            bool result = _SelectedInterface != null;
            if (_SelectedInterface != null && !_SelectedInterface.IsActive)
            {
                var scanFailureData = new NotificationActionData()
                {
                    Heading = "InterfaceInvalidErrorHeading",
                    ShortDescription = "InterfaceInvalidErrorShortDescription",
                    DetailedDescription = "InterfaceInvalidErrorShortDescription",
                    MessageType = Core.Interfaces.Enums.MessageType.Error
                };
                clientContext.NotifyData(scanFailureData.ToTransferObjectData(), 100, false);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Wraps one message in a new PniStatus. For example, CreateMessage("X", "d", Status.Fail)
        /// gives Messages with a single entry of code X, description d and type Fail.
        /// </summary>
        public static PniStatus CreateMessage(string code, string description, Status type)
        {
            var messageList = new PniStatus
            {
                Messages = new List<PniStatus.Message>()
            };

            var message = new PniStatus.Message
            {
                Code = code,
                Description = description,
                Type = type
            };

            messageList.Messages.Add(message);

            return messageList;
        }

        /// <summary>
        /// Builds a flags mask from the enabled settings; with nothing enabled the result is None.
        /// Each setting maps to the protocol of its name (Rox2Win to Rox2WinIcmp).
        /// </summary>
        public static IxvaliaProtocolType GetSelectedL2Protocols(IAppSettingManagement settingManagement)
        {
            PniAppSetting settings = new PniAppSetting();
            settingManagement.GetAppSettings("admin", ref settings);

            // Starting from None, each enabled setting ORs in its flag; with IsDcp and IsIcmp on,
            // the result is Dcp | Icmp.
            IxvaliaProtocolType protocolTypeMask = IxvaliaProtocolType.None;

            if (settings.IsDcp)
            {
                protocolTypeMask |= IxvaliaProtocolType.Dcp;
            }

            if (settings.IsRcdp)
            {
                protocolTypeMask |= IxvaliaProtocolType.Rcdp;
            }
            if (settings.IsIcmp)
            {
                protocolTypeMask |= IxvaliaProtocolType.Icmp;
            }
            if (settings.IsRox2Win)
            {
                protocolTypeMask |= IxvaliaProtocolType.Rox2WinIcmp;
            }
            if (settings.IsRosIcmp)
            {
                protocolTypeMask |= IxvaliaProtocolType.ROSIcmp;
            }
            if (settings.IsScalanceIcmp)
            {
                protocolTypeMask |= IxvaliaProtocolType.ScalanceIcmp;
            }
            if (settings.IsRtls)
            {
                protocolTypeMask |= IxvaliaProtocolType.Rtls;
            }

            return protocolTypeMask;
        }
    }
}

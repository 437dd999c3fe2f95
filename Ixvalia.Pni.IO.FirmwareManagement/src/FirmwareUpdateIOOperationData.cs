/*
 * Converts a PniFirmwareUpdate into named parameters for an IO action and writes such parameters
 * back into it. The public constant names are the keys in both directions, so each name produced
 * by GetActionParameters is matched by the switch in LoadActionParameters. The file name and
 * timeout depend on the server protocol. FTP takes the file mapped to the device's MAC address;
 * HTTP uses the fixed timeout and may add a version suffix; any other protocol sends the first
 * firmware file and the configured timeout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    /// <summary>
    ///  FirmwareUpdateIOOperationData contains functionality to get/load all the parameters need for Firmware update data transfer using IO Action.
    /// </summary>
    public class FirmwareUpdateIOOperationData : IOActionData
    {
        public const string ServerAddressParameterName = "Server address";
        public const string ServerPortParameterName = "Server port";
        public const string FileNameParameterName = "File name";
        public const string TransferTimeoutParameterName = "Transfer timeout (s)";
        public const string OverwriteFirmwareParameterName = "Overwrite firmware";
        public const string FwOptionParameterName = "fwOption";
        /// <summary>
        /// Given in seconds, matching the unit in TransferTimeoutParameterName.
        /// </summary>
        private const string Rox2Timeout = "2100";

        private readonly PniFirmwareUpdate _FirmwareUpdateData;
        private readonly IDevice _Device;

        /// <summary>
        /// device is needed only for FTP transfers, where it selects the file.
        /// </summary>
        public FirmwareUpdateIOOperationData(PniFirmwareUpdate firmwareUpdateData, IDevice device = null)
        {
            _FirmwareUpdateData = firmwareUpdateData;
            _Device = device;
        }

        public override IList<ActionParameterData> GetActionParameters()
        {
            // Missing update data, and for FTP a missing device, both return null rather than a
            // partial list.
            if (_FirmwareUpdateData == null)
            {
                return null;
            }

            // Parameters are emitted in a fixed order: address, port, file name, timeout,
            // overwrite flag, fwOption.
            var actionParameters = new List<ActionParameterData>
                                   {
                                       GetActionParameter(ServerAddressParameterName, _FirmwareUpdateData.ServerAddress),
                                       GetActionParameter(ServerPortParameterName, _FirmwareUpdateData.ServerPort)
                                   };

            if (_FirmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Ftp))
            {
                if (_Device == null)
                {
                    return null;
                }

                // CurrentFile is indexed by the device's MAC address, so each FTP device can
                // receive its own file name.
                actionParameters.Add(GetActionParameter(FileNameParameterName, _FirmwareUpdateData.CurrentFile[_Device.MacAddress]));
            }
            else
            {
                actionParameters.Add(GetActionParameter(FileNameParameterName, GetFileNameParameter()));
            }

            actionParameters.Add(GetActionParameter(TransferTimeoutParameterName, GetTransferTimeout()));
            actionParameters.Add(GetActionParameter(OverwriteFirmwareParameterName, _FirmwareUpdateData.OverwriteFirmware));
            actionParameters.Add(GetActionParameter(FwOptionParameterName, _FirmwareUpdateData.FwVersionSame));
            return actionParameters;
        }

        /// <summary>
        /// Unknown names are ignored, and a repeated name lets the later value win. A file name
        /// replaces FirmwareFiles with a one-element list, discarding any other files.
        /// </summary>
        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            if (actionParameters == null)
            {
                return;
            }

            foreach (var actionParameter in actionParameters)
            {
                switch (actionParameter.Name)
                {
                    case ServerAddressParameterName:
                        _FirmwareUpdateData.ServerAddress = actionParameter.Value;
                        break;
                    case ServerPortParameterName:
                        _FirmwareUpdateData.ServerPort = actionParameter.Value;
                        break;
                    case FileNameParameterName:
                        _FirmwareUpdateData.FirmwareFiles = new List<string> { actionParameter.Value };
                        break;
                    case TransferTimeoutParameterName:
                        _FirmwareUpdateData.TransferTimeout = actionParameter.Value;
                        break;
                    case OverwriteFirmwareParameterName:
                        _FirmwareUpdateData.OverwriteFirmware = actionParameter.Value;
                        break;
                    case FwOptionParameterName:
                        _FirmwareUpdateData.FwVersionSame = actionParameter.Value;
                        break;
                }
            }
        }

        private string GetTransferTimeout()
        {
            // ROX2 (served over HTTP) always uses the fixed timeout value, ignoring the configured TransferTimeout.
            if (_FirmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
            {
                return Rox2Timeout;
            }

            return _FirmwareUpdateData.TransferTimeout;
        }

        private string GetFileNameParameter()
        {
            if (_FirmwareUpdateData.ServerProtocol.Equals(PniFileTransferProtocol.Http))
            {
                // First() throws InvalidOperationException when FirmwareFiles is empty, so non-FTP
                // updates need at least one file.
                var fwFile = _FirmwareUpdateData.FirmwareFiles.First();
                // Example: with first file "fw.bin" and TargetVersion "2.1", the value is "fw.bin
                // | 2.1" when IsRoxVersionGreater is false, and just "fw.bin" when it is true.
                if (!_FirmwareUpdateData.IsRoxVersionGreater)
                {
                    fwFile += " | " + _FirmwareUpdateData.TargetVersion;
                }

                return fwFile;
            }

            return _FirmwareUpdateData.FirmwareFiles.First();

        }
    }
}

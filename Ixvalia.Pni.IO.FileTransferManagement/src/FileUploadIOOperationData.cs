/*
 * Turns the settings of a file upload into a list of named string parameters and writes edited
 * values back into the same upload object. GetActionParameters picks the list by protocol. TFTP
 * gives server address, port, first file name, timeout and device family. SFTP needs a device and
 * gives the file stored under its MAC address plus the timeout. LoadActionParameters matches
 * incoming names against the same constants, so both directions depend on identical names.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    public class FileUploadIOOperationData : IOActionData
    {
        /// <summary>
        /// These names are both the keys GetActionParameters emits and the cases
        /// LoadActionParameters matches; changing one breaks the round trip for that value.
        /// </summary>
        private const string ServerAddressParameterName = "Server address";
        private const string ServerPortParameterName = "Server port";
        private const string FileNameParameterName = "File name";
        private const string TransferTimeoutParameterName = "Transfer timeout (s)";
        /// <summary>
        /// Emitted only for TFTP and never read back, so the device family always stays the
        /// constructor's value.
        /// </summary>
        private const string DeviceFamilyParameterName= "DeviceFamily";

        private readonly PniFileUpload _FileUploadData;
        private readonly string _DeviceFamily;
        /// <summary>
        /// Optional; only the SFTP path reads it, for the MAC address lookup.
        /// </summary>
        private IDevice _Device;

        public FileUploadIOOperationData(PniFileUpload fileUploadData, string deviceFamily, IDevice device = null)
        {
            _FileUploadData = fileUploadData;
            _DeviceFamily = deviceFamily;
            _Device = device;
        }

        /// <inheritdoc />
        public override IList<ActionParameterData> GetActionParameters()
        {
            List<ActionParameterData> ioActionParameters = new List<ActionParameterData>();
            // Missing data yields null rather than an empty list; SFTP without a device also
            // returns null.
            if (_FileUploadData == null || _DeviceFamily == null)
            {
                return null;
            }

            // Protocols other than TFTP and SFTP fall through and return the empty list created
            // above.
            if (_FileUploadData.ServerProtocol.Equals(PniFileTransferProtocol.TFTP))
            {
                ioActionParameters = GetTftpIoParameters();
            }
            else if (_FileUploadData.ServerProtocol.Equals(PniFileTransferProtocol.SFTP))
            {
                if (_Device == null)
                {
                    return null;
                }
                ioActionParameters = GetSftpIoParameters();
            }
            return ioActionParameters;
        }

        /// <inheritdoc />
        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            if (actionParameters == null)
            {
                return;
            }

            // Parameters apply in order, so a repeated name leaves its last value; unrecognized
            // names, DeviceFamily included, are ignored.
            foreach (ActionParameterData actionParameter in actionParameters)
            {
                switch (actionParameter.Name)
                {
                    case ServerAddressParameterName:
                        _FileUploadData.ServerAddress = actionParameter.Value;
                        break;
                    case ServerPortParameterName:
                        _FileUploadData.ServerPort = actionParameter.Value;
                        break;
                    case FileNameParameterName:
                        // Replaces the whole list with one entry, matching GetTftpIoParameters,
                        // which exposes only the first file.
                        _FileUploadData.FileToUpload = new List<string>() { actionParameter.Value };
                        break;
                    case TransferTimeoutParameterName:
                        _FileUploadData.TransferTimeout = actionParameter.Value;
                        break;
                    default:
                        break;
                }
            }
        }

        #region Private methods

        private List<ActionParameterData> GetTftpIoParameters()
        {
            return new List<ActionParameterData>()
            {
                GetActionParameter(ServerAddressParameterName, _FileUploadData.ServerAddress),
                GetActionParameter(ServerPortParameterName, _FileUploadData.ServerPort),
                GetActionParameter(FileNameParameterName, _FileUploadData.FileToUpload.First()),
                GetActionParameter(TransferTimeoutParameterName, _FileUploadData.TransferTimeout),
                GetActionParameter(DeviceFamilyParameterName, _DeviceFamily)
            };
        }

        private List<ActionParameterData> GetSftpIoParameters()
        {
            // A null or empty entry for this MAC address makes the result null instead of a list
            // without a file name.
            if (string.IsNullOrEmpty(_FileUploadData?.CurrentRosFile[_Device?.MacAddress]))
            {
                return null;
            }
            return new List<ActionParameterData>()
            {
                GetActionParameter(FileNameParameterName, _FileUploadData?.CurrentRosFile[_Device?.MacAddress]),
                GetActionParameter(TransferTimeoutParameterName, _FileUploadData.TransferTimeout)
            };
        }

        #endregion //Private methods
    }
}

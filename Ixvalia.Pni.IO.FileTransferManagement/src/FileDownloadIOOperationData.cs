/*
 * Turns a file download request into the name/value parameters for a device IO action, and writes
 * returned values back into the same request object. GetActionParameters picks a parameter set by
 * transfer protocol, and its file name parameter is always built as "<source>:<path>".
 * LoadActionParameters matches incoming parameters by the same name constants, so both directions
 * depend on one shared set of names. Before either call, the request's CurrentFile (and
 * CurrentRosOtherFile for other files) must already be set, because every file name lookup is
 * keyed on them.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Class to hold and contruct download action data needed for File Download operation
    /// </summary>
    public class FileDownloadIOOperationData : IOActionData
    {
        #region Constants

        /// <summary>
        /// These names are both emitted by GetActionParameters and matched by the switch in
        /// LoadActionParameters, so changing one changes both directions.
        /// </summary>
        private const string ServerAddressParameterName = "Server address";
        private const string ServerPortParameterName = "Server port";
        private const string FileNameParameterName = "File name";
        private const string TransferTimeoutParameterName = "Transfer timeout (s)";
        private const string FileNameParameterDelimiter = ":";

        #endregion

        #region MemberVariables

        /// <summary>
        /// Every getter reads from this object, and LoadActionParameters writes into it.
        /// </summary>
        private readonly PniFileDownload _FileDownloadData;
        #endregion

        #region Properties

        /// <summary>
        /// Gives the fixed device-side file name for each file type in SFTP transfers. Indexing it
        /// with a type not listed, such as RosOtherFiles, throws KeyNotFoundException, so
        /// GetSftpFileNameParameter handles that type separately.
        /// </summary>
        private IDictionary<FilesToTransfer, string> RosDestinationFileNames
        {
            get;
            set;
        }
        #endregion


        #region CTor

        public FileDownloadIOOperationData(PniFileDownload fileDownloadData)
        {
            _FileDownloadData = fileDownloadData;
            RosDestinationFileNames = new Dictionary<FilesToTransfer, string>
            {
                [FilesToTransfer.Configuration] = "config.csv",
                [FilesToTransfer.Firmware] = "main.bin",
                [FilesToTransfer.BootCode] = "boot.bin",
                [FilesToTransfer.Syslog] = "syslog.txt",
                [FilesToTransfer.AlarmBuffer] = "alarms",
                [FilesToTransfer.Banner] = "banner.txt",
                [FilesToTransfer.Crashlog] = "crashlog.txt",
                [FilesToTransfer.FactoryConfig] = "factory.txt"
            };
        }
        #endregion

        #region Interface Implementation

        /// <summary>
        /// Retrieves the action parameters required to perform the File Download operation
        /// </summary>
        /// <returns>The list of action parameters needed</returns>
        public override IList<ActionParameterData> GetActionParameters()
        {
            var actionParameters = new List<ActionParameterData>();
            // A null request returns null rather than an empty list. A protocol that is neither
            // TFTP nor SFTP returns the empty list.
            if (_FileDownloadData == null)
            {
                return null;
            }

            if (_FileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Tftp))
            {
                actionParameters = GetTftpIoActionParameters();
            }
            else if (_FileDownloadData.ServerProtocol.Equals(PniFileTransferProtocol.Sftp))
            {
                actionParameters = GetSftpIoActionParameters();
            }
            return actionParameters;
        }

        /// <summary>
        /// Loads the action parameters needed to perform the File Download operation
        /// </summary>
        /// <param name="actionParameters">The list of action parameters</param>
        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            // Parameters with unknown names are skipped. If a name repeats, the last value wins.
            if (actionParameters == null) { return; }

            foreach (ActionParameterData item in actionParameters)
            {
                switch (item.Name)
                {
                    case ServerAddressParameterName:
                        _FileDownloadData.ServerAddress = item.Value;
                        break;
                    case ServerPortParameterName:
                        _FileDownloadData.ServerPort = item.Value;
                        break;
                    case FileNameParameterName:
                        // Replaces the whole path dictionary with a single entry for the current
                        // file, so paths stored for other file types are dropped.
                        _FileDownloadData.DownloadFilePaths = new Dictionary<FilesToTransfer, string> { { _FileDownloadData.CurrentFile, item.Value } };
                        break;

                    case TransferTimeoutParameterName:
                        _FileDownloadData.TransferTimeout = item.Value;
                        break;
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Construct the required action parameters for Tftp
        /// </summary>
        /// <returns>List of action parameters</returns>
        private List<ActionParameterData> GetTftpIoActionParameters()
        {
            return new List<ActionParameterData>()
            {
                GetActionParameter(ServerAddressParameterName, _FileDownloadData.ServerAddress),
                GetActionParameter(ServerPortParameterName, _FileDownloadData.ServerPort),
                GetActionParameter(FileNameParameterName, GetTftpFileNameParameter()),
                GetActionParameter(TransferTimeoutParameterName, _FileDownloadData.TransferTimeout)
            };
        }

        /// <summary>
        /// Retrieves the file name parameter used in TFTP file download operation
        /// </summary>
        /// <returns></returns>
        private string GetTftpFileNameParameter()
        {
            // Throws KeyNotFoundException when no path was stored for the current file.
            var downloadPath = _FileDownloadData.DownloadFilePaths[_FileDownloadData.CurrentFile];

            // For an internal server the storage root is stripped to leave a relative path. For
            // example, root "C:\store" and path "C:\store\tmp\a.bin" become "\tmp\a.bin". Replace
            // removes every occurrence of the root, not only a leading one.
            if (_FileDownloadData.ServerType.Equals(PniFileTransferServerType.Internal) &&
                downloadPath.Contains(_FileDownloadData.FilePathToStore))
            {
                downloadPath = downloadPath.Replace(_FileDownloadData.FilePathToStore, string.Empty);
            }

            // The enum name is the prefix, for example "Firmware:\tmp\a.bin".
            return
                $"{_FileDownloadData.CurrentFile}{FileNameParameterDelimiter}" +
                $"{downloadPath}";
        }

        /// <summary>
        /// Construct the required action parameters for SFTP
        /// </summary>
        /// <returns>List of action parameters</returns>
        private List<ActionParameterData> GetSftpIoActionParameters()
        {
            // SFTP sends no server address or port, only the file name and the timeout.
            return new List<ActionParameterData>()
            {
                GetActionParameter(FileNameParameterName, GetSftpFileNameParameter()),
                GetActionParameter(TransferTimeoutParameterName, _FileDownloadData.TransferTimeout)
            };
        }
        /// <summary>
        /// Retrieves the file name parameter used in SFTP file download operation
        /// </summary>
        /// <returns></returns>
        private string GetSftpFileNameParameter()
        {
            // For other files the prefix is the file's own name, and its path comes from
            // RosOtherFilePaths instead of DownloadFilePaths.
            if (_FileDownloadData.CurrentFile.Equals(FilesToTransfer.RosOtherFiles))
            {
                return _FileDownloadData.CurrentRosOtherFile + FileNameParameterDelimiter +
                    _FileDownloadData.RosOtherFilePaths[_FileDownloadData.CurrentRosOtherFile];
            }
            // For example, Firmware yields "main.bin:" followed by its local download path.
            return RosDestinationFileNames[_FileDownloadData.CurrentFile] + FileNameParameterDelimiter +
                   _FileDownloadData.DownloadFilePaths[_FileDownloadData.CurrentFile];
        }

        #endregion
    }
}

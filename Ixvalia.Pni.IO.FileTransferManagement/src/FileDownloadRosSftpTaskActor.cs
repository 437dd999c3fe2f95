/*
 * Downloads diagnostic files from a device over SSH. Credentials are chosen per task step, and the
 * timeout is chosen by the file being fetched. Only results for the first file are checked for bad
 * credentials before the base class handles each result.
 */
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    /// <summary>
    /// Defines the <see cref="FileDownloadRosSftpTaskActor" />
    /// </summary>
    public class FileDownloadRosSftpTaskActor : FileDownloadTaskActor
    {
        #region Public Fields

        /// <summary>
        /// IO action name
        /// </summary>
        public const string IoActionName = "DignosticFilesDownload_ROS";

        #endregion

        #region Private Fields

        /// <summary>
        /// Error text passed to CheckForValidCredentials when a result for the first file is
        /// checked.
        /// </summary>
        private const string BadCredentialsError = "Error : Bad Credentials";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FileDownloadRosSftpTaskActor"/> class.
        /// </summary>
        /// <param name="operation">The operation<see cref="DeviceOperation"/></param>
        public FileDownloadRosSftpTaskActor(DeviceOperation operation)
            : base(operation, IoActionName)
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gets the ssh credentials based on type name
        /// </summary>
        /// <param name="actionState"></param>
        protected override SshCredentials GetSshCredentials(IOTaskStepType actionState)
        {
            // Returned as is when the operation data is not a PniFileDownload, or when the step is
            // neither credential step.
            var sshCredentials = new SshCredentials("admin", "<password>");

            if (_Operation.Data is PniFileDownload fileDownloadData)
            {
                switch (actionState)
                {
                    case IOTaskStepType.NonDefaultCredentials:
                        sshCredentials = ActorSystemServices.CredentialsService.GetNonDefaultSshCredentials().Clone();
                        // The timeout depends on the entry at CurrentFileIndex: 60 when it equals
                        // FilesToTransfer.diag_data, 30 for any other file. It is set on the
                        // object returned by Clone.
                        if (!fileDownloadData.FilesToDownload[CurrentFileIndex].Equals(FilesToTransfer.diag_data))
                        {
                            sshCredentials.TimeOut = 30;
                        }
                        else
                        {
                            sshCredentials.TimeOut = 60;
                        }

                        return sshCredentials;
                    case IOTaskStepType.DefaultCredentials:
                        // Same timeout rule as the non-default branch, applied to the default
                        // credentials.
                        sshCredentials = ActorSystemServices.CredentialsService.GetDefaultSshCredentials().Clone();
                        if (!fileDownloadData.FilesToDownload[CurrentFileIndex].Equals(FilesToTransfer.diag_data))
                        {
                            sshCredentials.TimeOut = 30;
                        }
                        else
                        {
                            sshCredentials.TimeOut = 60;
                        }

                        return sshCredentials;
                }
            }

            return sshCredentials;
        }

        /// <summary>
        /// Handles the IO action result.
        /// </summary>
        /// <param name="actionResultData">The acionResultData<see cref="IOActionResultData"/></param>
        protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            // Only results for the first file (index 0) are checked for bad credentials. A null
            // result skips the check but still reaches the base handler.
            if (actionResultData != null && CurrentFileIndex == 0)
            {
                CheckForValidCredentials(actionResultData, CurrentFileIndex, CurrentTaskStep, BadCredentialsError);
            }

            // Runs after the check in every case, so the base class always processes the result.
            base.HandleNetworkActionResult(actionResultData);
        }
        #endregion
    }
}

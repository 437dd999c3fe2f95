using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;

namespace Ixvalia.Pni.IO.FileTransferManagement
{
    public class FileUploadTaskActor : DeviceIOOperationTaskActor
    {
        #region Internal fields

        /// <summary>
        /// The name of the task. Required for logging as well.
        /// </summary>
        public const string TaskName = "FileUpload";
        /// <summary>
        /// Passed into every upload action data object. It defaults to "Any" when not given.
        /// </summary>
        string _DeviceFamily;
        #endregion

        #region ctor

        /// <summary>
        /// Creates the new instance of <see cref="FileUploadTaskActor"/> class
        /// </summary>
        /// <param name="operation">The operation to be performed</param>
        /// <param name="ioActionName">Name of the IO action which is used to find the network component at actorsystem's end, ServiceActor in this case</param>
        /// <param name="deviceFamily">Name of the devicefamily for which the task is being performed</param>
        public FileUploadTaskActor(DeviceOperation operation, string ioActionName, string deviceFamily = "Any")
            : base(ioActionName, operation)
        {
            // Set the task name, since it is used in logging
            TaskNameInternal = TaskName;
            _DeviceFamily = deviceFamily;
        }

        #endregion

        #region protected members

        /// <summary>
        /// Method that builds IoActionData to be prepared. This method should be overridden to generate
        /// IoActionData as per the requirement of the task. Default implementation returns null
        /// </summary>
        /// <returns></returns>
        protected override IOActionData GetIoActionData()
        {
            return new FileUploadIOOperationData(_Operation.Data as PniFileUpload, _DeviceFamily, null);
        }

        /// <summary>
        /// When there is a result available, handles the result data received calls appropriate methods to perform certain steps or continue with the next set of steps
        /// </summary>
        /// <param name="actionResultData">The network response notification</param>
        protected override void HandleNetworkActionResult(INetworkActionResultData actionResultData)
        {
            // Keep-alive replies are dropped so the base class does not treat them as a task
            // result.
            if (actionResultData is IOActionResultData && ((IOActionResultData)actionResultData).MessageType == IOMessageType.PNIKeepAliveReply)
            {
                return;
            }
            base.HandleNetworkActionResult(actionResultData);
        }
        #endregion
    }
}

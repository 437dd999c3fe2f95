/*
 * Shuts down the internal TFTP and HTTP servers through their utility classes and detaches the
 * TFTP progress handler. It then cancels any job whose identifier is held in
 * TftpServerUtility.JobIdentifier, which is static state shared with the TFTP utility. A null
 * request does nothing.
 */
using System;
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.HttpServer;
using Ixvalia.Pni.TftpServer;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class CloseInternalServerHandler : RequestHandler<CloseInternalServerRequest>
    {
        private readonly IListenServer _TftpServer;
        private readonly IRunServer _HttpServer;
        private readonly IJobExecutionSystem _JobExecutionSystem;

        public CloseInternalServerHandler(IListenServer tftpServer, IRunServer httpServer, IJobExecutionSystem jobExecutionSystem)
        {
            _TftpServer = tftpServer;
            _HttpServer = httpServer;
            _JobExecutionSystem = jobExecutionSystem;
        }

        protected override void Handle(CloseInternalServerRequest request)
        {
            if (null != request)
            {
                TftpServerUtility.CloseInternalServer(_TftpServer);
                HttpServerUtility.CloseInternalServer(_HttpServer);
                _TftpServer._ProgressStatus -= TftpServerUtility.ProgressStatus;
                // The identifier is cleared after the cancel, so closing again does not try to
                // cancel the same job a second time.
                if (!String.IsNullOrEmpty(TftpServerUtility.JobIdentifier))
                {
                    _JobExecutionSystem.TryCancelJob(TftpServerUtility.JobIdentifier);
                    TftpServerUtility.JobIdentifier = String.Empty;
                }
            }
        }
    }
}

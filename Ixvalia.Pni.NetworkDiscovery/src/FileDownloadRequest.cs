/*
 * Request type handled by FileDownloadHandler; its client context and payload come from
 * ApiBaseRequest.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.IO.FileTransferManagement;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class FileDownloadRequest : ApiBaseRequest
    {
        public FileDownloadRequest() : base() { }
    }
}

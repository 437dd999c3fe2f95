/*
 * Callback type that receives one network action result.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.ActorSystem
{
    public delegate void PcapOperationStatus(Core.Interfaces.INetworkActionResultData result);
}

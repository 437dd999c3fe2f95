using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Packets;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.Discovery.Command
{
    /// <summary>
    /// DCP identify command parameters.
    /// </summary>
    public class DcpCommandParameters : ICommandParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DcpCommandParameters"/> class.
        /// </summary>
        /// <param name="scanInterface">Network interface.</param>
        /// <param name="dcpServiceId">Type of service ID of the packet.</param>
        /// <param name="dcpServiceType">Type of service.</param>
        /// <param name="dcpDevice">DCP device on which the service is executed.</param>
        /// <param name="dcpOptions">DCP options</param>
        public DcpCommandParameters(IScanInterface scanInterface, DcpServiceId dcpServiceId, DcpServiceType dcpServiceType, IDcpDevice dcpDevice, params (DcpOption option, byte subOption)[] dcpOptions)
        {
            // The params array is copied into a new list. An empty options array gives an empty
            // list, which the identify requests rely on.
            ScanInterface = scanInterface;
            DcpServiceId = dcpServiceId;
            DcpServiceType = dcpServiceType;
            DcpDevice = dcpDevice;
            // ToList throws if dcpOptions is null explicitly, rather than omitted.
            DcpOptions = dcpOptions.ToList();
        }

        /// <summary>
        /// Network interface
        /// </summary>
        public IScanInterface ScanInterface { get; }
        /// <summary>
        /// Type of service ID of the packet.
        /// </summary>
        public DcpServiceId DcpServiceId { get; }
        /// <summary>
        /// Type of service.
        /// </summary>
        public DcpServiceType DcpServiceType { get; }
        /// <summary>
        /// DCP device on which the service is executed.
        /// </summary>
        public IDcpDevice DcpDevice { get; }
        /// <summary>
        /// DCP options
        /// </summary>
        public List<(DcpOption option, byte subOption)> DcpOptions { get; }
    }
}

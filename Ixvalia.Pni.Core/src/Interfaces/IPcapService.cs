using System.Collections.Generic;


namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides the Device Operations on finding and changing the
    ///     IpAddress using DCP and RCDP Protocols
    /// </summary>
    public interface IPcapService
    {
        /// <summary>
        ///     Returns the NICs supported on the Host
        /// </summary>
        IList<INetworkInterface> ScanInterfaces { get; }

        /// <summary>
        ///     Provides operations using DCP(Discovery and Basic Configuration)
        /// </summary>
        IDcpOperations DcpOperations { get; }

        /// <summary>
        ///     Provides operations using RCDP(RemoteConfigruation Protocol)
        /// </summary>
        IRcdpOperations RcdpOperations { get; }

        /// <summary>
        ///     Provides operations using IM 0-4 data refellected
        /// </summary>
        IIMDataOperations IMDataOperations { get; }
    }
}

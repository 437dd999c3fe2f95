using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using System.Collections.Generic;

namespace Ixvalia.Pni.NetworkDiscovery
{
    /// <summary>
    /// Keeps the record of lookup for device operations that are not supported.
    /// For each tuple have a key of:<see cref="IxvaliaProtocolType"/>, <see cref="DeviceFamily"/> and <see cref="DeviceSubFamily"/>.
    /// <para>Value will contain the <see cref="Operations"/> that are not supported for selecting and for moving respectively.</para>
    /// <para><see cref="IxvaliaProtocolType"/> covers Rapid Discovery, Profinet Discovery, ROX to WIN, RTLS and all ICMP types.</para>
    /// <para>In case the exact key is not in this list will find operation using sequence: <see cref="IxvaliaProtocolType"/> with <see cref="DeviceFamily"/>, then <see cref="IxvaliaProtocolType"/> only.</para>
    /// <para>In case the operation is not found in the select operations, the move operations are checked.</para>
    /// </summary>
    public static class DeviceOperationApplicability
    {
        /// <summary>
        /// Check if supported operations of specified device match with operation to be performed.
        /// </summary>
        /// <param name="deivceScanType">Type of device.</param>
        /// <param name="operation">Operation to be performed.</param>
        /// <param name="deviceFamily">Device family (will compare with operation mentioned <see href="DeviceFamily.None"/>).</param>
        /// <param name="deviceSubFamily">Device sub family (will compare with operation mentioned <see href="DeviceSubFamily.None"/>).</param>
        public static OperationStatus Get(IxvaliaProtocolType deivceScanType, Operations operation, DeviceFamily deviceFamily = DeviceFamily.None, DeviceSubFamily deviceSubFamily = DeviceSubFamily.None)
        {
            // The lookup goes from most to least specific: the exact key, then the family with no
            // sub family, then the protocol alone. The first hit decides, so a family entry fully
            // replaces the protocol-level entry rather than adding to it.
            if (_DeviceOpNotApplicabilityMetaData.ContainsKey((deivceScanType, deviceFamily, deviceSubFamily)))
            {
                return GetApplicableStatus(_DeviceOpNotApplicabilityMetaData[(deivceScanType, deviceFamily, deviceSubFamily)], operation);
            }
            else if(_DeviceOpNotApplicabilityMetaData.ContainsKey((deivceScanType, deviceFamily, DeviceSubFamily.None)))
            {
                return GetApplicableStatus(_DeviceOpNotApplicabilityMetaData[(deivceScanType, deviceFamily, DeviceSubFamily.None)], operation);
            }
            else if (_DeviceOpNotApplicabilityMetaData.ContainsKey((deivceScanType, DeviceFamily.None, DeviceSubFamily.None)))
            {
                return GetApplicableStatus(_DeviceOpNotApplicabilityMetaData[(deivceScanType, DeviceFamily.None, DeviceSubFamily.None)], operation);

            }

            // Protocols with no entry at all, such as plain Icmp, support every operation.
            return OperationStatus.Supported;
        }

        /// <summary>
        /// HasFlag is true when every bit of operation is present in the mask. A combined operation
        /// therefore counts as unsupported only if all its bits are listed, and Operations.None
        /// always matches. When both masks match, select wins.
        /// </summary>
        private static OperationStatus GetApplicableStatus((Operations select, Operations move) operationsNotSupported, Operations operation)
        {
            if (operationsNotSupported.select.HasFlag(operation))
            {
                return OperationStatus.SelectOperationNotSupportedOnDevice;
            }
            else if (operationsNotSupported.move.HasFlag(operation))
            {
                return OperationStatus.MoveOperationNotSupportedOnDevice;
            }

            return OperationStatus.Supported;
        }

        /// <summary>
        /// Values are (select, move) masks of unsupported operations. Keys use exact enum values,
        /// so a combined protocol mask never matches a single-protocol entry and falls through to
        /// Supported.
        /// </summary>
        private static IDictionary<(IxvaliaProtocolType, DeviceFamily, DeviceSubFamily), (Operations, Operations)> _DeviceOpNotApplicabilityMetaData = new Dictionary<(IxvaliaProtocolType, DeviceFamily, DeviceSubFamily), (Operations, Operations)>
        {
            #region pn dcp
            { (IxvaliaProtocolType.Dcp, DeviceFamily.None, DeviceSubFamily.None), ((Operations)64, Operations.None) },
            #endregion
            #region profile icmp
            { (IxvaliaProtocolType.ScalanceIcmp, DeviceFamily.None, DeviceSubFamily.None), ((Operations)64, (Operations)1292) },
            #endregion
            #region rcdp
            { (IxvaliaProtocolType.Rcdp, DeviceFamily.None, DeviceSubFamily.None), ((Operations)1100, Operations.None) },
            #endregion
            #region rox icmp
            { (IxvaliaProtocolType.ROSIcmp, DeviceFamily.None, DeviceSubFamily.None), ((Operations)1100, (Operations)256) },
            #endregion
            #region eth icmp
            { (IxvaliaProtocolType.Rox2WinIcmp, DeviceFamily.None, DeviceSubFamily.None), ((Operations)1100, (Operations)256) },
            #endregion
            #region rtls
            { (IxvaliaProtocolType.Rtls, DeviceFamily.None, DeviceSubFamily.None), ((Operations)1100, (Operations)131504) },
            #endregion
            #region pn dcp device families
            { (IxvaliaProtocolType.Dcp, (DeviceFamily)4096, DeviceSubFamily.None), (Operations.None, (Operations)131120) },
            { (IxvaliaProtocolType.Dcp, (DeviceFamily)16384, DeviceSubFamily.None), ((Operations)64, (Operations)32) },
            { (IxvaliaProtocolType.Dcp, (DeviceFamily)4, DeviceSubFamily.None), ((Operations)72, (Operations)48) },
            #endregion
        };
    }
}

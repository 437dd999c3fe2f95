/*
 * Discovery progress values; AllDone equals 6, the two update bits combined, and the later members
 * alias earlier ones.
 */
namespace Siemens.Rtls.Interfaces
{
    /// <summary>
    /// Specifies RtlsDiscoveryState
    /// </summary>
    public enum RtlsDiscoveryState
    {
        None,
        FirmwareInfoUpdated = 1 << 1,
        SetupInFoUpdated = 1 << 2,
        AllDone = (1 << 1) | (1 << 2),
        Undefined = None,
        FirmwareDetailsAvailable = FirmwareInfoUpdated,
        SetupDetailsAvailable = SetupInFoUpdated,
        /// <summary>
        /// DataReceived shares SetupInFoUpdated's value 4.
        /// </summary>
        DataReceived = SetupInFoUpdated,
        DiscoveryComplete = AllDone,
        DiscoveryCompleted = AllDone,
        Finished = AllDone
    }
}

/*
 * Declares two callbacks that each pass a status, a payload and a description.
 */
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public delegate void ScanData(ScanStatus status, object data, string description);

    /// <summary>
    /// Its payload is typed as a discovered device rather than an object.
    /// </summary>
    public delegate void ScanDeviceData(OverallStatus status, IDiscoveryDevice discoveredDevice, string description);
}

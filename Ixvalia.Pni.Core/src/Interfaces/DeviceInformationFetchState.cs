/*
 * Fetch stages. FamilyFetched is 3, the same bits as FetchingFamily | FetchingCapabiliies, so
 * HasFlag checks on these overlap.
 */
using System;


namespace Ixvalia.Pni.Core.Interfaces
{
    [Flags]
    public enum DeviceInformationFetchState
    {
        None = 0,
        FetchingFamily = 1,
        FetchingCapabiliies = 2,
        FamilyFetched = 3,
        CapabilitiesFetched = 4,
        IoFetched = FamilyFetched,
        Default = None,
        DeviceFamilyFetchStarted = FetchingFamily
    }
}

/*
 * Globally settable holder for the configurations status service; it is null until assigned.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.Utilities
{
    public static class ServiceUtilities
    {
        public static IDeviceConfigruationsStatusService ConfigurationsStatusService { get; set; }
    }
}

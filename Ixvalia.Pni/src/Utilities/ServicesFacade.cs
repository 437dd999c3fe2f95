/*
 * Static holder for a shared logger service; it is null until assigned.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.Utilities
{
    public static class ServicesFacade
    {
        public static ILoggerService LoggerService { get; set; }

    }
}

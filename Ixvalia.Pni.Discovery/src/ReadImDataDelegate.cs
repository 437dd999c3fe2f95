/*
 * Wraps a single read-I&M result callback so it can be passed wherever an IScanResultDelegate is
 * expected. The callback is exposed through ScanResult. Because the field starts as null, the +=
 * in the constructor simply stores the given callback.
 */
using System;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public class ReadImDataDelegate : IScanResultDelegate
    {
        private readonly Action<OverallStatus, IDiscoveryDevice, string, string> _ReadImResult;
        private readonly Action<ScanStatus, string, string> _ReadImStatus;

        public ReadImDataDelegate(Action<OverallStatus, IDiscoveryDevice, string, string> overallStatus)
        {
            _ReadImResult += overallStatus;
        }

        public Action<OverallStatus, IDiscoveryDevice, string, string> ScanResult => _ReadImResult;

        public Action<ScanStatus, string, string> ScanStatus => _ReadImStatus;
    }
}

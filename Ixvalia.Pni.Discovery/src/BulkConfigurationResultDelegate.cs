/*
 * Wraps one overall-status callback as an IScanResultDelegate and exposes it through ScanResult,
 * so code holding the interface can call it with a status, a device and two strings.
 */
using System;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public class BulkConfigurationResultDelegate:IScanResultDelegate
    {
        private Action<OverallStatus, IDiscoveryDevice, string, string> _BulkConfigResult;
        private Action<ScanStatus, string, string> _BulkConfigStatus;

        public BulkConfigurationResultDelegate(Action<OverallStatus, IDiscoveryDevice, string, string> overallStatus)
        {
            // Adding to the still-null field leaves it equal to overallStatus alone, or null if
            // null is passed.
            _BulkConfigResult += overallStatus;
        }

        public Action<OverallStatus, IDiscoveryDevice, string, string> ScanResult => _BulkConfigResult;

        public Action<ScanStatus, string, string> ScanStatus => _BulkConfigStatus;
    }
}

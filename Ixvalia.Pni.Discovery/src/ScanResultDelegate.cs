/*
 * Gives a single shared result delegate, and keeps its two callbacks in static fields. Every
 * GetInstance call replaces both callbacks with the ones passed in, so only the most recent
 * caller's handlers are invoked, and passing null clears a callback. The same instance is returned
 * on every call.
 */
using System;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;

namespace Ixvalia.Pni.Discovery
{
    public class ScanResultDelegate : IScanResultDelegate
    {
        /// <summary>
        /// Static, so the callbacks are shared across the whole process, not held per instance.
        /// </summary>
        private static Action<OverallStatus, IDiscoveryDevice, string, string> _ScanResult;
        private static Action<ScanStatus, string, string> _IcmpScanStatus;
        private static ScanResultDelegate _ScanResultDelegate;
        private ScanResultDelegate()
        {
        }
        public Action<OverallStatus, IDiscoveryDevice, string, string> ScanResult => _ScanResult;
        public Action<ScanStatus, string, string> ScanStatus => _IcmpScanStatus;
        
        public static IScanResultDelegate GetInstance(Action<OverallStatus, IDiscoveryDevice, string, string> overallStatus,
                                                      Action<ScanStatus, string, string> icmpScanStatus)
        {
            if (_ScanResultDelegate == null)
            {
                _ScanResultDelegate = new ScanResultDelegate();
            }
            // Setting the field to null before += makes the new handler replace the old one
            // instead of being added to a multicast chain. For example, GetInstance(A, …) followed
            // by GetInstance(B, …) leaves ScanResult invoking B only.
            if (_IcmpScanStatus != null)
            {
                _IcmpScanStatus = null;
                _IcmpScanStatus += icmpScanStatus;
            }
            else
            {
                _IcmpScanStatus += icmpScanStatus;
            }
            if (_ScanResult != null)
            {
                _ScanResult = null;
                _ScanResult += overallStatus;
            }
            else
            {
                _ScanResult += overallStatus;
            }

            return _ScanResultDelegate;
        }

    }
}

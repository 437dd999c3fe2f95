/*
 * Turns a filled RtlsDeviceData into a read-only IRtlsDevice snapshot and rejects null input.
 */
using System;

namespace Siemens.Rtls.Interfaces
{
    public static class Extensions
    {
        public static IRtlsDevice GetRtlsDevice(this RtlsDeviceData rtlsDeviceData)
        {
            if (rtlsDeviceData == null)
            {
                throw new ArgumentNullException(nameof(rtlsDeviceData));
            }

            // The constructor also throws ArgumentException when SubnetMaskDepth lies outside 0 to
            // 32.
            return new RtlsDevice(rtlsDeviceData);
        }
    }
}

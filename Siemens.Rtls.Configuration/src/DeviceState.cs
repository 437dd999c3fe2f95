/*
 * Holds per-connection flags for a device and a port state; Reset returns every flag to false and
 * the port state to Unknown.
 */
using System;

namespace Siemens.Rtls.Configuration
{
    // Purpose: This class holds the state of a 
    // device connection.

    public class DeviceState
    {
        public Boolean XPortReceivedSetupRecord = false;
        public Boolean XPortInitialized = false;
        public Boolean TCPConnected = false;

        public Boolean DeviceAddressRecieved = false;
        public Boolean IDBlockReceived = false;

        public Boolean AutoDisableEnable = false;

        private XPortState XPortState;

        public DeviceState()
        {
            // Running Reset here makes a new instance start from the same values as a reset one.
            Reset();
        }

        public void Reset()
        {
            AutoDisableEnable = false;
            TCPConnected = false;
            XPortInitialized = false;
            XPortReceivedSetupRecord = false;
            DeviceAddressRecieved = false;
            IDBlockReceived = false;
            XPortState = XPortState.Unknown;
        }

        public override String ToString()
        {
            // Other flags and the port state are left out of this text.
            return "TCPConnected: " + TCPConnected;
        }
    }
}

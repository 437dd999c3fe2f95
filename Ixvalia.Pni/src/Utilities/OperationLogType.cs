namespace Ixvalia.Pni.Utilities
{
    /// <summary>
    /// Operation Log type. 
    /// </summary>
    public enum OperationLogType
    {
        /// <summary>
        /// Point at which the devices selected for the web service are assigned 
        /// to the DeviceOperationsToPerform list. This list contains the devices 
        /// for which the operation will be executed 
        /// </summary>
        DeviceOperationsToPerform,

        /// <summary>
        /// Point at which an operation is started for a certain device.
        /// </summary>
        OperationsStarted,

        /// <summary>
        /// Get current operations status.
        /// </summary>
        OperationStatus,

        /// <summary>
        /// Point at which an operation is completed for a certain device.
        /// </summary>
        OperationCompleted,

        /// <summary>
        /// Point at which a packet is sent.
        /// This is in case of SNMP from/to SNMP Handler.
        /// </summary>
        PacketSent,

        /// <summary>
        /// Point at which a packet is received.
        /// This is in case of SNMP from/to SNMP Handler.
        /// </summary>
        PacketReceived,

        /// <summary>
        /// Point at which the processing of the devices in the DeviceOperationsToPerform list 
        /// has been completed.
        /// </summary>
        DeviceOperationsCompleted,

        /// <summary>
        /// Point at which all initiated operations have ended for any of the devices. 
        /// </summary>
        AllDevicesOperationsCompleted
    }
}

namespace Siemens.Rtls.Discovery
{
    /// <summary>
    /// RTLS discovery operation codes.
    /// </summary>
    internal enum OperationCode
    {
        /// <summary>
        /// Requests a device reset.
        /// </summary>
        Reset = 0x03,
        /// <summary>
        /// Requests the firmware information.
        /// </summary>
        QueryFirmwareInformation = 0xf6,
        /// <summary>
        /// Replies firmware information.
        /// </summary>
        FirmwareInformation = 0xf7,
        /// <summary>
        /// Requests for setup record.
        /// </summary>
        QuerySetupRecord = 0xf8,
        /// <summary>
        /// Replies setup records.
        /// </summary>
        SetupRecord = 0xf9,
        /// <summary>
        /// Requests to set a setup record.
        /// </summary>
        SetSetupRecord = 0xfa,
        /// <summary>
        /// Replies whether the set record request was successful or failure.
        /// </summary>
        SetSetupRecordAck = 0xfb,
        /// <summary>
        /// Requests to set the ip address.
        /// </summary>
        SetIpAddress = 0xfc,
        /// <summary>
        /// Requests to set an extended setup record.
        /// </summary>
        SetSetupRecordEx = 0xfd,
        /// <summary>
        /// Requests to set setup record 1.
        /// </summary>
        SetSetupRecord1 = 0xc1,
        /// <summary>
        /// Requests setup record 2.
        /// </summary>
        QuerySetupRecord2 = 0xe2,
        /// <summary>
        /// Requests to set setup record 2.
        /// </summary>
        SetSetupRecord2 = 0xc2,
        /// <summary>
        /// Requests setup record 3.
        /// </summary>
        QuerySetupRecord3 = 0xe3,
        /// <summary>
        /// Requests to set setup record 3.
        /// </summary>
        SetSetupRecord3 = 0xc3,
        /// <summary>
        /// Requests the GPIO function.
        /// </summary>
        GetFunction = 0x10,
        /// <summary>
        /// Requests the GPIO direction.
        /// </summary>
        GetDirection = 0x11,
        /// <summary>
        /// Requests the GPIO active level.
        /// </summary>
        GetActiveLevel = 0x12,
        /// <summary>
        /// Requests the GPIO state.
        /// </summary>
        GetState = 0x13,
        /// <summary>
        /// Sets the GPIO direction.
        /// </summary>
        SetDirection = 0x19,
        /// <summary>
        /// Sets the GPIO active level.
        /// </summary>
        SetActiveLevel = 0x1A,
        /// <summary>
        /// Sets the GPIO state.
        /// </summary>
        SetState = 0x1B
    }
}

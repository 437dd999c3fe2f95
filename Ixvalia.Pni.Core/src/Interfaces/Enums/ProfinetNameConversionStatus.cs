namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the name conversion status
    /// </summary>
    public enum ProfinetNameConversionStatus
    {
        /// <summary>
        /// Conversion is done
        /// </summary>
        NoError = 0,
        /// <summary>
        /// Name of the Cpu is not valid
        /// </summary>
        InvalidCpuName = 1,
        /// <summary>
        /// name of Cpu is more than  255 Characters
        /// </summary>
        CpuNameLengthExceeded = 2,
        /// <summary>
        /// Name of the interface is not valid
        /// </summary>
        InvalidInterfaceName = 3,
        /// <summary>
        /// Interface name length exceded
        /// </summary>
        InterfaceNameLengthExceeded = 4,
        /// <summary>
        /// IO System is  not valid
        /// </summary>
        InvalidIOSystemName = 5,
        /// <summary>
        /// Length of IO System Name is exceeded
        /// </summary>
        IOSystemNameLengthExceeded = 6,
        /// <summary>
        /// Name length is exceded
        /// </summary>
        TotalLengthExceeded = 7,
        /// <summary>
        /// Idn is not Valid
        /// </summary>
        InvalidIdn,
        /// <summary>
        /// Name contains invalid escape sequence
        /// </summary>
        InvalidEscapeSequence,
        /// <summary>
        /// Name contains Invalid crc
        /// </summary>
        InvalidCrc,
        /// <summary>
        /// String contains invalid  unicode escpae sequnce 
        /// </summary>
        InvalidUnicodeString,
        // Names the converter, its callers and PunycodeConversionService use for these statuses.
        InvalidPnNameOfStation,
        CouldNotDeduceStationNameType,
        Others,
        Success = NoError,
        UnchangedValidName = NoError,
        EscapingOfInputFailed = InvalidEscapeSequence,
        ProfinetNameLengthAfterConversionIsExceeded = TotalLengthExceeded,
        InvalidConversionOfInput = InvalidIdn,
        ForbiddenStringContent = InvalidIdn,
        PnNameOfStationChecksumNotFound = InvalidCrc,
        ProfinetNameHasInvalidUft8Character = InvalidUnicodeString
    }
}

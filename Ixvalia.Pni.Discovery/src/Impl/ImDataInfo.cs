/*
 * Holds seven I&M text fields, each paired with a flag telling whether it has been filled in. The
 * parameterless constructor marks all of them unset with empty text, and the other constructor
 * takes ready-made pairs. The setters are internal, so code outside this assembly can only read
 * the values.
 */
using Ixvalia.Pni.Discovery.Interfaces;

namespace Ixvalia.Pni.Discovery.Impl
{
    /// <inheritdoc/>
    public class ImDataInfo : IImDataInfo
    {
        public ImDataInfo()
        {
            // Empty strings rather than null let callers read the text without null checks; the
            // false flag, not the text, tells them the value is absent.
            OrderId = (false, string.Empty);
            SerialNumber = (false, string.Empty);
            FirmwareVersion = (false, string.Empty);
            PlantDesignation = (false, string.Empty);
            LocationIdentifier = (false, string.Empty);
            InstallationDate = (false, string.Empty);
            AdditionalInfo = (false, string.Empty);
        }

        /// <summary>
        /// Pairs are stored exactly as given, with no check of the flag against the text, so (true,
        /// empty) or (false, some text) are kept as is.
        /// </summary>
        public ImDataInfo((bool status, string orderId) orderId,
                          (bool status, string serialNumber) serialNumber,
                          (bool status, string firmwareVersion) firmwareVersion,
                          (bool status, string plantDesignation) plantDesignation,
                          (bool status, string locationIdentifier) locationIdentifier,
                          (bool status, string installationDate) installationDate,
                          (bool status, string additionalInfo) additionalInfo)
        {
            OrderId = orderId;
            SerialNumber = serialNumber;
            FirmwareVersion = firmwareVersion;
            PlantDesignation = plantDesignation;
            LocationIdentifier = locationIdentifier;
            InstallationDate = installationDate;
            AdditionalInfo = additionalInfo;
        }

        /// <inheritdoc/>
        public (bool isInitialized, string orderId) OrderId { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string serialNumber) SerialNumber { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string firmwareVersion) FirmwareVersion { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string plantDesignation) PlantDesignation { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string locationIdentifier) LocationIdentifier { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string installationDate) InstallationDate { get; internal set; }
        /// <inheritdoc/>
        public (bool isInitialized, string additionalInfo) AdditionalInfo { get; internal set; }
    }
}

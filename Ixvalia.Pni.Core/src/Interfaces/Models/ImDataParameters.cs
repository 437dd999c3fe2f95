/*
 * Identification data for a device in which every field, from order id and serial number to
 * installation date, is wrapped in a StringState instead of a bare string.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class ImDataParameters
    {
        #region Public Properties

        public StringState OrderId { get; set; }

        public StringState SerialNumber { get; set; }

        public StringState FirmwareVersion { get; set; }

        public StringState PlantDesignation { get; set; }

        public StringState LocationIdentifier { get; set; }

        public StringState InstallationDate { get; set; }

        public StringState AdditionalInfo { get; set; }

        #endregion

    }
}

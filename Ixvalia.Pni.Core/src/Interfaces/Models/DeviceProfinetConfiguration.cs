/*
 * Plain data holder for a PROFINET station name and identification data; the installation date is
 * kept as free text.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class DeviceProfinetConfiguration
    {
        #region Public Fields

        public string NameOfStation { get; set; }

        public string PlantDesignation { get; set; }

        public string LocationIdentifier { get; set; }

        public string InstallationDate { get; set; }

        public string AdditionalInformation { get; set; }

        #endregion
    }
}

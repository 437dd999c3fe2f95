/*
 * Plain holder for text descriptors of a firmware release that implements IRoxFirmwareFileData. It
 * has no logic and no validation, and every property starts as null until whoever fills it sets
 * it.
 */
namespace Ixvalia.Pni.IO
{
    public class RoxFirmwareFileData : IRoxFirmwareFileData
    {
        /// <inheritdoc/>
        public string Architectures { get; set; }

        /// <inheritdoc/>
        public string Codename { get; set; }

        /// <inheritdoc/>
        public string Components { get; set; }

        /// <inheritdoc/>
        public string Date { get; set; }

        /// <inheritdoc/>
        public string Description { get; set; }

        /// <inheritdoc/>
        public string Label { get; set; }

        /// <inheritdoc/>
        public string Origin { get; set; }

        /// <inheritdoc/>
        public string Suite { get; set; }
    }
}

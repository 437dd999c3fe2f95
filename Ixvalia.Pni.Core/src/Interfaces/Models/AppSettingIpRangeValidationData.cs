/*
 * Result of checking an IP range input: flags for file validity, presence of data, any valid range
 * and overall validity, plus the range text.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class AppSettingIpRangeValidationData : BaseModel
    {
        #region Public Properties

        public bool IsValidFile { get; set; }

        public bool FileHasData { get; set; }

        public bool HasAnyValidRange { get; set; }

        public bool IsValid { get; set; }

        public string IpRange { get; set; }
        #endregion
    }
}

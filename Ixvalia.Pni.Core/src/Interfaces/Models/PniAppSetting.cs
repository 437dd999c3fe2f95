/*
 * Application settings: the selected scan interface, a timeout in milliseconds, a trial count, an
 * IP range, one flag per discovery protocol, an additional-info flag, and the web management
 * protocol with an optional port.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    /// Defines AppSettings in NCT.
    /// </summary>
    public class PniAppSetting : BaseModel
    {
        #region Public Properties

        public PniScanInterface SelectedScanInterface { get; set; }

        /// <summary>
        /// Not nullable here, so an unset value reads as zero.
        /// </summary>
        public int TimeOutIntervalInMilliSeconds { get; set; }

        public int NumberOfTrials { get; set; }

        public string IpRange { get; set; }

        public bool IsDcp { get; set; }

        public bool IsRcdp { get; set; }

        public bool IsIcmp { get; set; }

        public bool IsAdditionalInfoRequired { get; set; }

        public bool IsRox2Win { get; set; }

        public bool IsRosIcmp { get; set; }

        public bool IsScalanceIcmp { get; set; }

        public string WbmProtocol { get; set; }

        public int? WbmPort { get; set; }

        public bool IsRtls { get; set; }
        #endregion
    }
}

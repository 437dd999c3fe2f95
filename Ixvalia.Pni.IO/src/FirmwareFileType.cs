using System;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Firmware file formats that the parsers can detect. Sfw is the default value.
    /// </summary>
    public enum FirmwareFileType
    {
        /// <summary>
        /// Scaalnce sw Type .sfw file type
        /// </summary>
        Sfw,

        /// <summary>
        /// Scalance Lad type (.lad) file type
        /// </summary>
        Lad,

        /// <summary>
        /// Scalance fwl type (fwl) file type
        /// </summary>
        Fwl,

        /// <summary>
        /// No FW file type
        /// </summary>
        Zb,

        /// <summary>
        /// Roseoln Ox type
        /// </summary>
        Rox,

        /// <summary>
        /// Vxwork type
        /// </summary>
        Bin,

        /// <summary>
        /// Rugged device firmre type (.xsvf) 
        /// </summary>
        Xsvf,
        /// <summary>
        /// Rugged device ZPHS firmware type .bz2(experimental firmware file)
        /// </summary>
        Bz2,
        sfw = Sfw,
        fwl = Fwl,
        rox = Rox,
        bz2 = Bz2,
        fw,
        fwpk,
        tarbz2,
        Release
    }
}

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// File extension constants. Each includes the leading dot, so they can be compared with
    /// Path.GetExtension results.
    /// </summary>
    public static class FileExtensions
    {
        /// <summary>
        /// Gets Conf file extension
        /// </summary>
        public const string ConfExtension = ".conf";

        /// <summary>
        /// Gets Cfg file extension
        /// </summary>
        public const string CfgExtension = ".cfg";

        /// <summary>
        /// Gets Bin file extension
        /// </summary>
        public const string BinExtension = ".bin";

        /// <summary>
        /// Gets Csv file extension
        /// </summary>
        public const string CsvExtension = ".csv";

        /// <summary>
        /// Specifies Zip File Extension.
        /// </summary>
        public const string ZipExtension = ".zip";

        /// <summary>
        /// Gets TxtFileExtension file extension
        /// </summary>
        public const string TxtExtension = ".txt";

        /// <summary>
        /// Gets the Expermmental software file extension
        /// </summary>
        public const string XsvfExtension = ".xsvf";
    }
}

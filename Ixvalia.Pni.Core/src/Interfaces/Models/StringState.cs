namespace Ixvalia.Pni.Core.Interfaces.Models
{
    /// <summary>
    ///     This class holds a string value, and a boolean (Enabled) which indictes is the
    ///     value is present in device or not
    /// </summary>
    public class StringState
    {
        /// <summary>
        /// When false, Value does not reflect data on the device.
        /// </summary>
        public bool Enabled { get; set; }

        public string Value { get; set; }
    }
}

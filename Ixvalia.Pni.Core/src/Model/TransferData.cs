namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    ///     Transfer Data Model
    /// </summary>
    public class TransferData
    {
        /// <summary>
        ///     Serialized Json Data, this value could either be a request , response or
        ///     notification
        /// </summary>
        public string Value { get; set; }
    }
}

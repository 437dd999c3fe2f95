namespace Ixvalia.Pni.Core.Interfaces.Enums
{
    /// <summary>
    /// Represents the type of the infomation that the API sends to the rest api 
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Represenst the default information type
        /// </summary>
        Information,
        /// <summary>
        /// Represents warning 
        /// </summary>
        Warning,
        /// <summary>
        /// Represents error 
        /// </summary>
        Error,
        MessageError = Error
    }
}

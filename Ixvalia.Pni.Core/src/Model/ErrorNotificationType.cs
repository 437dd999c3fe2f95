namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Represents the type of an error notification
    /// </summary>
    public enum ErrorNotificationType
    {
        /// <summary>
        /// authentication error
        /// </summary>
        Authentication,
        /// <summary>
        /// authorization error
        /// </summary>
        Authorization,
        /// <summary>
        /// server interenal error 
        /// </summary>
        ServerInternal
    }
}

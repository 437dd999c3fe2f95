namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Represents the Authorization status
    /// </summary>
    public enum AuthorizationStatus
    {
        /// <summary>
        /// The values are explicit, so their numbers stay fixed even if the members are reordered.
        /// A default-initialised value is NotAuthorized.
        /// </summary>
        NotAuthorized =0,
        Valid =1,
        NoLicense = 2,
        NotValidLicense = 3,
        Success = Valid,
        Authroized = Valid
    }
}

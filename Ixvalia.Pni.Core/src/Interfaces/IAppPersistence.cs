namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     The persistence of the application database (users).
    /// </summary>
    public interface IAppPersistence : IPersistence
    {
    }
}

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     The persistence of the project database (app settings).
    /// </summary>
    public interface IProjectPersistence : IPersistence
    {
    }
}

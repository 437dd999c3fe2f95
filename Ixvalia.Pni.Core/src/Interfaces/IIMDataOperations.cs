namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     Operations on the I&amp;M 0-4 data of a device (IPcapService.IMDataOperations).
    /// </summary>
    public interface IIMDataOperations
    {
    }
}

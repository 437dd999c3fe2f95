using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces.Services
{
    /// <summary>
    /// Represnts a pnu code conversion servive
    /// </summary>
    public interface IPunycodeConvertService
    {
        /// <summary>
        /// Gets the converion data
        /// </summary>
        /// <param name="profinetName"></param>
        /// <returns></returns>
        PniStatus EncodeProfinetName( ProfinetNameData profinetName );
    }
}

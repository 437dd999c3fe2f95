/*
 * Callback type that receives one IO action's result data.
 */
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    public delegate void ActionResultHandler(IOActionResultData actionResultData);
}

/*
 * Empty BaseModel subclass that serves as the shared base type of the status messages.
 */
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class BaseMessage : BaseModel
    {
    }
}

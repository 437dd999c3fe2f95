/*
 * Carries one IIOServiceRaw instance, assigned in the constructor and exposed through a get-only
 * property; null is not checked.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.ActorSystem
{
    /// <summary>
    /// Initialization message for <see cref="JobsParent"/>
    /// </summary>
    public class InitializeJobsParent : BaseMessage
    {
        public IIOServiceRaw IoService { get; }

        public InitializeJobsParent(IIOServiceRaw ioService)
        {
            IoService = ioService;
        }
    }
}

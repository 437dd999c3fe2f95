/*
 * Marks background jobs as a JobActor subtype without adding any state or behavior.
 */
using System.Linq.Expressions;
using Akka.Actor;
using Ixvalia.Pni.Utilities;

namespace Ixvalia.Pni.ActorSystem
{
    public abstract class BackGroundJobActor : JobActor
    {
        protected BackGroundJobActor()
        {
        }
    }
}

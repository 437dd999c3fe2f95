/*
 * Creates three named Akka actor systems up front and hands them out by name as plain objects, so
 * callers must cast them back to ActorSystem. A name-keyed dictionary holds each system;
 * GetActorSystem returns null for an unknown name rather than creating one.
 */
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;
using System.Collections.Generic;

namespace Ixvalia.Pni.JobExecutionSystem
{
    public class ActorSystemManager : IActorSystemManager
    {
        private readonly IDictionary<string, object> _AvailableActorSystems;
        public ActorSystemManager()
        {
            _AvailableActorSystems = new Dictionary<string, object>();

            CreateOrGetActorSystem("JobExecutionActorSystem");
            CreateOrGetActorSystem("SystemServicesActorSystem");
            CreateOrGetActorSystem("AuxilaryServicesActorSystem");

        }

        public object JobExecutionActorSystem => GetActorSystem("JobExecutionActorSystem");

        public object SystemServicesActorSystem => GetActorSystem("SystemServicesActorSystem");

        public object AuxilaryServicesActorSystems => GetActorSystem("AuxilaryServicesActorSystem");

        public object GetActorSystem(string actorSystemName)
        {
            if (_AvailableActorSystems.ContainsKey(actorSystemName))
            {
                return _AvailableActorSystems[actorSystemName];
            }

            return null;
        }

        /// <summary>
        /// Calling again with the same name returns the first instance, so each name maps to a
        /// single ActorSystem, and the three created in the constructor are never replaced.
        /// </summary>
        public object CreateOrGetActorSystem(string actorSystemName)
        {
            if (_AvailableActorSystems.ContainsKey(actorSystemName))
            {
                return _AvailableActorSystems[actorSystemName];
            }

            Akka.Actor.ActorSystem actorSystem = Akka.Actor.ActorSystem.Create(actorSystemName);
            _AvailableActorSystems.Add(actorSystemName, actorSystem);
            return actorSystem;
        }


    }
}

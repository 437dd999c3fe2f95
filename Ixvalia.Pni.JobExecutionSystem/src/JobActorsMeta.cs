/*
 * Maps job names to job actor types and, as an extension on an actor context, spawns a child actor
 * of the matching type.
 */
using Akka.Actor;
using Ixvalia.Pni.ActorSystem;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.DeviceInformationModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ixvalia.Pni.JobExecutionSystem
{
    public static class JobActorsMeta
    {
        private static IReadOnlyDictionary<string, Type> _JobActorsMeta;

        static JobActorsMeta()
        {

            _JobActorsMeta = new Dictionary<string, Type>()
            {
                { "DeviceConfigurationsJobActor" , typeof(DeviceConfigurationsJobActor)},
                { "DeviceInformationBackgroundJobActor" , typeof(DeviceInformationBackGroundJobActor)}
            };

        }

        public static IActorRef GetJobActor(this IActorContext context, string jobName)
        {
            if (_JobActorsMeta.Keys.Contains(jobName))
            {
                Type jobActorType = _JobActorsMeta[jobName];
                // Each call makes a new child named by the job name plus a fresh GUID, so jobs
                // sharing a name never clash; the type is built through its parameterless
                // constructor.
                IActorRef jobActor = context.ActorOf(Props.Create(() => (JobActor)Activator.CreateInstance(jobActorType)), jobName + Guid.NewGuid().ToString());
                return jobActor;
            }

            return null;
        }
    }
}

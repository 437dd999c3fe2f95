/*
 * Groups the details of one job run: its actor, data, options, whether it is active, and its start
 * and finish times.
 */
using System;
using Akka.Actor;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    public class JobExecutionInformation
    {
        public IActorRef JobActor { get; set; }

        public JobData JobData { get; set; }

        public JobOptions JobOptions { get; set; }

        public bool IsActive { get; set; }

        public DateTime StartedTime { get; set; }

        public DateTime FinishedTime { get; set; }
    }
}

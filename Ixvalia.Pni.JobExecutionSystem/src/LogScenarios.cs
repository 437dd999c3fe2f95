using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.JobExecutionSystem
{
    /// <summary>
    /// The log scenario of the job system and the log events its job messages are written under.
    /// </summary>
    internal static class LogScenarios
    {
        public const LogScenario JobExecutionSystem = LogScenario.JobExecutionSystem;
        public const LogScenarioEvent JobExecution = LogScenarioEvent.Job;
        public const LogScenarioEvent CancelJob = LogScenarioEvent.JobCancelled;
        public const LogScenarioEvent initial = LogScenarioEvent.Initialized;
    }
}

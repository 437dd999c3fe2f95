/*
 * Schedules and updates jobs, each returning an identifier string, and requests cancellation by
 * that identifier.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IJobExecutionSystem
    {
        string ScheduleJob(JobData jobData, JobOptions jobOptions = null);

        string UpdateJob(JobData jobData);

        void TryCancelJob(string jobIdentifier);
    }
}

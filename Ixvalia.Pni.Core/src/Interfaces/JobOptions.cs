/*
 * Options for scheduling a job. It defaults to running once and has an optional data object that
 * subclasses such as BatchJobOptionsData extend.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class JobOptions
    {
        #region Constructor

        public JobOptions()
        {
            JobType = JobType.ExecuteOnce;
        }

        #endregion

        #region Public Properties

        public JobType JobType { get; set; }

        public JobOptionsData Data { get; set; }

        #endregion
    }

    public class JobOptionsData
    {

    }

}

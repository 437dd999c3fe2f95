using System;

namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    /// Base of queued jobs: a name that picks the handler, an optional client context, and a unique
    /// identifier.
    /// </summary>
    public abstract class JobData
    {
        #region Constructor

        public JobData(string jobName, IClientContext clientContext = null, string identifier = "",
            string jobScenario = "")
        {
            JobName = jobName;
            ClientContext = clientContext;
            JobScenario = jobScenario;
            // A null or empty identifier gets a new GUID, so each job has one.
            Identifier = string.IsNullOrEmpty(identifier) ? Guid.NewGuid().ToString() : identifier;
        }

        #endregion

        #region Public Properties

        public string JobName { get; }

        /// <summary>
        /// Gets the unique identifier of the job.
        /// </summary>
        public string Identifier { get; }

        public string JobScenario { get; set; }

        /// <summary>
        /// Gets the client context which is using the operation.
        /// </summary>
        public IClientContext ClientContext { get; }

        #endregion

        #region Public Events

        /// <summary>
        /// Gets/sets the event action to be invoked when a job completes.
        /// </summary>
        public event Action JobCompleted;

        #endregion

        #region Public Methods

        /// <summary>
        /// Indicates that the job activity has been completed.
        /// </summary>
        public virtual void CompleteJob()
        {
            // Does nothing when no handler is attached.
            JobCompleted?.Invoke();
        }

        #endregion

    }
}

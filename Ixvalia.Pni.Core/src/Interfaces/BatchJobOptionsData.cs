/*
 * Job options holding a batch size and a delay in seconds, both fixed at construction and stored
 * as given, with no range checks.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class BatchJobOptionsData : JobOptionsData
    {
        #region Constructor

        public BatchJobOptionsData(int batchSize, int batchDelayInSeconds)
        {
            BatchSize = batchSize;
            BatchDelayInSeconds = batchDelayInSeconds;
        }

        #endregion

        #region Public Fields

        public int BatchSize { get; }

        public int BatchDelayInSeconds { get; }

        #endregion
    }
}

/*
 * Adds batch bookkeeping to JobActor: batch size and delay come from the job options when their
 * Data is BatchJobOptionsData, and are 0 otherwise. Subclasses track total and finished operation
 * counts, ask CheckAndGetNextBatchSize how many operations to run next, and call
 * WaitBeforeNextBatch between batches.
 */
using System;
using System.Threading;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.ActorSystem
{
    public abstract class BatchJobActor : JobActor
    {
        protected BatchJobOptionsData BatchJobOptionsData => JobOptions?.Data as BatchJobOptionsData;

        protected int BatchSize => BatchJobOptionsData?.BatchSize ?? 0;

        protected int BatchDelayInSeconds => BatchJobOptionsData?.BatchDelayInSeconds ?? 0;

        protected int TotalOperationsPresent { get; set; }

        protected int TotalOperationsFinished { get; set; }

        protected int CurrentBatchNumber { get; set; }

        protected int RemainingOperationsPresent => TotalOperationsPresent - TotalOperationsFinished;

        protected virtual void WaitBeforeNextBatch(int delayInSeconds = 0)
        {
            // A zero argument means use the configured delay; if that is also 0, no wait happens.
            if (delayInSeconds.Equals(0))
            {
                delayInSeconds = BatchDelayInSeconds;
            }

            if (!delayInSeconds.Equals(0))
            {
                _Log?.InfoEvent(LogScenarioEvent.ProcessOperation, "Waiting for {Time} seconds before starting new Batch", delayInSeconds);
                // Blocks the actor's thread for the whole delay, so this actor processes no other
                // message until it returns.
                Thread.Sleep(delayInSeconds*1000);
            }
        }

        protected virtual int CheckAndGetNextBatchSize()
        {
            if (RemainingOperationsPresent.Equals(0))
            {
                _Log?.DebugEvent(LogScenarioEvent.ProcessOperation, "No Remaining Operations present");
                return 0;
            }

            if (TotalOperationsPresent > 0)
            {
                // With no batch size configured, the total count is returned as a single batch.
                if (BatchSize.Equals(0))
                {
                    _Log?.DebugEvent(LogScenarioEvent.ProcessOperation, "No batch size sepcified");
                    return TotalOperationsPresent;
                }

                // Example: total 25, finished 20 and batch size 10 give remaining 5, so 5 is
                // returned; with finished 10 the remaining 15 is capped at 10.
                if (RemainingOperationsPresent >= BatchSize)
                {
                    return BatchSize;
                }

                return RemainingOperationsPresent;
            }

            return 0;
        }

        protected abstract bool CheckAndPrepareNextBatch();
    }
}

using Xunit;

// The IO layer, its callbacks and the actor stage are process-wide, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

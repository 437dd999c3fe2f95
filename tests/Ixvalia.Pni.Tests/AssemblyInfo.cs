using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The IO layer, its callbacks and the actor stage are process-wide, so the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Ixvalia.Pni.Tests.SharedContainerLast", "Ixvalia.Pni.Tests")]

namespace Ixvalia.Pni.Tests
{
    /// <summary>
    /// The classes that share ProgramHost.Scanning (DcpJobs, RtlsJobs) run after the others: a container of their own
    /// stops the process-wide IO layer when it is disposed, and the shared container's IO service, once made, does
    /// not start it again.
    /// </summary>
    public class SharedContainerLast : ITestCollectionOrderer
    {
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName.Contains(".DcpJobs.") || c.DisplayName.Contains(".RtlsJobs."));
    }
}

/*
 * Gives EF Core design-time tools a ProjectDBContext on PniProjectDatabase.db, the file
 * ProjectPersistence opens at run time.
 */
using Microsoft.EntityFrameworkCore.Design;

namespace Ixvalia.Pni.Persistence
{
    public class ProjectDBContextFactory : IDesignTimeDbContextFactory<ProjectDBContext>
    {
        public ProjectDBContext CreateDbContext(string[] args)
        {
            return new ProjectDBContext("PniProjectDatabase.db");
        }
    }
}

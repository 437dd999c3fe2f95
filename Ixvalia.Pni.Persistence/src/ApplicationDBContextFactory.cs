/*
 * Gives EF Core design-time tools an ApplicationDBContext on PniAppDatabase.db, the file
 * ApplicationPersistence also opens at run time.
 */
using Microsoft.EntityFrameworkCore.Design;

namespace Ixvalia.Pni.Persistence
{
    public class ApplicationDBContextFactory : IDesignTimeDbContextFactory<ApplicationDBContext>
    {
        public ApplicationDBContext CreateDbContext(string[] args)
        {
            return new ApplicationDBContext("PniAppDatabase.db");
        }
    }
}

/*
 * EF Core context over the SQLite file PniAppDatabase.db in the shared Project folder, exposing
 * the Users table.
 */
using Ixvalia.Pni.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace Ixvalia.Pni.Persistence
{
    public class ApplicationDBContext : DBContext
    {
        public ApplicationDBContext(string connString = "PniAppDatabase.db")
            : base(connString)
        {
        }

        public DbSet<User> Users { get; set; }
    }
}

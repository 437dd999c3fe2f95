/*
 * EF Core context over PniProjectDatabase.db in the shared Project folder, exposing the
 * AppSettings table that the project migrations build.
 */
using Microsoft.EntityFrameworkCore;
using Ixvalia.Pni.Core.Entities;

namespace Ixvalia.Pni.Persistence
{
    public class ProjectDBContext : DBContext
    {
        public ProjectDBContext(string connString = "PniProjectDatabase.db")
            : base(connString)
        {
        }

        public DbSet<AppSetting> AppSettings { get; set; }
    }
}

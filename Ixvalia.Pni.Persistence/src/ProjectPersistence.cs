/*
 * Opens the project database and brings its schema up to date on construction, so the inherited
 * Persistence operations find AppSettings.
 */
using Ixvalia.Pni.Core.Entities;
using Ixvalia.Pni.Core.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Ixvalia.Pni.Persistence
{
    public class ProjectPersistence : Persistence, IProjectPersistence
    {
        public ProjectPersistence()
        {
            Context = new ProjectDBContext("PniProjectDatabase.db");
            Context.Database.Migrate();
        }
    }
}

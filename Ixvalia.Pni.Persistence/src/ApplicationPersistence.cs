using Ixvalia.Pni.Core.Entities;
using Ixvalia.Pni.Core.Interfaces;
using Microsoft.EntityFrameworkCore;

namespace Ixvalia.Pni.Persistence
{
    /// <summary>
    /// Data access for the users database.
    /// </summary>
    public class ApplicationPersistence : Persistence, IAppPersistence
    {
        public ApplicationPersistence()
        {
            Context = new ApplicationDBContext("PniAppDatabase.db");
            // Applies pending migrations: creates the Users table with the admin user on a new file.
            Context.Database.Migrate();
        }
    }
}

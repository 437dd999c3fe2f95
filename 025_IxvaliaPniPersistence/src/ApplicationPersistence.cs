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
            // No migration is applied here, so the schema must already exist in this file.
            Context = new ApplicationDBContext("PniAppDatabase.db");
        }
    }
}

/*
 * Base EF Core context that resolves a SQLite file name against a Project folder beside the
 * assembly's folder, then gives EF an already opened connection to that file when the context is
 * configured.
 */
using System.IO;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.Sqlite;

namespace Ixvalia.Pni.Persistence
{
    public class DBContext : DbContext
    {
        string m_ConnectionString;
        SqliteConnection m_Connection;

        public DBContext(string connString)
        {
            // Parent of the folder holding this assembly; the database files live in a Project
            // folder under it.
            string binPath = Directory.GetParent(Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString()).ToString();
            // For example: Data Source=C:\App\Project\PniAppDatabase.db. SQLite does not create the folder.
            string projectPath = Directory.CreateDirectory(Path.Combine(binPath, "Project")).FullName;
            m_ConnectionString = "Data Source=" + Path.Combine(projectPath, connString);
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Opened before UseSqlite so EF receives a live connection; a derived context can
            // override the virtual method to supply another.
            m_Connection = InitializeSqliteConnection();
            optionsBuilder.UseSqlite(m_Connection);
            base.OnConfiguring(optionsBuilder);
        }

        protected virtual SqliteConnection InitializeSqliteConnection()
        {
            SqliteConnection connection;
            connection = new SqliteConnection(m_ConnectionString);
            connection.Open();

            return connection;
        }
    }
}

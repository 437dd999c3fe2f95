/*
 * Creates the Users table of the application database and seeds it with one account, and Down
 * removes the table again. The DbContext and Migration attributes bind the migration to
 * ApplicationDBContext and give the id by which Entity Framework Core orders and records it.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Ixvalia.Pni.Persistence.Migrations.App
{
    [DbContext(typeof(ApplicationDBContext))]
    [Migration("20261213000000_InitialAppDbMigration")]
    public partial class InitialAppDbMigration : Migration
    {
        /// <summary>
        /// Users table with the one user, admin. Hash is PersisenceUtils.CalculateHash of the initial
        /// password "admin" with this Salt; IsFirstLogin is set so that the password gets changed.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is filled by SQLite autoincrement, which is why the seeded row lists no Id; Hash,
            // Salt and LanguageLCID are the only nullable columns.
            migrationBuilder.CreateTable(
                name: "Users",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(nullable: false),
                    Hash = table.Column<string>(nullable: true),
                    Salt = table.Column<string>(nullable: true),
                    IsFirstLogin = table.Column<bool>(nullable: false),
                    IsAppSettingsAvailable = table.Column<bool>(nullable: false),
                    LanguageLCID = table.Column<int>(nullable: true),
                    AgreedOssLicence = table.Column<bool>(nullable: false),
                    AgreedSecurityGuidelines = table.Column<bool>(nullable: false),
                    UserDeviceListColumn = table.Column<int>(nullable: false),
                    UserFavouriteMenus = table.Column<int>(nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Users", x => x.Id);
                });

            // The columns, columnTypes and values arrays match by position, so a column added to
            // one must be added at the same place in all three; the seeded account starts with
            // IsFirstLogin true and both agreement flags false.
            migrationBuilder.InsertData(
                table: "Users",
                columns: new[] { "Name", "Hash", "Salt", "IsFirstLogin", "IsAppSettingsAvailable", "LanguageLCID",
                    "AgreedOssLicence", "AgreedSecurityGuidelines", "UserDeviceListColumn", "UserFavouriteMenus" },
                columnTypes: new[] { "TEXT", "TEXT", "TEXT", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER", "INTEGER" },
                values: new object[] { "admin", "9EjAy2/KVezIJ1Zwi6zyCYcy9/LH0KJ+CuAXdkNE9/00NTc4Y2U2ZmY0YjhiNzQx",
                    "4578ce6ff4b8b741", true, false, 1033, false, false, 0, 0 });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also drops the seeded row, so no separate delete is needed.
            migrationBuilder.DropTable(
                name: "Users");
        }
    }
}

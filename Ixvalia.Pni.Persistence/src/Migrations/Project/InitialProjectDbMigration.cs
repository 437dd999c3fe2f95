/*
 * First migration of the project database: Up creates the AppSettings table and Down drops it, so
 * Migrate on a fresh file builds the table and rolling back past this migration removes it with
 * all its rows.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Ixvalia.Pni.Persistence.Migrations.Project
{
    public partial class InitialProjectDbMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The flags and NetworkAdapter are NOT NULL; Timeout, Trials, WbmPort and the other
            // strings may be NULL, matching the int? and string properties.
            migrationBuilder.CreateTable(
                name: "AppSettings",
                columns: table => new
                {
                    Id = table.Column<int>(nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    IpRange = table.Column<string>(nullable: true),
                    IsAdditionalInfoRequired = table.Column<bool>(nullable: false),
                    IsDcpProtocol = table.Column<bool>(nullable: false),
                    IsIcmpProtocol = table.Column<bool>(nullable: false),
                    IsRcdpProtocol = table.Column<bool>(nullable: false),
                    IsRox2WinProtocol = table.Column<bool>(nullable: false),
                    NetworkAdapter = table.Column<string>(nullable: false),
                    Timeout = table.Column<int>(nullable: true),
                    Trials = table.Column<int>(nullable: true),
                    UserName = table.Column<string>(nullable: true),
                    WbmPort = table.Column<int>(nullable: true),
                    WbmProtocol = table.Column<string>(nullable: true)
                },
                constraints: table =>
                {
                    // Id autoincrements in SQLite, so each inserted setting gets a fresh key.
                    table.PrimaryKey("PK_AppSettings", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "AppSettings");
        }
    }
}

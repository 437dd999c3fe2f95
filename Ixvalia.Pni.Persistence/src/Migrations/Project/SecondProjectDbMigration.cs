/*
 * Second project database migration, applied after the initial one: Up adds three protocol flag
 * columns to AppSettings and Down removes them in the same order.
 */
using Microsoft.EntityFrameworkCore.Migrations;

namespace Ixvalia.Pni.Persistence.Migrations.Project
{
    public partial class SecondProjectDbMigration : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A NOT NULL column needs a default to be added to a table that may already hold rows;
            // existing settings get false for each new flag.
            migrationBuilder.AddColumn<bool>(
                name: "IsRosIcmpProtocol",
                table: "AppSettings",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsRtlsProtocol",
                table: "AppSettings",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "IsScalanceIcmpProtocol",
                table: "AppSettings",
                nullable: false,
                defaultValue: false);
        }

        /// <summary>
        /// Only these three columns go; the table and its earlier columns stay.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "IsRosIcmpProtocol",
                table: "AppSettings");

            migrationBuilder.DropColumn(
                name: "IsRtlsProtocol",
                table: "AppSettings");

            migrationBuilder.DropColumn(
                name: "IsScalanceIcmpProtocol",
                table: "AppSettings");
        }
    }
}

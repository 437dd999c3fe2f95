using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Ixvalia.Pni.Persistence;

namespace Ixvalia.Pni.Persistence.Migrations.Project
{
    [DbContext(typeof(ProjectDBContext))]
    [Migration("20191119093406_InitialProjectDbMigration")]
    partial class InitialProjectDbMigration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "2.1.11-servicing-32099");

            modelBuilder.Entity("Ixvalia.Pni.Core.Entities.AppSetting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd();

                    b.Property<string>("IpRange");

                    b.Property<bool>("IsAdditionalInfoRequired");

                    b.Property<bool>("IsDcpProtocol");

                    b.Property<bool>("IsIcmpProtocol");

                    b.Property<bool>("IsRcdpProtocol");

                    b.Property<bool>("IsRox2WinProtocol");

                    b.Property<string>("NetworkAdapter")
                        .IsRequired();

                    b.Property<int?>("Timeout");

                    b.Property<int?>("Trials");

                    b.Property<string>("UserName");

                    b.Property<int?>("WbmPort");

                    b.Property<string>("WbmProtocol");

                    b.HasKey("Id");

                    b.ToTable("AppSettings");
                });
#pragma warning restore 612, 618
        }
    }
}

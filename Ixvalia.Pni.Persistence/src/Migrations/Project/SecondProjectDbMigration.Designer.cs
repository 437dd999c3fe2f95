using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Ixvalia.Pni.Persistence;

namespace Ixvalia.Pni.Persistence.Migrations.Project
{
    [DbContext(typeof(ProjectDBContext))]
    [Migration("20200811063932_SecondProjectDbMigration")]
    partial class SecondProjectDbMigration
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.4");

            modelBuilder.Entity("Ixvalia.Pni.Core.Entities.AppSetting", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("IpRange")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsAdditionalInfoRequired")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsDcpProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsIcmpProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRcdpProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRosIcmpProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRox2WinProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsRtlsProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsScalanceIcmpProtocol")
                        .HasColumnType("INTEGER");

                    b.Property<string>("NetworkAdapter")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Timeout")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("Trials")
                        .HasColumnType("INTEGER");

                    b.Property<string>("UserName")
                        .HasColumnType("TEXT");

                    b.Property<int?>("WbmPort")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WbmProtocol")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("AppSettings");
                });
#pragma warning restore 612, 618
        }
    }
}

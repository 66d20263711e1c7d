/*
 * Model snapshot that EF Core compares against the current ReportingDbContext model when it
 * generates the next migration; it must describe the same table as InitialCreate.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Garlario.IoTClient.InternalReportingModule.Dal;

namespace Garlario.IoTClient.InternalReportingModule.Migrations
{
    [DbContext(typeof(ReportingDbContext))]
    partial class ReportingDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            // Records the EF Core tool version that wrote this snapshot.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            // The entity is named by its CLR type in ReportingModuleBase but is mapped to the
            // ReportingMessages table below.
            modelBuilder.Entity("Garlario.IoTClient.ReportingModuleBase.ReportingMessageEntity", b =>
                {
                    // ValueGeneratedOnAdd lets EF Core assign the Guid key when an entity is added
                    // without one.
                    b.Property<Guid>("Id").ValueGeneratedOnAdd().HasColumnType("TEXT");
                    b.Property<int>("ContentType").HasColumnType("INTEGER");
                    b.Property<string>("Hash").IsRequired().HasColumnType("TEXT");
                    b.Property<int>("MessageType").HasColumnType("INTEGER");
                    b.Property<byte[]>("Payload").IsRequired().HasColumnType("BLOB");
                    b.Property<string>("PayloadType").IsRequired().HasColumnType("TEXT");
                    b.Property<int>("PayloadVersion").HasColumnType("INTEGER");
                    b.Property<int>("Priority").HasColumnType("INTEGER");
                    b.Property<long>("TimestampDateTimeAsTicks").HasColumnType("INTEGER");
                    b.Property<long>("TimestampOffsetAsTicks").HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Matches IX_ReportingMessages_Priority in the migration.
                    b.HasIndex("Priority");

                    b.ToTable("ReportingMessages");
                });
        }
    }
}

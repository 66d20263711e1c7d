/*
 * EF Core migration for ReportingDbContext that creates the ReportingMessages table with an index
 * on Priority, and drops it again on rollback.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Garlario.IoTClient.InternalReportingModule.Dal;

namespace Garlario.IoTClient.InternalReportingModule.Migrations
{
    /// <summary>
    ///     Creates the ReportingMessages table of <see cref="ReportingDbContext" />.
    /// </summary>
    [DbContext(typeof(ReportingDbContext))]
    [Migration("20240101000000_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <summary>
        /// The columns here must match ReportingDbContextModelSnapshot, or the next generated
        /// migration will try to change them.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column is required; the Guid key is stored as TEXT, MessageType, ContentType
            // and Priority as INTEGER, and the timestamp is split into two tick counts, one for
            // the date and time and one for the offset.
            migrationBuilder.CreateTable(
                name: "ReportingMessages",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    MessageType = table.Column<int>(type: "INTEGER", nullable: false),
                    ContentType = table.Column<int>(type: "INTEGER", nullable: false),
                    Priority = table.Column<int>(type: "INTEGER", nullable: false),
                    TimestampDateTimeAsTicks = table.Column<long>(type: "INTEGER", nullable: false),
                    TimestampOffsetAsTicks = table.Column<long>(type: "INTEGER", nullable: false),
                    PayloadVersion = table.Column<int>(type: "INTEGER", nullable: false),
                    Payload = table.Column<byte[]>(type: "BLOB", nullable: false),
                    PayloadType = table.Column<string>(type: "TEXT", nullable: false),
                    Hash = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table => table.PrimaryKey("PK_ReportingMessages", x => x.Id));

            // This index backs queries that filter or order by Priority.
            migrationBuilder.CreateIndex(
                name: "IX_ReportingMessages_Priority",
                table: "ReportingMessages",
                column: "Priority");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes its index and every stored message.
            migrationBuilder.DropTable(name: "ReportingMessages");
        }
    }
}

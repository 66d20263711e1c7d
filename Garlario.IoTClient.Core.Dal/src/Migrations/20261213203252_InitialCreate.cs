/*
 * EF Core migration for SQLite that creates, and on rollback drops, the single Configurations
 * table that backs the Configuration class.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Garlario.IoTClient.Core.Dal.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column but Id and InstrumentSize is nullable, matching the nullable properties
            // of Configuration; DateTimeOffset is stored as TEXT, and the proxy port is stored as
            // text, not a number.
            migrationBuilder.CreateTable(
                name: "Configurations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Alias = table.Column<string>(type: "TEXT", nullable: true),
                    AliasModifiedOn = table.Column<DateTimeOffset>(type: "TEXT", nullable: true),
                    Platform = table.Column<string>(type: "TEXT", nullable: true),
                    SerialNumber = table.Column<string>(type: "TEXT", nullable: true),
                    InstrumentSize = table.Column<int>(type: "INTEGER", nullable: false),
                    ProxyHost = table.Column<string>(type: "TEXT", nullable: true),
                    ProxyPort = table.Column<string>(type: "TEXT", nullable: true),
                    ProxyUsername = table.Column<string>(type: "TEXT", nullable: true),
                    ProxyPassword = table.Column<string>(type: "TEXT", nullable: true),
                    ConnectionString = table.Column<string>(type: "TEXT", nullable: true),
                    CustomCertificatePath = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is an autoincrementing INTEGER primary key, so new rows get their key
                    // from SQLite.
                    table.PrimaryKey("PK_Configurations", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table removes every stored configuration row; Up and Down must stay
            // mirror images.
            migrationBuilder.DropTable(
                name: "Configurations");
        }
    }
}

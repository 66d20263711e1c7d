/*
 * Applies pending Entity Framework migrations to the configuration and reporting databases, using
 * contexts resolved from a temporary service scope. Both contexts must already be registered, as
 * AddDatabase does.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.InternalReportingModule.Dal;

namespace Garlario.IoTClient.Core.IoTClient.Extensions;

public static class DatabaseMigration
{
    public static void MigrateDatabase(this IHost app)
    {
        // The contexts are scoped, so they are resolved from a scope that disposes them when the
        // method ends. The configuration database is migrated first, and an exception there skips
        // the reporting one.
        using var scope = app.Services.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<ConfigurationDbContext>();
        dbContext.Database.Migrate();

        var reportingDbContext = scope.ServiceProvider.GetRequiredService<ReportingDbContext>();
        reportingDbContext.Database.Migrate();
    }
}

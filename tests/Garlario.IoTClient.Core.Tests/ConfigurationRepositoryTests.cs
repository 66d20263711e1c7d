/*
 * Checks that ConfigurationRepository keeps registration data, the connection string and user
 * settings in a single Configurations row of a SQLite file. Each test instance gets its own
 * temporary file, migrated in the constructor. Tests read back through fresh contexts, so they see
 * what reached the file rather than tracked entities. Dispose clears the SQLite connection pools
 * before deleting the file, since a pooled connection could still hold it open.
 */
using Garlario.IoTClient.Core.Dal;
using Garlario.IoTClient.Core.Dal.Repositories;
using Garlario.IoTClient.Core.Domain;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Garlario.IoTClient.Core.Tests;

public sealed class ConfigurationRepositoryTests : IDisposable
{
    private readonly string _databaseFile = Path.Combine(Path.GetTempPath(), $"configurations-{Guid.NewGuid():N}.db");

    private ConfigurationDbContext NewContext() =>
        new(new DbContextOptionsBuilder<ConfigurationDbContext>().UseSqlite("Data Source=" + _databaseFile).Options);

    private ConfigurationRepository NewRepository(ConfigurationDbContext context) => new(context, NullLogging.Factory);

    public ConfigurationRepositoryTests()
    {
        using var context = NewContext();
        context.Database.Migrate();
    }

    [Fact]
    public async Task RegistrationDataConnectionStringAndConfigurationAreStoredInOneRow()
    {
        // Writes happen in one context and reads in a second, so only persisted values are
        // checked.
        using (var context = NewContext())
        {
            var repository = NewRepository(context);
            Assert.False(repository.GetConfiguration().HasRegistered());

            await repository.SaveRegistrationDataAsync(new RegistrationData("Fluent", "SN-1", 2));
            await repository.SaveConnectionStringAsync("HostName=hub;DeviceId=d;SharedAccessKey=k");
            // The whitespace-only ProxyUsername is expected to come back as null, and setting an
            // alias is expected to stamp AliasModifiedOn.
            await repository.UpdateAsync(new Configuration { Alias = "Lab 1", ProxyHost = "proxy", ProxyPort = "8080", ProxyUsername = " " });
        }

        using (var context = NewContext())
        {
            var stored = NewRepository(context).GetConfiguration();
            // Three separate saves must still leave exactly one row.
            Assert.Equal(1, await context.Configurations.CountAsync());
            Assert.Equal(("Fluent", "SN-1", 2), (stored.Platform, stored.SerialNumber, stored.InstrumentSize));
            Assert.True(stored.HasRegistered());
            Assert.Equal(("Lab 1", "proxy", "8080"), (stored.Alias, stored.ProxyHost, stored.ProxyPort));
            Assert.Null(stored.ProxyUsername);
            Assert.NotNull(stored.AliasModifiedOn);
        }
    }

    [Fact]
    public async Task AnEmptyConnectionStringUnregisters()
    {
        using var context = NewContext();
        var repository = NewRepository(context);
        await repository.SaveConnectionStringAsync("HostName=hub");

        // A whitespace connection string is treated like an empty one: it is stored as null and
        // the client counts as unregistered.
        await repository.SaveConnectionStringAsync("  ");

        Assert.False(repository.GetConfiguration().HasRegistered());
        Assert.Null(repository.GetConfiguration().ConnectionString);
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        File.Delete(_databaseFile);
    }
}

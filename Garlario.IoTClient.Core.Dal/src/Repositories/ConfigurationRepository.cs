using Microsoft.EntityFrameworkCore;
using Garlario.IoTClient.Core.Domain;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.IoTClient.Core.Dal.Repositories;

/// <summary>
/// Represents a repository for accessing and modifying configuration settings.
/// </summary>
public class ConfigurationRepository : BaseRepository, IConfigurationRepository
{
    private readonly ILoggingChannel _loggingChannel;

    /// <summary>
    /// Represents a repository for accessing and modifying configuration settings.
    /// </summary>
    /// <param name="dbContext">The database context for the configuration repository.</param>
    /// <param name="loggingChannelFactory"></param>
    public ConfigurationRepository(ConfigurationDbContext dbContext, ILoggingChannelFactory loggingChannelFactory) : base(
        dbContext)
    {
        // Fails at construction instead of on the first log call.
        ArgumentNullException.ThrowIfNull(loggingChannelFactory);
        _loggingChannel = loggingChannelFactory.CreateChannel(typeof(ConfigurationRepository));
    }


    /// <summary>
    /// Retrieves the configuration from the database.
    /// </summary>
    /// <returns>A <see cref="Configuration"/> object representing the retrieved configuration. If no configuration is
    /// found, a default <see cref="Configuration"/> object is returned.</returns>
    public Configuration GetConfiguration()
    {
        // The store holds at most one configuration row; only the first is read, untracked, so each call sees
        // what other scopes stored since.
        var configuration = DbContext.Configurations.AsNoTracking().FirstOrDefault();

        // An empty database yields an unsaved default object, so callers never get null.
        if (configuration is null)
            return new Configuration();

        //
        // Convert empty strings to null values to simplify handling in the frontend
        //
        configuration.ConnectionString = string.IsNullOrWhiteSpace(configuration.ConnectionString)
            ? null
            : configuration.ConnectionString;
        // Whitespace-only values are read back as null too, not only empty ones.
        configuration.ProxyUsername = string.IsNullOrWhiteSpace(configuration.ProxyUsername)
            ? null
            : configuration.ProxyUsername;
        configuration.ProxyPassword = string.IsNullOrWhiteSpace(configuration.ProxyPassword)
            ? null
            : configuration.ProxyPassword;

        return configuration;
    }

    /// <summary>
    /// Saves the connection string to the database.
    /// </summary>
    /// <param name="connectionString">The connection string to be saved.</param>
    /// <returns>The number of row's that changed.</returns>
    public async Task<int> SaveConnectionStringAsync(string? connectionString)
    {
        // With no row yet, a new object is passed to Update, which inserts it because its key is
        // unset.
        var configuration = await DbContext.Configurations.FirstOrDefaultAsync() ?? new Configuration();

        // Store empty strings as null values to simplify related handling in the frontend
        configuration.ConnectionString = string.IsNullOrWhiteSpace(connectionString) ? null : connectionString;

        // Update marks every property as modified, so the whole row is rewritten, not only the
        // connection string.
        DbContext.Update(configuration);
        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Saves the registration data in configuration.
    /// </summary>
    /// <param name="registrationData">The registration data to be stored.</param>
    /// <returns>The number of row's that changed.</returns>
    public async Task<int> SaveRegistrationDataAsync(RegistrationData registrationData)
    {
        ArgumentNullException.ThrowIfNull(registrationData);

        // SingleOrDefaultAsync throws if more than one row exists, unlike the FirstOrDefault reads
        // above.
        var configuration = await DbContext.Configurations.SingleOrDefaultAsync();

        if (configuration is null)
        {
            // A first registration creates the row holding only these three values; every other
            // setting stays at its default.
            DbContext.Configurations.Add(new Configuration
            {
                Platform = registrationData.Platform,
                SerialNumber = registrationData.SerialNumber,
                InstrumentSize = registrationData.InstrumentSize
            });

            return await DbContext.SaveChangesAsync();
        }

        configuration.Platform = registrationData.Platform;
        configuration.SerialNumber = registrationData.SerialNumber;
        configuration.InstrumentSize = registrationData.InstrumentSize;

        DbContext.Update(configuration);

        return await DbContext.SaveChangesAsync();
    }

    /// <summary>
    /// Validates, prepares and stores the given configuration.
    /// </summary>
    /// <param name="configuration">The configuration to be stored.</param>
    public async Task UpdateAsync(Configuration configuration)
    {
        // Validation and preparation work on a copy, so the caller's object is never changed.
        ValidateAndPrepareConfiguration(configuration, out var configurationWithOptionalNulls);
        await UpdateConfigurationAsync(configurationWithOptionalNulls);
    }


    /// <summary>
    /// Performs validation and preparation for updating a configuration.
    /// </summary>
    /// <param name="configuration">The configuration object to be validated and prepared for update.</param>
    /// <param name="configurationWithOptionalNulls">
    /// When this method returns without exceptions, contains the prepared configuration with
    /// optional null values.</param>
    private void ValidateAndPrepareConfiguration(Configuration configuration,
        out Configuration configurationWithOptionalNulls)
    {
        _loggingChannel.Log(() => "'ValidateAndPrepareConfiguration' called", Severity.Info);

        ArgumentNullException.ThrowIfNull(configuration);

        // convert empty strings to null values for optional properties
        var prepared = configuration.Clone();
        prepared.ProxyUsername =
            string.IsNullOrWhiteSpace(configuration.ProxyUsername) ? null : configuration.ProxyUsername;
        prepared.ProxyPassword =
            string.IsNullOrWhiteSpace(configuration.ProxyPassword) ? null : configuration.ProxyPassword;

        configurationWithOptionalNulls = prepared;
    }

    /// <summary>
    /// Updates the configuration.
    /// </summary>
    /// <param name="newConfiguration">The new configuration to be updated.</param>
    private async Task UpdateConfigurationAsync(Configuration newConfiguration)
    {
        _loggingChannel.Log(() => "'UpdateConfigurationAsync' called", Severity.Info);

        // SingleOrDefaultAsync throws if more than one row exists.
        var databaseConfiguration = await DbContext.Configurations.SingleOrDefaultAsync();

        if (databaseConfiguration is null)
        {
            _loggingChannel.Log(() => "No existing configuration found, adding new configuration.", Severity.Info);
            // With no existing row the prepared copy is inserted as a whole, and UpdateField
            // logging is skipped.
            DbContext.Configurations.Add(newConfiguration);

            await DbContext.SaveChangesAsync();
            return;
        }

        // Fields are copied one at a time onto the tracked entity, so only changed values are
        // logged and the alias timestamp reacts to real alias changes. Connection string and
        // registration data are not touched here.
        databaseConfiguration.Alias = UpdateField(nameof(Configuration.Alias), databaseConfiguration.Alias,
            newConfiguration.Alias);
        databaseConfiguration.ProxyHost = UpdateField(nameof(Configuration.ProxyHost), databaseConfiguration.ProxyHost,
            newConfiguration.ProxyHost);
        // ProxyPort goes through UpdateField, which takes and returns strings.
        databaseConfiguration.ProxyPort = UpdateField(nameof(Configuration.ProxyPort), databaseConfiguration.ProxyPort,
            newConfiguration.ProxyPort);
        databaseConfiguration.CustomCertificatePath = UpdateField(nameof(Configuration.CustomCertificatePath),
            databaseConfiguration.CustomCertificatePath, newConfiguration.CustomCertificatePath);
        databaseConfiguration.ProxyUsername = UpdateField(nameof(Configuration.ProxyUsername),
            databaseConfiguration.ProxyUsername, newConfiguration.ProxyUsername);
        // Marked sensitive so the log names the field without its old or new value.
        databaseConfiguration.ProxyPassword = UpdateField(nameof(Configuration.ProxyPassword),
            databaseConfiguration.ProxyPassword, newConfiguration.ProxyPassword, true);

        DbContext.Update(databaseConfiguration);
        await DbContext.SaveChangesAsync();
    }


    /// <summary>
    /// Returns the old value when nothing changed and logs nothing; otherwise it logs the change
    /// and returns the new value. Null equals null here, and a null compared with an empty string
    /// counts as a change.
    /// </summary>
    private string? UpdateField(string fieldName, string? oldValue, string? newValue, bool isSensitive = false)
    {
        // https://learn.microsoft.com/en-us/dotnet/fundamentals/code-analysis/quality-rules/ca1310
        // StringComparison.Ordinal is more restrictive than CurrentContextCulture | InvariantCulture |
        // CurrentCulture, we need to be careful with the logic below
        if (string.Equals(oldValue, newValue, StringComparison.Ordinal)) return oldValue;

        // Log messages are built lazily, so the text with old and new values is only formatted if
        // the channel uses it.
        if (isSensitive)
            _loggingChannel.Log(() => $"Field '{fieldName}' changed.", Severity.Info);
        else
            _loggingChannel.Log(() => $"Field '{fieldName}' changed from '{oldValue}' to '{newValue}'", Severity.Info);

        return newValue;
    }
}

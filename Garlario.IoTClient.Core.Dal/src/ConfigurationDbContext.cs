using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Garlario.IoTClient.Core.Domain;

namespace Garlario.IoTClient.Core.Dal;

/// <summary>
/// Represents a database context for storing configuration settings.
/// </summary>

public class ConfigurationDbContext : DbContext
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationDbContext"/> class.
    /// </summary>
    public ConfigurationDbContext()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigurationDbContext"/> class with the specified options.
    /// </summary>
    /// <param name="options">The options to be used by the context.</param>
    public ConfigurationDbContext(DbContextOptions<ConfigurationDbContext> options) : base(options)
    {
    }

    /// <summary>
    /// Gets the <see cref="DbSet{TEntity}"/> of configurations in the database.
    /// </summary>
    public DbSet<Configuration> Configurations => Set<Configuration>();

    /// <summary>
    /// Saves all changes made in this context to the database.
    /// </summary>
    /// <param name="cancellationToken">A cancellation token observed while waiting for the task to complete.</param>
    /// <returns>A task that represents the asynchronous save operation. The task result contains the number of state entries written to the database.</returns>
    public override Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        // Every added or modified entity is validated against its data annotations before anything
        // is written; the first failure throws a ValidationException and nothing is saved.
        ChangeTracker
            .Entries()
            .Where(e => e.State is EntityState.Added or EntityState.Modified)
            .Select(e => e.Entity)
            .ToList()
            .ForEach(entity =>
            {
                var validationContext = new ValidationContext(entity);
                Validator.ValidateObject(entity, validationContext, validateAllProperties: true);
            });

        // Picks up edits made to tracked entities since they were loaded, so the State and
        // IsModified checks in the helpers below see current values.
        ChangeTracker.DetectChanges();

        // Both helpers run after validation and before the base save, so the AliasModifiedOn they
        // set is written in the same save.
        UpdatePropertiesOnInsert();
        UpdateProperties();

        return base.SaveChangesAsync(cancellationToken);
    }

    private void UpdateProperties()
    {
        foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Modified))
        {
            if (entry.Entity is not Configuration configuration)
                continue;

            var prop = entry.Property(nameof(Configuration.Alias));
            // Compares string forms, so an alias set back to its old text counts as unchanged and
            // keeps its timestamp.
            if (prop.IsModified && prop.CurrentValue?.ToString() != prop.OriginalValue?.ToString())
                configuration.AliasModifiedOn = DateTimeOffset.UtcNow;
        }
    }

    private void UpdatePropertiesOnInsert()
    {
        foreach (var entry in ChangeTracker.Entries().Where(e => e.State == EntityState.Added))
        {
            if (entry.Entity is not Configuration configuration)
                continue;

            // A new row only gets a timestamp when it starts with an alias; a null alias leaves
            // AliasModifiedOn unset.
            if (entry.Property(nameof(Configuration.Alias)).CurrentValue is not null)
                configuration.AliasModifiedOn = DateTimeOffset.UtcNow;
        }
    }
}

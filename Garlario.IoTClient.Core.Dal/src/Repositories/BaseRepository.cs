namespace Garlario.IoTClient.Core.Dal.Repositories;

/// <summary>
/// Represents a base repository for interacting with a database.
/// </summary>
public class BaseRepository
{
    /// <summary>
    /// Represents the database context for the configuration repository.
    /// </summary>
    protected readonly ConfigurationDbContext DbContext;

    /// <summary>
    /// Represents a base repository for interacting with a database.
    /// </summary>
    /// <param name="dbContext">The database context for the configuration repository.</param>
    protected BaseRepository(ConfigurationDbContext dbContext)
    {
        // The context is shared with derived repositories, so their changes and this save go
        // through one change tracker.
        DbContext = dbContext;
    }

    /// <summary>
    /// Saves all changes made in this context to the database asynchronously.
    /// </summary>
    public virtual async Task<int> SaveChangesAsync()
    {
        // Goes through the context override, so validation and alias stamping also apply to saves
        // made through here.
        return await DbContext.SaveChangesAsync();
    }
}

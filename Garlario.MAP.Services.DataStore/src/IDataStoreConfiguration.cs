/*
 * Supplies DataStore's application subdirectory name and an optional base directory override.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.MAP.Services.DataStore
{
    public interface IDataStoreConfiguration
    {
        [NotNull]
        string ApplicationName { get; }

        [CanBeNull]
        string BaseDirectory { get; }
    }
}

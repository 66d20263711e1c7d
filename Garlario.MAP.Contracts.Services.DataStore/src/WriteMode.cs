namespace Garlario.MAP.Contracts.Services.DataStore
{
    /// <summary>
    /// How <see cref="IDataStore.OpenToWrite(string, System.Type, WriteMode)"/> treats an existing record.
    /// </summary>
    public enum WriteMode
    {
        /// <summary>Writes after the existing content.</summary>
        Append,

        /// <summary>Replaces the existing content.</summary>
        Overwrite
    }
}

namespace Garlario.CID.API.Shared.Configuration
{
    /// <summary>
    /// Marker for every configuration held by a <see cref="ConfigurationDictionary"/>.
    /// </summary>
    public interface IConfiguration
    {
    }
}

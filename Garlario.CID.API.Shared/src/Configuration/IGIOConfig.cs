/*
 * Describes an enableable, named and grouped entry with an integer ID and a sub-ID.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public interface IGIOConfig
    {
        int ID { get; set; }
        string Name { get; set; }
        string Group { get; set; }
        bool Enabled { get; set; }
        AvailableID GetSubId();
    }
}

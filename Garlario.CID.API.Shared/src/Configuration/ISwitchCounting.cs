/*
 * Exposes a read-write flag that turns switch counting on or off.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public interface ISwitchCounting
    {
        bool SwitchCountingEnabled { get; set; }
    }
}

/*
 * Describes one move segment: distance, duration, speed and a successor flag.
 */
namespace Garlario.CID.API.Shared
{
    public interface IMoveSegment
    {
        double Distance { get; set; }
        uint Duration { get; set; }
        double Speed { get; set; }
        bool IsSuccessor { get; set; }
    }
}

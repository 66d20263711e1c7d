/*
 * Holds maximum speed, acceleration and force factor, each paired with a flag for whether it may
 * be dropped.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public interface IReducedMovementData
    {
        double MaxSpeed { get; set; }

        double MaxAcceleration { get; set; }

        double MaxForceFactor { get; set; }

        bool AllowDropSpeed { get; set; }

        bool AllowDropAcceleration { get; set; }

        bool AllowDropForce { get; set; }
    }
}

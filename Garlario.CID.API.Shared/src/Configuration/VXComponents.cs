/*
 * Names three component levels: instrument, arm and axis.
 */
namespace Garlario.CID.API.Shared.Configuration
{
    public enum VXComponents
    {
        Instrument,
        Arm,
        Axis
    }
}

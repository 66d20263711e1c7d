/*
 * String constants for report keys: error, DiTi and device serial number keys, plus a nested group
 * for axis and motor move counts and distances; each constant's value equals its own name.
 */
namespace Garlario.MAP.Contracts.Services.Logging.IoT
{
    public static class KnownKeys
    {
        public const string Error = "Error";
        public const string DiTi = "DiTi";
        public const string DeviceSerialNumber = "DeviceSerialNumber";

        public static class MoveCounter
        {
            public const string AxisTotalAmountOfMoves = "AxisTotalAmountOfMoves";
            public const string AxisTotalDistance = "AxisTotalDistance";
            public const string MotorTotalAmountOfMoves = "MotorTotalAmountOfMoves";
            public const string MotorTotalDistance = "MotorTotalDistance";
        }
    }
}

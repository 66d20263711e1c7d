namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Axis diagnostic interface.
    /// </summary>
    public interface IAxisDiagnostic : IDiagnostic
    {
        /// <summary>
        /// Get motor counter object containing information about motor movement
        /// </summary>
        IMovementInfo MotorCounter { get; }

        /// <summary>
        /// Get axis counter object containing information about axis movement
        /// </summary>
        IMovementInfo AxisCounter { get; }

        /// <summary>
        /// Resets motor counter
        /// </summary>
        void ResetMotorCounter();

        /// <summary>
        /// Resets axis counter
        /// </summary>
        void ResetAxisCounter();
    }
}

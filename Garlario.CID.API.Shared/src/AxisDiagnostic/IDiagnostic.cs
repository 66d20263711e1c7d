namespace Garlario.CID.API.Shared.AxisDiagnostic
{
    /// <summary>
    /// Common base of the axis and switch diagnostics.
    /// </summary>
    public interface IDiagnostic
    {
    }
}

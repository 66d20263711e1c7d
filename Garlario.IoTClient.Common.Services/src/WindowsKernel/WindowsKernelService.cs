namespace Garlario.IoTClient.Common.Services.WindowsKernel;

/// <summary>
/// Registered by the host (ServiceRegistry); no caller uses members of it yet.
/// </summary>
public interface IWindowsKernelService
{
}

/// <inheritdoc />
public class WindowsKernelService : IWindowsKernelService
{
}

/// <summary>
/// Registered by the host (ServiceRegistry); no caller uses members of it yet.
/// </summary>
public interface IProcessNativeService
{
}

/// <inheritdoc />
public class ProcessNativeService : IProcessNativeService
{
}

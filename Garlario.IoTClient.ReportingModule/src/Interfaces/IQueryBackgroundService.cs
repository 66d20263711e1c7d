/*
 * Contract to start background data fetching with a cancellation source, and to stop it.
 */
namespace Garlario.IoTClient.ReportingModule.Interfaces;

public interface IQueryBackgroundService
{
    Task StartFetchingDataAsync(CancellationTokenSource token);
    void StopFetchingData();
}

/*
 * Asynchronous contract that sends an IntrospectData message and returns an
 * IntrospectDataResponse, with token cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Garlario.IoTClient.OneViewModule.Contracts
{
    public interface IIntrospectDataService
    {
        Task<IntrospectDataResponse> GetDataAsync(IntrospectData message, CancellationToken cancellationToken);
    }
}

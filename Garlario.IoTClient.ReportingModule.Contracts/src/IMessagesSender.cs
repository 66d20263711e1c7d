/*
 * Sends a read-only batch of messages asynchronously and yields a ReportResult sequence.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public interface IMessagesSender
    {
        Task<IEnumerable<ReportResult>> SendMessagesAsync(IReadOnlyList<ReportingMessage> messages);
    }
}

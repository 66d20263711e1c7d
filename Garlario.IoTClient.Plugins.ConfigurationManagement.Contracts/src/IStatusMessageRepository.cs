/*
 * Declares a status message store: read all messages, add one, delete a given set, or clear
 * everything.
 */
using System.Collections.Generic;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public interface IStatusMessageRepository
    {
        void Clear();
        IEnumerable<StatusMessage> Messages { get; }
        void AddMessage(StatusMessage statusMessage);
        void DeleteMessages(IEnumerable<StatusMessage> messages);
    }
}

/*
 * Holds an external id and an internal id, generating the internal one when none is supplied.
 */
using System.Globalization;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public class MessageId
    {
        public MessageId(string id, string? internalId)
        {
            Id = id;
            // Format N gives 32 hex digits with no hyphens.
            InternalId = internalId ?? System.Guid.NewGuid().ToString("N", CultureInfo.InvariantCulture);
        }

        public string Id { get; }
        public string InternalId { get; }
    }
}

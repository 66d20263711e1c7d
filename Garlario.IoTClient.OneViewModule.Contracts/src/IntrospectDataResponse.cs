/*
 * Immutable result pairing a Status with the IntrospectData it concerns and an optional text
 * message.
 */
using Garlario.MAP.Common.Units.Guards;

namespace Garlario.IoTClient.OneViewModule.Contracts
{
    public sealed class IntrospectDataResponse
    {
        public IntrospectDataResponse(
            [NotNull] Status status,
            [NotNull] IntrospectData introspectData,
            string message)
        {
            // Only status and introspectData are checked, so message may be null.
            PreCondition.AssertNotNull(status, nameof(status));
            PreCondition.AssertNotNull(introspectData, nameof(introspectData));
            Status = status;
            IntrospectData = introspectData;
            Message = message;
        }

        public Status Status { get; }

        public string Message { get; }

        public IntrospectData IntrospectData { get; }
    }
}

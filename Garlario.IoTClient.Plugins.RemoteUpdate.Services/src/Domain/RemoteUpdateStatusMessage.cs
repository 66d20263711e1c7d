/*
 * Carries one update status report as strings for an id, a status and a message, with fixed
 * defaults for every other field.
 */
namespace Garlario.IoTClient.Plugins.RemoteUpdate.Services.Domain
{
    public class RemoteUpdateStatusMessage
    {
        public RemoteUpdateStatusMessage(string id, string status, string message)
        {
            Id = id;
            Status = status;
            Message = message;
            // The properties are getter-only, so these defaults of -1 and empty strings stay for
            // the object's whole lifetime.
            ErrorCode = -1;
            UpdateTime = string.Empty;
            InternalId = string.Empty;
            ErrorDetails = string.Empty;
            // ToString yields the member name, so MessageType holds the text "UPDATE_SOFTWARE".
            MessageType = RemoteUpdateType.UPDATE_SOFTWARE.ToString();
        }

        public string Status { get; }
        public string UpdateTime { get; }
        public string Message { get; }
        public int ErrorCode { get; }
        public string ErrorDetails { get; }
        public string Id { get; }
        public string MessageType { get; }
        public string InternalId { get; }
    }
}

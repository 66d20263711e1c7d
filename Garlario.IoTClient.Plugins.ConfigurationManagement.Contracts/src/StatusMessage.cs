/*
 * Immutable status record tied to a MessageId, carrying message text, status, error code, optional
 * error details and an update time that defaults to now.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Garlario.IoTClient.Plugins.ConfigurationManagement.Contracts
{
    public class StatusMessage
    {
        public StatusMessage(MessageId id, string message, MessageType messageType, string status, string? updateTime,
            int errorCode, string? errorDetails)
        {
            Id = id;
            Message = message;
            MessageType = messageType;
            Status = status;
            // Null falls back to the current time converted to UTC, written in round-trip "o" ISO
            // 8601 format with a trailing Z; a given string is kept unchanged.
            UpdateTime = updateTime ?? DateTime.Now.ToUniversalTime()
                .ToString("o", CultureInfo.InvariantCulture);
            ErrorCode = errorCode;
            ErrorDetails = errorDetails;
        }

        public string Status { get; }

        public MessageId Id { get; }

        public string Message { get; }

        public int ErrorCode { get; }

        public string? ErrorDetails { get; }

        public string UpdateTime { get; }

        /// <summary>
        /// Excluded from Json.NET serialization, so serialized messages carry no message type.
        /// </summary>
        [JsonIgnore] public MessageType MessageType { get; }
    }
}

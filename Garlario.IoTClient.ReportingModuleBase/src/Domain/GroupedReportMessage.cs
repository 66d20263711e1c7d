/*
 * Holds a batch of reporting messages sharing one content type, priority and message type, copying
 * the supplied sequence into a list.
 */
using System.Collections.Generic;
using System.Linq;
using Garlario.IoTClient.ReportingModule.Contracts;
namespace Garlario.IoTClient.ReportingModuleBase.Domain
{
    public record GroupedReportMessage
    {
        /// <summary>
        /// Leaves ReportingMessages null until a caller sets it.
        /// </summary>
        public GroupedReportMessage() { }
        public GroupedReportMessage(ContentType contentType, Priority priority, MessageType messageType,
            IEnumerable<ReportingMessage> reportingMessages)
        {
            ContentType = contentType;
            Priority = priority;
            MessageType = messageType;
            // Enumerates the input once into a new list, so later changes to the source are not
            // seen; a null sequence throws.
            ReportingMessages = reportingMessages.ToList();
        }

        public ContentType ContentType { get; set; }
        public Priority Priority { get; set; }
        public MessageType MessageType { get; set; }
        public IReadOnlyList<ReportingMessage> ReportingMessages { get; set; }
    }
}

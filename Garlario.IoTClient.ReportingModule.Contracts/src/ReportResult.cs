/*
 * Pairs a message Id with its ReportingStatus and an optional text message.
 */
using System;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    public class ReportResult
    {
        /// <summary>
        /// Chains to the three-argument constructor with string.Empty, so Message is not null when
        /// this constructor is used.
        /// </summary>
        public ReportResult(Guid id, ReportingStatus status)
            : this(id, status, string.Empty)
        {
        }

        public ReportResult(Guid id, ReportingStatus status, string message)
        {
            Id = id;
            Status = status;
            Message = message;
        }

        public Guid Id { get; }

        public ReportingStatus Status { get; }

        public string Message { get; }
    }
}

/*
 * Wraps a reporting failure with a message and keeps the underlying exception as InnerException.
 */
using System;

namespace Garlario.IoTClient.ReportingModule.Contracts
{
    [Serializable]
    public class ReportingException
        : Exception
    {
        public ReportingException
            (
                string message,
                Exception innerException) : base (message, innerException)
        {
        }
    }
}

/*
 * Connection contract: writes an XmlLogMessage and can be disposed.
 */
using System;

namespace Garlario.MAP.Services.Logging.Client.ServiceClient
{
    internal interface ILoggingServiceConnection : IDisposable
    {
        void Write(XmlLogMessage xmlLogMessage);
    }
}

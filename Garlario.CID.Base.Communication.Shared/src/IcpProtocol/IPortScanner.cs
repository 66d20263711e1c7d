using System;
using Garlario.MAP.Contracts.Services.Logging;

namespace Garlario.CID.Base.Communication.IcpProtocol
{
    /// <summary>
    /// Searches for devices of one port type and reports them to a listener.
    /// </summary>
    public interface IPortScanner : IDisposable
    {
        void Start(IPortListener portListener, ILoggingChannelFactory loggingChannelFactory);

        void Stop(IPortListener portListener);
    }
}

/*
 * Contract for a disposable signer that receives log file names.
 */
using System;

namespace Garlario.MAP.Services.Logging.Service.Signing
{
    internal interface ILogFileSigner : IDisposable
    {
        void EnqueueLogFile(string filename);
    }
}

using System;
using System.Threading;

namespace Garlario.CID.API.Shared.Arc
{
    /// <summary>
    /// Result of a prepared pipetting operation.
    /// </summary>
    public interface IPreparedArcPipettingResult : IDisposable
    {
        /// <summary>
        /// Gets the wait handle signaled when the operation has finished.
        /// </summary>
        WaitHandle WaitHandle { get; }

        /// <summary>
        /// Cancels the operation.
        /// </summary>
        void Cancel();
    }
}

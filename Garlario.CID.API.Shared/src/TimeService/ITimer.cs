using System;

namespace Garlario.CID.API.Shared.TimeService
{
    /// <summary>
    /// <see cref="Timer"/> interface which is a simple wrapper for <see cref="System.Threading.Timer"/> class.
    /// </summary>
    public interface ITimer : IDisposable
    {
        /// <summary>
        /// see <see cref="System.Threading.Timer"/> class.
        /// </summary>
        event EventHandler<TimerIdEventArgs> Elapsed;

        /// <summary>
        /// see <see cref="System.Threading.Timer"/> class.
        /// </summary>
        TimeSpan Interval { get; set; }

        /// <summary>
        /// see <see cref="System.Threading.Timer"/> class.
        /// </summary>
        void Start();

        /// <summary>
        /// see <see cref="System.Threading.Timer"/> class.
        /// </summary>
        void Stop();
    }
}

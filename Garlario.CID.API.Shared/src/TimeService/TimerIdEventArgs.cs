/*
 * Event data carrying the caller-supplied timer id, so one handler can serve several timers.
 */
using System;

namespace Garlario.CID.API.Shared.TimeService
{
    public class TimerIdEventArgs : EventArgs
    {
        public TimerIdEventArgs(object timerId)
        {
            TimerId = timerId;
        }

        public object TimerId { get; }
    }
}

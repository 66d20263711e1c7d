/*
 * Event data carrying an arbitrary object that identifies a timer; it is set once in the
 * constructor and may be null.
 */
using System;

namespace Garlario.MAP.Contracts.Services.TimeService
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

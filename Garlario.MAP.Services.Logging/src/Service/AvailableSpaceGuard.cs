/*
 * Polls the data store's free space on a timer. It raises one callback when free space drops below
 * 250 MB and another when it climbs back above 500 MB. The gap between the two limits is
 * hysteresis: each callback fires once per transition, and values between 250 and 500 MB leave the
 * current state unchanged. A failure during a check is written to the Windows event log instead of
 * propagating out of the tick.
 */
using System;
using Garlario.MAP.Contracts.Services.DataStore;
using Garlario.MAP.Contracts.Services.TimeService;

namespace Garlario.MAP.Services.Logging.Service
{
    internal class AvailableSpaceGuard : IDisposable
    {
        private const int Megabytes = 1024 * 1024;
        private const int RemainingSpaceForCritical = 250 * Megabytes;
        private const int RemainingSpaceForUncritical = 500 * Megabytes;

        private readonly IDataStore _dataStore;
        private readonly Action _onSpaceBecomingCritical;
        private readonly Action _onSpaceBecomingUncritical;
        private readonly IDisposable _timer;

        private bool _spaceWasCritical;
        private bool _isDisposed;

        public AvailableSpaceGuard(IDataStore dataStore,
            ITimeService timeService,
            Action onSpaceBecomingCritical,
            Action onSpaceBecomingUncritical)
        {
            _dataStore = dataStore;
            _onSpaceBecomingCritical = onSpaceBecomingCritical;
            _onSpaceBecomingUncritical = onSpaceBecomingUncritical;
            // The last two values passed are zero and 300,000 milliseconds, that is, an immediate
            // first check followed by one every five minutes.
            _timer = timeService.CreateSystemThreadingTimer(
                null, state => TimerTick(), default, TimeSpan.Zero.Milliseconds, (long)TimeSpan.FromMinutes(5).TotalMilliseconds);
        }

        public void Dispose()
        {
            _isDisposed = true;
            _timer.Dispose();
        }

        private void TimerTick()
        {
            // A tick that is already queued when Dispose runs returns here instead of calling the
            // data store.
            if (_isDisposed)
            {
                return;
            }

            try
            {
                // Example: free space of 200 MB while uncritical fires the critical callback. A
                // later reading of 400 MB changes nothing. Only a reading above 500 MB fires the
                // uncritical callback and resets the state.
                if (!_spaceWasCritical && (GetAvailableFreeSpace() < RemainingSpaceForCritical))
                {
                    _onSpaceBecomingCritical?.Invoke();
                    _spaceWasCritical = true;
                }
                else if (_spaceWasCritical && (GetAvailableFreeSpace() > RemainingSpaceForUncritical))
                {
                    _onSpaceBecomingUncritical?.Invoke();
                    _spaceWasCritical = false;
                }
            }
            catch (Exception e)
            {
                EventLogWriter.WriteException("Exception while checking available space", e);
            }
        }

        private long GetAvailableFreeSpace()
        {
            return _dataStore.GetAvailableFreeSpace();
        }
    }
}

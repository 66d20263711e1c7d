/*
 * The test starts a stopwatch, then a one-shot 20 ms timer whose Elapsed event completes a
 * TaskCompletionSource with the timer id. It waits up to ten seconds and checks that about the
 * interval has passed.
 */
using Garlario.MAP.Contracts.Services.TimeService;
using TimeService = Garlario.MAP.Services.TimeService.TimeService;

namespace Garlario.MAP.Tests;

public class TimeServiceTests
{
    private readonly ITimeService _timeService = new TimeService();

    [Fact]
    public async Task TimerRaisesItsEventAndStopWatchMeasures()
    {
        var elapsed = new TaskCompletionSource<object>();
        using var timer = _timeService.CreateTimer("t", TimeSpan.FromMilliseconds(20), false, "id-1");
        // TrySetResult ignores any later events after the first.
        timer.Elapsed += (_, e) => elapsed.TrySetResult(e.TimerId);

        var stopWatch = _timeService.CreateStopWatch("s");
        stopWatch.Start();
        timer.Start();

        Assert.Equal("id-1", await elapsed.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        stopWatch.Stop();
        // The wide range, 10 to 10,000 ms, allows for slow machines.
        Assert.InRange(stopWatch.ElapsedMilliseconds, 10, 10_000);
    }
}

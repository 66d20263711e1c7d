/*
 * Tests two areas: how a valve profile turns an on-request into boost and hold segments, and which
 * pulse-width values it refuses; and the text and instrument that an error-code exception carries.
 */
using Garlario.CID.API.Shared.Arc;
using Garlario.CID.API.Shared.Exceptions;

namespace Garlario.CID.API.Shared.Tests;

public class ArcAndExceptionTests
{
    [Fact]
    public void AddOn_splits_boost_and_hold_and_durations_sum_per_valve()
    {
        var profile = new ArcValvesProfile();
        // From the asserted segments, AddOn(10, 40, 3, 90) gives a 3 ms boost at 90 followed by
        // the remaining 10 − 3 = 7 ms held at 40.
        profile.AspirateValveProfile.AddOn(10, 40, 3, 90);
        profile.AspirateValveProfile.AddOff(5);
        // The boost of 3 is longer than the whole 2 ms request here, so only a single 2 ms segment
        // at 90 is expected and no hold segment.
        profile.DispenseValveProfile.AddOn(2, 40, 3, 90);
        profile.VentilateValveProfile.AddOff(0);

        Assert.Equal(new[] { (3.0, 90), (7.0, 40), (5.0, 0) },
            profile.AspirateValveProfile.Segments.Select(s => (s.DurationMs, s.ValvePower)));
        Assert.Equal((2.0, 90), (profile.DispenseValveProfile.Segments.Single().DurationMs, profile.DispenseValveProfile.Segments.Single().ValvePower));
        Assert.Empty(profile.VentilateValveProfile.Segments);
        // Aspirate is 3 + 7 + 5 = 15 ms. The profile also reports 15, the length of its longest
        // valve, not the 17 ms of all valves added together.
        Assert.Equal(15, profile.AspirateValveProfile.DurationMs);
        Assert.Equal(15, profile.DurationMs);
    }

    [Theory]
    [InlineData(20, 30)]
    [InlineData(40, 30)]
    [InlineData(101, 90)]
    [InlineData(40, 101)]
    public void AddOn_refuses_pwm_out_of_limits_even_for_zero_duration(int hold, int boost)
    {
        var valve = new ArcValvesProfile.ValveProfile();
        // Duration 0 would add no segment anyway, so the throw shows the limits are checked first.
        // The empty segment list afterwards shows a refused call leaves the profile unchanged.
        Assert.Throws<ArgumentException>(() => valve.AddOn(0, hold, 1, boost));
        Assert.Empty(valve.Segments);
    }

    [Fact]
    public void Error_code_exception_message_names_instrument_module_function_and_command()
    {
        var ex = new ConfigErrorException(new InstrumentId("SYS-0815"), 17, 1024, 3, "RPN");

        // The message puts each constructor argument in brackets in this order: error code,
        // instrument, module, function, command.
        Assert.Equal("ErrorCode [17] was received from [SYS-0815] module [1024] function [3] for command [RPN]", ex.Message);
        Assert.Equal(new InstrumentId("SYS-0815"), ex.InstrumentId);
    }
}

/*
 * Checks EcuTester's static comparison and measurement routines for channel A, using 32-sample
 * arrays. Each test writes the shared static fields channelA, tolerance and channelATolerance
 * directly before calling the routine under test. Dispose puts those fields back afterwards.
 */
using System;
using System.Linq;
using ECUTesterSoftware.Data;
using ECUTesterSoftware.Hardware;
using Xunit;

namespace ECUTesterSoftware.Tests;

public class EcuTesterTests : IDisposable
{
    public void Dispose()
    {
        // xUnit builds and disposes one instance per test, so this runs after every test and keeps
        // one test's channel data or tolerance from reaching the next.
        EcuTester.channelA = new Vector2[32];
        EcuTester.tolerance = EcuTester.channelATolerance = 5;
    }

    private static Vector2[] Reference() =>
        Enumerable.Range(0, 32).Select(i => new Vector2(600 + i, 300 + i)).ToArray();

    [Fact]
    public void CompareChannelAToPassesInsideTheBandAndFailsOnlyTheSampleOutside()
    {
        Vector2[] reference = Reference();
        EcuTester.channelA = reference.Select(p => new Vector2(p.x * 1.04f, p.y * 0.96f)).ToArray();
        Assert.All(EcuTester.CompareChannelATo(reference), Assert.True);

        // Only sample 9 is now 6% off in x while the others stay 4% off, and the assertion
        // requires exactly index 9 to fail, so each result entry depends on its own sample alone.
        EcuTester.channelA[9].x = reference[9].x * 1.06f;
        bool[] result = EcuTester.CompareChannelATo(reference);
        Assert.Equal(new[] { 9 }, Enumerable.Range(0, 32).Where(i => !result[i]));
    }

    [Fact]
    public void CompareChannelAToBandFollowsTolerance()
    {
        Vector2[] reference = Reference();
        EcuTester.channelA = reference.Select(p => new Vector2(p.x, p.y * 1.07f)).ToArray();

        // Every y is 7% over its reference: all samples fail at tolerance 5 and all pass at 10.
        EcuTester.tolerance = 5;
        Assert.All(EcuTester.CompareChannelATo(reference), Assert.False);
        EcuTester.tolerance = 10;
        Assert.All(EcuTester.CompareChannelATo(reference), Assert.True);
    }

    [Fact]
    public void IsChannelAMeasuredWhenFewerThan28SamplesRestNear512()
    {
        EcuTester.channelATolerance = 5;
        EcuTester.channelA = Enumerable.Range(0, 32).Select(i => new Vector2(i < 28 ? 512 : 700, 0)).ToArray();
        Assert.False(EcuTester.IsChannelAMeasured());

        // Now only 27 samples sit at 512, one below 28, and the result turns to measured.
        EcuTester.channelA[27].x = 700;
        Assert.True(EcuTester.IsChannelAMeasured());
    }
}

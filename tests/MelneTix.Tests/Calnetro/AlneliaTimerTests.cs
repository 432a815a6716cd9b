/*
 * Checks two timer rules: a stop and start made during the first wait still gives only one tick
 * per interval, and a tick that throws leaves the timer stopped but able to start again.
 */
using System;
using System.Threading.Tasks;
using Calnetro.Core.CommonBusiness;
using Xunit;

namespace MelneTix.Tests.Calnetro
{
    public class AlneliaTimerTests
    {
        [Fact]
        public async Task AStopAndStartDuringTheWaitTicksOncePerInterval()
        {
            var ticks = 0;
            var timer = new AlneliaTimer(TimeSpan.FromMilliseconds(300), () => ticks++).Start();
            timer.Stop();
            timer.Start();
            // The extra 100 ms after the first tick would catch a second tick left over from the
            // first wait.
            await AppRun.Until(() => ticks > 0);
            await Task.Delay(100);
            timer.Stop();
            Assert.Equal(1, ticks);
        }

        [Fact]
        public async Task ATickThatThrowsStopsTheTimerSoItCanStartAgain()
        {
            var ticks = 0;
            var timer = new AlneliaTimer(TimeSpan.FromMilliseconds(20), () => throw new InvalidOperationException("tick " + ++ticks)).Start();
            await AppRun.Until(() => !timer.IsRunning);
            timer.Start();
            await AppRun.Until(() => ticks == 2);
        }
    }
}

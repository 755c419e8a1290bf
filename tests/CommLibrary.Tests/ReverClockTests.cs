/*
 * A two-second clock should report 1 once and then end. The queue, with -1 marking the end event,
 * collects the events raised on the timer thread.
 */
using System.Collections.Concurrent;
using Xunit;

namespace CommLibrary.Tests
{
    public class ReverClockTests
    {
        [Fact]
        public void CountsDownThenIsOver()
        {
            BlockingCollection<int> events = new BlockingCollection<int>();
            ReverClock clock = new ReverClock(2);
            clock.countDownEvent += (cDown, e) => events.Add(cDown);
            clock.clockOverEvent += e => events.Add(-1);

            clock.startClock();

            int received;
            Assert.True(events.TryTake(out received, 5000));
            Assert.Equal(1, received);
            Assert.True(events.TryTake(out received, 5000));
            Assert.Equal(-1, received);
        }
    }
}

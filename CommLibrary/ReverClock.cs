/*
 * Counts down on a thread-pool timer: each second, left drops by one. While left stays positive,
 * countDownEvent gets it; when it reaches zero, the timer is disposed and clockOverEvent fires,
 * both on the timer's thread. With 2 seconds: countdown 1 after one second, then over after two.
 */
using System;
using System.Threading;

namespace CommLibrary
{
    /// <summary>
    /// counts down once a second from its seconds, then tells it is over
    /// </summary>
    public class ReverClock
    {
        public delegate void clockCountDown(int cDown, EventArgs e);
        public delegate void clockOver(EventArgs e);

        public event clockCountDown countDownEvent;
        public event clockOver clockOverEvent;

        private int seconds;
        private int left;
        private Timer timer = null;

        public ReverClock(int seconds)
        {
            this.seconds = seconds;
        }

        public void startClock()
        {
            left = seconds;
            timer = new Timer(tick, null, 1000, 1000);
        }

        private void tick(object state)
        {
            // A start with 0 or fewer seconds skips the countdown and is over after the first
            // second.
            left--;
            if (left > 0)
            {
                if (countDownEvent != null)
                {
                    countDownEvent(left, EventArgs.Empty);
                }
                return;
            }
            timer.Dispose();
            if (clockOverEvent != null)
            {
                clockOverEvent(EventArgs.Empty);
            }
        }
    }
}

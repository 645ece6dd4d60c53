/*
 * Measures a countdown in TimeSpan ticks (100 ns each), starting at _from and lasting _amount. It
 * reports elapsed or remaining time as raw values or as mm:ss, switching to hh:mm:ss once there
 * are hours.
 */
using System;

namespace Roulette {

    class Timer {
        
        internal long _from;
        private long _amount;

        public Timer(long from, long amount) {
            this._from = from;
            this._amount = amount;
        }

        public void SetFrom(long ticks) {
            this._from = ticks;
        }

        public string ElapsedAsString(long now) {
            long elapsed = this.Elapsed(now);
            TimeSpan elapsedSpan = TimeSpan.FromTicks(elapsed);
            // Days are dropped from the output: 26 hours elapsed formats as 02:00:00.
            if (elapsedSpan.Hours == 0) {
                return string.Format("{0:00}:{1:00}", elapsedSpan.Minutes, elapsedSpan.Seconds);
            } else {
                return string.Format("{0:00}:{1:00}:{2:00}", elapsedSpan.Hours, elapsedSpan.Minutes, elapsedSpan.Seconds);
            }
        }

        public long Elapsed(long now) {
            return now - this._from;
        }
        public string RemainingAsString(long now) {
            TimeSpan remaining = Remaining(now);
            if (remaining.Hours == 0) {
                return string.Format("{0:00}:{1:00}", remaining.Minutes, remaining.Seconds);
            } else {
                return string.Format("{0:00}:{1:00}:{2:00}", remaining.Hours, remaining.Minutes, remaining.Seconds);
            }
        }

        /// <summary>
        /// Remaining time is the amount minus the elapsed time, and it turns negative once now
        /// passes _from plus _amount.
        /// </summary>
        public TimeSpan Remaining(long now) {
            return TimeSpan.FromTicks(this._amount - (now - this._from));
        }

        /// <summary>
        /// One minute is 600,000,000 ticks, so 5 minutes gives 3,000,000,000.
        /// </summary>
        public static long MinutesToTicks(int minutes) {
            return new TimeSpan(0, 0, minutes, 0).Ticks;
        }

        public static string TicksAsTime(long ticks) {
            // TimeSpan.ToString uses the constant format, for example 00:05:00, and includes days
            // when present.
            return TimeSpan.FromTicks(ticks).ToString();

        }
    }

}

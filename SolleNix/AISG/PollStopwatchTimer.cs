/*
 * Wraps a Stopwatch for serializable objects. The Stopwatch itself is not serialized, so a
 * deserialized instance starts with it null, and each member recreates it before use.
 */
using System;
using System.Diagnostics;

namespace SolleNix.AISG {
    [Serializable]
    public class PollStopwatchTimer {
        [NonSerialized]
        private Stopwatch stopwatch;

        public PollStopwatchTimer() {
            if(stopwatch == null) {
                stopwatch = new Stopwatch();
            }
        }

        public long ElapsedMilliseconds {
            get {
                if(stopwatch==null)
                    stopwatch = new Stopwatch();
                // Convert.ToInt32 rounds the fractional milliseconds to a whole number. It throws
                // OverflowException once elapsed time passes int.MaxValue milliseconds, about 24.8
                // days.
                return Convert.ToInt32(stopwatch.Elapsed.TotalMilliseconds);
            }
        }

        public void Start() {
            if (stopwatch == null) {
                stopwatch = new Stopwatch();
            }
            stopwatch.Start();
        }

        public void Stop() {
            if (stopwatch == null) {
                stopwatch = new Stopwatch();
            }
            stopwatch.Stop();
        }

        public void Restart() {
            if(stopwatch == null) {
                stopwatch = new Stopwatch();
            }
            stopwatch.Restart();
        }
    }
}

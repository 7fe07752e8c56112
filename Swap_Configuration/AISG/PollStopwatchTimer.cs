namespace Swap_Configuration.AISG
{
	using System;
	using System.Diagnostics;

	[Serializable]
	public class PollStopwatchTimer
	{
		/// <summary>
		/// Stopwatch is not serializable. After deserialization it is null, which is why every
		/// member creates one before use.
		/// </summary>
		[NonSerialized]
		private Stopwatch stopwatch;

		/// <summary>
		/// Elapsed time since call to start
		/// </summary>
		public long ElapsedMilliseconds
		{
			get
			{
				if (stopwatch == null)
					stopwatch = new Stopwatch();

				// The int conversion throws once the elapsed time passes int.MaxValue
				// milliseconds, which is about 24.8 days, even though the property is long.
				return Convert.ToInt32(stopwatch.Elapsed.TotalMilliseconds);
			}
		}

		/// <summary>
		/// Constructor that creates a Stopwatch
		/// </summary>
		public PollStopwatchTimer()
		{
			if (stopwatch == null)
			{
				stopwatch = new Stopwatch();
			}
		}

		/// <summary>
		/// Start the Stopwatch
		/// </summary>
		public void Start()
		{
			if (stopwatch == null)
			{
				stopwatch = new Stopwatch();
			}
			stopwatch.Start();
		}

		/// <summary>
		/// Stop the Stopwatch
		/// </summary>
		public void Stop()
		{
			if (stopwatch == null)
			{
				stopwatch = new Stopwatch();
			}
			stopwatch.Stop();
		}

		/// <summary>
		/// Restart the Stopwatch
		/// </summary>
		public void Restart()
		{
			if (stopwatch == null)
			{
				stopwatch = new Stopwatch();
			}
			stopwatch.Restart();
		}
	}
}

/*
 * Measures a millisecond countdown against the wall clock from a start time taken at construction
 * or at the last Restart. A timeout of -1 means the countdown never ends: nothing reports it
 * elapsed, and the remaining time comes back as -1. Otherwise the remaining time is clamped at
 * zero.
 */
using System;

namespace devDept.Eyeshot
{
	internal sealed class CountdownTimer
	{
		private DateTime startTime;

		private int timeout;

		private bool autoReset;

		public CountdownTimer(int millisecondsTimeout, bool autoReset)
		{
			timeout = millisecondsTimeout;
			startTime = DateTime.Now;
			this.autoReset = autoReset;
		}

		/// <summary>
		/// Equivalent to calling the two-argument constructor with autoReset false.
		/// </summary>
		public CountdownTimer(int millisecondsTimeout)
			: this(millisecondsTimeout, autoReset: false)
		{
		}

		/// <summary>
		/// The cast truncates the fractional milliseconds, so 1.9 ms becomes 1.
		/// </summary>
		public CountdownTimer(TimeSpan timeout)
			: this((int)timeout.TotalMilliseconds, autoReset: false)
		{
		}

		public bool IsElapsed()
		{
			if (timeout != -1)
			{
				// For example, with a 500 ms timeout and 700 ms passed, GetRemaining returns 0 and
				// this is true.
				return GetRemaining() == 0;
			}
			return false;
		}

		public int GetRemaining()
		{
			if (timeout == -1)
			{
				return -1;
			}
			TimeSpan timeSpan = DateTime.Now - startTime;
			// For example, with a 500 ms timeout and 200 ms passed, this gives 300.
			int num = timeout - (int)timeSpan.TotalMilliseconds;
			if (num < 0)
			{
				return 0;
			}
			return num;
		}

		public TimeSpan GetRemainingTime()
		{
			// For the infinite case this gives a TimeSpan of -1 milliseconds.
			return TimeSpan.FromMilliseconds(GetRemaining());
		}

		public void Restart()
		{
			// Only the start moves, so the same timeout counts down again from now.
			startTime = DateTime.Now;
		}
	}
}

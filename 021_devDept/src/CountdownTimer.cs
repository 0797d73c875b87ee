using System;

/// <summary>
/// This is a simple class that can be used to query whether a certain
/// time has elapsed in a relatively performance conscious way.
/// 
/// The timer is started on creation or you can explicitly restart it via the
/// Restart method.
/// </summary>
internal sealed class CountdownTimer {

	#region Private Variable Declarations
	private DateTime StartTime;
	/// <summary>
	/// A value of -1 means no timeout, in which case the timer never expires and the remaining time
	/// is reported as -1.
	/// </summary>
	private int Timeout;
	private bool RestartOnTimeout = false;
	#endregion

	#region Constructors
	/// <summary>
	/// Simple constructor that allows you to specify a timeout.
	/// </summary>
	/// <param name="Timeout">Timeout in milliseconds</param>
	public CountdownTimer(int Timeout, bool RestartOnTimeout) {
		this.Timeout = Timeout;
		// Uses local wall-clock time, so a change to the clock or a daylight-saving shift moves
		// the remaining time.
		this.StartTime = System.DateTime.Now;
		this.RestartOnTimeout = RestartOnTimeout;
	}

	/// <summary>
	/// Simple constructor that allows you to specify a timeout.
	/// </summary>
	/// <param name="Timeout">Timeout in milliseconds</param>
	public CountdownTimer(int Timeout) : this(Timeout, false) {

	}
	/// <summary>
	/// Simple constructor that allows you to specify a timeout.
	/// </summary>
	/// <param name="Timeout">Timeout as a time span</param>
	public CountdownTimer(TimeSpan Timeout)
		: this((int)Timeout.TotalMilliseconds, false) {
	}
	#endregion

	#region Public Methods & Properties

	/// <summary>
	/// Determines whether the Timeout interval has elapsed.
	/// </summary>
	/// <returns></returns>
	public bool HasExpired() {
		if (Timeout == -1)
			return false;

		// Expired means the remaining time has been clamped to zero. RestartOnTimeout is stored
		// but not read here.
		return (this.RemainingMilliseconds() == 0);
	}

	/// <summary>
	/// Returns the number of Milliseconds left in the timer
	/// Returns -1 if no timeout is set.
	/// </summary>
	/// <returns></returns>
	public int RemainingMilliseconds() {
		if (Timeout == -1) return -1;
		TimeSpan TotalTime = System.DateTime.Now - StartTime;

		// Elapsed time is cut to whole milliseconds. With a timeout of 1000 and 1200 ms elapsed,
		// the result is -200, which is clamped to 0.
		int Timeleft = this.Timeout - (int)TotalTime.TotalMilliseconds;
		if (Timeleft < 0) return 0;

		return Timeleft;
	}

	/// <summary>
	/// Returns a timespan object for the time left
	/// </summary>
	public TimeSpan RemainingTime()
	{
		// When no timeout is set, this returns negative one millisecond.
		return TimeSpan.FromMilliseconds(this.RemainingMilliseconds());
	}

	/// <summary>
	/// Restarts the timer by resetting the starting time to now.
	/// </summary>
	public void Restart()
	{
		this.StartTime = System.DateTime.Now;
	}

	#endregion
}

/// <summary>
/// Holds a count, a limit and a long stamp behind plain getters and setters with no checks linking
/// them; the three-argument constructor takes count, stamp, limit in that order.
/// </summary>
internal sealed class TimedCounter {
	private int _count;
	private int _limit;
	private long _stamp;

	public TimedCounter() {
		_count = 0;
		_limit = 0;
		_stamp = 0L;
	}

	public TimedCounter(int count, long stamp, int limit) {
		this._count = count;
		this._limit = limit;
		this._stamp = stamp;
	}

	public int GetCount() {
		return _count;
	}

	public void SetCount(int value) {
		_count = value;
	}

	public int GetLimit() {
		return _limit;
	}

	public void SetLimit(int value) {
		_limit = value;
	}

	public long GetStamp() {
		return _stamp;
	}

	public void SetStamp(long value) {
		_stamp = value;
	}
}

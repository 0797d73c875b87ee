/// <summary>
/// Mutable record of tick timings (start, end, elapsed, peak, total) and summary statistics, with
/// no behavior of its own.
/// </summary>
internal sealed class BoxParams
{
	public long startTicks;

	public long endTicks;

	public long elapsedTicks;

	public long peakTicks;

	public long totalTicks;

	public double meanValue;

	public double minValue;

	public double maxValue;

	public double variance;

	public double deviation;

	public BoxParams()
	{
	}
}

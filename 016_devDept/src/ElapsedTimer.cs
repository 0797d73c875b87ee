/*
 * Uses a stopwatch's elapsed seconds as the step length of a point sequence.
 */
using devDept;
using devDept.Geometry;
using System.Diagnostics;

internal sealed class ElapsedTimer : PointCLSequence
{
	private readonly Stopwatch sw = new Stopwatch();

	public ElapsedTimer(Point3D[] aLocation) : base(aLocation, 1d) { }

	public bool IsRunning() { return sw.IsRunning; }

	protected override double GetStepLength()
	{
		// The stopwatch must be running, so call Restart before stepping, since ResetTimer stops
		// it.
		if (!sw.IsRunning)
			throw new EyeshotException(ResourceStrings.GetString(-586634));

		var elapsed = sw.Elapsed.TotalSeconds;
		// Restarting here means each step measures only the time since the previous step.
		Restart();
		
		return elapsed;
	}

	public void Restart() { sw.Restart(); }
	
	public void ResetTimer() { sw.Reset(); }
}

/*
 * A point path whose step size is the wall-clock seconds elapsed since the previous step.
 * RestartTimer must be called before the first GetStep, and each GetStep restarts the timer so
 * that consecutive steps measure back-to-back intervals.
 */
using devDept.Geometry;

internal sealed class StopwatchTimer : PointPath
{
    private readonly System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();

    public StopwatchTimer(Point3D[] points)
        : base(points, 1.0)
    {
    }

    public bool IsTiming()
    {
        return this.stopwatch.IsRunning;
    }

    protected override double GetStep()
    {
        // Calling GetStep while the stopwatch is stopped, including after ResetTimer, throws.
        if (!this.stopwatch.IsRunning)
        {
            throw new devDept.Eyeshot.EyeshotException(StringTable.plg(-908607156));
        }

        double elapsed = this.stopwatch.Elapsed.TotalSeconds;
        this.RestartTimer();
        return elapsed;
    }

    public void RestartTimer()
    {
        this.stopwatch.Restart();
    }

    public void ResetTimer()
    {
        this.stopwatch.Reset();
    }
}

/*
 * Plain holder for five tick counts: start, stop, elapsed, last, total.
 */
#nullable disable

internal sealed class TickTimes
{
    public long StartTicks;
    public long StopTicks;
    public long ElapsedTicks;
    public long LastTicks;
    public long TotalTicks;

    public TickTimes()
    {
    }
}

/*
 * Base for loaders that report percentage progress to registered listeners and let them ask for
 * cancellation through the public AbortRequested flag.
 */
using System;

internal abstract class LoaderBase
{
    public bool AbortRequested;

    private devDept.WorkUnit.ProgressChangedEventHandler progressChanged;

    protected LoaderBase()
    {
    }

    /// <summary>
    /// Listeners are combined in a compare-and-swap retry loop instead of a lock, so concurrent add
    /// and remove calls do not lose each other's changes. Removal below uses the same loop.
    /// </summary>
    public void AddProgressListener(devDept.WorkUnit.ProgressChangedEventHandler handler)
    {
        devDept.WorkUnit.ProgressChangedEventHandler current = progressChanged;
        devDept.WorkUnit.ProgressChangedEventHandler previous;
        do
        {
            previous = current;
            devDept.WorkUnit.ProgressChangedEventHandler combined = (devDept.WorkUnit.ProgressChangedEventHandler)System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref progressChanged, combined, previous);
        } while ((object)current != (object)previous);
    }

    public void RemoveProgressListener(devDept.WorkUnit.ProgressChangedEventHandler handler)
    {
        devDept.WorkUnit.ProgressChangedEventHandler current = progressChanged;
        devDept.WorkUnit.ProgressChangedEventHandler previous;
        do
        {
            previous = current;
            devDept.WorkUnit.ProgressChangedEventHandler remaining = (devDept.WorkUnit.ProgressChangedEventHandler)System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange(ref progressChanged, remaining, previous);
        } while ((object)current != (object)previous);
    }

    /// <summary>
    /// The percentage is computed in double and truncated, so current 3 of total 8 reports 37. The
    /// result is false once AbortRequested is set, which tells the caller to stop.
    /// </summary>
    public bool ReportProgress(int current, int total)
    {
        progressChanged?.Invoke(this, new devDept.WorkUnit.ProgressChangedEventArgs((int)(100d * current / total), (string)null));
        return !AbortRequested;
    }
}

/*
 * Tracks a license's trial period with a one-shot timer that re-arms itself. Each tick compares
 * elapsed seconds with the allowed trial seconds; once elapsed is greater, it raises the expired
 * handlers and disposes the timer. The wait before each tick is the remaining time capped at one
 * day, so long trials are checked at least daily. Handlers are added and removed through a
 * compare-and-swap retry loop. Domain unload and process exit query the elapsed seconds of a
 * license that is not activated.
 */
using System;
using System.Diagnostics;
using System.Threading;

/// <summary>
/// Watches the trial period of a product license and raises an event
/// when it runs out.
/// </summary>
internal sealed class LicenseDetails : IDisposable
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Timer timer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EventHandler expired;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ProductLicense2 license;

    internal LicenseDetails(ProductLicense2 license)
    {
        this.license = license;
        StartTimer();
        AppDomain.CurrentDomain.DomainUnload += OnDomainUnload;
        // At process exit, the query also requires the trial to be running.
        AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
        {
            if (!this.license.IsActivated() && this.license.IsTrialRunning())
            {
                this.license.GetElapsedSeconds();
            }
        };
    }

    public void AddExpiredHandler(EventHandler handler)
    {
        // Retries until no other thread has replaced the delegate between reading it and swapping
        // in the combined one, so concurrent adds are not lost.
        EventHandler current = expired;
        EventHandler previous;
        do
        {
            previous = current;
            var combined = (EventHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref expired, combined, previous);
        } while (!ReferenceEquals(current, previous));
    }

    public void RemoveExpiredHandler(EventHandler handler)
    {
        // Uses the same retry loop as adding, but with Delegate.Remove.
        EventHandler current = expired;
        EventHandler previous;
        do
        {
            previous = current;
            var remaining = (EventHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref expired, remaining, previous);
        } while (!ReferenceEquals(current, previous));
    }

    private void OnExpired(EventArgs e)
    {
        if (expired != null)
        {
            expired(this, e);
        }
    }

    private void OnDomainUnload(object sender, EventArgs e)
    {
        if (!license.IsActivated())
        {
            license.GetElapsedSeconds();
        }
    }

    public ProductLicense2 GetLicense()
    {
        return license;
    }

    public TimeSpan GetRemainingTime()
    {
        // In SpecificDate mode, the trial seconds are returned as they are, with no elapsed time
        // subtracted.
        if (license.GetTrialMode() == TrialMode.SpecificDate)
        {
            return TimeSpan.FromSeconds(license.GetTrialSeconds());
        }
        // Other modes clamp at zero: a 3600 s trial with 4000 s elapsed gives a zero span rather
        // than a negative one.
        return TimeSpan.FromSeconds(Math.Max(0L, license.GetTrialSeconds() - license.GetElapsedSeconds()));
    }

    public TimeSpan GetExpiryTime()
    {
        return TimeSpan.FromSeconds(license.GetTrialSeconds());
    }

    public TimeSpan GetElapsedTime()
    {
        return TimeSpan.FromSeconds(license.GetElapsedSeconds());
    }

    private void StartTimer()
    {
        timer = new Timer(OnTimerTick, null, GetDueTime(), Timeout.Infinite);
    }

    private void OnTimerTick(object state)
    {
        // The test is strict greater-than. At exactly the limit the remaining time is zero, so the
        // timer is re-armed with no delay and checks again.
        if (license.GetElapsedSeconds() > license.GetTrialSeconds())
        {
            OnExpired(EventArgs.Empty);
            Dispose();
            return;
        }
        timer.Change(GetDueTime(), Timeout.Infinite);
    }

    /// <summary>
    /// Milliseconds until the next check, at most one day.
    /// </summary>
    private int GetDueTime()
    {
        // The one-day cap of 86,400,000 ms keeps the cast within int range.
        return (int)Math.Min(GetRemainingTime().TotalMilliseconds, 86400000.0);
    }

    internal void Stop()
    {
        Dispose();
    }

    /// <summary>
    /// Swapping the license does not restart the timer; the next tick reads the new license.
    /// </summary>
    internal void SetLicense(ProductLicense2 license)
    {
        this.license = license;
    }

    public ActivationLicense CreateBinding(object instance, Type type, ActivationState2 state)
    {
        return LicenseCache.RequestComponentLicense(license, StringLookup.GetString(1159785591), instance, type, state, null);
    }

    public void Dispose()
    {
        // Does nothing unless CallerGuard allows the calling assembly, so Stop and the expiry tick
        // are subject to the same check.
        if (CallerGuard.IsCallingAssemblyAllowed())
        {
            if (timer != null)
            {
                timer.Dispose();
            }
            timer = null;
        }
    }
}

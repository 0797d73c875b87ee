using System;

/// <summary>
/// Outcome of a request to a licence server: whether it succeeded, the exception it failed with,
/// the licence the server sent back, whether the licence is to be activated again, and whether
/// the request was not sent at all because the session works offline.
/// </summary>
internal sealed class FeatureResult
{
    private readonly bool success;
    private readonly Exception exception;
    private readonly ActivationLicense license;
    private readonly bool retry;
    private bool offline;

    public FeatureResult(bool success, Exception exception, ActivationLicense license, bool retry)
    {
        this.success = success;
        this.exception = exception;
        this.license = license;
        this.retry = retry;
    }

    public bool IsSuccess()
    {
        return success;
    }

    public Exception GetException()
    {
        return exception;
    }

    public ActivationLicense GetLicense()
    {
        return license;
    }

    public bool ShouldRetry()
    {
        return retry;
    }

    public bool IsOffline()
    {
        return offline;
    }

    public void SetOffline(bool value)
    {
        offline = value;
    }
}

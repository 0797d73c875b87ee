using System;
using System.Security.Principal;

/// <summary>
/// Undoes a Windows impersonation on Dispose, if one was set.
/// </summary>
internal sealed class ImpersonationScope : IDisposable
{
    public WindowsImpersonationContext Impersonation;

    public bool retained;

    public ImpersonationScope()
    {
    }

    public void Dispose()
    {
        if (this.Impersonation != null)
        {
            this.Impersonation.Undo();
        }
        GC.SuppressFinalize(this);
    }

    public bool IsActive()
    {
        // Also true when retained is set with no impersonation context.
        return this.Impersonation != null || this.retained;
    }

    /// <summary>
    /// Elevation takes the administrator prompt, which this library has no form for: the scope
    /// stays as it is and reports whether an impersonation is already in force.
    /// </summary>
    public bool TryElevate()
    {
        return IsActive();
    }
}

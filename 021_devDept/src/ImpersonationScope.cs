/*
 * Holds a Windows impersonation context so that disposing the scope undoes the impersonation.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;

internal sealed class ImpersonationScope : IDisposable
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public WindowsImpersonationContext impersonation;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public bool impersonated;

	public void Dispose()
	{
		if (impersonation != null)
		{
			impersonation.Undo();
		}
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Returns true whenever a context is held; otherwise the separate impersonated flag decides.
	/// </summary>
	public bool IsImpersonating()
	{
		if (impersonation == null)
		{
			return impersonated;
		}
		return true;
	}
}

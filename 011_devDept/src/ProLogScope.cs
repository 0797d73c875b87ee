/*
 * When the license edition is Pro, creating the scope pushes a marker onto the logger's stack and
 * Dispose pops one. A using block therefore brackets a region of logging.
 */
using System;
using System.Diagnostics;
using devDept;
using devDept.Diagnostic;

internal sealed class ProLogScope : IDisposable
{
	[System.Diagnostics.DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private readonly bool isPro = LicenseManager.ProductEdition == devDept.Eyeshot.licenseType.Pro;

	internal ProLogScope()
	{
		if (isPro)
		{
			Logger.Instance.stack.Push(item: true);
		}
	}

	public void Dispose()
	{
		if (isPro)
		{
			Logger.Instance.stack.TryPop(out var _);
		}
	}
}

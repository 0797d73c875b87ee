/*
 * Pushes onto the shared Logger stack when created and pops when disposed, only under the Pro
 * edition, so a using block brackets it.
 */
using System;

internal sealed class LoggerScope : IDisposable
{
	private readonly bool enabled;

	internal LoggerScope()
	{
		enabled = devDept.LicenseManager.ProductEdition == devDept.Eyeshot.licenseType.Pro;

		if (enabled)
			devDept.Diagnostic.Logger.Instance.stack.Push(true);
	}

	public void Dispose()
	{
		if (enabled)
		{
			bool popped;
			devDept.Diagnostic.Logger.Instance.stack.TryPop(out popped);
		}
	}
}

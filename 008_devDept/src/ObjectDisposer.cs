/*
 * Disposes the referenced object if it implements IDisposable, ignoring any exception Dispose
 * throws, then sets the caller's variable to null; a null reference returns at once.
 */
using System;

internal static class ObjectDisposer
{
	public static void DisposeAndClear<TypeName>(ref TypeName target) where TypeName : class
	{
		if ((object)target == null)
		{
			return;
		}
		IDisposable disposable = (object)target as IDisposable;
		if (disposable != null)
		{
			try
			{
				disposable.Dispose();
			}
			catch
			{
			}
		}
		target = default(TypeName);
	}
}

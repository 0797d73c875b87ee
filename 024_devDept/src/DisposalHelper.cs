/*
 * Disposes the referenced object if it is IDisposable and silently ignores any exception from
 * Dispose. It then sets the caller's variable to null; a null input returns at once.
 */
using System;

internal static class DisposalHelper
{
    public static void DisposeAndClear<TypeName>(ref TypeName value) where TypeName : class
    {
        if (value == null)
        {
            return;
        }

        var flag = value as IDisposable;
        if (flag != null)
        {
            try
            {
                flag.Dispose();
            }
            catch
            {
            }
        }

        value = null;
    }
}

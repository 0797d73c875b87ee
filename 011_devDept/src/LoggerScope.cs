/*
 * Pushes a marker onto the diagnostic logger's stack when created and pops it on Dispose, both
 * only in the Pro edition, so each push is paired with one pop.
 */
using System;

internal sealed class LoggerScope : IDisposable
{
    #region Props
    private readonly bool p_ena;
    #endregion

    #region Ctor

    internal LoggerScope()
    {
        p_ena = (devDept.LicenseManager.ProductEdition == devDept.Eyeshot.licenseType.Pro);
        if (p_ena) { devDept.Diagnostic.Logger.Instance.stack.Push(true); }
    }
    //------------

    public void Dispose()
    {
        if (p_ena) { devDept.Diagnostic.Logger.Instance.stack.TryPop(out bool o); }

        return;
    }
    #endregion
}

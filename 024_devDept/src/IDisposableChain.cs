using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
/// <summary>
/// Exposes the wrapped disposable through GetInner and SetInner alongside its own Dispose.
/// </summary>
internal interface IDisposableChain : System.IDisposable
{
    System.IDisposable GetInner();

    void SetInner(System.IDisposable inner);
}

using System;

/// <summary>
/// Marks a block of registry, file or storage access with a using statement. Its callers use only
/// its construction and disposal; it holds no state.
/// </summary>
internal sealed class ScopeGuard : IDisposable
{
    public void Dispose()
    {
    }
}

using System;

/// <summary>
/// The scope the licence runtime opens around its registry, isolated-storage and native steps
/// (using (new ScopeGuard()) { ... }). No file says what it holds while open; it holds nothing and
/// its Dispose has nothing to undo.
/// </summary>
internal sealed class ScopeGuard : IDisposable
{
    public ScopeGuard()
    {
    }

    public void Dispose()
    {
    }
}

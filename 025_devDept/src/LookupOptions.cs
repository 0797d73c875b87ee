using System;

/// <summary>
/// State flags of the string lookup.
/// </summary>
[Flags]
internal enum LookupOptions
{
    Enabled = 1
}

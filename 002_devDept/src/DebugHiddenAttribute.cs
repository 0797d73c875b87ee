using System;

/// <summary>
/// Marks a member or parameter to be kept out of debugger views. It has no members; code that
/// cares checks for its presence.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
internal sealed class DebugHiddenAttribute : Attribute
{
}

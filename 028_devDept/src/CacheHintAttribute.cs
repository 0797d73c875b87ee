using System;

/// <summary>
/// Marks a result or parameter as a candidate for caching.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal sealed class CacheHintAttribute : Attribute
{
}

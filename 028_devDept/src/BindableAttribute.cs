using System;

/// <summary>
/// Marks a parameter, property or field whose value must be bound (never null).
/// </summary>
[AttributeUsage(AttributeTargets.All)]
internal sealed class BindableAttribute : Attribute
{
}

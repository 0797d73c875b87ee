/*
 * A marker attribute for methods and properties that carries no data.
 */
using System;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
internal sealed class DiagnosticHintAttribute : Attribute
{
}

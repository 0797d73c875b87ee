/*
 * Marker attribute for methods and parameters; it has no members.
 */
using System;

[System.AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class SkipValidationAttribute : Attribute {
}

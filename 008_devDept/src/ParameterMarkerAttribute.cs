/*
 * Declares an empty marker attribute that may be applied only to parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterMarkerAttribute : Attribute
{
}

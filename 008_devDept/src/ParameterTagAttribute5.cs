/*
 * Marker attribute for method parameters, allowed once per parameter and carrying no data.
 */
using System;

#nullable disable
[AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false)]
internal sealed class ParameterTagAttribute5 : Attribute
{
}

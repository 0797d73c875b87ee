/*
 * Marker attribute with no members, allowed only on methods and parameters.
 */
using System;



[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
internal sealed class ParameterTagAttribute : Attribute
{
}

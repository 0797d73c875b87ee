/*
 * A marker attribute with no members that may be applied only to parameters.
 */
using System;

[AttributeUsage(AttributeTargets.Parameter)]
internal sealed class ParameterMarkerAttribute2 : Attribute { }

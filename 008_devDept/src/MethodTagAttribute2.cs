/*
 * Declares a marker attribute with no members that may be applied only to methods.
 */
using System;
using System.Diagnostics.CodeAnalysis;

[AttributeUsage(AttributeTargets.Method)]
internal sealed class MethodTagAttribute2 : Attribute
{

}

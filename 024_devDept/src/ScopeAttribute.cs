/*
 * A marker attribute with no data, usable on classes and methods.
 */
using System;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
internal sealed class ScopeAttribute : Attribute
{
	public ScopeAttribute()
	{
	}
}

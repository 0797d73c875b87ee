/*
 * Declares a parameterless marker attribute that can be applied only to methods.
 */
using System;

[AttributeUsage(AttributeTargets.Method)]
sealed class MethodTagAttribute5 : Attribute
{
	public MethodTagAttribute5()
	{
	}
}

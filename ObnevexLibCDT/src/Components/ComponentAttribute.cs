/*
 * Tags a component class with a function ID. A class may carry several of them, and subclasses
 * don't inherit them.
 */
using System;

namespace Obnevex.LibCDT.Components;

[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
public class ComponentAttribute : Attribute
{
	public string FunctionID { get; set; }

	public ComponentAttribute(string functionId)
	{
		FunctionID = functionId;
	}
}

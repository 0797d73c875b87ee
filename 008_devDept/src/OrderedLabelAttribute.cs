/*
 * Attribute for methods and parameters that may be applied several times to one target, carrying a
 * label, an order number and a category set through named properties.
 */
using System;
using System.Diagnostics;

[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
internal sealed class OrderedLabelAttribute : Attribute
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string label;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int order;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string category;

	public OrderedLabelAttribute()
	{
	}

	[DisplayAttribute]
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public string Label
	{
		get
		{
			return this.label;
		}
		set
		{
			this.label = value;
		}
	}

	/// <summary>
	/// Order defaults to 0, and all three setters accept any value without checks; label and
	/// category default to null.
	/// </summary>
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	public int Order
	{
		get
		{
			return this.order;
		}
		set
		{
			this.order = value;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	[DisplayAttribute]
	public string Category
	{
		get
		{
			return this.category;
		}
		set
		{
			this.category = value;
		}
	}
}

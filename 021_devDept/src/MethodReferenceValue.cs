/*
 * Holds a MethodBase for a StackValue that passes 11 to its base constructor. CopyFrom and Clone
 * both share the same MethodBase reference and also carry over the value read by bvi() through
 * bvj().
 */
using System;
using System.Reflection;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class MethodReferenceValue : StackValue
{
	public MethodReferenceValue() : base(11)
	{
	}

	public MethodBase GetMethod()
	{
		return this.method;
	}

	public void SetMethod(MethodBase value)
	{
		this.method = value;
	}

	/// <summary>
	/// A null method makes this throw NullReferenceException.
	/// </summary>
	public IntPtr GetMethodPointer()
	{
		return this.GetMethod().MethodHandle.GetFunctionPointer();
	}

	[SpecialName]
	public override object GetValue()
	{
		return this.GetMethod();
	}

	[SpecialName]
	public override void SetValue(object value)
	{
		this.SetMethod((MethodBase)value);
	}

	public override StackValue CopyFrom(StackValue source)
	{
		// This runs before the check below, so a rejected source has already changed this state
		// when the exception is thrown.
		base.bvj(source.bvi());
		// Only sources whose bvh() returns 11 are accepted; any other value throws.
		if (source.bvh() == 11)
		{
			this.SetMethod(((MethodReferenceValue)source).GetMethod());
		}
		else
		{
			throw new ArgumentOutOfRangeException();
		}
		return this;
	}

	public override StackValue Clone()
	{
		MethodReferenceValue copy = new MethodReferenceValue();
		copy.SetMethod(this.method);
		copy.bvj(this.bvi());
		return copy;
	}

	private MethodBase method;
}

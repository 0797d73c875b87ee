/*
 * Holds a flag and two BigNumber values fixed at construction and returns them through getters.
 * The constructor rejects a null for either value with ArgumentNullException before any field is
 * set.
 */
using System;

internal sealed class SessionBinding
{
	private readonly bool isOpen;

	private readonly BigNumber primaryHandle;

	private readonly BigNumber secondaryHandle;

	public SessionBinding(bool a, BigNumber b, BigNumber c)
	{
		bool flag = b == null;
		if (flag)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984721663));
		}
		bool flag2 = c == null;
		if (flag2)
		{
			throw new ArgumentNullException(ResourceStrings.GetString(984721645));
		}
		// The fields are readonly, so this constructor is the only place the state is set.
		this.isOpen = a;
		this.primaryHandle = b;
		this.secondaryHandle = c;
	}

	public bool IsOpen()
	{
		return this.isOpen;
	}

	public BigNumber GetPrimaryHandle()
	{
		return this.primaryHandle;
	}

	public BigNumber GetSecondaryHandle()
	{
		return this.secondaryHandle;
	}
}

/*
 * Holds a ulong for a StackValue that passes 23 to its base constructor. SetValue converts a boxed
 * number into this value. CopyFrom reads another StackValue's payload through the getter of its
 * concrete class, chosen by the code that bvh() returns.
 */
using System;
using System.IO.IsolatedStorage;
using System.Runtime.CompilerServices;
using System.Windows;

internal sealed class UInt64Value : StackValue
{
	public UInt64Value() : base(23)
	{
	}

	public ulong GetUInt64()
	{
		return this.value;
	}

	public void SetUInt64(ulong newValue)
	{
		this.value = newValue;
	}

	[SpecialName]
	public override object GetValue()
	{
		return this.GetUInt64();
	}

	[SpecialName]
	public override void SetValue(object boxed)
	{
		// short, int and long are cast in an unchecked context, so negative values wrap. For
		// example, an int of −1 becomes 18446744073709551615.
		if (boxed is short)
		{
			this.SetUInt64((ulong)((short)boxed));
		}
		else
		{
			if (boxed is int)
			{
				this.SetUInt64((ulong)((int)boxed));
				return;
			}
			if (boxed is long)
			{
				this.SetUInt64((ulong)((long)boxed));
				return;
			}
			// float and double are truncated toward zero by the cast.
			if (boxed is float)
			{
				this.SetUInt64((ulong)((float)boxed));
				return;
			}
			if (boxed is double)
			{
				this.SetUInt64((ulong)((double)boxed));
			}
			else
			{
				// Any other type goes to Convert.ToUInt64, which throws for negative values and
				// for types it cannot convert.
				this.SetUInt64(Convert.ToUInt64(boxed));
			}
		}
	}

	public override StackValue Clone()
	{
		UInt64Value copy = new UInt64Value();
		copy.SetUInt64(this.value);
		copy.bvj(this.bvi());
		return copy;
	}

	public override StackValue CopyFrom(StackValue source)
	{
		// This runs before the switch, so an unsupported source has already changed this state
		// when the exception is thrown.
		this.bvj(source.bvi());
		switch (source.bvh())
		{
		case 0:
			// A true Boolean gives 1 and a false one gives 0.
			this.SetUInt64(Convert.ToByte((((BooleanValue)source).bzg()) ? 1 : 0));
			return this;
		case 1:
			this.SetUInt64((ulong)((SByteValue)source).GetValue());
			return this;
		case 3:
			this.SetUInt64(((StringValue2)source).coo());
			return this;
		case 8:
			this.SetUInt64((ulong)((uint)((UnsignedIntVariant)source).GetValue()));
			return this;
		case 10:
			this.SetUInt64((ulong)((long)((Int64Value)source).bxp()));
			return this;
		case 12:
			this.SetUInt64((ulong)((long)((IntPtrValue)source).ccq()));
			return this;
		case 13:
			this.SetUInt64((ulong)((BranchTarget)source).cox());
			return this;
		case 16:
			this.SetUInt64(Convert.ToUInt64(((ObjectValue)source).cok()));
			return this;
		case 17:
			this.SetUInt64((ulong)((ShortValue)source).GetShort());
			return this;
		case 18:
			this.SetUInt64((ulong)((byte)((ByteValue)source).bje()));
			return this;
		case 19:
			// The enum value is boxed and converted by Convert.ToUInt64.
			this.SetUInt64(Convert.ToUInt64((object)((EnumOperand)source).GetEnumValue()));
			return this;
		case 21:
			this.SetUInt64((ulong)((Int32Value)source).bzd());
			return this;
		case 22:
			this.SetUInt64((ulong)((DoubleValue)source).bxs());
			return this;
		case 23:
			this.SetUInt64(((UInt64Value)source).GetUInt64());
			return this;
		case 25:
			this.SetUInt64((ulong)((NativeIntValue)source).GetPointer());
			return this;
		}
		// Codes without a case, such as 5, 6, 9 or 14, end up here.
		throw new ArgumentOutOfRangeException();
	}

	private ulong value;
}

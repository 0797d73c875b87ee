/*
 * Converts the value taken from the context by awit to an unsigned 32-bit number, chosen by its
 * dwu kind code, and passes awnp a gl holding the same 32 bits.
 */
using System;

internal sealed partial class dje_q6BHBDJBQ4V52KY75SJZT5XVB7AEL5JW9WAAT2HQBW8S6BK92UG8Q_ejd
{
	private static void ConvertToUInt32(dje_q6BHBDJBQ4V52KY75SJZT5XVB7AEL5JW9WAAT2HQBW8S6BK92UG8Q_ejd context, bm operand)
	{
		bm value = context.awit();
		switch (value.dwu())
		{
		case 0:
		{
			uint num;
			// In a 32-bit process the pointer is narrowed unchecked, so -1 becomes 4294967295; in
			// a 64-bit process the checked cast throws OverflowException instead.
			if (IntPtr.Size == 4)
			{
				IntPtr intPtr = ((gp)(object)value).fby();
				num = (uint)(int)intPtr;
			}
			else
			{
				IntPtr intPtr = ((gp)(object)value).fby();
				num = checked((uint)intPtr.ToInt64());
			}
			uint pointerResult = num;
			context.awnp(new gl((int)pointerResult));
			return;
		}
		case 1:
		{
			uint int32Result = (uint)((gl)(object)value).fbo();
			context.awnp(new gl((int)int32Result));
			return;
		}
		case 8:
		{
			uint int64Result = checked((uint)((j)(object)value).dow());
			context.awnp(new gl((int)int64Result));
			return;
		}
		case 13:
		{
			uint unsignedResult = checked((uint)((ao)(object)value).drs());
			context.awnp(new gl((int)unsignedResult));
			return;
		}
		case 19:
		{
			uint convertedResult = checked((uint)Convert.ToUInt64(((de)(object)value).ecz()));
			context.awnp(new gl((int)convertedResult));
			return;
		}
		}
		// Any kind code other than 0, 1, 8, 13 or 19 ends here.
		throw new InvalidOperationException();
	}

	private void SetCachedValue(uint value)
	{
		awce = value;
	}
}

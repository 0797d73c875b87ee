/*
 * Extension methods that wrap a raw double or int as a UnitsNet Length in millimeters, as the
 * parsers do for sizes and spacing.
 */
using UnitsNet;

namespace Obnevex.LibCDT;

public static class UnitExtensions
{
	public static Length ToMillimeters(this double input)
	{
		return Length.FromMillimeters(input);
	}

	public static Length ToMillimeters(this int input)
	{
		return Length.FromMillimeters(input);
	}

}

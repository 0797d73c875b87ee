using System.Runtime.CompilerServices;

namespace devDept.Geometry
{
	public static class FlagsHelper
	{
		/// <summary>Determines whether the specified value contains a specified flag.</summary>
		/// <param name="flags">The flags.</param>
		/// <param name="flag">The flag.</param>
		/// <returns>
		///   <see langword="true" /> if the specified value is set; otherwise, <see langword="false" />.</returns>
		/// <typeparam name="T">the <see langword="enum" /> type of the value</typeparam>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool IsSet<T>(this T flags, T flag) where T : struct
		{
			// Boxing and unboxing to int works only for enums whose underlying type is int. Any
			// other type throws InvalidCastException at run time.
			int optionsValue = (int)(object)flags;
			int flagValue = (int)(object)flag;

			// If flag is zero, the result is always false. If flag has several bits, the result is
			// true when any one of them is set.
			return (optionsValue & flagValue) != 0;
		}

		/// <summary>
		/// Sets the specified flag.
		/// </summary>
		/// <param name="flags">The value.</param>
		/// <param name="flag">The flag.</param>
		/// <typeparam name="T">the <see langword="enum" /> type of the value</typeparam>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Set<T>(ref T flags, T flag) where T : struct
		{
			int optionsValue = (int)(object)flags;
			int flagValue = (int)(object)flag;

			flags = (T)(object)(optionsValue | flagValue);
		}

		/// <summary>Clears the specified flag.</summary>
		/// <param name="flags">The value.</param>
		/// <param name="flag">The flag.</param>
		/// <typeparam name="T">the <see langword="enum" /> type of the value</typeparam>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void Unset<T>(ref T flags, T flag) where T : struct
		{
			int optionsValue = (int)(object)flags;
			int flagValue = (int)(object)flag;

			// Clearing a flag that is not set leaves the value unchanged.
			flags = (T)(object)(optionsValue & ~flagValue);
		}

		/// <summary>Sets or clears the specified flag depending on the parameter.</summary>
		/// <param name="flags">The value.</param>
		/// <param name="flag">The flag.</param>
		/// <param name="set">Whether the flag should be added or removed.</param>
		/// <typeparam name="T">the <see langword="enum" /> type of the value</typeparam>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void SetUnset<T>(ref T flags, T flag, bool set) where T : struct
		{
			int optionsValue = (int)(object)flags;
			int flagValue = (int)(object)flag;

			if (set)
				flags = (T)(object)(optionsValue | flagValue);
			else
				flags = (T)(object)(optionsValue & ~flagValue);
		}

		/// <summary>Toggles the specified flag.</summary>
		/// <param name="flags">The value.</param>
		/// <param name="flag">The flag.</param>
		/// <typeparam name="T">the <see langword="enum" /> type of the value</typeparam>
		public static void Invert<T>(ref T flags, T flag) where T : struct
		{
			int optionsValue = (int)(object)flags;
			int flagValue = (int)(object)flag;

			// Toggling depends on whether any bit of flag is set. For a flag with several bits and
			// only some of them set, all its bits are cleared rather than each one flipped.
			flags = (T)(object)((optionsValue & flagValue) != 0 ? optionsValue & ~flagValue : optionsValue | flagValue);
		}
	}
}

using System;
using System.Collections.Concurrent;

namespace devDept
{
	/// <summary>
	/// Display names for enum values: a name set with <see cref="SetDisplayName"/> is returned by
	/// <see cref="GetDisplayName"/>; other values show their own name.
	/// </summary>
	public static class EnumExtender
	{
		private static readonly ConcurrentDictionary<Enum, string> displayNames = new ConcurrentDictionary<Enum, string>();

		public static void SetDisplayName(Enum value, string displayName)
		{
			displayNames[value] = displayName;
		}

		public static string GetDisplayName(Enum value)
		{
			return displayNames.TryGetValue(value, out string displayName) ? displayName : value.ToString();
		}
	}
}

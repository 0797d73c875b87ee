using System;
using System.Globalization;
using System.Resources;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Looks up the control's user interface texts by name in the resources embedded in the
	/// assembly. Without those resources there is no text, and every lookup gives null.
	/// </summary>
	internal static class Localization
	{
		private static readonly string BaseName = typeof(Localization).FullName;

		private static readonly ResourceManager Resources =
			Array.IndexOf(typeof(Localization).Assembly.GetManifestResourceNames(), BaseName + ".resources") >= 0
				? new ResourceManager(BaseName, typeof(Localization).Assembly)
				: null;

		/// <summary>
		/// The culture the texts are read for: the current user interface culture.
		/// </summary>
		internal static CultureInfo UsedCulture => CultureInfo.CurrentUICulture;

		internal static string GetString(string name, CultureInfo culture)
		{
			return Resources?.GetString(name, culture);
		}
	}
}

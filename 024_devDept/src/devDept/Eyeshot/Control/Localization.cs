using System.Globalization;
using System.Resources;

namespace devDept.Eyeshot.Control
{
	/// <summary>
	/// Looks up the control's user interface texts by name in the assembly's resources.
	/// </summary>
	internal static class Localization
	{
		private static readonly ResourceManager Resources = new ResourceManager(typeof(Localization).FullName, typeof(Localization).Assembly);

		/// <summary>
		/// The culture the texts are read for: the current user interface culture.
		/// </summary>
		internal static CultureInfo UsedCulture => CultureInfo.CurrentUICulture;

		internal static string GetString(string name, CultureInfo culture)
		{
			return Resources.GetString(name, culture);
		}
	}
}

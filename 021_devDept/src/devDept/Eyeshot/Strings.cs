using System.Globalization;
using System.Resources;

namespace devDept.Eyeshot
{
	/// <summary>
	/// The messages the readers write to their log, read by name from the library's "Strings"
	/// resource. That resource is not embedded in this build, so reading a message throws
	/// <see cref="MissingManifestResourceException"/>.
	/// </summary>
	internal static class Strings
	{
		private static ResourceManager resourceManager;

		internal static ResourceManager ResourceManager
		{
			get
			{
				if (resourceManager == null)
					resourceManager = new ResourceManager("devDept.Eyeshot.Strings", typeof(Strings).Assembly);
				return resourceManager;
			}
		}

		internal static CultureInfo Culture { get; set; }

		internal static string FileSizeMismatch => ResourceManager.GetString(nameof(FileSizeMismatch), Culture);

		internal static string NotAValidMainChunk => ResourceManager.GetString(nameof(NotAValidMainChunk), Culture);

		internal static string LocalCoordinateSystemNotSupported => ResourceManager.GetString(nameof(LocalCoordinateSystemNotSupported), Culture);
	}
}

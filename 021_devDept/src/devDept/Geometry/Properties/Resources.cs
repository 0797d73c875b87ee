namespace devDept.Geometry.Properties
{
	/// <summary>
	/// Messages of the geometry helpers' argument checks.
	/// </summary>
	internal static class Resources
	{
		internal static string Triangulate_ContourDataCannotBeNull
		{
			get { return "The contour data cannot be null."; }
		}

		internal static string Triangulate_ContourDataTooSmall
		{
			get { return "The contour data is too small: a closed loop needs at least three points and the closing one."; }
		}
	}

	/// <summary>
	/// Settings of the geometry helpers (the messages of their checks).
	/// </summary>
	internal sealed class Settings
	{
		internal static Settings Default { get; } = new Settings();

		internal string Mesh_natureNotSupported
		{
			get { return "This mesh nature is not supported."; }
		}
	}
}

namespace devDept.Geometry
{
	/// <summary>
	/// Messages of the geometry constructions.
	/// </summary>
	internal static class geometry
	{
		internal static string circles_not_on_same_plane
		{
			get { return "Circles are not in the same plane."; }
		}
	}
}

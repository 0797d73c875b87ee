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
}

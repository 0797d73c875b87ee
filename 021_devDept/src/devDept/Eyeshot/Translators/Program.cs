namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Set-up the IFC reader runs before it reads a file.
	/// </summary>
	internal static class Program
	{
		static bool spatialReferenceSystemsReady;

		/// <summary>
		/// Readies the spatial reference systems once per process: the reader takes each file's own
		/// placements and map conversion from the file, so there is nothing held here beyond the flag.
		/// </summary>
		internal static void initializeSpatialReferenceSystems()
		{
			if (spatialReferenceSystemsReady)
				return;
			spatialReferenceSystemsReady = true;
		}
	}
}

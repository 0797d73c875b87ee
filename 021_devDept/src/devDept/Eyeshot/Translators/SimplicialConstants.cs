namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Keys and separators the IFC reader uses in the names it makes: the name key of an object's
	/// identification, the separator between a material layer's index and its material name, and the one
	/// between a layer name and the number that tells repeated names apart.
	/// </summary>
	internal static class SimplicialConstants
	{
		internal const string Name = "Name";
		internal const string DirectorySplit = "/";
		internal const string TableSplit = "_";
	}
}

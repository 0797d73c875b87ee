namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// Keywords and messages of the OBJ reader.
	/// </summary>
	internal static class Const
	{
		/// <summary>The statement naming the material library of an OBJ file.</summary>
		internal const string MTLLIBEXTERN = "mtllib";

		// Texture statements of a material file that some writers put before the library's
		// file name; the reader drops them from the name.
		internal const string MTLLIBTEXTURE = "map_Kd ";
		internal const string MTLLIBTEXTUREIMAGE = "map_Ka ";
		internal const string MTLLIBTEXTUREPROPERTY = "map_Ks ";
		internal const string MTLLIBTEXTUREOPTION = "map_d ";
		internal const string MTLLIBTEXTUREPROPERTYOPTION = "map_bump ";

		/// <summary>The message of a file whose content does not follow the OBJ format.</summary>
		internal const string INVALIDFILE = "Invalid OBJ file.";
	}
}

namespace devDept.Geometry
{
	public partial class Utility
	{
		/// <summary>
		/// A line type name no line type of the collection has: baseName itself when it is free and
		/// useBaseName is true, otherwise baseName followed by the first free number.
		/// </summary>
		public static string GetUnusedLineTypeName(string baseName, devDept.Eyeshot.LineTypeKeyedCollection lineTypes, bool useBaseName)
		{
			if (useBaseName && !lineTypes.Contains(baseName))
				return baseName;
			for (int i = 1; ; i++)
			{
				string name = baseName + i;
				if (!lineTypes.Contains(name))
					return name;
			}
		}
	}
}

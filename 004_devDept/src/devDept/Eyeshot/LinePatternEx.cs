using System;

namespace devDept.Eyeshot
{
	/// <summary>
	/// A line type the DWG/DXF reader makes, with the name of the external reference it came from.
	/// </summary>
	[Serializable]
	public class LinePatternEx : LinePattern, IReadWriteDataEx
	{
		public LinePatternEx(string name, float[] pattern, string xrefName, string description) : base(name, pattern, description)
		{
			XRefName = xrefName;
		}

		/// <summary>Name of the external reference the line type came from; empty for the drawing's own.</summary>
		public string XRefName { get; private set; }

		public void SetXrefName(string name)
		{
			XRefName = name;
		}

		public override object Clone()
		{
			LinePatternEx copy = (LinePatternEx)MemberwiseClone();
			copy.Pattern = Pattern == null ? null : (float[])Pattern.Clone();
			return copy;
		}
	}
}

/*
 * Text style that also carries the name of an external reference and keeps it through copying,
 * cloning, binary serialization and surrogate conversion. The copy constructor, Clone and
 * GetObjectData pass XRefName on after the base style's data.
 */
using System;
using System.Runtime.Serialization;
using devDept.Serialization;

namespace devDept.Eyeshot
{
	[Serializable]
	[Obsolete("Deprecated in favor of TextStyle.")]
	internal sealed class TextStyleEx : TextStyle, IReadWriteDataEx
	{
		public TextStyleEx(string fontFamily, string fileName, fontStyle style, double scale = 1, string xrefName = null) : base(fontFamily, fileName, style, scale)
		{
			XRefName = xrefName;
		}

		public TextStyleEx(TextStyleEx another) : base(another)
		{
			XRefName = another.XRefName;
		}

		/// <summary>Name of the external reference the style came from; empty for the drawing's own.</summary>
		public string XRefName { get; private set; }

		public void SetXrefName(string name)
		{
			XRefName = name;
		}

		#region Serialization
		protected TextStyleEx(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Reads the value under the same key GetObjectData writes; if the names ever differ,
			// GetString throws because the entry is not found.
			XRefName = info.GetString(nameof(XRefName));
		}

		public override object Clone()
		{
			return new TextStyleEx(this);
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
			info.AddValue(nameof(XRefName), XRefName);
		}

		public override TextStyleSurrogate ConvertToSurrogate()
		{
			return new TextStyleExSurrogate(this);
		}

		#endregion // Serialization
	}
}

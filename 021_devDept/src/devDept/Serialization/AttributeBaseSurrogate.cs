using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Shared part of the surrogates of attributes and attribute references: the text's plane (whose
	/// origin is the insertion point), string and height.
	/// </summary>
	public abstract class AttributeBaseSurrogate : EntitySurrogate
	{
		public Plane Plane;
		public string TextString;
		public double Height;

		protected AttributeBaseSurrogate(Text text)
			: base(text)
		{
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Text text = (Text)entity;
			Plane = text.Plane;
			TextString = text.TextString;
			Height = text.Height;
			base.CopyDataFromObject(entity);
		}
	}
}

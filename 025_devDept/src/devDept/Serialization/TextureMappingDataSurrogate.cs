using devDept.Eyeshot;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="TextureMappingData"/>: mapping mode, scales, mapped region and transformation.
	/// </summary>
	public class TextureMappingDataSurrogate : Surrogate<TextureMappingData>
	{
		public TextureMappingDataSurrogate(TextureMappingData mapping) : base(mapping)
		{
		}

		public Eyeshot.textureMappingType MappingMode { get; set; }

		public double ScaleX { get; set; }

		public double ScaleY { get; set; }

		public Point3D Min { get; set; }

		public Point3D Max { get; set; }

		public Transformation Transformation { get; set; }

		protected override TextureMappingData ConvertToObject()
		{
			return new TextureMappingData(MappingMode, ScaleX, ScaleY, Min, Max, Transformation);
		}

		protected override void CopyDataToObject(TextureMappingData mapping)
		{
			mapping.MappingMode = MappingMode;
			mapping.ScaleX = ScaleX;
			mapping.ScaleY = ScaleY;
			mapping.Min = Min;
			mapping.Max = Max;
			mapping.Transformation = Transformation;
		}

		protected override void CopyDataFromObject(TextureMappingData mapping)
		{
			MappingMode = mapping.MappingMode;
			ScaleX = mapping.ScaleX;
			ScaleY = mapping.ScaleY;
			Min = mapping.Min;
			Max = mapping.Max;
			Transformation = mapping.Transformation;
		}
	}
}

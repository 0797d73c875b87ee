/*
 * Holds how a texture is mapped: a mode, X and Y scale factors, a min/max point pair and an
 * optional transformation. The shorter constructor passes a null transformation. The copy
 * constructor, which Clone uses, clones both points and any transformation, so changing a copy's
 * points leaves the source untouched.
 */
using System;
using devDept.Geometry;
using devDept.Serialization;

namespace  devDept.Eyeshot
{
	[Serializable]
	public class TextureMappingData : ICloneable
	{
		public TextureMappingData(textureMappingType mappingMode, double scaleX, double scaleY, Point3D min, Point3D max) : this(mappingMode, scaleX, scaleY, min, max, null) { }

		public TextureMappingData(textureMappingType mappingMode, double scaleX, double scaleY, Point3D min, Point3D max,
			Transformation transformation)
		{
			Max = max;
			Min = min;
			MappingMode = mappingMode;
			ScaleX = scaleX;
			ScaleY = scaleY;
			Transformation = transformation;
		}

		/// <summary>
		/// another.Min and another.Max must be non-null because they are cloned without a check; a
		/// null Transformation simply stays null.
		/// </summary>
		public TextureMappingData(TextureMappingData another)
		{
			ScaleX = another.ScaleX;
			ScaleY = another.ScaleY;
			Min = (Point3D)another.Min.Clone();
			Max = (Point3D)another.Max.Clone();
			MappingMode = another.MappingMode;

			if (another.Transformation != null)
				Transformation = (Transformation)another.Transformation.Clone();
		}

		public Transformation Transformation { get; set; }
		public Point3D Max { get; set; }
		public Point3D Min { get; set; }
		public textureMappingType MappingMode { get; set; }
		public double ScaleX { get; set; }
		public double ScaleY { get; set; }

		public virtual object Clone()
		{
			return new TextureMappingData(this);
		}

		public TextureMappingDataSurrogate ConvertToSurrogate() {
			return new TextureMappingDataSurrogate(this);
		}
	}
}

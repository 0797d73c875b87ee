using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using devDept.Serialization;

namespace devDept.Eyeshot.Translators
{
	/// <summary>
	/// A block reference read from a CAD file, with the values of its dynamic block properties.
	/// </summary>
	public class BlockReferenceEx : BlockReference
	{
		public BlockReferenceEx(Transformation transformation, string blockName) : base(transformation, blockName)
		{
		}

		/// <summary>
		/// The block is scaled, then rotated about Z, then moved to the insertion point.
		/// </summary>
		public BlockReferenceEx(double x, double y, double z, string blockName, double scaleX, double scaleY, double scaleZ, double rotationInRadians)
			: base(new Translation(x, y, z) * new Rotation(rotationInRadians, Vector3D.AxisZ) * new Scaling(scaleX, scaleY, scaleZ), blockName)
		{
		}

		public BlockReferenceEx(BlockReferenceEx another) : base(another)
		{
			if (another.CustomProperties != null)
				CustomProperties = new List<KeyValuePair<string, object>>(another.CustomProperties);
		}

		/// <summary>
		/// Name and value of each dynamic block property; null when the reference has none.
		/// </summary>
		public List<KeyValuePair<string, object>> CustomProperties { get; set; }

		public override object Clone()
		{
			return new BlockReferenceEx(this);
		}

		public override EntitySurrogate ConvertToSurrogate()
		{
			return new BlockReferenceExSurrogate(this);
		}
	}
}

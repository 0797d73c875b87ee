using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="LinearPath"/>: its vertices, over the common entity
	/// attributes.
	/// </summary>
	public class LinearPathSurrogate : EntitySurrogate
	{
		public LinearPathSurrogate(LinearPath linearPath) : base(linearPath)
		{
		}

		public Point3D[] Vertices { get; set; }

		protected override Entity ConvertToObject()
		{
			LinearPath linearPath = new LinearPath(Vertices);
			CopyDataToObject(linearPath);
			return linearPath;
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Vertices = entity.Vertices;

			base.CopyDataFromObject(entity);
		}
	}
}

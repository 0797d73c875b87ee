using devDept.Eyeshot.Entities;
using devDept.Geometry;

namespace devDept.Serialization
{
	/// <summary>
	/// Serializable copy of a <see cref="Point"/> entity: its position and size over the common
	/// entity attributes.
	/// </summary>
	public class PointSurrogate : EntitySurrogate
	{
		public PointSurrogate(Point point) : base(point)
		{
		}

		public Point3D Position { get; set; }

		public float Size { get; set; }

		/// <summary>
		/// The stored position, read by the constructors of the point entities.
		/// </summary>
		protected internal Point3D GetPosition()
		{
			return Position;
		}

		protected override Entity ConvertToObject()
		{
			Point point = new Point(GetPosition());
			CopyDataToObject(point);
			return point;
		}

		protected override void CopyDataToObject(Entity entity)
		{
			((Point)entity).Size = Size;

			base.CopyDataToObject(entity);
		}

		protected override void CopyDataFromObject(Entity entity)
		{
			Point point = (Point)entity;
			Position = point.Position;
			Size = point.Size;

			base.CopyDataFromObject(entity);
		}
	}
}
